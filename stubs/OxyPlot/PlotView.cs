// Stand-in for OxyPlot.Xamarin.Forms: PlotView is a Forms view holding the plot model it shows.
namespace OxyPlot.Xamarin.Forms
{
    public class PlotView : global::Xamarin.Forms.View
    {
        internal static readonly global::Xamarin.Forms.BindableProperty ModelProperty =
            global::Xamarin.Forms.BindableProperty.Create(nameof(Model), typeof(PlotModel), typeof(PlotView), null);

        public PlotView()
        {
        }

        public PlotModel Model
        {
            get { return (PlotModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }
    }
}

namespace OxyPlot.Xamarin.Forms.Platform.Android
{
    // Imported by the app for its namespace only.
    internal static class NamespaceAnchor
    {
    }
}
