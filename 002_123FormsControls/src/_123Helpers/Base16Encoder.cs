/*
 * Bytes to uppercase hex text and back; Decode throws on malformed text.
 */
using System;

namespace _123Helpers
{
	public static class Base16Encoder
	{
		public static string Encode(byte[] data)
		{
			return Convert.ToHexString(data);
		}

		public static byte[] Decode(string data)
		{
			return Convert.FromHexString(data);
		}
	}
}
