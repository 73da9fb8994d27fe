/*
 * Backs a settings screen whose entries each pair a display view model with a command that stores
 * the user's choice and mirrors it back onto the entry. Device-dependent entries (immobilize,
 * change PIN) are enabled only while the connected module is authorized, connected and idle; that
 * gating is recomputed from Tune property changes. Local preferences such as lock prevention,
 * sounds, rotation and units are always enabled and read from AppViewModel.Settings. Changing the
 * PIN runs a write-then-read-back loop that retries a bounded number of times. The small entry
 * subclasses at the end map enum values to the option strings shown in selection dialogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

using Xamarin.Forms;

using _123Helpers;
using _123FormsControls;
using _123FormsControls.Services;
using _123FormsControls.ViewModels;

using _melnoTia.Model;
using _melnoTia.Service;

using Plugin.DeviceInfo;


namespace _melnoTia.ViewModels
{
	/// <summary>
	/// Start must be called after construction so the entries pick up current state and the device
	/// list begins its own work.
	/// </summary>
	public class SettingsViewModel : BaseAppViewModel
	{
		/// <summary>
		/// Tagged with this type so trace lines from the commands below can be told apart in the
		/// log.
		/// </summary>
		readonly SystemLog _log = new SystemLog( typeof( SettingsViewModel ) );
		private bool _isEnabled = true;
		private bool _isConfigurable;
		/// <summary>
		/// Counts WritePIN calls in the current change-PIN attempt; ExecuteChangePin resets it to 0
		/// and WritePIN gives up once it passes 4.
		/// </summary>
		private int NoChangePINAttempts = 0;

		/// <summary>
		/// Each entry gets its initial value from Settings or Tune, and its command property is
		/// read here, which creates the lazily built command.
		/// </summary>
		public SettingsViewModel( AppViewModel appViewModel ) : base( appViewModel )
		{
			// Subscribed before the entries exist, but the handler defers its work to the main
			// thread, so it runs against fully built entries.
			Tune.PropertyChanged += OnTunePropertyChanged;

			DeviceListViewModel    = new DeviceListViewModel   ( appViewModel );

			// Immobilize reflects the module's state (Tune), not a stored preference, unlike the
			// other toggles.
			Immobilize = new BooleanEntryViewModel { Title = "Immobilize your device", UnToggledTitle="Not immobilized", ToggledTitle="Immobilized", Icon=FontIcons.Lock };
			Immobilize.Toggled = Tune.Immobilized;
			Immobilize.ToggledCommand = ImmobilizeCommand;

			// On Android the subtitle is an empty string; other platforms show a short
			// description.
			ChangePin = new ActionEntryViewModel { Title = "Change pin", SubTitle = Device.OS == TargetPlatform.Android ? "" : "Change the pin code", Icon=FontIcons.WarningShield };
			ChangePin.Command = ChangePinCommand;

			PreventAutoLock = new BooleanEntryViewModel { Title = "Prevent auto-lock", UnToggledTitle = "Use default settings", ToggledTitle = "Disabled lock screen", Icon = FontIcons.Key };
			PreventAutoLock.ToggledCommand = PreventLockCommand;

			BeepConnect = new BooleanEntryViewModel { Title = "Connect sound", UnToggledTitle = "Be silent", ToggledTitle = "Beep", Icon = FontIcons.BellService };
			BeepConnect.ToggledCommand = BeepConnectCommand;

			Rotation = new RotationPreferenceEntryViewModel { DialogTitle = "Change rotation preference", Title = "Rotation", SelectedOption = Settings.Rotation, Icon = FontIcons.Rotate };
			Rotation.SelectedOptionCommand = RotationCommand;

			SpeedScale = new SpeedometerScaleEntryViewModel { DialogTitle = "Change speedometer scale", Title = "Speedometer", SelectedOption = Settings.SpeedScale, Icon = FontIcons.Speedometer };
			SpeedScale.SelectedOptionCommand = SpeedScaleCommand;

			TemperatureScale = new TemperatureScaleEntryViewModel { DialogTitle = "Change temperature scale", Title = "Temperature", SelectedOption = Settings.TemperatureScale, Icon = FontIcons.Thermometer };
			TemperatureScale.SelectedOptionCommand = TemperatureScaleCommand;

			PressureScale = new PressureScaleEntryViewModel { DialogTitle = "Change pressure scale", Title = "Pressure units", SelectedOption = Settings.PressureScale, Icon = FontIcons.Pressure };
			PressureScale.SelectedOptionCommand = PressureScaleCommand;

			BatteryScale = new BatteryScaleEntryViewModel { DialogTitle = "Change battery voltage scale", Title = "Car Battery", SelectedOption = Settings.BatteryScale, Icon = FontIcons.CarBattery };
			BatteryScale.SelectedOptionCommand = BatteryScaleCommand;

			ClockScale = new ClockScaleEntryViewModel { DialogTitle = "Change clock scale", Title = "Clock", SelectedOption = Settings.ClockScale, Icon = FontIcons.Clock };
			ClockScale.SelectedOptionCommand = ClockScaleCommand;

			Feedback = new ActionEntryViewModel { Title = "Feedback", SubTitle = Device.OS == TargetPlatform.Android ? "" : "Let us know what you think", Icon=FontIcons.Feedback };
			Feedback.Command = FeedbackCommand;
		}

		public DeviceListViewModel DeviceListViewModel { get; private set; }

		public ActionEntryViewModel ChangePin { get; private set; }

		public BooleanEntryViewModel Immobilize { get; private set; }

		public BooleanEntryViewModel PreventAutoLock { get; set; }

		public BooleanEntryViewModel BeepConnect { get; set; }

		public RotationPreferenceEntryViewModel Rotation { get; private set; }

		public SpeedometerScaleEntryViewModel SpeedScale { get; private set; }

		public TemperatureScaleEntryViewModel TemperatureScale { get; private set; }

		public PressureScaleEntryViewModel PressureScale { get; private set; }

		public BatteryScaleEntryViewModel BatteryScale { get; private set; }

		public ClockScaleEntryViewModel ClockScale { get; private set; }

		public ActionEntryViewModel Feedback { get; private set; }

		/// <summary>
		/// Order matters: base start first, then UpdateState fills enablement and values, then
		/// speed-scale availability is checked, then the device list starts.
		/// </summary>
		public override void Start()
		{
			base.Start();

			UpdateState();

			AppViewModel.CheckSpeedScaleAvailability();

			DeviceListViewModel.Start();
		}

		/// <summary>
		/// Only the property names listed are acted on; any other Tune change is ignored.
		/// </summary>
		private void OnTunePropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
		{
			// Tune events may arrive off the UI thread, so entry updates are marshalled onto the
			// main thread.
			Device.BeginInvokeOnMainThread( () =>
			{
				switch ( e.PropertyName )
				{
				case "Immobilized":
					Immobilize.Toggled    = Tune.Immobilized;
					Immobilize.SubTitle  = Tune.Immobilized ? "Immobilized" : "Not immobilized";
					break;
				case "Connected":
				case "Authorized":
				case "State":
					UpdateState();
					break;
				}
			} );
		}


		/// <summary>
		/// Re-derives enablement from Tune and reloads entry values from Settings; safe to call
		/// repeatedly because it only assigns.
		/// </summary>
		private void UpdateState()
		{
			IsEnabled      = Tune.Authorized && Tune.Connected;
			// With the first two conditions true, the state checks reduce to the state being Idle,
			// so any other state, such as a write in progress, disables the device entries.
			IsConfigurable = IsEnabled && Tune.State == TunePlusStateEnum.Idle && Tune.State != TunePlusStateEnum.WriteTunePlusSettings && Tune.State != TunePlusStateEnum.WriteConfig && Tune.State != TunePlusStateEnum.WriteChassis;

			Immobilize.Toggled = Tune.Immobilized;
			Immobilize.IsEnabled = IsConfigurable;

			ChangePin.IsEnabled = IsConfigurable;

			// Local preference entries stay enabled even when the module is disconnected.
			PreventAutoLock.Toggled   = Settings.PreventLock;
			PreventAutoLock.IsEnabled = true;

			BeepConnect.Toggled   = Settings.BeepConnectDisconnect;
			BeepConnect.IsEnabled = true;

			TemperatureScale.IsEnabled   = true;
			TemperatureScale.SelectedOption = Settings.TemperatureScale;

			PressureScale.IsEnabled      = true;
			PressureScale.SelectedOption = Settings.PressureScale;

			BatteryScale.IsEnabled      = true;
			BatteryScale.SelectedOption = Settings.BatteryScale;

			Rotation.IsEnabled      = true;
			Rotation.SelectedOption = Settings.Rotation;

			ClockScale.IsEnabled      = true;
			ClockScale.SelectedOption = Settings.ClockScale;
		}


		/// <summary>
		/// All stored preferences live on the shared AppViewModel, so changes here are visible to
		/// the rest of the app.
		/// </summary>
		TuneSettings Settings { get { return AppViewModel.Settings; } }

		public bool IsEnabled
		{
			get { return _isEnabled; }
			set { RaiseAndSetIfChanged( () => IsEnabled, ref _isEnabled, value ); }
		}


		public bool IsConfigurable
		{
			get { return _isConfigurable; }
			set { RaiseAndSetIfChanged( () => IsConfigurable, ref _isConfigurable, value ); }
		}


		/// <summary>
		/// Each command below is created on first read and cached, so the entry and any binding
		/// share one instance.
		/// </summary>
		Command _changePinCommand;
		public Command ChangePinCommand
		{
			get
			{
				return _changePinCommand ?? (_changePinCommand = new Command ( ExecuteChangePin ) );
			}
		}


		Command<bool> _immobilizeCommand;
		public Command<bool> ImmobilizeCommand
		{
			get { return _immobilizeCommand ?? (_immobilizeCommand = new Command<bool> ( ExecuteImmobilize ) ); }
		}


		Command<bool> _switchPreventLockCommand;
		public Command<bool> PreventLockCommand
		{
			get { return _switchPreventLockCommand ?? (_switchPreventLockCommand = new Command<bool> ( ExecuteSwitchPreventLock ) ); }
		}

		Command<bool> _beepConnectCommand;
		public Command<bool> BeepConnectCommand
		{
			get { return _beepConnectCommand ?? (_beepConnectCommand = new Command<bool> ( ExecuteBeepConnect ) ); }
		}

		Command<RotationPreferenceEnum> _rotationCommand;
		public Command<RotationPreferenceEnum> RotationCommand
		{
			get { return _rotationCommand ?? (_rotationCommand = new Command<RotationPreferenceEnum> ( ExecuteRotation ) ); }
		}


		Command<SpeedScaleEnum> _speedScaleCommand;
		public Command<SpeedScaleEnum> SpeedScaleCommand
		{
			get { return _speedScaleCommand ?? (_speedScaleCommand = new Command<SpeedScaleEnum> ( ExecuteSpeedScale ) ); }
		}


		Command<TemperatureScaleEnum> _temperatureScaleCommand;
		public Command<TemperatureScaleEnum> TemperatureScaleCommand
		{
			get { return _temperatureScaleCommand ?? (_temperatureScaleCommand = new Command<TemperatureScaleEnum> ( ExecuteTemperatureScale ) ); }
		}


		Command<PressureScaleEnum> _pressureScaleCommand;
		public Command<PressureScaleEnum> PressureScaleCommand
		{
			get { return _pressureScaleCommand ?? (_pressureScaleCommand = new Command<PressureScaleEnum> ( ExecutePressureScale ) ); }
		}


		Command<BatteryScaleEnum> _batteryScaleCommand;
		public Command<BatteryScaleEnum> BatteryScaleCommand
		{
			get { return _batteryScaleCommand ?? (_batteryScaleCommand = new Command<BatteryScaleEnum> ( ExecuteBatteryScale ) ); }
		}


		Command<ClockScaleEnum> _clockScaleCommand;
		public Command<ClockScaleEnum> ClockScaleCommand
		{
			get { return _clockScaleCommand ?? (_clockScaleCommand = new Command<ClockScaleEnum> ( ExecuteClockScale ) ); }
		}


		/// <summary>
		/// Persists the preference, applies it through AppViewModel, then syncs the entry's toggle
		/// to match.
		/// </summary>
		void ExecuteSwitchPreventLock( bool enable )
		{
			_log.Trace( "ExecuteSwitchPreventLock: " + enable );
			Settings.PreventLock = enable;

			AppViewModel.PreventLock( enable );
			PreventAutoLock.Toggled = enable;
		}


		void ExecuteBeepConnect( bool enable )
		{
			_log.Trace( "ExecuteBeepConnect: " + enable );

			Settings.BeepConnectDisconnect = enable;

			BeepConnect.Toggled = enable;
		}


		void ExecuteRotation( RotationPreferenceEnum rotation )
		{
			_log.Trace( "ExecuteRotation: " + rotation );

			Settings.Rotation = rotation;

			Rotation.SelectedOption = rotation;
		}


		/// <summary>
		/// Speed and battery scales go through AppViewModel setters, while the other units write
		/// Settings directly.
		/// </summary>
		void ExecuteSpeedScale( SpeedScaleEnum speedScale )
		{
			_log.Trace( "ExecuteSpeedScale: " + speedScale );

			AppViewModel.SetSpeedScale( speedScale );

			SpeedScale.SelectedOption = speedScale;
		}


		void ExecuteTemperatureScale( TemperatureScaleEnum temperatureScale )
		{
			_log.Trace( "ExecuteTemperaturScale: " + temperatureScale );

			Settings.TemperatureScale = temperatureScale;

			TemperatureScale.SelectedOption = temperatureScale;
		}


		void ExecutePressureScale( PressureScaleEnum pressureScale )
		{
			_log.Trace( "ExecutePressureScale: " + pressureScale );

			Settings.PressureScale = pressureScale;

			PressureScale.SelectedOption = pressureScale;
		}


		void ExecuteBatteryScale( BatteryScaleEnum batteryScale )
		{
			_log.Trace( "ExecuteBatteryScale: " + batteryScale );

			AppViewModel.SetBatteryScale( batteryScale );

			BatteryScale.SelectedOption = batteryScale;
		}


		void ExecuteClockScale( ClockScaleEnum clockScale )
		{
			_log.Trace( "ExecuteClockScale: " + clockScale );

			Settings.ClockScale = clockScale;

			ClockScale.SelectedOption = clockScale;
		}


		Command _feedbackCommand;
		public Command FeedbackCommand
		{
			get { return _feedbackCommand ?? (_feedbackCommand = new Command ( ExecuteFeedback ) ); }
		}


		/// <summary>
		/// Opens a prefilled feedback email with version and device details plus the latest log
		/// files attached.
		/// </summary>
		void ExecuteFeedback()
		{
			_log.Trace( "ExecuteFeedback" );

			var versionService = DependencyService.Get<IVersionService>();
			var emailService   = DependencyService.Get<IEmailService>();

			// Without a configured email account an alert is shown and nothing is sent.
			if ( !emailService.CanSendEmail )
			{
				AppViewModel.DisplayAlertAsync( "No email configured", "You need to configure an email address in order to be able to send an email.", null );
				return;
			}

			var device = CrossDevice.Device;

			// The footer starts with three blank lines and a "--" separator, leaving space above
			// it for the user's text.
			string extras = Environment.NewLine + Environment.NewLine + Environment.NewLine + "--" + Environment.NewLine;
			extras += "App: " + versionService.Version + ", build " + versionService.Build + Environment.NewLine;

			extras += "Device: " + device.Manufacturer + " " + device.OperatingSystem + " " + device.OperatingSystemVersion + " " + device.Model + Environment.NewLine;


			// Log file paths come from GetLogFiles and are passed as an array of attachments.
			emailService.OpenEmail( "feedback@tuneapp.example", "Feedback 123\\Tune+", extras, GetLogFiles().ToArray() );
		}


		/// <summary>
		/// Copies the logger's latest file list; a null result yields an empty list rather than
		/// null.
		/// </summary>
		private List<string> GetLogFiles()
		{
			var files = new List<string>();

			var latestLogFiles = AppViewModel.FileLogger.Latest();

			if ( latestLogFiles != null )
			{
				foreach ( var logFile in latestLogFiles )
				{
					files.Add( logFile );
				}
			}

			return files;
		}


		/// <summary>
		/// Segment index 0 means "immobilize"; any other index means "release".
		/// </summary>
		public void ExecuteImmobilize( SegmentViewModel immobilizeSegment )
		{
			ExecuteImmobilize( immobilizeSegment.Index == 0 );
		}


		/// <summary>
		/// Async void, so callers cannot await it; errors from the write are reported through an
		/// alert, not thrown.
		/// </summary>
		public async void ExecuteImmobilize( bool immobilize )
		{
			// Refused unless the module is authorized, connected and idle.
			if ( !IsConfigurable )
			{
				return;
			}

			// filter to make sure we do not start twice
			// due to messaging quirkyness or whatever
			if ( (!immobilize && Tune.Immobilized) || (immobilize && !Tune.Immobilized) )
			{
				_log.Trace( "Immobilize: " + immobilize );

				// The result tuple carries a success flag and, on failure, an exception whose
				// message is shown to the user.
				var writeResult = await Tune.Service.Immobilize( immobilize );

				if ( writeResult.Item1 )
				{
					Tune.Immobilized = immobilize;
					NotificationService.ShowToast( "Immobilize " + (immobilize ? "ON" : "OFF") );
				}
				else
				{
					await AppViewModel.DisplayAlertAsync( "Immobilization failed", "Failed to change immobilize: " + writeResult.Item2.Message, null );
				}
				// The state is reset to Idle whether the write succeeded or failed, so the device
				// entries become configurable again.
				Tune.State = TunePlusStateEnum.Idle;
			}
		}


		/// <summary>
		/// Prompts for a new PIN twice and validates it before starting the write loop; does
		/// nothing unless configurable.
		/// </summary>
		public async void ExecuteChangePin()
		{
			if ( IsConfigurable )
			{
				var input = await AppViewModel.DisplaySetPINAsync("Alter PIN", "Please enter new PIN", "Cancel", "Change");

				if ( input.Ok )
				{
					// Checks run in order: matching entries, then length 4, then digits only; the
					// first failure is reported. For example "12a4" twice passes the first two and
					// fails the digit check.
					if ( input.Input1 != input.Input2  )
					{
						await AppViewModel.DisplayAlertAsync( "PIN unequal", "Please enter matching PIN numbers", null );
					}
					else if ( input.Input1.Length != 4  )
					{
						await AppViewModel.DisplayAlertAsync( "PIN must be 4 numbers", "Please enter 4 numbers in a PIN", null );
					}
					else if ( !input.Input1.All(char.IsDigit)  )
					{
						await AppViewModel.DisplayAlertAsync( "PIN numbers only", "Please enter only numbers in a PIN", null );
					}
					else
					{
						// Repeats the three checks already passed above before resetting the
						// attempt counter and starting the first write.
						if ( input.Input1 == input.Input2 && input.Input1.Length == 4 && input.Input1.All(char.IsDigit) )
						{
							NoChangePINAttempts = 0;
							WritePIN( input.Input1 );
						}
					}
				}
				else
				{
					// Cancelling the dialog hides any overlay left showing.
					NotificationService.HideOverlay( true );
				}
			}
		}


		/// <summary>
		/// Each call is one write attempt; PINWritten calls back into this method on mismatch or
		/// failed read, forming the retry loop.
		/// </summary>
		private async void WritePIN( string pin )
		{
			NoChangePINAttempts++;

			// After ExecuteChangePin sets the counter to 0, calls one to four write; the fifth
			// call reaches 5 and shows the failure alert instead, so at most four writes are
			// tried.
			if ( NoChangePINAttempts > 4 )
			{
				NotificationService.HideOverlay( true );
				await AppViewModel.DisplayAlertAsync( "Failure writing PIN", "The PIN could not be written", null );
			}
			else
			{
				NotificationService.ShowOverlay( "Updating PIN...", true );

				// NewPIN is saved before writing so PINWritten can compare the value read back
				// against it.
				Settings.NewPIN = pin;

				// The store call runs on a thread-pool thread; PINWritten is passed as its
				// completion callback.
				ThreadPool.QueueUserWorkItem
				(
					new WaitCallback( p => Tune.Service.StoreNewPIN( pin, exception => PINWritten( exception ) ) )
				);
			}
		}


		/// <summary>
		/// Reads the PIN back from the module after a write attempt. If it matches, the pending PIN
		/// is cleared and success is shown; if it differs, or the read itself fails, the write is
		/// retried.
		/// </summary>
		private async void PINWritten( Exception exception )
		{
			var readResult = await Tune.Service.ReadPIN();
			// The read leaves the state at ServiceCommand; it goes back to Idle, as after the
			// immobilize write, so the entries are configurable again.
			Tune.State = TunePlusStateEnum.Idle;

			// A failed read is treated like a mismatch: another write of the pending PIN is
			// attempted.
			if ( readResult.Item1 )
			{
				// A match means the module accepted the PIN, so the pending value is cleared to an
				// empty string.
				if ( Tune.PIN == Settings.NewPIN )
				{
					Settings.NewPIN = "";

					// The serial number's stored PIN is updated so later connections use the new
					// one.
					AuthorizedDevices.AddOrUpdateAuthorizedDevice( Tune.SerialNumber, Tune.PIN );

					NotificationService.HideOverlay( true );
					NotificationService.ShowToast( "Updated PIN" );
				}
				else
				{
					WritePIN( Settings.NewPIN );
				}
			}
			else
			{
				WritePIN( Settings.NewPIN );
			}
		}
	}


	public class RotationPreferenceEntryViewModel : EnumListOptionEntryViewModel<RotationPreferenceEnum>
	{
		public RotationPreferenceEntryViewModel() { }
	}


	public class SpeedometerScaleEntryViewModel : EnumListOptionEntryViewModel<SpeedScaleEnum>
	{
		public SpeedometerScaleEntryViewModel() { }
	}


	public class TemperatureScaleEntryViewModel : EnumListOptionEntryViewModel<TemperatureScaleEnum> 
	{
		public TemperatureScaleEntryViewModel() { }
	}


	public class PressureScaleEntryViewModel : EnumListOptionEntryViewModel<PressureScaleEnum>
	{
		public PressureScaleEntryViewModel() { }
	}

	/// <summary>
	/// Shows battery options as "6 Volt" and "12 Volt"; other enum values fall back to their enum
	/// names.
	/// </summary>
	public class BatteryScaleEntryViewModel : EnumListOptionEntryViewModel<BatteryScaleEnum> 
	{
		public override string TranslateToOption( BatteryScaleEnum option )
		{
			switch ( option )
			{
			case BatteryScaleEnum.Volt6   : return "6 Volt";
			case BatteryScaleEnum.Volt12: return "12 Volt";
			default                         : return option.ToString();
			}
		}


		public override BatteryScaleEnum TranslateFromOption( string option )
		{
			switch ( option )
			{
			case "6 Volt"                  : return BatteryScaleEnum.Volt6;
			case "12 Volt"                 : return BatteryScaleEnum.Volt12;
			// Any text other than the two known labels maps to Volt12, so an unrecognised option
			// such as "24 Volt" selects 12 volts.
			default                        : return BatteryScaleEnum.Volt12;
			}
		}


		public BatteryScaleEntryViewModel() { }
	}


	/// <summary>
	/// Shows clock options as "12-Hour" and "24-Hour"; other enum values fall back to their enum
	/// names.
	/// </summary>
	public class ClockScaleEntryViewModel : EnumListOptionEntryViewModel<ClockScaleEnum>
	{
		public override string TranslateToOption( ClockScaleEnum option )
		{
			switch ( option )
			{
			case ClockScaleEnum.Clock12H: return "12-Hour";
			case ClockScaleEnum.Clock24H: return "24-Hour";
			default: return option.ToString();
			}
		}


		public override ClockScaleEnum TranslateFromOption( string option )
		{
			switch ( option )
			{
			case "12-Hour": return ClockScaleEnum.Clock12H;
			case "24-Hour": return ClockScaleEnum.Clock24H;
			// Unrecognised option text falls back to the 24-hour clock.
			default: return ClockScaleEnum.Clock24H;
			}
		}

		public ClockScaleEntryViewModel() { }
	}
}
