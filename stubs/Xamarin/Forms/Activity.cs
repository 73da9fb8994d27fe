// Stand-in for the Forms Android activity (Xamarin.Forms.Platform.Android.FormsAppCompatActivity):
// it runs the Forms Application's lifecycle with the activity's (first resume: OnStart; pause:
// OnSleep; later resumes: OnResume) and keeps the page the app shows.
using System.ComponentModel;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private Application _application;
        private bool _started;

        // The tab bar's layout resource.
        public static int TabLayoutResource { get; set; }

        // The page on the screen: the application's main page.
        internal Page MainPage { get; private set; }

        protected void LoadApplication(Application application)
        {
            Application.SetCurrentApplication(application);
            _application = application;
            application.PropertyChanged += OnApplicationPropertyChanged;
            ShowMainPage(application.MainPage);
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_application == null)
            {
                return;
            }
            if (_started)
            {
                _application.SendResume();
            }
            else
            {
                _started = true;
                _application.SendStart();
            }
        }

        protected override void OnPause()
        {
            _application?.SendSleep();
            base.OnPause();
        }

        private void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
            {
                ShowMainPage(_application.MainPage);
            }
        }

        // The page lifecycle (Appearing, Disappearing) and the screen's drawing of the page start
        // here.
        private void ShowMainPage(Page page)
        {
            MainPage = page;
        }
    }
}
