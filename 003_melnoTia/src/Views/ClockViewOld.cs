/*
 * Shows the time as label text over a dim image, all stacked in one grid cell on a black
 * background. A one-second timer writes DateTime.Now, formatted with TimeFormat, to the value
 * label on the UI thread. OnParentSet pauses the timer while the view is detached.
 */
using _123FormsControls;
using _123FormsControls.Views;
using _123Helpers;
using FFImageLoading.Forms;
using System;
using Xamarin.Forms;

namespace _melnoTia.Views
{
	public class ClockViewOld : ContentView
	{
		System.Threading.Timer _timer;
		readonly SystemLog _log = new SystemLog(typeof(ClockView));


		FontLabel _backgroundLabel;
		FontLabel _valueLabel;

		public ClockViewOld()

		{
			this.TimeFormat = "HH:mm";
			this.BackgroundColor = Color.Transparent;
			this.VerticalOptions = LayoutOptions.FillAndExpand;

			var dimImage = new Image() { Source = "clock_dimm.png", VerticalOptions = LayoutOptions.CenterAndExpand };

			if (BaseApp.ShowLayout)
				BackgroundColor = Color.FromRgba(200, 20, 0, 0.6);


			#region fontStyle
			// Device.OnPlatform picks the font family name for the platform the app is running on.
			var fontStyle = Font.OfSize(Device.OnPlatform<string> (
					iOS: "Digital-7Italic",
					Android: "digital7italic",
					WinPhone: "")
					, 28).WithAttributes (FontAttributes.Bold);

			var fontStyle2 = Font.OfSize(Device.OnPlatform<string>(
					iOS: "Digital-7MonoItalic",
					Android: "digital7monoitalic.ttf",
					WinPhone: "")
					, 32).WithAttributes (FontAttributes.Bold);
			#endregion

			#region label

			// This runs after the ShowLayout tint, so the view ends up black whichever branch ran.
			BackgroundColor = Color.Black;




			// Both labels use the same font and right alignment; this one's grey is nearly
			// transparent.
			_backgroundLabel = new FontLabel
			{
				HorizontalTextAlignment = TextAlignment.End,
				TextColor = Color.FromRgba(55, 55, 55, 0.2),
				FontFamily = fontStyle2.FontFamily,
				FontSize = fontStyle2.FontSize,
			};

			_valueLabel = new FontLabel
			{
				HorizontalTextAlignment = TextAlignment.End,
				TextColor = Color.FromRgb(96, 220, 68),
				FontFamily = fontStyle2.FontFamily,
				FontSize = fontStyle2.FontSize,
			};

			#endregion




			var innerGrid = new Grid{RowSpacing = 0,
				ColumnSpacing = 0,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				RowDefinitions = 
				{
					new RowDefinition { Height = new GridLength (1, GridUnitType.Star) }
				},
				ColumnDefinitions = 
				{
					new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) }
				}
			};

			if (BaseApp.ShowLayout)
				innerGrid.BackgroundColor = Color.FromRgba(240, 50, 0, 0.6);

			// Later children draw on top: first the dim image, then the grey label, then the value
			// label.
			innerGrid.Children.Add(dimImage, 0, 1, 0, 1);
			innerGrid.Children.Add(_backgroundLabel, 0, 1, 0, 1);
			innerGrid.Children.Add(_valueLabel, 0, 1, 0, 1);

			this.Content = innerGrid;


			_timer = new System.Threading.Timer((e) =>
			{
				// Labels may only be changed on the UI thread, so the timer's pool-thread callback
				// queues the update there.
				Device.BeginInvokeOnMainThread(() =>
				{
					this._valueLabel.Text = DateTime.Now.ToString(TimeFormat);
				});
			}, null, 0, 1000);


			this._timer.Change(0, 1000);


		}

		public string TimeFormat { get; set; }

		/// <summary>
		/// Taken off its page the clock stops ticking; put on one, it ticks again from now.
		/// </summary>
		protected override void OnParentSet()
		{
			base.OnParentSet();
			_timer.Change(Parent == null ? System.Threading.Timeout.Infinite : 0, 1000);
		}
	}
}
