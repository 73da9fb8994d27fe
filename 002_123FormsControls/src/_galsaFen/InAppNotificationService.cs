/*
 * Shows toasts, snackbars and AndHUD overlays on Android for the shared code. Every call is queued
 * on the main thread, so callers can use any thread, and each method returns before anything is
 * drawn. Overlay, progress and success all use AndHUD's single shared instance, and HideOverlay
 * dismisses whichever of them is showing.
 */
using System;
using _123FormsControls.Services;
using AndroidHUD;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Support.Design.Widget;
using Plugin.CurrentActivity;
using _123FormsControls;
using Resource = _melnoTiaAndroid.Resource;

[assembly: Dependency(typeof(_galsaFen.InAppNotificationService))]

namespace _galsaFen
{
    public class InAppNotificationService : IInAppNotificationService
    {
        public void ShowToast(string message)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Android.Widget.Toast.MakeText(Forms.Context, message, Android.Widget.ToastLength.Short).Show();
            });
        }

        public void ShowSnackbar(string message, string action, Action tapCallback)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The snackbar is anchored on the activity's content view, and tapping its action
                // runs the caller's callback.
                var snackbar = Snackbar.Make(CrossCurrentActivity.Current.Activity.FindViewById(Android.Resource.Id.Content), 
                                             message, Snackbar.LengthShort).
                                             SetAction(action, (x) => tapCallback());

                snackbar.SetActionTextColor(SharedStyles.ToolbarColor.ToAndroid());

                // Replaces the short length with a 4000 ms duration.
                snackbar.SetDuration(4000);
                // Colors the action button's text with the accent color by reaching its view
                // directly. Because this runs after SetActionTextColor, the accent color is the
                // one that shows.
                snackbar.View.FindViewById<Android.Widget.TextView >(Resource.Id.snackbar_action).SetTextColor(SharedStyles.AccentColor.ToAndroid());

                snackbar.Show();
            });
        }

        public void ShowOverlay(string message, bool busy, Action tapCallback)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Passes -1 for progress, so no percentage is shown, unlike ShowProgress, which
                // passes the caller's value.
                AndHUD.Shared.Show(Forms.Context, message, -1, MaskType.None, null, tapCallback);
            });
        }

        public void ShowProgress(string message, int percentage, Action tapCallback)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                AndHUD.Shared.Show(Forms.Context, message, percentage, MaskType.None, null, tapCallback);
            });
        }

        public void ShowSuccess(string message, TimeSpan timeSpan)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The success HUD hides itself once the given timeSpan has passed.
                AndHUD.Shared.ShowSuccess(Forms.Context, message, MaskType.Clear, timeSpan);
            });
        }

        public void HideOverlay(bool animated)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                AndHUD.Shared.Dismiss();
            });
        }
    }
}
