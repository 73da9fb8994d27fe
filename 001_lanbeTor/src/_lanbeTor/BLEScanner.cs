/*
 * Finds BLE peripherals that advertise the BRSP service. AndroidBLEScanner starts the adapter's
 * legacy LE scan with itself as the callback and parses each scan record with
 * AdvertisementPacket.Parse. It raises DeviceDiscoveredEvent with the raw record only when the
 * BRSP service UUID is among the advertised UUIDs. BLEScanCallback is a separate adapter that
 * forwards results from the newer ScanCallback API to a delegate.
 */
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.Content;
using Android.Runtime;
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Util;
using _zenteRo;
using _123Helpers;
using Java.Lang;

namespace _lanbeTor
{
    public class BLEScanCallback : ScanCallback
    {
        readonly Action<BluetoothDevice, int, ScanRecord> callback;

        public BLEScanCallback(Action<BluetoothDevice, int, ScanRecord> callback)
        {
            this.callback = callback;
        }

        public override void OnScanResult(ScanCallbackType callbackType, ScanResult result)
        {
            try
            {
                // Only ObjectDisposedException is swallowed; any other exception from the delegate
                // propagates.
                this.callback(result.Device, result.Rssi, result.ScanRecord);
            }
            catch (global::System.ObjectDisposedException)
            {
                // Eat, I think we're being killed off
            }
        }
    }

    public class AndroidBLEScanner : Java.Lang.Object, BluetoothAdapter.ILeScanCallback
    {
        public delegate void DeviceDiscovered(BluetoothDevice device, byte[] scanRecord);

        BluetoothManager _manager;
        public BluetoothGatt _gatt;

        public event DeviceDiscovered DeviceDiscoveredEvent;

        SystemLog _log = new SystemLog(typeof(AndroidBLEScanner));

        public AndroidBLEScanner(Context context, BluetoothManager manager)
        {
            _manager = manager;
        }

        //start discovering the peripheral
        public async Task StartDiscovering()
        {
            _log.Trace("Start discovering.");
            if (!_manager.Adapter.IsEnabled)
            {
                _log.Trace("Bluetooth not enabled, check phone bluetooth status.");
                _manager.Adapter.Enable();
            }
            
            // Enable returns before the adapter has turned on, so right after it is called this
            // check typically ends the call without scanning, and StartDiscovering has to be
            // called again once Bluetooth is on.
            if (_manager.Adapter.State != State.On)
                return;
            _manager.Adapter.StartLeScan(this);
        }

        //stop discovering the peripheral
        public void StopDiscovering()
        {
            _log.Trace("Stop discovering.");
            _manager.Adapter.StopLeScan(this);
        }

        public void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord)
        {
            var parsedPacket = AdvertisementPacket.Parse(scanRecord);
            if (parsedPacket == null)
                return;
            // Records that fail to parse are dropped. Records without the BRSP service UUID,
            // compared after ToUUID, trigger another StartLeScan with the same callback instead of
            // an event.
            if (!parsedPacket.UUIDS.Any(uuid => uuid.Equals(BRSP.Brsp.BrspServiceId.ToUUID())))
                _manager.Adapter.StartLeScan(this);
            else
                OnDeviceDiscovered(device, scanRecord);
        }

        public void OnDeviceDiscovered(BluetoothDevice device, byte[] scanRecord)
        {
            if (DeviceDiscoveredEvent != null)
                DeviceDiscoveredEvent(device, scanRecord);
        }
    }
}
