// Stand-in for Android.App (Mono.Android): the application context and main-thread
// SynchronizationContext, the Activity with its window and the lifecycle calls Stubs.Phone makes,
// activity results (the system's "turn on Bluetooth" request is answered by the user through a
// dialog), the orientation it asks for (the screen turns to it), the intent an activity was
// started or handed with, the Activity and IntentFilter attributes that declare it, and dialogs,
// which show on Stubs.Phone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Android.Views;
using Stubs;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        private static readonly Lazy<Application> Instance = new Lazy<Application>(() => new Application());

        private Application() : base(null)
        {
        }

        public static Context Context
        {
            get { return Instance.Value; }
        }

        public static SynchronizationContext SynchronizationContext
        {
            get { return MainLooper.SynchronizationContext; }
        }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    public class Activity : ContextWrapper
    {
        public Activity() : base(Application.Context)
        {
            Window = new Window(this);
        }

        public Window Window { get; }

        // The intent that started the activity, or the last one handed to it.
        public Intent Intent { get; set; }

        public bool IsFinishing { get; internal set; }

        // The screen turns to the orientation asked for; the phone is held upright, so
        // Unspecified shows portrait.
        public Android.Content.PM.ScreenOrientation RequestedOrientation
        {
            get { return _requestedOrientation; }
            set
            {
                _requestedOrientation = value;
                if (Phone.Turn(value == Android.Content.PM.ScreenOrientation.Landscape))
                {
                    OnScreenTurned();
                }
            }
        }

        private Android.Content.PM.ScreenOrientation _requestedOrientation = Android.Content.PM.ScreenOrientation.Unspecified;

        // The screen has turned: its width and height swapped.
        internal virtual void OnScreenTurned()
        {
        }

        public View CurrentFocus
        {
            get { return View.Focused; }
        }

        public View FindViewById(int id)
        {
            return Window.DecorView.FindViewById<View>(id);
        }

        // The system's Bluetooth request asks the user; any other request shows as a started intent.
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Phone.StartIntent(intent.Describe());
            if (intent.Action != BluetoothAdapter.ActionRequestEnable)
            {
                return;
            }
            if (BluetoothAdapter.DefaultAdapter.IsEnabled)
            {
                MainLooper.Post(() => OnActivityResult(requestCode, Result.Ok, null));
                return;
            }
            var dialog = new Dialog(this) { Title = "An app wants to turn on Bluetooth" };
            dialog.SetButton(DialogButton.Negative, "Deny", (s, e) => OnActivityResult(requestCode, Result.Canceled, null));
            dialog.SetButton(DialogButton.Positive, "Allow", (s, e) =>
            {
                BluetoothAdapter.DefaultAdapter.Enable();
                OnActivityResult(requestCode, Result.Ok, null);
            });
            dialog.CancelEvent += (s, e) => OnActivityResult(requestCode, Result.Canceled, null);
            dialog.Show();
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        internal void PerformNewIntent(Intent intent)
        {
            OnNewIntent(intent);
        }

        internal void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        internal void PerformResume()
        {
            OnResume();
        }

        internal void PerformPause()
        {
            OnPause();
        }
    }

    public class Dialog : Java.Lang.Object
    {
        private readonly List<DialogButton> _buttons = new List<DialogButton>();
        private PhoneDialog _shown;

        internal Dialog(Context context)
        {
            Context = context;
        }

        public event EventHandler CancelEvent;

        internal Context Context { get; }

        internal string Title { get; set; }

        internal string Message { get; set; }

        internal View ContentView { get; set; }

        internal string[] Items { get; set; }

        internal int CheckedItem { get; set; } = -1;

        internal EventHandler<DialogClickEventArgs> ItemClick { get; set; }

        internal bool Cancelable { get; set; } = true;

        internal bool IsShowing
        {
            get { return _shown != null; }
        }

        // Left to right: neutral, negative, positive.
        internal IReadOnlyList<DialogButton> Buttons
        {
            get { return _buttons.OrderBy(b => b.Which).ToList(); }
        }

        public void Show()
        {
            if (_shown != null)
            {
                return;
            }
            _shown = new PhoneDialog(this);
            Phone.OpenDialog(_shown);
        }

        public void Dismiss()
        {
            PhoneDialog shown = _shown;
            if (shown == null)
            {
                return;
            }
            _shown = null;
            Phone.CloseDialog(shown);
        }

        internal void SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
        {
            _buttons.RemoveAll(b => b.Which == which);
            _buttons.Add(new DialogButton(which, text, handler));
        }

        // A tap on a button runs its handler, then the dialog closes.
        internal void PressButton(string text)
        {
            DialogButton button = _buttons.FirstOrDefault(b => string.Equals(b.Text, text, StringComparison.OrdinalIgnoreCase));
            if (button == null || !IsShowing)
            {
                throw new ArgumentException("The dialog has no button " + text);
            }
            button.Handler?.Invoke(this, new DialogClickEventArgs(button.Which));
            Dismiss();
        }

        internal void ChooseItem(int index)
        {
            if (Items == null || index < 0 || index >= Items.Length || !IsShowing)
            {
                throw new ArgumentOutOfRangeException(nameof(index), "The dialog has no item " + index);
            }
            CheckedItem = index;
            ItemClick?.Invoke(this, new DialogClickEventArgs(index));
        }

        // The back key or a tap outside: a cancelable dialog hears of it and closes.
        internal void Cancel()
        {
            if (!IsShowing || !Cancelable)
            {
                return;
            }
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }
    }

    internal sealed class DialogButton
    {
        internal const int Positive = -1;
        internal const int Negative = -2;

        internal DialogButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
        {
            Which = which;
            Text = text;
            Handler = handler;
        }

        internal int Which { get; }

        internal string Text { get; }

        internal EventHandler<DialogClickEventArgs> Handler { get; }
    }

    public class DialogFragment : Java.Lang.Object
    {
        public DialogFragment()
        {
        }

        public Bundle Arguments { get; set; }

        // The activity the fragment is shown in; null until shown.
        public Activity Activity { get; internal set; }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new Dialog(Activity);
        }
    }

    // Declares the activity; MainLauncher makes it the one the launcher starts.
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
    }

    // The intents the activity takes: the phone hands it a file only for a VIEW filter.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }

        public string[] Categories { get; set; }

        public string DataMimeType { get; set; }
    }
}
