/*
 * Draws a thin full-width rule, 0.8 units high, in the shared separator color with small side and
 * vertical insets.
 */
using Xamarin.Forms;

namespace _123FormsControls.Views
{
    public class FieldSeparatorView : BoxView
    {
        public FieldSeparatorView()
        {
            BackgroundColor = SharedStyles.SeparatorColor;
            HeightRequest = 0.8;
            Margin = new Thickness(5, 2, 5, 2);
            HorizontalOptions = LayoutOptions.FillAndExpand;
        }
    }
}
