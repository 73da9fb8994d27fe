using System;

namespace _123FormsControls.Services
{
    /// <summary>
    /// A new speed from the location service, as the location reports it.
    /// </summary>
    public class LocationChangeEventArgs : EventArgs
    {
        public LocationChangeEventArgs(double speed)
        {
            Speed = speed;
        }

        public double Speed { get; private set; }
    }
}
