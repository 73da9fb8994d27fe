/*
 * Runs Android Bluetooth LE discovery and connection for the DeviceConnection base.
 * StartDiscovering builds a fresh BrspAndroid link and starts a scanner, and every advertisement
 * passes through OnDeviceDiscoveredEvent, which filters devices and then adds or refreshes them.
 * Connect uses that link, so a discovery run must come first; it stops scanning, records
 * AttemptConnectDevice and arms a 15 s timer. A Ready state promotes the attempt to
 * ConnectedDevice, while link failures, profile disconnects and the timer all end in
 * OnAttemptConnectionTimeOut. Adapter broadcasts reach UpdateState, which maps Android states to
 * On or Off.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using _zenteRo;
using _123Helpers;
using Android.App;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.Content;
using Android.OS;
using BRSP;

namespace _lanbeTor
{
	public class DeviceConnectionBLEAndroid : DeviceConnection
	{
		/// <summary>
		/// Passed to every _brsp.Connect call to pick the thread the link connects on.
		/// </summary>
		public ConnectionThreadEnum ConnectionThread { get; set; }

		private readonly SystemLog _log = new SystemLog(typeof(DeviceConnectionBLEAndroid));

		private BluetoothStateReceiver _stateReceiver;
		private BluetoothManager _bluetoothManager;
		private BluetoothLeScanner _bleScanner;
		/// <summary>
		/// Null until the first StartDiscovering, and replaced by a new link on each later run.
		/// </summary>
		private BrspAndroid _brsp;
		/// <summary>
		/// Only the scanner that matches the SDK level is used: _oldScanner below Lollipop,
		/// _scanner from Lollipop on.
		/// </summary>
		private AndroidBLEScanner _oldScanner;
		private BluetoothLeScanner _scanner;
		private BLEScanCallback _scanCallback;
		private bool _firstData;
		/// <summary>
		/// 15000 ms, so a connection attempt that is not Ready after 15 seconds is abandoned.
		/// </summary>
		private const int AttemptConnectionTimeout = 15000;
		private Timer _attemptConnectionTimeoutTimer;
		private Timer _timeoutStaleDevicesTimer;
		private bool _cyclingAdapter;
		private DateTime _startConnectingTime;
		/// <summary>
		/// Set once a connected device is being disconnected, and cleared again by Ready or by the
		/// adapter turning off. While it is set, Disconnect returns early.
		/// </summary>
		private bool _disconnecting;

		/// <summary>
		/// Both timers start disarmed, with infinite due time and period. State is seeded from the
		/// adapter's current state so it is right before the first broadcast arrives.
		/// </summary>
		public DeviceConnectionBLEAndroid(BluetoothManager manager)
		{
			ConnectionThread = AndroidConfig.SuggestedConnectionThread;
			IsPinging = true;
			_bluetoothManager = manager;
			_stateReceiver = new BluetoothStateReceiver(this);
			Application.Context.RegisterReceiver(_stateReceiver, new IntentFilter(BluetoothAdapter.ActionStateChanged));
			UpdateState(manager.Adapter.State);
			_attemptConnectionTimeoutTimer = new Timer(OnAttemptConnectionTimeOut, null, Timeout.Infinite, Timeout.Infinite);
			_timeoutStaleDevicesTimer = new Timer(RemoveTimedOutDevicesTimer, null, Timeout.Infinite, Timeout.Infinite);
		}

		/// <summary>
		/// Fires every second while discovering and passes the current time to the base
		/// RemoveTimedOutDevices.
		/// </summary>
		private void RemoveTimedOutDevicesTimer(object state)
		{
			RemoveTimedOutDevices(DateTime.Now);
		}

		/// <summary>
		/// Each chunk is parsed before listeners get the character event.
		/// </summary>
		private void BrspOnDataReceivedEvent(string data)
		{
			ParseData(data);
			InvokeCharacterReceivedEvent(data);
		}

		/// <summary>
		/// A connect failure reported by the link goes down the same cleanup path as a timeout.
		/// </summary>
		private void BrspOnConnectFailedEvent()
		{
			OnAttemptConnectionTimeOut(null);
		}

		private void BrspOnModeChangedEvent(BrspModeEnum mode)
		{
			_log.Trace("BrspOnModeChangedEvent: " + mode);
		}

		/// <summary>
		/// Only Ready is acted on. The timeout timer is disarmed first, so it cannot cancel an
		/// attempt that has already succeeded.
		/// </summary>
		private void BrspOnStateChangedEvent(BrspStateEnum state)
		{
			_log.Trace("BrspOnStateChangedEvent: " + state);
			if (state == BrspStateEnum.Ready)
			{
				_disconnecting = false;
				_attemptConnectionTimeoutTimer.Change(Timeout.Infinite, Timeout.Infinite);
				ConnectedDevice = AttemptConnectDevice;
				_log.Trace("Device connecting time: " + (DateTime.Now - _startConnectingTime));
				OnDeviceConnected();
			}
		}
			
		/// <summary>
		/// When no attempt is pending, an established link has dropped, so it is torn down and
		/// reported. During an attempt, the drop counts as a failed connect.
		/// </summary>
		private void BrspOnProfileStateDisconnectedEvent()
		{
			_log.Trace("BrspOnProfileStateDisconnectedEvent: " + ConnectedDevice);

			if (!IsConnecting)
			{
				_log.Trace("BrspOnProfileStateDisconnectedEvent: device has disappeared! " + ConnectedDevice);
				_brsp.Disconnect();
				OnDeviceDisconnected();
			}
			else if (IsConnecting)
			{
				_log.Trace("BrspOnProfileStateDisconnectedEvent: existing device disconnected, re-attempt to connect! " + AttemptConnectDevice);
				ConnectedDevice = null;
				OnAttemptConnectionTimeOut(null);
			}
		}

		/// <summary>
		/// Does nothing unless the adapter is On and no discovery is running.
		/// </summary>
		public override void StartDiscovering(bool pUpdateConnectionInfo = false, bool force = false)
		{
			if (State != ConnectionStateEnum.On || IsDiscovering)
			{
				return;
			}
			StopDiscovering();

			_log.Trace("StartDiscovering");
			LastTimeStartDiscovering = DateTime.Now;
			IsDiscovering = true;
			ClearDevices();

			// The first stale-device check runs after 1 s and then once per second.
			_timeoutStaleDevicesTimer.Change(1000, 1000);

			// The handlers are detached before Disconnect so that late events from the old link
			// cannot reach state that now belongs to the new link.
			if (_brsp != null)
			{
				_log.Trace("Disconnecting earlier brsp");
				_brsp.StateChangedEvent -= BrspOnStateChangedEvent;
				_brsp.ModeChangedEvent -= BrspOnModeChangedEvent;
				_brsp.DataReceivedEvent -= BrspOnDataReceivedEvent;
				_brsp.ConnectFailedEvent -= BrspOnConnectFailedEvent;
				_brsp.ProfileStateDisconnectedEvent -= BrspOnProfileStateDisconnectedEvent;

				_brsp.Disconnect();
			}
			_brsp = new BrspAndroid(_bluetoothManager, 1024, 1024);
			_brsp.StateChangedEvent += BrspOnStateChangedEvent;
			_brsp.ModeChangedEvent += BrspOnModeChangedEvent;
			_brsp.DataReceivedEvent += BrspOnDataReceivedEvent;
			_brsp.ConnectFailedEvent += BrspOnConnectFailedEvent;
			_brsp.ProfileStateDisconnectedEvent += BrspOnProfileStateDisconnectedEvent;

			if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
			{
				_scanner = _bluetoothManager.Adapter.BluetoothLeScanner;

				_scanCallback = new BLEScanCallback(OnScanCallback);
				var scanSettings = new ScanSettings.Builder().SetScanMode(Android.Bluetooth.LE.ScanMode.LowLatency)
					.SetCallbackType(ScanCallbackType.AllMatches).Build();

				// The filter list is empty, so every advertisement is reported; filtering happens
				// in OnDeviceDiscoveredEvent. With AllMatches, each repeat advertisement also
				// calls back, which keeps LastSeenTime fresh.
				_scanner.StartScan(new List<ScanFilter>(), scanSettings, _scanCallback);
			}
			else
			{
				// The previous pre-Lollipop scanner is detached and stopped, so only one scanner
				// feeds events.
				if (_oldScanner != null)
				{
					_oldScanner.DeviceDiscoveredEvent -= OnDeviceDiscoveredEvent;
					_oldScanner.StopDiscovering();
				}

				_oldScanner = new AndroidBLEScanner(Application.Context, _bluetoothManager);
				_oldScanner.DeviceDiscoveredEvent += OnDeviceDiscoveredEvent;
				_oldScanner.StartDiscovering();
			}

			// The simulated device is announced on each run without using the radio. TryAdd keys
			// it by serial number, so it is never listed twice.
			if (SimulatedDevice != null)
			{
				Devices.TryAdd(SimulatedDevice.SerialNumber, SimulatedDevice);
				InvokeDeviceDiscoveredEvent(SimulatedDevice);
			}
		}

		public override void StopDiscovering()
		{
			if (!IsDiscovering)
			{
				return;
			}
			_log.Trace("StopDiscovering");
			IsDiscovering = false;
			// An infinite due time stops the timer.
			_timeoutStaleDevicesTimer.Change(Timeout.Infinite, Timeout.Infinite);
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
			{
			try
			{
				// StartDiscovering runs on a pool thread and sets IsDiscovering before the scanner.
				_scanner?.StopScan(_scanCallback);
                _bluetoothManager.Adapter.CancelDiscovery();
			}
			catch (Java.Lang.IllegalStateException e)
			{
				_log.Trace("Error stop discovering: " + e.Message);
			}
			}
			else
			{
				_oldScanner.StopDiscovering();
			}
		}

		/// <summary>
		/// The RSSI argument is dropped; only the raw record bytes go to the handler that both
		/// scanners share.
		/// </summary>
		private void OnScanCallback(BluetoothDevice device, int rssi, ScanRecord scanRecord)
		{
			OnDeviceDiscoveredEvent(device, scanRecord.GetBytes());
		}

		/// <summary>
		/// Advertisements without a parseable serial number are ignored. A new device must also
		/// carry manufacturer data with company identifier 133 that is exactly 4 bytes long, while
		/// a device already listed skips that check.
		/// </summary>
		private void OnDeviceDiscoveredEvent(BluetoothDevice bluetoothDevice, byte[] scanRecord)
		{
            var serialNr = DeviceBLEAndroid.ParseSerialNumber(scanRecord);
			if (string.IsNullOrEmpty(serialNr))
			{
				return;
			}

            _log.Trace("OnDeviceDiscoveredEvent: #" + serialNr);

			var d = GetDevice(serialNr);

			if (d == null)
			{
                var packet = AdvertisementPacket.Parse(scanRecord);
                if (packet?.ManufacturerData == null || packet.CompanyIdentifierCode != 133 || packet.ManufacturerData.Length != 4)
				{
					return;
				}
					
                d = new DeviceBLEAndroid(this, bluetoothDevice, TaskScheduler.Current, scanRecord);

				d.DiscoverTime = DateTime.Now;
				d.LastSeenTime = DateTime.Now;
				OnDiscoverDevice(d);
			}
			else
			{
				d.SignalStrength = d.RSSI;
				d.LastSeenTime = DateTime.Now;
				// The latest BluetoothDevice handle replaces the stored one, so a later Connect
				// uses the current handle.
				d.Native = bluetoothDevice;

				OnRediscoverDevice(d);
			}
		}

		/// <summary>
		/// Linear search of Devices. It returns the first DeviceBLEAndroid whose serial number
		/// matches, skips entries of any other type, and returns null for an empty serial number.
		/// </summary>
		private DeviceBLEAndroid GetDevice(string serialNr)
		{
			foreach (var device in Devices.Values)
			{
                var d = device as DeviceBLEAndroid;

				if (d != null && !string.IsNullOrEmpty(serialNr) && d.SerialNumber == serialNr)
				{
					return d;
				}
			}
			return null;
		}

		/// <summary>
		/// A pending attempt is cancelled through Disconnect, and then Connect is called again for
		/// the new device.
		/// </summary>
		public override void Connect(Device device)
		{
			if (IsConnecting)
			{
				_log.Trace("Already trying to conntect to device");
				Disconnect(AttemptConnectDevice, false, null);
				Connect(device);
				return;
			}
			_startConnectingTime = DateTime.Now;
            var bleDevice = device as DeviceBLEAndroid;

			if (bleDevice == null)
			{
				return;
			}

			StopDiscovering();

			_log.Trace("Connect " + bleDevice.Native.Address);
			AttemptConnectDevice = device;
			_disconnecting = false;
			// The period is infinite, so the timer fires at most once per attempt.
			_attemptConnectionTimeoutTimer.Change(AttemptConnectionTimeout, Timeout.Infinite);

			// On an immediate failure the timer stays armed, but when it fires it finds
			// AttemptConnectDevice null and does nothing.
			if (!_brsp.Connect(bleDevice, ConnectionThread))
			{
				HandleFailedToConnect();
			}
		}

		/// <summary>
		/// Reached from the timer's pool thread, from a link connect failure, or from a profile
		/// disconnect during an attempt. The cast holds because Connect only stores devices that
		/// passed the DeviceBLEAndroid check. The event is raised after the reset, so listeners see
		/// no pending attempt.
		/// </summary>
		private void OnAttemptConnectionTimeOut(object state)
		{
			_attemptConnectionTimeoutTimer.Change(Timeout.Infinite, Timeout.Infinite);
			if (ConnectedDevice == null && AttemptConnectDevice != null)
			{
                var device = (DeviceBLEAndroid) AttemptConnectDevice;
				_log.Trace("OnAttemptConnectionTimeOut: " + device.Native.Address);
				_brsp.Disconnect();
				HandleFailedToConnect();
				InvokeDeviceAttemptConnectTimeoutEvent(device);
			}
		}
			
		/// <summary>
		/// Handles the BT disconnect sound. Resets connected device and attempted device to null.
		/// </summary>
		private void HandleFailedToConnect()
		{
			AttemptConnectDevice = null;
			ConnectedDevice = null;
			PlayDisconnect();
			_log.Trace("Failed to connect.");
		}

		/// <summary>
		/// The callback is stored before the early returns. OnDeviceDisconnected runs whenever the
		/// device is a DeviceBLEAndroid and no disconnect is already in progress, even if nothing
		/// was pending or connected.
		/// </summary>
		public override void Disconnect(Device device, bool hardDisconnect, Action onDisconnected)
		{
			_onDeviceDisconnected = onDisconnected;
            var bleDevice = device as DeviceBLEAndroid;


			if (bleDevice == null || _disconnecting)
			{
				return;
			}

			if (ConnectedDevice == null && AttemptConnectDevice != null)
			{
				_log.Trace("Cancel attempt connect to: " + bleDevice.Native.Address);
				_brsp.Disconnect();
				AttemptConnectDevice = null;
				_brsp.Disconnect();
			}
			else if (ConnectedDevice != null)
			{
				_log.Trace("Disconnect device: " + bleDevice.Native.Address);
				_disconnecting = true;
				AttemptConnectDevice = null;
				_brsp.Disconnect();
			}
			OnDeviceDisconnected();
		}

		/// <summary>
		/// Only clears the device list; the link and the scan are left as they are.
		/// </summary>
		public override void Reset()
		{
			ClearDevices();
		}

		public override void PlayConnect()
		{
			if (!PlaySounds)
			{
				return;
			}
		}

		/// <summary>
		/// Write calls base.Write before sending, and WriteCommand sends without it.
		/// </summary>
		public override bool Write(string data)
		{
			base.Write(data);
			return WriteString(data);
		}

		public override bool WriteCommand(string data)
		{
			return WriteString(data);
		}

		/// <summary>
		/// A simulated device reports success without sending anything. Otherwise a send needs
		/// non-empty data, a connected device and a link in Data mode; in Command mode, for
		/// example, it returns false. LastWriteDateTime changes only on a real send.
		/// </summary>
		private bool WriteString(string data, bool filterResponse = false)
		{
			if (ConnectedDevice is SimulatedDevice)
			{
				return true;
			}
			if (string.IsNullOrEmpty(data) || ConnectedDevice == null || _brsp == null || _brsp.Mode != BrspModeEnum.Data )
			{
				return false;
			}

			_brsp.Write(data);

			LastWriteDateTime = DateTime.Now;
			return true;
		}
			
		public void UpdateState(State androidState)
		{
			_log.Trace("UpdateState: " + androidState + " cycling: " + _cyclingAdapter);

			// While cycling, every state is ignored until the adapter reports disabled and
			// Disconnected. The flag is then cleared and the adapter is switched back on.
			if (_cyclingAdapter)
			{
				if (!BluetoothAdapter.DefaultAdapter.IsEnabled && androidState == Android.Bluetooth.State.Disconnected)
				{
					_cyclingAdapter = false;
					BluetoothAdapter.DefaultAdapter.Enable();
					_log.Trace("Cycling bluetooth: Turning bluetooth ON");
				}
				return;
			}

			// Connecting and On map to On, and Off and TurningOff map to Off. Any other state,
			// such as TurningOn, leaves State unchanged.
			switch (androidState)
			{
			case Android.Bluetooth.State.Connecting:
			case Android.Bluetooth.State.On:
				State = ConnectionStateEnum.On;
				break;

			case Android.Bluetooth.State.Off:
			// TurningOff is treated as Off. State becomes Off first, so the disconnect handlers do
			// not start a scan on the adapter that is going off; then the link is dropped and the
			// list cleared.
			case Android.Bluetooth.State.TurningOff:
				State = ConnectionStateEnum.Off;
				// Ends either the pending attempt or the connected link, whichever exists.
				if (IsConnecting)
				{
					Disconnect(AttemptConnectDevice, false, null);
				}
				else if (ConnectedDevice != null)
				{
					Disconnect(ConnectedDevice, false, null);
				}
				// Cleared so that Disconnect works again once the adapter comes back.
				_disconnecting = false;
				StopDiscovering();
				ClearDevices();
				break;
			}
		}

		[BroadcastReceiver]
		public class BluetoothStateReceiver : BroadcastReceiver
		{
			private readonly DeviceConnectionBLEAndroid _connection;

			public BluetoothStateReceiver()
			{
			}

			public BluetoothStateReceiver(DeviceConnectionBLEAndroid connection)
			{
				_connection = connection;
			}

			/// <summary>
			/// The intent's extras are not read; the current state is taken from the default
			/// adapter instead.
			/// </summary>
			public override void OnReceive(Context context, Intent intent)
			{
				_connection.UpdateState(BluetoothAdapter.DefaultAdapter.State);
			}
		}
	}
}
