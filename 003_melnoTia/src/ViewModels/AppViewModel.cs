/*
 * Acts as the root view model that wires a Bluetooth device connection, the TunePlus model, its
 * data service, GPS speed and the child view models together, and drives connection and
 * authorization from their events. The constructor builds services, crash reporting, the model and
 * the child view models, then assigns the connection, whose setter moves every event subscription
 * onto the new instance. Discovery events lead to auto-connect, and a connect event starts logging
 * and a settings read. The read then authorizes from the local store or asks for the PIN. Model
 * state changes are posted to the main thread before the read is retried, and a disconnect either
 * rediscovers or connects to a queued device.
 */
#region Usings
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using _zenteRo;
using _123FormsControls;
using _123FormsControls.Services;
using _123FormsControls.Views;
using _123Helpers;
using _melnoTia.Model;
using _melnoTia.Service;
using Mindscape.Raygun4Net;
using Mindscape.Raygun4Net.Messages;
using Xamarin.Forms;
using _formscontrols = _123FormsControls;
using Device = _zenteRo.Device;
#endregion

namespace _melnoTia.ViewModels {
	/// <summary>
	/// Also implements IBaseAppHandler by forwarding dialog, status bar and connection members to
	/// the handler passed in, so the child view models built with this instance reach the platform
	/// through one object.
	/// </summary>
	public class AppViewModel : BaseAppViewModel, IBaseAppHandler {
		#region Read-only fields

		readonly SystemLog _log = new SystemLog (typeof (AppViewModel));

		#endregion

		#region Constructors

		/// <summary>
		/// Order matters here. Settings and SettingsViewModel must exist before Connection is
		/// assigned, because the setter reads Settings and SettingsViewModel.DeviceListViewModel.
		/// It also writes Tune.Service.Connection, which needs Tune.Service set first.
		/// </summary>
		public AppViewModel (App app, IBaseAppHandler appHandler, ISettingsHandler settingsHandler) : base (null) {
			_app = app;
			_appHandler = appHandler;
			FileService = DependencyService.Get<ITuneFileService> ();
			_versionService = DependencyService.Get<IVersionService> ();
			_locationService = DependencyService.Get<ILocationService> ();
			// Permission changes can restart GPS speed updates; see the handler in the Speed
			// region.
			_locationService.PermissionsChanged += _locationService_PermissionsChanged;

			FileLogger = new FileLogger ();
			SystemLog.AddLogger (FileLogger);

			#region Debug - disable for beta

			// Raygun reporting is configured only when no debugger is attached, so debugging
			// sessions send no reports.
			if (!Debugger.IsAttached) {
				RaygunClient.Current.User = "tuneplus@vendor.example";
				RaygunClient.Current.UserInfo = new RaygunIdentifierMessage (AppTitle);
				RaygunClient.Current.ApplicationVersion = Version.ToString ();
				// Before each report goes out, it is tagged with the app name, platform and idiom.
				// Custom data from SystemLog is filled in only when the report carries none.
				RaygunClient.Current.SendingMessage += (sender, args) => {
					var tags = new System.Collections.Generic.List<string> { AppName, Xamarin.Forms.Device.RuntimePlatform, Xamarin.Forms.Device.Idiom.ToString () };
					if (args.Message.Details.UserCustomData == null)
						args.Message.Details.UserCustomData = SystemLog.GetCustomDataDictionary (string.Empty);
					args.Message.Details.Tags = tags;
				};
				// Errors logged through SystemLog raise this event, which forwards the exception
				// and its data to Raygun.
				SystemLog.ErrorLoggedEvent += (exception, data) => RaygunClient.Current.Send (exception, null, data);
			}

			#endregion

			Tune = new TunePlus ();
			// Only changes to State are acted on; see OnTunePropertyChanged.
			Tune.PropertyChanged += OnTunePropertyChanged;
			Settings = new TuneSettings (settingsHandler);
			// The data service wraps the same model and is also set as Tune.Service below, so the
			// handlers reach it through Tune.
			_dataService = new DataService (Tune);

			TuningViewModel = new CurveOverviewViewModel (this, Settings, FileService);
			DashboardViewModel = new DashboardViewModel (this);
			SettingsViewModel = new SettingsViewModel (this);
			Tune.Service = _dataService;
			Tune.BatteryScale = Settings.BatteryScale;
			Tune.SpeedScale = Settings.SpeedScale;
			// Runs after the saved scale is applied and replaces it with RealTime when GPS is
			// unavailable.
			CheckSpeedScaleAvailability ();

			#region Init connection

			Settings.ShowSimulator = _versionService.IsEmulator;
			// Assigning the property runs the setter, which subscribes the events and pushes the
			// connection to the device list and the data service.
			Connection = Settings.ShowSimulator
				? appHandler.EmulatorConnection
				: appHandler.NativeConnection;
			Connection.RemoveTimeoutDevices = 2;
			// This runs after the setter, so these names replace the list the setter assigned.
			Connection.FilterDeviceNames = TunePlus.NameSignatures;
			Settings.ShowSimulator = false;
			Connection.SimulatedDevice = Settings.ShowSimulator ? new TunePlusSimulator (Connection) : null;
			Connection.PlaySounds = Settings.BeepConnectDisconnect;

			#endregion

			ShowLightStatusBar (true);

			_log.Trace ($"Inited AppViewModel");
		}
		#endregion

		#region Public properties, Handlers etc.

		public FileLogger            FileLogger   { get; private set; }
		/// <summary>
		/// The escaped backslash gives the text 123\Tune+, which also appears in the Raygun tags
		/// and in AppTitle.
		/// </summary>
		public string                AppName      => "123\\Tune+";
		public string                AppTitle     => $"{AppName} v{_versionService.Version}";
		public ITuneFileService      FileService  { get; private set; }
		/// <summary>
		/// Without GPS, the model is forced to RealTime, which ToggleSpeedUpdate treats as needing
		/// no location updates. With GPS, the saved setting is copied back. Settings.SpeedScale
		/// itself is never changed here, so the user's choice returns once GPS is available.
		/// Permission is requested only when GPS exists and has not been granted.
		/// </summary>
		public void CheckSpeedScaleAvailability () {
			var speedAvailable = GPSAvailable ();
			_log.Trace("CheckSpeedScaleAvailability:" + speedAvailable);
			if (!speedAvailable) {
				Tune.SpeedScale = SpeedScaleEnum.RealTime;
			} else {
				Tune.SpeedScale = Settings.SpeedScale;
			}
			Tune.HasGPS = speedAvailable;
			if (Tune.HasGPS && !_locationService.HasPermission()) {
				_locationService.RequestPermission();
			}
		}
		DashboardViewModel _dashboardViewModel;
		CurveOverviewViewModel _tuningViewModel;
		SettingsViewModel _settingsViewModel;
		public DashboardViewModel    DashboardViewModel {
			get { return _dashboardViewModel; }
			private set {
				_dashboardViewModel = value;
			}
		}
		public CurveOverviewViewModel TuningViewModel {
			get { return _tuningViewModel; }
			private set {
				_tuningViewModel = value;
			}
		}
		public SettingsViewModel SettingsViewModel {
			get { return _settingsViewModel; }
			private set {
				_settingsViewModel = value;
			}
		}
		public TuneSettings Settings { get; private set; }
		public bool         IsShowingWelcomeMessage { get; private set; }
		/// <summary>
		/// Swapping connections moves the six event subscriptions from the old instance to the new
		/// one, so only one connection feeds the handlers. Assigning the same instance returns
		/// early. A null value only unsubscribes, and null is still passed on to the device list
		/// and data service.
		/// </summary>
		public DeviceConnection Connection {
			get { return _connection; }
			set {
				if (_connection == value)
					return;
				if (_connection != null) {
					_connection.PropertyChanged -= OnConnectionPropertyChanged;
					_connection.DeviceConnectedEvent -= OnDeviceConnectedEvent;
					_connection.DeviceDisconnectedEvent -= OnDeviceDisconnectedEvent;
					_connection.DeviceDiscoveredEvent -= OnDeviceDiscoveredEvent;
					_connection.DeviceRediscoveredEvent -= OnDeviceRediscoveredEvent;
					_connection.DeviceAttemptConnectTimeoutEvent -= OnDeviceAttemptConnectTimeoutEvent;
				}
				_connection = value;
				if (_connection != null) {
					// Each attached connection takes its sound and preferred serial from the saved
					// settings.
					_connection.IsEmulator = false;
					_connection.FilterDeviceNames = new System.Collections.Generic.List<string> { "123\\TUNE+" };
					_connection.PlaySounds = Settings.BeepConnectDisconnect;
					_connection.PreferredSerialNumber = Settings.PreferredDeviceSerial;

					_connection.PropertyChanged += OnConnectionPropertyChanged;
					_connection.DeviceConnectedEvent += OnDeviceConnectedEvent;
					_connection.DeviceDisconnectedEvent += OnDeviceDisconnectedEvent;
					_connection.DeviceDiscoveredEvent += OnDeviceDiscoveredEvent;
					_connection.DeviceRediscoveredEvent += OnDeviceRediscoveredEvent;
					_connection.DeviceAttemptConnectTimeoutEvent += OnDeviceAttemptConnectTimeoutEvent;
				}
				SettingsViewModel.DeviceListViewModel.Connection = value;
				Tune.Service.Connection = value;
			}
		}
		/// <summary>
		/// The State reaction is posted to the main thread through BeginInvokeOnMainThread,
		/// whichever thread raised the event; other property names are ignored.
		/// </summary>
		void OnTunePropertyChanged (object sender, PropertyChangedEventArgs propertyChangedEventArgs) {
			var propertyName = propertyChangedEventArgs.PropertyName;
			switch (propertyName) {
			case nameof (TunePlus.State):
				Xamarin.Forms.Device.BeginInvokeOnMainThread (OnTuneStateChanged);
				break;	
			}
		}
		public bool OverlayVisible {
			get { return _overlayVisible; }
			set { RaiseAndSetIfChanged (ref _overlayVisible, value); }
		}
		public bool OverlayBusy {
			get { return _overlayBusy; }
			set { RaiseAndSetIfChanged (ref _overlayBusy, value); }
		}
		public string OverlayMessage {
			get { return _overlayMessage; }
			set { RaiseAndSetIfChanged(ref _overlayMessage, value); }
		}
		public bool Authorizing {
			get { return _authorizing; }
			set { RaiseAndSetIfChanged(ref _authorizing, value); }
		}
		/// <summary>
		/// Checked on connect so that an open curve edit can be cancelled.
		/// </summary>
		public ViewEnum CurrentView { get; set; }
		#endregion

		#region Public methods

		/// <summary>
		/// Updates both the model and the saved settings, then starts or stops GPS updates, since
		/// RealTime needs none.
		/// </summary>
		public void SetSpeedScale (SpeedScaleEnum speedScale) {
			Tune.SpeedScale = speedScale;
			Settings.SpeedScale = speedScale;
			ToggleSpeedUpdate ();
		}
		public void SetBatteryScale (BatteryScaleEnum batteryScale) {
			Tune.BatteryScale = batteryScale;
			Settings.BatteryScale = batteryScale;
		}
		/// <summary>
		/// Returns whatever the tuning view model's OpenFile reports.
		/// </summary>
		public bool OpenDocument (FileInfo file) {
			return TuningViewModel.OpenFile (file);
		}
		public bool IsStartAfterLaunch { get; set; }
		public override void Start () {
			base.Start ();
		}
		public void StartAfterLaunch () {
			_log.Trace ($"Start");
			// Prompt enable bluetooth if not already on
			// Do before we attempt to connect so that we don't get a "connect failed" message
			if (Connection.State == ConnectionStateEnum.Off && !Tune.Connected) {
				PromptEnableBluetooth ();
			}

			// Applies the saved lock setting and re-checks GPS. Then it starts or stops speed
			// updates before the welcome flow begins device discovery.
			PreventLock (Settings.PreventLock);
			CheckSpeedScaleAvailability ();
			ToggleSpeedUpdate();
			ShowWelcomeMessage ();
		}
		/// <summary>
		/// Discovery stops before disconnecting. The disconnect event that follows restarts
		/// discovery only if IsStarted still reads true.
		/// </summary>
		public override void Stop () {
			base.Stop ();
			Connection.StopDiscovering ();
			if (Tune.Connected) {
				_log.Trace ($"Stop, disconnect: {Connection.ConnectedDevice.SerialNumber}");
				Connection.Disconnect (Connection.ConnectedDevice);
			}
		}
		/// <summary>
		/// Returns at once while a search, a connect or a connection is already under way. The
		/// state is checked again inside the task, and discovery starts only with the adapter On
		/// and no Tune connected. With a preferred device and none found yet, the overlay shows
		/// Searching #serial. With 3 found it shows Found 3 devices, and with 1 it shows Found 1
		/// device. Without a preferred device, an overlay appears only if no device was ever
		/// authorized.
		/// </summary>
		public void StartFindingDevice () {
			if (Connection.IsDiscovering || Connection.IsConnecting || Connection.IsConnected)
				return;
			Task.Run (() => {
				if (Connection.State == ConnectionStateEnum.On && !Tune.Connected && !Connection.IsDiscovering) {
					Connection.StartDiscovering ();
					if (Settings.HasPreferredDevice) {
						Connection.PreferredSerialNumber = Settings.PreferredDeviceSerial;
						if (Connection.Devices.Count == 0) {
							NotificationService.ShowOverlay ($"Searching #{Connection.PreferredSerialNumber}...", true,
								TapOverlayAction);
						} else {
							var msg = (Connection.Devices.Count > 1)
								? $"Found {Connection.Devices.Count} devices"
								: $"Found {Connection.Devices.Count} device";
							NotificationService.ShowOverlay (msg, true, TapOverlayAction);
						}
					} else if (!AuthorizedDevices.HasAuthorizedDevices) {
						NotificationService.ShowOverlay ($"Searching 123\\Tune+...", true, TapOverlayAction);
					}
				}
			});
		}
		/// <summary>
		/// The welcome dialog appears only on first use: not already showing, not dismissed by this
		/// instance, not on an emulator, and with no preferred or authorized device. Both branches
		/// end in StartFindingDevice, after the dialog closes in the first. Because it is async
		/// void, callers do not wait for the dialog.
		/// </summary>
		public async void ShowWelcomeMessage () {
			if (!IsShowingWelcomeMessage && !_dismissedWelcome && !_versionService.IsEmulator &&
				!Settings.HasPreferredDevice && !AuthorizedDevices.HasAuthorizedDevices) {
				NotificationService.HideOverlay ();
				IsShowingWelcomeMessage = true;
				await DisplayConfirmationAsync ("Welcome to 123\\Tune+!",
					"The app will now search for your 123\\Tune+! The first time you connect you must enter a PIN, the engine must not be running in order to enter it.",
					"Search");
				IsShowingWelcomeMessage = false;
				_dismissedWelcome = true;
				StartFindingDevice ();
			} else {
				StartFindingDevice ();
			}
		}
		public void ShowSettings () {
			_log.Trace ($"ShowSettings");
			_app.Page.ShowSettings ();
		}
		public void ShowCurveOverview () {
			_log.Trace ($"ShowCurveOverview");
			_app.Page.ShowCurveOverview ();
		}
		public void ShowEditCurve (EditCurveViewModel editCurveViewModel) {
			_log.Trace ($"ShowEditCurve");
			_app.Page.ShowEditCurve (editCurveViewModel);
		}
		public void ShowSaveCurveFile (SaveCurveFileViewModel saveCurveFileViewModel) {
			_log.Trace ($"ShowSaveCurveFile");
			_app.Page.ShowSaveCurveFile (saveCurveFileViewModel);
		}
		public void ShowOpenCurveFile (CurveFileListViewModel curveFileListViewModel) {
			_log.Trace ($"ShowOpenCurveFile");
			_app.Page.ShowOpenCurveFile (curveFileListViewModel);
		}
		public void Restart () {
			Stop ();
			Start ();
		}
		/// <summary>
		/// Ignored while a connect is in progress. With nothing connected, the device is saved as
		/// preferred and connected. Otherwise the current device is disconnected, and a flag is
		/// left for OnDeviceDisconnectedEvent to act on.
		/// </summary>
		public void ConnectDevice (Device device) {
			if (Connection.IsConnecting)
				return;
			Task.Run (() => {
				// There's no other devices connected
				if (Connection.ConnectedDevice == null) {
					UpdatePreferredDevice (device);
					Connection.Connect (device);
					return;
				}
				// The device we're connecting to is the same as the one we're connected to
				// Disconnect and then when we get the OnDeviceDisconnected event, we'll attempt
				// recconnection
				else if (Connection.ConnectedDevice.SerialNumber == device.SerialNumber) {
					// The disconnect handler then clears the preferred device and restarts
					// discovery; it does not call Connect directly.
					_userTriesDisconnect = true;
				}
				// Different device so disconnect
				// When the device is disconnected we can attempt a new connection
				else {
					// Picked up by the disconnect handler, which makes this device preferred and
					// calls ConnectDevice again.
					_connectToAfterDisconnect = device;
				}
				Connection.Disconnect (Connection.ConnectedDevice);
			});

		}
		#endregion

		#region Connection

		/// <summary>
		/// Keeps the saved setting and the connection's preferred serial in step.
		/// </summary>
		void UpdatePreferredDevice (Device device) {
			Settings.PreferredDeviceSerial = device.SerialNumber;
			Connection.PreferredSerialNumber = device.SerialNumber;
		}
		/// <summary>
		/// A repeat event for the device already on the model is ignored. The rest runs on a
		/// thread-pool thread. The model takes the device with State reset to Unknown, any queued
		/// device is dropped, discovery stops and logging starts. Then the settings read is
		/// attempted and speed updates are re-evaluated.
		/// </summary>
		void OnDeviceConnectedEvent (Device device) {
			if (Tune.Device == device) {
				return;
			}
			ThreadPool.QueueUserWorkItem (x => {
				NotificationService.HideOverlay();
				PlayConnect ();
				NotificationService.ShowToast ("Connected");
				Tune.Device = device;
				Tune.State = TunePlusStateEnum.Unknown;
				_connectToAfterDisconnect = null;
				Connection.StopDiscovering ();
				Tune.FileLogger.Start (Tune);
				// OnTuneStateChanged, posted after the State assignment above, may also call
				// CheckReadSettings. The _readingSettings flag makes a call return while a read is
				// in progress.
				CheckReadSettings ();
				ToggleSpeedUpdate ();
				if (CurrentView == ViewEnum.EditCurve) {
					TuningViewModel.CancelEditCurve ();
				}
				Tune.Service.OnDeviceConnectedEvent (device);
			});
		}
		/// <summary>
		/// Returns without doing anything when no Tune is connected, a read or authorization is
		/// under way, or the engine is Running. Otherwise it tries the shallow authorization first.
		/// An unauthorized Idle device then has its settings and timing read, curve 1 repaired if
		/// needed, and is authorized by the stored PIN or by asking the user. Because it is async
		/// void, callers continue at the first await, and exceptions are caught here and shown as a
		/// toast.
		/// </summary>
		public async void CheckReadSettings () {
			if (!Tune.Connected || _readingSettings || Authorizing || Tune.State == TunePlusStateEnum.Running)
				return;
			_readingSettings = true;
			try {
				// Do a shallow authorize - based on if we previously connected to this device without errors
				if (!Tune.ShallowAuthorized && AuthorizedDevices.IsDeviceShallowAuthorized (Tune.SerialNumber)) {
					Tune.ShallowAuthorized = true;
					_log.Trace ($"CheckReadSettings: shallow authorize ok ");
				}

				// Shallow authorize failed because the device is running
				if (!Tune.ShallowAuthorized && Tune.State == TunePlusStateEnum.Running) {
					CancelModalAlert ();
					NotificationService.ShowOverlay ("Turn engine off for PIN...", true, TapOverlayAction);
				}
				// Try read all settings and store the given pin in the local authorization store
				else if (!Tune.Authorized && Tune.State == TunePlusStateEnum.Idle) {
					// Authorizing blocks re-entry together with _readingSettings. Both are cleared
					// on every exit path below except the repair path, where the store callback
					// clears them.
					Authorizing = true;
					NotificationService.ShowOverlay ("Reading 123\\Tune+...", true, TapOverlayAction);
					_log.Trace ($"CheckReadSettings: read settings");
					await Tune.Service.ReadSettings();
					// Only the success flag of the timing read is used. A failed read leads to the
					// turn-engine-off overlay below.
					var (success, _) = await Tune.Service.ReadIgnitionTiming ();
					_log.Trace ($"CheckReadSettings: settings and timing read");
					// A non-null result means curve 1 needs repair. The repair is stored, then the
					// curve is cleared and the whole read runs again. _readingSettings and
					// Authorizing are cleared before the rerun so the guard lets it through.
					var fixIgnitionTiming = CheckFixIgnitionTiming.Execute (Tune.IgnitionCurve1);
					if (fixIgnitionTiming != null) {
						NotificationService.ShowOverlay ("Fixing 123\\Tune+...", true, TapOverlayAction);
						// The callback ignores the exception it receives and always reruns the
						// read.
						Tune.Service.StoreIgnitionTiming (Tune.IgnitionCurve1, fixIgnitionTiming, ex => {
							Tune.IgnitionCurve1 = null;
							_readingSettings = false;
							Authorizing = false;
							CheckReadSettings ();
						});
						// Returns early, so the flags stay set and block other calls until the
						// callback clears them.
						return;
					} else {
						_readingSettings = false;
						if (success) {
							// Authorize
							if (AuthorizedDevices.IsDeviceAuthorized (Tune.SerialNumber, Tune.PIN)) {
								_log.Trace ($"CheckReadSettings: Authorized!");
								Tune.Authorized = true;
								Tune.State = TunePlusStateEnum.Idle;
								Authorizing = false;
							}
							// Not authorized - ask the user for the PIN
							else {
								_log.Trace ($"CheckReadSettings: NOT Authorized, ask PIN");
								Authorizing = false;
								AskPinUser ();
							}
							NotificationService.HideOverlay ();
						}
							// Not successful read
						else {
							NotificationService.ShowOverlay ("Turn engine off to read 123\\Tune+...", true);
							Authorizing = false;
						}
					}
				}
				// Reached by the branches that fall through, such as the engine-off overlay or a
				// finished Idle read, so both flags end clear.
				Authorizing = false;
				_readingSettings = false;
			} catch (Exception ex) {
				// Clearing both flags here lets a later state change or connect retry the read.
				_log.Error ($"CheckReadSettings: exception {ex.Message}", ex);
				Authorizing = false;
				_readingSettings = false;
				NotificationService.ShowToast ($"Error reading settings: {ex.Message}");
			}
		}
		/// <summary>
		/// Runs on the main thread. When the engine starts running, any PIN prompt is dismissed and
		/// the read flags are cleared. CheckReadSettings then returns at once and is retried on the
		/// next state change.
		/// </summary>
		void OnTuneStateChanged () {
			_log.Trace ($"OnTuneStateChanged: CheckReadSettings ");
			// Reset deny authorizing
			if (Tune.State == TunePlusStateEnum.Running) {
				_askingPinUser = false;
				_readingSettings = false;
				Authorizing = false;
				CancelModalAlert ();
			}
			CheckReadSettings ();
		}
		/// <summary>
		/// Each change of the adapter State retries the search. StartFindingDevice ignores it
		/// unless the state is On and nothing is connected or connecting.
		/// </summary>
		void OnConnectionPropertyChanged(object sender, PropertyChangedEventArgs e) {
			switch (e.PropertyName) {
			case nameof (DeviceConnection.IsDiscovering):
				break;
			case nameof (DeviceConnection.State):
				StartFindingDevice ();
				break;
			}
		}
		/// <summary>
		/// Tears down per-device state first: the overlay, dialogs, the pending command, file
		/// logging and the data service's link. Speed updates are then re-evaluated without a
		/// device. One of three follow-ups runs, in this order of priority: a user disconnect
		/// clears the preferred device and rediscovers; a queued device becomes preferred and is
		/// connected; otherwise discovery restarts only while IsStarted is true.
		/// </summary>
		void OnDeviceDisconnectedEvent (Device device) {
			NotificationService.HideOverlay();
			CancelModalAlert ();
			NotificationService.ShowToast ("Disconnected");
			PlayDisconnect ();
			_readingSettings = false;
			Tune.Device = null;
			Tune.Service.CancelCommand();
			Tune.FileLogger.Stop();
			Tune.Service.OnDeviceDisconnectedEvent(device);
			ToggleSpeedUpdate ();

			if (_userTriesDisconnect) {
				_log.Trace($"OnDeviceDisconnectedEvent: User disconnected, reset preferred device");
				device.IsPreferred = false;
				Settings.PreferredDeviceSerial = string.Empty;
				Connection.PreferredSerialNumber = string.Empty;
				_userTriesDisconnect = false;
				Connection.StartDiscovering ();
			}
			else if (_connectToAfterDisconnect != null) {
				_log.Trace ($"OnDeviceDisconnectedEvent: connect to new device: {_connectToAfterDisconnect.SerialNumber}");
				device.IsPreferred = false;
				_connectToAfterDisconnect.IsPreferred = true;
				Settings.PreferredDeviceSerial = _connectToAfterDisconnect.SerialNumber;
				Connection.PreferredSerialNumber = _connectToAfterDisconnect.SerialNumber;
				// The queued device stays in _connectToAfterDisconnect until
				// OnDeviceConnectedEvent clears it.
				ConnectDevice (_connectToAfterDisconnect);
			} 
			// This is a regular disconnect or a "connect failed" disconnect
			else if (IsStarted) {
				_log.Trace ($"OnDeviceDisconnectedEvent: Start discovering");
				Connection.StartDiscovering ();
			}
		}
		/// <summary>
		/// The timed-out device is still saved as preferred, so the next discovery of it qualifies
		/// in CheckAutoConnectDevice. The attempt is then cleared and the search restarts.
		/// </summary>
		void OnDeviceAttemptConnectTimeoutEvent (Device device) {
			if (device != null) {
				_log.Trace ($"HandleDeviceAttemptConnectTimeoutEvent: {device.Description}");
				Settings.PreferredDeviceSerial = device.SerialNumber;
				Connection.PreferredSerialNumber = device.SerialNumber;
			} else {
				_log.Trace ($"HandleDeviceAttemptConnectTimeoutEvent: with NULL device (borderline false connect..)");
			}
			NotificationService.ShowToast ("Failed to connect");
			Connection.AttemptConnectDevice = null;
			StartFindingDevice ();
		}
		void OnDeviceDiscoveredEvent (Device device) {
			_log.Trace($"OnDeviceDiscoveredEvent: {device.SerialNumber}");
			CheckAutoConnectDevice (device);
		}
		void OnDeviceRediscoveredEvent (Device device) {
			CheckAutoConnectDevice (device);
		}
		/// <summary>
		/// Auto-connects only when nothing is connected or connecting. Before any device has been
		/// authorized, every discovered device qualifies. After that, only the preferred serial
		/// qualifies. Example: with preferred serial A, discovering B and then A connects only A.
		/// </summary>
		void CheckAutoConnectDevice (Device device) {
			if (Connection.ConnectedDevice == null && !Connection.IsConnecting) {
				if (!AuthorizedDevices.HasAuthorizedDevices || Connection.PreferredSerialNumber == device.SerialNumber) {
					_log.Trace ($"Auto connect to device: {device.SerialNumber}");
					ConnectDevice (device);
				}
			}
		}
		void CheckTimeOutFindDevice (object sender) {
			if ((DateTime.Now - _lastTimeStartDiscovering).TotalMilliseconds > 2000) {
				if (Connection.Devices.Count > 0) {
					_log.Trace ("Timeout discovering devices, select preferred device");
					_timeOutChooseDevice.Dispose ();
				} else {
					_timeOutChooseDevice?.Dispose ();
				}
			}
		}
		#endregion
		#region Ask PIN

		/// <summary>
		/// _readingSettings blocks overlapping reads, _askingPinUser marks an open PIN dialog, and
		/// _dismissedWelcome limits the welcome dialog to one showing per instance.
		/// </summary>
		bool _authorizing;
		bool _dismissedWelcome;
		bool _readingSettings;
		bool _askingPinUser;

		/// <summary>
		/// Compares the entry, of at most 4 characters, with the PIN read from the device. A match
		/// stores the serial and PIN as authorized, marks the model Idle and authorized, and reruns
		/// the speed and read checks. A mismatch shows an alert and opens the prompt again,
		/// repeating until a correct PIN or Cancel.
		/// </summary>
		public async void AskPinUser () {
			NotificationService.HideOverlay(false);
			_askingPinUser = true;
			var result = await DisplaySecureInputAsync ("PIN required", "Please enter your PIN", 4, "Cancel", "Enter");
			_askingPinUser = false;
			if (result.Ok) {
				if (result.Input1 == Tune.PIN) {
					_log.Trace ($"PIN ok, cache it");
					NotificationService.ShowToast ("PIN ok, authorized!");
					AuthorizedDevices.AddOrUpdateAuthorizedDevice (Tune.SerialNumber, Tune.PIN);
					Tune.Authorized = true;
					Tune.State = TunePlusStateEnum.Idle;
					Authorizing = false;
					CheckSpeedScaleAvailability ();
					ToggleSpeedUpdate ();
					// Tune.Authorized is now set, so CheckReadSettings skips its read branch.
					CheckReadSettings ();
				} else {
					_log.Trace ($"Invalid PIN");
					await DisplayAlertAsync ("Invalid PIN", "Invalid PIN, please try again");
					AskPinUser();
				}
			} else {
				// Cancelled by the user, don't prompt again. Reset the tune
				Tune.ResetModel ();
			}
		}
		
		#endregion
		#region Handlers
		/// <summary>
		/// Tapping the overlay cancels a search in progress before hiding it.
		/// </summary>
		void TapOverlayAction () {
			if (Connection.IsDiscovering) {
				Connection.StopDiscovering ();
			}
			NotificationService.HideOverlay (true);
		}
		#endregion

		#region Speed


		/// <summary>
		/// Restarts speed updates when a permission change arrives while the service reports that
		/// authorization is still pending.
		/// </summary>
		void _locationService_PermissionsChanged (object sender, LocationPermissionEventArgs e) {
			if (_locationService.IsAwaitingAuthorization)
				StartUpdateSpeed(Tune);
		}
		public bool GPSAvailable () {
			return _locationService.GpsAvailable ();
		}
		/// <summary>
		/// Returns while already listening, so the LocationChanged handler is added once per start.
		/// Permission is requested, but listening starts without waiting for the answer.
		/// </summary>
		public void StartUpdateSpeed (TunePlus tune) {
			if (_locationService.IsListening)
				return;
			_log.Trace($"StartUpdateSpeed: {_locationService.IsListening}");
			if (!_locationService.HasPermission ()) {
				_locationService.RequestPermission ();
			}
			_locationService.LocationChanged += OnLocationChanged;
			_locationService.Start ();
		}
		/// <summary>
		/// Feeds the GPS speed into the model; the second argument is always 0 here.
		/// </summary>
		void OnLocationChanged(object sender, LocationChangeEventArgs e) {
			Tune.ProcessRawSpeed(e.Speed, 0);
		}
		public void StopUpdateSpeed (TunePlus tune) {
			_locationService.LocationChanged -= OnLocationChanged;
			_locationService.Stop ();
		}
		/// <summary>
		/// GPS runs only while the app is started, a shallow-authorized Tune is connected, and the
		/// speed scale is not RealTime. Any other combination stops it. For example, a connected,
		/// authorized Tune on RealTime stops updates.
		/// </summary>
		public void ToggleSpeedUpdate () {
			var isAllowed = Tune.Connected && Tune.ShallowAuthorized;
			if (IsStarted && isAllowed && Tune.SpeedScale != SpeedScaleEnum.RealTime)
				StartUpdateSpeed(Tune);
			else
				StopUpdateSpeed (Tune);
		}
		#endregion

		/// <summary>
		/// PopAsync is posted to the main thread and not awaited.
		/// </summary>
		public void NavigateBack () {
			_log.Debug ($"NavigateBack");
			Xamarin.Forms.Device.BeginInvokeOnMainThread (() => { App.Navigation.PopAsync (true); });
		}
		#region Proxy
		/// <summary>
		/// Forwarders to the handler passed to the constructor, which satisfy IBaseAppHandler for
		/// the child view models.
		/// </summary>
		public bool IsEmulator => _versionService.IsEmulator;
		public bool IsNetworkActivityIndicatorVisible {
			get { return _appHandler.IsNetworkActivityIndicatorVisible; }
			set { _appHandler.IsNetworkActivityIndicatorVisible = value; }
		}
		public DeviceConnection NativeConnection => _appHandler.NativeConnection;
		public DeviceConnection EmulatorConnection => _appHandler.EmulatorConnection;
		public Task<ModalDialogResult> DisplayAlertAsync (string title, string message, Exception exception = null) {
			return _appHandler.DisplayAlertAsync (title, message, exception);
		}
		public Task<ModalDialogResult> DisplaySecureInputAsync (string title, string message, int maxLength, params string[] buttons) {
			return _appHandler.DisplaySecureInputAsync (title, message, maxLength, buttons);
		}
		public Task<ModalDialogResult> DisplayConfirmationAsync (string title, string message, params string[] buttons) {
			return _appHandler.DisplayConfirmationAsync (title, message, buttons);
		}
		public Task<ModalDialogResult> DisplaySetPINAsync (string title, string message, params string[] buttons) {
			return _appHandler.DisplaySetPINAsync (title, message, buttons);
		}
		public Task<ModalDialogResult> DisplayGetTwoNumbersInputAsync (string title, string message, string hint1,
			string hint2, NumericTypeEnum pNumericType1, NumericTypeEnum pNumericType2, params string[] buttons) {
			return _appHandler.DisplayGetTwoNumbersInputAsync (title, message, hint1, hint2, pNumericType1, pNumericType2,
				buttons);
		}
		public void CancelModalAlert () {
			_appHandler.CancelModalAlert ();
		}
		public void ShowLightStatusBar (bool enable) {
			_appHandler.ShowLightStatusBar (enable);
		}
		public float GetStatusFontSize () {
			return _appHandler.GetStatusFontSize ();
		}
		/// <summary>
		/// Saves the choice, then applies it through the platform lock service.
		/// </summary>
		public void PreventLock (bool preventLock) {
			Settings.PreventLock = preventLock;
			DependencyService.Get<IPreventLockService> ().PreventLock (preventLock);
		}
		public void PromptEnableBluetooth () {
			DependencyService.Get<IBluetoothService>().RequestBluetooth();
		}
		/// <summary>
		/// The connect and disconnect sounds play only while BeepConnectDisconnect is on.
		/// </summary>
		public void PlayConnect () {
			if (!Settings.BeepConnectDisconnect)
				return;
			DependencyService.Get<IAudioService> ().PlayAudioFile ("short_double_high.mp3");
		}
		public void PlayDisconnect () {
			if (!Settings.BeepConnectDisconnect)
				return;
			DependencyService.Get<IAudioService> ().PlayAudioFile ("short_double_low.mp3");
		}

		public Version Version {
			get {
				// Parses the version string from the version service, for example "2.3.1" into a
				// Version. One that does not parse, such as "2.3-beta", gives 0.0.
				if (Version.TryParse (_versionService.Version, out var result))
					return result;
				return new Version ();
			}
		}
		#endregion
		#region Private fields and properties
		DataService _dataService;
		App _app;
		IBaseAppHandler _appHandler;
		ILocationService _locationService;
		IVersionService _versionService;
		DateTime _lastTimeStartDiscovering;
		Timer _timeOutChooseDevice;
		/// <summary>
		/// Set when ConnectDevice targets the device already connected; read and cleared in
		/// OnDeviceDisconnectedEvent.
		/// </summary>
		bool _userTriesDisconnect;
		/// <summary>
		/// Set by ConnectDevice for a different device, used by OnDeviceDisconnectedEvent, and
		/// cleared when a device connects.
		/// </summary>
		Device _connectToAfterDisconnect;
		DeviceConnection _connection;
		bool _overlayVisible;
		bool _overlayBusy;
		string _overlayMessage;
		#endregion
	}
}
