/*
 * Entry cell made of the base CreateLayout(1) layout, with no control added.
 */
using _123Helpers;
using Xamarin.Forms;

namespace _123FormsControls.Views
{
	public class SingleListOptionEntryViewCell : BaseEntryViewCell
	{
		SystemLog _log = new SystemLog(typeof(SingleListOptionEntryViewCell));

		public SingleListOptionEntryViewCell()
		{
			var layout = CreateLayout(1);			

			View = layout;
		}
	}
}
