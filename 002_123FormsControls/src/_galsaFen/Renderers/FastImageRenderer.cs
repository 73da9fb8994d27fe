/*
 * Android image renderer for FastImage that loads ImageUrl through an ImageLoader from
 * ImageLoaderCache rather than through the Image source. A loader is fetched when a new element
 * attaches, and the URL is shown then and again each time the ImageUrl property changes.
 * SetImageUrl can also be called directly.
 */
using System.ComponentModel;
using _123FormsControls.iOS.Views;
using Android.Content.Res;
using MonoDroidToolkit.ImageLoader;
using TwinTechs.Droid.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(FastImage), typeof(_galsaFen.Renderers.FastImageRenderer))]

namespace _galsaFen.Renderers
{
    public class FastImageRenderer : ImageRenderer
    {
        #region Fields

        private ImageLoader _imageLoader;
        #endregion

        #region Overrides

        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);


            if (e.NewElement != null)
            {
                // With as, an element of another type gives null, so element?.ImageUrl passes
                // null, which SetImageUrl ignores.
                var element = e.NewElement as FastImage;
                _imageLoader = ImageLoaderCache.GetImageLoader(this);
                SetImageUrl(element?.ImageUrl);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == "ImageUrl")
            {
                var element = Element as FastImage;
                SetImageUrl(element?.ImageUrl);
            }
        }
        #endregion

        #region Methods

        public void SetImageUrl(string imageUrl)
        {
            // Without a native view there is nothing to draw into yet.
            if (Control == null)
                return;

            // A null URL leaves whatever image is already shown.
            if (imageUrl != null)
            {
                _imageLoader.DisplayImage(imageUrl, Control, -1);
            }
        }
        #endregion
    }
}
