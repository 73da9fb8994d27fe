/*
 * Shows a two-choice selector as a pair of icon-font buttons in a 70-unit row, driven by a
 * SegmentEntryViewModel. When the cell's context changes, each button's binding context becomes
 * one of the view model's two segments, so the button's text, color and enabled state bind to that
 * segment. A click sends that segment to the view model's SelectedSegmentCommand.
 */
using System;
using Xamarin.Forms;

namespace _123FormsControls.Views
{
    public class SegmentEntryViewCell : ViewCell
    {
        private ButtonExt _button1;
        private ButtonExt _button2;
        private _123Helpers.SystemLog _log = new _123Helpers.SystemLog(typeof(SegmentEntryViewCell));

        public SegmentEntryViewCell()
        {
            Height = 70;

            _button1 = new ButtonExt()
            {
                FontFamily = BaseApp.IconFont,
                HorizontalOptions = LayoutOptions.End,
            };
            _button1.Effects.Add(Effect.Resolve("torvolio.ButtonIcon"));
            // Triples the button's default font size so the icon glyph reads large.
            _button1.FontSize = _button1.FontSize*3;
            _button1.SetBinding(Button.TextProperty, new Binding("Icon"));
            _button1.SetBinding(Button.TextColorProperty, new Binding("Color"));
            _button1.SetBinding(Button.IsEnabledProperty, new Binding("IsEnabled"));
            _button1.Clicked += delegate(object sender, EventArgs e)
            {
                // A click is ignored when the button has no context or when the cell's context is
                // not a SegmentEntryViewModel.
                if (_button1.BindingContext == null) {
                    return;
                }
                var segmentViewModel = BindingContext as _123FormsControls.ViewModels.SegmentEntryViewModel;
                if (segmentViewModel == null) {
                    return;
                }

                // Passes the segment object itself, not an index, as the command parameter.
                segmentViewModel.SelectedSegmentCommand.Execute(_button1.BindingContext);
            };
            

            _button2 = new ButtonExt()
            {
                FontFamily = BaseApp.IconFont,
                HorizontalOptions = LayoutOptions.Start,
            };
            _button2.Effects.Add(Effect.Resolve("torvolio.ButtonIcon"));
            _button2.FontSize = _button2.FontSize * 3;
            _button2.SetBinding(Button.TextProperty, new Binding("Icon"));
            _button2.SetBinding(Button.TextColorProperty, new Binding("Color"));
            _button2.SetBinding(Button.IsEnabledProperty, new Binding("IsEnabled"));

            _button2.Clicked += delegate(object sender, EventArgs e)
            {
                if (_button2.BindingContext == null)
                {
                    return;
                }
                var segmentViewModel = BindingContext as _123FormsControls.ViewModels.SegmentEntryViewModel;
                if (segmentViewModel == null)
                {
                    return;
                }

                segmentViewModel.SelectedSegmentCommand.Execute(_button2.BindingContext);
            };

            this.BindingContextChanged += delegate(object sender, EventArgs e)
            {

                var segmentViewModel = BindingContext as _123FormsControls.ViewModels.SegmentEntryViewModel;
                if (segmentViewModel == null)
                {
                    return;
                }

                if (_button1 == null || _button2 == null)
                {
                    return;
                }

                // Exactly two segments are required; with any other count, the buttons are left as
                // they were.
                if (segmentViewModel.Segments.Count != 2)
                {
                    return;
                }

                _button1.BindingContext = segmentViewModel.Segments[0];
                _button1.IsEnabled = segmentViewModel.Segments[0].IsEnabled;
                _button1.TextColor = segmentViewModel.Segments[0].Color;
                
                _button2.BindingContext = segmentViewModel.Segments[1];
                _button2.IsEnabled = segmentViewModel.Segments[1].IsEnabled;
                _button2.TextColor = segmentViewModel.Segments[1].Color;
            };

            // Button 1 goes in auto column 2 and button 2 at the start of star column 3, so the
            // two sit side by side. Column 1 holds nothing, so as an auto column it takes no
            // width.
            var layout = CreateLayout();
            layout.Children.Add(_button1, 2, 0);
            layout.Children.Add(_button2, 3, 0);
            this.View = layout;
        }

        /// <summary>
        /// Builds a one-row grid of four columns (star, auto, auto, star) with no spacing. The two
        /// star columns split whatever width the auto columns leave.
        /// </summary>
        protected Grid CreateLayout() {
            Grid layout = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 0,
                Padding = 0,
            };
            
            layout.RowSpacing = Device.OnPlatform(
                iOS: 0,
                Android: 0,
                WinPhone: 0);

            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)});
            layout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            layout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            layout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            layout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            
            return layout;
        }
    }
}
