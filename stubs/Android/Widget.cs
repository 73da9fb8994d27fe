// Stand-in for Android.Widget (Mono.Android): text views and fields (text, hint, typeface, caps,
// colour, input type, length filters, text-changed and editor-action events), buttons, image views,
// linear layouts, list views and toasts, which show on Stubs.Phone. Typing is setting Text; pressing
// the keyboard's action key is OnEditorAction.
using System;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Stubs;

namespace Android.Widget
{
    public class TextView : View
    {
        private string _text = string.Empty;
        private Android.Text.IInputFilter[] _filters = new Android.Text.IInputFilter[0];

        internal TextView(Context context) : base(context)
        {
        }

        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

        public event EventHandler<EditorActionEventArgs> EditorAction;

        // Setting the text raises TextChanged, whoever sets it. A length filter cuts the text to its
        // length.
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value ?? string.Empty;
                foreach (Android.Text.InputFilterLengthFilter filter in _filters.OfType<Android.Text.InputFilterLengthFilter>())
                {
                    _text = _text.Substring(0, Math.Min(_text.Length, filter.Max));
                }
                TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(_text));
            }
        }

        // What the field asks for while it is empty.
        public string Hint { get; set; }

        public Android.Graphics.Typeface Typeface { get; set; }

        public Android.Text.InputTypes InputType { get; set; }

        internal bool AllCaps { get; private set; }

        internal Android.Graphics.Color? TextColor { get; private set; }

        internal bool SelectAllOnFocus { get; private set; }

        public void SetAllCaps(bool allCaps)
        {
            AllCaps = allCaps;
        }

        public void SetTextColor(Android.Graphics.Color color)
        {
            TextColor = color;
        }

        public void SetSelectAllOnFocus(bool selectAllOnFocus)
        {
            SelectAllOnFocus = selectAllOnFocus;
        }

        public void SetFilters(Android.Text.IInputFilter[] filters)
        {
            _filters = filters;
        }

        // The keyboard's action key (Done, Next, ...).
        public void OnEditorAction(ImeAction actionCode)
        {
            EditorAction?.Invoke(this, new EditorActionEventArgs(actionCode));
        }

        public class EditorActionEventArgs : EventArgs
        {
            internal EditorActionEventArgs(ImeAction actionId)
            {
                ActionId = actionId;
            }

            public ImeAction ActionId { get; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        internal Button(Context context) : base(context)
        {
            SetAllCaps(true);
        }
    }

    public class ImageView : View
    {
        internal ImageView(Context context) : base(context)
        {
        }

        // What the view shows: an image file, a web address or a description of the source.
        internal string Image { get; set; }
    }

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    // Its children one after another; nothing is laid out.
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public Orientation Orientation { get; set; }
    }

    public class ListView : ViewGroup
    {
        internal ListView(Context context) : base(context)
        {
        }

        public int DividerHeight { get; set; } = 1;
    }

    public enum ToastLength
    {
        Short = 0
    }

    public class Toast : Java.Lang.Object
    {
        private readonly string _text;

        private Toast(string text)
        {
            _text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        // A short toast stays two seconds.
        public void Show()
        {
            Phone.ShowToast(new PhoneToast(_text), TimeSpan.FromSeconds(2));
        }
    }
}
