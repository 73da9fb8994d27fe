/*
 * Converts between a .NET Guid and a Java UUID through their hyphenated string forms.
 */
using Java.Util;

namespace _lanbeTor
{
	public static class GuidExtension
	{
		public static UUID ToUUID(this System.Guid guid)
		{
			return UUID.FromString(guid.ToString());
		}

		public static System.Guid FromUUID(this UUID uuid)
		{
			return System.Guid.Parse(uuid.ToString());
		}
	}
}
