using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using _zenteRo;
using _123Helpers;
using _melnoTia.Model;

namespace _melnoTia.Service
{
    /// <summary>
    /// Command that reads ignitiion timing from tuneplus
    /// The ignition timing is stored in the TuneplusConnection devices 
    /// which sets the value of the TunePlus object
    /// </summary>
    public class IgnitionCurveReaderServiceCommand : TuneServiceCommand
    {
        private readonly SystemLog _log = new SystemLog(typeof(IgnitionCurveReaderServiceCommand));
        
        /// <summary>
        /// A working copy of the definition now being read; the ParseLine methods fill this copy,
        /// not the shared definition.
        /// </summary>
        private IgnitionTiming _currentIgnitionTiming;
        /// <summary>
        /// Index (0 to 3) of the line last requested for the current timing; it goes into every
        /// request string.
        /// </summary>
        private int _readCurveLineNr = 0;
        /// <summary>
        /// The lines received for the current timing, in request order; ParseIgnitionTiming expects
        /// exactly four.
        /// </summary>
        private List<string> _dataLines;
        /// <summary>
        /// Blank templates, one per timing to read; the count of finished timings picks the next
        /// template.
        /// </summary>
        private List<IgnitionTiming> _ignitionTimingDefinitions = new List<IgnitionTiming>();

        private const string line1 = "FF FF 0A 00 14 00 1C 23 2E 49 46 75 64 91 A0 91 105B3";
        private const string line2 = "FF FF FF FF FF FF 31 32 33 34 FF FF FF FF 1E 78 11B56";
        private const string line3 = "FF FF 00 00 1D 00 1E 32 32 32 57 00 64 00 C8 00 12452";
        private const string line4 = "FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF 13FF0";

        public IgnitionCurveReaderServiceCommand(
            TunePlus tune,
            DeviceConnection connection,
            int timeOut) : base(tune, connection, TuneServiceCommandEnum.ReadIgnitionCurve, timeOut, true)
        {
            var ign1AdvanceCurve = new IgnitionCurve(IgnitionCurveType.Advance, 1);
            var ign1VacuumCurve = new IgnitionCurve(IgnitionCurveType.Vacuum, 1);

            var ign2AdvanceCurve = new IgnitionCurve(IgnitionCurveType.Advance, 2);
            var ign2VacuumCurve = new IgnitionCurve(IgnitionCurveType.Vacuum, 2);

            var ignitionTiming1 = new IgnitionTiming(1, ign1AdvanceCurve, ign1VacuumCurve);
            var ignitionTiming2 = new IgnitionTiming(2, ign2AdvanceCurve, ign2VacuumCurve);


            // Only timing 1 is registered, so StartReadNextTiming ends the read after a single
            // timing even though a second timing is built above.
            _ignitionTimingDefinitions.Add(ignitionTiming1);

            IgnitionTiming = new List<IgnitionTiming>();
        }

        /*
 * FFFF -> Checksum OK, hop door
 * 
 * 1of stuff
 * 0A 00 / 14 00 / 1C 23 /2E 49 / 46 75 / 64 91 / A0 91 
 * < --------------- definition part ------------------->
 * 
 * 2of stuff
 * FF/ FF /FF/ FF / FF/ FF /31/ 32 / 33 / 34/  FF/ FF/ FF/ FF/ 1E/ 78
 * 
 * <----defintion part -----> <---- PIN -----> <-- 55 / AA check -->
 * 
 * Check 55 (immo) on the AA (no immo)
 * 
 * 3of stuff
 * FF FF / 00 00 / 1D 00 / 1E 32 /32 32 /57 00 / 64 00 / C8 00 / 
 * 
 * ---- definition -->
 * 
 * <---- braking point 2 & 3 & 4 ----> <--rpm---> <---max rpm  --> 
 * 
 * 
 * 4of stuff
 * FF/ FF/ FF/ FF/ FF/ FF/ FF/ FF/ FF/ FF/ FF/ FF/ FF/ FF/ FF/ FF/
 * 
 * */
        public List<IgnitionTiming> IgnitionTiming { get; private set; }
        
        public override void OnStart(Action<Exception> callback)
        {
            // The list is reset so a second run of the same command object does not keep timings
            // from an earlier run.
            IgnitionTiming = new List<IgnitionTiming>();
            // The base class receives the callback before the first request is written, so any
            // reply or success path can already report through it.
            base.OnStart(callback);
            StartReadNextTiming();
            _log.Trace("RefreshState reading ignition timing");
        }

        private void StartReadNextTiming()
        {
            // One finished timing is the end condition, which matches the single registered
            // definition.
            if (IgnitionTiming.Count == 1)
            {
                Tune.IgnitionCurve1 = IgnitionTiming[0];
                _log.Trace("Finish reading ignition curves");
                OnSuccess();
            }
            else
            {
                // The finished count doubles as the index of the next definition: 0 finished
                // selects definition 0.
                _currentIgnitionTiming = _ignitionTimingDefinitions[IgnitionTiming.Count].Copy();
                // Each timing is read from its line 0, so curve 1 starts with "10@".
                _readCurveLineNr = 0;
                // For timing 1 this builds "10@"; the later requests are "11@", "12@" and "13@".
                var command = $"{_currentIgnitionTiming.No}{_readCurveLineNr}@";
                _dataLines = new List<string>();

                WriteCommand(command);
            }
        }

        /// <summary>
        /// Callback for BaseCommand
        /// </summary>
        /// <param name="data"></param>
        public override void OnCurrentDataChanged(String data)
        {
            // Nothing is done until at least 54 characters of the reply are buffered, so partial
            // lines are ignored.
            if (_receivedData.Length < 54)
                return;
            
            _lastTimeDataReceived = DateTime.Now;
            // Carriage returns are stripped so the stored line splits cleanly on spaces into hex
            // tokens.
            var line = _receivedData.Replace("\r", "");
            
            if (string.IsNullOrEmpty(line))
                return;

            _dataLines.Add(line);
            // Clearing the buffer and advancing the line index before the next request keeps the
            // new reply from being mixed with the previous line.
            _receivedData = string.Empty;
            _readCurveLineNr++;

            if (_readCurveLineNr <= 3)
            {
                var command = $"{_currentIgnitionTiming.No}{_readCurveLineNr}@";
                _deviceConnection.Ping();
                WriteCommand(command);
                return;
            }

            // After the fourth line, the timing is decoded; null means OnFailure has already ended
            // the command, so no more requests are sent.
            var timing = ParseIgnitionTiming(_currentIgnitionTiming, _dataLines);
            if (timing == null)
                return;
            IgnitionTiming.Add(timing);
            StartReadNextTiming();
        }

        /// <summary>
        /// Parses 4 lines of data fron the melnoTiaTuner to a valid ignition timing
        /// </summary>
        /// <param name="ignitionTiming">The ignition timing that is being filled with the data</param>
        /// <param name="lines">A list of 4 lines of data</param>
        internal IgnitionTiming ParseIgnitionTiming(IgnitionTiming ignitionTiming, List<string> lines)
        {
            // Failures end the command through OnFailure and return null, so a timing that is
            // only partly filled is never stored.
            if (lines.Count != 4)
            {
                OnFailure("Not enough lines");
                return null;
            }     

            if (!ValidateLine(lines))
            {
                OnFailure("No valid data received to parse curve");
                return null;
            }
            try
            {
                // Clearing first means the points from all four lines land on an empty curve, even
                // if the object held earlier data.
                ignitionTiming.Clear();
                ParseLine1(ignitionTiming, lines[0]);
                ParseLine2(Tune, ignitionTiming, lines[1]);
                ParseLine3(ignitionTiming, lines[2]);
                ParseLine4(ignitionTiming, lines[3]);
                ignitionTiming.Print();
            }
            catch (Exception e)
            {
                OnFailure("Error parsing lines: "  + e.Message);
                return null;
            }
            return ignitionTiming;
        }

        public void ParseLine1(IgnitionTiming ignitionTiming, string line)
        {
            _log.Trace("Line1: " + line);
            var split = line.Split(' ');

            if (split.Length < 16)
                throw new Exception("Invalid length for ignition line");

            // Pairs start at token 2 and stop before the last token, which is the checksum. For 17
            // tokens, that is pairs (2,3) through (14,15). For example, "14 0A" gives rpm 20*50 =
            // 1000 and advance 10*0.2 = 2.0 degrees.
            for (var i = 2; i < split.Length - 1; i += 2)
            {
                var rpm = int.Parse(split[i], NumberStyles.HexNumber) * 50;
                var advance = int.Parse(split[i + 1], NumberStyles.HexNumber) * (20.0 / 100.0);
                ignitionTiming.AdvanceCurve.InsertPoint(rpm, advance, false);
                // Reaching IgnitionCurve.MaxRPM ends the curve, so any later pairs on the line are
                // not read as points.
                if (rpm == IgnitionCurve.MaxRPM)
                    break;
            }
        }

        public void ParseLine2(TunePlus tune, IgnitionTiming ignitionTiming, string line)
        {
            _log.Trace("Line2: " + line);
            var split = line.Split(' ');

            if (split.Length < 16)
                throw new Exception("Invalid length for ignition line");

            var points = ignitionTiming.AdvanceCurve.Points;
            if ((points.Count > 0) && (points[points.Count - 1].XValue != IgnitionCurve.MaxRPM))
            {
                for (int i = 0; i < 8; i += 2)
                {
                    var rpm = int.Parse(split[i], NumberStyles.HexNumber) * 50;
                    var advance = int.Parse(split[i + 1], NumberStyles.HexNumber) * (20.0 / 100.0);
                    ignitionTiming.AdvanceCurve.InsertPoint(rpm, advance, false);
                    if (rpm == IgnitionCurve.MaxRPM)
                        break;
                }
            }

            // PIN and immobilizer state are taken only from timing 1: tokens 6 to 9 hold the PIN,
            // and token 10 equal to "55" sets Immobilized.
            if (ignitionTiming.No == 1)
            {
                tune.PIN = ParsePIN(line);
                tune.Immobilized = split[10] == "55";
            }

            // Tokens 14 and 15 are scaled by 50 like the advance rpm values: "1E" gives 30*50 =
            // 1500.
            var minVacuumRPM = int.Parse(split[14], NumberStyles.HexNumber) * 50;
            var maxRPM = int.Parse(split[15], NumberStyles.HexNumber) * 50;
            ignitionTiming.StartVacuumRPM = minVacuumRPM;
            ignitionTiming.MaxRPM = maxRPM;
        }

        public static string ParsePIN(string line)
        {
            var split = line.Split(' ');

            if (split.Length < 16)
                throw new Exception("Invalid length for ignition line");

            // Each of tokens 6 to 9 is a hex character code, so "41" becomes 65, which is 'A'.
            var char1 = (char)int.Parse(split[6], NumberStyles.HexNumber);
            var char2 = (char)int.Parse(split[7], NumberStyles.HexNumber);
            var char3 = (char)int.Parse(split[8], NumberStyles.HexNumber);
            var char4 = (char)int.Parse(split[9], NumberStyles.HexNumber);

            return char1.ToString() + char2 + char3 + char4;
        }

        public void ParseLine3(IgnitionTiming ignitionTiming, string line)
        {
            _log.Trace("Line3: " + line);
            var split = line.Split(' ');

            if (split.Length < 16)
                throw new Exception("Invalid length for ignition line");

            for (int i = 2; i < split.Length - 1; i += 2)
            {
                // MAP values are kept unscaled, while the advance is scaled by 0.2. If MAP is
                // above 100, a positive advance is negated: "78 0A" gives map 120 and advance
                // -2.0.
                var map = int.Parse(split[i], NumberStyles.HexNumber);
                var advance = int.Parse(split[i + 1], NumberStyles.HexNumber) * (20.0 / 100.0);
                if ((map > 100) && (advance > 0))
                    advance = advance * -1;
                ignitionTiming.VacuumCurve.InsertPoint(map, advance, false);
                if (map == IgnitionCurve.MaxVacuum)
                    break;
            }
        }

        public void ParseLine4(IgnitionTiming ignitionTiming, string line)
        {
            _log.Trace("Line4: " + line);
            var split = line.Split(' ');

            if (split.Length < 16)
                throw new Exception("Invalid length for ignition line");

            var points = ignitionTiming.VacuumCurve.Points;
            if ((points.Count > 0) && (points[points.Count - 1].XValue != IgnitionCurve.MaxVacuum))
            {
                for (int i = 0; i < 8; i += 2)
                {
                    var map = int.Parse(split[i], NumberStyles.HexNumber);
                    var advance = int.Parse(split[i + 1], NumberStyles.HexNumber) * (20.0 / 100.0);
                    if ((map > 100) && (advance > 0))
                        advance = advance * -1;
                    ignitionTiming.VacuumCurve.InsertPoint(map, advance, false);
                    if (map == IgnitionCurve.MaxVacuum)
                        break;
                }
            }
        }

        public static bool ValidateLine(List<string> lines)
        {
            // All four lines must pass; the first bad line rejects the whole set.
            if (lines.Count != 4)
                return false;

            foreach (var line in lines)
            {
                if (!ValidateLine(line))
                    return false;
            }

            return true;
        }

        public static bool ValidateLine(string data)
        {
            if (String.IsNullOrEmpty(data))
                return false;
            
            var split = data.Split(' ');
            // A valid line has exactly 17 space-separated tokens: 16 hex values followed by a
            // checksum token.
            if (split.Length != 17)
                return false;
            
            var total = 0;
            // The checksum is the plain sum of the 16 hex values. For example, sixteen "01" tokens
            // sum to 16, which is 0x10.
            for (int i = 0; i < split.Length - 1; ++i)
            {
                if (!int.TryParse(split[i], NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo, out var part))
                    return false;
                total += part;
            }
            
            var check = split[split.Length - 1];
            if (check.Length < 3)
                return false;
            // The first two characters of the checksum token are skipped, and the rest is read as
            // hex. A token whose tail is "010" therefore matches a sum of 16.
            if (!int.TryParse(check.Substring(2), NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo, out var checkTot))
                return false;
            
            return total == checkTot;
        }
        
    }
}
