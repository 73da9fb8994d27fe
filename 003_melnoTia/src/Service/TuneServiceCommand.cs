/*
 * Base for commands sent to a TunePlus device. It stores the tune and the command kind and turns
 * Retry on. When the command is blocking, it also switches the tune into the ServiceCommand state
 * as the command starts.
 */
using System;
using _zenteRo;
using _123Helpers;
using _melnoTia.Model;

namespace _melnoTia.Service
{
    public class TuneServiceCommand : BaseServiceCommand
    {
        public TuneServiceCommand(TunePlus tune, DeviceConnection connection, TuneServiceCommandEnum commandEnum, int timeOut, bool isBlocking = true)
            : base(connection, timeOut, isBlocking)
        {
            this.CommandEnum = commandEnum;
            this.Tune = tune;
            this.Retry = true;
        }

        protected TuneServiceCommandEnum CommandEnum
        {
            get;
            set;
        }

        protected TunePlus Tune
        {
            get;
            set;
        }

        public override void OnStart(Action<Exception> callback)
        {
            base.OnStart(callback);
            // Non-blocking commands leave the tune's state unchanged.
            if (_isBlocking)
            {
                Tune.State = TunePlusStateEnum.ServiceCommand;
            }
        }
    }
}
