// Stand-in for Android.Text and Android.Text.Format (Mono.Android): HTML turned into styled text
// (here: its plain text), the input-type flags, the length filter of a text field, the text-changed
// arguments, and the device's date and time formats (the current culture's short patterns).
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;

namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public static class Html
    {
        public static ISpanned FromHtml(string source)
        {
            string text = Regex.Replace(source ?? string.Empty, @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", string.Empty);
            return new Spanned(WebUtility.HtmlDecode(text));
        }

        private sealed class Spanned : Java.Lang.Object, ISpanned
        {
            private readonly string _text;

            internal Spanned(string text)
            {
                _text = text;
            }

            public override string ToString()
            {
                return _text;
            }
        }
    }

    [System.Flags]
    public enum InputTypes
    {
        ClassText = 0x1,
        ClassNumber = 0x2,
        TextVariationPassword = 0x80,
        NumberFlagSigned = 0x1000,
        NumberFlagDecimal = 0x2000
    }

    public interface IInputFilter
    {
    }

    // Keeps a field's text to at most Max characters (TextView applies it).
    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max)
        {
            Max = max;
        }

        internal int Max { get; }
    }

    public class TextChangedEventArgs : System.EventArgs
    {
        internal TextChangedEventArgs(string text)
        {
            Text = new CharSequence(text);
        }

        // The whole text after the change.
        public IEnumerable<char> Text { get; }

        private sealed class CharSequence : IEnumerable<char>
        {
            private readonly string _text;

            internal CharSequence(string text)
            {
                _text = text ?? string.Empty;
            }

            public IEnumerator<char> GetEnumerator()
            {
                return _text.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public override string ToString()
            {
                return _text;
            }
        }
    }
}

namespace Android.Text.Format
{
    public static class DateFormat
    {
        public static Java.Text.DateFormat GetDateFormat(Android.Content.Context context)
        {
            return new Java.Text.DateFormat(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
        }

        public static Java.Text.DateFormat GetTimeFormat(Android.Content.Context context)
        {
            return new Java.Text.DateFormat(CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern);
        }
    }
}
