// Framework: Base64 text coding of byte arrays.
using System;

namespace kairo.unity.util
{
	public static class Base64
	{
		public static string Encode(byte[] data)
		{
			return Convert.ToBase64String(data);
		}

		/// Throws FormatException for text that is not Base64.
		public static byte[] Decode(string text)
		{
			return Convert.FromBase64String(text.Trim());
		}
	}
}
