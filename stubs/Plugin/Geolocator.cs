// Stand-in for Plugin.Geolocator 4.x: listening reports Stubs.Gps positions on the main thread,
// at most once per minimum time and only after the minimum distance is covered (the first fix
// always). Location is available, enabled and permitted.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using Stubs;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static bool IsSupported
        {
            get { return true; }
        }

        public static IGeolocator Current { get; } = new Geolocator();

        private sealed class Geolocator : IGeolocator
        {
            private readonly object _gate = new object();
            private Timer _timer;
            private double? _reportedLatitude;

            public event EventHandler<PositionEventArgs> PositionChanged;

            // The stand-in's GPS never fails, so no handler is ever called.
            public event EventHandler<PositionErrorEventArgs> PositionError
            {
                add { }
                remove { }
            }

            public bool IsGeolocationAvailable
            {
                get { return true; }
            }

            /// <summary>
            /// Always true here; on Android the plugin reports whether a location provider is
            /// enabled.
            /// </summary>
            public bool IsGeolocationEnabled
            {
                get { return true; }
            }

            public bool IsListening
            {
                get { lock (_gate) { return _timer != null; } }
            }

            /// <summary>
            /// A negative minimum distance is accepted here; the plugin throws
            /// ArgumentOutOfRangeException for it.
            /// </summary>
            public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null)
            {
                lock (_gate)
                {
                    if (_timer != null)
                    {
                        throw new InvalidOperationException("This Geolocator is already listening");
                    }
                    _reportedLatitude = null;
                    _timer = new Timer(_ => Fix(minimumDistance), null, TimeSpan.Zero, minimumTime);
                }
                return Task.FromResult(true);
            }

            public Task<bool> StopListeningAsync()
            {
                lock (_gate)
                {
                    if (_timer == null)
                    {
                        return Task.FromResult(true);
                    }
                    _timer.Dispose();
                    _timer = null;
                }
                return Task.FromResult(true);
            }

            private void Fix(double minimumDistance)
            {
                Tuple<double, double, double> fix = Gps.Read();
                lock (_gate)
                {
                    if (_timer == null || (_reportedLatitude.HasValue && Gps.Distance(_reportedLatitude.Value, fix.Item1) < minimumDistance))
                    {
                        return;
                    }
                    _reportedLatitude = fix.Item1;
                }
                var args = new PositionEventArgs(new Position(fix.Item3));
                MainLooper.Post(() => PositionChanged?.Invoke(this, args));
            }
        }
    }
}

namespace Plugin.Geolocator.Abstractions
{
    /// <summary>
    /// The plugin's interface has more members, such as DesiredAccuracy and GetPositionAsync.
    /// </summary>
    public interface IGeolocator
    {
        event EventHandler<PositionEventArgs> PositionChanged;

        event EventHandler<PositionErrorEventArgs> PositionError;

        bool IsGeolocationAvailable { get; }

        bool IsGeolocationEnabled { get; }

        bool IsListening { get; }

        Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null);

        Task<bool> StopListeningAsync();
    }

    public class ListenerSettings
    {
        public ListenerSettings()
        {
        }
    }

    /// <summary>
    /// Only the speed here; the plugin's Position also holds latitude, longitude, accuracy and a
    /// timestamp, among others.
    /// </summary>
    public class Position
    {
        internal Position(double speed)
        {
            Speed = speed;
        }

        // Metres per second.
        public double Speed { get; }
    }

    public class PositionEventArgs : EventArgs
    {
        internal PositionEventArgs(Position position)
        {
            Position = position;
        }

        public Position Position { get; }
    }

    public class PositionErrorEventArgs : EventArgs
    {
        private PositionErrorEventArgs()
        {
        }
    }
}
