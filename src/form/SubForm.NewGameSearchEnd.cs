/*
 * Runs two SubForm screens: new-game setup and the results sequence after a search course ends.
 * For setup, ProNewGame reads input each frame and DrawNewGame renders from the same fields:
 * value1_ is the focused command, select_ the chosen partner and value2_ the difficulty. For
 * results, CreateSearchEnd stores the course and InitSearchEnd works out achievement progress and
 * coin slots. ProSearchEnd then steps through processStep_ stages, timed by the value1_ frame
 * counter and sub-stepped by value2_ and tmpStep_. The last stage grants everything held in
 * reserveCasket_ and pops the form.
 */
using System;
using Object = System.Object;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.surface;
using kairo.unity.form;
using kairo.unity.util;
using kairo.unity;
using java.util;
using java.io;
using java.lang;
using main;
using panel;
using game;
using data;
namespace form
{
	public partial class SubForm:MyFormBase,JRunnable
	{
	private bool ProNewGame()
	{
		apdat_.frmTitle_.PlayBGM();

		SetSoftLabel(main.AppData.softLabels_[0],main.AppData.softLabels_[3],null,null);

		int COMMAND_ISLAND = 0;
		int COMMAND_NICKNAEM = 1;
		int COMMAND_BACK_UP = 2;
		int COMMAND_NEW_GAME = 3;
		int COMMAND_NUM = 4;
		
		//移動
		if(canvas_.CheckKeyRepeat(kairo.unity.ui.Canvas.PAD_UP))
		{
			// Adding COMMAND_NUM before the modulo keeps the index non-negative, so up from 0
			// gives (0-1+4)%4 = 3 and wraps to the start command.
			value1_ = (value1_-1+COMMAND_NUM)%COMMAND_NUM;
		}
		if(canvas_.CheckKeyRepeat(kairo.unity.ui.Canvas.PAD_DOWN))
		{
			value1_ = (value1_+1+COMMAND_NUM)%COMMAND_NUM;
		}
		//相棒選択
		if(value1_ == COMMAND_NICKNAEM)
		{
			if(canvas_.CheckKeyRepeat(kairo.unity.ui.Canvas.PAD_LEFT))
			{
				// The same wrap is used for partners, so ary1_ must be non-empty because its size
				// is the divisor.
				select_ = (select_-1+ary1_.Size())%ary1_.Size();
			}
			if(canvas_.CheckKeyRepeat(kairo.unity.ui.Canvas.PAD_RIGHT))
			{
				select_ = (select_+1+ary1_.Size())%ary1_.Size();
			}
			// The visible count 3 matches the three partner boxes that DrawNewGame draws from
			// scrollValue_.
			ScrollUpdate(ary1_.Size(),3,select_);
		}
		//難易度切り替え
		if(takeData_ && value1_ == COMMAND_NEW_GAME)
		{
			if(canvas_.CheckKeyRepeat(kairo.unity.ui.Canvas.PAD_LEFT)
			|| canvas_.CheckKeyRepeat(kairo.unity.ui.Canvas.PAD_RIGHT))
			{
				// With only two difficulties, left and right both toggle value2_ between 0
				// (normal) and 1 (hard).
				value2_ = (value2_+1)%2;
			}
		}
		//決定
		if(canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.PAD_LEFT1))
		{
			if(value1_ == COMMAND_ISLAND
			|| value1_ == COMMAND_BACK_UP)
			{
				
				SetSoftLabel(createString(18),null,null,null);
				canvas_.UpdateSoftLabel();
				// NUM indexes textAry_: 0 holds the island name and 1 holds the partner name,
				// which is later copied onto the chosen Enemy.
				int NUM = 0;
				int MAX_CHAR = 6;
				string TITLE = "島の名前";
				string INITIAL = textAry_[NUM];
				if(value1_ == COMMAND_BACK_UP)
				{
					NUM = 1;
					TITLE  = "仲間の名前";
					INITIAL = textAry_[NUM];
					MAX_CHAR = 5;
				}
				try
				{
					// The panel limit is MAX_CHAR*2, so 12 for the island name and 10 for the
					// partner name.
					MainPanel panel = new MainPanel(TITLE,INITIAL,MAX_CHAR*2);
					panel.Show(canvas_,(string name) => {
						// A null name keeps the old text, but all forms are redrawn in either
						// case.
						if(name != null)
						{
							textAry_[NUM] = name;
						}
						formMan_.DrawAllForms();
					});
					return true;
				}
				finally
				{
					// The finally block restores the soft labels after Show returns, before the
					// true result reaches the caller.
					SetSoftlabel();
				}
			}
			else if(value1_ == COMMAND_NEW_GAME)
			{
				// Starting commits the selected partner and gives it the edited partner name, then
				// leaves through Pop(1) rather than the plain Pop() used by the back label.
				targetEnemy_  = (Enemy)ary1_.ElementAt(select_);
				targetEnemy_.name_ = textAry_[1];
				return Pop(1);
			}
		}
		else if(apdat_.IsPushSoftLabel(3))
		{
			return Pop();
		}
		return true;
	}

	private void DrawNewGame(kairo.unity.ui.Graphics g)
	{
		int COMMAND_ISLAND = 0;
		int COMMAND_NICKNAEM = 1;
		int COMMAND_BACK_UP = 2;
		int COMMAND_NEW_GAME = 3;
		int width = 223;
		int height = 174;
		apdat_.DrawWindow(g, width,height,WINDOW_OFFSET_Y, "設定", true);

		// The clip limits the header sprite and its decoration to the strip from x 9 to 213 and y
		// 20 to 40.
		g.SetClip(9, 20, 204, 20);
		apdat_.charList_[0].Draw(g, 17,43, 1, 0);
		apdat_.resGame_.DrawSeb(g, 204, 51, 27);
		g.ClearClip();

		// Explanations are indexed by value1_; the second entry describes the selected partner by
		// looking up its id_ in enemyList_.
		string[] COMMAND_EXPLANATION = {
			"タッチで名前の変更",
			apdat_.enemyList_[((Enemy)ary1_.ElementAt(select_)).id_].explain_,
			"タッチで名前の変更",
			"タッチで冒険スタート!"
		};

		g.SetColor(main.AppData.COLOR_FONT_GRAY);
		g.DrawString(COMMAND_EXPLANATION[value1_], width/2, 25, 2);

		apdat_.DrawBox(g, 9,41,204,109);
		g.SetColor(main.AppData.COLOR_FONT_BLUE);
		g.DrawString("島の名前",33,49);
		g.SetColor(main.AppData.COLOR_FONT_BLACK);
		// Touch values are built by OR-ing a command index into a shared base, so the low bits
		// tell which command was touched.
		DrawCommand(g, textAry_[0],105,49,value1_ == COMMAND_ISLAND,value1_ == COMMAND_ISLAND,Drug(786432 |COMMAND_ISLAND));
		
		resEvent_.DrawSeb(g, 22,66,0);
		
		int boxNum = 0;
		boxNum = 0;
		// Three boxes sit 57 px apart; every box except the selected one is drawn with the
		// translucent render mode, and each registers its partner index as its touch value.
		for(int i=scrollValue_;i<scrollValue_+3;i++)
		{
			if(i != select_)
			{
				g.SetRenderMode(1,128,127);
			}
			DrawExBox(g,27+boxNum*57,70,55,54);
			surface.GameView.AddTouch(g,3,27+boxNum*57,70,55,54,
				131072 |i, TouchOption.Create().ExtendValues(786432 |COMMAND_NICKNAEM));
			g.SetRenderMode();
			boxNum++;
		}
		boxNum = 0;
		//フォーカスを合わせてる時は矢印キーシグナル
		if(takeData_ && value1_ == COMMAND_NICKNAEM)
		{
			AddTouchLR(g,14,84,193);
		}
		else
		{
			for(int i=scrollValue_;i<scrollValue_+3; i++)
			{
				if(value1_ == COMMAND_NICKNAEM
				&& select_ == i)
				{
					g.SetColor(main.AppData.COLOR_COMMAND_BG);
					// The highlight fill is inset 2 px inside the 55x54 box.
					g.FillRect(27+boxNum*57+2,72,51,50);
					apdat_.resCom_.DrawSeb(g, 27+boxNum*57 + 58, 98,5);
					apdat_.resCom_.DrawSeb(g, 78 + boxNum*57-57, 109,27,0);
					apdat_.resCom_.DrawSeb(g, 144 + boxNum*57-57, 109,27,1);
				}
				boxNum++;
			}
		}
		boxNum = 0;
		// Unlike the box loops above, this loop stops at ary1_.Size(), so no Enemy is read past
		// the list.
		for(int i=scrollValue_;i<scrollValue_+3 && i < ary1_.Size(); i++)
		{
			Enemy enemy_ = (Enemy)ary1_.ElementAt(i);
			enemy_.SetSeb(2);

			if(value1_ == COMMAND_NICKNAEM
			&& i == select_)
			{		
				// Only the focused, selected partner advances its animation; the others get
				// Reset().
				enemy_.Frame();
			}
			else
			{
				enemy_.Reset();
			}
			enemy_.Draw(g,53+boxNum*57,115,0);
			if(value1_ == COMMAND_NICKNAEM
			&& i == select_)
			{
				apdat_.DrawBalloon(g,19,53+boxNum*57,95);
			}
			boxNum++;
		}
		// A translucent white strip sits behind the first-partner label and name.
		g.SetRenderMode(1,128,127);
		g.SetColor(255, 255, 255);
		g.FillRect(22, 126, 180, 20);
		g.SetRenderMode();
		g.SetColor(main.AppData.COLOR_FONT_BLUE);
		g.DrawString("最初の仲間",27,129);
		g.SetColor(main.AppData.COLOR_FONT_BLACK);
		DrawCommand(g, textAry_[1],147,129,2,value1_ == COMMAND_BACK_UP,value1_ == COMMAND_BACK_UP,Drug(786432 |COMMAND_BACK_UP));
		g.SetColor(main.AppData.COLOR_FONT_BLACK);
		// Without takeData_ there is one centred start button; with it, normal and hard buttons
		// sit 50 px either side of centre, and value2_ picks which one is highlighted.
		if(!takeData_)
		{
			DrawCommand(g, "冒険スタート" ,width/2,155,2,value1_ == COMMAND_NEW_GAME,value1_ == COMMAND_NEW_GAME,Drug(786432 |COMMAND_NEW_GAME));
		}
		else
		{
			//通常
			DrawCommand(g, "冒険スタート" ,width/2-50,155,2,value1_ == COMMAND_NEW_GAME && value2_ == 0,value1_ == COMMAND_NEW_GAME && value2_ == 0,Drug_sel(2228224,0));
			//ハード
			DrawCommand(g, "ハードモード" ,width/2+50,155,2,value1_ == COMMAND_NEW_GAME && value2_ == 1,value1_ == COMMAND_NEW_GAME && value2_ == 1,Drug_sel(2228225,0));
		}
	}

	public static SubForm CreateSearchEnd(SearchCourse course)
	{
		// The initializer sets endCourse_ after the constructor has run, so the constructor itself
		// cannot rely on it.
		return new SubForm(40){endCourse_ = course};
	}

	private void InitSearchEnd()
	{
		Course course = endCourse_.GetCourse();
		Area area = course.GetArea();
		Island island = area.GetIsLand();

		//開放情報リセット
		if(area.perfect_==1 && endCourse_.perfect_ == 0)
		{
			area.perfect_ = 0;
			perfectFirstGet_ = 0;
		}

		if(course.clearNum_ == 0)
		{
			endCourse_.AddAchievePoint(0);
		}
		course.clearNum_++;
		// The achieve points collected on the course are converted once and then removed, so they
		// cannot be counted again.
		achievePoint_ = island.GetAchievePoint(endCourse_.achievePoint_);
		endCourse_.achievePoint_.RemoveAllElements();

		charPos_ = 206;
		// list1_ holds one flag per reserve-casket entry; 1 means unopened, and stage 5 sets each
		// flag to 0 in turn.
		list1_ = new int[apdat_.player_.reserveCasket_.Size()];
		for(int i=0;i<list1_.Length;i++)
		{
			list1_[i] = 1;
		}
		getGoldNum_ = 0;
		for(int i=0;i<=achievePoint_;i++)
		{
			// Maps each progress step onto a 0..100 scale; every multiple of 20 on
			// that scale is one coin slot. For example, with a scale of 100, slot p/20-1 covers
			// p=20 as slot 0 and p=100 as slot 4.
			int p = (island.achieveNow_+i)*100/island.achieveMax_;
			if(0<p
			&& p%20 == 0
			&& p/20 - 1 < island.getGold_.Length
			&& island.getGold_[p/20-1] == 1)
			{
				// Only exact hits on a multiple of 20 count; for example, with achieveMax_ 50,
				// achieveNow_ 8 and i 2, p is 10*100/50 = 20, which is slot 0. Zeroing the slot
				// makes it pay out only once.
				island.getGold_[p/20-1] = 0;
				getGoldNum_++;
			}
		}
		// value4_ keeps the starting progress so that stage 7 can ease from it.
		value4_ = island.achieveNow_;

		apdat_.PlayBgm(-1);
		apdat_.PlayBgm(6);
		SetEvent(2);
	}

	private bool ProSearchEnd()
	{
		formMan_.DrawAllForms();

		// CheckKeyState reads the held state, so holding the button skips each timed stage in
		// turn.
		bool skipFlag = canvas_.CheckKeyState(kairo.unity.ui.Canvas.PAD_LEFT1);
		Course course = endCourse_.GetCourse();
		Area area = course.GetArea();
		Island island = area.GetIsLand();

if(processStep_ == 0)
{
	// Stages 0 and 1 each wait 16 frames, because the test first passes when value1_ reaches 16.
	value1_++;
	if(15 <value1_ || skipFlag)
	{
		value1_ = 0;
		processStep_ = 1;
	}
}
else if(processStep_ == 1)
{
	value1_++;
	if(15 <value1_ || skipFlag)
	{
		value1_ = 0;
		value2_ = 1;
		processStep_ = 2;
	}
}
else if(processStep_ == 2)
{
	int MAX_FRAME = 8;
	frame_ = (frame_+1)%int.MaxValue;
	// Stages 2 and 3 split one 48-frame ease from 206 to 107 into six 8-frame segments. After each
	// segment frame_ is reset to the segment start, so skipping stays aligned: in stage 3, value2_
	// 2 gives (2+3-1)*8 = 32.
	charPos_=Graph.Easing(206, 107,MAX_FRAME*6, frame_, 0);
	value1_++;
	if(MAX_FRAME < value1_ || skipFlag)
	{
		value1_ = 0;
		value2_++;
		frame_ = (value2_-1)*MAX_FRAME;
		if(3 < value2_)
		{
			value1_ = 0;
			value2_ = 1;
			processStep_ = 3;
		}
	}
}
else if(processStep_ == 3)
{
	int MAX_FRAME = 8;
	frame_ = (frame_+1)%int.MaxValue;
	charPos_ = Graph.Easing(206, 107, MAX_FRAME*6, frame_, 0);
	value1_++;
	if(MAX_FRAME < value1_ || skipFlag)
	{
		value1_ = 0;
		value2_++;
		frame_ = (value2_+3-1)*MAX_FRAME;
		if(3 < value2_)
		{
			value1_ = 0;
			value2_ = 0;
			charPos_ = 107;
			frame_ = 0;
			if(perfectFirstGet_ == 0)
			{
				processStep_ = 4;
			}
			else
			{
				// With no reserve entries, the opening animation in stage 5 is skipped and stage 6
				// follows directly.
				processStep_ = 0 < list1_.Length ? 5 : 6;
				if(processStep_ == 5)
				{
					tmpStep_ = -2;
				}
			}
		}
	}
}
else if(processStep_ == 4)
{
	if(value1_ == 0)
	{
		apdat_.PlaySe(29);
	}
	value1_++;
	// Stage 4 plays sound 29 on its first frame, then waits twice the length of effect 19 plus 40
	// frames.
	if(apdat_.GetEffectMaxFrame(19)*2+40 < value1_)
	{
		value1_ = 0;
		value2_ = 0;
		charPos_ = 107;
		frame_ = 0;
		processStep_ = 0 < list1_.Length ? 5 : 6;
		if(processStep_ == 5)
		{
			tmpStep_ = -2;
		}
	}
}
else if(processStep_ == 5)
{
	// Sub-step -2 is a short pause; sub-step -1 slides charPos_ up 23 px (3*6+5) over 10 frames,
	// or 46 px with an enemy truck, ending at 84 or 61.
	if(tmpStep_ == -2)
	{
		value1_++;
		if(10 < value1_ || skipFlag)
		{
			value1_ = 0;
			tmpStep_ = -1;
			// Returning here starts the next sub-step on the next frame instead of the same one.
			return true;
		}				
	}
	if(tmpStep_ == -1)
	{
		value1_++;
		if(skipFlag)
		{
			value1_ = 11;
		}				
		if(value1_ <= 10)
		{
			int nextPos = 3*6+5;
			if(apdat_.player_.CheckEnemyTruck())
			{
				nextPos += 3*6+5;
			}
			frame_ = (frame_+1)%int.MaxValue;
			charPos_=Graph.Easing(107, 107-nextPos, 10, value1_, 0);
		}
		else
		{
			charPos_=84;
			if(apdat_.player_.CheckEnemyTruck())
			{
				charPos_-=3*6+5;
			}
			frame_ = 0;
			value1_ = 0;
			tmpStep_= 0;
			return true;
		}
	}
	if(value2_ < list1_.Length)
	{
		// Each entry in turn gets a one-frame pause, an opening sound with its flag cleared, an
		// effect wait, and a 20 px slide.
		if(tmpStep_ == 0)
		{
			value1_++;
			if(1 < value1_ || skipFlag)
			{
				value1_ = 0;
				tmpStep_ = 1;
				apdat_.PlaySe(15);
				list1_[value2_] = 0;
			}
		}
		else if(tmpStep_ == 1)
		{
			value1_++;
			// Skipping only jumps to twice the effect length, so 5 more frames still pass before
			// the slide.
			if(skipFlag && value1_ < apdat_.GetEffectMaxFrame(19)*2)
			{
				value1_ = apdat_.GetEffectMaxFrame(19)*2;
			}
			if(apdat_.GetEffectMaxFrame(19)*2+5 < value1_)
			{
				if(!apdat_.eventList_[28].CheckEvent())
				{
					Object[] reserveData = (Object[])apdat_.player_.reserveCasket_.ElementAt(value2_);
					int levelNum = ((JInteger)reserveData[0]).IntValue();
					int[] rowData = (int[])reserveData[1];
					if(rowData[0] == 3
					&& apdat_.chipModel_[rowData[1]].CheckType(13))
					{
						apdat_.eventList_[28].ExeEvent();
					}
				}
				// value3_ records the start position so that each slide moves exactly 20 px from
				// it.
				value3_ = charPos_;
				value1_ = 0;
				tmpStep_ = 2;
			}
		}
		else if(tmpStep_ == 2)
		{
			value1_++;
			if(skipFlag)
			{
				// Going past 20/4 ends the slide at once, and the else branch snaps
				// charPos_ to its target.
				value1_ = 20/4+1;
			}
			if(value1_ <= 20/4)
			{
				frame_ = (frame_+1)%int.MaxValue;
				charPos_=Graph.Easing(value3_, value3_-20, 20/4, value1_, 0);
			}
			else
			{
				value1_ = 0;
				frame_ = 0;
				charPos_ = value3_-20;
				value2_++;
				tmpStep_ = 0;
			}
		}
	}
	else
	{
		processStep_ = 6;
	}
}
else if(processStep_ == 6)
{
	value1_++;
	if(8 < value1_ || skipFlag)
	{
		value1_ = 0;
		value2_++;
		// value2_ carries over from stage 5, so this wait may finish early when it is already past
		// 3.
		if(3 < value2_)
		{
			value1_ = 0;
			value2_ = 1;
			processStep_ = 7;
		}
	}
}
else if(processStep_ == 7)
{
	if(island.achieveMax_ <= island.achieveNow_)
	{
		processStep_ = 8;
		return true;
	}
	if(tmpStep_ == 0)
	{
		value1_++;
		// Progress eases from value4_ to value4_+achievePoint_ over 5 frames and is clamped to
		// achieveMax_.
		island.achieveNow_ = Graph.Easing(value4_, value4_+achievePoint_,5, value1_, 0);
		if(island.achieveMax_ < island.achieveNow_)
		{
			island.achieveNow_ = island.achieveMax_;
		}
		if(5 < value1_)
		{
			value1_ = 0;
			tmpStep_ = 1;
		}
	}
	else if(tmpStep_ == 1)
	{
		value1_++;
		if(apdat_.GetEffectMaxFrame(19)*2 < value1_)
		{
			value1_ = 0;
			tmpStep_ = 0;
			processStep_ = 8;
		}
	}
}
else if(processStep_ == 8)
{
	SetSoftLabel(main.AppData.softLabels_[14],main.AppData.softLabels_[3],null,null);
	frame_ = (frame_+1)%int.MaxValue;
	if(apdat_.IsPushSoftLabel(14))
	{
		// Soft label 14 opens the reserve-casket view on top without committing anything.
		return Push(new SubForm(TYPE_SHOW_RESERVE_CASKET));
	}
	else if(canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.PAD_LEFT1)
			|| apdat_.IsPushSoftLabel(3))
	{
		apdat_.player_.AddResearchPoint(1,Player.POINT.GOLD,getGoldNum_, GET_COIN_TYPE.IN_GAME);

		// rowData[0] selects the reward kind: 0 points, 1 consumable, 2 equipment, 3 chip, 4 money
		// with levelNum, 6 research entry; rowData[1] indexes the matching list.
		for(int j=0;j<apdat_.player_.reserveCasket_.Size();j++)
		{
			Object[] reserveData = (Object[])apdat_.player_.reserveCasket_.ElementAt(j);
			int levelNum = ((JInteger)reserveData[0]).IntValue();
			int[] rowData = (int[])reserveData[1];
			//ポイントゲット
			if(rowData[0] == 0)
			{
				apdat_.player_.AddResearchPoint(1,(Player.POINT)rowData[1],rowData[2], GET_COIN_TYPE.IN_GAME);
			}
			//消費アイテムGET
			if(rowData[0] == 1)
			{
				apdat_.consList_[rowData[1]].Add(1);
			}
			//装備GET
			if(rowData[0] == 2)
			{
				apdat_.equipList_[rowData[1]].Add(1);
			}
			//チップGET
			if(rowData[0] == 3)
			{
				ChipModel chip = apdat_.chipModel_[rowData[1]];
				if(chip.find_ == 1)
				{
					// A chip whose find_ is 1 pushes its find-chip form before being added.
					apdat_.Push(CreateFindChip(chip.findEvMsg_,chip.id_));
				}
				chip.Add(1);
			}
			if(rowData[0] == 4)
			{
				apdat_.player_.AddMoney(levelNum,rowData[1]);
			}
			if(rowData[0] == 6)
			{
				apdat_.researchList_[rowData[1]].find_ = 0;
if(rowData[1] == 2)
{
	apdat_.eventList_[177].ExeEvent();
}
			}
		}
		// The casket is emptied after the loop, so each entry is granted only once; then the
		// island events run and the form pops.
		apdat_.player_.RemoveReserveCasket();
		apdat_.player_.ResetSearch();
		island.StartAchieveEvent();
		//クリアしたすぐ後のキャラクター開放確認
		island.StartFrontierEvent(false);
		return Pop();
	}
}
		return true;
	}
	}
}
