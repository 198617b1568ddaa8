/*
 * Drives the battle menus as a small state machine, one mode per instance: the main command menu,
 * item selection, per-fighter command input, item effect playback, party swapping, the victory and
 * experience screen, and skill selection. The type_ chosen at construction routes Init, Updata and
 * Draw to the matching Init, Pro and Draw method, and processStep_ holds the sub-state inside that
 * mode. A mode opens another by building a child command, handing it to form_.PushBattleCommand
 * and keeping it in command_, then reads the child's public result_, item_ and target_ once it has
 * returned through PopBattleCommand. The static apdat_ and canvas_ are shared by every instance,
 * and errFunc_ and errLine_ are breadcrumbs each method updates so ToString can report where
 * processing was.
 */
using System;
using java.lang;
using kairo.unity.ui;
using java.util;

namespace game
{
	/// <summary>
	/// One battle menu step. Its state lives in public fields (result_, target_, item_, focusX_,
	/// focusY_, inputChar_ and so on) because parent commands and the touch handler read and write
	/// them directly.
	/// </summary>
	public class BattleCommand
	{
		/// <summary>
		/// Sets up only the view. The fields the Init, Pro and Draw methods rely on (form_, force_,
		/// playerAllForce_, apdat_, canvas_) are filled in by the typed constructor.
		/// </summary>
		public BattleCommand ()
		{
			this.view_ = surface.GameView.GetInstance();
		}
		
		/// <summary>
		/// Binds the command to the active battle form and caches its fighter lists, so every mode
		/// method can use form_, force_ and playerAllForce_ without looking them up again.
		/// </summary>
		public BattleCommand (int type)
		{
			this.view_ = surface.GameView.GetInstance();
			this.type_ = type;
			// apdat_ and canvas_ are static, so the first typed construction fills them and later
			// instances reuse the same objects.
			if (BattleCommand.apdat_ == null) {
				BattleCommand.apdat_ = main.AppData.GetInstance ();
			}
			if (object.ReferenceEquals(BattleCommand.canvas_, null)) {
				BattleCommand.canvas_ = Canvas.GetInstance ();
			}
			if (object.ReferenceEquals(this.form_, null)) {
				// The player's own battle form is used when it is set; otherwise the one held by
				// AppData is used.
				this.form_ = ((!object.ReferenceEquals(BattleCommand.apdat_.player_.frmBattle_, null)) ? BattleCommand.apdat_.player_.frmBattle_ : BattleCommand.apdat_.frmBattle_);
			}
			// Throughout this class force_[0] is the player's side, whose fighters get
			// inputFocusChar_ and party placement, and force_[1] is the opposing side that
			// attacks, captures and enemy-target items aim at.
			this.force_ = this.form_.force_;
			this.playerAllForce_ = this.form_.playerAllForce_;
			this.procMode_ = 0;
		}

		/// <summary>
		/// Reports the last errFunc_ and errLine_ breadcrumbs. Each method sets errFunc_ to its own
		/// number on entry and moves errLine_ forward as it passes checkpoints, so the string shows
		/// the last checkpoint reached.
		/// </summary>
		public override string ToString()
		{
			return string.Concat(new object[]{
				"BattleCommand:",
				this.errFunc_,
				",",
				this.errLine_,
				"\n"});
		}
		
		/// <summary>
		/// Records a highlighted fighter as a {side, index} pair in focusPoint_, where side 0 means
		/// force_[0] and 1 means force_[1]. The targeting steps call this on every frame, and only
		/// Finish removes the entries.
		/// </summary>
		private void AddFocus (int type, int index)
		{
			this.focusPoint_.AddElement (new int[] {
				type,
				index
			});
		}
		
		/// <summary>
		/// Runs the setup for the mode in type_. Types 0 and 1 are tested by separate ifs, but
		/// since type_ holds one value at most one setup runs; a type_ outside 0 to 6 runs none.
		/// </summary>
		public void Init ()
		{
			if (this.type_ == 0) {
				this.InitMainCommand ();
			}
			if (this.type_ == 1) {
				this.InitSelectItem ();
			} else if (this.type_ == 2) {
				this.InitInput ();
			} else if (this.type_ == 3) {
				this.InitItemEffect ();
			} else if (this.type_ == 4) {
				this.InitChangeChar ();
			} else if (this.type_ == 5) {
				this.InitWin ();
			} else if (this.type_ == 6) {
				this.InitSkill ();
			}
		}
		
		/// <summary>
		/// Runs one frame of the current mode and passes on its return value, which is often the
		/// result of form_.PushBattleCommand or PopBattleCommand. An unknown type_ just returns
		/// true.
		/// </summary>
		public bool Updata ()
		{
			if (this.type_ == 0) {
				return this.ProMainCommand ();
			}
			if (this.type_ == 1) {
				return this.ProSelectItem ();
			}
			if (this.type_ == 2) {
				return this.ProInput ();
			}
			if (this.type_ == 3) {
				return this.ProItemEffect ();
			}
			if (this.type_ == 4) {
				return this.ProChangeChar ();
			}
			if (this.type_ == 5) {
				return this.ProWin ();
			}
			if (this.type_ == 6) {
				return this.ProSkill ();
			}
			return true;
		}
		
		/// <summary>
		/// The origin is saved before drawing and put back in the finally block because
		/// DrawBottomList and DrawWin move it; without the restore, later drawing on the same
		/// Graphics would be shifted even when a sub-drawer throws.
		/// </summary>
		public void Draw (Graphics g, int ofx, int ofy)
		{
			int originX = g.GetOriginX ();
			int originY = g.GetOriginY ();
			// Counts frames for the wobbling arrows in AddTouchLR. The modulo keeps it from
			// overflowing: at 2147483646 the sum is 2147483647, which wraps to 0.
			this.draw_ = (this.draw_ + 1) % 2147483647;
			try {
				if (this.type_ == 0) {
					this.DrawMainCommand (g, ofx, ofy);
				} else if (this.type_ == 1) {
					this.DrawSelectItem (g, ofx, ofy);
				} else if (this.type_ == 2) {
					this.DrawInput (g, ofx, ofy);
				} else if (this.type_ == 3) {
					this.DrawItemEffect (g, ofx, ofy);
				} else if (this.type_ == 4) {
					this.DrawChangeChar (g, ofx, ofy);
				} else if (this.type_ == 5) {
					this.DrawWin (g, ofx, ofy);
				} else if (this.type_ == 6) {
					this.DrawSkill (g, ofx, ofy);
				}
			} finally {
				g.SetOrigin ((float)originX, (float)originY);
			}
		}
		
		/// <summary>
		/// Builds useCommand_, the row-to-command map for the main menu. When CheckEnemyTruck is
		/// true every commandList_ entry is offered as {0, 1, 2}; otherwise only {0, 2}, so the
		/// command with id 1 is left out.
		/// </summary>
		private void InitMainCommand ()
		{
			this.errFunc_ = 0;
			this.errLine_ = 0;
			if (BattleCommand.apdat_.player_.CheckEnemyTruck ()) {
				this.useCommand_ = new int[BattleCommand.commandList_.Length];
				for (int i = 0; i < BattleCommand.commandList_.Length; i++) {
					this.useCommand_ [i] = i;
				}
			} else {
				this.useCommand_ = new int[2];
				this.useCommand_ [0] = 0;
				this.useCommand_ [1] = 2;
			}
		}
		
		/// <summary>
		/// Handles one frame of the main menu. First it consumes the outcome of a dialog or child
		/// command opened on an earlier frame, then it reads cursor and soft-label input. Accepting
		/// a finished round queues a state change on the form and pops this command.
		/// </summary>
		private bool ProMainCommand ()
		{
			this.errFunc_ = 1;
			this.errLine_ = 0;
			// Auto battle skips the menu entirely: the form switches itself to auto mode, state 3
			// is queued and this command is popped.
			if (this.form_.autoBattle_) {
				this.form_.SetAutoBattle ();
				this.form_.AddCommandChangeState (3);
				return this.form_.PopBattleCommand ();
			}
			this.errLine_ = 1;
			if (!object.ReferenceEquals(this.dialog_, null)) {
				// Only the confirmation dialog built by this method carries humanCharaIndex_ ==
				// int.MaxValue, which tells it apart from other dialogs. A result of 0 queues
				// state change 10 and pops; any other result just closes the dialog and keeps the
				// menu.
				if (this.dialog_.type_ == 1 && this.dialog_.humanCharaIndex_ == 2147483647) {
					int result = this.dialog_.result_;
					this.dialog_ = null;
					if (result == 0) {
						this.form_.AddCommandChangeState (10);
						return this.form_.PopBattleCommand ();
					}
					return true;
				} else if (this.dialog_.type_ == 19) {
					this.dialog_ = null;
					this.errLine_ = 2;
					bool flag = false;
					// First test: a fighter in the line-up whose oldForceID_ is below 3 but no
					// longer matches its current force ID was moved inside the party screen.
					for (int i = 0; i < this.force_[0].Size (); i++) {
						Fighter fighter = (Fighter)this.force_ [0].ElementAt(i);
						if (fighter.oldForceID_ < 3 && fighter.oldForceID_ != fighter.model_.GetForceID ()) {
							flag = true;
						}
					}
					this.errLine_ = 3;
					// Second test, run when the first found nothing: the set of main-force
					// fighters must match force_[0]. For example, 2 fighters in force_[0] against
					// 3 main-force fighters is a size mismatch, and a same-size set differing in
					// one member fails the IndexOf check.
					if (!flag) {
						Vector vector = new Vector ();
						for (int j = 0; j < this.playerAllForce_.Size (); j++) {
							Fighter fighter2 = (Fighter)this.playerAllForce_.ElementAt (j);
							if (fighter2.model_.IsMainForce ()) {
								vector.AddElement (fighter2);
							}
						}
						data.Enemy.ForceIDSort (vector);
						if (this.force_[0].Size() != vector.Size()) {
							flag = true;
						} else {
							for (int k = 0; k < vector.Size (); k++) {
								Fighter elem = (Fighter)vector.ElementAt (k);
								if (this.force_[0].IndexOf(elem) == -1) {
									flag = true;
									break;
								}
							}
						}
					}
					this.errLine_ = 4;
					// A change queues the change-character command and state 3, then pops, so the
					// swap plays out before the next round.
					if (flag) {
						this.form_.AddCommandChangeChar ();
						this.form_.AddCommandChangeState (3);
						return this.form_.PopBattleCommand ();
					}
					// With no change, oldForceID_ is re-snapshotted for every fighter, so the next
					// comparison starts from the current layout.
					for (int l = 0; l < this.playerAllForce_.Size (); l++) {
						Fighter fighter3 = (Fighter)this.playerAllForce_.ElementAt (l);
						fighter3.oldForceID_ = fighter3.model_.GetForceID ();
					}
				}
				// Every other dialog is simply discarded after it returns.
				this.dialog_ = null;
			}
			if (!object.ReferenceEquals(this.command_, null)) {
				this.errLine_ = 5;
				// An input child (type 2) reports 1 only when every fighter has a command, so only
				// then does the round start. When it backs out past the first fighter it pops with
				// result_ left at 0, and the menu stays open.
				if (this.command_.type_ == 2 && this.command_.result_ == 1) {
					this.form_.AddCommandChangeState (3);
					return this.form_.PopBattleCommand ();
				} else if (this.command_.type_ == 1 && this.command_.result_ != -1) {
					this.form_.AddCommandItemEffect (this.command_.item_.id_, this.command_.target_);
					this.form_.AddCommandChangeState (3);
					return this.form_.PopBattleCommand ();
				}
			}
			if (this.processStep_ == 0) {
				this.form_.SetSoftLabel (main.AppData.softLabels_ [24], main.AppData.softLabels_ [29], null, null);
				this.errLine_ = 6;
				// Cursor movement wraps around the offered commands: with 3 entries, stepping back
				// from row 0 gives (0 - 1 + 3) % 3 = 2, and with 2 entries stepping forward from
				// row 1 gives 0.
				int num = this.useCommand_.Length;
				if (BattleCommand.canvas_.CheckKeyRepeat (131072)) {
					this.focus_ = (this.focus_ - 1 + num) % num;
				} else if (BattleCommand.canvas_.CheckKeyRepeat (524288)) {
					this.focus_ = (this.focus_ + 1 + num) % num;
				} else if (BattleCommand.canvas_.CheckKeyPulse (1048576)) {
					this.errLine_ = 7;
					// The command id under the cursor, not the row, picks the action, because row
					// 1 holds command 2 when only {0, 2} are offered.
					if (this.useCommand_ [this.focus_] == 0) {
						this.command_ = new BattleCommand (2);
						return this.form_.PushBattleCommand (this.command_);
					} else if (this.useCommand_ [this.focus_] == 1) {
						// The party dialog is kept in dialog_ so the type 19 branch above can
						// examine the line-up after it closes.
						this.dialog_ = new form.SubForm (19);
						this.dialog_.mode_ = 1;
						return this.form_.Push (this.dialog_);
					} else if (this.useCommand_ [this.focus_] == 2) {
						this.command_ = new BattleCommand (1);
						return this.form_.PushBattleCommand (this.command_);
					} else if (this.useCommand_ [this.focus_] == 3) {
						// The same tagged confirmation dialog is opened by command id 3 and by
						// soft label 29, so both reach the int.MaxValue check above.
						this.dialog_ = form.SubForm.MakeDialog ("戦闘から離脱し\n拠点に帰ります", "はい\tいいえ");
						this.dialog_.humanCharaIndex_ = int.MaxValue;
						return this.form_.Push (this.dialog_);
					}
				} else if (BattleCommand.apdat_.IsPushSoftLabel (24)) {
					// Only the flag is set here; the next Updata sees autoBattle_ at the top of
					// this method and ends the menu.
					this.form_.autoBattle_ = true;
				} else if (BattleCommand.apdat_.IsPushSoftLabel (26)) {
					// This SubForm is pushed without being kept in dialog_, so nothing in this
					// method reacts when it closes.
					this.form_.Push (new form.SubForm (5));
				} else if (BattleCommand.apdat_.IsPushSoftLabel (29)) {
					this.dialog_ = form.SubForm.MakeDialog ("戦闘から離脱し\n拠点に帰ります", "はい\tいいえ");
					this.dialog_.humanCharaIndex_ = int.MaxValue;
					return this.form_.Push (this.dialog_);
				}
			}
			return true;
		}
		
		/// <summary>
		/// Draws the command column: a separator line, one icon and label per offered command, and
		/// a highlight with a cursor sprite on the focused row.
		/// </summary>
		private void DrawMainCommand (Graphics g, int ofx, int ofy)
		{
			this.errFunc_ = 2;
			this.errLine_ = 0;
			g.SetColor (11, 62, 99);
			g.FillRect (73f, (float)(3 + ofy), 2f, 70f);
			int num = 16;
			// The 76-pixel column is split evenly between rows and each 16-pixel row is centred in
			// its slot. With 3 commands the pitch is 25 and the first top is 25 / 2 - 8 + 1 = 5,
			// giving rows at 5, 30 and 55; with 2 commands the pitch is 38 and the rows sit at 12
			// and 50.
			int num2 = 76 / this.useCommand_.Length;
			int num3 = num2 / 2 - num / 2 + 1;
			for (int i = 0; i < this.useCommand_.Length; i++) {
				this.errLine_ = 1;
				// Each commandList_ entry is {label, int[] {icon frame}}; the frame is passed to
				// the battle resource's DrawSeb.
				string text = (string)BattleCommand.commandList_ [this.useCommand_ [i]] [0];
				int num4 = ((int[])BattleCommand.commandList_ [this.useCommand_ [i]] [1]) [0];
				this.form_.resBattle_.DrawSeb (g, (float)(ofx + 4), (float)(ofy + num3 + i * num2), 4, num4);
				this.errLine_ = 2;
				if (this.focus_ == i) {
					g.SetColor (main.AppData.COLOR_SELECT_BG);
					g.FillRect ((float)(ofx + 20), (float)(ofy + num3 + i * num2), 51f, 16f);
					BattleCommand.apdat_.resCom_.DrawSeb (g, (float)(ofx + 20 + 49 + 8), (float)(ofy + num3 + i * num2 + 8), 5);
				}
				this.errLine_ = 3;
				g.SetColor (this.focus_ == i ? main.AppData.DEF_COLOR_BLACK : Graphics.GetColorOfRGB (255, 255, 255));
				g.DrawString (text, (float)(ofx + 21), (float)(ofy + num3 + 2 + i * num2));
				// The touch id is the group 1638400 combined with the row index; SetTouchValue
				// recognises the group and copies the touched value into focus_.
				surface.GameView.AddTouch (g, 3, ofx + 20, ofy + num3 + i * num2, 51, 16, 1638400 | i, kairo.unity.surface.TouchOption.Create ().Margin (16, 16, 12, 12));
			}
		}
		
		/// <summary>
		/// Collects the consumables the player can use here, those with a positive count and a
		/// limit_ of 0 or 1, and splits them into pages of six for the two-column, three-row list.
		/// </summary>
		private void InitSelectItem ()
		{
			this.errFunc_ = 3;
			this.errLine_ = 0;
			Vector vector = new Vector ();
			for (int i = 0; i < BattleCommand.apdat_.consList_.Length; i++) {
				data.Consumables consumables = BattleCommand.apdat_.consList_ [i];
				if (0 < consumables.GetNum ()) {
					if (consumables.limit_ == 0 || consumables.limit_ == 1) {
						vector.AddElement (consumables);
					}
				}
			}
			this.errLine_ = 1;
			if (0 < vector.Size ()) {
				this.errLine_ = 2;
				int num = 6;
				int num2 = main.AppData.GetPageMax (vector.Size (), 6);
				this.dVec_ = new Vector[num2];
				for (int j = 0; j < this.dVec_.Length; j++) {
					this.dVec_ [j] = new Vector ();
				}
				int num3 = 0;
				// The page index goes up after every sixth item, because (k + 1) % 6 == 0 is true
				// at k = 5, 11 and so on; items 0 to 5 go on page 0 and items 6 to 11 on page 1.
				for (int k = 0; k < vector.Size (); k++) {
					this.dVec_ [num3].AddElement ((data.Consumables)vector.ElementAt (k));
					if ((k + 1) % num == 0) {
						num3++;
					}
				}
				this.processStep_ = 0;
			} else {
				// With nothing usable the menu goes straight to step 2, which shows the message
				// and then pops with result_ -1. dVec_ is not built on this path, and steps 0 and
				// 1 are never entered.
				this.form_.DeleteTelop ();
				this.form_.AddTelop (string.Empty);
				this.form_.AddTelop ("アイテムを持っていません");
				this.processStep_ = 2;
			}
		}
		
		/// <summary>
		/// Handles the item menu. Step 0 picks an item from the paged grid, step 1 picks its
		/// target, step 2 waits out the no-item message, and step 3 waits out the refusal for a
		/// blocked item. Confirming a target pops without touching result_, so the parent sees 0
		/// and uses item_ and target_.
		/// </summary>
		private bool ProSelectItem ()
		{
			this.errFunc_ = 4;
			this.errLine_ = 0;
			if (this.processStep_ == 0) {
				this.errLine_ = 1;
				this.form_.SetSoftLabel (main.AppData.softLabels_ [0], main.AppData.softLabels_ [3], null, null);
				// Moving left past column 0 wraps to column 1 of the previous page; for example on
				// page 0 of 3 this lands on page (0 - 1 + 3) % 3 = 2. Moving right past column 1
				// goes to column 0 of the next page.
				if (BattleCommand.canvas_.CheckKeyRepeat (65536)) {
					this.focusX_--;
					if (this.focusX_ < 0) {
						this.focusX_ = 1;
						this.page_ = (this.page_ - 1 + this.dVec_.Length) % this.dVec_.Length;
					}
				}
				if (BattleCommand.canvas_.CheckKeyRepeat (262144)) {
					this.focusX_++;
					if (1 < this.focusX_) {
						this.focusX_ = 0;
						this.page_ = (this.page_ + 1 + this.dVec_.Length) % this.dVec_.Length;
					}
				}
				this.errLine_ = 2;
				int num = 3;
				if (BattleCommand.canvas_.CheckKeyRepeat (131072)) {
					this.focusY_ = (this.focusY_ - 1 + num) % num;
				}
				if (BattleCommand.canvas_.CheckKeyRepeat (524288)) {
					this.focusY_ = (this.focusY_ + 1 + num) % num;
				}
				this.errLine_ = 3;
				if (BattleCommand.canvas_.CheckKeyPulse (1048576)) {
					// The grid cell maps to a list index as row * 2 + column, so row 2, column 1
					// is item 5. On a partly filled last page a cell past the end is ignored.
					int num2 = this.focusY_ * 2 + this.focusX_;
					this.errLine_ = 4;
					if (num2 < this.dVec_ [this.page_].Size ()) {
						this.errLine_ = 5;
						this.target_ = 0;
						this.item_ = (data.Consumables)this.dVec_ [this.page_].ElementAt (num2);
						this.errLine_ = 6;
						// An item of type 6 is refused when the battle group's eventGroup_ is 0
						// and event flag 10 is not set; the message plays in step 3, which then
						// returns to the list.
						if (this.item_.type_ == 6 && this.form_.group_.eventGroup_ == 0 && !BattleCommand.apdat_.player_.CheckEventFlag (10)) {
							this.form_.DeleteTelop ();
							this.form_.AddTelop (string.Empty);
							this.form_.AddTelop ("今は捕獲できない");
							this.processStep_ = 3;
							return true;
						}
						this.errLine_ = 7;
						// For enemy-side items the target starts at index 0 and moves forward past
						// dead fighters to the first living one.
						if (this.item_.BattleUseTarget () == 1) {
							Vector vector = this.force_ [1];
							this.errLine_ = 8;
							while (true) {
								Fighter fighter = (Fighter)vector.ElementAt (this.target_);
								if (!fighter.IsDead ()) {
									break;
								}
								this.target_ = (this.target_ + 1 + vector.Size ()) % vector.Size ();
							}
						} else {
							this.errLine_ = 9;
							// A type 2 item is aimed at the first dead party member when there is
							// one, and otherwise stays at index 0.
							if (this.item_.type_ == 2) {
								this.target_ = 0;
								for (int i = 0; i < this.force_[0].Size (); i++) {
									Fighter fighter2 = (Fighter)this.force_ [0].ElementAt (i);
									if (fighter2.IsDead ()) {
										this.target_ = i;
										break;
									}
								}
							}
						}
						this.processStep_ = 1;
					}
				} else if (BattleCommand.apdat_.IsPushSoftLabel (3)) {
					this.result_ = -1;
					return this.form_.PopBattleCommand ();
				}
			} else if (this.processStep_ == 1) {
				this.form_.SetSoftLabel (main.AppData.softLabels_ [0], main.AppData.softLabels_ [3], null, null);
				this.errLine_ = 10;
				// Party-side targeting. Types 7 and 8 affect every living party member, so all of
				// them are highlighted and confirming pops straight away.
				if (this.item_.BattleUseTarget () == 0) {
					if (this.item_.type_ == 7 || this.item_.type_ == 8) {
						this.errLine_ = 11;
						for (int j = 0; j < this.force_[0].Size (); j++) {
							Fighter fighter3 = (Fighter)this.force_ [0].ElementAt (j);
							if (fighter3.IsDead ()) {
								continue;
							}
							fighter3.inputFocusChar_ = 2;
							this.AddFocus (0, j);
						}
						this.errLine_ = 12;
						if (BattleCommand.canvas_.CheckKeyPulse (1048576)) {
							return this.form_.PopBattleCommand ();
						}
					} else {
						int num3 = this.force_[0].Size ();
						this.errLine_ = 13;
						// For single-target party items other than type 2, each key press steps
						// the target past dead fighters, trying at most one full lap so the loop
						// ends even if all are dead. Type 2 moves one slot at a time onto any
						// fighter.
						if (this.item_.type_ != 2) {
							if (BattleCommand.canvas_.CheckKeyRepeat (262144) || BattleCommand.canvas_.CheckKeyRepeat (524288)) {
								for (int k = 0; k < this.force_[0].Size (); k++) {
									this.target_ = (this.target_ + 1 + num3) % num3;
									Fighter fighter4 = (Fighter)this.force_ [0].ElementAt (this.target_);
									if (!fighter4.IsDead ()) {
										break;
									}
								}
							}
							if (BattleCommand.canvas_.CheckKeyRepeat (65536) || BattleCommand.canvas_.CheckKeyRepeat (131072)) {
								for (int i = 0; i < this.force_[0].Size (); i++) {
									this.target_ = (this.target_ - 1 + num3) % num3;
									Fighter fighter5 = (Fighter)this.force_ [0].ElementAt (this.target_);
									if (!fighter5.IsDead ()) {
										break;
									}
								}
							}
						} else {
							if (BattleCommand.canvas_.CheckKeyRepeat (262144) || BattleCommand.canvas_.CheckKeyRepeat (524288)) {
								this.target_ = (this.target_ + 1 + num3) % num3;
							}
							if (BattleCommand.canvas_.CheckKeyRepeat (65536) || BattleCommand.canvas_.CheckKeyRepeat (131072)) {
								this.target_ = (this.target_ - 1 + num3) % num3;
							}
						}
						this.errLine_ = 14;
						for (int l = 0; l < this.force_[0].Size (); l++) {
							Fighter fighter6 = (Fighter)this.force_ [0].ElementAt (l);
							// inputFocusChar_ is 2 for the chosen fighter and 1 for the others;
							// Finish puts it back to 0.
							fighter6.inputFocusChar_ = ((l == this.target_) ? 2 : 1);
							if (l == this.target_) {
								this.AddFocus (0, this.target_);
							}
						}
						if (BattleCommand.canvas_.CheckKeyPulse (1048576)) {
							return this.form_.PopBattleCommand ();
						}
					}
				} else if (this.item_.BattleUseTarget () == 1) {
					this.errLine_ = 15;
					// Enemy-side targeting skips dead fighters. In this branch keys 262144 and
					// 524288 step the index back and keys 65536 and 131072 step it forward, the
					// reverse of the party branch above.
					Vector vector2 = this.force_ [1];
					if (BattleCommand.canvas_.CheckKeyRepeat (262144) || BattleCommand.canvas_.CheckKeyRepeat (524288)) {
						this.errLine_ = 16;
						while (true) {
							this.target_ = (this.target_ - 1 + vector2.Size ()) % vector2.Size ();
							Fighter fighter7 = (Fighter)vector2.ElementAt (this.target_);
							if (!fighter7.IsDead ()) {
								break;
							}
						}
					}
					if (BattleCommand.canvas_.CheckKeyRepeat (65536) || BattleCommand.canvas_.CheckKeyRepeat (131072)) {
						this.errLine_ = 17;
						while (true) {
							this.target_ = (this.target_ + 1 + vector2.Size ()) % vector2.Size ();
							Fighter fighter8 = (Fighter)vector2.ElementAt (this.target_);
							if (!fighter8.IsDead ()) {
								break;
							}
						}
					}
					this.errLine_ = 18;
					this.AddFocus (1, this.target_);
					if (BattleCommand.canvas_.CheckKeyPulse (1048576)) {
						return this.form_.PopBattleCommand ();
					}
				} else {
					// Any other BattleUseTarget value cannot be aimed, so the menu gives up with
					// result_ -1.
					this.result_ = -1;
					return this.form_.PopBattleCommand ();
				}
				// Reached only when no confirm popped the command this frame; soft label 3 returns
				// to the item list and keeps the chosen item in item_.
				if (BattleCommand.apdat_.IsPushSoftLabel (3)) {
					this.processStep_ = 0;
				}
			} else if (this.processStep_ == 2) {
				this.errLine_ = 19;
				this.form_.SetSoftLabel (main.AppData.softLabels_ [0], main.AppData.softLabels_ [0], null, null);
				if (this.form_.CheckTelop ()) {
					this.result_ = -1;
					return this.form_.PopBattleCommand ();
				}
			} else if (this.processStep_ == 3) {
				this.errLine_ = 20;
				this.form_.SetSoftLabel (main.AppData.softLabels_ [0], main.AppData.softLabels_ [0], null, null);
				if (this.form_.CheckTelop ()) {
					this.processStep_ = 0;
					return true;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Draws the item menu for its current step: the paged list, the target panel for the
		/// item's side (flagged as all-target for types 7 and 8), or the pending message.
		/// </summary>
		private void DrawSelectItem (Graphics g, int ofx, int ofy)
		{
			this.errFunc_ = 5;
			this.errLine_ = 0;
			if (this.processStep_ == 0) {
				this.errLine_ = 1;
				this.DrawBottomList (g, 0, ofx, ofy);
			} else if (this.processStep_ == 1) {
				this.errLine_ = 2;
				int type = (this.item_.BattleUseTarget () == 0) ? 0 : 1;
				bool flag = this.item_.type_ == 7 || this.item_.type_ == 8;
				this.DrawBottomTarget (g, type, flag, ofx, ofy, this.item_.name_);
			} else if (this.processStep_ == 2 || this.processStep_ == 3) {
				this.form_.DrawTelop (g);
				surface.GameView.AddTouch (4);
			}
		}
		
		/// <summary>
		/// Starts command input at the first party fighter with every inputCommand_ flag cleared,
		/// so ProInput revisits each fighter in order.
		/// </summary>
		private void InitInput ()
		{
			this.errFunc_ = 6;
			this.errLine_ = 0;
			for (int i = 0; i < this.form_.force_[0].Size (); i++) {
				Fighter fighter = (Fighter)this.form_.force_ [0].ElementAt (i);
				fighter.inputCommand_ = false;
			}
			this.errLine_ = 1;
			this.inputChar_ = 0;
			this.inputSelect_ = 0;
			this.inputSubSelect_ = 0;
			this.processStep_ = 1;
		}
		
		/// <summary>
		/// Asks each party fighter in turn for a command. Step 1 skips fighters that cannot or need
		/// not choose, step 3 is the command column, step 4 picks an attack target, step 5 waits
		/// for a skill child, step 6 accepts command 2, and steps 2 and 7 wait for messages.
		/// result_ becomes 1 only when the last fighter is done.
		/// </summary>
		private bool ProInput ()
		{
			this.errFunc_ = 7;
			this.errLine_ = 0;
			if (this.processStep_ == 1) {
				this.form_.SetSoftLabel (main.AppData.softLabels_ [0], main.AppData.softLabels_ [0], null, null);
				this.errLine_ = 1;
				if (this.inputChar_ < this.force_[0].Size ()) {
					this.errLine_ = 2;
					Fighter fighter = (Fighter)this.force_ [0].ElementAt (this.inputChar_);
					// A fighter already marked, or one whose ActCheck fails, needs no input here.
					// A dead one is passed over at once; a living one that cannot act shows
					// GetActErrStr in step 2 before the walk moves on.
					if (fighter.inputCommand_ || !fighter.ActCheck ()) {
						this.errLine_ = 3;
						fighter.inputCommand_ = true;
						if (fighter.IsDead ()) {
							this.inputChar_++;
						} else if (!fighter.ActCheck ()) {
							this.processStep_ = 2;
							this.form_.AddTelop (string.Empty);
							this.form_.AddTelop (fighter.GetActErrStr ());
						}
					} else {
						this.processStep_ = 3;
						// The column opens on the fighter's previous main command, so repeating
						// last round's choice takes only a confirm.
						this.inputSelect_ = fighter.mainCommand_;
						return true;
					}
				} else {
					this.result_ = 1;
					return this.form_.PopBattleCommand ();
				}
			} else if (this.processStep_ == 2) {
				this.errLine_ = 4;
				if (this.form_.CheckTelop ()) {
					this.form_.DeleteTelop ();
					this.inputChar_++;
					this.processStep_ = 1;
				}
			} else if (this.processStep_ == 3) {
				this.errLine_ = 5;
				Fighter fighter2 = (Fighter)this.force_ [0].ElementAt (this.inputChar_);
				this.errLine_ = 6;
				this.AddFocus (0, this.inputChar_);
				for (int i = 0; i < this.force_[0].Size (); i++) {
					Fighter fighter3 = (Fighter)this.force_ [0].ElementAt (i);
					fighter3.inputFocusChar_ = ((i == this.inputChar_) ? 2 : 1);
				}
				// The soft label offered depends on IsAuraMax, and the label-30 check below starts
				// the aura.
				if (fighter2.IsAuraMax ()) {
					this.form_.SetSoftLabel (main.AppData.softLabels_ [30], main.AppData.softLabels_ [3], null, null);
				} else {
					this.form_.SetSoftLabel (main.AppData.softLabels_ [0], main.AppData.softLabels_ [3], null, null);
				}
				this.errLine_ = 7;
				int num = Fighter.command_.Length;
				this.errLine_ = 8;
				// The first time a fighter reaches full aura, event 178 runs instead of input on
				// that frame, and input resumes after the event has been checked.
				if (fighter2.IsAuraMax () && !BattleCommand.apdat_.eventList_ [178].CheckEvent ()) {
					BattleCommand.apdat_.eventList_ [178].ExeEvent (fighter2.model_.name_);
				} else {
					this.errLine_ = 9;
					if (BattleCommand.canvas_.CheckKeyRepeat (131072)) {
						this.inputSelect_ = (this.inputSelect_ - 1 + num) % num;
					}
					if (BattleCommand.canvas_.CheckKeyRepeat (524288)) {
						this.inputSelect_ = (this.inputSelect_ + 1 + num) % num;
					}
					// Soft label 30 moves to step 7. Sound 28 and the aura message are used only
					// when StartAuraTime returns true; step 7 still waits for a message or a
					// cancel.
					if (BattleCommand.apdat_.IsPushSoftLabel (30)) {
						this.processStep_ = 7;
						this.errLine_ = 11;
						if (fighter2.StartAuraTime ()) {
							BattleCommand.apdat_.PlaySe (28);
							fighter2.AddStartAuraTelop ();
						}
					} else if (BattleCommand.canvas_.CheckKeyPulse (1048576)) {
						if (this.inputSelect_ == 0) {
							this.processStep_ = 4;
						}
						if (this.inputSelect_ == 1) {
							this.errLine_ = 10;
							// The skill child is built and pushed without returning the push
							// result, so the settings below still run this frame. The child reads
							// the fighter's subCommand_ only inside InitSkill.
							this.command_ = CreateSkillCommand (fighter2, this.inputChar_);
							this.form_.PushBattleCommand (this.command_);
							this.processStep_ = 5;
						}
						if (this.inputSelect_ == 2) {
							this.processStep_ = 6;
						}
						// Choosing a different main command clears the stored sub-choice and
						// target, because an index saved for one command does not fit another.
						if (this.inputSelect_ != fighter2.mainCommand_) {
							fighter2.mainCommand_ = this.inputSelect_;
							fighter2.subCommand_ = 0;
							fighter2.commandTarget_ = 0;
						}
						this.inputSubSelect_ = fighter2.subCommand_;
						// For an attack the cursor starts on the stored enemy. If that index is
						// out of range or the enemy is dead, the first living enemy is used
						// instead.
						if (this.inputSelect_ == 0) {
							Fighter fighter4 = null;
							this.errLine_ = 12;
							if (fighter2.subCommand_ < this.force_[1].Size ()) {
								fighter4 = (Fighter)this.force_ [1].ElementAt (fighter2.subCommand_);
							}
							this.errLine_ = 13;
							if (fighter4 == null || (fighter4 != null && fighter4.IsDead ())) {
								for (int i = 0; i < this.force_[1].Size (); i++) {
									Fighter fighter5 = (Fighter)this.force_ [1].ElementAt (i);
									if (!fighter5.IsDead ()) {
										this.inputSubSelect_ = i;
										break;
									}
								}
							}
						}
					} else if (this.inputSelect_ == 1 && BattleCommand.canvas_.CheckKeyPulse (262144)) {
						this.errLine_ = 14;
						if (this.inputSelect_ != fighter2.mainCommand_) {
							fighter2.mainCommand_ = this.inputSelect_;
							fighter2.subCommand_ = 0;
							fighter2.commandTarget_ = 0;
						}
						this.command_ = CreateSkillCommand (fighter2, this.inputChar_);
						this.processStep_ = 5;
						return this.form_.PushBattleCommand (this.command_);
					} else if (BattleCommand.apdat_.IsPushSoftLabel (3)) {
						this.errLine_ = 15;
						// Backing out walks to the previous fighter that passes ActCheck, unmarks
						// it and restarts step 1 there. Past fighter 0 the command pops with
						// result_ unchanged, so the main menu does not start the round.
						while (true) {
							this.inputChar_--;
							if (this.inputChar_ < 0) {
								return this.form_.PopBattleCommand ();
							}
							Fighter fighter6 = (Fighter)this.force_ [0].ElementAt (this.inputChar_);
							if (fighter6.ActCheck ()) {
								fighter6.inputCommand_ = false;
								this.processStep_ = 1;
								return true;
							}
						}
					}
				}
			} else if (this.processStep_ == 4) {
				this.form_.SetSoftLabel (main.AppData.softLabels_ [0], main.AppData.softLabels_ [3], null, null);
				// A touch on the command column can change inputSelect_ while this step is shown;
				// if it is no longer 0 the column is shown again.
				if (this.inputSelect_ != 0) {
					this.processStep_ = 3;
					return true;
				}
				Vector vector = this.force_ [1];
				this.errLine_ = 16;
				Fighter fighter7 = (Fighter)this.force_ [0].ElementAt (this.inputChar_);
				// An all-target attacker highlights every living enemy, while single attacks
				// highlight only the cursor.
				if (fighter7.IsAllAttack ()) {
					this.errLine_ = 17;
					for (int j = 0; j < vector.Size (); j++) {
						Fighter fighter8 = (Fighter)vector.ElementAt (j);
						if (fighter8.IsDead ()) {
							continue;
						}
						this.AddFocus (1, j);
					}
				} else {
					this.AddFocus (1, this.inputSubSelect_);
				}
				// Both movement directions skip dead enemies, wrapping with the modulo. The loop
				// ends only when it reaches a living enemy.
				if (BattleCommand.canvas_.CheckKeyRepeat (65536) || BattleCommand.canvas_.CheckKeyRepeat (131072)) {
					this.errLine_ = 18;
					while (true) {
						this.inputSubSelect_ = (this.inputSubSelect_ - 1 + vector.Size ()) % vector.Size ();
						Fighter fighter9 = (Fighter)vector.ElementAt (this.inputSubSelect_);
						if (!fighter9.IsDead ()) {
							break;
						}
					}
				} else if (BattleCommand.canvas_.CheckKeyRepeat (262144) || BattleCommand.canvas_.CheckKeyRepeat (524288)) {
					this.errLine_ = 19;
					while (true) {
						this.inputSubSelect_ = (this.inputSubSelect_ + 1 + vector.Size ()) % vector.Size ();
						Fighter fighter10 = (Fighter)vector.ElementAt (this.inputSubSelect_);
						if (!fighter10.IsDead ()) {
							break;
						}
					}
				} else if (BattleCommand.canvas_.CheckKeyPulse (1048576)) {
					this.errLine_ = 20;
					Fighter fighter11 = (Fighter)this.force_ [0].ElementAt (this.inputChar_);
					// The chosen enemy index is stored as the fighter's subCommand_; then input
					// moves to the next fighter or, after the last one, pops with result_ 1.
					fighter11.subCommand_ = this.inputSubSelect_;
					fighter11.inputCommand_ = true;
					this.inputChar_++;
					if (this.inputChar_ < this.force_[0].Size ()) {
						this.processStep_ = 1;
					} else {
						this.result_ = 1;
						return this.form_.PopBattleCommand ();
					}
				} else if (BattleCommand.apdat_.IsPushSoftLabel (3)) {
					this.processStep_ = 3;
				}
			} else if (this.processStep_ == 5) {
				this.errLine_ = 20;
				// The skill child sets result_ to 0 only when a skill and target are confirmed;
				// InitSkill presets 1 and cancelling keeps 1, so those cases reopen the command
				// column for the same fighter.
				if (!object.ReferenceEquals(this.command_, null)) {
					int result = this.command_.result_;
					this.command_ = null;
					if (result == 0) {
						this.errLine_ = 21;
						Fighter fighter12 = (Fighter)this.force_ [0].ElementAt (this.inputChar_);
						fighter12.inputCommand_ = true;
						this.inputChar_++;
						if (this.inputChar_ < this.force_[0].Size ()) {
							this.processStep_ = 1;
						} else {
							this.result_ = 1;
							return this.form_.PopBattleCommand ();
						}
					} else {
						this.processStep_ = 3;
					}
				}
			} else if (this.processStep_ == 6) {
				this.errLine_ = 22;
				// Command 2 needs no sub-choice, so the fighter is marked done at once; step 1
				// then checks the bounds and pops once past the last fighter.
				Fighter fighter13 = (Fighter)this.force_ [0].ElementAt (this.inputChar_);
				fighter13.inputCommand_ = true;
				this.inputChar_++;
				this.processStep_ = 1;
			} else if (this.processStep_ == 7) {
				this.form_.SetSoftLabel (main.AppData.softLabels_ [0], main.AppData.softLabels_ [3], null, null);
				this.errLine_ = 23;
				// After the aura starts, either the message finishing or a cancel returns to the
				// command column with the cursor reset to row 0.
				if (this.form_.CheckTelop () || BattleCommand.apdat_.IsPushSoftLabel (3)) {
					this.inputSelect_ = 0;
					this.form_.DeleteTelop ();
					this.processStep_ = 3;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Draws the input step. The command column uses the same even split of 76 pixels as the
		/// main menu, here over Fighter.command_, and is hidden in steps 1, 2 and 7.
		/// </summary>
		private void DrawInput (Graphics g, int ofx, int ofy)
		{
			this.errFunc_ = 8;
			this.errLine_ = 0;
			if (this.processStep_ == 1) {
				return;
			}
			if (this.processStep_ != 2 && this.processStep_ != 7) {
				g.SetColor (11, 62, 99);
				g.FillRect (73f, (float)(3 + ofy), 2f, 70f);
				this.errLine_ = 1;
				int num = Fighter.command_.Length;
				int num2 = 16;
				int num3 = 76 / Fighter.command_.Length;
				int num4 = num3 / 2 - num2 / 2 + 1;
				for (int i = 0; i < num; i++) {
					this.errLine_ = 2;
					string text = (string)Fighter.command_ [i] [0];
					int num5 = ((int[])Fighter.command_ [i] [1]) [0];
					this.form_.resBattle_.DrawSeb (g, (float)(ofx + 4), (float)(ofy + num4 + i * num3), 4, num5);
					if (this.inputSelect_ == i) {
						g.SetColor (main.AppData.COLOR_SELECT_BG);
						g.FillRect ((float)(ofx + 20), (float)(ofy + num4 + i * num3), 49f, 16f);
						// The cursor sprite beside the highlight appears only in step 3, so in
						// steps 4 to 6 the column shows the chosen command as fixed.
						if (this.processStep_ == 3) {
							BattleCommand.apdat_.resCom_.DrawSeb (g, (float)(ofx + 20 + 49 + 8), (float)(ofy + num4 + i * num3 + 8), 5);
						}
					}
					g.SetColor ((this.inputSelect_ == i) ? main.AppData.DEF_COLOR_BLACK : Graphics.GetColorOfRGB (255, 255, 255));
					g.DrawString (text, (float)(ofx + 21), (float)(ofy + num4 + i * num3 + 2));
					// The touch kind passed depends on whether the column is the active step 3.
					// SetTouchValue maps group 1703936 back to inputSelect_ and, in input mode,
					// returns to step 3.
					surface.GameView.AddTouch (g, (this.processStep_ == 3) ? 3 : 25, ofx + 20, ofy + num4 + i * num3, 49, 16, 1703936 | i, kairo.unity.surface.TouchOption.Create ().Margin (16, 16, 12, 12));
				}
			}
			if (this.processStep_ == 3) {
				this.errLine_ = 3;
				g.SetColor (255, 255, 255);
				// Prompts with the current fighter's name, formatted through Language.LT.
				Fighter fighter = (Fighter)this.form_.force_ [0].ElementAt (this.inputChar_);
				data.Enemy model_ = fighter.model_;
				string text2 = kairo.unity.util.Language.LT ("<0>はどうする？", model_.name_);
				g.DrawString (text2, 159f, (float)(ofy + 37 - 6), 2);
				this.errLine_ = 4;
			} else if (this.processStep_ == 2) {
				this.form_.DrawTelop (g, 7, 177, 226, 52);
				surface.GameView.AddTouch (4);
			} else if (this.processStep_ == 4) {
				this.errLine_ = 5;
				Vector vector = this.force_ [1];
				// num6 counts drawn rows only, so dead enemies leave no gap in the list, while the
				// touch ids still carry the enemy's real index i for SetTouchValue.
				int num6 = 0;
				g.SetColor (255, 255, 255);
				Fighter fighter2 = (Fighter)this.force_ [0].ElementAt (this.inputChar_);
				bool flag = fighter2.IsAllAttack ();
				this.errLine_ = 6;
				for (int i = 0; i < vector.Size (); i++) {
					Fighter fighter3 = (Fighter)vector.ElementAt (i);
					if (fighter3.IsDead ()) {
						continue;
					}
					if (this.inputSubSelect_ == i || flag) {
						g.SetColor (main.AppData.COLOR_SELECT_BG);
						g.FillRect ((float)(ofx + 84), (float)(ofy + 6 + num6 * 16), 78f, 16f);
						BattleCommand.apdat_.resCom_.DrawSeb (g, (float)(ofx + 84 - 4 - 3), (float)(ofy + 6 + num6 * 16 + 8), 6);
					}
					g.SetColor ((this.inputSubSelect_ == i) ? main.AppData.DEF_COLOR_BLACK : Graphics.GetColorOfRGB (255, 255, 255));
					g.DrawString (fighter3.GetName (), (float)(ofx + 84 + 2), (float)(ofy + 8 + num6 * 16));
					g.DrawString2 (fighter3.GetActErrAllName (true), (float)(ofx + 84 + 2 + 60 + 20), (float)(ofy + 8 + num6 * 16));
					surface.GameView.AddTouch (g, 3, ofx + 84, ofy + 6 + num6 * 16, 78, 16, 1769472 | i);
					int w = 40;
					int h = 60;
					// A second touch area of 40 by 60 pixels covers the enemy sprite: centred on
					// x_ and reaching 60 pixels up from y_, so tapping the enemy picks the same
					// index as its row.
					surface.GameView.AddTouch (g, 3, (int)(fighter3.x_ - w / 2), (int)(fighter3.y_ - h), w, h, 1769472 | i);
					num6++;
				}
				this.errLine_ = 6;
				g.SetColor (11, 62, 99);
				g.FillRect ((float)(ofx + 74), (float)(ofy + 55), 166f, 1f);
				g.SetColor (71, 108, 135);
				g.FillRect ((float)(ofx + 74), (float)(ofy + 55 + 1), 166f, 1f);
				// The bottom panel shows level details for the enemy under the cursor.
				this.DrawLvInfo (g, ofx + 74, ofy + 55, 166, (Fighter)this.form_.force_ [1].ElementAt (this.inputSubSelect_));
			} else if (this.processStep_ == 7) {
				this.form_.DrawTelop (g, 7, 177, 226, 52);
				surface.GameView.AddTouch (4);
			}
		}
		
		/// <summary>
		/// ProItemEffect reads item_ and target_, which this method does not set, so they must hold
		/// the item and its target before the first Updata.
		/// </summary>
		private void InitItemEffect ()
		{
			this.itemEffetEnd_ = new Vector ();
		}
		
		/// <summary>
		/// Plays an item's effect. Step 0 creates SkillEffect animations or a capture command, step
		/// 1 runs them and applies each item result as an effect reaches its hit target, and step 2
		/// clears captured enemies, spends one item and pops.
		/// </summary>
		private bool ProItemEffect ()
		{
			this.errFunc_ = 9;
			this.errLine_ = 0;
			if (this.processStep_ == 0) {
				BattleCommand.canvas_.SetSoftLabel (main.AppData.softLabels_ [0], main.AppData.softLabels_ [0], null, null);
				// The step moves to 1 before the branches run, so a later frame never rebuilds the
				// effects.
				this.processStep_ = 1;
				this.form_.DeleteTelop ();
				int num = this.item_.BattleUseTarget ();
				this.commandEffect_ = new Vector ();
				this.errLine_ = 1;
				if (num == 0) {
					this.errLine_ = 2;
					if (this.item_.type_ == 7 || this.item_.type_ == 8) {
						this.errLine_ = 3;
						for (int i = 0; i < this.force_[0].Size (); i++) {
							Fighter fighter = (Fighter)this.force_ [0].ElementAt (i);
							if (fighter.IsDead ()) {
								continue;
							}
							data.SkillEffect battleEffect = this.item_.GetBattleEffect ();
							battleEffect.PushScript ();
							// Each affected fighter's animation waits i * 10 frames, so for
							// example the third party slot starts 20 frames after the first.
							battleEffect.InsertCommandWait (i * 10);
							battleEffect.SetTarget (0, i, fighter.x_, fighter.y_, fighter.z_ - 1f);
							this.commandEffect_.AddElement (battleEffect);
						}
					} else {
						this.errLine_ = 4;
						Fighter fighter2 = (Fighter)this.force_ [0].ElementAt (this.target_);
						data.SkillEffect battleEffect2 = this.item_.GetBattleEffect ();
						battleEffect2.PushScript ();
						battleEffect2.SetTarget (0, this.target_, fighter2.x_, fighter2.y_, fighter2.z_ - 1f);
						this.commandEffect_.AddElement (battleEffect2);
					}
				} else if (num == 1) {
					this.errLine_ = 5;
					// Only type 6 items are handled on the enemy side. A random living party
					// member's index is drawn and passed to AddCommandCapture along with the item
					// id; the draw repeats until it hits a living fighter.
					if (this.item_.type_ == 6) {
						this.errLine_ = 6;
						Fighter fighter3 = (Fighter)this.force_ [1].ElementAt (this.target_);
						int num2 = -1;
						while (num2 == -1) {
							int randInt = main.AppData.GetRandInt (this.force_[0].Size ());
							Fighter fighter4 = (Fighter)this.force_ [0].ElementAt (randInt);
							if (!fighter4.IsDead ()) {
								num2 = randInt;
							}
						}
						this.errLine_ = 7;
						fighter3.AddCommandCapture (this.item_.id_, 0, num2);
						string text = kairo.unity.util.Language.LT ("<0>を投げた", this.item_.name_);
						this.form_.AddTelop (text);
					}
				} else {
					// An item that targets neither side has nothing to play, so the command ends
					// at once.
					return this.form_.PopBattleCommand ();
				}
			} else if (this.processStep_ == 1) {
				this.errLine_ = 8;
				// The step finishes only when no effects remain and no living fighter on either
				// side has a script left to run, so capture and heal commands on the fighters also
				// play out before step 2.
				bool flag = true;
				for (int j = 0; j < this.force_.Length; j++) {
					for (int k = 0; k < this.force_[j].Size (); k++) {
						Fighter fighter5 = (Fighter)this.force_ [j].ElementAt (k);
						if (!fighter5.IsDead ()) {
							if (0 < fighter5.script_.Size ()) {
								flag = false;
							}
						}
					}
				}
				this.errLine_ = 9;
				if (this.commandEffect_.Size () <= 0 && flag) {
					this.processStep_ = 2;
					return true;
				}
				int num3 = -1;
				int num4 = -1;
				this.errLine_ = 10;
				// Effects are updated from the last to the first. A target flashes while its
				// effect is at hit timing, and the first effect to finish is removed and the loop
				// stops, so at most one result applies per frame and the lower-index effects skip
				// their update that frame.
				for (int l = this.commandEffect_.Size () - 1; 0 <= l; l--) {
					data.SkillEffect skillEffect = (data.SkillEffect)this.commandEffect_.ElementAt (l);
					bool flag2 = skillEffect.Updata ();
					this.errLine_ = 11;
					if (skillEffect.hitTiming_ && skillEffect.hitType_ != -1 && skillEffect.hitIndex_ != -1) {
						Fighter fighter6 = (Fighter)this.force_ [skillEffect.hitType_].ElementAt (skillEffect.hitIndex_);
						fighter6.model_.SetFlash (true);
					}
					if (flag2) {
						num3 = skillEffect.hitType_;
						num4 = skillEffect.hitIndex_;
						this.commandEffect_.RemoveElementAt (l);
						break;
					}
				}
				this.errLine_ = 12;
				if (num3 != -1 || num4 != -1) {
					int effectNum = this.item_.GetEffectNum ();
					this.errLine_ = 13;
					Fighter fighter7 = (Fighter)this.force_ [num3].ElementAt (num4);
					// The item type picks the result applied to the hit fighter: type 2 revives,
					// types 0 and 7 heal, types 1 and 8 restore MP, and types 3, 4 and 5 clear a
					// state through AddCommandAntiStateErr with codes 0, 3 and 2.
					if (this.item_.type_ == 0 || this.item_.type_ == 2 || this.item_.type_ == 7) {
						this.errLine_ = 14;
						if (this.item_.type_ == 2) {
							fighter7.AddCommandRevive (effectNum);
						} else {
							fighter7.AddCommandHeal (effectNum);
						}
					} else if (this.item_.type_ == 1 || this.item_.type_ == 8) {
						this.errLine_ = 15;
						fighter7.AddCommandHealMP (effectNum);
					} else if (this.item_.type_ == 3 || this.item_.type_ == 4 || this.item_.type_ == 5) {
						this.errLine_ = 16;
						int antiStateErrType = -1;
						if (this.item_.type_ == 3) {
							antiStateErrType = 0;
						} else if (this.item_.type_ == 4) {
							antiStateErrType = 3;
						}
						if (this.item_.type_ == 5) {
							antiStateErrType = 2;
						}
						fighter7.AddCommandAntiStateErr (antiStateErrType);
					}
				}
			} else if (this.processStep_ == 2 && this.form_.CheckTelop ()) {
				this.errLine_ = 17;
				// Once the messages finish, every fighter in form_.captureBox_ is removed from the
				// enemy side and from form_.process_. Then one of the item is spent.
				for (int m = 0; m < this.form_.captureBox_.Size (); m++) {
					Fighter fighter8 = (Fighter)this.form_.captureBox_.ElementAt (m);
					this.force_[1].RemoveElement (fighter8);
					this.form_.process_.RemoveElement (fighter8);
				}
				this.item_.Add (-1);
				return this.form_.PopBattleCommand ();
			}
			return true;
		}
		
		private void DrawItemEffect (Graphics g, int ofx, int ofy)
		{
			this.form_.DrawTelop (g);
			surface.GameView.AddTouch (4);
		}
		
		/// <summary>
		/// Needs no setup; ProChangeChar starts from step 0 and reads the oldForceID_ snapshot left
		/// by ProMainCommand.
		/// </summary>
		private void InitChangeChar ()
		{
		}
		
		/// <summary>
		/// Animates a party swap. A fighter whose oldForceID_ differs from its current force ID
		/// counts as changed. Step 0 sends the changed fighters off, step 1 removes them and builds
		/// the new line-up in slots, and step 2 waits for the walk-in before re-snapshotting
		/// oldForceID_ and popping.
		/// </summary>
		private bool ProChangeChar ()
		{
			this.errFunc_ = 10;
			this.errLine_ = 0;
			if (this.processStep_ == 0) {
				this.form_.DeleteTelop ();
				this.errLine_ = 1;
				string[] array = new string[]{
					"さがれ!",
					"交代だ!",
					"よくやった!"
				};
				this.errLine_ = 2;
				for (int i = 0; i < this.force_[0].Size (); i++) {
					Fighter fighter = (Fighter)this.force_ [0].ElementAt (i);
					if (fighter.oldForceID_ != fighter.model_.GetForceID ()) {
						if (!fighter.IsDead ()) {
							this.form_.AddTelop (kairo.unity.util.Language.LT (array [main.AppData.GetRandInt (array.Length)], string.Empty) + fighter.GetName ());
						}
						// Departures are staggered by 5 frames per slot before motion 3 plays.
						fighter.AddCommandWait (i * 5);
						fighter.AddCommandPlayMotion (3);
					}
				}
				this.processStep_ = 1;
			} else if (this.processStep_ == 1) {
				int num = 0;
				this.errLine_ = 3;
				// The list is walked backward so RemoveElementAt(j) does not shift fighters that
				// are still to be visited. Changed fighters leave once their script is empty or
				// they are dead, and while their sprite frame reports -99 they drift 10 left and 5
				// down each frame.
				for (int j = this.force_[0].Size () - 1; 0 <= j; j--) {
					Fighter fighter2 = (Fighter)this.force_ [0].ElementAt (j);
					if (fighter2.oldForceID_ != fighter2.model_.GetForceID ()) {
						num++;
						if (fighter2.script_.Size () == 0 || fighter2.IsDead ()) {
							this.force_[0].RemoveElementAt (j);
						} else if (fighter2.GetSprite () [0] [1] == -99) {
							fighter2.x_ -= 10f;
							fighter2.y_ += 5f;
						}
					}
				}
				this.errLine_ = 4;
				// The new line-up is built only after every changed fighter has left: first
				// main-force fighters whose ID changed, then any main-force fighter still missing.
				// The list is then sorted with ForceIDSort.
				if (num == 0) {
					this.form_.DeleteTelop ();
					this.errLine_ = 5;
					for (int k = 0; k < this.playerAllForce_.Size (); k++) {
						Fighter fighter3 = (Fighter)this.playerAllForce_.ElementAt (k);
						if (fighter3.model_.IsMainForce () && fighter3.oldForceID_ != fighter3.model_.GetForceID ()) {
							fighter3.enterBattle_ = 0;
							this.force_[0].AddElement (fighter3);
						}
					}
					this.errLine_ = 6;
					for (int l = 0; l < this.playerAllForce_.Size (); l++) {
						Fighter fighter4 = (Fighter)this.playerAllForce_.ElementAt (l);
						if (fighter4.model_.IsMainForce () && this.force_[0].IndexOf(fighter4) == -1) {
							fighter4.enterBattle_ = 0;
							this.force_[0].AddElement (fighter4);
						}
					}
					Vector v = this.force_ [0];
					data.Enemy.ForceIDSort (v);
					this.errLine_ = 7;
					// Slots are 58 pixels apart and centred for three. num2 = 58 * (3 - n) / 2
					// gives 58 for 1 fighter, 29 for 2 and 0 for 3, so with 3 fighters slot 1 sits
					// at x = 26 + 58 + 0 - 8 = 76.
					int num2 = 58 * (3 - this.force_[0].Size ()) / 2;
					int num3 = 10;
					for (int m = 0; m < this.force_[0].Size (); m++) {
						Fighter fighter5 = (Fighter)this.force_ [0].ElementAt (m);
						if (fighter5.oldForceID_ != fighter5.model_.GetForceID ()) {
							// A living newcomer starts 100 pixels left and 50 below its slot (10 *
							// -10 and 10 * 5) and walks in during step 2; a dead one is placed in
							// its slot directly.
							fighter5.x_ = (float)(26 + m * 58 + num2 - 8 + (fighter5.IsDead () ? 0 : (-10 * num3)));
							fighter5.y_ = (float)(157 + (fighter5.IsDead () ? 0 : (5 * num3)));
							fighter5.z_ = 0f;
							fighter5.AddCommandWait (m * 5);
							fighter5.AddCommandPlayMotion (9);
							string[] array2 = new string[]{
								"行け!",
								"頼むぞ!",
								"がんばれ!"
							};
							if (!fighter5.IsDead ()) {
								this.form_.AddTelop (kairo.unity.util.Language.LT (array2 [main.AppData.GetRandInt (array2.Length)], string.Empty) + fighter5.GetName ());
							}
						} else {
							// Fighters who stayed only slide along x to their new slot, so the
							// line-up re-centres around the newcomers.
							fighter5.AddCommandMoveX (26 + m * 58 + num2 - 8, 31);
						}
					}
					this.processStep_ = 2;
				}
			} else if (this.processStep_ == 2) {
				this.errLine_ = 8;
				int num4 = 0;
				// Step 2 waits until no party fighter has a script left. Meanwhile newcomers whose
				// sprite frame reports -99 move 10 right and 5 up each frame, the reverse of the
				// leaving drift.
				for (int n = 0; n < this.force_[0].Size (); n++) {
					Fighter fighter6 = (Fighter)this.force_ [0].ElementAt (n);
					if (0 < fighter6.script_.Size ()) {
						num4++;
					}
					if (fighter6.oldForceID_ != fighter6.model_.GetForceID ()) {
						if (fighter6.GetSprite () [0] [1] == -99) {
							fighter6.x_ += 10f;
							fighter6.y_ -= 5f;
						}
					}
				}
				this.errLine_ = 9;
				if (num4 == 0) {
					// Changed fighters are snapped to their exact slot on the baseline y = 157 in
					// case the drift overshot. oldForceID_ is then refreshed for everyone so the
					// next comparison starts clean.
					int num5 = 58 * (3 - this.force_[0].Size ()) / 2;
					for (int num6 = 0; num6 < this.force_[0].Size (); num6++) {
						Fighter fighter7 = (Fighter)this.force_ [0].ElementAt (num6);
						if (fighter7.oldForceID_ != fighter7.model_.GetForceID ()) {
							fighter7.x_ = (float)(26 + num6 * 58 + num5 - 8);
							fighter7.y_ = 157f;
							fighter7.z_ = 0f;
						}
					}
					for (int num7 = 0; num7 < this.playerAllForce_.Size (); num7++) {
						Fighter fighter8 = (Fighter)this.playerAllForce_.ElementAt (num7);
						fighter8.oldForceID_ = fighter8.model_.GetForceID ();
					}
					return this.form_.PopBattleCommand ();
				}
			}
			return true;
		}
		
		/// <summary>
		/// Only the pending messages are drawn while the swap animates.
		/// </summary>
		private void DrawChangeChar (Graphics g, int x, int y)
		{
			this.form_.DrawTelop (g);
			surface.GameView.AddTouch (4);
		}
		
		/// <summary>
		/// Sets up the victory screen. The whole party is sorted by force ID in place, and one row
		/// record is built per fighter with its grid position, animation state, experience to gain
		/// and a copy of its stats, so the level-up window can show the gains.
		/// </summary>
		private void InitWin ()
		{
			this.errFunc_ = 11;
			this.errLine_ = 0;
			this.form_.SetSoftLabel (main.AppData.softLabels_ [0], main.AppData.softLabels_ [0], null, null);
			BattleCommand.apdat_.PlayBgm (-1);
			BattleCommand.apdat_.PlaySe (20);
			this.frame_ = 0;
			int num = 0;
			Vector vector = this.playerAllForce_;
			// Exchange sort on force ID, ascending: every later fighter with a smaller ID is
			// swapped into position i. This reorders playerAllForce_ itself.
			for (int i = 0; i < vector.Size () - 1; i++) {
				for (int j = vector.Size () - 1; j > i; j--) {
					Fighter fighter = (Fighter)vector.ElementAt (i);
					Fighter fighter2 = (Fighter)vector.ElementAt (j);
					if (fighter.model_.GetForceID () > fighter2.model_.GetForceID ()) {
						vector.SetElementAt (fighter2, i);
						vector.SetElementAt (fighter, j);
					}
				}
			}
			this.errLine_ = 1;
			for (int k = 0; k < vector.Size (); k++) {
				Fighter fighter3 = (Fighter)vector.ElementAt (k);
				// workExp_ keeps experience in hundredths, so the bar can fill smoothly while
				// ProWin adds eased fractions.
				fighter3.model_.workExp_ = fighter3.model_.exp_ * 100;
				if (fighter3.IsDead () || fighter3.enterBattle_ == 1) {
					continue;
				}
				num++;
			}
			this.errLine_ = 2;
			int num2 = this.form_.totalExp_;
			// A battle worth 0 experience is raised to 1 so every living fighter still gains
			// something.
			if (num2 <= 0) {
				num2 = 1;
			}
			this.vec_ = new Vector ();
			for (int l = 0; l < vector.Size (); l++) {
				// Rows form columns of five: fighter 7 goes to column 7 / 5 = 1 at x 86 and row 7
				// % 5 = 2 at y 64.
				int num3 = l / 5 * 86;
				int num4 = l % 5 * 32;
				int num5 = 0;
				int num6 = l * 2;
				int num7 = -60;
				int num8 = 0;
				int num9 = 0;
				Fighter fighter4 = (Fighter)vector.ElementAt (l);
				int num10 = num2;
				// The share is scaled by personality ratio 7 when it is positive: 300 at 150 gives
				// 450. Dead fighters get 0, and fighters with enterBattle_ == 1 get a quarter but
				// never less than 1, so 3 becomes 0 and is raised to 1.
				int personalityRatio = fighter4.model_.GetPersonalityRatio (7);
				if (0 < personalityRatio) {
					num10 = num10 * personalityRatio / 100;
				}
				if (fighter4.IsDead ()) {
					num10 = 0;
				} else if (fighter4.enterBattle_ == 1) {
					num10 /= 4;
					if (num10 <= 0) {
						num10 = 1;
					}
				}
				// The stats are copied before any experience is added, so the level-up window can
				// subtract old values from new ones.
				int[] array = new int[fighter4.model_.GetParamPlane ().Length];
				for (int m = 0; m < array.Length; m++) {
					array [m] = fighter4.model_.GetParamPlane () [m];
				}
				// Record layout: [0] x, [1] y, [2] slide-in offset from -60, [3] entry delay of l
				// * 2 frames, [4] slide easing step, [5] starts at 2 and selects the sprite set
				// and draw mode, [6] animation frame, [7] experience to gain, [8] levels gained,
				// [9] skill count before the gain.
				this.vec_.AddElement (new object[] {
					new int[] {
						num3,
						num4,
						num7,
						num6,
						num5,
						2,
						num8,
						num10,
						num9,
						fighter4.model_.GetSkillIndex().Size()
					},
					fighter4,
					array
				});
			}
			this.form_.DeleteTelop ();
			this.form_.AddTelop (string.Empty);
			this.form_.AddTelop ("勝利しました!!");
			this.form_.endState_ = 1;
		}
		
		/// <summary>
		/// Runs the victory sequence. Step 0 waits for the message, 1 opens the window, 2 slides
		/// the rows in, 3 counts experience up, 4 and 5 show each fighter that levelled up, and 6
		/// waits for a final confirm. A confirm press skips most animations.
		/// </summary>
		private bool ProWin ()
		{
			this.errFunc_ = 12;
			this.errLine_ = 0;
			// These locals are the record slots used here: 2 offset, 3 delay, 4 easing step, 5
			// sprite set, 6 frame, 7 experience, 8 levels gained.
			int num = 2;
			int num2 = 3;
			int num3 = 4;
			int num4 = 5;
			int num5 = 6;
			int num6 = 7;
			int num7 = 8;
			// value1_ drives blinking: value1_ / 8 % 2 is 0 for 8 frames and 1 for the next 8.
			this.value1_ = (this.value1_ + 1) % 2147483647;
			for (int i = 0; i < this.vec_.Size (); i++) {
				object[] array = (object[])this.vec_.ElementAt (i);
				int[] array2 = (int[])array [0];
				Fighter fighter = (Fighter)array [1];
				if (fighter.IsDead() || fighter.enterBattle_ == 1)
				{
					continue;
				}
				// Living fighters who took part cycle their sprite frame within the frame count of
				// the sprite set in slot 5; others stay still.
				array2 [num5] = (array2 [num5] + 1) % BattleCommand.apdat_.resEnemy_.seb [array2 [num4]].GetMaxFrame ();
			}
			this.errLine_ = 1;
			// Confirm is ignored in step 0 so the press that closes the message does not also skip
			// the next step.
			bool flag = this.processStep_ != 0 && BattleCommand.canvas_.CheckKeyPulse (1048576);
			if (this.processStep_ == 0) {
				this.errLine_ = 2;
				if (this.form_.CheckTelop () || this.form_.IsExAutoBattle ()) {
					this.processStep_ = 1;
					BattleCommand.apdat_.PlayBgm (6);
				}
			} else if (this.processStep_ == 1) {
				this.errLine_ = 3;
				this.frame_++;
				// The window opens over 7 frames, as soon as frame_ passes 6, or at once on
				// confirm.
				if (6 < this.frame_ || flag) {
					this.frame_ = 0;
					this.processStep_ = 2;
				}
			} else if (this.processStep_ == 2) {
				this.errLine_ = 4;
				if (flag) {
					for (int j = 0; j < this.vec_.Size (); j++) {
						object[] array3 = (object[])this.vec_.ElementAt (j);
						int[] array4 = (int[])array3 [0];
						array4 [num] = 0;
						array4 [num3] = 8;
					}
				}
				else
				{
					for (int k = 0; k < this.vec_.Size (); k++) {
						object[] array5 = (object[])this.vec_.ElementAt (k);
						int[] array6 = (int[])array5 [0];
						// Each row waits out its own delay before sliding; row l starts after l *
						// 2 + 1 frames. It then eases from -60 to 0 over 8 steps. Confirm puts
						// every row in place and its easing step at 8.
						array6 [num2]--;
						if (array6 [num2] < 0) {
							array6 [num] = kairo.unity.graph.Graph.Easing (-60, 0, 8, array6 [num3], 80);
							array6 [num3]++;
						}
					}
				}
				this.errLine_ = 5;
				bool flag2 = true;
				for (int l = 0; l < this.vec_.Size (); l++) {
					object[] array7 = (object[])this.vec_.ElementAt (l);
					int[] array8 = (int[])array7 [0];
					if (array8 [num] != 0) {
						flag2 = false;
					}
				}
				if (flag2) {
					this.processStep_ = 3;
				}
			} else if (this.processStep_ == 3) {
				this.errLine_ = 6;
				int num8 = 20;
				// Experience is counted in over 20 frames. Each frame adds the rise of the eased
				// curve between frame_ - 1 and frame_, in hundredths. On confirm the remaining
				// frames run in one update, since num9 = 20 - frame_.
				if (this.frame_ <= num8) {
					int num9 = 1;
					if (flag) {
						num9 = num8 - this.frame_;
					}
					this.errLine_ = 7;
					for (int m = 0; m < num9; m++) {
						for (int n = 0; n < this.vec_.Size (); n++) {
							// Frame 0 adds nothing because there is no earlier curve point; it
							// only advances the counter.
							if (this.frame_ > 0) {
								object[] array9 = (object[])this.vec_.ElementAt (n);
								int[] array10 = (int[])array9 [0];
								Fighter fighter2 = (Fighter)array9 [1];
								int num10 = kairo.unity.graph.Graph.Easing (0, array10 [num6] * 100, num8, this.frame_ - 1, 0);
								int num11 = kairo.unity.graph.Graph.Easing (0, array10 [num6] * 100, num8, this.frame_, 0);
								int num12 = num11 - num10;
								if (num12 >= 0) {
									// workExp_ gets the full hundredths while AddExp gets whole
									// points, for example 250 hundredths becomes AddExp(2). Any
									// level gained switches the sprite set to 32 and restarts its
									// frame.
									fighter2.model_.workExp_ += num12;
									int num13 = array10 [num7];
									array10 [num7] += fighter2.model_.AddExp (num12 / 100);
									if (num13 != array10 [num7] && array10 [num4] != 32) {
										array10 [num4] = 32;
										array10 [num5] = 0;
									}
								}
							}
						}
						this.frame_++;
					}
				} else {
					this.errLine_ = 8;
					this.blink_ = true;
					// After counting, a confirm finds the first fighter that gained levels and
					// opens its window in step 4, or goes to the summary in step 6 when nobody
					// levelled.
					if (flag) {
						this.blink_ = false;
						this.focus_ = -1;
						for (int num14 = 0; num14 < this.vec_.Size (); num14++) {
							object[] array11 = (object[])this.vec_.ElementAt (num14);
							int[] array12 = (int[])array11 [0];
							if (0 < array12 [num7]) {
								this.focus_ = num14;
								break;
							}
						}
						if (this.focus_ != -1) {
							this.frame_ = 0;
							this.processStep_ = 4;
						} else {
							this.processStep_ = 6;
						}
					}
				}
			} else if (this.processStep_ == 4) {
				this.errLine_ = 9;
				this.frame_++;
				// Opens the fighter's window over 7 frames, or at once on confirm, and plays sound
				// 16 when it is open.
				if (6 < this.frame_ || flag) {
					BattleCommand.apdat_.PlaySe (16);
					this.frame_ = 0;
					this.processStep_ = 5;
				}
			} else if (this.processStep_ == 5) {
				this.errLine_ = 10;
				this.frame_ = (this.frame_ + 1) % 2147483647;
				this.blink_ = (20 < this.frame_);
				// The level-up window accepts confirm only after 20 frames; an earlier confirm
				// jumps frame_ to 20, which ends the stat animations. On leaving, event 195 runs
				// for fighters whose IsGrowUp is true, and the next fighter with levels is found.
				if (20 < this.frame_ && flag) {
					object[] array13 = (object[])this.vec_.ElementAt (this.focus_);
					Fighter fighter3 = (Fighter)array13 [1];
					if (fighter3.model_.IsGrowUp ()) {
						BattleCommand.apdat_.eventList_ [195].ExeEvent (fighter3.model_.name_);
					}
					this.focus_++;
					bool flag3 = false;
					while (this.focus_ < this.vec_.Size ()) {
						object[] array14 = (object[])this.vec_.ElementAt (this.focus_);
						int[] array15 = (int[])array14 [0];
						if (0 < array15 [num7]) {
							flag3 = true;
							break;
						}
						this.focus_++;
					}
					if (flag3) {
						this.frame_ = 0;
					} else {
						this.frame_ = 0;
						this.processStep_ = 6;
					}
				} else if (flag) {
					this.frame_ = 20;
				}
			} else if (this.processStep_ == 6) {
				this.errLine_ = 10;
				this.blink_ = true;
				if (flag) {
					// In extended auto battle the final confirm returns false instead of popping
					// this command.
					if (this.form_.IsExAutoBattle ()) {
						return false;
					}
					return this.form_.PopBattleCommand ();
				}
			}
			return true;
		}
		
		/// <summary>
		/// Draws the victory screen in absolute coordinates: a dimmed backdrop after step 0, the
		/// experience window with one row per fighter, and the level-up window in steps 4 and 5.
		/// The caller's origin is restored in the finally block.
		/// </summary>
		private void DrawWin (Graphics g, int ofx, int ofy)
		{
			surface.GameView.AddTouch (4);
			this.errFunc_ = 13;
			this.errLine_ = 0;
			if (!this.form_.IsExAutoBattle ()) {
				this.form_.DrawTelop (g);
			}
			int originX = g.GetOriginX ();
			int originY = g.GetOriginY ();
			g.SetOrigin (0f, 0f);
			try {
				if (this.processStep_ != 0) {
					// Fills the whole game area in black under render mode 1 to dim the battle
					// behind the window, then resets the render mode.
					g.SetRenderMode (1, 128, 127);
					g.SetColor (0, 0, 0);
					g.FillRect (0f, 0f, (float)this.view_.GetGameWidth (), (float)this.view_.GetGameHeight ());
					g.SetRenderMode ();
				}
				this.errLine_ = 1;
				// Local names for the record slots used while drawing: 0 x, 1 y, 2 offset, 4
				// easing step, 5 sprite set, 6 frame, 7 experience, 8 levels gained, 9 old skill
				// count.
				int num = 0;
				int num2 = 1;
				int num3 = 2;
				int num4 = 4;
				int num5 = 5;
				int num6 = 6;
				int num7 = 7;
				int num8 = 8;
				int num9 = 9;
				if (this.processStep_ == 1) {
					this.errLine_ = 2;
					form.SubForm.DrawMoveWindow (g, "経験値ゲット!", 0, 190, 187, this.frame_, 6, false);
				} else if (this.processStep_ == 2 || this.processStep_ == 3 || this.processStep_ == 4 || this.processStep_ == 5 || this.processStep_ == 6) {
					this.errLine_ = 3;
					int[] array = form.SubForm.DrawMoveWindow (g, (this.processStep_ == 6) ? "戦闘終了" : "経験値ゲット!", 0, 190, 187, false);
					g.SetOrigin ((float)array [0], (float)array [1]);
					for (int i = 0; i < this.vec_.Size (); i++) {
						object[] array2 = (object[])this.vec_.ElementAt (i);
						int[] array3 = (int[])array2 [0];
						Fighter fighter = (Fighter)array2 [1];
						// The portrait is clipped to its 30-pixel box, so the slide-in offset
						// reveals it gradually from the left.
						g.SetClip ((float)(array3 [num] + 10), (float)(array3 [num2] + 20), 30f, 30f);
						g.SetColor (fighter.IsDead () ? Graphics.GetColorOfRGB (85, 92, 188) : Graphics.GetColorOfRGB (153, 172, 237));
						g.FillRect ((float)(array3 [num] + array3 [num3] + 10), (float)(array3 [num2] + 20), 30f, 30f);
						fighter.model_.Draw (g, array3 [num] + array3 [num3] + 15 + 10, array3 [num2] + 20 + 30 - 2 + ((fighter.model_.size_ == 2) ? 20 : 0), 0, array3 [num5], array3 [num6]);
						if (fighter.IsDead ()) {
							BattleCommand.apdat_.DrawBalloon (g, 0, array3 [num] + array3 [num3] + 15 + 10, array3 [num2] + 20 + 30 - 2 - 8);
						}
						g.ClearClip ();
						data.Enemy model_ = fighter.model_;
						if (this.processStep_ == 6) {
							BattleCommand.apdat_.resCom_.DrawSeb (g, (float)(array3 [num] + 10 + 32), (float)(array3 [num2] + 20 + 10), 15);
							// The summary draws the level with number image 48 when levels were
							// gained and 49 otherwise, plus an extra mark when ChekcLimit is true.
							BattleCommand.apdat_.DrawNumImage (g, (0 < array3 [num8]) ? 48 : 49, (long)model_.Lv_, array3 [num] + 10 + 48, array3 [num2] + 20 + 9);
							if (model_.ChekcLimit ()) {
								BattleCommand.apdat_.resCom_.DrawSeb (g, (float)(array3 [num] + 10 + 48 + 16 + 2), (float)(array3 [num2] + 20 + 9 - 2), 84);
							}
						} else {
							// The bar shows progress within the current level in hundredths. For a
							// 200-point level span (20000) with 10000 earned, the value is 10000 *
							// 105 / 20000 = 52, and it is clamped to 0 to 100.
							int num10 = (data.Enemy.GetLvExp (model_.Lv_ + 1) - data.Enemy.GetLvExp (model_.Lv_)) * 100;
							int num11 = model_.workExp_ - data.Enemy.GetLvExp (model_.Lv_) * 100;
							int num12 = num11 * 105 / num10;
							if (100 <= num12) {
								num12 = 100;
							}
							if (num12 <= 0) {
								num12 = 0;
							}
							g.SetClip ((float)(array3 [num] + 10 + 31), (float)(array3 [num2] + 20 + 8), 50f, 20f);
							int num13 = kairo.unity.graph.Graph.Easing (-50, 0, 8, array3 [num4], 80);
							// The gained amount is drawn only for fighters with something to gain,
							// and it slides in from 50 pixels left with the row's easing step.
							if (0 < array3 [num7]) {
								BattleCommand.apdat_.resCom_.DrawSeb (g, (float)(array3 [num] + 10 + 31 + num13), (float)(array3 [num2] + 20 + 10 + 1), 49, 14);
								BattleCommand.apdat_.DrawNumImage (g, 49, (long)array3 [num7], array3 [num] + 10 + 31 + 9 + num13, array3 [num2] + 20 + 10);
							}
							num13 = kairo.unity.graph.Graph.Easing (-50, 0, 8, array3 [num4], 80);
							BattleCommand.apdat_.DrawMater (g, BattleCommand.apdat_.resWindowItem_, 6, array3 [num] + 10 + 31 + num13, array3 [num2] + 20 + 20, num12);
							g.ClearClip ();
							// During counting, a blinking marker shows on rows that have already
							// gained a level.
							if (this.processStep_ == 3 && this.value1_ / 8 % 2 == 0 && 0 < array3 [num8]) {
								BattleCommand.apdat_.resCom_.DrawSeb (g, (float)(array3 [num] + 10 + 32), (float)(array3 [num2] + 20), 16);
							}
						}
					}
					this.errLine_ = 4;
					if (this.processStep_ == 3 || this.processStep_ == 6) {
						if (this.blink_ && this.value1_ / 8 % 2 == 0) {
							BattleCommand.apdat_.resCom_.DrawSeb (g, 178f, 178f, 19, 3);
						}
					}
					g.SetOrigin (0f, 0f);
					if (this.processStep_ == 4) {
						this.errLine_ = 5;
						object[] array4 = (object[])this.vec_.ElementAt (this.focus_);
						Fighter fighter2 = (Fighter)array4 [1];
						form.SubForm.DrawMoveWindow (g, fighter2.GetName (), 0, 190, 109, this.frame_, 6, false);
					} else if (this.processStep_ == 5) {
						this.errLine_ = 6;
						int num14 = 190;
						int num15 = 109;
						object[] array5 = (object[])this.vec_.ElementAt (this.focus_);
						int[] array6 = (int[])array5 [0];
						Fighter fighter3 = (Fighter)array5 [1];
						int[] array7 = (int[])array5 [2];
						array = form.SubForm.DrawMoveWindow (g, fighter3.GetName (), 0, num14, num15, false);
						g.SetOrigin ((float)array [0], (float)array [1]);
						if (fighter3.model_.IsGrowUp ()) {
							BattleCommand.apdat_.resCom_.DrawSeb (g, -13f, 10f, 83);
						}
						// Six stats are shown in pairs: array8 holds the ids for GetParamName and
						// array9 the matching indexes into the stat array.
						int[] array8 = new int[]{
							0,
							1,
							2,
							3,
							4,
							6
						};
						int[] array9 = new int[]{
							0,
							2,
							4,
							6,
							8,
							10
						};
						g.SetColor (255, 255, 255);
						string text = kairo.unity.util.Language.LT ("LV <0>になった", (long)fighter3.model_.Lv_);
						g.DrawString (text, (float)(num14 / 2), 19f, 2);
						this.errLine_ = 7;
						int[] paramPlane = fighter3.model_.GetParamPlane ();
						for (int j = 0; j < array8.Length; j++) {
							int num16 = j % 2 * 84;
							int num17 = j / 2 * 17;
							g.SetColor (170, 197, 255);
							g.DrawString (data.Enemy.GetParamName (array8 [j], false), (float)(23 + num16), (float)(36 + num17));
							// The gain is the current stat minus the copy taken in InitWin. Each
							// positive gain slides up into place, and lower rows start further
							// down ((j + 1) * 20 pixels), so the numbers settle one after another
							// over 20 frames.
							int num18 = paramPlane [array9 [j]] - array7 [array9 [j]];
							if (0 < num18) {
								g.SetClip ((float)(63 + num16), (float)(30 + num17), 41f, 20f);
								int num19 = kairo.unity.graph.Graph.Easing ((j + 1) * 20, 0, 20, this.frame_, 80);
								g.SetColor (255, 255, 255);
								g.DrawString ("+" + num18, (float)(65 + num16), (float)(36 + num17 + num19));
								g.ClearClip ();
							}
						}
						this.errLine_ = 8;
						// A new skill is shown when the skill list grew since InitWin, using the
						// last entry in the list.
						if (array6 [num9] < fighter3.model_.GetSkillIndex().Size() && 0 < fighter3.model_.GetSkillIndex().Size()) {
							g.SetClip (0f, 83f, (float)num14, 22f);
							int[] array10 = (int[])fighter3.model_.GetSkillIndex().LastElement();
							g.SetColor (255, 255, 255);
							g.DrawString (kairo.unity.util.Language.LT ("<0>を覚えた", BattleCommand.apdat_.skillList_ [array10 [0]].name_), 95f, (float)(87 + kairo.unity.graph.Graph.Easing (array8.Length * 20, 0, 20, this.frame_, 80)), 2);
							g.ClearClip ();
						}
						this.errLine_ = 9;
						if (this.blink_ && this.value1_ / 8 % 2 == 0) {
							BattleCommand.apdat_.resCom_.DrawSeb (g, 179f, 100f, 19, 3);
						}
					}
				}
			} finally {
				g.SetOrigin ((float)originX, (float)originY);
			}
		}
		
		/// <summary>
		/// Builds the skill child for fighter f, whose party index is inputChar, so the child can
		/// highlight that fighter and write its choice back into f.subCommand_ and
		/// f.commandTarget_.
		/// </summary>
		private static BattleCommand CreateSkillCommand (Fighter f, int inputChar)
		{
			return new BattleCommand (6) {
				targetFighter_ = f,
				inputChar_ = inputChar
			};
		}
		
		/// <summary>
		/// Loads the fighter's skills into six-entry pages and puts the cursor back on its last
		/// choice. result_ is preset to 1 so that every exit except a confirmed target reports 'not
		/// chosen' to ProInput.
		/// </summary>
		private void InitSkill ()
		{
			this.errFunc_ = 14;
			this.errLine_ = 0;
			this.form_.DeleteTelop ();
			Vector skillIndex = this.targetFighter_.model_.GetSkillIndex ();
			if (0 < skillIndex.Size ()) {
				this.errLine_ = 1;
				int num = 6;
				int num2 = main.AppData.GetPageMax (skillIndex.Size (), 6);
				this.dVec_ = new Vector[num2];
				for (int i = 0; i < this.dVec_.Length; i++) {
					this.dVec_ [i] = new Vector ();
				}
				this.errLine_ = 2;
				int num3 = 0;
				for (int j = 0; j < skillIndex.Size (); j++) {
					this.dVec_ [num3].AddElement (BattleCommand.apdat_.skillList_ [((int[])skillIndex.ElementAt (j)) [0]]);
					if ((j + 1) % num == 0) {
						num3++;
					}
				}
				this.errLine_ = 3;
				// Reverses the flat index stored at step 3: subCommand_ 8 gives page 8 / 6 = 1 and
				// cell 8 % 6 = 2, which is column 0 and row 1.
				this.page_ = this.targetFighter_.subCommand_ / num;
				this.focusX_ = this.targetFighter_.subCommand_ % num % 2;
				this.focusY_ = this.targetFighter_.subCommand_ % num / 2;
				this.targetFighter_.commandTarget_ = 0;
			} else {
				this.errLine_ = 4;
				this.form_.AddTelop (string.Empty);
				this.form_.AddTelop ("とくぎを覚えていません");
				// With no skills dVec_ stays unset, which is why this path goes straight to step
				// 4, where only the message is handled before popping.
				this.processStep_ = 4;
			}
			this.result_ = 1;
		}
		
		/// <summary>
		/// Handles skill choice. Step 0 is the paged list with an MP check, step 1 waits on the
		/// not-enough-MP message, step 2 picks targets, step 3 stores the choice and pops with
		/// result_ 0, and step 4 waits on the no-skill message.
		/// </summary>
		private bool ProSkill ()
		{
			this.errFunc_ = 15;
			this.errLine_ = 0;
			if (this.processStep_ == 0) {
				this.errLine_ = 1;
				// Event 185 is run on every frame the list is shown.
				BattleCommand.apdat_.eventList_ [185].ExeEvent ();
				this.errLine_ = 2;
				this.form_.SetSoftLabel (main.AppData.softLabels_ [0], main.AppData.softLabels_ [3], null, null);
				this.AddFocus (0, this.inputChar_);
				// A single empty page has nothing to choose, so confirm or cancel just leaves with
				// result_ 1.
				if (this.dVec_.Length == 1 && this.dVec_ [0].Size () <= 0) {
					this.errLine_ = 3;
					if (BattleCommand.canvas_.CheckKeyPulse (1048576) || BattleCommand.apdat_.IsPushSoftLabel (3)) {
						this.result_ = 1;
						this.targetFighter_.subCommand_ = 0;
						return this.form_.PopBattleCommand ();
					}
				} else {
					this.errLine_ = 4;
					if (BattleCommand.canvas_.CheckKeyRepeat (65536)) {
						this.focusX_--;
						if (this.focusX_ < 0) {
							this.focusX_ = 1;
							this.page_ = (this.page_ - 1 + this.dVec_.Length) % this.dVec_.Length;
						}
					}
					if (BattleCommand.canvas_.CheckKeyRepeat (262144)) {
						this.focusX_++;
						if (1 < this.focusX_) {
							this.focusX_ = 0;
							this.page_ = (this.page_ + 1 + this.dVec_.Length) % this.dVec_.Length;
						}
					}
					this.errLine_ = 5;
					int num = 3;
					if (BattleCommand.canvas_.CheckKeyRepeat (131072)) {
						this.focusY_ = (this.focusY_ - 1 + num) % num;
					}
					if (BattleCommand.canvas_.CheckKeyRepeat (524288)) {
						this.focusY_ = (this.focusY_ + 1 + num) % num;
					}
					this.errLine_ = 6;
					if (BattleCommand.canvas_.CheckKeyPulse (1048576)) {
						int num2 = this.focusY_ * 2 + this.focusX_;
						if (num2 < this.dVec_ [this.page_].Size ()) {
							this.errLine_ = 7;
							data.Skill skill = (data.Skill)this.dVec_ [this.page_].ElementAt (num2);
							// A skill is accepted only when its useMP_ is at most the fighter's
							// current parameter 1. Enemy-targeting skills (target type 0) start on
							// the first living enemy.
							if (skill.useMP_ <= this.targetFighter_.GetNowParam (1)) {
								this.target_ = 0;
								this.errLine_ = 8;
								if (skill.GetTargetType () == 0) {
									while (true) {
										Fighter fighter = (Fighter)this.force_ [1].ElementAt (this.target_);
										if (!fighter.IsDead ()) {
											break;
										}
										this.target_ = (this.target_ + 1 + this.force_[1].Size ()) % this.force_[1].Size ();
									}
								}
								this.processStep_ = 2;
							} else {
								this.form_.DeleteTelop ();
								this.form_.AddTelop (string.Empty);
								this.form_.AddTelop ("MPがたりません");
								this.processStep_ = 1;
							}
						}
					} else if (BattleCommand.apdat_.IsPushSoftLabel (3)) {
						this.result_ = 1;
						this.targetFighter_.subCommand_ = 0;
						return this.form_.PopBattleCommand ();
					}
				}
			} else if (this.processStep_ == 1) {
				this.form_.SetSoftLabel (main.AppData.softLabels_ [0], main.AppData.softLabels_ [0], null, null);
				if (this.form_.CheckTelop ()) {
					this.processStep_ = 0;
				}
			} else if (this.processStep_ == 2) {
				this.errLine_ = 10;
				this.form_.SetSoftLabel (main.AppData.softLabels_ [0], main.AppData.softLabels_ [3], null, null);
				data.Skill skill2 = (data.Skill)this.dVec_ [this.page_].ElementAt (this.focusY_ * 2 + this.focusX_);
				this.errLine_ = 11;
				// Target type 1 aims at the party: range_ 1 covers every living member, while
				// single targeting moves one slot at a time and can land on dead members.
				if (skill2.GetTargetType () == 1) {
					this.errLine_ = 12;
					if (skill2.range_ == 1) {
						this.errLine_ = 13;
						for (int i = 0; i < this.force_[0].Size (); i++) {
							Fighter fighter2 = (Fighter)this.force_ [0].ElementAt (i);
							if (fighter2.IsDead ()) {
								continue;
							}
							fighter2.inputFocusChar_ = 2;
							this.AddFocus (0, i);
						}
						if (BattleCommand.canvas_.CheckKeyPulse (1048576)) {
							this.processStep_ = 3;
						}
					} else {
						this.errLine_ = 14;
						int num3 = this.force_[0].Size ();
						if (BattleCommand.canvas_.CheckKeyRepeat (262144) || BattleCommand.canvas_.CheckKeyRepeat (524288)) {
							this.target_ = (this.target_ + 1 + num3) % num3;
						}
						if (BattleCommand.canvas_.CheckKeyRepeat (65536) || BattleCommand.canvas_.CheckKeyRepeat (131072)) {
							this.target_ = (this.target_ - 1 + num3) % num3;
						}
						this.errLine_ = 15;
						for (int j = 0; j < this.force_[0].Size (); j++) {
							Fighter fighter3 = (Fighter)this.force_ [0].ElementAt (j);
							fighter3.inputFocusChar_ = ((j == this.target_) ? 2 : 1);
							if (j == this.target_) {
								this.AddFocus (0, this.target_);
							}
						}
						if (BattleCommand.canvas_.CheckKeyPulse (1048576)) {
							this.processStep_ = 3;
						}
					}
				} else if (skill2.GetTargetType () == 0) {
					// Target type 0 aims at enemies: range_ 1 highlights all living ones, and
					// single targeting skips dead enemies in both directions.
					Vector vector = this.force_ [1];
					this.errLine_ = 16;
					if (skill2.range_ == 1) {
						this.errLine_ = 17;
						for (int k = 0; k < vector.Size (); k++) {
							Fighter fighter4 = (Fighter)vector.ElementAt (k);
							if (fighter4.IsDead ()) {
								continue;
							}
							this.AddFocus (1, k);
						}
						this.errLine_ = 18;
						if (BattleCommand.canvas_.CheckKeyPulse (1048576)) {
							this.processStep_ = 3;
						}
					} else {
						this.errLine_ = 19;
						if (BattleCommand.canvas_.CheckKeyRepeat (262144) || BattleCommand.canvas_.CheckKeyRepeat (524288)) {
							while (true) {
								this.target_ = (this.target_ + 1 + vector.Size ()) % vector.Size ();
								Fighter fighter5 = (Fighter)vector.ElementAt (this.target_);
								if (!fighter5.IsDead ()) {
									break;
								}
							}
						}
						this.errLine_ = 20;
						if (BattleCommand.canvas_.CheckKeyRepeat (65536) || BattleCommand.canvas_.CheckKeyRepeat (131072)) {
							while (true) {
								this.target_ = (this.target_ - 1 + vector.Size ()) % vector.Size ();
								Fighter fighter6 = (Fighter)vector.ElementAt (this.target_);
								if (!fighter6.IsDead ()) {
									break;
								}
							}
						}
						this.AddFocus (1, this.target_);
						if (BattleCommand.canvas_.CheckKeyPulse (1048576)) {
							this.processStep_ = 3;
						}
					}
				} else {
					// Any other target type goes back to the list.
					this.processStep_ = 0;
				}
				if (BattleCommand.apdat_.IsPushSoftLabel (3)) {
					this.processStep_ = 0;
				}
			} else if (this.processStep_ == 3) {
				// Stores the choice as one flat index, page * 6 + row * 2 + column; page 1, row 1,
				// column 0 gives 8, the value InitSkill turns back into page and cursor.
				this.targetFighter_.subCommand_ = this.page_ * 6 + this.focusY_ * 2 + this.focusX_;
				this.targetFighter_.commandTarget_ = this.target_;
				this.result_ = 0;
				return this.form_.PopBattleCommand ();
			} else if (this.processStep_ == 4) {
				this.form_.SetSoftLabel (main.AppData.softLabels_ [0], main.AppData.softLabels_ [0], null, null);
				if (this.form_.CheckTelop ()) {
					return this.form_.PopBattleCommand ();
				}
			}
			return true;
		}
		
		/// <summary>
		/// Draws the skill step: the paged list, the MP or no-skill message, or the target panel,
		/// where target type 1 uses the party side.
		/// </summary>
		private void DrawSkill (Graphics g, int ofx, int ofy)
		{
			if (this.processStep_ == 0) {
				this.DrawBottomList (g, 1, ofx, ofy);
			}
			if (this.processStep_ == 1) {
				this.form_.DrawTelop (g);
				surface.GameView.AddTouch (4);
			}
			if (this.processStep_ == 2) {
				data.Skill skill = (data.Skill)this.dVec_ [this.page_].ElementAt (this.focusY_ * 2 + this.focusX_);
				this.DrawBottomTarget (g, (skill.GetTargetType () == 1) ? 0 : 1, skill.range_ == 1, ofx, ofy, skill.name_);
			} else if (this.processStep_ == 4) {
				this.form_.DrawTelop (g);
				surface.GameView.AddTouch (4);
			}
		}
		
		/// <summary>
		/// Draws a paged two-column list at the given offset. DrawBottomList does not undo its
		/// origin shift; Draw restores the origin afterwards. type 0 shows consumables with their
		/// count, type 1 skills with their MP cost, and the focused entry's explanation goes under
		/// the divider.
		/// </summary>
		private void DrawBottomList (Graphics g, int type, int ofx, int ofy)
		{
			g.SetOrigin ((float)(g.GetOriginX () + ofx), (float)(g.GetOriginY () + ofy));
			// A page counter with left and right touch arrows appears only when there is more than
			// one page.
			if (1 < this.dVec_.Length) {
				g.SetColor (11, 62, 99);
				g.DrawRect (80f, -14f, 86f, 14f);
				g.SetColor (126, 193, 241);
				g.FillRect (81f, -13f, 85f, 13f);
				this.AddTouchLR (g, 89, -18, 69);
				BattleCommand.apdat_.resCom_.DrawSeb (g, 120f, -11f, 49, 16);
				BattleCommand.apdat_.DrawNumImage (g, 49, (long)(this.page_ + 1), 118, -11, 0, 4);
				BattleCommand.apdat_.DrawNumImage (g, 49, (long)this.dVec_.Length, 143, -11, 0, 4);
			}
			int num = 6;
			string text = null;
			for (int i = 0; i < num; i++) {
				// Cell i sits at column i % 2 (117 pixels apart) and row i / 2 (16 pixels apart);
				// cell 3 is at x 117, y 16. Its touch id, group 1966080 with i, becomes focusY_ =
				// i / 2 and focusX_ = i % 2 in SetTouchValue.
				int num2 = i % 2 * 117;
				int num3 = i / 2 * 16;
				bool flag = this.focusX_ == i % 2 && this.focusY_ == i / 2;
				if (flag) {
					g.SetColor (main.AppData.COLOR_COMMAND_BG);
					g.FillRect ((float)(4 + num2), (float)(7 + num3), 109f, 15f);
					BattleCommand.apdat_.resCom_.DrawSeb (g, (float)(117 + num2), (float)(14 + num3 + 3), 5);
				}
				surface.GameView.AddTouch (g, 25, 4 + num2, 7 + num3, 109, 15, 1966080 | i, kairo.unity.surface.TouchOption.Create ().Margin (7, 7, 7, 7));
				g.SetColor (flag ? Graphics.GetColorOfRGB (0, 0, 0) : Graphics.GetColorOfRGB (255, 255, 255));
				// All six cells get a highlight and a touch area, but only those holding an entry
				// get text.
				if (i < this.dVec_ [this.page_].Size ()) {
					string text2 = string.Empty;
					int num4 = 0;
					if (type == 0) {
						data.Consumables consumables = (data.Consumables)this.dVec_ [this.page_].ElementAt (i);
						text2 = consumables.name_;
						num4 = consumables.GetNum ();
						if (flag) {
							text = consumables.explain_;
						}
					} else if (type == 1) {
						data.Skill skill = (data.Skill)this.dVec_ [this.page_].ElementAt (i);
						text2 = skill.name_;
						num4 = skill.useMP_;
						if (flag) {
							text = skill.GetExplain ();
						}
					}
					g.DrawString (text2, (float)(6 + num2), (float)(9 + num3));
					g.SetColor (flag ? Graphics.GetColorOfRGB (0, 0, 0) : Graphics.GetColorOfRGB (191, 195, 98));
					g.DrawString ((long)num4, (float)(109 + num2), (float)(9 + num3), 4);
				}
			}
			g.SetColor (11, 62, 99);
			g.FillRect (0f, 55f, 240f, 1f);
			g.SetColor (71, 108, 135);
			g.FillRect (0f, 56f, 240f, 1f);
			if (text != null) {
				g.SetColor (main.AppData.COLOR_FONT_GRAY);
				g.DrawString (text, 120f, 60f, 2);
			}
		}
		
		/// <summary>
		/// Draws the fighters of one side as 16-pixel rows, highlighted when they are the target or
		/// when targetAll covers living fighters. Below the divider it shows the passed text for
		/// the party side, or level details of the target for the enemy side.
		/// </summary>
		private void DrawBottomTarget (Graphics g, int type, bool targetAll, int ofx, int ofy, string explain)
		{
			int num = 16;
			for (int i = 0; i < this.form_.force_[type].Size (); i++) {
				Fighter fighter = (Fighter)this.form_.force_ [type].ElementAt (i);
				bool flag = i == this.target_;
				if (flag || (targetAll && !fighter.IsDead ())) {
					g.SetColor (main.AppData.COLOR_COMMAND_BG);
					g.FillRect ((float)(14 + ofx), (float)(6 + i * num + ofy), 99f, 15f);
					BattleCommand.apdat_.resCom_.DrawSeb (g, (float)(12 + ofx), (float)(13 + i * num + ofy), 6);
				}
				bool flag2 = flag || (targetAll && !fighter.IsDead ());
				g.SetColor (flag2 ? Graphics.GetColorOfRGB (0, 0, 0) : Graphics.GetColorOfRGB (255, 255, 255));
				// Touch areas, row and sprite alike with group 2031616, are added only for
				// fighters CheckTouchTarget accepts, so dead fighters cannot be tapped where the
				// keys skip them.
				if (this.CheckTouchTarget (i)) {
					surface.GameView.AddTouch (g, 3, 14 + ofx, 6 + i * num + ofy, 99, 15, 2031616 | i);
					int w = 40;
					int h = 60;
					surface.GameView.AddTouch (g, 3, (int)(fighter.x_ - w / 2), (int)(fighter.y_ - h), w, h, 2031616 | i);
				}
				g.DrawString (fighter.GetName (), (float)(21 + ofx), (float)(8 + i * num + ofy));
				g.DrawString2 (fighter.GetActErrAllName (false), (float)(123 + ofx), (float)(8 + i * num + ofy));
			}
			g.SetColor (11, 62, 99);
			g.FillRect ((float)ofx, (float)(55 + ofy), 240f, 1f);
			g.SetColor (71, 108, 135);
			g.FillRect ((float)ofx, (float)(56 + ofy), 240f, 1f);
			if (type == 0) {
				g.SetColor (255, 255, 255);
				g.DrawString2 (kairo.unity.util.Language.LT (string.Empty, explain), (float)(120 + ofx), (float)(60 + ofy), 2);
			} else {
				this.DrawLvInfo (g, ofx, 55 + ofy, 240, (Fighter)this.form_.force_ [type].ElementAt (this.target_));
			}
		}
		
		/// <summary>
		/// Shows an enemy's level and five rank pips. When its enemyList_ entry has isCapture_ ==
		/// 0, DrawFeature draws as well and the level and rank shift right by w / 20.
		/// </summary>
		private void DrawLvInfo (Graphics g, int x, int y, int w, Fighter f)
		{
			int num = 0;
			if (BattleCommand.apdat_.enemyList_ [f.model_.id_].isCapture_ == 0) {
				num = w / 20;
				int x2 = x + (w / 2 - w / 6 * 3) + num;
				BattleCommand.apdat_.enemyList_ [f.model_.id_].DrawFeature (g, x2 + 4, y + 5, main.AppData.COLOR_FONT_BLUE, 24);
			}
			// With w = 240 the shift is 12, so the level sits at x + 120 - 40 + 12 = x + 92 and
			// the rank at x + 120 + 40 + 12 - 2 = x + 170.
			int num2 = x + (w / 2 - w / 6) + num;
			g.SetColor (main.AppData.COLOR_FONT_BLUE);
			g.DrawString ("LV", (float)(num2 - 16), (float)(y + 5));
			BattleCommand.apdat_.DrawNumImage (g, 48, (long)f.model_.Lv_, num2 + 2, y + 3 + 3, 0, 1);
			num2 = x + (w / 2 + w / 6) + num - 2;
			g.SetColor (main.AppData.COLOR_FONT_BLUE);
			g.DrawString ("ﾗﾝｸ", (float)(num2 - (kairo.unity.util.Language.English () ? 30 : 24)), (float)(y + 5));
			for (int i = 0; i < 5; i++) {
				// Pip i is lit when i <= racialLv_, so racialLv_ 2 lights the first three.
				BattleCommand.apdat_.resCom_.DrawSeb (g, (float)(num2 + 4 + i * 10), (float)(y + 10), 30, (i <= f.model_.racialLv_) ? 1 : 0);
			}
		}
		
		/// <summary>
		/// Adds the two page arrows. draw_ % 20 / 5 moves them outward by 0 to 3 pixels in a
		/// 20-frame cycle, the left one at x and the right one at x + w - 2.
		/// </summary>
		public void AddTouchLR (Graphics g, int x, int y, int w)
		{
			surface.GameView.AddTouch (g, 18, x - this.draw_ % 20 / 5, y + 10, BattleCommand.apdat_.resCom_.seb [27], 0, 16, kairo.unity.surface.TouchOption.Create ().Margin (80, 40, 50, 5));
			surface.GameView.AddTouch (g, 18, x + this.draw_ % 20 / 5 + w - 2, y + 10, BattleCommand.apdat_.resCom_.seb [27], 1, 18, kairo.unity.surface.TouchOption.Create ().Margin (40, 80, 50, 5));
		}
		
		/// <summary>
		/// Clears the party highlight flags and all recorded focus points, which AddFocus would
		/// otherwise keep adding to.
		/// </summary>
		public void Finish ()
		{
			for (int i = 0; i < this.force_[0].Size (); i++) {
				Fighter fighter = (Fighter)this.force_ [0].ElementAt (i);
				fighter.inputFocusChar_ = 0;
			}
			this.focusPoint_.RemoveAllElements ();
		}
		
		/// <summary>
		/// Applies a touch to the cursor state. The low 16 bits of type are masked off so the
		/// remaining group says which field value goes into; for example 1638400 combined with row
		/// 2 is still 1638400, which sets focus_. Unknown groups return false.
		/// </summary>
		public bool SetTouchValue (int type, int value)
		{
			type = (int)((long)type & (long)(-65536));
			if (type != 1638400) {
				if (type != 1703936) {
					if (type != 1769472) {
						if (type != 1835008) {
							if (type != 1900544) {
								if (type != 1966080) {
									if (type != 2031616) {
										return false;
									}
									this.target_ = value;
								} else {
									this.focusY_ = value / 2;
									this.focusX_ = value % 2;
								}
							} else {
								this.focusY_ = value;
							}
						} else {
							this.focusX_ = value;
						}
					} else {
						this.inputSubSelect_ = value;
					}
				} else {
					this.inputSelect_ = value;
					// In input mode a touch on the command column also returns to step 3, so a tap
					// while picking an enemy changes the command.
					if (this.type_ == 2) {
						this.processStep_ = 3;
					}
				}
			} else {
				this.focus_ = value;
			}
			return true;
		}
		
		/// <summary>
		/// Decides whether a row in the target panel gets touch areas. Items: all party members for
		/// types 7 and 8, otherwise an in-range party member that is alive or is the target of a
		/// type 2 item, or a living enemy. Skills: any party row, all enemies for range_ 1,
		/// otherwise living enemies. Any other state returns false.
		/// </summary>
		private bool CheckTouchTarget (int value)
		{
			if (this.type_ == 1 && this.processStep_ == 1) {
				if (this.item_.BattleUseTarget () == 0) {
					if (this.item_.type_ == 7 || this.item_.type_ == 8) {
						return true;
					}
					if (main.AppData.CheckLength (this.force_ [0], value)) {
						Fighter fighter = (Fighter)this.force_ [0].ElementAt (value);
						return this.item_.type_ == 2 || !fighter.IsDead ();
					}
				} else if (this.item_.BattleUseTarget () == 1 && main.AppData.CheckLength (this.force_ [1], value)) {
					Fighter fighter2 = (Fighter)this.force_ [1].ElementAt (value);
					return !fighter2.IsDead ();
				}
			} else if (this.type_ == 6 && this.processStep_ == 2) {
				data.Skill skill = (data.Skill)this.dVec_ [this.page_].ElementAt (this.focusY_ * 2 + this.focusX_);
				int targetType = skill.GetTargetType ();
				if (targetType == 1) {
					if (skill.range_ == 1) {
						return true;
					}
					return true;
				} else if (targetType == 0) {
					if (skill.range_ == 1) {
						return true;
					}
					if (main.AppData.CheckLength (this.force_ [1], value)) {
						Fighter fighter3 = (Fighter)this.force_ [1].ElementAt (value);
						return !fighter3.IsDead ();
					}
				}
			}
			return false;
		}
		
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		
		/// <summary>
		/// Main menu entries, indexed by command id: {label, int[] {icon frame}}. useCommand_ holds
		/// indexes into this array.
		/// </summary>
		private static readonly object[][] commandList_ = new object[][] {
			new object[] {
				JString.New ("せんとう"),
				new int[1]
			},
			new object[] {
				JString.New ("いれかえ"),
				new int[]{
					1
				}
			},
			new object[] {
				JString.New ("どうぐ"),
				new int[]{
					2
				}
			}
		};
		
		/// <summary>
		/// Set to 0 by the typed constructor.
		/// </summary>
		public int procMode_;
		
		private form.BattleForm form_;
		
		private Vector[] force_;
		
		private Vector playerAllForce_;
		
		public const int PROC_INIT = 0;
		
		public const int PROC_UPDATA = 1;
		
		public const int PROC_DRAW = 2;
		
		public const int PROC_FINISH = 3;
		
		/// <summary>
		/// The TYPE_ values are the type_ codes that Init, Updata and Draw switch on.
		/// </summary>
		public const int TYPE_MAIN_COMMAND = 0;
		
		public const int TYPE_ITEM_SELECT = 1;
		
		public const int TYPE_INPUT = 2;
		
		public const int TYPE_ITEM_EFFECT = 3;
		
		public const int TYPE_CHANGE_CHAR = 4;
		
		public const int TYPE_WIN = 5;
		
		public const int TYPE_SKILL = 6;
		
		private static main.AppData apdat_ = null;
		
		private static Canvas canvas_ = null;
		
		/// <summary>
		/// Fixed at construction; selects which Init, Pro and Draw methods run.
		/// </summary>
		public int type_;
		
		/// <summary>
		/// The current sub-state of the mode; the meaning of each value depends on type_, as the
		/// STEP and STATE constants below show.
		/// </summary>
		public int processStep_;
		
		public int focus_;
		
		public int target_;
		
		public int select_;
		
		/// <summary>
		/// Outcome read by the parent after the pop: -1 for a cancelled item menu, 1 for completed
		/// input or a cancelled skill list, 0 for a confirmed skill.
		/// </summary>
		public int result_;
		
		public int focusX_;
		
		public int focusY_;
		
		private int page_;
		
		private int frame_;
		
		private int value1_;
		
		private const int MAIN_COMMAND_STEP_SELECT = 0;
		
		/// <summary>
		/// Pages of six entries, consumables in item mode and skills in skill mode, shown by
		/// DrawBottomList.
		/// </summary>
		private Vector[] dVec_;
		
		/// <summary>
		/// One {int[] record, Fighter, int[] starting stats} entry per party fighter, used by the
		/// victory screen.
		/// </summary>
		private Vector vec_;
		
		private const int COMMAND_ATTACK = 0;
		
		private const int COMMAND_CHANGE = 1;
		
		private const int COMMAND_ITEM = 2;
		
		private const int COMMAND_ESCAPE = 3;
		
		private int[] useCommand_;
		
		/// <summary>
		/// The child command pushed most recently; its result_ is read on later frames.
		/// </summary>
		private BattleCommand command_;
		
		/// <summary>
		/// The consumable chosen in item mode; item-effect mode reads the item it is to play from
		/// here.
		/// </summary>
		public data.Consumables item_;
		
		private form.SubForm dialog_;
		
		private const int ITEM_SELECT_STEP_MAIN_SELECT = 0;
		
		private const int ITEM_SELECT_STEP_SELECT_TARGET = 1;
		
		private const int ITEM_SELECT_STEP_NO_ITEM = 2;
		
		private const int ITEM_SELECT_NO_CAPTURE = 3;
		
		private Fighter targetFighter_;
		
		/// <summary>
		/// Index in force_[0] of the fighter currently choosing; in skill mode, the index of the
		/// fighter using the skill.
		/// </summary>
		public int inputChar_;
		
		public int inputSelect_;
		
		public int inputSubSelect_;
		
		private const int INPUT_STATE_INIT = 0;
		
		private const int INPUT_STATE_CHECK = 1;
		
		private const int INPUT_STATE_ERR = 2;
		
		public const int INPUT_STATE_INPUT = 3;
		
		public const int INPUT_STATE_SELECT_ATTACK = 4;
		
		private const int INPUT_STATE_SELECT_SKILL = 5;
		
		private const int INPUT_STATE_SELECT_DEFENCE = 6;
		
		private const int INPUT_STATE_SELECT_AURA = 7;
		
		private const int ITEM_EFFECT_INIT = 0;
		
		private const int ITEM_EFFECT_CHECK_EFFECT = 1;
		
		private const int ITEM_EFFECT_TELOPCHECK = 2;
		
		private Vector itemEffetEnd_;
		
		/// <summary>
		/// Breadcrumbs reported by ToString; -1 means no Init, Pro or Draw method with a breadcrumb
		/// has run yet.
		/// </summary>
		private int errFunc_ = -1;
		
		private int errLine_ = -1;
		
		private const int WIN_TELOP = 0;
		
		private const int WIN_WINDOW_OPEN = 1;
		
		private const int WIN_APPEAR_CHAR = 2;
		
		private const int WIN_ADD_EXP = 3;
		
		private const int WIN_LVUP_WINDOW_OPEN = 4;
		
		private const int WIN_LVUP_CHECK = 5;
		
		private const int WIN_LOOK_LV = 6;
		
		private bool blink_;
		
		private const int SKILL_STEP_SELECT = 0;
		
		private const int SKILL_STEP_NO_MP = 1;
		
		private const int SKILL_STEP_SELECT_TARGET = 2;
		
		private const int SKILL_STEP_INPUT_CHECK = 3;
		
		private const int SKILL_STEP_NO_SKILL = 4;
		
		private const int BOTTOM_LIST_CONSUMABLES = 0;
		
		private const int BOTTOM_LIST_SKILL = 1;
		
		public int oldStep_ = -1;
		
		private int draw_;
		
		private surface.GameView view_;
		
		public Vector commandEffect_ = new Vector ();
		
		/// <summary>
		/// {side, index} pairs added by AddFocus and cleared only by Finish.
		/// </summary>
		public Vector focusPoint_ = new Vector ();
	}
}
