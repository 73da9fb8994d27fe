// Stand-in for the electronic ignition unit (a device, not rebuilt): it speaks the serial
// protocol that the app's service commands imply. With the engine off it echoes what it reads
// and answers commands: "v@" the version line, "NL@" line L of curve N as 16 hex bytes and a
// check field, "\rVV>AAA\r" stores byte VV at address AAA, "t" toggles tuning, "a"/"r" advance
// and retard while tuning; a command it cannot read gets a bell. With the engine running it
// streams checked live packets and reads only "t", "a" and "r". Its serial number, version and
// first memory come from unit.txt; its memory is kept in the app data folder, as a unit keeps
// its own.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Stubs
{
    public class Unit
    {
        const int RPM = 0x0, Advance = 0x1, Vacuum = 0x2, Temperature = 0x3, Lights = 0x4, CoilCurrent = 0x5, Battery = 0xA;

        readonly object _lock = new object();
        readonly byte[] _memory = new byte[0x200];
        readonly StringBuilder _input = new StringBuilder();
        readonly string _memoryFile;
        Timer _engineTimer;

        public Unit(string dataFile, string memoryFile)
        {
            _memoryFile = memoryFile;
            foreach (var line in File.ReadAllLines(dataFile).Where(l => l.Length > 0 && l[0] != '#'))
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var value = words[1];
                switch (words[0])
                {
                    case "serial": SerialNumber = int.Parse(value); break;
                    case "kind": Kind = byte.Parse(value); break;
                    case "name": NameIndex = byte.Parse(value); break;
                    case "cylinders": Cylinders = int.Parse(value); break;
                    case "version": Version = value; break;
                    case "curve": ActiveCurve = int.Parse(value); break;
                    case "temperature": TemperatureCelsius = double.Parse(value, CultureInfo.InvariantCulture); break;
                    case "battery": BatteryVolts = double.Parse(value, CultureInfo.InvariantCulture); break;
                    case "coil": CoilAmps = double.Parse(value, CultureInfo.InvariantCulture); break;
                    case "line":
                        var address = (int.Parse(words[1]) - 1) * 0x100 + int.Parse(words[2]) * 0x10;
                        for (var i = 0; i < 16; i++)
                        {
                            _memory[address + i] = byte.Parse(words[3 + i], NumberStyles.HexNumber);
                        }
                        break;
                }
            }
            if (File.Exists(_memoryFile))
            {
                Convert.FromHexString(File.ReadAllText(_memoryFile).Trim()).CopyTo(_memory, 0);
            }
        }

        /// <summary>
        /// What the unit sends over its serial line.
        /// </summary>
        public event Action<string> Send;

        public int SerialNumber { get; private set; }
        public byte Kind { get; private set; }
        public byte NameIndex { get; private set; }
        public int Cylinders { get; private set; }
        public string Version { get; private set; }
        public int ActiveCurve { get; private set; }
        public double TemperatureCelsius { get; set; }
        public double BatteryVolts { get; set; }
        public double CoilAmps { get; set; }
        public bool IsTuning { get; private set; }
        public double TuningOffset { get; private set; }
        public int EngineRPM { get; private set; }

        /// <summary>
        /// Manifold pressure, 0 to 200.
        /// </summary>
        public int ManifoldPressure { get; set; } = 100;

        public bool IsRunning => EngineRPM > 0;

        public string PIN => Encoding.ASCII.GetString(_memory, 0x16, 4);

        public bool Immobilized => _memory[0x1A] == 0x55;

        public byte Read(int address)
        {
            return _memory[address];
        }

        /// <summary>
        /// Starts the engine at the given RPM, or stops it with 0. An immobilized unit does not
        /// start.
        /// </summary>
        public void SetEngine(int rpm)
        {
            lock (_lock)
            {
                EngineRPM = Immobilized ? 0 : Math.Max(0, Math.Min(8000, rpm));
                if (IsRunning && _engineTimer == null)
                {
                    _engineTimer = new Timer(state => Stream(), null, 0, 100);
                }
                else if (!IsRunning && _engineTimer != null)
                {
                    _engineTimer.Dispose();
                    _engineTimer = null;
                }
            }
        }

        /// <summary>
        /// What the unit reads from its serial line.
        /// </summary>
        public void Receive(string data)
        {
            foreach (var c in data)
            {
                Receive(c);
            }
        }

        void Receive(char c)
        {
            lock (_lock)
            {
                if (c == 't' || c == 'a' || c == 'r')
                {
                    if (!IsRunning)
                    {
                        Output(c.ToString());
                    }
                    Tune(c);
                    return;
                }
                if (IsRunning)
                {
                    return;
                }

                Output(c.ToString());
                if (c == '@')
                {
                    ReadCommand(_input.ToString());
                    _input.Clear();
                }
                else if (c == '\r')
                {
                    if (_input.Length > 0)
                    {
                        WriteCommand(_input.ToString());
                        _input.Clear();
                    }
                }
                else
                {
                    _input.Append(c);
                }
            }
        }

        void Tune(char c)
        {
            if (c == 't')
            {
                IsTuning = !IsTuning;
            }
            else if (IsTuning)
            {
                TuningOffset += c == 'a' ? 1 : -1;
            }
        }

        void ReadCommand(string command)
        {
            if (command == "v")
            {
                var raw = RawValues();
                Output("\r" + raw[Battery].ToString("X2") + raw[Temperature].ToString("X2") + raw[Vacuum].ToString("X2") + Cylinders + ActiveCurve + "0" + Version + "\r");
                return;
            }
            if (command.Length != 2 || command[0] < '1' || command[0] > '2' || command[1] < '0' || command[1] > '3')
            {
                Output("\a");
                return;
            }

            var address = (command[0] - '1') * 0x100 + (command[1] - '0') * 0x10;
            var bytes = _memory.Skip(address).Take(16).ToArray();
            Output("\r" + string.Join(" ", bytes.Select(b => b.ToString("X2"))) + " " + command + bytes.Sum(b => b).ToString("X3") + "\r");
        }

        void WriteCommand(string command)
        {
            var parts = command.Split('>');
            if (parts.Length != 2 || parts[0].Length != 2 || parts[1].Length != 3
                || !byte.TryParse(parts[0], NumberStyles.HexNumber, null, out var value)
                || !int.TryParse(parts[1], NumberStyles.HexNumber, null, out var address) || address >= _memory.Length)
            {
                Output("\a");
                return;
            }
            _memory[address] = value;
            File.WriteAllText(_memoryFile, Convert.ToHexString(_memory));
        }

        /// <summary>
        /// The live values as the unit sends them, one byte each.
        /// </summary>
        int[] RawValues()
        {
            var raw = new int[16];
            raw[RPM] = EngineRPM / 50;
            raw[Advance] = (int)Math.Round(Math.Max(0, Math.Min(50, CurrentAdvance())) * 5);
            raw[Vacuum] = ManifoldPressure;
            raw[Temperature] = 10 + (int)Math.Round((TemperatureCelsius + 20) * 119 / 120);
            raw[Battery] = (int)Math.Round(BatteryVolts / 0.22);
            raw[CoilCurrent] = IsRunning ? (int)Math.Round(CoilAmps * 34 / 6) : 0;
            raw[Lights] = ActiveCurve * 16 + (IsTuning ? 1 : 0) + (EngineRPM >= CurveByte(1, 15) * 50 ? 2 : 0);
            return raw;
        }

        /// <summary>
        /// Advance from the active curve at the engine's RPM, plus the vacuum curve at the
        /// manifold pressure from the start-vacuum RPM on, plus the tuning offset.
        /// </summary>
        public double CurrentAdvance()
        {
            var advance = Interpolate(0x02, 8000, 50, EngineRPM);
            if (EngineRPM >= CurveByte(1, 14) * 50)
            {
                var vacuum = Interpolate(0x22, 200, 1, ManifoldPressure);
                advance += ManifoldPressure > 100 ? -vacuum : vacuum;
            }
            return advance + TuningOffset;
        }

        int CurveByte(int line, int index)
        {
            return _memory[(ActiveCurve - 1) * 0x100 + line * 0x10 + index];
        }

        /// <summary>
        /// Degrees at x from the curve's points (x byte times the scale, degrees byte / 5),
        /// which start at the given offset and end at the point whose x is the last one.
        /// </summary>
        double Interpolate(int offset, int lastX, int scale, int x)
        {
            var start = (ActiveCurve - 1) * 0x100 + offset;
            double previousX = 0, previousDegrees = 0;
            for (var i = 0; i < 11; i++)
            {
                var pointX = _memory[start + 2 * i] * scale;
                var degrees = _memory[start + 2 * i + 1] / 5.0;
                if (pointX >= x)
                {
                    return i == 0 || pointX == previousX ? degrees : previousDegrees + (degrees - previousDegrees) * (x - previousX) / (pointX - previousX);
                }
                if (pointX >= lastX)
                {
                    break;
                }
                previousX = pointX;
                previousDegrees = degrees;
            }
            return previousDegrees;
        }

        void Stream()
        {
            lock (_lock)
            {
                if (!IsRunning)
                {
                    return;
                }
                var raw = RawValues();
                var packets = new[] { RPM, Advance, Vacuum, Temperature, Battery, CoilCurrent }
                    .Select(kind => Packet(kind, raw[kind].ToString("X2")))
                    .Append(Packet(Lights, ActiveCurve.ToString() + (raw[Lights] % 16)));
                Output(string.Join(" ", packets) + "\r");
            }
        }

        static string Packet(int kind, string value)
        {
            var data = kind.ToString("X") + value;
            return data + (char)(((data[0] + data[1] + data[2]) & 0x3f) + '0');
        }

        void Output(string data)
        {
            Send?.Invoke(data);
        }
    }
}
