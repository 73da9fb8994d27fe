/*
 * Shows Android alert dialogs for the shared Forms code. Each request is queued on the main thread
 * and passed to AlertViewHelper with the current activity's context. Helper calls that report
 * through a callback are turned into awaitable results by a TaskCompletionSource that the callback
 * completes. Helper calls that already return a task are wrapped, and the caller awaits the inner
 * task. Each returned task finishes only once the helper reports the dialog's result.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using _123FormsControls.Services;
using _123FormsControls.Views;
using _123Helpers;
using Plugin.CurrentActivity;
using Xamarin.Forms;

[assembly: Dependency(typeof(_galsaFen.DialogService))]

namespace _galsaFen
{
    public class DialogService : IDialogService
    {
        /// <summary>
        /// Shows a single OK button in the default style and waits for the helper's callback to
        /// deliver the result.
        /// </summary>
        public async Task<ModalDialogResult> DisplayAlertAsync(string title, string message, System.Exception exception = null)
        {
            var result = new TaskCompletionSource<ModalDialogResult>();

            // Dialogs have to be built on the UI thread, but the caller can be on any thread.
            // Awaiting the source lets the caller wait without blocking.
            Device.BeginInvokeOnMainThread(() =>
            {
                AlertViewHelper.DisplayModalAlertAsync(CrossCurrentActivity.Current.AppContext, title, message, x =>
                {
                    result.SetResult(x);
                }, AlertViewStyleEnum.Default, "OK");
            });

            return await result.Task;
        }

        /// <summary>
        /// maxLength is forwarded for the masked text field, and the secure-input style is chosen.
        /// </summary>
        public async Task<ModalDialogResult> DisplaySecureInputAsync(string title, string message, int maxLength, params string[] buttons)
        {
            var result = new TaskCompletionSource<ModalDialogResult>();

            Device.BeginInvokeOnMainThread(() =>
            {
                AlertViewHelper.DisplayModalAlertAsync(CrossCurrentActivity.Current.AppContext, title, message, maxLength,
                                                       x =>
                {
                    result.SetResult(x);
                }, AlertViewStyleEnum.SecureTextInput, buttons);
            });

            return await result.Task;
        }

        public async Task<ModalDialogResult> DisplaySetPINAsync(string title, string message, params string[] buttons)
        {
            // The helper already returns a task, so the source carries that task. The double await
            // first waits for the main-thread call to run, then for the dialog itself.
            var result = new TaskCompletionSource<Task<ModalDialogResult>>();

            Device.BeginInvokeOnMainThread(() =>
            {
                result.SetResult(AlertViewHelper.DisplaySetPINAsync(CrossCurrentActivity.Current.AppContext, title, message, buttons));
            });

            return await await result.Task;
        }

        public async Task<ModalDialogResult> DisplayGetTwoNumbersInputAsync(string title, string message, string hint1, string hint2, NumericTypeEnum pNumericType1, NumericTypeEnum pNumericType2, params string[] buttons)
        {
            // Same two-stage pattern as DisplaySetPINAsync: the outer await waits for the
            // main-thread call, the inner await waits for the two-number dialog's result.
            var result = new TaskCompletionSource<Task<ModalDialogResult>>();

            Device.BeginInvokeOnMainThread(() =>
            {
                result.SetResult(AlertViewHelper.DisplayGetTwoNumbersInputAsync(CrossCurrentActivity.Current.AppContext, title, message, hint1, hint2, pNumericType1, pNumericType2, buttons));
            });

            return await await result.Task;
        }

        public async Task<ModalDialogResult> DisplayConfirmationAsync(string title, string message, params string[] buttons)
        {
            var result = new TaskCompletionSource<ModalDialogResult>();

            Device.BeginInvokeOnMainThread(() =>
            {
                AlertViewHelper.DisplayModalAlertAsync(CrossCurrentActivity.Current.AppContext, title, message, x =>
                {
                    result.SetResult(x);
                }, AlertViewStyleEnum.Default, buttons);
            });

            return await result.Task;
        }

        /// <summary>
        /// Returns early while the current activity is finishing; otherwise the cancel is queued on
        /// the main thread.
        /// </summary>
        public void CancelModalAlert()
        {
            var isFinishing = CrossCurrentActivity.Current.Activity.IsFinishing;
            if (isFinishing)
                return;

            Device.BeginInvokeOnMainThread(AlertViewHelper.CancelModalAlert);
        }
    }
}
