/*
 * Draws a dial from a background image, an optional overlay, an optional centred extra view and
 * one or two needle images, all stacked in one grid cell. Layout rebuilds that stack and resets
 * the needles to their start angles. The image and view setters call it again when a change adds
 * or removes a layer. Each needle follows a Parameter: when CurrentValue changes, the handler maps
 * DisplayFraction onto that needle's start angle and sweep and sets its rotation on the UI thread.
 */
using _123FormsControls;
using _123FormsControls.Views;
using FFImageLoading.Forms;
using System;
using System.Diagnostics;
using Xamarin.Forms;

namespace _melnoTia.Views
{
	public class GaugeView : ContentView
	{

		/// <summary>
		/// Angles are in degrees: needle 1 rests at StartPosition and sweeps ScaleRange degrees,
		/// clockwise when PositiveClockWise is true.
		/// </summary>
		public int StartPosition { get; set; } = 180;
		public int ScaleRange { get; set; } = 270;
		public bool PositiveClockWise { get; set; } = true;

		/// <summary>
		/// Needle 2 has its own start and sweep and uses PositiveClockWise2, which defaults to
		/// false.
		/// </summary>
		public int StartPosition2 { get; set; } = 270;
		public int ScaleRange2 { get; set; } = 180;
	

		Grid _grid;
		Grid _extraGrid;

		CachedImage _backgroundImage;
		CachedImage _backgroundOverlayImage;

		DigitGaugeView _digitView;

		CachedImage _needleImage1;
		CachedImage _needleImage2;
		ContentView _extraView;

		string _backgroundImageSource;
		string _backgroundOverlayImageSource;
		string _needleImageSource;

		bool _showNeedle2;

		_123Helpers.Parameter _doubleParameter;
		double _lastAngle;

		_123Helpers.Parameter _doubleParameter2;
		double _lastAngle2;


		_123Helpers.SystemLog _log = new _123Helpers.SystemLog(typeof(GaugeView));


		public GaugeView()
		{
			if (BaseApp.ShowLayout)
				BackgroundColor = Color.FromRgba(220, 70, 0, 0.4); // Orange

			_backgroundImage = new CachedImage
			{
				Source = "advance.png",
				Aspect = Aspect.AspectFit,
				FadeAnimationEnabled = false
			};

			_backgroundOverlayImage = new CachedImage
			{
				Source = "",
				Aspect = Aspect.AspectFit,
				IsOpaque = false,
				FadeAnimationEnabled = false
			};


			this._needleImage1 = new CachedImage
			{
				Source = "needle_small.png",
				Aspect = Aspect.AspectFit,
				Rotation = 180,
				FadeAnimationEnabled = false
			};

			this._needleImage2 = new CachedImage
			{
				Source = "needle_small.png",
				Aspect = Aspect.AspectFit,
				Rotation = 180,
				FadeAnimationEnabled = false
			};

			this._grid = new Grid { RowSpacing = 0, ColumnSpacing = 0, RowDefinitions = { new RowDefinition { Height = new GridLength (1, GridUnitType.Star) } }, ColumnDefinitions = { new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) } } };
			if (BaseApp.ShowLayout)
				_grid.BackgroundColor = Color.FromRgba(220, 130, 0, 0.6);


			// This runs before any object-initializer values are applied, so it uses the default
			// start angles; call DoNewLayout after changing StartPosition or StartPosition2.
			this.Layout();

			this.Content = this._grid;
		}

		void HandleAction(View arg1, object arg2)
		{
			this._log.Debug("Gauge grid tap!");
		}

		/// <summary>
		/// Creates the 3 by 3 extra grid once, and later calls return at once. The grid ignores
		/// input, so taps reach the views beneath it.
		/// </summary>
		void InitExtraGrid()
		{
			if (_extraGrid != null)
				return;


			_extraGrid = new Grid
			{
				InputTransparent = true,
				WidthRequest = 500,
				HeightRequest = 500,

				RowSpacing = 0,
				ColumnSpacing = 0,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				RowDefinitions = {
				new RowDefinition { Height = new GridLength (0.3, GridUnitType.Star) },
				new RowDefinition { Height = new GridLength (0.4, GridUnitType.Star) },
				new RowDefinition { Height = new GridLength (0.3, GridUnitType.Star) }
			},
				ColumnDefinitions = {
				new ColumnDefinition { Width = new GridLength (0.3, GridUnitType.Star) },
				new ColumnDefinition { Width = new GridLength (0.32, GridUnitType.Star) },
				new ColumnDefinition { Width = new GridLength (0.38, GridUnitType.Star) }
			}
			};
		}

		/// <summary>
		/// Clears the children and re-adds them in drawing order, later ones on top: the
		/// background, then the overlay when it has a source, the extra grid when ExtraView is set,
		/// needle 1, and needle 2 when ShowNeedle2 is on. Both needles are also put back at their
		/// start angles.
		/// </summary>
		public void Layout()
		{
			this._grid.Children.Clear();
			this._needleImage1.Rotation = this.StartPosition;
			this._needleImage2.Rotation = this.StartPosition2;


			this._grid.Children.Add(this._backgroundImage, 0, 1, 0, 1);

			if (!string.IsNullOrEmpty (_backgroundOverlayImageSource))
				this._grid.Children.Add(this._backgroundOverlayImage, 0, 1, 0, 1);


			// addition Extra view	
			if (this.ExtraView != null)
			{
				InitExtraGrid();
				this._grid.Children.Add(this._extraGrid, 0, 1, 0, 1);
			}

			this._grid.Children.Add(this._needleImage1, 0, 1, 0, 1);

			if(this.ShowNeedle2)
				this._grid.Children.Add(this._needleImage2, 0, 1, 0, 1);
		}

		public ContentView ExtraView
		{
			get
			{ 
				return _extraView; 
			}
			// Puts the view in the centre cell of the extra grid, replacing any earlier one, and
			// makes it ignore input. Null empties the grid, and Layout then leaves the grid out.
			set
			{
				_extraView = value;
				if (_extraGrid == null)
					InitExtraGrid();

				_extraGrid.Children.Clear();

				if (value != null)
				{
					_extraView.InputTransparent = true;
					_extraGrid.Children.Add(this._extraView, 1, 2, 1, 2);
				}
				Layout();
			}
		}

		public void DoNewLayout ()
		{
			Layout();
		}


		public string BackgroundImage
		{
			get 
			{ 
				return this._backgroundImageSource; 
			}
			set 
			{ 
				this._backgroundImageSource = value;

				// No Layout call is needed here, because the background image is always in the
				// grid.
				this._backgroundImage.Source = ImageSource.FromFile(value);
			}
		}

		public string BackgroundOverlayImage
		{
			get
			{ 
				return this._backgroundOverlayImageSource; 
			}
			set
			{ 
				_backgroundOverlayImageSource = value;

				this._backgroundOverlayImage.Source = ImageSource.FromFile(value);
				// The stack is rebuilt here because the overlay is only added when its source is
				// not empty.
				this.Layout();
			}
		}

		public string NeedleImage
		{ 
			get
			{ 
				return this._needleImageSource; 
			} 
			set 
			{ 
				this._needleImageSource = value;

				this._needleImage1.Source = value;
				this._needleImage2.Source = value;
			} 
		}

		public bool ShowNeedle2
		{
			get
			{ 
				return this._showNeedle2; 
			}
			set
			{ 
				this._showNeedle2 = value;

				// Only turning this on rebuilds the stack; turning it off takes effect at the next
				// Layout call.
				if (this._showNeedle2)
					this.Layout();
			}
		}

		public _123Helpers.Parameter Value
		{
			get
			{ 
				return this._doubleParameter; 
			}
			set
			{ 
				// The old parameter is unhooked first so it stops moving needle 1; a null value
				// detaches the needle.
				if (this._doubleParameter != null)
				{
					this._doubleParameter.PropertyChanged -= HandleNeedle1PropertyChanged;
				}

				this._doubleParameter = value;

				if (this._doubleParameter != null)
				{
					this._doubleParameter.PropertyChanged += HandleNeedle1PropertyChanged;


				}
			}
		}



		void HandleNeedle1PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// The rotation is queued onto the main thread, whatever thread raised the event, and
			// property names other than CurrentValue are ignored.
			Device.BeginInvokeOnMainThread(() =>
			{
				switch (e.PropertyName)
				{
					case "CurrentValue":

						double angle = this.GetAngle (_doubleParameter, StartPosition, ScaleRange, PositiveClockWise);

						this.RotateNeedle(_doubleParameter, _needleImage1, _lastAngle, angle);

						// Kept so it can be passed as fromAngle on the next update.
						_lastAngle = angle;

						break;
				}
			});
		}


		public bool PositiveClockWise2 { get; set;}

		public _123Helpers.Parameter Value2
		{
			get
			{ 
				return this._doubleParameter2; 
			}
			set
			{ 
				if (this._doubleParameter2 != null)
				{
					this._doubleParameter2.PropertyChanged -= HandleNeedle2PropertyChanged;
				}

				this._doubleParameter2 = value;

				if (this._doubleParameter2 != null)
				{
					this._doubleParameter2.PropertyChanged += HandleNeedle2PropertyChanged;


					// Assigning a parameter shows needle 2, and that setter runs Layout again to
					// add it.
					this.ShowNeedle2 = true;
				}
			}
		}


		void HandleNeedle2PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				switch (e.PropertyName)
				{
					case "CurrentValue":

						// Reads Value2 when the queued action runs rather than using the sender.
						double angle = GetAngle(Value2, StartPosition2, ScaleRange2, PositiveClockWise2);

						this.RotateNeedle(Value2, _needleImage2, _lastAngle2, angle);

						_lastAngle2 = angle;

						break;
				}
			});
		}



		/// <summary>
		/// Maps the fraction onto the sweep, then wraps once into the range 0 to 360. With start
		/// 180, range 270 and clockwise, 0.5 gives 315 and 1 gives 450 − 360 = 90;
		/// counter-clockwise, 1 gives −90 + 360 = 270.
		/// </summary>
		double GetAngle (_123Helpers.Parameter parameter, int startPosition, int scaleRange, bool positiveClockWise)
		{
			int direction = positiveClockWise ? 1 : -1;

			double newAngle = startPosition + (direction * (parameter.DisplayFraction * scaleRange));

			if (newAngle > 360)
				newAngle -= 360;

			if (newAngle < 0)
				newAngle += 360;

			return newAngle;
		}

		void RotateNeedle(_123Helpers.Parameter parameter, CachedImage needleView, double fromAngle, double toAngle)
		{
			// The needle jumps straight to the target angle.
			needleView.Rotation  = toAngle;
		}


	}
}
