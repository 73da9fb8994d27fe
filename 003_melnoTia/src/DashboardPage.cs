/*
 * Builds a dashboard of dial gauges on a grid of 24 equal rows and 24 equal columns, and keeps it
 * in step with a view model and its tune object. The constructor creates every view but places
 * only the connection indicator. The clock, the tuning panel and the gauges are placed by
 * OnSizeAllocated, which picks a portrait or landscape arrangement each time the page size
 * changes. Gauge faces, values and the speed readout then follow two event paths: view model
 * changes go through OnViewModelPropertyChanged, and tune changes go through
 * HandleTunePropertyChanged. The view model is started when the page appears and stopped when it
 * disappears.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using _123FormsControls;
using System.ComponentModel;
using _123Helpers;
using _melnoTia.ViewModels;
using System.Diagnostics;
using Plugin.DeviceInfo;
using _melnoTia.Model;
using System.Runtime.Serialization.Json;
using Plugin.CurrentActivity;
using _melnoTia.Views;


namespace _melnoTia
{
    public class DashboardPage : BaseContentPage<DashboardViewModel>
    {
        static SystemLog _log = new SystemLog(typeof(DashboardPage));

        _123FormsControls.Views.ConnectionStatusView _connectionView;
        ClockView _clockView;
        GaugeView _advanceGauge;
        GaugeView _vacuumGauge;
        GaugeView _volt_ampGauge;
        GaugeView _temperatureGauge;
        GaugeView _rpmGauge;
        RealTimeTuneView _realTimeTuningView;
        DigitGaugeView _gpsGauge;

        Grid _layout;
        BoxView _gaugeTestBackground;
        TapGestureRecognizer _enableTuningTap;
        bool mIsFullscreen;

        /// <summary>
        /// Number of rows and also of columns in the grid; every span and centre below is computed
        /// from it, for example the centre cell 24 / 2 = 12.
        /// </summary>
        int _noColRows = 24;


        /// <summary>
        /// Assigning Tune subscribes the page to the tune's PropertyChanged events, and the gauges
        /// built below read their first values from it, so it must be set before they are created.
        /// </summary>
        public DashboardPage(DashboardViewModel viewModel)
        {
            ViewModel = viewModel;

            BindingContext = viewModel;

            Tune = viewModel.Tune;


            Title = "torvolio\\Tune+";
            Icon = "icon_dashboard.png";
            // Device.OnPlatform gives a 20-unit top inset on iOS and none on Android or Windows
            // Phone.
            Padding = new Thickness(0, Device.OnPlatform(20, 0, 0), 0, 0);
            



            Style = AppStyles.GetStyle(StylesEnum.DashboardPage);

            _connectionView = new _123FormsControls.Views.ConnectionStatusView
            { 
                HorizontalOptions = LayoutOptions.Start, 
                VerticalOptions = LayoutOptions.End,Padding = 10, 
            };

            _connectionView.SetBinding(_123FormsControls.Views.ConnectionStatusView.IsConnectedProperty, new Binding("IsConnected"));


            _clockView = new ClockView
            {
                HorizontalOptions = LayoutOptions.Center,
                Padding = 0,
            };

            // The tuning panel receives the view model itself, and taps on the rpm gauge are
            // forwarded to it in OnRpmLayoutTap.
            _realTimeTuningView = new RealTimeTuneView(ViewModel)
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Padding = 0,
            };

            _advanceGauge = new GaugeView
            {
                Value = Tune.IgnitionAdvance,
                BackgroundImage = "advance.png",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            _vacuumGauge = new GaugeView
            {
                Value = Tune.Vacuum,
                BackgroundImage = "map_bar.png",
                HorizontalOptions = LayoutOptions.End,
            };

            _rpmGauge = new GaugeView
            {
                Value = Tune.RPMParameter,
                BackgroundImage = "rpm2.png",
                NeedleImage = "needle_large.png",
            };

            // The speed readout is bound to the view model's IsConnected, Speed and ShowSpeed; it
            // is attached to the rpm gauge only through ExtraView in GetRPMBackgroundOverlayImage.
            _gpsGauge = new DigitGaugeView();
            _gpsGauge.SetBinding(DigitGaugeView.IsConnectedProperty, new Binding("IsConnected"));
            _gpsGauge.SetBinding(DigitGaugeView.ValueProperty, new Binding("Speed"));
            _gpsGauge.SetBinding(IsVisibleProperty, "ShowSpeed");
            

            // Both needles share the start position 270 and range 180, and the second one shows
            // coil current; the first value and the face follow the tune's 6 V or 12 V battery
            // scale and are switched again in OnViewModelPropertyChanged.
            _volt_ampGauge = new GaugeView
            {
                Value = Tune.BatteryScale == BatteryScaleEnum.Volt6 ? Tune.BatteryVoltage6 : Tune.BatteryVoltage12,
                Value2 = Tune.CoilCurrent,
                BackgroundImage = Tune.BatteryScale == BatteryScaleEnum.Volt6 ? "volt_amp_6v.png" : "volt_amp_12v.png",
                StartPosition = 270,
                ScaleRange = 180,
                StartPosition2 = 270,
                ScaleRange2 = 180,
                ShowNeedle2 = true,
            };

            _temperatureGauge = new GaugeView
            {
                Value = Tune.Temperature,
                BackgroundImage = "temp_celsius.png",
                HorizontalOptions = LayoutOptions.End,
            };

            _layout = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
            };

            // Every row and column gets the same star weight of 1/24, so the grid splits the page
            // into equal cells whatever its size.
            for (int index = 0; index < _noColRows; index++)
            {
                _layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0 / _noColRows, GridUnitType.Star) });
                _layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0 / _noColRows, GridUnitType.Star) });
            }

            // Columns 0 to 2 and rows 22 to 24, end exclusive, give the 2-by-2 block in the
            // bottom-left corner; the orientation layouts never remove or move this view.
            _layout.Children.Add(_connectionView, 0, 2, _noColRows - 2, _noColRows);

            // A tap on the rpm gauge opens tuning, and a tap on the grid toggles the tab bar.
            _rpmGauge.GestureRecognizers.Add(new TapGestureRecognizer(OnRpmLayoutTap));
            _layout.GestureRecognizers.Add(new TapGestureRecognizer(OnLayoutTap));         

            Content = _layout;
        }

        /// <summary>
        /// Opens real-time tuning by calling the tuning panel's own tap handler with null
        /// arguments, and does so only while the view model is not already tuning.
        /// </summary>
        void OnRpmLayoutTap(View arg1, object arg2)
        {
            _log.Trace("OnRpmLayoutTap!");
            if (!ViewModel.IsTuning)
            {
                _realTimeTuningView.OnTuneOnTap(null,null);
            }
        }

        /// <summary>
        /// Toggles the main page's tab bar, which FillGauges also reads for one screen size.
        /// </summary>
        void OnLayoutTap(View arg1, object arg2)
        {
            _log.Trace("OnLayoutTap!");
            App.Main.TabBarHidden = !App.Main.TabBarHidden;
        }

        bool FullScreen { get { return App.Main.TabBarHidden; } }

        double width, height;
        OrientationEnum _orientation;      

        /// <summary>
        /// The layout is rebuilt only when the size differs from the last one recorded; the fields
        /// start at 0, so the first real allocation always rebuilds. The size is stored before the
        /// App.Main check, so an early return there still marks that size as handled. A page taller
        /// than wide uses portrait, and a square or wider page uses landscape.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
                      

            if (this.width != width || this.height != height)
            {
                this.width = width;
                this.height = height;

                if (App.Main == null) return;

                if (height > width)
                {
                    _orientation = OrientationEnum.Portrait;
                    FillPortraitLayout();                    
                }
                else
                {
                    _orientation = OrientationEnum.Landscape;
                    FillLandscapeLayout();                   
                }
            }
        }

        
        /// <summary>
        /// Raising puts the tuning panel in front of the views it overlaps, and lowering puts it
        /// behind them; in landscape the panel shares cells with the rpm gauge.
        /// </summary>
        void EnableTuning(bool enable)
        {
            if (enable)
            {
                _layout.RaiseChild(_realTimeTuningView);
            }
            
            if (!enable)
            {
                _layout.LowerChild(_realTimeTuningView);               
            }
        }

        /// <summary>
        /// Portrait puts the clock across columns 9 to 15 in rows 2 to 4, and the tuning panel
        /// across columns 7 to 17 in rows 20 to 22.
        /// </summary>
        void FillPortraitLayout()
        {
            // Each view is removed before it is added again, so repeated size changes do not add
            // it twice.
            _layout.Children.Remove(_clockView);
            _layout.Children.Add(_clockView, _noColRows / 2 - 3, _noColRows / 2 + 3, 2, 4);

            _layout.Children.Remove(_realTimeTuningView);
            _layout.Children.Add(_realTimeTuningView, _noColRows / 2 - 5, _noColRows / 2 + 5, _noColRows - 4, _noColRows - 2);

            FillGauges(OrientationEnum.Portrait);

            // This runs after every view is placed, because each Children.Add appends the view on
            // top of the others and so changes the stacking order.
            EnableTuning(ViewModel.IsTuning);

        }

        /// <summary>
        /// Landscape puts the clock in columns 1 to 5, rows 11 to 13, and the tuning panel in
        /// columns 12 to 20, rows 18 to 22.
        /// </summary>
        void FillLandscapeLayout()
        {
            _layout.Children.Remove(_clockView);
            _layout.Children.Add(_clockView, 1, 5, _noColRows / 2 - 1, _noColRows / 2 + 1);

            _layout.Children.Remove(_realTimeTuningView);
            _layout.Children.Add(_realTimeTuningView, _noColRows / 2, _noColRows / 2 + 8, _noColRows - 6, _noColRows - 2);

            FillGauges(OrientationEnum.Landscape);

            EnableTuning(ViewModel.IsTuning);
        }

       

        /// <summary>
        /// Places the four corner gauges and the centred rpm gauge by cell counts chosen for the
        /// orientation and screen shape. leftRightEdge is the column width of each corner gauge and
        /// topBottomEdge is its row height; rpmDigitGaugeWH is the rpm gauge's column span and
        /// rpmGaugeWH is its row span.
        /// </summary>
        void FillGauges(OrientationEnum orientation)
        {            

            // define offsets and sizes of the gauges based on the screen specifications
            var screenShape = orientation == OrientationEnum.Portrait ? Math.Round(Application.Current.MainPage.Width / Application.Current.MainPage.Height,2) : Math.Round(Application.Current.MainPage.Height / Application.Current.MainPage.Width,2);
            _log.Trace($"FillGauges screenShape {screenShape} size: {Application.Current.MainPage.Width} x {Application.Current.MainPage.Height}");

            // The shape is the short side over the long side, rounded to two places, and it is
            // taken from the main page rather than this page. For example, 720 x 1280 gives
            // 0.5625, rounded to 0.56, which counts as small; 768 x 1024 gives 0.75, which does
            // not.
            bool small = screenShape <= 0.7; // for instance iPhone 5, 720x1280
           
            // Small or other screens get 10 or 9 columns and 8 rows in portrait, and 10 or 8
            // columns and 11 or 8 rows in landscape; the rpm spans depend only on the orientation.
            int leftRightEdge = orientation == OrientationEnum.Portrait ? small ? 10 : 9 : small ? 10 : 8;
            int topBottomEdge = orientation == OrientationEnum.Portrait ? small ? 8 : 8 : small ? 11 : 8;
            int rpmDigitGaugeWH = orientation == OrientationEnum.Portrait ? 16 : 11;
            int rpmGaugeWH = orientation == OrientationEnum.Portrait ? 14 : 20;

            // iPhone 8 == 375 wide at 2x
            // mean while iPhone SE == 320 wide at 2x
            // so position using old code gets busted
            // use the width in the check in addition to device type to determine layout


            if (Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Phone)
            {
                // On an iOS phone these values replace the ones above whatever the screen shape,
                // so small has no effect there.
                leftRightEdge = orientation == OrientationEnum.Portrait?11:10;
                topBottomEdge = orientation == OrientationEnum.Portrait ?9:11;
                rpmDigitGaugeWH = orientation == OrientationEnum.Portrait ? 17 : 11;
                rpmGaugeWH = orientation == OrientationEnum.Portrait ? 12 : 20;

                var device = CrossDevice.Device;

                // define that the iphone SE would return this way
                if (device.ScreenWidth == 640 && device.ScreenHeight == 960)
                {
                    // Only a device reporting 640 x 960 gets this third set of values, and its
                    // portrait rpm spans shrink from 15 by 12 to 14 by 11 while the tab bar is
                    // hidden.
                    leftRightEdge = orientation == OrientationEnum.Portrait ? 10 : 10;
                    topBottomEdge = orientation == OrientationEnum.Portrait ? 8 : 11;

                    if (!App.Main.TabBarHidden)
                    {
                        rpmDigitGaugeWH = orientation == OrientationEnum.Portrait ? 15 : 11;
                        rpmGaugeWH = orientation == OrientationEnum.Portrait ? 12 : 20;
                    }
                    else
                    {
                        rpmDigitGaugeWH = orientation == OrientationEnum.Portrait ? 14 : 11;
                        rpmGaugeWH = orientation == OrientationEnum.Portrait ? 11 : 20;
                    }
                }
            }
           
            // The gauges are removed first so they can be added again with new spans and without
            // duplicates.
            _layout.Children.Remove(_advanceGauge);
            _layout.Children.Remove(_vacuumGauge);
            _layout.Children.Remove(_volt_ampGauge);
            _layout.Children.Remove(_temperatureGauge);
            _layout.Children.Remove(_rpmGauge);

            // In landscape the two left gauges lose one column: with leftRightEdge 8 they span
            // columns 0 to 7, while the right gauges keep columns 16 to 24.
            var landscapeOffset = orientation == OrientationEnum.Landscape ? -1 : 0; 

            // On a small non-iOS screen in portrait, the advance gauge takes columns 0 to 10 in
            // rows 0 to 8. The vacuum gauge takes columns 14 to 24 in the same rows, and the
            // bottom gauges take the same columns in rows 16 to 24.
            _layout.Children.Add(_advanceGauge, 0, leftRightEdge + landscapeOffset, 0, topBottomEdge);
            _layout.Children.Add(_vacuumGauge, _noColRows - leftRightEdge, _noColRows, 0, topBottomEdge);
            _layout.Children.Add(_volt_ampGauge, 0, leftRightEdge + landscapeOffset, _noColRows - topBottomEdge, _noColRows);
            _layout.Children.Add(_temperatureGauge, _noColRows - leftRightEdge, _noColRows, _noColRows - topBottomEdge, _noColRows);

            // The gauge is centred on cell 12 using integer halves. Portrait spans of 16 by 14
            // give columns 4 to 20 and rows 5 to 19; landscape 11 gives 11/2 = 5, so columns 7 to
            // 17, ten wide, and 20 gives rows 2 to 22.
            _layout.Children.Add(_rpmGauge, _noColRows / 2 - rpmDigitGaugeWH / 2, _noColRows / 2 + rpmDigitGaugeWH / 2, _noColRows / 2 - rpmGaugeWH / 2, _noColRows / 2 + rpmGaugeWH / 2);
        }

        /// <summary>
        /// Maps a view model property name to the views it affects; names not listed here are
        /// ignored.
        /// </summary>
        protected override void OnViewModelPropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                case "PressureScale":
                    // Any scale other than InHgMap shows the bar face, as the gauge starts with.
                    _vacuumGauge.BackgroundImage = ViewModel.PressureScale == PressureScaleEnum.InHgMap ? "map_psi.png" : "map_bar.png";
                    break;

                case "BatteryScale":
                    {
                        // The face and the first needle value are switched together, choosing
                        // between the tune's 6 V and 12 V readings by the view model's scale.
                        _volt_ampGauge.BackgroundImage = ViewModel.BatteryScale == BatteryScaleEnum.Volt6 ? "volt_amp_6v.png" : "volt_amp_12v.png";
                        _volt_ampGauge.Value = ViewModel.BatteryScale == BatteryScaleEnum.Volt6 ? Tune.BatteryVoltage6 : Tune.BatteryVoltage12;
                    }
                    break;

                case "TemperatureScale":
                    // The F scale shows the Fahrenheit face, and every other scale shows the
                    // Celsius face.
                    _temperatureGauge.BackgroundImage = ViewModel.TemperatureScale == TemperatureScaleEnum.F ? "temp_fahrenheit.png" : "temp_celsius.png";

                    break;

                case "ClockScale":
                    // In .NET format strings hh is the 12-hour hour and HH is the 24-hour hour.
                    _clockView.TimeFormat = ViewModel.ClockScale == ClockScaleEnum.Clock12H ? "hh:mm" : "HH:mm";
                    break;

                case "SpeedScale":
                    {
                        // Besides returning the overlay, this call also sets or clears the rpm
                        // gauge's ExtraView.
                        _rpmGauge.BackgroundOverlayImage = GetRPMBackgroundOverlayImage();                    
                    }
                    break;

                case "ShowSpeed":
                    {
                        // ShowSpeed is not read here; it reaches the speed readout through its
                        // IsVisible binding, and this case only re-runs the overlay choice.
                        _rpmGauge.BackgroundOverlayImage = GetRPMBackgroundOverlayImage();
                    }
                    break;

                case "IsTuning":
                case "IsConnected":
                    // Either change re-applies the tuning panel's stacking order.
                    EnableTuning(ViewModel.IsTuning);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the rpm gauge's centre overlay for the view model's speed scale, and also
        /// attaches the speed readout to the gauge for MPH and MphImperial. KPH and any other value
        /// detach the readout and return an empty string.
        /// </summary>
        string GetRPMBackgroundOverlayImage()
        {
            switch (ViewModel.SpeedScale)
            {          
                case SpeedScaleEnum.MPH:
                    _rpmGauge.ExtraView = _gpsGauge;
                    return "rpm_center_gps_nd2.png";

                case SpeedScaleEnum.MphImperial:
                    _rpmGauge.ExtraView = _gpsGauge;
                    return "rpm_center_gps_imp_nd2.png";

                case SpeedScaleEnum.KPH:                   
                default:
                    _rpmGauge.ExtraView = null;
                    return "";                    
            }
        }
        

        TunePlus _tune;
        /// <summary>
        /// Setting the same instance again returns early, so the handler is never attached twice. A
        /// replaced tune is unsubscribed before the new one is hooked, and null only detaches.
        /// </summary>
        public TunePlus Tune
        {
            get { return _tune; }
            set
            {
                if (_tune == value) return;

                if (_tune != null)
                {
                    _tune.PropertyChanged -= HandleTunePropertyChanged;
                }

                _tune = value;

                if (_tune != null)
                {
                    _tune.PropertyChanged += HandleTunePropertyChanged;
                }
            }
        }

        /// <summary>
        /// Pushes tune readings straight into views: Speed updates the readout, and Connected
        /// updates both connection displays. State, ShiftIndicator and any other name do nothing.
        /// </summary>
        void HandleTunePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "State":                    
                    break;           

                case "Speed":
                    _gpsGauge.Value = Tune.Speed;
                    break;

                case "ShiftIndicator":
                    break;

                case "Connected":
                    _connectionView.IsConnected = Tune.Connected;
                    _gpsGauge.IsConnected = Tune.Connected;
                    break;
            }
        }

        /// <summary>
        /// Start and Stop are paired with the page's visibility, so the view model is started each
        /// time the page shows and stopped each time it hides.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            _log.Trace("Dashboard page appearing");
            ViewModel.Start();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _log.Trace("Dashboard page disappearing");
            ViewModel.Stop();
        }
    }
}
