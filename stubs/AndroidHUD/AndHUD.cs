// Stand-in for AndroidHUD (AndHUD): the overlay with a spinner, progress or success mark shows on
// Stubs.Phone, where a tap reaches its click callback; with a timeout it goes away by itself.
using System;
using Stubs;

namespace AndroidHUD
{
    public enum MaskType
    {
        None = 1,
        Clear = 2,
        Black = 3
    }

    public class AndHUD
    {
        private AndHUD()
        {
        }

        public static AndHUD Shared { get; } = new AndHUD();

        public void Show(Android.Content.Context context, string status = null, int progress = -1, MaskType maskType = MaskType.Black, TimeSpan? timeout = null, Action clickCallback = null)
        {
            Phone.ShowOverlay(new PhoneOverlay(status, progress, false, clickCallback), timeout);
        }

        public void ShowSuccess(Android.Content.Context context, string status = null, MaskType maskType = MaskType.Black, TimeSpan? timeout = null, Action clickCallback = null)
        {
            Phone.ShowOverlay(new PhoneOverlay(status, -1, true, clickCallback), timeout);
        }

        public void Dismiss(Android.Content.Context context = null)
        {
            Phone.HideOverlay(null);
        }
    }
}
