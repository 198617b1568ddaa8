/*
 * Parses a conversation entry, made of an id, character indices and text lines joined into one
 * string, and reports the speaker type from the first index.
 */
using System;

namespace data
{
	using StringArrayStream = ext.util.StringArrayStream;
	
	public class Talk : BaseData
	{
        public const sbyte TALK_DEFAULT = -99;

        public const sbyte TYPE_OPERATOR = 0;
        public const sbyte TYPE_HERO = 1;
        public const sbyte TYPE_CHINPAN = 2;
        public const sbyte TYPE_CLIENT = 3;
        public const sbyte TYPE_CHARACTER = 4;
        public const sbyte TYPE_ENEMY = 5;
        public const sbyte TYPE_RESIDENT_ENEMY = 6;
        public const sbyte TYPE_WAIRO = 7;

        public int[] charIndex_;
        public string txt_;

        public Talk()
        {
        }

        public static Talk UnPack(string s)
        {
            if (apdat_ == null)
            {
                apdat_ = main.AppData.GetInstance();
            }
            StringArrayStream ss = new StringArrayStream(s);
            Talk data = new Talk();
            data.id_ = ss.GetInt();
            data.charIndex_ = ss.GetIntArray();
            int strnum = ss.GetInt();
            data.txt_ = String.Empty;
            for (int i = 0; i < strnum; i++)
            {
                // Tabs inside a line become newlines and each line is followed by a tab, so tabs
                // separate the lines and one also trails the last line. Afterward every comma in
                // the whole text becomes a semicolon.
                data.txt_ += ss.GetString().Replace('\t', '\n') + "\t";
            }
            data.txt_ = data.txt_.Replace(',', ';');
            return data;

        }

        public int GetTalkType()
        {
            if (main.AppData.CheckLength(charIndex_, 0))
            {
                // Falls back to TALK_DEFAULT when the first index is -1 or when
                // AppData.CheckLength rejects the array.
                return charIndex_[0] == -1 ? TALK_DEFAULT : charIndex_[0];
            }
            return TALK_DEFAULT;
        }

        public const string operatorName = "北上川ひつじ";
        public const string chinpanName = "ﾁﾝﾊﾟﾝ少年";
    }
}
