/*
 * An entry for signed whole numbers, with a numeric keyboard and right-aligned text, that tells
 * its view model when it gains focus.
 */
using System;
using _123Helpers;
using Xamarin.Forms;

namespace _123FormsControls.Views
{
    public class IntegerEntry : ExtendedEntry
    {
        SystemLog _log = new SystemLog(typeof(IntegerEntry));

        public IntegerEntry()
        {
            Keyboard = Keyboard.Numeric;
            NumericType = NumericTypeEnum.NumberSigned;
            HorizontalTextAlignment = TextAlignment.End;


            Style = SharedStyles.GetStyle(SharedStylesEnum.Entry);
            // For iOS, the disabled look and feel are a bit off, so we use a effect instead:
            Effects.Add(Effect.Resolve("torvolio.EntryDisabledColors"));


            // Focus is passed on to the entry's ViewModel through Focussed; with no view model
            // set, focus has no further effect.
            this.Focused += delegate(object sender, FocusEventArgs args)
            {
                var viewModel = this.ViewModel;
                if (viewModel == null)
                {
                    return;
                }

                viewModel.Focussed();
            };

            // Only logs; a context change does not otherwise alter the entry.
            this.BindingContextChanged += delegate(object sender, EventArgs e)
            {
                _log.Debug(" Binding context changed: " + e);
            };
        }
    }
}
