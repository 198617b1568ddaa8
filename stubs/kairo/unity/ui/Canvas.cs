// Framework: the game canvas — key state latched per frame (pulse, repeat), queued touches, soft labels, sizes; browser and IME are device stand-ins.
using System;
using System.Collections.Generic;
using kairo.unity.surface;

namespace kairo.unity.ui
{
	public class Canvas
	{
		// Key bits (bit n for key n: digits 0..9, *, #, then the pad and soft keys).
		public const int KEY_NUM0 = 1;
		public const int KEY_NUM1 = 2;
		public const int KEY_NUM2 = 4;
		public const int KEY_NUM3 = 8;
		public const int KEY_NUM4 = 16;
		public const int KEY_NUM5 = 32;
		public const int KEY_NUM6 = 64;
		public const int KEY_NUM7 = 128;
		public const int KEY_NUM8 = 256;
		public const int KEY_NUM9 = 512;
		public const int KEY_ASTERISK = 1024;
		public const int KEY_POUND = 2048;
		public const int KEY_LEFT = 65536;
		public const int KEY_UP = 131072;
		public const int KEY_RIGHT = 262144;
		public const int KEY_DOWN = 524288;
		public const int KEY_SELECT = 1048576;
		public const int KEY_FIRE = KEY_SELECT;
		public const int KEY_SOFT1 = 2097152;
		public const int KEY_SOFT2 = 4194304;

		// Pad names for the same bits; the first left shoulder button decides, as select does.
		public const int PAD_LEFT = KEY_LEFT;
		public const int PAD_UP = KEY_UP;
		public const int PAD_RIGHT = KEY_RIGHT;
		public const int PAD_DOWN = KEY_DOWN;
		public const int PAD_LEFT1 = KEY_SELECT;

		private const int KEYS = 32;

		private static Canvas instance_;

		// URLs the game asked the device to open, oldest first.
		public static readonly List<string> openedUrls_ = new List<string>();

		private readonly object lock_ = new object();
		// Keys held now (host), and keys pressed since the last latch (so a press and release
		// between two frames still counts once).
		private int held_;
		private int pressed_;
		// Latched for the current frame.
		private int state_;
		private int pulse_;
		private int repeat_;
		private readonly int[] holdFrames_ = new int[KEYS];
		private int repeatInterval_ = 10;
		private int doubleInterval_ = 4;

		// Touch steps waiting for the next frames: {type, x, y}.
		private readonly Queue<int[]> touchQueue_ = new Queue<int[]>();
		private const int STEP_DOWN = 0;
		private const int STEP_UP = 1;

		private SurfaceManagerBase surfaceManager_;
		private readonly Graphics graphics_ = new Graphics();

		private readonly string[] softLabels_ = new string[4];
		private readonly string[] shownSoftLabels_ = new string[4];

		private bool fullscreen_;
		private bool statusBarHeightGot_;
		private bool statusBarPositionGot_;
		// The stand-in device has no status bar.
		private const int STATUS_BAR_HEIGHT = 0;

		private Canvas()
		{
		}

		public static Canvas GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new Canvas();
			}
			return instance_;
		}

		/// <summary>The graphics the frame draws with.</summary>
		public Graphics GetGraphics()
		{
			return graphics_;
		}

		// ---- host input ----

		public void PressKey(int bits)
		{
			lock (lock_)
			{
				held_ |= bits;
				pressed_ |= bits;
			}
		}

		public void ReleaseKey(int bits)
		{
			lock (lock_)
			{
				held_ &= ~bits;
			}
		}

		/// <summary>A tap at canvas pixel (x, y): down on the next frame, up on the one after.</summary>
		public void Touch(int x, int y)
		{
			TouchDown(x, y);
			TouchUp(x, y);
		}

		public void TouchDown(int x, int y)
		{
			lock (lock_)
			{
				touchQueue_.Enqueue(new int[] { STEP_DOWN, x, y });
			}
		}

		public void TouchUp(int x, int y)
		{
			lock (lock_)
			{
				touchQueue_.Enqueue(new int[] { STEP_UP, x, y });
			}
		}

		/// <summary>True while touch steps are still waiting to be delivered.</summary>
		public bool HasPendingTouch()
		{
			lock (lock_)
			{
				return touchQueue_.Count > 0;
			}
		}

		/// <summary>Delivers one waiting touch step to the surfaces (the frame loop calls it).</summary>
		public void DispatchTouch()
		{
			int[] step;
			lock (lock_)
			{
				if (touchQueue_.Count == 0)
				{
					return;
				}
				step = touchQueue_.Dequeue();
			}
			if (surfaceManager_ == null)
			{
				return;
			}
			switch (step[0])
			{
			case STEP_DOWN:
				UnityEngine.Input.touchCount = 1;
				surfaceManager_.TouchDown(step[1], step[2]);
				break;
			default:
				surfaceManager_.TouchUp(step[1], step[2]);
				UnityEngine.Input.touchCount = 0;
				break;
			}
		}

		// ---- keys ----

		/// <summary>Sends a press of the keys for one frame, as if tapped.</summary>
		public void KeyClick(int bits)
		{
			lock (lock_)
			{
				pressed_ |= bits;
			}
		}

		/// <summary>Latches the key state for this frame: held keys, new presses and repeats.</summary>
		public void DecideKeyState()
		{
			int now;
			lock (lock_)
			{
				now = held_ | pressed_;
				pressed_ = 0;
			}
			int prev = state_;
			pulse_ = now & ~prev;
			repeat_ = 0;
			for (int i = 0; i < KEYS; i++)
			{
				int bit = 1 << i;
				if ((now & bit) == 0)
				{
					holdFrames_[i] = 0;
					continue;
				}
				if ((pulse_ & bit) != 0)
				{
					holdFrames_[i] = 0;
					repeat_ |= bit;
					continue;
				}
				holdFrames_[i]++;
				// After the repeat delay the key fires again every double interval.
				int over = holdFrames_[i] - repeatInterval_;
				if (over >= 0 && over % Math.Max(1, doubleInterval_) == 0)
				{
					repeat_ |= bit;
				}
			}
			state_ = now;
		}

		/// <summary>Drops this frame's key state: nothing reads as held, pressed or repeated.</summary>
		public void ClearKeyBuffer()
		{
			lock (lock_)
			{
				pressed_ = 0;
			}
			state_ = 0;
			pulse_ = 0;
			repeat_ = 0;
		}

		public bool CheckKeyState(int bits)
		{
			return (state_ & bits) != 0;
		}

		public bool CheckKeyPulse(int bits)
		{
			return (pulse_ & bits) != 0;
		}

		public bool CheckKeyRepeat(int bits)
		{
			return (repeat_ & bits) != 0;
		}

		/// <summary>The keys down right now, not latched.</summary>
		public int GetKeypadState()
		{
			lock (lock_)
			{
				return held_ | pressed_;
			}
		}

		/// <summary>Frames a key is held before it repeats.</summary>
		public void SetKeyRepeatInterval(int frames)
		{
			repeatInterval_ = frames;
		}

		/// <summary>Frames between repeats once repeating.</summary>
		public void SetKeyDoubleInterval(int frames)
		{
			doubleInterval_ = frames;
		}

		// ---- soft labels ----

		public void SetSoftLabel(string left, string right, string soft3, string soft4)
		{
			softLabels_[0] = left;
			softLabels_[1] = right;
			softLabels_[2] = soft3;
			softLabels_[3] = soft4;
		}

		/// <summary>Shows the labels set last.</summary>
		public void UpdateSoftLabel()
		{
			Array.Copy(softLabels_, shownSoftLabels_, softLabels_.Length);
		}

		/// <summary>The label shown on soft key index (0 left, 1 right, 2, 3).</summary>
		public string GetSoftLabel(int index)
		{
			return shownSoftLabels_[index];
		}

		// ---- surfaces and sizes ----

		public void SetSurfaceManager(SurfaceManagerBase manager)
		{
			surfaceManager_ = manager;
		}

		public SurfaceManagerBase GetSurfaceManager()
		{
			return surfaceManager_;
		}

		/// <summary>Canvas width: the screen width.</summary>
		public int GetWidth2()
		{
			IApplication app = IApplication.GetCurrentApp();
			return app != null ? app.GetWidth() : 240;
		}

		/// <summary>Canvas height: the screen less the status bar unless fullscreen.</summary>
		public int GetHeight2()
		{
			IApplication app = IApplication.GetCurrentApp();
			int h = app != null ? app.GetHeight() : 400;
			return fullscreen_ ? h : h - STATUS_BAR_HEIGHT;
		}

		public void Fullscreen(bool enable)
		{
			fullscreen_ = enable;
		}

		public bool IsFullscreen()
		{
			return fullscreen_;
		}

		/// <summary>Height of the device status bar (none on the stand-in device).</summary>
		public int GetStatusBarHeight()
		{
			statusBarHeightGot_ = true;
			return STATUS_BAR_HEIGHT;
		}

		public bool IsGetStatusBarHeight()
		{
			return statusBarHeightGot_;
		}

		public void GetStatusBarPosition()
		{
			statusBarPositionGot_ = true;
		}

		public bool IsGetStatusBarPosition()
		{
			return statusBarPositionGot_;
		}

		/// <summary>Re-places the ad view (stand-in: no banner loads, so nothing moves).</summary>
		public void UpdateAdMobView()
		{
		}

		/// <summary>Renderer setting (stand-in: nothing is drawn).</summary>
		public void SetBackground(int color)
		{
		}

		/// <summary>Renderer setting (stand-in: nothing is drawn).</summary>
		public void SetLinearFilterEnable(bool enable)
		{
		}

		/// <summary>The device's text box (stand-in: the text is recorded as drawn).</summary>
		public void ImeOnBlock(string text, int maxLength, int mode)
		{
			Graphics.Record("ime: " + (text ?? string.Empty).Replace("\n", " "));
		}

		/// <summary>Opens a URL in the device browser (stand-in: recorded in openedUrls_).</summary>
		public static bool OpenBrowser(object url)
		{
			if (url == null)
			{
				return false;
			}
			lock (openedUrls_)
			{
				openedUrls_.Add(url.ToString());
			}
			Graphics.Record("browser: " + url);
			return true;
		}

		/// <summary>Sends the user to the update page (stand-in: recorded like OpenBrowser).</summary>
		public static void VersionUp(object url)
		{
			OpenBrowser(url);
		}
	}
}
