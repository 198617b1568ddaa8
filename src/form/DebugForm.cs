using System;
using kairo.unity.ui;
using surface;

namespace form
{
	/// <summary>
	/// The debug menu (debug builds: the game form opens it with key 0). Up and down choose an
	/// entry, left and right change the purchase validity the billing code uses in debug builds,
	/// select on the close entry or back closes the menu.
	/// </summary>
	public class DebugForm : MyFormBase
	{
		public const int FORM_ID = 6;

		// Days a purchased item stays valid in debug builds (a release build always uses 180).
		private static int purcaseItemLimit_ = 180;
		private const int LIMIT_MAX = 365;

		private const int ITEM_LIMIT = 0;
		private const int ITEM_CLOSE = 1;
		private static readonly string[] ITEMS = { "購入ｱｲﾃﾑ期限", "閉じる" };

		private const int ROW_HEIGHT = 18;

		private int select_;

		public DebugForm() : base(FORM_ID)
		{
		}

		/// <summary>Validity in days of a purchased item (ConsumeInfo, debug builds).</summary>
		public static int GetPurcaseItemLimit()
		{
			return purcaseItemLimit_;
		}

		public override bool Init()
		{
			base.Init();
			select_ = 0;
			SetSoftLabel(1, 3);
			return true;
		}

		public override bool Update()
		{
			base.Update();
			if (canvas_.CheckKeyRepeat(Canvas.KEY_UP))
			{
				select_ = (select_ - 1 + ITEMS.Length) % ITEMS.Length;
			}
			if (canvas_.CheckKeyRepeat(Canvas.KEY_DOWN))
			{
				select_ = (select_ + 1) % ITEMS.Length;
			}
			if (select_ == ITEM_LIMIT)
			{
				if (canvas_.CheckKeyRepeat(Canvas.KEY_LEFT))
				{
					purcaseItemLimit_ = Math.Max(0, purcaseItemLimit_ - 1);
				}
				if (canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT))
				{
					purcaseItemLimit_ = Math.Min(LIMIT_MAX, purcaseItemLimit_ + 1);
				}
			}
			if (apdat_.IsPushSoftLabel(3))
			{
				return Pop();
			}
			if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT) || apdat_.IsPushSoftLabel(1))
			{
				return Run(select_);
			}
			return true;
		}

		private bool Run(int item)
		{
			if (item == ITEM_CLOSE)
			{
				return Pop();
			}
			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			int w = 200;
			int h = ITEMS.Length * ROW_HEIGHT + 26;
			int x = (view_.GetGameWidth() - w) / 2;
			int y = 20;
			g.SetColor(Graphics.GetColorOfRGB(20, 20, 40));
			g.FillRect(x, y, w, h);
			g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
			g.DrawString("DEBUG", x + w / 2, y + 4, 2);
			for (int i = 0; i < ITEMS.Length; i++)
			{
				int ry = y + 22 + i * ROW_HEIGHT;
				string label = ITEMS[i];
				if (i == ITEM_LIMIT)
				{
					label += " " + purcaseItemLimit_ + "日";
				}
				g.SetColor(i == select_ ? Graphics.GetColorOfRGB(255, 220, 0) : Graphics.GetColorOfRGB(255, 255, 255));
				g.DrawString((i == select_ ? "> " : "  ") + label, x + 8, ry);
				GameView.AddTouch(g, GameView.KIND_PICK_DECIDE, x, ry - 2, w, ROW_HEIGHT, TOUCH_SELECT | i);
			}
		}

		// Touch value that picks row n (the low half).
		private const int TOUCH_SELECT = 131072;

		public override void SetTouchValue(int type, int value)
		{
			if ((type & -65536) == TOUCH_SELECT)
			{
				select_ = value;
				return;
			}
			base.SetTouchValue(type, value);
		}
	}
}
