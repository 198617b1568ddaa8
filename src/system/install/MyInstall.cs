using java.io;
using kairo.unity.util;
using data;
using game;
using main;

namespace system.install
{
	/// <summary>
	/// Install bonuses (the "members" screen): installing one of the maker's apps listed in
	/// AppData.installList_ gives its bonus once. The times the bonuses were received are kept in
	/// the service data, so they hold across new games.
	/// </summary>
	public class MyInstall
	{
		private static MyInstall instance_;

		/// <summary>
		/// Time each bonus was received, by list index (0: not yet). Loaded before the list is.
		/// </summary>
		private long[] getTimes_ = new long[0];

		private MyInstall()
		{
		}

		public static MyInstall GetInstance()
		{
			if (instance_ == null) {
				instance_ = new MyInstall();
			}
			return instance_;
		}

		public void Init()
		{
			getTimes_ = new long[0];
		}

		/// <summary>
		/// Joins the saved times with the list: a time known on either side is kept on both.
		/// </summary>
		public void Sync()
		{
			Install[] list = AppData.GetInstance().installList_;
			if (list == null) {
				return;
			}
			long[] times = new long[System.Math.Max(list.Length, getTimes_.Length)];
			for (int i = 0; i < times.Length; i++) {
				times[i] = i < getTimes_.Length ? getTimes_[i] : 0L;
				if (i < list.Length) {
					if (times[i] == 0L) {
						times[i] = list[i].getTime_.Get();
					}
					list[i].getTime_.Set(times[i]);
				}
			}
			getTimes_ = times;
		}

		/// <summary>
		/// True when the app of the entry is on the device and its bonus not yet received.
		/// </summary>
		public bool CheckBonus(Install ins)
		{
			return !ins.IsGet() && native.AppPlugin.IsInstalled(ins.package_);
		}

		/// <summary>
		/// Gives the bonus of the entry to the player (kinds as Course.GET_EVENT_TYPE_*) and marks it
		/// received.
		/// </summary>
		public void GiveBonus(Install ins)
		{
			AppData apdat = AppData.GetInstance();
			switch (ins.bonusType_) {
			case Course.GET_EVENT_TYPE_POINT:
				apdat.player_.AddResearchPoint(1, (Player.POINT)ins.bonusID_, ins.bonusNum_, global::form.SubForm.GET_COIN_TYPE.BRIRILIN_CLUB);
				break;
			case Course.GET_EVENT_TYPE_ITEM:
				apdat.consList_[ins.bonusID_].Add(ins.bonusNum_);
				break;
			case Course.GET_EVENT_TYPE_EQUIP:
				apdat.equipList_[ins.bonusID_].Add(ins.bonusNum_);
				break;
			case Course.GET_EVENT_TYPE_BUILD:
				apdat.chipModel_[ins.bonusID_].Add(ins.bonusNum_);
				break;
			case Course.GET_EVENT_TYPE_MONEY:
				apdat.player_.AddMoney(Player.MONEY_TYPE_OTHER, ins.bonusNum_);
				break;
			}
			ins.getTime_.Set(ClockTime.GetTime());
			// Received and not yet seen: the install-bonus notice lists it.
			ins.new_ = 0;
			Sync();
			// The service shows the install-bonus notice (SubForm 84) at the next start.
			apdat.sysSave_.ints[AppData.INT_SYS_INSTALL_BONUS] = 1;
		}

		public void Load(byte[] data)
		{
			ByteArrayInputStream bais = new ByteArrayInputStream(data);
			long[] times = new long[StreamUtil.ReadInt(bais)];
			for (int i = 0; i < times.Length; i++) {
				times[i] = StreamUtil.ReadLong(bais);
			}
			getTimes_ = times;
			Sync();
		}

		/// <summary>
		/// Layout: count, then each time (the layout of AppData's carried-over bins[14]).
		/// </summary>
		public byte[] Write()
		{
			Sync();
			ByteArrayOutputStream baos = new ByteArrayOutputStream();
			StreamUtil.WriteInt(baos, getTimes_.Length);
			for (int i = 0; i < getTimes_.Length; i++) {
				StreamUtil.WriteLong(baos, getTimes_[i]);
			}
			return baos.ToByteArray();
		}
	}
}
