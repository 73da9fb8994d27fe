/*
 * Tests the Settings tab through the app's own view models, as its rows would pass the user's
 * choices on. Effects are checked on the dashboard, the phone's state, stored preferences, the
 * unit, the data log and error reports. Pick, ChangePin and StorePin act as the rows and dialogs
 * would, and Gauges and Speedometer find the dashboard's views in the first tab's grid. The tests
 * share the app and the unit, so they put the clock, rotation and the unit's PIN 1234 back for
 * later tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using _123FormsControls;
using _123FormsControls.Services;
using _123FormsControls.ViewModels;
using _123Helpers;
using _galsaFen;
using _melnoTia;
using _melnoTia.Model;
using _melnoTia.Service;
using _melnoTia.ViewModels;
using _melnoTia.Views;
using Android.Content;
using Stubs;
using Xamarin.Forms;
using Xunit;
using AndroidApplication = Android.App.Application;

namespace Tests
{
    /// <summary>
    /// The Settings tab's jobs through the app's own view models, as its rows hand them on.
    /// </summary>
    public class SettingsTabTests
    {
        /// <summary>
        /// The view model belongs to the shared app, so every change made here stays for the tests
        /// that follow.
        /// </summary>
        readonly AppViewModel _vm = TheApp.ViewModel;

        SettingsViewModel Settings => _vm.SettingsViewModel;

        DashboardViewModel Dashboard => _vm.DashboardViewModel;

        /// <summary>
        /// A text picked from an option row's list.
        /// </summary>
        static void Pick<T>(EnumListOptionEntryViewModel<T> row, string option) where T : struct
        {
            // The option text is passed as the list would pass it, so it has to match the shown
            // text exactly.
            TheApp.Touch(() => row.InvokeSelectedEvent(option));
        }

        static IEnumerable<GaugeView> Gauges()
        {
            return ((Grid)((ContentPage)App.Main.Children[0]).Content).Children.OfType<GaugeView>();
        }

        static DigitGaugeView Speedometer()
        {
            // Single requires exactly one gauge to carry a digit speedometer; none or more than
            // one throws.
            return Gauges().Select(g => g.ExtraView).OfType<DigitGaugeView>().Single();
        }

        /// <summary>
        /// Taps Change pin and answers the set-PIN dialog with the two entries.
        /// </summary>
        void ChangePin(string pin, string repeat)
        {
            TheApp.Touch(() => Settings.ChangePin.Command.Execute(null));
            var dialog = TheApp.Dialog("Alter PIN");
            dialog.Type(0, pin);
            dialog.Type(1, repeat);
            // Entries 0 and 1 are the new PIN and its repetition, in that order.
            dialog.Press("Change");
        }

        /// <summary>
        /// A good PIN change, waited for until the unit holds it.
        /// </summary>
        void StorePin(string pin)
        {
            // Earlier toasts are counted first, so that a change to a PIN that has already been
            // stored once is still noticed.
            var updated = TheApp.Toasts.Count(t => t == "Updated PIN");
            ChangePin(pin, pin);
            // Both the toast and the unit's own PIN are waited for, so the next step never starts
            // while the write is still in progress.
            TheApp.Until(() => TheApp.Toasts.Count(t => t == "Updated PIN") > updated && TheApp.Unit.PIN == pin, "the PIN " + pin);
        }

        [Fact]
        public void PickedScaleShowsOnTheDashboardAndIsKeptAcrossARestart()
        {
            TheApp.Offline();
            TheApp.ShowTab("Settings");
            Pick(Settings.PressureScale, "InHgMap");
            Pick(Settings.ClockScale, "12-Hour");
            Pick(Settings.Rotation, "Landscape");
            TheApp.ShowTab("Dashboard");

            Assert.Equal(PressureScaleEnum.InHgMap, Dashboard.PressureScale);
            Assert.Contains(Gauges(), g => g.BackgroundImage == "map_psi.png");
            var clock = ((Grid)((ContentPage)App.Main.Children[0]).Content).Children.OfType<ClockView>().Single();
            // The 12-hour clock picked above shows up as the time format "hh:mm".
            Assert.Equal("hh:mm", clock.TimeFormat);
            // The landscape layout puts the clock on the left.
            Assert.True(Phone.Landscape);
            Assert.Equal(1, Grid.GetColumn(clock));
            // A fresh TuneSettings on the Android settings stands in for a restart: it can only
            // see what was stored.
            var restarted = new TuneSettings(new SettingsAndroid(AndroidApplication.Context));
            Assert.Equal(PressureScaleEnum.InHgMap, restarted.PressureScale);
            Assert.Equal(ClockScaleEnum.Clock12H, restarted.ClockScale);
            Assert.Equal(RotationPreferenceEnum.Landscape, restarted.Rotation);
            // Back to 24-hour and Auto, so later tests find the default layout and portrait
            // orientation again.
            Pick(Settings.ClockScale, "24-Hour");
            Pick(Settings.Rotation, "Auto");
            Assert.False(Phone.Landscape);
            Assert.NotEqual(1, Grid.GetColumn(clock));
        }

        [Fact]
        public void PreventAutoLockAndTheConnectSoundFollowTheirSwitches()
        {
            TheApp.Connect();
            TheApp.ShowTab("Settings");
            TheApp.Touch(() =>
            {
                Settings.PreventAutoLock.ToggledCommand.Execute(false);
                Settings.BeepConnect.ToggledCommand.Execute(false);
            });
            Assert.False(Phone.KeepScreenOn);
            var sounds = Phone.Sounds.Count;
            // Going offline and coming back are both checked with the sound switched off; no sound
            // may be played.
            TheApp.Offline();
            Assert.Equal(sounds, Phone.Sounds.Count);

            TheApp.Touch(() =>
            {
                Settings.PreventAutoLock.ToggledCommand.Execute(true);
                Settings.BeepConnect.ToggledCommand.Execute(true);
            });
            Assert.True(Phone.KeepScreenOn);
            TheApp.Connect();
            // Only sounds played after the earlier count are searched, so a sound from an earlier
            // connect does not count.
            TheApp.Until(() => Phone.Sounds.Skip(sounds).Contains("short_double_high.mp3"), "the connect sound");

            // A tap on the row, not its switch, flips it each time.
            TheApp.Touch(() => Settings.PreventAutoLock.OnTapped());
            // OnTapped flips the row each time, so two taps end where they started, with the
            // screen kept on.
            Assert.False(Phone.KeepScreenOn || Settings.PreventAutoLock.Toggled);
            TheApp.Touch(() => Settings.PreventAutoLock.OnTapped());
            Assert.True(Phone.KeepScreenOn && Settings.PreventAutoLock.Toggled);
        }

        [Fact]
        public void PinChangeRefusesAShortPinThenStoresTheNewOne()
        {
            TheApp.Connect();
            TheApp.ShowTab("Settings");
            ChangePin("123", "123");
            TheApp.Dialog("PIN must be 4 numbers").Press("OK");
            // The refused PIN is never sent, so the unit still holds 1234.
            Assert.Equal("1234", TheApp.Unit.PIN);

            try
            {
                StorePin("4321");
                // The PIN and immobilize rows are disabled during the write and must be enabled
                // again once it is done.
                TheApp.Until(() => Settings.ChangePin.IsEnabled && Settings.Immobilize.IsEnabled, "the entries enabled again");
                Assert.Equal("4321", TheApp.Tune.PIN);
                Assert.True(AuthorizedDevices.IsDeviceAuthorized(TheApp.Tune.SerialNumber, "4321"));
                // The new PIN is cleared from the settings after it has been stored.
                Assert.Equal(string.Empty, _vm.Settings.NewPIN);
            }
            finally
            {
                // The unit gets PIN 1234 back even on failure, because the other tests connect
                // with it.
                StorePin("1234");
            }
        }

        [Theory]
        [InlineData("1111", "2222", "PIN unequal")]
        [InlineData("12a4", "12a4", "PIN numbers only")]
        public void PinEntriesThatDifferOrHoldALetterAreRefused(string pin, string repeat, string refusal)
        {
            TheApp.Connect();
            TheApp.ShowTab("Settings");
            ChangePin(pin, repeat);
            TheApp.Dialog(refusal).Press("OK");
            // Each refusal happens before anything is written to the unit.
            Assert.Equal("1234", TheApp.Unit.PIN);
        }

        [Fact]
        public void APinTheUnitDoesNotTakeIsReportedAndTheOverlayHidden()
        {
            TheApp.Connect();
            TheApp.ShowTab("Settings");
            // The app writes no PIN below 1000, so each of its four attempts reads back the old one.
            ChangePin("0123", "0123");
            TheApp.Dialog("Failure writing PIN").Press("OK");
            // The overlay shown during the write must be hidden again after the failure.
            TheApp.Until(() => Phone.Overlay == null, "the overlay hidden");
            Assert.Equal("1234", TheApp.Unit.PIN);
        }

        [Fact]
        public void APinChangeTheRunningEngineCutsShortIsReported()
        {
            TheApp.Connect();
            TheApp.ShowTab("Settings");
            // Only lines written after this point count, so an earlier failure dialog cannot
            // satisfy the wait below.
            var seen = TheApp.Lines.Count;
            try
            {
                // The engine starts as Change is pressed: the unit answers neither the write nor
                // the read that checks it.
                ChangePin("4321", "4321");
                TheApp.Unit.SetEngine(2000);
                // Lines is locked while read, because it is written from other threads. The wait
                // is given 30 seconds, since the failure is only reported after the attempts time
                // out.
                TheApp.Until(() => { lock (TheApp.Lines) { return TheApp.Lines.Skip(seen).Any(l => l.StartsWith("[dialog] Failure writing PIN")); } }, "the failure reported", 30000);
                TheApp.Until(() => Phone.Overlay == null, "the overlay hidden");
            }
            finally
            {
                TheApp.Unit.SetEngine(0);
                TheApp.Until(() => TheApp.Tune.State == TunePlusStateEnum.Idle, "the app idle");
                // A failure dialog may still be open. It is dismissed so that it does not block
                // the dialogs of later tests.
                Phone.Dialogs.FirstOrDefault(d => d.Title == "Failure writing PIN")?.Press("OK");
                // The write may have reached the unit before the engine started, so PIN 1234 is
                // only stored again when needed.
                if (TheApp.Unit.PIN != "1234")
                {
                    StorePin("1234");
                }
            }
        }

        [Fact]
        public void ImmobilizeAndReleaseReachTheUnitAndTheSwitch()
        {
            TheApp.Connect();
            TheApp.ShowTab("Settings");
            var immobilize = Settings.Immobilize;
            // Only "Immobilize ON" toasts after this count prove that this toggle was reported.
            var toasts = TheApp.Toasts.Count(t => t == "Immobilize ON");

            TheApp.Touch(() => immobilize.ToggledCommand.Execute(true));
            TheApp.Until(() => TheApp.Unit.Immobilized && immobilize.Toggled, "the unit immobilized");
            TheApp.Until(() => TheApp.Toasts.Count(t => t == "Immobilize ON") > toasts, "the toast");

            TheApp.Touch(() => immobilize.ToggledCommand.Execute(false));
            TheApp.Until(() => !TheApp.Unit.Immobilized && !immobilize.Toggled, "the unit released");
        }

        [Fact]
        public void ImmobilizeIsRefusedWhileTheEngineRuns()
        {
            TheApp.Connect();
            TheApp.ShowTab("Settings");
            var immobilize = Settings.Immobilize;
            try
            {
                TheApp.Unit.SetEngine(3000);
                TheApp.Until(() => TheApp.Tune.State == TunePlusStateEnum.Running && !immobilize.IsEnabled, "the switch disabled");

                // Refused before any command starts for the running unit.
                var states = new List<TunePlusStateEnum>();
                // Records the tune's state on every property change, so that even a brief switch
                // to ServiceCommand is caught. The lock guards the list against calls from other
                // threads.
                System.ComponentModel.PropertyChangedEventHandler record = (s, e) => { lock (states) { states.Add(TheApp.Tune.State); } };
                TheApp.Tune.PropertyChanged += record;
                TheApp.Touch(() => immobilize.ToggledCommand.Execute(true));
                TheApp.Tune.PropertyChanged -= record;
                // The switch is refused before a service command starts, so the state never
                // becomes ServiceCommand.
                Assert.DoesNotContain(TunePlusStateEnum.ServiceCommand, states);
            }
            finally
            {
                TheApp.Unit.SetEngine(0);
            }
        }

        [Fact]
        public void GpsSpeedReachesTheDashboardsSpeedometer()
        {
            TheApp.Connect();
            TheApp.ShowTab("Dashboard");
            try
            {
                Pick(Settings.SpeedScale, "MPH");
                Gps.Speed = 20;
                // With MPH picked, a GPS speed of 20 has to show as 44 on the speedometer, and the
                // speedometer has to show a connected state.
                TheApp.Until(() => Speedometer().Value == 44 && Speedometer().IsConnected, "44 mph on the dashboard");
                Assert.True(DependencyService.Get<ILocationService>().IsListening);
            }
            finally
            {
                // The GPS speed is set back to 0 even on failure, so later tests see no speed.
                Gps.Speed = 0;
            }
        }

        [Fact]
        public void SpeedReachedWhileTheDashboardIsHiddenShowsWhenItAppears()
        {
            TheApp.Connect();
            TheApp.ShowTab("Settings");
            // KPH is picked and the dashboard shown once first, so the later switch to MPH happens
            // while the dashboard is built but hidden.
            Pick(Settings.SpeedScale, "KPH");
            TheApp.ShowTab("Dashboard");
            TheApp.ShowTab("Settings");
            try
            {
                Pick(Settings.SpeedScale, "MPH");
                Gps.Speed = 20;
                TheApp.Until(() => TheApp.Tune.Speed == 44, "44 mph from the GPS");
                TheApp.ShowTab("Dashboard");
                // The value has to be on the speedometer as soon as the dashboard appears, without
                // any further speed update.
                Assert.Equal(44, Speedometer().Value);
                Assert.True(Speedometer().IsConnected);
            }
            finally
            {
                Gps.Speed = 0;
            }
        }

        [Fact]
        public void RealTimeScaleStopsTheGpsAndHidesTheSpeed()
        {
            TheApp.Connect();
            TheApp.ShowTab("Settings");
            Pick(Settings.SpeedScale, "RealTime");
            TheApp.ShowTab("Dashboard");

            Assert.False(Dashboard.ShowSpeed);
            Assert.False(DependencyService.Get<ILocationService>().IsListening);
            // With RealTime, no gauge carries an extra view, so the speedometer is removed from
            // the dashboard entirely.
            Assert.DoesNotContain(Gauges(), g => g.ExtraView != null);
        }

        [Fact]
        public void FeedbackOpensAnEmailWithTheAppAndDeviceLinesAndTheLatestLogs()
        {
            TheApp.Touch(() => Settings.Feedback.Command.Execute(null));

            // The feedback email is the last intent the phone received.
            var email = Phone.Intents.Last();
            var version = DependencyService.Get<IVersionService>();
            Assert.Equal(Intent.ActionSendMultiple, email.Action);
            Assert.Equal("feedback@tuneapp.example", email.Extras[Intent.ExtraEmail]);
            Assert.Contains("App: " + version.Version + ", build " + version.Build, email.Extras[Intent.ExtraText]);
            Assert.Contains("Device: ", email.Extras[Intent.ExtraText]);
            Assert.NotEmpty(email.Attachments);
            // Exactly the file logger's latest logs are attached, in the same order.
            Assert.Equal(_vm.FileLogger.Latest(), email.Attachments);
        }

        [Fact]
        public void ARunningEngineIsWrittenToTheSessionsDataLog()
        {
            TheApp.Connect();
            var file = TheApp.Tune.FileLogger.Latest();
            // One data log file is kept per session, and its name ends with the unit's serial
            // number and ".csv".
            Assert.EndsWith(" - 123Tune+ #" + TheApp.Tune.SerialNumber + ".csv", file);
            try
            {
                TheApp.Unit.SetEngine(3000);
                // Field 2 of a line is RPM, as in the header below. ElementAtOrDefault lets
                // shorter lines fail the match instead of throwing.
                TheApp.Until(() => File.ReadAllLines(file).Any(l => l.Split(';').ElementAtOrDefault(2) == "3000"), "a 3000 rpm line in the data log");
            }
            finally
            {
                TheApp.Unit.SetEngine(0);
            }
            // The column header is the file's third line, index 2.
            Assert.Equal("TimeStamp;CurveNr;RPM;Advance;Vacuum;Temperature;CoilCurrent;Voltage;ShiftLightActive;GPSms;raw", File.ReadLines(file).ElementAt(2));
        }

        [Fact]
        public void APickedBatteryScaleIsTheVoltageTheDataLogKeeps()
        {
            TheApp.Connect();
            Pick(Settings.BatteryScale, "6 Volt");
            var file = TheApp.Tune.FileLogger.Latest();
            try
            {
                TheApp.Unit.SetEngine(3000);
                // Field 7 is Voltage. With the 6 Volt scale picked, the value logged is 7.5.
                TheApp.Until(() => File.ReadAllLines(file).Any(l => l.Split(';').ElementAtOrDefault(7) == "7.5"), "the 6 volt reading in the data log");
            }
            finally
            {
                TheApp.Unit.SetEngine(0);
            }
        }

        [Fact]
        public void AnErrorLoggedIsReportedWithTheAppsTags()
        {
            var reports = Path.Combine(Phone.DataFolder, "raygun.log");
            // Logging an error through SystemLog also writes a report to raygun.log in the phone's
            // data folder.
            new SystemLog(typeof(SettingsTabTests)).Error("settings test error");

            var report = File.ReadAllText(reports);
            Assert.Contains("Message: settings test error", report);
            // The report carries the app's name, the platform and the device type as tags.
            Assert.Contains("tags: " + _vm.AppName + ", Android, Phone", report);
        }
    }
}
