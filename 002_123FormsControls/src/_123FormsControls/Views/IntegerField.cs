/*
 * Builds one form row: an icon, a caption, an IntegerEntry and an optional unit label, laid out
 * left to right in a grid. The entry's text reaches the caller through updatedValue both when the
 * entry loses focus and when it is completed. A single edit can therefore deliver the same text
 * twice. Each text change is also passed to the optional textChangedValue callback. The field's
 * binding context is passed to the entry only when it is an IntegerEntryViewModel.
 */
using System;
using Xamarin.Forms;
using FFImageLoading.Svg.Forms;
using _123Helpers;
using _123FormsControls.ViewModels;

namespace _123FormsControls.Views
{
    public class IntegerField : BaseField
    {
        SystemLog _log = new SystemLog(typeof(IntegerField));
      
        #region View

        public SvgCachedImage Icon { get; private set; }

        public Label Label { get; private set; }

        public IntegerEntry Entry { get; private set; }

        public Label LabelAfter { get; private set; }
        #endregion

        #region Builder

        public IntegerField(string icon, string label, string placeholder, string unit, Action<string> updatedValue, Action<string> textChangedValue = null)
        {
            var grid = CreateLayout(true, 50, 2);

            Icon = GetIcon(icon);
            Label = GetLabel(label);
            Entry = new IntegerEntry()
            {
                Style = SharedStyles.GetStyle(SharedStylesEnum.Entry),
            };

            grid.Children.Add(Icon, 0, 0);
            grid.Children.Add(Label, 1, 0);
            grid.Children.Add(Entry, 2, 0);

            // The unit column exists only when unit is non-empty. It is bottom-aligned and uses
            // the entry's font size so that it lines up with the typed number.
            if (!string.IsNullOrEmpty(unit))
            {
                LabelAfter = GetLabel(unit);
                LabelAfter.VerticalOptions = LayoutOptions.End;
                LabelAfter.FontSize = Entry.FontSize;
                grid.Children.Add(LabelAfter, 3, 0);
            }

            Entry.Unfocused += (sender, args) =>
            {
                updatedValue(Entry.Text);
            };

            Entry.Completed += (sender, args) =>
            {
                updatedValue(Entry.Text);
            };

            Entry.TextChanged += (sender, args) =>
            {
                // textChangedValue is optional and fires on every text change, unlike
                // updatedValue.
                if (textChangedValue != null)
                    textChangedValue(Entry.Text);
            };

            BindingContextChanged += (sender, e) =>
            {
                // Any other binding context is ignored, and the entry keeps whatever context it
                // had before.
                var vm = BindingContext as IntegerEntryViewModel;
                if (vm == null)
                    return;
               
                Entry.BindingContext = vm;
              
            };

            Content = grid;
        }
        #endregion

    }
}
