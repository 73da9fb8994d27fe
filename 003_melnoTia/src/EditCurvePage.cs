/*
 * Builds a page for editing one curve: a card of general integer settings and a card that lists
 * the curve's points, with a button to add one, all inside a scroll view. The constructor creates
 * the controls once. Assigning EditCurveViewModel fills them from the view model and subscribes to
 * its Points collection. The back button runs the view model's cancel command, so the view model
 * has to be set before back is pressed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using _123FormsControls;
using _123FormsControls.ViewModels;
using _123FormsControls.Views;
using _123Helpers;
using _melnoTia.ViewModels;
using Xamarin.Forms;

namespace _melnoTia
{
  public class EditCurvePage : BaseContentPage<EditCurveViewModel>
  {
    private static SystemLog _log = new SystemLog(typeof(EditCurvePage));

    private ObservableCollection<IntegerEntryViewModel> _generalSettingsList;
    private Label _generalTitle;
    private ListView _settingsListView;
    private Label _pointsTitle;
    private FieldLayout _pointsList;
    private Button _addPointButton;
    private Frame _pointsFrame;

    private EditCurveViewModel _editCurveViewModel;

    public EditCurvePage()
    {
      NavigationPage.SetHasNavigationBar(this, false);
      NavigationPage.SetBackButtonTitle(this, "Cancel");

      // Device.OnPlatform takes iOS, Android and Windows Phone values in that order, so only iOS
      // gets 20 of top padding.
      Padding = new Thickness(0, Device.OnPlatform(20, 0, 0), 0, 0);

      var generalFrameGrid = GetFrameGrid(2);

      _generalTitle = GetCardTitleLabel("General");
      _generalSettingsList = new ObservableCollection<IntegerEntryViewModel>();
      var dataTemplate = new DataTemplate(typeof(IntegerEntryViewCell));
      // With uneven rows off, every settings row is a fixed 40 units high.
      _settingsListView = new SettingListView
      {
        ItemsSource = _generalSettingsList,
        SeparatorVisibility = SeparatorVisibility.None,
        ItemTemplate = dataTemplate,
        HasUnevenRows = false,
        RowHeight = 40
      };
      // Clearing the selection stops rows from staying highlighted; the second event it raises
      // carries null and changes nothing.
      _settingsListView.ItemSelected += (sender, e) =>
      {
        ((ListView) sender).SelectedItem = null;
      };

      generalFrameGrid.Children.Add(_generalTitle, 0, 0);
      generalFrameGrid.Children.Add(_settingsListView, 0, 1);

      var generalFrame = GetFrame(generalFrameGrid);

      // Three rows, filled below by the title, the point list and the add button.
      var pointsFrameGrid = GetFrameGrid(3);

      _pointsTitle = GetCardTitleLabel("");
      _pointsList = new FieldLayout {Spacing = 0, ItemDataTemplate = new DataTemplate(typeof(EditCurvePointField))};

      _addPointButton = new Button {Text = "Add point", Style = SharedStyles.GetStyle(SharedStylesEnum.ButtonStyle), HorizontalOptions = LayoutOptions.End};
      _addPointButton.Effects.Add(Effect.Resolve("torvolio.ButtonNotAllCapsEffect"));
      _addPointButton.Effects.Add(Effect.Resolve("torvolio.ButtonPaddingEffect"));

      pointsFrameGrid.Children.Add(_pointsTitle, 0, 0);
      pointsFrameGrid.Children.Add(_pointsList, 0, 1);
      pointsFrameGrid.Children.Add(_addPointButton, 0, 2);

      _pointsFrame = GetFrame(pointsFrameGrid);

      // Makes the points card lay out again whenever the point list changes size, for example
      // after a point is added.
      _pointsList.SizeChanged += (sender, e) =>
      {
        _pointsFrame.ForceLayout();
      };

      var mainLayout = new StackLayout {Orientation = StackOrientation.Vertical};
      mainLayout.Children.Add(generalFrame);
      mainLayout.Children.Add(_pointsFrame);

      var scrollView = new ScrollView {Content = mainLayout};

      this.Content = scrollView;
    }

    public EditCurveViewModel EditCurveViewModel
    {
      set
      {
        // Assigning the same instance again does nothing, so no handler is subscribed twice.
        if (_editCurveViewModel == value)
        {
          return;
        }

        _generalSettingsList.Clear();

        // Unsubscribes from the old Points collection first, so its changes no longer reach this
        // page.
        if (_editCurveViewModel != null)
        {
          _editCurveViewModel.Points.CollectionChanged -= OnPointsCollectionChangedEventHandler;
        }

        _editCurveViewModel = value;

        if (_editCurveViewModel != null)
        {
          _editCurveViewModel.Points.CollectionChanged += OnPointsCollectionChangedEventHandler;

          _pointsTitle.Text = _editCurveViewModel.Title;
          _generalSettingsList.Add(_editCurveViewModel.LimitSetting);
          _pointsList.ItemsSource = _editCurveViewModel.Points;
          _addPointButton.Command = _editCurveViewModel.AddPointCommand;
        }

        UpdatePointsSize();
      }
      get { return _editCurveViewModel; }
    }

    private void OnPointsCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Gives the list the current Points collection again on every change of any kind.
      _pointsList.ItemsSource = _editCurveViewModel.Points;
    }

    private void UpdatePointsSize()
    {
    }

    protected override bool OnBackButtonPressed()
    {
      // Throws if no view model has been assigned; returning false lets the default back
      // navigation go ahead after the cancel command.
      EditCurveViewModel.CancelCommand.Execute(null);
      return false;
    }
  }
}
