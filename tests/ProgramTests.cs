/*
 * Tests drive the whole app through the shared TheApp harness and its simulated unit:
 * TheApp.Start, Connect and Offline set up a state, ShowTab, Touch, Dialog and OnScreen act as the
 * user would, and Until polls a condition with a description for the failure message. TheApp.Unit
 * receives raw protocol text, can start its engine at a given RPM and exposes what it holds, while
 * Radio switches Bluetooth and moves the unit in and out of range. All tests share one app and one
 * unit, so each test sets the state it needs first and undoes its changes to the unit in finally
 * blocks.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using _123FormsControls;
using _123FormsControls.Services;
using _melnoTia;
using _melnoTia.Model;
using _zenteRo;
using Stubs;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheMainTabsAndTheWelcomeDialog()
        {
            // The titles are compared in order, so adding or reordering a tab fails this test.
            TheApp.Start();
            Assert.Equal(new[] { "Dashboard", "Curves", "Settings" }, App.Main.Children.Select(p => p.Title));
            // The tab page must be the root of a NavigationPage set as the application's MainPage,
            // not the MainPage itself.
            Assert.Same(App.Main, ((NavigationPage)TheApp.App.MainPage).RootPage);
            // The dialog appears asynchronously, as a line starting with "[dialog] " in
            // TheApp.Lines, so it is polled for rather than asserted at once.
            TheApp.Until(() => TheApp.Lines.Any(l => l.StartsWith("[dialog] Welcome")), "the welcome dialog");
        }
    }

    public class UnitTests
    {
        /// <summary>
        /// Writes each of the first four characters of pin as two hex digits of its character code,
        /// followed by "&gt;01" and the hex digit 6 + i. For "4321" the first write is
        /// "\r34&gt;016\r" and the last is "\r31&gt;019\r". A pin shorter than four characters
        /// throws, and characters past the fourth are ignored.
        /// </summary>
        static void SetUnitPin(string pin)
        {
            // Someone else programs the unit: four writes in its own protocol.
            for (var i = 0; i < 4; i++)
            {
                TheApp.Unit.Receive("\r" + ((int)pin[i]).ToString("X2") + ">01" + (6 + i).ToString("X") + "\r");
            }
        }

        [Fact]
        public void TheUnitIsFoundListedAndConnected()
        {
            TheApp.Connect();
            var device = TheApp.ViewModel.Connection.ConnectedDevice;
            // "00042" is the serial number of TheApp.Unit, and other tests rely on it too.
            Assert.Equal("00042", device.SerialNumber);
            // The connection and the tune model must share the same Device object, not two copies.
            Assert.Same(device, TheApp.Tune.Device);
            TheApp.ShowTab("Settings");
            var devices = TheApp.ViewModel.SettingsViewModel.DeviceListViewModel;
            // The device list fills in asynchronously after the tab is shown, so it is polled.
            TheApp.Until(() => devices.Devices.Count == 1 && devices.Devices[0].IsConnected, "the unit listed");
            Assert.StartsWith("#00042, V2.3-4", devices.Devices[0].SubTitle);
            Assert.Equal("Connected to 00042", devices.Status);

            // A tap on the connected row disconnects it, which stays listed, with no reconnect;
            // the next tap connects it again.
            for (var i = 0; i < 2; i++)
            {
                // "tap 2" hits the device row on the Settings screen. The first tap disconnects
                // and the second connects again.
                TheApp.OnScreen("tab Settings", "tap 2");
                TheApp.Until(() => !TheApp.Tune.Connected && devices.Devices.Count == 1 && !devices.Devices[0].IsConnected, "the unit disconnected and listed");
                // The one-second pause gives an unwanted automatic reconnect time to start, so
                // that the next assertion can catch it.
                Thread.Sleep(1000);
                Assert.False(TheApp.ViewModel.Connection.IsConnecting || TheApp.Tune.Connected);
                TheApp.OnScreen("tab Settings", "tap 2");
                // Authorized, not only Connected, is awaited so that the next loop pass starts
                // from a fully connected unit.
                TheApp.Until(() => TheApp.Tune.Authorized && devices.Devices.Count == 1 && devices.Devices[0].IsConnected, "the unit connected again");
            }
        }

        [Fact]
        public void AWrongPinIsRefusedAndTheRightOneIsRemembered()
        {
            // The app goes offline before the unit's PIN is changed behind its back, so that no
            // connection is open while the unit is rewritten.
            TheApp.Offline();
            SetUnitPin("4321");
            // Curve 1's first advance point out of range: the app repairs it before it asks the PIN.
            TheApp.Unit.Receive("\rFF>003\r");
            try
            {
                // Turning Bluetooth on starts discovery and connection, and the connection leads
                // to the PIN dialog.
                Radio.SetBluetooth(true);
                var ask = TheApp.Dialog("PIN required");
                ask.Type(0, "1111");
                ask.Press("Enter");
                // A wrong PIN gives "Invalid PIN", after which the same PIN dialog is asked again.
                TheApp.Dialog("Invalid PIN").Press("OK");
                ask = TheApp.Dialog("PIN required");
                Assert.False(TheApp.Tune.Authorized);
                ask.Type(0, "4321");
                ask.Press("Enter");
                TheApp.Until(() => TheApp.Tune.Authorized, "the authorization");
                // The accepted PIN is stored against the unit's serial number, so later connects
                // need no dialog.
                Assert.True(AuthorizedDevices.IsDeviceAuthorized("00042", "4321"));
                // Reading back address 3 as 0xFA shows that the app wrote its repair to the unit,
                // not only to its model.
                Assert.Equal(0xFA, TheApp.Unit.Read(3));
                // The app's model shows the repaired point as 50 degrees, to within 1.
                Assert.Equal(50, TheApp.Tune.IgnitionCurve1.AdvanceCurve.Points[0].Degrees, 1);
            }
            finally
            {
                // Restores PIN 1234 and address 3 as they were, because the other tests connect
                // expecting exactly this unit.
                TheApp.Offline();
                SetUnitPin("1234");
                TheApp.Unit.Receive("\r00>003\r");
            }
        }

        [Fact]
        public void LiveDataReachesTheDashboardAndStopsWithTheEngine()
        {
            TheApp.Connect();
            var tune = TheApp.ViewModel.DashboardViewModel.Tune;
            // The manifold pressure is set before the engine starts, so the first live values
            // already carry it.
            TheApp.Unit.ManifoldPressure = 60;
            TheApp.Unit.SetEngine(3000);
            try
            {
                TheApp.Until(() => tune.State == TunePlusStateEnum.Running && tune.RPM > 2900, "the engine's RPM");
                // A precision of 6 decimals means the RPM has to arrive exactly as the unit sets
                // it.
                Assert.Equal(3000, tune.RPMParameter.CurrentRawValue, 6);
                // The expected advance comes from the unit's own calculation rather than a fixed
                // number, so the test holds for any curve on the unit.
                Assert.Equal(TheApp.Unit.CurrentAdvance(), tune.IgnitionAdvance.CurrentRawValue, 1);
                Assert.Equal(-0.4, tune.Vacuum.CurrentRawValue, 2);
                Assert.Equal(60, tune.Temperature.CurrentRawValue, 0);
                Assert.Equal(13.8, tune.BatteryVoltage12.CurrentRawValue, 0.2);
                Assert.Equal(1, tune.ActiveCurve);
            }
            finally
            {
                // The engine is stopped even when an assertion fails. A running engine stops the
                // unit answering commands, which would break every following test.
                TheApp.Unit.SetEngine(0);
            }
            // Waiting for Idle after the finally block makes sure the next test starts with live
            // data stopped.
            TheApp.Until(() => tune.State == TunePlusStateEnum.Idle, "the app idle");
        }

        [Fact]
        public void TuningIsSwitchedAndAdvancesTheUnit()
        {
            TheApp.Connect();
            TheApp.ShowTab("Dashboard");
            var dashboard = TheApp.ViewModel.DashboardViewModel;
            var offered = false;
            // Stands in for a bound button: whenever CanExecuteChanged fires, this handler reads
            // CanExecute again, as a button refreshes its enabled state.
            EventHandler onChanged = (s, e) => offered = dashboard.SwitchTuningCommand.CanExecute(null);
            dashboard.SwitchTuningCommand.CanExecuteChanged += onChanged;
            TheApp.Unit.SetEngine(2500);
            try
            {
                // A button bound to the command is enabled once the engine runs.
                TheApp.Until(() => offered, "tuning offered");
                // The handler is removed once it is no longer needed, because the dashboard and
                // its command outlive this test.
                dashboard.SwitchTuningCommand.CanExecuteChanged -= onChanged;
                TheApp.Touch(() => dashboard.SwitchTuningCommand.Execute(null));
                TheApp.Until(() => dashboard.IsTuning && TheApp.Unit.IsTuning, "tuning on");
                // The offset is captured after tuning is on, so the check below depends only on
                // the single advance press.
                var offset = TheApp.Unit.TuningOffset;
                TheApp.Touch(() => dashboard.AdvanceCommand.Execute(null));
                // Each advance raises the unit's tuning offset by exactly one step.
                TheApp.Until(() => TheApp.Unit.TuningOffset == offset + 1, "the advance");
                // The advance also plays a tone, which shows up in TheApp.Lines.
                Assert.Contains("[sound] dtmf1.mp3", TheApp.Lines);
                TheApp.Touch(() => dashboard.SwitchTuningCommand.Execute(null));
                // Tuning is switched off on both sides before the engine stops, leaving the unit
                // out of tuning mode for later tests.
                TheApp.Until(() => !dashboard.IsTuning && !TheApp.Unit.IsTuning, "tuning off");
            }
            finally
            {
                TheApp.Unit.SetEngine(0);
            }
        }

        [Fact]
        public void ALinkLostWhileConnectingFailsTheAttemptAndTheUnitIsFoundAgain()
        {
            TheApp.Offline();
            // The peripheral is kept so that the same unit can be put back in range in the finally
            // block.
            var unit = UnitPeripheral.InRange;
            var connection = TheApp.ViewModel.Connection;
            _zenteRo.Device failed = null;
            Action<_zenteRo.Device> onFailed = d => failed = d;
            connection.DeviceAttemptConnectTimeoutEvent += onFailed;
            // Only toasts shown after this point count, via Skip below, because earlier tests may
            // have shown the same text.
            var toasts = TheApp.Toasts.Count;
            Radio.SetBluetooth(true);
            TheApp.Until(() => TheApp.ViewModel.Connection.IsConnecting, "the connect attempt");
            // The short pause lets the attempt get under way before the unit disappears, so the
            // link is lost in the middle of connecting.
            System.Threading.Thread.Sleep(300);
            Radio.Remove(unit);
            try
            {
                TheApp.Until(() => failed != null && TheApp.Toasts.Skip(toasts).Contains("Failed to connect"), "the failed attempt");
                Assert.Equal("00042", failed?.SerialNumber);
                // A failed attempt must leave no device on the tune model.
                Assert.Null(TheApp.Tune.Device);
            }
            finally
            {
                // The handler is removed and the unit is put back even on failure, and Connect
                // afterwards restores the connected state that other tests expect.
                connection.DeviceAttemptConnectTimeoutEvent -= onFailed;
                Radio.Add(unit);
            }
            TheApp.Connect();
        }

        [Fact]
        public void ACommandTheRunningEngineDoesNotAnswerTimesOut()
        {
            TheApp.Connect();
            TheApp.Unit.SetEngine(2000);
            try
            {
                TheApp.Until(() => TheApp.Tune.State == TunePlusStateEnum.Running, "the engine running");
                // The running unit sends live data and does not answer commands, so ReadSettings
                // ends with a failure instead of hanging. TheApp.Wait returns the service's
                // success flag and error.
                var (success, error) = TheApp.Wait(TheApp.Tune.Service.ReadSettings());
                Assert.False(success);
                Assert.IsType<TimeoutException>(error);
                // After the timeout the app has to return to reading live data rather than stay in
                // the command state.
                TheApp.Until(() => TheApp.Tune.State == TunePlusStateEnum.Running, "live data again");
            }
            finally
            {
                TheApp.Unit.SetEngine(0);
            }
        }

        [Fact]
        public void BluetoothSwitchedOffDropsTheUnitAndTheAppAsksToSwitchItOn()
        {
            TheApp.Connect();
            TheApp.ShowTab("Settings");
            Radio.SetBluetooth(false);
            TheApp.Until(() => !TheApp.Tune.Connected, "the disconnect");
            var devices = TheApp.ViewModel.SettingsViewModel.DeviceListViewModel;
            // Both the list status and the connection state must show Bluetooth as off, not only
            // the disconnect.
            TheApp.Until(() => devices.Status == "Bluetooth disabled" && TheApp.ViewModel.Connection.State == ConnectionStateEnum.Off, "Bluetooth off shown");
            Assert.Empty(devices.Devices);

            // A refusal is reported.
            Task<bool> asked = null;
            // RequestBluetooth is started through Touch, and its task is kept so that its result
            // can be read once the dialog has been answered.
            TheApp.Touch(() => asked = DependencyService.Get<IBluetoothService>().RequestBluetooth());
            TheApp.Dialog("An app wants to turn on Bluetooth").Press("Deny");
            // Denying the system dialog makes the request's task return false.
            Assert.False(TheApp.Wait(asked));

            // StartAfterLaunch asks for Bluetooth again, and allowing it lets Connect below bring
            // back the connected unit for later tests.
            TheApp.Touch(() => TheApp.ViewModel.StartAfterLaunch());
            TheApp.Dialog("An app wants to turn on Bluetooth").Press("Allow");
            TheApp.Connect();
        }
    }
}
