using Android.Bluetooth;
using System;

namespace _lanbeTor
{
    using _123Helpers;
    using _zenteRo;
    using System.Threading.Tasks;

    public class DeviceBLEAndroid : Device
    {
        private static SystemLog _log = new SystemLog(typeof(DeviceBLEAndroid));

        public DeviceBLEAndroid(DeviceConnection connection, BluetoothDevice device, TaskScheduler scheduler, byte[] scanRecord) 
            : base(connection)
        {
            Scheduler = scheduler;
            Native = device;
            Packet = AdvertisementPacket.Parse(scanRecord);
            // Byte 1 of the manufacturer data picks the device name. A record shorter than that
            // throws, and no catch wraps this line.
            Description = Device.GetDeviceName(Packet.ManufacturerData[1]);
            SerialNumber = ParseSerialNumber(scanRecord);
            Source = DeviceSource.BluetoothLowEnergy;
        }

        /// <summary>
        /// Returns the serial from manufacturer data bytes 2 and 3, read big-endian and shown as
        /// zero-padded decimal; for bytes 00 08 the result is "00008". If parsing fails it returns
        /// "unknown" and logs the raw record.
        /// </summary>
        public static string ParseSerialNumber(byte[] scanRecord)
        {
            AdvertisementPacket packet = AdvertisementPacket.Parse(scanRecord);

            try
            {
                //0     torvolio45 torvolio4567 0123456789012345 0123456789012345
                //0201061BFF313248803030333031001A79BD5A34B7D60DE063F30FF053F28167B9810100240000000000000000
                //010611FF3132480130303031002D98026382CB85955C8604FA02000000000000
                //010611FF313248883030333031001A6C26F008FC045B1C017007DA019E02D6E4
                //010611FF31324818303031311012000300FB03500021011E009612E01C8223F7
                //010611FF3132480130303032010003E7034B03E1008800400022009A
                //010611FF31324818303031311012000300EF03D70024011E00A3122F0001A1FE
                //010611FF313248883030333031001A6C27F008FC69113403080C003A521BD343
                //010611FF313248883030333031001A6C27F008FC69113403080C003A531BD342

                // serial number is at index 9 and is 2 bytes long:
                // since we have the packet, just use that:
                byte[] serialNumberBytes = AdvertisementPacket.Slice(packet.ManufacturerData, 2, 2);

                // The two bytes become four hex characters with the dashes removed, so the high
                // byte comes first.
                string hex = BitConverter.ToString(new byte[] { serialNumberBytes[0], serialNumberBytes[1] }).Replace("-", "");

                int number;
                // Four hex digits hold at most 65535, so this parse cannot overflow. If it fails
                // anyway, the raw hex string is returned.
                if (int.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out number))
                {
                    // nominal scan packets express an older, two digit SN, and both the mobile
                    // app and our device page expect that format. Converting here instead of
                    // in the scan or upload parsing means checksum computed remains the same as
                    // when the device advertised. Pad so eg "8" appears as "00008"
                    hex = number.ToString().PadLeft(5, '0');
                }
                return hex;
            }
            catch (Exception ex)
            {
                // could at a minimum display SN as unknown.
                _log.Warning("Error parsing advertisement packet: " + ex.Message + " packet: " + BitConverter.ToString(scanRecord), ex);
                return "unknown";
            }
        }

        public BluetoothDevice Native { get; set; }

        public AdvertisementPacket Packet { get; private set; }

        public int RSSI { get; set; }

        /// <summary>
        /// Scheduler the device was discovered on; Connect uses it for
        /// ConnectionThreadEnum.ScanThread.
        /// </summary>
        public TaskScheduler Scheduler { get; private set; }
    }
}
