// Framework: Java-style String constructors and valueOf (java.lang.String).
using System.Globalization;
using System.Text;

namespace java.lang
{
	public static class JString
	{
		public static string New(string s)
		{
			return new string(s.ToCharArray());
		}

		/// Like new String(bytes) with the platform charset (UTF-8).
		public static string New(byte[] bytes)
		{
			return Encoding.UTF8.GetString(bytes);
		}

		public static string ValueOf(int v)
		{
			return v.ToString(CultureInfo.InvariantCulture);
		}

		public static string ValueOf(long v)
		{
			return v.ToString(CultureInfo.InvariantCulture);
		}

		public static string ValueOf(object o)
		{
			return o == null ? "null" : o.ToString();
		}
	}
}
