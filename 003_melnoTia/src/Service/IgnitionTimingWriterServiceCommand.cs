/*
 * Writes an edited ignition timing set to the device as a chain of single-value commands, and
 * sends only values that differ from the original set. Store checks the new set. GetNextCommand
 * then walks a state machine held in _writeIndex and _writePointIndex: max RPM, start-vacuum RPM,
 * each advance point, each vacuum point, and finally an empty string that means done. The first
 * command goes out through the base OnStart. After that, each device echo triggers
 * OnReceivedCommandEcho, which asks for the next command. The two _written flags record whether a
 * point's X value and degrees are already handled, so one point can take up to two commands.
 */
using System;
using System.Linq;
using _zenteRo;
using _melnoTia.Model;
using _123Helpers;

namespace _melnoTia.Service
{
    public class IgnitionTimingWriterServiceCommand : TuneServiceCommand
    {
        /// <summary>
        /// Register suffixes. GetNextCommand prepends (No - 1) by string concatenation, so curve 1
        /// uses "01F" for max RPM and curve 2 uses "11F".
        /// </summary>
        private string _startVacuumAddress = "1E";         // Start Vacuum RPM / 50
        private string _maxRPMAddress = "1F";              // Max RPM / 50

        /// <summary>
        /// Baseline used to decide which values need writing. Store replaces both sets.
        /// </summary>
        private IgnitionTiming _originalTiming;
        private IgnitionTiming _newTiming;

        /// <summary>
        /// Stage of the write sequence: 0 is max RPM, 1 is start-vacuum RPM, 2 is advance points
        /// and 3 is vacuum points. Any higher value ends the sequence.
        /// </summary>
        public int _writeIndex;
        /// <summary>
        /// Index of the curve point being compared within stage 2 or 3.
        /// </summary>
        private int _writePointIndex;
        /// <summary>
        /// Whether the current point's X value has been handled, with the degrees tracked by the
        /// next flag. Both flags are cleared before moving to the next point.
        /// </summary>
        private bool _writtenXValue;
        private bool _writtenDegrees;

        private SystemLog _log = new SystemLog(typeof(IgnitionTimingWriterServiceCommand));

        /// <summary>
        /// Passes isBlocking true, so starting this command moves the tune into the ServiceCommand
        /// state.
        /// </summary>
        public IgnitionTimingWriterServiceCommand(TunePlus tune, DeviceConnection connection,
            IgnitionTiming originalTiming, IgnitionTiming newTiming, int timeOut) :
            base(tune, connection, TuneServiceCommandEnum.WriteIgnitionCurve, timeOut, true)
        {
            _originalTiming = originalTiming;
            _newTiming = newTiming;
        }

        /// <summary>
        /// Restarts the sequence from stage 0 and sends the first needed command. _callback is set
        /// directly on both early exits because base.OnStart is not called on those paths.
        /// </summary>
        public void Store(IgnitionTiming originalTiming, IgnitionTiming newTiming, Action<Exception> callback)
        {
            _originalTiming = originalTiming;
            _newTiming = newTiming;
            _writeIndex = 0;
            _writePointIndex = 0;

            // On validation failure the callback gets the failure and nothing is written.
            if (!_newTiming.Validate())
            {
                _callback = callback;
                this.OnFailure("Invalid curve");
                return;
            }

            // An empty result means no value differs from the original, so success is reported
            // without sending anything.
            string commandText = GetNextCommand();

            if (string.IsNullOrEmpty(commandText))
            {
                _callback = callback;
                this.OnSuccess();
            }
            else
            {
                base.OnStart(commandText, callback);
            }
        }

        /// <summary>
        /// Returns the next write command, or an empty string once every stage is done. Each skip
        /// advances the state and recurses, so one call may pass over many unchanged values before
        /// it returns. Calls made after the end keep returning empty.
        /// </summary>
        public string GetNextCommand()
        {
            // Stage 2 compares advance points. Every other stage gets the vacuum lists, which only
            // stage 3 uses.
            var originalPoints = _writeIndex == 2 ? _originalTiming.AdvanceCurve.ValidationPoints : _originalTiming.VacuumCurve.ValidationPoints;
            var newPoints = _writeIndex == 2 ? _newTiming.AdvanceCurve.ValidationPoints : _newTiming.VacuumCurve.ValidationPoints;

            switch (_writeIndex)
            {
                case 0:
                    _writeIndex++;

                    if (_originalTiming.MaxRPM == _newTiming.MaxRPM)
                    {
                        return GetNextCommand();
                    }

                    // Example: No 1 and MaxRPM 4000 give address "01F" and value 4000 / 50 = 80,
                    // which is sent as "50".
                    var maxRpmAddress = (_newTiming.No - 1) + _maxRPMAddress;
                    var maxRPM = _newTiming.MaxRPM / 50;
                    return BaseServiceCommand.GetCommand(maxRpmAddress, maxRPM.ToString("X2"));

                case 1:
                    _writeIndex++;

                    if (_originalTiming.StartVacuumRPM == _newTiming.StartVacuumRPM)
                    {
                        return GetNextCommand();
                    }

                    var startVacuumAddress = (_newTiming.No - 1) + _startVacuumAddress;
                    var vacRPM = _newTiming.StartVacuumRPM / 50;
                    return BaseServiceCommand.GetCommand(startVacuumAddress, vacRPM.ToString("X2"));

                case 2: // Advance curve
                    {

                        // Past the last new point: reset the point state and move on to the vacuum
                        // stage.
                        if (newPoints.Count <= _writePointIndex)
                        {
                            _writePointIndex = 0;
                            _writtenXValue = false;
                            _writtenDegrees = false;
                            _writeIndex++;
                            return GetNextCommand();
                        }
                        var newPoint = newPoints[_writePointIndex];

                        // A new point beyond the end of the original list has no baseline, so both
                        // of its values are written.
                        IgnitionCurvePoint originalPoint = null;
                        if (originalPoints.Count > _writePointIndex)
                        {
                            originalPoint = originalPoints[_writePointIndex];
                        }

                        // Differences under 50 RPM and under 0.1 degree count as unchanged, and
                        // the whole point is skipped.
                        if (originalPoint != null &&
                            Math.Abs(newPoint.XValue - originalPoint.XValue) < 50 &&
                            Math.Abs(newPoint.Degrees - originalPoint.Degrees) < 0.1)
                        {
                            _writtenXValue = false;
                            _writtenDegrees = false;
                            _writePointIndex++;
                            return GetNextCommand();
                        }

                        // For a changed point, the first call sends the X value only if it
                        // differs. The echo brings control back here, and the next call handles
                        // the degrees.
                        if (!_writtenXValue)
                        {
                            if (originalPoint == null ||
                                Math.Abs(newPoint.XValue - originalPoint.XValue) >= 50)
                            {
                                var itemXAddress = GetPointAddress(_newTiming.AdvanceCurve, _writePointIndex, true);
                                var txtX = BaseServiceCommand.GetCommand(itemXAddress, GetRPMValue(newPoint.XValue));
                                _writtenXValue = true;
                                return txtX;
                            }
                        }

                        // From here on, the X value counts as handled, whether it was sent or was
                        // unchanged.
                        _writtenXValue = true;
                        if (_writtenXValue && !_writtenDegrees)
                        {
                            if (originalPoint == null ||
                                Math.Abs(newPoint.Degrees - originalPoint.Degrees) >= 0.1)
                            {
                                var itemValueAddress = GetPointAddress(_newTiming.AdvanceCurve, _writePointIndex, false);
                                var txtValue = BaseServiceCommand.GetCommand(itemValueAddress, GetDegreesValue(newPoint.Degrees));
                                _writtenDegrees = true;
                                return txtValue;
                            }
                        }
                        // Both values of this point are handled, so advance to the next point.
                        _writtenXValue = false;
                        _writtenDegrees = false;
                        _writePointIndex++;
                        return GetNextCommand();
                    }

                case 3: // Vacuum curve
                    {

                        // Past the last vacuum point, moving to stage 4 makes every later call
                        // return empty.
                        if (newPoints.Count <= _writePointIndex)
                        {
                            _writeIndex++;
                            return GetNextCommand();
                        }

                        var newPoint = newPoints[_writePointIndex];

                        IgnitionCurvePoint originalPoint = null;
                        if (originalPoints.Count > _writePointIndex)
                        {
                            originalPoint = originalPoints[_writePointIndex];
                        }

                        // Vacuum X values count as unchanged within 1 unit, unlike the 50 RPM
                        // tolerance used for the advance curve.
                        if (originalPoint != null &&
                            Math.Abs(newPoint.XValue - originalPoint.XValue) < 1 &&
                            Math.Abs(newPoint.Degrees - originalPoint.Degrees) < 0.1)
                        {
                            _writtenXValue = false;
                            _writtenDegrees = false;
                            _writePointIndex++;
                            return GetNextCommand();
                        }

                        if (!_writtenXValue)
                        {
                            if (originalPoint == null ||
                                Math.Abs(newPoint.XValue - originalPoint.XValue) >= 1)
                            {
                                var itemXAddress = GetPointAddress(_newTiming.VacuumCurve, _writePointIndex, true);
                                var txtX = BaseServiceCommand.GetCommand(itemXAddress, GetVacuumValue(newPoint.XValue));
                                _writtenXValue = true;
                                return txtX;
                            }
                        }

                        _writtenXValue = true;
                        if (_writtenXValue && !_writtenDegrees)
                        {
                            if (originalPoint == null ||
                                Math.Abs(newPoint.Degrees - originalPoint.Degrees) >= 0.1)
                            {
                                var itemValueAddress = GetPointAddress(_newTiming.VacuumCurve, _writePointIndex, false);
                                // Degrees are sent as a magnitude; GetDegreesValue also takes the
                                // absolute value, so the sign is dropped either way.
                                var txtValue = BaseServiceCommand.GetCommand(itemValueAddress, GetDegreesValue(Math.Abs(newPoint.Degrees)));
                                _writtenDegrees = true;
                                return txtValue;
                            }
                        }
                        _writtenXValue = false;
                        _writtenDegrees = false;
                        _writePointIndex++;
                        return GetNextCommand();
                    }
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Points sit in pairs starting two past OffsetRom, with X at the even offset and degrees
        /// right after it. Example: OffsetRom 32, point 3, degrees gives 32 + 2 + 6 + 1 = 41,
        /// formatted as "029".
        /// </summary>
        public static string GetPointAddress(IgnitionCurve curve, int pointIndex, bool xValue)
        {
            int addr = curve.OffsetRom + 2 + 2 * pointIndex + (xValue ? 0 : 1);
            return addr.ToString("X3");
        }

        public static string GetPointAddressX(IgnitionCurve curve, int pointIndex)
        {
            return GetPointAddress(curve, pointIndex, true);
        }

        public static string GetPointAddressValue(IgnitionCurve curve, int pointIndex)
        {
            return GetPointAddress(curve, pointIndex, false);
        }

        /// <summary>
        /// Encodes RPM in truncated steps of 50: 2540 gives 50, which is sent as "32".
        /// </summary>
        public static string GetRPMValue(double rpm)
        {
            return ((int)(rpm / 50)).ToString("X2");
        }

        /// <summary>
        /// Sends the vacuum magnitude truncated to a whole number: -20.7 gives 20, sent as "14".
        /// </summary>
        public static string GetVacuumValue(double vacuum)
        {
            return ((int)Math.Abs(vacuum)).ToString("X2");
        }

        /// <summary>
        /// Encodes degrees in fifths, with the sign dropped and the result truncated: 12.5 gives
        /// 62, sent as "3E".
        /// </summary>
        public static string GetDegreesValue(double degrees)
        {
            return ((int)Math.Abs(degrees * 5)).ToString("X2");
        }

        public override void OnCurrentDataChanged(string data)
        {
            // Skip this one
        }

        /// <summary>
        /// Each echo confirms the previous write. After a 25 ms pause the next command is sent, or
        /// success is reported once the sequence is exhausted.
        /// </summary>
        public override void OnReceivedCommandEcho()
        {
            System.Threading.Thread.Sleep(25);

            string commandText = GetNextCommand();

            if (!string.IsNullOrEmpty(commandText))
            {
                WriteCommand(commandText);
            }
            else
            {
                _log.Trace("Finished writing commands");
                OnSuccess();
            }
        }
    }
}
