/*
 * File-backed ILogger that writes each run's trace to a new timestamped file in a logs folder
 * under the documents directory. The constructor prunes files older than three days, creates the
 * folder and writes a header line, then starts a ThreadedLogger. If any of those steps throws,
 * _logging stays false and Write does nothing. Write formats a semicolon-separated line and hands
 * it to the background writer, and Stop turns writing off and ends the worker thread.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using _123Helpers;

#endregion

namespace _123FormsControls
{
	public class FileLogger : ILogger
	{
		private string _logDir;
		private string _logFile;
		private bool _logging;
		private ThreadedLogger _fileLogger;

		public FileLogger()
		{
			_logDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "logs");
			CheckRemoveOld();

			try
			{
				CheckRemoveOld();

				if (!Directory.Exists(_logDir))
				{
					Directory.CreateDirectory(_logDir);
				}

				var name = string.Format("Trace_123Tune+_{0}.txt", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
				_logFile = Path.Combine(_logDir, name);
				if (File.Exists(_logFile))
				{
					File.Delete(_logFile);
				}

				InitFile();
				Console.WriteLine("{0}={1}", _logDir, Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));

				_fileLogger = new ThreadedLogger();
				_logging = true;
			}
			catch (Exception)
			{
			}
		}

		public void Write(LogLevelEnum level, string tag, string message)
		{
			if (!_logging)
			{return;}

			var log = new StringBuilder();
			// Produces a line of the form "time;level;tag;message;", with the time written as
			// hours, minutes, seconds and milliseconds.
			log.Append(DateTime.Now.ToString("HH:mm:ss:fff") + ";");
			log.Append(level + ";");
			log.Append(tag + ";");
			log.Append(message + ";");
			_fileLogger.LogMessage(_logFile, log + Environment.NewLine);
		}

		public List<string> Files()
		{
			if (!Directory.Exists(_logDir))
			{
				// Returns null, not an empty list, when the folder does not exist.
				return null;
			}

			// Newest files come first, ordered by last write time.
			var fileInfos = new DirectoryInfo(_logDir).GetFiles().OrderByDescending(f => f.LastWriteTime).ToArray();
			var files = new List<string>();
			foreach (var file in fileInfos)
			{
				files.Add(file.FullName);
			}

			return files;
		}

		public List<string> Latest()
		{
			// Takes the two most recently written files.
			return Files().Take(2).ToList();
		}

		private void InitFile()
		{
			try
			{
				// An existing file is truncated, so the header is always the first line.
				var mode = File.Exists(_logFile) ? FileMode.Truncate : FileMode.Create;
				using (var fs = new FileStream(_logFile, mode))
				{
					using (var sw = new StreamWriter(fs))
					{
						sw.WriteLine("@123Tune+ Trace log");
					}
				}
			}
			catch (Exception)
			{
			}
		}

		public void Stop()
		{
			_logFile = string.Empty;
			_logging = false;
			if (_fileLogger != null)
			{
				_fileLogger.Dispose();
			}
		}

		private void CheckRemoveOld()
		{
			if (!Directory.Exists(_logDir))
			{
				return;
			}

			var files = Directory.GetFiles(_logDir);
			foreach (var file in files)
			{
				var changed = File.GetLastWriteTime(file);
				// Files written within the last three days are kept; a file last written four days
				// ago is deleted, and failed deletes are ignored.
				if (changed >= DateTime.Now.AddDays(-3))
				{
					continue;
				}

				try
				{
					File.Delete(file);
				}
				catch
				{
				}
			}
		}
	}
}
