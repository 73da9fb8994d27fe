/*
 * Builds one list row for editing a curve point: a number label, two numeric entries each followed
 * by a unit label, and a delete button, laid out in a single-row, six-column grid. The labels and
 * the delete button bind to an EditCurvePointViewModel. Each entry is given its matching sub view
 * model as its own binding context whenever the row's context changes. Because that handler runs
 * on every context change, a recycled cell is rewired for each new point.
 */
using _123FormsControls;
using _123FormsControls.Views;
using _123Helpers;
using Xamarin.Forms;

namespace _melnoTia
{
    public class EditCurvePointViewCell : ViewCell
    {
        private readonly SystemLog _log = new SystemLog(typeof(EditCurvePointViewCell));

        private readonly Label _noLabel;
        private readonly ButtonExt _delete;
        private readonly ExtendedEntry _xEntry;
        private readonly Label _xUnitLabel;
        private readonly ExtendedEntry _valueEntry;
        private readonly Label _valueUnitLabel;

        public EditCurvePointViewCell()
        {
            _noLabel = new Label
            {
                Style = SharedStyles.GetStyle(SharedStylesEnum.NormalLabel),
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                MinimumWidthRequest = 30
            };
            // Shows the 1-based number text, e.g. "3." for the point at index 2.
            _noLabel.SetBinding(Label.TextProperty, nameof(EditCurvePointViewModel.NoText));

            _xEntry = new ExtendedEntry
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.End,                
                Keyboard = Keyboard.Numeric,
                SelectAllOnFocus = true,
            };
            _xUnitLabel = new Label
            {
                Style = SharedStyles.GetStyle(SharedStylesEnum.SmallLabelGrey),
                VerticalTextAlignment = TextAlignment.Center                                
            };
            _xUnitLabel.SetBinding(Label.TextProperty, nameof(EditCurvePointViewModel.XUnit));

            _valueEntry = new ExtendedEntry
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.End,                
                Keyboard = Keyboard.Numeric,             
                NumericType = NumericTypeEnum.Float1,
                SelectAllOnFocus = true,
            };
            _valueUnitLabel = new Label
            {
                Style = SharedStyles.GetStyle(SharedStylesEnum.SmallLabelGrey),
                VerticalTextAlignment = TextAlignment.Center
            };
            _valueUnitLabel.SetBinding(Label.TextProperty, nameof(EditCurvePointViewModel.DegreesUnit));

            _delete = new ButtonExt();
            // iOS gets an image icon and Android a glyph from the icon font; on any other platform
            // the button gets neither.
            if (Device.RuntimePlatform == Device.iOS)
            {
                _delete.Image = "icon_trash.png";
                _delete.Text = null;
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                _delete.Text = FontIcons.Delete;
                _delete.FontFamily = BaseApp.IconFont;
            }            
            // Deleteable drives both IsEnabled and IsVisible, so a row that is not deletable has
            // no usable button.
            _delete.SetBinding(VisualElement.IsEnabledProperty, nameof(EditCurvePointViewModel.Deleteable));
            _delete.SetBinding(VisualElement.IsVisibleProperty, nameof(EditCurvePointViewModel.Deleteable));
            _delete.SetBinding(Button.CommandProperty, nameof(EditCurvePointViewModel.DeletePointCommand));
            _delete.Effects.Add(Effect.Resolve("123.ButtonIcon"));

            // Device.OnPlatform(0, 0, 0) gives a row spacing of 0 on every platform.
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 5,
                Padding = new Thickness(5),
                RowSpacing = Device.OnPlatform(0, 0, 0)
            };

            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            // The absolute columns take 30, 50, 25 and 40 units, and the two star columns split
            // what remains equally. Example: a 345-wide cell minus 10 of padding and 25 of column
            // spacing leaves 310; minus the 145 absolute units, that gives 82.5 to each entry.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Absolute) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) });

            grid.Children.Add(_noLabel, 0, 0);
            grid.Children.Add(_xEntry, 1, 0);
            grid.Children.Add(_xUnitLabel, 2, 0);
            grid.Children.Add(_valueEntry, 3, 0);
            grid.Children.Add(_valueUnitLabel, 4, 0);
            grid.Children.Add(_delete, 5, 0);

            View = grid;

            BindingContextChanged += (sender, args) =>
            {
                // A context of any other type, including null, leaves the row as it was.
                if (!(BindingContext is EditCurvePointViewModel context))
                    return;

                // Visibility is set here once per context, in addition to the IsVisible binding.
                _delete.Visibility = context.Deleteable ? ElementVisibility.Visible : ElementVisibility.Collapsed;
                // The entries bind against these per-value view models rather than the row view
                // model.
                _xEntry.BindingContext = context.XValue;
                _valueEntry.BindingContext = context.Degrees;
            };
        }
    }
}
