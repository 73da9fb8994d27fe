/*
 * A settings row that adds an integer entry and a unit label after the inherited icon and labels.
 */
using System;
using Xamarin.Forms;

namespace _123FormsControls.Views
{
    public class IntegerEntryViewCell : BaseEntryViewCell
    {
        IntegerEntry _entry;
        Label _unitLabel;
        Label _unitMeasureLabel;
        private _123Helpers.SystemLog _log = new _123Helpers.SystemLog(typeof(IntegerEntryCell));

        public IntegerEntryViewCell()
        {
            // This style is applied after IntegerEntry's constructor has already set the same
            // style key.
            _entry = new IntegerEntry()
            {
                Style = SharedStyles.GetStyle(SharedStylesEnum.Entry)
            };

            _unitLabel = new Label()
            {
                Style = SharedStyles.GetStyle(SharedStylesEnum.UnitLabel),
                VerticalOptions = LayoutOptions.End,
            };


            // Two extra auto columns give four in all: the icon at 0, the labels at 1 taking
            // leftover width, the entry at 2 and the unit label at 3.
            Grid layout = CreateLayout(2);
            layout.Children.Add(_entry, 2, 0);
            layout.Children.Add(_unitLabel, 3, 0);

            this.BindingContextChanged += delegate(object sender, EventArgs e)
            { 
                var viewModel = this.BindingContext as _123FormsControls.ViewModels.IntegerEntryViewModel;
                if (viewModel == null)
                {
                    return;
                }
            };

            View = layout;
        }
    }
}
