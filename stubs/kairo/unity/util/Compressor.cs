// Framework: deflate compression of byte arrays.
using System.IO;
using System.IO.Compression;

namespace kairo.unity.util
{
	public static class Compressor
	{
		public static byte[] Compress(byte[] data)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (DeflateStream ds = new DeflateStream(ms, CompressionLevel.Optimal, true))
				{
					ds.Write(data, 0, data.Length);
				}
				return ms.ToArray();
			}
		}

		/// Throws InvalidDataException for data that is not deflate output.
		public static byte[] Expand(byte[] data)
		{
			using (MemoryStream src = new MemoryStream(data))
			using (DeflateStream ds = new DeflateStream(src, CompressionMode.Decompress))
			using (MemoryStream dst = new MemoryStream())
			{
				ds.CopyTo(dst);
				return dst.ToArray();
			}
		}
	}
}
