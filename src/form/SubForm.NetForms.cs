/*
 * Drives several pop-up sub-screens of the same form: the inquiry sender, the password decoder,
 * recovery-data download, the connection-error notice, the shortage prompt that can lead to the
 * gold shop, the settings screen, the market-delivery report and the net-ranking loader. Each
 * screen pairs a Pro method, which handles input and advances processStep_, with a Draw method
 * that renders from the same fields (value1_, select_, frame_, processStep_). Network work runs on
 * th_, a JThread started on this form; the Pro methods treat a null th_ as the worker having
 * finished, then read its results (sendState_, receiveData_, ranks_). Dialogs are pushed with
 * Push, and their answer is read from dialog_.result_ on a later tick, where 0 means the first
 * button.
 */
using java.lang;
using java.util;
using game;
using main;
using market;
using kairo.common.cfg;
using kairo.unity.graph;
using kairo.unity.io;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;

namespace form {

public partial class SubForm : MyFormBase, java.lang.JRunnable {

	/// <summary>
	/// Step 0 edits the name and inquiry fields and starts sending. Step 1 animates while th_ runs,
	/// then reports success or offers a retry. Step 2 closes the form.
	/// </summary>
	private bool ProUserSend() {
		if (processStep_ == 0) {
			var NAME_INPUT = 0;
			var ASK_INPUT  = 1;
			var BTN_SEND   = 2;
			var PARTS_MAX  = 3;
			
			if (canvas_.CheckKeyPulse(131072)) {
				// Adding PARTS_MAX before the modulo keeps the result non-negative, so moving back
				// from 0 gives (0 - 1 + 3) % 3 = 2, the send button.
				value1_ = (value1_ - 1 + PARTS_MAX) % PARTS_MAX;
			}
			if (canvas_.CheckKeyPulse(524288)) {
				// Moving forward from the send button wraps around: (2 + 1 + 3) % 3 = 0.
				value1_ = (value1_ + 1 + PARTS_MAX) % PARTS_MAX;
			}
			if (canvas_.CheckKeyPulse(1048576)) {
				// Both text fields open the same text-entry panel; only the title, the length
				// limit and the starting text differ.
				if (value1_ == NAME_INPUT || value1_ == ASK_INPUT) {
					SetSoftLabel();
					canvas_.UpdateSoftLabel();
					var title = string.Empty;
					var maxlen = 0;
					var initText = string.Empty;
					if (value1_ == NAME_INPUT) {
						title = "お名前";
						maxlen = 36;
						initText = sendName_;
					}
					if (value1_ == ASK_INPUT) {
						title = "お問合せ内容";
						maxlen = 160;
						initText = sendAsk_;
					}
					try {
						(new panel.MainPanel(title, initText, maxlen)).Show(canvas_, delegate(string text)
						{
							// A null text leaves the stored values unchanged. The callback reads
							// value1_ when it runs, so it writes to the field that was selected
							// when the panel opened.
							if (text != null) {
								if (value1_ == NAME_INPUT) {
									sendName_ = text.Trim();
								}
								if (value1_ == ASK_INPUT) {
									sendAsk_ = text.Trim();
									// The inquiry text is laid out again only when it changes, so
									// DrawUserSend can draw the cached 200x80 layout on every
									// frame.
									textLay_ = new TextLayout();
									textLay_.SetSize(200, 80);
									textLay_.SetLineSpace(2);
									textLay_.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
									textLay_.SetText(sendAsk_);
									textLay_.Flush();
								}
							}
						
						});
					} finally {
						formMan_.DrawAllForms();
						SetSoftlabel();
					}
					return true;
				}
				if (value1_ == BTN_SEND) {
					// An empty or null name stops the send and shows a prompt instead of starting
					// the worker.
					if (sendName_ == null || StringEx.Length(sendName_) == 0) {
						return Push(MakeDialog("名前を入力してください"));
					}
					// sendStep_ is reset before the worker starts, so the error code shown on
					// failure reflects only this attempt.
					sendStep_ = 0;
					th_ = new JThread(this);
					th_.Start();
					processStep_ = 1;
					SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[0]);
				}
			} else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
		} else if (processStep_ == 1) {
			// This branch handles the retry dialog from a failed send: answer 0 starts a new
			// worker, and any other answer closes the form.
			if (dialog_ != null) {
				var select = dialog_.result_;
				dialog_ = null;
				if (select == 0) {
					th_ = new JThread(this);
					th_.Start();
				} else {
					return Pop();
				}
			}
			if (th_ != null) {
				var animeInvl = 4;
				// frame_ cycles from 0 to 15; DrawUserSend divides it by 4 to get 0 to 3 dots.
				frame_ = (frame_ + 1) % (animeInvl * 4);
			} else {
				if (sendState_) {
					processStep_ = 2;
					return Push(MakeDialog("送信完了のメールの\n送信をお願いします"));
				} else {
					// On failure the message appends sendStep_ as an error code, and dialog_ is
					// kept so the next tick can read the retry answer.
					dialog_ = MakeDialog("送信に失敗しました\nリトライしますか" + "E=" + sendStep_, BUTTONSTR_HAI_IIE);
					return Push(dialog_);
				}
			}
		} else if (processStep_ == 2) {
			try {
				return Pop();
			} catch (System.Exception ex) {
				Log.Info(ex);
			}
		}
		return true;
	}

	/// <summary>
	/// Step 0 draws the entry window with highlights driven by value1_. Step 1 draws the progress
	/// message only while th_ is alive.
	/// </summary>
	private void DrawUserSend(Graphics g) {
		if (processStep_ == 0) {
			var w = 223;
			var h = 174;
			
			apdat_.DrawWindow(g, w, h, WINDOW_OFFSET_Y, "お問合せ", true);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			
			g.DrawString("お名前", 9, 26);
			
			apdat_.DrawBox(g, 9, 25 +  15, 204,  21);
			var NAME_INPUT = 0;
			var ASK_INPUT  = 1;
			var BTN_SEND   = 2;
			if (value1_ == NAME_INPUT) {
				g.SetColor(AppData.COLOR_COMMAND_BG);
				g.FillRect(12, 17 + 26, 198, 15);
				apdat_.resCom_.DrawSeb(g, 10, 51, 6);
			}
			g.SetColor(sendName_ == null || StringEx.Length(sendName_) == 0 ? Graphics.GetColorOfRGB(255, 0, 0) : AppData.COLOR_FONT_BLACK);
			if (sendName_ == null || StringEx.Length(sendName_) == 0) {
				g.DrawString("名前を入力してください", 17, 45);
			} else {
				g.SetClip(11, 42, 199, 17);
				g.DrawString(sendName_, 17, 45);
				g.ClearClip();
			}			
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString("お問合せ内容", 9, 25 +  40);
			
			apdat_.DrawBox(g, 9, 80, 204, 75);
			if (value1_ == ASK_INPUT) {
				g.SetColor(AppData.COLOR_COMMAND_BG);
				g.FillRect(12, 17+66, 198, 69);
				apdat_.resCom_.DrawSeb(g, 10, 92, 6);
			}
			g.SetColor(AppData.COLOR_FONT_BLACK);
			
			if (textLay_ != null) {
				textLay_.Draw(g, 15, 75 + 9);
			}
			g.SetColor(AppData.COLOR_FONT_BLACK);
			
			DrawCommand(g, "送信", w / 2, 157, 2, value1_ == BTN_SEND, value1_ == BTN_SEND, Drug(786432 | BTN_SEND));
		} else if (processStep_ == 1) {
			if (th_ != null) {
				g.SetOrigin(0, 0);
				DrawWindow(g, 210, 110, "メッセージ", 12, 9, 28, WNDFLAG_BOX);
				var animeInvl = 4;
				var msg = "データを送信しています";
				for (var i = 0; i < 4; i++) {
					// With frame_ at 9, 9 / 4 = 2 gives two dots and two spaces. Padding with
					// spaces keeps the message at a fixed length.
					if (i < frame_ / animeInvl) {
						msg += ".";
					} else {
						msg += " ";
					}
				}
				TextLayout.Draw(g, msg, 30, 105, 180, 32, Graphics.GetColorOfRGB(6, 6, 6), 6, 34);
			}
		}
	}

	private void InitPassDecode() {
	}

	/// <summary>
	/// Keeps no step state. Each confirm opens the text panel for the selected field, and only the
	/// input field writes back.
	/// </summary>
	private bool ProPassDecode() {
		var PASS_INPUT = 0;
		var PASS_COPY  = 1;
		var PARTS_MAX  = 2;
		
		// The selection moves on key repeat, unlike the pulse checks in ProUserSend, and wraps
		// over two parts.
		if (canvas_.CheckKeyRepeat(131072)) {
			value1_ = (value1_ - 1 + PARTS_MAX) % PARTS_MAX;
		}
		if (canvas_.CheckKeyRepeat(524288)) {
			value1_ = (value1_ + 1 + PARTS_MAX) % PARTS_MAX;
		}
		if (canvas_.CheckKeyPulse(1048576)) {
			SetSoftLabel();
			canvas_.UpdateSoftLabel();
			var title = string.Empty;
			var maxlen = 2048;
			var initText = string.Empty;
			if (value1_ == PASS_INPUT) {
				title = "暗号入力";
				initText = passWord_;
			}
			if (value1_ == PASS_COPY) {
				title = "解析結果";
				// A null result opens as an empty string in the panel.
				initText = passDecode_ == null ? string.Empty : passDecode_;
			}
			try {
				(new panel.MainPanel(title, initText, maxlen)).Show(canvas_, delegate(string text)
				{
					if (text != null) {
						if (value1_ == PASS_INPUT) {
							try {
								passWord_ = text;
								// Decoding happens in the callback right after input. Any
								// exception replaces the result with a failure message, so the
								// stale result is not kept.
								passDecode_ = JString.New(AppData.PassworDecode(passWord_));
							} catch (System.Exception) {
								passDecode_ = "解析に失敗しました";
							}
						}
					}
				});
			} finally {
				formMan_.DrawAllForms();
				SetSoftlabel();
			}
			return true;
		}
		if (apdat_.IsPushSoftLabel(3)) {
			return Pop();
		}
		return true;
	}

	private void DrawPassDecode(Graphics g) {
		var w = 223;
		var h = 174;
		var PASS_INPUT = 0;
		var PASS_COPY  = 1;
		
		apdat_.DrawWindow(g, w, h, WINDOW_OFFSET_Y, "解析所", true);
		g.SetColor(AppData.COLOR_FONT_BLACK);
		
		g.DrawString("暗号", 9, 26);
		
		apdat_.DrawBox(g, 9, 25 +  15, 204,  21);
		if (value1_ == PASS_INPUT) {
			g.SetColor(AppData.COLOR_COMMAND_BG);
			g.FillRect(12, 17 + 26, 198, 15);
			apdat_.resCom_.DrawSeb(g, 10, 51, 6);
		}
		// An empty password is drawn in red as a prompt text instead of the value.
		g.SetColor(passWord_ == null || StringEx.Length(passWord_) == 0 ? Graphics.GetColorOfRGB(255, 0, 0) : AppData.COLOR_FONT_BLACK);
		if (passWord_ == null || StringEx.Length(passWord_) == 0) {
			g.DrawString("暗号の入力", 17, 45);
		} else {
			g.SetClip(11, 42, 199, 17);
			g.DrawString(passWord_, 17, 45);
			g.ClearClip();
		}
		
		apdat_.DrawBox(g, 9, 80, 204, 75);
		if (value1_ == PASS_COPY) {
			g.SetColor(AppData.COLOR_COMMAND_BG);
			g.FillRect(12, 17+66, 198, 69);
			apdat_.resCom_.DrawSeb(g, 10, 92, 6);
		}
		if (passDecode_ != null) {
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(passDecode_, 15, 84);
		}
	}

	private void InitRecoveryReceive() {
	}

	/// <summary>
	/// Step 0 asks whether to query the server. Step 1 waits for the worker and checks
	/// receiveData_. Step 2 confirms and performs the overwrite.
	/// </summary>
	private bool ProRecoveryReceive() {
		if (processStep_ == 0) {
			if (dialog_ != null) {
				var select = dialog_.result_;
				dialog_ = null;
				if (select == 0) {
					th_ = new JThread(this);
					th_.Start();
					processStep_ = 1;
				} else {
					return Pop();
				}
			} else {
				// On the first tick dialog_ is null, so the question is pushed. On a later tick
				// its answer is read in the branch above.
				dialog_ = MakeDialog("復旧データがあるか\n問合せます", BUTTONSTR_HAI_IIE);
				return Push(dialog_);
			}
		} else if (processStep_ == 1) {
			if (dialog_ != null) {
				var select = dialog_.result_;
				dialog_ = null;
				if (select == 0) {
					th_ = new JThread(this);
					th_.Start();
				} else {
					return Pop();
				}
			}
			// The animation counter advances on every tick of step 1, including while a retry
			// dialog is being answered.
			var animeInvl = 4;
			frame_ = (frame_ + 1) % (animeInvl * 4);
			if (th_ == null) {
				// A null receiveData_ is treated as a communication failure and offers a retry,
				// which re-enters the retry branch above.
				if (receiveData_ == null) {
					dialog_ = MakeDialog("通信に失敗しました\nリトライしますか", BUTTONSTR_HAI_IIE);
					return Push(dialog_);
				}
				// Data is accepted only if its length is non-zero and equals scratch-pad area 0.
				// Otherwise this form is popped and a "no data" notice replaces it.
				if (receiveData_.Length == 0 || receiveData_.Length != ScratchPad.GetSPSize(0)) {
					Pop();
					return Push(MakeDialog("復旧データはありません"));
				}
				
				dialog_ = MakeDialog("復旧データを現在の\nデータに上書きします", BUTTONSTR_HAI_IIE);
				processStep_ = 2;
				return Push(dialog_);
			}
		} else if (processStep_ == 2) {
			if (dialog_ != null) {
				var select = dialog_.result_;
				dialog_ = null;
				if (select == 0) {
					try {
						ScratchPad.GetSPSize(0);
						// The received bytes overwrite area 0 from offset 0, then LoadSystem
						// reloads the system data from it.
						ScratchPad.WriteByteArray(0, 0, receiveData_);
						apdat_.LoadSystem();
					} catch (System.Exception ex) {
						Log.Info(ex);
						// On failure the form is popped before the error dialog is pushed, so the
						// dialog does not return to this screen.
						Pop();
						return Push(MakeDialog("復旧データの上書きに\n失敗しました"));
					}
					// The completion message appears only when the write and reload succeed.
					Pop();
					return Push(MakeDialog("復旧データの上書きが\n完了しました"));
				} else {
					return Pop();
				}
			}
		}
		return true;
	}

	private void DrawRecoveryReceive(Graphics g) {
		if (processStep_ == 1) {
			if (th_ != null) {
				g.SetOrigin(0, 0);
				DrawWindow(g, 210, 110, "メッセージ", 12, 9, 28, WNDFLAG_BOX);
				var animeInvl = 4;
				var msg = "サーバーに問合せています";
				for (var i = 0; i < 4; i++) {
					if (i < frame_ / animeInvl) {
						msg += ".";
					} else {
						msg += " ";
					}
				}
				TextLayout.Draw(g, msg, 30, 105, 180, 32, Graphics.GetColorOfRGB(6, 6, 6), 6, 34);
			}
		}
	}

	/// <summary>
	/// The message layout is built once here and drawn by DrawHttpConnectErr on later frames.
	/// </summary>
	private void InitHttpConnectErr() {
		var msg = "通信を許可し電波を確認して再起動してください。\n通信OFFの場合は一部の機能がご利用頂けない場合がございます。";
		textLay_ = new TextLayout();
		textLay_.SetSize(166, 124);
		textLay_.SetLineSpace(6);
		textLay_.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
		textLay_.SetText(msg);
		textLay_.Flush();
	}

	private bool ProHttpConnectErr() {
		if (canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(3)) {
			// Clearing httpConnectErrFirst_ makes later showings of this screen use the short
			// "communication failed" layout.
			httpConnectErrFirst_ = false;
			return Pop();
		}
		return true;
	}

	private void DrawHttpConnectErr(Graphics g) {
		// The first showing uses the long explanation in textLay_. Later showings center a short
		// message in a 240x240 area of the game view.
		if (httpConnectErrFirst_) {
			var WND_W = 190;
			var WND_H = 180;
			apdat_.DrawWindow(g, WND_W, WND_H, WINDOW_OFFSET_Y, "メッセージ", true);
			var BOX_FRAME = 8;
			var BOX_W = 176;
			var BOX_H = 127;
			apdat_.DrawBox(g, BOX_FRAME, 25 + 2, BOX_W, BOX_H);
			textLay_.Draw(g, 10 + BOX_FRAME, 25 + 16);
			DrawCommand(g, "了解", WND_W / 2, 160, 2, true, true, Click());
		} else {
			DrawWindow(g, 210, 110, "メッセージ", 12, 9, 28, WNDFLAG_BOX);
			var x = (view_.GetGameWidth()  - 240) / 2;
			var y = (view_.GetGameHeight() - 240) / 2;
			g.SetOrigin(x, y);
			TextLayout.Draw(g, "通信に失敗しました", 30, 105, 180, 32, Graphics.GetColorOfRGB(6, 6, 6), 6, 34);
			DrawCommand(g, "了解", 120, 155, 2, true, false, Click());
		}
	}

	/// <summary>
	/// For gold shortages, the shop offer is made only if a menu shop chip on the home map has a
	/// model of type 30. In every other case a plain message dialog is returned.
	/// </summary>
	public static SubForm CreatePointCheckDialog(Player.POINT type) {
		SubForm subform_;
		var msg = Language.LT("<0>が足りません", Player.GetPointName(type));
		if (type == Player.POINT.GOLD) {
			var appdat = AppData.GetInstance();
			Vector shops = appdat.player_.GetHomeMap().menuShop_;
			var shopOpen = false;
			for (var i = 0; i < shops.Size(); i++) {
				var chip = (MapChip) shops.ElementAt(i);
				if (chip.GetModel().CheckType(30)) {
					shopOpen = true;
					break;
				}
			}
			if (shopOpen) {
				subform_ = new SubForm(TYPE_POINT_CHECK_DIALOG);
				// The yes/no dialog is stored, not pushed. InitPointCheckDialog pushes it once the
				// form starts.
				subform_.dialog_ = MakeDialog(msg + LT("購入しますか"), BUTTONSTR_HAI_IIE);
				return subform_;
			}
		}
		subform_ = MakeDialog(msg);
		return subform_;
	}

	private void InitPointCheckDialog() {
		Push(dialog_);
	}

	private bool ProPointCheckDialog() {
		if (dialog_ != null) {
			var select = dialog_.result_;
			dialog_ = null;
			// Answer 0 pushes the gold shop before this form pops itself. Either answer ends with
			// Pop.
			if (select == 0) {
				Push(new SubForm(TYPE_GOLD_SHOP));
			}
			return Pop();
		}
		return true;
	}

	private void DrawPointCheckDialog(Graphics g) {
	}

	/// <summary>
	/// Up and down keys move select_ over the settings, wrapping. Left and right keys change the
	/// selected value and write it back through SetTouchValue.
	/// </summary>
	private bool ProConfig() {
		frame_ = (frame_ + 1) % 20;
		if (canvas_.CheckKeyRepeat(131072)) {
			select_ = (select_ - 1 + CONFIG_NAMES.Length) % CONFIG_NAMES.Length;
		}
		if (canvas_.CheckKeyRepeat(524288)) {
			select_ = (select_ + 1) % CONFIG_NAMES.Length;
		}
		var val = GetTouchValue(CONFIG_VALUES[select_], 0);
		// Reversed settings are stored with 0 and 1 swapped. The value is flipped here for editing
		// and flipped back before storing.
		if (CONFIG_VALUE_REVERSE[select_]) {
			val = (val + 1) % 2;
		}
		// Orientation is stored as -1 or an orientation value. It is mapped to 0 for -1 and 1 for
		// anything else so the wrap-around arithmetic works.
		if (select_ == CONFIG_ORIENTATION) {
			if (val == -1) {
				val = 0;
			} else {
				val = 1;
			}
		}
		var oldVal = val;
		// The speed setting can be changed only when sysSave_.ints[11] is non-zero; otherwise its
		// value stays unchanged.
		if (select_ != CONFIG_SPEED || apdat_.sysSave_.ints[11] != 0) {
			if (canvas_.CheckKeyRepeat(65536)) {
				// With a maximum of 2 and val 0, this gives (0 - 1 + 2) % 2 = 1.
				val = (val - 1 + CONFIG_VALUE_MAX[select_]) % CONFIG_VALUE_MAX[select_];
			}
			if (canvas_.CheckKeyRepeat(262144)) {
				val = (val + 1) % CONFIG_VALUE_MAX[select_];
			}
		}
		if (oldVal != val) {
			if (CONFIG_VALUE_REVERSE[select_]) {
				val = (val + 1) % 2;
			}
			if (select_ == CONFIG_ORIENTATION) {
				// Choice 0 is stored back as -1, and choice 1 as the app's current orientation.
				if (val == 0) {
					val = -1;
				} else {
					val = app_.GetOrientation();
				}
			}
			SetTouchValue(CONFIG_VALUES[select_], val);
		}
		// Settings are saved only when the form is closed. A save error is logged only when
		// Config.PRINT is set, and the form still closes.
		if (apdat_.IsPushSoftLabel(3)) {
			try {
				apdat_.SaveSystem();
			} catch (System.Exception ex) {
				if (Config.PRINT) {
					Log.Info(ex);
				}
			}
			return Pop();
		}
		return true;
	}

	/// <summary>
	/// Draws one row per setting. BGM and SE rows get a number and slider touch areas; other rows
	/// get one touch area per choice, which sets the value directly through Tv.
	/// </summary>
	private void DrawConfig(Graphics g) {
		var rect = DrawWindow(g, 210, 186, "設定", 4, 4, 39, 80, WNDFLAG_BOX);
		var x = rect[WNDRET_BOX_LEFT] + 10;
		var y = rect[WNDRET_BOX_TOP] + 10;
		var h = 24;
		var valx = x + 65;
		var valw = rect[WNDRET_BOX_RIGHT] - 15;
		var btnyoff = 6;
		for (var i = 0; i < CONFIG_NAMES.Length; i++) {
			var w = 36;
			// The highlight width depends on the row type.
			if (i == CONFIG_BGM || i == CONFIG_SE) {
				w = 54;
			} else if (i == CONFIG_ORIENTATION) {
				w = 48;
			}
			if (select_ == i) {
				g.SetColor(159, 189, 255);
				if (Jp()) {
					g.FillRect(x - 1, y - 1, w + 2, h - 10);
				} else {
					g.FillRect(x - 1, y - 1, 56, h - 10);
				}
			}
			var itemw = x + 30;
			surface.GameView.AddTouch(g, 6, - 120, y - btnyoff, 120 + itemw, h, 131072 | i);
			g.SetColor(30, 30, 30);
			g.DrawString(CONFIG_NAMES[i], x, y);
			var val = GetTouchValue(CONFIG_VALUES[i], 0);
			if (CONFIG_VALUE_REVERSE[i]) {
				val = (val + 1) % 2;
			}
			if (i == CONFIG_BGM || i == CONFIG_SE) {
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				// For volume rows the stored value is shown as a number, and the slider drag area
				// spans from valx + 25 to valw - 25.
				g.DrawString(val, valx - 12, y, 4);
				surface.GameView.AddTouch(g, 21, itemw, y - btnyoff, valx + 20 - itemw, h, 131072 | i, TouchOption.Create().ExtendValues(65552));
				surface.GameView.AddTouch(g, 20, valw - 20, y - btnyoff, 240, h, 131072 | i, TouchOption.Create().ExtendValues(65554));
				surface.GameView.AddTouch(g, 19, valx + 25, y - btnyoff, valw - valx - 50, h, CONFIG_VALUES[i], TouchOption.Drag(g.GetOriginX() + valx + 25, g.GetOriginY(), valw - valx - 50, 0, 6, 0).Flag(4).ExtendValues(131072 | i));
			} else {
				for (var j = 0; j < CONFIG_VALUE_NAMES[i].Length; j++) {
					var rc = apdat_.GetEvenlyDivisionArea(valx, valw, 2, j, 2);
					var isChecked = false;
					if (i == CONFIG_ORIENTATION) {
						// The orientation check mark follows the stored form: -1 marks the first
						// choice, and any other value marks the second.
						if (j == 0 && val == -1) {
							isChecked = true;
						}
						if (j == 1 && val != -1) {
							isChecked = true;
						}
					} else {
						if (val == j) {
							isChecked = true;
						}
					}
					if (isChecked) {
						g.SetColor(159, 189, 255);
						g.FillRect(rc[0] + (rc[1] - rc[0]) / 2 - 26 - 1, y - 1, 54, 14);
					}
					g.SetColor(30, 30, 30);
					// The first speed choice is greyed out, and below it gets no touch area, while
					// sysSave_.ints[11] is 0, matching the lock in ProConfig.
					if (i == CONFIG_SPEED && j == 0 && apdat_.sysSave_.ints[11] == 0) {
						g.SetColor(128, 128, 128);
					}
					if (i == CONFIG_ORIENTATION && j == 0 && Config.ADMOB_ENABLE) {
						g.SetColor(128, 128, 128);
					}
					g.DrawString(CONFIG_VALUE_NAMES[i][j], rc[0] + (rc[1] - rc[0]) / 2, y, 2);
					if (i == CONFIG_SPEED && j == 0 && apdat_.sysSave_.ints[11] == 0) {
						continue;
					}
					int ival;
					if (i == CONFIG_ORIENTATION) {
						if (j == 0) {
							ival = -1;
						} else {
							ival = app_.GetOrientation();
						}
					} else {
						ival = j;
						// Touch values for reversed settings are flipped here the same way
						// ProConfig flips them, so a tap stores the same value a key press would.
						if (CONFIG_VALUE_REVERSE[i]) {
							ival = (ival + 1) % 2;
						}
					}
					if (j == 0) {
						surface.GameView.AddTouch(g, 6, itemw, y - btnyoff, rc[1] + 2 - itemw, h, Tv(CONFIG_VALUES[i], ival), TouchOption.Create().ExtendValues(131072 | i));
					} else {
						surface.GameView.AddTouch(g, 6, rc[0] - 2, y - btnyoff, 240, h, Tv(CONFIG_VALUES[i], ival), TouchOption.Create().ExtendValues(131072 | i));
					}
				}
				// loopCounter_ % 20 / 5 steps from 0 to 3, nudging the two arrows outward for the
				// left and right hints.
				apdat_.resCom_.DrawSeb(g, valx - 7 - (int) (loopCounter_ % 20 / 5), y + 6, 27, 0);
				apdat_.resCom_.DrawSeb(g, valw + (int) (loopCounter_ % 20 / 5), y + 6, 27, 1);
			}
			y += h;
		}
		// The footer shows a hint for the selected setting.
		y = GetBoxFooterY(rect[WNDRET_BOX_BOTTOM]);
		if (select_ == CONFIG_QUALITY) {
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString("速度優先にすると一部の演出や", rect[WNDRET_BOX_LEFT] + 15, y, 17);
			g.DrawString("表示が削除されます", rect[WNDRET_BOX_LEFT] + 15, y + 18, 17);
		} else if (select_ == CONFIG_SPEED) {
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString("ゲームの動作速度を変更します", rect[WNDRET_BOX_LEFT] + 15, y, 17);
			g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
			g.DrawString("ｹﾞｰﾑ中盤に販売されます", rect[WNDRET_BOX_LEFT] + 15, y + 18);
		} else if (select_ == CONFIG_BGM || select_ == CONFIG_SE) {
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString("ゲーム中のボリュームを", rect[WNDRET_BOX_LEFT] + 15, y, 17);
			g.DrawString("設定します", rect[WNDRET_BOX_LEFT] + 15, y + 18, 17);
		} else if (select_ == CONFIG_ORIENTATION) {
			if (Config.ADMOB_ENABLE) {
				g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
				g.DrawString("ｹﾞｰﾑ中盤に販売されます", rect[WNDRET_BOX_LEFT] + 15, y);
			} else {
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString("本体の向きに合わせて", rect[WNDRET_BOX_LEFT] + 15, y, 17);
				g.DrawString("画面を回転するか設定します", rect[WNDRET_BOX_LEFT] + 15, y + 18, 17);
			}
		}
	}

	public static SubForm CreateRecivedMarket(MarketConvert.MarketConvertData item) {
		return new SubForm(TYPE_RECEIVED_MARKET)
		{
			marketItem_ = item,
		};
	}

	private void InitRecivedMarket() {
	}

	/// <summary>
	/// Plays a four-stage report. Step 0 runs the effect once with a sound, step 1 slides the item
	/// name in, step 2 animates with frame_ as a 0 to 4096 parameter, and step 3 waits for
	/// confirmation.
	/// </summary>
	private bool ProRecivedMarket() {
		if (processStep_ == 0) {
			if (frame_ == 0) {
				apdat_.PlaySe(17);
			}
			// frame_ returns to 0 only after a full cycle of effect 19, which ends step 0.
			frame_ = (frame_ + 1) % apdat_.GetEffectMaxFrame(19);
			if (frame_ == 0) {
				frame_ = 0;
				processStep_ = 1;
			}
		} else if (processStep_ == 1) {
			frame_++;
			// Step 1 lasts 11 ticks, since frame_ must exceed 10.
			if (10 < frame_) {
				frame_ = 0;
				processStep_ = 2;
			}
		} else if (processStep_ == 2) {
			// Adding 409 per tick goes past 4096 on the 11th tick (11 x 409 = 4499).
			frame_ += 409;
			if (4096 < frame_) {
				frame_ = 0;
				processStep_ = 3;
			}
		} else if (processStep_ == 3) {
			SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3]);
			// The modulo wraps frame_ before it can overflow during a long wait.
			frame_ = (frame_ + 1) % int.MaxValue;
			if (canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(3)) {
				Pop();
				// For ad-off items, event 198 runs once for each open gold-shop sub-form (form id
				// 5 cast to SubForm). Then event 196 runs and the setting is stored and saved.
				// This path returns without pushing the market list.
				if (MarketConvert.MarketConvertData.IsAdOfftype(marketItem_.type_)) {
					for (var i = 0; i < formMan_.GetFormsNum(); i++) {
						var form = formMan_.GetForm(i);
						if (form.GetId() == 5) {
							var subform = (SubForm) form;
							if (subform.type_ == TYPE_GOLD_SHOP) {
								apdat_.eventList_[198].ExeEvent();
							}
						}
					}
					apdat_.eventList_[196].ExeEvent();
					SetTouchValue(720896, -1);
					apdat_.SaveSystem();
					return true;
				}
				// Every other item sets player event flag 15 and opens the market list check.
				apdat_.player_.EventFlagOn(15);
				return Push(new SubForm(TYPE_CHECK_MARKET_LIST));
			}
		}
		return true;
	}

	private void DrawRecivedMarket(Graphics g) {
		var w = 214;
		var h = 117;
		apdat_.DrawWindow(g, w, h, WINDOW_OFFSET_Y, "報告", true);
		apdat_.DrawBox(g, 6, 24, 202, 85);
		apdat_.resWindowItem_.DrawSeb(g, 11, 28, 0);
		var yoff = 0;
		apdat_.resCom_.DrawSeb(g, 36, 47 + yoff, 12);
		
		if (processStep_ == 0) {
			apdat_.DrawEffect(g, 47, 52, 19, frame_);
		}
		var playerFrame = 0;
		if (processStep_ == 3) {
			// The player animation plays only in step 3, and frame_ is reduced modulo the sprite's
			// frame count.
			playerFrame = frame_ % apdat_.resBody_.seb[42].GetMaxFrame();
		}
		apdat_.player_.Draw(g, 49, 89, 42, playerFrame);
		var scroll_left = 4;
		g.SetClip(107 + scroll_left, 41, 86, 16);
		var xoff = 0;
		if (processStep_ == 1) {
			// During step 1 the name is offset by an easing from 80 to 0 over 10 frames. The clip
			// hides the part that has not yet slid in.
			xoff = Graph.Easing(80, 0, 10, frame_, 80);
		}
		g.SetColor(AppData.COLOR_FONT_BLUE);
		if (1 <= processStep_) {
			g.DrawString(marketItem_.GetName(), 133 + xoff - 16 + scroll_left, 43);
		}
		g.ClearClip();
		if (2 <= processStep_) {
			yoff = 0;
			// In step 2 the icon's vertical offset comes from the Bezier result for frame_. In
			// step 3 it rests at 0.
			if (processStep_ == 2) {
				var buf_ = new int[2];
				Graph.Bezier(0, 0, 0, -5, 0, 0, frame_, buf_);
				yoff = buf_[1];
			}
			apdat_.resCom_.DrawSeb(g, 103 + scroll_left, 51 + yoff - 4, 53, 7);
		}
		if (processStep_ == 3) {
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString("アイテムが無事に", 95 + scroll_left, 65);
			g.DrawString("届きました", 95 + scroll_left, 82);
			// frame_ / 8 % 2 blinks the confirm marker on and off every 8 ticks.
			if ((int) (frame_ / 8) % 2 == 0) {
				apdat_.resCom_.DrawSeb(g, 195, 102, 19, 3);
			}
		}
		surface.GameView.AddTouch(4);
	}

	public static SubForm CreateNetRanking(bool mode) {
		return new SubForm(TYPE_TOTAL_RANK)
		{
			rankMode_ = mode,
		};
	}

	private void InitTotalRank() {
	}

	/// <summary>
	/// Step 0 clears ranks_ and starts the worker. Step 1 animates until th_ is null, then checks
	/// the result. Step 2 scrolls through the list.
	/// </summary>
	private bool ProTotalRank() {
		if (processStep_ == 0) {
			SetSoftLabel(0, 0);
			ranks_ = null;
			processStep_ = 1;
			frame_ = 0;
			th_ = new JThread(this);
			th_.Start();
			return true;
		} else if (processStep_ == 1) {
			var ANIME = 16;
			frame_ = (frame_ + 1) % ANIME;
			if (th_ == null) {
				// A null ranks_ means the request failed, and an empty array means there is no
				// data. In both cases the form pops and a notice replaces it.
				if (ranks_ == null) {
					Pop();
					return Push(MakeDialog("通信に失敗しました"));
				}
				if (ranks_.Length <= 0) {
					Pop();
					return Push(MakeDialog("データがありません"));
				}
				
				// All forms are redrawn before the list is shown and the soft labels change.
				formMan_.DrawAllForms();
				SetSoftLabel(0, 3);
				processStep_ = 2;
				return true;
			}
		} else if (processStep_ == 2) {
			// Scrolling is bounded by the number of entries, with 10 passed as the second
			// argument.
			ScrollControl(ranks_.Length, 10);
			if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
		}
		return true;
	}
}

}
