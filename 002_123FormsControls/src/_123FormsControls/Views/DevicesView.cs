/*
 * Table listing a DeviceConnection's devices under a "Devices" section whose first row is a search
 * cell. The connection's PropertyChanged events are posted to the main thread. They call
 * RefreshActivity, which updates the search cell's title, spinner and enabled state, or
 * RefreshDevicesSection, which rebuilds the device rows and ends by calling RefreshActivity. Both
 * return early until IsStarted is true, so Connection must be set before starting, and AppHandler
 * too once the state is On. Taps go out through DeviceSelected and SearchDevicesTapped.
 */
using System;
using System.Collections.Generic;
using _zenteRo;
using _123Helpers;
using _123FormsControls.ViewModels;
using Xamarin.Forms;
using System.ComponentModel;
using _123FormsControls.Services;

namespace _123FormsControls.Views
{
	public class DevicesView : TableView
	{
		ActivityViewCell _searchDevicesCell;
		TableSection _devicesSection;
		bool _isStarted;
		DeviceConnection _connection;
		SystemLog _log = new SystemLog(typeof(DevicesView));
		/// <summary>
		/// Current device rows; replaced on every rebuild and enabled or disabled by
		/// RefreshActivity.
		/// </summary>
		List<DeviceViewCellOld> _deviceCells = new List<DeviceViewCellOld>();

		public DevicesView()
		{			
			Intent = TableIntent.Form;

			var root = new TableRoot("");

			HasUnevenRows = true;

			Root = root;

			_devicesSection = new TableSection("Devices");

			root.Add(_devicesSection);

			_searchDevicesCell = new ActivityViewCell();
			_searchDevicesCell.Title = "Start searching devices";
			_searchDevicesCell.Icon = BaseApp.SearchIcon;
			_searchDevicesCell.IconSize = BaseApp.IconSize;
			_searchDevicesCell.IsActive = true;

			// Runs the callback, then rebuilds the rows; the rebuild does nothing before start.
			_searchDevicesCell.Tapped += (sender, args) => 
			{
				if (SearchDevicesTapped != null) {
					SearchDevicesTapped();
				}

				RefreshDevicesSection();
			};

			_devicesSection.Add(_searchDevicesCell);
		}

		/// <summary>
		/// Device rows pick up the new size by being rebuilt.
		/// </summary>
		public void RefreshIconSizes()
		{
			_searchDevicesCell.IconSize = BaseApp.IconSize;
			RefreshDevicesSection();
		}

		public Action<_zenteRo.Device> DeviceSelected { get; set; }
		public Action SearchDevicesTapped { get; set; }						
		public IBaseAppHandler AppHandler { get; set; }

		public bool  IsStarted
		{ 
			get
			{ 
				return _isStarted;
			} 
			set
			{ 
				// Stored first because both refreshes check it.
				_isStarted = value;

				RefreshActivity();
				RefreshDevicesSection();								
			} 
		}

		public DeviceConnection Connection
		{
			get
			{ 
				return _connection; 
			}
			set
			{ 
				// Unhooking stops the old connection from refreshing this view.
				if (_connection != null) {
					_connection.PropertyChanged -= OnConnectionPropertyChanged;
				}

				_connection = value; 

				if (_connection != null) {
					_connection.PropertyChanged += OnConnectionPropertyChanged;
				}

				Xamarin.Forms.Device.BeginInvokeOnMainThread(() => 
				{					
					RefreshActivity();
					RefreshDevicesSection();
				});
			}
		}

		void OnConnectionPropertyChanged (object sender, PropertyChangedEventArgs args)
		{
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() => 
			{
				// The discovery and connecting flags only touch the search cell; state and device
				// changes rebuild the rows.
				switch (args.PropertyName)
				{
					case nameof (Connection.IsDiscovering):
					case nameof (Connection.IsConnecting):
						RefreshActivity();
						break;

					case nameof (Connection.State):
					case nameof (Connection.ConnectedDevice):
					case nameof (Connection.Devices):
						RefreshDevicesSection();
						break;
				}
			});
		}

		/// <summary>
		/// The device argument is ignored and the whole section is rebuilt.
		/// </summary>
		void HandleDeviceDiscovered(_zenteRo.Device device)
		{
			Xamarin.Forms.Device.BeginInvokeOnMainThread(RefreshDevicesSection);
		}

		void RefreshDevicesSection()
		{
			if (IsStarted == false) {
				return;
			}

			// Clearing Device unhooks each old row from its device before the row is dropped.
			foreach (var cell in _devicesSection) {
				var deviceCell = cell as DeviceViewCellOld;

				if (deviceCell != null) {
					deviceCell.Device = null;
				}
			}

			// Re-adding keeps the search cell first.
			_devicesSection.Clear();
			_devicesSection.Add(_searchDevicesCell);

			_deviceCells = new List<DeviceViewCellOld>();

			foreach (_zenteRo.Device device in Connection.Devices.Values)
			{
				var cell = new DeviceViewCellOld
				{
					Device = device,
					IconSize = BaseApp.IconSize
				};

				// Reads cell.Device at tap time.
				cell.Tapped += (sender, args) =>
				{
					if (DeviceSelected != null)
					{
						DeviceSelected(cell.Device);
					}
				};

				_deviceCells.Add(cell);
			}

			_devicesSection.Add(_deviceCells);
			OnModelChanged();

			RefreshActivity();
		}

		void RefreshActivity()
		{
			if (IsStarted == false) {
				return;
			}

			// Off or None shows "Bluetooth disabled" and leaves the search cell tappable.
			if (Connection.State == ConnectionStateEnum.Off ||
				Connection.State == ConnectionStateEnum.None)
			{
				_searchDevicesCell.Title = "Bluetooth disabled";
				_searchDevicesCell.IsActive = Connection.IsDiscovering || Connection.IsConnecting;
				_searchDevicesCell.IsEnabled = true;
			}
			else if (_connection.State == ConnectionStateEnum.On)
			{
				// Needs AppHandler to be set.
				AppHandler.IsNetworkActivityIndicatorVisible = Connection.IsDiscovering;

				var title = "";

				// Example: discovering, not connecting, preferred serial "42" and nothing
				// connected gives "Searching for #42..."; the connecting title uses
				// AttemptConnectDevice's serial instead. Combinations that match no branch leave
				// the title empty.
				if (Connection.IsDiscovering == false && Connection.IsConnecting == false && string.IsNullOrEmpty(Connection.PreferredSerialNumber) && Connection.ConnectedDevice == null)
				{
					title = "Start searching devices";
				}
				else if (Connection.IsDiscovering == true && string.IsNullOrEmpty(Connection.PreferredSerialNumber) && Connection.ConnectedDevice == null)
				{
					title = "Searching devices...";
				}				
				else if (Connection.IsDiscovering == true && Connection.IsConnecting == false && !string.IsNullOrEmpty(Connection.PreferredSerialNumber) && Connection.ConnectedDevice == null)
				{
					title = "Searching for #" + Connection.PreferredSerialNumber + "...";
				}
				else if (Connection.IsDiscovering == false && Connection.IsConnecting == true && !string.IsNullOrEmpty(Connection.PreferredSerialNumber) && Connection.ConnectedDevice == null)
				{
					title = "Connecting to #" + Connection.AttemptConnectDevice.SerialNumber + "...";
				}
				else if (Connection.ConnectedDevice != null)
				{
					title = "Connected to " + Connection.ConnectedDevice.SerialNumber;
				}				
				
				if (_deviceCells != null)
				{
					foreach (DeviceViewCellOld cell in _deviceCells)
					{
						// Device rows are disabled while a connection attempt runs.
						cell.IsEnabled = !(Connection.IsConnecting);												
					}
				}
				
				// Searching is offered only while no device is connected.
				var isSearchEnabled = Connection.ConnectedDevice == null;
				
				_searchDevicesCell.Title = title;

				_searchDevicesCell.IsActive = Connection.IsDiscovering || Connection.IsConnecting;

				_searchDevicesCell.IsEnabled = isSearchEnabled;								
			}

			
			// Runs whatever the state and tints the icon by the enabled flag.
			if (_searchDevicesCell.IconLabel != null)
			{
				_searchDevicesCell.IconLabel.TextColor = _searchDevicesCell.IsEnabled ? SharedStyles.IconColor : SharedStyles.DisabledIconColor;
			}

			// A failure here is logged rather than passed to the caller.
			try
			{
				OnModelChanged();
			}
			catch (Exception e)
			{
				_log.Error(e);
			}
		}
	}
}
