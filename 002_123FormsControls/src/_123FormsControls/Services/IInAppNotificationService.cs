/*
 * Platform contract for in-app messages: toast, snackbar with an action, overlay that may be busy,
 * progress given in percent, and timed success notice. HideOverlay is animated by default.
 */
using System;

namespace _123FormsControls.Services
{
    public interface IInAppNotificationService
    {
        void ShowToast(string message);

        void ShowSnackbar(string message, string action, Action tapCallback);

        void ShowOverlay(string message, bool busy, Action tapCallback = null);

        void ShowProgress(string message, int percentage, Action tapCallback);

        void ShowSuccess(string message, TimeSpan timeSpan);

        void HideOverlay(bool animated = true);
    }
}
