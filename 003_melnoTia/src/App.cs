using _123FormsControls;
using _123Helpers;
using _melnoTia.ViewModels;
using Xamarin.Forms;

namespace _melnoTia
{
    /// <summary>
    /// The Forms application: the app's styles, its view model and the main tabs (Dashboard,
    /// Curves, Settings) inside a navigation page, on which the tabs push their sub pages. The view
    /// model starts and stops with the app.
    /// </summary>
    public class App : Application
    {
        public App(IBaseAppHandler appHandler, ISettingsHandler settingsHandler)
        {
            Resources = AppStyles.Init();
            AppViewModel = new AppViewModel(this, appHandler, settingsHandler);
            Page = new MainTabbedPage(AppViewModel.DashboardViewModel, AppViewModel.TuningViewModel, AppViewModel.SettingsViewModel);
            MainPage = new NavigationPage(Page);
            Main = Page;
            Navigation = MainPage.Navigation;
        }

        public static MainTabbedPage Main { get; private set; }

        public static INavigation Navigation { get; private set; }

        /// <summary>
        /// The shared controls' switch that colours layouts for debugging.
        /// </summary>
        public static bool ShowLayout => BaseApp.ShowLayout;

        public MainTabbedPage Page { get; private set; }

        public AppViewModel AppViewModel { get; private set; }

        protected override void OnStart()
        {
            AppViewModel.Start();
        }

        protected override void OnSleep()
        {
            AppViewModel.Stop();
        }

        protected override void OnResume()
        {
            AppViewModel.Start();
        }
    }
}
