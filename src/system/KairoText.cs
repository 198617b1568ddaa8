using kairo.unity.util;
using java.lang;

namespace system
{
	/// <summary>
	/// Kairo text.
	/// </summary>
	public class KairoText
	{
		/// <summary>
		/// テーブルを変換済みかどうか
		/// </summary>
		private static bool convertTranslateTable_;

		/// <summary>
		/// 翻訳用テーブル
		/// </summary>
		private static string[][] TRANSLATE_TABLE =
			{ 
				new string[]{"しばらくお待ちください", "Please wait..."}
				//end of list
			};

		public KairoText()
		{
		}
		
		/// <summary>
		/// 翻訳テーブルを参照する。
		/// </summary>
		/// <param name="text">テキスト</param>
		/// <returns>翻訳語</returns>
		public static string LT(string text)
		{
			//外部翻訳への対応
			string translated = Language.TranslateText(text, true);
			// An external translation takes priority; if the text comes back unchanged, that
			// counts as untranslated.
			if (translated != text)
			{
				return translated;
			}

			//日本語環境では何もしない
			if (Language.Japanese() == true)
			{
				return text;
			}
			
			//変換テーブルの対象になっていない場合は
			if(convertTranslateTable_ == false)
			{
				//改行変換を行う
				for (int i = 0; i < TRANSLATE_TABLE.Length; i++)
				{
					for (int j = 0; j < TRANSLATE_TABLE[i].Length; j++)
					{
						// Table entries are converted once so that newlines become <br>, matching
						// the converted input below.
						TRANSLATE_TABLE[i][j] = StringUtil.Replace(TRANSLATE_TABLE[i][j], "\n", "<br>");
					}
				}
				convertTranslateTable_ = true;
			}

			//引数の改行変換
			string brText = StringUtil.Replace(text, "\n", "<br>");
			
			//翻訳置換を行う
			int lang = 1;
			for (int i = 0; i < TRANSLATE_TABLE.Length; i++)
			{
				if (lang < TRANSLATE_TABLE[i].Length && TRANSLATE_TABLE[i][0].Equals(brText))
				{
					return TRANSLATE_TABLE[i][lang];
				}
			}

			//変換できなかった場合はそのまま返す
			return text;
		}
		
		/// <summary>
		/// 翻訳テーブルを参照して、文字を入れる。
		/// </summary>
		/// <param name="text">テキスト</param>
		/// <param name="arg">文字</param>
		/// <returns>翻訳語</returns>
		public static string LT(string text, string arg)
		{
			return StringUtil.Replace(LT(text), arg);
		}

		/// <summary>
		/// 翻訳テーブルを参照して、整数を入れる。
		/// </summary>
		/// <param name="text">テキスト</param>
		/// <param name="arg">数値</param>
		/// <returns>翻訳語</returns>
		public static string LT(string text, int arg)
		{
			// The integer is converted to text and substituted in the same way as the string
			// overload.
			return StringUtil.Replace(LT(text), JString.ValueOf(arg));
		}
	}
}
