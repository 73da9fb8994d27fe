// Stand-in for what a person sees and touches on the phone outside the Forms pages: an open dialog,
// the HUD overlay, a toast, the snackbar and a started intent, as Stubs.Phone lists them. The
// touch methods run on the main thread and do what the same touch does on a phone.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Widget;

namespace Stubs
{
    public sealed class PhoneDialog
    {
        private readonly Dialog _dialog;

        internal PhoneDialog(Dialog dialog)
        {
            _dialog = dialog;
        }

        public string Title
        {
            get { return _dialog.Title; }
        }

        public string Message
        {
            get { return _dialog.Message; }
        }

        // The dialog's own view (null when it has none).
        public Android.Views.View Content
        {
            get { return _dialog.ContentView; }
        }

        // The text fields inside the content view, in layout order.
        public IReadOnlyList<EditText> Inputs
        {
            get { return _dialog.ContentView == null ? new List<EditText>() : _dialog.ContentView.Descendants().OfType<EditText>().ToList(); }
        }

        // The single-choice items (empty when the dialog has none) and the checked one (-1: none).
        public IReadOnlyList<string> Items
        {
            get { return _dialog.Items ?? new string[0]; }
        }

        public int CheckedItem
        {
            get { return _dialog.CheckedItem; }
        }

        // Button texts as the phone shows them from left to right: neutral, negative, positive.
        public IReadOnlyList<string> Buttons
        {
            get { return _dialog.Buttons.Select(b => b.Text).ToList(); }
        }

        public bool Cancelable
        {
            get { return _dialog.Cancelable; }
        }

        public bool IsOpen
        {
            get { return _dialog.IsShowing; }
        }

        // Taps the button with this text (ignoring case).
        public void Press(string button)
        {
            MainLooper.Send(() => _dialog.PressButton(button));
        }

        // Taps the item at this index.
        public void Choose(int item)
        {
            MainLooper.Send(() => _dialog.ChooseItem(item));
        }

        // Types the text into the input at this index, replacing what it held.
        public void Type(int input, string text)
        {
            MainLooper.Send(() => Inputs[input].Text = text);
        }

        // The back key or a tap outside the dialog.
        public void Cancel()
        {
            MainLooper.Send(() => _dialog.Cancel());
        }

        public override string ToString()
        {
            string text = Title ?? string.Empty;
            if (!string.IsNullOrEmpty(Message))
            {
                text += ": " + Message;
            }
            for (int i = 0; i < Items.Count; i++)
            {
                text += " (" + i + (i == CheckedItem ? "*" : string.Empty) + ") " + Items[i];
            }
            foreach (EditText input in Inputs)
            {
                text += " <" + input.Text + ">";
            }
            foreach (string button in Buttons)
            {
                text += " [" + button + "]";
            }
            return text;
        }
    }

    public sealed class PhoneOverlay
    {
        private readonly Action _tap;

        internal PhoneOverlay(string text, int progress, bool success, Action tap)
        {
            Text = text;
            Progress = progress;
            IsSuccess = success;
            _tap = tap;
        }

        public string Text { get; }

        // Percent done, or -1 for a spinner.
        public int Progress { get; }

        // A success mark instead of a spinner or progress.
        public bool IsSuccess { get; }

        public bool CanTap
        {
            get { return _tap != null; }
        }

        public void Tap()
        {
            if (_tap != null)
            {
                MainLooper.Send(_tap);
            }
        }

        public override string ToString()
        {
            string text = Text ?? string.Empty;
            if (IsSuccess)
            {
                text = "(ok) " + text;
            }
            else if (Progress >= 0)
            {
                text += " " + Progress + "%";
            }
            else
            {
                text += " ...";
            }
            return text;
        }
    }

    public sealed class PhoneToast
    {
        internal PhoneToast(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public override string ToString()
        {
            return Text;
        }
    }

    public sealed class PhoneSnackbar
    {
        private readonly Android.Views.View _actionView;

        internal PhoneSnackbar(string text, string action, Android.Views.View actionView)
        {
            Text = text;
            Action = action;
            _actionView = actionView;
        }

        public string Text { get; }

        // The action's text, or null when the snackbar has none.
        public string Action { get; }

        // Taps the action.
        public void TapAction()
        {
            if (Action != null)
            {
                MainLooper.Send(() => _actionView.PerformClick());
            }
        }

        public override string ToString()
        {
            return Action == null ? Text : Text + " [" + Action + "]";
        }
    }

    public sealed class PhoneIntent
    {
        internal PhoneIntent(string action, string type, string data, IReadOnlyDictionary<string, string> extras, IReadOnlyList<string> attachments, PhoneIntent target)
        {
            Action = action;
            Type = type;
            Data = data;
            Extras = extras;
            Attachments = attachments;
            Target = target;
        }

        public string Action { get; }

        // The MIME type, or null.
        public string Type { get; }

        // The data URI, or null.
        public string Data { get; }

        // Each extra as text; a list extra is joined with ", ".
        public IReadOnlyDictionary<string, string> Extras { get; }

        // The files the intent hands over (its stream extras), as paths.
        public IReadOnlyList<string> Attachments { get; }

        // For a chooser: the intent the user is to choose an app for.
        public PhoneIntent Target { get; }

        public override string ToString()
        {
            string text = Action;
            if (Type != null)
            {
                text += " type=" + Type;
            }
            if (Data != null)
            {
                text += " data=" + Data;
            }
            foreach (KeyValuePair<string, string> extra in Extras)
            {
                text += " " + extra.Key + "=" + extra.Value.Replace("\n", "\\n");
            }
            foreach (string file in Attachments)
            {
                text += " file=" + file;
            }
            if (Target != null)
            {
                text += " {" + Target + "}";
            }
            return text;
        }
    }
}
