// Stand-in for Java.Util (Mono.Android): UUID as Java keeps it (two 64-bit halves, lower-case
// hyphenated text) and Date (milliseconds since the epoch).
using System;
using System.Globalization;

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        private readonly long _mostSigBits;
        private readonly long _leastSigBits;

        public UUID(long mostSigBits, long leastSigBits)
        {
            _mostSigBits = mostSigBits;
            _leastSigBits = leastSigBits;
        }

        public static UUID FromString(string name)
        {
            string[] parts = name.Split('-');
            if (parts.Length != 5)
            {
                throw new Java.Lang.IllegalArgumentException("Invalid UUID string: " + name);
            }
            long[] p = new long[5];
            for (int i = 0; i < 5; i++)
            {
                // Text that is not hexadecimal throws System.FormatException here, where Java
                // throws NumberFormatException.
                p[i] = long.Parse(parts[i], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            long most = (p[0] << 32) | ((p[1] & 0xFFFF) << 16) | (p[2] & 0xFFFF);
            long least = ((p[3] & 0xFFFF) << 48) | (p[4] & 0xFFFFFFFFFFFFL);
            return new UUID(most, least);
        }

        public override string ToString()
        {
            ulong most = (ulong)_mostSigBits;
            ulong least = (ulong)_leastSigBits;
            return string.Format(CultureInfo.InvariantCulture, "{0:x8}-{1:x4}-{2:x4}-{3:x4}-{4:x12}",
                most >> 32, (most >> 16) & 0xFFFF, most & 0xFFFF, least >> 48, least & 0xFFFFFFFFFFFFUL);
        }

        public override bool Equals(object obj)
        {
            return obj is UUID other && other._mostSigBits == _mostSigBits && other._leastSigBits == _leastSigBits;
        }

        public override int GetHashCode()
        {
            return (_mostSigBits ^ _leastSigBits).GetHashCode();
        }
    }

    public class Date : Java.Lang.Object
    {
        public Date(long date)
        {
            Instant = DateTimeOffset.FromUnixTimeMilliseconds(date);
        }

        internal DateTimeOffset Instant { get; }
    }
}
