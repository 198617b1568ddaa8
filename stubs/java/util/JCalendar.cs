// Framework: Java-style Gregorian calendar (java.util.Calendar): fields of an instant in a time zone.
using System;

namespace java.util
{
	public class JCalendar
	{
		// Field numbers as in java.util.Calendar. MONTH counts from 0, DAY_OF_WEEK from Sunday = 1.
		public const int YEAR = 1;
		public const int MONTH = 2;
		public const int DATE = 5;
		public const int DAY_OF_MONTH = 5;
		public const int DAY_OF_WEEK = 7;
		public const int HOUR_OF_DAY = 11;
		public const int MINUTE = 12;
		public const int SECOND = 13;

		private long millis_;
		private JTimeZone zone_;

		private JCalendar()
		{
		}

		/// The current time in the default time zone.
		public static JCalendar GetInstance()
		{
			JCalendar c = new JCalendar();
			c.zone_ = JTimeZone.GetDefault();
			c.millis_ = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			return c;
		}

		public void SetTimeZone(JTimeZone zone)
		{
			zone_ = zone;
		}

		public long GetTimeInMillis()
		{
			return millis_;
		}

		public void SetTimeInMillis(long millis)
		{
			millis_ = millis;
		}

		/// Date.setTime: the instant in milliseconds since 1970 UTC.
		public void SetTime(long millis)
		{
			millis_ = millis;
		}

		/// Calendar.setTime(Date): takes the other's instant, keeps this time zone.
		public void SetTime(JCalendar date)
		{
			millis_ = date.millis_;
		}

		private DateTime Local()
		{
			DateTime utc = DateTime.UnixEpoch.AddMilliseconds(millis_);
			return TimeZoneInfo.ConvertTimeFromUtc(utc, zone_.zone_);
		}

		public int Get(int field)
		{
			DateTime t = Local();
			switch (field)
			{
				case YEAR: return t.Year;
				case MONTH: return t.Month - 1;
				case DATE: return t.Day;
				case DAY_OF_WEEK: return (int)t.DayOfWeek + 1;
				case HOUR_OF_DAY: return t.Hour;
				case MINUTE: return t.Minute;
				case SECOND: return t.Second;
			}
			throw new ArgumentException("unsupported calendar field " + field);
		}

		/// Sets the local date and time, leniently (day 32 rolls into the next month); milliseconds stay.
		public void Set(int year, int month, int date, int hourOfDay, int minute, int second)
		{
			int ms = Local().Millisecond;
			DateTime t = new DateTime(year, 1, 1, 0, 0, 0, DateTimeKind.Unspecified)
				.AddMonths(month).AddDays(date - 1).AddHours(hourOfDay).AddMinutes(minute)
				.AddSeconds(second).AddMilliseconds(ms);
			TimeSpan offset = zone_.zone_.GetUtcOffset(t);
			millis_ = (t - offset - DateTime.UnixEpoch).Ticks / TimeSpan.TicksPerMillisecond;
		}
	}
}
