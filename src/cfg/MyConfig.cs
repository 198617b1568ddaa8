using System;
using System.IO;
using kairo.unity.io;
using kairo.unity.util;
using kairo.common.cfg;
using system;

namespace cfg
{
	/// <summary>
	/// The game's own settings and its calls to the game's server: access counts, the weekly and
	/// total high-score rankings and error reports. Every call goes through Http (the server);
	/// a call that fails returns null or false, and the game carries on offline.
	/// </summary>
	public static class MyConfig
	{
		/// <summary>Paths that, besides the usual su paths, mark a rooted device (KairoService.Init).</summary>
		public static readonly string[] ROOT = {
			"/system/app/Kinguser.apk",
			"/system/xbin/daemonsu",
			"/system/bin/.ext/.su",
			"/data/data/eu.chainfire.supersu",
		};

		/// <summary>The sound set is loaded at boot, so music and effects may be played.</summary>
		public static readonly bool SOUND_LOAD_OK = true;

		/// <summary>Medals the play-time bonus collects at most before it is received.</summary>
		public const int PLAY_BONUS_MAX = 10;

		/// <summary>Host parameter added to market purchase reports.</summary>
		public static readonly string URL_NEW_HOST = "host=app.example";

		/// <summary>Access-count state of an analytics count (a count kept apart from the boot counts).</summary>
		public const int COUNT_STATE_ANALYTICS = 1;
		/// <summary>Access-count state of an ordinary count.</summary>
		public const int COUNT_STATE_NORMAL = 0;

		/// <summary>Debug: the map draws chip heights flat (toggled in the game form's debug keys).</summary>
		public static bool mapHeight_ = false;
		/// <summary>Set by the battle while it draws its sprites at double size.</summary>
		public static bool sebScaleDraw_ = false;

		private static string GetUserId()
		{
			string uid = KairoService.GetInstance().GetUserId();
			return uid != null ? uid : string.Empty;
		}

		/// <summary>One request; null when the server cannot be reached or refuses it.</summary>
		private static string Connect(string cgi, string query)
		{
			try
			{
				return Http.Connect(cgi, query);
			}
			catch (IOException e)
			{
				if (Config.PRINT)
				{
					Log.Info("MyConfig." + cgi + " : " + e.Message, null);
				}
				return null;
			}
		}

		/// <summary>Counts one access of name on the server (best effort).</summary>
		public static void ConnectAccessCounter(string name)
		{
			ConnectAccessCounter(name, COUNT_STATE_NORMAL);
		}

		/// <summary>Counts one access of name with a state (COUNT_STATE_*).</summary>
		public static void ConnectAccessCounter(string name, int state)
		{
			string key = state == COUNT_STATE_ANALYTICS ? "analytics_" + name : name;
			Connect("access", Http.Query("name", key, "uid", GetUserId()));
		}

		/// <summary>
		/// Sends the high score for this week's ranking. The reply is "rank,entries,best of the
		/// week"; null when the server cannot be reached.
		/// </summary>
		public static string SendWeeklyScore(long score)
		{
			string reply = Connect("score_weekly", Http.Query("uid", GetUserId(), "score", score.ToString()));
			return reply == null ? null : reply.Trim();
		}

		/// <summary>Sends the high score for the all-time ranking.</summary>
		public static void SendTotalScore(long score)
		{
			Connect("score_total", Http.Query("uid", GetUserId(), "score", score.ToString()));
		}

		/// <summary>
		/// The weekly (true) or all-time ranking, best first, one "rank,user,score" line per
		/// entry; empty when nobody is ranked, null when the server cannot be reached.
		/// </summary>
		public static string[] GetRanking(bool weekly)
		{
			string reply = Connect("ranking", Http.Query("mode", weekly ? "1" : "0", "uid", GetUserId()));
			if (reply == null)
			{
				return null;
			}
			System.Collections.Generic.List<string> rows = new System.Collections.Generic.List<string>();
			foreach (string line in StringUtil.Split(reply, "\n", true))
			{
				string l = line.Trim();
				// A row has a rank, a user and a score.
				if (3 <= l.Split(',').Length)
				{
					rows.Add(l);
				}
			}
			return rows.ToArray();
		}

		/// <summary>
		/// Sends an error report, with the saves (Base64) when data is given, to the support
		/// server. False when it could not be sent.
		/// </summary>
		public static bool SendSaveData(string text, byte[] data)
		{
			string query = Http.Query("uid", GetUserId(), "text", text, "data", data == null ? string.Empty : Base64.Encode(data));
			return Connect("report", query) != null;
		}
	}
}
