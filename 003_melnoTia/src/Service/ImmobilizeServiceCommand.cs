/*
 * Switches the immobilizer on or off by writing "55" or "AA" to address "01A". The command counts
 * as done as soon as the device echoes the write back.
 */
using System;
using _zenteRo;

namespace _melnoTia.Service
{
    /// <summary>
    /// Command that activates the immbilizer or de-activates it.
    /// </summary>
    public class ImmobilizeServiceCommand : TuneServiceCommand
    {
        private const string _immobilizeAddress = "01A";
        private bool _immobilize;

        public ImmobilizeServiceCommand(
            _melnoTia.Model.TunePlus tune,
            DeviceConnection connection,
            bool immobilize,
            int timeOut) : base(tune, connection, TuneServiceCommandEnum.Immobilize, timeOut, true)
        {
            _immobilize = immobilize;
        }

        public override void OnStart(Action<Exception> callback)
        {
            base.OnStart(callback);
            // "55" is written to immobilize and "AA" to release, the same values ParseLine2 checks
            // in token 10.
            var write = _immobilize ? "55" : "AA";
            WriteCommand(BaseServiceCommand.GetCommand(_immobilizeAddress, write));
        }

        /// <summary>
        /// No data line is awaited: the echo alone completes the command.
        /// </summary>
        public override void OnReceivedCommandEcho()
        {
            OnSuccess();
        }
    }
}
