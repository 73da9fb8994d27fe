/*
 * Platform contract for location: check GPS and permission, request permission, and Start or Stop
 * listening. Changes of location and of permission arrive as events, and IsAwaitingAuthorization
 * reports a pending request.
 */
using System;
using System.Threading.Tasks;

namespace _123FormsControls.Services
{
    public interface ILocationService
    {
        bool IsListening { get; }

        bool IsAwaitingAuthorization { get; }

        bool GpsAvailable();

        bool HasPermission();

        void RequestPermission();

        Task Start();

        Task Stop();

        event EventHandler<LocationChangeEventArgs> LocationChanged;

        event EventHandler<LocationPermissionEventArgs> PermissionsChanged;
    }
}
