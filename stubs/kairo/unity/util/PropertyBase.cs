// Framework: the value arrays of a property save (ints, longs, strings, byte blocks).
namespace kairo.unity.util
{
	public class PropertyBase
	{
		public int[] ints;
		public long[] lngs;
		public string[] strs;
		public byte[][] bins;
	}
}
