/*
 * Speed display choice for the app: KPH, MPH, MphImperial or RealTime.
 */
namespace _123Helpers
{
	public enum SpeedScaleEnum
	{
		KPH,
		MPH,
		MphImperial,
		RealTime
	}
}
