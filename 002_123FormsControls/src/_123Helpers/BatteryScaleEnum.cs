/*
 * Battery scale choice for the display: Volt6 or Volt12.
 */
namespace _123Helpers
{
	public enum BatteryScaleEnum
	{
		Volt6,
		Volt12
	}
}
