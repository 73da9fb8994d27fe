// Stand-in for Android.Content (Mono.Android): the Context the app runs in (assets, package,
// system services, broadcasts, starting activities, shared preferences kept as Android keeps them,
// in shared_prefs/NAME.xml under Stubs.Phone.DataFolder) and the Intent that carries a request to
// another app; started intents show on Stubs.Phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Android.OS;
using Stubs;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string BluetoothService = "bluetooth";
        public const string InputMethodService = "input_method";

        private static readonly object Gate = new object();
        private static readonly List<Tuple<BroadcastReceiver, IntentFilter, Context>> Receivers = new List<Tuple<BroadcastReceiver, IntentFilter, Context>>();
        private static readonly Dictionary<string, SharedPreferences> Preferences = new Dictionary<string, SharedPreferences>();
        private static readonly Android.Bluetooth.BluetoothManager BluetoothManager = new Android.Bluetooth.BluetoothManager();
        private static readonly Android.Views.InputMethods.InputMethodManager InputMethodManager = new Android.Views.InputMethods.InputMethodManager();

        internal Context()
        {
        }

        public Res.AssetManager Assets
        {
            get { return Res.AssetManager.Instance; }
        }

        public Context ApplicationContext
        {
            get { return Android.App.Application.Context; }
        }

        public PM.PackageManager PackageManager
        {
            get { return PM.PackageManager.Instance; }
        }

        public string PackageName
        {
            get { return AppManifest.Package; }
        }

        // Registered receivers hear matching broadcasts on the main thread.
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Gate)
            {
                Receivers.Add(Tuple.Create(receiver, filter, this));
            }
            // Always null here. Android returns the most recent sticky broadcast that matches the
            // filter, if there is one.
            return null;
        }

        public void StartActivity(Intent intent)
        {
            // Nothing is checked here and the flags are never read. On Android, the call throws
            // ActivityNotFoundException when no app handles the intent. Starting from a context
            // that is not an activity also needs the NewTask flag.
            Phone.StartIntent(intent.Describe());
        }

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case BluetoothService:
                    return BluetoothManager;
                case InputMethodService:
                    return InputMethodManager;
                default:
                    return null;
            }
        }

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            lock (Gate)
            {
                SharedPreferences preferences;
                if (!Preferences.TryGetValue(name, out preferences))
                {
                    preferences = new SharedPreferences(Path.Combine(Phone.DataFolder, "shared_prefs", name + ".xml"));
                    Preferences.Add(name, preferences);
                }
                return preferences;
            }
        }

        internal static void Broadcast(Intent intent)
        {
            List<Tuple<BroadcastReceiver, IntentFilter, Context>> receivers;
            lock (Gate)
            {
                // A receiver matches only when its filter's one action equals the intent's action.
                // Categories, data and types are never compared, unlike Android's filter matching.
                receivers = Receivers.Where(r => r.Item2.Action == intent.Action).ToList();
            }
            foreach (Tuple<BroadcastReceiver, IntentFilter, Context> receiver in receivers)
            {
                MainLooper.Post(() => receiver.Item1.OnReceive(receiver.Item3, intent));
            }
        }
    }

    public class ContextWrapper : Context
    {
        internal ContextWrapper(Context baseContext)
        {
            BaseContext = baseContext;
        }

        public Context BaseContext { get; }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";

        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";

        internal const string ActionChooser = "android.intent.action.CHOOSER";
        internal const string ExtraIntent = "android.intent.extra.INTENT";
        internal const string ExtraTitle = "android.intent.extra.TITLE";

        private readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; }

        internal string Type { get; private set; }

        public Android.Net.Uri Data { get; }

        internal ActivityFlags Flags { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, string[] value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, string value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, Java.Lang.ICharSequence value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, IParcelable value)
        {
            return Put(name, value);
        }

        public Intent PutParcelableArrayListExtra(string name, IList<IParcelable> value)
        {
            return Put(name, value.ToList());
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent(ActionChooser).Put(ExtraIntent, target).Put(ExtraTitle, title);
        }

        // What the phone shows of this intent.
        internal PhoneIntent Describe()
        {
            var extras = new Dictionary<string, string>();
            var attachments = new List<string>();
            PhoneIntent target = null;
            foreach (KeyValuePair<string, object> extra in _extras)
            {
                switch (extra.Value)
                {
                    case Intent intent:
                        target = intent.Describe();
                        break;
                    case Android.Net.Uri uri:
                        extras[extra.Key] = uri.ToString();
                        attachments.Add(uri.FilePath);
                        break;
                    case List<IParcelable> list:
                        extras[extra.Key] = string.Join(", ", list);
                        attachments.AddRange(list.OfType<Android.Net.Uri>().Select(u => u.FilePath));
                        break;
                    case string[] texts:
                        extras[extra.Key] = string.Join(", ", texts);
                        break;
                    default:
                        extras[extra.Key] = Convert.ToString(extra.Value);
                        break;
                }
            }
            return new PhoneIntent(Action, Type, Data?.ToString(), extras, attachments, target);
        }

        private Intent Put(string name, object value)
        {
            _extras[name] = value;
            return this;
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action)
        {
            Action = action;
        }

        internal string Action { get; }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver()
        {
        }

        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public BroadcastReceiverAttribute()
        {
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        ClearTop = 0x4000000,
        NewTask = 0x10000000
    }

    public enum FileCreationMode
    {
        Private = 0
    }

    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();

        string GetString(string key, string defValue);

        bool GetBoolean(string key, bool defValue);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor PutBoolean(string key, bool value);

        ISharedPreferencesEditor Remove(string key);

        bool Commit();
    }

    public class DialogClickEventArgs : EventArgs
    {
        internal DialogClickEventArgs(int which)
        {
            Which = which;
        }

        // The item's index, or the button: -1 positive, -2 negative, -3 neutral.
        public int Which { get; }
    }

    // One preferences file, in Android's format: <map><string name="k">v</string>
    // <boolean name="k" value="true" /></map>.
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private readonly object _gate = new object();
        private readonly string _path;
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        internal SharedPreferences(string path)
        {
            _path = path;
            if (File.Exists(path))
            {
                foreach (XElement element in XDocument.Load(path).Root.Elements())
                {
                    string key = (string)element.Attribute("name");
                    // Only string and boolean entries are read, and any int, long, float or set
                    // entry is dropped. The next commit then rewrites the file without those
                    // entries, where Android keeps them.
                    if (element.Name == "boolean")
                    {
                        _values[key] = (bool)element.Attribute("value");
                    }
                    else if (element.Name == "string")
                    {
                        _values[key] = element.Value;
                    }
                }
            }
        }

        public ISharedPreferencesEditor Edit()
        {
            return new Editor(this);
        }

        public string GetString(string key, string defValue)
        {
            lock (_gate)
            {
                object value;
                return _values.TryGetValue(key, out value) ? (string)value : defValue;
            }
        }

        public bool GetBoolean(string key, bool defValue)
        {
            lock (_gate)
            {
                object value;
                return _values.TryGetValue(key, out value) ? (bool)value : defValue;
            }
        }

        private bool Apply(List<Action<Dictionary<string, object>>> changes)
        {
            lock (_gate)
            {
                foreach (Action<Dictionary<string, object>> change in changes)
                {
                    change(_values);
                }
                var map = new XElement("map", _values.Select(v => v.Value is bool b
                    ? new XElement("boolean", new XAttribute("name", v.Key), new XAttribute("value", b ? "true" : "false"))
                    : new XElement("string", new XAttribute("name", v.Key), v.Value)));
                // Only an IOException turns into false here. Any other failure, such as an
                // UnauthorizedAccessException on a read-only folder, propagates out of Commit,
                // whereas Android's commit returns false.
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_path));
                    var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true };
                    using (XmlWriter writer = XmlWriter.Create(_path, settings))
                    {
                        new XDocument(new XDeclaration("1.0", "utf-8", "yes"), map).Save(writer);
                    }
                    return true;
                }
                catch (IOException)
                {
                    return false;
                }
            }
        }

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences _preferences;
            private readonly List<Action<Dictionary<string, object>>> _changes = new List<Action<Dictionary<string, object>>>();

            internal Editor(SharedPreferences preferences)
            {
                _preferences = preferences;
            }

            // A null string removes the key, as on Android.
            public ISharedPreferencesEditor PutString(string key, string value)
            {
                _changes.Add(values =>
                {
                    if (value == null)
                    {
                        values.Remove(key);
                    }
                    else
                    {
                        values[key] = value;
                    }
                });
                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value)
            {
                _changes.Add(values => values[key] = value);
                return this;
            }

            public ISharedPreferencesEditor Remove(string key)
            {
                _changes.Add(values => values.Remove(key));
                return this;
            }

            public bool Commit()
            {
                bool written = _preferences.Apply(_changes.ToList());
                _changes.Clear();
                return written;
            }
        }
    }
}

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        private PackageManager()
        {
        }

        // Only this app is installed.
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != AppManifest.Package)
            {
                // Android throws PackageManager.NameNotFoundException here, not ArgumentException,
                // so a catch written for that exception will not see this one.
                throw new ArgumentException("Package not installed: " + packageName);
            }
            return new PackageInfo(AppManifest.VersionCode, AppManifest.VersionName);
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        internal PackageInfo(int versionCode, string versionName)
        {
            VersionCode = versionCode;
            VersionName = versionName;
        }

        public int VersionCode { get; }

        public string VersionName { get; }
    }

    [Flags]
    public enum PackageInfoFlags
    {
        MetaData = 0x80
    }

    // The orientations an activity asks for; Unspecified leaves it to the phone.
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }
}

namespace Android.Content.Res
{
    // The app's assets: the files under Assets/ in Stubs.Phone.AppFolder.
    public sealed class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();

        private AssetManager()
        {
        }

        public AssetFileDescriptor OpenFd(string fileName)
        {
            string path = PathOf(fileName);
            return new AssetFileDescriptor(new Java.IO.FileDescriptor(path), new FileInfo(path).Length);
        }

        // The asset's file; a missing asset is an error.
        internal string PathOf(string fileName)
        {
            string path = Path.Combine(Phone.AppFolder, "Assets", fileName);
            if (!File.Exists(path))
            {
                // This is System.IO's FileNotFoundException, whereas Mono.Android throws
                // Java.IO.FileNotFoundException, so a catch clause for the Java type misses it.
                throw new FileNotFoundException(fileName);
            }
            return path;
        }
    }

    public sealed class AssetFileDescriptor : Java.Lang.Object
    {
        internal AssetFileDescriptor(Java.IO.FileDescriptor fileDescriptor, long length)
        {
            FileDescriptor = fileDescriptor;
            Length = length;
        }

        public Java.IO.FileDescriptor FileDescriptor { get; }

        public long StartOffset
        {
            // Always 0 here because each asset is its own file. On Android, the descriptor is the
            // package file and the asset starts at an offset inside it.
            get { return 0; }
        }

        public long Length { get; }
    }
}
