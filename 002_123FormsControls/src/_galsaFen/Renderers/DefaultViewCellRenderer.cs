/*
 * Registers DefaultViewCellRenderer as the Android renderer for DefaultViewCell, so such cells are
 * built by FastCellRenderer.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using MonoDroidToolkit.ImageLoader;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;
using ListView = Android.Widget.ListView;

[assembly: ExportRenderer(typeof(_123FormsControls.Views.DefaultViewCell), typeof(_galsaFen.Renderers.DefaultViewCellRenderer))]

namespace _galsaFen.Renderers
{
    public class DefaultViewCellRenderer : FastCellRenderer
    {
        #region Static Fields

        private static ImageLoader _imageLoader;

        #endregion

        #region Protected Methods

        /// <summary>
        /// Passes every argument straight to the base renderer, including a recycled convertView,
        /// and returns its view unchanged.
        /// </summary>
        protected override AView GetCellCore(Xamarin.Forms.Cell item, AView convertView, ViewGroup parent, Context context)
        {
            return base.GetCellCore(item, convertView, parent, context);
        }

        #endregion
    }
}
