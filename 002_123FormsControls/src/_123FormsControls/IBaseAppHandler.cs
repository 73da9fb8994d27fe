/*
 * Contract for the app-wide platform handler. It covers the network activity indicator, the light
 * status bar and its font size, two device connections, and a set of modal dialogs. Each dialog
 * method returns a task that completes with a ModalDialogResult, and the params buttons give the
 * labels offered. CancelModalAlert is the only member that closes a dialog from code.
 */
using System;
using System.Threading.Tasks;
using _zenteRo;
using _123FormsControls.Views;
using _123Helpers;

namespace _123FormsControls
{
    public interface IBaseAppHandler
    {
        bool IsNetworkActivityIndicatorVisible { get; set; }

        DeviceConnection NativeConnection { get; }

        DeviceConnection EmulatorConnection { get; }

        void ShowLightStatusBar(bool visible);

        float GetStatusFontSize();

        Task<ModalDialogResult> DisplayAlertAsync(string title, string message, Exception exception = null);

        Task<ModalDialogResult> DisplaySecureInputAsync(string title, string message, int maxLength, params string[] buttons);

        Task<ModalDialogResult> DisplayConfirmationAsync(string title, string message, params string[] buttons);

        /// <summary>
        /// The hints and numeric types pair up by position: hint1 with pNumericType1 for the first
        /// field, hint2 with pNumericType2 for the second.
        /// </summary>
        Task<ModalDialogResult> DisplayGetTwoNumbersInputAsync(string title, string message, string hint1, string hint2, NumericTypeEnum pNumericType1, NumericTypeEnum pNumericType2, params string[] buttons);

        Task<ModalDialogResult> DisplaySetPINAsync(string title, string message, params string[] buttons);

        void CancelModalAlert();
    }
}
