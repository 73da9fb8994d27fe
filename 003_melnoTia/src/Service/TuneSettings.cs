/*
 * Exposes app preferences as typed properties over an ISettingsHandler key-value store. Strings
 * and bools pass straight through, with one key per setting and a default for each bool. Enum
 * settings are stored as their names. When nothing is stored, an enum getter writes the default
 * back before returning it, so later reads find a value.
 */
using _123Helpers;

namespace _melnoTia.Service
{
    public class TuneSettings
    {
        private readonly ISettingsHandler _handler;

        public TuneSettings(ISettingsHandler handler)
        {
            _handler = handler;
        }

        /// <summary>
        /// True when a preferred device serial is stored and is not empty.
        /// </summary>
        public bool HasPreferredDevice
        {
            get
            {
                return !string.IsNullOrEmpty(PreferredDeviceSerial);
            }
        }

        public string LastAuthor
        {
            get
            {
                return _handler.GetString("LastAuthor");
            }
            set
            {
                _handler.SetString("LastAuthor", value);
            }
        }

        /// <summary>
        /// The last file is kept per device under "DeviceFileName_" plus the serial, so serial 1234
        /// uses the key "DeviceFileName_1234".
        /// </summary>
        public string GetLastFile(string serialNumber)
        {
            return _handler.GetString("DeviceFileName_" + serialNumber);
        }

        public void SetLastFile(string serialNumber, string fileName)
        {
            _handler.SetString("DeviceFileName_" + serialNumber, fileName);
        }

        public string NewPIN
        {
            get
            {
                return _handler.GetString("NewPIN");
            }
            set
            {
                _handler.SetString("NewPIN", value);
            }
        }

        /// <summary>
        /// Defaults to true when nothing is stored.
        /// </summary>
        public bool PreventLock
        {
            get
            {
                return _handler.GetBool("PreventLock", true);
            }
            set
            {
                _handler.SetBool("PreventLock", value);
            }
        }

        /// <summary>
        /// Stored under the key "BellService" rather than the property name, and defaults to true.
        /// </summary>
        public bool BeepConnectDisconnect
        {
            get
            {
                return _handler.GetBool("BellService", true);
            }
            set
            {
                _handler.SetBool("BellService", value);
            }
        }

        public string PreferredDeviceSerial
        {
            get
            {
                return _handler.GetString("PreferredDeviceSerial");
            }
            set
            {
                _handler.SetString("PreferredDeviceSerial", value);
            }
        }

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public bool ShowSimulator
        {
            get
            {
                return _handler.GetBool("ShowSimulator", false);
            }
            set
            {
                _handler.SetBool("ShowSimulator", value);
            }
        }

        /// <summary>
        /// An empty value stores and returns Auto. A non-empty value that is not an enum name makes
        /// Enum.Parse throw.
        /// </summary>
        public RotationPreferenceEnum Rotation
        {
            get
            {
                string str = _handler.GetString("Rotation");
                if (string.IsNullOrEmpty(str))
                {
                    this.Rotation = RotationPreferenceEnum.Auto;
                    return RotationPreferenceEnum.Auto;
                }
                return (RotationPreferenceEnum)System.Enum.Parse(typeof(RotationPreferenceEnum), str);
            }
            set
            {
                _handler.SetString("Rotation", value.ToString());
            }
        }

        /// <summary>
        /// Follows the same pattern as Rotation, with Celcius as the default.
        /// </summary>
        public _123Helpers.TemperatureScaleEnum TemperatureScale
        {
            get
            {
                string str = _handler.GetString("TemperatureScale");
                if (string.IsNullOrEmpty(str))
                {
                    this.TemperatureScale = TemperatureScaleEnum.Celcius;
                    return TemperatureScaleEnum.Celcius;
                }
                return (TemperatureScaleEnum)System.Enum.Parse(typeof(TemperatureScaleEnum), str);
            }
            set
            {
                _handler.SetString("TemperatureScale", value.ToString());
            }
        }

        /// <summary>
        /// Defaults to KPH, which is stored on the first read.
        /// </summary>
        public _123Helpers.SpeedScaleEnum SpeedScale
        {
            get
            {
                string str = _handler.GetString("SpeedScale");
                if (string.IsNullOrEmpty(str))
                {
                    this.SpeedScale = SpeedScaleEnum.KPH;
                    return SpeedScaleEnum.KPH;
                }
                return (SpeedScaleEnum)System.Enum.Parse(typeof(SpeedScaleEnum), str);
            }
            set
            {
                _handler.SetString("SpeedScale", value.ToString());
            }
        }

        /// <summary>
        /// Defaults to CentimeterHg, which is stored on the first read.
        /// </summary>
        public _123Helpers.PressureScaleEnum PressureScale
        {
            get
            {
                string str = _handler.GetString("PressureScale");
                if (string.IsNullOrEmpty(str))
                {
                    this.PressureScale = PressureScaleEnum.CentimeterHg;
                    return PressureScaleEnum.CentimeterHg;
                }
                return (PressureScaleEnum)System.Enum.Parse(typeof(PressureScaleEnum), str);
            }
            set
            {
                _handler.SetString("PressureScale", value.ToString());
            }
        }

        /// <summary>
        /// Accepts the text labels "24-Hour" and "12-Hour" as well as enum names. A label is
        /// rewritten as the matching enum name, and an empty value also maps to Clock24H.
        /// </summary>
        public _123Helpers.ClockScaleEnum ClockScale
        {
            get
            {
                string str = _handler.GetString("ClockScale");
                if (string.IsNullOrEmpty(str) || str == "24-Hour")
                {
                    this.ClockScale = ClockScaleEnum.Clock24H;
                    return ClockScaleEnum.Clock24H;
                }
                if (str == "12-Hour")
                {
                    this.ClockScale = ClockScaleEnum.Clock12H;
                    return ClockScaleEnum.Clock12H;
                }

                // TryParse always overwrites scale, so a string it cannot parse yields the enum's
                // zero value.
                ClockScaleEnum scale = ClockScaleEnum.Clock24H;
                System.Enum.TryParse(str, out scale);
                return scale;
            }
            set
            {
                _handler.SetString("ClockScale", value.ToString());
            }
        }

        /// <summary>
        /// Defaults to Volt12 and stores that default when the value is empty. A non-empty string
        /// that TryParse cannot read yields the enum's zero value and is not rewritten.
        /// </summary>
        public _123Helpers.BatteryScaleEnum BatteryScale
        {
            get
            {
                string str = _handler.GetString("BatteryScale");
                BatteryScaleEnum scale = BatteryScaleEnum.Volt12;
                if (string.IsNullOrEmpty(str))
                {
                    this.BatteryScale = scale;
                }
                else
                {
                    System.Enum.TryParse(str, out scale);
                }
                return scale;
            }
            set
            {
                _handler.SetString("BatteryScale", value.ToString());
            }
        }
    }
}
