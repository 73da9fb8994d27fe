/*
 * Provides a Label with white text by default. It adds a FixedSize property, and its size
 * measuring simply returns the base Label's result.
 */
using Xamarin.Forms;
using _123Helpers;


namespace _123FormsControls.Views
{
    public class FontLabel : Label
    {
        SystemLog _log = new SystemLog(typeof(FontLabel));

        public FontLabel()
        {
            TextColor = Color.White;
        }

        public Size FixedSize { get; set; }

        protected override SizeRequest OnSizeRequest(double widthConstraint, double heightConstraint)
        {
            return base.OnSizeRequest(widthConstraint, heightConstraint);
        }
    }
}
