/*
 * Registers an Android renderer for CurveFileListView that turns off the native list's vertical
 * scroll bar and its scroll-container flag once the base setup has run.
 */
[assembly: Xamarin.Forms.ExportRenderer(typeof(_melnoTia.CurveFileListView), typeof(_melnoTia.Renderers.CurveFileListViewRenderer))]

namespace _melnoTia.Renderers
{
    using Android.Content;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;

    public class CurveFileListViewRenderer : ListViewRenderer
    {
        public CurveFileListViewRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);
            // Must follow base.OnElementChanged, which sets up the native Control this line
            // changes.
            Control.VerticalScrollBarEnabled = false;
            Control.SetScrollContainer(false);
        }
    }
}
