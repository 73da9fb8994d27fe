/*
 * Builds the shared left part of a settings row: a platform-specific icon and a stacked title and
 * subtitle. The constructor creates the icon container and the label stack and keeps them in
 * protected fields. Derived constructors then call CreateLayout to place both in a grid and put
 * their own controls in the extra columns. Title, SubTitle and IsEnabled come through bindings.
 * The icon is copied from a BaseEntryViewModel each time the binding context changes.
 */
using System.Linq;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace _123FormsControls.Views
{
    #region EntryViewCells

    /// <summary>
    /// A base class for Cells with a given icon on the left side.
    /// </summary>
    public class BaseEntryViewCell : ViewCell
    {
        /// <summary>
        /// Created only on platforms other than Android and left null on Android, so any use must
        /// follow the same platform check as the constructor.
        /// </summary>
        protected Image _iconImage { get; private set; }
        /// <summary>
        /// Created only on Android, where the icon is drawn as a font glyph; null elsewhere.
        /// </summary>
        protected FontLabel _iconLabel { get; private set; }
        Label _titleLabel;
        Label _subTitleLabel;

        public BaseEntryViewCell()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                _iconLabel = new FontLabel()
                {
                    Style = SharedStyles.GetStyle(SharedStylesEnum.IconLabel),
                    TextColor = SharedStyles.IconColor
                };
            }
            else
            {
                _iconImage = new Image()
                {
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.Center,
                };
            }

               
            _iconLayout = new AbsoluteLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = Device.OnPlatform(0, 0, 0),
            };

            // The rectangle (0,0,1,1) with AbsoluteLayoutFlags.All is proportional, so the icon
            // fills the whole container in width and height.
            if (Device.OS == TargetPlatform.Android)
            {
                //AbsoluteLayout label on left side in android with left alignment
                _iconLayout.Children.Add(_iconLabel, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            }
            else
            {
                //Image fills entire height of absolutelayout
                _iconLayout.Children.Add(_iconImage, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            }

            this.SetBinding(Cell.IsEnabledProperty, new Binding("IsEnabled"));
            
            _titleLabel = new Label()
            {
                Style = SharedStyles.GetStyle(SharedStylesEnum.TitleLabel),
            };
            _subTitleLabel = new Label()
            {
                Style = SharedStyles.GetStyle(SharedStylesEnum.SubTitleLabel),
            };

            _titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            _subTitleLabel.SetBinding(Label.TextProperty, new Binding("SubTitle"));

            var labelLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Children = {
                    _titleLabel, 
                    _subTitleLabel,
                },
            };

            _labelsLayout = labelLayout;

            // With BaseApp.ShowLayout on, the labels and their stack get solid colors so their
            // bounds are visible.
            if (BaseApp.ShowLayout) {
                _titleLabel.BackgroundColor = Color.Lime;
                _subTitleLabel.BackgroundColor = Color.Green;
                _labelsLayout.BackgroundColor = Color.Purple;  
            }
            

            // The icon is copied, not bound, so it refreshes only when the context object is
            // replaced, not when Icon changes on the same view model. A context of any other type
            // leaves the icon as it was.
            this.BindingContextChanged += (sender, e) =>
            {
                var viewModel = this.BindingContext as _123FormsControls.ViewModels.BaseEntryViewModel;
                if (viewModel == null)
                {
                    return;
                }

                if (Device.OS == TargetPlatform.Android)
                {
                    _iconLabel.Text = viewModel.Icon;
                }
                else
                {
                    _iconImage.Source = viewModel.Icon;
                }

              
            };
        }

        protected AbsoluteLayout _iconLayout;
        protected StackLayout _labelsLayout;

        protected string _icon { get; set; }

        /// <summary>
        /// Create the basic grid.
        /// </summary>
        /// <param name="extraAutoColumns">The number of auto-sized columns added after the icon and label columns.</param>
        /// <returns></returns>
        protected Grid CreateLayout(int extraAutoColumns)
        {
            var layout = new Grid() 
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

            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            layout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            layout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            for (var b = 0; b < extraAutoColumns; b++) 
            {
                layout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            }

            layout.Children.Add(_iconLayout, 0, 0);
            layout.Children.Add(_labelsLayout, 1, 0);

            return layout;
        }
    }
    #endregion
}
