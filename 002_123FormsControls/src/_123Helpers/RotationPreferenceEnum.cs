/*
 * Rotation choice for the screen: Auto, or fixed Portrait or Landscape.
 */
namespace _123Helpers
{
	public enum RotationPreferenceEnum
	{
		Auto,
		Portrait,
		Landscape
	}
}
