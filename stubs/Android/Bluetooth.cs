// Stand-in for Android.Bluetooth (Mono.Android): the adapter with its on/off state and state-change
// broadcasts, LE scanning of the peripherals that Stubs.Radio has in range, and a GATT client whose
// link, service discovery, reads, writes, descriptor writes and notifications reach a
// Stubs.Peripheral. As on Android, one GATT operation is outstanding at a time and the callbacks
// run on the connection's own thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Bluetooth.LE;
using Android.Content;
using Java.Util;
using Stubs;

namespace Android.Bluetooth
{
    public enum State
    {
        Disconnected = 0,
        Connecting = 1,
        Off = 10,
        On = 12,
        TurningOff = 13
    }

    public enum ProfileState
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
        Disconnecting = 3
    }

    public enum ProfileType
    {
        Gatt = 7
    }

    // Other statuses arrive as their numbers: 8 link timeout, 19 ended by the peripheral, 133 error.
    public enum GattStatus
    {
        Success = 0,
        Failure = 257
    }

    // The low four bits give the size in bytes; 0x10 unsigned, 0x20 signed.
    public enum GattFormat
    {
        Uint8 = 17,
        Sint8 = 33
    }

    public enum BluetoothTransports
    {
        Le = 2
    }

    public sealed class BluetoothManager : Java.Lang.Object
    {
        internal BluetoothManager()
        {
        }

        public BluetoothAdapter Adapter
        {
            get { return BluetoothAdapter.DefaultAdapter; }
        }

        public ProfileState GetConnectionState(BluetoothDevice device, ProfileType profile)
        {
            bool connected = Radio.Links.Any(l => l.IsConnected && l.Peripheral.Address == device.Address);
            // This stub answers only Connected or Disconnected, even while a link is still being
            // set up or torn down. Android can also answer Connecting or Disconnecting.
            return connected ? ProfileState.Connected : ProfileState.Disconnected;
        }
    }

    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionStateChanged = "android.bluetooth.adapter.action.STATE_CHANGED";
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";

        private static readonly TimeSpan SwitchTime = TimeSpan.FromMilliseconds(300);
        private static readonly TimeSpan ScanInterval = TimeSpan.FromMilliseconds(300);

        private readonly object _gate = new object();
        private readonly BluetoothLeScanner _leScanner;
        private readonly List<ScanCallback> _scans = new List<ScanCallback>();
        private readonly List<ILeScanCallback> _legacyScans = new List<ILeScanCallback>();
        private readonly Timer _scanTimer;
        private State _state = State.On;
        private bool _switchedOn = true;

        private BluetoothAdapter()
        {
            _leScanner = new BluetoothLeScanner(this);
            _scanTimer = new Timer(_ => ReportAdvertisements());
        }

        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        public State State
        {
            get { return _state; }
        }

        public bool IsEnabled
        {
            get { return _state == State.On; }
        }

        public BluetoothLeScanner BluetoothLeScanner
        {
            get { return IsEnabled ? _leScanner : null; }
        }

        // Starts turning the radio on; State becomes On a moment later.
        public bool Enable()
        {
            Switch(true);
            return true;
        }

        public bool StartLeScan(ILeScanCallback callback)
        {
            lock (_gate)
            {
                if (!IsEnabled || _legacyScans.Contains(callback))
                {
                    return false;
                }
                _legacyScans.Add(callback);
                UpdateScanTimer();
            }
            return true;
        }

        public void StopLeScan(ILeScanCallback callback)
        {
            lock (_gate)
            {
                _legacyScans.Remove(callback);
                UpdateScanTimer();
            }
        }

        // No classic discovery runs; the call succeeds while the radio is on.
        public bool CancelDiscovery()
        {
            return IsEnabled;
        }

        internal void AddScan(ScanCallback callback)
        {
            lock (_gate)
            {
                if (!IsEnabled)
                {
                    throw new Java.Lang.IllegalStateException("BT Adapter is not turned ON");
                }
                if (!_scans.Contains(callback))
                {
                    _scans.Add(callback);
                }
                UpdateScanTimer();
            }
        }

        internal void RemoveScan(ScanCallback callback)
        {
            lock (_gate)
            {
                if (!IsEnabled)
                {
                    throw new Java.Lang.IllegalStateException("BT Adapter is not turned ON");
                }
                _scans.Remove(callback);
                UpdateScanTimer();
            }
        }

        // Turns the radio on or off as the settings switch does, broadcasting each state.
        internal void Switch(bool on)
        {
            lock (_gate)
            {
                if (_switchedOn == on)
                {
                    return;
                }
                _switchedOn = on;
                if (!on)
                {
                    _state = State.TurningOff;
                    _scans.Clear();
                    _legacyScans.Clear();
                    UpdateScanTimer();
                }
            }
            if (!on)
            {
                // The stack tears the links down while turning off, once the apps heard of it.
                BroadcastState();
                MainLooper.Post(() =>
                {
                    foreach (GattLink link in Radio.Links)
                    {
                        link.Disconnect();
                    }
                });
            }
            Phone.After(SwitchTime, () =>
            {
                lock (_gate)
                {
                    if (_switchedOn != on)
                    {
                        return;
                    }
                    // Switching on, State stays Off until this point and then goes straight to On,
                    // with one broadcast. Android first moves to and broadcasts STATE_TURNING_ON
                    // (11), a value this stub's State enum does not have.
                    _state = on ? State.On : State.Off;
                }
                BroadcastState();
            });
        }

        private void BroadcastState()
        {
            Phone.Report("[bluetooth] " + _state);
            Context.Broadcast(new Intent(ActionStateChanged));
        }

        private void UpdateScanTimer()
        {
            bool scanning = _scans.Count > 0 || _legacyScans.Count > 0;
            _scanTimer.Change(scanning ? ScanInterval : Timeout.InfiniteTimeSpan, scanning ? ScanInterval : Timeout.InfiniteTimeSpan);
        }

        // One round of advertisements: LE scan results go to the main thread, legacy ones arrive on
        // the radio's thread.
        private void ReportAdvertisements()
        {
            List<ScanCallback> scans;
            List<ILeScanCallback> legacyScans;
            lock (_gate)
            {
                scans = _scans.ToList();
                legacyScans = _legacyScans.ToList();
            }
            foreach (Peripheral peripheral in Radio.Peripherals.Where(p => p.IsAdvertising))
            {
                byte[] advertisement = peripheral.Advertisement;
                foreach (ScanCallback scan in scans)
                {
                    var result = new ScanResult(new BluetoothDevice(peripheral.Address), peripheral.Rssi, new ScanRecord(advertisement));
                    MainLooper.Post(() =>
                    {
                        lock (_gate)
                        {
                            if (!_scans.Contains(scan))
                            {
                                return;
                            }
                        }
                        scan.OnScanResult(ScanCallbackType.AllMatches, result);
                    });
                }
                foreach (ILeScanCallback scan in legacyScans)
                {
                    scan.OnLeScan(new BluetoothDevice(peripheral.Address), peripheral.Rssi, (byte[])advertisement.Clone());
                }
            }
        }

        public interface ILeScanCallback
        {
            void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord);
        }
    }

    public sealed class BluetoothDevice : Java.Lang.Object
    {
        internal BluetoothDevice(string address)
        {
            Address = address;
        }

        public string Address { get; }

        public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback)
        {
            return ConnectGatt(context, autoConnect, callback, BluetoothTransports.Le);
        }

        // Null while Bluetooth is off, as on Android.
        public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback, BluetoothTransports transport)
        {
            if (!BluetoothAdapter.DefaultAdapter.IsEnabled)
            {
                return null;
            }
            var gatt = new BluetoothGatt(this, callback, autoConnect);
            gatt.Connect();
            return gatt;
        }

        public override bool Equals(object obj)
        {
            return obj is BluetoothDevice other && other.Address == Address;
        }

        public override int GetHashCode()
        {
            return Address.GetHashCode();
        }

        public override string ToString()
        {
            return Address;
        }
    }

    public sealed class BluetoothGatt : Java.Lang.Object
    {
        // A direct connect (autoConnect false) gives up after this long, as Android does.
        private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan RetryInterval = TimeSpan.FromMilliseconds(100);

        private readonly object _gate = new object();
        private readonly BluetoothGattCallback _callback;
        private readonly bool _autoConnect;
        private readonly RadioThread _thread;
        private readonly List<BluetoothGattCharacteristic> _notifying = new List<BluetoothGattCharacteristic>();
        private List<BluetoothGattService> _services = new List<BluetoothGattService>();
        private GattLink _link;
        private bool _connecting;
        private bool _closed;
        private bool _busy;
        private int _attempt;

        internal BluetoothGatt(BluetoothDevice device, BluetoothGattCallback callback, bool autoConnect)
        {
            Device = device;
            _callback = callback;
            _autoConnect = autoConnect;
            _thread = new RadioThread("gatt " + device.Address);
        }

        public BluetoothDevice Device { get; }

        public IList<BluetoothGattService> Services
        {
            get { lock (_gate) { return _services.ToList(); } }
        }

        public bool Connect()
        {
            lock (_gate)
            {
                if (_closed)
                {
                    return false;
                }
                if (_connecting || _link != null)
                {
                    return true;
                }
                _connecting = true;
                int attempt = ++_attempt;
                DateTime deadline = DateTime.UtcNow + ConnectTimeout;
                _thread.Post(() => TryConnect(attempt, deadline));
            }
            return true;
        }

        public void Disconnect()
        {
            GattLink link;
            lock (_gate)
            {
                link = _link;
                if (_connecting)
                {
                    _connecting = false;
                    _attempt++;
                    Callback(c => c.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Disconnected));
                    return;
                }
            }
            if (link != null)
            {
                Drop(link, GattStatus.Success);
            }
        }

        public void Close()
        {
            GattLink link;
            lock (_gate)
            {
                if (_closed)
                {
                    return;
                }
                _closed = true;
                _connecting = false;
                link = _link;
                _link = null;
            }
            if (link != null)
            {
                link.Close();
                _thread.Post(() => link.Peripheral.OnDisconnected(link));
            }
            _thread.Stop();
        }

        public bool DiscoverServices()
        {
            lock (_gate)
            {
                GattLink link = _link;
                if (link == null || _closed)
                {
                    return false;
                }
                _thread.Post(() =>
                {
                    if (!link.IsConnected)
                    {
                        return;
                    }
                    List<BluetoothGattService> services = link.Peripheral.Services.Select(s => s.CopyForClient()).ToList();
                    lock (_gate)
                    {
                        _services = services;
                    }
                    Callback(c => c.OnServicesDiscovered(this, GattStatus.Success));
                });
            }
            return true;
        }

        public BluetoothGattService GetService(UUID uuid)
        {
            lock (_gate)
            {
                return _services.FirstOrDefault(s => s.Uuid.Equals(uuid));
            }
        }

        public bool WriteCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            const int writable = BluetoothGattCharacteristic.PropertyWrite | BluetoothGattCharacteristic.PropertyWriteNoResponse;
            byte[] value = characteristic.GetValue();
            if ((characteristic.Properties & writable) == 0 || value == null)
            {
                return false;
            }
            value = (byte[])value.Clone();
            return Operation(characteristic.Remote, link =>
            {
                GattStatus status = link.Peripheral.OnWriteCharacteristic(link, characteristic.Remote, value);
                return c => c.OnCharacteristicWrite(this, characteristic, status);
            });
        }

        public bool ReadCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            if ((characteristic.Properties & BluetoothGattCharacteristic.PropertyRead) == 0)
            {
                return false;
            }
            return Operation(characteristic.Remote, link =>
            {
                GattStatus status = link.Peripheral.OnReadCharacteristic(link, characteristic.Remote);
                if (status == GattStatus.Success)
                {
                    byte[] value = characteristic.Remote.GetValue();
                    characteristic.SetValue(value == null ? null : (byte[])value.Clone());
                }
                return c => c.OnCharacteristicRead(this, characteristic, status);
            });
        }

        public bool WriteDescriptor(BluetoothGattDescriptor descriptor)
        {
            byte[] value = descriptor.Value;
            if (value == null)
            {
                return false;
            }
            value = (byte[])value.Clone();
            return Operation(descriptor.Remote, link =>
            {
                GattStatus status = link.Peripheral.OnWriteDescriptor(link, descriptor.Remote, value);
                if (status == GattStatus.Success)
                {
                    link.SetDescriptorValue(descriptor.Remote, value);
                }
                return c => c.OnDescriptorWrite(this, descriptor, status);
            });
        }

        // Lets the characteristic's notifications reach the callback (the peripheral sends them once
        // its 0x2902 descriptor is written).
        public bool SetCharacteristicNotification(BluetoothGattCharacteristic characteristic, bool enable)
        {
            lock (_gate)
            {
                if (_link == null || _closed)
                {
                    return false;
                }
                _notifying.Remove(characteristic);
                if (enable)
                {
                    _notifying.Add(characteristic);
                }
            }
            return true;
        }

        // Android's hidden refresh(): forgets the services found so far; the next discovery reads
        // them from the peripheral again.
        internal bool Refresh()
        {
            lock (_gate)
            {
                if (_closed)
                {
                    return false;
                }
                _services = new List<BluetoothGattService>();
                _notifying.Clear();
            }
            return true;
        }

        // A notification from the peripheral: the client's copy takes the value and the callback
        // hears of it if notifications are on for it.
        internal void Deliver(BluetoothGattCharacteristic remote, byte[] value)
        {
            _thread.Post(() =>
            {
                BluetoothGattCharacteristic characteristic;
                lock (_gate)
                {
                    characteristic = _notifying.FirstOrDefault(c => c.Remote == remote);
                }
                if (characteristic == null)
                {
                    return;
                }
                // The callback hears of this value before the next notification sets another.
                characteristic.SetValue(value);
                if (!_closed)
                {
                    _callback.OnCharacteristicChanged(this, characteristic);
                }
            });
        }

        // The link ends: by the phone (Success), by the peripheral or by the radio going off.
        internal void Drop(GattLink link, GattStatus status)
        {
            lock (_gate)
            {
                if (_link != link)
                {
                    return;
                }
                _link = null;
                _busy = false;
                _notifying.Clear();
            }
            link.Close();
            _thread.Post(() => link.Peripheral.OnDisconnected(link));
            Callback(c => c.OnConnectionStateChange(this, status, ProfileState.Disconnected));
            if (_autoConnect && status != GattStatus.Success)
            {
                Connect();
            }
        }

        private void TryConnect(int attempt, DateTime deadline)
        {
            Peripheral peripheral = BluetoothAdapter.DefaultAdapter.IsEnabled ? Radio.Find(Device.Address) : null;
            GattLink link;
            lock (_gate)
            {
                if (!_connecting || attempt != _attempt)
                {
                    return;
                }
                if (peripheral == null)
                {
                    if (!_autoConnect && DateTime.UtcNow >= deadline)
                    {
                        _connecting = false;
                        Callback(c => c.OnConnectionStateChange(this, (GattStatus)133, ProfileState.Disconnected));
                    }
                    else
                    {
                        Phone.After(RetryInterval, () => _thread.Post(() => TryConnect(attempt, deadline)));
                    }
                    return;
                }
                _connecting = false;
                link = new GattLink(peripheral, this);
                _link = link;
                Radio.AddLink(link);
            }
            peripheral.OnConnected(link);
            Callback(c => c.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Connected));
        }

        // Starts a request to the peripheral if none is outstanding; the peripheral's answer and the
        // callback follow on the connection's thread.
        private bool Operation(object remote, Func<GattLink, Action<BluetoothGattCallback>> request)
        {
            GattLink link;
            lock (_gate)
            {
                link = _link;
                if (link == null || _closed || _busy || remote == null)
                {
                    return false;
                }
                _busy = true;
            }
            _thread.Post(() =>
            {
                if (!link.IsConnected)
                {
                    return;
                }
                Action<BluetoothGattCallback> answer = request(link);
                lock (_gate)
                {
                    _busy = false;
                }
                Callback(answer);
            });
            return true;
        }

        private void Callback(Action<BluetoothGattCallback> call)
        {
            _thread.Post(() =>
            {
                if (!_closed)
                {
                    call(_callback);
                }
            });
        }
    }

    public abstract class BluetoothGattCallback : Java.Lang.Object
    {
        protected BluetoothGattCallback()
        {
        }

        public virtual void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
        {
        }

        public virtual void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
        {
        }

        public virtual void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
        {
        }

        public virtual void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
        {
        }

        public virtual void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
        {
        }

        public virtual void OnDescriptorRead(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status)
        {
        }

        public virtual void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status)
        {
        }

        public virtual void OnReliableWriteCompleted(BluetoothGatt gatt, GattStatus status)
        {
        }

        public virtual void OnReadRemoteRssi(BluetoothGatt gatt, int rssi, GattStatus status)
        {
        }
    }

    public class BluetoothGattService : Java.Lang.Object
    {
        private readonly List<BluetoothGattCharacteristic> _characteristics = new List<BluetoothGattCharacteristic>();

        internal BluetoothGattService(UUID uuid)
        {
            Uuid = uuid;
        }

        public UUID Uuid { get; }

        internal IReadOnlyList<BluetoothGattCharacteristic> Characteristics
        {
            get { return _characteristics; }
        }

        internal void AddCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            _characteristics.Add(characteristic);
        }

        public BluetoothGattCharacteristic GetCharacteristic(UUID uuid)
        {
            return _characteristics.FirstOrDefault(c => c.Uuid.Equals(uuid));
        }

        // The copy a client gets on discovery: same table, values as they are now, each part
        // pointing back at the peripheral's own.
        internal BluetoothGattService CopyForClient()
        {
            var copy = new BluetoothGattService(Uuid);
            foreach (BluetoothGattCharacteristic characteristic in _characteristics)
            {
                var c = new BluetoothGattCharacteristic(characteristic.Uuid, characteristic.Properties) { Remote = characteristic };
                c.SetValue(characteristic.GetValue() == null ? null : (byte[])characteristic.GetValue().Clone());
                foreach (BluetoothGattDescriptor descriptor in characteristic.Descriptors)
                {
                    c.AddDescriptor(new BluetoothGattDescriptor(descriptor.Uuid) { Remote = descriptor });
                }
                copy.AddCharacteristic(c);
            }
            return copy;
        }
    }

    public class BluetoothGattCharacteristic : Java.Lang.Object
    {
        // Property bits, as Android numbers them.
        internal const int PropertyRead = 0x02;
        internal const int PropertyWriteNoResponse = 0x04;
        internal const int PropertyWrite = 0x08;
        internal const int PropertyNotify = 0x10;
        internal const int PropertyIndicate = 0x20;

        private readonly List<BluetoothGattDescriptor> _descriptors = new List<BluetoothGattDescriptor>();
        private byte[] _value;

        internal BluetoothGattCharacteristic(UUID uuid, int properties)
        {
            Uuid = uuid;
            Properties = properties;
        }

        public UUID Uuid { get; }

        internal int Properties { get; }

        // On a client's copy: the peripheral's characteristic it stands for.
        internal BluetoothGattCharacteristic Remote { get; set; }

        internal IReadOnlyList<BluetoothGattDescriptor> Descriptors
        {
            get { return _descriptors; }
        }

        internal void AddDescriptor(BluetoothGattDescriptor descriptor)
        {
            _descriptors.Add(descriptor);
        }

        public BluetoothGattDescriptor GetDescriptor(UUID uuid)
        {
            return _descriptors.FirstOrDefault(d => d.Uuid.Equals(uuid));
        }

        public bool SetValue(byte[] value)
        {
            _value = value;
            return true;
        }

        // Little-endian, as Android writes it; false when the value is too short for the offset.
        public bool SetValue(int value, GattFormat formatType, int offset)
        {
            int size = (int)formatType & 0xF;
            if (_value == null)
            {
                _value = new byte[offset + size];
            }
            if (offset + size > _value.Length)
            {
                return false;
            }
            for (int i = 0; i < size; i++)
            {
                _value[offset + i] = (byte)(value >> (8 * i));
            }
            return true;
        }

        public byte[] GetValue()
        {
            return _value;
        }

        // Null when the value is too short, as on Android.
        public Java.Lang.Integer GetIntValue(GattFormat formatType, int offset)
        {
            int size = (int)formatType & 0xF;
            if (_value == null || offset + size > _value.Length)
            {
                return null;
            }
            long result = 0;
            for (int i = 0; i < size; i++)
            {
                result |= (long)_value[offset + i] << (8 * i);
            }
            bool signed = ((int)formatType & 0xF0) == 0x20;
            if (signed && (result & (1L << (8 * size - 1))) != 0)
            {
                result -= 1L << (8 * size);
            }
            return new Java.Lang.Integer((int)result);
        }
    }

    public class BluetoothGattDescriptor : Java.Lang.Object
    {
        // The client characteristic configuration descriptor.
        internal static readonly UUID ClientConfiguration = UUID.FromString("00002902-0000-1000-8000-00805f9b34fb");

        private byte[] _value;

        internal BluetoothGattDescriptor(UUID uuid)
        {
            Uuid = uuid;
        }

        public static IList<byte> EnableIndicationValue
        {
            get { return new byte[] { 0x02, 0x00 }; }
        }

        public UUID Uuid { get; }

        // On a client's copy: the peripheral's descriptor it stands for.
        internal BluetoothGattDescriptor Remote { get; set; }

        internal byte[] Value
        {
            get { return _value; }
        }

        public bool SetValue(byte[] value)
        {
            _value = value;
            return true;
        }
    }
}
