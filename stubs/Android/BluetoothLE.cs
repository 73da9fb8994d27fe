// Stand-in for Android.Bluetooth.LE (Mono.Android): the LE scanner, whose results (one per
// advertisement heard from a Stubs.Radio peripheral) reach the scan callback on the main thread.
using System.Collections.Generic;

namespace Android.Bluetooth.LE
{
    public enum ScanCallbackType
    {
        AllMatches = 1
    }

    public enum ScanMode
    {
        LowLatency = 2
    }

    public abstract class ScanCallback : Java.Lang.Object
    {
        protected ScanCallback()
        {
        }

        public virtual void OnScanResult(ScanCallbackType callbackType, ScanResult result)
        {
        }
    }

    public sealed class ScanResult : Java.Lang.Object
    {
        internal ScanResult(BluetoothDevice device, int rssi, ScanRecord scanRecord)
        {
            Device = device;
            Rssi = rssi;
            ScanRecord = scanRecord;
        }

        public BluetoothDevice Device { get; }

        public int Rssi { get; }

        public ScanRecord ScanRecord { get; }
    }

    public sealed class ScanRecord : Java.Lang.Object
    {
        private readonly byte[] _bytes;

        internal ScanRecord(byte[] bytes)
        {
            _bytes = bytes;
        }

        public byte[] GetBytes()
        {
            return (byte[])_bytes.Clone();
        }
    }

    public sealed class ScanSettings : Java.Lang.Object
    {
        private ScanSettings()
        {
        }

        public sealed class Builder : Java.Lang.Object
        {
            public Builder()
            {
            }

            // Every advertisement is reported, whatever the mode: the settings only pass through.
            public Builder SetScanMode(ScanMode scanMode)
            {
                return this;
            }

            public Builder SetCallbackType(ScanCallbackType callbackType)
            {
                // The callback type is ignored here, so every advertisement is reported; Android
                // checks it and throws an IllegalArgumentException on an invalid value.
                return this;
            }

            public ScanSettings Build()
            {
                return new ScanSettings();
            }
        }
    }

    public sealed class ScanFilter : Java.Lang.Object
    {
        private ScanFilter()
        {
        }
    }

    public sealed class BluetoothLeScanner : Java.Lang.Object
    {
        private readonly BluetoothAdapter _adapter;

        internal BluetoothLeScanner(BluetoothAdapter adapter)
        {
            _adapter = adapter;
        }

        // No filter is ever built, so every advertisement matches.
        public void StartScan(IList<ScanFilter> filters, ScanSettings settings, ScanCallback callback)
        {
            _adapter.AddScan(callback);
        }

        public void StopScan(ScanCallback callback)
        {
            _adapter.RemoveScan(callback);
        }
    }
}
