/*
 * Holds one pending event: its id, the line it has executed up to, an active flag, a frame delay,
 * the character it targets and a replacement parameter string. Save and Load use one fixed field
 * order that must match on both sides.
 */
using java.io;
using java.util;
using kairo.unity.util;
namespace game
{
	public class DelayEvent
	{
		public int eventID_;
		public int exeLine_;
		public sbyte active_;
		public int delayFrame_;
		public int charIndex_;
		/// <summary>
		/// Minus 99 is the value used when no character type is given, both here and in the
		/// single-argument constructor.
		/// </summary>
		public int charType_ = -99;
		public string repParam_ = string.Empty;
		
		/// <summary>
		/// The empty constructor keeps the field defaults and is meant to be filled by Load.
		/// </summary>
		public DelayEvent ()
		{
		}
		
		public DelayEvent ( int eventID )
		{
			_init( eventID, -99, 0, string.Empty );
		}
		public DelayEvent ( int eventID, int charType, int charIndex, string repPara )
		{
			_init( eventID, charType, charIndex, repPara );
		}
		/// <summary>
		/// Sets only the identity and character fields, so exeLine_, active_ and delayFrame_ start
		/// at zero.
		/// </summary>
		private void _init ( int eventID, int charType, int charIndex, string repPara )
		{
			eventID_ = eventID;
			charType_ = charType;
			charIndex_ = charIndex;
			repParam_ = repPara;
		}
		
		public void Save ( OutputStream os )
		{
			StreamUtil.WriteInt(os, eventID_);
			StreamUtil.WriteInt(os, exeLine_);
			StreamUtil.WriteByte(os, active_);
			StreamUtil.WriteInt(os, delayFrame_);
			StreamUtil.WriteInt(os, charType_);
			StreamUtil.WriteInt(os, charIndex_);
			// The string is written last, after all fixed-width fields, and Load reads it back
			// last.
			StreamUtil.WriteString(os, repParam_);
		}
		
		public void Load ( InputStream stream )
		{
			eventID_ = StreamUtil.ReadInt(stream);
			exeLine_ = StreamUtil.ReadInt(stream);
			active_ = StreamUtil.ReadByte(stream);
			delayFrame_ = StreamUtil.ReadInt(stream);
			charType_ = StreamUtil.ReadInt(stream);
			charIndex_ = StreamUtil.ReadInt(stream);
			repParam_ = StreamUtil.ReadString(stream);
		}
	}
}
