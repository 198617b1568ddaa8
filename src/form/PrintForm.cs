/*
 * Draws an on-screen stats overlay: frame rate, free heap in KB, image counts, draw and update
 * milliseconds and a skip count. Init calls the base Init and sets mode_ to 1, while mode_ 0 hides
 * the values and leaves at most the background strip. Draw resets the pos_ cursor each frame, and
 * each DrawInfo call draws one cell there and moves the cursor on, to the right when screenHeight_
 * exceeds 240 and downward otherwise. DrawNum uses number sprites when they are loaded and plain
 * text when they are not.
 */
using kairo.unity.ui;
using java.lang;
using kairo.unity.util;
using kairo.common.cfg;
using main;

namespace form
{
	public class PrintForm : MyFormBase
	{
		private JRuntime runtime_;

		private int loop_;

		private int screenWidth_;

		private int screenHeight_;

		/// <summary>
		/// Drawing cursor shared by one frame's DrawInfo calls; Draw resets it and each call moves
		/// it on.
		/// </summary>
		private int[] pos_ = new int[2];

		private int mode_;

		/// <summary>
		/// Draw only reads these timing values; nothing in this class writes them.
		/// </summary>
		public static long drawMSec_;

		public static long updateMSec_;

		public static long skipCount_;

		public PrintForm() : base(7)
		{
		}

		public override bool Init()
		{
			base.Init();
			this.apdat_ = AppData.GetInstance();
			this.canvas_ = Canvas.GetInstance();
			this.runtime_ = JRuntime.GetRuntime();
			this.mode_ = 1;
			return true;
		}

		public override bool Update()
		{
			return true;
		}

		public override void Draw(Graphics g)
		{
			this.loop_++;
			this.pos_[0] = 2;
			this.pos_[1] = 240;
			// Above 240, the cells form a row on a 20-pixel strip at y 240, white or black in mode
			// 0. Otherwise they stack from y 24 with no strip or frames.
			bool flag = this.screenHeight_ > 240;
			if (!flag)
			{
				this.pos_[1] = 24;
			}
			int drawImageCount_ = kairo.common.cfg.Config.drawImageCount_;
			if (flag)
			{
				g.SetColor(255, 255, 255);
				if (this.mode_ == 0)
				{
					g.SetColor(0, 0, 0);
				}
				g.FillRect(0f, (float)this.pos_[1], 240f, 20f);
			}
			if (this.mode_ == 0)
			{
				return;
			}
			FormManager instance = FormManager.GetInstance();
			this.DrawInfo(g, (long)instance.GetFps(), this.pos_, 21, Graphics.GetColorOfRGB(0, 0, 0), false, "FPS");
			if (flag)
			{
				this.DrawInfo(g, this.runtime_.FreeMemory() / 1024L, this.pos_, 42, Graphics.GetColorOfRGB(0, 0, 0), false, "HEAP");
			}
			if (flag)
			{
				this.DrawInfo(g, (long)drawImageCount_, this.pos_, 28, Graphics.GetColorOfRGB(0, 0, 255), false, "icnt");
			}
			if (flag)
			{
				this.DrawInfo(g, (long)(kairo.common.cfg.Config.createImageArea_ * 100 / 57600), this.pos_, 49, Graphics.GetColorOfRGB(255, 0, 0), true, "imake");
			}
			this.DrawInfo(g, PrintForm.drawMSec_, this.pos_, 21, Graphics.GetColorOfRGB(0, 255, 255), false, "drw");
			this.DrawInfo(g, PrintForm.updateMSec_, this.pos_, 21, Graphics.GetColorOfRGB(128, 128, 128), false, "upd");
			this.DrawInfo(g, PrintForm.skipCount_, this.pos_, 21, Graphics.GetColorOfRGB(128, 128, 128), false, "upd");
		}

		public void DrawInfo(Graphics g, long value, int[] pos, int w, int color, bool percent, string text)
		{
			bool flag = this.screenHeight_ > 240;
			if (flag)
			{
				g.SetColor(color);
				g.DrawRect((float)(pos[0] - 1), (float)(pos[1] + 3), (float)(w + 2 - 1), 13f);
			}
			// For the first 40 drawn frames, or always in mode 2, the cell shows its label instead
			// of the number.
			if (this.mode_ == 2 || this.loop_ < 40)
			{
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				g.DrawString(text, (float)(pos[0] + w / 2), (float)(pos[1] + 10), 34);
			}
			else
			{
				this.DrawNum(g, value, pos[0], pos[1] + 10, w);
			}
			if (flag)
			{
				// Moves the cursor by the cell width plus 5 in the row layout, or 12 down in the
				// column layout, so the next call lands beside or below this cell.
				pos[0] += w + 5;
			}
			else
			{
				pos[1] += 12;
			}
		}

		public void DrawNum(Graphics g, long value, int x, int y, int w)
		{
			this.DrawNum(g, value, x, y, w, false);
		}

		public void DrawNum(Graphics g, long value, int x, int y, int w, bool percent)
		{
			int num = 23;
			if (percent)
			{
				// Percent values are fixed-point hundredths: 1234 splits into 12 and a zero-padded
				// 34. The fraction is drawn right-aligned, and the integer part with its separator
				// is drawn only when above 0.
				string str = JString.ValueOf(value / 100L);
				string text = StringUtil.FormatString(JString.ValueOf(value % 100L), 2, '0');
				// Falls back to plain strings when the number sprite sheet or its entry is
				// missing.
				if (this.apdat_.resCom_ == null || this.apdat_.resCom_.seb == null || this.apdat_.resCom_.seb[num] == null)
				{
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					g.DrawString(text, (float)(x + w), (float)y, 36);
					if (value / 100L > 0L)
					{
						g.DrawString(str + ".", (float)(x + w - StringEx.Length(text) * 6), (float)y, 36);
					}
				}
				else
				{
					this.apdat_.DrawNumImage(g, num, text, x + w - 1, y, 0, 36);
					if (value / 100L > 0L)
					{
						this.apdat_.DrawNumImage(g, num, str, x + w - 1 - StringEx.Length(text) * this.apdat_.resCom_.seb[num].GetSprite(0, 0)[4] - 6, y, 0, 36);
						g.SetColor(Graphics.GetColorOfRGB(64, 46, 64));
						g.FillRect((float)(x + w - 1 - StringEx.Length(text) * this.apdat_.resCom_.seb[num].GetSprite(0, 0)[4] - 4), (float)(y + 3), 2f, 2f);
					}
				}
			}
			else
			{
				if (this.apdat_.resCom_ == null || this.apdat_.resCom_.seb == null || this.apdat_.resCom_.seb[num] == null)
				{
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					g.DrawString(JString.ValueOf(value), (float)(x + w), (float)y, 36);
				}
				else
				{
					this.apdat_.DrawNumImage(g, num, value, x + w - 1, y, 0, 36);
				}
			}
		}

		public override bool Resume()
		{
			return true;
		}

		public override bool Finish()
		{
			return true;
		}

		public override bool CheckMainWindow()
		{
			return false;
		}
	}
}
