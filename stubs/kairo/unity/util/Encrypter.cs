// Framework: light in-place scrambling of byte arrays with a key (Decode undoes Encode).
namespace kairo.unity.util
{
	public static class Encrypter
	{
		// Each byte is XORed with the key byte and a position-dependent byte, so even an
		// all-zero key hides the plain bytes.
		private static byte Mask(int i, int k)
		{
			return (byte)(k ^ (i * 31 + 17));
		}

		public static void Encode(byte[] data, byte[] key)
		{
			for (int i = 0; i < data.Length; i++)
			{
				data[i] ^= Mask(i, key.Length == 0 ? 0 : key[i % key.Length]);
			}
		}

		public static void Encode(byte[] data, sbyte[] key)
		{
			Encode(data, (byte[])(object)key);
		}

		public static void Decode(byte[] data, byte[] key)
		{
			// XOR is its own inverse.
			Encode(data, key);
		}

		public static void Decode(byte[] data, sbyte[] key)
		{
			Encode(data, (byte[])(object)key);
		}
	}
}
