/*
 * Logger for the FFImageLoading library that writes debug and error messages to the console,
 * adding the exception text on a new line.
 */
#region

using System;
using FFImageLoading.Helpers;

#endregion

namespace _123FormsControls
{
	public class CustomImageLogger : IMiniLogger
	{
		public void Debug(string message)
		{
			Console.WriteLine(message);
		}

		public void Error(string errorMessage)
		{
			Console.WriteLine(errorMessage);
		}

		public void Error(string errorMessage, Exception ex)
		{
			Error(errorMessage + Environment.NewLine + ex);
		}
	}
}
