using ui = kairo.unity.ui;
using StringArrayStream = ext.util.StringArrayStream;

namespace data
{
	/// <summary>
	/// A harvest kind a building yields. script_ lists the possible results, one row each:
	/// {point kind (0 food, 1 wood, 2 gold), percent, amount}. ChipModel.GetHarvest rolls column 1.
	/// </summary>
	public class Harvest : BaseData
	{
		/// <summary>Name of the harvest.</summary>
		public string name_ = string.Empty;

		/// <summary>Which side of the chip info it is listed on: 0 food, 1 wood, 2 both.</summary>
		public sbyte type_;

		/// <summary>Icon cell column in the item icon sheet.</summary>
		public int iconU_;

		/// <summary>Icon cell row in the item icon sheet.</summary>
		public int iconV_;

		/// <summary>Result rows: {point kind, percent, amount}.</summary>
		public int[][] script_;

		public Harvest()
		{
		}

		/// <summary>
		/// Row layout: I id, S name, B type, I iconU, I iconV, DA script (rows {point kind, percent, amount}).
		/// </summary>
		public static Harvest UnPack(string s)
		{
			if (apdat_ == null)
			{
				apdat_ = main.AppData.GetInstance();
			}
			StringArrayStream ss = new StringArrayStream(s);
			Harvest data = new Harvest();
			data.id_ = ss.GetInt();
			data.name_ = ss.GetString();
			data.type_ = ss.GetByte();
			data.iconU_ = ss.GetInt();
			data.iconV_ = ss.GetInt();
			data.script_ = ss.GetDoubleArray();
			return data;
		}

		/// <summary>
		/// One int[]{point kind, amount} per result row, which ChipModel.GetHarvestList reduces to
		/// the largest amount per kind. Rows too short to carry an amount count as 1.
		/// </summary>
		public java.util.Vector GetHarvestInfo()
		{
			java.util.Vector v = new java.util.Vector();
			if (script_ == null)
			{
				return v;
			}
			for (int i = 0; i < script_.Length; i++)
			{
				int[] row = script_[i];
				if (row == null || row.Length <= 0)
				{
					continue;
				}
				int amount = (2 < row.Length) ? row[2] : 1;
				v.AddElement(new int[] { row[0], amount });
			}
			return v;
		}

		/// <summary>Draws the icon with its top-left at x, y.</summary>
		public void DrawIcon(ui.Graphics g, int x, int y)
		{
			// Same sheet and cell rule as the item icons: sprite 61 gives the cell size.
			int[] p_data = apdat_.resCom_.seb[61].GetSprite(0, 0);
			ui.Image img = apdat_.resCom_.img[p_data[1]];
			g.DrawImage(img, x, y, iconU_ * p_data[4], iconV_ * p_data[5], p_data[4], p_data[5]);
		}
	}
}
