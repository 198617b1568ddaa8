// Framework: the app language (Japanese unless env GAME_LANGUAGE names another, e.g. en-US) and text lookup.
using System;
using System.Text;

namespace kairo.unity.util
{
	public static class Language
	{
		private static string code_;

		/// The language code, e.g. "ja-JP" or "en-US".
		public static string GetLanguageCode()
		{
			if (code_ == null)
			{
				string env = Environment.GetEnvironmentVariable("GAME_LANGUAGE");
				code_ = string.IsNullOrEmpty(env) ? "ja-JP" : env;
			}
			return code_;
		}

		/// Switches the app language (a code as GetLanguageCode returns).
		public static void SetLanguageCode(string code)
		{
			if (string.IsNullOrEmpty(code))
			{
				throw new ArgumentException("empty language code");
			}
			code_ = code;
		}

		public static bool Japanese()
		{
			return GetLanguageCode().StartsWith("ja");
		}

		public static bool English()
		{
			return GetLanguageCode().StartsWith("en");
		}

		/// External translation of a text. No translation table is installed, so every text
		/// stays as written (the Japanese original). brConvert: the text may hold "<br>" breaks.
		public static string TranslateText(string text, bool brConvert)
		{
			return text;
		}

		public static string LT(string text)
		{
			return TranslateText(text, true);
		}

		/// Translates text and fills its "<0>", "<1>"... with the tab-separated args. An empty
		/// text stands for the args alone.
		public static string LT(string text, object args)
		{
			string a = args == null ? string.Empty : args.ToString();
			string t = LT(text);
			if (t == null || t.Length == 0)
			{
				return a;
			}
			return StringUtil.Replace(t, a);
		}
	}
}
