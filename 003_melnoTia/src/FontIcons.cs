/*
 * Supplies icon strings that depend on the platform: on Android a single private-use character,
 * and elsewhere the name of a PNG image. The same property can therefore return either one
 * character or a file name, and callers must display whichever they get.
 */
using Xamarin.Forms;

namespace _melnoTia
{
    public static class FontIcons
    {
        /// <summary>
        /// Twenty-two constants take consecutive Unicode private-use code points, F100 through
        /// F115. These characters have no standard meaning, so they show as icons only with a font
        /// that defines them.
        /// </summary>
        public const string AreaChart = "\uF100";
        public const string BellServiceAndroid = "\uF101";
        public const string Car = "\uF102";
        public const string CarBatteryAndroid = "\uF103";
        public const string Checkmark = "\uF104";
        public const string ClockAndroid = "\uF105";
        public const string Dashboard = "\uF106";
        public const string Delete = "\uF107";
        public const string FeedbackAndroid = "\uF108";
        public const string KeyAndroid = "\uF109";
        public const string LockAndroid = "\uF10A";
        public const string MoreThanFilled = "\uF10B";
        public const string Plus = "\uF10C";
        public const string PressureAndroid = "\uF10D";
        public const string RotateAndroid = "\uF10E";
        public const string Search = "\uF10F";
        public const string Settings = "\uF110";
        public const string Speed = "\uF111";
        public const string SpeedometerAndroid = "\uF112";
        public const string ThermometerAndroid = "\uF113";
        public const string Unlock = "\uF114";
        public const string WarningShieldAndroid = "\uF115";

        /// <summary>
        /// Each property checks Device.OS on every read. Only the eleven constants wrapped by a
        /// property switch by platform; the rest are the same character everywhere.
        /// </summary>
        public static string Key { get { return Device.OS == TargetPlatform.Android ? KeyAndroid : "password2-32.png";}}
        public static string Lock { get { return Device.OS == TargetPlatform.Android ? LockAndroid : "lock.png"; } }
        public static string WarningShield { get { return Device.OS == TargetPlatform.Android ? WarningShieldAndroid : "warning_shield-32.png"; } }

        public static string BellService { get { return Device.OS == TargetPlatform.Android ? BellServiceAndroid : "bell_service-32.png"; } }
        public static string Feedback { get { return Device.OS == TargetPlatform.Android ? FeedbackAndroid : "feedback-32.png"; } }

        public static string Clock { get { return Device.OS == TargetPlatform.Android ? ClockAndroid : "clock-32.png"; } }

        public static string Pressure { get { return Device.OS == TargetPlatform.Android ? PressureAndroid : "pressure-32.png"; } }
        public static string Rotate { get { return Device.OS == TargetPlatform.Android ? RotateAndroid : "rotation_cw-32.png"; } }
        public static string Speedometer { get { return Device.OS == TargetPlatform.Android ? SpeedometerAndroid : "speedometer-32.png"; } }
        public static string Thermometer { get { return Device.OS == TargetPlatform.Android ? ThermometerAndroid : "temperature-32.png"; } }
        

        public static string CarBattery { get { return Device.OS == TargetPlatform.Android ? CarBatteryAndroid : "car_battery-32.png"; } }       
    }
}
