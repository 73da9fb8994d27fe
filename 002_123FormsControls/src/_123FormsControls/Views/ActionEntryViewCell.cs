/*
 * Shows a settings row with just the inherited icon, title and subtitle, in the base grid with no
 * extra columns.
 */
using Xamarin.Forms;

namespace _123FormsControls.Views
{
    public class ActionEntryViewCell : BaseEntryViewCell
    {
        private _123Helpers.SystemLog _log = new _123Helpers.SystemLog(typeof(ActionEntryViewCell));
        public ActionEntryViewCell()
        {
            var layout = CreateLayout(0);

            View = layout;
        }
    }
}
