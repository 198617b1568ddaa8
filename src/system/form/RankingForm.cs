using java.lang;
using form;

namespace system.form
{
	/// <summary>
	/// The net ranking of the high score screen.
	/// </summary>
	public class RankingForm
	{
		/// <summary>
		/// Sends score to the game's server, then shows the ranking (mode "0" all time, "1" the
		/// week; the ranking screen reports a failed connection). id: the ranking's number on the
		/// server; the game has the one ranking.
		/// </summary>
		public static void DoProcRanking(int id, string mode, string score)
		{
			cfg.MyConfig.SendTotalScore(JLong.ParseLong(score));
			FormManager.GetInstance().Push(SubForm.CreateNetRanking(mode.Equals("1")));
		}
	}
}
