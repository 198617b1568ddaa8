/*
 * Runs several read-only info screens of this form: a trophy list, an income and expense table, a
 * home island summary and a picture book of rebuild conditions, plus a factory for the master list
 * form. Most screens come as an Init, Pro and Draw trio. Init fills shared state such as ary1_.
 * Pro reads keys and soft labels each frame and returns the result of Pop or Push, or true to stay
 * open. Draw renders from the same fields: scrollValue_, select_, value1_, page_, selectY_,
 * processStep_ and frame_. In the picture book, processStep_ switches between a list and a detail
 * view, and a yes/no dialog unlocks a hidden entry for 5 gold points.
 */
using java.util;
using java.lang;
using kairo.unity;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.form;
using main;
using data;
using game;

///<summary>
///******************************************************
/// サブフォームクラス。
///******************************************************
///</summary>
namespace form{
public partial class SubForm : MyFormBase, java.lang.JRunnable
	{

/// <summary>
/// Draws the trophy window from ary1_, showing four rows starting at scrollValue_, with select_
/// marking the highlighted row and choosing which explanation appears under the list.
/// </summary>
void DrawTrophy(kairo.unity.ui.Graphics g)
{
	// An empty list is drawn once before ProTrophy closes it.
	if( ary1_.Size() == 0 ){ return; }
	int width = 223;
	int height = 174;
	
	// Counts cleared trophies over the whole apdat_.trophyList_, not only ary1_. Text formatted
	// with this count is appended to the title only when at least one trophy is cleared.
	int lv = 0;
	for( int i = 0 ; i < apdat_.trophyList_.Length ; ++i ){
		if( apdat_.trophyList_[i].IsClear() ){
			++lv;
		}
	}

	string str = string.Empty;
	if( 0 < lv ){
		str = Language.LT("",lv);
	}
	
	apdat_.DrawWindow( g , width , height , WINDOW_OFFSET_Y , Language.LT("褒章品ﾘｽﾄ",string.Empty)+str , true );
	apdat_.DrawBox( g , 9 , 23 , 204 , 129 );
	
	//幅いっぱいの白枠を書く
	g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(206,204,192) );
		g.DrawRect( 14 , 27 , 193 , 119 );

	//スクロールバー
	DrawScroll(g,215 , 23 , 129 , ary1_.Size() , 4 );


	// Rows are 30 px apart, so row i is drawn at y = 27 + 30*(i - scrollValue_). For example, with
	// scrollValue_ 2 and five trophies, rows 2, 3 and 4 land at y 27, 57 and 87, and the loop
	// stops at the list size.
	for( int py = 0 , i = scrollValue_ ; i < scrollValue_+4 && i < ary1_.Size() ; ++i , py += 30 ){
		Trophy tr = (Trophy)ary1_.ElementAt( i );
		// Drawing a row sets its newDelete_ to 0, so merely showing a trophy changes its state,
		// not just the screen.
		tr.newDelete_ = 0;
		// The touch id added just below carries the row index i in its low bits, OR-ed onto a
		// fixed value.
		DrawTrophyBox(  g , tr , 15 , 27 + py , select_ == i );

		if( select_ == i ){
			// The selection marker sits just right of the 191 px row box (x 11+191+11) and is
			// vertically centred on the row (y+15).
			apdat_.resCom_.DrawSeb(g, 11 + 191 + 11 ,    27 + py + 15 ,    5 );
		}
		//マウス対応
		surface.GameView.AddTouch( g , 11 , 15 , 27+py , 191, 29 , 131072 | i );
	}

	
	// The explanation is read by select_ on its own, not through the visible window. It is shown
	// only when find_ is 0, the same test that reveals the name in DrawTrophyBox.
	Trophy tr2 = (Trophy)ary1_.ElementAt( select_ );
	if( tr2.find_ == 0 ){
		g.SetColor( AppData.COLOR_FONT_BLACK );

		// In English a size-10 font is pushed and popped around the text. The two English checks
		// must stay paired so the font stack stays balanced.
		if( Language.English() )
		{
			g.PushFont( 10 );
		}
		
		g.DrawString( tr2.GetExplainText() , width/2 , 155 , kairo.unity.ui.Graphics.TOP | kairo.unity.ui.Graphics.HCENTER );

		if( Language.English() )
		{
			g.PopFont();
		}
	}
}

/// <summary>
/// Draws one 191x29 trophy row at (x, y): a bevelled icon square coloured by clear state, the icon,
/// the name or a placeholder, and a date badge on the right.
/// </summary>
void DrawTrophyBox( kairo.unity.ui.Graphics g , Trophy tr , int x , int y , bool focus )
{
	g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(206,204,192) );
		g.DrawRect( x , y , 191 , 29 );

	bool lv = tr.IsClear();

	// The four nested squares shrink by one pixel on each side (27, 25, 23 outlines, then a 22
	// fill). This gives a bevel, gold when cleared and gray otherwise.
	g.SetColor( lv ? kairo.unity.ui.Graphics.GetColorOfRGB(255,197,98) : kairo.unity.ui.Graphics.GetColorOfRGB(209,209,209) );
		g.DrawRect( x+1 , y+1 , 27 , 27 );

	g.SetColor( lv ? kairo.unity.ui.Graphics.GetColorOfRGB(255,207,122) : kairo.unity.ui.Graphics.GetColorOfRGB(216,216,216) );
		g.DrawRect( x+1+1 , y+1+1 , 25 , 25 );

	g.SetColor( lv ? kairo.unity.ui.Graphics.GetColorOfRGB(255,216,151) : kairo.unity.ui.Graphics.GetColorOfRGB(224,224,224) );
		g.DrawRect( x+2+1 , y+2+1 , 23 , 23 );

	g.SetColor( lv ? kairo.unity.ui.Graphics.GetColorOfRGB(255,244,127) : kairo.unity.ui.Graphics.GetColorOfRGB(205,205,205) );
		g.FillRect( x+3+1 , y+3+1 , 22 , 22 );

	//右の枠線
	g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(227,227,227) );
		g.FillRect( x+123 , y+1 , 68 , 28 );
	

	// The focus band is filled before the icon and text so they stay on top of it. It spans x+29
	// to x+191 (29+162), the right edge of the row.
	if( focus )
	{
		g.SetColor( AppData.COLOR_COMMAND_BG );
		g.FillRect( x+29 , y+2 , 162 , 26 );
	}


	tr.Draw( g , x+8 , y+8 );
	
	// Any find_ other than 0 hides the name behind a gray placeholder.
	if( tr.find_ == 0 )
	{
		g.SetColor( AppData.COLOR_FONT_BLACK );

		if( Language.English() )
		{
			g.PushFont( 10 );
		}
		
		g.DrawString( tr.name_ , x+31 , y+4 );


		if( Language.English() )
		{
			g.PopFont();
		}
	}
	else
	{
		g.SetColor( AppData.COLOR_FONT_GRAY );
		g.DrawString( "?  ?  ?  ?" , x+31 , y+4 );		
	}
	
	//達成した場合
	if( lv )
	{
		// A cleared trophy whose new_ is 0 gets an extra marker drawn over the top-left of its
		// icon.
		if( tr.new_ == 0 )
		{
			apdat_.resCom_.DrawSeb( g, x + (8) - 2  ,y + (8) - 1 - 5  , 20 );
		}

		g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(247,247,247) );
			// English widens the badge outline from 28 to 42 px, and the fill inside is one pixel
			// narrower.
			g.DrawRect( x+144 , y+2 , kairo.unity.util.Language.English()?43-1:29-1 , 14 );
			
		g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(239,239,239) );
			g.FillRect( x+144+1 , y+2+1 , kairo.unity.util.Language.English()?43-1-1:29-1-1 , 14-1 );

		g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(166,166,166) );

		if( Language.English() )
		{
			g.PushFont( 8 );
		}

		g.DrawString( "達成" , x + (144+3) + 0 ,y+(2+2) );
		
		if( Language.English() )
		{
			g.PopFont();
		}


			// The year is drawn at x+152, then a separator glyph, the month at x+179, and a second
			// glyph at x+182.
			apdat_.DrawNumImage( g , 49 , tr.GetClearYear() , x + (144+8) + 0,y+(2+16) , 0 , 4 );

			//"/"
			apdat_.resGame_.DrawSeb( g, x + (144+8+2) + 0,y+(2+16) , 2  , 0 );

			apdat_.DrawNumImage( g , 49 , tr.GetClearMonth() , x + 179,y+(2+16) , 0 , 4 );
			
			apdat_.resGame_.DrawSeb( g, x + 182,y+(2+16) , 2  , 1 );
	}
	else
	{
		// An uncleared row draws four placeholder glyphs where the year and month digits would go,
		// keeping the same two separators so both layouts line up.
		apdat_.resCom_.DrawSeb( g, x + (137) - 1,y+(2+17) , 49 , 15 );
		apdat_.resCom_.DrawSeb( g, x + (146) - 1,y+(2+17) , 49 , 15 );
		
		apdat_.resGame_.DrawSeb( g, x + (144+8+2) + 0,y+(2+16) , 2  , 0 );
		
		apdat_.resCom_.DrawSeb( g, x + (165) - 1,y+(2+17) , 49 , 15 );
		apdat_.resCom_.DrawSeb( g, x + (174) - 1,y+(2+17) , 49 , 15 );
		
		apdat_.resGame_.DrawSeb( g, x + 182,y+(2+16) , 2  , 1 );
	}
	
	//下線
	g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(218,214,196) );
		g.FillRect( x+1 , y+29 , 190 , 1 );
}

void InitMoneyTable()
{
}

//成功したか否か
bool ProMoneyTable()
{
	{
	// With 2 items and 1 visible, scrollValue_ can only be 0 or 1. DrawMoneyTable uses 0 for the
	// summed total view and 1 for its other view.
	int max = 2;
	ScrollControl( max , 1 );
	
	
	
	// Left or right flips value1_ between 0 and 1. The value indexes the month/year label and
	// picks the data slot in DrawMoneyTable.
	if( canvas_.CheckKeyRepeat(FormBase.KEY_LEFT) || canvas_.CheckKeyRepeat(FormBase.KEY_RIGHT) )
	{
		//今月と今年
		value1_ = ( value1_+1 ) % 2;
	}

	
	// Soft label 3 closes the screen through Pop; any other frame returns true and the form stays
	// open.
	if( apdat_.IsPushSoftLabel( 3 ) )
	{
		return Pop();
	}
	
	}
	
	return true;
}

//枠を書く
void DrawMoneyTable( kairo.unity.ui.Graphics g )
{
	int width =223;
	int height = 174;
	
	// The header receives value1_ out of 2, the same toggle that Pro changes with left and right.
	DrawWindow( g , width , height , WINDOW_OFFSET_Y , "収支情報" , value1_ , 2 , true );
	{
	string[] monthYear = { "今月" , "今年"  };
	
	g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(134,92,72) );
	g.DrawString( monthYear[value1_] , 11+9+2 , 17+8 );
		
		g.SetColor( AppData.COLOR_FONT_BLUE );
		g.DrawString( "収入" , 83 , 25 );
		
		g.DrawString( "支出" , 161-2 , 25 );
	
	DrawScroll(g,215 , 42 , 100 , 2 , 1 );
		
	apdat_.DrawBox( g , 9 , 41 , 204 , 109 );

	g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(177,177,177) );
		g.DrawRect( 11 , 45 , 198 , 97 );
		
	g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(141,141,141) );
		g.FillRect( 12 , 46 , 45, 96 );
		g.SetColor( kairo.unity.ui.Graphics.WHITE );
		string[] districtName = { "観光" , "収穫" , "貿易" };
		
		if( scrollValue_ == 0 ){
			TextLayout.Draw( g , "全て" , 15 , 51 , 24 , 12 , kairo.unity.ui.Graphics.GetColorOfRGB(255,255,255) , 6 , 33 );
		}
		else{
			TextLayout.Draw( g , districtName[0] , 15 , 51 , 24 , 12 , kairo.unity.ui.Graphics.GetColorOfRGB(255,255,255) , 6 , 33 );
			TextLayout.Draw( g , districtName[1] , 15 , 77 , 24 , 12 , kairo.unity.ui.Graphics.GetColorOfRGB(255,255,255) , 6 , 33 );
		}
		//たまご
		apdat_.resCom_.DrawSeb( g, 40 , 51, 69 );
		
		//食果木金
		for( int i = 0 ; i < 3 ; ++i ){
			apdat_.resCom_.DrawSeb( g, 40 , 51 + (24*1) +24*i, 44 , i );
		}
		
		for( int i = 0 ; i < 4 ; ++i ){
			g.SetColor( i % 2 == 0 ? kairo.unity.ui.Graphics.GetColorOfRGB(239,239,239) : kairo.unity.ui.Graphics.GetColorOfRGB(254,254,254) );
			g.FillRect( 49+8 ,46 + 24 * i , 152 , 24 );
		}
		
		g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(209,209,209) );
			g.FillRect( 133 , 46, 2 , 96 );

	// The expression value1_==0?target2:target reads targets[1] when value1_ is 0 and targets[0]
	// when it is 1. In the last array dimension, index 0 feeds the income column and index2 (1)
	// feeds the red expense column.
	int[] targets = { 0 , 1 };
	
	int target = 0;
	int target2 = 1;
	if(scrollValue_==0)
	{
		long in_ = 0 , out_ = 0;
		int index = 0;
		int index2 = 1;


		// The total view sums every first-level entry of moneyTable_ for the chosen slot into long
		// accumulators before formatting them with commas.
		for( int i = 0 ; i < apdat_.player_.moneyTable_.Length ; ++i ){
			in_ += apdat_.player_.moneyTable_[i][targets[value1_==0?target2:target]][index];
			out_ += apdat_.player_.moneyTable_[i][targets[value1_==0?target2:target]][index2];
			
		}
		
		g.SetColor( AppData.COLOR_FONT_BLACK );
		g.DrawString( AppData.CommaSeparate( in_ ) + "Ｇ" , 129 , 52 , kairo.unity.ui.Graphics.VCENTER | kairo.unity.ui.Graphics.RIGHT );
		
		g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(255,0,0) );
		g.DrawString( AppData.CommaSeparate( out_ ) + "Ｇ" , 204 , 52 , kairo.unity.ui.Graphics.VCENTER | kairo.unity.ui.Graphics.RIGHT );
		//数値　４桁
		int[][][][] ptable = { apdat_.player_.foodPointTable_ , apdat_.player_.woodPointTable_ , apdat_.player_.goldPointTable_ };
		
		// The point tables are food, wood and gold in that order, drawn on rows at y 78, 102 and
		// 126 (78 + 24n), level with the icons drawn earlier. Their sums are int.
		for( int n = 0 ; n < ptable.Length ; ++n ){
			int[][][] list = ptable[n];
			int inPoint = 0 , outPoint = 0;
			for( int nn = 0 ; nn < list.Length ; ++nn ){
				inPoint += list[nn][targets[value1_==0?target2:target]][index];
				outPoint += list[nn][targets[value1_==0?target2:target]][index2];
			}
			g.SetColor( AppData.COLOR_FONT_BLACK );
			g.DrawString( AppData.CommaSeparate( inPoint ) , 128 , 78  +24*n , kairo.unity.ui.Graphics.VCENTER | kairo.unity.ui.Graphics.RIGHT );
			
			g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(255,0,0) );
			g.DrawString( AppData.CommaSeparate( outPoint ) , 203 , 78  +24*n , kairo.unity.ui.Graphics.VCENTER | kairo.unity.ui.Graphics.RIGHT );
		}
	}
	else{
		long in_ = 0 , out_ = 0;
		int index = 0;
		int index2 = 1;
		
		in_ += apdat_.player_.moneyTable_[0][targets[value1_==0?target2:target]][index];
		out_ += apdat_.player_.moneyTable_[1][targets[value1_==0?target2:target]][index2];
		
		g.SetColor( AppData.COLOR_FONT_BLACK );
		g.DrawString( AppData.CommaSeparate( in_ ) + "Ｇ" , 129 , 52 , kairo.unity.ui.Graphics.VCENTER | kairo.unity.ui.Graphics.RIGHT );
		
		g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(255,0,0) );
		g.DrawString( AppData.CommaSeparate( out_ ) + "Ｇ" , 204 , 52 , kairo.unity.ui.Graphics.VCENTER | kairo.unity.ui.Graphics.RIGHT );
		//数値　４桁
		int[][][][] ptable = { apdat_.player_.foodPointTable_ , apdat_.player_.woodPointTable_ , apdat_.player_.goldPointTable_ };
		
		for( int n = 0 ; n < ptable.Length ; ++n ){
			int[][][] list = ptable[n];
			int inPoint = 0;
			inPoint += list[0][targets[value1_==0?target2:target]][index];

			g.SetColor( AppData.COLOR_FONT_BLACK );
			g.DrawString( AppData.CommaSeparate( inPoint ) , 128, 78  +24*n,  kairo.unity.ui.Graphics.VCENTER | kairo.unity.ui.Graphics.RIGHT );
		}
	}
	
	
	//観光者数
	g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(134,92,72) );
	g.DrawString( "来客数" , 25 , 155 , kairo.unity.ui.Graphics.VCENTER );

	
	// The guest count uses the same value1_-derived slot as the money figures, so toggling
	// switches both together.
	g.DrawString( Language.LT("<0>人" , AppData.CommaSeparate( apdat_.player_.guestNum_[value1_==0?target2:target] ) ) , 203 , 155 , kairo.unity.ui.Graphics.VCENTER | kairo.unity.ui.Graphics.RIGHT );
	}
}

void InitMyIslandInfo()
{
}

//成功したか否か
bool ProMyIslandInfo()
{
	{
	
	// This screen has no input other than closing with soft label 3.
	if( apdat_.IsPushSoftLabel( 3 ) ){
		return Pop();
	}

	}
	
	return true;
}

//キャラ一覧を書く
void DrawMyIslandInfo( kairo.unity.ui.Graphics g )
{
	// Draws the home island summary: name and play time, a framed hero portrait with the first
	// party member, party and battle counts, explored islands, cleared areas, and a row of
	// residents.
	int width =223;
	int height = 174;
	
	apdat_.DrawWindow( g , width , height , WINDOW_OFFSET_Y , "島の情報" , true );
	
	{

	
	data.Island island = apdat_.player_.GetHomeIsland();
	g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(134,92,72) );
	g.DrawString( island.GetName() , 13 , 26 , kairo.unity.ui.Graphics.VCENTER | kairo.unity.ui.Graphics.LEFT );
	
		g.SetColor( AppData.COLOR_FONT_BLUE );
		// playTime_ is split into two arguments joined by a tab, the same convention the unlock
		// dialog uses. For example, 135 gives 2 and 15.
		g.DrawString( Language.LT("ﾌﾟﾚｲ <0>時間<1>分" , apdat_.player_.playTime_ / 60 + "\t" + apdat_.player_.playTime_ % 60) , 213 , 26 , kairo.unity.ui.Graphics.VCENTER | kairo.unity.ui.Graphics.RIGHT );
	
	
	
	
	
	
	apdat_.DrawBox( g , 9 , 41 , 204 , 109 );
	
	

	//主人公枠
	g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(181,126,34) );
		g.DrawRect( 14 , 44 , 76 , 53);
	
	g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(242,227,205) );
		g.DrawRect( 15 , 44+1 , 76-2 , 53-2 );
		
	// The clip keeps the gradient inside the portrait frame, and ClearClip must follow before
	// other drawing.
	g.SetClip( 16 , 44+2 , 76-3 , 53-3 );
	//ドット絵エリア　73*50
	FillRect( g , 16 , 44+2 , 73 , 50 , new int[] {172,207,207} , new int[]{132,161,177} , 4 );
	g.ClearClip();
	
	//主人公のベース
	apdat_.resGame_.DrawSeb(g, 40 , 43+1+5+1 , 21 , 0 );


	apdat_.player_.Draw( g , 29 , 92 , 50 , 0 );

		//主人公
	
	if( 0 < apdat_.humans_[2].Size() ){
			//仲間の敵ｻｲｽﾞ表示
			Human human = (Human)apdat_.humans_[2].ElementAt(0);
			// The first party member's enemy model is drawn next to the hero only when humans_[2]
			// has any entries.
			human.enemyModel_.Draw(g , 76 , 91 , 0 , 3 , 0 );

	}

	DrawExBox(g , 92 , 44 , 115 , 54 );
	
	g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(134,92,72) );
	int target_x = Language.English()?95:118;
	g.DrawString( "仲間" , target_x , 49 , kairo.unity.ui.Graphics.VCENTER | kairo.unity.ui.Graphics.LEFT );
	g.DrawString( "全滅" , target_x , 49+16 , kairo.unity.ui.Graphics.VCENTER | kairo.unity.ui.Graphics.LEFT );
	g.DrawString( "確保" , target_x , 49+16+16 , kairo.unity.ui.Graphics.VCENTER | kairo.unity.ui.Graphics.LEFT );
	

	// The party size from humans_[2] is shown against a fixed 45.
	g.DrawString( apdat_.humans_[2].Size() + "/" + 45 , 181 , 49  , kairo.unity.ui.Graphics.VCENTER | kairo.unity.ui.Graphics.RIGHT );

	// Right edge for the two count lines: 200 in English, otherwise 181.
	target_x = Language.English()?200:0+1+181-1;

	string mes = Language.LT("<0>回",apdat_.player_.destroyTeam_);
	g.DrawString( mes , target_x , 65 , kairo.unity.ui.Graphics.VCENTER | kairo.unity.ui.Graphics.RIGHT );

	mes = Language.LT("<0>回",apdat_.player_.allCaptureNum_);
	g.DrawString( mes , target_x , 49+32 , kairo.unity.ui.Graphics.VCENTER | kairo.unity.ui.Graphics.RIGHT );

	DrawExBox(g , 14 , 100 , 193 , 46 );

	g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(134,92,72) );
	
	
	//探検した島の数
	int islandNum = 0;
	// Counts every island for which IsFindIsland returns true.
	for( int i = 0 ; i < apdat_.islandList_.Length ; ++i )
	{
		if( apdat_.islandList_[i].IsFindIsland() )
		{
			++islandNum;
		}
	}
	
	g.DrawString( Language.LT("",islandNum) , width/2 , 110 , kairo.unity.ui.Graphics.VCENTER | kairo.unity.ui.Graphics.HCENTER );
	
	//クリアエリア
	int areaNum = 0;
	// Null area entries are skipped, and areas whose perfect_ is 0 are counted.
	for( int i = 0 ; i < apdat_.areaList_.Length ; ++i ){
		if( apdat_.areaList_[i] == null ){
			continue;
		}
		if( apdat_.areaList_[i].perfect_ == 0 ){
			++areaNum;
		}
	}
	
	g.DrawString( Language.LT("",areaNum) , width/2 , 126 , kairo.unity.ui.Graphics.VCENTER |kairo.unity.ui.Graphics.HCENTER );
	
	
	// Entry 0 of humans_[0] is left out of both the count (Size()-1) and the portraits (the loop
	// starts at 1). Portraits are 13 px apart, starting at x 66, or 90 in English.
	g.DrawString( Language.LT("住民<0>人" , apdat_.humans_[0].Size()-1 ) , 11+0 , 155 , kairo.unity.ui.Graphics.VCENTER | kairo.unity.ui.Graphics.LEFT );
	//住人
	
	for( int i = 1 ; i < apdat_.humans_[0].Size() ; ++i )
	{
		Human human = (Human)apdat_.humans_[0].ElementAt( i );
		//人物
		human.GetCharacter().Draw( g , (Language.English()?90:66)+(i-1)*13 , 155+14 , 37 , 0 );
	}
	}
}

/// <summary>
/// Builds ary1_ from rebuildList_ in order, skipping entries whose find_ is 1 and whose first
/// useChar_ is 0. After this, ary1_ indices no longer match rebuildList_ indices.
/// </summary>
void InitRebuildPictureBook()
{
	ary1_ = new Vector();
	
	for( int i = 0 ; i < apdat_.rebuildList_.Length ; ++i ){
		Rebuild rebuild = apdat_.rebuildList_[i];
		if( rebuild.find_ == 1
				 && 0 < rebuild.useChar_.Length
				 && rebuild.useChar_[0] == 0 ){
			continue;
		}
			ary1_.AddElement( rebuild );
	}
}

//成功したか否か
bool ProRebuildPictureBook()
{
	// processStep_ 0 is the paged list and 1 is the detail view of ary1_[value1_].
	if( processStep_ == 0 ){
		// The dialog result is read once, and dialog_ is cleared so the same answer is not acted
		// on again in a later frame.
		if( dialog_ != null ){
			int ret = dialog_.result_;
			dialog_ = null;
			//ハイを選択した場合
			if( ret == 0 ){
				
				// The unlock needs at least 5 gold points. On success it reveals the entry chosen
				// before the dialog, subtracts 5, flags the top bar for refresh, redraws all forms
				// and opens the detail view. Otherwise it pushes the point-check dialog.
				if( 5 <= apdat_.player_.GetResearchPoint( Player.POINT.GOLD ) )
				{
					( (Rebuild)ary1_.ElementAt( value1_ ) ).find_ = 0;
					apdat_.player_.AddResearchPoint( 1 , Player.POINT.GOLD , -5 , GET_COIN_TYPE.IN_GAME );
					
					apdat_.frmGame_.refreshTopBar_ = true;
					
					formMan_.DrawAllForms( );
					processStep_ = 1;
				
					return true;
				}
				else
				{
					return Push(CreatePointCheckDialog(Player.POINT.GOLD));
				}
			}
		}
	
		// Pages wrap around. For example, with page_ 0 and pageMax 3, pressing left gives
		// (0-1+3)%3 = 2.
		int pageMax = AppData.GetPageMax( ary1_.Size() , 6 );
		int indexMax = 6;

		if( canvas_.CheckKeyRepeat( FormBase.KEY_LEFT ) ){
			page_ = ( page_ - 1 + pageMax ) % pageMax;
		}

		if( canvas_.CheckKeyRepeat( FormBase.KEY_RIGHT ) ){
			page_ = ( page_ + 1 + pageMax ) % pageMax;
		}

		// selectY_ wraps over six rows even when the last page holds fewer entries, which is why
		// the confirm handler checks the computed index against the list size.
		if( canvas_.CheckKeyRepeat( FormBase.KEY_UP ) ){
			selectY_ = ( selectY_ - 1 + indexMax ) % indexMax;
		}
		if( canvas_.CheckKeyRepeat( FormBase.KEY_DOWN ) ){
			selectY_ = ( selectY_ + 1 + indexMax ) % indexMax;
		}
		
		if( canvas_.CheckKeyPulse( 1048576 ) ){
			// The flat index is page_*6 + selectY_. For example, page 1 row 2 gives 8.
			value1_ = page_*6 + selectY_;
			
			//２つ目の項目でA送りしたとき
			if( ary1_.Size() <= value1_ ){
				return true;
			}
			
			// A hidden entry opens a confirmation dialog. value1_ keeps the chosen index until the
			// dialog result is handled at the top of a later frame.
			if( ( (Rebuild)ary1_.ElementAt( value1_ ) ).find_ == 1 ){
				//確認ポップを表示
				dialog_ = MakeDialog( Language.LT( "<0><1>個を使用して\n条件を解禁します" , Player.GetPointName( Player.POINT.GOLD ) + "\t" + 5 ) , BUTTONSTR_HAI_IIE );
				return Push( dialog_ );
			}
			else{
				processStep_ = 1;
			}
		}
		else	if( apdat_.IsPushSoftLabel( 3 ) ){
			return Pop();
		}
	} else if( processStep_ == 1 ) {
		// frame_ drives the detail animation and wraps before it could overflow.
		frame_ = ( frame_ + 1 ) % int.MaxValue;
		
		int temp = value1_;
		if( canvas_.CheckKeyRepeat( FormBase.KEY_LEFT ) ){
			//左キー
			for( int i = 0 ; i < ary1_.Size() ; ++i ){
				// Steps over entries whose find_ is not 0. The loop runs at most Size times, so
				// with no other revealed entry value1_ ends up back where it started.
				value1_=(value1_ - 1 + ary1_.Size() ) % ary1_.Size();
				if( ( (Rebuild)ary1_.ElementAt( value1_ ) ).find_ == 0 ){
					break;
				}
			}
		}
		
		if( canvas_.CheckKeyRepeat( FormBase.KEY_RIGHT ) ){
			//右キー
			for( int i = 0 ; i < ary1_.Size() ; ++i ){
				value1_=(value1_ + 1 + ary1_.Size() ) % ary1_.Size();
				if( ( (Rebuild)ary1_.ElementAt( value1_ ) ).find_ == 0 ){
					break;
				}
			}
		}
	
		if( temp != value1_ ){
			// Resetting frame_ on a change restarts the required-chip animation for the new entry.
			frame_ = 0;
		}
		
		// Returning to the list restores the page and row of the current entry. For example,
		// value1_ 13 gives page_ 2 and selectY_ 1.
		if( canvas_.CheckKeyPulse( 1048576 ) || apdat_.IsPushSoftLabel( 3 ) ){
			//選択中の項目のページへ
			page_ = value1_ / 6;
			selectY_ = ( value1_ - page_*6 ) % 6;
			
			//INへ戻す
			processStep_ = 0;
		}

	}


	return true;
}

//建物図鑑を書く
void DrawRebuildPictureBook( kairo.unity.ui.Graphics g )
{
	// The list view draws six row slots of 17 px starting at y 27, followed by a detail box for
	// the selected row.
	if( processStep_ == 0 ){
		int width = 223;
		int height = 174;

		DrawWindow( g , width , height , WINDOW_OFFSET_Y , "改築条件図鑑" , page_ , AppData.GetPageMax( ary1_.Size() , 6 ) , true );

		apdat_.DrawBox( g , 9 , 23 , 204 , 111 );
		
		for( int i = 0 ; i < 6; ++i ){
			int index = page_*6 + i;
			if( ary1_.Size() <= index ){
				continue;
			}
			Rebuild rebuild = ((Rebuild)ary1_.ElementAt( index ));
			
			int px = 19;
			int py = 27+17*i;
			g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(243,231,204) );
				g.FillRect( px , py , 183 , 1 );
			g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(243,236,225) );
				g.FillRect( px , py+1 , 183 , 1 );

			
			if( i == selectY_ ){
				g.SetColor( AppData.COLOR_COMMAND_BG );
				g.FillRect( px , py+2 , 183 , 14 );
			}
			
			// The touch id carries the row index i OR-ed onto a fixed value, with an enlarged hit
			// margin.
			surface.GameView.AddTouch( g , 11 , px, py+2 , 183 , 14 , 1179648 | i , kairo.unity.surface.TouchOption.Create( 16 ).Margin( 40 , 40 , 5 , 5 ) );
			
			// Revealed rows show the target chip's name. Hidden rows show a placeholder, grayed
			// out unless the cursor is on them.
			if( rebuild.find_ == 0 ){
				g.SetColor( AppData.COLOR_FONT_BLACK );
				g.DrawString2( Language.LT( "<0><co=128,120,120>の作り方</co>" , apdat_.chipModel_[ rebuild.dstChip_ ].name_ ) , width/2 , py + 4 , kairo.unity.ui.Graphics.HCENTER | kairo.unity.ui.Graphics.TOP );
			}
			else{
				if( i == selectY_ ){//カーソル中
					g.SetColor( AppData.COLOR_FONT_BLACK );
				}
				else{
					g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(128,128,128) );
					g.FillRect( px , py+2 , 183 , 14 );
					g.SetColor( kairo.unity.ui.Graphics.WHITE );
				}
				g.DrawString( "????", width/2 , py + 4 , kairo.unity.ui.Graphics.HCENTER | kairo.unity.ui.Graphics.TOP );
			}

		}
		g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(222,202,169) );
			g.DrawRect( 16 , 27 , 191 , 103 );
		
		g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(222,202,169) );
			g.DrawRect( 16+2 , 27 , 191-5 , 103-1 );
			
		g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(222,210,194) );
			g.DrawRect( 16+3 , 27+1 , 191-6 , 103-2 );
		
		
		apdat_.resCom_.DrawSeb( g , 9 , 27 + 17*selectY_ + 9 , 6 );
		
		
		//詳細エリア
		apdat_.DrawBox( g , 9 , 135 , 204 , 35 );
		
		// On a short last page the cursor can point past the list, so drawing stops before the
		// detail box contents.
		int selIndex = page_*6 + selectY_;
		if( ary1_.Size() <= selIndex ){
			return;
		}
		
		Rebuild selRebuild = ((Rebuild)ary1_.ElementAt( selIndex ));
		
		if( selRebuild.find_ == 1 ){
			apdat_.resCom_.DrawSeb( g , 45 , 136, 44 , 2 );
			
			// The digit style depends on whether at least 5 gold points are held, matching the
			// check in ProRebuildPictureBook.
			int digit = ( 5 <= apdat_.player_.GetResearchPoint( Player.POINT.GOLD ) ) ? 49 : 48;
			
			apdat_.DrawNumImage( g , digit , 5 , 72 , 139 );
			
			g.SetColor( AppData.COLOR_FONT_BLUE );
			g.DrawString( "個で条件を見る" , 91 , 139 );

			TextLayout.Draw( g , "※ｹﾞｰﾑを進めても発見できます。" , 12 , 156 , 198 , 12 , AppData.COLOR_FONT_GRAY , 6 , 34 );
		}
		else{
			if( Language.English() )
			{
				g.PushFont( 10 );
			}
			
			g.SetColor( AppData.COLOR_FONT_GRAY );
			g.DrawString( apdat_.chipModel_[ selRebuild.srcChip_ ].name_ , (122/2)-1 , 146 , kairo.unity.ui.Graphics.VCENTER | kairo.unity.ui.Graphics.HCENTER );
			
			for( int i = 0 ; i < 4 ; ++i ){
				apdat_.resCom_.DrawSeb( g , 99 + i*5 , 152 , 27 , 1 );
			}
			g.SetColor( AppData.COLOR_FONT_BLUE );
			g.DrawString( apdat_.chipModel_[ selRebuild.dstChip_ ].name_ , 160 , 146 , kairo.unity.ui.Graphics.VCENTER | kairo.unity.ui.Graphics.HCENTER );
			
			if( Language.English() )
			{
				g.PopFont();
			}
		}
	} else if( processStep_ == 1 ) {
		int width = 223;
		int height = 174;

		// The header shows value1_ against rebuildList_.Length, not against the filtered ary1_
		// size.
		DrawWindow( g , width , height , WINDOW_OFFSET_Y , "改築条件図鑑" , value1_ , apdat_.rebuildList_.Length , true );

		apdat_.DrawBox( g , 9 , 23 , 204 , 147 );
		Rebuild rebuild = ((Rebuild)ary1_.ElementAt( value1_ ));
		
		g.SetClip( 11+1 , 27 , 198 , 64 );
		
		//改築チップのドット絵
		ChipModel srcChip = apdat_.chipModel_[ rebuild.srcChip_ ];
		srcChip.Draw( g , 33 , 27+20 , 0 );
		g.SetColor( AppData.COLOR_FONT_GRAY );
		g.DrawString( srcChip.name_ , 62 , 76 , kairo.unity.ui.Graphics.VCENTER | kairo.unity.ui.Graphics.HCENTER );

		for( int i = 0 ; i < 4 ; ++i ){
			apdat_.resCom_.DrawSeb( g , 99 + i*5 , 152-145 + 145 - 91 , 27 , 1 );
		}

		ChipModel dstChip = apdat_.chipModel_[ rebuild.dstChip_ ];
		dstChip.Draw( g , 129 , 27+20 , 0 );
		g.SetColor( AppData.COLOR_FONT_BLUE );
		g.DrawString( dstChip.name_ , 159 , 76 , kairo.unity.ui.Graphics.VCENTER | kairo.unity.ui.Graphics.HCENTER );


		g.ClearClip();

		g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(206,206,206) );
			g.FillRect( 11+1 , 26+45+20 , 198 , 2 );
		g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(213,213,213) );
			g.FillRect( 11+1 , 26+47+20 , 198 , 59 );

		//灰色
		g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(159,159,159) );
			g.FillRect( 11+1 , 26+46+80 , 198 , 56-41 );
	
		//必要チップ
		g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(79,79,79) );
		g.DrawString( "周囲に建築" , 12+16+1 , 94 );
		
		//下地
		g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(233,233,233) );
			g.FillRect( 27 , 107 , (62)  , (44) );
		
		g.SetClip( 27 , 107 , (62) , (44)  );
		
		if( ( 0 < rebuild.requireChips_.Length ) ){
			if( 1 < rebuild.requireChips_.Length ){
				
				// With several required chips, each index is held for 40 frames, and within that
				// the view alternates every 20 frames between the chip image and the connector
				// text. For example, frames 0-19 show chip 0, 20-39 show text and 40-59 show chip
				// 1.
				int next = rebuild.requireChips_[ ( frame_/40 ) % rebuild.requireChips_.Length ];
				if( frame_/20 % 2 == 0 ){
					apdat_.chipModel_[ next ].Draw( g , 28 , 124 , 0 );
				}
				else{
					g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(79,79,79) );
					g.DrawString( "と" , 54 , 124  );
				}
			}
			else{
				apdat_.chipModel_[ rebuild.requireChips_[0] ].Draw( g , 28 , 124 , 0 );
			}
		}
		else{
				g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(79,79,79) );
				g.DrawString( "なし" , 46 , 124  );
		}
		
		g.ClearClip();
		
		apdat_.resCom_.DrawSeb( g , 107 , 127 , 48 , 14 );
		

		//住むキャラ
		g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(79,79,79) );
		g.DrawString( "住むｷｬﾗ" , 143 , 94 );


		//下地
		g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(233,233,233) );
			g.FillRect( 133 , 107 , (62)  , (44) );
		
		g.SetClip( 133 , 107 , (62) , (44) );
		if( 0 < rebuild.useChar_.Length ){
			// useChar_[0] selects the kind of resident (0, 5, 1 or 6 are handled). useChar_[1] is
			// the order number, or -1 when it is absent.
			int occupationType = rebuild.useChar_[0];
			int orderNo = 1 < rebuild.useChar_.Length ? rebuild.useChar_[1] : -1;
			
			string useCharName = string.Empty;
			
			//主人公関連
			if( occupationType == 0 ){
				//主人公リストから職業一致するものを探す
				int index = -1;
				// Stops at the first charList_ entry whose occupationID_ equals orderNo. With no
				// match, no portrait is drawn but the name still comes from
				// occupationList_[orderNo].
				for( int i = 0 ; i < apdat_.charList_.Length && index == -1 ; ++i ){
					if( apdat_.charList_[i].occupationID_ == orderNo ){
						index = i;
					}
				}
				
				
				if( index != -1 ){
					apdat_.charList_[ index ].Draw( g , 165 , 133 , 37 , 0 );
				}
				
				useCharName = apdat_.occupationList_[ orderNo ];
			}
			else if( occupationType == 5 ){
				//住民の誰か

				apdat_.player_.Draw( g , 165 , 133 , 37 , 0 );
				
				useCharName = "住民の誰か";
			}
			else if( occupationType == 1 ){
				//敵
				
				apdat_.enemyList_[orderNo].Draw( g , 165 , 133 , 0 , 3 , 0 );
				
				useCharName = apdat_.enemyList_[orderNo].name_;
				
				
			}
			else if( occupationType == 6 ){
				//仲間の誰か

				if( 0 < apdat_.humans_[2].Size() ){
						//仲間の敵ｻｲｽﾞ表示
						Human human = (Human)apdat_.humans_[2].ElementAt(0);
						human.enemyModel_.Draw(g , 165 , 133 , 0 , 3 , 0 );

				}
				
				useCharName = "仲間の誰か";
			}
			
			g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(79,79,79) );
			g.DrawString( useCharName , 164 , 136 , kairo.unity.ui.Graphics.VCENTER | kairo.unity.ui.Graphics.HCENTER );

		}
		else{
			g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(79,79,79) );
			g.DrawString( "なし" , 152 , 124  );
		}
		g.ClearClip();
		
		{
			// Each pt row is {point index, icon x offset}: points 0, 2 and 3 go in 68 px cells at
			// x 14, 82 and 150. A positive requirement is drawn as a number; otherwise a fixed
			// glyph stands in its place.
			int[][] pt = { new int[2] , new int[]{2,-4} , new int[]{3,0} };
			
			for( int i = 0 ; i < pt.Length ; ++i ){
					g.SetColor( kairo.unity.ui.Graphics.GetColorOfRGB(236,222,222) );
					g.FillRect( 14+68*i , 152 , 31 , 14 );

					apdat_.resCom_.DrawSeb( g , 19+68*i + pt[i][1] , 154 , 71 , pt[i][0] ); 
					
					if( 0 < rebuild.requirePoint_[pt[i][0]] ){
						apdat_.DrawNumImage( g , 57 , rebuild.requirePoint_[pt[i][0]] , 14+68*i + 2 + 45 , 156 , 0 , 2 );
					}
					else{
						apdat_.resCom_.DrawSeb( g , 14+68*i + 45 , 156 , 57 , 10 );
					}
			}
		}
	}
}

public static SubForm CreateMasterList( int mode )
{
	// The object initializer sets mode_ after the constructor for TYPE_MASTER_LIST has run, so the
	// constructor cannot see the passed mode.
	return new SubForm(TYPE_MASTER_LIST)
	{
		mode_ = mode		
	};
}

void InitMasterList()
{
}

}
}
