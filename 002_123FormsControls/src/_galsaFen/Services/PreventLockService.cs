/*
 * Keeps the current activity's screen on, or lets it turn off again, by setting or clearing the
 * window's KeepScreenOn flag.
 */
using _123FormsControls.Services;
using AndroidHUD;
using Plugin.CurrentActivity;
using Xamarin.Forms;

[assembly: Dependency(typeof(_galsaFen.Services.PreventLockService))]

namespace _galsaFen.Services
{
    public class PreventLockService : IPreventLockService
    {
        public void PreventLock(bool enablePreventLock)
        {
            // Without a current activity or window the request is dropped; it is not stored or
            // applied later.
            if (CrossCurrentActivity.Current == null ||
                CrossCurrentActivity.Current.Activity == null ||
                CrossCurrentActivity.Current.Activity.Window == null)
                return;

            var lWindow = CrossCurrentActivity.Current.Activity.Window;

            // The flag belongs to this window only, so other activities' windows are not affected.
            if (enablePreventLock)
                lWindow.AddFlags(Android.Views.WindowManagerFlags.KeepScreenOn);

            if (!enablePreventLock)
                lWindow.ClearFlags(Android.Views.WindowManagerFlags.KeepScreenOn);
        }
    }
}
