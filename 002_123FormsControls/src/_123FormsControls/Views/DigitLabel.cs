/*
 * Shows a number on a black background using two labels stacked in one grid cell: a faint one
 * printing zero in the current Format, with the coloured value drawn over it, so the zero pattern
 * shows dimly behind the value. Every bindable property sends its change through OnPropertyChanged
 * to Refresh, which rewrites both texts, both font sizes and the value colour. The constructor
 * does not call Refresh, so the labels stay empty until a property first changes or Refresh is
 * called directly.
 */
using System.Globalization;
using Xamarin.Forms;

namespace _123FormsControls.Views
{
	public class DigitLabel : ContentView
	{
		private const double defaultFontSize = 28;

		/// <summary>
		/// FontSize defaults to the 28 set in the constructor, and Refresh copies it to both labels.
		/// </summary>
		public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(DigitLabel), defaultFontSize, BindingMode.TwoWay, null, OnPropertyChanged);
		/// <summary>
		/// Value defaults to -1, so with the default "0" format the first Refresh shows "-1" until
		/// a real value is set.
		/// </summary>
		public static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(double), typeof(DigitLabel), -1.0, BindingMode.TwoWay, null, OnPropertyChanged);
		public static readonly BindableProperty IsWarningProperty = BindableProperty.Create("IsWarning", typeof(bool), typeof(DigitLabel), false, BindingMode.TwoWay, null, OnPropertyChanged);
		public static readonly BindableProperty IsErrorProperty = BindableProperty.Create("IsError", typeof(bool), typeof(DigitLabel), false, BindingMode.TwoWay, null, OnPropertyChanged);
		public static readonly BindableProperty FormatProperty = BindableProperty.Create("Format", typeof(string), typeof(DigitLabel), "0", BindingMode.TwoWay, null, OnPropertyChanged);
		public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(DigitLabel), Color.FromRgb(96, 220, 68), BindingMode.TwoWay, null, OnPropertyChanged);

		private FontLabel _backgroundLabel;
		private FontLabel _valueLabel;

		public DigitLabel()
		{
			// Device.OnPlatform picks the font name in iOS, Android, Windows Phone order. Both
			// labels share this family and the default size of 28 until Refresh applies FontSize.
			var font = Font.OfSize(Device.OnPlatform("Digital-7MonoItalic", "digital7monoitalic.ttf", ""),
									 defaultFontSize).WithAttributes(FontAttributes.Bold);

			Font.OfSize(Device.OnPlatform("Digital-7Italic", "digital7italic", ""),
				defaultFontSize).WithAttributes(FontAttributes.Bold);
			
			BackgroundColor = Color.Black;

			_backgroundLabel = new FontLabel
			{
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.FromRgba(55, 55, 55, .2),
				FontFamily = font.FontFamily,
				FontSize = font.FontSize
			};

			_valueLabel = new FontLabel
			{
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.FromRgb(96, 220, 68),
				FontFamily = font.FontFamily,
				FontSize = font.FontSize
			};

			var grid = new Grid
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				RowSpacing = 0,
				ColumnSpacing = 0,
				RowDefinitions = new RowDefinitionCollection {new RowDefinition() {Height = new GridLength(1,GridUnitType.Star)}},
				ColumnDefinitions = new ColumnDefinitionCollection {new ColumnDefinition() {Width = new GridLength(1,GridUnitType.Star)}}
			};

			if (BaseApp.ShowLayout)
			{
				grid.BackgroundColor = Color.FromRgba(240, 50, 0, 0.6);
			}

			// Both labels occupy the same single cell, and _valueLabel, added second, draws on top
			// of _backgroundLabel.
			grid.Children.Add(_backgroundLabel, 0, 1, 0, 1);
			grid.Children.Add(_valueLabel, 0, 1, 0, 1);

			Content = grid;
		}

		public double FontSize
		{
			get { return (double)GetValue(FontSizeProperty); }
			set { SetValue(FontSizeProperty, value); }
		}

		public double Value
		{
			get { return (double)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		public bool IsWarning
		{
			get { return (bool)GetValue(IsWarningProperty); }
			set { SetValue(IsWarningProperty, value); }
		}

		public bool IsError
		{
			get { return (bool)GetValue(IsErrorProperty); }
			set { SetValue(IsErrorProperty, value); }
		}

		public string Format
		{
			get { return (string)GetValue(FormatProperty); }
			set { SetValue(FormatProperty, value); }
		}

		public Color TextColor
		{
			get { return (Color)GetValue(TextColorProperty); }
			set { SetValue(TextColorProperty, value); }
		}

		/// <summary>
		/// Shared by every property of this class; the as-cast ignores any object that is not a
		/// DigitLabel.
		/// </summary>
		private static void OnPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			(bindable as DigitLabel)?.Refresh();
		}

		public void Refresh()
		{
			_backgroundLabel.FontSize = FontSize;
			// Formatting zero with the same pattern lines the backdrop up with padded values:
			// Format "000" prints "000" behind a Value of 7 shown as "007". InvariantCulture keeps
			// the decimal separator a dot whatever the device locale.
			_backgroundLabel.Text = 0.ToString(Format, CultureInfo.InvariantCulture);
			
			_valueLabel.FontSize = FontSize;
			_valueLabel.Text = Value.ToString(Format, CultureInfo.InvariantCulture);
			// IsError wins when both flags are set. TextColor applies only when neither flag is
			// set, so a TextColor change during a warning shows only after the flags clear.
			if (!IsWarning && !IsError)
			{
				_valueLabel.TextColor = TextColor;
			}
			else if (IsWarning && !IsError)
			{
				_valueLabel.TextColor = Color.FromRgb(255, 177, 48);
			}
			else if (IsError)
			{
				_valueLabel.TextColor = Color.FromRgb(214, 73, 27);
			}
		}
	}
}
