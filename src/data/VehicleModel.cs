using ui = kairo.unity.ui;
using StringArrayStream = ext.util.StringArrayStream;

namespace data
{
	/// <summary>
	/// A vehicle model. moveType_ is 0 ship, 1 car, 2 train, 3 aircraft; lv_ is the visit level of
	/// an island route at which this model takes over (0 = the first model of its type).
	/// </summary>
	public class VehicleModel : BaseData
	{
		public const int MOVE_TYPE_SHIP = 0;
		public const int MOVE_TYPE_CAR = 1;
		public const int MOVE_TYPE_TRAIN = 2;

		/// <summary>Name of the vehicle.</summary>
		public string name_ = string.Empty;

		/// <summary>0 ship, 1 car, 2 train, 3 aircraft.</summary>
		public sbyte moveType_;

		/// <summary>Route level this model belongs to.</summary>
		public int lv_;

		/// <summary>Map sprite set in resVehicle_; a direction adds to it.</summary>
		public int seb_;

		/// <summary>Large sprite set in resVehicle_ for event screens; a direction adds to it.</summary>
		public int mainSeb_;

		public VehicleModel()
		{
		}

		/// <summary>
		/// Row layout: I id, S name, B moveType, I lv, I seb, I mainSeb.
		/// </summary>
		public static VehicleModel UnPack(string s)
		{
			if (apdat_ == null)
			{
				apdat_ = main.AppData.GetInstance();
			}
			StringArrayStream ss = new StringArrayStream(s);
			VehicleModel data = new VehicleModel();
			data.id_ = ss.GetInt();
			data.name_ = ss.GetString();
			data.moveType_ = ss.GetByte();
			data.lv_ = ss.GetInt();
			data.seb_ = ss.GetInt();
			data.mainSeb_ = ss.GetInt();
			return data;
		}

		/// <summary>Draws the map sprite facing dir at the given frame (wrapped to the set's length); flip is the draw flip mode.</summary>
		public void DrawMap(ui.Graphics g, int x, int y, int dir, int frame, int flip)
		{
			Draw(g, x, y, seb_ + dir, frame, flip);
		}

		/// <summary>Draws the large event sprite facing dir at the given frame (wrapped); flip is the draw flip mode.</summary>
		public void DrawMain(ui.Graphics g, int x, int y, int dir, int frame, int flip)
		{
			Draw(g, x, y, mainSeb_ + dir, frame, flip);
		}

		private static void Draw(ui.Graphics g, int x, int y, int seb, int frame, int flip)
		{
			ui.ResourceManager res = apdat_.resVehicle_;
			int max = res.seb[seb].GetMaxFrame();
			if (max <= 0)
			{
				max = 1;
			}
			if (frame < 0)
			{
				frame = 0;
			}
			res.DrawSeb(g, x, y, seb, frame % max, flip);
		}
	}
}
