// Storage stand-in: where saves (env GAME_SAVE_DIR, default save/) and read-only data (env GAME_RES_DIR, default the nearest res/) live.
using System;
using System.IO;
using System.IO.Compression;

namespace kairo.unity.io
{
	internal static class StoragePaths
	{
		private static string resDir_;

		/// The save folder, made on first use.
		public static string SaveDir()
		{
			string dir = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
			if (string.IsNullOrEmpty(dir))
			{
				dir = Path.Combine(Directory.GetCurrentDirectory(), "save");
			}
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// The read-only data root: GAME_RES_DIR, or the first res/ found walking up from the
		/// working folder, then from the program folder.
		public static string ResDir()
		{
			string env = Environment.GetEnvironmentVariable("GAME_RES_DIR");
			if (!string.IsNullOrEmpty(env))
			{
				return env;
			}
			if (resDir_ == null)
			{
				resDir_ = FindUp(Directory.GetCurrentDirectory()) ?? FindUp(AppContext.BaseDirectory);
				if (resDir_ == null)
				{
					throw new DirectoryNotFoundException("no res/ folder above " + Directory.GetCurrentDirectory() + " or " + AppContext.BaseDirectory + " (set GAME_RES_DIR)");
				}
			}
			return resDir_;
		}

		private static string FindUp(string dir)
		{
			for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
			{
				string res = Path.Combine(d.FullName, "res");
				if (Directory.Exists(res))
				{
					return res;
				}
			}
			return null;
		}

		/// The bytes at path: a folder is zipped in memory (entries named by their path inside
		/// it, '/'-separated), a file is read as is; null if neither exists.
		public static byte[] ReadFileOrFolder(string path)
		{
			if (Directory.Exists(path))
			{
				return ZipFolder(path);
			}
			if (File.Exists(path))
			{
				return File.ReadAllBytes(path);
			}
			return null;
		}

		private static byte[] ZipFolder(string dir)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
				{
					string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
					Array.Sort(files, StringComparer.Ordinal);
					foreach (string f in files)
					{
						string name = Path.GetRelativePath(dir, f).Replace('\\', '/');
						ZipArchiveEntry e = zip.CreateEntry(name, CompressionLevel.Fastest);
						using (Stream es = e.Open())
						{
							byte[] b = File.ReadAllBytes(f);
							es.Write(b, 0, b.Length);
						}
					}
				}
				return ms.ToArray();
			}
		}

		/// Writes through a temporary file, so a failed write leaves the old file whole.
		public static void WriteAtomic(string path, byte[] data)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			string tmp = path + ".tmp";
			File.WriteAllBytes(tmp, data);
			File.Move(tmp, path, true);
		}
	}
}
