using StringArrayStream = ext.util.StringArrayStream;

namespace data
{
	/// <summary>
	/// A recommended-app entry shown by the lineup screen: the explain text and the site opened
	/// with the decide key.
	/// </summary>
	public class Lineup : BaseData
	{
		/// <summary>Title of the entry.</summary>
		public string name_ = string.Empty;

		/// <summary>Address opened in the browser.</summary>
		public string url_ = string.Empty;

		/// <summary>Text shown in the box, with newlines.</summary>
		public string explain_ = string.Empty;

		public Lineup()
		{
		}

		/// <summary>
		/// Row layout: I id, S name, S url, S explain.
		/// In the text a tab is a line break and ';' stands for ','.
		/// </summary>
		public static Lineup UnPack(string s)
		{
			if (apdat_ == null)
			{
				apdat_ = main.AppData.GetInstance();
			}
			StringArrayStream ss = new StringArrayStream(s);
			Lineup data = new Lineup();
			data.id_ = ss.GetInt();
			data.name_ = ss.GetString();
			data.url_ = ss.GetString().Replace(';', ',');
			data.explain_ = ss.GetString().Replace('\t', '\n').Replace(';', ',');
			return data;
		}
	}
}
