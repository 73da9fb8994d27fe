namespace _123Helpers
{
	/// <summary>
	/// A destination for SystemLog entries, added with SystemLog.AddLogger.
	/// </summary>
	public interface ILogger
	{
		void Write(LogLevelEnum level, string tag, string message);
	}
}
