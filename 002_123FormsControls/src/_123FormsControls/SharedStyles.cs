/*
 * App-wide colors and default row height, plus a style registry keyed by SharedStylesEnum names.
 * AddStyle stores a Style in a given dictionary under the enum name, and GetStyle reads it back
 * from the current application's resources.
 */
using Xamarin.Forms;

namespace _123FormsControls
{
	public static class SharedStyles 
	{
		public static Color ToolbarColor { get; set; }

		public static Color ToolbarTextColor { get; set; }

		public static Color TextColor { get; set; }

		public static Color SeparatorColor { get; set; }

		public static Color DisabledTextColor { get; set; }

		public static Color PlaceHolderColor { get; set; }

		public static Color IconColor { get; set; }

		public static Color DisabledIconColor { get; set; }

		public static Color AccentColor { get; set; }

		public static Color FrameColor { get; set; }

		public static Color FrameBorderColor { get; set; }

		public static Color ToastBackgroundColor { get; set; }
		public static Color PageBackgroundColor { get; set; }

		public static int DefaultRowHeight { get; set; } = 50;

		public static void AddStyle(ResourceDictionary resources, SharedStylesEnum style, Style pStyle)
		{
			// ResourceDictionary.Add throws on a duplicate key, so each style can be registered
			// only once per dictionary.
			resources.Add(style.ToString(), pStyle);
		}

		public static Style GetStyle(SharedStylesEnum style)
		{
			// Styles must be added to Application.Current.Resources before any control constructor
			// calls this.
			return (Style)Application.Current.Resources[style.ToString()];
		}
	}
}
