// Stand-in for the air around the phone's Bluetooth LE radio: the peripherals in range (a
// registry; the phone's start puts the unit stand-in there), the Bluetooth switch, and the links
// a connected GATT client holds to a peripheral. A peripheral derives from Peripheral, lists its
// GATT table in Services and answers reads, writes and descriptor writes; it notifies through its
// GattLink.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Bluetooth;

namespace Stubs
{
    public static class Radio
    {
        private static readonly object Gate = new object();
        private static readonly List<Peripheral> InRange = new List<Peripheral>();
        private static readonly List<GattLink> OpenLinks = new List<GattLink>();

        public static IReadOnlyList<Peripheral> Peripherals
        {
            get { lock (Gate) { return InRange.ToList(); } }
        }

        public static void Add(Peripheral peripheral)
        {
            lock (Gate)
            {
                InRange.Add(peripheral);
            }
        }

        // The peripheral goes out of range: its links drop.
        public static void Remove(Peripheral peripheral)
        {
            lock (Gate)
            {
                InRange.Remove(peripheral);
            }
            foreach (GattLink link in Links.Where(l => l.Peripheral == peripheral))
            {
                link.Disconnect();
            }
        }

        // The user turns Bluetooth on or off in the phone's settings.
        public static void SetBluetooth(bool on)
        {
            BluetoothAdapter.DefaultAdapter.Switch(on);
        }

        internal static Peripheral Find(string address)
        {
            lock (Gate)
            {
                return InRange.FirstOrDefault(p => p.Address == address && p.IsAdvertising);
            }
        }

        internal static List<GattLink> Links
        {
            get { lock (Gate) { return OpenLinks.ToList(); } }
        }

        internal static void AddLink(GattLink link)
        {
            lock (Gate)
            {
                OpenLinks.Add(link);
            }
        }

        internal static void RemoveLink(GattLink link)
        {
            lock (Gate)
            {
                OpenLinks.Remove(link);
            }
        }
    }

    public abstract class Peripheral
    {
        protected Peripheral(string address)
        {
            Address = address;
        }

        // The Bluetooth address, e.g. "00:1E:C0:12:34:56".
        public string Address { get; }

        // The advertisement as a scan record carries it (length-type-value structures).
        public abstract byte[] Advertisement { get; }

        public virtual int Rssi
        {
            get { return -60; }
        }

        // False while switched off: scans do not see it and connects do not reach it.
        public virtual bool IsAdvertising
        {
            get { return true; }
        }

        // The GATT table (built with the stand-ins' internal constructors). A client gets its own
        // copy when it discovers services; the values here are the peripheral's.
        public IList<BluetoothGattService> Services { get; } = new List<BluetoothGattService>();

        // The following run on the link's own thread, one at a time.
        protected internal virtual void OnConnected(GattLink link)
        {
        }

        protected internal virtual void OnDisconnected(GattLink link)
        {
        }

        // Answers a read with the characteristic's value here.
        protected internal virtual GattStatus OnReadCharacteristic(GattLink link, BluetoothGattCharacteristic characteristic)
        {
            return GattStatus.Success;
        }

        protected internal virtual GattStatus OnWriteCharacteristic(GattLink link, BluetoothGattCharacteristic characteristic, byte[] value)
        {
            characteristic.SetValue(value);
            return GattStatus.Success;
        }

        // The link keeps the value (a client configuration is per connection).
        protected internal virtual GattStatus OnWriteDescriptor(GattLink link, BluetoothGattDescriptor descriptor, byte[] value)
        {
            return GattStatus.Success;
        }
    }

    // One connection between the phone (a BluetoothGatt) and a peripheral.
    public sealed class GattLink
    {
        private readonly BluetoothGatt _gatt;
        private readonly ConcurrentDictionary<BluetoothGattDescriptor, byte[]> _descriptorValues = new ConcurrentDictionary<BluetoothGattDescriptor, byte[]>();

        internal GattLink(Peripheral peripheral, BluetoothGatt gatt)
        {
            Peripheral = peripheral;
            _gatt = gatt;
            IsConnected = true;
        }

        public Peripheral Peripheral { get; }

        public bool IsConnected { get; private set; }

        // What the phone last wrote to this descriptor on this link (null: nothing yet).
        public byte[] GetDescriptorValue(BluetoothGattDescriptor descriptor)
        {
            byte[] value;
            return _descriptorValues.TryGetValue(descriptor, out value) ? value : null;
        }

        internal void SetDescriptorValue(BluetoothGattDescriptor descriptor, byte[] value)
        {
            _descriptorValues[descriptor] = value;
        }

        // Sends the characteristic's current value to the phone as a notification or indication.
        // False when the link is down or the phone has not enabled them in the 0x2902 descriptor.
        public bool Notify(BluetoothGattCharacteristic characteristic)
        {
            BluetoothGattDescriptor configuration = characteristic.Descriptors.FirstOrDefault(d => d.Uuid.Equals(BluetoothGattDescriptor.ClientConfiguration));
            byte[] enabled = configuration == null ? null : GetDescriptorValue(configuration);
            if (!IsConnected || enabled == null || enabled.All(b => b == 0))
            {
                return false;
            }
            _gatt.Deliver(characteristic, (byte[])characteristic.GetValue().Clone());
            return true;
        }

        // The peripheral ends the connection (or goes out of range).
        public void Disconnect()
        {
            _gatt.Drop(this, (GattStatus)19);
        }

        internal void Close()
        {
            if (!IsConnected)
            {
                return;
            }
            IsConnected = false;
            Radio.RemoveLink(this);
        }
    }

    // A thread that runs one connection's work in order, as a Bluetooth stack's callback thread.
    internal sealed class RadioThread
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        internal RadioThread(string name)
        {
            new Thread(() =>
            {
                foreach (Action action in _queue.GetConsumingEnumerable())
                {
                    action();
                }
            }) { IsBackground = true, Name = name }.Start();
        }

        internal void Post(Action action)
        {
            if (!_queue.IsAddingCompleted)
            {
                try
                {
                    _queue.Add(action);
                }
                catch (InvalidOperationException)
                {
                    // Stopped meanwhile.
                }
            }
        }

        internal void Stop()
        {
            _queue.CompleteAdding();
        }
    }
}
