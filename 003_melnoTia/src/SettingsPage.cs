/*
 * Builds a scrollable settings screen of four framed cards: discovered devices, immobilizer,
 * general preferences and support. Each card is a grid from GetFrameGrid holding a title label and
 * a SettingListView whose items come from the SettingsViewModel passed to the constructor. The
 * devices card also has a busy indicator bound to the device list's IsBusy and a search button
 * that restarts discovery. Its list height is recomputed whenever the device collection changes.
 * OnAppearing starts the view model and OnDisappearing stops it, so that work follows the page's
 * visibility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _123FormsControls;
using _123FormsControls.ViewModels;
using _123FormsControls.Views;
using _123Helpers;
using _melnoTia.Service;
using _melnoTia.ViewModels;
using Xamarin.Forms;

namespace _melnoTia
{
    public class SettingsPage : BaseContentPage<SettingsViewModel>
    {
        private Model.TunePlus Tune => ViewModel.Tune;
        private TuneSettings Settings => ViewModel.AppViewModel.Settings;
        /// <summary>
        /// Static, so every SettingsPage instance writes through one logger tagged with this page's
        /// type.
        /// </summary>
        private static SystemLog _log = new SystemLog(typeof(SettingsPage));

        public SettingsPage(SettingsViewModel settingsViewModel)
        {
            BindingContext = settingsViewModel;
            Title = "Settings";
            // Device.OnPlatform takes its arguments in iOS, Android, WinPhone order, so only iOS
            // gets 20 units of top padding.
            Padding = new Thickness(0, Device.OnPlatform<int>(20, 0, 0), 0, 0);
            // ViewModel must be set before the CollectionChanged subscription below, which reads
            // ViewModel.DeviceListViewModel.
            ViewModel = settingsViewModel;

            // Setting list template selectors need settings access so create once up here but set
            // itemTemplate in the ListViews themselves.
            SettingsTemplateSelector settingTemplateSelector = new SettingsTemplateSelector();

            // Assemble all the frames

            Grid devicesGrid = GetFrameGrid(3);

            Label devicesLabel = GetCardTitleLabel("Devices");

            // This should be a view, might be what upsets SizeChanged
            ButtonExt deviceSearchButton = new ButtonExt() { HorizontalOptions = LayoutOptions.End };
            // Android draws the search icon as a glyph from the app's icon font, while other
            // platforms load a bitmap file instead.
            if (Device.RuntimePlatform == Device.Android)
            { 
                deviceSearchButton.FontFamily = BaseApp.IconFont;
                deviceSearchButton.Text = FontIcons.Search;
            }
            else
            { 
                deviceSearchButton.Image = "icon_search.png";
            }
            // Effect.Resolve looks the effect up by its "group.name" string, so this name must
            // match the name the effect is exported under.
            deviceSearchButton.Effects.Add(Effect.Resolve("torvolio.ButtonIcon"));
            deviceSearchButton.Command = settingsViewModel.DeviceListViewModel.RestartDiscoveringCommand;

            // The star column takes the remaining width for the title, and the two auto columns
            // size to the busy indicator and the search button.
            Grid deviceOptionsGrid = new Grid{ 
                RowDefinitions = new RowDefinitionCollection() {
                    new RowDefinition(){ Height = new GridLength(1, GridUnitType.Auto)}
                },
                ColumnDefinitions = new ColumnDefinitionCollection() { 
                    new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Auto) },
                    new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Auto) }
                }
            };

            // When App.ShowLayout is on, a dark translucent background makes this grid's bounds
            // visible.
            if (App.ShowLayout) deviceOptionsGrid.BackgroundColor = Color.FromRgba(10, 10, 10, 200);
          
            // IsRunning = true is only the value until the binding below replaces it;
            // BindingContext is set to the device list view model so that the "IsBusy" path
            // resolves there rather than on the page's SettingsViewModel.
            ActivityIndicator busy = new ActivityIndicator { IsRunning = true, WidthRequest = 30, HeightRequest = 30, Color = SharedStyles.IconColor, BindingContext = settingsViewModel.DeviceListViewModel };
            busy.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
               
            deviceOptionsGrid.Children.Add(devicesLabel, 0, 1);
            deviceOptionsGrid.Children.Add(busy, 1, 1); 
            deviceOptionsGrid.Children.Add(deviceSearchButton, 2, 1);

            // The fixed RowHeight of 50 is the same per-row figure the CollectionChanged handler
            // uses to size this list.
            SettingListView devicesListView = new SettingListView()
            {
                ItemsSource = settingsViewModel.DeviceListViewModel.Devices,
                ItemTemplate = new DeviceTemplateSelector(),
                HasUnevenRows = false,
                RowHeight = 50
            };

            // Starts with nothing selected; the change handler clears selection again after each
            // update.
            devicesListView.SelectedItem = null;

            // Add to the card 
            devicesGrid.Children.Add(deviceOptionsGrid, 0, 0);
            devicesGrid.Children.Add(devicesListView, 0, 1);

            Frame devicesFrame = GetFrame(devicesGrid);

            // Observe the list of connected devices and force a layout when it changes
            ViewModel.DeviceListViewModel.Devices.CollectionChanged += (sender, e) =>
            {
                _log.Trace("Devices list changed, force layout");
                devicesListView.SelectedItem = null;
                // With fixed 50-unit rows, three devices give a height of 150 and an empty list
                // gives 0.
                devicesListView.HeightRequest = 50 * ViewModel.DeviceListViewModel.Devices.Count();
                // This stops the settings list rendering after a device has been added, so needs ForceLayout public method in 2.1.0+Hotfix 2 to work even then it has an issue
                ForceLayout();
            };


            // Immobilize

            Grid immobilizeGrid = GetFrameGrid(2);

            Label immobilizeLabel = GetCardTitleLabel("Immobilizer");

            // The immobilizer card always shows exactly these two entries, in this order.
            List<BaseEntryViewModel> immobilizeList = new List<BaseEntryViewModel>{ 
                ViewModel.Immobilize,
                ViewModel.ChangePin
            };

            // Shares settingTemplateSelector with the general and support lists, so one selector
            // instance picks the cell template for every setting entry.
            SettingListView immobilizeListView = new SettingListView() 
            { 
                ItemsSource = immobilizeList,
                ItemTemplate = settingTemplateSelector,
                HasUnevenRows = false,
                RowHeight = 50
            };

            immobilizeGrid.Children.Add(immobilizeLabel, 0, 0);
            immobilizeGrid.Children.Add(immobilizeListView, 0, 1);

            Frame immobilizeFrame = GetFrame(immobilizeGrid);

            // General settings

            Grid generalSettingsGrid = GetFrameGrid(2);

            Label generalSettingsLabel = GetCardTitleLabel("General settings");

            List<BaseEntryViewModel> generalSettingsList = new List<BaseEntryViewModel>{ 
                settingsViewModel.PreventAutoLock,
                settingsViewModel.BeepConnect,
                settingsViewModel.Rotation,
                settingsViewModel.SpeedScale,
                settingsViewModel.TemperatureScale,
                settingsViewModel.PressureScale,
                settingsViewModel.BatteryScale,
                settingsViewModel.ClockScale
            };

            // Row height comes from SharedStyles here rather than the literal 50 used by the other
            // lists.
            SettingListView generalSettingsListView = new SettingListView() 
            { 
                ItemsSource = generalSettingsList,
                ItemTemplate = settingTemplateSelector,
                HasUnevenRows = false,
                RowHeight = SharedStyles.DefaultRowHeight
            };

            generalSettingsGrid.Children.Add(generalSettingsLabel, 0, 0);
            generalSettingsGrid.Children.Add(generalSettingsListView, 0, 1);

            Frame generalSettingsFrame = GetFrame(generalSettingsGrid);


            // Support

            Grid supportGrid = GetFrameGrid(2);

            Label supportLabel = GetCardTitleLabel("Support");

            List<BaseEntryViewModel> supportList = new List<BaseEntryViewModel>{ 
                settingsViewModel.Feedback
            };

            // Separators are hidden because the support card has a single entry.
            SettingListView supportListView = new SettingListView() 
            { 
                ItemsSource = supportList,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = settingTemplateSelector,
                HasUnevenRows = false,
                RowHeight = 50
            };

            supportGrid.Children.Add(supportLabel, 0, 0);
            supportGrid.Children.Add(supportListView, 0, 1);

            Frame supportFrame = GetFrame(supportGrid);


            // Children are added top to bottom, so the order of the Add calls below sets the card
            // order on screen.
            StackLayout mainStack = new StackLayout() 
            { 
                Orientation = StackOrientation.Vertical, 
                VerticalOptions = LayoutOptions.Fill
            }; 

            mainStack.Children.Add(devicesFrame);
            mainStack.Children.Add(immobilizeFrame);
            mainStack.Children.Add(generalSettingsFrame);
            mainStack.Children.Add(supportFrame);

            // The ScrollView lets the stacked cards extend past the screen height.
            ScrollView scrollView = new ScrollView { Content = mainStack };

            Content = scrollView;

            this.BindingContextChanged += (sender, e) => 
            {
            };

        }

        public void RefreshIconSizes()
        {
        }

        /// <summary>
        /// Starts the view model each time the page becomes visible and re-enables the page.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel.Start();
            IsEnabled = true;
        }

        /// <summary>
        /// Stops the view model whenever the page leaves the screen, pairing with the Start call in
        /// OnAppearing.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel.Stop();
        }
    }
}
