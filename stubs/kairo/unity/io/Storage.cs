// Storage stand-in: named data files, read-only ones from res/storage<n>/ (a folder is zipped in memory), written ones in the save folder.
using System.IO;

namespace kairo.unity.io
{
	public static class Storage
	{
		/// writable: the file lives in the app's own storage in the save folder; otherwise it is
		/// the shipped data in res/. Throws FileNotFoundException if it is missing.
		public static byte[] Read(int n, bool writable, string name)
		{
			string root = writable ? StoragePaths.SaveDir() : StoragePaths.ResDir();
			string path = Path.Combine(root, "storage" + n, name);
			byte[] data = StoragePaths.ReadFileOrFolder(path);
			if (data == null)
			{
				throw new FileNotFoundException("no storage file " + path);
			}
			return data;
		}
	}
}
