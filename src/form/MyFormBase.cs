/*
 * Shared base for the game's forms. Init caches the app, data, canvas, form manager, view and pad
 * singletons that the other members read. Update and Draw tick counters that drive the arrow
 * animations. Helpers group numbers with commas, choose currency text from the language and a
 * saved setting, wrap translation, and push message dialogs whose result comes back through Pop. A
 * touch value packs a setting type in its high 16 bits and a value in its low 16, and
 * Get/SetTouchValue map each type to a save slot; DrawWindow draws a framed window and returns its
 * layout in one reused array indexed by the WNDRET constants.
 */
using System;

using kairo.unity.ui;
using java.lang;
using kairo.unity.form;
using main;
using kairo.unity.surface;
using kairo.unity.util;
using surface;

namespace form
{
	public class MyFormBase : FormBase
	{
		/// <summary>
		/// Subtracted from the window height when DrawWindow computes WNDRET_BOTTOM.
		/// </summary>
		internal static readonly int TITLE_HEIGHT = 16;

		/// <summary>
		/// The WNDFLAG values are bits combined in DrawWindow's flag: 1 and 2 draw the left and
		/// right page arrows, and 4 draws the inner box, so 5 gives a left arrow and a box.
		/// </summary>
		internal static readonly int WNDFLAG_LEFT_ARW = 1;

		internal static readonly int WNDFLAG_RIGHT_ARW = 2;

		internal static readonly int WNDFLAG_BOX = 4;

		/// <summary>
		/// The WNDRET values are indices into the array DrawWindow returns. Together with
		/// WNDRET_TOP they cover 0 through 11, and WNDRET_BOX_END (12) is the array length.
		/// </summary>
		internal static readonly int WNDRET_RIGHT = 1;

		internal static readonly int WNDRET_BOTTOM = 2;

		internal static readonly int WNDRET_LEFT = 3;

		internal static readonly int WNDRET_WIDTH = 4;

		internal static readonly int WNDRET_HEIGHT = 5;

		internal static readonly int WNDRET_BOX_TOP = 6;

		internal static readonly int WNDRET_BOX_RIGHT = 7;

		internal static readonly int WNDRET_BOX_BOTTOM = 8;

		internal static readonly int WNDRET_BOX_LEFT = 9;

		internal static readonly int WNDRET_BOX_WIDTH = 10;

		internal static readonly int WNDRET_BOX_HEIGHT = 11;

		internal static readonly int WNDRET_BOX_END = 12;

		internal IApplication app_;

		internal AppData apdat_;

		internal Canvas canvas_;

		internal FormManager formMan_;

		internal GameView view_;

		internal GamePad pad_;

		/// <summary>
		/// update_ and draw_ count Update and Draw calls; draw_ sets the bobbing phase of the
		/// arrows in DrawWindow and in the AddTouch helpers.
		/// </summary>
		internal int update_;

		internal int draw_;

		/// <summary>
		/// Holds the last dialog pushed by a Push overload that takes commands; Push(string) leaves
		/// it unchanged.
		/// </summary>
		internal SubForm dialog_;

		/// <summary>
		/// Init sets this to -1, and Pop sets it to its argument just before popping.
		/// </summary>
		public int result_;

		internal int arwFrame_;

		/// <summary>
		/// Has no initializer, so it is 0 and names the first slot of the DrawWindow result.
		/// </summary>
		internal static readonly int WNDRET_TOP;
        /// <summary>
        /// DrawWindow allocates this on first use and overwrites it on every call, so callers
        /// always get the same array back and must read it before drawing another window.
        /// </summary>
        private int[] drawWindow_tmp;

		internal MyFormBase(int id) : base(id)
		{
		}

		/// <summary>
		/// This form as a SubForm (null for other forms). Being named as its type, it lets
		/// SubForm.ChipInfoOpenRoad's "SubForm.apdat_" read this form's apdat_ while "SubForm.X" still names
		/// the statics of SubForm.
		/// </summary>
		internal SubForm SubForm
		{
			get { return this as SubForm; }
		}

		/// <summary>
		/// Must run before the other members, because they read these cached singletons; result_
		/// starts at -1 so no choice appears made before Pop.
		/// </summary>
		public override bool Init()
		{
			this.app_ = IApplication.GetCurrentApp();
			this.apdat_ = AppData.GetInstance();
			this.canvas_ = Canvas.GetInstance();
			this.formMan_ = FormManager.GetInstance();
			this.view_ = SurfaceManager.view_;
			this.pad_ = SurfaceManager.gpad_;
			this.result_ = -1;
			this.canvas_.DecideKeyState();
			TouchEffectManager.GetInstance().RemoveSurface(this.view_);
			return true;
		}

		public override bool Update()
		{
			// Taking the remainder by int.MaxValue wraps the counter to 0 instead of overflowing:
			// from int.MaxValue - 1 the next value is 0.
			this.update_ = (this.update_ + 1) % int.MaxValue;
			return true;
		}

		public override void Draw(Graphics g)
		{
			this.draw_ = (this.draw_ + 1) % int.MaxValue;
		}

		public override bool Resume()
		{
			return true;
		}

		public override bool Finish()
		{
			TouchEffectManager.GetInstance().RemoveSurface(this.view_);
			return true;
		}

		/// <summary>
		/// Converts the magnitude to digits. When cs is true it walks them from the last digit
		/// back, putting a comma before every third digit, and the minus sign is added only
		/// afterward so it never gets a comma: -1234567 gives -1,234,567 with cs and -1234567
		/// without.
		/// </summary>
		public static string Unit(long value, bool cs)
		{
			bool flag = value < (long)0;
			string text = JString.ValueOf(JMath.Abs(value));
			if (cs)
			{
				string str = text;
				text = string.Empty;
				int num = 0;
				int num2 = StringEx.Length(str) - 1;
				while (num2 >= 0)
				{
					// num counts the digits already placed, so commas go only between groups and
					// never ahead of the first digit.
					if (num > 0 && num % 3 == 0)
					{
						text = ',' + text;
					}
					text = StringEx.CharAt(str, num2) + text;
					num2--;
					num++;
				}
			}
			if (flag)
			{
				text = "-" + text;
			}
			return text;
		}

		internal static string Comma(long value)
		{
			return MyFormBase.Unit(value, true);
		}

		internal string Format(string str, int len)
		{
			return StringUtil.FormatString(str, len);
		}

		internal string Format(string str, int len, char padding)
		{
			return StringUtil.FormatString(str, len, padding);
		}

		internal string Format(int v, int len)
		{
			return StringUtil.FormatString(JString.ValueOf(v), len);
		}

		internal string Format(int v, int len, char padding)
		{
			return StringUtil.FormatString(JString.ValueOf(v), len, padding);
		}

		internal string Format(long v, int len)
		{
			return StringUtil.FormatString(JString.ValueOf(v), len);
		}

		internal string Format(long v, int len, char padding)
		{
			return StringUtil.FormatString(JString.ValueOf(v), len, padding);
		}

		public static string Replace(string text, string arg)
		{
			return StringUtil.Replace(text, arg);
		}

		public string Replace(string text, string oldStr, string newStr)
		{
			return StringUtil.Replace(text, oldStr, newStr);
		}

		internal bool Active()
		{
			FormManager instance = FormManager.GetInstance();
			// True only when this form is the top form and the app has focus.
			return this == instance.GetTopForm() && this.app_.Focus();
		}

		internal bool Push(string text)
		{
			// Pushes a plain message dialog without storing it in dialog_.
			return base.Push(SubForm.MakeDialog(text));
		}

		internal bool Push(string text, string cmds)
		{
			this.dialog_ = SubForm.MakeDialog(text, cmds);
			return base.Push(this.dialog_);
		}

		internal bool Push(string text, string cmds, int defaultSelect)
		{
			this.dialog_ = SubForm.MakeDialog(text, cmds, defaultSelect);
			return base.Push(this.dialog_);
		}

		internal bool Pop(int result)
		{
			// Stores the result before popping, so the form beneath can read result_ once it is on
			// top again.
			this.result_ = result;
			return base.Pop();
		}

		internal bool Check(int flag, int bit)
		{
			// True when any bit of bit is set in flag: Check(5, 4) is true and Check(5, 2) is
			// false.
			return (flag & bit) != 0;
		}

		public void SetSoftLabel(int left, int right)
		{
			// Both arguments index AppData.softLabels_; the right label also goes to the pad's
			// visibility update.
			this.pad_.UpdateSoftLabelBonasVisible(AppData.softLabels_[right]);
			base.SetSoftLabel(AppData.softLabels_[left], AppData.softLabels_[right], null, null);
		}

		internal static bool Jp()
		{
			return Language.Japanese();
		}

		internal static bool En()
		{
			return Language.English();
		}

		public override int GetTouchValue(int type, int index)
		{
			// Masking with -65536 clears the low 16 bits that Tv packs in and keeps only the type:
			// Tv(393216, 1) = 393217 masks back to 393216.
			type &= -65536;
			switch (type)
			{
			case 65536:
				return 0;
			case 393216:
				return this.apdat_.save_.ints[6];
			case 458752:
				return this.apdat_.save_.ints[7];
			case 524288:
				return this.apdat_.sysSave_.ints[3];
			case 589824:
				return this.apdat_.sysSave_.ints[4];
			case 655360:
				return this.apdat_.sysSave_.ints[21];
			case 720896:
				return this.apdat_.sysSave_.ints[20];
			// An unknown type throws only when Config.PRINT is set; otherwise it reads as 0.
			default:
				if (kairo.common.cfg.Config.PRINT)
				{
					throw new ArgumentException("getTouchValue() : not found value type (" + type + ")");
				}
				break;
			}
			return 0;
		}

		public override void SetTouchValue(int type, int value)
		{
			SoundPlayer instance = SoundPlayer.GetInstance();
			type &= -65536;
			switch (type)
			{
			case 65536:
				// Type 65536 turns value into a key bit, so value 3 clicks key mask 8.
				this.canvas_.KeyClick(1 << value);
				return;
			case 393216:
				// Besides storing the value, 1 turns linear filtering on and any other value turns
				// it off. The game offscreen is then reset and all forms redrawn.
				this.apdat_.save_.ints[6] = value;
				this.canvas_.SetLinearFilterEnable(value == 1);
				this.apdat_.frmGame_.ResetOffscreen();
				this.formMan_.DrawAllForms();
				return;
			case 458752:
				this.apdat_.save_.ints[7] = value;
				return;
			case 524288:
				// Returns early when the value is unchanged, so the volume and mute calls run only
				// on a real change. The setting is scaled by 51, so 5 sets volume 255, and 0 also
				// mutes channel 0.
				if (this.apdat_.sysSave_.ints[3] == value)
				{
					return;
				}
				this.apdat_.sysSave_.ints[3] = value;
				instance.SetVolume(0, this.apdat_.sysSave_.ints[3] * 51);
				instance.SetMute(0, this.apdat_.sysSave_.ints[3] == 0);
				instance.ReflectVolumeAndMute();
				return;
			case 589824:
				if (this.apdat_.sysSave_.ints[4] == value)
				{
					return;
				}
				this.apdat_.sysSave_.ints[4] = value;
				instance.SetVolume(1, this.apdat_.sysSave_.ints[4] * 51);
				instance.SetMute(1, this.apdat_.sysSave_.ints[4] == 0);
				instance.ReflectVolumeAndMute();
				// Unlike the channel 0 case, this one then plays a sound from resSound_ at the new
				// level.
				instance.Play(this.apdat_.resSound_.sound[8]);
				return;
			case 655360:
				this.apdat_.sysSave_.ints[21] = value;
				this.formMan_.DrawAllForms();
				return;
			case 720896:
				// When Config.ADMOB_ENABLE is set, this setting is ignored entirely.
				if (kairo.common.cfg.Config.ADMOB_ENABLE)
				{
					return;
				}
				this.apdat_.sysSave_.ints[20] = value;
				this.apdat_.sysSave_.ints[26] = value;
				// The value goes to both slots 20 and 26. A value of -1 passes -1 to
				// SetOrientation, and any other value reapplies the app's current orientation; the
				// offscreen and forms are then redrawn, and rotation is rechecked when a surface
				// manager exists.
				if (value == -1)
				{
					this.app_.SetOrientation(-1);
				}
				else
				{
					this.app_.SetOrientation(this.app_.GetOrientation());
				}
				this.apdat_.frmGame_.ResetOffscreen();
				this.formMan_.DrawAllForms();
				if (this.canvas_.GetSurfaceManager() != null)
				{
					this.canvas_.GetSurfaceManager().CheckScreenRotation(true);
				}
				return;
			default:
				if (kairo.common.cfg.Config.PRINT)
				{
					throw new ArgumentException("setTouchValue() : not found value type (" + type + ")");
				}
				return;
			}
		}

		public virtual bool OnTouchEvent(TouchEvent e)
		{
			return true;
		}

		public int Tv(int type, int value)
		{
			// Packs value into the low 16 bits of a type code. The short cast keeps negatives
			// within 16 bits, so Tv(720896, -1) is 720896 | 65535.
			return type | ((short)value & 65535);
		}
		
		internal int[] DrawWindow(Graphics g, int width, int height, string title, int sideSpace, int topSpace, int bottomSpace, int flag)
		{
			// These overloads fill in defaults: barArwSpace -1, page 0 and pageMax -1, which add
			// no page text and force no arrows.
			return this.DrawWindow(g, width, height, title, sideSpace, topSpace, bottomSpace, -1, flag, 0, -1);
		}

		internal int[] DrawWindow(Graphics g, int width, int height, string title, int sideSpace, int topSpace, int bottomSpace, int flag, int page, int pageMax)
		{
			return this.DrawWindow(g, width, height, title, sideSpace, topSpace, bottomSpace, -1, flag, page, pageMax);
		}

		internal int[] DrawWindow(Graphics g, int width, int height, string title, int sideSpace, int topSpace, int bottomSpace, int barArwSpace, int flag)
		{
			return this.DrawWindow(g, width, height, title, sideSpace, topSpace, bottomSpace, barArwSpace, flag, 0, -1);
		}

		internal int[] DrawWindow(Graphics g, int width, int height, string title, int sideSpace, int topSpace, int bottomSpace, int barArwSpace, int flag, int page, int pageMax)
		{
			if(this.drawWindow_tmp == null)
			{
				this.drawWindow_tmp = new int[MyFormBase.WNDRET_BOX_END];
			}
			// With pages, the title is translated and gets a 1-based counter, so page 0 of 3
			// appends " 1/3".
			if (pageMax >= 1)
			{
				title = Language.LT(title, string.Empty);
				title = title + " " + (page + 1) + "/" + pageMax;
				if (!MyFormBase.Jp())
				{
					barArwSpace += 10;
				}
			}
			// More than one page always adds both arrows, whatever flag held.
			if (pageMax > 1)
			{
				flag |= MyFormBase.WNDFLAG_LEFT_ARW | MyFormBase.WNDFLAG_RIGHT_ARW;
			}
			this.apdat_.DrawWindow(g, width + 2, height, 0, title, true);
			// Arrows are drawn only while this form is on top. draw_ % 20 / 5 steps from 0 to 3,
			// one step every five frames, pushing each arrow outward by up to 3 pixels.
			if (this.apdat_.IsTopForm(this))
			{
				if (kairo.unity.util.BitUtil.Check(flag, MyFormBase.WNDFLAG_LEFT_ARW))
				{
					this.apdat_.resCom_.seb[27].DrawFrame(g, (float)(120 - width / 2 + 15 - this.draw_ % 20 / 5), (float)(12 + (SubForm.SCREEN_HEIGHT - height) / 2), this.apdat_.resCom_.img, 0, -1);
				}
				if (kairo.unity.util.BitUtil.Check(flag, MyFormBase.WNDFLAG_RIGHT_ARW))
				{
					this.apdat_.resCom_.seb[27].DrawFrame(g, (float)(120 + width / 2 - 15 + this.draw_ % 20 / 5 - 5), (float)(12 + (SubForm.SCREEN_HEIGHT - height) / 2), this.apdat_.resCom_.img, 1, -1);
				}
			}
			// With width 200, height 100, sideSpace 8, topSpace 4 and bottomSpace 4 the layout is:
			// top 18, left 0, right 200, bottom 102, width 201, height 85, box 8..192 across and
			// 22..98 down, box width 185 and box height 77. Widths and heights count both edges,
			// hence the + 1.
			this.drawWindow_tmp[MyFormBase.WNDRET_TOP] = 18;
			this.drawWindow_tmp[MyFormBase.WNDRET_LEFT] = 0;
			this.drawWindow_tmp[MyFormBase.WNDRET_RIGHT] = this.drawWindow_tmp[MyFormBase.WNDRET_LEFT] + width;
			this.drawWindow_tmp[MyFormBase.WNDRET_BOTTOM] = this.drawWindow_tmp[MyFormBase.WNDRET_TOP] + height - MyFormBase.TITLE_HEIGHT;
			this.drawWindow_tmp[MyFormBase.WNDRET_WIDTH] = this.drawWindow_tmp[MyFormBase.WNDRET_RIGHT] - this.drawWindow_tmp[MyFormBase.WNDRET_LEFT] + 1;
			this.drawWindow_tmp[MyFormBase.WNDRET_HEIGHT] = this.drawWindow_tmp[MyFormBase.WNDRET_BOTTOM] - this.drawWindow_tmp[MyFormBase.WNDRET_TOP] + 1;
			this.drawWindow_tmp[MyFormBase.WNDRET_BOX_LEFT] = this.drawWindow_tmp[MyFormBase.WNDRET_LEFT] + sideSpace;
			this.drawWindow_tmp[MyFormBase.WNDRET_BOX_RIGHT] = this.drawWindow_tmp[MyFormBase.WNDRET_RIGHT] - sideSpace;
			this.drawWindow_tmp[MyFormBase.WNDRET_BOX_TOP] = this.drawWindow_tmp[MyFormBase.WNDRET_TOP] + topSpace;
			this.drawWindow_tmp[MyFormBase.WNDRET_BOX_BOTTOM] = this.drawWindow_tmp[MyFormBase.WNDRET_BOTTOM] - bottomSpace;
			this.drawWindow_tmp[MyFormBase.WNDRET_BOX_WIDTH] = this.drawWindow_tmp[MyFormBase.WNDRET_BOX_RIGHT] - this.drawWindow_tmp[MyFormBase.WNDRET_BOX_LEFT] + 1;
			this.drawWindow_tmp[MyFormBase.WNDRET_BOX_HEIGHT] = this.drawWindow_tmp[MyFormBase.WNDRET_BOX_BOTTOM] - this.drawWindow_tmp[MyFormBase.WNDRET_BOX_TOP] + 1;
			// The box is drawn only with WNDFLAG_BOX, but its coordinates are returned either way.
			if (kairo.unity.util.BitUtil.Check(flag, MyFormBase.WNDFLAG_BOX))
			{
				this.apdat_.DrawBoxOrignal(g, this.drawWindow_tmp[MyFormBase.WNDRET_BOX_LEFT], this.drawWindow_tmp[MyFormBase.WNDRET_BOX_TOP], this.drawWindow_tmp[MyFormBase.WNDRET_BOX_RIGHT], this.drawWindow_tmp[MyFormBase.WNDRET_BOX_BOTTOM]);
			}
			return this.drawWindow_tmp;
		}

		/// <summary>
		/// This variant returns nothing and adds the page suffix only when pageMax exceeds 1. Its
		/// two touch arrows, added while this form is on top, switch between two positions every 20
		/// frames through draw_ / 20 % 2.
		/// </summary>
		internal void DrawWindow(Graphics g, int width, int height, int top, string title, int page, int pageMax, bool origin)
		{
			if (1 < pageMax)
			{
				title = Language.LT(title, string.Empty);
				title = title + " " + (page + 1) + "/" + pageMax;
			}
			this.apdat_.DrawWindow(g, width, height, top, title, origin);
			if (this.apdat_.IsTopForm(this))
			{
				GameView.AddTouch(g, 1, 10 + this.draw_ / 20 % 2, 10, this.apdat_.resCom_.seb[27], 0, 16);
				GameView.AddTouch(g, 1, width - 10 - this.draw_ / 20 % 2, 13, this.apdat_.resCom_.seb[27], 1, 18);
			}
		}

		public static int GetBoxHeaderY(int boxTop)
		{
			// Fixed offsets from a box edge: a header sits 16 above the box top and a footer 4
			// below its bottom.
			return boxTop - 16;
		}

		public static int GetBoxFooterY(int boxBottom)
		{
			return boxBottom + 4;
		}

		public static string LT(string text)
		{
			return Language.TranslateText(text, true);
		}

		/// <summary>
		/// Translates first, then substitutes arg through StringUtil.Replace.
		/// </summary>
		public static string LT(string text, string arg)
		{
			text = Language.TranslateText(text, true);
			return StringUtil.Replace(text, arg);
		}

		public static string LT(string text, long arg)
		{
			text = Language.TranslateText(text, true);
			return StringUtil.Replace(text, JString.ValueOf(arg));
		}

		public TextFormat LF(string format)
		{
			return TextFormat.Create(format);
		}

		/// <summary>
		/// The YEN overloads all forward to YEN(string, long, bool), with the unit defaulting to 円
		/// and comma grouping to true.
		/// </summary>
		public static string YEN(string text, long value)
		{
			return MyFormBase.YEN(text, value, true);
		}

		public static string YEN(long value, string text)
		{
			return MyFormBase.YEN(text, value, true);
		}

		public static string YEN(long value)
		{
			return MyFormBase.YEN("円", value, true);
		}

		public static string YEN(long value, bool comma)
		{
			return MyFormBase.YEN("円", value, comma);
		}

		public static string YEN(long value, string text, bool comma)
		{
			return MyFormBase.YEN(text, value, comma);
		}

		public static string YEN(string text, long value, bool comma)
		{
			// Slot 21 of the system save is the setting that SetTouchValue type 655360 writes; a
			// value of 1 selects dollar output.
			bool flag = AppData.GetInstance().sysSave_.ints[21] == 1;
			if (text.Equals("万円") || text.Equals("万"))
			{
				// For 万 units under the dollar setting the value is split into tenths, so 12345
				// gives $1,234.5k. Outside Japanese it becomes thousands of yen, 12 giving ¥120k,
				// and Japanese falls through to the plain number plus text.
				if (flag)
				{
					return "$" + (comma ? MyFormBase.Comma(value / 10L) : (string.Empty + value / 10L)) + "." + value % 10L + "k";
				}
				if (!MyFormBase.Jp())
				{
					return "¥" + (comma ? MyFormBase.Comma(value * 10L) : (string.Empty + value * 10L)) + "k";
				}
			}
			else
			{
				if (text.Equals("円"))
				{
					// For 円 the dollar setting divides by 100, so 12345 gives $123. Other
					// languages get a ¥ prefix, and Japanese falls through to 12,345円.
					if (flag)
					{
						return "$" + (comma ? MyFormBase.Comma(value / 100L) : (string.Empty + value / 100L));
					}
					if (!MyFormBase.Jp())
					{
						return "¥" + (comma ? MyFormBase.Comma(value) : (string.Empty + value));
					}
				}
				else
				if (text.Equals("\\"))
				{
					if (flag)
					{
						return "$" + (comma ? MyFormBase.Comma(value / 100L) : (string.Empty + value / 100L));
					}
					if (!MyFormBase.Jp())
					{
						return "¥" + (comma ? MyFormBase.Comma(value) : (string.Empty + value));
					}
					// Only the backslash unit returns a prefixed form in Japanese too, for example
					// \12,345.
					return "\\" + (comma ? MyFormBase.Comma(value) : (string.Empty + value));
				}
			}
			// Any other unit keeps its text as a suffix, with the number divided by 100 under the
			// dollar setting.
			if (flag)
			{
				return (comma ? MyFormBase.Comma(value / 100L) : (string.Empty + value / 100L)) + text;
			}
			return (comma ? MyFormBase.Comma(value) : (string.Empty + value)) + text;
		}

		public static string UNI(string text, long value)
		{
			return MyFormBase.UNI(text, value, true);
		}

		/// <summary>
		/// Japanese keeps the unit as a suffix. Other languages turn a 万 unit into thousands, 12
		/// giving 120k, and drop any other unit to leave the bare number.
		/// </summary>
		public static string UNI(string text, long value, bool comma)
		{
			if (MyFormBase.Jp())
			{
				return ((comma ? MyFormBase.Comma(value) : (string.Empty + value))) + text;
			}
			if (text.Contains("万"))
			{
				return (comma ? MyFormBase.Comma(value * 10L) : (string.Empty + value * 10L)) + "k";
			}
			return (comma ? MyFormBase.Comma(value) : (string.Empty + value));
		}

		public void AddTouchLR(Graphics g, int x, int y, int w)
		{
			// Adds left and right touch arrows w pixels apart at y + 10, bobbing outward by up to
			// 3 pixels with draw_. The Press variant differs only in its first argument, and the
			// UD pair does the same for up and down arrows.
			GameView.AddTouch(g, 18, x - this.draw_ % 20 / 5, y + 10, this.apdat_.resCom_.seb[27], 0, 16);
			GameView.AddTouch(g, 18, x + this.draw_ % 20 / 5 + w - 2, y + 10, this.apdat_.resCom_.seb[27], 1, 18);
		}

		public void AddTouchLRPress(Graphics g, int x, int y, int w)
		{
			GameView.AddTouch(g, 29, x - this.draw_ % 20 / 5, y + 10, this.apdat_.resCom_.seb[27], 0, 16);
			GameView.AddTouch(g, 29, x + this.draw_ % 20 / 5 + w - 2, y + 10, this.apdat_.resCom_.seb[27], 1, 18);
		}

		public void AddTouchUD(Graphics g, int x, int y, int h)
		{
			GameView.AddTouch(g, 23, x + 2, y - this.draw_ % 20 / 5, this.apdat_.resCom_.seb[27], 2, 17);
			GameView.AddTouch(g, 23, x + 2, y + this.draw_ % 20 / 5 + h, this.apdat_.resCom_.seb[27], 3, 19);
		}

		public void AddTouchUDPress(Graphics g, int x, int y, int h)
		{
			GameView.AddTouch(g, 30, x + 2, y - this.draw_ % 20 / 5, this.apdat_.resCom_.seb[27], 2, 17);
			GameView.AddTouch(g, 30, x + 2, y + this.draw_ % 20 / 5 + h, this.apdat_.resCom_.seb[27], 3, 19);
		}
	}
}
