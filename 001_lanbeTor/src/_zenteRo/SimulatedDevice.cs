namespace _zenteRo
{
    /// <summary>
    /// A unit without hardware. Its connection calls Connect and Disconnect when the link is made
    /// and dropped; subclasses start and stop their simulation there.
    /// </summary>
    public class SimulatedDevice : Device
    {
        public SimulatedDevice(DeviceConnection connection)
            : base(connection)
        {
            SerialNumber = "00000";
        }

        public virtual void Connect()
        {
        }

        public virtual void Disconnect()
        {
        }
    }
}
