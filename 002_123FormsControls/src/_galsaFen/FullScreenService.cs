/*
 * Android side of the full-screen service. It reaches the current Forms context as an AppCompat
 * activity and reads its window, tab layout view and system UI visibility flags.
 */
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using _123FormsControls.Services;
using _123Helpers;

[assembly: Dependency(typeof(_galsaFen.FullscreenService))]

namespace _galsaFen
{
    public class FullscreenService : IFullScreenService
    {
        public FullscreenService()
        {

            // Forms.Context must be a FormsAppCompatActivity here; otherwise the as cast yields
            // null and reading Window throws.
            var window = (Forms.Context as FormsAppCompatActivity).Window;


        }

        public void HideNavigation(bool hide)
        {
            var activity = Forms.Context as FormsAppCompatActivity;
            var window = activity.Window;
            var content = activity.FindViewById(FormsAppCompatActivity.TabLayoutResource);
            var visibility = window.DecorView.SystemUiVisibility;
        }
    }
}
