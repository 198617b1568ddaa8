/*
 * Shows a building's info panel with an optional rebuild flow, and plays the animation that lays a
 * new road or railroad across the world map. InitChipInfo fills ary1_ with the rebuild candidates.
 * ProChipInfo then steps processStep_ through 0 (info and commands), 1 (pick a candidate) and 2
 * (confirm animation), and DrawChipInfo draws whichever step is current from the same ary1_,
 * selectX_, value1_ and frame_. DrawChipParam draws one parameter row of the info panel.
 * CreateOpenRoad stores the mode, client index and island id, InitOpenRoad collects the affected
 * world chips into ary1_, and ProOpenRoad fades, pans the cursor, animates per-chip records in
 * ary2_, then fires events and pops the form.
 */
namespace form
{
	using data;
	using game;
	using java.lang;
	using java.util;
	using kairo.unity.form;
	using kairo.unity.graph;
	using kairo.unity.ui;
	using main;
	using System;

	public partial class SubForm : MyFormBase, JRunnable
	{
		private void InitChipInfo()
		{
			// rebuildOk_ is set to 1 each time the screen opens, before any candidate check runs.
			this.chip_.building_.rebuildOk_ = 1;
			// ary1_ is rebuilt from scratch on every init. It stays empty while rebuild_ is
			// nonzero or rebuildWait_ is positive, and an empty list hides the rebuild command in
			// both ProChipInfo and DrawChipInfo.
			this.ary1_ = new Vector();
			if (this.chip_.building_.rebuild_ == 0 && this.chip_.building_.rebuildWait_ <= 0)
			{
				// houseHuman is null when the building has no resident, and it is passed to
				// CheckRebuild as it is.
				Human houseHuman = this.chip_.building_.GetHouseHuman();
				for (int i = 0; i < (int)SubForm.apdat_.rebuildList_.Length; i++)
				{
					// Each entry of the shared rebuild list is tested against the resident, the
					// home map, this chip and its model id. Matches are added in list order, so
					// value1_ browses them in that order.
					if (SubForm.apdat_.rebuildList_[i].CheckRebuild(houseHuman, SubForm.apdat_.player_.GetHomeMap(), this.chip_, false, this.chip_.GetModelID()))
					{
						// find_ is reset to 0 on each entry added to the candidate list.
						SubForm.apdat_.rebuildList_[i].find_ = 0;
						this.ary1_.AddElement(SubForm.apdat_.rebuildList_[i]);
					}
				}
			}
			// selectX_ starts at 0, so the first of the two side-by-side commands is highlighted.
			this.selectX_ = 0;
		}

		/// <summary>
		/// Returns the result of Push or Pop when the form changes and true otherwise, so the
		/// caller keeps running this form while it returns true.
		/// </summary>
		private bool ProChipInfo()
		{
			if (this.processStep_ == 0)
			{
				data.ChipModel model = this.chip_.building_.GetModel();
				// flag means a rebuild can be offered (rebuild_ is zero and candidates exist).
				// flag1 means the model has a shop or type-13 action. DrawChipInfo recomputes both
				// the same way, so the commands drawn always match the input handled here.
				bool flag = (this.chip_.building_.rebuild_ != 0 ? false : 0 < this.ary1_.Size());
				bool flag1 = (model.IsMenuShopChip() ? true : model.CheckType(13));
				// Horizontal input toggles selectX_ only when both commands are on screen; with a
				// single command, selectX_ is ignored.
				if (flag && flag1)
				{
					if (canvas_.CheckKeyRepeat(65536))
					{
						// Adding 2 before the modulo keeps the result non-negative: selectX_ 0
						// gives (0 - 1 + 2) % 2 = 1.
						this.selectX_ = (this.selectX_ - 1 + 2) % 2;
					}
					if (canvas_.CheckKeyRepeat(262144))
					{
						this.selectX_ = (this.selectX_ + 1 + 2) % 2;
					}
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					// Rebuild is chosen when both commands exist and selectX_ is 1, or when
					// rebuild is the only command. value1_ restarts at the first candidate.
					if ((flag && flag1 && this.selectX_ == 1 ? true : flag && !flag1))
					{
						this.value1_ = 0;
						this.processStep_ = 1;
					}
					else if ((flag && flag1 && this.selectX_ == 0 ? true : !flag && flag1))
					{
						// This form is popped first, and a new SubForm is pushed for the first
						// matching model type among 13, 31, 30 and 29. If none match, the form is
						// already popped and the method falls through to return true.
						this.Pop();
						if (model.CheckType(13))
						{
							return this.Push(new form.SubForm(17));
						}
						if (model.CheckType(31))
						{
							return this.Push(new form.SubForm(TYPE_ITEM_SHOP));
						}
						if (model.CheckType(30))
						{
							return this.Push(new form.SubForm(TYPE_GOLD_SHOP));
						}
						if (model.CheckType(29))
						{
							return this.Push(new form.SubForm(43));
						}
					}
					// The confirm key is consumed with true even when neither command exists, for
					// example when both flags are false.
					return true;
				}
				if (SubForm.apdat_.IsPushSoftLabel(3))
				{
					// Soft label 3 closes the info screen from step 0.
					return this.Pop();
				}
			}
			else if (this.processStep_ == 1)
			{
				// The soft labels are reset every frame of step 1. The modulo wrap below relies on
				// ary1_ being non-empty, which holds because step 1 is only entered when flag is
				// true.
				this.SetSoftLabel(AppData.softLabels_[14], AppData.softLabels_[3], null, null);
				if (canvas_.CheckKeyRepeat(65536))
				{
					// Moving left wraps around the list: with 3 candidates, value1_ 0 gives (0 - 1
					// + 3) % 3 = 2.
					this.value1_ = (this.value1_ - 1 + this.ary1_.Size()) % this.ary1_.Size();
				}
				if (canvas_.CheckKeyRepeat(262144))
				{
					this.value1_ = (this.value1_ + 1 + this.ary1_.Size()) % this.ary1_.Size();
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					SubForm.apdat_.PlaySe(15);
					// frame_ restarts at 0 because step 2 uses it both for the slide animation and
					// to gate confirmation.
					this.frame_ = 0;
					this.processStep_ = 2;
				}
				else if (SubForm.apdat_.IsPushSoftLabel(3))
				{
					this.processStep_ = 0;
				}
				else if (SubForm.apdat_.IsPushSoftLabel(14))
				{
					// A preview chip not placed on the map (-1, -1) is initialised with the
					// candidate's destination model and opened in a nested chip-info form.
					MapChip mapChip = new MapChip(null, -1, -1);
					Rebuild item = (Rebuild)this.ary1_.ElementAt(this.value1_);
					mapChip._initParam(true, item.dstChip_, 1);
					return this.Push(CreateChipInfo(mapChip));
				}
			}
			else if (this.processStep_ == 2)
			{
				// frame_ is clamped at 20, the same length as the slide easing in DrawChipInfo.
				// The confirm key is honoured only once the slide has finished.
				this.frame_++;
				if (20 < this.frame_)
				{
					this.frame_ = 20;
				}
				if (20 <= this.frame_ && canvas_.CheckKeyPulse(1048576))
				{
					Rebuild rebuild = (Rebuild)this.ary1_.ElementAt(this.value1_);
					// Setting new_ to 1 stops DrawChipInfo from drawing the extra marker sprite
					// for this candidate.
					rebuild.new_ = 1;
					Human houseHuman = this.chip_.building_.GetHouseHuman();
					// The new history keeps only element 0 of each existing entry and appends the
					// current model id. That id must be read before Build replaces the chip, or
					// the old model would be lost.
					Vector vectors = new Vector();
					for (int i = 0; i < this.chip_.building_.buildHistory_.Size(); i++)
					{
						short[] item1 = (short[])this.chip_.building_.buildHistory_.ElementAt(i);
						int num = item1[0];
						vectors.AddElement(new short[] { (short)num });
					}
					vectors.AddElement(new short[] { (short)this.chip_.building_.GetModel().id_ });
					this.chip_.Build(rebuild.dstChip_);
					// The history and the resident id are assigned after Build, replacing whatever
					// the building holds at that point. humanHouseID_ becomes -1 when there is no
					// resident.
					this.chip_.building_.buildHistory_ = vectors;
					this.chip_.building_.humanHouseID_ = (houseHuman == null ? -1 : houseHuman.id_);
					SubForm.apdat_.player_.UpdataMapInfo();
					// Event 147 runs with arguments that depend on the resident. Type 0 passes the
					// character id, type 2 passes its index in humans_[2], and no resident uses
					// the no-argument overload. Any other resident type runs no event.
					if (houseHuman != null)
					{
						if (houseHuman.type_ == 0)
						{
							SubForm.apdat_.eventList_[147].ExeEvent(4, houseHuman.GetCharacter().id_, string.Empty);
						}
						else if (houseHuman.type_ == 2)
						{
							SubForm.apdat_.eventList_[147].ExeEvent(6, SubForm.apdat_.humans_[2].IndexOf(houseHuman), string.Empty);
						}
					}
					else
					{
						SubForm.apdat_.eventList_[147].ExeEvent();
					}
					return this.Pop();
				}
				// Backing out returns to candidate selection, even in the middle of the slide.
				if (SubForm.apdat_.IsPushSoftLabel(3))
				{
					this.processStep_ = 1;
				}
			}
			return true;
		}

		private void DrawChipInfo(kairo.unity.ui.Graphics g)
		{
			// num and num1 are the window width and height (223 x 174). num / 2 serves as the
			// horizontal centre for the centred text and commands below.
			int num = 223;
			int num1 = 174;
			data.ChipModel model = this.chip_.GetModel();
			Building building = this.chip_.building_;
			Human houseHuman = building.GetHouseHuman();
			if (this.processStep_ == 0)
			{
				SubForm.apdat_.DrawWindow(g, num, num1, SubForm.WINDOW_OFFSET_Y, "施設情報", true);
				g.SetColor(134, 92, 72);
				// In English the font is pushed to size 10, and several labels use different x
				// positions per language.
				if (kairo.unity.util.Language.English())
				{
					g.PushFont(10);
				}
				g.DrawString(this.chip_.GetModel().name_, 22f, 25f);
				// The harvest progress meter is drawn only for buildings without a resident whose
				// model is a harvest model.
				if (houseHuman == null)
				{
					if (model.IsHarvest())
					{
						g.SetColor(AppData.COLOR_FONT_BLUE);
						g.DrawString("収穫まで", (float)(kairo.unity.util.Language.English() ? 105 : 130), 25f);
						SubForm.apdat_.DrawMater(g, 47, 178, 27, building.GetWorkProgressRatio());
					}
				}
				else
				{
					g.SetColor(AppData.COLOR_FONT_BLUE);
					if (kairo.unity.util.Language.English())
					{
						g.PushFont(10);
					}
					g.DrawString("住民", (float)(kairo.unity.util.Language.English() ? 94 : 111), 25f);
					g.SetColor(134, 92, 72);
					if (houseHuman != null)
					{
						string str = string.Empty;
						if (houseHuman.type_ != 2)
						{
							str = houseHuman.GetCharacter().name_;
						}
						else
						{
							str = houseHuman.enemyModel_.name_;
						}
						g.DrawString(str, (float)(kairo.unity.util.Language.English() ? 138 : 142), 25f);
					}
				}
				SubForm.apdat_.DrawBox(g, 9, 41, 204, 109);
				g.SetColor(181, 126, 34);
				g.DrawRect(14f, 44f, 76f, 53f);
				g.SetColor(242, 227, 205);
				g.DrawRect(15f, 45f, 74f, 51f);
				// The clip keeps the model, resident and grade sprites inside the framed 73 x 50
				// picture until ClearClip below.
				g.SetClip(16f, 46f, 73f, 50f);
				this.FillRect(g, 16, 46, 73, 50, new int[] { 172, 207, 207 }, new int[] { 132, 161, 177 }, 4);
				model.Draw(g, 22, 66);
				if (houseHuman != null)
				{
					if (houseHuman.type_ != 2)
					{
						houseHuman.GetCharacter().Draw(g, 28, 85, 1, 0);
					}
					else
					{
						houseHuman.enemyModel_.Draw(g, 28, 85, 0, 2, 0);
					}
				}
				SubForm.apdat_.resCom_.DrawSeb(g, 17f, 85f, 74);
				// One sprite is drawn per houseGrade_ point, 9 pixels apart: grade 3 places them
				// at x 46, 55 and 64.
				for (int i = 0; i < model.houseGrade_; i++)
				{
					SubForm.apdat_.resCom_.DrawSeb(g, (float)(46 + i * 9), 90f, 30, 1);
				}
				g.ClearClip();
				this.DrawExBox(g, 92, 44, 115, 54);
				int guestPrice = building.GetGuestPrice();
				// The price and cost panel shows when circleEffect_ is 0, or when the model is not
				// a harvest model and guestPrice is positive. Otherwise harvest models list their
				// yields and all other models show a fixed message.
				if (model.circleEffect_ == 0 || !model.IsHarvest() && 0 < guestPrice)
				{
					// With no guest price, the rows shift down (8 pixels for the price, 12 for the
					// cost) and two placeholder sprites replace the number.
					int num2 = (guestPrice <= 0 ? 8 : 0);
					SubForm.apdat_.resCom_.DrawSeb(g, 100f, (float)(49 + num2), 71, 4);
					if (guestPrice <= 0)
					{
						SubForm.apdat_.resCom_.DrawSeb(g, 168f, (float)(50 + num2), 49, 15);
						SubForm.apdat_.resCom_.DrawSeb(g, 177f, (float)(50 + num2), 49, 15);
					}
					else
					{
						SubForm.apdat_.DrawNumImage(g, 49, (long)guestPrice, 185, 50 + num2, 0, 4);
						SubForm.apdat_.resCom_.DrawSeb(g, 187f, 50f, 49, 17);
					}
					num2 = (guestPrice <= 0 ? 12 : 0);
					SubForm.apdat_.resCom_.DrawSeb(g, 100f, (float)(65 + num2), 71, 5);
					int oneMonthCost = building.GetOneMonthCost();
					if (oneMonthCost <= 0)
					{
						SubForm.apdat_.resCom_.DrawSeb(g, 168f, (float)(66 + num2), 49, 15);
						SubForm.apdat_.resCom_.DrawSeb(g, 177f, (float)(66 + num2), 49, 15);
					}
					else
					{
						SubForm.apdat_.DrawNumImage(g, 49, (long)oneMonthCost, 183, 66, 0, 4);
						SubForm.apdat_.resCom_.DrawSeb(g, 187f, 66f, 49, 17);
					}
					// Up to five 16-pixel slots are drawn. Slots with an entry in shopHarvest_ are
					// filled, and element 0 of each entry indexes harvestList_ for the icon.
					if (0 < guestPrice && SubForm.apdat_.player_.CheckEventFlag(9))
					{
						int num3 = 125;
						SubForm.apdat_.resCom_.DrawSebAnchor(g, (float)(num3 - 2), 81f, 71, 6, 4);
						for (int j = 0; j < 5; j++)
						{
							if (j >= building.shopHarvest_.Size())
							{
								g.SetColor(216, 192, 184);
								g.FillRect((float)(num3 + j * 16), 79f, 15f, 15f);
							}
							else
							{
								g.SetColor(246, 171, 109);
								g.FillRect((float)(num3 + j * 16), 79f, 15f, 15f);
								short[] strArray = (short[])building.shopHarvest_.ElementAt(j);
								SubForm.apdat_.harvestList_[strArray[0]].DrawIcon(g, 123 + j * 16, 79);
							}
						}
					}
				}
				else if (model.IsHarvest())
				{
					g.SetColor(AppData.COLOR_FONT_GRAY);
					g.DrawString("獲れるもの", 149f, 47f, 2);
					g.SetColor(222, 171, 47);
					g.DrawRect(95f, 59f, 53f, 35f);
					g.DrawRect(150f, 59f, 53f, 35f);
					int num4 = 0;
					int num5 = 0;
					// Entry [1] of each harvest_ row indexes harvestList_. Type 0 and type 2 go to
					// the left 3-column grid, because type 2 matches the first test, and type 1
					// goes to the right grid. Example: the fourth left item (num4 = 3) lands at x
					// 99, y 78.
					for (int k = 0; k < (int)model.harvest_.Length; k++)
					{
						data.Harvest harvest = SubForm.apdat_.harvestList_[model.harvest_[k][1]];
						if (harvest.type_ == 0 || harvest.type_ == 2)
						{
							int num6 = 99 + num4 % 3 * 16;
							int num7 = 62 + num4 / 3 * 16;
							g.SetColor(246, 171, 109);
							g.FillRect((float)num6, (float)num7, 15f, 15f);
							harvest.DrawIcon(g, num6, num7);
							num4++;
						}
						else if (harvest.type_ == 1 || harvest.type_ == 2)
						{
							int num8 = 153 + num5 % 3 * 16;
							int num9 = 62 + num5 / 3 * 16;
							g.SetColor(105, 184, 250);
							g.FillRect((float)num8, (float)num9, 15f, 15f);
							harvest.DrawIcon(g, num8, num9);
							num5++;
						}
					}
					SubForm.apdat_.resCom_.DrawSeb(g, 98f, 51f, 44, 0);
					SubForm.apdat_.resCom_.DrawSeb(g, 186f, 51f, 44, 1);
				}
				else
				{
					g.SetColor(AppData.COLOR_FONT_GRAY);
					g.DrawString("収穫できません", 108f, 66f);
				}
				this.DrawExBox(g, 14, 100, 193, 46);
				if (model.circleEffect_ == 0)
				{
					// Parameters are drawn in order 0, 2, 3, 1 on a 2 x 2 grid: l = 1 gives x 108,
					// y 108 for type 2.
					int[] numArray = new int[] { 0, 2, 3, 1 };
					for (int l = 0; l < (int)numArray.Length; l++)
					{
						int num10 = 19 + l % 2 * 89;
						int num11 = 108 + l / 2 * 20;
						this.DrawChipParam(g, num10, num11, building, numArray[l]);
					}
					g.SetColor(231, 186, 95);
					g.FillRect(104f, 101f, 1f, 44f);
				}
				else
				{
					g.SetColor(AppData.COLOR_FONT_GRAY);
					g.DrawString("周辺への影響", (float)(num / 2), 103f, 2);
					int[] numArray1 = new int[] { 0, 2, 3, 1 };
					for (int m = 0; m < (int)numArray1.Length; m++)
					{
						int num12 = 23 + m % 2 * 92;
						int num13 = 118 + m / 2 * 14;
						SubForm.apdat_.resCom_.DrawSeb(g, (float)num12, (float)num13, 71, numArray1[m]);
						// The sign of the rank picks the sprite set. Each full 10 of the absolute
						// rank draws one sprite, and an odd value of abs / 5 adds a half sprite.
						// Example: rank -25 draws two sprites at +38 and +47 and a half at +56.
						int paramRank = building.GetParamRank(numArray1[m]);
						if (paramRank != 0)
						{
							int num14 = 0;
							int num15 = (paramRank < 0 ? 45 : 49);
							int num16 = (paramRank < 0 ? 15 : 14);
							for (int n = 0; n < JMath.Abs(paramRank) / 10; n++)
							{
								SubForm.apdat_.resCom_.DrawSeb(g, (float)(num12 + 38 + n * 9), (float)(num13 + 2), num15, num16);
								num14 = n * 9;
							}
							if (JMath.Abs(paramRank) / 5 % 2 != 0)
							{
								num16 = (paramRank < 0 ? 19 : 18);
								SubForm.apdat_.resCom_.DrawSeb(g, (float)(num12 + 38 + num14 + 9), (float)(num13 + 2), num15, num16);
							}
						}
					}
				}
				// When several type checks match, the label from the last matching check is shown.
				bool flag = (building.rebuild_ != 0 ? false : 0 < this.ary1_.Size());
				bool flag1 = (model.IsMenuShopChip() ? true : model.CheckType(13));
				string str1 = string.Empty;
				if (model.CheckType(13))
				{
					str1 = "研究する";
				}
				if (model.CheckType(31))
				{
					str1 = "道具の購入";
				}
				if (model.CheckType(30))
				{
					str1 = kairo.unity.util.Language.LT("<0>の購入", Player.GetPointName(Player.POINT.GOLD));
				}
				if (model.CheckType(29))
				{
					str1 = "紹介してもらう";
				}
				// Two commands sit 40 pixels either side of centre. With no command the model's
				// explanation is shown, and with exactly one it is centred.
				if (flag && flag1)
				{
					g.SetColor(AppData.COLOR_FONT_BLACK);
					this.DrawCommand(g, str1, num / 2 - 40, 155, 2, this.selectX_ == 0, this.selectX_ == 0, this.Drug(1114112));
					this.DrawCommand(g, "改築する", num / 2 + 40, 155, 2, this.selectX_ == 1, this.selectX_ == 1, this.Drug(1114113));
				}
				else if (!flag && !flag1)
				{
					g.SetColor(134, 92, 72);
					g.DrawString(model.explain_, (float)(num / 2), 155f, 2);
				}
				else
				{
					g.SetColor(AppData.COLOR_FONT_BLACK);
					string str2 = (flag ? "改築する" : str1);
					this.DrawCommand(g, str2, num / 2, 155, 2, true, true, this.Click());
				}
			}
			else if (this.processStep_ == 1 || this.processStep_ == 2)
			{
				// Steps 1 and 2 share this layout; in step 2, frame_ slides the panels left.
				SubForm.apdat_.DrawWindow(g, num, num1, SubForm.WINDOW_OFFSET_Y, "改築の選択", true);
				g.SetColor(AppData.COLOR_FONT_BLUE);
				g.DrawString("住民", (float)(kairo.unity.util.Language.English() ? 40 : 63), 26f);
				if (houseHuman != null)
				{
					string str3 = string.Empty;
					if (houseHuman.type_ != 2)
					{
						str3 = houseHuman.GetCharacter().name_;
					}
					else
					{
						str3 = houseHuman.enemyModel_.name_;
					}
					g.SetColor(134, 92, 72);
					g.DrawString(str3, 94f, 26f);
				}
				SubForm.apdat_.DrawBox(g, 9, 41, 204, 109);
				g.SetClip(12f, 43f, 85f, 105f);
				int num17 = 0;
				int num18 = 20;
				if (this.processStep_ == 2)
				{
					// Over 20 frames the current-model panel eases up to 88 pixels left and the
					// candidate panel up to 42. Both use the same easing as ProChipInfo's 20-frame
					// gate.
					num17 = -Graph.Easing(0, 88, num18, this.frame_, 80);
				}
				g.SetColor(193, 180, 183);
				g.FillRect((float)(11 + num17), 43f, 87f, 105f);
				g.SetColor(255, 255, 255);
				g.DrawString("現在", (float)(40 + num17), 53f);
				g.SetColor(181, 126, 34);
				g.DrawRect((float)(21 + num17), 70f, 63f, 53f);
				g.SetColor(242, 227, 205);
				g.DrawRect((float)(22 + num17), 71f, 61f, 51f);
				this.FillRect(g, 23 + num17, 72, 60, 48, new int[] { 172, 207, 207 }, new int[] { 132, 161, 177 }, 4);
				this.chip_.GetModel().Draw(g, 22 + num17, 93);
				g.SetColor(255, 255, 255);
				g.DrawString(this.chip_.GetName(), (float)(num17 + 40 + 12), 130f, 2);
				g.SetColor(235, 227, 229);
				g.FillRect((float)(97 + num17), 42f, 2f, 107f);
				g.ClearClip();
				if (this.processStep_ == 1)
				{
					// The arrow sprites between the panels appear only while choosing.
					for (int i = 0; i < 4; i++)
					{
						SubForm.apdat_.resCom_.DrawSeb(g, (float)(86 + i * 5), 97f, 27, 1);
					}
				}
				num17 = 0;
				if (this.processStep_ == 2)
				{
					num17 = -Graph.Easing(0, 42, num18, this.frame_, 80);
				}
				if (this.processStep_ == 1)
				{
					g.SetColor(134, 92, 72);
					// The counter shows a one-based position, for example "2/5" when value1_ is 1
					// with five candidates.
					g.DrawString(string.Concat(new object[] { kairo.unity.util.Language.LT("アフター", string.Empty), this.value1_ + 1, "/", this.ary1_.Size() }), 118f, 54f);
				}
				else if (num18 <= this.frame_)
				{
					g.SetColor(134, 92, 72);
					g.DrawString("改築決定", (float)(118 + num17 + 12), 54f);
				}
				this.DrawExBox(g, 109 + num17, 70, 93, 54);
				g.SetClip((float)(109 + num17), 70f, 93f, 54f);
				// value1_ is always a valid index here, because steps 1 and 2 are only reached
				// with a non-empty ary1_.
				Rebuild rebuild = (Rebuild)this.ary1_.ElementAt(this.value1_);
				data.ChipModel item = SubForm.apdat_.chipModel_[rebuild.dstChip_];
				if (rebuild.new_ == 0)
				{
					SubForm.apdat_.resCom_.DrawSeb(g, (float)(112 + num17), 72f, 20);
				}
				item.Draw(g, 125 + num17, 94);
				SubForm.apdat_.resCom_.DrawSeb(g, (float)(118 + num17), 112f, 74);
				for (int o = 0; o < item.houseGrade_; o++)
				{
					SubForm.apdat_.resCom_.DrawSeb(g, (float)(147 + num17 + o * 9), 117f, 30, 1);
				}
				g.ClearClip();
				if (this.processStep_ == 1)
				{
					// Touch areas exist only in step 1, and the left/right touch arrows only when
					// there is more than one candidate.
					this.AddFillTouch(g, 115, 128, 80, 15);
					if (1 < this.ary1_.Size())
					{
						this.AddTouchLR(g, 107, 125, 96);
					}
					g.SetColor(AppData.COLOR_FONT_BLUE);
					g.DrawString(item.name_, 154f, 130f, 2);
					g.DrawString(item.explain_, (float)(num / 2), 155f, 2);
				}
				else
				{
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString(item.name_, (float)(154 + num17), 130f, 2);
					// The acknowledge command appears only after the slide ends, matching the
					// frame gate in ProChipInfo.
					if (num18 <= this.frame_)
					{
						this.DrawCommand(g, "了解", num / 2, 155, 2, true, true, this.Click());
					}
				}
			}
		}

		/// <summary>
		/// Types 1 and 2 show the parameter value plus icons scaled by rank. Types 0 and 3 show a
		/// rank sprite, the value and a 32-pixel ratio bar.
		/// </summary>
		private void DrawChipParam(kairo.unity.ui.Graphics g, int x, int y, Building build, int type)
		{
			SubForm.apdat_.resCom_.DrawSeb(g, (float)x, (float)y, 71, type);
			int paramRank = build.GetParamRank(type) / 10;
			if (type != 0 && type != 3)
			{
				int param = build.GetParam(type);
				if (type == 1)
				{
					// For type 1 the model's houseHealPow_ is added to the shown value.
					param += build.GetModel().houseHealPow_;
				}
				int num = x + 38;
				SubForm.apdat_.DrawNumImage(g, 57, (long)param, num + 9, y + 3, 0, 4);
				paramRank = build.GetParamRank(type);
				// A value of 0 or less still has its number drawn, but no rank icons.
				if (param <= 0)
				{
					return;
				}
				int num1 = 0;
				if (type == 2)
				{
					// One icon is drawn per full 10 of the absolute rank, plus a half icon when
					// abs(rank) / 5 is odd: rank 35 gives three icons and a half.
					for (int i = 0; i < JMath.Abs(paramRank) / 10; i++)
					{
						SubForm.apdat_.resCom_.DrawSeb(g, (float)(num + i * 9 + 12), (float)(y + 2 - 4), 73, 0);
						num1 = i * 10;
					}
					if (JMath.Abs(paramRank) / 5 % 2 != 0)
					{
						SubForm.apdat_.resCom_.DrawSeb(g, (float)(num + num1 + 9 + 12), (float)(y + 2 - 4), 73, 1);
					}
				}
				if (type == 1)
				{
					for (int j = 0; j < JMath.Abs(paramRank) / 10; j++)
					{
						SubForm.apdat_.resEffect_.DrawSeb(g, (float)(num + j * 9 + 12), (float)(y + 2), 18, 0);
						num1 = j * 10;
					}
					if (JMath.Abs(paramRank) / 5 % 2 != 0)
					{
						SubForm.apdat_.resEffect_.DrawSeb(g, (float)(num + num1 + 9 + 12), (float)(y + 2), 18, 1);
					}
				}
			}
			else
			{
				// A negative rank, already divided by 10, is clamped to 0 so it can select a
				// sprite frame.
				if (paramRank < 0)
				{
					paramRank = 0;
				}
				SubForm.apdat_.resCom_.DrawSeb(g, (float)(x + 34), (float)(y + 1), 72, paramRank);
				int param1 = build.GetParam(type);
				SubForm.apdat_.DrawNumImage(g, 57, (long)param1, x + 71 + 10, y + 3, 0, 4);
				g.SetColor(40, 40, 40);
				g.FillRect((float)(x + 49), (float)(y + 13 - 3), 32f, 2f);
				g.SetColor(0, 218, 157);
				// The bar width scales the ratio, taken as a percentage, to 32 pixels: a ratio of
				// 50 fills 16 pixels.
				g.FillRect((float)(x + 49), (float)(y + 13 - 3), (float)(32 * build.GetParamRatio(type) / 100), 2f);
			}
		}

		/// <summary>
		/// mode_ decides which world chips are collected and which events run. value1_ is passed to
		/// the completion event, and value2_ indexes islandList_.
		/// </summary>
		public static SubForm CreateOpenRoad(int openType, int clientIndex, int islandID)
		{
			return new form.SubForm(TYPE_OPEN_ROAD)
			{
				mode_ = openType,
				value1_ = clientIndex,
				value2_ = islandID
			};
		}

		private void InitOpenRoad()
		{
			// When the game form's mode_ is nonzero, the two fade steps are skipped and the form
			// starts at the cursor pan.
			if (SubForm.apdat_.frmGame_.mode_ == 0)
			{
				this.processStep_ = 0;
			}
			else
			{
				this.processStep_ = 2;
			}
			game.WorldChip[][] worldChipArray = SubForm.apdat_.worldMap_.mapchips_;
			this.ary1_ = new Vector();
			// Chips are scanned row by row, which sets the drop order. Mode 0 takes chips whose
			// model has road_ 0, mode 1 takes those with railroad_ 0, and any other mode collects
			// nothing.
			for (int i = 0; i < (int)worldChipArray.Length; i++)
			{
				for (int j = 0; j < (int)worldChipArray[i].Length; j++)
				{
					data.WorldChipModel model = worldChipArray[i][j].GetModel();
					if (this.mode_ == 0 && model.road_ == 0)
					{
						this.ary1_.AddElement(worldChipArray[i][j]);
					}
					else if (this.mode_ == 1 && model.railroad_ == 0)
					{
						this.ary1_.AddElement(worldChipArray[i][j]);
					}
				}
			}
		}

		private bool ProOpenRoad()
		{
			this.formMan_.DrawAllForms();
			SubForm.apdat_.frmGame_.refreshTopBar_ = true;
			if (this.processStep_ == 0)
			{
				// Each fade step lasts 11 frames, since fadeFrame_ must exceed 10. Step 0 then
				// stops the BGM and switches the game form to state 4.
				this.fadeFrame_++;
				if (10 < this.fadeFrame_)
				{
					SubForm.apdat_.PlayBgm(-1);
					SubForm.apdat_.frmGame_.ChangeState(4);
					this.fadeFrame_ = 0;
					this.processStep_ = 1;
				}
			}
			else if (this.processStep_ == 1)
			{
				this.formMan_.DrawAllForms();
				this.fadeFrame_++;
				if (10 < this.fadeFrame_)
				{
					this.processStep_ = 2;
				}
			}
			else if (this.processStep_ == 2)
			{
				// During frames 1 to 19 the cursor eases toward the chip that drops first. On
				// frame 20 the per-chip records are built and frame_ restarts for the cursor pan
				// in step 3.
				this.frame_++;
				if (this.frame_ >= 20)
				{
					this.frame_ = 0;
					this.ary2_ = new Vector();
					for (int i = 0; i < this.ary1_.Size(); i++)
					{
						game.WorldChip item = (game.WorldChip)this.ary1_.ElementAt(i);
						int drawX = item.GetDrawX();
						// Each chip starts 200 pixels above its map position.
						int drawY = item.GetDrawY() - 200;
						int num = item.height_;
						// Mode 1 delays chips in list order (0, 3, 6, ...). Mode 0 reverses it:
						// with 4 chips the delays are 12, 9, 6 and 3, so the last chip drops
						// first.
						int num1 = (this.mode_ == 1 ? i * 3 : (this.ary1_.Size() - i) * 3);
						int num2 = item.GetDrawX();
						int drawY1 = item.GetDrawY();
						int num3 = 0;
						int num4 = 0;
						int num5 = drawX;
						int num6 = drawY;
						int num7 = item.GetModel().id_;
						// Per-chip record: [0]x, [1]current y, [2]height, [3]delay, [4]map x,
						// [5]map y, [6]state, [7]state frame, [8]start x, [9]start y, [10]model
						// id. Processing step 3 indexes it through its idx locals, so the layout
						// and those indexes must change together.
						this.ary2_.AddElement(new int[] { drawX, drawY, num, num1, num2, drawY1, num3, num4, num5, num6, num7 });
					}
					this.processStep_ = 3;
				}
				else
				{
					game.WorldChip worldChip = null;
					if (this.mode_ == 1)
					{
						worldChip = (game.WorldChip)this.ary1_.FirstElement();
					}
					else if (this.mode_ == 0)
					{
						worldChip = (game.WorldChip)this.ary1_.LastElement();
					}
					int num8 = Graph.Easing(SubForm.apdat_.frmGame_.mapCursorX_, worldChip.GetDrawX(), 20, this.frame_, 80);
					int num9 = Graph.Easing(SubForm.apdat_.frmGame_.mapCursorY_, worldChip.GetDrawY(), 20, this.frame_, 80);
					SubForm.apdat_.frmGame_.SetCursor(num8, num9, false);
				}
			}
			else if (this.processStep_ == 3)
			{
				// dropFrames is the drop duration in frames, not an index.
				int idxY = 1;
				int idxDelay = 3;
				int idxMapY = 5;
				int idxState = 6;
				int idxStateFrame = 7;
				int idxStartY = 9;
				int dropFrames = 10;
				// flag stays true only if every record is in state 3, and is true immediately when
				// ary2_ is empty. flag1 turns true once any chip has left its waiting state.
				bool flag = true;
				bool flag1 = false;
				for (int j = 0; j < this.ary2_.Size(); j++)
				{
					int[] item1 = (int[])this.ary2_.ElementAt(j);
					if (item1[idxState] != 3)
					{
						flag = false;
					}
					if (item1[idxState] != 0)
					{
						flag1 = true;
					}
					if (item1[idxState] == 0)
					{
						// The delay counts down one step per frame; on reaching 0 the chip enters
						// the drop state.
						item1[idxDelay]--;
						if (item1[idxDelay] <= 0)
						{
							item1[idxStateFrame] = 0;
							item1[idxState] = 1;
						}
					}
					else if (item1[idxState] == 1)
					{
						item1[idxStateFrame]++;
						if (item1[idxStateFrame] <= dropFrames)
						{
							// Drop phase: the chip eases over dropFrames (10) frames from its start Y
							// (200 above its map position) to 5 pixels below that position,
							// overshooting the resting spot.
							item1[idxY] = Graph.Easing(item1[idxStartY], item1[idxMapY] + 5, dropFrames, item1[idxStateFrame], 80);
						}
						else
						{
							// The landing sound plays at the overshoot point, before the bounce.
							SubForm.apdat_.PlaySe(27);
							item1[idxY] = item1[idxMapY] + 5;
							item1[idxStateFrame] = 0;
							item1[idxState] = 2;
						}
					}
					else if (item1[idxState] == 2)
					{
						item1[idxStateFrame]++;
						if (item1[idxStateFrame] <= dropFrames / 2)
						{
							// Bounce phase: the chip eases back up over dropFrames / 2 (5) frames from
							// the overshoot to its exact map Y.
							item1[idxY] = Graph.Easing(item1[idxMapY] + 5, item1[idxMapY], dropFrames / 2, item1[idxStateFrame], 80);
						}
						else
						{
							item1[idxStateFrame] = 0;
							item1[idxY] = item1[idxMapY];
							item1[idxState] = 3;
						}
					}
				}
				// Once any chip is moving, frame_ drives the cursor from the first-dropping chip
				// to the last over size * 5 frames.
				if (flag1)
				{
					game.WorldChip worldChip1 = null;
					game.WorldChip worldChip2 = null;
					if (this.mode_ == 1)
					{
						worldChip1 = (game.WorldChip)this.ary1_.FirstElement();
						worldChip2 = (game.WorldChip)this.ary1_.LastElement();
					}
					else if (this.mode_ == 0)
					{
						worldChip1 = (game.WorldChip)this.ary1_.LastElement();
						worldChip2 = (game.WorldChip)this.ary1_.FirstElement();
					}
					this.frame_++;
					int num17 = Graph.Easing(worldChip1.GetDrawX(), worldChip2.GetDrawX(), this.ary1_.Size() * 5, this.frame_, 80);
					int num18 = Graph.Easing(worldChip1.GetDrawY(), worldChip2.GetDrawY(), this.ary1_.Size() * 5, this.frame_, 80);
					SubForm.apdat_.frmGame_.SetCursor(num17, num18, false);
				}
				// Completion runs once: setting every chip to state 4 stops flag from being true
				// on later frames.
				if (flag)
				{
					for (int k = 0; k < this.ary2_.Size(); k++)
					{
						int[] numArray = (int[])this.ary2_.ElementAt(k);
						numArray[idxState] = 4;
						numArray[idxStateFrame] = 0;
					}
					// Mode 1 sets event flag 3, runs event 38 and adds vehicle kind 2 to the
					// island. Mode 0 sets flag 2, runs event 36 and adds kind 1. The map info is
					// then refreshed and the form pops.
					if (this.mode_ == 1)
					{
						SubForm.apdat_.player_.EventFlagOn(3);
						SubForm.apdat_.eventList_[38].ExeEvent(3, this.value1_, string.Empty);
						SubForm.apdat_.islandList_[this.value2_].AddNewVehicle(2);
					}
					else if (this.mode_ == 0)
					{
						SubForm.apdat_.player_.EventFlagOn(2);
						SubForm.apdat_.eventList_[36].ExeEvent(3, this.value1_, string.Empty);
						SubForm.apdat_.islandList_[this.value2_].AddNewVehicle(1);
					}
					SubForm.apdat_.player_.UpdataMapInfo();
					return this.Pop();
				}
			}
			return true;
		}
	}
}
