/*
 * Wraps the cross-platform geolocator plugin and reports speed to subscribers through
 * LocationChanged. Start begins listening, hooks the position events and starts a one-second
 * watchdog timer. Each position update stamps the time and raises LocationChanged with the fix's
 * speed. The timer raises a speed of zero whenever more than two seconds pass without an update.
 * Stop undoes these steps, and both Start and Stop return early when the plugin is already in the
 * target state.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using _123FormsControls.Services;
using _123Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(_galsaFen.LocationService))]

namespace _galsaFen
{
    public class LocationService : ILocationService
    {
        bool _listening;
        bool _awaitingAuthorization;

        public bool IsListening
        {
            get { return _listening; }
        }

        public bool IsAwaitingAuthorization
        {
            get { return _awaitingAuthorization;  }
        }

        public event EventHandler<LocationChangeEventArgs> LocationChanged;
        public event EventHandler<LocationPermissionEventArgs> PermissionsChanged;

        SystemLog _log = new SystemLog(typeof(LocationService));

        /// <summary>
        /// MinValue means any timer tick before the first fix reports zero speed.
        /// </summary>
        DateTime _lastUpdateLocation = DateTime.MinValue;
        /// <summary>
        /// Created stopped, with infinite due time and period; Start and Stop switch it on and off.
        /// </summary>
        System.Threading.Timer _timeoutLocationTimer;

        public LocationService()
        {
            _timeoutLocationTimer = new System.Threading.Timer(OnUpdateLocationTimeOut, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Runs on a thread-pool thread, so subscribers may receive LocationChanged there rather
        /// than on the UI thread. Example: with the last fix at 10:00:00.0, a tick at 10:00:02.5
        /// measures 2.5 s, which is over 2 s, so it reports 0. A tick at 10:00:01.5 reports
        /// nothing.
        /// </summary>
        void OnUpdateLocationTimeOut(object state)
        {
            var sinceLastUpdate = DateTime.Now - _lastUpdateLocation;
            if (sinceLastUpdate > TimeSpan.FromMilliseconds(2000))
            {
                LocationChanged?.Invoke(this, new LocationChangeEventArgs(0));
            }
        }

        public bool GpsAvailable()
        {
            if (!Plugin.Geolocator.CrossGeolocator.IsSupported)
                return false;

            if (!Plugin.Geolocator.CrossGeolocator.Current.IsGeolocationAvailable)
                return false;

            return true;
        }

        public void RequestPermission()
        {
            
        }

        public bool HasPermission()
        {
            return true;
        }

        public async Task Start()
        {
            if (!Plugin.Geolocator.CrossGeolocator.Current.IsGeolocationAvailable)
                return;

            if (!Plugin.Geolocator.CrossGeolocator.Current.IsGeolocationEnabled)
                return;

            // Keeps a second Start from attaching the event handlers twice.
            if (Plugin.Geolocator.CrossGeolocator.Current.IsListening)
                return;

            var listenerSettings = new Plugin.Geolocator.Abstractions.ListenerSettings();

            // Asks for updates no more often than once a second and at least 5 metres apart, with
            // heading included.
            await Plugin.Geolocator.CrossGeolocator.Current.StartListeningAsync(
                TimeSpan.FromSeconds(1),
                5,
                true,
                listenerSettings);

            Plugin.Geolocator.CrossGeolocator.Current.PositionChanged += PositionChanged;
            Plugin.Geolocator.CrossGeolocator.Current.PositionError += PositionError;

            // The first check runs one second after start, then every second after that.
            _timeoutLocationTimer.Change(1000, 1000);

            _listening = true;
        }

        void PositionChanged(object sender, Plugin.Geolocator.Abstractions.PositionEventArgs e)
        {
            var position = e.Position;
            // The time is stamped before the event is raised, so the watchdog already counts this
            // fix.
            _lastUpdateLocation = DateTime.Now;

            LocationChanged?.Invoke(this, new LocationChangeEventArgs(position.Speed));
        }

        void PositionError(object sender, Plugin.Geolocator.Abstractions.PositionErrorEventArgs e)
        {
        }

        public async Task Stop()
        {
            if (!Plugin.Geolocator.CrossGeolocator.Current.IsListening)
                return;

            await Plugin.Geolocator.CrossGeolocator.Current.StopListeningAsync();

            Plugin.Geolocator.CrossGeolocator.Current.PositionChanged -= PositionChanged;
            Plugin.Geolocator.CrossGeolocator.Current.PositionError -= PositionError;

            // An infinite due time stops further ticks; a callback that is already running can
            // still finish.
            _timeoutLocationTimer.Change(Timeout.Infinite, Timeout.Infinite);

            _listening = false;
        }
    }
}
