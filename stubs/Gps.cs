// Stand-in for the phone's GPS receiver: a position that moves north at the speed set from outside
// (the console's "gps" line). Plugin.Geolocator reports it.
using System;

namespace Stubs
{
    public static class Gps
    {
        private const double MetresPerDegree = 111320;
        private static readonly object Gate = new object();
        private static double _latitude = 52.0;
        private static double _longitude = 5.0;
        private static double _speed;
        private static DateTime _at = DateTime.UtcNow;

        // Speed over ground in metres per second, as the location API reports it.
        public static double Speed
        {
            get { lock (Gate) { return _speed; } }
            set
            {
                lock (Gate)
                {
                    Advance();
                    _speed = Math.Max(0, value);
                }
            }
        }

        // Where the phone is now: latitude, longitude, speed.
        internal static Tuple<double, double, double> Read()
        {
            lock (Gate)
            {
                Advance();
                return Tuple.Create(_latitude, _longitude, _speed);
            }
        }

        // Metres between two latitudes on the phone's meridian.
        internal static double Distance(double fromLatitude, double toLatitude)
        {
            return Math.Abs(toLatitude - fromLatitude) * MetresPerDegree;
        }

        private static void Advance()
        {
            DateTime now = DateTime.UtcNow;
            _latitude += _speed * (now - _at).TotalSeconds / MetresPerDegree;
            _at = now;
        }
    }
}
