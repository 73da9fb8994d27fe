using System;
using System.Globalization;

namespace _123Helpers
{
	/// <summary>
	/// A device value that arrives as two hex characters. The raw input range
	/// (MinInputValue..MaxInputValue) maps linearly onto the display range (MinValue..MaxValue),
	/// or, when MultiplyInputBy is set, the raw value is multiplied by it. The result is clamped
	/// to the display range.
	/// </summary>
	public class DoubleParameter : Parameter
	{
		double _currentValue;

		public string Name { get; set; }

		public int DefaultValue { get; set; }

		public int MinInputValue { get; set; }

		public int MaxInputValue { get; set; }

		public double MinValue { get; set; }

		public double MaxValue { get; set; }

		public float MultiplyInputBy { get; set; }

		/// <summary>
		/// The smoothed display value.
		/// </summary>
		public double CurrentValue
		{
			get { return _currentValue; }
			private set { RaiseAndSetIfChanged(ref _currentValue, value); }
		}

		/// <summary>
		/// The display value of the last update, without smoothing.
		/// </summary>
		public double CurrentRawValue { get; private set; }

		public override double DisplayFraction
		{
			get { return (CurrentValue - MinValue) / (MaxValue - MinValue); }
		}

		/// <summary>
		/// Takes a new raw value. The exponent smooths: the new value counts once against the
		/// current value counted exponent times, so 0 takes the new value as it is.
		/// </summary>
		public void DataUpdate(string value, int exponent)
		{
			int raw;
			if (!int.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out raw))
			{
				return;
			}

			CurrentRawValue = ToDisplayValue(raw);
			CurrentValue = (CurrentValue * exponent + CurrentRawValue) / (exponent + 1);
		}

		public void ResetToDefault()
		{
			CurrentRawValue = ToDisplayValue(DefaultValue);
			CurrentValue = CurrentRawValue;
		}

		/// <summary>
		/// The raw device value that shows as the given display value.
		/// </summary>
		public int GetDeviceValue(double displayValue)
		{
			double raw = Math.Abs(MultiplyInputBy) > 0
				? displayValue / MultiplyInputBy
				: MinInputValue + (displayValue - MinValue) * (MaxInputValue - MinInputValue) / (MaxValue - MinValue);
			return (int)Math.Round(Math.Max(MinInputValue, Math.Min(MaxInputValue, raw)));
		}

		double ToDisplayValue(int raw)
		{
			double display = Math.Abs(MultiplyInputBy) > 0
				? raw * MultiplyInputBy
				: MinValue + (raw - MinInputValue) * (MaxValue - MinValue) / (MaxInputValue - MinInputValue);
			return Math.Max(MinValue, Math.Min(MaxValue, display));
		}
	}
}
