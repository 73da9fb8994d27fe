using System;
using System.Threading.Tasks;
using _123Helpers;
using _zenteRo;
using Xunit;

namespace Tests
{
    public class ConnectionTests
    {
        static T Wait<T>(TaskCompletionSource<T> source)
        {
            Assert.True(source.Task.Wait(5000), "timed out");
            return source.Task.Result;
        }

        [Fact]
        public void EmulatorFindsConnectsAndDisconnectsTheSimulatedDevice()
        {
            var connection = new DeviceConnectionEmulatorAndroid();
            var simulated = new SimulatedDevice(connection);
            connection.SimulatedDevice = simulated;
            connection.PreferredSerialNumber = simulated.SerialNumber;
            var discovered = new TaskCompletionSource<Device>();
            var connected = new TaskCompletionSource<Device>();
            var disconnected = new TaskCompletionSource<Device>();
            var callback = new TaskCompletionSource<bool>();
            connection.DeviceDiscoveredEvent += d => discovered.TrySetResult(d);
            connection.DeviceConnectedEvent += d => connected.TrySetResult(d);
            connection.DeviceDisconnectedEvent += d => disconnected.TrySetResult(d);

            connection.StartDiscovering();
            Assert.Same(simulated, Wait(discovered));
            Assert.True(simulated.IsPreferred);
            Assert.Single(connection.Devices);

            connection.Connect(simulated);
            Assert.True(connection.IsConnecting);
            Assert.Same(simulated, Wait(connected));
            Assert.True(simulated.IsConnected);
            Assert.False(connection.IsConnecting);

            connection.Disconnect(simulated, false, () => callback.TrySetResult(true));
            Assert.Same(simulated, Wait(disconnected));
            Assert.True(Wait(callback));
            Assert.False(simulated.IsConnected);
            Assert.Null(connection.ConnectedDevice);
        }

        [Fact]
        public void DeviceListDropsStaleDevicesAndReportsRediscovery()
        {
            var connection = new DeviceConnection { RemoveTimeoutDevices = 2 };
            var now = DateTime.Now;
            var stale = new Device(connection) { SerialNumber = "00001", LastSeenTime = now.AddSeconds(-3) };
            var fresh = new Device(connection) { SerialNumber = "00002", LastSeenTime = now.AddSeconds(-1) };
            var found = 0;
            var refound = 0;
            connection.DeviceDiscoveredEvent += d => found++;
            connection.DeviceRediscoveredEvent += d => refound++;

            connection.OnDiscoverDevice(stale);
            connection.OnDiscoverDevice(fresh);
            connection.OnDiscoverDevice(fresh);
            Assert.Equal(2, found);
            Assert.Equal(1, refound);

            connection.RemoveTimedOutDevices(now);
            Assert.Equal(new[] { "00002" }, connection.Devices.Keys);
        }

        [Fact]
        public void BellIsReportedOnlyWhenTheDataHoldsOne()
        {
            var connection = new DeviceConnection();
            var bells = 0;
            connection.BellEvent += d => bells++;
            connection.ParseData("10@");
            connection.ParseData("1\a");
            Assert.Equal(1, bells);
        }
    }

    public class DoubleParameterTests
    {
        static DoubleParameter Rpm()
        {
            return new DoubleParameter { MinInputValue = 0, MaxInputValue = 0xA0, MinValue = 0, MaxValue = 8000 };
        }

        [Fact]
        public void RawValuesMapOntoTheDisplayRangeAndAreClamped()
        {
            var rpm = Rpm();
            rpm.DataUpdate("50", 0);
            Assert.Equal(4000, rpm.CurrentValue, 6);
            Assert.Equal(0.5, rpm.DisplayFraction, 6);
            rpm.DataUpdate("FF", 0);
            Assert.Equal(8000, rpm.CurrentValue, 6);

            var battery = new DoubleParameter { MultiplyInputBy = 0.22f, MinInputValue = 0x32, MaxInputValue = 0x44, MinValue = 11, MaxValue = 15 };
            battery.DataUpdate("3C", 0);
            Assert.Equal(60 * 0.22f, battery.CurrentValue, 4);
            battery.DataUpdate("10", 0);
            Assert.Equal(11, battery.CurrentValue, 6);
        }

        [Fact]
        public void ExponentSmoothsTowardsTheNewValueButTheRawValueFollowsAtOnce()
        {
            var rpm = Rpm();
            rpm.DataUpdate("00", 0);
            rpm.DataUpdate("50", 3);
            Assert.Equal(1000, rpm.CurrentValue, 6);
            Assert.Equal(4000, rpm.CurrentRawValue, 6);
            rpm.DataUpdate("zz", 0);
            Assert.Equal(4000, rpm.CurrentRawValue, 6);
        }

        [Fact]
        public void DeviceValueIsTheInverseOfTheDisplayValue()
        {
            var temperature = new DoubleParameter { MinInputValue = 0x0A, MaxInputValue = 0x81, MinValue = -20, MaxValue = 100, DefaultValue = 0x0A };
            var raw = temperature.GetDeviceValue(40.0);
            temperature.DataUpdate(raw.ToString("X2"), 0);
            Assert.Equal(40.0, temperature.CurrentValue, 1.0);
            Assert.Equal(0x81, temperature.GetDeviceValue(500));
            temperature.ResetToDefault();
            Assert.Equal(-20, temperature.CurrentValue, 6);
        }
    }
}
