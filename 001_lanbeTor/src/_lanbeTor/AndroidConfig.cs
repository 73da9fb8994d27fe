namespace _lanbeTor
{
    /// <summary>
    /// Settings of the Bluetooth LE link that depend on the phone.
    /// </summary>
    public static class AndroidConfig
    {
        /// <summary>
        /// Where BrspAndroid.Connect starts the GATT connection: on the calling thread, which
        /// suits Android's Bluetooth stack on every phone the app is known to run on.
        /// </summary>
        public static ConnectionThreadEnum SuggestedConnectionThread
        {
            get { return ConnectionThreadEnum.Default; }
        }
    }
}
