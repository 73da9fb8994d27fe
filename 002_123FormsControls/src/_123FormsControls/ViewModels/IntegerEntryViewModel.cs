/*
 * Integer entry. UpdateValue parses the text, can snap it to a multiple of RoundBy, and stores it
 * in Value. It then checks the number against Minimum and Maximum divided by DivideBy, sets Error,
 * rewrites Text from Value and raises ValueEditedEvent. Changed compares Value with the first
 * value ever assigned to it.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace _123FormsControls.ViewModels
{
	public class IntegerEntryViewModel : EntryViewModel
	{
		/// <summary>
		/// Uses integer division: Minimum 25 with DivideBy 10 gives a limit of 2.
		/// </summary>
		public int DivideBy { get; set; } = 1;
		/// <summary>
		/// The value -1 turns rounding off.
		/// </summary>
		public int RoundBy { get; set; } = -1;

		public IntegerEntryViewModel() : base()
		{
			// With "#", zero formats as an empty string.
			FormatString = "#";
			PlaceHolderFormatString = "#";
		}

		public IntegerEntryViewModel(string text) : this()
		{					
			Text = text;
		}

		public override string PlaceHolder
		{
			get
			{ 
				return (Minimum / DivideBy).ToString(PlaceHolderFormatString) + ".." + (Maximum / DivideBy).ToString(PlaceHolderFormatString);
			}
		}

		public string FormatString
		{
			get;
			set;			
		}

		public string PlaceHolderFormatString
		{
			get;
			set;
		}

		/// <summary>
		/// Set once, by the first Value assignment; until then Changed is false.
		/// </summary>
		int? _initialValue;

		public bool Changed
		{
			get { return (_initialValue.HasValue && _value != _initialValue); }
		}

		int _value;
		public int Value
		{
			get
			{				
				return _value;
			}

			set
			{ 
				if (!_initialValue.HasValue)
				{
					_initialValue = value;
				}

				_value = value;

				RaisePropertyChanged(() => Value);
			}
		}	

		public int Minimum { get; set; }
		public int Maximum { get; set; }
		public string Unit { get; set; }
		public bool MinMaxInclusive { get; set; }

		public void UpdateText()
		{
			Text = Value.ToString(FormatString);
		}

		public void SetValue(int value)
		{
		}

		public override void UpdateValue(string input)
		{
			int valueInt;
			// Accepts only surrounding spaces and a leading sign, so "1.5" and "1,000" fail.
			var valid = Int32.TryParse (input, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign, CultureInfo.CurrentUICulture, out valueInt);

			if (valid == true && Value != valueInt) {

				if (RoundBy != -1)
				{
					// Example: 23 with RoundBy 5 becomes 25, and 25 with RoundBy 10 becomes 30,
					// because halves round away from zero.
					valueInt = (int)(Math.Round((double)valueInt/RoundBy, 0, MidpointRounding.AwayFromZero)*RoundBy);					
				}

				Value = valueInt;
			}

			if (valid == true)
			{
				// The range check uses the parsed number before rounding, and the message prints
				// the limit divided by DivideBy.
				if (valueInt < (Minimum / DivideBy))
				{
					Error = "'" + valueInt.ToString(FormatString) + "' is below minimum " + (Minimum / DivideBy).ToString(FormatString);
				}
				else if (valueInt > (Maximum / DivideBy))
				{
					Error = "'" + valueInt.ToString(FormatString) + "' is above maximum " + (Maximum / DivideBy).ToString(FormatString);
				}
				else
				{
					Error = string.Empty;
				}

				UpdateText();
				InvokeEntryUpdate(input);
			}
			else
			{
				Error = "'" + input + "' is not a valid number";
				InvokeEntryUpdate(input);
			}

			// After invalid input, this replaces the typed text with the last stored Value.
			Text = Value.ToString(FormatString);
		}
	}
}
