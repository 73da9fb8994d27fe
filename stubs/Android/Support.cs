// Stand-in for the Android Support libraries (Xamarin.Android.Support.*): FileProvider content
// URIs for the app's own files, the tab bar and pager views of a tabbed page, the snackbar (shows on
// Stubs.Phone; its action is a button a touch can press) and the AppCompat alert dialog builder.
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Stubs;

namespace Android.Support.V4.Content
{
    public class FileProvider : Java.Lang.Object
    {
        private FileProvider()
        {
        }

        // The provider shares the app's files: those under Stubs.Phone.DataFolder or the personal
        // folder. Any other file is refused, as Android refuses a file outside the provider's paths.
        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file)
        {
            string path = Path.GetFullPath(file.Path);
            foreach (string root in new[] { Phone.DataFolder, Environment.GetFolderPath(Environment.SpecialFolder.Personal) })
            {
                string prefix = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (!string.IsNullOrEmpty(root) && path.StartsWith(prefix, StringComparison.Ordinal))
                {
                    string relative = path.Substring(prefix.Length).Replace(Path.DirectorySeparatorChar, '/');
                    // The first segment is always files here. Android takes it from the name given
                    // to the matching path in the provider's XML.
                    return new Android.Net.Uri("content://" + authority + "/files/" + string.Join("/", relative.Split('/').Select(Uri.EscapeDataString)), path);
                }
            }
            throw new Java.Lang.IllegalArgumentException("Failed to find configured root that contains " + path);
        }
    }
}

namespace Android.Support.V4.View
{
    public class ViewPager : ViewGroup
    {
        internal ViewPager(Android.Content.Context context) : base(context)
        {
        }
    }
}

namespace Android.Support.V4.App
{
    // Imported by the app for its namespace only.
    internal static class NamespaceAnchor
    {
    }
}

namespace Android.Support.Design.Widget
{
    public class TabLayout : ViewGroup
    {
        internal TabLayout(Android.Content.Context context) : base(context)
        {
        }
    }

    public class Snackbar : Java.Lang.Object
    {
        public const int LengthShort = -1;

        // The ids the app's generated resources give the design library's snackbar_text and
        // snackbar_action views.
        internal const int SnackbarTextId = 2131361937;
        internal const int SnackbarActionId = 2131361938;

        private readonly ViewGroup _view;
        private readonly TextView _text;
        private readonly Android.Widget.Button _action;
        private string _actionText;
        private int _duration;
        private PhoneSnackbar _shown;

        private Snackbar(Android.Content.Context context, string text, int duration)
        {
            _view = new ViewGroup(context);
            _text = new TextView(context) { Id = SnackbarTextId, Text = text };
            _action = new Android.Widget.Button(context) { Id = SnackbarActionId, Visibility = ViewStates.Gone };
            _view.AddView(_text);
            _view.AddView(_action);
            _duration = duration;
        }

        public Android.Views.View View
        {
            get { return _view; }
        }

        public static Snackbar Make(Android.Views.View view, string text, int duration)
        {
            // Only a null view is refused here. Android also refuses a view with no coordinator
            // layout or frame layout among itself and its parents.
            if (view == null)
            {
                throw new Java.Lang.IllegalArgumentException("No suitable parent found from the given view. Please provide a valid view.");
            }
            return new Snackbar(view.Context, text, duration);
        }

        // A tap on the action runs the handler and closes the snackbar.
        public Snackbar SetAction(string text, Action<Android.Views.View> clickHandler)
        {
            _actionText = text;
            _action.Text = text;
            _action.Visibility = ViewStates.Visible;
            // Each call adds another handler, where Android's click listener replaces the last
            // one. An empty text or a null handler still shows the action here, while Android
            // hides it.
            _action.Click += (sender, args) =>
            {
                clickHandler(_action);
                if (_shown != null)
                {
                    Phone.HideSnackbar(_shown);
                }
            };
            return this;
        }

        public Snackbar SetActionTextColor(Android.Graphics.Color color)
        {
            _action.SetTextColor(color);
            return this;
        }

        public Snackbar SetDuration(int duration)
        {
            _duration = duration;
            return this;
        }

        public void Show()
        {
            _shown = new PhoneSnackbar(_text.Text, _actionText, _action);
            Phone.ShowSnackbar(_shown, Length(_duration));
        }

        // -1 short, 0 long, -2 until dismissed, else milliseconds.
        private static TimeSpan Length(int duration)
        {
            switch (duration)
            {
                case -1:
                    return TimeSpan.FromMilliseconds(1500);
                case 0:
                    return TimeSpan.FromMilliseconds(2750);
                case -2:
                    // An indefinite snackbar closes after a year here, where Android keeps it
                    // until it is dismissed.
                    return TimeSpan.FromDays(365);
                default:
                    return TimeSpan.FromMilliseconds(duration);
            }
        }
    }
}

namespace Android.Support.V7.App
{
    public class AlertDialog : Dialog
    {
        private AlertDialog(Android.Content.Context context) : base(context)
        {
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Android.Content.Context _context;
            private string _title;
            private string _message;
            private Android.Views.View _view;
            private bool _cancelable = true;
            private string[] _items;
            private int _checkedItem = -1;
            private EventHandler<DialogClickEventArgs> _itemClick;
            private string _negativeText;
            private EventHandler<DialogClickEventArgs> _negativeClick;
            private string _positiveText;
            private EventHandler<DialogClickEventArgs> _positiveClick;

            public Builder(Android.Content.Context context)
            {
                _context = context;
            }

            public Builder SetTitle(string title)
            {
                _title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                _message = message;
                return this;
            }

            public Builder SetView(Android.Views.View view)
            {
                _view = view;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                _cancelable = cancelable;
                return this;
            }

            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
            {
                _items = items;
                _checkedItem = checkedItem;
                _itemClick = handler;
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _negativeText = text;
                _negativeClick = handler;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _positiveText = text;
                _positiveClick = handler;
                return this;
            }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(_context)
                {
                    Title = _title,
                    Message = _message,
                    ContentView = _view,
                    Cancelable = _cancelable,
                    Items = _items,
                    CheckedItem = _checkedItem,
                    ItemClick = _itemClick
                };
                if (_negativeText != null)
                {
                    dialog.SetButton(DialogButton.Negative, _negativeText, _negativeClick);
                }
                if (_positiveText != null)
                {
                    dialog.SetButton(DialogButton.Positive, _positiveText, _positiveClick);
                }
                return dialog;
            }
        }
    }
}

namespace Android.Hardware
{
    // Imported by the app for its namespace only.
    internal static class NamespaceAnchor
    {
    }
}

namespace Android.Hardware.Usb
{
    // Imported by the app for its namespace only.
    internal static class NamespaceAnchor
    {
    }
}
