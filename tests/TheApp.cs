using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using _melnoTia;
using _melnoTia.Model;
using _melnoTia.ViewModels;
using _melnoTiaAndroid;
using Stubs;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The program as host/ starts it, once per test run: MainActivity on the stand-in phone, the
    /// phone's data in a temporary folder, the unit of stubs/Unit in range.
    /// </summary>
    static class TheApp
    {
        /// <summary>
        /// What the phone reported (dialogs, toasts, intents, sounds), one line each, in order. It
        /// lives in a class of its own, so the main thread can add to it while TheApp starts.
        /// </summary>
        public static List<string> Lines => PhoneLines.All;

        static class PhoneLines
        {
            public static readonly List<string> All = new List<string>();
        }

        static TheApp()
        {
            var folder = Path.Combine(Path.GetTempPath(), "app-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("APP_DATA_DIR", folder);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(folder, true);
            var lines = PhoneLines.All;
            Phone.Changed += line =>
            {
                lock (lines)
                {
                    lines.Add(line);
                }
            };
            Phone.Launch<MainActivity>();
        }

        public static void Start()
        {
        }

        public static List<string> Toasts
        {
            get { lock (Lines) { return Lines.Where(l => l.StartsWith("[toast] ")).Select(l => l.Substring(8)).ToList(); } }
        }

        public static App App => (App)Application.Current;

        public static AppViewModel ViewModel => App.AppViewModel;

        public static TunePlus Tune => ViewModel.Tune;

        public static Unit Unit => UnitPeripheral.InRange.Unit;

        public static void Until(Func<bool> condition, string what, int milliseconds = 15000)
        {
            Assert.True(SpinWait.SpinUntil(condition, milliseconds), "waited in vain for " + what);
        }

        public static PhoneDialog Dialog(string title)
        {
            PhoneDialog dialog = null;
            Until(() => (dialog = Phone.Dialogs.LastOrDefault(d => d.Title == title)) != null, "the dialog " + title);
            return dialog;
        }

        public static T Wait<T>(Task<T> task)
        {
            Assert.True(task.Wait(10000), "timed out");
            return task.Result;
        }

        /// <summary>
        /// Runs the action on the main thread, as a touch does, then what it posted there.
        /// </summary>
        public static void Touch(Action action)
        {
            MainLooper.Send(action);
            MainLooper.Send(() => { });
        }

        /// <summary>
        /// Lines typed at the console screen, as a user types them (see the README).
        /// </summary>
        public static void OnScreen(params string[] lines)
        {
            Screen.Run(new StringReader(string.Join("\n", lines)), TextWriter.Null);
        }

        /// <summary>
        /// Shows the main tab with this title: back to the tabs, then a tap on the tab.
        /// </summary>
        public static void ShowTab(string title)
        {
            Touch(() => App.Navigation.PopToRootAsync(false));
            Touch(() => App.Main.CurrentPage = App.Main.Children.Single(p => p.Title == title));
        }

        /// <summary>
        /// The unit connected and authorized with its engine off: Bluetooth on, the welcome
        /// dialog answered and the PIN given when the app asks.
        /// </summary>
        public static void Connect()
        {
            Unit.SetEngine(0);
            Radio.SetBluetooth(true);
            Until(() =>
            {
                var dialog = Phone.Dialogs.LastOrDefault();
                if (dialog?.Title == "PIN required")
                {
                    dialog.Type(0, Unit.PIN);
                    dialog.Press("Enter");
                }
                else if (dialog != null && dialog.Buttons.Contains("Search"))
                {
                    dialog.Press("Search");
                }
                return Tune.Authorized && Tune.State == TunePlusStateEnum.Idle && ViewModel.Connection.IsConnected;
            }, "the unit authorized", 30000);
        }

        /// <summary>
        /// No unit connected: Bluetooth off.
        /// </summary>
        public static void Offline()
        {
            Unit.SetEngine(0);
            Radio.SetBluetooth(false);
            Until(() => !Tune.Connected, "the unit disconnected");
        }
    }
}
