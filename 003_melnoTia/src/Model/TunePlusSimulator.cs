/*
 * Simulates the device over a DeviceConnection, so the app can run without hardware. The
 * constructor builds a TunePlus holding a sample advance curve and vacuum curve as IgnitionCurve1.
 * Whenever written data contains "v@", the simulator echoes that data back and then sends a status
 * string. Both writes are raised on the connection as received characters, so listeners treat them
 * as device output.
 */
namespace _melnoTia.Model
{
    using _zenteRo;

    public class TunePlusSimulator : SimulatedDevice
    {
        public TunePlusSimulator(DeviceConnection connection)
            : base(connection)
        {
            connection.DataWrittenEvent += OnConnectionDataWritten;
            Description = "123\\Tune+ simulator";
            Tune = InitSimulator();
        }

        public TunePlus Tune { get; private set; }

        /// <summary>
        /// Inserts five advance points from 0 to 8000 and four vacuum points from -200 to 200, each
        /// with false as the third argument, and wraps them as curve 1.
        /// </summary>
        private TunePlus InitSimulator()
        {
            TunePlus tunePlus = new TunePlus();
            IgnitionCurve ignition = new IgnitionCurve(IgnitionCurveType.Advance, 1);
            ignition.InsertPoint(0, 0, false);
            ignition.InsertPoint(1200, 10, false);
            ignition.InsertPoint(2500, 15, false);
            ignition.InsertPoint(4000, 28, false);
            ignition.InsertPoint(8000, 28, false);

            IgnitionCurve vacuum = new IgnitionCurve(IgnitionCurveType.Vacuum, 1);
            vacuum.InsertPoint(-200, 10, false);
            vacuum.InsertPoint(-80, 10, false);
            vacuum.InsertPoint(0, 0, false);
            vacuum.InsertPoint(200, 0, false);

            tunePlus.IgnitionCurve1 = new IgnitionTiming(1, ignition, vacuum);
            return tunePlus;
        }

        private void OnConnectionDataWritten(string data)
        {
            if (data.Contains("v@"))
            {
                Write(data);
                Write(GetVersion());
            }
        }

        /// <summary>
        /// Joins "A" plus two uppercase hex digits for the device value of 14.2 on the 12 V battery
        /// parameter, "3" plus the value for 40.0 temperature, "2" plus the value for 0.5 vacuum,
        /// then the cylinder count, active curve and firmware text. On a fresh TunePlus the tail is
        /// "01", since NoCylinders is 0, ActiveCurve is 1 and FirmwareInfo is empty.
        /// </summary>
        private string GetVersion()
        {
            string batteryVoltage12 = "A" + Tune.BatteryVoltage12.GetDeviceValue(14.2).ToString("X2");
            string temperature = "3" + Tune.Temperature.GetDeviceValue(40.0).ToString("X2");
            string vacuum = "2" + Tune.Vacuum.GetDeviceValue(0.5).ToString("X2");
            string cylinder = Tune.NoCylinders.ToString();
            string activeCurve = Tune.ActiveCurve.ToString();
            string firmware = Tune.FirmwareInfo;
            return batteryVoltage12 + temperature + vacuum + cylinder + activeCurve + firmware;
        }

        public override void Connect()
        {
            base.Connect();
        }

        public override void Disconnect()
        {
            base.Disconnect();
        }

        private void WriteLine(string data)
        {
            Write("\r" + data + "\r");
        }

        /// <summary>
        /// Raises the connection's received-character event, so the text arrives as if it came from
        /// the device.
        /// </summary>
        private void Write(string data)
        {
            Connection.InvokeCharacterReceivedEvent(data);
        }
    }
}
