/*
 * A string option cell that also shows the selected option as its subtitle, but only on Android.
 */
using Xamarin.Forms;

namespace _123FormsControls.Views
{
    public class StringListOptionViewCell : SingleListOptionViewCell<string>
    {
        private string _selectedOption;

        /// <summary>
        /// Hides the base SelectedOption, so a base-class reference reads and writes a separate
        /// field.
        /// </summary>
        public new string SelectedOption
        {
            get
            {
                return _selectedOption;
            }
            set
            {
                _selectedOption = value;
                if (Device.OS == TargetPlatform.Android)
                {
                    SubTitle = _selectedOption;
                }
            }
        }
    }
}
