/*
 * Drives the app's view models and pages through user-level actions and checks the values,
 * navigation stack and toast messages that follow. Picker and curve-editor tests run their actions
 * inside TheApp.Touch and then read the pushed page from the top of
 * App.Navigation.NavigationStack. The curve tests share the app's tuning overview and open its
 * advance curve through one helper. Entry and layout tests build controls directly after
 * TheApp.Start.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using _123FormsControls;
using _123FormsControls.ViewModels;
using _123FormsControls.Views;
using _123Helpers;
using _melnoTia;
using _melnoTia.Model;
using _melnoTia.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The app and its view model come from the shared TheApp fixture, so state such as the battery
    /// setting persists across tests that use it.
    /// </summary>
    public class AppPagesTests
    {
        readonly App _app = TheApp.App;
        readonly AppViewModel _vm = TheApp.ViewModel;

        [Fact]
        public void PickedBatteryOptionReachesItsCommandAndTheSettings()
        {
            var battery = _vm.SettingsViewModel.BatteryScale;
            Assert.Equal(new[] { "6 Volt", "12 Volt" }, battery.Options);
            PickerContentPage picker = null;
            // Tapping the setting pushes a picker page, which is read from the top of the
            // navigation stack; choosing the "6 Volt" row by title is what sets the value.
            TheApp.Touch(() =>
            {
                battery.OnTapped();
                picker = (PickerContentPage)App.Navigation.NavigationStack.Last();
                var list = (ListView)picker.Content;
                list.SelectedItem = list.ItemsSource.Cast<SingleOptionViewModel>().Single(o => o.Title == "6 Volt");
            });
            // One selection must update three places: the stored settings, the picker view model
            // and its subtitle text.
            Assert.Equal(BatteryScaleEnum.Volt6, _vm.Settings.BatteryScale);
            Assert.Equal(BatteryScaleEnum.Volt6, battery.SelectedOption);
            Assert.Equal("6 Volt", battery.SubTitle);
            // Choosing an option must also pop the picker page.
            Assert.DoesNotContain(picker, App.Navigation.NavigationStack);
        }
    }

    /// <summary>
    /// The entry and layout rules that the curve editor and the file pages rest on.
    /// </summary>
    public class EntryControlTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so TheApp.Start runs before every test in
        /// this class.
        /// </summary>
        public EntryControlTests()
        {
            TheApp.Start();
        }

        [Fact]
        public void ScaledEntryShowsTheNumberTyped()
        {
            // With DivideBy 10, the typed text "2.5" is stored as 25, and the entry still shows
            // the text as typed.
            var entry = new DoubleEntryViewModel { DivideBy = 10, Maximum = 1000 };
            entry.UpdateValue("2.5");
            Assert.Equal(25, entry.Value);
            Assert.Equal("2.5", entry.Text);
        }

        [Fact]
        public void FieldLayoutShowsAnyItemsSourceOnceItHasATemplateAndNothingForNull()
        {
            // Items are assigned before the template to check that children appear only once a
            // template exists: two strings then give two children.
            var layout = new FieldLayout { AddSeparator = false, ItemsSource = new ObservableCollection<string> { "a", "b" } };
            layout.ItemDataTemplate = new DataTemplate(typeof(Label));
            Assert.Equal(2, layout.Children.Count);
            // A plain List, not only an ObservableCollection, must rebuild the children; null must
            // clear them.
            layout.ItemsSource = new List<string> { "c" };
            Assert.Single(layout.Children);
            layout.ItemsSource = null;
            Assert.Empty(layout.Children);
        }
    }

    public class EditCurveTests
    {
        /// <summary>
        /// Each test opens the editor from this same tuning overview.
        /// </summary>
        readonly CurveOverviewViewModel _overview = TheApp.ViewModel.TuningViewModel;

        public EditCurveTests()
        {
            // Runs before each test, so every curve test starts with TheApp.Offline.
            TheApp.Offline();
        }

        /// <summary>
        /// Shows the default timing on the overview and opens its advance curve in the editor page.
        /// </summary>
        EditCurveViewModel OpenAdvanceCurve()
        {
            // Showing a fresh default timing first makes each test edit the same six-point advance
            // curve, whatever the previous test saved.
            TheApp.Touch(() =>
            {
                _overview.ShowIgnitionTiming(_overview.CreateDefaultIgnitionTiming(), false);
                _overview.EditAdvanceCurveCommand.Execute(null);
            });
            // The editor is pushed wrapped in a NavigationPage whose root page must be bound to
            // the overview's own EditCurveViewModel.
            var page = (NavigationPage)App.Navigation.NavigationStack.Last();
            Assert.Same(_overview.EditCurveViewModel, ((EditCurvePage)page.RootPage).EditCurveViewModel);
            return _overview.EditCurveViewModel;
        }

        static int[] XValues(IgnitionCurve curve) => curve.Points.Select(p => p.XValue).ToArray();

        [Fact]
        public void PointsAreAddedChangedAndDeleted()
        {
            var editor = OpenAdvanceCurve();
            Assert.Equal("Advance curve", editor.Title);
            Assert.Equal(new[] { 500, 1000, 1500, 2500, 4000, 8000 }, editor.Points.Select(p => p.XValue.Value));

            // Adding a point on the default curve inserts 6000 between 4000 and 8000 at 29
            // degrees.
            TheApp.Touch(() => editor.AddPointCommand.Execute(null));
            Assert.Equal(new[] { 500, 1000, 1500, 2500, 4000, 6000, 8000 }, XValues(editor.Curve));
            Assert.Equal(29.0, editor.Curve.Points[5].Degrees);

            TheApp.Touch(() =>
            {
                // Moving point 2 from 1000 to 2000 re-sorts the curve to 500, 1500, 2000, and the
                // point numbers are renumbered 1, 2, 3.
                editor.Points[1].XValue.UpdateValue("2000");
                editor.Points[0].Degrees.UpdateValue("4.4");
            });
            Assert.Equal(new[] { 500, 1500, 2000, 2500, 4000, 6000, 8000 }, XValues(editor.Curve));
            Assert.Equal(new[] { 1, 2, 3 }, editor.Points.Take(3).Select(p => p.No));
            Assert.Equal(4.4, editor.Curve.Points[0].Degrees, 6);

            // After the re-sort, Points[2] is the 2000 point, so deleting it leaves six points.
            TheApp.Touch(() => editor.Points[2].DeletePointCommand.Execute(null));
            Assert.Equal(new[] { 500, 1500, 2500, 4000, 6000, 8000 }, XValues(editor.Curve));
            Assert.Equal(6, editor.Points.Count);
        }

        [Fact]
        public void InvalidPointIsRefusedWithItsMessage()
        {
            var editor = OpenAdvanceCurve();

            // Moving the last point off 8000 must be refused with a toast, and both the curve and
            // the entry keep 8000.
            TheApp.Touch(() => editor.Points[5].XValue.UpdateValue("7000"));

            Assert.Equal("Advance curve: the last point must be at 8000", TheApp.Toasts.Last());
            Assert.Equal(new[] { 500, 1000, 1500, 2500, 4000, 8000 }, XValues(editor.Curve));
            Assert.Equal(8000, editor.Points[5].XValue.Value);
        }

        [Fact]
        public void SaveHandsTheCurveBackAndCancelLeavesItUnchanged()
        {
            var editor = OpenAdvanceCurve();
            var page = App.Navigation.NavigationStack.Last();
            TheApp.Touch(() =>
            {
                editor.AddPointCommand.Execute(null);
                // The back button discards the edit: the curve keeps its six points and the page
                // is popped.
                TheApp.App.MainPage.SendBackButtonPressed();
            });
            Assert.Equal(6, _overview.DisplayCurve.AdvanceCurve.Points.Count);
            Assert.DoesNotContain(page, App.Navigation.NavigationStack);

            editor = OpenAdvanceCurve();
            page = App.Navigation.NavigationStack.Last();
            TheApp.Touch(() =>
            {
                editor.AddPointCommand.Execute(null);
                // "Done" hands the seven-point curve back, and the vacuum curve keeps its five
                // points.
                page.ToolbarItems.Single(i => i.Text == "Done").Command.Execute(null);
            });
            Assert.Equal(new[] { 500, 1000, 1500, 2500, 4000, 6000, 8000 }, XValues(_overview.DisplayCurve.AdvanceCurve));
            Assert.Equal(5, _overview.DisplayCurve.VacuumCurve.Points.Count);
            Assert.DoesNotContain(page, App.Navigation.NavigationStack);
        }

        [Fact]
        public void LimitOutsideItsRangeIsRefused()
        {
            var editor = OpenAdvanceCurve();
            // A typed 5520 is shown as 5500.
            TheApp.Touch(() => editor.LimitSetting.UpdateValue("5520"));
            Assert.Equal("5500", editor.LimitSetting.Text);
            TheApp.Touch(() =>
            {
                editor.LimitSetting.UpdateValue("9000");
                editor.SaveCommand.Execute(null);
            });
            // 9000 is refused on save, so the entry and the overview's MaxRPM both stay at 5500.
            Assert.Equal("'9000' is above maximum 8000", TheApp.Toasts.Last());
            Assert.Equal(5500, editor.LimitSetting.Value);
            Assert.Equal(5500, _overview.DisplayCurve.MaxRPM);
        }
    }
}
