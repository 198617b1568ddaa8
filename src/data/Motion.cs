using StringArrayStream = ext.util.StringArrayStream;

namespace data
{
	/// <summary>
	/// A body motion: which body sprite set it uses and the order its frames play in, each frame
	/// shown for wait_ ticks; loop_ 1 repeats, 0 holds the last frame.
	/// </summary>
	public class Motion : BaseData
	{
		/// <summary>Body sprite set (resBody_) the frames come from.</summary>
		public int seb_;

		/// <summary>0 = plays once and holds the last frame, 1 = loops.</summary>
		public sbyte loop_;

		/// <summary>Ticks each frame is shown, at least 1.</summary>
		public int wait_ = 1;

		/// <summary>Frame numbers in play order.</summary>
		public int[] frame_;

		public Motion()
		{
		}

		/// <summary>
		/// Row layout: I id, I seb, B loop, I wait, IA frames.
		/// </summary>
		public static Motion UnPack(string s)
		{
			if (apdat_ == null)
			{
				apdat_ = main.AppData.GetInstance();
			}
			StringArrayStream ss = new StringArrayStream(s);
			Motion data = new Motion();
			data.id_ = ss.GetInt();
			data.seb_ = ss.GetInt();
			data.loop_ = ss.GetByte();
			data.wait_ = ss.GetInt();
			data.frame_ = ss.GetIntArray();
			if (data.wait_ < 1)
			{
				data.wait_ = 1;
			}
			return data;
		}
	}
}
