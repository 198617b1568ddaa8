using StringArrayStream = ext.util.StringArrayStream;

namespace data
{
	/// <summary>
	/// A news article. Events show one through their news step (FixEvent step 2 passes the row
	/// index); the reader form takes the title and the text from here.
	/// </summary>
	public class News : BaseData
	{
		/// <summary>Headline.</summary>
		public string title_ = string.Empty;

		/// <summary>Article body, with newlines.</summary>
		public string text_ = string.Empty;

		public News()
		{
		}

		/// <summary>
		/// Row layout: I id, S title, S text.
		/// In the text a tab is a line break and ';' stands for ','.
		/// </summary>
		public static News UnPack(string s)
		{
			if (apdat_ == null)
			{
				apdat_ = main.AppData.GetInstance();
			}
			StringArrayStream ss = new StringArrayStream(s);
			News data = new News();
			data.id_ = ss.GetInt();
			data.title_ = ss.GetString().Replace(';', ',');
			data.text_ = ss.GetString().Replace('\t', '\n').Replace(';', ',');
			return data;
		}
	}
}
