/*
 * Simulates a device connection without hardware. Connect, Disconnect and StartDiscovering only
 * set flags. A 500 ms timer polls those flags and performs the simulated connect, disconnect or
 * discovery of SimulatedDevice, so each takes effect on a later tick. A second, 5 s timer
 * repeatedly raises the rediscovered event for SimulatedDevice while it is listed in Devices and
 * nothing is connected.
 */
using System.Threading;
using _zenteRo;
using System;

namespace _zenteRo
{
    public class DeviceConnectionEmulatorAndroid : DeviceConnection
    {
        #region Properties

        private Timer _connectionWaitTimer;
        private Timer _discoverWaitTimer;

        private bool _invokeConnect = false;
        private bool _invokeDisconnect = false;
        private bool _invokeDiscovered = false;

        #endregion

        #region Constructors

        public DeviceConnectionEmulatorAndroid()
        {
            State = ConnectionStateEnum.None;
            IsEmulator = true;

            // Both timers start in the constructor and keep firing on thread-pool threads for the
            // life of the object.
            _connectionWaitTimer = new Timer(ConnectionWaitTimer, null, 500, 500);
            _discoverWaitTimer = new Timer(DiscoverWaitTimer, null, 5000, 5000);
        }

        #endregion

        #region Public Methods

        public override void StartDiscovering(bool updateConnectionInfo = false, bool force = false)
        {
            ClearDevices();
            IsDiscovering = true;

            _invokeDiscovered = true;
        }

        public override void StopDiscovering()
        {
            IsDiscovering = false;
        }

        public override void Reset()
        {
            ClearDevices();
        }

        public override void Connect(Device device)
        {
            base.Connect(device);

            var simulatedDevice = device as SimulatedDevice;
            // Only a SimulatedDevice is queued for connection; any other device stops after the
            // base Connect call.
            if (simulatedDevice == null) return;

            AttemptConnectDevice = simulatedDevice;
            _invokeConnect = true;
        }

        public override void Disconnect(Device device, bool hardDisconnect, Action onDisconnected)
        {
            // The device and hardDisconnect arguments are not used; the disconnect always acts on
            // ConnectedDevice.
            _onDeviceDisconnected = onDisconnected;
            _invokeDisconnect = true;
        }

        #endregion

        #region Simulator Methods

        private void ConnectionWaitTimer(object state)
        {
            if (_invokeConnect)
            {
                _invokeConnect = false;

                ConnectedDevice = AttemptConnectDevice;
                AttemptConnectDevice = null;

                var simulatedDevice = ConnectedDevice as SimulatedDevice;
                // If this returns, the disconnect and discovery flags stay set and are handled on
                // the next tick.
                if (simulatedDevice == null) return;

                simulatedDevice.Connect();
                OnDeviceConnected();
            }
            if (_invokeDisconnect)
            {
                _invokeDisconnect = false;
                var simulatedDevice = ConnectedDevice as SimulatedDevice;
                if (simulatedDevice == null) return;

                simulatedDevice.Disconnect();
                OnDeviceDisconnected();
            }
            if (_invokeDiscovered)
            {
                _invokeDiscovered = false;

                if (SimulatedDevice != null)
                {
                    // Preferred status is recomputed from the serial number on each discovery,
                    // before the device is reported.
                    SimulatedDevice.IsPreferred = SimulatedDevice.SerialNumber == PreferredSerialNumber;
                    OnDiscoverDevice(SimulatedDevice);
                }
            }
        }

        private void DiscoverWaitTimer(object state)
        {
            if (ConnectedDevice == null && Devices.Values.Contains(SimulatedDevice))
            {
                InvokeDeviceRediscoveredEvent(SimulatedDevice);
            }
        }

        #endregion
    }
}
