// Stand-in for the ignition unit's Bluetooth LE side (a device, not rebuilt): it advertises the
// unit (flags, manufacturer data with company id 133 and the 4 bytes kind, name index, serial
// high, serial low, and the BRSP service UUID) and carries the serial line over the BRSP service:
// the phone writes Rx, the unit notifies Tx in packets of at most 20 bytes once the phone has
// enabled it, Info is read and Mode written during the phone's handshake, and Rts (always 0: ready)
// can be enabled too. The unit from unit.txt is in range from the start.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Android.Bluetooth;
using Java.Util;

namespace Stubs
{
    public sealed class UnitPeripheral : Peripheral
    {
        const string ServiceId = "DA2B84F1-6279-48DE-BDC0-AFBEA0226079";
        const string InfoId = "99564A02-DC01-4D3C-B04E-3BB1EF0571B2";
        const string ModeId = "A87988B9-694C-479C-900E-95DFA6C00A24";
        const string RxId = "BF03260C-7205-4C25-AF43-93B1C299D159";
        const string TxId = "18CDA784-4BD3-4370-85BB-BFED91EC86AF";
        const string RtsId = "FDD6B4D3-046D-4330-BDEC-1FD0C90CB43B";

        static UnitPeripheral _inRange;

        readonly BluetoothGattCharacteristic _tx;
        readonly BluetoothGattCharacteristic _rx;
        GattLink _link;

        UnitPeripheral(Unit unit)
            : base("00:1E:C0:00:" + (unit.SerialNumber >> 8).ToString("X2") + ":" + (unit.SerialNumber & 0xFF).ToString("X2"))
        {
            Unit = unit;
            var service = new BluetoothGattService(UUID.FromString(ServiceId));
            var info = new BluetoothGattCharacteristic(UUID.FromString(InfoId), BluetoothGattCharacteristic.PropertyRead);
            info.SetValue(new byte[] { unit.Kind, 0 });
            service.AddCharacteristic(info);
            service.AddCharacteristic(new BluetoothGattCharacteristic(UUID.FromString(ModeId), BluetoothGattCharacteristic.PropertyRead | BluetoothGattCharacteristic.PropertyWrite));
            _rx = new BluetoothGattCharacteristic(UUID.FromString(RxId), BluetoothGattCharacteristic.PropertyWrite | BluetoothGattCharacteristic.PropertyWriteNoResponse);
            service.AddCharacteristic(_rx);
            _tx = Notifying(TxId);
            service.AddCharacteristic(_tx);
            var rts = Notifying(RtsId);
            rts.SetValue(new byte[] { 0 });
            service.AddCharacteristic(rts);
            Services.Add(service);
            unit.Send += Send;
        }

        /// <summary>
        /// The unit of unit.txt, next to the phone from the start.
        /// </summary>
        public static UnitPeripheral InRange
        {
            get
            {
                if (_inRange == null)
                {
                    var unit = new Unit(Path.Combine(AppContext.BaseDirectory, "Unit", "unit.txt"), Path.Combine(Phone.DataFolder, "unit-memory.txt"));
                    _inRange = new UnitPeripheral(unit);
                    Radio.Add(_inRange);
                }
                return _inRange;
            }
        }

        public Unit Unit { get; }

        public override byte[] Advertisement
        {
            get
            {
                // The service UUID goes least significant byte first.
                return new byte[] { 2, 0x01, 0x06, 7, 0xFF, 133, 0, Unit.Kind, Unit.NameIndex, (byte)(Unit.SerialNumber >> 8), (byte)Unit.SerialNumber, 17, 0x07 }
                    .Concat(Convert.FromHexString(ServiceId.Replace("-", "")).Reverse())
                    .ToArray();
            }
        }

        static BluetoothGattCharacteristic Notifying(string id)
        {
            var characteristic = new BluetoothGattCharacteristic(UUID.FromString(id), BluetoothGattCharacteristic.PropertyNotify | BluetoothGattCharacteristic.PropertyIndicate);
            characteristic.AddDescriptor(new BluetoothGattDescriptor(BluetoothGattDescriptor.ClientConfiguration));
            return characteristic;
        }

        protected internal override void OnConnected(GattLink link)
        {
            _link = link;
        }

        protected internal override void OnDisconnected(GattLink link)
        {
            if (_link == link)
            {
                _link = null;
            }
        }

        protected internal override GattStatus OnWriteCharacteristic(GattLink link, BluetoothGattCharacteristic characteristic, byte[] value)
        {
            characteristic.SetValue(value);
            if (characteristic == _rx)
            {
                Unit.Receive(Encoding.ASCII.GetString(value));
            }
            return GattStatus.Success;
        }

        void Send(string data)
        {
            var link = _link;
            var bytes = Encoding.ASCII.GetBytes(data);
            for (var i = 0; link != null && i < bytes.Length; i += 20)
            {
                lock (_tx)
                {
                    _tx.SetValue(bytes.Skip(i).Take(20).ToArray());
                    link.Notify(_tx);
                }
            }
        }
    }
}
