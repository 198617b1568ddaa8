// Storage stand-in: scratch pads, each a file sp<n>.bin in the save folder.
using System;
using System.IO;

namespace kairo.unity.io
{
	public static class ScratchPad
	{
		private static readonly object lock_ = new object();

		private static string PadPath(int pad)
		{
			return Path.Combine(StoragePaths.SaveDir(), "sp" + pad + ".bin");
		}

		/// The size of the pad in bytes (0 while it holds nothing).
		public static int GetSPSize(int pad)
		{
			lock (lock_)
			{
				FileInfo f = new FileInfo(PadPath(pad));
				return f.Exists ? (int)f.Length : 0;
			}
		}

		/// Writes data into the pad at offset, growing it as needed.
		public static void WriteByteArray(int pad, int offset, byte[] data)
		{
			lock (lock_)
			{
				string path = PadPath(pad);
				byte[] cur = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
				if (cur.Length < offset + data.Length)
				{
					Array.Resize(ref cur, offset + data.Length);
				}
				Array.Copy(data, 0, cur, offset, data.Length);
				StoragePaths.WriteAtomic(path, cur);
			}
		}
	}
}
