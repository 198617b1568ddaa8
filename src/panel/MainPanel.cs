using System;
using kairo.unity.ui;

namespace panel
{
	/// <summary>
	/// The text entry box of the game (island name, companion name, secret spell, inquiry...).
	/// Show opens it over the game screen; the game keeps running and the box stays open until
	/// text is submitted or the entry is cancelled, then the callback gets the text (null when
	/// cancelled) on the game's frame.
	/// <para>The host types into the open box with <see cref="SubmitText"/> and closes it with
	/// <see cref="Cancel"/>; <see cref="IsOpen"/>, <see cref="GetOpenTitle"/> and
	/// <see cref="GetOpenText"/> tell what is asked. While open, the box is drawn (and so
	/// recorded) each frame as "panel: title [text]".</para>
	/// <para>maxLength counts half-width letters (a full-width letter takes two). A box of 100
	/// or more is a multi-line box whose entry ends with the Enter key: its text ends with the
	/// line break, which its readers drop.</para>
	/// </summary>
	public class MainPanel
	{
		// A box this long or longer takes several lines.
		public const int MULTI_LINE_LENGTH = 100;

		private static readonly object lock_ = new object();
		private static MainPanel open_;

		private readonly string title_;
		private readonly string initial_;
		private readonly int maxLength_;
		private Action<string> onEnd_;

		public MainPanel(string title, string initial, int maxLength)
		{
			title_ = title != null ? title : string.Empty;
			initial_ = initial != null ? initial : string.Empty;
			maxLength_ = maxLength;
		}

		/// <summary>Opens the box; onEnd gets the text entered, or null when the entry is cancelled.</summary>
		public void Show(Canvas canvas, Action<string> onEnd)
		{
			MainPanel old;
			lock (lock_)
			{
				old = open_;
				onEnd_ = onEnd;
				open_ = this;
			}
			// A box opened over another ends the other one, as a cancel.
			if (old != null && old != this)
			{
				old.Deliver(null);
			}
			canvas.ImeOnBlock(initial_, maxLength_, IsMultiLine() ? 1 : 0);
		}

		public bool IsMultiLine()
		{
			return MULTI_LINE_LENGTH <= maxLength_;
		}

		/// <summary>True while a box waits for text.</summary>
		public static bool IsOpen()
		{
			lock (lock_)
			{
				return open_ != null;
			}
		}

		public static string GetOpenTitle()
		{
			lock (lock_)
			{
				return (open_ != null) ? open_.title_ : null;
			}
		}

		/// <summary>The text the open box starts with.</summary>
		public static string GetOpenText()
		{
			lock (lock_)
			{
				return (open_ != null) ? open_.initial_ : null;
			}
		}

		/// <summary>
		/// Enters text in the open box and closes it: too long a text is cut to the box's length.
		/// False when no box is open.
		/// </summary>
		public static bool SubmitText(string text)
		{
			MainPanel panel = Take();
			if (panel == null)
			{
				return false;
			}
			panel.Deliver(panel.Fit(text != null ? text : string.Empty));
			return true;
		}

		/// <summary>Closes the open box without text. False when no box is open.</summary>
		public static bool Cancel()
		{
			MainPanel panel = Take();
			if (panel == null)
			{
				return false;
			}
			panel.Deliver(null);
			return true;
		}

		private static MainPanel Take()
		{
			lock (lock_)
			{
				MainPanel panel = open_;
				open_ = null;
				return panel;
			}
		}

		// The callback runs on the game's frame (the forms are not thread-safe).
		private void Deliver(string text)
		{
			Action<string> onEnd = onEnd_;
			onEnd_ = null;
			if (onEnd == null)
			{
				return;
			}
			IApplication app = IApplication.GetCurrentApp();
			if (app != null)
			{
				app.RunOnUiThread(delegate { onEnd(text); }, false);
			}
			else
			{
				onEnd(text);
			}
		}

		// Cuts the text to maxLength_ half-width letters; a multi-line entry ends with its line break.
		private string Fit(string text)
		{
			if (IsMultiLine() && text.EndsWith("\n"))
			{
				text = text.Substring(0, text.Length - 1);
			}
			else if (!IsMultiLine())
			{
				text = text.Replace("\r", string.Empty).Replace("\n", string.Empty);
			}
			int limit = IsMultiLine() ? maxLength_ - 1 : maxLength_;
			int width = 0;
			int end = 0;
			while (end < text.Length)
			{
				int w = Width(text[end]);
				if (0 < limit && limit < width + w)
				{
					break;
				}
				width += w;
				end++;
			}
			text = text.Substring(0, end);
			return IsMultiLine() ? text + "\n" : text;
		}

		// Half-width letters (ASCII, half-width kana) count 1, the rest 2.
		private static int Width(char c)
		{
			return (c < 0x80 || (0xFF61 <= c && c <= 0xFF9F)) ? 1 : 2;
		}

		/// <summary>Draws the open box over the game screen (the game view calls it each frame).</summary>
		public static void Draw(Graphics g)
		{
			MainPanel panel;
			lock (lock_)
			{
				panel = open_;
			}
			if (panel == null)
			{
				return;
			}
			g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
			g.FillRect(8, 8, 224, 40);
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawRect(8, 8, 224, 40);
			g.DrawString("panel: " + panel.title_ + " [" + panel.initial_.Replace("\n", " ") + "]", 12, 12);
			g.DrawString("max " + panel.maxLength_, 12, 30);
		}
	}
}
