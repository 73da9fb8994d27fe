// Stand-in for Android.Graphics (Mono.Android): a typeface loaded from a font file (the file must
// exist) and a colour as Android keeps it (one ARGB int).
using System.IO;

namespace Android.Graphics
{
    public class Typeface : Java.Lang.Object
    {
        private static readonly Typeface DefaultTypeface = new Typeface(null);

        private Typeface(string path)
        {
            Path = path;
        }

        public static Typeface Default
        {
            get { return DefaultTypeface; }
        }

        // The font file, or null for the system font.
        internal string Path { get; }

        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path)
        {
            return new Typeface(mgr.PathOf(path));
        }

        public static Typeface CreateFromFile(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Font file not found", path);
            }
            return new Typeface(path);
        }
    }

    public struct Color
    {
        internal Color(int argb)
        {
            Argb = argb;
        }

        internal int Argb { get; }
    }
}
