/*
 * Runs the Android emulator connection against a SimulatedDevice through discovery, connection and
 * disconnection, and checks the event and the flags that each step sets.
 */
using System.Threading.Tasks;
using _zenteRo;
using Xunit;

namespace Tests
{
    public class ConnectionTests
    {
        static T Wait<T>(TaskCompletionSource<T> source)
        {
            // Task.Wait returns false after 5000 ms, so an event that never comes fails the test
            // with this message instead of blocking it.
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
            // TrySetResult keeps the device from the first firing of each event and ignores any
            // later ones.
            connection.DeviceDiscoveredEvent += d => discovered.TrySetResult(d);
            connection.DeviceConnectedEvent += d => connected.TrySetResult(d);
            connection.DeviceDisconnectedEvent += d => disconnected.TrySetResult(d);

            connection.StartDiscovering();
            Assert.Same(simulated, Wait(discovered));
            Assert.True(simulated.IsPreferred);
            Assert.Single(connection.Devices);

            connection.Connect(simulated);
            // Connect only starts the connection: IsConnecting is true until the connected event
            // arrives and false after it.
            Assert.True(connection.IsConnecting);
            Assert.Same(simulated, Wait(connected));
            Assert.True(simulated.IsConnected);
            Assert.False(connection.IsConnecting);

            // The disconnection is reported both through the event and through the passed
            // callback, and the test waits for each.
            connection.Disconnect(simulated, false, () => callback.TrySetResult(true));
            Assert.Same(simulated, Wait(disconnected));
            Assert.True(Wait(callback));
            Assert.False(simulated.IsConnected);
            Assert.Null(connection.ConnectedDevice);
        }

    }
}
