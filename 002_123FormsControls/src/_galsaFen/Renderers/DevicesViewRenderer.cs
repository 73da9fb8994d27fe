/*
 * Android renderer for DevicesView, which is a TableView, that hides the separators between rows
 * by setting the native list's divider height to zero.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(_123FormsControls.Views.DevicesView), typeof(_galsaFen.Renderers.DevicesViewRenderer))]

namespace _galsaFen.Renderers
{
    public class DevicesViewRenderer : TableViewRenderer
    {
        public DevicesViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TableView> e)
        {
            base.OnElementChanged(e);

            // Control is null when no native list exists, so nothing is changed then.
            if (Control == null)
                return;

            Control.DividerHeight = 0;
        }
    }
}
