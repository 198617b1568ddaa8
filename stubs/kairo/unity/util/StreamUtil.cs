// Framework: typed reads and writes on Java-style streams (big-endian numbers, length-prefixed UTF-8 strings).
using System;
using System.IO;
using System.Text;
using java.io;

namespace kairo.unity.util
{
	public static class StreamUtil
	{
		private static int ReadU8(InputStream s)
		{
			int c = s.Read();
			if (c < 0)
			{
				throw new EndOfStreamException("end of stream");
			}
			return c;
		}

		private static void ReadFully(InputStream s, byte[] b)
		{
			int off = 0;
			while (off < b.Length)
			{
				int n = s.Read(b, off, b.Length - off);
				if (n <= 0)
				{
					throw new EndOfStreamException("end of stream");
				}
				off += n;
			}
		}

		/// Everything left in the stream.
		public static byte[] Read(InputStream s)
		{
			MemoryStream ms = new MemoryStream();
			byte[] buf = new byte[4096];
			int n;
			while ((n = s.Read(buf, 0, buf.Length)) > 0)
			{
				ms.Write(buf, 0, n);
			}
			return ms.ToArray();
		}

		/// withLength: a block written by Write(os, data, true) (an int length, -1 for null, then
		/// the bytes); otherwise everything left in the stream.
		public static byte[] Read(InputStream s, bool withLength)
		{
			if (!withLength)
			{
				return Read(s);
			}
			int len = ReadInt(s);
			if (len < 0)
			{
				return null;
			}
			byte[] b = new byte[len];
			ReadFully(s, b);
			return b;
		}

		public static void Write(OutputStream os, byte[] data, bool withLength)
		{
			if (withLength)
			{
				WriteInt(os, data == null ? -1 : data.Length);
			}
			if (data != null)
			{
				os.Write(data, 0, data.Length);
			}
		}

		public static bool ReadBoolean(InputStream s)
		{
			return ReadU8(s) != 0;
		}

		public static void WriteBoolean(OutputStream os, bool v)
		{
			os.Write(v ? 1 : 0);
		}

		public static sbyte ReadByte(InputStream s)
		{
			return (sbyte)ReadU8(s);
		}

		public static void WriteByte(OutputStream os, int v)
		{
			os.Write(v & 0xFF);
		}

		public static short ReadShort(InputStream s)
		{
			int h = ReadU8(s);
			int l = ReadU8(s);
			return (short)((h << 8) | l);
		}

		public static void WriteShort(OutputStream os, short v)
		{
			os.Write((v >> 8) & 0xFF);
			os.Write(v & 0xFF);
		}

		public static int ReadInt(InputStream s)
		{
			int v = 0;
			for (int i = 0; i < 4; i++)
			{
				v = (v << 8) | ReadU8(s);
			}
			return v;
		}

		public static void WriteInt(OutputStream os, int v)
		{
			for (int i = 3; i >= 0; i--)
			{
				os.Write((v >> (i * 8)) & 0xFF);
			}
		}

		public static long ReadLong(InputStream s)
		{
			long v = 0;
			for (int i = 0; i < 8; i++)
			{
				v = (v << 8) | (long)ReadU8(s);
			}
			return v;
		}

		public static void WriteLong(OutputStream os, long v)
		{
			for (int i = 7; i >= 0; i--)
			{
				os.Write((int)(v >> (i * 8)) & 0xFF);
			}
		}

		public static float ReadFloat(InputStream s)
		{
			return BitConverter.Int32BitsToSingle(ReadInt(s));
		}

		public static void WriteFloat(OutputStream os, float v)
		{
			WriteInt(os, BitConverter.SingleToInt32Bits(v));
		}

		/// The float form of old iOS saves: the same 4 bytes, low byte first.
		public static float ReadFloat_iOS_OLD(InputStream s)
		{
			int v = 0;
			for (int i = 0; i < 4; i++)
			{
				v |= ReadU8(s) << (i * 8);
			}
			return BitConverter.Int32BitsToSingle(v);
		}

		/// A string written by WriteString: an int byte count (-1 for null), then UTF-8.
		public static string ReadString(InputStream s)
		{
			int len = ReadInt(s);
			if (len < 0)
			{
				return null;
			}
			byte[] b = new byte[len];
			ReadFully(s, b);
			return Encoding.UTF8.GetString(b);
		}

		public static void WriteString(OutputStream os, string v)
		{
			if (v == null)
			{
				WriteInt(os, -1);
				return;
			}
			byte[] b = Encoding.UTF8.GetBytes(v);
			WriteInt(os, b.Length);
			os.Write(b, 0, b.Length);
		}

		public static void WriteString(OutputStream os, SecureString v)
		{
			WriteString(os, SecureString.ToString(v));
		}
	}
}
