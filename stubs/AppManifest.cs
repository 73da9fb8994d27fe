// Stand-in for what Android reads from the installed app's AndroidManifest.xml (in
// Stubs.Phone.AppFolder): the package name, versionCode and versionName. A missing manifest is an
// error, as a missing file is on a phone.
using System.IO;
using System.Xml.Linq;

namespace Stubs
{
    internal static class AppManifest
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        private static XElement _manifest;

        internal static string Package
        {
            get { return (string)Root.Attribute("package"); }
        }

        internal static int VersionCode
        {
            get { return (int?)Root.Attribute(AndroidNs + "versionCode") ?? 0; }
        }

        internal static string VersionName
        {
            get { return (string)Root.Attribute(AndroidNs + "versionName"); }
        }

        private static XElement Root
        {
            get
            {
                if (_manifest == null)
                {
                    string path = Path.Combine(Phone.AppFolder, "AndroidManifest.xml");
                    if (!File.Exists(path))
                    {
                        throw new FileNotFoundException("The app's manifest is missing", path);
                    }
                    _manifest = XDocument.Load(path).Root;
                }
                return _manifest;
            }
        }
    }
}
