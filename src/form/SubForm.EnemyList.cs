/*
 * Draws and drives two screens that share the processStep_, frame_, value1_–value4_ and select_
 * fields. DrawSurvivalLvUp renders a staged event window picked by processStep_, and DrawNamebox
 * draws the result label it uses in later stages. InitEnemyList must run before ProEnemyList,
 * because it fills list1_ with indices into apdat_.player_.enemyBox_ according to mode_.
 * ProEnemyList is called once per tick: it pages a five-slot grid over list1_ and acts on the
 * chosen entry by mode_. For mode_ -1 it plays a staged consumable-item animation through
 * tmpStep_, and for mode_ -3 it moves to an equip confirmation step.
 */
using kairo;
using main;
using surface;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.graph;
namespace form{
	public partial class SubForm : MyFormBase, java.lang.JRunnable{
			
		/// <summary>
		/// Each processStep_ value draws its own stage: 0 and 1 show the working scene with a
		/// progress meter, 2 slides in the name box and reveals the result text, 3 holds the
		/// finished pose with a blinking prompt, and 4 hands off to DrawEquipStrengthenResult.
		/// </summary>
		private void DrawSurvivalLvUp(kairo.unity.ui.Graphics g){
			surface.GameView.AddTouch(4);
				
			// Step 4 returns before the window is drawn, so none of the drawing below applies to
			// it.
			if(processStep_ == 4){
				DrawEquipStrengthenResult(g, compEquip_, frame_);
				return;
			}
			int w = 218;
			int h = 179;
			apdat_.DrawWindow(g, w, h, WINDOW_OFFSET_Y, "イベント", true);
			apdat_.DrawBox(g, 10, 26, 198, 144);
			resEvent_.DrawSeb(g, 19, 34, 0);
			apdat_.resWindowItem_.DrawSeb(g, 71, 36, 0);
				
				
				
			// Clips the scene area so figures and icons moving past its edges are cut off.
			g.SetClip(19, 34, 180, 80);
			// Horizontal shift applied only when charList_[32] is drawn in place of the player.
			int WEA_Y =-12;
			if(processStep_ == 0){
				if(type_ != TYPE_SMITH_EQUIP){
					apdat_.player_.Draw(g, 100, 95, 33, frame_);
				}else{
					apdat_.charList_[32].Draw(g, 100+WEA_Y, 95, 34, frame_);
				}
				if(type_ == 24){
					lvupSurvival_.DrawIcon(g, 102, 80);
				}
				if(type_ == 26){
					createCons_.DrawIcon(g, 102, 80);
				}
				if(type_ == 32 || type_ == TYPE_SMITH_EQUIP){
					compEquip_.DrawIcon(g, 102, 80);
				}
				// Each ary1_ entry is an int[] with the y offset in n[1]. For types 24 and 26,
				// n[0] is passed to DrawSeb as a frame. Otherwise n[0] == 0 selects the equipment
				// icon equipList_[n[2]].
				for(int i = 0; i < ary1_.Size(); i++){
					int[] n = (int[])ary1_.ElementAt(i);
					if(type_ == 24 || type_ == 26){
						apdat_.resCom_.DrawSeb(g, 102, 25+n[1], 44, + n[0]);
					}else if(n[0] == 0){
						apdat_.equipList_[n[2]].DrawIcon(g, 102, 25+n[1]);
					}else{
						apdat_.resCom_.DrawSeb(g, 102, 25+n[1], 44, type_ == TYPE_SMITH_EQUIP ? 2 : 1);
					}
				}
			}else if(processStep_ == 1){
				int AFTERIMAGE_MAX = apdat_.GetEffectMaxFrame(17);
				if(type_ != TYPE_SMITH_EQUIP){
					apdat_.player_.Draw(g, 100, 95, 33, frame_);
				}else{
					apdat_.charList_[32].Draw(g, 100+WEA_Y, 95, 34, frame_);
				}
				if(type_ == 24){
					// The icon's y is offset by Graph.Easing(0, -80, 30, value3_, 0), so value3_
					// drives its movement.
					lvupSurvival_.DrawIcon(g, 102, 80 + Graph.Easing(0, -80, 30, value3_, 0));
				}
				if(type_ == 26){
					createCons_.DrawIcon(g, 102, 80 + Graph.Easing(0, -80, 30, value3_, 0));
				}
				if(type_ == 32 || type_ == TYPE_SMITH_EQUIP){
					compEquip_.DrawIcon(g, 102, 80 + Graph.Easing(0, -80, 30, value3_, 0));
				}
				// Effect 17 is drawn only while value2_ is inside its frame count, which avoids an
				// out-of-range frame.
				if(0 <= value2_ && value2_ < AFTERIMAGE_MAX){
					apdat_.DrawEffect(g, 110, 96, 17, value2_);
				}
			}
			if(processStep_ == 0 || processStep_ == 1){
				// In step 0 the meter is 100 - remaining*100/value2_, multiplied before the
				// integer division. With value2_ = 10 and 4 entries left, this gives 100 - 40 =
				// 60. Step 1 shows a full 100.
				apdat_.DrawMater(g, apdat_.resCom_, 58, 87, 101,
					processStep_ == 0 ? 100 -  ary1_.Size() * 100 / value2_ :
							100
					);
			}else if(processStep_ == 2){
				DrawNamebox(g, type_, w/2, 46 + Graph.Easing(-46, 0, 20, value2_, 0));
				if(type_ != TYPE_SMITH_EQUIP){
					apdat_.player_.Draw(g, 100, 95, 33, frame_);
				}else{
					apdat_.charList_[32].Draw(g, 100+WEA_Y, 95, 34, frame_);
				}
			}else if(processStep_ == 3){
				DrawNamebox(g, type_, w/2, 46);
				if(type_ != TYPE_SMITH_EQUIP){
					apdat_.player_.Draw(g, 100, 95, 42, frame_);
				}else{
					apdat_.charList_[32].Draw(g, 100+WEA_Y, 95, 50, 0);
				}
			}
			g.ClearClip();
				
				
			g.SetColor(main.AppData.COLOR_FONT_BLUE);
			if(processStep_ == 0 || processStep_ == 1){
				string ts = string.Empty;
				if(type_ == 24){
					ts = kairo.unity.util.Language.LT("<0>の改良中", lvupSurvival_.name_);
				}
				if(type_ == 26){
					ts = kairo.unity.util.Language.LT("<0>を作成中", createCons_.name_);
				}
				if(type_ == 32){
					ts = kairo.unity.util.Language.LT("<0>を合成中", compEquip_.name_);
				}
				if(type_ == TYPE_SMITH_EQUIP){
					ts = kairo.unity.util.Language.LT("<0>の強化中", compEquip_.name_);
				}
				// Width is measured before the dots are appended, so the centered text does not
				// shift as dots grow. (value4_/8)%4 gives 0–3 dots that change every 8 ticks, for
				// example value4_ = 20 gives 2.
				int ww = g.GetFont(null).StringWidth(ts);
				for(int i = 0; i < (value4_/8)%4; i++){
					ts += ".";
				}
				g.DrawString(ts, w/2 - ww/2, 136);
			}else if(processStep_ == 2 || processStep_ == 3){
				// Clip height comes from Graph.Easing(54, 0, 20, value2_, 0), so value2_ controls
				// how much of the result text shows.
				g.SetClip(19, 114, 181, 54 - Graph.Easing(54, 0, 20, value2_, 0));
				if(type_ == 24){
					g.DrawString(kairo.unity.util.Language.LT("<0>のﾚﾍﾞﾙｱｯﾌﾟ", lvupSurvival_.name_), w/2, 120, 2);
					string[] ss = lvupSurvival_.AddLvText();
					for(int i = 0; i < ss.Length ; i++){
						g.DrawString(ss[i], w/2, 136+i*16, 2);
					}
				}else if(type_ == 26){
					g.DrawString(kairo.unity.util.Language.LT("<0>を", createCons_.name_), w/2, 120, 2);
					g.DrawString(kairo.unity.util.Language.LT("",  createNum_), w/2, 136, 2);
				}else if(type_ == 32){
					g.DrawString(kairo.unity.util.Language.LT("<0>を合成して", compEquip_.name_), w/2, 128, 2);
					g.DrawString(kairo.unity.util.Language.LT("<0>を手に入れた!", apdat_.equipList_[compEquip_.compResult_].name_), w/2, 144, 2);
				}else if(type_ == TYPE_SMITH_EQUIP){
					g.DrawString(kairo.unity.util.Language.LT("<0>を強化しました!", compEquip_.name_), w/2, 144, 2);
				}
				g.ClearClip();
				// Only the final step advances and draws the blinking prompt sprite 29.
				if(processStep_ == 3){
					apdat_.resCom_.seb[29].Frame();
					apdat_.resCom_.DrawSeb(g, 192, 163, 29);
				}
			}
		}
			
		/// <summary>
		/// Box width is baseWidth + text width + 8 + nameIconWidth. For type 32 with text 60 wide,
		/// that is 18+60+8+18 = 104, and the box then starts at x-52. The 24 and 26 branches test
		/// the parameter, while the later branches test the field type_.
		/// </summary>
		private void DrawNamebox(kairo.unity.ui.Graphics g, int type, int x, int y){
			string name = string.Empty;
			int nameIconWidth = 0;
			int baseWidth = 18;
			int namebox_char_color = main.AppData.COLOR_FONT_BLACK;
			if(type == 24){
				name = lvupSurvival_.GetAddLvName();
			}else if(type == 26){
				name = createCons_.name_;
			}else if(type_ == 32){
				// compResult_ == -1 leaves the name empty and also skips the icon and the star
				// count further down.
				if(compEquip_.compResult_ != -1){
					name = apdat_.equipList_[compEquip_.compResult_].name_;
				}
				nameIconWidth = 18;
			}else if(type_ == TYPE_SMITH_EQUIP){
				name = compEquip_.name_;
			}else{
				namebox_char_color = main.AppData.COLOR_FONT_BLUE;
				baseWidth = 0;
				name = "一生懸命開発します";
			}
			int w = baseWidth + g.GetFont(null).StringWidth(name) + 8 + nameIconWidth;
			int h = 21;
			int nx = x - w / 2;
			int ny = y;
			g.SetColor(255, 204, 217);
			// The border and the fill are both drawn 2 pixels wider than w.
			g.DrawRect(nx, ny, w - 1 + 2, h - 1);
			g.SetColor(252, 255, 213);
			g.FillRect(nx + 1, ny + 1, w - 2 + 2, h - 2);
			if(type == 24){
				lvupSurvival_.DrawIcon(g, nx + 5, ny + 3);
			}
			if(type == 26){
				createCons_.DrawIcon(g, nx + 5, ny + 3);
			}
			if(type_ == 32){
				if(compEquip_.compResult_ != -1){
					apdat_.equipList_[compEquip_.compResult_].DrawIcon(g, nx + 5, ny + 3);
				}
			}else if(type_ == TYPE_SMITH_EQUIP){
				compEquip_.DrawIcon(g, nx + 5, ny + 3);
			}
			g.SetColor(namebox_char_color);
			g.DrawString(name, nx + 5 + baseWidth, ny + 5);
			if(type_ == 32 && compEquip_.compResult_ != -1){
				// The star x is the 5-pixel padding plus the 18-pixel icon offset, then the name
				// width plus 10.
				apdat_.DrawNumStar(g, apdat_.equipList_[compEquip_.compResult_].GetSlotNum(), nx + 23 + g.GetFont(null).StringWidth(name) + 10, ny + 10);
			}
		}
		/// <summary>
		/// Mode -2, or any time a battle form exists, lists only enemies that are not in a force,
		/// in box order. The temporary Vector is there because that count is unknown until the scan
		/// ends.
		/// </summary>
		private void InitEnemyList(){
			if(mode_ == -2 || apdat_.player_.frmBattle_ != null){
				java.util.Vector v = apdat_.player_.enemyBox_;
				java.util.Vector v_ = new java.util.Vector();
				for(int i = 0; i < v.Size(); i++){
					data.Enemy enemy = (data.Enemy)v.ElementAt(i);
					if(enemy.IsForce()){
						continue;
					}
					v_.AddElement(new int[]{i});
				}
				list1_ = new int[v_.Size()];
				for(int i = 0; i < v_.Size(); i++){
					list1_[i] = ((int[])v_.ElementAt(i))[0];
				}
			}else if(mode_ == -1 || mode_ == -3 || mode_ == -4){
				// Modes -1, -3 and -4 list every box slot. Force members come first, grouped by
				// ascending force ID, then the rest. For a box [A force 1, B, C force 0] with
				// forceMax 2, the result is [2, 0, 1]. Slots left over stay -1.
				list1_ = new int[apdat_.player_.enemyBox_.Size()];
				for(int i = 0; i < list1_.Length; i++){
					list1_[i] = -1;
				}
				int forceMax = apdat_.player_.GetForceMax();
				int n = 0;
				for(int force = 0; force < forceMax; force++){
					for(int i = 0; i < apdat_.player_.enemyBox_.Size(); i++){
						data.Enemy enemy = (data.Enemy)apdat_.player_.enemyBox_.ElementAt(i);
						if(enemy.IsForce() && enemy.GetForceID() == force){
							list1_[n] = i;
							n++;
						}
					}
				}
				// Stops once n reaches the list length, so the list is never written past its end.
				for(int i = 0; i < list1_.Length && n < list1_.Length; i++){
					data.Enemy enemy = (data.Enemy)apdat_.player_.enemyBox_.ElementAt(i);
					if(enemy.IsForce()){
						continue;
					}
					list1_[n] = i;
					n++;
				}
			}
			if(mode_ == -3){
				value2_ = 2;
			}
		}
		/// <summary>
		/// Returning true keeps this form running. A Pop or Push result is returned as it is.
		/// </summary>
		private bool ProEnemyList(){
			// Tick counter for the dots animation, wrapped before it can overflow.
			value4_ = (value4_+1)%int.MaxValue;
			if(processStep_ == 0){
				SetSoftLabel(main.AppData.softLabels_[19], main.AppData.softLabels_[3], null, null);
				// Page count is the ceiling of list1_.Length/5, so 12 entries give 2 full pages
				// plus 1 partial page, 3 in total.
				int max = list1_.Length / 5;
				max = 0 < list1_.Length - max * 5 ? max+1 : max;
				// Skipping paging on an empty list avoids a modulo by zero.
				if(0 < max){
					if(canvas_.CheckKeyRepeat(65536)){
						value1_ = (value1_-1+max)%max;
					}
					if(canvas_.CheckKeyRepeat(262144)){
						value1_ = (value1_+1+max)%max;
					}
				}
				if(canvas_.CheckKeyRepeat(131072)){
					select_ = (select_-1+5)%5;
				}
				if(canvas_.CheckKeyRepeat(524288)){
					select_ = (select_+1+5)%5;
				}
					
				if(apdat_.IsPushSoftLabel(19)){
					value2_ = (value2_+1+5)%5;
				}else if(apdat_.IsPushSoftLabel(3)){
					result_ = -1;	
					return Pop();
				}else if(canvas_.CheckKeyPulse(1048576)){
					// The entry index is page*5 + slot. An empty slot on the last page is ignored.
					int n = value1_ * 5 + select_;
					if(list1_.Length <= n){
						return true;
					}
					data.Enemy enemy = (data.Enemy)apdat_.player_.enemyBox_.ElementAt(list1_[n]);
					if(mode_ == -4){
						dialog_ = CreateEnemyState(list1_, n, false);
						return Push(dialog_);
					}else if(mode_ == -3){
						// A CheckEquip result of 0 moves to the confirmation step. Results 3 and 2
						// show dialogs, and result 2 also runs event 155. Any other result does
						// nothing.
						int re = enemy.CheckEquip(equipItem_);
						if(re == 0){
							frame_ = 0;
							processStep_ = 2;
							return true;
						}else if(re == 3){
							return Push(MakeDialog("装備ｽﾛｯﾄが足りません"));
						}else if(re == 2){
							Push(MakeDialog("武器は二つ装備できません"));
							apdat_.eventList_[155].ExeEvent();
							return true;
						}
					}else if(mode_ == -2){
						result_ = enemy.boxID_;	
						return Pop();
					}else if(mode_ == -1){
						// eb marks that the item would have no effect. A dead enemy accepts only
						// type 2, and a living one rejects type 2, a full HP or MP refill, or a
						// value already at its cap.
						bool eb = false;
						if(enemy.IsDead()){
							if(consItem_.type_ != 2){//回復の薬以外はダメ
								eb = true;
							}
						}else if(consItem_.type_ == 0 && enemy.battleHP_ >= enemy.GetParam(0)){
							eb = true;//回復済み
						}else if(consItem_.type_ == 1 && enemy.battleMP_ >= enemy.GetParam(2)){
							eb = true;//回復済み
						}else if(consItem_.type_ == 2){
							eb = true;//生存している人には復活の薬は無効
						}else if(consItem_.type_ == 15){
							if(99 <= enemy.Lv_ || enemy.IsLvLimit()){
								eb = true;
							}
						}else if(consItem_.type_ == 16 && 5 <= enemy.equipMax_){
							eb = true;
						}else if(consItem_.type_ == 14 && 99 <= enemy.GetParam(-1, false)){
							eb = true;
						}
						if(eb){
							return Push(MakeDialog(kairo.unity.util.Language.LT("<0>に効果はありません", enemy.name_)));
						}
					
						if(consItem_.type_ == 2 || consItem_.type_ == 0 || consItem_.type_ == 1){
							value2_ = 0;
						}else if(consItem_.type_ == 9 || consItem_.type_ == 10 || consItem_.type_ == 15){
							value2_ = 0;
						}else if(consItem_.type_ == 16){
							value2_ = 2;
						}else{
							value2_ = 1;
						}
							
						// Resets the animation counters and enters the item-use step for the same
						// selected entry.
						tmpStep_ = 0;
						frame_ = 0;
						value3_ = 0;
						processStep_ = 1;
					}
				}

			}else if(processStep_ == 1){
				SetSoftLabel(main.AppData.softLabels_[0], main.AppData.softLabels_[0], null, null);
				// The enemy is looked up again from the unchanged page and slot on every tick of
				// this step.
				int n = value1_ * 5 + select_;
				data.Enemy enemy = (data.Enemy)apdat_.player_.enemyBox_.ElementAt(list1_[n]);
				if(tmpStep_ == 0){
						
					// The enemy flashes on the effect's hit frames. Once the effect's frames plus
					// 5 have passed, the targets and the message are computed.
					int AFTERIMAGE_MAX = apdat_.GetEffectMaxFrame(17);
					frame_++;
					enemy.SetFlash(false);
					if(apdat_.CheckEffectHit(17, frame_)){
						enemy.SetFlash(true);
					}
					if(AFTERIMAGE_MAX + 5 < frame_){
						tmpStep_ = 1;
						frame_ = 0;
						text_ = string.Empty;
						int num = consItem_.GetEffectNum();
						int type = consItem_.type_;
						value3_ = 0;
						value4_ = 0;
						int index = -1;
						if(consItem_.type_ == 2){
							// Type 2 sets the target HP to a percentage of param 0. With a maximum
							// of 200 and num 50, the target is 100.
							value3_ = enemy.GetParam(0) * num / 100;
							text_ = kairo.unity.util.Language.LT("<0>は復帰した", enemy.name_);
						}
						if(type == 0){
							value3_ = enemy.battleHP_ + num;
							// The target is clamped to the maximum, so HP 80 + 50 against a
							// maximum of 100 becomes 100.
							if(enemy.GetParam(0) < value3_){
								value3_ = enemy.GetParam(0);
							}
							text_ = kairo.unity.util.Language.LT("<0>", num);
						}else if(type == 1){
							value3_ = enemy.battleMP_ + num;
							if(enemy.GetParam(2) < value3_){
								value3_ = enemy.GetParam(2);
							}
							text_ = kairo.unity.util.Language.LT("<0>", num);
						}
						// Types 9–13 each raise a pair of add-params, 2k and 2k+1, by num. index
						// picks the parameter name used in the message.
						if(type == 9){//ST
							index = 0;
							value3_ = enemy.GetAddParam(0) + num;
							value4_ = enemy.GetAddParam(1) + num;
						}
						if(type == 10){
							index = 1;
							value3_ = enemy.GetAddParam(2) + num;
							value4_ = enemy.GetAddParam(3) + num;
						}
						if(type == 11){
							index = 2;
							value3_ = enemy.GetAddParam(4) + num;
							value4_ = enemy.GetAddParam(5) + num;
						}
						if(type == 12){
							index = 3;
							value3_ = enemy.GetAddParam(6) + num;
							value4_ = enemy.GetAddParam(7) + num;
						}
						if(type == 13){
							index = 4;
							value3_ = enemy.GetAddParam(8) + num;
							value4_ = enemy.GetAddParam(9) + num;
						}
						if(type == 14){
							value3_ = enemy.GetAddParam(-1) + num;
							value4_ = enemy.GetAddParam(-1) + num;
							text_ = kairo.unity.util.Language.LT("<0>が<1>上昇した", data.Enemy.GetParamName(5, false) + "\t" + num);
						}
						// Types 15 and 16 return early without a target. Their effect is applied
						// when tmpStep_ 1 finishes.
						if(type == 15){
							text_ = kairo.unity.util.Language.LT("<0>のレベルが上がった", enemy.name_);
							return true;
						}
						if(type == 16){
							text_ = kairo.unity.util.Language.LT("<0>の装備ｽﾛｯﾄ数が上がった", enemy.name_);
							return true;
						}
						if(index != -1){
							text_ = kairo.unity.util.Language.LT("<0>の最大値が<1>上昇した", data.Enemy.GetParamName(index, false) + "\t" + num);
						}
						
					}
				}else if(tmpStep_ == 1){
					frame_++;
					int type = consItem_.type_;
					// For 20 frames, values are eased toward the targets set above. After that,
					// level or slot gains are applied and the step moves to waiting.
					int max = 20;
					if(frame_ <= max){
						int index = -1;
						int index2 = -1;
						if(type == 2){
							enemy.battleHP_ = Graph.Easing(enemy.battleHP_, value3_, max, frame_, 80);
						}if(type == 0){
							enemy.battleHP_ = Graph.Easing(enemy.battleHP_, value3_, max, frame_, 80);
						}else if(type == 1){
							enemy.battleMP_ = Graph.Easing(enemy.battleMP_, value3_, max, frame_, 80);
						}else if(type == 9){
							index = 0;
							index2 = 1;
						}else if(type == 10){
							index = 2;
							index2 = 3;
						}else if(type == 11){
							index = 4;
							index2 = 5;
						}else if(type == 12){
							index = 6;
							index2 = 7;
						}else if(type == 13){
							index = 8;
							index2 = 9;
						}else if(type == 14){
							// Type 14 writes the target directly on every frame instead of easing
							// it.
							enemy.SetAddParam(-1, value3_);
						}
						if(index != -1 && index2 != -1){
							enemy.SetAddParam(index, Graph.Easing(enemy.GetAddParam(index), value3_, max, frame_, 100));
							enemy.SetAddParam(index2, Graph.Easing(enemy.GetAddParam(index2), value4_, max, frame_, 100));
						}
						
					}else if(max < frame_){
						if(type == 15){
							enemy.ItemLvUp();
						}
						if(type == 16){
							enemy.equipMax_++;
						}
						tmpStep_ = 2;
					}
				}else if(tmpStep_ == 2){
					// On confirm, one item is consumed and the grid returns. The form closes once
					// no items are left.
					frame_ = (frame_+1)%int.MaxValue;
					if(canvas_.CheckKeyPulse(1048576)){
						consItem_.Add(-1);	
						processStep_ = 0;
						if(consItem_.GetNum() <= 0){
							return Pop();
						}
					}
				}
			}else if(processStep_ == 2){//装備切り替え
				// Confirm is ignored for the first 10 frames. An early press jumps frame_ to 20,
				// so the next press equips the item and closes the form.
				SetSoftLabel(main.AppData.softLabels_[0], main.AppData.softLabels_[0], null, null);
				bool select = canvas_.CheckKeyPulse(1048576);
				frame_++;
				if(10 < frame_ && select){
					int n = value1_ * 5 + select_;
					if(list1_.Length <= n){
						return true;
					}
					data.Enemy enemy = (data.Enemy)apdat_.player_.enemyBox_.ElementAt(list1_[n]);
					enemy.Equip(equipItem_);
					return Pop();
				}else if(select){
					frame_ = 20;
				}
			}
			return true;
		}
			
	}
}
