// Stand-in for the phone itself, outside any one Android API: the app's folders, and what the phone
// shows besides the Forms pages (dialogs, the HUD overlay, toasts, the snackbar), the intents the
// app starts, the sounds it plays, the screen-on flag and which way the screen is turned. Every
// change raises Changed and is written as one line to Console.Out. Launch/Pause run the activity
// lifecycle as Android does.
// The touch methods on PhoneDialog, PhoneOverlay and PhoneSnackbar run on the main thread, as a
// touch does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;

namespace Stubs
{
    public static class Phone
    {
        private static readonly object Gate = new object();
        private static readonly List<PhoneDialog> OpenDialogs = new List<PhoneDialog>();
        private static readonly List<PhoneToast> VisibleToasts = new List<PhoneToast>();
        private static readonly List<PhoneIntent> StartedIntents = new List<PhoneIntent>();
        private static readonly List<string> PlayedSounds = new List<string>();
        private static readonly HashSet<Timer> PendingTimers = new HashSet<Timer>();
        private static string _dataFolder;

        // Raised with the line written to Console.Out, on the thread that made the change (mostly
        // the main thread).
        public static event Action<string> Changed;

        // The app's private data folder: $APP_DATA_DIR, or ~/.melnotia; created on first use.
        public static string DataFolder
        {
            get
            {
                lock (Gate)
                {
                    if (_dataFolder == null)
                    {
                        string folder = Environment.GetEnvironmentVariable("APP_DATA_DIR");
                        if (string.IsNullOrEmpty(folder))
                        {
                            string home = Environment.GetEnvironmentVariable("HOME");
                            if (string.IsNullOrEmpty(home))
                            {
                                home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                            }
                            folder = Path.Combine(home, ".melnotia");
                        }
                        Directory.CreateDirectory(folder);
                        _dataFolder = folder;
                    }
                    return _dataFolder;
                }
            }
        }

        // Where the installed app's files are: AndroidManifest.xml, Resources/drawable/, Assets/.
        public static string AppFolder
        {
            get { return AppContext.BaseDirectory; }
        }

        // The activity in front, set by Launch.
        public static Activity Activity { get; private set; }

        public static IReadOnlyList<PhoneDialog> Dialogs
        {
            get { lock (Gate) { return OpenDialogs.ToList(); } }
        }

        public static PhoneOverlay Overlay { get; private set; }

        public static IReadOnlyList<PhoneToast> Toasts
        {
            get { lock (Gate) { return VisibleToasts.ToList(); } }
        }

        public static PhoneSnackbar Snackbar { get; private set; }

        public static IReadOnlyList<PhoneIntent> Intents
        {
            get { lock (Gate) { return StartedIntents.ToList(); } }
        }

        public static IReadOnlyList<string> Sounds
        {
            get { lock (Gate) { return PlayedSounds.ToList(); } }
        }

        public static bool KeepScreenOn { get; private set; }

        public static bool Landscape { get; private set; }

        // Starts the app's launcher activity: creates it and runs OnCreate and OnResume on the main
        // thread. A file given is handed to it as a VIEW intent, as when the user opens the file
        // with the app.
        public static TActivity Launch<TActivity>(string file = null) where TActivity : Activity, new()
        {
            // The app's personal folder (Documents) is in its data folder, as Android gives it; the
            // unit of Unit/unit.txt is next to the phone.
            Environment.SetEnvironmentVariable("HOME", DataFolder);
            Directory.CreateDirectory(Path.Combine(DataFolder, "Documents"));
            _ = UnitPeripheral.InRange;
            return MainLooper.Send(() =>
            {
                var activity = new TActivity();
                activity.Intent = file == null ? null : ViewIntent(activity, file);
                Activity = activity;
                Report("[activity] " + typeof(TActivity).Name + " started");
                activity.PerformCreate(null);
                activity.PerformResume();
                return activity;
            });
        }

        // The user opens a file with the app while it runs: the activity gets it as a new intent.
        public static void Open(string file)
        {
            MainLooper.Send(() =>
            {
                Intent intent = ViewIntent(Activity, file);
                if (intent != null)
                {
                    Activity.Intent = intent;
                    Activity.PerformNewIntent(intent);
                }
            });
        }

        // A VIEW intent for the file, or null when the activity takes none.
        private static Intent ViewIntent(Activity activity, string file)
        {
            bool takesView = activity.GetType().GetCustomAttributes(typeof(IntentFilterAttribute), true)
                .Cast<IntentFilterAttribute>().Any(f => f.Actions.Contains(Intent.ActionView));
            if (!takesView)
            {
                Report("[intent] the app opens no files");
                return null;
            }
            return new Intent(Intent.ActionView, Android.Net.Uri.FromFile(new Java.IO.File(file)));
        }

        // The user leaves the app (home key): OnPause.
        public static void Pause()
        {
            MainLooper.Send(() =>
            {
                Report("[activity] paused");
                Activity?.PerformPause();
            });
        }

        internal static void Report(string line)
        {
            Console.Out.WriteLine(line);
            Changed?.Invoke(line);
        }

        internal static void OpenDialog(PhoneDialog dialog)
        {
            lock (Gate)
            {
                OpenDialogs.Add(dialog);
            }
            Report("[dialog] " + dialog);
        }

        internal static void CloseDialog(PhoneDialog dialog)
        {
            lock (Gate)
            {
                OpenDialogs.Remove(dialog);
            }
            Report("[dialog closed] " + dialog.Title);
        }

        internal static void ShowOverlay(PhoneOverlay overlay, TimeSpan? timeout)
        {
            Overlay = overlay;
            Report("[overlay] " + overlay);
            if (timeout.HasValue)
            {
                After(timeout.Value, () => HideOverlay(overlay));
            }
        }

        // Hides the given overlay, or whichever is shown when null.
        internal static void HideOverlay(PhoneOverlay overlay)
        {
            PhoneOverlay current = Overlay;
            if (current == null || (overlay != null && overlay != current))
            {
                return;
            }
            Overlay = null;
            Report("[overlay hidden]");
        }

        internal static void ShowToast(PhoneToast toast, TimeSpan duration)
        {
            lock (Gate)
            {
                VisibleToasts.Add(toast);
            }
            Report("[toast] " + toast.Text);
            After(duration, () =>
            {
                lock (Gate)
                {
                    VisibleToasts.Remove(toast);
                }
                Report("[toast gone] " + toast.Text);
            });
        }

        internal static void ShowSnackbar(PhoneSnackbar snackbar, TimeSpan duration)
        {
            Snackbar = snackbar;
            Report("[snackbar] " + snackbar);
            After(duration, () => HideSnackbar(snackbar));
        }

        internal static void HideSnackbar(PhoneSnackbar snackbar)
        {
            if (Snackbar != snackbar)
            {
                return;
            }
            Snackbar = null;
            Report("[snackbar hidden]");
        }

        internal static void StartIntent(PhoneIntent intent)
        {
            lock (Gate)
            {
                StartedIntents.Add(intent);
            }
            Report("[intent] " + intent);
        }

        internal static void PlaySound(string name)
        {
            lock (Gate)
            {
                PlayedSounds.Add(name);
            }
            Report("[sound] " + name);
        }

        internal static void SetKeepScreenOn(bool on)
        {
            if (KeepScreenOn == on)
            {
                return;
            }
            KeepScreenOn = on;
            Report(on ? "[screen] kept on" : "[screen] may lock");
        }

        // Turns the screen; false when it is turned so already.
        internal static bool Turn(bool landscape)
        {
            if (Landscape == landscape)
            {
                return false;
            }
            Landscape = landscape;
            Report(landscape ? "[screen] turned to landscape" : "[screen] turned to portrait");
            return true;
        }

        // Runs the action on the main thread once the time is up.
        internal static void After(TimeSpan delay, Action action)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                lock (Gate)
                {
                    PendingTimers.Remove(timer);
                }
                timer.Dispose();
                MainLooper.Post(action);
            });
            lock (Gate)
            {
                PendingTimers.Add(timer);
            }
            timer.Change(delay, Timeout.InfiniteTimeSpan);
        }
    }
}
