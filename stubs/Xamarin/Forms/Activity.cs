// Stand-in for the Forms Android activity (Xamarin.Forms.Platform.Android.FormsAppCompatActivity):
// it runs the Forms Application's lifecycle with the activity's (first resume: OnStart; pause:
// OnSleep; later resumes: OnResume) and keeps the page the app shows. As Android's renderers do,
// the pages that come on screen (the main page, a pushed or popped page, the current tab) get
// Appearing, and those that leave it Disappearing, and the pages on screen are laid out to the
// phone's screen (360 by 640, or 640 by 360 turned), again when it turns.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private Application _application;
        private bool _started;
        private readonly HashSet<Page> _watched = new HashSet<Page>();
        private List<Page> _shown = new List<Page>();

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

        private void ShowMainPage(Page page)
        {
            MainPage = page;
            UpdateShownPages();
        }

        // The pages on screen: the main page and, down its containers, each current page.
        private void UpdateShownPages()
        {
            var shown = new List<Page>();
            for (var page = MainPage; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
            {
                shown.Add(page);
                if (_watched.Add(page))
                {
                    if (page is NavigationPage navigation)
                    {
                        navigation.Pushed += OnNavigated;
                        navigation.Popped += OnNavigated;
                        navigation.PoppedToRoot += OnNavigated;
                    }
                    else if (page is MultiPage<Page> multiPage)
                    {
                        multiPage.CurrentPageChanged += OnNavigated;
                    }
                }
            }
            foreach (var page in _shown.Except(shown).Reverse())
            {
                page.SendDisappearing();
            }
            foreach (var page in shown.Except(_shown))
            {
                page.SendAppearing();
            }
            _shown = shown;
            var screen = new Rectangle(0, 0, PhoneScreen.WidthPixels / PhoneScreen.Density, PhoneScreen.HeightPixels / PhoneScreen.Density);
            foreach (var page in shown)
            {
                page.Layout(screen);
                page.ForceLayout();
            }
        }

        private void OnNavigated(object sender, EventArgs e)
        {
            UpdateShownPages();
        }

        internal override void OnScreenTurned()
        {
            UpdateShownPages();
        }
    }
}
