// Stand-in for Java.Text.DateFormat (Mono.Android): formats a Java date with the device's pattern,
// in the device's time zone.
using System.Globalization;

namespace Java.Text
{
    public class DateFormat : Java.Lang.Object
    {
        private readonly string _pattern;

        internal DateFormat(string pattern)
        {
            _pattern = pattern;
        }

        public string Format(Java.Util.Date date)
        {
            return date.Instant.ToLocalTime().ToString(_pattern, CultureInfo.CurrentCulture);
        }
    }
}
