// Framework: loads the app's resource sets (record store 1, record <resource id>) through the game's get/set callbacks, counting progress.
using System;
using System.Collections.Generic;
using java.io;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.util;

namespace ext.util
{
	public class ThreadLoadResource
	{
		public delegate ResourceManager GetResourceManager(int rsId);
		public delegate void SetResourceManager(int rsId, ResourceManager res);
		public delegate void LoadSound(ResourceManager res);

		private const int RECORD_STORE = 1;

		private static int[][] table_ = new int[0][];
		private static GetResourceManager get_;
		private static SetResourceManager set_;
		private static readonly Dictionary<int, LoadSound> sound_ = new Dictionary<int, LoadSound>();
		private static readonly ThreadLoadResource instance_ = new ThreadLoadResource();

		private ThreadLoadResource()
		{
		}

		/// table: {resource id, option} pairs in load order (option: a size hint, -1 none).
		/// imgList, sebList: list names inside each archive (null: the archive's own lists).
		public static void Init(int[][] table, string imgList, string sebList)
		{
			table_ = table;
			imgList_ = imgList;
			sebList_ = sebList;
			get_ = null;
			set_ = null;
			sound_.Clear();
		}

		private static string imgList_;
		private static string sebList_;

		public static ThreadLoadResource RegistGetFunc(GetResourceManager func)
		{
			get_ = func;
			return instance_;
		}

		public static ThreadLoadResource RegistSetFunc(SetResourceManager func)
		{
			set_ = func;
			return instance_;
		}

		/// The resource id whose set is a sound archive, loaded by the game's own loader.
		public static void RegistLoadSound(int rsId, LoadSound loader)
		{
			sound_[rsId] = loader;
		}

		/// Loads every resource set of the table: the game's current set (through the get
		/// callback) or a new one is loaded and handed back through the set callback. cur counts
		/// the sets loaded; max grows by the number of sets. info: the report of the previous
		/// load (may be null); the new report is returned: for each set its id, option, data
		/// size and CRC-64 (a sound set records size -1).
		public static byte[] Load(byte[] info, ref int cur, ref int max)
		{
			if (get_ == null || set_ == null)
			{
				throw new InvalidOperationException("get/set functions are not registered");
			}
			max += table_.Length;
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			StreamUtil.WriteInt(os, table_.Length);
			foreach (int[] entry in table_)
			{
				int rsId = entry[0];
				ResourceManager res = get_(rsId);
				if (res == null)
				{
					res = new ResourceManager(imgList_, sebList_, null, null, null, null, null);
				}
				LoadSound loader;
				int size = -1;
				long crc = 0;
				if (sound_.TryGetValue(rsId, out loader))
				{
					loader(res);
				}
				else
				{
					byte[] data = RecordStore.ReadRecord(RECORD_STORE, rsId);
					size = data.Length;
					crc = CRC64.GetValue(data);
					res.Load(data, 3);
				}
				set_(rsId, res);
				StreamUtil.WriteInt(os, rsId);
				StreamUtil.WriteInt(os, entry.Length > 1 ? entry[1] : -1);
				StreamUtil.WriteInt(os, size);
				StreamUtil.WriteLong(os, crc);
				cur++;
			}
			return os.ToByteArray();
		}
	}
}
