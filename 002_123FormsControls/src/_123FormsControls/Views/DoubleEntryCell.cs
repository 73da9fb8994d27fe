/*
 * Takes decimal input in a cell, storing the entered number multiplied by DivideBy and showing
 * Value divided by DivideBy. Typed text goes through UpdateValue, which parses it, stores the
 * scaled Value, sets Error from the Minimum/Maximum range and raises ValueEditedEvent. Changes to
 * Value call UpdateText to rewrite the text, and changes to Minimum or Maximum call UpdateUi to
 * rebuild the range placeholder.
 */
using System;
using System.Globalization;

using Xamarin.Forms;
using _123Helpers;

namespace _123FormsControls.Views
{
	public class DoubleEntryCell : DefaultEntryCell
	{
		public DoubleEntryCell ()
		{
			Keyboard = Keyboard.Numeric;
		}


		public double Minimum
		{
			get
			{
				return (double)GetValue(MinimumProperty);
			}
			set
			{
				SetValue(MinimumProperty, value);
			}
		}

		public double Maximum
		{
			get
			{
				return (double)GetValue(MaximumProperty);
			}
			set
			{
				SetValue(MaximumProperty, value);
			}
		}

		#region Value


		static void OnPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var cell = bindable as DoubleEntryCell;

			if (cell == null)
				return;

			cell.UpdateUi ();
		}

		static void OnValuePropertyChanged(BindableObject bindable, double? oldValue, double? newValue)
		{
			var cell = bindable as DoubleEntryCell;

			if (cell == null)
				return;

			cell.UpdateText ();
		}

		public double? Value
		{
			get
			{
				return (double?)GetValue(ValueProperty);
			}
			set
			{
				SetValue (ValueProperty, value);
				// The property-changed callback fires only on an actual change, so calling
				// UpdateText here also refreshes the text when the same value is set again.
				UpdateText ();
			}
		}

		/// <summary>
		/// Commas become dots and parsing uses the invariant culture, so "1,5" and "1.5" both give
		/// 1.5. When the cell is not editable, the event reports the old value as both old and new,
		/// and UpdateText restores the shown text from Value.
		/// </summary>
		public override void UpdateValue (string input)
		{
			base.UpdateValue (input);

			var oldValue = Value;

			var inputSanitized = input.Replace( ',', '.');

			double value;
			if( !IsEditable) {
				InvokeValueEditedEvent (input, oldValue, oldValue, DivideBy, FormatString, Error);
				UpdateText ();
				return;
			}
				
			var isNumeric = double.TryParse (inputSanitized, NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out value);

			if (isNumeric) {
				// The parsed value is compared after scaling. The stored value is updated even
				// when it is out of range, and the range check only sets Error.
				if (Value != value * DivideBy) {
					Value = value * DivideBy;
				}
			}
				
			// Limits are divided by DivideBy before comparing. With DivideBy 100 and Maximum 1000
			// the limit is 10, so input 12.5 stores Value 1250 and sets the above-maximum error.
			if (isNumeric) {
				if (value < Minimum/DivideBy)
					Error = string.Format ("'{0}' is below minimum", value.ToString (FormatString));
				else if (value > Maximum/DivideBy)
					Error = string.Format ("'{0}' is above maximum", value.ToString (FormatString));
				else
					Error = string.Empty;
					
				// oldValue is the stored, scaled Value, while newValue is the parsed number before
				// scaling.
				InvokeValueEditedEvent (input, oldValue, value, DivideBy, FormatString, Error);
			} else {

	
				Error = string.Format ("'{0}' is not a valid number", input);

				InvokeValueEditedEvent (input, oldValue, null, DivideBy, FormatString, Error);
			}
				
		}

		static SystemLog _log = new SystemLog( typeof( DoubleEntryCell));

		public static readonly BindableProperty MinimumProperty = BindableProperty.Create("Minimum", typeof(double), typeof(DoubleEntryCell), 0d, BindingMode.OneWay, null, propertyChanged: OnPropertyChanged);
		public static readonly BindableProperty MaximumProperty = BindableProperty.Create("Maximum", typeof(double), typeof(DoubleEntryCell), 0d, BindingMode.OneWay, null, propertyChanged: OnPropertyChanged);

		public static readonly BindableProperty ValueProperty = BindableProperty.Create<DoubleEntryCell, double?> (p => p.Value, null, BindingMode.OneWay, null, propertyChanged: OnValuePropertyChanged);

		public override void UpdateText()
		{
			if (Value != null) {
				var divider = DivideBy;

				// For example, Value 150 with DivideBy 100 gives 1.5, which is then formatted with
				// FormatString in the current UI culture.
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

			// With the default Minimum and Maximum of 0, the placeholder is two formatted zeros
			// joined by "..".
			Placeholder = (Minimum/DivideBy).ToString (PlaceholderFormatString) + ".." + (Maximum/DivideBy).ToString (PlaceholderFormatString);
		}



		public delegate void ValueEdited(DoubleEntryCell entry, UpdateSettingEventArgs<double> args);

		public event EventHandler ValueEditedEvent;

		public void InvokeValueEditedEvent(string input, double? oldValue, double? newValue, int divideBy, string formatString, string errorMessage)
		{
			var args = new UpdateSettingEventArgs <double>(input, oldValue, newValue, divideBy, formatString, errorMessage);

			if (ValueEditedEvent != null) {
				ValueEditedEvent (this, args);			
			}

			// After handlers run, Error is copied from args.Error, so the cell ends with whatever
			// message the args hold at that point.
			Error = args.Error;
		}
			
		#endregion
	}
}
