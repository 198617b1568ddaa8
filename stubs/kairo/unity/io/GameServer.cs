// Stand-in for the game's server: answers each CGI in process (users, version, access counts, scores, rankings, receipts, purchase/payment logs, reports).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace kairo.unity.io
{
	internal static class GameServer
	{
		private static readonly object lock_ = new object();
		private static readonly Dictionary<string, int> access_ = new Dictionary<string, int>();
		private static readonly Dictionary<string, long> weekly_ = new Dictionary<string, long>();
		private static readonly Dictionary<string, long> total_ = new Dictionary<string, long>();
		private static readonly HashSet<string> receipts_ = new HashSet<string>();
		private static readonly List<string> purchaseLog_ = new List<string>();
		private static readonly List<string> paymentLog_ = new List<string>();
		private static readonly List<string> reports_ = new List<string>();
		private static int userSeq_;
		private static string week_;

		/// Marks a store order as genuine, as the store's report to the server would
		/// (called by the store stand-in when a purchase is made).
		public static void RegisterReceipt(string productId, string orderId)
		{
			lock (lock_)
			{
				receipts_.Add(productId + "\n" + orderId);
			}
		}

		/// Answers one request; null for an unknown CGI (the caller reports it as not found).
		/// p holds the request parameters.
		public static string Handle(string cgi, Dictionary<string, string> p)
		{
			lock (lock_)
			{
				switch (cgi)
				{
				case "regist":
					// A known user id is kept; a new device gets a fresh id.
					string uid = Get(p, "uid");
					if (uid.Length == 0)
					{
						userSeq_++;
						uid = "U" + DateTime.UtcNow.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + userSeq_.ToString("D4", CultureInfo.InvariantCulture);
					}
					return uid;
				case "version":
					// The latest release is the version the client runs, unless the operator has
					// published a newer one (env GAME_SERVER_LATEST_VERSION).
					string latest = Environment.GetEnvironmentVariable("GAME_SERVER_LATEST_VERSION");
					return string.IsNullOrEmpty(latest) ? Get(p, "ver") : latest.Trim();
				case "access":
					string name = Get(p, "name");
					int count;
					access_.TryGetValue(name, out count);
					access_[name] = count + 1;
					return "OK";
				case "score_weekly":
					return ScoreWeekly(Get(p, "uid"), ParseLong(Get(p, "score")));
				case "score_total":
					string tuid = Get(p, "uid");
					long best;
					total_.TryGetValue(tuid, out best);
					total_[tuid] = Math.Max(best, ParseLong(Get(p, "score")));
					return "OK";
				case "ranking":
					return Ranking(Get(p, "mode") == "1" ? weekly_ : total_);
				case "receipt":
					return receipts_.Contains(Get(p, "productId") + "\n" + Get(p, "orderId")) ? "OK" : "NG";
				case "purchase":
					purchaseLog_.Add(Get(p, "data"));
					return "OK";
				case "payment":
					paymentLog_.Add(Get(p, "data"));
					return "OK";
				case "report":
					// An error report from the app, with its saves when given.
					reports_.Add(Get(p, "uid") + ": " + Get(p, "text"));
					return "OK";
				}
				return null;
			}
		}

		private static string Get(Dictionary<string, string> p, string key)
		{
			string v;
			return p.TryGetValue(key, out v) && v != null ? v : string.Empty;
		}

		private static long ParseLong(string s)
		{
			long v;
			return long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
		}

		/// Records the week's score and answers "rank,entries,best of the week".
		private static string ScoreWeekly(string uid, long score)
		{
			string week = CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(DateTime.UtcNow, CalendarWeekRule.FirstDay, DayOfWeek.Monday) + "/" + DateTime.UtcNow.Year;
			if (week != week_)
			{
				weekly_.Clear();
				week_ = week;
			}
			long cur;
			weekly_.TryGetValue(uid, out cur);
			weekly_[uid] = Math.Max(cur, score);
			long mine = weekly_[uid];
			int rank = 1;
			long top = 0;
			foreach (long v in weekly_.Values)
			{
				if (v > mine)
				{
					rank++;
				}
				top = Math.Max(top, v);
			}
			return rank + "," + weekly_.Count + "," + top;
		}

		/// One line per entry, best first: "rank,user,score".
		private static string Ranking(Dictionary<string, long> board)
		{
			List<KeyValuePair<string, long>> list = new List<KeyValuePair<string, long>>(board);
			list.Sort((a, b) => b.Value.CompareTo(a.Value));
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < list.Count; i++)
			{
				sb.Append(i + 1).Append(',').Append(list[i].Key).Append(',').Append(list[i].Value).Append('\n');
			}
			return sb.ToString();
		}
	}
}
