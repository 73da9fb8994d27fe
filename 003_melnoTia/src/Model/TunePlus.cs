/*
 * Keeps the live readings of a connected device and updates them from short text packets.
 * ProcessData checks a packet's length and checksum, reads a hex command digit, and hands the
 * two-character payload to a DoubleParameter, to ProcessLights or to ProcessRPMLimit. Changing
 * Device, calling Clear, or moving State from Running to Idle runs ResetModel, which returns
 * parameters to their defaults and clears the speed window. ProcessRawSpeed turns GPS speed into
 * km/h or mph and keeps Speed as a three-sample moving average, guarded by a lock on the sample
 * queue. Most properties raise change notifications through RaiseAndSetIfChanged.
 */
namespace _melnoTia.Model
{
    using _zenteRo;
    using _123Helpers;
    using _melnoTia.Service;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    public enum TunePlusStateEnum
    {
        Unknown,
        Idle,
        Running,
        ServiceCommand,
        Error,
        WriteTunePlusSettings,
        WriteConfig,
        WriteChassis,
    }

    public class TunePlus : BaseObject
    {
        public const int BaudRate = 38400;
        public const int Latency = 5;

        /// <summary>
        /// A checked packet has four characters: a command digit, two payload characters and a
        /// checksum. Unchecked packets drop the checksum and have three.
        /// </summary>
        private const int DataPacketSize = 4;

        private readonly SystemLog _log = new SystemLog(typeof(TunePlus));

        /// <summary>
        /// Fixed en-US culture for parsing the RPM limit payload, so the result does not depend on
        /// the current culture.
        /// </summary>
        private readonly CultureInfo _provider = new CultureInfo("en-US");

        private Device _device;

        private bool _authorized;

        private bool _shallowAuthorized;

        private TunePlusStateEnum _state;

        private bool _hasGPS;

        private string _version;

        private string _firmwareInfo = string.Empty;

        private bool _immobilized;

        private bool _shiftIndicator;

        private bool _isTuning;

        private bool _isSwitchingTuning;

        private bool _isLambda;

        private int _speed;

        private int _rpm;

        private int _rpmLimit;

        /// <summary>
        /// Stays at 1 until a lights packet reports the active curve.
        /// </summary>
        private int _activeCurve = 1;

        private SpeedScaleEnum _speedScale = SpeedScaleEnum.KPH;

        private BatteryScaleEnum _batteryScale = BatteryScaleEnum.Volt12;

        private InjectionCurve _injectionCurve1;
        private InjectionCurve _injectionCurve2;

        private IgnitionTiming _ignitionCurve1;
        private IgnitionTiming _ignitionCurve2;

        /// <summary>
        /// Previous GPS reading in m/s. ProcessRawSpeed compares each new reading with it, and
        /// ResetModel sets it to zero.
        /// </summary>
        private double _lastRawSpeed;

        /// <summary>
        /// Holds at most three recent speeds for the moving average, and also serves as the lock
        /// object for that average.
        /// </summary>
        private Queue<double> _speedSamples = new Queue<double>();

        /// <summary>
        /// Running sum of the values in _speedSamples. ComputeAverage keeps it in step, so the mean
        /// needs no loop.
        /// </summary>
        private double _totalSpeed;

        private int _averageSpeed;

        /// <summary>
        /// Each parameter pairs a raw range, written in hex, with a value range. For example, RPM
        /// takes input 0x00–0xA0 (0–160) against 0–8000. TimeAdjust defaults to 0x20 (32), midway
        /// through its 2–62 input range. The two battery parameters share one name and the same
        /// 0.22 factor but cover separate ranges: 0x19–0x22 against 5.5–7.5, and 0x32–0x44 against
        /// 11–15.
        /// </summary>
        public TunePlus()
        {
            FileLogger = new TuneFileLogger();

            State = TunePlusStateEnum.Unknown;
            RPMParameter = new DoubleParameter {
                Name = "RPM",
                DefaultValue = ParseHex("00"),
                MinInputValue = ParseHex("00"),
                MaxInputValue = ParseHex("A0"),
                MinValue = 0,
                MaxValue = 8000,
            };

            IgnitionAdvance = new DoubleParameter {
                Name = "IgnitionAdvance",
                DefaultValue = ParseHex("00"),
                MinInputValue = ParseHex("00"),
                MaxInputValue = ParseHex("FA"),
                MinValue = 0,
                MaxValue = 50,
            };

            Vacuum = new DoubleParameter {
                Name = "Vacuum",
                DefaultValue = ParseHex("00"),
                MinInputValue = ParseHex("00"),
                MaxInputValue = ParseHex("C8"),
                MinValue = -1,
                MaxValue = 1.0,
            };

            Temperature = new DoubleParameter {
                Name = "Temperature",
                DefaultValue = ParseHex("0A"),
                MinInputValue = ParseHex("0A"),
                MaxInputValue = ParseHex("81"),
                MinValue = -20,
                MaxValue = 100,
            };
            CoilCurrent = new DoubleParameter {
                Name = "CoilCurrent",
                DefaultValue = ParseHex("00"),
                MinInputValue = ParseHex("00"),
                MaxInputValue = ParseHex("22"),
                MinValue = 0,
                MaxValue = 6,
            };

            Lambda = new DoubleParameter {
                Name = "Lambda",
                DefaultValue = ParseHex("00"),
                MinInputValue = ParseHex("00"),
                MaxInputValue = ParseHex("0A"),
                MinValue = 0,
                MaxValue = 10,
            };

            TimeAdjust = new DoubleParameter {
                Name = "TimeAdjust",
                DefaultValue = ParseHex("20"),
                MinInputValue = ParseHex("02"),
                MaxInputValue = ParseHex("3E"),
                MinValue = -3,
                MaxValue = 3.0,
            };

            InjectionTime = new DoubleParameter {
                Name = "InjectionTime",
                DefaultValue = ParseHex("00"),
                MinInputValue = ParseHex("00"),
                MaxInputValue = ParseHex("64"),
                MinValue = 0,
                MaxValue = 10,
            };

            BatteryVoltage6 = new DoubleParameter {
                Name = "BatteryVoltage",
                DefaultValue = ParseHex("19"),
                MultiplyInputBy = 0.22f,
                MinInputValue = ParseHex("19"),
                MaxInputValue = ParseHex("22"),
                MinValue = 5.5,
                MaxValue = 7.5,
            };
            BatteryVoltage12 = new DoubleParameter {
                Name = "BatteryVoltage",
                DefaultValue = ParseHex("32"),
                MultiplyInputBy = 0.22f,
                MinInputValue = ParseHex("32"),
                MaxInputValue = ParseHex("44"),
                MinValue = 11,
                MaxValue = 15,
            };

            // Must come after every parameter is built, because ResetModel calls ResetToDefault on
            // each. With no device yet, Connected is false, so all parameters are reset.
            ResetModel();
        }

        public static readonly List<string> NameSignatures = new List<string>() { "123\\TUNEPLUS", "123\\TUNE", "123\\TUNE+" };

        /// <summary>
        /// Assigning the same device does nothing. Any new value, including null, clears
        /// authorization, PIN, firmware text, both ignition curves, tuning and speed, raises
        /// Connected and Device, then calls ResetModel. Because _device is set first, ResetModel
        /// sees the new connection state. A null device therefore also resets vacuum, temperature
        /// and battery readings, while a new device leaves them as they were.
        /// </summary>
        public Device Device
        {
            get {
                return _device;
            }

            set {
                if (_device == value)
                {
                    return;
                }

                _device = value;
                Authorized = false;
                ShallowAuthorized = false;
                PIN = string.Empty;
                FirmwareInfo = string.Empty;
                IgnitionCurve1 = null;
                IgnitionCurve2 = null;
                IsTuning = false;
                Speed = 0;
                Description = null;
                RaisePropertyChanged(() => Connected);
                RaisePropertyChanged(() => Device);

                ResetModel();
            }
        }

        public bool Authorized
        {
            get { return _authorized; }
            set { RaiseAndSetIfChanged(() => Authorized, ref _authorized, value); }
        }

        public bool ShallowAuthorized
        {
            get { return _shallowAuthorized; }
            set { RaiseAndSetIfChanged(() => ShallowAuthorized, ref _shallowAuthorized, value); }
        }

        public DataService Service { get; set; }

        public TuneFileLogger FileLogger { get; private set; }

        public string PIN { get; set; }

        public bool Connected => Device != null;

        public string SerialNumber => Device == null ? "" : Device.SerialNumber;

        /// <summary>
        /// Setting the current state again is ignored. Leaving Running for Idle resets the model.
        /// Entering Running calls Changed on eight parameters, all but TimeAdjust and
        /// InjectionTime. The State notification is raised last, after these side effects.
        /// </summary>
        public TunePlusStateEnum State
        {
            get { return _state; }
            set
            {
                if (_state == value)
                {
                    return;
                }

                TunePlusStateEnum lastState = _state;
                _state = value;
                _log.Trace("Tune state: " + value);
                switch (_state)
                {
                    case TunePlusStateEnum.Idle:
                        if (lastState == TunePlusStateEnum.Running)
                        {
                            ResetModel();
                        }
                        break;

                    case TunePlusStateEnum.Running:
                        RPMParameter.Changed();
                        IgnitionAdvance.Changed();
                        Vacuum.Changed();
                        Temperature.Changed();
                        Lambda.Changed();
                        CoilCurrent.Changed();
                        BatteryVoltage6.Changed();
                        BatteryVoltage12.Changed();
                        break;
                }

                RaisePropertyChanged(() => State);
            }
        }

        public bool HasGPS
        {
            get { return _hasGPS; }
            set { RaiseAndSetIfChanged(() => HasGPS, ref _hasGPS, value); }
        }

        public string Version
        {
            get { return _version; }
            set { RaiseAndSetIfChanged(() => Version, ref _version, value); }
        }

        /// <summary>
        /// True once FirmwareInfo holds any text. The Device setter empties it again.
        /// </summary>
        public bool FirmwareRead => _firmwareInfo != string.Empty;

        public string FirmwareInfo
        {
            get { return _firmwareInfo; }
            set { RaiseAndSetIfChanged(() => FirmwareInfo, ref _firmwareInfo, value); }
        }

        public bool Immobilized
        {
            get { return _immobilized; }
            set { RaiseAndSetIfChanged(() => Immobilized, ref _immobilized, value); }
        }

        public int ActiveCurve
        {
            get { return _activeCurve; }
            set { RaiseAndSetIfChanged(() => ActiveCurve, ref _activeCurve, value); }
        }

        public bool ShiftIndicator
        {
            get { return _shiftIndicator; }
            set { RaiseAndSetIfChanged(() => ShiftIndicator, ref _shiftIndicator, value); }
        }

        public bool IsTuning
        {
            get { return _isTuning; }
            set { RaiseAndSetIfChanged(() => IsTuning, ref _isTuning, value); }
        }

        public bool IsSwitchingTuning
        {
            get { return _isSwitchingTuning; }
            set { RaiseAndSetIfChanged(() => IsSwitchingTuning, ref _isSwitchingTuning, value); }
        }

        public bool IsLambda
        {
            get { return _isLambda; }
            set { RaiseAndSetIfChanged(() => IsLambda, ref _isLambda, value); }
        }

        public int NoCylinders { get; set; }

        public TunePlusDescription Description { get; set; }

        public SpeedScaleEnum SpeedScale
        {
            get { return _speedScale; }
            set { RaiseAndSetIfChanged(() => SpeedScale, ref _speedScale, value); }
        }

        public BatteryScaleEnum BatteryScale
        {
            get { return _batteryScale; }
            set { RaiseAndSetIfChanged(() => BatteryScale, ref _batteryScale, value); }
        }

        public int Speed
        {
            get { return _speed; }
            set { RaiseAndSetIfChanged(() => Speed, ref _speed, value); }
        }

        public int RPM
        {
            get { return _rpm; }
            set { RaiseAndSetIfChanged(() => RPM, ref _rpm, value); }
        }

        public int RPMLimit
        {
            get { return _rpmLimit; }
            set { RaiseAndSetIfChanged(() => RPMLimit, ref _rpmLimit, value); }
        }

        /// <summary>
        /// Compares the current RPM with 8000, the top of RPMParameter's value range. It does not
        /// read RPMLimit.
        /// </summary>
        public bool HasRPMLimit => _rpm == 8000;

        public DoubleParameter RPMParameter { get; set; }

        public DoubleParameter Temperature { get; set; }

        public DoubleParameter Vacuum { get; set; }

        public DoubleParameter Lambda { get; set; }

        public DoubleParameter IgnitionAdvance { get; set; }

        public DoubleParameter CoilCurrent { get; set; }

        public DoubleParameter BatteryVoltage6 { get; set; }

        public DoubleParameter BatteryVoltage12 { get; set; }

        public DoubleParameter InjectionTime { get; set; }

        /// <summary>
        /// Filled by ProcessData and reset by ResetModel, but not exposed outside the class.
        /// </summary>
        private DoubleParameter TimeAdjust { get; set; }

        public InjectionCurve InjectionCurve1
        {
            get { return _injectionCurve1; }
            set { RaiseAndSetIfChanged(() => InjectionCurve1, ref _injectionCurve1, value); }
        }

        public InjectionCurve InjectionCurve2
        {
            get { return _injectionCurve2; }
            set { RaiseAndSetIfChanged(() => InjectionCurve2, ref _injectionCurve2, value); }
        }

        public IgnitionTiming IgnitionCurve1
        {
            get { return _ignitionCurve1; }
            set { RaiseAndSetIfChanged(() => IgnitionCurve1, ref _ignitionCurve1, value); }
        }

        public IgnitionTiming IgnitionCurve2
        {
            get { return _ignitionCurve2; }
            set { RaiseAndSetIfChanged(() => IgnitionCurve2, ref _ignitionCurve2, value); }
        }

        /// <summary>
        /// Forwards to Service, which must be assigned before this is called.
        /// </summary>
        public void Advance()
        {
            _log.Trace("Advance");
            Service.Advance();
        }

        public void Retard()
        {
            _log.Trace("Retard");
            Service.Retard();
        }

        /// <summary>
        /// Drops all four curves and resets the readings. Unlike the Device setter, it keeps the
        /// device, authorization and firmware text.
        /// </summary>
        public void Clear()
        {
            IgnitionCurve1 = null;
            IgnitionCurve2 = null;
            InjectionCurve1 = null;
            InjectionCurve2 = null;
            ResetModel();
        }

        /// <summary>
        /// Parses bare hex digits, e.g. "A0" gives 160. int.Parse throws FormatException on
        /// anything that is not hex.
        /// </summary>
        private static int ParseHex(string hex)
        {
            return int.Parse(hex, NumberStyles.HexNumber);
        }

        /// <summary>
        /// Vacuum, temperature and both battery readings are reset only when no device is
        /// connected, so they keep their last values across a Running-to-Idle change. The speed
        /// window and its sum are cleared under the same lock ProcessRawSpeed uses, before Speed is
        /// zeroed.
        /// </summary>
        public void ResetModel()
        {
            _log.Trace("ResetModel");
            RPMParameter.ResetToDefault();
            IgnitionAdvance.ResetToDefault();
            if (!Connected)
            {
                Vacuum.ResetToDefault();
                Temperature.ResetToDefault();
                BatteryVoltage6.ResetToDefault();
                BatteryVoltage12.ResetToDefault();
            }
            CoilCurrent.ResetToDefault();
            Lambda.ResetToDefault();
            TimeAdjust.ResetToDefault();
            InjectionTime.ResetToDefault();
            IsTuning = false;
            IsSwitchingTuning = false;
            ShiftIndicator = false;
            IsLambda = false;
            _lastRawSpeed = 0;
            lock (_speedSamples)
            {
                _speedSamples.Clear();
                _totalSpeed = 0;
            }
            Speed = 0;
        }

        /// <summary>
        /// The payload is two decimal digits. The first becomes ActiveCurve; the second is a flag
        /// pair where 1 sets IsTuning and 2 sets ShiftIndicator, so "13" means curve 1 with both
        /// flags on. A non-digit in either position changes nothing. A second digit above 3 still
        /// sets ActiveCurve but leaves both flags as they were.
        /// </summary>
        private void ProcessLights(string data)
        {
            // Active map=1bit; Switch done=1bit
            bool activeOk = int.TryParse(data[0].ToString(CultureInfo.InvariantCulture), out int activeCurve);
            bool indicatorsOk = int.TryParse(data[1].ToString(CultureInfo.InvariantCulture), out int indicators);
            if (!activeOk || !indicatorsOk)
            {
                return;
            }

            ActiveCurve = activeCurve;
            switch (indicators)
            {
                case 0:
                    IsTuning = false;
                    ShiftIndicator = false;
                    break;
                case 1:
                    IsTuning = true;
                    ShiftIndicator = false;
                    break;
                case 2:
                    IsTuning = false;
                    ShiftIndicator = true;
                    break;
                case 3:
                    IsTuning = true;
                    ShiftIndicator = true;
                    break;
            }
        }

        /// <summary>
        /// The payload counts hundreds of RPM, so "45" gives 4500. An unparsable payload leaves
        /// RPMLimit unchanged.
        /// </summary>
        private void ProcessRPMLimit(string data)
        {
            bool ok = int.TryParse(data, NumberStyles.Integer, _provider, out int rpmLimit);
            if (ok)
            {
                RPMLimit = rpmLimit * 100;
            }
        }

        /// <summary>
        /// Starts from the previous reading and switches to the new one only when minDelta is under
        /// 0.01 in magnitude or the two readings differ by more than 0.3 m/s. With a previous 10.0
        /// m/s, a new 10.2 still gives 36.0 km/h, while 10.5 gives 37.8. _lastRawSpeed always takes
        /// the new reading, so a small change still shows up one call later. A reading of -1, or
        /// anything at most 4 km/h, counts as stopped.
        /// </summary>
        public void ProcessRawSpeed(double rawSpeedMetersSecond, double minDelta = 0.3)
        {
            double kph = Math.Round(_lastRawSpeed * 3.6f, 1);
            if (Math.Abs(minDelta) < 0.01 || Math.Abs(_lastRawSpeed - rawSpeedMetersSecond) > 0.3)
            {
                kph = Math.Round(rawSpeedMetersSecond * 3.6f, 1);
            }

            if (rawSpeedMetersSecond == -1 || kph <= 4)
            {
                kph = 0;
            }

            // convert to mph on the phones
            double finalRate = SpeedScale == SpeedScaleEnum.MPH ? kph * 0.621371192 : kph;
            _lastRawSpeed = rawSpeedMetersSecond; // compared in m/s, the input's scale
            // The location watchdog reports from a thread-pool thread while fixes arrive on the
            // main thread, so the running mean is updated by one caller at a time.
            lock (_speedSamples)
            {
                Speed = ComputeAverage(finalRate);
            }
        }

        /// <summary>
        /// Callers must hold the _speedSamples lock, as ProcessRawSpeed does, because the queue and
        /// sum are shared. Keeps the last three samples and truncates the mean: 30, 31 and 33 sum
        /// to 94 and give 31. Adding 36 drops 30, so the sum becomes 100 and the result 33. A first
        /// sample alone is its own average.
        /// </summary>
        public int ComputeAverage(double newSample)
        {
            _totalSpeed += newSample;
            _speedSamples.Enqueue(newSample);
            if (_speedSamples.Count > 3)
            {
                _totalSpeed -= _speedSamples.Dequeue();
            }

            _averageSpeed = (int)(_totalSpeed / _speedSamples.Count);
            return _averageSpeed;
        }

        /// <summary>
        /// Adds the character codes of the first three characters, keeps the low six bits and
        /// offsets by '0', so the check character lies between '0' and 'o'. For "100": 49+48+48 =
        /// 145, 145 &amp; 63 = 17, 17+48 = 65, so "100A" passes. Needs at least four characters,
        /// which ProcessData ensures beforehand.
        /// </summary>
        private bool ChecksumOk(string data)
        {
            char d1 = data[0];
            char d2 = data[1];
            char d3 = data[2];
            char d4 = data[3];
            return ((d1 + d2 + d3) & 0x3f) + '0' == d4;
        }

        /// <summary>
        /// Drops packets of the wrong length (four with checksum, three without) or with a bad
        /// checksum, then reads the first character as a hex command. Characters one and two form
        /// the payload in both formats.
        /// </summary>
        public void ProcessData(string data, bool checkChecksum = true)
        {
            if ((checkChecksum && data.Length != DataPacketSize) || (!checkChecksum && data.Length != DataPacketSize - 1))
            {
                return;
            }

            if (checkChecksum && !ChecksumOk(data))
            {
                return;
            }

            const NumberStyles hexstyle = NumberStyles.HexNumber;
            bool cmdOk = int.TryParse(data.Substring(0, 1), hexstyle, null, out int cmd);
            if (cmdOk == false)
            {
                _log.Debug("ProcessData: Mangled first data");
                return;
            }

            // Picked from the RPM held before this packet, so a packet that crosses 1500 RPM
            // changes the exponent only for later packets. Idle forces it to 0.
            int exponentRPM = RPMParameter.CurrentValue >= 1500 ? 6 : 3; // >= 1500 RPM
            if (State == TunePlusStateEnum.Idle)
            {
                exponentRPM = 0; // idle
            }

            string value = data.Substring(1, data.Length - (checkChecksum ? 2 : 1));
            // While Idle, only RPM packets are applied; all others are dropped after parsing.
            if (State == TunePlusStateEnum.Idle && cmd != (int)PhaseTypeEnum.RPM)
            {
                return;
            }

            switch (cmd)
            {
                case (int)PhaseTypeEnum.RPM:
                    RPMParameter.DataUpdate(value, exponentRPM);
                    // RPM mirrors the parameter, truncated to an int.
                    RPM = (int)RPMParameter.CurrentValue;
                    break;
                case (int)PhaseTypeEnum.IgnitionAdvance:
                    IgnitionAdvance.DataUpdate(value, exponentRPM);
                    break;
                case (int)PhaseTypeEnum.Vacuum:
                    Vacuum.DataUpdate(value, exponentRPM);
                    break;
                case (int)PhaseTypeEnum.Temperature:
                    Temperature.DataUpdate(value, exponentRPM);
                    break;
                case (int)PhaseTypeEnum.Lights:
                    ProcessLights(value);
                    break;
                case (int)PhaseTypeEnum.CoilCurrent:
                    CoilCurrent.DataUpdate(value, exponentRPM);
                    break;
                case (int)PhaseTypeEnum.Lambda:
                    Lambda.DataUpdate(value, exponentRPM);
                    break;
                case (int)PhaseTypeEnum.TimeAdjust:
                    TimeAdjust.DataUpdate(value, exponentRPM);
                    break;
                case (int)PhaseTypeEnum.InjectionTime:
                    InjectionTime.DataUpdate(value, exponentRPM);
                    break;
                case (int)PhaseTypeEnum.BatteryVoltage:
                    // Both battery parameters take the same payload, whatever BatteryScale is set
                    // to.
                    BatteryVoltage6.DataUpdate(value, exponentRPM);
                    BatteryVoltage12.DataUpdate(value, exponentRPM);
                    break;
                case (int)PhaseTypeEnum.CheckResponse:
                    ProcessRPMLimit(value);
                    break;
                // Unrecognised commands are ignored.
                default:
                    break;
            }
        }
    }
}
