using java.io;
using kairo.unity.util;
using StringArrayStream = ext.util.StringArrayStream;

namespace data
{
	/// <summary>
	/// A rebuild recipe: a building of model srcChip_ may become dstChip_ when the chips in
	/// requireChips_ stand around it, the right person lives in it (useChar_) and its parameters
	/// reach requirePoint_.
	/// </summary>
	public class Rebuild : BaseData
	{
		/// <summary>useChar_[0]: a person whose occupation is useChar_[1].</summary>
		public const int USE_OCCUPATION = 0;

		/// <summary>useChar_[0]: the companion enemy useChar_[1].</summary>
		public const int USE_ENEMY = 1;

		/// <summary>useChar_[0]: any resident person.</summary>
		public const int USE_RESIDENT = 5;

		/// <summary>useChar_[0]: any companion enemy.</summary>
		public const int USE_FRIEND = 6;

		/// <summary>Chip model the building is now.</summary>
		public int srcChip_;

		/// <summary>Chip model it becomes.</summary>
		public int dstChip_;

		/// <summary>Chip models that must all stand on the eight cells around it.</summary>
		public int[] requireChips_;

		/// <summary>Empty, or {kind (USE_*), occupation or enemy id}.</summary>
		public int[] useChar_;

		/// <summary>Minimum building parameter per type (Building.GetParam); 0 = no minimum.</summary>
		public int[] requirePoint_;

		/// <summary>0 = the recipe is known (shown in the picture book); 1 = not yet.</summary>
		public sbyte find_ = 1;

		/// <summary>0 = never chosen yet (shown as new).</summary>
		public int new_;

		public Rebuild()
		{
		}

		/// <summary>
		/// Row layout: I id, I srcChip, I dstChip, IA requireChips, IA useChar, IA requirePoint
		/// (four values: building parameter types 0 to 3).
		/// </summary>
		public static Rebuild UnPack(string s)
		{
			if (apdat_ == null)
			{
				apdat_ = main.AppData.GetInstance();
			}
			StringArrayStream ss = new StringArrayStream(s);
			Rebuild data = new Rebuild();
			data.id_ = ss.GetInt();
			data.srcChip_ = ss.GetInt();
			data.dstChip_ = ss.GetInt();
			data.requireChips_ = ss.GetIntArray();
			data.useChar_ = ss.GetIntArray();
			data.requirePoint_ = ss.GetIntArray();
			// The picture book reads four parameter slots, so a shorter row is padded with zeros.
			if (data.requirePoint_.Length < 4)
			{
				int[] p = new int[4];
				java.lang.JSystem.Arraycopy(data.requirePoint_, 0, p, 0, data.requirePoint_.Length);
				data.requirePoint_ = p;
			}
			return data;
		}

		public override void NewGame()
		{
			find_ = 1;
			new_ = 0;
		}

		public override void Save(OutputStream os)
		{
			StreamUtil.WriteByte(os, find_);
			StreamUtil.WriteInt(os, new_);
		}

		public override void Load(InputStream stream)
		{
			find_ = StreamUtil.ReadByte(stream);
			new_ = StreamUtil.ReadInt(stream);
		}

		/// <summary>
		/// True when the chip, as model srcModelID, can be rebuilt by this recipe. The resident
		/// h must fit useChar_ and every chip in requireChips_ must stand on one of the eight
		/// cells around it. With checkParam the building's parameters must also reach
		/// requirePoint_; without it only the layout and the resident are checked (enough to
		/// learn the recipe).
		/// </summary>
		public bool CheckRebuild(game.Human h, game.Map map, game.MapChip chip, bool checkParam, int srcModelID)
		{
			if (chip == null || map == null || srcChip_ != srcModelID)
			{
				return false;
			}
			if (!CheckUseChar(h))
			{
				return false;
			}
			for (int i = 0; i < requireChips_.Length; i++)
			{
				if (!CheckAround(map, chip, requireChips_[i]))
				{
					return false;
				}
			}
			if (checkParam)
			{
				if (chip.building_ == null)
				{
					return false;
				}
				for (int type = 0; type < requirePoint_.Length; type++)
				{
					if (0 < requirePoint_[type] && chip.building_.GetParam(type) < requirePoint_[type])
					{
						return false;
					}
				}
			}
			return true;
		}

		private bool CheckUseChar(game.Human h)
		{
			if (useChar_ == null || useChar_.Length <= 0)
			{
				return true;
			}
			if (h == null)
			{
				return false;
			}
			int kind = useChar_[0];
			int no = (1 < useChar_.Length) ? useChar_[1] : -1;
			if (kind == USE_OCCUPATION)
			{
				return h.enemyModel_ == null && h.GetCharacter() != null && h.GetCharacter().occupationID_ == no;
			}
			if (kind == USE_RESIDENT)
			{
				return h.enemyModel_ == null;
			}
			if (kind == USE_ENEMY)
			{
				return h.enemyModel_ != null && h.enemyModel_.id_ == no;
			}
			if (kind == USE_FRIEND)
			{
				return h.enemyModel_ != null;
			}
			return false;
		}

		/// <summary>True when a chip of model modelID stands on one of the eight cells around chip.</summary>
		private static bool CheckAround(game.Map map, game.MapChip chip, int modelID)
		{
			int ax = chip.GetAX();
			int ay = chip.GetAY();
			for (int dy = -1; dy <= 1; dy++)
			{
				for (int dx = -1; dx <= 1; dx++)
				{
					if (dx == 0 && dy == 0)
					{
						continue;
					}
					game.MapChip mc = map.GetAryMapChip(ax + dx, ay + dy);
					if (mc != null && mc.GetModelID() == modelID)
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
