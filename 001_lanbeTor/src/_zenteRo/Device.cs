/*
 * Holds what the app shows about one found unit. Description, SerialNumber, SubTitle and the two
 * times notify listeners through BaseObject only when their value changes. IsConnected is not
 * stored but read from the connection, so the connection's ConnectedDevice setter calls
 * OnIsConnectedChanged on the old and the new device to announce the change.
 */
using System;
using _123Helpers;

namespace _zenteRo
{
    /// <summary>
    /// A unit found by a connection, known by its serial number.
    /// </summary>
    public class Device : BaseObject
    {
        private string _description;
        private string _serialNumber;
        private string _subTitle;
        private DateTime _discoverTime;
        /// <summary>
        /// RemoveTimedOutDevices drops the device once this is more than RemoveTimeoutDevices
        /// seconds old; Ping renews it for the connected device.
        /// </summary>
        private DateTime _lastSeenTime;

        public Device(DeviceConnection connection)
        {
            Connection = connection;
        }

        /// <summary>
        /// The name of the kind of unit that the advertisement's name index gives.
        /// </summary>
        public static string GetDeviceName(byte nameIndex)
        {
            // The index only goes into the text, so index 3 gives "Unit type 3".
            return "Unit type " + nameIndex;
        }

        public DeviceConnection Connection { get; private set; }

        public string Description
        {
            get { return _description; }
            set { RaiseAndSetIfChanged(ref _description, value); }
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
            set { RaiseAndSetIfChanged(ref _serialNumber, value); }
        }

        public string SubTitle
        {
            get { return _subTitle; }
            set { RaiseAndSetIfChanged(ref _subTitle, value); }
        }

        public double FirmwareVersion { get; private set; }

        public DeviceSource Source { get; set; }

        public DateTime DiscoverTime
        {
            get { return _discoverTime; }
            set { RaiseAndSetIfChanged(ref _discoverTime, value); }
        }

        public DateTime LastSeenTime
        {
            get { return _lastSeenTime; }
            set { RaiseAndSetIfChanged(ref _lastSeenTime, value); }
        }

        public int SignalStrength { get; set; }

        public bool IsPreferred { get; set; }

        public bool IsConnected
        {
            // Compares references, so another Device object with the same serial number does not
            // count as connected.
            get { return Connection != null && Connection.ConnectedDevice == this; }
        }

        internal void OnIsConnectedChanged()
        {
            RaisePropertyChanged(nameof(IsConnected));
        }
    }
}
