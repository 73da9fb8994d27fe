/*
 * Converts a Color's red, green and blue channels, each 0 to 1, to an uppercase "#RRGGBB" string
 * and drops alpha; for example, R = 1, G = 0.5, B = 0 gives "#FF8000".
 */
using System;
namespace Xamarin.Forms
{
	public static class ColorExtensions
	{
		public static string ToHex(this Color color)
		{
			var red = (int)System.Math.Round(255 * color.R);
			var green = (int)System.Math.Round(255 * color.G);
			var blue = (int)System.Math.Round(255 * color.B);
			return "#" + red.ToString("X2") + green.ToString("X2") + blue.ToString("X2");
		}
	}
}
