// Stand-in for Xfx (XfxEntry): a Forms entry with a floating placeholder whose colour while the
// field is active the app sets.
using Xamarin.Forms;

namespace Xfx
{
    public class XfxEntry : Entry
    {
        internal static readonly BindableProperty ActivePlaceholderColorProperty =
            BindableProperty.Create(nameof(ActivePlaceholderColor), typeof(Color), typeof(XfxEntry), Color.Accent);

        public XfxEntry()
        {
        }

        public Color ActivePlaceholderColor
        {
            get { return (Color)GetValue(ActivePlaceholderColorProperty); }
            set { SetValue(ActivePlaceholderColorProperty, value); }
        }
    }
}
