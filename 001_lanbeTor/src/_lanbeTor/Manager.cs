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
