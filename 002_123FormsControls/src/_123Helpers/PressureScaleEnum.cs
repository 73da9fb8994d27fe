/*
 * Pressure display choice for the app: CentimeterHg or InHgMap.
 */
namespace _123Helpers
{
	public enum PressureScaleEnum
	{
		CentimeterHg,
		InHgMap
	}
}
