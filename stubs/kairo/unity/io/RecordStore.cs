// Storage stand-in: record stores; written records are files save/rs<N>/<R>.bin, read-only ones come from res/rs<N>/<R> (folder zipped as a jar) or <R>.bin.
using System;
using System.IO;

namespace kairo.unity.io
{
	public class RecordStore
	{
		private static readonly object lock_ = new object();
		private readonly int id_;
		private bool open_;

		private RecordStore(int id)
		{
			id_ = id;
			open_ = true;
		}

		private static string SaveStoreDir(int store)
		{
			return Path.Combine(StoragePaths.SaveDir(), "rs" + store);
		}

		private static string SavePath(int store, int record)
		{
			return Path.Combine(SaveStoreDir(store), record + ".bin");
		}

		/// Sets up the save folder for a new install.
		public static void CreateRecordStore()
		{
			lock (lock_)
			{
				Directory.CreateDirectory(StoragePaths.SaveDir());
			}
		}

		public static RecordStore OpenRecordStore(int store)
		{
			lock (lock_)
			{
				Directory.CreateDirectory(SaveStoreDir(store));
				return new RecordStore(store);
			}
		}

		public void CloseRecordStore()
		{
			open_ = false;
		}

		private void CheckOpen()
		{
			if (!open_)
			{
				throw new InvalidOperationException("record store " + id_ + " is closed");
			}
		}

		/// Number of records: one past the highest record number in the save folder or in res/.
		public int GetNumRecords()
		{
			CheckOpen();
			lock (lock_)
			{
				int n = 0;
				n = Math.Max(n, CountIn(SaveStoreDir(id_)));
				string res = ResStoreDir(id_);
				if (res != null)
				{
					n = Math.Max(n, CountIn(res));
				}
				return n;
			}
		}

		private static string ResStoreDir(int store)
		{
			string dir;
			try
			{
				dir = Path.Combine(StoragePaths.ResDir(), "rs" + store);
			}
			catch (DirectoryNotFoundException)
			{
				// Without a res/ folder only the saved records count.
				return null;
			}
			return Directory.Exists(dir) ? dir : null;
		}

		private static int CountIn(string dir)
		{
			int n = 0;
			if (!Directory.Exists(dir))
			{
				return 0;
			}
			foreach (string p in Directory.GetFileSystemEntries(dir))
			{
				string name = Path.GetFileName(p);
				if (name.EndsWith(".bin"))
				{
					name = name.Substring(0, name.Length - 4);
				}
				int r;
				if (int.TryParse(name, out r) && r >= 0)
				{
					n = Math.Max(n, r + 1);
				}
			}
			return n;
		}

		/// Adds an empty record at the end of the store (size: the space the game plans for it).
		public void AddRecord(int size)
		{
			CheckOpen();
			lock (lock_)
			{
				int r = CountIn(SaveStoreDir(id_));
				StoragePaths.WriteAtomic(SavePath(id_, r), new byte[0]);
			}
		}

		public void WriteRecord(int record, byte[] data)
		{
			CheckOpen();
			lock (lock_)
			{
				StoragePaths.WriteAtomic(SavePath(id_, record), data ?? new byte[0]);
			}
		}

		public byte[] ReadRecord(int record)
		{
			CheckOpen();
			return ReadRecord(id_, record);
		}

		/// The record's bytes; throws FileNotFoundException if it exists neither in the save
		/// folder nor in res/.
		public static byte[] ReadRecord(int store, int record)
		{
			lock (lock_)
			{
				string save = SavePath(store, record);
				if (File.Exists(save))
				{
					return File.ReadAllBytes(save);
				}
				string dir = Path.Combine(StoragePaths.ResDir(), "rs" + store);
				byte[] data = StoragePaths.ReadFileOrFolder(Path.Combine(dir, record.ToString()));
				if (data == null)
				{
					data = StoragePaths.ReadFileOrFolder(Path.Combine(dir, record + ".bin"));
				}
				if (data == null)
				{
					throw new FileNotFoundException("no record " + record + " in record store " + store);
				}
				return data;
			}
		}
	}
}
