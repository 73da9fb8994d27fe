/*
 * Shows the current time as four digit images and a blinking colon, each drawn over a faint copy
 * of an 8 or a colon in a seven-column grid. The constructor loads the digit sources, builds the
 * grid and starts a one-second timer on a pool thread. Each tick moves to the UI thread, formats
 * DateTime.Now with TimeFormat, flips the colon's fade and points each digit image at the file for
 * its character. OnParentSet pauses the timer while the view has no parent.
 */
using _123FormsControls;
using _123FormsControls.Views;
using _123Helpers;
using FFImageLoading.Forms;
using System;
using Xamarin.Forms;

namespace _melnoTia.Views
{
	public class ClockView : ContentView
	{
		System.Threading.Timer _timer;


		#region 7 segment Display

		CachedImage _bgDigit1;	
		CachedImage _digit1;

		CachedImage _bgDigit2;
		CachedImage _digit2;

		CachedImage _bgColon;
		CachedImage _colon;

		CachedImage _bgDigit3;
		CachedImage _digit3;

		CachedImage _bgDigit4;
		CachedImage _digit4;
		#endregion


		/// <summary>
		/// Flipped on each tick and starts false, so the first tick fades the colon towards full
		/// opacity.
		/// </summary>
		bool _colonOn;

		readonly SystemLog _log = new SystemLog(typeof(ClockView));


		/// <summary>
		/// Indexed by digit value 0 to 9, but only entry 0 is used, to give each live digit its
		/// starting image; later ticks assign file names instead.
		/// </summary>
		ImageSource[] _digits = new ImageSource[10];

		public ClockView()

		{
			{
				this.TimeFormat = "HH:mm";
				this.VerticalOptions = LayoutOptions.FillAndExpand;


		        var prefix = "clock";

		        _digits[0] = GetImageSource(prefix + "0");
		        _digits[1] = GetImageSource(prefix + "1");
		        _digits[2] = GetImageSource(prefix + "2");
		        _digits[3] = GetImageSource(prefix + "3");
		        _digits[4] = GetImageSource(prefix + "4");
		        _digits[5] = GetImageSource(prefix + "5");
		        _digits[6] = GetImageSource(prefix + "6");
		        _digits[7] = GetImageSource(prefix + "7");
		        _digits[8] = GetImageSource(prefix + "8");
		        _digits[9] = GetImageSource(prefix + "9");



		        // With BaseApp.ShowLayout set, a translucent red tint marks the view's bounds.
		        if (BaseApp.ShowLayout)
					BackgroundColor = Color.FromRgba(200, 20, 0, 0.6);
				



				// Ratios
				var digitWidth = 0.19295774647887323;
				// Star widths are relative weights, so only their proportions to one another
				// matter, not their sum.
				var colonWidth = 0.08732394366197184;
				var gridWidth = 0.8507462686567164;

				var innerGrid = new Grid
				{
					RowSpacing = 0,
					ColumnSpacing = 0,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Center,
					RowDefinitions =
					{
						new RowDefinition { Height = new GridLength (0.07462686567164178, GridUnitType.Star) },
						new RowDefinition { Height = new GridLength (gridWidth, GridUnitType.Star) },
						new RowDefinition { Height = new GridLength (0.07462686567164178, GridUnitType.Star) }
					},
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = new GridLength (0.017605633802816902, GridUnitType.Star) },
						new ColumnDefinition { Width = new GridLength (digitWidth, GridUnitType.Star) },
						new ColumnDefinition { Width = new GridLength (digitWidth, GridUnitType.Star) },
						new ColumnDefinition { Width = new GridLength (colonWidth, GridUnitType.Star) },
						new ColumnDefinition { Width = new GridLength (digitWidth, GridUnitType.Star) },
						new ColumnDefinition { Width = new GridLength (digitWidth, GridUnitType.Star) },
						new ColumnDefinition { Width = new GridLength (0.017605633802816902, GridUnitType.Star) }
					}
				};

				innerGrid.Margin = new Thickness (30, 0);

				innerGrid.Padding = 2;
				innerGrid.BackgroundColor = Color.FromRgba(220, 220, 220, 0.25);

				var background = new BoxView
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					BackgroundColor = Color.FromRgba(0, 0, 0, 1),
				};


				var bgOpacity = 0.25;


				// Every digit position gets an 8 at 0.25 opacity behind it, and each live digit
				// starts at 0.
				this._bgDigit1 = GetImage(prefix + "8", bgOpacity);
				this._digit1 = GetImage(_digits[0]);

				this._bgDigit2 = GetImage(prefix + "8", bgOpacity);
				this._digit2 = GetImage(_digits[0]);

				this._bgColon = GetImage(prefix + "_colon", bgOpacity);
				this._colon = GetImage(prefix + "_colon", 1);

				this._bgDigit3 = GetImage(prefix + "8", bgOpacity);
				this._digit3 = GetImage(_digits[0]);

				this._bgDigit4 = GetImage(prefix + "8", bgOpacity);
				this._digit4 = GetImage(_digits[0]);


				// Grid.Children.Add takes left, right, top and bottom with exclusive ends, so the
				// black box spans all 7 columns and 3 rows, and each digit sits in row 1 of its
				// own column.
				innerGrid.Children.Add(background, 0, 7, 0, 3);

				// Added after its background, the live digit is drawn on top of it.
				innerGrid.Children.Add(_bgDigit1, 1, 2, 1, 2);
				innerGrid.Children.Add(_digit1, 1, 2, 1, 2);

				innerGrid.Children.Add(_bgDigit2, 2, 3, 1, 2);
				innerGrid.Children.Add(_digit2, 2, 3, 1, 2);

				innerGrid.Children.Add(_bgColon, 3, 4, 1, 2);
				innerGrid.Children.Add(_colon, 3, 4, 1, 2);

				innerGrid.Children.Add(_bgDigit3, 4, 5, 1, 2);
				innerGrid.Children.Add(_digit3, 4, 5, 1, 2);

				innerGrid.Children.Add(_bgDigit4, 5, 6, 1, 2);
				innerGrid.Children.Add(_digit4, 5, 6, 1, 2);


				this.Content = innerGrid;


				_timer = new System.Threading.Timer((e) =>
				{
					// The timer callback runs on a pool thread, and views may only be changed on
					// the UI thread, so the work is queued there.
					Device.BeginInvokeOnMainThread(() =>
					{
						var time = DateTime.Now.ToString(TimeFormat);

						// Each 300 ms fade goes the opposite way from the last, so the colon is
						// lit for one second and dark the next.
						if (_colonOn)
						{
							_colonOn = false;
							_colon.FadeTo(0, 300);
						}
						else
						{
							_colonOn = true;
							_colon.FadeTo(1, 300);
						}

						// Subtracting 48, the code of '0', turns a digit character into its value.
						// For "09:45" this gives clock0, clock9, clock4 and clock5 and skips the
						// colon at index 2. It needs TimeFormat to put digits at indexes 0, 1, 3
						// and 4.
						_digit1.Source = prefix + (time[0] - 48);
						_digit2.Source = prefix + (time[1] - 48);
						_digit3.Source = prefix + (time[3] - 48);
						_digit4.Source = prefix + (time[4] - 48);


					});
				}, null, 0, 1000);


				// Restarts the schedule: the first tick comes now, then one every 1000 ms.
				this._timer.Change(0, 1000);
			}

		}



		/// <summary>
		/// Used for the background 8s and both colons: a 30 by 30 request, aligned to the end of
		/// its cell.
		/// </summary>
		static CachedImage GetImage(string source, double opacity = 1)
		{
			var image = new CachedImage { Source = source, Aspect = Aspect.AspectFit };
			image.WidthRequest = 30;
			image.HeightRequest = 30;
			image.Opacity = opacity;
			image.HorizontalOptions = LayoutOptions.End;
			image.VerticalOptions = LayoutOptions.CenterAndExpand;

			return image;
		}


		/// <summary>
		/// Used for the live digits: 25 wide and 30 high, with the default horizontal placement.
		/// </summary>
		static CachedImage GetImage(ImageSource source, double opacity = 1)
		{
			var image = new CachedImage { Source = source, Aspect = Aspect.AspectFit };

			image.WidthRequest = 25;
			image.HeightRequest = 30;

			image.Opacity = opacity;
			
			image.VerticalOptions = LayoutOptions.CenterAndExpand;

			return image;
		}

		/// <summary>
		/// Loads the embedded resource whose name is the given name plus ".png".
		/// </summary>
		static ImageSource GetImageSource (string name)
		{
			return ImageSource.FromResource (name + ".png");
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
