using System;
using System.Globalization;
using _123Helpers;
using Xamarin.Forms;

namespace _123FormsControls.ViewModels
{
	/// <summary>
	/// Decimal entry that accepts comma or point, stores input multiplied by DivideBy and rounded
	/// to a multiple of RoundBy, and checks the range scaled by DivideBy.
	/// </summary>
	public class DoubleEntryViewModel : EntryViewModel
	{
		SystemLog _log = new SystemLog(typeof(DoubleEntryViewModel));

		public double RoundBy { get; set; } = 0.1;		
		public double DivideBy { get; set; } = 1;	

		public DoubleEntryViewModel() : base()
		{
			FormatString = "0.0";
			PlaceHolderFormatString = FormatString;
		}

		public DoubleEntryViewModel(string text) : this()
		{					
			Text = text;
		}

		/// <summary>
		/// The multiple of step nearest to value; halves round away from zero.
		/// </summary>
		public static double RoundTo(double value, double step)
		{
			return Math.Round(value / step, 0, MidpointRounding.AwayFromZero) * step;
		}

		public override string PlaceHolder
		{
			get
			{ 
				return (Minimum / DivideBy).ToString(PlaceHolderFormatString) + ".." + (Maximum / DivideBy).ToString(PlaceHolderFormatString);
			}
		}

		public string FormatString { get; set; }
		public string PlaceHolderFormatString { get; set; }
		public string Unit { get; set; }
		public double Value { get; set; }
		public double Minimum { get; set; }
		public double Maximum { get; set; }

		public void UpdateText()
		{			
			Text = (Value / DivideBy).ToString(FormatString);
		}

		public override void UpdateValue(string input)
		{
			base.UpdateValue(input);

			_log.Trace("UpdateValue: " + input);

			double inputDouble = Double.MinValue;
			// Commas become points so both decimal marks parse under the invariant culture.
			var inputSanitized = input.Replace(',', '.');

			// When disabled the input is only reported, not parsed or stored.
			if (IsEnabled == false)
			{
				InvokeEntryUpdate(input);
				return;
			}

			var valid = Double.TryParse (inputSanitized, NumberStyles.Number, CultureInfo.InvariantCulture, out inputDouble);

			if (valid == true && Value != inputDouble * DivideBy) {

				// Stored value is the input times DivideBy, rounded to RoundBy. Example: input "2,5"
				// with DivideBy 10 stores 25; "9,5" with RoundBy 0.2 stores 9.6 (halves round away
				// from zero).
				Value = RoundTo(inputDouble * DivideBy, RoundBy);
			}

			if (valid == true)
			{
				// The range check compares the unscaled input with Minimum and Maximum divided by
				// DivideBy.
				if (inputDouble < (Minimum / DivideBy))
				{
					Error = "'" + inputDouble.ToString (FormatString) + "' is below minimum " + (Minimum / DivideBy).ToString (FormatString);
				}
				else if (inputDouble > (Maximum / DivideBy))
				{
					Error = "'" + inputDouble.ToString (FormatString) + "' is above maximum " + (Maximum / DivideBy).ToString (FormatString);
				}
				else
				{
					Error = string.Empty;
				}
				
				UpdateText();
				InvokeEntryUpdate (input);
			}
			else
			{
				Error = "'" + input + "' is not a valid number";
				InvokeEntryUpdate (input);
			}
		}		
	}
}
