/*
 * Shows Bluetooth device discovery on a list screen. It copies the devices of a DeviceConnection
 * into an observable list of entry view models and derives a status text and busy flag from the
 * connection's state. The Connection setter subscribes to the connection's property changes, and
 * OnConnectionPropertyChanged sends each relevant change to RefreshDevicesSection or
 * RefreshActivity, which both do their work on the main thread. Both refreshes are skipped until
 * Start has run, and Start calls them once to catch up.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using _zenteRo;
using _123FormsControls;
using _123FormsControls.ViewModels;
using _123Helpers;
using _melnoTia.ViewModels;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Device = _zenteRo.Device;

namespace _melnoTia
{
	public class DeviceListViewModel : BaseViewModel
	{
		private readonly SystemLog _log = new SystemLog(typeof(DeviceListViewModel));

		#region Public properties

		/// <summary>
		/// Rebuilt as a whole by RefreshDevicesSection; entries are not updated in place.
		/// </summary>
		public ObservableCollection<DeviceEntryViewModel> Devices { get; set; } = new ObservableCollection<DeviceEntryViewModel>();

		public AppViewModel AppViewModel { get; private set; }

		#endregion Public properties

		#region Constructors, finalizer, destructor

		public DeviceListViewModel(AppViewModel appViewModel)
		{
			AppViewModel = appViewModel;
		}

        #endregion Constructors, finalizer, destructor

        /// <summary>
        /// Connection must be assigned before Start, because both refresh methods read it once
        /// IsStarted is true.
        /// </summary>
        public override void Start()
        {
            base.Start();

			RefreshActivity();
			RefreshDevicesSection();
        }

		#region Public methods

		#endregion Public methods

		#region Private fields

		private string _status;
		private bool _isBusy;
		private bool _isEnabled;

		#endregion Private fields
		
		#region Private methods

		/// <summary>
		/// Backing field for RestartDiscoveringCommand. The command is created on first access and
		/// then reused, so bindings keep one instance.
		/// </summary>
		private Command _restartDiscovering;

		#endregion Private methods

		#region Public properties

		/// <summary>
		/// Stavova zprava
		/// </summary>
		public string Status
		{
			get => _status;
			set => RaiseAndSetIfChanged(ref _status, value, () => Status);
		}

		/// <summary>
		/// Jestli UI je busy
		/// </summary>
		public bool IsBusy
		{
			get => _isBusy;
			set => RaiseAndSetIfChanged(ref _isBusy, value, () => IsBusy);
		}

		/// <summary>
		/// Jestli UI je mozne pouzit
		/// </summary>
		public bool IsEnabled
		{
			get => _isEnabled;
			set => RaiseAndSetIfChanged(ref _isEnabled, value, () => IsEnabled);
		}
		/// <summary>
		/// Refresh command
		/// </summary>
		public Command RestartDiscoveringCommand => _restartDiscovering ?? (_restartDiscovering = new Command(RestartDiscovering));

		/// <summary>
		/// Created lazily like the restart command, and every device entry receives this same
		/// instance.
		/// </summary>
		private Command<Device> _selectDeviceCommand;
		/// <summary>
		/// Select zarizeni
		/// </summary>
		public Command<Device> SelectDeviceCommand => _selectDeviceCommand ?? (_selectDeviceCommand = new Command<Device>(SelectDevice));
		#endregion Public properties
		
		private DeviceConnection _connection;
		/// <summary>
		/// Device connection
		/// </summary>
		public DeviceConnection Connection
		{
			get => _connection;
			set
			{
				// Returning early on the same instance keeps the handler from being attached
				// twice.
				if (_connection == value)
					return;

				// Detaching from the previous connection stops its changes from reaching this view
				// model once it is replaced.
				if (_connection != null)
					_connection.PropertyChanged -= OnConnectionPropertyChanged;

				_connection = value;

				if (_connection != null)
					_connection.PropertyChanged += OnConnectionPropertyChanged;
			}
		}

		/// <summary>
		/// Zmena v seznamu zarizeni
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnConnectionDevicesChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			RefreshDevicesSection();
		}

		/// <summary>
		/// Vraci model pro selectovane zarizeni
		/// </summary>
		/// <param name="device"></param>
		/// <returns></returns>
		private DeviceEntryViewModel GetDevice(Device device)
		{
			// Linear search on SerialNumber that returns the first match, or null when no entry
			// has that serial number.
			foreach (var entry in Devices)
			{
				if (entry.Device.SerialNumber == device.SerialNumber)
				{
					return entry;
				}
			}
			return null;
		}

		/// <summary>
		/// Zvolene zarizeni
		/// </summary>
		/// <param name="device"></param>
		private void SelectDevice(Device device)
		{
			AppViewModel.ConnectDevice(device);
		}

		/// <summary>
		/// Resetuje zjistovani zarizeni
		/// </summary>
		private void RestartDiscovering()
		{
			// Discovery is not restarted while a device is connected, and the call then does
			// nothing.
			if (Connection.ConnectedDevice != null)
				return;

			_log.Trace("Restart discovering");
			AppViewModel.StartFindingDevice();
		}

		/// <summary>
		/// Updatuje devices sekci
		/// </summary>
		public void RefreshDevicesSection()
		{
			// Requests made before Start are dropped, since Start performs a full refresh itself.
			if (!IsStarted)
				return;

			// The rebuild is queued on the main thread so the bound collection changes on the UI
			// thread.
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
			// Invalidate all devices
			foreach (var device in Devices)
					device.Device = null;

				Devices.Clear();

				// Add active devices
				foreach (var device in Connection.Devices.Values)
				{
					// Every entry gets the shared SelectDeviceCommand, so tapping any row ends in
					// AppViewModel.ConnectDevice.
					var deviceVm = new DeviceEntryViewModel(device, SelectDeviceCommand);
					Devices.Add(deviceVm);
				}

				// Refreshes the status too, so a State or ConnectedDevice change updates both the
				// list and the status text. This queues a second main-thread action.
				RefreshActivity();
			});
		}

		/// <summary>
		/// Updatuje aktivitu
		/// </summary>
		private void RefreshActivity()
		{
			if (!IsStarted)
				return;

			Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
				// None and Off are handled the same way. In any state other than these and On,
				// Status and IsBusy keep their previous values.
				if (Connection.State == ConnectionStateEnum.Off || Connection.State == ConnectionStateEnum.None)
				{
					IsBusy = false;
					Status = "Bluetooth disabled";
				}
			else if (Connection.State == ConnectionStateEnum.On)
				{
					// Refresh bottom activity indicator
					AppViewModel.IsNetworkActivityIndicatorVisible = Connection.IsDiscovering;

					// Change status
					var status = Connection.IsDiscovering ? "Searching..." : "Search devices";

					// Connecting takes precedence over connected, which takes precedence over the
					// discovery text. Example: IsDiscovering true, IsConnecting false and a
					// connected device present give Status "Connected to" plus its serial number,
					// while IsBusy stays true.
					if (Connection.IsConnecting)
					{
						status = "Connecting to " + Connection.AttemptConnectDevice?.SerialNumber + "...";
					}
					else if (Connection.ConnectedDevice != null)
					{
						status = "Connected to " + Connection.ConnectedDevice?.SerialNumber;
					}

					Status = status;

					// IsBusy
					IsBusy = Connection.IsDiscovering;
				}
			});
		}

		/// <summary>
		/// Zmena v connection property
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnConnectionPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// IsDiscovering and IsConnecting only refresh the status. State, ConnectedDevice and
			// Devices rebuild the list, which also refreshes the status. Other property names are
			// ignored.
			switch (e.PropertyName)
			{
				case nameof(Connection.IsDiscovering):
				case nameof(Connection.IsConnecting):
					RefreshActivity();
					break;

				case nameof(Connection.State):
				case nameof(Connection.ConnectedDevice):
				case nameof(Connection.Devices):
					RefreshDevicesSection();
					break;
			}
		}
	}
}
