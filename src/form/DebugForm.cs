using System;
using kairo.unity.ui;
using game;
using main;
using surface;

namespace form
{
	/// <summary>
	/// The debug menu (debug builds: the game form opens it with key 0). Up and down choose an
	/// entry, select runs it, left and right change the purchase validity the billing code uses
	/// in debug builds, back closes the menu.
	/// </summary>
	public class DebugForm : MyFormBase
	{
		public const int FORM_ID = 6;

		// Days a purchased item stays valid in debug builds (a release build always uses 180).
		private static int purcaseItemLimit_ = 180;
		private const int LIMIT_MAX = 365;

		private const int ITEM_LIMIT = 0;
		private const int ITEM_MONEY = 1;
		private const int ITEM_POINTS = 2;
		private const int ITEM_MEDAL = 3;
		private const int ITEM_SAVE = 4;
		private const int ITEM_CLOSE = 5;
		private static readonly string[] ITEMS = { "購入ｱｲﾃﾑ期限", "資金 +10000", "食料と木材 +100", "ﾒﾀﾞﾙ +10", "ｾｰﾌﾞ", "閉じる" };

		private const int ROW_HEIGHT = 18;

		private int select_;
		// The result of the last entry run, shown under the menu.
		private string message_ = string.Empty;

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
			message_ = string.Empty;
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
			Player player = apdat_.player_;
			switch (item)
			{
			case ITEM_MONEY:
				if (player != null)
				{
					player.AddMoney(2, 10000);
					message_ = "資金 " + Comma(player.GetMoney());
				}
				break;
			case ITEM_POINTS:
				if (player != null)
				{
					player.AddResearchPoint(1, Player.POINT.FOOD, 100, SubForm.GET_COIN_TYPE.IN_GAME);
					player.AddResearchPoint(1, Player.POINT.WOOD, 100, SubForm.GET_COIN_TYPE.IN_GAME);
					message_ = "食料 " + player.GetResearchPoint(Player.POINT.FOOD) + " 木材 " + player.GetResearchPoint(Player.POINT.WOOD);
				}
				break;
			case ITEM_MEDAL:
				if (player != null)
				{
					player.AddResearchPoint(1, Player.POINT.GOLD, 10, SubForm.GET_COIN_TYPE.IN_GAME);
					message_ = "ﾒﾀﾞﾙ " + player.GetResearchPoint(Player.POINT.GOLD);
				}
				break;
			case ITEM_SAVE:
				try
				{
					apdat_.SaveGame(false);
					message_ = "ｾｰﾌﾞしました";
				}
				catch (Exception e)
				{
					message_ = "ｾｰﾌﾞ失敗 " + e.Message;
				}
				break;
			case ITEM_CLOSE:
				return Pop();
			}
			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			int w = 200;
			int h = ITEMS.Length * ROW_HEIGHT + 44;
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
			g.SetColor(Graphics.GetColorOfRGB(180, 180, 180));
			g.DrawString(message_, x + 8, y + h - 18);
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
