/*
 * Reads the PIN by requesting line "11@", the same second line of timing 1 that the ignition
 * reader parses. The PIN is decoded from the first line of at least 54 characters, and the command
 * then succeeds.
 */
using System;
using _zenteRo;
using _123Helpers;
using _melnoTia.Model;

namespace _melnoTia.Service
{
    /// <summary>
    /// Command that reads the PIN of the TunePlus
    /// </summary>
    public class PINReadServiceCommand : TuneServiceCommand
    {
        public string PIN { get; private set; }
        private readonly SystemLog _log = new SystemLog(typeof(PINReadServiceCommand));

        public PINReadServiceCommand(TunePlus tune,
            DeviceConnection connection,
            int timeOut) : base(tune, connection, TuneServiceCommandEnum.SetPIN, timeOut, true)
        {
        }

        public override void OnStart(Action<Exception> callback)
        {
            base.OnStart(callback);
            var command = $"{1}{1}@";
             _deviceConnection.Ping();
             WriteCommand(command);
        }
        
        /// <summary>
        /// Command is send when the correct line is received
        /// </summary>
        public override void OnCurrentDataChanged(String data)
        {
            // Like the ignition reader, this waits until a full line of at least 54 characters is
            // buffered before parsing.
            if (_receivedData.Length < 54)
                return;
            
            _lastTimeDataReceived = DateTime.Now;
            var line = _receivedData.Replace("\r", "");
            Tune.PIN = IgnitionCurveReaderServiceCommand.ParsePIN(line);
            OnSuccess();
        }

        /// <summary>
        /// Left empty so the echo of the request does not end the command; only the data line does.
        /// </summary>
        public override void OnReceivedCommandEcho()
        {
        }
        
        public override void OnFailure(string message = "Failure executing command")
        {
            base.OnFailure("Failure writing PIN: " + message);
        }

        public override void OnTimeOut(string message = "Timout executing command")
        {
            // Whatever message is passed, the timeout always reports this fixed text.
            base.OnTimeOut("Timeout writing PIN");
        }
    }
}
