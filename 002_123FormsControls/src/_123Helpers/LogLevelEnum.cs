/*
 * Severity of SystemLog entries; Error also raises SystemLog.ErrorLoggedEvent.
 */
namespace _123Helpers
{
	public enum LogLevelEnum
	{
		Trace,
		Debug,
		Warning,
		Error
	}
}
