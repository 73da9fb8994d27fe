// Stand-in for Android.Util.Log (Mono.Android): logcat lines ("I/tag: message") go to
// System.Diagnostics.Trace.
using System.Diagnostics;
using System.Globalization;

namespace Android.Util
{
    public static class Log
    {
        public static int Info(string tag, string msg)
        {
            return Write("I", tag, msg);
        }

        public static int Warn(string tag, string format, params object[] args)
        {
            return Write("W", tag, string.Format(CultureInfo.InvariantCulture, format, args));
        }

        private static int Write(string priority, string tag, string msg)
        {
            string line = priority + "/" + tag + ": " + msg;
            Trace.WriteLine(line);
            // Android returns bytes written; this returns the line's character count.
            return line.Length;
        }
    }
}
