// Stand-in for Android.OS (Mono.Android): the device's build facts (model and manufacturer from
// APP_DEVICE_MODEL / APP_DEVICE_MANUFACTURER, else this machine's name and "unknown"; Android 9,
// API 28), Bundle, and the binder and parcelable interfaces.
using System;
using System.Collections.Generic;

namespace Android.OS
{
    public static class Build
    {
        public static string Model
        {
            get { return FromEnvironment("APP_DEVICE_MODEL", Environment.MachineName); }
        }

        public static string Manufacturer
        {
            get { return FromEnvironment("APP_DEVICE_MANUFACTURER", "unknown"); }
        }

        private static string FromEnvironment(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        public static class VERSION
        {
            internal const string Release = "9";

            public static BuildVersionCodes SdkInt
            {
                get { return (BuildVersionCodes)28; }
            }
        }
    }

    /// <summary>
    /// Unlike Mono.Android, only three levels are named; 28 has none here.
    /// </summary>
    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        N = 24
    }

    public sealed class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        internal Bundle()
        {
        }

        /// <summary>
        /// Nothing fills _values, so every key gives null.
        /// </summary>
        public IList<string> GetStringArrayList(string key)
        {
            object value;
            return _values.TryGetValue(key, out value) ? value as IList<string> : null;
        }
    }

    public interface IBinder
    {
    }

    public interface IParcelable
    {
    }
}
