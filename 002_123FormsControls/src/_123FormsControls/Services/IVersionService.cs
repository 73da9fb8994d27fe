/*
 * Platform contract for app version, build and emulator detection, and for formatting dates and
 * times in the device's own formats.
 */
using System;

namespace _123FormsControls.Services
{
    public interface IVersionService
    {
        string Version { get; }

        string Build { get; }

        bool IsEmulator { get; }

        string ConvertToDeviceShortDateFormat(DateTime inputDateTime);

        string ConvertToDeviceTimeFormat(DateTime inputDateTime);
    }
}
