// Framework: int and long to and from byte arrays (little: low byte first; otherwise high byte first).
namespace kairo.unity.util
{
	public static class EncodeUtil
	{
		public static byte[] LongToByteAry(long v, bool little)
		{
			byte[] b = new byte[8];
			LongToByteAry(v, b, little);
			return b;
		}

		/// Writes v into the first 8 bytes of b and returns b.
		public static byte[] LongToByteAry(long v, byte[] b, bool little)
		{
			for (int i = 0; i < 8; i++)
			{
				int shift = little ? i * 8 : (7 - i) * 8;
				b[i] = (byte)(v >> shift);
			}
			return b;
		}

		public static long ByteAryToLong(byte[] b, bool little)
		{
			long v = 0;
			for (int i = 0; i < 8; i++)
			{
				int shift = little ? i * 8 : (7 - i) * 8;
				v |= (long)b[i] << shift;
			}
			return v;
		}

		/// Writes v into the first 4 bytes of b.
		public static void IntToByteAry(int v, byte[] b, bool little)
		{
			for (int i = 0; i < 4; i++)
			{
				int shift = little ? i * 8 : (3 - i) * 8;
				b[i] = (byte)(v >> shift);
			}
		}

		public static int ByteAryToInt(byte[] b, bool little)
		{
			int v = 0;
			for (int i = 0; i < 4; i++)
			{
				int shift = little ? i * 8 : (3 - i) * 8;
				v |= b[i] << shift;
			}
			return v;
		}
	}
}
