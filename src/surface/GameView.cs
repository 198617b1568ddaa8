using System;
using kairo.unity.form;
using kairo.unity.io;
using kairo.unity.surface;
using kairo.unity.ui;
using form;
using main;

namespace surface
{
	/// <summary>
	/// The surface of the game screen. Forms draw on it in game pixels (240 wide at scale 100)
	/// and, while drawing, register the touch areas of this frame through the static AddTouch
	/// calls. A touch goes to the form on top: its OnTouchEvent sees it first and, unless that
	/// keeps it, the area acts by its kind (the id it was registered with):
	/// <list type="bullet">
	/// <item>every kind sets its value: a value with a high half is a touch value the form's
	/// SetTouchValue takes (type in the high half, value in the low half, signed); a value below
	/// 32 is a key number and clicks that key (16 left, 17 up, 18 right, 19 down, 20 select,
	/// 21/22 the soft keys). The area's extra values (TouchOption.ExtendValues) are set the same
	/// way;</item>
	/// <item>kind 3 then decides (a select click), kind 4 decides when it has no value;</item>
	/// <item>kinds 11 and 25 pick: touched again, the same area decides;</item>
	/// <item>kind 14 is a scroll bar (extra values: rows, rows shown) and kind 19 a slider
	/// (TouchOption.Drag track): the point on them gives the value.</item>
	/// </list>
	/// </summary>
	public class GameView : SurfaceBase
	{
		// The width the game is laid out for at scale 100.
		public const int GAME_WIDTH = 240;
		// Width of each soft key strip at the sides of a wide full-screen view.
		public const int SIDE_SOFT_WIDTH = 40;

		public const int KIND_PICK_DECIDE = 3;
		public const int KIND_DECIDE = 4;
		public const int KIND_PICK = 11;
		public const int KIND_SCROLL_BAR = 14;
		public const int KIND_SLIDER = 19;
		public const int KIND_PICK2 = 25;

		private static GameView instance_;

		// The images of the view and the pad (system.dat's img.inf), once loaded.
		internal static ResourceManager res_;

		// The area touched last and the form it went to (a pick touched again decides).
		private long lastTapKey_ = -1;
		private FormBase lastTapForm_;

		private GameView()
		{
		}

		public static GameView GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new GameView();
			}
			return instance_;
		}

		/// <summary>
		/// Reads the images of the view and the pad: entry img.inf of system.dat. It comes first;
		/// GamePad.Load then reads the pad's sprite sets (seb.inf) drawn with these images.
		/// </summary>
		public static void Load(JarInflater dis)
		{
			res_ = new ResourceManager("img.inf", null, null, null, null, null, null);
			res_.Load(dis.GetData("img.inf"), 3);
		}

		/* ---------------------------------------------------------
		 * SIZES (game pixels)
		 * --------------------------------------------------------- */

		public int GetGameWidth()
		{
			if (width_ <= 0)
			{
				return GAME_WIDTH;
			}
			return (int)(width_ * 100f / scaleRatio_ + 0.01f);
		}

		public int GetGameHeight()
		{
			if (height_ <= 0)
			{
				return GAME_WIDTH;
			}
			return (int)(height_ * 100f / scaleRatio_ + 0.01f);
		}

		/// <summary>
		/// The soft key strip at each side: only a full-screen view wider than high has them, and
		/// only where the game's 240 pixels leave room.
		/// </summary>
		public int GetSideSoftWidth()
		{
			GamePad pad = SurfaceManager.gpad_;
			if (pad == null || pad.GetMode() != GamePad.MODE_FULLSCREEN)
			{
				return 0;
			}
			int w = GetGameWidth();
			if (w <= GetGameHeight() || w <= GAME_WIDTH)
			{
				return 0;
			}
			return Math.Min(SIDE_SOFT_WIDTH, (w - GAME_WIDTH) / 2);
		}

		/// <summary>How far menus move right to clear the left soft key strip.</summary>
		public int GetSidePadX()
		{
			return GetSideSoftWidth();
		}

		/// <summary>The forms draw the screen themselves; over it lies the open text box, if any.</summary>
		public override void Draw(Graphics g)
		{
			panel.MainPanel.Draw(g);
		}

		/* ---------------------------------------------------------
		 * TOUCH AREAS (registered while drawing, for the next touch)
		 * --------------------------------------------------------- */

		/// <summary>The whole view as an area of kind.</summary>
		public static void AddTouch(int kind)
		{
			AddTouch(kind, null);
		}

		public static void AddTouch(int kind, TouchOption option)
		{
			GetInstance().AddComponent(kind, 0, option);
		}

		/// <summary>The rectangle (x, y, w, h) in g's coordinates as an area of kind with no value.</summary>
		public static void AddTouch(Graphics g, int kind, int x, int y, int w, int h)
		{
			AddTouch(g, kind, x, y, w, h, 0, null);
		}

		public static void AddTouch(Graphics g, int kind, int x, int y, int w, int h, int value)
		{
			AddTouch(g, kind, x, y, w, h, value, null);
		}

		public static void AddTouch(Graphics g, int kind, int x, int y, int w, int h, int value, TouchOption option)
		{
			GetInstance().AddComponent(g, kind, x, y, w, h, value, option);
		}

		/// <summary>The box of frame of seb drawn at (x, y) as an area of kind.</summary>
		public static void AddTouch(Graphics g, int kind, int x, int y, Seb seb, int frame, int value)
		{
			AddTouch(g, kind, x, y, seb, frame, value, null);
		}

		public static void AddTouch(Graphics g, int kind, int x, int y, Seb seb, int frame, int value, TouchOption option)
		{
			GetInstance().AddComponent(g, kind, x, y, seb, frame, value, option);
		}

		/* ---------------------------------------------------------
		 * TOUCH EFFECTS
		 * --------------------------------------------------------- */

		/// <summary>
		/// Starts touch effect id at (x, y) for component: a button effect (id 0) shows frame of
		/// the common arrows growing and fading.
		/// </summary>
		public TouchEffect AddEffect(int id, float x, float y, int frame, TouchComponent component)
		{
			object arg = null;
			AppData apdat = AppData.GetInstance();
			if (id == TouchEffect.ID_BUTTON && 0 <= frame && apdat.resCom_ != null)
			{
				int[] rc = apdat.resCom_.seb[27].GetSprite(frame, 0);
				arg = new object[] { apdat.resCom_.img[rc[1]], new float[] { rc[4], rc[5], rc[2], rc[3], rc[4], rc[5] } };
			}
			else if (id == TouchEffect.ID_BUTTON)
			{
				// A button effect needs its image; without one there is nothing to show.
				return null;
			}
			return TouchEffectManager.GetInstance().AddEffect(this, id, x, y, component, arg);
		}

		/* ---------------------------------------------------------
		 * TOUCH HANDLING
		 * --------------------------------------------------------- */

		/// <summary>The form touches go to: the top form that takes the frame's update.</summary>
		private static FormBase GetTargetForm()
		{
			FormManagerBase man = FormManagerBase.GetCurrent();
			if (man == null)
			{
				return null;
			}
			for (int i = man.GetFormsNum() - 1; i >= 0; i--)
			{
				FormBase f = man.GetForm(i);
				if (f != null && f.CheckMainWindow())
				{
					return f;
				}
			}
			return man.GetTopForm();
		}

		protected override void OnTouch(TouchEvent e)
		{
			FormBase form = GetTargetForm();
			if (form == null || e.component == null)
			{
				return;
			}
			MyFormBase my = form as MyFormBase;
			if (my != null && !my.OnTouchEvent(e))
			{
				return;
			}
			TouchComponent c = e.component;
			TouchOption o = c.option;
			if (c.id == KIND_SLIDER && o != null && o.dragTrack_ != null)
			{
				if (e.type == TouchEvent.TYPE_DOWN || e.type == TouchEvent.TYPE_MOVE || e.type == TouchEvent.TYPE_TAP)
				{
					Slide(form, c, e.x);
				}
				return;
			}
			if (e.type != TouchEvent.TYPE_TAP)
			{
				return;
			}
			if (c.id == KIND_SCROLL_BAR)
			{
				Scroll(form, c, e.y);
				return;
			}
			long key = c.GetKey();
			bool again = (key == lastTapKey_ && form == lastTapForm_);
			lastTapKey_ = key;
			lastTapForm_ = form;
			ApplyValue(form, c.value);
			if (o != null && o.extendValues_ != null)
			{
				foreach (int v in o.extendValues_)
				{
					ApplyValue(form, v);
				}
			}
			Canvas canvas = Canvas.GetInstance();
			switch (c.id)
			{
			case KIND_PICK_DECIDE:
				canvas.KeyClick(Canvas.KEY_SELECT);
				break;
			case KIND_DECIDE:
				if (c.value == 0)
				{
					canvas.KeyClick(Canvas.KEY_SELECT);
				}
				break;
			case KIND_PICK:
			case KIND_PICK2:
				if (again)
				{
					canvas.KeyClick(Canvas.KEY_SELECT);
				}
				break;
			}
		}

		/// <summary>A touch value (type in the high half) to the form, or a key number (below 32) clicked.</summary>
		private static void ApplyValue(FormBase form, int value)
		{
			if ((value & unchecked((int)0xFFFF0000)) != 0)
			{
				form.SetTouchValue(value & unchecked((int)0xFFFF0000), (short)(value & 0xFFFF));
			}
			else if (0 < value && value < 32)
			{
				Canvas.GetInstance().KeyClick(1 << value);
			}
		}

		// A slider: the point along the track picks one of its steps.
		private static void Slide(FormBase form, TouchComponent c, int x)
		{
			TouchOption o = c.option;
			int[] track = o.dragTrack_;
			int steps = Math.Max(1, o.dragSteps_);
			int width = Math.Max(1, track[2]);
			int step = (x - track[0]) * steps / width;
			step = Math.Max(0, Math.Min(steps - 1, step));
			form.SetTouchValue(c.value & unchecked((int)0xFFFF0000), o.dragFirst_ + step);
			if (o.extendValues_ != null)
			{
				foreach (int v in o.extendValues_)
				{
					ApplyValue(form, v);
				}
			}
		}

		// A scroll bar over rows (extra values: rows, rows shown): the point sets the first row shown.
		private static void Scroll(FormBase form, TouchComponent c, int y)
		{
			int[] ext = (c.option != null) ? c.option.extendValues_ : null;
			if (ext == null || ext.Length < 2 || c.height <= 0)
			{
				ApplyValue(form, c.value);
				return;
			}
			int rows = ext[0];
			int shown = Math.Max(1, ext[1]);
			int max = Math.Max(0, rows - shown);
			int row = (int)((y - c.y) * rows / c.height) - shown / 2;
			row = Math.Max(0, Math.Min(max, row));
			form.SetTouchValue(c.value & unchecked((int)0xFFFF0000), row);
		}
	}
}
