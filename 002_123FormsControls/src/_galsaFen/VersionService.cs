/*
 * Reports the app's build and version from the package manager. It guesses whether the app is
 * running in an emulator by checking build strings. It also formats dates and times using the
 * device's own short date and time formats.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using Android.Text.Format;
using Android.Widget;
using _123FormsControls.Helpers;
using _123FormsControls.Services;
using DateFormat = Java.Text.DateFormat;

[assembly: Xamarin.Forms.Dependency(typeof(_galsaFen.VersionService))]

namespace _galsaFen
{
    public class VersionService : IVersionService
    {
        public string Build
        {
            // Build is the integer versionCode as text, while Version is the versionName string.
            get { return Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, PackageInfoFlags.MetaData).VersionCode.ToString(); }
        }

        public string Version
        {
            get { return Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, PackageInfoFlags.MetaData).VersionName; }
        }

        public bool IsEmulator
        {
            get
            {
                // The model is lower-cased before matching, but the manufacturer checks are
                // case-sensitive. Any single match makes the result true.
                var lBuildModel = Android.OS.Build.Model.ToLower();

                return Android.OS.Build.Manufacturer.Contains("VS Emulator") ||
                       Android.OS.Build.Manufacturer.Contains("Xamarin") ||
                       lBuildModel.Contains("android sdk built for x86") ||
                       lBuildModel.Contains("emulator");
            }
        }

        public VersionService()
        {
        }

        public string ConvertToDeviceShortDateFormat(DateTime inputDateTime)
        {
            // GetDateFormat follows the user's locale and date settings.
            DateFormat androidFormat = Android.Text.Format.DateFormat.GetDateFormat(Application.Context);
            // If the helper returns no value, the method returns an empty string instead of a
            // formatted date.
            var unixTime = DateTimeHelper.ConvertDateTimeToUnixTime(inputDateTime, true, System.DateTimeKind.Local);
            if (!unixTime.HasValue)
                return string.Empty;

            // Java.Util.Date reads the value as milliseconds since the epoch. The using block
            // disposes the Java peer after formatting.
            using (var instant = new Java.Util.Date(unixTime.Value))
            {
                return androidFormat.Format(instant);
            }
        }

        public string ConvertToDeviceTimeFormat(DateTime inputDateTime)
        {
            // Same steps as the date version, but with the device's time format, which follows its
            // 12- or 24-hour setting.
            DateFormat androidFormat = Android.Text.Format.DateFormat.GetTimeFormat(Application.Context);
            var unixTime = DateTimeHelper.ConvertDateTimeToUnixTime(inputDateTime, true, System.DateTimeKind.Local);
            if (!unixTime.HasValue)
                return string.Empty;

            using (var instant = new Java.Util.Date(unixTime.Value))
            {
                return androidFormat.Format(instant);
            }
        }
    }
}
