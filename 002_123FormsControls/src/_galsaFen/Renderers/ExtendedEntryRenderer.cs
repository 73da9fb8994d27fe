/*
 * Android renderer for ExtendedEntry that sets up the native EditText and passes its events on to
 * the Forms element. On first attachment it applies select-all-on-focus and, for the two signed
 * numeric types, a matching input type. Text changes go to OnTextInput, focus changes go to
 * OnFocus or OnUnfocus, and the Done editor action goes to SendCompleted. The three handlers are
 * removed before they are added, and removed again in Dispose.
 */
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using _123FormsControls.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ListView = Xamarin.Forms.ListView;

[assembly: ExportRenderer(typeof(ExtendedEntry), typeof(_galsaFen.Renderers.ExtendedEntryRenderer))]

namespace _galsaFen.Renderers
{
	public class ExtendedEntryRenderer : EntryRenderer
	{
		public ExtendedEntryRenderer(Android.Content.Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
		{
			base.OnElementChanged(e);

			// When the element is removed, Element can be null, but element is read only inside
			// the OldElement == null block below.
			ExtendedEntry element = (ExtendedEntry)Element;

			if (Control == null)
				return;
			
			// Runs only when no earlier element was attached, so a control reused for a new
			// element keeps the input settings it already has.
			if (e.OldElement == null)
			{
				EditText control = Control;

				if (element.SelectAllOnFocus)
					control.SetSelectAllOnFocus(true);

				// Number, IntDecimal, Float1 and Unknown leave the default input type as it is.
				switch (element.NumericType)
				{
					case NumericTypeEnum.NumberSigned:
                        control.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagSigned;
						break;

					case NumericTypeEnum.NumberSignedDecimal:
                        control.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal | InputTypes.NumberFlagSigned;
						break;
				}
			}

            // Removed first, so a new element on the same control does not add them twice.
            Control.TextChanged -= OnControlTextChanged;
            Control.FocusChange -= OnControlFocusChange;
            Control.EditorAction -= OnControlEditorAction;
            Control.TextChanged += OnControlTextChanged;
            Control.FocusChange += OnControlFocusChange;
            Control.EditorAction += OnControlEditorAction;
		}

        private void OnControlEditorAction(object sender, TextView.EditorActionEventArgs args)
        {
            if (!(Element is ExtendedEntry))
                return;

            // Only Done completes the entry, and other IME actions such as Next are ignored.
            if (args.ActionId == ImeAction.Done)
                ((IEntryController)Element).SendCompleted();
        }

        private void OnControlFocusChange(object o, FocusChangeEventArgs focusChangeEventArgs)
        {
            ExtendedEntry formsElement;

            if ((formsElement = Element as ExtendedEntry) == null)
                return;

            // Comparing with IsFocusedCustom makes OnFocus and OnUnfocus fire only when the focus
            // state really changes.
            if (!Control.IsFocused && formsElement.IsFocusedCustom)
                formsElement.OnUnfocus();

            if (Control.IsFocused && !formsElement.IsFocusedCustom)
                formsElement.OnFocus();
        }

        private void OnControlTextChanged(object o, Android.Text.TextChangedEventArgs textChangedEventArgs)
        {
            ExtendedEntry formsElement;

            if ((formsElement = Element as ExtendedEntry) == null)
                return;

            // Text carries the whole current text of the field, so the element gets the full
            // string rather than the changed part.
            string newText = textChangedEventArgs.Text.ToString();
            formsElement.OnTextInput(newText);
        }

        protected override void Dispose(bool disposing)
        {
            if (Control != null)
            {
                Control.TextChanged -= OnControlTextChanged;
                Control.FocusChange -= OnControlFocusChange;
                Control.EditorAction -= OnControlEditorAction;
            }

            // Exceptions from the base Dispose are caught and dropped, after the handlers above
            // are detached.
            try
            {
                base.Dispose(disposing);
            }
            catch { }
        }
    }
}
