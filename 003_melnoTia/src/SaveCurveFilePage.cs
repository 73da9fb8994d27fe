/*
 * Shows a form of six text fields describing a curve file and keeps them in step with a
 * SaveCurveFileViewModel. When a view model arrives, LoadFields copies its six values into the
 * fields, and StoreFields copies all six back. In between, changes the view model raises for
 * FileName or Author are written into their fields. Brand, Model, Engine and Comments are only
 * read at load.
 */
using System.ComponentModel;
using _123FormsControls;
using _123FormsControls.Views;
using _123Helpers;
using _melnoTia.ViewModels;
using Xamarin.Forms;

namespace _melnoTia
{
	public class SaveCurveFilePage : BaseContentPage<SaveCurveFileViewModel>
    {
        private static SystemLog _log = new SystemLog(typeof(SaveCurveFilePage));

        private StringEntryField _fileNameEntry;
        private StringEntryField _authorEntry;
        private StringEntryField _modelEntry;
        private StringEntryField _brandEntry;
        private StringEntryField _engineEntry;
        private StringEntryField _commentsEntry;

        public SaveCurveFilePage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "Cancel");

            var layout = new FieldLayout();

            var label = this.GetCardTitleLabel("Curve information");
            // Each field also hands its text to the view model as it is typed, so the toolbar's
            // Save, whose command runs before its clicked handler (StoreFields), sees it. Only the
            // file name field takes the ".123" argument.
            _fileNameEntry =  new StringEntryField("curvefile_filename.svg", "File name", ".123", x => this.ViewModel.FileName = x, x => this.ViewModel.FileName = x);
            _authorEntry = new StringEntryField("curvefile_author.svg", "Author", null, x => this.ViewModel.Author = x, x => this.ViewModel.Author = x);
            _brandEntry = new StringEntryField("curvefile_brand.svg", "Brand", null, x => this.ViewModel.Brand = x, x => this.ViewModel.Brand = x);
            _modelEntry = new StringEntryField("curvefile_model.svg", "Model", null, x => this.ViewModel.Model = x, x => this.ViewModel.Model = x);
            _engineEntry = new StringEntryField("curvefile_engine.svg", "Engine", null, x => this.ViewModel.Engine = x, x => this.ViewModel.Engine = x);
            _commentsEntry = new StringEntryField("curvefile_comments.svg", "Comments", null, x => this.ViewModel.Comments = x, x => this.ViewModel.Comments = x);

            layout.AddItem(label, false);
            layout.AddItem(_fileNameEntry, false);
            layout.AddItem(_authorEntry, false);
            layout.AddItem(_brandEntry, false);
            layout.AddItem(_modelEntry, false);
            layout.AddItem(_engineEntry, false);
            layout.AddItem(_commentsEntry, false);

            var frame = this.GetFrame(layout);

            // The single card sits in a vertical stack inside a ScrollView, so the six fields can
            // scroll when they do not fit the screen.
            var outerlayout = new StackLayout { Orientation = StackOrientation.Vertical };
            outerlayout.Children.Add(frame);

            var scroll = new ScrollView
            {
                Content = outerlayout
            };
            this.Content = scroll;
        }


        protected override void OnViewModelChanged(SaveCurveFileViewModel vm)
        {
            // LoadFields returns at once when the view model is null, so clearing it leaves the
            // fields showing their last text.
            LoadFields();
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
        }




        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            base.OnViewModelPropertyChanged(sender, propertyChangedEventArgs);
            // Property names are matched as literal strings, so they must equal the view model's
            // property names exactly.
            switch (propertyChangedEventArgs.PropertyName)
            {
                case "FileName":
                    _fileNameEntry.Text = this.ViewModel.FileName;
                    break;

                case "Author":
                    _authorEntry.Text = this.ViewModel.Author;
                    break;
            }
        }

        public void StoreFields()
        {
            // Overwrites all six view model values with the fields' current text, including fields
            // the user did not touch. Unlike LoadFields there is no null check, so a view model
            // must be set.
            var vm = this.ViewModel;

            vm.FileName = _fileNameEntry.Text;
            vm.Author = _authorEntry.Text;
            vm.Brand = _brandEntry.Text;
            vm.Model = _modelEntry.Text;
            vm.Engine = _engineEntry.Text;
            vm.Comments = _commentsEntry.Text;
        }

        private void LoadFields()
        {
            var vm = this.ViewModel;
            if (vm == null) return;

            _fileNameEntry.Text = vm.FileName;
            _authorEntry.Text = vm.Author;
            _brandEntry.Text = vm.Brand;
            _modelEntry.Text = vm.Model;
            _engineEntry.Text = vm.Engine;
            _commentsEntry.Text = vm.Comments;
        }

        protected override bool OnBackButtonPressed()
        {
            // Cancel runs with a null parameter, and returning false lets the normal back
            // navigation go ahead afterwards.
            this.ViewModel.CancelCommand.Execute(null);
            return false;
        }
    }
}
