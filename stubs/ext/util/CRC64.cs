// Framework: CRC-64 checksum (ECMA-182 polynomial, reflected, as CRC-64/XZ).
namespace ext.util
{
	public static class CRC64
	{
		private const ulong POLY = 0xC96C5795D7870F42UL;	// ECMA-182, bit-reversed
		private static readonly ulong[] table_ = MakeTable();

		private static ulong[] MakeTable()
		{
			ulong[] t = new ulong[256];
			for (int n = 0; n < 256; n++)
			{
				ulong c = (ulong)n;
				for (int k = 0; k < 8; k++)
				{
					c = (c & 1) != 0 ? POLY ^ (c >> 1) : c >> 1;
				}
				t[n] = c;
			}
			return t;
		}

		public static long GetValue(byte[] data)
		{
			ulong crc = ~0UL;
			for (int i = 0; i < data.Length; i++)
			{
				crc = table_[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			}
			return (long)~crc;
		}
	}
}
