/*
 * ViewCell subclass with no content or behaviour of its own.
 */
using Xamarin.Forms;

namespace _123FormsControls.Views
{
	public class SingleOptionViewCell : ViewCell
	{
		public SingleOptionViewCell () : base ()
		{
		}
	}
}
