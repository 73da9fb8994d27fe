using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Text;
using Android.Widget;
using _123FormsControls.Views;
using _123Helpers;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace _galsaFen
{
    /// <summary>
    /// The modal dialogs of DialogService, built with the AlertDialog builder on the main thread.
    /// The last button confirms (Ok true), a first one before it declines; the dialog cannot be
    /// cancelled otherwise. Input1 and Input2 carry the text of the dialog's fields.
    /// </summary>
    public static class AlertViewHelper
    {
        private static AlertDialog _openDialog;

        public static void DisplayModalAlertAsync(Context context, string title, string message, Action<ModalDialogResult> callback, AlertViewStyleEnum style, params string[] buttons)
        {
            DisplayModalAlertAsync(context, title, message, int.MaxValue, callback, style, buttons);
        }

        /// <summary>
        /// SecureTextInput adds one masked field that takes at most maxLength characters.
        /// </summary>
        public static void DisplayModalAlertAsync(Context context, string title, string message, int maxLength, Action<ModalDialogResult> callback, AlertViewStyleEnum style, params string[] buttons)
        {
            var inputs = new EditText[0];
            if (style == AlertViewStyleEnum.SecureTextInput)
            {
                var input = SecureInput(context);
                input.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(maxLength) });
                inputs = new[] { input };
            }

            Show(context, title, message, inputs, callback, buttons);
        }

        /// <summary>
        /// Two masked fields: the new PIN and its repetition.
        /// </summary>
        public static Task<ModalDialogResult> DisplaySetPINAsync(Context context, string title, string message, string[] buttons)
        {
            var result = new TaskCompletionSource<ModalDialogResult>();
            Show(context, title, message, new[] { SecureInput(context), SecureInput(context) }, result.SetResult, buttons);
            return result.Task;
        }

        public static Task<ModalDialogResult> DisplayGetTwoNumbersInputAsync(Context context, string title, string message, string hint1, string hint2, NumericTypeEnum numericType1, NumericTypeEnum numericType2, string[] buttons)
        {
            var result = new TaskCompletionSource<ModalDialogResult>();
            var inputs = new[]
            {
                new EditText(context) { Hint = hint1, InputType = NumberInput(numericType1) },
                new EditText(context) { Hint = hint2, InputType = NumberInput(numericType2) }
            };
            Show(context, title, message, inputs, result.SetResult, buttons);
            return result.Task;
        }

        /// <summary>
        /// Closes the open dialog without a result.
        /// </summary>
        public static void CancelModalAlert()
        {
            _openDialog?.Dismiss();
        }

        private static void Show(Context context, string title, string message, EditText[] inputs, Action<ModalDialogResult> callback, string[] buttons)
        {
            var builder = new AlertDialog.Builder(context)
                .SetTitle(title)
                .SetMessage(message)
                .SetCancelable(false)
                .SetPositiveButton(buttons.Last(), (s, e) => callback(Result(true, inputs)));
            if (buttons.Length > 1)
            {
                builder.SetNegativeButton(buttons.First(), (s, e) => callback(Result(false, inputs)));
            }

            if (inputs.Length > 0)
            {
                var layout = new LinearLayout(context) { Orientation = Orientation.Vertical };
                foreach (var input in inputs)
                {
                    layout.AddView(input);
                }
                builder.SetView(layout);
            }

            _openDialog = builder.Create();
            _openDialog.Show();
        }

        private static ModalDialogResult Result(bool ok, EditText[] inputs)
        {
            return new ModalDialogResult
            {
                Ok = ok,
                Input1 = inputs.ElementAtOrDefault(0)?.Text,
                Input2 = inputs.ElementAtOrDefault(1)?.Text
            };
        }

        private static EditText SecureInput(Context context)
        {
            return new EditText(context) { InputType = InputTypes.ClassText | InputTypes.TextVariationPassword };
        }

        /// <summary>
        /// The keyboard for a NumericTypeEnum: digits, with a sign and a decimal point as the type
        /// allows.
        /// </summary>
        private static InputTypes NumberInput(NumericTypeEnum numericType)
        {
            switch (numericType)
            {
                case NumericTypeEnum.NumberSigned:
                    return InputTypes.ClassNumber | InputTypes.NumberFlagSigned;
                case NumericTypeEnum.NumberSignedDecimal:
                    return InputTypes.ClassNumber | InputTypes.NumberFlagSigned | InputTypes.NumberFlagDecimal;
                default:
                    return InputTypes.ClassNumber;
            }
        }
    }
}
