// Framework: the maker's helper library: array streaming, random numbers, the server host, small drawing helpers.
using System;
using java.io;
using kairo.unity.io;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;

namespace ext.util
{
	public static class Lib
	{
		private static object app_;
		private static Random random_ = new Random();

		/// Binds the library to the app's data object (kept while the app runs) and starts a new
		/// random sequence.
		public static void Setup(object app)
		{
			app_ = app;
			random_ = new Random();
		}

		/// The host the game's server is reached at.
		public static void SetHost(string host)
		{
			Http.SetHost(host);
		}

		/// The page of notes (terms and notices) on the maker's site.
		public static string GetNotesUrl()
		{
			return "https://" + (Http.GetHost() ?? "app.example") + "/notes/";
		}

		/// 0 to n-1.
		public static int Random(int n)
		{
			lock (random_)
			{
				return random_.Next(n);
			}
		}

		public static void Log(string msg)
		{
			kairo.unity.util.Log.Info(msg);
		}

		// Arrays: a count (-1 for null), then the values.
		public static void WriteIntArray(OutputStream os, int[] a)
		{
			StreamUtil.WriteInt(os, a == null ? -1 : a.Length);
			for (int i = 0; a != null && i < a.Length; i++)
			{
				StreamUtil.WriteInt(os, a[i]);
			}
		}

		public static int[] ReadIntArray(InputStream s)
		{
			int n = StreamUtil.ReadInt(s);
			if (n < 0)
			{
				return null;
			}
			int[] a = new int[n];
			for (int i = 0; i < n; i++)
			{
				a[i] = StreamUtil.ReadInt(s);
			}
			return a;
		}

		public static void WriteShortArray(OutputStream os, short[] a)
		{
			StreamUtil.WriteInt(os, a == null ? -1 : a.Length);
			for (int i = 0; a != null && i < a.Length; i++)
			{
				StreamUtil.WriteShort(os, a[i]);
			}
		}

		public static short[] ReadShortArray(InputStream s)
		{
			int n = StreamUtil.ReadInt(s);
			if (n < 0)
			{
				return null;
			}
			short[] a = new short[n];
			for (int i = 0; i < n; i++)
			{
				a[i] = StreamUtil.ReadShort(s);
			}
			return a;
		}

		public static void WriteLongArray(OutputStream os, long[] a)
		{
			StreamUtil.WriteInt(os, a == null ? -1 : a.Length);
			for (int i = 0; a != null && i < a.Length; i++)
			{
				StreamUtil.WriteLong(os, a[i]);
			}
		}

		public static long[] ReadLongArray(InputStream s)
		{
			int n = StreamUtil.ReadInt(s);
			if (n < 0)
			{
				return null;
			}
			long[] a = new long[n];
			for (int i = 0; i < n; i++)
			{
				a[i] = StreamUtil.ReadLong(s);
			}
			return a;
		}

		public static void WriteIntDoubleArray(OutputStream os, int[][] a)
		{
			StreamUtil.WriteInt(os, a == null ? -1 : a.Length);
			for (int i = 0; a != null && i < a.Length; i++)
			{
				WriteIntArray(os, a[i]);
			}
		}

		public static int[][] ReadIntDoubleArray(InputStream s)
		{
			int n = StreamUtil.ReadInt(s);
			if (n < 0)
			{
				return null;
			}
			int[][] a = new int[n][];
			for (int i = 0; i < n; i++)
			{
				a[i] = ReadIntArray(s);
			}
			return a;
		}

		public static void WriteLongDoubleArray(OutputStream os, long[][] a)
		{
			StreamUtil.WriteInt(os, a == null ? -1 : a.Length);
			for (int i = 0; a != null && i < a.Length; i++)
			{
				WriteLongArray(os, a[i]);
			}
		}

		public static long[][] ReadLongDoubleArray(InputStream s)
		{
			int n = StreamUtil.ReadInt(s);
			if (n < 0)
			{
				return null;
			}
			long[][] a = new long[n][];
			for (int i = 0; i < n; i++)
			{
				a[i] = ReadLongArray(s);
			}
			return a;
		}

		public static int GetColorOfRGB(int r, int g, int b)
		{
			return Graphics.GetColorOfRGB(r, g, b);
		}

		/// Fills a rectangle with the colour at half opacity.
		public static void FillAlpha(Graphics g, int color, int x, int y, int w, int h)
		{
			g.SetColor(color);
			g.SetRenderMode(1, 128, 127);
			try
			{
				g.FillRect(x, y, w, h);
			}
			finally
			{
				g.SetRenderMode();
			}
		}

		/// Draws text line by line ('\n' or "<br>" breaks), lineHeight apart, each line placed by anchor.
		public static void DrawString2(Graphics g, string text, int x, int y, int anchor, int lineHeight)
		{
			if (text == null)
			{
				return;
			}
			string[] lines = text.Replace("<br>", "\n").Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				g.DrawString2(lines[i], x, y + i * lineHeight, anchor);
			}
		}

		/// Puts the origin at the top left of the 240x240 game square centred in the game area
		/// (the canvas's first surface, the game view; the canvas if there is none).
		public static void SetCenterOrigin(Graphics g)
		{
			Canvas canvas = Canvas.GetInstance();
			int w = canvas.GetWidth2();
			int h = canvas.GetHeight2();
			SurfaceManagerBase sm = canvas.GetSurfaceManager();
			if (sm != null && sm.surfaceList_.Count > 0)
			{
				w = sm.surfaceList_[0].GetWidth();
				h = sm.surfaceList_[0].GetHeight();
			}
			g.SetOrigin((w - 240) / 2, (h - 240) / 2);
		}
	}
}
