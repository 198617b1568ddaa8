// Unity host stand-in: a console program that starts the game's app class, runs its frames and feeds it typed commands (keys, taps, text), printing what was drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using kairo.unity.form;
using kairo.unity.ui;

namespace Host
{
	/// <summary>
	/// Reads commands, one a line, from the file named on the command line or from standard input.
	/// The game only advances while a command runs frames (key, soft, tap, text, wait, until), so a
	/// script sees the same frames each time. Frames run at the form manager's target rate, or as
	/// fast as they can with --fast (or env GAME_HOST_FAST=1).
	/// </summary>
	public static class Program
	{
		private static main.GameApp app_;
		private static bool fast_;
		private static long frames_;
		private static DateTime nextFrame_ = DateTime.UtcNow;

		private static readonly Dictionary<string, int> KEYS = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
		{
			{ "UP", Canvas.KEY_UP }, { "DOWN", Canvas.KEY_DOWN }, { "LEFT", Canvas.KEY_LEFT }, { "RIGHT", Canvas.KEY_RIGHT },
			{ "SELECT", Canvas.KEY_SELECT }, { "FIRE", Canvas.KEY_FIRE },
			{ "SOFT1", Canvas.KEY_SOFT1 }, { "SOFT2", Canvas.KEY_SOFT2 },
			{ "NUM0", Canvas.KEY_NUM0 }, { "NUM1", Canvas.KEY_NUM1 }, { "NUM2", Canvas.KEY_NUM2 }, { "NUM3", Canvas.KEY_NUM3 },
			{ "NUM4", Canvas.KEY_NUM4 }, { "NUM5", Canvas.KEY_NUM5 }, { "NUM6", Canvas.KEY_NUM6 }, { "NUM7", Canvas.KEY_NUM7 },
			{ "NUM8", Canvas.KEY_NUM8 }, { "NUM9", Canvas.KEY_NUM9 },
			{ "STAR", Canvas.KEY_ASTERISK }, { "POUND", Canvas.KEY_POUND },
		};

		// Thrown when the form stack empties: the game has ended.
		private sealed class GameEnded : Exception
		{
		}

		public static int Main(string[] args)
		{
			Console.OutputEncoding = System.Text.Encoding.UTF8;
			string file = null;
			fast_ = Environment.GetEnvironmentVariable("GAME_HOST_FAST") == "1";
			foreach (string a in args)
			{
				if (a == "--fast")
				{
					fast_ = true;
				}
				else if (a == "-h" || a == "--help")
				{
					Usage();
					return 0;
				}
				else
				{
					file = a;
				}
			}
			TextReader input = file != null ? new StreamReader(file) : Console.In;
			bool echo = file != null || Console.IsInputRedirected;
			try
			{
				app_ = new main.GameApp();
				app_.Start();
				CheckEnded();
				string line;
				while ((line = input.ReadLine()) != null)
				{
					line = line.Trim();
					if (line.Length == 0 || line.StartsWith("#"))
					{
						continue;
					}
					if (echo)
					{
						Console.WriteLine("> " + line);
					}
					if (!Run(line))
					{
						return 0;
					}
				}
			}
			catch (GameEnded)
			{
				Console.WriteLine("form stack empty after frame " + frames_ + ": the game has ended");
				return 0;
			}
			catch (Exception e)
			{
				Console.WriteLine("game failed after frame " + frames_ + ": " + e);
				return 1;
			}
			return 0;
		}

		private static void Usage()
		{
			Console.WriteLine("usage: Host [--fast] [commands.txt]   (commands from standard input when no file)");
			Console.WriteLine("  key NAME     press NAME for one frame: UP DOWN LEFT RIGHT SELECT SOFT1 SOFT2 NUM0..NUM9 STAR POUND");
			Console.WriteLine("  soft N       press the soft key now showing the game's soft label N");
			Console.WriteLine("  tap X Y      touch the screen at X,Y (two frames)");
			Console.WriteLine("  text STRING  enter STRING into the open text entry");
			Console.WriteLine("  wait N       run N frames");
			Console.WriteLine("  until NAME[|NAME..] [N]  run frames (at most N, default 2000) until the top form's name starts with a NAME");
			Console.WriteLine("  show         top form, soft labels and the strings drawn in the last frame");
			Console.WriteLine("  quit         end");
		}

		// Runs one command; false on quit.
		private static bool Run(string line)
		{
			string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			string cmd = w[0].ToLowerInvariant();
			switch (cmd)
			{
			case "key":
				if (w.Length < 2 || !KEYS.ContainsKey(w[1]))
				{
					Console.WriteLine("unknown key; names: " + string.Join(" ", KEYS.Keys));
					break;
				}
				Press(KEYS[w[1]]);
				break;
			case "soft":
				Soft(w.Length > 1 ? w[1] : null);
				break;
			case "tap":
				int x, y;
				if (w.Length < 3 || !int.TryParse(w[1], out x) || !int.TryParse(w[2], out y))
				{
					Console.WriteLine("usage: tap X Y");
					break;
				}
				Canvas.GetInstance().Touch(x, y);
				while (Canvas.GetInstance().HasPendingTouch())
				{
					Frame();
				}
				break;
			case "text":
				string text = line.Length > 4 ? line.Substring(4).TrimStart() : string.Empty;
				if (!panel.MainPanel.SubmitText(text))
				{
					Console.WriteLine("no text entry is open");
					break;
				}
				// The entry's answer reaches the game on the next frame.
				Frame();
				break;
			case "wait":
				int n;
				if (w.Length < 2 || !int.TryParse(w[1], out n))
				{
					Console.WriteLine("usage: wait N");
					break;
				}
				for (int i = 0; i < n; i++)
				{
					Frame();
				}
				break;
			case "until":
				int max = 2000;
				if (w.Length < 2 || (w.Length > 2 && !int.TryParse(w[2], out max)))
				{
					Console.WriteLine("usage: until NAME[|NAME..] [N]");
					break;
				}
				string[] names = w[1].Split('|');
				int run = 0;
				while (!TopIsOneOf(names) && run < max)
				{
					Frame();
					run++;
				}
				Console.WriteLine((TopIsOneOf(names) ? "reached " : "not reached: top is ") + TopName() + " after " + run + " frames");
				break;
			case "show":
				Show();
				break;
			case "quit":
			case "exit":
				return false;
			case "help":
				Usage();
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
			}
			return true;
		}

		private static void Press(int bits)
		{
			Canvas canvas = Canvas.GetInstance();
			canvas.PressKey(bits);
			try
			{
				Frame();
			}
			finally
			{
				canvas.ReleaseKey(bits);
			}
		}

		// Presses whichever soft key shows the game's label N.
		private static void Soft(string arg)
		{
			int n;
			string[] labels = main.AppData.softLabels_;
			if (arg == null || !int.TryParse(arg, out n) || n < 0 || n >= labels.Length)
			{
				Console.WriteLine("usage: soft N (0.." + (labels.Length - 1) + ")");
				return;
			}
			Canvas canvas = Canvas.GetInstance();
			string label = labels[n];
			if (label.Length > 0 && label.Equals(canvas.GetSoftLabel(0)))
			{
				Press(Canvas.KEY_SOFT1);
			}
			else if (label.Length > 0 && label.Equals(canvas.GetSoftLabel(1)))
			{
				Press(Canvas.KEY_SOFT2);
			}
			else
			{
				Console.WriteLine("no soft key shows label " + n + " \"" + label + "\" (shown: " + Quote(canvas.GetSoftLabel(0)) + ", " + Quote(canvas.GetSoftLabel(1)) + ")");
			}
		}

		// One frame, paced to the target rate unless fast.
		private static void Frame()
		{
			FormManagerBase fm = app_.GetFormManager();
			if (!fast_)
			{
				TimeSpan left = nextFrame_ - DateTime.UtcNow;
				if (left > TimeSpan.Zero)
				{
					Thread.Sleep(left);
				}
				nextFrame_ = DateTime.UtcNow.AddMilliseconds(1000.0 / Math.Max(1, fm.GetTargetFps()));
			}
			// Unity calls a script's Update once per frame on its own loop, but here app_.Update
			// runs only when a command calls Frame. A false result ends the host: it throws
			// GameEnded, and Main catches it and prints the frame count.
			bool alive = app_.Update();
			frames_++;
			if (!alive)
			{
				throw new GameEnded();
			}
		}

		private static void CheckEnded()
		{
			if (app_.GetFormManager().IsEmpty())
			{
				throw new GameEnded();
			}
		}

		private static string TopName()
		{
			FormBase top = app_.GetFormManager().GetTopForm();
			return top != null ? top.ToString() : "(none)";
		}

		private static bool TopIsOneOf(string[] names)
		{
			string top = TopName();
			foreach (string n in names)
			{
				if (n.Length > 0 && top.StartsWith(n, StringComparison.Ordinal))
				{
					return true;
				}
			}
			return false;
		}

		private static int shownCalls_;
		private static int shownUrls_;

		private static void Show()
		{
			FormManagerBase fm = app_.GetFormManager();
			Canvas canvas = Canvas.GetInstance();
			Console.WriteLine("frame " + frames_ + ", top form: " + TopName() + " (" + fm.GetFormsNum() + " on the stack)");
			Console.WriteLine("soft keys: SOFT1 " + Quote(canvas.GetSoftLabel(0)) + ", SOFT2 " + Quote(canvas.GetSoftLabel(1)));
			// Host debug line, read from the system save as the game keeps it.
			main.AppData apdat = main.AppData.apdat_;
			if (apdat != null && apdat.sysSave_ != null && apdat.sysSave_.ints != null && apdat.sysSave_.ints.Length > main.AppData.INT_SYS_BOOT_COUNT)
			{
				Console.WriteLine("system save: boot count " + apdat.sysSave_.ints[main.AppData.INT_SYS_BOOT_COUNT]);
			}
			if (apdat != null && apdat.frmGame_ != null && fm.GetFormIndex(apdat.frmGame_) >= 0) Console.WriteLine("top bar (number images): food " + apdat.player_.GetResearchPoint(game.Player.POINT.FOOD) + ", wood " + apdat.player_.GetResearchPoint(game.Player.POINT.WOOD) + ", gold " + apdat.player_.GetResearchPoint(game.Player.POINT.GOLD) + ", year " + apdat.save_.ints[1] + " month " + apdat.save_.ints[2] + ", " + apdat.save_.ints[3] / 3600 + ":" + (apdat.save_.ints[3] % 3600 / 60).ToString("00"));
			if (panel.MainPanel.IsOpen())
			{
				Console.WriteLine("text entry open: " + panel.MainPanel.GetOpenTitle() + " [" + panel.MainPanel.GetOpenText() + "]");
			}
			// The device calls (plug-in, browser) made since the last show.
			string[] calls = UnityEngine.AndroidJavaClass.GetCalls();
			for (; shownCalls_ < calls.Length; shownCalls_++) Console.WriteLine("device: " + calls[shownCalls_]);
			lock (Canvas.openedUrls_) for (; shownUrls_ < Canvas.openedUrls_.Count; shownUrls_++) Console.WriteLine("device: browser " + Canvas.openedUrls_[shownUrls_]);
			List<string> drawn = Graphics.GetDrawnStrings();
			Console.WriteLine("drawn (" + drawn.Count + "):");
			foreach (string s in drawn)
			{
				Console.WriteLine("  " + s);
			}
		}

		private static string Quote(string s)
		{
			return s == null ? "(none)" : "\"" + s + "\"";
		}
	}
}
