/*
 * Declares the enum of temperature scales, with the members Celcius and F.
 */
namespace _123Helpers
{
	public enum TemperatureScaleEnum
	{
		/// <summary>
		/// Celcius is the first member, value 0, so it is the enum's default.
		/// </summary>
		Celcius,
		F
	}
}
