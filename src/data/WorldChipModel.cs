using StringArrayStream = ext.util.StringArrayStream;

namespace data
{
	/// <summary>
	/// A world-map tile model. The flags follow the game's rule that 0 means yes: sea_ 0 is sea,
	/// road_ 0 a car road, railroad_ 0 a railroad and port_ 0 a port.
	/// </summary>
	public class WorldChipModel : BaseData
	{
		/// <summary>Index of the plain sea model, drawn for every tile shown as sea.</summary>
		public static int SEA_INDEX = 0;

		/// <summary>Sprite set in resWorldChip_.</summary>
		public int seb_;

		/// <summary>0 = sea.</summary>
		public sbyte sea_ = 1;

		/// <summary>0 = car road (shown as sea until the road opens).</summary>
		public sbyte road_ = 1;

		/// <summary>0 = railroad (shown as sea until the railroad opens).</summary>
		public sbyte railroad_ = 1;

		/// <summary>0 = port.</summary>
		public sbyte port_ = 1;

		public WorldChipModel()
		{
		}

		/// <summary>
		/// Row layout: I id, I seb, B sea, B road, B railroad, B port.
		/// The list is not adjusted, so ids must equal row order. The last sea row that is neither
		/// road, railroad nor port becomes SEA_INDEX.
		/// </summary>
		public static WorldChipModel UnPack(string s)
		{
			if (apdat_ == null)
			{
				apdat_ = main.AppData.GetInstance();
			}
			StringArrayStream ss = new StringArrayStream(s);
			WorldChipModel data = new WorldChipModel();
			data.id_ = ss.GetInt();
			data.seb_ = ss.GetInt();
			data.sea_ = ss.GetByte();
			data.road_ = ss.GetByte();
			data.railroad_ = ss.GetByte();
			data.port_ = ss.GetByte();
			if (data.sea_ == 0 && data.road_ != 0 && data.railroad_ != 0 && data.port_ != 0)
			{
				SEA_INDEX = data.id_;
			}
			return data;
		}
	}
}
