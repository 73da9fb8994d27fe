/*
 * Builds a scrollable page for an EditCurveViewModel with two framed sections. The first is a
 * general list holding only the model's LimitSetting, rendered with IntegerEntryViewCell; the
 * second lists the curve's points, rendered with EditCurvePointViewCell. Selecting a setting row
 * marks it as the only selected item by flipping the Selected flags. The navigation bar is hidden,
 * and the back button runs the view model's CancelCommand.
 */
using System.Linq;
using _123FormsControls.Views;
using _123Helpers;
using _123FormsControls;
using _123FormsControls.ViewModels;
using _melnoTia.ViewModels;
using Xamarin.Forms;

namespace _melnoTia
{
    public class TestPage : BaseContentPage<EditCurveViewModel>
    {
        private static readonly SystemLog _log = new SystemLog(typeof(EditCurvePage));

        private readonly Label _generalTitle;
        private readonly ListView _settingsListView;
        private readonly IntegerEntryCell _limitEntry;

        private readonly Label _pointsTitle;
        private readonly ListView _pointsListView;

        public TestPage(EditCurveViewModel editCurveViewModel)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            // ViewModel is assigned before the layout is built because the points title reads
            // ViewModel.Title.
            ViewModel = editCurveViewModel;
            // Declared outside the first block so the second block can place it in the page's
            // stack layout.
            Frame generalFrame;
            {
                _generalTitle = new Label
                {
                    Text = "General",
                    Style = SharedStyles.GetStyle(SharedStylesEnum.TitleLabel),
                };

                // A plain list, filled once at construction with a single entry.
                var settings = new System.Collections.Generic.List<BaseEntryViewModel>();
                settings.Add(editCurveViewModel.LimitSetting);
                var itemTemplate = new DataTemplate(typeof(IntegerEntryViewCell));

                // Rows are a fixed 50 units high, since uneven rows are turned off.
                _settingsListView = new ListView(ListViewCachingStrategy.RecycleElement)
                {
                    Style = SharedStyles.GetStyle(SharedStylesEnum.SettingList),
                    ItemsSource = settings,
                    ItemTemplate = itemTemplate,
                    HasUnevenRows = false,
                    RowHeight = 50
                };
                _settingsListView.ItemSelected += (sender, args) =>
                {
                    var settingsListView = (ListView)sender;
                    var item = (BaseEntryViewModel)settingsListView.SelectedItem;
                    if (item == null)
                        return;
                    // SingleOrDefault throws if more than one setting is Selected, so this handler
                    // keeps at most one flag set. Example: tapping B while A is selected clears A,
                    // then sets B.
                    var selectedItems = settings.SingleOrDefault(x => x.Selected == true);
                    if (selectedItems != null)
                        selectedItems.Selected = false;
                    item.Selected = true;
                    // Clearing the list selection lets the same row be tapped again; it raises the
                    // event once more with no item, which returns above.
                    settingsListView.SelectedItem = null;                   
                };

                // frame
                var generalStackLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        _generalTitle,
                        _settingsListView,
                    }
                };

                generalFrame = new Frame
                {
                    Style = SharedStyles.GetStyle(SharedStylesEnum.MainFrame),
                    Content = generalStackLayout
                };
            }
            {
                // Title is read once here; OnViewModelPropertyChanged does not update this text
                // when Title changes.
                _pointsTitle = new Label
                {
                    Text = ViewModel.Title,
                    Style = SharedStyles.GetStyle(SharedStylesEnum.TitleLabel),
                };

                var itemTemplate = new DataTemplate(typeof(EditCurvePointViewCell));
                // Rows come straight from Curve.Points, and cells are recycled; the cell handles
                // this by rebinding on each context change.
                _pointsListView = new ListView(ListViewCachingStrategy.RecycleElement)
                {
                    Style = AppStyles.GetStyle(StylesEnum.PointsList),
                    ItemsSource = editCurveViewModel.Curve.Points,
                    ItemTemplate = itemTemplate,
                };

                // frame
                var pointsStackLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        _pointsListView,
                    }
                };

                var pointsFrame = new Frame
                {
                    Style = SharedStyles.GetStyle(SharedStylesEnum.MainFrame),
                    Content = pointsStackLayout
                };

                // stack layout with frames
                var stackLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Children =
                    {
                        generalFrame,
                        pointsFrame
                    }
                };

                // Both frames scroll together inside one ScrollView.
                var scrollView = new ScrollView
                {
                    Content = stackLayout
                };

                Content = scrollView;
            }
        }

        protected override void OnViewModelPropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(ViewModel.Title):
                    break;
            }
        }

        /// <summary>
        /// Returning false lets the default back navigation go ahead after CancelCommand runs.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ViewModel.CancelCommand.Execute(null);

            return false;
        }
    }
}
