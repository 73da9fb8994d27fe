/*
 * Hides the soft keyboard for the current activity and clears focus from its views. It does
 * nothing when there is no current activity or no input method manager.
 */
using Android.Content;
using Android.Views.InputMethods;
using Android.OS;
using _123FormsControls.Services;
using Plugin.CurrentActivity;
using Android.Widget;
using _123FormsControls;
using _123Helpers;
using Android.App;

[assembly: Xamarin.Forms.Dependency(typeof(_galsaFen.Services.KeyboardService))]

namespace _galsaFen.Services
{
    public class KeyboardService : IKeyboardService
    {
        public KeyboardService()
        {
        }

        public void HideKeyboard()
        {
            var activity = CrossCurrentActivity.Current.Activity;
            if (activity == null)
                return;
          
            var inputMethodManager = activity.GetSystemService (Context.InputMethodService) as InputMethodManager;
			if (inputMethodManager != null)
			{
				// When nothing has focus, the token is null and is passed on as it is.
				IBinder windowToken = activity.CurrentFocus?.WindowToken;
                inputMethodManager.HideSoftInputFromWindow (windowToken, 0);

                // ClearFocus on the decor view drops focus from whichever child currently holds
                // it.
                activity.Window.DecorView.ClearFocus();
            }
        }
    }
}
