// Stand-in for Android.Net.Uri (Mono.Android): a file:// or content:// address of a file the app
// hands to another app; it keeps the file's path so the phone can show what is handed over.
namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        private readonly string _text;

        internal Uri(string text, string filePath)
        {
            _text = text;
            FilePath = filePath;
        }

        internal string FilePath { get; }

        public string Path
        {
            get { return FilePath; }
        }

        public static Uri FromFile(Java.IO.File file)
        {
            string path = System.IO.Path.GetFullPath(file.Path);
            return new Uri("file://" + path, path);
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
