using Xamarin.Forms;

using _123Helpers;

namespace _123FormsControls.Views
{
	/**
	 * Grid that remembers the last layout bounds and skips laying out its
	 * children again when they did not change, since layout is expensive.
	 * */

	public class FastAbsoluteLayout : Grid
    {
		double _lastX;
		double _lastY;
		double _lastWidth;
		double _lastHeight;

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			// Layout runs only when the bounds change. Children whose own size changes inside
			// unchanged bounds are not laid out again here.
			if (x != _lastX ||
				y != _lastY ||
				width != _lastWidth ||
				height != _lastHeight) {
				
				base.LayoutChildren (x, y, width, height);

				// The bounds are stored only after a successful base layout. All start at zero, so
				// a first layout at bounds (0,0,0,0) is skipped.
				_lastX = x;
				_lastY = y;
				_lastWidth = width;
				_lastHeight = height;
			}
		}

		protected override SizeRequest OnSizeRequest(double widthConstraint, double heightConstraint)
		{
			return base.OnSizeRequest (widthConstraint, heightConstraint);
		}

		SystemLog _log = new SystemLog (typeof(FastAbsoluteLayout));
	}
}
