/*
 * Handles whole-number input. UpdateValue parses typed text, stores the scaled Value, sets Error
 * from the range and raises ValueEditedEvent. UpdateText and UpdateUi rewrite the shown text and
 * the range placeholder when Value, Minimum or Maximum change. A tap, or Selected turning true in
 * the base cell, moves focus into the entry.
 */
using System;
using System.Globalization;

using Xamarin.Forms;
using _123Helpers;

namespace _123FormsControls.Views
{
	/// <summary>
	/// Whole-number entry cell. Value holds the number as entered multiplied by DivideBy; the
	/// display and the range limits are divided by DivideBy.
	/// </summary>
	public class IntegerEntryCell : DefaultEntryCell
    {
		SystemLog _log = new SystemLog (typeof(IntegerEntryCell));

		public IntegerEntryCell() : base()
		{
			Keyboard = Keyboard.Numeric;
		}


		/// <summary>
		/// The base OnTapped runs first, then focus moves to the underlying entry.
		/// </summary>
		public override void OnTapped()
		{
			base.OnTapped();
			_entry.Focus ();
		}

		public int Minimum
		{
			get
			{
				return (int)GetValue (MinimumProperty);
			}
			set
			{
				SetValue (MinimumProperty, value);
			}
		}

		public int Maximum
		{
			get
			{
				return (int)GetValue (MaximumProperty);
			}
			set
			{
				SetValue (MaximumProperty, value);
			}
		}

		static void OnPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var cell = bindable as IntegerEntryCell;

			if (cell == null)
				return;

			cell.UpdateUi ();
		}

		static void OnValuePropertyChanged(BindableObject bindable, int? oldValue, int? newValue)
		{
			var cell = bindable as IntegerEntryCell;

			if (cell == null)
				return;

			cell.UpdateText ();
		}

		public int? Value
		{
			get
			{
				return (int?)GetValue(ValueProperty);
			}
			set
			{
				// Calling UpdateText here refreshes the text even when the same value is set
				// again, since the callback fires only on a change.
				SetValue (ValueProperty, value);
				UpdateText ();
			}
		}

		public override void UpdateValue (string input)
		{
			base.UpdateValue (input);

			var oldValue = Value;

			int value;
			// Parses with the current UI culture and NumberStyles.Integer, so text such as "1.5"
			// fails, sets the not-a-valid-number error and reports a null new value.
			var isNumeric = int.TryParse (input, NumberStyles.Integer, CultureInfo.CurrentUICulture, out value);

			if (isNumeric) {
				if (Value != value * DivideBy) {
					Value = value * DivideBy;
				}
			}
				
			if (isNumeric) {
				// The limits use integer division and truncate. With Maximum 250 and DivideBy 100
				// the limit is 2, so input 3 is above maximum while input 2 stores Value 200.
				if (value < Minimum/DivideBy)
					Error = string.Format ("'{0}' is below minimum", value.ToString (FormatString));
				else if (value > Maximum/DivideBy)
					Error = string.Format ("'{0}' is above maximum", value.ToString (FormatString));
				else
					Error = string.Empty;
				
				InvokeValueEditedEvent (input, oldValue, value, DivideBy, FormatString, Error);
			} else {
				Error = string.Format ("'{0}' is not a valid number", input);

				InvokeValueEditedEvent (input, oldValue, null, DivideBy, FormatString, Error);
			}
		}

		public static readonly BindableProperty MinimumProperty = BindableProperty.Create("Minimum", typeof(int), typeof(IntegerEntryCell), 0, BindingMode.OneWay, null, propertyChanged: OnPropertyChanged);
		public static readonly BindableProperty MaximumProperty = BindableProperty.Create("Maximum", typeof(int), typeof(IntegerEntryCell), 0, BindingMode.OneWay, null, propertyChanged: OnPropertyChanged);

		public static readonly BindableProperty ValueProperty = BindableProperty.Create<IntegerEntryCell, int?> (p => p.Value, null, BindingMode.OneWay, null, propertyChanged: OnValuePropertyChanged);

		public override void UpdateText()
		{
			if (Value != null) {
				var divider = DivideBy;

				// Integer division also truncates what is shown: Value 250 with DivideBy 100 is
				// displayed as 2 in FormatString.
				Text = (Value.Value / divider).ToString (FormatString, CultureInfo.CurrentUICulture);
				_log.Trace ("New value: " + Value + " divide " + divider + " => " + Text);
			} else {
				Text = string.Empty;
			}
		}


	
		protected override void UpdateUi()
		{
			base.UpdateUi ();

			if (!IsInitialized)
				return;

			// The placeholder limits are truncated the same way: Minimum 50 and Maximum 250 with
			// DivideBy 100 give "0..2" before formatting.
			Placeholder = (Minimum/DivideBy).ToString (PlaceholderFormatString) + ".." + (Maximum/DivideBy).ToString (PlaceholderFormatString);
		}

		#region about the event

		// Declare the delegate (if using non-generic pattern).
		public delegate void ValueEdited(IntegerEntryCell entry, UpdateSettingEventArgs<int> args);

		// Declare the event.
		public event EventHandler ValueEditedEvent;


		public void InvokeValueEditedEvent(string input, int? oldValue, int? newValue, int divideBy, string formatString, string errorMessage)
		{
		    var args = new UpdateSettingEventArgs<int>(input, oldValue, newValue, divideBy, formatString, errorMessage);

			if (ValueEditedEvent != null) {
				ValueEditedEvent (this, args);			
			}

			// After handlers run, Error is copied from args.Error, so the cell keeps whatever
			// message the args hold at that point.
			Error = args.Error;
		} 
			
		#endregion
	}
}
