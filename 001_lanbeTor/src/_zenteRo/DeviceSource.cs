/*
 * Where a found device came from; Bluetooth LE is the only kind.
 */
namespace _zenteRo
{
    public enum DeviceSource
    {
        BluetoothLowEnergy
    }
}
