/*
 * Gives field subclasses ready-styled building blocks: labels and XfxEntry inputs coloured from
 * SharedStyles, 25-unit SVG images whose black fill is recoloured to the icon colour, and a grid
 * with an optional 60-unit icon column to the left of a star-sized content column. Subclasses call
 * these helpers to build their own views, and the class keeps no state.
 */
using System.Collections.Generic;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Work;
using Xamarin.Forms;
using Xfx;

namespace _123FormsControls.Views
{
	public class BaseField : ContentView
	{
		public const int DefaultFieldHeight = 44;

		public BaseField()
		{
		}

		protected Label GetLabel(string text)
		{
			return new Label
			{
				Text = text,
				TextColor = SharedStyles.TextColor,
				Margin = 0
			};
		}

		protected XfxEntry GetEntry(string placeholder, string text)
		{
			return new XfxEntry
			{
				Placeholder = placeholder,
				PlaceholderColor = SharedStyles.PlaceHolderColor,
				Text = text,
				TextColor = SharedStyles.TextColor,
				ActivePlaceholderColor = SharedStyles.AccentColor
			};
		}

		/// <summary>
		/// The replace map swaps only the exact text "fill: rgb(0, 0, 0);" in the SVG for the icon
		/// colour, so fills written any other way stay unchanged. GetIcon builds the same image,
		/// except its right margin is 20 units instead of 10.
		/// </summary>
		protected SvgCachedImage GetChevron(string source = "arrow.svg")
		{
			var replaceStringMap = new Dictionary<string, string> {
				{ "fill: rgb(0, 0, 0);", GetRGBFill(SharedStyles.IconColor) }
			};
			var image = new SvgCachedImage
			{
				ReplaceStringMap = replaceStringMap,
				Source = source,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
			};
			image.WidthRequest = 25;
			image.HeightRequest = 25;
			image.Margin = new Thickness(10, 5, 10, 5);
			return image;
		}

		protected SvgCachedImage GetIcon(string source)
		{
			var replaceStringMap = new Dictionary<string, string> {
				{ "fill: rgb(0, 0, 0);", GetRGBFill(SharedStyles.IconColor) }
			};
			var image = new SvgCachedImage
			{
				ReplaceStringMap = replaceStringMap,
				Source = source,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
			};
			image.WidthRequest = 25;
			image.HeightRequest = 25;
			image.Margin = new Thickness(10, 5, 20, 5);
			return image;
		}

		/// <summary>
		/// Each 0–1 channel is scaled to 0–255 and truncated, so R = 0.5 gives 127 and 1.0 gives
		/// 255. Alpha is dropped.
		/// </summary>
		public static string GetRGBFill(Color color)
		{
			var r = (int)(color.R * 255);
			var g = (int)(color.G * 255);
			var b = (int)(color.B * 255);
			return $"fill: rgb({r},{g},{b});";
		}

		/// <summary>
		/// A fixedHeight of -1 gives an Auto-height row, and any other value gives an absolute
		/// height. An extraAutoColumns of zero or less adds nothing. For example,
		/// CreateLayout(false, 44, 2) gives one 44-unit row with columns star, auto, auto, so the
		/// content column becomes column 0.
		/// </summary>
		protected Grid CreateLayout(bool includeIcon = true, int fixedHeight = -1, int extraAutoColumns = -1)
		{
			GridLength rowHeight;
			if (fixedHeight != -1)
			{
				rowHeight = new GridLength(fixedHeight, GridUnitType.Absolute);
			}
			else
			{
				rowHeight = new GridLength(1, GridUnitType.Auto);
			}

			var layout = new Grid()
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ColumnSpacing = 0,
				Padding = 0,
				RowSpacing = Device.OnPlatform(0,0,0),
				RowDefinitions =
				{
					new RowDefinition
					{
						Height = rowHeight
					},
				},
				ColumnDefinitions =
				{
					new ColumnDefinition
					{
						Width = new GridLength(60, GridUnitType.Absolute)
					},
					new ColumnDefinition
					{
						Width = new GridLength(1, GridUnitType.Star)
					},
				}
			};
			if (!includeIcon)
			{
				layout.ColumnDefinitions.RemoveAt(0);
			}
			if (extraAutoColumns > 0)
			{
				for (int i = 0; i < extraAutoColumns; i++)
				{
					layout.ColumnDefinitions.Add(
						new ColumnDefinition
						{
							Width = new GridLength(1, GridUnitType.Auto)
						}
					);
				}
			}
			return layout;
		}
	}
}
