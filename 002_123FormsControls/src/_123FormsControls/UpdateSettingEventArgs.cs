/*
 * Event data for a setting change: the raw input, old and new nullable values, a divisor, a format
 * string and an error message.
 */
using System;

namespace _123FormsControls
{
	public class UpdateSettingEventArgs<T> : EventArgs
		where T : struct
	{
		public UpdateSettingEventArgs(T? oldValue, T? newValue)
		{
		}

		public UpdateSettingEventArgs(string input, T? oldValue, T? newValue, int divideBy, string stringFormat, string errorMessage)
		{
			Input = input;
			OldValue = oldValue;
			NewValue = newValue;
			DivideBy = divideBy;
			StringFormat = stringFormat;
			Error = errorMessage;
		}

		public string Input { get; private set; }

		/// <summary>
		/// Error is the only property with a public setter, so handlers can set it after the event
		/// is created.
		/// </summary>
		public string Error { get; set; }

		public T? OldValue { get; private set; }

		public T? NewValue { get; private set; }

		public int DivideBy { get; private set; }

		public string StringFormat { get; private set;}
	}
}
