// Framework: bit-flag helpers.
namespace kairo.unity.util
{
	public static class BitUtil
	{
		/// True if any bit of bit is set in value.
		public static bool Check(int value, int bit)
		{
			return (value & bit) != 0;
		}

		public static int On(int value, int bit)
		{
			return value | bit;
		}

		public static int Off(int value, int bit)
		{
			return value & ~bit;
		}
	}
}
