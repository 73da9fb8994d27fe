/*
 * Builds the main tabbed page with dashboard, curves and settings tabs, and opens the curve
 * editing, saving and file-list pages on the app's navigation stack. Those three pages are created
 * on first use and then reused, each call handing them a new view model. Each push wraps the page
 * in a new PoppedNavigation, which clears the page's BindingContext and runs the view model's
 * cancel command when it raises Popped.
 */
using _123FormsControls;
using System;
using Xamarin.Forms;

namespace _melnoTia
{
    public class MainTabbedPage : HideableTabbedPage
    {
        NavigationPage _tuningPage;
        EditCurvePage _editCurvePage;
        SaveCurveFilePage _saveCurveFilePage;
        CurveFileListPage _curveFileListPage;

        // Sub pages
        DashboardPage _dashboardPage;
        SettingsPage _settingsPage;

        /// <summary>
        /// When this navigation page raises Popped, it clears the popped page's BindingContext and
        /// then executes the given command with a null parameter; a null command is skipped.
        /// </summary>
        public class PoppedNavigation : NavigationPage
        {
            public PoppedNavigation(ContentPage page, Command command)
                : base(page)
            {
                Popped += (sender, e) =>
                {
                    e.Page.BindingContext = null;
                    if (command != null)
                    {
                        command.Execute(null);
                    }
                };
            }
        }

        /// <summary>
        /// The tab order set here is dashboard 0, curves 1 and settings 2, and ShowCurveOverview
        /// and ShowSettings rely on it when they pick Children by index.
        /// </summary>
        public MainTabbedPage(ViewModels.DashboardViewModel dashboardVm, ViewModels.CurveOverviewViewModel curveOverviewVm, ViewModels.SettingsViewModel settingsVm)
        {
            _dashboardPage = new DashboardPage(dashboardVm)
            {
                Title = "Dashboard",
                Icon = "icon_dashboard.png",
            };

            var curveOverviewPage = new CurveOverviewPage(curveOverviewVm)
            {
                Title = "Curves",
                Icon = "icon_tuning.png",
            };

            _settingsPage = new SettingsPage(settingsVm)
            {
                Title = "Settings",
                Icon = "icon_settings.png"
            };


            // _tuningPage wraps the curve overview page and gets its back-button title, text
            // colour and hidden bar here; the tab added below is curveOverviewPage itself, not
            // this wrapper.
            _tuningPage = new NavigationPage(curveOverviewPage);

            NavigationPage.SetBackButtonTitle(this, "Cancel");
            _tuningPage.SetValue(NavigationPage.BackButtonTitleProperty, "Cancel");
            _tuningPage.SetValue(NavigationPage.BarTextColorProperty, Color.White);
            
            Style = SharedStyles.GetStyle(SharedStylesEnum.TabsWithBackgroundColor );
            NavigationPage.SetHasNavigationBar(_tuningPage, false);
            Children.Add(_dashboardPage);
            Children.Add(curveOverviewPage);
            Children.Add(_settingsPage);
            NavigationPage.SetHasNavigationBar(this, false);
        }

        public void ShowSettings()
        {
            CurrentPage = Children[2];
        }

        public void ShowCurveOverview()
        {
            CurrentPage = Children[1];
        }

        /// <summary>
        /// Because the method is async void, callers cannot await the push, and an exception from
        /// it is not returned to them. The title follows the curve type: Advance gives Advance
        /// curve, and any other type gives Vacuum curve.
        /// </summary>
        public async void ShowEditCurve(ViewModels.EditCurveViewModel editCurveViewModel )
        {
            if (_editCurvePage == null)
            {
                _editCurvePage = new EditCurvePage
                {
                    Title = "Edit curve",
                };
            }

            string title = (editCurveViewModel.CurveType == Model.IgnitionCurveType.Advance ? "Advance curve" : "Vacuum curve");
            _editCurvePage.Title = title;
            _editCurvePage.EditCurveViewModel = editCurveViewModel;
            
            PoppedNavigation navigation = new PoppedNavigation(_editCurvePage,editCurveViewModel.CancelCommand  )
            {
                Title = title,
                BarTextColor = Color.White,            
            };

            // The Done action is empty, so the button's only work is the view model's SaveCommand.
            ToolbarItem item = new ToolbarItem("Done", "", () =>
            {
            });
            item.Command = editCurveViewModel.SaveCommand;
            navigation.ToolbarItems.Add(item);
            

            await App.Navigation.PushAsync(navigation, true);
        }

        public async void ShowSaveCurveFile(ViewModels.SaveCurveFileViewModel saveCurveFileViewModel)
        {
            // IsEditInformation selects both the title and the button caption: Edit curve
            // information with Done, or Save file with Save.
            string title = (saveCurveFileViewModel.IsEditInformation ? "Edit curve information" : "Save file");
            string saveButtonCaption = (saveCurveFileViewModel.IsEditInformation ? "Done" : "Save");
            
            if (_saveCurveFilePage == null)
            {
                _saveCurveFilePage = new SaveCurveFilePage
                {
                    Title = title,
                };
            }

            _saveCurveFilePage.Title = title;
            _saveCurveFilePage.ViewModel = saveCurveFileViewModel;


            PoppedNavigation navigation = new PoppedNavigation(_saveCurveFilePage, saveCurveFileViewModel.CancelCommand)
            {
                Title = _saveCurveFilePage.Title,
                BarTextColor = Color.White
            };

            // The Command saves first; this action then stores the page fields, which the fields
            // have already handed to the view model as they were typed.
            ToolbarItem item = new ToolbarItem(saveButtonCaption, "", () =>
            {
                _saveCurveFilePage.StoreFields();
            });
            item.Command = saveCurveFileViewModel.SaveCommand;
            navigation.ToolbarItems.Add(item);

            await App.Navigation.PushAsync(navigation, true);
        }

        /// <summary>
        /// The file list gets no toolbar button, and leaving it by popping runs CancelCommand
        /// through PoppedNavigation.
        /// </summary>
        public async void ShowOpenCurveFile(ViewModels.CurveFileListViewModel curveFileListViewModel)
        {
            if (_curveFileListPage == null)
            {
                _curveFileListPage = new CurveFileListPage
                {
                    Title = "Curve Files"
                };
            }

            _curveFileListPage.ViewModel = curveFileListViewModel;

            
            PoppedNavigation navigation = new PoppedNavigation(_curveFileListPage, curveFileListViewModel.CancelCommand)
            {
                Title = _curveFileListPage.Title,
                BarTextColor = Color.White
            };
            
            await App.Navigation.PushAsync(navigation, true);
        }
    }
}
