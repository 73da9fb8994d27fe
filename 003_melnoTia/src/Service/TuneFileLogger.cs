/*
 * Writes live tune readings to a semicolon-separated CSV file in a "Logs" folder under the
 * personal folder, with one file per Start. Start prunes files older than 14 days, then creates a
 * fresh file with a header and a ThreadedLogger. LogDataUpdate then appends one row per call until
 * Stop clears the logging flag and disposes the logger. Latest finds a recent log file. Errors
 * while starting or while writing the header are swallowed, and a failed Start just leaves logging
 * off.
 */
using System;
using System.IO;
using System.Linq;
using _melnoTia.Model;

namespace _melnoTia.Service
{
    public class TuneFileLogger
    {
        private string _logDir;
        private string _logFile;
        private bool _logging;
        private _123FormsControls.ThreadedLogger _fileLogger;

        public TuneFileLogger()
        {
            // Only the folder path is fixed here; the folder itself is created on Start.
            _logDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Logs");
        }

        /// <summary>
        /// Any exception during setup, such as a failed directory creation, leaves _logging false
        /// so that LogDataUpdate does nothing.
        /// </summary>
        public void Start(TunePlus tunePlus)
        {
            try
            {
                CheckRemoveOld();

                if (!Directory.Exists(_logDir))
                {
                    Directory.CreateDirectory(_logDir);
                }

                // The file name holds the start time and then the serial number after "#". An
                // existing file with that name is deleted first.
                var fileName = string.Format("{0} - 123Tune+ #{1}.csv", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), tunePlus.SerialNumber);
                _logFile = Path.Combine(_logDir, fileName);

                if (File.Exists(_logFile))
                {
                    File.Delete(_logFile);
                }

                InitFile();

                _fileLogger = new _123FormsControls.ThreadedLogger();
                _logging = true;
            }
            catch (Exception)
            {
                _logging = false;
            }
        }

        /// <summary>
        /// After Stop, LogDataUpdate returns immediately until the next Start.
        /// </summary>
        public void Stop()
        {
            _logFile = string.Empty;
            _logging = false;

            if (_fileLogger != null)
            {
                _fileLogger.Dispose();
            }
        }

        private void InitFile()
        {
            try
            {
                // Either mode leaves an empty file before the three header lines are written.
                // Failures here are ignored, and Start still turns logging on.
                FileMode mode = File.Exists(_logFile) ? FileMode.Truncate : FileMode.Create;

                using (var fs = new FileStream(_logFile, mode))
                using (var streamWriter = new StreamWriter(fs))
                {
                    // The third header line names the columns in the same order that
                    // WriteDataLogUpdate writes them.
                    streamWriter.WriteLine("##;##");
                    streamWriter.WriteLine("@123Tune+ Data log");
                    streamWriter.WriteLine("TimeStamp;CurveNr;RPM;Advance;Vacuum;Temperature;CoilCurrent;Voltage;ShiftLightActive;GPSms;raw");
                }
            }
            catch (Exception)
            {
            }
        }

        public void LogDataUpdate(TunePlus tunePlus, string rawData)
        {
            if (!_logging)
            {
                return;
            }

            WriteDataLogUpdate(tunePlus, rawData);
        }

        private void WriteDataLogUpdate(TunePlus tunePlus, string rawData)
        {
            var sb = new System.Text.StringBuilder();
            // Row fields follow the header order. The decimal fields use the invariant culture, so
            // their decimal point is a dot.
            sb.Append(DateTime.Now.ToString("HH:mm:ss:fff") + ";");
            sb.Append(tunePlus.ActiveCurve + ";");

            // Examples: RPM 850 is written as "0850", vacuum -3.5 as "-03.50" and temperature 21
            // as "+21.00".
            sb.Append(tunePlus.RPMParameter.CurrentRawValue.ToString("0000") + ";");
            sb.Append(tunePlus.IgnitionAdvance.CurrentRawValue.ToString("00.0", System.Globalization.CultureInfo.InvariantCulture) + ";");
            sb.Append(tunePlus.Vacuum.CurrentRawValue.ToString("+00.00;-00.00", System.Globalization.CultureInfo.InvariantCulture) + ";");
            sb.Append(tunePlus.Temperature.CurrentRawValue.ToString("+00.00;-00.00", System.Globalization.CultureInfo.InvariantCulture) + ";");
            // The raw coil current value is multiplied by 6 before it is written.
            sb.Append((tunePlus.CoilCurrent.CurrentRawValue * 6).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + ";");
            // There is only one voltage column; the tune's battery scale decides which reading
            // fills it.
            if (tunePlus.BatteryScale == _123Helpers.BatteryScaleEnum.Volt12)
            {
                sb.Append(tunePlus.BatteryVoltage12.CurrentRawValue.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + ";");
            }
            else
            {
                sb.Append(tunePlus.BatteryVoltage6.CurrentRawValue.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + ";");
            }
            sb.Append((tunePlus.ShiftIndicator ? 1 : 0) + ";");
            sb.Append(tunePlus.Speed + ";");
            sb.Append(rawData);

            // The row is handed to the ThreadedLogger together with the file path instead of being
            // written here.
            _fileLogger.LogMessage(_logFile, sb + Environment.NewLine);
        }

        /// <summary>
        /// Files are checked newest first, so the result is the newest file if it was written
        /// within the last 14 days. The result is empty when no file qualifies or the folder is
        /// missing.
        /// </summary>
        public string Latest()
        {
            if (!Directory.Exists(_logDir))
            {
                return string.Empty;
            }

            foreach (var file in new DirectoryInfo(_logDir)
                .GetFiles()
                .OrderByDescending(f => f.LastWriteTime)
                .ToArray()
                )
            {
                if (File.GetLastWriteTime(file.FullName) > DateTime.Now.AddDays(-14))
                {
                    return file.FullName;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Deletes files last written more than 14 days ago. A file that cannot be deleted is
        /// skipped.
        /// </summary>
        private void CheckRemoveOld()
        {
            if (!Directory.Exists(_logDir))
            {
                return;
            }

            var files = Directory.GetFiles(_logDir);

            foreach (var fileName in files)
            {
                if (File.GetLastWriteTime(fileName) < DateTime.Now.AddDays(-14))
                {
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
