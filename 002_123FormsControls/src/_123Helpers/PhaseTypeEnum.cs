namespace _123Helpers
{
	/// <summary>
	/// The kind of a live data packet: the value of its first character, one hex digit.
	/// </summary>
	public enum PhaseTypeEnum
	{
		RPM = 0x0,
		IgnitionAdvance = 0x1,
		Vacuum = 0x2,
		Temperature = 0x3,
		Lights = 0x4,
		CoilCurrent = 0x5,
		Lambda = 0x6,
		TimeAdjust = 0x7,
		InjectionTime = 0x8,
		BatteryVoltage = 0xA,
		CheckResponse = 0xB
	}
}
