using StringArrayStream = ext.util.StringArrayStream;

namespace data
{
	/// <summary>
	/// An install-bonus entry (install.txt): an app the player may install for a bonus. getTime_
	/// holds the time the bonus was received (0 = not yet); it is kept secure in memory and carried
	/// over to the next game through sysSave_.bins[14].
	/// </summary>
	public class Install : BaseData
	{
		/// <summary>App name.</summary>
		public string name_ = string.Empty;

		/// <summary>Package that must be installed.</summary>
		public string package_ = string.Empty;

		/// <summary>Store address opened from the bonus screen.</summary>
		public string url_ = string.Empty;

		/// <summary>Bonus kind: the Course.GET_EVENT_TYPE_* values (0 point, 1 item, 2 equip, 3 chip, 4 money).</summary>
		public int bonusType_;

		/// <summary>Bonus id for an item, equip or chip, the point kind for a point bonus.</summary>
		public int bonusID_;

		/// <summary>Amount of the bonus.</summary>
		public int bonusNum_;

		/// <summary>Text shown with the entry.</summary>
		public string explain_ = string.Empty;

		/// <summary>Time in ms the bonus was received; 0 = not received.</summary>
		public ext.util.ExLong getTime_ = new ext.util.ExLong(0L);

		/// <summary>1 = new in the list; 0 once the bonus has been received.</summary>
		public int new_ = 1;

		public Install()
		{
		}

		/// <summary>
		/// Row layout (install.txt): I id, S name, S package, S url, I bonusType, I bonusID,
		/// I bonusNum, S explain. In the text a tab is a line break and ';' stands for ','.
		/// </summary>
		public void DataLoad(StringArrayStream ss)
		{
			if (apdat_ == null)
			{
				apdat_ = main.AppData.GetInstance();
			}
			id_ = ss.GetInt();
			name_ = ss.GetString();
			package_ = ss.GetString();
			url_ = ss.GetString().Replace(';', ',');
			bonusType_ = ss.GetInt();
			bonusID_ = ss.GetInt();
			bonusNum_ = ss.GetInt();
			explain_ = ss.GetString().Replace('\t', '\n').Replace(';', ',');
			getTime_.Set(0L);
			new_ = 1;
		}

		/// <summary>True once the bonus has been received.</summary>
		public bool IsGet()
		{
			return getTime_.Get() != 0L;
		}
	}
}
