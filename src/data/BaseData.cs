using java.io;

namespace data
{
	/// <summary>
	/// Base of every data table row. id_ is the row id read first by each UnPack, and apdat_ is the
	/// shared AppData set lazily by the first UnPack that needs it. NewGame, Save and Load carry the
	/// per-game state of a row; rows with no state keep these defaults, which touch nothing.
	/// </summary>
	public class BaseData
	{
		/// <summary>Row id. AdjustDataList places rows by it, so it is also the list index.</summary>
		public int id_;

		/// <summary>The shared application data.</summary>
		public static main.AppData apdat_;

		public BaseData()
		{
		}

		/// <summary>Resets the per-game state when a new game starts. A row with no state has nothing to reset.</summary>
		public virtual void NewGame()
		{
		}

		/// <summary>Writes the per-game state. A row with no state writes nothing, and Load then reads nothing.</summary>
		public virtual void Save(OutputStream os)
		{
		}

		/// <summary>Reads what Save wrote, in the same order.</summary>
		public virtual void Load(InputStream stream)
		{
		}
	}
}
