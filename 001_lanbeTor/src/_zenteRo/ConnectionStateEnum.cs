namespace _zenteRo
{
    /// <summary>
    /// State of the connection's radio: None when it has none (the emulator), On or Off.
    /// </summary>
    public enum ConnectionStateEnum
    {
        None,
        On,
        Off
    }
}
