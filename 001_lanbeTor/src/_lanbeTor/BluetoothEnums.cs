namespace _lanbeTor
{
    /// <summary>
    /// Values are bit positions 0–7 in the advertising flags byte, not masks.
    /// </summary>
    public enum AdvertisementFlag
	{
		LimitedDiscoverableMode = 0,
		GeneralDiscoverableMode = 1,
		BREDRNotSupported = 2,
		SimultaneousController = 3,
		SimultaneousHost = 4,
		Reserved1 = 5,
		Reserved2 = 6,
		Reserved3 = 7
	}

    /// <summary>
    /// The AD type byte of a record in a BLE advertisement, as the Bluetooth assigned numbers give it.
    /// </summary>
    public enum AdvertisementType
	{
		FLAGS = 0x01,
		LIST_16_BIT_SERVICE_CLASS_UUID_INCOMPLETE = 0x02,
		LIST_16_BIT_SERVICE_CLASS_UUID_COMPLETE = 0x03,
		LIST_128_BIT_SERVICE_CLASS_UUID_MORE_AVAILABLE = 0x06,
		LIST_128_BIT_SERVICE_CLASS_UUID_COMPLETE = 0x07,
		NAME_SHORT = 0x08,
		LOCAL_NAME_COMPLETE = 0x09,
		TRANSMIT_POWER = 0x0A,
		SLAVE_CONNECTION_INTERVAL_RANGE = 0x12,
		MANUFACTURER_SPECIFIC_DATA = 0xFF
	}

    public enum BluetoothRequestEnum
	{
		ConnectDevice = 1,
		Enable = 2
	}

	public enum ConnectionThreadEnum
	{
		Default = 0,
		MainThread = 1,
		ScanThread = 2
	}
}
