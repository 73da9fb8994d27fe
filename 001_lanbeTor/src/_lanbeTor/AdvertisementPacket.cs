/*
 * Decodes raw BLE advertising data into an AdvertisementPacket. Parse walks the byte array as a
 * sequence of length-type-data fields and copies each field's payload with Slice. It then fills
 * the property that matches the field type and skips field types it does not handle. Any exception
 * during decoding is logged and turns the whole result into null.
 */
using Java.Util;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Util;
using System;
using _123Helpers;

namespace _lanbeTor
{
    public class AdvertisementPacket
    {
        #region members

        private static readonly string Tag = typeof(AdvertisementPacket).Name;
        private static SystemLog _log = new SystemLog(typeof(AdvertisementPacket));

        #endregion

        #region construction

        public AdvertisementPacket()
        {
            UUIDS = new List<UUID>();
        }

        #endregion

        #region properties

        public AdvertisementFlag Flag { get; set; }
        public List<UUID> UUIDS { get; set; }
        public string ShortName { get; set; }
        public string Name { get; set; }
        public int CompanyIdentifierCode { get; set; }
        public byte[] ManufacturerData { get; set; }
        public float MinSlaveConnectionInterval { get; set; }
        public float MaxSlaveConnectionInterval { get; set; }
        public int TransmitPower { get; set; }

        #endregion

        #region functions

        /// <summary>
        /// Each field starts with a length byte that counts the type byte plus the payload. A field
        /// with length 3 at i=0 has its type at 1, its payload at 2 and 3, and the next field at 4.
        /// A length byte of 0 ends the walk, as does reaching the last two bytes.
        /// </summary>
        public static AdvertisementPacket Parse(byte[] advertisedData)
        {
            var result = new AdvertisementPacket();
            try
            {
                string hex = BitConverter.ToString(advertisedData);
                Log.Info(Tag, "Hex: " + hex);
                for (int i = 0; i < advertisedData.Length - 2;)
                {
                    // when big endian we need to invert
                    int length = advertisedData[i];
                    if (length == 0) break;
                    int type = advertisedData[i + 1];
                    // A length of 1 gives empty data.
                    byte[] data = Slice(advertisedData, i + 2, length - 1);
                    if (!BitConverter.IsLittleEndian)
                    {
                        data = data.Reverse().ToArray();
                    }
                    Log.Info(Tag, string.Format("EIR: type: {0} length {1}", type, length));
                    // Advances by the bytes actually copied; when Slice cut the payload short at
                    // the end of the array, i lands exactly on the array end and the loop stops.
                    i += 2 + data.Length;

                    switch (type)
                    {
                        case (int)AdvertisementType.LOCAL_NAME_COMPLETE:
                            result.Name = Encoding.ASCII.GetString(data);
                            break;
                        case (int)AdvertisementType.FLAGS:
                            result.Flag = (AdvertisementFlag)data[0];
                            break;
                        case (int)AdvertisementType.LIST_128_BIT_SERVICE_CLASS_UUID_COMPLETE:
                        case (int)AdvertisementType.LIST_128_BIT_SERVICE_CLASS_UUID_MORE_AVAILABLE:
                            // A payload that is not a whole number of 16-byte UUIDs is ignored
                            // entirely.
                            if (data.Length % 16 != 0) break;
                            int amount = data.Length / 16;
                            for (int x = 0; x < amount; x++)
                            {
                                byte[] next = Slice(data, x * 16, 16);
                                // Each 16-byte entry is read as two 64-bit halves in host byte
                                // order. Bytes 8-15 become the most significant bits and are
                                // passed first to the UUID constructor.
                                long part1 = BitConverter.ToInt64(next, 0);
                                long part2 = BitConverter.ToInt64(next, 8);
                                UUID uuid = new UUID(part2, part1);
                                result.UUIDS.Add(uuid);
                                Log.Info(Tag, "Found uuid: " + uuid);
                            }
                            break;
                        case (int)AdvertisementType.LIST_16_BIT_SERVICE_CLASS_UUID_INCOMPLETE:
                        case (int)AdvertisementType.LIST_16_BIT_SERVICE_CLASS_UUID_COMPLETE:
                            int offset = 0;
                            // The loop counts down the field length, which includes the type byte.
                            // A length of 5 (payload of 4 bytes) reads two UUIDs and stops at 1.
                            while (length > 1)
                            {
                                int uuid16 = data[offset++];
                                uuid16 += data[offset++] << 8;
                                length -= 2;
                                // The low byte comes first, and the value is padded to eight hex
                                // digits on the SIG base UUID. For example, 0x180F gives
                                // 0000180f-0000-1000-8000-00805f9b34fb, the BatteryServiceId in
                                // Brsp.
                                result.UUIDS.Add(UUID.FromString(string.Format("{0:x8}-0000-1000-8000-00805f9b34fb", uuid16)));
                            }
                            break;
                        case (int)AdvertisementType.NAME_SHORT:
                            result.ShortName = Encoding.ASCII.GetString(data);
                            break;
                        case (int)AdvertisementType.SLAVE_CONNECTION_INTERVAL_RANGE:
                            // Raw values count 1.25 ms steps, so raw 16-bit values of 6 and 12
                            // give 7.5 and 15.
                            result.MinSlaveConnectionInterval = BitConverter.ToUInt16(data, 0) * 1.25f;
                            result.MaxSlaveConnectionInterval = BitConverter.ToUInt16(data, 2) * 1.25f;
                            break;
                        case (int)AdvertisementType.TRANSMIT_POWER:
                            // The byte is a signed dBm value, -127 to 127.
                            result.TransmitPower = (sbyte)data[0];
                            break;
                        case (int)AdvertisementType.MANUFACTURER_SPECIFIC_DATA:
                            // The first two payload bytes form the company code; a payload shorter
                            // than two bytes makes ToInt16 throw, so Parse returns null.
                            result.CompanyIdentifierCode = BitConverter.ToInt16(Slice(data, 0, 2), 0);
                            if (data.Length > 2)
                            {
                                result.ManufacturerData = Slice(data, 2, data.Length - 2);
                                Log.Info(Tag, "ManufacturerData: " + BitConverter.ToString(result.ManufacturerData));
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Trace("Error parsing advertisement: " + ex.Message);
                return null;
            }

            return result;
        }

        /// <summary>
        /// Returns an empty array for a length of 0. A range past the end is cut short at the end.
        /// </summary>
        public static byte[] Slice(byte[] source, int start, int length)
        {
            // Example of the cut: a source of 10 bytes with start 8 and length 5 yields only the 2
            // bytes at 8 and 9.
            if (length == 0)
            {
                return new byte[0];
            }

            if (start + length > source.Length)
            {
                length = source.Length - start;
            }

            byte[] toreturn = new byte[length];

            for (int i = 0; i < length; i++)
            {
                toreturn[i] = source[start + i];
            }
            return toreturn;
        }

        #endregion
    }
}
