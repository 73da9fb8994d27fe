using System;
using System.Linq;
using _zenteRo;
using _123Helpers;
using _melnoTia.Model;
using System.Globalization;

namespace _melnoTia.Service
{
    /// <summary>
    /// Reads the unit's version string and fills in cylinders, version, active curve and the
    /// related settings.
    /// </summary>
    public class SettingsReaderServiceCommand : TuneServiceCommand
    {
        const string _versionAddress = "v@"; // Read version

        private SystemLog _log = new SystemLog(typeof(SettingsReaderServiceCommand));

        public SettingsReaderServiceCommand(TunePlus tune, DeviceConnection connection, int timeOut) :
            base(tune, connection, TuneServiceCommandEnum.ReadSettings, timeOut)
        {
        }

        public override void OnStart(Action<Exception> callback)
        {
            base.OnStart(callback);
            WriteCommand(_versionAddress);
        }

        public override void OnCurrentDataChanged(string data)
        {
            // Blank or all-space replies are ignored and the command keeps waiting instead of
            // failing.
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
        /// Expects at least 11 characters: ignition style at 0-1, cylinders at 2-3, constant at
        /// 4-5, cylinder count at 6, curve at 7, version at 9-10; character 8 is unused.
        /// </summary>
        private bool ParseVersion(string data)
        {
            if (data.Length >= 11)
            {
                // The prefixed pieces are passed to ProcessData as if they were replies to those
                // addresses.
                var ignStyleAddress = "A" + data.Substring(0, 2);
                var cylinderAddress = "3" + data.Substring(2, 2);
                var constantAddress = "2" + data.Substring(4, 2);
                var cylIndex = data.Substring(6, 1);
                var curveAddress = data.Substring(7, 1);
                var versionAddress = data.Substring(9, 2);

                int cylinders;
                bool ok1 = int.TryParse(cylIndex, out cylinders);

                int curveAddr;
                bool ok2 = int.TryParse(curveAddress, out curveAddr);

                double version;
                bool ok3 = double.TryParse(versionAddress, out version);

                if (ok1 && ok2 && ok3)
                {
                    Tune.NoCylinders = cylinders;
                    // The version digits are tenths, so "23" becomes "2.3", always with a dot.
                    Tune.Version = string.Format(CultureInfo.InvariantCulture, "{0:F1}", version / 10.0);
                    Tune.ActiveCurve = curveAddr;
                    Tune.ProcessData(ignStyleAddress, checkChecksum: false);
                    Tune.ProcessData(cylinderAddress, checkChecksum: false);
                    Tune.ProcessData(constantAddress, checkChecksum: false);
                    Tune.FirmwareInfo = "V" + Tune.Version + "-" + cylinders;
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
