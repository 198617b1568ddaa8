using System;
using kairo.common.cfg;
using kairo.unity.io;
using kairo.unity.surface;
using kairo.unity.ui;
using main;

namespace surface
{
	/// <summary>
	/// The control surface around the game view: the two soft keys (their labels are the top
	/// form's) and, in the attached mode, the direction pad and the select button. Its design
	/// size is 320 wide; SurfaceManager scales it to the view. A touch on a control holds its key
	/// bits on the canvas from the finger going down until it lifts, which the forms read as
	/// key presses.
	/// <para>Modes: 0 attached (pad and soft keys below the view, SIZE_FULL high), 1 plain (a
	/// strip of soft keys below the view, SIZE_PLAIN high), 2 full screen (no strip: the soft
	/// keys lie over the view's bottom corners, or at its sides when it is wide).</para>
	/// </summary>
	public class GamePad : SurfaceBase
	{
		public const int MODE_ATTACH = 0;
		public const int MODE_PLAIN = 1;
		public const int MODE_FULLSCREEN = 2;

		// Heights in design pixels (320 wide): the attached pad, the soft key strip, and the
		// least strip worth showing.
		public static float SIZE_FULL = 150;
		public static float SIZE_PLAIN = 65;
		public static float SIZE_PLAIN_MIN = 40;

		private const int SOFT_WIDTH = 96;
		private const int SOFT_HEIGHT = 40;
		private const int PAD_BUTTON = 44;

		// Control ids.
		private const int ID_SOFT1 = 1;
		private const int ID_SOFT2 = 2;
		private const int ID_PAD = 3;

		/// <summary>Shows the version on the pad (the title turns it off).</summary>
		public static bool versionVisible_ = true;

		/// <summary>Outlines the touch areas while a finger is down (SurfaceManager.DrawComponents).</summary>
		public bool visibleTouchRange_;

		private static GamePad instance_;

		// The pad's sprite sets (system.dat's seb.inf), drawn with GameView's images; once loaded.
		internal static ResourceManager res_;

		private int mode_ = MODE_PLAIN;
		// A mark on the right soft key while it leads to the menu with the bonus entry.
		private bool bonusVisible_;
		// Key bits held by the finger on the pad.
		private int heldBits_;

		private GamePad()
		{
		}

		public static GamePad GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new GamePad();
			}
			return instance_;
		}

		/// <summary>Reads the pad's sprite sets: entry seb.inf of system.dat (after GameView.Load).</summary>
		public static void Load(JarInflater dis)
		{
			res_ = new ResourceManager(null, "seb.inf", null, null, null, null, null);
			res_.Load(dis.GetData("seb.inf"), 3);
		}

		// Sprite set of the pad's buttons: frame n is the control n (soft 1, soft 2, up, down, left, right, select).
		private const int SEB_BUTTONS = 0;

		// Draws control frame over the rectangle: its sprite when the art is loaded, a plain box otherwise.
		private void DrawButton(Graphics g, float x, float y, float w, float h, int frame, int color)
		{
			if (res_ != null && GameView.res_ != null)
			{
				res_.seb[SEB_BUTTONS].DrawFrame(g, x, y, GameView.res_.img, frame, -1);
				return;
			}
			g.SetColor(color);
			g.FillRect(x, y, w, h);
		}

		public int GetMode()
		{
			return mode_;
		}

		public void SetMode(int mode)
		{
			mode_ = mode;
		}

		// Soft label 8 is the menu's (the game form opens the main menu, and its bonus entry, with it).
		private const int SOFTLABEL_MENU = 8;

		/// <summary>The right soft key shows the bonus mark while its label is the menu label.</summary>
		public void UpdateSoftLabelBonasVisible(string rightLabel)
		{
			bonusVisible_ = rightLabel != null && rightLabel.Length != 0 && AppData.softLabels_ != null && rightLabel == AppData.softLabels_[SOFTLABEL_MENU];
		}

		// Design pixels to canvas pixels.
		private float Scale(float v)
		{
			return v * scaleRatio_ / 100f;
		}

		/// <summary>
		/// Lays out and draws the controls, registering them as this frame's touch areas (in
		/// surface pixels; the pad surface covers the canvas from its own origin).
		/// </summary>
		public override void Draw(Graphics g)
		{
			Canvas canvas = Canvas.GetInstance();
			GameView view = SurfaceManager.view_;
			int canvasW = canvas.GetWidth2();
			int canvasH = canvas.GetHeight2();
			float viewBottom = (view != null) ? view.GetY() + view.GetHeight() : canvasH;
			float stripTop = viewBottom;
			float stripH = canvasH - viewBottom;
			float softW = Scale(SOFT_WIDTH);
			float softH = Scale(SOFT_HEIGHT);
			float[] soft1;
			float[] soft2;
			if (mode_ == MODE_FULLSCREEN || stripH < Scale(SIZE_PLAIN_MIN))
			{
				int side = (view != null) ? view.GetSideSoftWidth() : 0;
				if (0 < side && view != null)
				{
					// Wide full screen: a strip down each side of the view.
					float sw = side * view.GetScaleRatio() / 100f;
					soft1 = new float[] { view.GetX(), view.GetY(), sw, view.GetHeight() };
					soft2 = new float[] { view.GetX() + view.GetWidth() - sw, view.GetY(), sw, view.GetHeight() };
				}
				else
				{
					// Over the bottom corners.
					soft1 = new float[] { 0, canvasH - softH, softW, softH };
					soft2 = new float[] { canvasW - softW, canvasH - softH, softW, softH };
				}
			}
			else
			{
				float h = Math.Min(softH, stripH);
				float top = (mode_ == MODE_ATTACH) ? stripTop : stripTop + (stripH - h) / 2;
				soft1 = new float[] { 0, top, softW, h };
				soft2 = new float[] { canvasW - softW, top, softW, h };
				if (mode_ == MODE_ATTACH)
				{
					DrawPad(g, canvasW / 2f, stripTop + stripH / 2f);
				}
			}
			DrawSoftKey(g, soft1, canvas.GetSoftLabel(0), Canvas.KEY_SOFT1, ID_SOFT1, false);
			DrawSoftKey(g, soft2, canvas.GetSoftLabel(1), Canvas.KEY_SOFT2, ID_SOFT2, bonusVisible_);
			if (versionVisible_)
			{
				g.SetColor(Graphics.GetColorOfRGB(160, 160, 160));
				g.DrawString("ver " + Config.PROGRAM_MAJER + "." + Config.PROGRAM_MINOR, canvasW - 2, canvasH - Scale(12), Graphics.RIGHT);
			}
		}

		// A soft key: its label, and an area holding key while touched. An empty label is no key.
		private void DrawSoftKey(Graphics g, float[] rc, string label, int key, int id, bool mark)
		{
			if (label == null || label.Length == 0)
			{
				return;
			}
			DrawButton(g, rc[0], rc[1], rc[2], rc[3], id - ID_SOFT1, Graphics.GetColorOfRGB(40, 60, 90));
			g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
			g.DrawString(label, rc[0] + rc[2] / 2, rc[1] + rc[3] / 2 - 6, Graphics.HCENTER);
			if (mark)
			{
				g.SetColor(Graphics.GetColorOfRGB(255, 80, 40));
				g.FillRect(rc[0] + rc[2] - 10, rc[1] + 2, 8, 8);
			}
			AddArea(id, rc[0], rc[1], rc[2], rc[3], key);
		}

		// The direction pad round (cx, cy) and the select button at its centre.
		private void DrawPad(Graphics g, float cx, float cy)
		{
			float b = Scale(PAD_BUTTON);
			int[] keys = { Canvas.KEY_UP, Canvas.KEY_DOWN, Canvas.KEY_LEFT, Canvas.KEY_RIGHT, Canvas.KEY_SELECT };
			float[][] pos = {
				new float[] { 0, -1 }, new float[] { 0, 1 }, new float[] { -1, 0 }, new float[] { 1, 0 }, new float[] { 0, 0 } };
			for (int i = 0; i < keys.Length; i++)
			{
				float x = cx + pos[i][0] * b - b / 2;
				float y = cy + pos[i][1] * b - b / 2;
				DrawButton(g, x + 1, y + 1, b - 2, b - 2, 2 + i, Graphics.GetColorOfRGB(70, 90, 120));
				AddArea(ID_PAD, x, y, b, b, keys[i]);
			}
		}

		// Registers the canvas rectangle as an area holding the key bits.
		private void AddArea(int id, float x, float y, float w, float h, int bits)
		{
			AddComponent(id, ToSurfaceX(x), ToSurfaceY(y), w * 100f / scaleRatio_, h * 100f / scaleRatio_, bits, null);
		}

		protected override void OnTouch(TouchEvent e)
		{
			if (e.component == null)
			{
				return;
			}
			Canvas canvas = Canvas.GetInstance();
			if (e.type == TouchEvent.TYPE_DOWN)
			{
				heldBits_ = e.component.value;
				canvas.PressKey(heldBits_);
			}
			else if (e.type == TouchEvent.TYPE_UP)
			{
				canvas.ReleaseKey(heldBits_);
				heldBits_ = 0;
			}
		}
	}
}
