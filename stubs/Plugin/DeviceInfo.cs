// Stand-in for Plugin.DeviceInfo (the CrossDevice.Device API): the phone's screen in pixels and
// its make, model and Android version, from Android.OS.Build.
namespace Plugin.DeviceInfo
{
    public interface IDevice
    {
        int ScreenWidth { get; }

        int ScreenHeight { get; }

        string Manufacturer { get; }

        string OperatingSystem { get; }

        string OperatingSystemVersion { get; }

        string Model { get; }
    }

    public static class CrossDevice
    {
        public static IDevice Device { get; } = new AndroidDevice();

        private sealed class AndroidDevice : IDevice
        {
            public int ScreenWidth
            {
                get { return Xamarin.Forms.Platform.Android.PhoneScreen.WidthPixels; }
            }

            public int ScreenHeight
            {
                get { return Xamarin.Forms.Platform.Android.PhoneScreen.HeightPixels; }
            }

            public string Manufacturer
            {
                get { return Android.OS.Build.Manufacturer; }
            }

            public string OperatingSystem
            {
                get { return "Android"; }
            }

            public string OperatingSystemVersion
            {
                get { return Android.OS.Build.VERSION.Release; }
            }

            public string Model
            {
                get { return Android.OS.Build.Model; }
            }
        }
    }
}
