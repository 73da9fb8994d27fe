using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using _123FormsControls.Services;
using _galsaFen;
using _melnoTia.Model;
using _melnoTia.Service;
using Android.Preferences;
using Stubs;
using Xamarin.Forms;
using Xunit;
using AndroidApplication = Android.App.Application;

namespace Tests
{
    public class VersionServiceTests
    {
        [Fact]
        public void TheAppsVersionComesFromItsManifest()
        {
            TheApp.Start();
            var versions = DependencyService.Get<IVersionService>();
            Assert.Equal("1.0", versions.Version);
            Assert.Equal("1", versions.Build);
            Assert.Equal(new Version(1, 0), TheApp.ViewModel.Version);
        }
    }

    public class SettingsAndroidTests
    {
        public SettingsAndroidTests()
        {
            TheApp.Start();
        }

        [Fact]
        public void SettingsAreKeptAcrossANewInstance()
        {
            var settings = new TuneSettings(new SettingsAndroid(AndroidApplication.Context));
            Assert.True(settings.PreventLock);
            Assert.True(settings.BeepConnectDisconnect);
            Assert.False(settings.ShowSimulator);
            settings.PreventLock = false;
            settings.LastAuthor = "Ann";

            var again = new TuneSettings(new SettingsAndroid(AndroidApplication.Context));
            Assert.False(again.PreventLock);
            Assert.True(again.BeepConnectDisconnect);
            Assert.Equal("Ann", again.LastAuthor);
            var stored = PreferenceManager.GetDefaultSharedPreferences(AndroidApplication.Context).GetString("LastAuthor", null);
            Assert.NotNull(stored);
            Assert.NotEqual("Ann", stored);
        }

        [Fact]
        public void AnEmptyStringIsKeptAsEmpty()
        {
            var settings = new TuneSettings(new SettingsAndroid(AndroidApplication.Context));
            settings.SetLastFile("00042", "race.123");
            settings.SetLastFile("00042", string.Empty);
            Assert.Equal(string.Empty, new TuneSettings(new SettingsAndroid(AndroidApplication.Context)).GetLastFile("00042"));
        }
    }

    public class TuneFileServiceTests
    {
        public TuneFileServiceTests()
        {
            TheApp.Start();
        }

        static IgnitionTiming Timing()
        {
            var advance = new IgnitionCurve(IgnitionCurveType.Advance, 1);
            advance.InsertPoint(500, 0, false);
            advance.InsertPoint(3000, 28, false);
            var vacuum = new IgnitionCurve(IgnitionCurveType.Vacuum, 1);
            vacuum.InsertPoint(30, 0, false);
            vacuum.InsertPoint(70, 8, false);
            return new IgnitionTiming(1, advance, vacuum)
            {
                MaxRPM = 6000,
                StartVacuumRPM = 1000,
                Description = new TunePlusDescription { Author = "Ann", DateModified = DateTime.Today }
            };
        }

        [Fact]
        public void CurveFilesAreSavedListedReadBackAndDeleted()
        {
            var service = DependencyService.Get<ITuneFileService>();
            var file = new TunePlusFile { FileName = "race.123", IgnitionTiming = Timing() };
            Assert.False(service.Exists(file));

            Assert.True(service.SaveFile(file));
            Assert.True(service.Exists(file));
            Assert.True(File.Exists(file.FullPath));
            var listed = Assert.Single(service.GetFiles());
            Assert.Equal("race.123", listed.FileName);
            Assert.False(listed.IgnitionTiming.IsDifferent(file.IgnitionTiming));
            Assert.Equal("Ann", listed.IgnitionTiming.Description.Author);

            Assert.True(service.DeleteFile(file));
            Assert.False(service.Exists(file));
            Assert.Empty(service.GetFiles());
            Assert.Null(service.GetFile("race.123"));
            Assert.False(service.DeleteFile(file));
        }

        [Fact]
        public void AFileWithoutACurveIsNotListed()
        {
            var service = DependencyService.Get<ITuneFileService>();
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "notes.123");
            File.WriteAllText(path, "<Notes />");
            try
            {
                Assert.Null(service.GetFile("notes.123"));
                Assert.DoesNotContain(service.GetFiles(), f => f.FileName == "notes.123");
            }
            finally
            {
                File.Delete(path);
            }
        }
    }

    public class DialogServiceTests
    {
        public DialogServiceTests()
        {
            TheApp.Start();
        }

        [Fact]
        public void ConfirmationIsAnsweredByTheLastButton()
        {
            var answer = DependencyService.Get<IDialogService>().DisplayConfirmationAsync("Delete curve file", "Delete file 'race.123'?", "Cancel", "Delete");
            var dialog = TheApp.Dialog("Delete curve file");
            Assert.Equal(new[] { "Cancel", "Delete" }, dialog.Buttons);
            Assert.False(dialog.Cancelable);

            dialog.Press("Delete");
            Assert.True(TheApp.Wait(answer).Ok);
            Assert.False(dialog.IsOpen);
        }

        [Fact]
        public void SecureInputKeepsItsMaxLengthAndTheFirstButtonDeclines()
        {
            var answer = DependencyService.Get<IDialogService>().DisplaySecureInputAsync("PIN required", "Please enter your PIN", 4, "Cancel", "Enter");
            var dialog = TheApp.Dialog("PIN required");
            dialog.Type(0, "123456");
            Assert.Equal("1234", dialog.Inputs[0].Text);

            dialog.Press("Cancel");
            var result = TheApp.Wait(answer);
            Assert.False(result.Ok);
            Assert.Equal("1234", result.Input1);
        }

        [Fact]
        public void SetPinGivesBothInputs()
        {
            var answer = DependencyService.Get<IDialogService>().DisplaySetPINAsync("Alter PIN", "Please enter new PIN", "Cancel", "Change");
            var dialog = TheApp.Dialog("Alter PIN");
            dialog.Type(0, "4321");
            dialog.Type(1, "4322");

            dialog.Press("Change");
            var result = TheApp.Wait(answer);
            Assert.True(result.Ok);
            Assert.Equal("4321", result.Input1);
            Assert.Equal("4322", result.Input2);
        }

        [Fact]
        public void CancelModalAlertClosesTheOpenDialog()
        {
            DependencyService.Get<IDialogService>().DisplayAlertAsync("Invalid PIN", "Invalid PIN, please try again");
            var dialog = TheApp.Dialog("Invalid PIN");

            DependencyService.Get<IDialogService>().CancelModalAlert();
            Assert.True(SpinWait.SpinUntil(() => !dialog.IsOpen, 5000));
        }
    }
}
