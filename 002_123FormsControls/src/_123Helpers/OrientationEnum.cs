/*
 * Screen orientation, either Portrait or Landscape, declared in that order.
 */
namespace _123Helpers
{
	public enum OrientationEnum
	{
		Portrait,
		Landscape
	}
}
