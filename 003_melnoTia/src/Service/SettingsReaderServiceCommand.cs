/*
 * Reads the device's status line by sending "v@" and parsing the first non-blank reply into the
 * tune. The reply supplies the cylinder count, active curve and firmware version, plus battery,
 * temperature and vacuum readings. The three readings are rebuilt as packets with a leading type
 * character and handed to Tune.ProcessData without checksum checks. Success or failure is reported
 * from OnCurrentDataChanged once a reply arrives.
 */
using System;
using System.Linq;
using _zenteRo;
using _123Helpers;
using _melnoTia.Model;
using System.Globalization;

namespace _melnoTia.Service
{
    public class SettingsReaderServiceCommand : TuneServiceCommand
    {
        const string _versionAddress = "v@"; // Read version

        private SystemLog _log = new SystemLog(typeof(SettingsReaderServiceCommand));

        public SettingsReaderServiceCommand(TunePlus tune, DeviceConnection connection, int timeOut) :
            base(tune, connection, TuneServiceCommandEnum.ReadSettings, timeOut)
        {
        }

        /// <summary>
        /// The base start takes no command text here, so the request is written separately right
        /// after it.
        /// </summary>
        public override void OnStart(Action<Exception> callback)
        {
            base.OnStart(callback);
            WriteCommand(_versionAddress);
        }

        public override void OnCurrentDataChanged(string data)
        {
            // Replies that are empty or contain only spaces are ignored, so the command keeps
            // waiting for a real reply or for its timeout.
            bool hasChars = data.Any(fChar => fChar != ' ');
            if (hasChars)
            {
                if (!ParseVersion(data.Trim()))
                {
                    _log.Trace("settings could not be parsed: " + data);
                    OnFailure("Failure executing command");
                    return;
                }
                OnSuccess();
            }
        }

        /// <summary>
        /// Expects at least 11 characters: battery voltage at 0-1, temperature at 2-3, vacuum at
        /// 4-5, cylinder count at 6, curve at 7, version at 9-10; character 8 is unused.
        /// </summary>
        private bool ParseVersion(string data)
        {
            if (data.Length >= 11)
            {
                // Example: the reply "AB12CD41x35" gives packets "AAB", "312" and "2CD", 4
                // cylinders, curve 1, and version 35 / 10, shown as "3.5".
                var batteryPacket = "A" + data.Substring(0, 2);
                var temperaturePacket = "3" + data.Substring(2, 2);
                var vacuumPacket = "2" + data.Substring(4, 2);
                var cylindersText = data.Substring(6, 1);
                var curveText = data.Substring(7, 1);
                var versionText = data.Substring(9, 2);

                int cylinders;
                bool ok1 = int.TryParse(cylindersText, out cylinders);

                int activeCurve;
                bool ok2 = int.TryParse(curveText, out activeCurve);

                double version;
                // The version digits are parsed with the current culture. If any of the three
                // numeric fields fails to parse, the whole reply is rejected.
                bool ok3 = double.TryParse(versionText, out version);

                if (ok1 && ok2 && ok3)
                {
                    Tune.NoCylinders = cylinders;
                    // The invariant culture makes the version use a dot, e.g. "3.5", on any device
                    // locale.
                    Tune.Version = string.Format(CultureInfo.InvariantCulture, "{0:F1}", version / 10.0);
                    Tune.ActiveCurve = activeCurve;
                    Tune.ProcessData(batteryPacket, checkChecksum: false);
                    Tune.ProcessData(temperaturePacket, checkChecksum: false);
                    Tune.ProcessData(vacuumPacket, checkChecksum: false);
                    Tune.FirmwareInfo = "V" + Tune.Version + "-" + cylinders;
                    // The subtitle is rebuilt only when a device is attached. It combines the
                    // serial number, FirmwareInfo and the last-seen time.
                    if (Tune.Device != null)
                    {
                        Tune.Device.SubTitle = "#" + Tune.Device.SerialNumber + ", " + Tune.FirmwareInfo + ", last seen: " + Tune.Device.LastSeenTime.ToString("HH:mm:ss");
                    }
                    _log.Trace("Version: '" + data + "'");
                    return true;
                }
            }
            return false;
        }
    }
}
