/*
 * Renders a number as three digit images laid over dimmed background digits. Both bindable
 * properties end in Update, which formats the value to three places on the main thread. A position
 * shows only while connected and only if the value reaches that place, so leading zeros stay
 * hidden: 42 becomes "042", the hundreds image is hidden, and the tens and units show 4 and 2.
 * When not connected, every digit image is hidden and only the dimmed backgrounds remain.
 */
using System.Threading;
using _123FormsControls;
using _123FormsControls.Views;
using _123Helpers;
using _melnoTia.Model;
using _melnoTia.ViewModels;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace _melnoTia.Views
{
  public class DigitGaugeView : ContentView
  {


    public static readonly BindableProperty ValueProperty =
      BindableProperty.Create("Value",
      typeof(int),
      typeof(DigitGaugeView),
      0,
      defaultBindingMode: BindingMode.TwoWay,
      propertyChanged: OnValuePropertyChanged);

    public static readonly BindableProperty IsConnectedProperty =
      BindableProperty.Create("IsConnected",
      typeof(bool),
      typeof(DigitGaugeView),
      false,
      defaultBindingMode: BindingMode.TwoWay,
      propertyChanged: OnIsConnectedPropertyChanged);

    private CachedImage _digitBg1 = null;
    private CachedImage _digitBg2 = null;
    private CachedImage _digitBg3 = null;
    private CachedImage _digit1 = null;
    private CachedImage _digit2 = null;
    private CachedImage _digit3 = null;

    private readonly SystemLog _log = new SystemLog(typeof(DigitGaugeView));

    private Timer _timer = null;

    /// <summary>
    /// Indexed by digit value 0 to 9 and loaded from embedded resources named with the prefix;
    /// entry 0 is the starting source of each digit image.
    /// </summary>
    private ImageSource[] _digits = new ImageSource[10];

    public DigitGaugeView()
    {
      InputTransparent = true;
      BackgroundColor = Color.Transparent;
      var prefix = "gps";

      _digits[0] = GetImageSource($"{prefix}0");
      _digits[1] = GetImageSource($"{prefix}1");
      _digits[2] = GetImageSource($"{prefix}2");
      _digits[3] = GetImageSource($"{prefix}3");
      _digits[4] = GetImageSource($"{prefix}4");
      _digits[5] = GetImageSource($"{prefix}5");
      _digits[6] = GetImageSource($"{prefix}6");
      _digits[7] = GetImageSource($"{prefix}7");
      _digits[8] = GetImageSource($"{prefix}8");
      _digits[9] = GetImageSource($"{prefix}9");

      // When ShowLayout is set, the view and its grid get a semi-transparent tint so their bounds
      // are visible.
      if (BaseApp.ShowLayout)
      {
        BackgroundColor = Color.FromRgba(200, 20, 0, .6);
      }

      var content = new Grid
      {
        RowSpacing = 0,
        ColumnSpacing = 0,
        VerticalOptions = LayoutOptions.FillAndExpand,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        RowDefinitions =
        {
          new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }, //0
        },
        ColumnDefinitions =
        {
          new ColumnDefinition { Width = new GridLength(1.0/3, GridUnitType.Star) }, //0
          new ColumnDefinition { Width = new GridLength(1.0/3, GridUnitType.Star) }, //1
          new ColumnDefinition { Width = new GridLength(1.0/3, GridUnitType.Star) }, //2
        }
      };

      // The backgrounds sit at half opacity under the digits, so a position whose digit is hidden
      // still shows a dimmed background.
      var opacity = .5;
      _digitBg1 = GetImage($"{prefix}Off.png", opacity);
      _digitBg2 = GetImage($"{prefix}Off.png", opacity);
      _digitBg3 = GetImage($"{prefix}Off.png", opacity);

      _digit1 = GetImage(_digits[0]);
      _digit2 = GetImage(_digits[0]);
      _digit3 = GetImage(_digits[0]);

      content.Children.Add(_digitBg1, 0, 0);
      content.Children.Add(_digitBg2, 1, 0);
      content.Children.Add(_digitBg3, 2, 0);

      // _digit3 holds the hundreds and goes in the left column, and _digit1 holds the units in the
      // right column; being added after the backgrounds, the digits draw over them.
      content.Children.Add(_digit3, 0, 0);
      content.Children.Add(_digit2, 1, 0);
      content.Children.Add(_digit1, 2, 0);

      if (BaseApp.ShowLayout)
      {
        content.BackgroundColor = Color.FromRgba(240, 50, 0, .6);
      }

      Update(0);
      Content = content;
    }

    protected override void OnSizeAllocated(double width, double height)
    {
      base.OnSizeAllocated(width, height);
    }

    public void Update(int pValue)
    {
      // The image changes are posted to the main thread, so Update can be called from any thread.
      // pValue is captured at the call, but IsConnected is read only when the posted work runs.
      Device.BeginInvokeOnMainThread(() =>
      {
        var value = pValue.ToString("000");
        // Each '-' marks a position to hide; for example, 7 gives "007", so the hundreds and tens
        // get '-' and the units get '7'.
        UpdateImage(_digit3, IsConnected && pValue >= 100 ? value[0] : '-');
        UpdateImage(_digit2, IsConnected && pValue >= 10 ? value[1] : '-');
        UpdateImage(_digit1, IsConnected && pValue >= 0 ? value[2] : '-');
      }
      );
    }

    private void UpdateImage(CachedImage image, char text)
    {
      var prefix = "gps";

      if (text == '-')
      {
        image.IsVisible = false;
      }
      else
      {
        image.IsVisible = true;
        // Subtracting '0' turns the digit character into its number, so '7' becomes 7 and the
        // source name becomes "gps7".
        image.Source = $"{prefix}{text - '0'}"; //char diff
      }
    }

    public int Value
    {
      get { return (int)GetValue(ValueProperty); }
      set
      {
        // SetValue fires OnValuePropertyChanged when the value differs, and that already calls
        // Update; this call repeats it and also runs when the value is unchanged.
        SetValue(ValueProperty, value);
        Update(value);
      }
    }

    static void OnValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
      var control = bindable as DigitGaugeView;
      if (control == null)
      {
        return;
      }
      control.Update((int)newValue);
    }

    public bool IsConnected
    {
      get { return (bool)GetValue(IsConnectedProperty); }
      set { SetValue(IsConnectedProperty, value); }
    }

    static void OnIsConnectedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
      var control = bindable as DigitGaugeView;
      if (control == null)
      {
        return;
      }

      // The connection state changes which positions show, so the current Value is redrawn with
      // it.
      control.Update(control.Value);
    }


    static CachedImage GetImage(ImageSource source, double opacity = 1.0)
    {
      return new CachedImage
      {
        Source = source,
        Aspect = Aspect.AspectFit,
        Opacity = opacity
      };
    }

    static ImageSource GetImageSource(string name)
    {
      return ImageSource.FromResource($"{name}.png");
    }
  }
}
