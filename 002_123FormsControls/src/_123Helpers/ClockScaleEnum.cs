/*
 * Clock display choice: 24-hour or 12-hour time.
 */
namespace _123Helpers
{
	public enum ClockScaleEnum
	{
		Clock24H,
		Clock12H
	}
}
