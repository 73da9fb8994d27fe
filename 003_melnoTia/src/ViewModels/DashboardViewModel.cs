/*
 * Drives the dashboard page from the shared tune. Start reads the current connection, speed and
 * unit scales and arms a timer, and Stop disarms it. While started, the tune's PropertyChanged
 * events are copied onto the page's properties on the main thread and re-evaluate the three
 * commands. The timer callback rereads the device settings only when the tune is connected,
 * authorized, not being authorized and idle. The switch, advance and retard commands share one
 * enabling condition and recheck it when run; advance and retard also play a short tone.
 */
using System;
using System.Threading;
using _123Helpers;
using _melnoTia.Model;
using Xamarin.Forms;

namespace _melnoTia.ViewModels
{
    public class DashboardViewModel : BaseAppViewModel
    {
        SystemLog _log = new SystemLog(typeof(DashboardViewModel));

        /// <summary>
        /// The timer is created disarmed, so only Start makes it tick. The change handler is
        /// attached here rather than in Start, which is why it checks IsStarted itself.
        /// </summary>
        public DashboardViewModel(AppViewModel appViewModel) : base(appViewModel)
        {
            _staticSettingsTimer = new Timer(ReadStaticSettings, null, Timeout.Infinite, Timeout.Infinite);
            Tune.PropertyChanged += OnTunePropertyChanged;
        }

        /// <summary>
        /// System.Threading timer that calls ReadStaticSettings on a pool thread; infinite due time
        /// and period keep it idle.
        /// </summary>
        Timer _staticSettingsTimer;

        PressureScaleEnum _pressureScale;
        public PressureScaleEnum PressureScale
        {
            get { return _pressureScale; }
            set { RaiseAndSetIfChanged(ref _pressureScale, value); }
        }

        private BatteryScaleEnum _batteryScale;
        public BatteryScaleEnum BatteryScale
        {
            get { return _batteryScale; }
            set { RaiseAndSetIfChanged(ref _batteryScale, value); }
        }

        TemperatureScaleEnum _temperatureScale;
        public TemperatureScaleEnum TemperatureScale
        {
            get { return _temperatureScale; }
            set { RaiseAndSetIfChanged(ref _temperatureScale, value); }
        }

        ClockScaleEnum _clockScale;
        public ClockScaleEnum ClockScale
        {
            get { return _clockScale; }
            set { RaiseAndSetIfChanged(ref _clockScale, value); }
        }

        SpeedScaleEnum _speedScale;
        public SpeedScaleEnum SpeedScale
        {
            get { return _speedScale; }
            set { RaiseAndSetIfChanged(ref _speedScale, value); }
        }

        bool _isTuning;
        public bool IsTuning
        {
            get { return _isTuning; }
            set { RaiseAndSetIfChanged(ref _isTuning, value); }
        }

        int _speed;
        public int Speed
        {
            get { return _speed; }
            set { RaiseAndSetIfChanged(ref _speed, value); }
        }

        bool _showSpeed;
        public bool ShowSpeed
        {
            get { return _showSpeed; }
            set { RaiseAndSetIfChanged(ref _showSpeed, value); }
        }

        bool _isConnected;
        public bool IsConnected
        {
            get { return _isConnected; }
            set { RaiseAndSetIfChanged(ref _isConnected, value); }
        }

        public override void Start()
        {
            base.Start();
            AppViewModel.StartAfterLaunch();
            // Tune changes are ignored while stopped, so these are read again before the speed
            // gauge is attached (SpeedScale) and bound to them.
            IsConnected = Tune.Connected;
            Speed = Tune.Speed;
            PressureScale = AppViewModel.Settings.PressureScale;
            BatteryScale = AppViewModel.Settings.BatteryScale;
            TemperatureScale = AppViewModel.Settings.TemperatureScale;
            ClockScale = AppViewModel.Settings.ClockScale;
            SpeedScale = AppViewModel.Settings.SpeedScale;
            // Speed is hidden only when the speed unit setting is RealTime.
            ShowSpeed = SpeedScale != SpeedScaleEnum.RealTime;
            // First settings read after 200 ms, then one every 2000 ms until Stop disarms the
            // timer.
            _staticSettingsTimer.Change(200, 2000);
            HideKeyboard();
        }

        public override void Stop()
        {
            base.Stop();
            // Infinite due time and period stop further ticks, but a callback that is already
            // running still finishes.
            _staticSettingsTimer?.Change(Timeout.Infinite, Timeout.Infinite);
        }

        void OnTunePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Events that arrive while stopped are dropped; Start reads these values again
            // instead.
            if (!IsStarted)
            {
                return;
            }
            // The handler body runs on the main thread, so bound properties and command state
            // change there whatever thread raised the event.
            Device.BeginInvokeOnMainThread(() =>
            {
                switch (e.PropertyName)
                {
                    case nameof(Tune.IsTuning):
                        IsTuning = Tune.IsTuning;
                        break;
                    case nameof(Tune.Speed):
                        Speed = Tune.Speed;
                        break;
                    case nameof(Tune.Connected):
                        IsConnected = Tune.Connected;
                        // A connection change also makes AppViewModel recheck which speed scale is
                        // available and toggle speed updates.
                        AppViewModel.CheckSpeedScaleAvailability();
                        AppViewModel.ToggleSpeedUpdate();
                        break;
                }
                // The commands can run only while connected, shallowly authorized and running.
                if (e.PropertyName == nameof(Tune.Connected) || e.PropertyName == nameof(Tune.ShallowAuthorized) || e.PropertyName == nameof(Tune.State))
                {
                    SwitchTuningCommand.ChangeCanExecute();
                    AdvanceCommand.ChangeCanExecute();
                    RetardCommand.ChangeCanExecute();
                }
            });
        }

        /// <summary>
        /// Timer callback; being async void, the timer does not wait for ReadSettings, and an
        /// exception from it is not caught here.
        /// </summary>
        async void ReadStaticSettings(object sender)
        {
            if (!Tune.Connected || AppViewModel.Authorizing || !Tune.Authorized)
            {
                return;
            }

            // Settings are read only from the Idle state.
            if (Tune.State != TunePlusStateEnum.Idle)
            {
                return;
            }

            await Tune.Service.ReadSettings();
            // State is set back to Idle once the read has finished.
            Tune.State = TunePlusStateEnum.Idle;
            _log.Trace("ReadStaticSettings settings read");
        }

        public bool CanExecuteSwitchTuning()
        {
            // Example: connected and shallowly authorized but Idle gives false, so all three
            // commands stay disabled.
            return Tune.Connected && Tune.ShallowAuthorized && Tune.State == TunePlusStateEnum.Running;
        }

        void ExecuteSwitchTuning()
        {
            // Rechecked because Execute can be called directly without consulting CanExecute
            // first.
            if (!CanExecuteSwitchTuning())
            {
                return;
            }
            Tune.Service.SwitchTuning();
        }

        /// <summary>
        /// Advance and retard are enabled under exactly the same condition as switching.
        /// </summary>
        public bool CanExecuteAdvance() => CanExecuteSwitchTuning();

        void ExecuteAdvance()
        {
            if (!CanExecuteAdvance())
            {
                return;
            }
            Tune.Advance();
            // The audio service is resolved on each press, and the tone plays after Advance
            // returns.
            DependencyService.Get<_123FormsControls.Services.IAudioService>().PlayAudioFile("dtmf1.mp3");
        }

        public bool CanExecuteRetard() => CanExecuteSwitchTuning();

        void ExecuteRetard()
        {
            if (!CanExecuteRetard())
            {
                return;
            }
            Tune.Retard();
            // Retard plays a different tone file than advance.
            DependencyService.Get<_123FormsControls.Services.IAudioService>().PlayAudioFile("dtmf9.mp3");
        }


        Command _switchTuningCommand;
        /// <summary>
        /// Created once on first access. CanExecute is raised again when the tune's connection,
        /// authorization or state changes.
        /// </summary>
        public Command SwitchTuningCommand => _switchTuningCommand 
                                                ?? (_switchTuningCommand = new Command(
                                                        ExecuteSwitchTuning, 
                                                        CanExecuteSwitchTuning));
        
        /// <summary>
        /// Created lazily like SwitchTuningCommand and refreshed by the same tune events.
        /// </summary>
        Command _advanceCommand;
        public Command AdvanceCommand => _advanceCommand 
                                                ?? (_advanceCommand = new Command(
                                                        ExecuteAdvance, 
                                                        CanExecuteAdvance));

        Command _retardCommand;
        public Command RetardCommand => _retardCommand 
                                                ?? (_retardCommand = new Command(
                                                        ExecuteRetard, 
                                                        CanExecuteRetard));
    }
}
