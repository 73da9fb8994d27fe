/*
 * Builds a page with a row of five action buttons above a card that holds a tappable list of curve
 * files. The constructor only creates and places the controls. OnViewModelChanged then points the
 * list at the view model's Files and gives each button its command, and OnViewModelPropertyChanged
 * rebinds the list whenever Files is replaced. Row taps and the back button both go straight to
 * the view model, through SelectFile and CancelCommand.
 */
using _123FormsControls;
using _123FormsControls.Views;
using _123Helpers;
using _melnoTia.ViewModels;
using ImageButton = _123FormsControls.ImageButton;
using Xamarin.Forms;

namespace _melnoTia
{
	/// <summary>
	/// Lists stored curve files with open, create, delete, copy and share actions. The buttons get
	/// their commands only once a view model arrives.
	/// </summary>
	public class CurveFileListPage : BaseContentPage<CurveFileListViewModel>
    {
        private static SystemLog _log = new SystemLog(typeof(CurveFileListPage));

        private Xamarin.Forms.Button _createCurveFile;
        private Xamarin.Forms.Button _openCurveFile;
        private Xamarin.Forms.Button _shareCurveFile;
        private Xamarin.Forms.Button _copyCurveFile;
        private Xamarin.Forms.Button _deleteCurveFile;
        private ListView _fileList;

        public CurveFileListPage()
        {
            // The back button title set next is what a NavigationPage shows on the back button of
            // pages pushed above this one.
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "Cancel");
            var actionsFrame = new Frame { Style = SharedStyles.GetStyle(SharedStylesEnum.CardFrame) };

            var actionsLayout = this.CreateActionsLayout();

            // Each button asks for 60 units and all but Copy add a 5-unit right margin, so with
            // the Auto columns and zero spacing of CreateActionsLayout the row is 65+65+65+60+65 =
            // 320 units wide.
            var width = 60;
            this._createCurveFile = new ImageButton("Create", "curve_create.png") { WidthRequest = width, Margin = new Thickness( 0,0,5,0)};
            this._openCurveFile = new ImageButton("Open", "curve_open.png") { WidthRequest = width, Margin = new Thickness(0, 0, 5, 0) };
            this._shareCurveFile = new ImageButton("Share", "curve_share.png") { WidthRequest = width, Margin = new Thickness(0, 0, 5, 0) };
            this._deleteCurveFile = new ImageButton("Delete", "curve_delete.png") { WidthRequest = width, Margin = new Thickness(0, 0, 5, 0)};
            this._copyCurveFile = new ImageButton("Copy", "curve_copy.png") { WidthRequest = width };

            // Column order differs from creation order: from left to right it is Open, Create,
            // Delete, Copy, Share, so Copy meets Share with no gap.
            actionsLayout.Children.Add(_openCurveFile, 0, 0);
            actionsLayout.Children.Add(_createCurveFile, 1, 0);
            actionsLayout.Children.Add(_deleteCurveFile, 2, 0);
            actionsLayout.Children.Add(_copyCurveFile, 3, 0);
            actionsLayout.Children.Add(_shareCurveFile, 4, 0);
            
            actionsFrame.Content = actionsLayout;

            // layout for the file list
            var layout = new FieldLayout { VerticalOptions = LayoutOptions.FillAndExpand };

            var label = this.GetCardTitleLabel("Files");
            // A CurveFileListView is held in a ListView field. Each row is a CurveFileViewCell,
            // and HasUnevenRows lets those cells set their own height.
            _fileList = new CurveFileListView();
            _fileList.ItemTapped += FileListOnItemTapped;
            _fileList.ItemTemplate = new DataTemplate(typeof(CurveFileViewCell));
            _fileList.HasUnevenRows = true;
            _fileList.VerticalOptions = LayoutOptions.FillAndExpand;

            layout.AddItem(label, false);
            layout.AddItem(_fileList, false);

            var fileListFrame = this.GetFrame(layout);
            fileListFrame.VerticalOptions = LayoutOptions.FillAndExpand;

            var mainLayout = new StackLayout { Orientation = StackOrientation.Vertical };
            mainLayout.Children.Add(actionsFrame);
            mainLayout.Children.Add(fileListFrame);

            var scrollView = new ScrollView
            {
                Content = mainLayout
            };
            this.Content = scrollView;
        }
        protected override void OnViewModelChanged(CurveFileListViewModel vm)
        {
            // ItemsSource keeps a reference to the collection object itself, which is why
            // OnViewModelPropertyChanged assigns it again when Files is swapped for a new
            // collection.
            _fileList.ItemsSource = vm.Files;


            _openCurveFile.Command = vm.OpenCurveFileCommand;
            _createCurveFile.Command = vm.CreateCurveFileCommand;
            _deleteCurveFile.Command = vm.DeleteCurveFileCommand;
            _shareCurveFile.Command = vm.ShareCurveFileCommand;
            _copyCurveFile.Command = vm.CopyCurveFileCommand;
        }

        private void FileListOnItemTapped(object sender, ItemTappedEventArgs itemTappedEventArgs)
        {
            // The as-cast gives null for any item that is not a CurveFileViewModel, and SelectFile
            // is then called with null.
            CurveFileViewModel vm = itemTappedEventArgs.Item as CurveFileViewModel;
            this.ViewModel.SelectFile(vm);
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // LoadFields only checks for a view model, so appearing leaves the controls as they
            // are.
            LoadFields();
        }

        protected override void OnViewModelPropertyChanged(string propertyName)
        {
            base.OnViewModelPropertyChanged(propertyName);
            // Only a change named Files is handled, and the name is matched as a literal string.
            if (propertyName=="Files")
            {
                _fileList.ItemsSource = this.ViewModel.Files;
            }
        }

        public void StoreFields()
        {
        }

        private void LoadFields()
        {
            var vm = this.ViewModel;
            if (vm == null) return;

        }

        protected override bool OnBackButtonPressed()
        {
            // CancelCommand runs with a null parameter, and returning false leaves the back press
            // unhandled, so the normal back navigation still follows. A view model must be set by
            // then, because ViewModel is used without a check.
            this.ViewModel.CancelCommand.Execute(null);

            return false;
        }

        private Grid CreateActionsLayout()
        {
            // Five Auto-width columns, one per button, sit in a single star-height row. Zero
            // spacing and padding leave the buttons' own margins as the only gaps.
            var layout = new Grid()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 0,
                Padding = 0,
                RowSpacing = 0,
            };
            layout.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1.0, GridUnitType.Star)
            });

            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });


            return layout;
        }


    }
}
