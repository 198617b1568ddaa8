// Framework: Java-style time zone (java.util.TimeZone) over TimeZoneInfo.
using System;
using System.Globalization;

namespace java.util
{
	public class JTimeZone
	{
		private readonly string id_;
		internal readonly TimeZoneInfo zone_;

		private JTimeZone(string id, TimeZoneInfo zone)
		{
			id_ = id;
			zone_ = zone;
		}

		public static JTimeZone GetDefault()
		{
			return new JTimeZone(TimeZoneInfo.Local.Id, TimeZoneInfo.Local);
		}

		/// The zone of the id; "GMT+hh:mm" style ids give a fixed offset; an unknown id gives GMT, as in Java.
		public static JTimeZone GetTimeZone(string id)
		{
			if (id == TimeZoneInfo.Local.Id)
			{
				return new JTimeZone(id, TimeZoneInfo.Local);
			}
			try
			{
				return new JTimeZone(id, TimeZoneInfo.FindSystemTimeZoneById(id));
			}
			catch (TimeZoneNotFoundException)
			{
			}
			catch (InvalidTimeZoneException)
			{
			}
			// Java also accepts "GMT+hhmm" and normalizes custom ids to "GMT+hh:mm"; here
			// "GMT+0930" parses as hour 930 and gives GMT, and ids stay as written.
			if (id.StartsWith("GMT") && id.Length > 4 && (id[3] == '+' || id[3] == '-'))
			{
				string[] hm = id.Substring(4).Split(':');
				int h, m = 0;
				if (int.TryParse(hm[0], NumberStyles.None, CultureInfo.InvariantCulture, out h)
					&& (hm.Length == 1 || int.TryParse(hm[1], NumberStyles.None, CultureInfo.InvariantCulture, out m))
					&& h <= 23 && m <= 59)
				{
					TimeSpan offset = new TimeSpan(h, m, 0);
					if (id[3] == '-') offset = offset.Negate();
					return new JTimeZone(id, TimeZoneInfo.CreateCustomTimeZone(id, offset, id, id));
				}
			}
			return new JTimeZone("GMT", TimeZoneInfo.Utc);
		}

		public string GetID()
		{
			return id_;
		}
	}
}
