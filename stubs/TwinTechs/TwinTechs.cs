// Stand-in for TwinTechsFormsLib.Droid: the image loader cache and MonoDroidToolkit's image loader
// (an image view shows the address it is given; nothing is downloaded), and FastCellRenderer, a
// view cell renderer. FastCellRenderer is declared in Xamarin.Forms.Platform.Android because the
// app's renderer that derives from it does not import TwinTechs.Droid.Controls.
using System.Runtime.CompilerServices;

namespace TwinTechs.Droid.Controls
{
    public static class ImageLoaderCache
    {
        private static readonly ConditionalWeakTable<Android.Content.Context, MonoDroidToolkit.ImageLoader.ImageLoader> Loaders =
            new ConditionalWeakTable<Android.Content.Context, MonoDroidToolkit.ImageLoader.ImageLoader>();

        // One loader per activity.
        public static MonoDroidToolkit.ImageLoader.ImageLoader GetImageLoader(Xamarin.Forms.Platform.Android.ImageRenderer imageRenderer)
        {
            return Loaders.GetValue(Xamarin.Forms.Forms.Context, _ => new MonoDroidToolkit.ImageLoader.ImageLoader());
        }
    }
}

namespace MonoDroidToolkit.ImageLoader
{
    public class ImageLoader
    {
        internal ImageLoader()
        {
        }

        public void DisplayImage(string url, Android.Widget.ImageView imageView, int defaultResourceId)
        {
            imageView.Image = url;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FastCellRenderer : ViewCellRenderer
    {
        public FastCellRenderer()
        {
        }
    }
}
