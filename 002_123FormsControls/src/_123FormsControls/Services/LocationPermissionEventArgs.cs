using System;

namespace _123FormsControls.Services
{
    /// <summary>
    /// Tells that the location permission changed; the service is asked for the new state.
    /// </summary>
    public class LocationPermissionEventArgs : EventArgs
    {
    }
}
