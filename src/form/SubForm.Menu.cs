using kairo.unity.ui;
using java.lang;
using java.util;
using main;
using surface;

namespace form
{
	/// <summary>
	/// SubForm's shared controls: pop-up menus, scrolled lists, command buttons and the touch
	/// areas behind them.
	/// </summary>
	public partial class SubForm : MyFormBase, JRunnable
	{
		// Menu layout: rows of 19 px (child menus open 19 px lower per row of the main menu).
		internal const int MENU_ROW_HEIGHT = 19;
		// The main menu is 70 px wide (child menus open 74 px to its right).
		internal const int MENU_MAIN_WIDTH = 70;
		private const int MENU_PADDING_X = 8;
		private const int MENU_PADDING_Y = 5;

		// Touch values: the high half names what SetTouchValue sets.
		private const int TOUCHVALUE_SELECT = 131072;
		private const int TOUCHVALUE_MAIN_MENU = 2359296;

		/* ---------------------------------------------------------
		 * MENUS
		 * --------------------------------------------------------- */

		/// <summary>Adds the entry MENU_STR[id]; enable 0 shows it greyed and it cannot be chosen.</summary>
		internal void AddMenu(int id, int enable)
		{
			if (menus_ == null)
			{
				menus_ = new Vector();
			}
			menus_.AddElement(new int[] { id, enable });
		}

		private int MenuCount()
		{
			return (menus_ == null) ? 0 : menus_.Size();
		}

		private int[] MenuAt(int index)
		{
			return (int[])menus_.ElementAt(index);
		}

		// The main menu keeps its row in mainMenuSelect_ (its children open beside that row).
		private int GetMenuSelect()
		{
			return (type_ == 2) ? mainMenuSelect_ : select_;
		}

		private void SetMenuSelect(int index)
		{
			if (type_ == 2)
			{
				mainMenuSelect_ = index;
			}
			else
			{
				select_ = index;
			}
		}

		/// <summary>
		/// One frame of a menu: up and down move the row (round), select returns {id, row} of an
		/// enabled row, back closes this menu. Null while nothing is chosen.
		/// </summary>
		internal int[] FrameMenu()
		{
			int count = MenuCount();
			if (count == 0)
			{
				if (apdat_.IsPushSoftLabel(3))
				{
					Pop();
				}
				return null;
			}
			int sel = GetMenuSelect();
			if (sel < 0 || count <= sel)
			{
				sel = 0;
			}
			if (canvas_.CheckKeyRepeat(Canvas.KEY_UP))
			{
				sel = (sel - 1 + count) % count;
			}
			else if (canvas_.CheckKeyRepeat(Canvas.KEY_DOWN))
			{
				sel = (sel + 1) % count;
			}
			SetMenuSelect(sel);
			if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
			{
				int[] entry = MenuAt(sel);
				if (entry[1] != 0)
				{
					return new int[] { entry[0], sel };
				}
			}
			else if (apdat_.IsPushSoftLabel(3))
			{
				Pop();
			}
			return null;
		}

		internal void DrawMenu(Graphics g, int kind)
		{
			DrawMenu(g, kind, true, false);
		}

		/// <summary>
		/// Draws the menu window (Draw has put the origin at x_, y_): kind 0 the main menu, 1 a
		/// pop-up menu. The cursor shows when cursor is set; covered is set while a child menu is
		/// open over it.
		/// </summary>
		internal void DrawMenu(Graphics g, int kind, bool cursor, bool covered)
		{
			int count = MenuCount();
			if (count == 0)
			{
				return;
			}
			int width = MENU_MAIN_WIDTH;
			if (kind != 0)
			{
				for (int i = 0; i < count; i++)
				{
					width = System.Math.Max(width, g.StringWidth(LT(MENU_STR[MenuAt(i)[0]])) + MENU_PADDING_X * 2 + 8);
				}
			}
			int height = count * MENU_ROW_HEIGHT + MENU_PADDING_Y * 2;
			int left = 0;
			int top = 0;
			apdat_.DrawBoxOrignal(g, left, top, left + width, top + height);
			int sel = GetMenuSelect();
			bool active = !covered && apdat_.IsTopForm(this);
			for (int i = 0; i < count; i++)
			{
				int[] entry = MenuAt(i);
				int rowY = top + MENU_PADDING_Y + i * MENU_ROW_HEIGHT;
				if (i == sel)
				{
					g.SetColor(AppData.COLOR_COMMAND_BG);
					g.FillRect(left + 3, rowY, width - 6, MENU_ROW_HEIGHT - 2);
					g.SetColor(AppData.COLOR_COMMAND_TEXT);
				}
				else
				{
					g.SetColor(entry[1] != 0 ? AppData.COLOR_FONT_BLACK : AppData.COLOR_FONT_GRAY);
				}
				g.DrawString(LT(MENU_STR[entry[0]]), left + MENU_PADDING_X, rowY + 3);
				if (active)
				{
					GameView.AddTouch(g, GameView.KIND_PICK_DECIDE, left, rowY, width, MENU_ROW_HEIGHT, ((kind == 0) ? TOUCHVALUE_MAIN_MENU : TOUCHVALUE_SELECT) | i);
				}
			}
			// The hand points at the chosen row, bobbing with the draw count.
			if (cursor && (active || kind == 0))
			{
				apdat_.resCom_.DrawSeb(g, left + width - 4 + draw_ % 20 / 5, top + MENU_PADDING_Y + sel * MENU_ROW_HEIGHT + 4, 5);
			}
		}

		/* ---------------------------------------------------------
		 * LISTS
		 * --------------------------------------------------------- */

		/// <summary>Up and down move select_ round a list of total rows, visible at a time.</summary>
		internal void ScrollControl(int total, int visible)
		{
			if (total <= 0)
			{
				select_ = 0;
				scrollValue_ = 0;
				return;
			}
			if (canvas_.CheckKeyRepeat(Canvas.KEY_UP))
			{
				select_ = (select_ - 1 + total) % total;
			}
			else if (canvas_.CheckKeyRepeat(Canvas.KEY_DOWN))
			{
				select_ = (select_ + 1) % total;
			}
			ScrollUpdate(total, visible);
		}

		internal void ScrollUpdate(int total, int visible)
		{
			ScrollUpdate(total, visible, select_);
		}

		/// <summary>Moves scrollValue_ so that row select is among the visible rows.</summary>
		internal void ScrollUpdate(int total, int visible, int select)
		{
			if (visible < 1)
			{
				visible = 1;
			}
			if (select < scrollValue_)
			{
				scrollValue_ = select;
			}
			else if (scrollValue_ + visible <= select)
			{
				scrollValue_ = select - visible + 1;
			}
			int max = System.Math.Max(0, total - visible);
			if (max < scrollValue_)
			{
				scrollValue_ = max;
			}
			if (scrollValue_ < 0)
			{
				scrollValue_ = 0;
			}
		}

		/// <summary>
		/// The scroll bar of a list of total rows, visible at a time, in a track at (x, y) height
		/// high: the knob stands for the rows shown from scrollValue_.
		/// </summary>
		internal void DrawScroll(Graphics g, int x, int y, int height, int total, int visible)
		{
			g.SetColor(Graphics.GetColorOfRGB(190, 190, 190));
			g.FillRect(x, y, 3, height);
			if (total <= visible || total <= 0)
			{
				g.SetColor(Graphics.GetColorOfRGB(110, 110, 110));
				g.FillRect(x, y, 3, height);
				return;
			}
			int knob = System.Math.Max(6, height * visible / total);
			int knobY = y + (height - knob) * System.Math.Min(scrollValue_, total - visible) / (total - visible);
			g.SetColor(Graphics.GetColorOfRGB(110, 110, 110));
			g.FillRect(x, knobY, 3, knob);
		}

		/* ---------------------------------------------------------
		 * COMMAND BUTTONS AND THEIR TOUCHES
		 * --------------------------------------------------------- */

		/// <summary>What a touch on a command does: kind is a GameView touch kind, value its value.</summary>
		public sealed class TouchAction
		{
			public readonly int kind_;
			public readonly int value_;

			internal TouchAction(int kind, int value)
			{
				kind_ = kind;
				value_ = value;
			}
		}

		/// <summary>A touch that sets value (the high half names it) and decides at once.</summary>
		internal TouchAction Drug(int value)
		{
			return new TouchAction(GameView.KIND_PICK_DECIDE, value);
		}

		/// <summary>As Drug(value); the flag only marks a button drawn with its own frame.</summary>
		internal TouchAction Drug(int value, int flag)
		{
			return new TouchAction(GameView.KIND_PICK_DECIDE, value);
		}

		/// <summary>A touch that only sets value; touched again it decides.</summary>
		internal TouchAction Drug_sel(int value, int flag)
		{
			return new TouchAction(GameView.KIND_PICK, value);
		}

		/// <summary>A touch that decides (as the select key) without changing anything.</summary>
		internal TouchAction Click()
		{
			return new TouchAction(GameView.KIND_DECIDE, 0);
		}

		/// <summary>Registers action over the rectangle (x, y, w, h); a null action registers nothing.</summary>
		internal void AddTouch(Graphics g, int x, int y, int w, int h, TouchAction action)
		{
			if (action == null || !apdat_.IsTopForm(this))
			{
				return;
			}
			GameView.AddTouch(g, action.kind_, x, y, w, h, action.value_);
		}

		/// <summary>A touch over the rectangle that decides, drawn as a pale fill.</summary>
		internal void AddFillTouch(Graphics g, int x, int y, int w, int h)
		{
			g.SetRenderMode(1, 64, 191);
			g.SetColor(AppData.COLOR_COMMAND_BG);
			g.FillRect(x, y, w, h);
			g.SetRenderMode();
			AddTouch(g, x, y, w, h, Click());
		}

		internal void DrawCommand(Graphics g, string text, int x, int y, bool select, bool cursor, TouchAction action)
		{
			DrawCommand(g, text, x, y, 0, select, 5, cursor, action, 1);
		}

		internal void DrawCommand(Graphics g, string text, int x, int y, int anchor, bool select, bool cursor, TouchAction action)
		{
			DrawCommand(g, text, x, y, anchor, select, 5, cursor, action, 1);
		}

		/// <summary>
		/// A command button: text at (x, y) (anchor 2 centres it), on the command colour when
		/// select is set, padded padX and padY around; cursor adds the pointing hand, and action
		/// is what touching it does.
		/// </summary>
		internal void DrawCommand(Graphics g, string text, int x, int y, int anchor, bool select, int padX, bool cursor, TouchAction action, int padY)
		{
			text = LT(text);
			int width = g.StringWidth(text);
			int height = g.GetFont().GetHeight();
			int left = ((anchor & 2) != 0) ? x - width / 2 : x;
			int boxX = left - padX;
			int boxY = y - padY;
			int boxW = width + padX * 2;
			int boxH = height + padY * 2;
			int oldColor = g.GetColor();
			if (select)
			{
				g.SetColor(AppData.COLOR_COMMAND_BG);
				g.FillRect(boxX, boxY, boxW, boxH);
				g.SetColor(AppData.COLOR_COMMAND_TEXT);
			}
			else
			{
				g.SetColor(AppData.COLOR_FONT_BLACK);
			}
			g.DrawString(text, left, y);
			if (cursor && apdat_.IsTopForm(this))
			{
				apdat_.resCom_.DrawSeb(g, boxX + boxW + 1 + draw_ % 20 / 5, y + height / 2, 5);
			}
			g.SetColor(oldColor);
			AddTouch(g, boxX, boxY, boxW, boxH, action);
		}
	}
}
