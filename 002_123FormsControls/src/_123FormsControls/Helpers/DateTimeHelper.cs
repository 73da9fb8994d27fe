using System;

namespace _123FormsControls.Helpers
{
	public static class DateTimeHelper
	{
		static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Milliseconds since 1 January 1970 UTC, reading the date as of the given kind. Without a
		/// date the current time is used when a date is required, else the result is null.
		/// </summary>
		public static long? ConvertDateTimeToUnixTime(DateTime? date, bool dateRequired, DateTimeKind kind)
		{
			if (!date.HasValue)
			{
				if (!dateRequired)
				{
					return null;
				}
				date = DateTime.Now;
				kind = DateTimeKind.Local;
			}
			return (long)(DateTime.SpecifyKind(date.Value, kind).ToUniversalTime() - Epoch).TotalMilliseconds;
		}
	}
}
