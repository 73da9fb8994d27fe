/*
 * Toggles the device's tuning mode by sending the single character 't'. It then waits until Tune
 * reports IsTuning flipped to the opposite of its value at start. Completion is detected through
 * Tune.PropertyChanged, not through a command echo. Each finishing path (success, failure,
 * timeout) unsubscribes the handler and clears IsSwitchingTuning.
 */
using System;
using _zenteRo;
using _123Helpers;
using _melnoTia.Model;

namespace _melnoTia.Service
{
    public class SwitchTuningServiceCommand : TuneServiceCommand
    {
        const string _immobilizeAddress = "01A";            // Immobilize/Free engine

        private SystemLog _log = new SystemLog(typeof(SwitchTuningServiceCommand));
        private bool _desiredTuningMode = false;
        private DateTime _startSwitchTuning;

        /// <summary>
        /// Non-blocking, so starting this command leaves Tune.State as it is.
        /// </summary>
        public SwitchTuningServiceCommand(TunePlus tune, DeviceConnection connection, int timeOut) :
            base(tune, connection, TuneServiceCommandEnum.SwitchTuning, timeOut, false)
        {
        }

        public void OnStart(bool immobilize, Action<Exception> callback)
        {
        }

        public override void OnStart(Action<Exception> callback)
        {
            // Only a running tune is switched. Otherwise the method returns without sending
            // anything or calling the callback.
            if (Tune.State != TunePlusStateEnum.Running)
            {
                return;
            }

            base.OnStart(callback);

            // The target is the opposite of the current mode, read before the 't' is written.
            _desiredTuningMode = !Tune.IsTuning;
            Tune.IsSwitchingTuning = true;
            this.Tune.PropertyChanged += OnTunePropertyChanged;

            _startSwitchTuning = DateTime.Now;
            base.Write('t');
        }

        void OnTunePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsTuning":
                    {
                        // IsTuning changes are ignored until the desired value appears. The
                        // elapsed time is then logged in milliseconds.
                        if (Tune.IsTuning == _desiredTuningMode)
                        {
                            TimeSpan duration = (DateTime.Now - _startSwitchTuning);
                            Tune.IsSwitchingTuning = false;
                            _log.Trace(string.Format("Succesfully switched tuning mode to {0} in {1} ", Tune.IsTuning ? "ON" : "OFF", duration.TotalMilliseconds.ToString("#.#")));
                            OnSuccess();
                        }

                        break;
                    }
            }
        }

        public override void OnSuccess()
        {
            this.Tune.PropertyChanged -= OnTunePropertyChanged;
            Tune.IsSwitchingTuning = false;
            base.OnSuccess();
        }

        public override void OnFailure(string message = "Failure executing command")
        {
            this.Tune.PropertyChanged -= OnTunePropertyChanged;
            Tune.IsSwitchingTuning = false;
            base.OnFailure(message);
        }

        public override void OnTimeOut(string message = "Timout executing command")
        {
            this.Tune.PropertyChanged -= OnTunePropertyChanged;
            Tune.IsSwitchingTuning = false;
            base.OnTimeOut(message);
        }
    }
}
