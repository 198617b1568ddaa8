/*
 * Draws a SubForm according to its type_ and runs the flow for investing points in an exploration
 * entry. _draw first may redraw the form beneath this one in formMan_'s stack. It then decides
 * whether this form is visible under the forms above it, and dispatches on type_ to inline drawing
 * or a dedicated Draw method. InitResearch fills ary1_ with the found research entries.
 * ProResearch is a per-frame state machine on processStep_: the player picks an entry, chooses how
 * many WOOD points to invest, spends them, and then watches a timed sequence driven by value2_,
 * value3_ and value4_. ary1_ must be filled, as InitResearch does, before ProResearch indexes it
 * with select_.
 */
using System;
using kairo.unity;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using data;
using game;
using kairo.unity.form;

namespace form
{
	/// <summary>
	/// サブフォーム
	/// </summary>
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// フォーム描画
		/// </summary>
		private void _draw(kairo.unity.ui.Graphics g)
		{
			//	前フレームを描画
			try
			{
				// While this form waits with waitArg_ 1, the form directly below it in the stack
				// is drawn first, so this form appears over it.
				if (wait_ > 0 && waitArg_ == 1)
				{
					int formIdx = formMan_.GetFormIndex(this);

					if (formIdx > 0)
					{
						//	下のフォームを取り出す
						FormBase form_ = formMan_.GetForm(formIdx - 1);
						SubForm form = null;

						if (form_.GetId() == 5)
						{
							form = (SubForm)form_;
						}

						//	透過フォームの描画
						if (form != null) form.waitArg_ = 1;
						// Setting waitArg_ to 1 on a lower SubForm makes it skip the covered-form
						// checks further down, which run only when waitArg_ is 0. If that form is
						// also waiting, it draws its own lower form in turn. Resetting waitArg_ to
						// 0 afterwards restores its normal behaviour.
						form_.Draw(g);
						if (form != null) form.waitArg_ = 0;
					}
				}
			}
			catch (Exception)
			{
				//	Eventフォームが先に終了すると描画対象の引っ張りだしに失敗する
			}

			// While hidden until active, or while waiting, this form draws nothing of its own;
			// only the lower form from the block above appears.
			if (untilActiveHide_ || wait_ > 0)
			{
				return;
			}

			//	上にフォームがあったら描画しない
			if (waitArg_ == 0 && !IsMenu() && !apdat_.IsTopForm(this))
			{
				// A covered, non-menu form is drawn only when three things hold: the top form is a
				// SubForm, that form is a menu or has the same type_, and every form between the
				// top and this one is a menu SubForm.
				FormBase form_ = formMan_.GetTopForm();

				//	上がサブフォームでなければ表示しない
				if (form_.GetId() != 5)
				{
					return;
				}

				SubForm form = (SubForm)form_;

				//	メニューでもなくモードも違うなら表示しない
				if (!form.IsMenu() && form.type_ != type_)
				{
					return;
				}

				//	一番上から自分までの間にメニューではないフォームがあったら表示しない
				for (int i = formMan_.GetFormsNum() - 2; i >= 0; i--)
				{
					// The scan starts just below the top form. Example: stack [this, menu B, menu
					// top C] checks B (a menu, so it continues), then reaches this and breaks, so
					// the form is drawn.
					form_ = formMan_.GetForm(i);

					if (form_ == this)
					{
						break;
					}
					else if (form_.GetId() != 5 || !((SubForm)form_).IsMenu())
					{
						return;
					}
				}
			}

			// The font active on entry is used to measure the button labels.
			Font oldFont = g.GetFont();

			//	タイプによって描画方法が違うよ		
			if (type_ == 1 || type_ == 7 || type_ == 12)
			{
				//	メニューとかシステムウィンドウ
				DrawWindow(g, 210, 110, "メッセージ", 12, 9, 28, MyFormBase.WNDFLAG_BOX);

				// Centres a 240x240 area in the game view. A game width of 320 gives x = 40.
				int x = (view_.GetGameWidth() - 240) / 2;
				int y = (view_.GetGameHeight() - 240) / 2;
				g.SetOrigin(x, y);

				//	テキストの描画
				TextLayout.Draw(g, text_, 30, 105, 180, 32, kairo.unity.ui.Graphics.GetColorOfRGB(6, 6, 6), 6, 34);

				// Buttons are drawn for these types, except for type 7 when saveState_ is not 2.
				if (type_ != 7 || saveState_ == 2)
				{
					//	ボタンの描画
					int maxButtonStrLen = 0;
					for (int i = 0; i < selectButtons_.Length; i++)
					{
						int strLen = oldFont.StringWidth(selectButtons_[i]);
						if (maxButtonStrLen < strLen) maxButtonStrLen = strLen;
					}

					//	ボタンに余白を挿入
					maxButtonStrLen += 2;

					// Button spacing starts at 84. If the widest label plus 2 exceeds 84, spacing
					// becomes 1.5 times that width. With more than two buttons, spacing is exactly
					// that width. Example: widest label 100 gives 102, so spacing is 153 for one
					// or two buttons and 102 for three.
					int buttonWidthMax = 84;
					if (buttonWidthMax < maxButtonStrLen) buttonWidthMax = maxButtonStrLen * 15 / 10;

					if (2 < selectButtons_.Length) buttonWidthMax = maxButtonStrLen;

					for (int i = 0; i < selectButtons_.Length; i++)
					{
						// Buttons are spread symmetrically around x = 120. Two buttons 84 apart
						// land at 78 and 162.
						int xs = 120 - ((selectButtons_.Length - 1) * buttonWidthMax / 2) + (i * buttonWidthMax);

						if (i == select_)
						{
							g.SetColor(AppData.COLOR_COMMAND_BG);
							// The highlight is the widest label width plus 10, centred on the
							// selected button, so every highlight has the same size.
							g.FillRect(xs - (maxButtonStrLen / 2) - 5, 154, maxButtonStrLen + 10, 14);
						}

						g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(7, 7, 7));

						if (i == select_)
						{
							g.SetColor(AppData.COLOR_COMMAND_TEXT);
						}

						g.DrawString(selectButtons_[i], xs, 154 + 1, 2);

						// A lone button takes a whole-screen touch. Otherwise each button gets its
						// own rectangle, whose value (131072, select_) picks the button by its
						// index, and deciding returns it.
						if (selectButtons_.Length == 1)
						{
							surface.GameView.AddTouch(4);
						}
						else
						{
							surface.GameView.AddTouch(g, 3, xs - (maxButtonStrLen / 2) - 5, 154, maxButtonStrLen + 10, 14, 131072 | i);
						}
					}
				}
			}
			else if (type_ == 2)
			{
				//	ホーム
				if (apdat_.IsTopForm(this))
				{
					// The origin is saved, moved to the right-hand 240-pixel strip to draw the
					// next-level values, and restored after the bottom bar is drawn at the
					// absolute origin.
					int ox = g.GetOriginX();
					int oy = g.GetOriginY();
					g.SetOrigin(view_.GetGameWidth() - 240, 0);

					//	次レベル
					apdat_.resWindowItem_.DrawSeb(g, 100, 41, 4);

					int maxGold = apdat_.player_.GetResearchPointMax(game.Player.POINT.GOLD);

					// Only the gold value is clamped to 99999 before drawing; food and wood are
					// drawn as returned.
					if (maxGold > 99999)
					{
						maxGold = 99999;
					}

					apdat_.DrawNumImage(g, 60, apdat_.player_.GetResearchPointMax(game.Player.POINT.FOOD), 149, 43, 0, 4);
					apdat_.DrawNumImage(g, 60, apdat_.player_.GetResearchPointMax(game.Player.POINT.WOOD), 193, 43, 0, 4);
					apdat_.DrawNumImage(g, 60, maxGold, 238, 43, 0, 4);

					//	下メニュー
					g.SetOrigin(0, 0);
					// The bottom bar is placed 43 pixels above the bottom edge and shifted right
					// by the side soft-key width.
					DrawBattleMembar(g, 1 + view_.GetSideSoftWidth(), view_.GetGameHeight() - 43, 1, true);
					g.SetOrigin(ox, oy);
				}

				// DrawMenu is told whether mode_ is 0 and whether another form sits on top of this
				// one.
				DrawMenu(g, 0, mode_ == 0, formMan_.GetTopForm() != this);
			}
			else if (type_ == 3)
			{
				//	探索結果
				DrawMenu(g, 1);
			}
			else if (type_ == 13)
			{
				//	作成
				DrawMenu(g, 1);
			}
			else if (type_ == 0)
			{
				//	会話
				apdat_.DrawWindow(g, 204, 132, 0, "会話ウィンドウ", false);

				int x = (view_.GetGameWidth() - 240) / 2;
				int y = (view_.GetGameHeight() - 240) / 2;
				g.SetOrigin(x, y);

				apdat_.DrawBoxOrignal(g, 26, 81, 213, 158);
				apdat_.resCom_.seb[10].Draw(g, 166, 154, apdat_.resCom_.img);
				textLay_.Draw(g, 36, 90);

				// The continue marker animates only after textLay_ reports that the text has
				// finished.
				if (textLay_.IsEnd())
				{
					apdat_.resCom_.seb[29].Frame();
					apdat_.resCom_.DrawSeb(g, 201, 151, 29);
				}

				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(7, 7, 7));

				string name_ = string.Empty;
				// The speaker's name and portrait are chosen by talkType_, and any other value
				// falls to the character list. With talkType_ 6 and an index past the enemy list,
				// the name stays empty and no portrait is drawn.
				if (talkType_ == 1)
				{
					//	ひつじ
					name_ = apdat_.player_.human_.GetCharacter().name_;
					apdat_.resBody_.seb[37].Frame();
					apdat_.charList_[apdat_.player_.human_.characterIndex_].Draw(g, 182, 182, 37, apdat_.resBody_.seb[37].GetCurFrame());
				}
				else if (talkType_ == 0)
				{
					//	北上川ひつじ
					name_ = "北上川ひつじ";
					apdat_.resGame_.seb[27].Frame();
					apdat_.resGame_.DrawSeb(g, 182, 184, 27);
				}
				else if (talkType_ == 2)
				{
					//	ちんぱん少年
					name_ = "ﾁﾝﾊﾟﾝ少年";
					apdat_.resChinpan_.DrawSeb(g, 182, 182, 0);
				}
				else if (talkType_ == 7)
				{
					//	探索クライアント
					int index = 13;
					// talkType_ 7 always shows client entry 13, regardless of humanCharaIndex_.
					name_ = apdat_.clientList_[index].name_;
					apdat_.clientList_[index].Draw(g, 182, 182);
				}
				else if (talkType_ == 6)
				{
					//	敵
					int index = humanCharaIndex_;
					if (index < apdat_.humans_[2].Size())
					{
						Human human = (Human)apdat_.humans_[2].ElementAt(index);
						apdat_.resEnemy_.seb[3].Frame();
						apdat_.enemyList_[human.enemyModel_.id_].Draw(g, 182, 182, 0, 3, apdat_.resEnemy_.seb[3].GetCurFrame());
						name_ = human.enemyModel_.name_;
					}
				}
				else if (talkType_ == 3)
				{
					//	クライアント
					int index = humanCharaIndex_;
					name_ =  apdat_.clientList_[index].name_;
					apdat_.clientList_[index].Draw(g, 182, 182);
				}
				else if (talkType_ == 5)
				{
					//	テキスト内で移動してきた敵
					int index = humanCharaIndex_;
					// For talkType_ 5, a non-null text_ replaces the enemy's name; the portrait
					// still comes from enemyList_.
					if (text_ == null)
					{
						name_ = apdat_.enemyList_[index].name_;
					}
					else
					{
						name_ = text_;
					}

					apdat_.resEnemy_.seb[3].Frame();
					apdat_.enemyList_[index].Draw(g, 182, 182, 0, 3, apdat_.resEnemy_.seb[3].GetCurFrame());
				}
				else
				{
					//	人
					int index = humanCharaIndex_;
					name_ = apdat_.charList_[index].name_;
					apdat_.resBody_.seb[37].Frame();
					apdat_.charList_[index].Draw(g, 182, 182, 37, apdat_.resBody_.seb[37].GetCurFrame());
				}

				//	名前描画
				g.DrawString(name_, 104, 166, 2);

				surface.GameView.AddTouch(4);
			}
			else if (type_ == 4)
			{
				// The event dialog draws only while it is the top form.
				if (!apdat_.IsTopForm(this)) return;

				int width = 218;
				int height = 179;

				//  ダイアログ枠の描画
				apdat_.DrawWindow(g, width, height, WINDOW_OFFSET_Y, "イベント", true);

				//	上ウィンドウの描画
				apdat_.DrawBox(g, 10, 26, 198, 144);

				//	フレームのカウントアップ
				frame_++;

				// Text is revealed by a clip that grows 3 pixels per frame up to 53. Frame 10
				// shows 30 pixels; from frame 18 onward the full 53 show.
				int t = frame_ * 3;
				if (t >= 53) t = 53;

				g.SetClip(18, 115, 182, t);

				//	テキストの描画
				TextLayout.Draw(g, eventText_, 0f, 115, width, 53, kairo.unity.ui.Graphics.GetColorOfRGB(37, 35, 54), 4, 34);

				g.SetClip(18, 33, 182, 82);

				resEvent_.DrawSeb(g, 19, 36, 0);

				int width_ = 46;
				if (eventType_ == 0)
				{
					// Offset table for the bobbing sprites. Each eventAnim_ counter reads entry
					// counter/2, so each entry lasts two frames. A negative counter uses the first
					// entry, and a counter past the table holds the last entry. Example: counter 5
					// reads index 2, giving 8; counter 60 gives 0.
					int[] anim = new int[] {
						10, 9, 8, 7, 6, 5, 4, 3, 2, 1, 0, 0, 0, 0, 0, 0, 1, 2, 3, 4, 4, 3, 2, 1, 0,
					};

					int j = 0;

					for (; j < eventAnim_.Length; j++)
					{
						int a = anim[0];

						if (eventAnim_[j] >= 0)
						{
							if (anim.Length > (eventAnim_[j] / 2))
							{
								a = anim[eventAnim_[j] / 2];
							}
							else
							{
								a = anim[anim.Length - 1];
							}
						}
						// Sprites are spaced 46 pixels apart, starting at 109 - 46 = 63. Their
						// counters advance once per drawn frame.
						resEvent_.DrawSeb(g, width / 2 - width_ + j * width_, 114 + a, 1, j);

						eventAnim_[j]++;
					}
				}

				g.ClearClip();

				//	ボタンの描画
				if (frame_ >= 17)
				{
					// The continue marker appears from frame 17, when the text clip has reached 51
					// of its 53 pixels.
					apdat_.resCom_.seb[29].Frame();
					apdat_.resCom_.DrawSeb(g, 196, 138 - 3 + height / 2 - 62, 29);
				}

				surface.GameView.AddTouch(4);

			}
			else if (type_ == 5)
			{
				//	設定
				DrawConfig(g);
			}
			else if (type_ == 6)
			{
				//	遊び方
				int width = 180;
				int height = 180;

				DrawWindow(g, width, height, WINDOW_OFFSET_Y, "遊び方", page_, apdat_.helpText_.Length, true);

				//	ウインドウの描画
				apdat_.DrawBox(g, 8, 27, 166, 147);

				// The last help page shows the title scene instead of help text.
				if (page_ == apdat_.helpText_.Length - 1)
				{
					g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString("このゲームについて", width / 2, 43, 2);

					g.SetClip(11, 75, 159, 33);
					apdat_.DrawRepeat(g, resEvent_, 0, 0, 11, 80, 0);

					apdat_.resGame_.DrawSeb(g, 25, 104, 24);

					// waveTable_ is indexed by frame_/4, wrapping at its length, to bob the
					// sprites. The +4 and +8 offsets shift each sprite's phase.
					apdat_.resBody_.DrawSeb(g, 71, 108 + GameForm.waveTable_[((frame_ + 4) / 4) % GameForm.waveTable_.Length], 51);

					apdat_.clientList_[16].Draw(g, 74, 106 + GameForm.waveTable_[((frame_ + 4) / 4) % GameForm.waveTable_.Length]);
					apdat_.clientList_[17].Draw(g, 110, 116 + GameForm.waveTable_[((frame_ + 8) / 4) % GameForm.waveTable_.Length]);

					//　港1
					apdat_.DrawRepeat(g, resEvent_, 0, 0, 11, 78 + GameForm.waveTable_[(frame_ / 4) % GameForm.waveTable_.Length], 2);
					g.ClearClip();

					// The trial suffix is added only when the configuration marks a trial build.
					g.DrawString("開拓サバイバル島" + (kairo.common.cfg.Config.TRIAL_VERSION ? " 体験版" : string.Empty), width / 2, 134, 2);

					g.DrawString("(C)サンプル工房", width / 2, 150, 2);
				}
				else
				{
					textLay_.Draw(g, 20, 41);
				}

			}
			else if (type_ == 8)
			{
				//	速報
				int width = 182;
				int height = 179;

				DrawWindow(g, width, height, WINDOW_OFFSET_Y, "南国トロピカル新聞", page_, pagesNum_, true);

				//	ウインドウの描画
				apdat_.resCom_.DrawSeb(g, 9, 23, 21);
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(newsHeadLine_, width / 2, 32, 2);
				apdat_.DrawBox(g, 9, 52, 164, 119);
				// The text offset passed to textLay_ grows by 108 per page; page 2 passes 216.
				textLay_.Draw(g, 19, 61, page_ * 18 * 6);
			}
			else if (type_ == 9)
			{
				//	島データ
				//  島タブ化で廃止
			}
			else if (type_ == 10)
			{
				//	クリアポイント
				DrawClearPoint(g);
			}
			else if (type_ == 11)
			{
				//	新しい島の発見
			}
			else if (type_ == 16)
			{
				//	建設
				DrawBuild(g);
			}
			else if (type_ == 17)
			{
				//	研究
				DrawResearch(g);
			}
			else if (type_ == 18)
			{
				//	研究
				DrawMenu(g, 1);
			}
			else if (type_ == 19)
			{
				//	編成
				DrawBattleEdit(g);
			}
			else if (type_ == 21)
			{
				//	敵リスト
				DrawEnemyList(g);
			}
			else if (type_ == 22)
			{
				//	編成エリア選択
				DrawAreaSelect(g);
			}
			else if (type_ == 23)
			{
				//	持ち物
				DrawItemList(g);
			}
			else if (type_ == 24 || type_ == 26 || type_ == 32 || type_ == TYPE_SMITH_EQUIP)
			{
				//	サバイバルレベルアップ
				DrawSurvivalLvUp(g);
			}
			else if (type_ == 25)
			{
				//	スキルメニュー
				DrawMenu(g, 1);
			}
			else if (type_ == 27)
			{
				DrawMenu(g, 1);
			}
			else if (type_ == 28)
			{
				DrawDepartureEvent(g);
			}
			else if (type_ == 29)
			{
				DrawPlayBonus(g);
			}
			else if (type_ == 30)
			{
				//	gold取れたよ
				DrawGoldGetDialog(g);
			}
			else if (type_ == 31)
			{
				//	キャプチャ
				DrawMenu(g, 1);
			}
			else if (type_ == 33 || type_ == 36 || type_ == 37)
			{
				//	敵の状態
				DrawEnemyState(g);
			}
			else if (type_ == 34)
			{
				//	アイテム選択
				DrawEquipList(g);
			}
			else if (type_ == 35)
			{
				//	ゲット！
				DrawCaptureEvent(g);
			}
			else if (type_ == 38)
			{
				//	スキル選択
				DrawSkillList(g);
			}
			else if (type_ == 39)
			{
				//	研究完了ダイアログ
				DrawResearchEnd(g);
			}
			else if (type_ == 14)
			{
				DrawNewGame(g);
			}
			else if (type_ == 40)
			{
				//	探索完了ダイアログ
				DrawSearchEnd(g);
			}
			else if (type_ == 41)
			{
				//	図鑑
				DrawPictureBook(g);
			}
			else if (type_ == 42)
			{
				//	図鑑
				DrawMenu(g, 1);
			}
			else if (type_ == 43)
			{
				//	ガチャ！
				DrawGacha(g);
			}
			else if (type_ == 44)
			{
				//	エリア開放
				DrawBreakArea(g);
			}
			else if (type_ == 45)
			{
				//	発見できるエリア
				DrawFindArea(g);
			}
			else if (type_ == 46)
			{
				DrawIslandInfo(g);
			}
			else if (type_ == TYPE_INVEST_ISLAND)
			{
				DrawInvestIsland(g);
			}
			else if (type_ == TYPE_ACTION_MENU)
			{
				DrawMenu(g, 1);
			}
			else if (type_ == TYPE_ITEM_MENU)
			{
				DrawMenu(g, 1);
			}
			else if (type_ == TYPE_ARRIVE_ISLAND)
			{
				DrawArriveIslnad(g);
			}
			else if (type_ == TYPE_ITEM_SHOP)
			{
				DrawItemShop(g);
			}
			else if (type_ == TYPE_GOLD_SHOP)
			{
				DrawGoldShop(g);
			}
			else if (type_ == TYPE_CHIP_INFO)
			{
				DrawChipInfo(g);
			}
			else if (type_ == TYPE_OPEN_ROAD)
			{
				DrawOpenRoad(g);
			}
			else if (type_ == TYPE_GAME_EVENT)
			{
				DrawGameEvent(g);
			}
			else if (type_ == TYPE_VIEW_CHANGE)
			{
				DrawViewChange(g);
			}
			else if (type_ == TYPE_FIND_ISLAND)
			{
				DrawFindIsland(g);
			}
			else if(type_ == TYPE_ISLAND_ALL_CLEAR)
			{
				DrawIslandAllClaer(g);
			}
			else if(type_ == TYPE_TROPHY)
			{
				DrawTrophy(g);
			}
			else if(type_ == TYPE_MONEY_TABLE)
			{
				DrawMoneyTable(g);
			}
			else if(type_ == TYPE_MY_ISLAND_INFO)
			{
				DrawMyIslandInfo(g);
			}
			else if(type_ == TYPE_REBUILD_PICTURE_BOOK)
			{
				DrawRebuildPictureBook(g);
			}
			else if(type_ == TYPE_MASTER_LIST)
			{
				DrawMasterList(g);
			}
			else if(type_ == TYPE_MASTER_MENU)
			{
				DrawMenu(g, 1);
			}
			else if(type_ == TYPE_MASTER_HOUSE)
			{
				DrawMasterHouse(g);
			}
			else if(type_ == TYPE_SHOW_RESERVE_CASKET)
			{
				DrawShowReserveCasket(g);
			}
			else if(type_ == TYPE_CHECK_MARKET_LIST)
			{
				DrawCheckMarketList(g);
			}
			else if(type_ == TYPE_BATTLE_WIN) {
				DrawBattleWin(g);
			}
			else if(type_ == TYPE_OPERATIONS) {
				DrawOperations(g);
			}
			else if(type_ == TYPE_LINEUP) {
				DrawLineup(g);
			}
			else if(type_ == TYPE_MARKET_NOTES) {
				DrawMarketNotes(g);
			}
			else if(type_ == TYPE_USER_SEND) {
				DrawUserSend(g);
			}
			else if(type_ == TYPE_PASS_DECODE) {
				DrawPassDecode(g);
			}
			else if(type_ == TYPE_RECOVERY_RECEIVE) {
				DrawRecoveryReceive(g);
			}
			else if(type_ == TYPE_HTTP_CONNECT_ERR) {
				DrawHttpConnectErr(g);
			}
			else if(type_ == TYPE_POINT_CHECK_DIALOG) {
				DrawPointCheckDialog(g);
			}
			else if(type_ == TYPE_RECEIVED_MARKET) {
				DrawRecivedMarket(g);
			}
			else if(type_ == TYPE_TOTAL_RANK) {
				DrawTotalRank(g);
			}
			else if(type_ == TYPE_AD_OFF_SHOP) {
				DrawAdOffShop(g);
			}
			else if(type_ == TYPE_VEHICLE_SELECT) {
				DrawVehicleSelect(g);
			}
			else if(type_ == TYPE_INSTALL_BONUS) {
				DrawInstallBonus(g);
			}
			else if(type_ == TYPE_USER_AGREEMENT) {
				DrawUserAgreement(g);
			}
			else if(type_ == TYPE_BONUS_OLDPURCHASE) {
				DrawBonusOldPurchase(g);
			}
			else if(type_ == TYPE_HIGH_SCORE) {
				DrawHighScore(g);
			}
		}

		/// <summary>
		/// 探索を初期化
		/// </summary>
		private void InitResearch()
		{
			// ary1_ is rebuilt from scratch on every call, so earlier entries do not carry over.
			SetEvent(2);
			ary1_ = new java.util.Vector();
			for (int i = 0; i < apdat_.researchList_.Length; i++)
			{
				//	発見しているか
				Research res = apdat_.researchList_[i];
				// Every entry gets newDelete_ 1 here, found or not. When ProResearch exits through
				// the back label, it sets new_ only on entries whose newDelete_ is still 0.
				res.newDelete_ = 1;

				if (res.IsFind())
				{
					//	攻略完了しているものは表示しない
					if ((res.CheckStart() == 4) && (res.endBreak_ == 0))
					{
						continue;
					}

					ary1_.AddElement(res);
				}
			}
		}

		/// <summary>
		/// 探索
		/// </summary>
		private bool ProResearch()
		{
			// Step 0 picks from the list, step 1 confirms the chosen entry, step 2 sets the
			// amount, and step 3 plays the result sequence. Each call handles one frame.
			if (processStep_ == 0)
			{
				//	塗り替え
				SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3]);

				//	項目選び
				ScrollControl(ary1_.Size(), 6);

				// Fire is ignored on an empty list. It advances to step 1 only when the selected
				// entry's CheckStart is 0.
				if (canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_FIRE) && 0 < ary1_.Size())
				{
					Research res = (Research)ary1_.ElementAt(select_);

					if (res.CheckStart() == 0)
					{
						processStep_ = 1;
						return true;
					}
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					//	すべての研究を新しくなくす
					for (int i = 0; i < apdat_.researchList_.Length; i++)
					{
						Research res = apdat_.researchList_[i];
						if (res.newDelete_ == 0) res.new_ = 1;
					}

					//	メニューに戻る
					return Pop();
				}
			}
			else if (processStep_ == 1)
			{
				//	塗り替え
				SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3]);

				if (canvas_.CheckKeyRepeat(kairo.unity.ui.Canvas.KEY_UP))
				{
					// Selection wraps around. With 5 entries, up from 0 gives 4 and down from 4
					// gives 0.
					select_ = (select_ - 1 + ary1_.Size()) % ary1_.Size();
				}

				if (canvas_.CheckKeyRepeat(kairo.unity.ui.Canvas.KEY_DOWN))
				{
					select_ = (select_ + 1 + ary1_.Size()) % ary1_.Size();
				}

				//	項目選び
				ScrollUpdate(ary1_.Size(), 6);

				if (canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_FIRE))
				{
					// At least one WOOD point is required. Otherwise a dialog naming the missing
					// point is pushed and the step stays at 1.
					if (0 < apdat_.player_.GetResearchPoint(Player.POINT.WOOD))
					{
						//	決定
						focus_ = 0;
						// The amount starts at 1, with focus_ 0 on the number and focus_ 1 on the
						// confirm position.
						researchNumInputLR_ = 0;
						value1_ = 1;
						processStep_ = 2;
					}
					else
					{
						return Push(MakeDialog(kairo.unity.util.Language.LT("<0>がありません", game.Player.GetPointName(Player.POINT.WOOD))));
					}
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					processStep_ = 0;
				}
			}
			else if (processStep_ == 2)
			{
				if (dialog_ != null)
				{
					// The dialog is read once and cleared. A result of 0 goes back to step 1; any
					// other result stays on the amount input.
					int fr = dialog_.result_;
					dialog_ = null;

					if (fr == 0)
					{
						processStep_ = 1;
						return true;
					}
				}

				//	塗り替え
				SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3]);

				//	テキストのところにカーソルがいるときにキーをちょっと進める
				if (focus_ == 0)
				{
					int maxLvl = apdat_.player_.GetResearchPoint(Player.POINT.WOOD);
					bool updateFlag = false;
					int acce = 1;

					// Holding a key speeds up the change: step 1 at first, 5 after 20 frames, and
					// 10 after 40.
					if (pressTime_ > 20)
					{
						acce = 5;
					}

					if (pressTime_ > 40)
					{
						acce = 10;
					}

					if (canvas_.CheckKeyRepeat(kairo.unity.ui.Canvas.KEY_DOWN) || canvas_.CheckKeyRepeat(kairo.unity.ui.Canvas.KEY_RIGHT))
					{
						//	tテキスト入力を増やす
						updateFlag = true;
						value1_ += acce;

						// The amount is clamped to the range 1 to the current WOOD points.
						// Example: with 10 points, 8 + 5 = 13 becomes 10.
						if (maxLvl < value1_)
						{
							value1_ = maxLvl;
						}
					}
					else if (canvas_.CheckKeyRepeat(kairo.unity.ui.Canvas.KEY_UP) || canvas_.CheckKeyRepeat(kairo.unity.ui.Canvas.KEY_LEFT))
					{
						//	テキスト入力を減らす
						updateFlag = true;
						value1_ -= acce;

						if (value1_ < 1)
						{
							value1_ = 1;
						}
					}

					// pressTime_ counts only consecutive frames in which the amount changed; any
					// other frame resets it.
					if (updateFlag)
					{
						pressTime_++;
					}
					else
					{
						pressTime_ = 0;
					}
				}
				else
				{
					// From the confirm position, left or right returns focus to the number.
					if (canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_RIGHT) || canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_LEFT))
					{
						focus_ = 0;
						return true;
					}
				}

				//	入力を反映
				if (canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_FIRE))
				{
					//	決定
					if (focus_ == 0)
					{
						focus_ = 1;
						return true;
					}
					else
					{
						//	研究開始
						value2_ = 0;
						value3_ = 0;
						value4_ = 0;
						Research res = (Research)ary1_.ElementAt(select_);
						res.investPoint_ += value1_;
						//	お金だけじゃなく
						apdat_.player_.AddResearchPoint(1, Player.POINT.WOOD, -value1_, GET_COIN_TYPE.IN_GAME);
						processStep_ = 3;
					}
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					//	戻る
					dialog_ = MakeDialog("反映せずに戻りますか", BUTTONSTR_HAI_IIE);
					return Push(dialog_);
				}
			}
			else if (processStep_ == 3)
			{
				// Fire before phase 3 jumps straight there, with value4_ at its final 20.
				if (value2_ != 3 && canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_FIRE))
				{
					value4_ = 20;
					value3_ = 0;
					value2_ = 3;
					return true;
				}

				// Phase 0 waits 9 frames, phase 1 raises value4_ from 0 to 20, and phase 2 waits
				// 21 frames and then plays sound 15.
				if (value2_ == 0)
				{
					SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[0]);
					value3_++;

					if (value3_ > 8)
					{
						value3_ = 0;
						value2_++;
					}
				}
				else if (value2_ == 1)
				{
					//	１周目
					value4_++;

					if (value4_ > 20)
					{
						value4_ = 20;
						value3_ = 0;
						value2_++;
					}
				}
				else if (value2_ == 2)
				{
					value3_++;

					if (value3_ > 20)
					{
						apdat_.PlaySe(15);
						value3_ = 0;
						value2_++;
					}
				}
				else if (value2_ == 3)
				{
					SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3]);
					value3_++;

					// In phase 3, value3_ stops at 22, and fire or the back label returns to the
					// list at step 0.
					if (value3_ > 22)
					{
						value3_ = 22;
					}

					//	スキップ
					if (canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_FIRE) || apdat_.IsPushSoftLabel(3))
					{
						formMan_.DrawAllForms();
						processStep_ = 0;
					}
				}
			}

			// Unless a Push or Pop result was returned earlier, each frame ends with true.
			return true;
		}
	}
}
