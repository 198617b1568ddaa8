using java.io;
using java.util;
using kairo.unity.util;
using main;

namespace system.lineup
{
	/// <summary>
	/// The maker's app lineup (AppData.lineupList_), shown at start to players who see ads, at
	/// most once a day. The day it was last shown is kept in the service data (Write/Load).
	/// </summary>
	public class MyLineup
	{
		private static MyLineup instance_;

		/// <summary>
		/// Day last shown as yyyymmdd, 0 when never.
		/// </summary>
		private int shownDay_;

		/// <summary>
		/// Set by Start for this run.
		/// </summary>
		private bool start_;

		private MyLineup()
		{
		}

		public static MyLineup GetInstance()
		{
			if (instance_ == null) {
				instance_ = new MyLineup();
			}
			return instance_;
		}

		public void Init()
		{
			shownDay_ = 0;
			start_ = false;
		}

		/// <summary>
		/// Asks for the lineup this run; KairoService calls it only when ads are shown.
		/// </summary>
		public void Start()
		{
			start_ = true;
		}

		/// <summary>
		/// True once Start was called, when there is a lineup and it has not been shown today.
		/// </summary>
		public bool CheckShowableLineup()
		{
			AppData apdat = AppData.GetInstance();
			return start_ && apdat.lineupList_ != null && apdat.lineupList_.Length > 0 && shownDay_ != Today();
		}

		/// <summary>
		/// Called by LineupForm when it shows the lineup.
		/// </summary>
		public void Shown()
		{
			shownDay_ = Today();
			start_ = false;
		}

		private static int Today()
		{
			JCalendar c = JCalendar.GetInstance();
			return c.Get(JCalendar.YEAR) * 10000 + (c.Get(JCalendar.MONTH) + 1) * 100 + c.Get(JCalendar.DATE);
		}

		public void Load(byte[] data)
		{
			// Service data written before the lineup had a block reads as never shown.
			shownDay_ = (data == null || data.Length < 4) ? 0 : StreamUtil.ReadInt(new ByteArrayInputStream(data));
		}

		public byte[] Write()
		{
			ByteArrayOutputStream baos = new ByteArrayOutputStream();
			StreamUtil.WriteInt(baos, shownDay_);
			return baos.ToByteArray();
		}
	}
}
