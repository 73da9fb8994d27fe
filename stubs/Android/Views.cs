// Stand-in for Android.Views and Android.Views.InputMethods (Mono.Android): the native view tree
// that renderers build (ids, children, visibility, focus, clicks), the activity's window with its
// decor and content views and its flags (KeepScreenOn shows on Stubs.Phone), and the soft keyboard,
// which shows while a text field has focus. There is no drawing and no layout pass. As on Android,
// views are touched on the main thread: PerformClick and RequestFocus are how a touch arrives.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Stubs;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        private static View _focused;
        private EventHandler _click;

        internal View(Context context)
        {
            Context = context;
        }

        public event EventHandler Click
        {
            add { _click += value; }
            remove { _click -= value; }
        }

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        internal static View Focused
        {
            get { return _focused; }
        }

        internal Context Context { get; }

        internal int Id { get; set; }

        internal ViewGroup Parent { get; set; }

        internal bool HasClickHandlers
        {
            get { return _click != null; }
        }

        public ViewStates Visibility { get; set; }

        public bool IsFocused
        {
            get { return _focused == this; }
        }

        // The one window's token.
        public IBinder WindowToken
        {
            get { return WindowBinder.Instance; }
        }

        public bool VerticalScrollBarEnabled { get; set; } = true;

        public StatusBarVisibility SystemUiVisibility { get; internal set; }

        internal bool IsScrollContainer { get; private set; }

        // The window's root: clearing focus there clears it wherever it is.
        internal bool IsDecor { get; set; }

        // A tap: runs the click handlers; false when there are none.
        public bool PerformClick()
        {
            EventHandler click = _click;
            if (click == null)
            {
                return false;
            }
            click(this, EventArgs.Empty);
            return true;
        }

        public bool RequestFocus()
        {
            View previous = _focused;
            if (previous == this)
            {
                return true;
            }
            _focused = this;
            previous?.FocusChange?.Invoke(previous, new FocusChangeEventArgs(false));
            InputMethods.InputMethodManager.KeyboardShown = this is Widget.EditText;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            return true;
        }

        public void ClearFocus()
        {
            View focused = _focused;
            if (focused == null || !(focused == this || IsDecor || Descendants().Contains(focused)))
            {
                return;
            }
            _focused = null;
            focused.FocusChange?.Invoke(focused, new FocusChangeEventArgs(false));
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)Descendants().FirstOrDefault(v => v.Id == id);
        }

        // Nothing is measured or drawn, so a new layout changes nothing.
        public void RequestLayout()
        {
        }

        public void SetScrollContainer(bool isScrollContainer)
        {
            IsScrollContainer = isScrollContainer;
        }

        // This view and all views inside it, depth first.
        internal IEnumerable<View> Descendants()
        {
            yield return this;
            if (this is ViewGroup group)
            {
                foreach (View child in group.Children)
                {
                    foreach (View view in child.Descendants())
                    {
                        yield return view;
                    }
                }
            }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            internal FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            internal bool HasFocus { get; }
        }

        private sealed class WindowBinder : Java.Lang.Object, IBinder
        {
            internal static readonly WindowBinder Instance = new WindowBinder();
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        internal ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount
        {
            get { return _children.Count; }
        }

        internal IReadOnlyList<View> Children
        {
            get { return _children; }
        }

        public View GetChildAt(int index)
        {
            return index >= 0 && index < _children.Count ? _children[index] : null;
        }

        public void AddView(View child)
        {
            child.Parent = this;
            _children.Add(child);
        }

        protected virtual void OnLayout(bool changed, int l, int t, int r, int b)
        {
        }
    }

    public enum ViewStates
    {
        Visible = 0,
        Gone = 8
    }

    [Flags]
    public enum StatusBarVisibility
    {
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80
    }

    public class Window : Java.Lang.Object
    {
        internal Window(Context context)
        {
            var decor = new ViewGroup(context) { IsDecor = true };
            decor.AddView(new ViewGroup(context) { Id = Android.Resource.Id.Content });
            DecorView = decor;
        }

        // The root view; the content view (Android.Resource.Id.Content) is inside it.
        public View DecorView { get; }

        internal WindowManagerFlags Flags { get; private set; }

        public void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
            Phone.SetKeepScreenOn(Flags.HasFlag(WindowManagerFlags.KeepScreenOn));
        }

        public void ClearFlags(WindowManagerFlags flags)
        {
            Flags &= ~flags;
            Phone.SetKeepScreenOn(Flags.HasFlag(WindowManagerFlags.KeepScreenOn));
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        private LayoutInflater()
        {
        }
    }
}

namespace Android.Views.InputMethods
{
    public sealed class InputMethodManager : Java.Lang.Object
    {
        internal InputMethodManager()
        {
        }

        // The soft keyboard is up: a text field took focus and nothing hid it since.
        internal static bool KeyboardShown { get; set; }

        // True when the keyboard was up and is now hidden.
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            if (windowToken == null || !KeyboardShown)
            {
                return false;
            }
            KeyboardShown = false;
            return true;
        }
    }

    [Flags]
    public enum HideSoftInputFlags
    {
    }

    public enum ImeAction
    {
        Done = 6
    }
}
