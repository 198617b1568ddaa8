/*
 * Runs the master screens as parts of the SubForm state machine, with a Pro step for input and a
 * Draw step for rendering. One screen is a paged 2×3 grid of master slots; the other assigns a
 * master to a facility and shows the companions around it. A third lists reserved chest rewards,
 * and the last is an animated clear-score screen. Child dialogs are stored in dialog_ and pushed,
 * and the next Pro call reads their result_ and then sets dialog_ to null. The menu results 0, 1
 * and 2 from ProMasterMenu are what ProMasterList acts on, and ProMasterHouse reads the slot index
 * a list opened in mode 1 hands back.
 */
using System;
using kairo.common.cfg;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.util;
using UnityEngine;
using Image = kairo.unity.ui.Image;
using java.io;
using java.lang;
using java.util;
using game;
using data;
using main;
using surface;
using system;
using panel;
using cfg;

namespace form {
/// <summary>
///  @~english class SubForm
///  @~japanese class SubForm
/// </summary>
	public partial class SubForm : MyFormBase , JRunnable {

		bool ProMasterList()
		{
		// A non-null dialog_ means a pushed child has just returned. It is set to null before
		// acting so its result is handled only once.
		if(dialog_ != null)
		{
			int dialogType = dialog_.type_;
			int dialogResult = dialog_.result_;
			dialog_ = null;
			// Slot index is six per page, three per row; e.g. page 2, row 1, column 2 gives 12 + 3
			// + 2 = 17, the same formula DrawMasterList uses.
			int masterIndex = page_ * 6 + selectY_ * 3 + selectX_;
			short[] master = apdat_.player_.GetMaster(masterIndex);
			if(master == null)
				return true;
			Enemy enemy = apdat_.enemyList_[master[0]];
			if(dialogType == TYPE_MASTER_MENU)
			{
				if(dialogResult == 0)
				{
					// Selecting hands the slot index back to whichever form pushed this list, e.g.
					// ProMasterHouse.
					result_ = masterIndex;
					return Pop();
				}
				if(dialogResult == 1)
				{
					// Soft labels are blanked while the text is shown or posted. The finally block
					// restores them even when encoding throws, and any exception is swallowed.
					base.SetSoftLabel(string.Empty, string.Empty, null, null);
					canvas_.UpdateSoftLabel();
					try
					{
						// The four shorts written here are id, level, personality index and the
						// value drawn as 賢さ. The password input path reads them back in the same
						// order.
						ByteArrayOutputStream dos = new ByteArrayOutputStream();
						StreamUtil.WriteShort(dos, master[0]);
						StreamUtil.WriteShort(dos, master[1]);
						StreamUtil.WriteShort(dos, master[2]);
						StreamUtil.WriteShort(dos, master[3]);
						string password = AppData.PasswordEncode(dos.ToByteArray());
						string title = "▼秘密の呪文";
						string info = "▼" + enemy.name_ + " Lv" + master[1] + " " + Enemy.personalityStr[master[2]];
						bool posted = AppData.CallTwitter("秘密の呪文だよ", title + "\n" + info + "(次の行から)\n" + password, 2);
						// When the post call returns false, the same text is shown in the input
						// block instead.
						if(!posted)
							canvas_.ImeOnBlock(title + "\n" + info + "(次の行から)\n" + password, 0, 1);
					}
					catch(System.Exception)
					{
					}
					finally
					{
						SetSoftlabel();
					}
					apdat_.frmGame_.refreshTopBar_ = true;
					formMan_.DrawAllForms();
				}
				else if(dialogResult == 2)
				{
					// The confirmation is pushed into dialog_ again. Its answer comes back through
					// the dialogType == 1 branch below, where 0 removes the master.
					dialog_ = MakeDialog(Language.LT("<0>と\n本当に別れますか", enemy.name_), BUTTONSTR_HAI_IIE, 1);
					return base.Push(dialog_);
				}
			}
			else if(dialogType == 1 && dialogResult == 0)
			{
				apdat_.eventList_[12].ExeEvent(enemy.name_);
				apdat_.player_.RemoveMaster(masterIndex);
			}
		}
  	
		// Page count for 30 slots at six per page, as used by the wrap-around arithmetic below.
		int max = AppData.GetPageMax(30 , 6);
		frame_ = (frame_ + 1) % int.MaxValue;

		if(canvas_.CheckKeyRepeat(65536))
		{
			selectX_--;
			if(selectX_ < 0)
			{
				selectX_ = 2;
				// Moving left from column 0 wraps to column 2 of the previous page; e.g. with 5
				// pages, page 0 goes to (0 - 1 + 5) % 5 = 4.
				page_ = (page_ - 1 + max) % max;
			}
		}
		if(canvas_.CheckKeyRepeat(262144))
		{
			// Moving right past column 2 wraps to 0, and only that wrap advances the page.
			selectX_ = (selectX_ + 1 + 3) % 3;
			if(selectX_ == 0)
				page_ = (page_ + 1 + max) % max;
		}
		if(canvas_.CheckKeyRepeat(131072))
		{
			// With two rows, up and down both just toggle selectY_ between 0 and 1.
			selectY_ = (selectY_ - 1 + 2) % 2;
		}
		if(canvas_.CheckKeyRepeat(524288))
		{
			selectY_ = (selectY_ + 1 + 2) % 2;
		}
		if(canvas_.CheckKeyPulse(1048576))
		{
			int index = page_ * 6 + selectY_ * 3 + selectX_;
			short[] v = apdat_.player_.GetMaster(index);
			if(v != null)
			{
				// The menu is placed over the selected cell using the same 67 by 63 cell pitch as
				// the grid. mode_ is copied so the menu knows whether to offer the select entry.
				dialog_ = new form.SubForm(TYPE_MASTER_MENU, 6 + selectX_ * 67 + 4, 92 + selectY_ * 63 + WINDOW_OFFSET_Y);
				dialog_.mode_ = mode_;
				return base.Push(dialog_);
			}
			// An empty slot opens password entry instead. The callback captures index, so the
			// decoded master goes into the slot that was selected when the panel opened.
			panel.MainPanel passwordPanel = new panel.MainPanel("秘密の呪文", string.Empty, 256);
			passwordPanel.Show
			(
				canvas_,
				(pasword) =>
				{
					// A null result means the entry was cancelled: labels are restored and nothing
					// is decoded.
					if(pasword == null)
					{
						SetSoftlabel();
						return;
					}
					
					if(0 < StringEx.Length(pasword))
						pasword = StringEx.SubstringJ(pasword , 0 , StringEx.Length(pasword) - 1);
					try
					{
						pasword = pasword.Trim();

						byte[] passwordByte = AppData.PassworDecode(pasword);
						// 0:id, 1:level , 2:特性)
						ByteArrayInputStream dis = new ByteArrayInputStream(passwordByte);
						short id = StreamUtil.ReadShort(dis);
						short level = StreamUtil.ReadShort(dis);
						short personarity = StreamUtil.ReadShort(dis);
						short intelligence = StreamUtil.ReadShort(dis);

						// Any decode or read failure, such as too few bytes for four shorts, ends
						// in the catch and shows the wrong-password dialog.
						apdat_.player_.AddMaster(index,"" , id, level ,personarity,intelligence);
					}
					catch(System.Exception e)
					{
						if(Config.DEBUG)
							Log.Info(e);
						base.Push(MakeDialog("秘密の呪文がちがいます"));
					}
					finally
					{
						SetSoftlabel();
					}
					apdat_.frmGame_.refreshTopBar_ = true;
					formMan_.DrawAllForms();
				}
			);
			return true;
		}

		if(apdat_.IsPushSoftLabel(3))
			return Pop();
		return true;
		}

		void InitMasterMenu()
		{
			// The entry that maps to result 0 (select) is only offered when mode_ is 1, i.e. when
			// a caller wants a master handed back.
			if(mode_ == 1)
				AddMenu(38, 1);
			AddMenu(39, 1);
			AddMenu(40, 1);
		}

		bool ProMasterMenu()
		{
			int[] choice = FrameMenu();
			if(choice != null)
			{
				int com = choice[0];
				// Menu ids 38, 39 and 40 map to results 0, 1 and 2, which ProMasterList treats as
				// select, password and release; any other id gives -1.
				result_ = -1;
				if(com == 38)
					result_ = 0;
				else if(com == 39)
					result_ = 1;
				else if(com == 40)
					result_ = 2;
				return apdat_.RemoveAllMenuForms();
			}
			return true;
		}

		void DrawMasterList(Graphics g)
		{
			int width = 223;
			int height = 174;
			int masterMax = AppData.GetPageMax(30 , 6);
			DrawWindow(g, width, height, WINDOW_OFFSET_Y, "師匠一覧", page_, masterMax, true);
			apdat_.DrawBox(g, 9, 23, 204, 131);
			
			short[] info = null;
			// Draws the 2×3 grid of the current page. The focused cell's slot data is kept for the
			// info line below the grid.
			for(int i = 0 ; i < 2 ; i++)
			for(int j = 0 ; j < 3 ; j++)
			{
				int dx = 14 + j * 67 ;
				int dy = 29 + i * 63 ;
				bool focus = (j == selectX_) && (i == selectY_);
				int index = page_ * 6 + i * 3 + j;
				short[] v = DrawMasterBox(g, dx , dy , frame_, focus, index);

				// The touch id packs the cell as i * 100 + j into the low bits, e.g. row 1, column
				// 2 gives 102.
				surface.GameView.AddTouch(g, 3, dx , dy , 67, 63, 2162688 | i * 100 + j);

				if(focus)
					info = v;
			}

			if(info != null)
			{
				g.SetColor(AppData.COLOR_FONT_BLUE);
				g.DrawString(apdat_.enemyList_[info[0]].name_ , 14, 157);

				g.SetColor(AppData.COLOR_FONT_GRAY);
				g.DrawString("性格" , 80, 157);
				g.SetColor(AppData.COLOR_FONT_BLUE);
				g.DrawString(Enemy.personalityStr[info[2]], 110, 157);

				g.SetColor(AppData.COLOR_FONT_GRAY);
				g.DrawString("賢さ", 164, 157);
				g.SetColor(AppData.COLOR_FONT_BLUE);
				g.DrawString(info[3], 194, 157);
			}else{
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString("タッチで秘密の呪文の入力", width/2, 157, 2);
			}
		}

		/// <summary>
		/// Draws one slot frame and returns the slot's data, or null when empty, so the caller can
		/// show details for the focused cell.
		/// </summary>
		private short[] DrawMasterBox(Graphics g,int x,int y , int frame , bool focus , int index)
		{
			g.SetColor(222 , 222 , 222);
			g.DrawRect(x, y, 59, 57);

			g.SetColor(255 , 183 , 133);
			g.FillRect(x + 1, y + 1, 58, 9);

			g.SetColor(202 , 202 , 202);
			g.DrawRect(x + 1, y + 10, 57, 46);
			g.SetColor(222 , 222 , 222);
			g.FillRect(x + 1, y + 10, 58, 1);

			if(focus)
			{
				g.SetColor(255 , 148 , 124);
				g.DrawRect(x + 3 , y + 12 , 53 , 42);
				g.DrawRect(x + 3 + 2, y + 12 + 2, 49, 38);
				g.SetColor(255 , 198 , 73);
				g.DrawRect(x + 3 + 1, y + 12 + 1, 51, 40);
			}

			short[] v = apdat_.player_.GetMaster(index);
			
			apdat_.resCom_.DrawSeb(g , x + 2 , y + 3 - 1 , 57 , 12);

			if(v == null)
			{
				g.SetColor(222 , 222 , 222);
				g.FillRect(x + 2, y + 11, 56, 45);

				apdat_.resCom_.DrawSeb(g , x + 12 , y + 3 - 1 , 57, 10);
				apdat_.resCom_.DrawSeb(g , x + 17 + 1, y + 3 - 1 , 57, 10);
				apdat_.resCom_.DrawSeb(g , x + 20, y + 27 , 9, 5);
			}
			else
			{
				// Entries 4 and 5 hold the facility coordinates set by ProMasterHouse. When both
				// are not -1 the master is marked as assigned.
				if(v[4] != -1 && v[5] != -1){
					g.SetColor(AppData.COLOR_FONT_BLUE);
					g.DrawString("道場" , x + 27 , y + 2 - 3);
				}

				apdat_.DrawNumImage(g, 57 , v[1] , x + 12 , y + 2);
				apdat_.enemyList_[v[0]].SetSeb(2);

				// Only the focused master advances its animation; the others are reset to their
				// first frame each draw.
				if(focus)
					apdat_.enemyList_[v[0]].Frame();
				else
					apdat_.enemyList_[v[0]].Reset();
				// Clipping keeps the sprite inside the slot's inner area.
				g.SetClip(x + 1, y + 10, 57, 46);
				apdat_.enemyList_[v[0]].Draw(g, x + 30, y + 54, 0);
				g.ClearClip();
			}
			
			if(focus)
				apdat_.resCom_.DrawSeb(g , x - 4 , y + 36 , 6);
			return v;
		}
		void InitMasterHouse()
		{
		}

		bool ProMasterHouse()
		{
			// A returning master list leaves a slot index in result_, or -1 when it was cancelled.
			if(dialog_ != null)
			{
				int nextSelectX = dialog_.result_;
				dialog_ = null;
				if(nextSelectX != -1)
				{
					// The master currently at this chip loses its coordinates before the new one
					// gets them. Because of that order, choosing the same master again leaves it
					// assigned.
					short [] oldMasterData = apdat_.player_.GetMaster(chip_.GetAX(), chip_.GetAY());
					if(oldMasterData != null) {
						//古いmasterデータからterritory削除
						oldMasterData[4] = - 1;
						oldMasterData[5] = - 1;
					}
					short [] newMasterData = apdat_.player_.GetMaster(nextSelectX);
					if(newMasterData != null) {
						//新しminasterデータにithisを設定
						newMasterData[4] = (short)chip_.GetAX();
						newMasterData[5] = (short)chip_.GetAY();
						apdat_.eventList_[162].ExeEvent(apdat_.enemyList_[newMasterData[0]].name_);

					}

				}
			}
			
			if(canvas_.CheckKeyPulse(1048576))
			{
				// The list is opened in mode 1 so its menu offers selection. result_ starts at -1,
				// so backing out changes nothing.
				dialog_ = CreateMasterList(1);
				dialog_.result_ = -1;//-1はキャンセル
				return base.Push(dialog_);
			}
			if(apdat_.IsPushSoftLabel(3))
				return Pop();
			return true;
		}
		
		void DrawMasterHouse(Graphics g)
		{
			int width = 223;
			int height = 174;

			apdat_.DrawWindow(g, width, height, WINDOW_OFFSET_Y, "施設情報", true);
			short[] master = apdat_.player_.GetMaster(chip_.GetAX(), chip_.GetAY());
			// metrhod is null exactly when no master is assigned; the drawing below checks master
			// or metrhod before using it.
			Enemy metrhod = master==null?null:apdat_.enemyList_[master[0]];
			g.SetColor(134 , 92 , 72);
			g.DrawString(chip_.GetName(), 15, 26);
			g.SetColor(AppData.COLOR_FONT_BLUE);
			g.DrawString("師匠", 113, 26);
			g.SetColor(134 , 92 , 72);
			DrawCommand(g, master==null?"未設定":metrhod.name_, 143, 26, true, true, Click());

			apdat_.DrawBox(g, 9, 41, 204, 109);

			g.SetColor(181, 126, 34);
			g.DrawRect(14, 44, 76, 53);
			g.SetColor(242, 227, 205);
			g.DrawRect(15, 45, 74, 51);

			g.SetClip(16, 46, 73, 50);
			FillRect(g , 16, 46, 73, 50, new int[]{172, 207, 207}, new int[]{132, 161, 177}, 4);
			chip_.GetModel().Draw(g,22,66);
			if(metrhod != null)
			{
				metrhod.SetSeb(2);
				metrhod.Frame();
				metrhod.Draw(g, 28 , 92, 0);
			}
			else
				apdat_.resGame_.DrawSeb(g , 30 , 48 , 57);
			g.ClearClip();

			DrawExBox(g, 92, 44, 115, 54);
			g.SetColor(83 , 83, 83);
			g.DrawString("性格", 104, 49);
			g.DrawString("LV", 104, 66);
			g.DrawString("賢さ", 104, 80);

			if(master != null)
			{
				g.SetColor(AppData.COLOR_FONT_BLUE);
				g.DrawString(Enemy.personalityStr[master[2]], 145, 49);
				apdat_.DrawNumImage(g, 48, master[1], 175, 66, 0, 2);
				apdat_.DrawNumImage(g, 49, master[3], 175, 82, 0, 2);
			}

			DrawExBox(g, 14, 100, 193, 46);
			if (master != null)
			{
				g.SetColor(AppData.COLOR_FONT_GRAY);
				g.DrawString("通える仲間(周囲8ﾏｽ)", 19, 104);
				apdat_.resEffect_.DrawSeb(g, 145, 106, 16+2, 0);
				g.SetColor(AppData.COLOR_FONT_BLUE);
				g.DrawString("相性", 168, 104);
				g.SetColor(255, 211, 171);
				g.FillRect(32, 117, 153, 27);
				g.SetColor(180, 180, 180);
				for (int i = 0; i < 8;i++)
				{
					g.FillRect(34 + i * 19, 123, 17, 20);
				}
				
				Vector arylatable = new Vector();
				
				int masterX = chip_.GetAX();
				int masterY = chip_.GetAY();

				// Scans the 3×3 block around the master's chip, skipping the centre, so at most
				// eight neighbours are collected. This matches the eight slots drawn above.
				for(int i = masterY-1;i < masterY + 2;i++)
					for(int j = masterX-1;j < masterX + 2;j++)
					{
						
						if(i==masterY && j==masterX)//師匠の中心なら以下の処理に入らない
							continue;
						MapChip ch = apdat_.player_.GetHomeMap().GetAryMapChip(j , i);
						if(ch != null)
						{
							if(ch.building_ != null)
							{
								Human h = ch.building_.GetHouseHuman();
								if(h != null)
								{
									if(h.type_ == 2)
										//通える仲間だけを集めた感じ
										arylatable.AddElement(h.enemyModel_);
								}
							}
						}
					}
				
				// Companions are drawn right to left from x = 175 in 19 px steps, so index 0 sits
				// in the rightmost slot.
				for(int i = arylatable.Size() - 1;0 <= i;i--)
				{
					Enemy enemy = (Enemy)arylatable.ElementAt(i);
					int x = 175 - i * 19;
					g.SetClip(x - 8, 123, 17, 20);//表示できるエネミーの幅２０&&非表示エネミーも幅２０
					enemy.Draw(g, x , 123 + 19 - Enemy.GetSizeHeight(0 ,false) + enemy.GetSizeHeight(false), 0, 2, 0);
					g.ClearClip();

					// match gains one when the companion's personality differs from the master's,
					// and one when their attributes are equal.
					int match = 0;
					if(master[2] != enemy.personality_)
						match++;
					if(metrhod.attribute_ == enemy.attribute_)//属性の一致
						match++;
					// Any match draws the marker. With a single match, part of it is covered by a
					// light rectangle, so one and two matches look different.
					if(match != 0)
					{
						apdat_.resCom_.DrawSeb(g , x , 132 , 53, 1);
						if(match == 1)
						{
							g.SetColor(247, 247, 247);
							g.FillRect(x+1, 118, 5, 8);
						}
					}
				}
			}

			g.SetColor(134 , 92 , 72);
			g.DrawString(chip_.GetModel().explain_, width / 2 , 155 , 2);
		}
		void InitShowReserveCasket(){

		}
		bool ProShowReserveCasket(){
			// An empty reserve list closes the form at once; the draw method returns early in the
			// same case.
			if(apdat_.player_.reserveCasket_.Size() <= 0)
				return Pop();
			int maxView = 6;
			ScrollControl(apdat_.player_.reserveCasket_.Size(), maxView);

			if(apdat_.IsPushSoftLabel(3))
				return Pop();
			return true;
		}
		void DrawShowReserveCasket(Graphics g){
			if(apdat_.player_.reserveCasket_.Size() <= 0)
				return;
			int width = 223;
			int height = 174;
			apdat_.DrawWindow(g, width, height, WINDOW_OFFSET_Y, "獲得宝箱", true);
            g.SetColor(AppData.COLOR_FONT_BLACK);
            g.DrawString("獲得宝箱一覧", width / 2, 24, 2);
			
			apdat_.DrawBox(g , 9 , 41 , 204 , 109);

			int maxView = 6;
			DrawScroll(g, 215 , 41 ,109, apdat_.player_.reserveCasket_.Size(), maxView);

			string exp = string.Empty;
			// Rows are 17 px apart and start at y = -3, so row n is drawn at 45 + 17n, and at most
			// six rows are visible from scrollValue_.
			int y =  - 3;
            int space = 17;
            for (int i = scrollValue_; i < (scrollValue_ + 6) && i < apdat_.player_.reserveCasket_.Size(); i++)
            {
                if (i == select_)
                {
                    g.SetColor(AppData.COLOR_COMMAND_BG);
                    g.FillRect(13, 48 + y, 197, 15);
                    apdat_.resCom_.DrawSeb(g, 213, 55 + y, 5);
                }
				surface.GameView.AddTouch(g, 11, 13, 48 + y , 197, 15, 131072 | i);
				object[] arrays = (object[])apdat_.player_.reserveCasket_.ElementAt(i);
				// Element 1 of each entry is an int array: [0] selects the kind of reward and [1]
				// is its index or amount. For kind 0, [2] is a count.
				int[] itemIndex = (int[])arrays[1];

				g.SetColor(AppData.COLOR_FONT_BLACK);
				if(itemIndex[0] == 0){
					apdat_.resCom_.DrawSeb(g, 16, 48 + y, 44 , itemIndex[1]);//コインみたいなやつ
					apdat_.resCom_.DrawSeb(g, 40, 48 + y + 3, 48, 13);//[所持数]
					apdat_.DrawNumImage(g, 48, itemIndex[2], 56, 48 + y + 2);//コインの所持数
				}
				if(itemIndex[0] == 1){
					apdat_.consList_[itemIndex[1]].DrawIcon(g, 16, 48 + y);
					g.DrawString(apdat_.consList_[itemIndex[1]].name_ , 34 , 48 + y + 3);
					if(i == select_)
						exp = apdat_.consList_[itemIndex[1]].explain_;
				}
				if(itemIndex[0] == 2){
					apdat_.equipList_[itemIndex[1]].DrawIcon(g, 16, 48 + y);
					g.DrawString(apdat_.equipList_[itemIndex[1]].name_ , 34 , 48 + y + 3);
					if(i == select_)
						exp = apdat_.equipList_[itemIndex[1]].GetExplain();
				}
				if(itemIndex[0] == 3){
					int[] p = apdat_.resCom_.seb[67].GetSprite(0 , 0);
					Image img = apdat_.resCom_.img[p[1]];
					// Draws frame 7 of sprite 67's first strip directly from the sprite's source
					// rectangle.
					g.DrawImage(img, 16, 48 + y , p[4]*7 , p[5] * 0,p[4],p[5]);
					g.DrawString(apdat_.chipModel_[itemIndex[1]].name_ , 34 , 48 + y + 3);
					if(i == select_)
						exp = apdat_.chipModel_[itemIndex[1]].explain_;
				}
				if(itemIndex[0] == 4){
					apdat_.resCom_.DrawSeb(g, 16, 48 + y, 69);
					apdat_.DrawCommaNum(g, 48, itemIndex[1], 40, 48 + y + 3, 1);
					// The coin label is placed after the digits, 8 px per digit of the amount.
					apdat_.resCom_.DrawSeb(g, 40 + AppData.GetNumWidth(itemIndex[1]) * 8, 48 + y + 3, 48, 12);//[ｺｲﾝ]
				}
				if(itemIndex[0] == 6){
					apdat_.resCom_.DrawSeb(g, 23, 48 + y + 20 - 4, 0x35, 2);
					g.DrawString(apdat_.researchList_[itemIndex[1]].name_ , 34 , 48 + y + 3);
		            if (i == select_)
		            {
		                exp = Language.LT("研究『<co=30,30,30><0></co>』", apdat_.researchList_[itemIndex[1]].name_);
		            }
		        }
				y += space;
			}
			g.SetColor(AppData.COLOR_FONT_BLUE);
            g.DrawString2(exp, width / 2, 155, 2);
		}

		void InitClearPoint()
		{
		
			// Builds one animation record per force member. Its seven ints are: id, horizontal
			// offset, vertical offset, sprite set, frame, alpha and delay. ProClearPoint reaches
			// these through the named indices start=1, maxFrame=3, timer=4, xx=5 and timer2=6.
			Vector ary = apdat_.player_.GetForce();
			this.ary1_ = new Vector();
			
			for(int i = 0;i < ary.Size();i++)
			{
				Enemy enemy = (Enemy)ary.ElementAt(i);
				int d = enemy.id_;
				// Members alternate sides and move outward in pairs. i=0 gives offset -16, row
				// offset 0, set 2, delay 5; i=1 gives +16, 0, set 3, delay 10; i=2 gives -32, 6,
				// set 2, delay 15.
				int m = (i / 2 + 1) * 16;
				int l = 6 * (i / 2);
				if(i % 2 == 0)
					m = -m;
				int l1 = m < 0 ? 2 : 3;
				int i1 = 0;
				int j1 = 0;
				int k1 = (i + 1) * 5;
				ary1_.AddElement(new int[]{
					d,
					m,
					l,
					l1,
					i1,
					j1,
					k1
				});
			}

			clearPoint_ = new long[3];
			for(int i = 0;i < apdat_.trophyList_.Length;i++)
			{
				Trophy tro = apdat_.trophyList_[i];
				if(!tro.IsClear())
					continue;
				// Score part 0 is the sum of clearPoint_ over all cleared trophies.
				clearPoint_[0] += tro.clearPoint_;
			}
			
			// Part 1 is money divided by ten, never below zero. Part 2 is -1000 per destroyTeam_.
			clearPoint_[1] = apdat_.player_.GetMoney() / 10;
			if(clearPoint_[1] < 0L)
				clearPoint_[1] = 0L;
			clearPoint_[2] = apdat_.player_.destroyTeam_ * 1000 * - 1;
			
			totalPoint_ = 0L;
			for(int i = 0;i < clearPoint_.Length;i++)
			{
				totalPoint_ += clearPoint_[i];
			}
			// The total is clamped at zero; e.g. 30000 + 5000 - 3000 = 32000, while a negative sum
			// would show 0.
			if(totalPoint_ < 0L)
				totalPoint_ = 0L;
			SetEvent(2);
			apdat_.PlayBgm(-1);
		}

		bool ProClearPoint()
		{
			formMan_.DrawAllForms();
			int start = 1;
			int maxFrame = 3;
			int timer = 4;
			int xx = 5;
			int timer2 = 6;
			// From step 4 on, each member idles: its delay counts down, then its frame advances
			// and wraps at the frame count of its sprite set.
			if(3 < processStep_)
			{
				// Once sound 5 reaches state 3, BGM 6 starts; intro_ makes that happen only once.
				if(MyConfig.SOUND_LOAD_OK && !intro_ && apdat_.resSound_.sound[5].GetState() == 3)
				{
					apdat_.PlayBgm(6);
					intro_ = true;
				}
				for(int i = 0;i < ary1_.Size();i++)
				{
					int[] data = (int[])ary1_.ElementAt(i);
					int i1 = timer2;
					data[i1]--;
					if(data[i1] < 0)
					{
						data[i1] = 0;
						int j1 = timer;
						data[j1]++;
	                        data[j1] %= apdat_.resEnemy_.seb[data[maxFrame]].GetMaxFrame();
	                }
	            }
	            this.frame_ = (this.frame_ + 1) % 2147483647;
	        }
	        // Step 0 fires the event and falls straight into step 1 in the same call, because the
	        // next test is a separate if.
	        if(processStep_ == 0)
	        {
				apdat_.eventList_[143].ExeEvent(string.Empty + 5);
				processStep_ = 1;
			}
			if(processStep_ == 1)
			{
				apdat_.PlayBgm(- 1);
	            value1_++;
	            // Step 1 waits 16 frames with BGM stopped.
	            if(15 < value1_)
				{
					value1_ = 0;
					value2_ = 1;
					processStep_ = 2;
				}
			}
			else if(processStep_ == 2)
			{
				value1_++;
				bool flag = true;
				for(int i = 0;i < ary1_.Size();i++)
				{
					int[] data = (int[])ary1_.ElementAt(i);
					int i1 = timer2;
					data[i1]--;
					if(0 < data[i1])
					{
						flag = false;
					}else
					{
						int j1 = timer;
						data[j1]++;
						int k1 = xx;
						// After its delay, each member fades in over ten frames of its timer. Step
						// 2 ends only when every member's alpha has reached 255.
						data[k1] = Graph.Easing(0, 255, 10, data[j1] , 0);
						if(data[k1] < 255)
							flag = false;
					}
				}
				if(flag)
				{
					value1_ = 0;
					processStep_ = 3;
				}
			}
			else if(processStep_ == 3)
			{
				value1_++;
				if(20 < value1_)
				{
					apdat_.PlayBgm(5);
					for(int i = 0;i < ary1_.Size();i++)
					{
						int[] data = (int[])ary1_.ElementAt(i);
						int i1 = maxFrame;
						int j1 = start;
						// Left-side members, with negative offsets, get sprite set 32 and
						// right-side ones 39. Each also gets a random start delay and frame 0.
						data[i1] = data[j1] < 0 ? 32 : 39;
						int k1 = timer2;
						data[k1] = AppData.GetRandInt(10);
						int l1 = timer;
						data[l1] = 0;
	                }
	                value1_ = 0;
	                value2_ = 1;
	                processStep_ = 4;
	            }
	        }
	        else if(processStep_ == 4)
	        {
				int j = 8;
	            this.value1_++;
	            // value2_ steps once every nine frames and runs from 1 to 4, after which step 5
	            // begins.
	            if(j < value1_)
	            {
	                this.value1_ = 0;
	                this.value2_++;
	                if(3 < value2_)
					{
						value1_ = 0;
						value2_ = 0;
						processStep_ = 5;
					}
	            }
	        }
	        else if(processStep_ == 5)
	        {
				value1_++;
				if(30 < value1_)
				{
					apdat_.PlaySe(15);
					value1_ = 0;
					processStep_ = 6;
				}
			}
			else if(processStep_ == 6)
			{
				value1_++;
	            // Waits twice the length of effect 19 before accepting input.
	            if(apdat_.GetEffectMaxFrame(19) * 2 < value1_)
				{
					processStep_ = 7;
				}
			}
			else if(processStep_ == 7)
			{
				SetSoftLabel(0 , 3);
				if(canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(3))
				{
					// A higher total replaces the stored best score and island name, and the
					// matching event reports it. Then the flag is set, the game is saved and the
					// form closes.
					if(apdat_.sysSave_.lngs[0] < totalPoint_)
					{
						apdat_.sysSave_.lngs[0] = totalPoint_;
						apdat_.sysSave_.strs[0] = apdat_.player_.islandName_;
						apdat_.eventList_[144].ExeEvent(AppData.CommaSeparate(totalPoint_));
					} else {
						apdat_.eventList_[145].ExeEvent(AppData.CommaSeparate(totalPoint_));
					}
					apdat_.eventList_[146].ExeEvent();
					apdat_.player_.EventFlagOn(11);
					apdat_.SaveNextGame();
					apdat_.eventList_[186].ExeEvent();
					return Pop();
				}
			}
			return true;
		}

		private static int GetClearPointRank(long point)
		{
			int rank = 5;
			int rank2 = 4;
			int rank3 = 3;
			int rank4 = 2;
			int rank5 = 1;

			// Rank 5 at 250000 or more, stepping down every 50000; every point below 100000
			// returns rank 1.
			if(250000L <= point)
				return rank;
			if(200000L <= point)
				return rank2;
			if(150000L <= point)
				return rank3;
			if(100000L <= point)
				return rank4;
			if(50000L <= point)
				return rank5;
			return rank5;
		}
	}
}
