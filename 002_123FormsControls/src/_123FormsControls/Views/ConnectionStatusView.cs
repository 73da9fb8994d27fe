/*
 * Shows a connection indicator by stacking a connected image over a disconnected one and fading
 * the top image in or out. The bindable IsConnected property drives Update. When the value is
 * true, the connected image fades to full opacity in 400 ms. When it is false, that image fades to
 * zero in 800 ms, revealing the disconnected image underneath.
 */
using System.Linq;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace _123FormsControls.Views
{
    public class ConnectionStatusView : ContentView
    {
        /// <summary>
        /// Defaults to false, which matches the starting opacity of zero set in the constructor;
        /// the change callback runs only when the value actually changes.
        /// </summary>
        public static readonly BindableProperty IsConnectedProperty = BindableProperty.Create("IsConnected", typeof (bool),
            typeof (ConnectionStatusView), false, BindingMode.OneWay, null,
            OnConnectedPropertyChanged);

        private CachedImage _dot;
        private string _connected = "connected.png";
        private string _disconnected = "disconnected.png";

        public ConnectionStatusView()
        {
            // Create the layout:
            var disconnectedImage = new CachedImage() { WidthRequest = 30, HeightRequest = 30, Source = _disconnected, Aspect = Aspect.AspectFit, DownsampleToViewSize = true};
            _dot = new CachedImage() { WidthRequest = 30, HeightRequest = 30, Aspect = Aspect.AspectFit, Source = _connected, DownsampleToViewSize = true};
            
            var layout = new AbsoluteLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            layout.Children.Add(disconnectedImage, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            // Added second so it is drawn above the disconnected image; both fill the whole
            // layout.
            layout.Children.Add(_dot, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            this.Content = layout;

            if (BaseApp.ShowLayout)
            {
                BackgroundColor = Color.FromRgba(0, 200, 0, 0.4);
            }

            // Set the default opacity:
            _dot.Opacity = 0;
        }

        public void FadeOn()
        {
            _dot.FadeTo(1, 400, Easing.CubicInOut);
        }

        public void FadeOff()
        {
            _dot.FadeTo(0, 800, Easing.CubicInOut);
        }

        private static void OnConnectedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as ConnectionStatusView;
            if (control == null)
                return;
            control.Update((bool) newValue);
        }

        public bool IsConnected
        {
            get
            {
                return (bool) GetValue(IsConnectedProperty);
            }
            set
            {
                SetValue(IsConnectedProperty, value);
                // Update runs here as well as from the change callback, so assigning the same
                // value again still restarts the fade.
                Update(value);
            }
        }

        public void Update(bool newValue)
        {
            if (newValue)
            {
                FadeOn();
            }
            if (!newValue)
            {
                FadeOff();
            }
        }
    }
}
