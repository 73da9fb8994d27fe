/*
 * Flag values for the BRSP link's operating mode and readiness.
 */
namespace BRSP
{
	public enum BrspModeEnum
	{
		Idle = 0,
		Data = 1 << 0,
		Command = 1 << 1,
		FirmwareUpdate = 1 << 2
	}

	public enum BrspStateEnum
	{
		NotReady = 0,
		Ready = 1 << 0
	}
}
