/*
 * Checks the Android settings store and the tune file service against the phone stub. Values
 * written through one TuneSettings or SettingsAndroid must be read back by a new instance over the
 * same context. A .123 file in the documents folder that holds no curve must be neither returned
 * nor listed. Each test class's constructor calls TheApp.Start before its test runs.
 */
using System;
using System.IO;
using _galsaFen;
using _melnoTia.Service;
using Android.Preferences;
using Xamarin.Forms;
using Xunit;
using AndroidApplication = Android.App.Application;

namespace Tests
{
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

            // The second instance reads what the first wrote, and the untouched
            // BeepConnectDisconnect keeps its value.
            var again = new TuneSettings(new SettingsAndroid(AndroidApplication.Context));
            Assert.False(again.PreventLock);
            Assert.True(again.BeepConnectDisconnect);
            Assert.Equal("Ann", again.LastAuthor);
            // The raw preference under the key LastAuthor exists but does not hold the plain text,
            // while TuneSettings still returns "Ann".
            var stored = PreferenceManager.GetDefaultSharedPreferences(AndroidApplication.Context).GetString("LastAuthor", null);
            Assert.NotNull(stored);
            Assert.NotEqual("Ann", stored);
        }

        [Fact]
        public void AnEmptyStringIsKeptAsEmpty()
        {
            var settings = new TuneSettings(new SettingsAndroid(AndroidApplication.Context));
            settings.SetLastFile("00042", "race.123");
            // An empty string written over "race.123" reads back as empty from a new instance, not
            // as the earlier name and not as null.
            settings.SetLastFile("00042", string.Empty);
            Assert.Equal(string.Empty, new TuneSettings(new SettingsAndroid(AndroidApplication.Context)).GetLastFile("00042"));
        }

        [Fact]
        public void ADeletedPasswordIsGone()
        {
            var settings = new SettingsAndroid(AndroidApplication.Context);
            settings.SavePassword("ann@example.com", "secret");
            Assert.Equal("secret", settings.GetPassword("ann@example.com"));
            settings.DeletePassword("ann@example.com");
            // After DeletePassword, a new instance gives an empty string for that account, not
            // null.
            Assert.Equal(string.Empty, new SettingsAndroid(AndroidApplication.Context).GetPassword("ann@example.com"));
        }
    }

    public class TuneFileServiceTests
    {
        public TuneFileServiceTests()
        {
            TheApp.Start();
        }

        [Fact]
        public void AFileWithoutACurveIsNotListed()
        {
            var service = DependencyService.Get<ITuneFileService>();
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "notes.123");
            File.WriteAllText(path, "<Notes />");
            try
            {
                // The file's content holds no curve, so it is neither returned by name nor listed.
                Assert.Null(service.GetFile("notes.123"));
                Assert.DoesNotContain(service.GetFiles(), f => f.FileName == "notes.123");
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
