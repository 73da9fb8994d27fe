/*
 * Dialog contract with the same dialog members as IBaseAppHandler: an alert with an optional
 * exception, secure input limited by maxLength, PIN setup, two-number input and confirmation. Each
 * call returns a task that completes with a ModalDialogResult, and the params labels set the
 * buttons shown. CancelModalAlert takes no result.
 */
using System;
using System.Threading.Tasks;
using _123FormsControls.Views;
using _123Helpers;

namespace _123FormsControls.Services
{
    public interface IDialogService
    {
        Task<ModalDialogResult> DisplayAlertAsync(string title, string message, Exception exception = null);

        Task<ModalDialogResult> DisplaySecureInputAsync(string title, string message, int maxLength, params string[] buttons);

        Task<ModalDialogResult> DisplaySetPINAsync(string title, string message, params string[] buttons);

        Task<ModalDialogResult> DisplayGetTwoNumbersInputAsync(string title, string message, string hint1, string hint2, NumericTypeEnum pNumericType1, NumericTypeEnum pNumericType2, params string[] buttons);

        Task<ModalDialogResult> DisplayConfirmationAsync(string title, string message, params string[] buttons);

        void CancelModalAlert();
    }
}
