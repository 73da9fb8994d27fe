/*
 * Drives the Curves tab end to end through the view models held by TheApp.ViewModel. It reads the
 * ignition curve from the simulated unit, edits it and writes it back, and saves, opens, shares,
 * copies and deletes curve files in the documents folder. It also opens files handed in from
 * outside. UI actions go through TheApp.Touch; asynchronous results are awaited with TheApp.Until,
 * or by watching TheApp.Lines for a toast after a remembered count. Tests that change the unit
 * restore it with PutBack, and tests that write files delete them in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using _123FormsControls.Views;
using _melnoTia;
using _melnoTia.Model;
using _melnoTia.Service;
using _melnoTia.ViewModels;
using OxyPlot.Series;
using Stubs;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Curves tab through its view models as the app joins them, the unit of stubs/Unit
    /// taking part when connected.
    /// </summary>
    public class CurvesTests
    {
        /// <summary>
        /// Both are taken from TheApp.ViewModel, not built per test, so each test sets the shown
        /// file and curve itself before relying on them.
        /// </summary>
        readonly CurveOverviewViewModel _overview = TheApp.ViewModel.TuningViewModel;
        readonly ITuneFileService _files = TheApp.ViewModel.FileService;

        static int Seen()
        {
            // The count is taken under the same lock that After uses, so it marks a point from
            // which After looks only at later lines.
            lock (TheApp.Lines)
            {
                return TheApp.Lines.Count;
            }
        }

        /// <summary>
        /// Waits for the phone to report the line after the first <paramref name="seen"/> lines.
        /// </summary>
        static void After(int seen, string line)
        {
            // Skip(seen) stops an identical toast from an earlier step, such as a previous "Curves
            // read", from ending the wait early.
            TheApp.Until(() => { lock (TheApp.Lines) { return TheApp.Lines.Skip(seen).Contains(line); } }, line);
        }

        static void Toolbar(string text)
        {
            // The item is looked up by text on the top page of the navigation stack; Single throws
            // if that page has none, or more than one, with that text.
            TheApp.Touch(() => App.Navigation.NavigationStack.Last().ToolbarItems.Single(i => i.Text == text).Command.Execute(null));
        }

        static double[] Degrees(IgnitionCurve curve) => curve.Points.Select(p => p.Degrees).ToArray();

        /// <summary>
        /// The plot is expected to hold exactly one series, and that series must be a LineSeries;
        /// otherwise Single or the cast throws.
        /// </summary>
        static double[] PlotDegrees(OxyPlot.PlotModel plot) => ((LineSeries)plot.Series.Single()).Points.Select(p => p.Y).ToArray();

        /// <summary>
        /// Runs the editor's command on the overview and changes the X (unless null) and the
        /// degrees of the points given by index, then adds the points asked for and taps Done.
        /// </summary>
        void Edit(Command command, int add, params (int Point, string X, string Degrees)[] changes)
        {
            // The changes are applied before any points are added, so the indexes refer to the
            // curve's points as the editor opened them.
            TheApp.Touch(() => command.Execute(null));
            // Read after the command has run, so this is the editor that the command opened.
            var editor = _overview.EditCurveViewModel;
            TheApp.Touch(() =>
            {
                foreach (var change in changes)
                {
                    if (change.X != null)
                    {
                        editor.Points[change.Point].XValue.UpdateValue(change.X);
                    }
                    editor.Points[change.Point].Degrees.UpdateValue(change.Degrees);
                }
                for (var i = 0; i < add; i++)
                {
                    editor.AddPointCommand.Execute(null);
                }
            });
            Toolbar("Done");
        }

        /// <summary>
        /// Opens the file list and waits until it lists every curve file.
        /// </summary>
        CurveFileListViewModel OpenList()
        {
            // The expected count comes from the service before the list opens; the list fills
            // asynchronously, so the wait ends once it holds that many files.
            var count = _files.GetFiles().Count;
            TheApp.Touch(() => _overview.OpenFileCurveCommand.Execute(null));
            var list = _overview.CurveFileListViewModel;
            TheApp.Until(() => list.Files.Count == count, "the file list");
            return list;
        }

        static void Select(CurveFileListViewModel list, string fileName, Command command)
        {
            TheApp.Touch(() =>
            {
                // Single throws if no listed file, or more than one, has that name.
                list.SelectFile(list.Files.Single(f => f.FileName == fileName));
                command.Execute(null);
            });
        }

        /// <summary>
        /// The service's files are looked for here when the tests check the disk directly and the
        /// shared attachment.
        /// </summary>
        static string Documents(string fileName) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), fileName);

        /// <summary>
        /// Puts the unit's curve back as unit.txt has it, and the app's copy of it, for the tests
        /// that follow.
        /// </summary>
        static void PutBack(IgnitionTiming original)
        {
            var done = new TaskCompletionSource<Exception>();
            // A null exception passed to the callback means the store succeeded; TheApp.Wait takes
            // that result from the task.
            TheApp.Tune.Service.StoreIgnitionTiming(TheApp.Tune.IgnitionCurve1, original, e => done.TrySetResult(e));
            Assert.Null(TheApp.Wait(done.Task));
            // Setting the app's copy as well keeps the shown unit curve in step with the unit
            // without another read.
            TheApp.Touch(() => TheApp.Tune.IgnitionCurve1 = original);
        }

        [Fact]
        public void CurveIsReadEditedWrittenAndReadBack()
        {
            TheApp.Connect();
            TheApp.Touch(() =>
            {
                // A default curve with no file is shown first, so the read meets unwritten changes
                // and asks; Discard lets it go on.
                _overview.CurveFileViewModel = new CurveFileViewModel(null);
                _overview.ShowIgnitionTiming(_overview.CreateDefaultIgnitionTiming(), false);
            });

            // The count is taken before the command, so only a toast from this read can end the
            // wait.
            var seen = Seen();
            TheApp.Touch(() => _overview.ReadCurveCommand.Execute(null));
            TheApp.Dialog("Unwritten changes").Press("Discard");
            After(seen, "[toast] Curves read");
            // Copied, so that the edits below leave the values that PutBack restores untouched.
            var original = TheApp.Tune.IgnitionCurve1.Copy();
            var shown = _overview.DisplayCurve;
            // These are the unit's advance degrees, rounded to one decimal.
            Assert.Equal(new[] { 0, 0, 7, 14.6, 23.4, 29, 29 }, Degrees(shown.AdvanceCurve).Select(d => Math.Round(d, 1)));
            // Each plot shows exactly the degrees of the displayed curve it belongs to.
            Assert.Equal(Degrees(shown.AdvanceCurve), PlotDegrees(_overview.AdvanceCurvePlot));
            Assert.Equal(Degrees(shown.VacuumCurve), PlotDegrees(_overview.VacuumCurvePlot));
            Assert.Equal((6000, 1500), (shown.MaxRPM, shown.StartVacuumRPM));

            // What is typed goes on the unit's steps (50 RPM, 0.2 degrees), as does an added point:
            // halfway between 100 kP at 0 and 200 kP at -5 degrees.
            Edit(_overview.EditAdvanceCurveCommand, 0, (2, "1720", "8"), (3, null, "9.5"));
            Edit(_overview.EditVacuumCurveCommand, 1, (2, null, "12"), (6, null, "-5"));
            // Copied before the store, to compare with what is read back later.
            var written = _overview.DisplayCurve.Copy();
            // Traced: 1720 lies between 1700 and 1750 and goes to 1700; 9.5 lies halfway between
            // 9.4 and 9.6 and becomes 9.6; the added vacuum point sits at index 6 at -2.6, not the
            // plain halfway value of -2.5.
            Assert.Equal((1700, 9.6, -2.6), (written.AdvanceCurve.Points[2].XValue, Math.Round(written.AdvanceCurve.Points[3].Degrees, 6), Math.Round(written.VacuumCurve.Points[6].Degrees, 6)));
            // A snapshot of the unit's first 0x20 addresses, to find which of them the store
            // changes.
            var before = Enumerable.Range(0, 0x20).Select(TheApp.Unit.Read).ToArray();
            seen = Seen();
            TheApp.Touch(() => _overview.StoreCurveCommand.Execute(null));
            After(seen, "[toast] Ignition timing stored");
            // Of the first 0x20 addresses, only these three change.
            Assert.Equal(new[] { 0x06, 0x07, 0x09 }, Enumerable.Range(0, 0x20).Where(a => TheApp.Unit.Read(a) != before[a]));
            // Worked: 1700 / 50 = 34 at 0x06, 8 × 5 = 40 at 0x07, and 9.6 × 5 = 48 at 0x09, so X
            // is stored in 50 RPM units and degrees in fifths.
            Assert.Equal(new[] { 1700 / 50, 8 * 5, 48 }, new[] { 0x06, 0x07, 0x09 }.Select(a => (int)TheApp.Unit.Read(a)));

            seen = Seen();
            TheApp.Touch(() => _overview.ReadCurveCommand.Execute(null));
            After(seen, "[toast] Curves read");
            // The curve read back equals the one written, and writing is no longer offered because
            // the shown curve matches the unit.
            Assert.False(_overview.DisplayCurve.IsDifferent(written));
            Assert.False(_overview.StoreCurveCommand.CanExecute(null));
            PutBack(original);
        }

        [Fact]
        public void ShownCurveIsSavedToAFileWithItsInformationReopenedAndItsInformationChanged()
        {
            TheApp.Offline();
            var timing = _overview.CreateDefaultIgnitionTiming();
            try
            {
                TheApp.Touch(() =>
                {
                    _overview.CurveFileViewModel = new CurveFileViewModel(null);
                    _overview.ShowIgnitionTiming(timing, false);
                });
                TheApp.Touch(() => _overview.EditCurveInformationCommand.Execute(null));
                var information = _overview.EditCurveFileViewModel;
                Assert.Equal("Edit curve information", App.Navigation.NavigationStack.Last().Title);
                TheApp.Touch(() =>
                {
                    // The name is typed without an extension; the file appears as saved.123.
                    information.FileName = "saved";
                    (information.Author, information.Brand, information.Model, information.Engine, information.Comments) = ("Ann", "Volvo", "P1800", "B18", "first try");
                });
                Toolbar("Done");
                TheApp.Touch(() => _overview.SaveFileCurveCommand.Execute(null));
                var saved = _files.GetFile("saved.123").IgnitionTiming;
                Assert.False(saved.IsDifferent(timing));
                Assert.Equal("Ann Volvo P1800 B18 first try", string.Join(" ", saved.Description.Author, saved.Description.Brand, saved.Description.Model, saved.Description.Engine, saved.Description.Comments));
                // Saving remembers the author for the next new file.
                Assert.Equal("Ann", TheApp.ViewModel.Settings.LastAuthor);

                // The shown curve and file are cleared, so anything shown after opening must come
                // from the file on disk.
                TheApp.Touch(() =>
                {
                    _overview.CurveFileViewModel = new CurveFileViewModel(null);
                    _overview.ShowIgnitionTiming(null, false);
                });
                var list = OpenList();
                Select(list, "saved.123", list.OpenCurveFileCommand);
                Assert.False(_overview.DisplayCurve.IsDifferent(timing));
                Assert.Equal("P1800", _overview.DisplayCurve.Description.Model);
                Assert.Equal("saved.123", _overview.CurveFileViewModel.FileName);
                // Opening a file closes the list page: no NavigationPage with a CurveFileListPage
                // root is left on the stack.
                Assert.DoesNotContain(App.Navigation.NavigationStack, p => (p as NavigationPage)?.RootPage is CurveFileListPage);

                TheApp.Touch(() => _overview.EditCurveInformationCommand.Execute(null));
                TheApp.Touch(() => _overview.EditCurveFileViewModel.Model = "Amazon");
                Toolbar("Done");
                // Declined, the file keeps what it held and no toast says it was saved; the answer
                // reaches the save through two awaits.
                TheApp.Touch(() => _overview.SaveFileCurveCommand.Execute(null));
                // Toasts are counted before the answer, so only a toast caused by this save would
                // be seen.
                var toasts = TheApp.Toasts.Count;
                TheApp.Dialog("Overwrite file?").Press("Cancel");
                // Without these turns, the empty-toast check could pass before a toast from the
                // declined save would have appeared.
                TheApp.Touch(() => { });
                TheApp.Touch(() => { });
                Assert.Empty(TheApp.Toasts.Skip(toasts));
                Assert.Equal("P1800", _files.GetFile("saved.123").IgnitionTiming.Description.Model);
                TheApp.Touch(() => _overview.SaveFileCurveCommand.Execute(null));
                TheApp.Dialog("Overwrite file?").Press("Overwrite");
                // The accepted overwrite is written asynchronously, so the test waits for the file
                // to change.
                TheApp.Until(() => _files.GetFile("saved.123").IgnitionTiming.Description.Model == "Amazon", "the changed information in the file");
            }
            finally
            {
                // File.Delete does not throw for a missing file, so cleanup also works when the
                // test failed before saving.
                File.Delete(Documents("saved.123"));
            }
        }

        [Fact]
        public void AFileIsSavedWhileTheUnitIsConnectedBeforeItsCurveIsRead()
        {
            // After Connect and then Offline, the unit's engine is set to 2000 RPM before
            // Bluetooth comes back, so the reconnection meets a running engine.
            TheApp.Connect();
            TheApp.Offline();
            TheApp.Unit.SetEngine(2000);
            var file = new TunePlusFile { FileName = "running.123", IgnitionTiming = _overview.CreateDefaultIgnitionTiming() };
            var described = file.IgnitionTiming.Copy();
            described.Description.Comments = "richer";
            try
            {
                // The engine runs, so the app reads no curve from the unit.
                Radio.SetBluetooth(true);
                TheApp.Until(() => TheApp.Tune.Connected && TheApp.Tune.RPM > 1900, "the unit connected with its engine running");
                // With no curve read from the unit, the save below must not depend on one.
                Assert.Null(TheApp.Tune.IgnitionCurve1);
                TheApp.Touch(() =>
                {
                    // The file is shown first; the copy differing only in its comments then makes
                    // it unsaved, and the save runs within the same Touch.
                    _overview.ShowFile(new CurveFileViewModel(file));
                    _overview.ShowIgnitionTiming(described, false);
                    _overview.SaveFileCurveCommand.Execute(null);
                });
                Assert.Equal("richer", _files.GetFile("running.123").IgnitionTiming.Description.Comments);
                Assert.Contains("Saved curve file: 'running.123'", TheApp.Toasts);
            }
            finally
            {
                // Going offline again keeps the running-engine connection from carrying into later
                // tests.
                TheApp.Offline();
                File.Delete(Documents("running.123"));
            }
        }

        [Fact]
        public void FileIsCreatedSharedCopiedAndDeletedAfterConfirmation()
        {
            TheApp.Offline();
            try
            {
                // The author of the last file saved, as an earlier session kept it.
                TheApp.ViewModel.Settings.LastAuthor = "Bob";
                var list = OpenList();
                TheApp.Touch(() => list.CreateCurveFileCommand.Execute(null));
                // The create command pushes a NavigationPage whose root is a SaveCurveFilePage,
                // with its author already filled from the setting.
                var create = ((SaveCurveFilePage)((NavigationPage)App.Navigation.NavigationStack.Last()).RootPage).ViewModel;
                Assert.Equal("Bob", create.Author);
                TheApp.Touch(() => create.FileName = "base");
                Toolbar("Save");
                // ".123" is added to the typed name, and the new file becomes the shown one.
                Assert.Equal("base.123", _overview.CurveFileViewModel.FileName);
                Assert.False(_files.GetFile("base.123").IgnitionTiming.IsDifferent(_overview.DisplayCurve));
                Assert.Equal("Bob", _files.GetFile("base.123").IgnitionTiming.Description.Author);

                // Another file under the same name, the overwrite declined: nothing is written,
                // and no toast says it was.
                list = OpenList();
                TheApp.Touch(() => list.CreateCurveFileCommand.Execute(null));
                var again = (NavigationPage)App.Navigation.NavigationStack.Last();
                TheApp.Touch(() => ((SaveCurveFilePage)again.RootPage).ViewModel.FileName = "base");
                var toasts = TheApp.Toasts.Count;
                Toolbar("Save");
                TheApp.Dialog("Overwrite file?").Press("Cancel");
                // Even when the overwrite is declined, the save page closes, so the test waits for
                // that before checking.
                TheApp.Until(() => !App.Navigation.NavigationStack.Contains(again), "the save page closed");
                TheApp.Touch(() => { });
                Assert.Empty(TheApp.Toasts.Skip(toasts));
                // The shown file is unchanged by the declined save.
                Assert.Equal("base.123", _overview.CurveFileViewModel.FileName);
                TheApp.Touch(() => list.CancelCommand.Execute(null));

                list = OpenList();
                Select(list, "base.123", list.ShareCurveFileCommand);
                // Sharing sends an intent whose only attachment is the file's full path in the
                // documents folder.
                Assert.Equal(Documents("base.123"), Phone.Intents.Last().Target.Attachments.Single());

                // Copying proposes the name base(copy).123, and Save keeps it.
                TheApp.Touch(() => list.CopyCurveFileCommand.Execute(null));
                Toolbar("Save");
                Assert.True(File.Exists(Documents("base(copy).123")));
                Assert.Contains(list.Files, f => f.FileName == "base(copy).123");

                Select(list, "base(copy).123", list.DeleteCurveFileCommand);
                // Nothing is deleted until the dialog is answered.
                Assert.True(File.Exists(Documents("base(copy).123")));
                TheApp.Dialog("Delete curve file").Press("Delete");
                TheApp.Until(() => !File.Exists(Documents("base(copy).123")), "the copy deleted");
                // Checked through Touch, after the list has dropped the deleted file.
                TheApp.Touch(() => Assert.DoesNotContain(list.Files, f => f.FileName == "base(copy).123"));
                TheApp.Touch(() => list.CancelCommand.Execute(null));
            }
            finally
            {
                // Both files are deleted whether or not they were made, since File.Delete ignores
                // a missing file.
                File.Delete(Documents("base.123"));
                File.Delete(Documents("base(copy).123"));
            }
        }

        [Fact]
        public void WhatIsTypedIsSavedByTheToolbarsSaveWithoutDone()
        {
            TheApp.Offline();
            try
            {
                var list = OpenList();
                TheApp.Touch(() => list.CreateCurveFileCommand.Execute(null));
                var page = (NavigationPage)App.Navigation.NavigationStack.Last();
                TheApp.Touch(() =>
                {
                    // The fields are taken in page order: the first is the file name and the third
                    // is the brand.
                    var fields = page.RootPage.Descendants().OfType<StringEntryField>().ToList();
                    fields[0].Text = "typed";
                    fields[2].Text = "Saab";
                    // A tap on the toolbar item leaves the field focused, as on the phone.
                    ((IMenuItemController)page.ToolbarItems.Single(i => i.Text == "Save")).Activate();
                });
                // The typed values reach the file without Done or leaving the field.
                Assert.Equal("Saab", _files.GetFile("typed.123").IgnitionTiming.Description.Brand);
            }
            finally
            {
                File.Delete(Documents("typed.123"));
            }
        }

        [Fact]
        public void OpenedFileIsWrittenToTheUnitAndMatchedWhenReadAgain()
        {
            TheApp.Connect();
            // Copied before the edits, so PutBack can restore the unit's own curve.
            var original = TheApp.Tune.IgnitionCurve1.Copy();
            var timing = original.Copy();
            timing.AdvanceCurve.Points[4].Degrees = 25;
            timing.Description = new TunePlusDescription { Author = "Ann" };
            // The file is written straight through the service, with only the author in its
            // description.
            _files.SaveFile(new TunePlusFile { FileName = "unit.123", IgnitionTiming = timing });
            try
            {
                var list = OpenList();
                Select(list, "unit.123", list.OpenCurveFileCommand);
                var seen = Seen();
                TheApp.Touch(() => _overview.StoreCurveCommand.Execute(null));
                After(seen, "[toast] Ignition timing stored");
                // 25 degrees is stored as 25 × 5 = 125 at 0x0B.
                Assert.Equal(25 * 5, TheApp.Unit.Read(0x0B));

                // With the file cleared, the read must find the file by its curve to show unit.123
                // again.
                TheApp.Touch(() => _overview.CurveFileViewModel = new CurveFileViewModel(null));
                seen = Seen();
                TheApp.Touch(() => _overview.ReadCurveCommand.Execute(null));
                After(seen, "[toast] Curves read");
                // The read shows the saved file whose curve matches the unit's, together with that
                // file's author.
                Assert.Equal("unit.123", _overview.CurveFileViewModel.FileName);
                Assert.Equal("Ann", _overview.DisplayCurve.Description.Author);
            }
            finally
            {
                PutBack(original);
                File.Delete(Documents("unit.123"));
            }
        }

        [Fact]
        public void TheFileListIsFilledOnTheMainThread()
        {
            TheApp.Offline();
            // One file at least, so the refresh has something to list.
            _files.SaveFile(new TunePlusFile { FileName = "listed.123", IgnitionTiming = _overview.CreateDefaultIgnitionTiming() });
            try
            {
                var list = OpenList();
                var changes = 0;
                var elsewhere = 0;
                // The handler is added after OpenList, so it sees only the refresh's changes; each
                // change raised off the main thread is counted in elsewhere.
                list.Files.CollectionChanged += (s, e) =>
                {
                    elsewhere += MainLooper.IsMainThread ? 0 : 1;
                    changes++;
                };
                TheApp.Touch(() => list.RefreshFiles());
                // A refresh that clears the list and then adds each file back raises one change
                // more than the file count; for example, one file gives a clearing change plus one
                // add, which is 2, more than 1.
                TheApp.Until(() => changes > list.Files.Count, "the list filled again");
                Assert.Equal(0, elsewhere);
                TheApp.Touch(() => list.CancelCommand.Execute(null));
            }
            finally
            {
                File.Delete(Documents("listed.123"));
            }
        }

        [Fact]
        public void CurveFileFromOutsideOpensOnTheCurvesTabAndAnotherFileIsRefused()
        {
            TheApp.Offline();
            // A unique temporary folder, so the files come from outside the documents folder.
            var folder = Directory.CreateTempSubdirectory("outside").FullName;
            var timing = _overview.CreateDefaultIgnitionTiming();
            timing.MaxRPM = 7000;
            timing.Description.Brand = "Saab";
            File.WriteAllText(Path.Combine(folder, "outside.123"), TunePlusFileImportExport.ToXml(timing));
            File.WriteAllText(Path.Combine(folder, "notes.123"), "not a curve");
            try
            {
                // The first tab is selected, so that a switch to the Curves tab can be seen.
                TheApp.Touch(() => App.Main.CurrentPage = App.Main.Children[0]);
                Phone.Open(Path.Combine(folder, "outside.123"));
                // One turn lets the opened file be handled before checking.
                TheApp.Touch(() => { });
                Assert.Same(App.Main.Children[1], App.Main.CurrentPage);
                Assert.False(_overview.DisplayCurve.IsDifferent(timing));
                Assert.Equal("Saab", _overview.CurveFileViewModel.File.IgnitionTiming.Description.Brand);
                // The outside file is copied into the service's store with its contents.
                Assert.Equal(7000, _files.GetFile("outside.123").IgnitionTiming.MaxRPM);

                Phone.Open(Path.Combine(folder, "notes.123"));
                var refused = TheApp.Dialog("Open file");
                Assert.Equal("The file holds no ignition curve.", refused.Message);
                refused.Press("OK");
                // The refused file changes neither the shown file nor the store.
                Assert.Equal("outside.123", _overview.CurveFileViewModel.FileName);
                Assert.Null(_files.GetFile("notes.123"));
            }
            finally
            {
                // The folder is removed with both files, along with the imported copy.
                Directory.Delete(folder, true);
                File.Delete(Documents("outside.123"));
            }
        }
    }

    /// <summary>
    /// The rules of the Curves tab that the jobs above rest on.
    /// </summary>
    public class CurveRulesTests
    {
        readonly CurveOverviewViewModel _overview = TheApp.ViewModel.TuningViewModel;

        [Fact]
        public void WriteIsOfferedOnlyForAValidCurveThatDiffersFromTheUnits()
        {
            TheApp.Connect();
            // This is the curve as read from the unit, used unchanged as the first case.
            var unit = TheApp.Tune.IgnitionCurve1;
            var changed = unit.Copy();
            changed.VacuumCurve.Points[2].Degrees += 1;
            var broken = changed.Copy();
            // Removing the last advance point makes the curve one that may not be written.
            broken.AdvanceCurve.RemovePoint(broken.AdvanceCurve.Points.Last());

            bool CanWrite(IgnitionTiming timing)
            {
                TheApp.Touch(() => _overview.ShowIgnitionTiming(timing, false));
                return _overview.StoreCurveCommand.CanExecute(null);
            }
            // The unit's own curve differs from nothing, so writing it is not offered.
            Assert.False(CanWrite(unit));
            Assert.True(CanWrite(changed));
            Assert.False(CanWrite(broken));
        }

        [Fact]
        public void ReadingOverUnwrittenChangesCanBeCancelled()
        {
            TheApp.Connect();
            var changed = TheApp.Tune.IgnitionCurve1.Copy();
            changed.MaxRPM = 7000;
            TheApp.Touch(() =>
            {
                _overview.ShowIgnitionTiming(changed, false);
                _overview.ReadCurveCommand.Execute(null);
            });
            TheApp.Dialog("Unwritten changes").Press("Cancel");
            // One turn lets the cancelled read finish before checking that nothing changed.
            TheApp.Touch(() => { });
            Assert.Equal(7000, _overview.DisplayCurve.MaxRPM);
            Assert.True(_overview.StoreCurveCommand.CanExecute(null));
        }

        [Fact]
        public void AnOpenFileIsSavedOnlyWhenItsCurveOrInformationChanged()
        {
            TheApp.Offline();
            var file = new TunePlusFile { FileName = "open.123", IgnitionTiming = _overview.CreateDefaultIgnitionTiming() };
            TheApp.Touch(() => _overview.ShowFile(new CurveFileViewModel(file)));
            // The shown curve is the file's own, so there is nothing to save.
            Assert.False(_overview.SaveFileCurveCommand.CanExecute(null));

            var described = file.IgnitionTiming.Copy();
            described.Description.Comments = "richer";
            TheApp.Touch(() => _overview.ShowIgnitionTiming(described, false));
            Assert.True(_overview.SaveFileCurveCommand.CanExecute(null));
        }

        [Fact]
        public void DeletingTheShownFileLeavesItsCurveWithoutAFile()
        {
            TheApp.Offline();
            var file = new TunePlusFile { FileName = "shown.123", IgnitionTiming = _overview.CreateDefaultIgnitionTiming() };
            TheApp.Touch(() =>
            {
                _overview.ShowFile(new CurveFileViewModel(file));
                _overview.FileDeleted(new CurveFileViewModel(file));
            });
            // The file is dropped but its curve stays shown.
            Assert.Null(_overview.CurveFileViewModel.File);
            Assert.False(_overview.DisplayCurve.IsDifferent(file.IgnitionTiming));

            TheApp.Touch(() => _overview.EditCurveInformationCommand.Execute(null));
            // With no file, the information editor starts with an empty name, and it is cancelled
            // so that its page does not stay open.
            Assert.Equal(string.Empty, _overview.EditCurveFileViewModel.FileName);
            TheApp.Touch(() => _overview.EditCurveFileViewModel.CancelCommand.Execute(null));
        }
    }
}
