using java.io;
using kairo.unity.util;
using ui = kairo.unity.ui;
using StringArrayStream = ext.util.StringArrayStream;

namespace data
{
	/// <summary>
	/// A person: the hero choices, residents and guests. A person is drawn as a body animation
	/// from resBody_ with the person's own head from resHead_ placed on it.
	/// </summary>
	public class Character : BaseData
	{
		/// <summary>Image index a body sprite part uses to mark where the head goes.</summary>
		public const int HEAD_PART = -2;

		/// <summary>Name.</summary>
		public string name_ = string.Empty;

		/// <summary>Head sprite set in resHead_.</summary>
		public int head_;

		/// <summary>Index into AppData.occupationList_.</summary>
		public int occupationID_;

		/// <summary>Value of find_ at the start of a game.</summary>
		public sbyte firstFind_ = 1;

		/// <summary>0 = met; 1 = not met yet (a guest shows as a silhouette).</summary>
		public sbyte find_ = 1;

		public Character()
		{
		}

		/// <summary>
		/// Row layout: I id, S name, I head, I occupationID, B find (0 = known from the start).
		/// </summary>
		public static Character UnPack(string s)
		{
			if (apdat_ == null)
			{
				apdat_ = main.AppData.GetInstance();
			}
			StringArrayStream ss = new StringArrayStream(s);
			Character data = new Character();
			data.id_ = ss.GetInt();
			data.name_ = ss.GetString();
			data.head_ = ss.GetInt();
			data.occupationID_ = ss.GetInt();
			data.firstFind_ = ss.GetByte();
			data.find_ = data.firstFind_;
			return data;
		}

		public override void NewGame()
		{
			find_ = firstFind_;
		}

		public override void Save(OutputStream os)
		{
			StreamUtil.WriteByte(os, find_);
		}

		public override void Load(InputStream stream)
		{
			find_ = StreamUtil.ReadByte(stream);
		}

		/// <summary>Draws body animation seb at its current frame.</summary>
		public void Draw(ui.Graphics g, int x, int y, int seb)
		{
			Draw(g, x, y, seb, apdat_.resBody_.seb[seb].GetCurFrame());
		}

		/// <summary>
		/// Draws body animation seb at frame (wrapped to its length) with the head on the part
		/// marked HEAD_PART; that part's third value picks the head frame (its facing).
		/// </summary>
		public void Draw(ui.Graphics g, int x, int y, int seb, int frame)
		{
			ui.ResourceManager body = apdat_.resBody_;
			int max = body.seb[seb].GetMaxFrame();
			if (max <= 0)
			{
				max = 1;
			}
			if (frame < 0)
			{
				frame = 0;
			}
			frame %= max;
			int[][] parts = body.seb[seb].GetSprites(frame);
			for (int i = 0; i < parts.Length; i++)
			{
				int[] p = parts[i];
				if (p[1] == HEAD_PART)
				{
					ui.ResourceManager head = apdat_.resHead_;
					int hmax = head.seb[head_].GetMaxFrame();
					int hframe = (0 < hmax) ? ((p[2] % hmax) + hmax) % hmax : 0;
					head.DrawSeb(g, x + p[6], y + p[7], head_, hframe);
					continue;
				}
				// Other negative indices are markers (such as -99, the loop mark) and draw nothing.
				if (p[1] < 0)
				{
					continue;
				}
				g.DrawImage(body.img[p[1]], x + p[6], y + p[7], p[2], p[3], p[4], p[5]);
			}
		}
	}
}
