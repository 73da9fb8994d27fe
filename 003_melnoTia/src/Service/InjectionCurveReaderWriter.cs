/*
 * Reads injection curves from a device and stores changed ones back, over a text connection. A
 * read sends one command and collects every received character. After 200 ms of silence it splits
 * the buffer into twelve checksummed lines and parses them into an InjectionCurve for the
 * callback. A store compares the new curve with the original and walks the InjectionCurveSetting
 * values in order, writing only changed settings and then changed matrix points. Each write waits
 * for the device to echo the sent command through OnCharacterReceivedEvent before the next is
 * sent, and a 100 ms timer fails the store after 200 ms without data. Both operations share the
 * receive buffer, the last-sent command and the last-data time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using _zenteRo;
using _123Helpers;
using _melnoTia.Model;

namespace _melnoTia.Service
{
	/// <summary>
	/// Received text reaches this class only through OnCharacterReceivedEvent. Without it, a read
	/// times out with no data, and a store that sends anything times out waiting for the first
	/// echo.
	/// </summary>
	public class InjectionCurveReaderWriter
	{
		readonly DeviceConnection _deviceConnection;
		readonly SystemLog _log = new SystemLog(typeof(InjectionCurveReaderWriter));
        /// <summary>
        /// Read callback: gets the parsed curve, or null and an exception when no data or invalid
        /// data arrived.
        /// </summary>
        private Action<InjectionCurve, Exception> _resultCallback;
        /// <summary>
        /// Set on every received string; both timeout checks measure silence from this moment.
        /// </summary>
        private DateTime _lastTimeDataReceived;
        private Timer _readCurveTimeoutTimer;
        private Timer _storeCurveTimeoutTimer;
		
		/// <summary>
		/// Accumulates received text. The echo of each sent command is stripped out, so after a
		/// read only the device's reply lines remain.
		/// </summary>
		string _receivedData = string.Empty;

		/// <summary>
		/// Read command for curve nr, e.g. curve 2 sends "\r2@\r"; unlike writes, the number is not
		/// reduced by one.
		/// </summary>
		const string _curveReadCommand = "\r{0}@\r";
		int _readCurveNr;
		/// <summary>
		/// Last command written; OnCharacterReceivedEvent waits until the buffer contains it again
		/// before advancing a store.
		/// </summary>
		string _sentCommand;

        private Action<InjectionCurve, Exception> _storeCurveCallback;
        /// <summary>
        /// Non-null only while a store is in progress; OnCharacterReceivedEvent advances the store
        /// only then.
        /// </summary>
        private InjectionCurve _storeCurve;
        private InjectionCurve _originalCurve;
		/// <summary>
		/// Stage being written; during matrix writes it stays at Matrix, so echoes are routed back
		/// to WriteNextMatrixPoint.
		/// </summary>
		InjectionCurveSetting _currentWriteSetting;
		/// <summary>
		/// Progress on the point at the head of _changedPoints: set once its time (or closed-loop
		/// flag) has been sent or needs no write, and both reset when the point is done.
		/// </summary>
		bool _injectionTimePointWritten;
		bool _closedLoopPointWritten;
		/// <summary>
		/// Points still to write, consumed from the front of the list.
		/// </summary>
		List<InjectionCurvePoint> _changedPoints;
		
		/// <summary>
		/// GetNextSetting just adds one, so the declared order is the write order:
		/// PowerUpRevolutions must stay directly before PowerUpRevolutions2, and Matrix directly
		/// before Axis, which ends the store.
		/// </summary>
		public enum InjectionCurveSetting
		{
			InjectionMode,
			NrCylinders,
			Prime,
			PowerUpRevolutions,
			PowerUpRevolutions2,
			LambdaStepSize,
			LambdaInterval,
			AccelerationVacuumChangeThreshold,
			AccelerationVacuumLimit,
			AccelerationRevolutions,
			AccelerationRPMLimit,
			InjectorDeadTime0_12,
			InjectorDeadTime12_14,
			InjectorDeadTime14Plus,
			ColdEnrichmentTimeMin20,
			ColdEnrichmentTime0,
			ColdEnrichmentTime20,
			ColdEnrichmentTime40,
			ColdEnrichmentTime60,
			ColdEnrichmentPercentageMin20,
			ColdEnrichmentPercentage0,
			ColdEnrichmentPercentage20,
			ColdEnrichmentPercentage40,
			ColdEnrichmentPercentage60,
			Matrix,
			Axis,
			Finish
		}
		
		const string _cmdEnd = "\r";
		/// <summary>
		/// In each write address, "{0}" becomes the curve number minus one, followed by the line
		/// letter and item index that parsing uses, e.g. E3 is item 3 of the E line, which
		/// ParseELine reads as InjectionMode.
		/// </summary>
		const string _injectionModeAddress = "{0}E3";
		const string _nrCylindersAddress = "{0}E2";
		const string _primeAddress = "{0}D2";
		const string _powerupRevolutions1Address = "{0}D3";
		const string _powerupRevolutions2Address = "{0}D4";
		const string _lambdaStepSizeAddress = "{0}D5";
		const string _lambdaIntervalAddress = "{0}D6";
		
		const string _accelerationVacuumChangeThresholdAddress = "{0}E4";
		const string _accelerationVacuumLimitAddress = "{0}E5";
		const string _accelerationRevolutionsAddress = "{0}E6";
		const string _accelerationRPMLimitAddress = "{0}E7";
		
		/// <summary>
		/// F1 to FD match items 1 to 13 of the F line; from F4 on they alternate time and
		/// percentage, with items 10 to 13 written as hex digits A to D.
		/// </summary>
		const string _injectorDeadTime0_12Address = "{0}F1";
		const string _injectorDeadTime12_14Address = "{0}F2";
		const string _injectorDeadTime14PlusAddress = "{0}F3";
		
		const string _coldEnrichmentTimeMinus20Address = "{0}F4";
		const string _coldEnrichmentPercentageMinus20Address = "{0}F5";
		
		const string _coldEnrichmentTime0Address = "{0}F6";
		const string _coldEnrichmentPercentage0Address = "{0}F7";
		
		const string _coldEnrichmentTime20Address = "{0}F8";
		const string _coldEnrichmentPercentage20Address = "{0}F9";
		
		const string _coldEnrichmentTime40Address = "{0}FA";
		const string _coldEnrichmentPercentage40Address = "{0}FB";
		
		const string _coldEnrichmentTime60Address = "{0}FC";
		const string _coldEnrichmentPercentage60Address = "{0}FD";
		
		/// <summary>
		/// Row base for matrix addresses: row r is addressed as 11 - r, e.g. row 0 gives "B", row 3
		/// gives "8".
		/// </summary>
		const int _curveOffsetMatrix = 11;
		/// <summary>
		/// Matrix addresses are this prefix plus the two hex digits from GetTimeAddressPoint or
		/// GetClosedLoopAddressPoint.
		/// </summary>
		const string _pointAddress = "{0}";

		public InjectionCurveReaderWriter(DeviceConnection deviceConnection)
		{
			_deviceConnection = deviceConnection;
		}

        /// <summary>
        /// Starts a read of curve nr; the callback runs later, from the timer's thread-pool thread.
        /// </summary>
        public void ReadCurve(int nr, Action<InjectionCurve, Exception> callback)
        {
            _readCurveNr = nr;
            _resultCallback = callback;
            // Clearing drops leftovers from an earlier operation, which would otherwise break the
            // twelve-line check.
            _receivedData = string.Empty;

            // Polls every 100 ms, from now on (its first tick comes at once); the read is only
            // considered complete by silence, so there is no end marker check.
            _lastTimeDataReceived = DateTime.Now;
            _readCurveTimeoutTimer = new Timer(CheckTimeoutReadData, null, 0, 100);

            // Kept in _sentCommand so the device's echo of the read command is stripped before
            // parsing.
            _sentCommand = string.Format(_curveReadCommand, nr);
            _deviceConnection.Write(_sentCommand);
        }

        /// <summary>
        /// Writes only the differences between originalCurve and newCurve. The callback gets
        /// newCurve and null on success, or an exception on timeout or write failure.
        /// </summary>
        public void StoreInjectionCurve(InjectionCurve originalCurve, InjectionCurve newCurve, Action<InjectionCurve, Exception> callback)
        {
            _storeCurveCallback = callback;
            _storeCurve = newCurve;
            _originalCurve = originalCurve;
            // Reset before the timer's first tick, which comes at once, so the 200 ms timeout
            // measures from now and not from an earlier operation.
            _lastTimeDataReceived = DateTime.Now;           
            _storeCurveTimeoutTimer = new Timer(CheckTimeoutStoreCurve, null, 0, 100);
            // Only the first write is sent from here; later writes are triggered by echoes. If
            // nothing differs, the whole chain runs synchronously and the callback fires before
            // this method returns.
            WriteNextSetting(InjectionCurveSetting.InjectionMode);
        }
        
        /// <summary>
        /// Sends the write for setting if its value differs, then returns to await the echo;
        /// otherwise moves straight on to the following setting. "X2" gives at least two hex
        /// digits, so a value above 255 produces three or more.
        /// </summary>
        void WriteNextSetting(InjectionCurveSetting setting)
        {
	        _currentWriteSetting = setting;
            switch (setting)
            {
                case InjectionCurveSetting.InjectionMode:
                    // InjectionMode and NrCylinders pass curve number 1, so their prefix is always
                    // 0 whatever _storeCurve.Nr is, e.g. mode 2 sends "\r02>0E3\r".
                    if (_storeCurve.InjectionMode != _originalCurve.InjectionMode)
                    {
                        var modeHex = ((int)_storeCurve.InjectionMode).ToString("X2");
                        WriteCommand(_injectionModeAddress, 1, modeHex);
                        return;
                    }
                    break;
                case InjectionCurveSetting.NrCylinders:
                    if (_storeCurve.NrCylinders != _originalCurve.NrCylinders)
                    {
                        var nrCylindersHex = _storeCurve.NrCylinders.ToString("X2");
                        WriteCommand(_nrCylindersAddress, 1, nrCylindersHex);
                        return;
                    }
                    break;
				case InjectionCurveSetting.Prime:
                    // Differences under 0.1 count as unchanged. The value is sent in tenths and
                    // truncated: 2.55 becomes 25, hex "19".
                    if (!(Math.Abs(_storeCurve.Prime - _originalCurve.Prime) < 0.1))
                    {
                        var hexPrime = ((int) (_storeCurve.Prime*10)).ToString("X2");
                        WriteCommand(_primeAddress, _storeCurve.Nr, hexPrime);
                        return;
                    }
                    break;
                case InjectionCurveSetting.PowerUpRevolutions:
                    if (_storeCurve.PowerupRevolutions != _originalCurve.PowerupRevolutions)
                    {
                        // PowerupRevolutions is two bytes, high at D3 and low at D4, as parsing
                        // reads them: 300 is written as "01" and "2C".
                        var hex = (_storeCurve.PowerupRevolutions >> 8).ToString("X2");
                        WriteCommand(_powerupRevolutions1Address, _storeCurve.Nr, hex);
                        return;
                    }
                    break;
                case InjectionCurveSetting.PowerUpRevolutions2:
                    if (_storeCurve.PowerupRevolutions != _originalCurve.PowerupRevolutions)
                    {
                        // Guarded by the same change test as the high byte, so both halves are
                        // written or neither.
                        var hex = (_storeCurve.PowerupRevolutions & 0xFF).ToString("X2");
                        WriteCommand(_powerupRevolutions2Address, _storeCurve.Nr, hex);
                        return;
                    }
                    break; 
                case InjectionCurveSetting.LambdaStepSize:
                    // Integer settings are compared exactly and sent as their raw value, e.g. 12
                    // as "0C".
                    if (_storeCurve.LambdaStepSize != _originalCurve.LambdaStepSize)
                    {
                        var hex = _storeCurve.LambdaStepSize.ToString("X2");
                        WriteCommand(_lambdaStepSizeAddress, _storeCurve.Nr, hex);
                        return;
                    }
                    break;
                case InjectionCurveSetting.LambdaInterval:
                    if (_storeCurve.LambdaInterval != _originalCurve.LambdaInterval)
                    {
                        var hex = _storeCurve.LambdaInterval.ToString("X2");
                        WriteCommand(_lambdaIntervalAddress, _storeCurve.Nr, hex);
                        return;
                    }
                    break;  
                case InjectionCurveSetting.AccelerationVacuumChangeThreshold:
                    if (_storeCurve.AccelerationVacuumChangeThreshold != _originalCurve.AccelerationVacuumChangeThreshold)
                    {
                        var hex = _storeCurve.AccelerationVacuumChangeThreshold.ToString("X2");
                        WriteCommand(_accelerationVacuumChangeThresholdAddress, _storeCurve.Nr, hex);
                        return;
                    }
                    break;
                case InjectionCurveSetting.AccelerationVacuumLimit:
                    if (_storeCurve.AccelerationVacuumLimit != _originalCurve.AccelerationVacuumLimit)
                    {
                        var hex = _storeCurve.AccelerationVacuumLimit.ToString("X2");
                        WriteCommand(_accelerationVacuumLimitAddress, _storeCurve.Nr, hex);
                        return;
                    }
                    break;  
                case InjectionCurveSetting.AccelerationRevolutions:
                    if (_storeCurve.AccelerationRevolutions != _originalCurve.AccelerationRevolutions)
                    {
                        var hex = _storeCurve.AccelerationRevolutions.ToString("X2");
                        WriteCommand(_accelerationRevolutionsAddress, _storeCurve.Nr, hex);
                        return;
                    }
                    break;
                case InjectionCurveSetting.AccelerationRPMLimit:
                    if (_storeCurve.AccelerationRPMLimit != _originalCurve.AccelerationRPMLimit)
                    {
                        var hex = _storeCurve.AccelerationRPMLimit.ToString("X2");
                        WriteCommand(_accelerationRPMLimitAddress, _storeCurve.Nr, hex);
                        return;
                    }
                    break;
                case InjectionCurveSetting.InjectorDeadTime0_12:
                    // The 0.01 tolerance matches the hundredths resolution that ParseFLine reads.
                    if (!(Math.Abs(_storeCurve.InjectorDeadTime0_12 - _originalCurve.InjectorDeadTime0_12) < 0.01))
                    {
                        // Dead times are stored in hundredths, rounded: 0.85 becomes 85, hex "55".
                        var hex = ((int) Math.Round(_storeCurve.InjectorDeadTime0_12*100)).ToString("X2");
                        WriteCommand(_injectorDeadTime0_12Address, _storeCurve.Nr, hex);
                        return;
                    }
                    break;
                case InjectionCurveSetting.InjectorDeadTime12_14:
                    if (!(Math.Abs(_storeCurve.InjectorDeadTime12_14 - _originalCurve.InjectorDeadTime12_14) < 0.01))
                    {
                        var hex = ((int)Math.Round(_storeCurve.InjectorDeadTime12_14 * 100)).ToString("X2");
                        WriteCommand(_injectorDeadTime12_14Address, _storeCurve.Nr, hex);
                        return;
                    }
                    break;
                case InjectionCurveSetting.InjectorDeadTime14Plus:
                    if (!(Math.Abs(_storeCurve.InjectorDeadTime14Plus - _originalCurve.InjectorDeadTime14Plus) < 0.01))
                    {
                        var hex = ((int)Math.Round(_storeCurve.InjectorDeadTime14Plus * 100)).ToString("X2");
                        WriteCommand(_injectorDeadTime14PlusAddress, _storeCurve.Nr, hex);
                        return;
                    }
                    break;
                case InjectionCurveSetting.ColdEnrichmentTimeMin20:
                    // Truncated, not rounded: 1.99 sends 19.
                    if (!(Math.Abs(_storeCurve.ColdEnrichmentTimeMinus20 - _originalCurve.ColdEnrichmentTimeMinus20) < 0.1))
                    {
                        // Cold enrichment times are sent in tenths, as ParseFLine reads them.
                        var hex = ((int)(_storeCurve.ColdEnrichmentTimeMinus20 * 10)).ToString("X2");
                        WriteCommand(_coldEnrichmentTimeMinus20Address, _storeCurve.Nr, hex);
                        return;
                    }
					break;
                case InjectionCurveSetting.ColdEnrichmentTime0:
                    if (!(Math.Abs(_storeCurve.ColdEnrichmentTime0 - _originalCurve.ColdEnrichmentTime0) < 0.1))
                    {
                        var hex = ((int)(_storeCurve.ColdEnrichmentTime0 * 10)).ToString("X2");
                        WriteCommand(_coldEnrichmentTime0Address, _storeCurve.Nr, hex);
                        return;
                    }
					break;
                case InjectionCurveSetting.ColdEnrichmentTime20:
                    if (!(Math.Abs(_storeCurve.ColdEnrichmentTime20 - _originalCurve.ColdEnrichmentTime20) < 0.1))
                    {
                        var hex = ((int)(_storeCurve.ColdEnrichmentTime20 * 10)).ToString("X2");
                        WriteCommand(_coldEnrichmentTime20Address, _storeCurve.Nr, hex);
                        return;
                    }
					break;
                case InjectionCurveSetting.ColdEnrichmentTime40:
                    if (!(Math.Abs(_storeCurve.ColdEnrichmentTime40 - _originalCurve.ColdEnrichmentTime40) < 0.1))
                    {
                        var hex = ((int)(_storeCurve.ColdEnrichmentTime40 * 10)).ToString("X2");
                        WriteCommand(_coldEnrichmentTime40Address, _storeCurve.Nr, hex);
                        return;
                    }
					break;
                case InjectionCurveSetting.ColdEnrichmentTime60:
                    if (!(Math.Abs(_storeCurve.ColdEnrichmentTime60 - _originalCurve.ColdEnrichmentTime60) < 0.1))
                    {
                        var hex = ((int)(_storeCurve.ColdEnrichmentTime60 * 10)).ToString("X2");
                        WriteCommand(_coldEnrichmentTime60Address, _storeCurve.Nr, hex);
                        return;
                    }
					break;
                case InjectionCurveSetting.ColdEnrichmentPercentageMin20:
                    // Percentages are whole numbers, compared exactly and sent raw.
                    if (_storeCurve.ColdEnrichmentPercentageMinus20 != _originalCurve.ColdEnrichmentPercentageMinus20)
                    {
                        var hex = _storeCurve.ColdEnrichmentPercentageMinus20.ToString("X2");
                        WriteCommand(_coldEnrichmentPercentageMinus20Address, _storeCurve.Nr, hex);
                        return;
                    }
                    break;
                case InjectionCurveSetting.ColdEnrichmentPercentage0:
                    if (_storeCurve.ColdEnrichmentPercentage0 != _originalCurve.ColdEnrichmentPercentage0)
                    {
                        var hex = _storeCurve.ColdEnrichmentPercentage0.ToString("X2");
                        WriteCommand(_coldEnrichmentPercentage0Address, _storeCurve.Nr, hex);
                        return;
                    }
                    break;
                case InjectionCurveSetting.ColdEnrichmentPercentage20:
                    if (_storeCurve.ColdEnrichmentPercentage20 != _originalCurve.ColdEnrichmentPercentage20)
                    {
                        var hex = _storeCurve.ColdEnrichmentPercentage20.ToString("X2");
                        WriteCommand(_coldEnrichmentPercentage20Address, _storeCurve.Nr, hex);
                        return;
                    }
                    break;
                case InjectionCurveSetting.ColdEnrichmentPercentage40:
                    if (_storeCurve.ColdEnrichmentPercentage40 != _originalCurve.ColdEnrichmentPercentage40)
                    {
                        var hex = _storeCurve.ColdEnrichmentPercentage40.ToString("X2");
                        WriteCommand(_coldEnrichmentPercentage40Address, _storeCurve.Nr, hex);
                        return;
                    }
                    break;
                case InjectionCurveSetting.ColdEnrichmentPercentage60:
                    if (_storeCurve.ColdEnrichmentPercentage60 != _originalCurve.ColdEnrichmentPercentage60)
                    {
                        var hex = _storeCurve.ColdEnrichmentPercentage60.ToString("X2");
                        WriteCommand(_coldEnrichmentPercentage60Address, _storeCurve.Nr, hex);
                        return;
                    }
                    break;
                // All settings are done. Changed points are collected once and written one by one,
                // with _currentWriteSetting left at Matrix until the list is empty.
                case InjectionCurveSetting.Matrix:
                    _log.Trace("Finished settings for curve " + _storeCurve.Nr);
					_changedPoints = GetChangedPoints(_storeCurve, _originalCurve);
					WriteNextMatrixPoint(_changedPoints);
					return;
				// Axis is reached when the matrix list empties, and it ends the store at once;
				// Finish has the same effect.
				case InjectionCurveSetting.Axis:
				case InjectionCurveSetting.Finish:
                    _log.Trace("Finished storing curve " + _storeCurve.Nr);
	                // Disposing stops the timeout. Clearing _storeCurve makes
	                // OnCharacterReceivedEvent stop advancing on later echoes.
	                _storeCurveTimeoutTimer.Dispose();
                    _storeCurveCallback(_storeCurve, null);
                    _storeCurveCallback = null;
                    _storeCurve = null;
					return;
            }

			// Reached only for an unchanged setting, so skipping it costs no device round trip.
			WriteNextSetting(GetNextSetting(_currentWriteSetting));
		}

		/// <summary>
		/// Writes the head point's time, then its closed-loop flag, one command per call, skipping
		/// either part that matches the original. Each echo calls back in here. Once both parts are
		/// done, the point is removed and the next one starts in the same call.
		/// </summary>
		void WriteNextMatrixPoint(List<InjectionCurvePoint> changedPoints)
		{
			// With nothing left, the next setting after Matrix is Axis, which finishes the store.
			if (changedPoints.Count == 0) 
			{
				_log.Trace("Finished storing curve " + _storeCurve.Nr);
				WriteNextSetting(GetNextSetting(_currentWriteSetting));
				return;
			}

			var changedPoint = changedPoints[0];
			// IndexOf finds the point in _storeCurve and the original is taken at the same index,
			// so both curves must list their points in the same order.
			var index = _storeCurve.Points.IndexOf(changedPoint);
			var originalPoint = _originalCurve.Points[index];
			
			// Same 0.1 threshold as GetChangedPoints, so every listed point has at least one part
			// to send.
			var timePointChanged = Math.Abs(changedPoint.Time - originalPoint.Time) > 0.1;
			var closedLoopChanged = changedPoint.ClosedLoop != originalPoint.ClosedLoop;
			
			if (!timePointChanged)
				_injectionTimePointWritten = true;
			if (!closedLoopChanged)
				_closedLoopPointWritten = true;
			
			if (!_injectionTimePointWritten) 
			{
				// Time in tenths, truncated: 4.56 sends 45, "2D".
				var hex = ((int)(changedPoint.Time * 10)).ToString("X2");
				_injectionTimePointWritten = true;
				// For curve 1, row 0, column 2 this sends "\r2D>0B5\r".
				WriteCommand(_pointAddress + GetTimeAddressPoint(_storeCurve, changedPoint), _storeCurve.Nr, hex);
				return;
			}
			
			if (_injectionTimePointWritten && !_closedLoopPointWritten)
			{
				_closedLoopPointWritten = true;
				// Sent as "01" or "00", the same encoding ParseAxisPoints reads back.
				WriteCommand(_pointAddress + GetClosedLoopAddressPoint(_storeCurve, changedPoint), _storeCurve.Nr, changedPoint.ClosedLoop ? "01" : "00");
				return;
			}

			// Reached when both parts are either echoed or unchanged; the next point starts at
			// once, without waiting for data.
			changedPoints.Remove(changedPoint);
			_injectionTimePointWritten = false;
			_closedLoopPointWritten = false;
			WriteNextMatrixPoint(changedPoints);
		}

		/// <summary>
		/// The row digit is 11 minus the row, and the column is 2c+1, both in hex: row 0, column 2
		/// gives "B5". This mirrors ParseAxisPoints, where row r is lines[7 - r] and column c's
		/// time is item 2c+1, so matrix line i has row digit i + 4.
		/// </summary>
		public static string GetTimeAddressPoint(InjectionCurve curve, InjectionCurvePoint point)
		{
			var row = _curveOffsetMatrix - point.Row;
			var column = (point.Column * 2) + 1;

			return row.ToString("X") + column.ToString("X");
		}

		/// <summary>
		/// Same row digit with item 2c: row 0, column 2 gives "B4". Columns 0 to 7 keep each part a
		/// single hex digit.
		/// </summary>
		public static string GetClosedLoopAddressPoint(InjectionCurve curve, InjectionCurvePoint point)
		{
			var row = _curveOffsetMatrix - point.Row;
			var column = (point.Column * 2);
			
			return row.ToString("X") + column.ToString("X");
		}
		
		/// <summary>
		/// Walks both curves with one index, so oldCurve needs at least as many points as newCurve.
		/// Returns the newCurve point objects, which WriteNextMatrixPoint later finds again with
		/// IndexOf.
		/// </summary>
		public static List<InjectionCurvePoint> GetChangedPoints(InjectionCurve newCurve, InjectionCurve oldCurve)
		{
			var list = new List<InjectionCurvePoint>();
			for (var i = 0; i < newCurve.Points.Count; i++)
			{
				var newPoint = newCurve.Points[i];
				var originalPoint = oldCurve.Points[i];
				
				// A point counts as changed when its time differs by more than 0.1 or its
				// closed-loop flag differs.
				if (Math.Abs(newPoint.Time - originalPoint.Time) > 0.1 || newPoint.ClosedLoop != originalPoint.ClosedLoop)	
					list.Add(newPoint);				
			}
			
			return list;
		}
		
		/// <summary>
		/// Depends on the enum values being consecutive in declared order.
		/// </summary>
		static InjectionCurveSetting GetNextSetting(InjectionCurveSetting setting)
		{
			return (InjectionCurveSetting) ((int) setting + 1);
		}

		/// <summary>
		/// Builds "\r" + value + "&gt;" + address + "\r", with the address's {0} filled by curveNr
		/// - 1: value "19" at the prime address for curve 3 gives "\r19&gt;2D2\r".
		/// </summary>
		void WriteCommand(string command, int curveNr, string value)
		{
			_sentCommand = "\r" + value + ">" + string.Format(command, curveNr - 1) + "\r";
			_log.Trace(_sentCommand);
			WriteCommand(_sentCommand);
		}
		
		void WriteCommand(string command)
		{
			// This exception reaches whichever caller triggered the write, such as
			// StoreInjectionCurve or OnCharacterReceivedEvent.
			if (_deviceConnection.ConnectedDevice == null)
				throw new Exception("Connected device is null!");

			_sentCommand = command;
			// A failed write reports the current setting to the store callback.
			if (!_deviceConnection.Write(command))
				_storeCurveCallback(_storeCurve, new Exception("Error writing setting: " + _currentWriteSetting));
		}

        /// <summary>
        /// Runs every 100 ms on a thread-pool thread. Since _lastTimeDataReceived changes only when
        /// data arrives, each write's echo must start arriving within roughly 200 to 300 ms.
        /// </summary>
        private void CheckTimeoutStoreCurve(object sender)
        {
            var dTime = DateTime.Now - _lastTimeDataReceived;
            if (dTime.TotalMilliseconds > 200)
            {
                _storeCurveTimeoutTimer.Dispose();
                _storeCurveCallback(_storeCurve, new Exception("Timeout storing curve"));
            }
        }
        /// <summary>
        /// More than 200 ms of silence ends a read: the timer is disposed and whatever has
        /// accumulated is parsed.
        /// </summary>
        private void CheckTimeoutReadData(object sender)
        {
            var dTime = DateTime.Now - _lastTimeDataReceived;
            if (dTime.TotalMilliseconds > 200)
            {
	            _readCurveTimeoutTimer.Dispose();
                ParseData(_receivedData);
            }
        }

        /// <summary>
        /// Called with each piece of received text. It refreshes the silence clock; once the buffer
        /// holds the echo of the last command, it strips it and, during a store, sends the next
        /// write.
        /// </summary>
        public void OnCharacterReceivedEvent(string data)
        {
            _receivedData += data;
            _lastTimeDataReceived = DateTime.Now;

			// The echo may arrive split across several calls, so nothing happens until the full
			// command is in the buffer.
			if (!_receivedData.Contains(_sentCommand))
				return;

			// Replace removes every occurrence, leaving only the reply lines for ParseData.
			_receivedData = _receivedData.Replace(_sentCommand, string.Empty);

			if (_storeCurve != null)
			{
				if (_currentWriteSetting == InjectionCurveSetting.Matrix)
					WriteNextMatrixPoint(_changedPoints);
				else
					WriteNextSetting(GetNextSetting(_currentWriteSetting));
			}
        }

		void ParseData(string data)
		{
			if (string.IsNullOrEmpty(data))
			{
				_resultCallback(null, new Exception("No data received from device"));
				return;
			}
				
			// Expected order: lines[0..7] are matrix rows, lines[8] the axes, and lines[9..11] the
			// D, E and F setting lines, as ParseCurve reads them.
			var lines = GetLines(data);
			if (!ValidateLine(lines))
			{
				_resultCallback(null, new Exception("No valid data received to parse curve"));
				return;
			}
			
			var curve = ParseCurve(lines, _readCurveNr);
			_resultCallback(curve, null);
		}

		/// <summary>
		/// Assumes the lines already passed ValidateLine; settings are parsed before the axes and
		/// the matrix.
		/// </summary>
		public static InjectionCurve ParseCurve(List<string> lines, int nr)
		{
			var curve = new InjectionCurve(nr);
			
			ParsePrimeLine(lines[9], curve);
			ParseELine(lines[10], curve);
			ParseFLine(lines[11], curve);
			ParseAxisPoints(lines, lines[8], curve);

			return curve;
		}

		public static void ParseAxisPoints(List<string> lines, string axisLine, InjectionCurve curve)
		{
			var items = axisLine.Split(' ');

			var rpmAxis = new List<int>();
			var vacuumAxis = new List<int>();

            for (var i = 0; i < 8; i++)
            {
	            // Each RPM item holds half the RPM in hundreds, integer-divided: "1E" = 30 gives
	            // 15 * 100 = 1500, and an odd raw value loses its half. The axis stops after the
	            // first value equal to MaxRPM, which is kept, so there may be fewer than 8
	            // columns.
	            var rpm = (int.Parse(items[i], System.Globalization.NumberStyles.HexNumber)/2)*100;
                rpmAxis.Add(rpm);
                if (rpm == InjectionCurve.MaxRPM)
                    break;
            }

			// Vacuum values are items 8 to 15, taken as raw hex, giving 8 rows.
			for (int i = 8; i < 16; i++)
			{
				var vacuum = int.Parse(items[i], System.Globalization.NumberStyles.HexNumber);
				vacuumAxis.Add(vacuum);
			}

			// Points are added column by column, each column holding every vacuum row; column and
			// row numbers index the two axes.
			var columnNr = 0;
			foreach (var rpm in rpmAxis)
			{
				var rowNr = 0;
				foreach (var vacuum in vacuumAxis)
				{					
					curve.AddPoint(columnNr, rowNr, rpm, vacuum);
					rowNr++;
				}
				columnNr++;
			}
			
			curve.NrColumns = rpmAxis.Count;
			curve.NrRows = vacuumAxis.Count;

			var itemLines = new List<string[]>();
			for (var i = 0; i < 8; i++)
			{
				itemLines.Add(lines[i].Split(' '));	
			}

			foreach (var point in curve.Points)
			{
				var column = point.Column*2;
				// Matrix lines run top row first: row 0 is lines[7] and row 7 is lines[0].
				var row = itemLines.Count - 1 - point.Row;
				
				var itemLine = itemLines[row];
				// Column c uses item 2c for the closed-loop flag ("01" means true) and item 2c+1
				// for the time in tenths: column 2 reads items 4 and 5, and "2D" gives 4.5.
				var closedLoopItem = itemLine[column];
				var timeItem = itemLine[column + 1];
				
				point.ClosedLoop = closedLoopItem == "01";
				point.Time = int.Parse(timeItem, System.Globalization.NumberStyles.HexNumber)/10.0;
			}

			curve.PrintCurve();
		}

		/// <summary>
		/// Items 0 and 1 are not read. Item 2 is prime in tenths, and items 3 and 4 are joined as
		/// high and low byte before parsing.
		/// </summary>
		public static void ParsePrimeLine(string line, InjectionCurve curve)
		{
			var items = line.Split(' ');
			curve.Prime = int.Parse(items[2], System.Globalization.NumberStyles.HexNumber)/10.0;
			curve.PowerupRevolutions = int.Parse(items[3] + items[4], System.Globalization.NumberStyles.HexNumber);
			curve.LambdaStepSize = int.Parse(items[5], System.Globalization.NumberStyles.HexNumber);
			curve.LambdaInterval = int.Parse(items[6], System.Globalization.NumberStyles.HexNumber);
		}

		/// <summary>
		/// Items 2 to 7 hold, in order: cylinders, mode, vacuum change threshold, vacuum limit,
		/// revolutions and RPM limit.
		/// </summary>
		public static void ParseELine(string line, InjectionCurve curve)
		{
			var items = line.Split(' ');
			curve.NrCylinders = int.Parse(items[2], System.Globalization.NumberStyles.HexNumber);
			curve.InjectionMode = (EInjectionMode) int.Parse(items[3], System.Globalization.NumberStyles.HexNumber);
			curve.AccelerationVacuumChangeThreshold = int.Parse(items[4], System.Globalization.NumberStyles.HexNumber);
			curve.AccelerationVacuumLimit = int.Parse(items[5], System.Globalization.NumberStyles.HexNumber);
			curve.AccelerationRevolutions = int.Parse(items[6], System.Globalization.NumberStyles.HexNumber);
			curve.AccelerationRPMLimit = int.Parse(items[7], System.Globalization.NumberStyles.HexNumber);
		}

		/// <summary>
		/// Items 1 to 3 are dead times in hundredths ("55" = 85 gives 0.85). Items 4 to 13
		/// alternate a time in tenths and a whole percentage for the Minus20, 0, 20, 40 and 60
		/// fields.
		/// </summary>
		public static void ParseFLine(string line, InjectionCurve curve)
		{
			var items = line.Split(' ');
			curve.InjectorDeadTime0_12 = int.Parse(items[1], System.Globalization.NumberStyles.HexNumber)/100.0;
			curve.InjectorDeadTime12_14 = int.Parse(items[2], System.Globalization.NumberStyles.HexNumber)/100.0;
			curve.InjectorDeadTime14Plus = int.Parse(items[3], System.Globalization.NumberStyles.HexNumber)/100.0;
			
			curve.ColdEnrichmentTimeMinus20 = int.Parse(items[4], System.Globalization.NumberStyles.HexNumber)/10.0;
			curve.ColdEnrichmentPercentageMinus20 = int.Parse(items[5], System.Globalization.NumberStyles.HexNumber);
			
			curve.ColdEnrichmentTime0 = int.Parse(items[6], System.Globalization.NumberStyles.HexNumber)/10.0;
			curve.ColdEnrichmentPercentage0 = int.Parse(items[7], System.Globalization.NumberStyles.HexNumber);
			
			curve.ColdEnrichmentTime20 = int.Parse(items[8], System.Globalization.NumberStyles.HexNumber)/10.0;
			curve.ColdEnrichmentPercentage20 = int.Parse(items[9], System.Globalization.NumberStyles.HexNumber);
			
			curve.ColdEnrichmentTime40 = int.Parse(items[10], System.Globalization.NumberStyles.HexNumber)/10.0;
			curve.ColdEnrichmentPercentage40 = int.Parse(items[11], System.Globalization.NumberStyles.HexNumber);
			
			curve.ColdEnrichmentTime60 = int.Parse(items[12], System.Globalization.NumberStyles.HexNumber)/10.0;
			curve.ColdEnrichmentPercentage60 = int.Parse(items[13], System.Globalization.NumberStyles.HexNumber);			
		}

		/// <summary>
		/// Splits on CR and LF and drops empty pieces, so CRLF pairs and blank lines disappear.
		/// </summary>
		public static List<string> GetLines(string data)
		{
			var items = data.Split(new[] {'\r', '\n'});
			var list = new List<string>();
			foreach (var item in items)
				if (!string.IsNullOrEmpty(item))
					list.Add(item);
			return list;
		}
		
		/// <summary>
		/// A valid reply is exactly 12 lines, each passing the per-line check.
		/// </summary>
		public static bool ValidateLine(List<string> lines)
		{
			if (lines.Count != 12)
				return false;
			
			foreach (var line in lines)
				if (!ValidateLine(line))
					return false;
			
			return true;
		}

		/// <summary>
		/// A valid line has 16 hex items plus a checksum item. The checksum's first character is
		/// skipped and the rest is read as hex, which must equal the untruncated sum of the 16
		/// values: sixteen "10" items sum to 256, so the checksum must end in "100".
		/// </summary>
		public static bool ValidateLine(string data)
		{
			if (string.IsNullOrEmpty(data))
				return false;
			
			var items = data.Split(' ');
			if (items.Length != 17)
				return false;

			var check = 0; 
			for (var i = 0; i < items.Length - 1; i++) 
			{
				// Any item that is not hex fails the line.
				if (!int.TryParse(items[i], System.Globalization.NumberStyles.HexNumber, null, out var value))
					return false;
				check += value;
			}
			
			var checkText = items[items.Length - 1];
			if (checkText.Length < 2 || !int.TryParse(checkText.Substring(1), System.Globalization.NumberStyles.HexNumber, null, out var checkSum))
				return false;
			
			return check == checkSum;
		}
    }
}
