// Class: data.Group
// Namespace: data
using java.io;
using kairo.unity.util;

namespace data
{	
	public class Group : data.BaseData
	{
		public sbyte eventGroup_;
		public sbyte changeBgm_;
		public int[][] data_;
		private int groupLeader_;
		public int[][] talkEvent_;
		public int[][] endTalkEvent_;
		/// <summary>
		/// The only value saved and loaded; NewGame also resets it to 1.
		/// </summary>
		public sbyte exeEvent_ = 1;
		public Group() : base()
		{
		}

		/// <summary>
		/// Reads the fields in the fixed packed order: id, two byte flags, data_, leader, talk
		/// table, end-talk table.
		/// </summary>
		public static Group UnPack(string s)
		{
			ext.util.StringArrayStream sa = new ext.util.StringArrayStream(s);
			data.Group g = new data.Group();
			g.id_ = sa.GetInt();
			g.eventGroup_ = sa.GetByte();
			g.changeBgm_ = sa.GetByte();
			g.data_ = sa.GetDoubleArray();
			g.groupLeader_ = sa.GetInt();
			g.talkEvent_ = sa.GetDoubleArray();
			g.endTalkEvent_ = sa.GetDoubleArray();
			return g;
		}

		public override void NewGame()
		{
			exeEvent_ = 1;
		}

		public override void Save(OutputStream os)
		{
			kairo.unity.util.StreamUtil.WriteByte(os, exeEvent_);
		}

		public override void Load(InputStream stream)
		{
			exeEvent_ = kairo.unity.util.StreamUtil.ReadByte(stream);
		}

		/// <summary>
		/// A stored leader of -1 means none was packed, so the first element of the first row of
		/// data_ is used instead.
		/// </summary>
		public int GetGroupLeader()
		{
			if (groupLeader_ == -1)
			{
				return data_[0][0];
			}
			return groupLeader_;
		}
	}
}
