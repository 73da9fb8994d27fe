using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace _123Helpers
{
	/// <summary>
	/// Per-class log. Every entry goes to the loggers added with AddLogger, tagged with the class
	/// name; the last entries are kept for crash reports. Errors also raise ErrorLoggedEvent.
	/// </summary>
	public class SystemLog
	{
		const int KeptEntries = 50;

		static readonly List<ILogger> _loggers = new List<ILogger>();
		static readonly Queue<string> _lastEntries = new Queue<string>();

		readonly string _tag;

		public static event Action<Exception, IDictionary> ErrorLoggedEvent;

		public SystemLog(Type type)
		{
			_tag = type.Name;
		}

		public static void AddLogger(ILogger logger)
		{
			lock (_loggers)
			{
				_loggers.Add(logger);
			}
		}

		/// <summary>
		/// The message and the last log entries, as custom data for a crash report.
		/// </summary>
		public static IDictionary GetCustomDataDictionary(string message)
		{
			lock (_loggers)
			{
				return new Dictionary<string, string>
				{
					{ "Message", message },
					{ "Log", string.Join(Environment.NewLine, _lastEntries) }
				};
			}
		}

		public void Trace(string message)
		{
			Write(LogLevelEnum.Trace, message);
		}

		public void Debug(string message)
		{
			Write(LogLevelEnum.Debug, message);
		}

		public void Warning(string message, Exception exception)
		{
			Write(LogLevelEnum.Warning, message + " " + exception);
		}

		public void Error(string message)
		{
			Error(message, null);
		}

		public void Error(Exception exception)
		{
			Error(exception.Message, exception);
		}

		public void Error(string message, Exception exception)
		{
			Write(LogLevelEnum.Error, exception == null ? message : message + " " + exception);
			ErrorLoggedEvent?.Invoke(exception ?? new Exception(message), GetCustomDataDictionary(message));
		}

		void Write(LogLevelEnum level, string message)
		{
			ILogger[] loggers;
			lock (_loggers)
			{
				_lastEntries.Enqueue(DateTime.Now.ToString("HH:mm:ss.fff") + " " + level + " " + _tag + ": " + message);
				if (_lastEntries.Count > KeptEntries)
				{
					_lastEntries.Dequeue();
				}
				loggers = _loggers.ToArray();
			}

			foreach (var logger in loggers)
			{
				logger.Write(level, _tag, message);
			}
		}
	}
}
