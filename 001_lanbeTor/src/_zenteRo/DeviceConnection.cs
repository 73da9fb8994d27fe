using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using _123FormsControls.Services;
using _123Helpers;
using Xamarin.Forms;

namespace _zenteRo
{
    /// <summary>
    /// Base of the connections to units: the list of found devices keyed by serial number, the
    /// device being connected and the connected one, and the events the app listens to.
    /// Subclasses scan, connect and carry the data.
    /// </summary>
    public class DeviceConnection : BaseObject
    {
        private readonly SystemLog _log = new SystemLog(typeof(DeviceConnection));
        private readonly object _disconnectLock = new object();

        private ConnectionStateEnum _state;
        private bool _isDiscovering;
        private Device _connectedDevice;
        private Device _attemptConnectDevice;

        protected Action _onDeviceDisconnected;

        public event Action<string> CharacterReceivedEvent;
        public event Action<Device> BellEvent;
        public event Action<string> DataWrittenEvent;
        public event Action<Device> DeviceConnectedEvent;
        public event Action<Device> DeviceDisconnectedEvent;
        public event Action<Device> DeviceDiscoveredEvent;
        public event Action<Device> DeviceRediscoveredEvent;
        public event Action<Device> DeviceAttemptConnectTimeoutEvent;

        public ConnectionStateEnum State
        {
            get { return _state; }
            set { RaiseAndSetIfChanged(ref _state, value); }
        }

        public bool IsDiscovering
        {
            get { return _isDiscovering; }
            set { RaiseAndSetIfChanged(ref _isDiscovering, value); }
        }

        /// <summary>
        /// A connect attempt is pending and nothing is connected yet.
        /// </summary>
        public bool IsConnecting
        {
            get { return AttemptConnectDevice != null && ConnectedDevice == null; }
        }

        public bool IsConnected
        {
            get { return ConnectedDevice != null; }
        }

        public ConcurrentDictionary<string, Device> Devices { get; } = new ConcurrentDictionary<string, Device>();

        public Device ConnectedDevice
        {
            get { return _connectedDevice; }
            set
            {
                var previous = _connectedDevice;
                if (!RaiseAndSetIfChanged(ref _connectedDevice, value))
                {
                    return;
                }
                previous?.OnIsConnectedChanged();
                value?.OnIsConnectedChanged();
                RaisePropertyChanged(nameof(IsConnected));
                RaisePropertyChanged(nameof(IsConnecting));
            }
        }

        public Device AttemptConnectDevice
        {
            get { return _attemptConnectDevice; }
            set
            {
                if (RaiseAndSetIfChanged(ref _attemptConnectDevice, value))
                {
                    RaisePropertyChanged(nameof(IsConnecting));
                }
            }
        }

        public SimulatedDevice SimulatedDevice { get; set; }

        public string PreferredSerialNumber { get; set; }

        public bool PlaySounds { get; set; }

        public bool IsEmulator { get; set; }

        public bool IsPinging { get; set; }

        /// <summary>
        /// Seconds after which a device that was not seen again leaves the list.
        /// </summary>
        public int RemoveTimeoutDevices { get; set; }

        public List<string> FilterDeviceNames { get; set; }

        public DateTime LastTimeStartDiscovering { get; set; }

        public DateTime LastWriteDateTime { get; set; }

        public virtual void StartDiscovering(bool updateConnectionInfo = false, bool force = false)
        {
        }

        public virtual void StopDiscovering()
        {
        }

        public virtual void Reset()
        {
        }

        public virtual void Connect(Device device)
        {
            _log.Trace("Connect: " + device?.SerialNumber);
        }

        public virtual void Disconnect(Device device, bool hardDisconnect = false, Action onDisconnected = null)
        {
        }

        public virtual void PlayConnect()
        {
            Play("short_double_high.mp3");
        }

        public void PlayDisconnect()
        {
            Play("short_double_low.mp3");
        }

        /// <summary>
        /// Tells the listeners what is written to the device.
        /// </summary>
        public virtual bool Write(string data)
        {
            LastWriteDateTime = DateTime.Now;
            DataWrittenEvent?.Invoke(data);
            return ConnectedDevice != null;
        }

        public virtual bool WriteCommand(string data)
        {
            return Write(data);
        }

        /// <summary>
        /// The connected device answered: it counts as seen now, so it stays in the list.
        /// </summary>
        public void Ping()
        {
            if (IsPinging && ConnectedDevice != null)
            {
                ConnectedDevice.LastSeenTime = DateTime.Now;
            }
        }

        public void ClearDevices()
        {
            Devices.Clear();
            RaisePropertyChanged(nameof(Devices));
        }

        /// <summary>
        /// Removes the devices not seen for RemoveTimeoutDevices seconds, except the connected
        /// one and the one being connected.
        /// </summary>
        public void RemoveTimedOutDevices(DateTime now)
        {
            var removed = false;
            foreach (var device in Devices.Values)
            {
                if (device == ConnectedDevice || device == AttemptConnectDevice || device == SimulatedDevice)
                {
                    continue;
                }
                if ((now - device.LastSeenTime).TotalSeconds > RemoveTimeoutDevices)
                {
                    removed |= Devices.TryRemove(device.SerialNumber, out _);
                }
            }
            if (removed)
            {
                RaisePropertyChanged(nameof(Devices));
            }
        }

        /// <summary>
        /// A bell character from the device means it could not read the last command.
        /// </summary>
        public void ParseData(string data)
        {
            if (data.Contains('\a'))
            {
                BellEvent?.Invoke(ConnectedDevice);
            }
        }

        public void InvokeCharacterReceivedEvent(string data)
        {
            CharacterReceivedEvent?.Invoke(data);
        }

        public void OnDeviceConnected()
        {
            DeviceConnectedEvent?.Invoke(ConnectedDevice);
        }

        /// <summary>
        /// Clears the connected device and tells the listeners, then calls the callback that
        /// Disconnect was given.
        /// </summary>
        public void OnDeviceDisconnected()
        {
            Device device;
            // The link's own end and the app's disconnect may both report it: only the first
            // one that finds the device tells the listeners.
            lock (_disconnectLock)
            {
                device = ConnectedDevice;
                ConnectedDevice = null;
            }
            if (device != null)
            {
                DeviceDisconnectedEvent?.Invoke(device);
            }

            var onDisconnected = _onDeviceDisconnected;
            _onDeviceDisconnected = null;
            onDisconnected?.Invoke();
        }

        public void OnDiscoverDevice(Device device)
        {
            if (Devices.TryAdd(device.SerialNumber, device))
            {
                RaisePropertyChanged(nameof(Devices));
                InvokeDeviceDiscoveredEvent(device);
            }
            else
            {
                OnRediscoverDevice(device);
            }
        }

        public void OnRediscoverDevice(Device device)
        {
            InvokeDeviceRediscoveredEvent(device);
        }

        public void InvokeDeviceDiscoveredEvent(Device device)
        {
            DeviceDiscoveredEvent?.Invoke(device);
        }

        public void InvokeDeviceRediscoveredEvent(Device device)
        {
            DeviceRediscoveredEvent?.Invoke(device);
        }

        public void InvokeDeviceAttemptConnectTimeoutEvent(Device device)
        {
            DeviceAttemptConnectTimeoutEvent?.Invoke(device);
        }

        private void Play(string sound)
        {
            if (PlaySounds)
            {
                DependencyService.Get<IAudioService>()?.PlayAudioFile(sound);
            }
        }
    }
}
