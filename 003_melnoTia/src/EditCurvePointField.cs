/*
 * Draws one editable curve point as a single grid row: its number, an x entry with its unit, a
 * degrees entry with its unit, and a delete button. The labels and the button bind by name to the
 * row's EditCurvePointViewModel. Each time the row's context changes, each entry gets that model's
 * XValue or Degrees object as its own binding context. Typed text goes back through UpdateXValue
 * and UpdateDegreesValue when an entry loses focus or its input is completed.
 */
using _123FormsControls;
using _123FormsControls.Views;
using Xamarin.Forms;
using _123Helpers;

namespace _melnoTia
{
	public class EditCurvePointField : BaseField
	{
        private Label _noLabel;
        private ButtonExt _delete;
        private ExtendedEntry _xEntry;
        private Label _xUnitLabel;
        private ExtendedEntry _valueEntry;
        private Label _valueUnitLabel;

        private SystemLog _log = new SystemLog(typeof(EditCurvePointField));

        public EditCurvePointField() 
        {
            this._noLabel = new Label() { Style = SharedStyles.GetStyle(SharedStylesEnum.MediumText), HorizontalTextAlignment = TextAlignment.End, VerticalTextAlignment = TextAlignment.Center, MinimumWidthRequest = 30};
            _noLabel.SetBinding(Label.TextProperty, "NoText");

            this._xEntry = new ExtendedEntry{VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.End, Keyboard= Keyboard.Numeric , SelectAllOnFocus = true};
            // Unfocused and Completed both pass the entry's current text, so pressing return and
            // then leaving the entry can hand the same text to UpdateValue twice.
            this._xEntry.Unfocused += (sender, args) =>
            {
                this.UpdateXValue(_xEntry.Text);
            };
            this._xEntry.Completed += (sender, args) =>
            {
                this.UpdateXValue(_xEntry.Text);
            };
            this._xUnitLabel = new Label { Style = SharedStyles.GetStyle(SharedStylesEnum.SmallText), VerticalTextAlignment = TextAlignment.Center};
            _xUnitLabel.SetBinding(Label.TextProperty, "XUnit");

            // Unlike the x entry, the degrees entry also sets NumericType to IntDecimal.
            this._valueEntry = new ExtendedEntry{VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.End, Keyboard= Keyboard.Numeric , NumericType= NumericTypeEnum.IntDecimal, SelectAllOnFocus = true};
            this._valueEntry.Unfocused += (sender, args) =>
            {
                this.UpdateDegreesValue(_valueEntry.Text);
            };
            this._valueEntry.Completed += (sender, args) =>
            {
                this.UpdateDegreesValue(_valueEntry.Text);
            };
            this._valueUnitLabel = new Label { Style = SharedStyles.GetStyle(SharedStylesEnum.SmallText), VerticalTextAlignment = TextAlignment.Center};
            _valueUnitLabel.SetBinding(Label.TextProperty, "DegreesUnit");


            _delete = new ButtonExt();
            // On iOS the button shows an image and on Android an icon-font character. On any other
            // platform neither is set.
            if (Device.OS == TargetPlatform.iOS)
            {
                _delete.Image = "icon_trash.png";
                _delete.Text = null;
            }
            else if (Device.OS == TargetPlatform.Android)
            {
                _delete.Text = FontIcons.Delete;
                _delete.FontFamily = BaseApp.IconFont;
            }
            // Deleteable drives both the enabled and the visible state, so a point that cannot be
            // deleted shows no button at all rather than a disabled one.
            _delete.SetBinding(Button.IsEnabledProperty, "Deleteable");
            _delete.SetBinding(Button.IsVisibleProperty, "Deleteable");
            _delete.SetBinding(Button.CommandProperty, "DeletePointCommand");
            _delete.Effects.Add(Effect.Resolve("123.ButtonIcon"));

            var grid = new Grid()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 5,
                Padding = 5,
                RowSpacing = Device.OnPlatform(0, 0, 0)
            };
            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1.0, GridUnitType.Auto)
            });

            // The fixed columns take 30+50+25+40 = 145 units, plus 5 gaps of 5 and 5 padding on
            // each side, 180 in all. The two star columns split the rest equally, so a 400-wide
            // row gives each entry 110.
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

            this.Content = grid;

            this.BindingContextChanged += (sender, e) =>
            {
                // Row contexts that are not an EditCurvePointViewModel are ignored, and the
                // entries then keep the contexts they were given last.
                EditCurvePointViewModel vm = this.BindingContext as EditCurvePointViewModel;
                if (vm == null) return;
                // Visibility is read from Deleteable only when the context changes; later changes
                // reach the button through the two bindings above.
                _delete.Visibility = vm.Deleteable ? ElementVisibility.Visible : ElementVisibility.Hidden;

                // Setting BindingContext on the entries stops them inheriting the row's context,
                // so they see the XValue and Degrees objects directly.
                _xEntry.BindingContext = vm.XValue;
                _valueEntry.BindingContext = vm.Degrees;
            };

        }

        /// <summary>
        /// This is null when the row is bound to anything else, and UpdateXValue and
        /// UpdateDegreesValue use it without a check.
        /// </summary>
        public EditCurvePointViewModel ViewModel { get { return this.BindingContext as EditCurvePointViewModel; } }

        private void UpdateXValue(string value)
        {
            this.ViewModel.XValue.UpdateValue(value);
        }
        private void UpdateDegreesValue(string value)
        {
            this.ViewModel.Degrees.UpdateValue(value);
        }
	}
}
