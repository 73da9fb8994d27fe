/*
 * Holds app-wide static settings: icon font glyph strings set by the app, a fixed ShowLayout of
 * false, and an icon size of 30 on phones or 60 on other devices.
 */
using Plugin.Geolocator;

namespace _123FormsControls
{
	public static class BaseApp
	{
		public static bool ShowLayout => false;

		public static string IconFont { get; set; }

		public static string SearchIcon { get; set; }

		public static string DeviceIcon { get; set; }

		public static string CheckmarkIcon { get; set; }

		public static double IconSize = Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Phone ? 30 : 60;
	}
}
