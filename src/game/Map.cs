/*
 * Holds one island's isometric grid of MapChip cells and everything derived from it: tile pattern
 * frames, per-purpose chip lists, view bounds, draw registration, building influence values,
 * rebuild checks and grid path searches. A map is built by CreateMap or Load, which unpack the
 * grid from a packed archive and then run AdjustChip, Setup and UpdatMapChipAddress so the derived
 * data matches the chips; UpdataMapInfo repeats that chain and adds parameter and route-cost
 * refresh. Each frame, Updata advances animations and rebuild countdowns, SetDrawArea narrows the
 * cell range, and RegistZSort, DrawOffScreen and DrawLight draw it. Both path searches share
 * routeMap_ and one ring queue, and several scratch arrays are returned directly, so a later call
 * overwrites an earlier result.
 */
using System;
using main;
using kairo.unity.io;
using kairo.unity.util;
using java.util;
using java.io;
using data;
using java.lang;
using kairo.unity.ui;
using form;
using kairo.unity.m3d4.util3d;
using cfg;

namespace game
{
	public class Map
	{
		/// <summary>
		/// Index into apdat_.islandList_; Save writes it first so Load can rebuild the base grid
		/// from the archive before restoring chip state.
		/// </summary>
		public int id_;

		public const int CHIP_W = 60;

		public const int CHIP_H = 29;

		public const int SIZE_W = CHIP_W;

		public const int SIZE_H = CHIP_H;

		/// <summary>
		/// STEP_X is 30 and STEP_Y is 15: one cell step in x moves the drawing by (+30, +15) and
		/// one step in y by (-30, +15), as GetIsometricX/Y compute.
		/// </summary>
		public const int STEP_X = SIZE_W >> 1;

		public const int STEP_Y = 15;

		/// <summary>
		/// Shared by every Map; the first constructor call fills it from AppData.GetInstance.
		/// </summary>
		private static AppData apdat_ = null;

		public static int DEF_SIZE = 20;

		/// <summary>
		/// Half the pixel length of one diagonal cell step: sqrt(30*30 + 15*15) = sqrt(1125) ≈
		/// 33.54, halved to 16.77 and truncated to 16.
		/// </summary>
		public static readonly int NORMAL_ONE_STEP_TIME = (int)(FastMath.Sqrt(STEP_X * STEP_X + STEP_Y * STEP_Y) / 2d);

		/// <summary>
		/// Rows of {vertical pixel offset, length percent} for the five parallel strokes of each
		/// diagonal drawn by the private DrawLight; the middle stroke is full length and the outer
		/// ones shorter.
		/// </summary>
		private static readonly int[][] lightInfo = new int[][] { new int[] { -2, 60 }, new int[] { -1, 80 }, new int[] { 0, 100 }, new int[] { 1, 80 }, new int[] { 2, 60 } };

		/// <summary>
		/// Indexed [row y][column x]; the code treats the grid as rectangular and takes the width
		/// from row 0.
		/// </summary>
		public MapChip[][] mapchips_;

		/// <summary>
		/// Five lists indexed by a chip model's vehicle port number, rebuilt by
		/// UpdatMapChipAddress.
		/// </summary>
		public Vector[] ports_;

		/// <summary>
		/// These lists are rebuilt from scratch by UpdatMapChipAddress; a chip whose model matches
		/// several types appears in several of them.
		/// </summary>
		public Vector housePos_;

		public Vector buildPos_;

		public Vector tourPos_;

		public Vector areaParent_;

		public Vector enemyHousePos_;

		public Vector woodStockPos_;

		public Vector foodStockPos_;

		public Vector reseachHousePos_;

		public Vector noLimitAreaParent_;

		public Vector menuShop_;

		public Vector hotelPos_;

		public Vector lightChip_;

		/// <summary>
		/// Copies of the padded map box computed by UpdateMapChipView.
		/// </summary>
		public int viewX_;

		public int viewY_;

		public int viewW_;

		public int viewH_;

		/// <summary>
		/// Padded bounds of all chips not in hidden areas, in draw pixels; see UpdateMapChipView
		/// for the margins.
		/// </summary>
		public int mapBBoxX_;

		public int mapBBoxY_;

		public int mapBBoxW_;

		public int mapBBoxH_;

		/// <summary>
		/// Scratch arrays returned directly by GetCellLocation and GetCellCenter; being static,
		/// they are shared by every map, so a caller must read or copy the values before the next
		/// call.
		/// </summary>
		private static int[] getCellLocation_tmp = new int[2];

		private static int[] getCellCenter_tmp = new int[2];

		/// <summary>
		/// Default goal output for GetRouteMap when the caller passes none; the next search
		/// overwrites it.
		/// </summary>
		private int[] getRouteMap_tmp = new int[2];

		private int[] getIsometricView_tmp = new int[2];

		public const int ONE_STEP_COST = 10;

		public const int C3TYPE_DEFAULT = 1;

		public const int C3TYPE_FORCE = 2;

		public const int C3TYPE_SEA = 4;

		public const int C3TYPE_SKY = 8;

		public const int C3TYPE_ROAD = 16;

		public const int C3TYPE_RAIL = 32;

		public const int C3TYPE_GUEST = 64;

		/// <summary>
		/// Search mode read by _getRouteMap; it is compared with ==, so exactly one C3TYPE value
		/// applies per search. GetRouteMap sets it and its finally block restores C3TYPE_DEFAULT.
		/// </summary>
		public int c3Type_;

		public int c3xi_;

		public int c3yi_;

		public bool c3PriorityIndoor_;

		/// <summary>
		/// Node grid used by GetRouteMapDFS (when no nodeMap is passed) and by _getRouteMap; it is
		/// reallocated only when the grid size changes, and each new search resets it, wiping the
		/// previous result.
		/// </summary>
		private RouteNode[][] routeMap_;

		/// <summary>
		/// Ring buffer shared by both searches: entries sit at (routeQueueIndex_ + k) % 256 for k
		/// below routeQueueSize_.
		/// </summary>
		private RouteNode[] routeQueue_ = new RouteNode[256];

		private int routeQueueIndex_;

		private int routeQueueSize_;

		/// <summary>
		/// seaFrame_ cycles 0..59; seaAddFrame_ is 1 for the first 30 frames of each cycle and 0
		/// for the rest, and is added to sea frames when drawing.
		/// </summary>
		private int seaFrame_;

		private int seaOldAddFrame_ = -1;

		private int seaAddFrame_;

		private const int SEA_WAT = 60;

		/// <summary>
		/// Set by Updata when the sea phase differs from seaOldAddFrame_.
		/// </summary>
		public bool seaDrawUpdata_;

		public string saveName_ = string.Empty;

		/// <summary>
		/// Position in draw pixels, set to the center of a type-1 port chip by CreateMap and
		/// SetWharfCurPos.
		/// </summary>
		public int curX_;

		public int curY_;

		/// <summary>
		/// Cell range walked by RegistZSort and DrawOffScreen: X and Y are inclusive starts, W and
		/// H exclusive ends.
		/// </summary>
		public int viewAreaX_;

		public int viewAreaY_;

		public int viewAreaW_;

		public int viewAreaH_;

		/// <summary>
		/// Last rectangle passed to SetDrawArea; int.MaxValue makes the first call recompute, and
		/// InitDrawArea resets to it.
		/// </summary>
		private int oldViewAreaX_ = int.MaxValue;

		private int oldViewAreaY_ = int.MaxValue;

		private int oldViewAreaW_ = int.MaxValue;

		private int oldViewAreaH_ = int.MaxValue;

		/// <summary>
		/// Unpadded bounds of visible chip draw positions; the extreme start values let the first
		/// chip replace them.
		/// </summary>
		public int bboxX_ = int.MaxValue;

		public int bboxY_ = int.MaxValue;

		public int bboxW_ = System.Int32.MinValue;

		public int bboxH_ = System.Int32.MinValue;

		/// <summary>
		/// Caches the AppData singleton once for all Map instances.
		/// </summary>
		public Map()
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
		}

		/// <summary>
		/// Loads the map for the given island index, then puts curX_/curY_ at the center of a chip
		/// from ports_[1]; the loop ends on the last such chip, and the position stays 0 when there
		/// is none.
		/// </summary>
		public static Map CreateMap(int index, bool createBuild)
		{
			Map map = new Map();
			map.id_ = index;
			map.LoadMap(index, createBuild);

			Vector ports = map.ports_[1];
			for (int i = 0; i < ports.Size(); i++)
			{
				MapChip mc = (MapChip)ports.ElementAt(i);
				map.curX_ = mc.GetDrawX() + STEP_X;
				map.curY_ = mc.GetDrawY() + STEP_Y;
			}
			return map;
		}

		private void LoadMap(int index, bool createBuild)
		{
			// The packed map archive is record 3 of record store 1; the store is closed as soon as
			// the bytes are read.
			RecordStore store = RecordStore.OpenRecordStore(1);
			byte[] ary = store.ReadRecord(3);
			store.CloseRecordStore();

			JarInflater inf = null;
			try
			{

				inf = new JarInflater(ary);
				// list.inf holds one entry name per CRLF-separated line; the island's mapIndex_
				// picks which entry is unpacked.
				string list = JString.New(StreamUtil.Read(inf.GetInputStream("list.inf")));
				string[] pch = StringUtil.Split(list, "\r\n", true);
				string dat = JString.New(StreamUtil.Read(inf.GetInputStream(pch[apdat_.islandList_[index].mapIndex_])));

				UnPack(dat, createBuild);
				// UnPack has already run AdjustChip, Setup and the address update; UpdataMapInfo
				// repeats them and also resets the draw-area cache, recomputes building parameters
				// and refreshes every chip's neighbor route costs.
				UpdataMapInfo(true);
			}
			finally
			{
				if (inf != null)
				{
					inf.Close();
				}
				inf = null;
			}
		}

		public void UnPack(string dat, bool createBuild)
		{
			string[] line = StringUtil.Split(dat, "\r\n");
			string[] sp = StringUtil.Split(line[0], ",");
			int size_h = JInteger.ParseInt(sp[0]);
			int size_w = JInteger.ParseInt(sp[1]);

			mapchips_ = new MapChip[size_h][];
			int cnt = 1;
			for (int i = 0; i < size_h; i++)
			{
				mapchips_[i] = new MapChip[size_w];
				for (int j = 0; j < size_w; j++)
				{
					// Each chip receives its column j as x and its row i as y.
					mapchips_[i][j] = new MapChip(this, j, i);
					mapchips_[i][j].UnPack(line[cnt++], createBuild);
				}
			}
			// Pattern frames, view bounds and chip lists look at neighbors and the whole grid, so
			// they run only after every chip is unpacked.
			AdjustChip(true);
			Setup();
			UpdatMapChipAddress();
		}

		/// <summary>
		/// Writes id_ then each chip's state in the same row-major order that Load reads back;
		/// changing one order requires changing the other.
		/// </summary>
		public void Save(OutputStream os)
		{

			StreamUtil.WriteInt(os, id_);
			for (int i = 0; i < mapchips_.Length; i++)
			{
				for (int j = 0; j < mapchips_[i].Length; j++)
				{
					mapchips_[i][j].Save(os);
				}
			}
		}

		/// <summary>
		/// Rebuilds the base grid from the archive using the saved id, then overlays each chip's
		/// saved state in row-major order.
		/// </summary>
		public static Map Load(InputStream var_in)
		{

			Map m = new Map();
			m.id_ = StreamUtil.ReadInt(var_in);
			m.LoadMap(m.id_, true);
			for (int i = 0; i < m.mapchips_.Length; i++)
			{
				for (int j = 0; j < m.mapchips_[i].Length; j++)
				{
					m.mapchips_[i][j].Load(var_in);
				}
			}

			// Sand frames were already set during LoadMap, so after the overlay only river and
			// road patterns, view bounds and chip lists are recomputed; parameter and route-cost
			// refresh are not repeated here.
			m.AdjustChip(false);
			m.Setup();
			m.UpdatMapChipAddress();

			return m;
		}

		/// <summary>
		/// Advances one frame: the sea phase (only when quality is on), each building's rebuild
		/// countdown, and each animated chip's frame.
		/// </summary>
		public void Updata()
		{
			if (apdat_.CheckQuality())
			{
				seaFrame_ = (seaFrame_ + 1) % SEA_WAT;
				// Example: seaFrame_ 0..29 divided by 30 gives 0, so seaAddFrame_ is 1; 30..59
				// gives 1, so seaAddFrame_ is 0.
				this.seaAddFrame_ = ((seaFrame_ / STEP_X) == 0) ? 1 : 0;
				if (seaAddFrame_ != seaOldAddFrame_)
				{
					seaDrawUpdata_ = true;
				}
			}
			for (int i = 0; i < mapchips_.Length; i++)
			{
				for (int j = 0; j < mapchips_[i].Length; j++)
				{
					MapChip mc = mapchips_[i][j];
					ChipModel cm = mc.GetModel();

					Building b = mc.building_;
					// The countdown runs only while rebuild_ is 0 and rebuildWait_ is positive;
					// RebuildCheck sets these up with a wait of 127 or 5.
					if (b != null && b.rebuild_ == 0 && 0 < b.rebuildWait_)
					{
						b.rebuildWait_--;
						if (b.rebuildWait_ <= 0)
						{
							b.rebuildWait_ = 0;
							b.rebuildOk_ = 0;
							// When the countdown reaches zero, rebuildOk_ is cleared and events
							// start: with a house human, event 33 is started with the character id
							// or, when enemyModel_ is set, with the human's index in
							// apdat_.humans_[2]; without one, event 152 gets the model name.
							Human h = b.GetHouseHuman();
							{
								if (h != null)
								{
									if (h.enemyModel_ == null)
									{
										apdat_.eventList_[33].StartEvent(4,
												h.GetCharacter().id_, string.Empty);
									}
									else
									{
										apdat_.eventList_[33].StartEvent(6,
												apdat_.humans_[2].IndexOf(h), string.Empty);
									}

								}
								else
								{
									apdat_.eventList_[152].StartEvent(0,                    0, cm.name_);
								}

								// Every rebuild rule that accepts this chip on the home map has
								// its find_ reset to 0.
								for (int k = 0; k < apdat_.rebuildList_.Length; k++)
								{
									if (apdat_.rebuildList_[k].CheckRebuild(h,
											apdat_.player_.GetHomeMap(), mc, false, mc.GetModelID()))
									{
										if (kairo.common.cfg.Config.DEBUG)
										{
											Log.Info("改築:" + k + "番", null);
										}
										apdat_.rebuildList_[k].find_ = 0;
									}
								}

								// The camera move to the chip is pushed only while event 125's
								// check fails; the event is then started.
								if (!apdat_.eventList_[125].CheckEvent())
								{
									apdat_
											.Push(form.SubForm
													.CreateMoveCamera(
															mc.GetDrawX() + STEP_X,
															mc.GetDrawHeightY()
																	+ STEP_Y));
									apdat_.eventList_[125].StartEvent(-99, 0,
											string.Empty);
								}

							}

						}
					}

					// Type-33 chips follow the shared sea phase, taken modulo their sprite's frame
					// count, instead of their own counter.
					if (cm.CheckType(33))
					{
						int frame = (this.seaAddFrame_ %
								apdat_.resChip_.seb[cm.seb_].GetMaxFrame());
						mc.SetFrame(frame);
					}

					// Non-animated models keep whatever frame was set above.
					if (cm.IsNoAnimeModel())
						continue;

					// Model 95 cycles frames 1..max-1, skipping 0, outside time zone 1 and shows
					// frame 0 in time zone 1; with 4 frames it runs 1, 2, 3, 1, ...
					if (mc.GetModelID() == 95)
					{
						if (apdat_.GetTimeZone() != 1)
						{
							int tmpFrame = (mc.GetFrame() + 1) %
									apdat_.resChip_.seb[cm.seb_].GetMaxFrame();
							if (tmpFrame == 0)
								tmpFrame = 1;
							mc.SetFrame(tmpFrame);
						} else
						{
							mc.SetFrame(0);
						}
					} else
					{
						// Other animated chips step one frame and wrap at the sprite's frame
						// count.
						mc.SetFrame((mc.GetFrame() + 1) %
								apdat_.resChip_.seb[cm.seb_].GetMaxFrame());

					}

				}
			}
		}

		/// <summary>
		/// Full refresh after the grid changes: view bounds, pattern frames, chip lists, draw-area
		/// cache reset, building parameters, then each chip's neighbor route costs.
		/// </summary>
		public void UpdataMapInfo(bool sand)
		{
			UpdateMapChipView();
			AdjustChip(sand);
			UpdatMapChipAddress();
			InitDrawArea();
			ColParam(false);
			for (int i = 0; i < mapchips_.Length; i++)
			{
				for (int j = 0; j < mapchips_[i].Length; j++)
				{
					mapchips_[i][j].UpdateNeighborRouteCost(this);
				}
			}
		}

		/// <summary>
		/// Rebuilds every chip list from scratch so chips whose state changed drop out of lists
		/// they no longer fit.
		/// </summary>
		private void UpdatMapChipAddress()
		{
			ports_ = new Vector[5];
			for (int i = 0; i < ports_.Length; i++)
			{
				ports_[i] = new Vector();
			}
			housePos_ = new Vector();
			buildPos_ = new Vector();
			tourPos_ = new Vector();
			areaParent_ = new Vector();
			enemyHousePos_ = new Vector();
			woodStockPos_ = new Vector();
			foodStockPos_ = new Vector();
			reseachHousePos_ = new Vector();
			noLimitAreaParent_ = new Vector();
			menuShop_ = new Vector();
			hotelPos_ = new Vector();
			lightChip_ = new Vector();

			for (int i = 0; i < mapchips_.Length; i++)
			{
				for (int j = 0; j < mapchips_[i].Length; j++)
				{
					MapChip mc = mapchips_[i][j];
					data.ChipModel cm = mc.GetModel();
					Area area = mc.GetArea();
					// noLimitAreaParent_ takes every chip with areaParent_ 0; areaParent_ takes
					// the same chips except those in an area that is both search-ended and hidden.
					if (mc.areaParent_ == 0)
					{
						noLimitAreaParent_.AddElement(mc);
					}
					if (mc.areaParent_ == 0)
					{
						if (area == null || area.searchEnd_ != 1 ||
								!area.IsHide())
						{
							areaParent_.AddElement(mc);
						}
					}

					// Chips under construction go only to buildPos_ and skip every other list.
					if (mc.building_ != null && mc.building_.IsBuild())
					{
						buildPos_.AddElement(mc);
					} else
					{
						// Port chips are listed unless their area is hidden; this happens before
						// the search-ended check below, so a search-ended but visible area still
						// contributes ports.
						if (area == null || area != null && !area.IsHide())
						{
							if (cm.GetVehiclePort() != 0)
							{
								ports_[cm.GetVehiclePort()].AddElement(mc);
							}
						}
						// Hidden or search-ended areas contribute nothing to the remaining lists.
						if (area != null && (area.IsHide() || area.searchEnd_ == 1)) {
							continue;
						}
						// Models 95 and 35 are the chips DrawLight walks.
						if (cm.id_ == 95 || cm.id_ == 35) {
							lightChip_.AddElement(mc);
						}

						if (cm.CheckType(C3TYPE_DEFAULT))
						{
							housePos_.AddElement(mc);
						}
						if (cm.CheckType(C3TYPE_SKY))
						{
							enemyHousePos_.AddElement(mc);
						}
						if (cm.CheckType(11) || cm.CheckType(35))
						{
							woodStockPos_.AddElement(mc);
						}
						if (cm.CheckType(ONE_STEP_COST) || cm.CheckType(36))
						{
							foodStockPos_.AddElement(mc);
						}
						if (cm.CheckType(13))
						{
							reseachHousePos_.AddElement(mc);
						}

						// Type-2 chips go to hotelPos_; otherwise a positive guestPrice_ puts the
						// chip in tourPos_, so no chip lands in both.
						if (cm.CheckType(2))
						{
							hotelPos_.AddElement(mc);
						} else if (0 < cm.guestPrice_)
						{
							tourPos_.AddElement(mc);
						}

						if (cm.CheckType(29) || cm.CheckType(STEP_X) || cm.CheckType(31))
						{
							menuShop_.AddElement(mc);
						}
					}

				}
			}
		}

		public MapChip GetNearHumanHouse(int x, int y)
		{
			return GetNearHouse(housePos_, x, y);
		}

		public MapChip GetNearEnemyHouse(int x, int y)
		{
			return GetNearHouse(enemyHousePos_, x, y);
		}

		/// <summary>
		/// Returns the chip in v nearest to draw position (x, y) by squared pixel distance,
		/// counting only chips with a building whose humanHouseID_ is -1; ties keep the earlier
		/// chip, and null means none qualified.
		/// </summary>
		public MapChip GetNearHouse(Vector v, int x, int y)
		{
			int min = int.MaxValue;
			MapChip mcRes = null;
			for (int i = 0; i < v.Size(); i++)
			{
				MapChip mc = (MapChip)v.ElementAt(i);
				Building b = mc.building_;
				if (b == null || b.humanHouseID_ != -1) {
					continue;
				}

				int px = mc.GetDrawX() - x;
				int py = mc.GetDrawY() - y;
				int d = px * px + py * py;
				if (d < min)
				{
					min = d;
					mcRes = mc;
				}
			}
			return mcRes;
		}

		/// <summary>
		/// Collects chips whose model has type 1 or 8, matching modelType; any other modelType
		/// yields an empty vector. Chips in an area that is both search-ended and hidden are
		/// skipped.
		/// </summary>
		public Vector GetHouseChip(int modelType)
		{
			Vector v = new Vector();
			for (int i = 0; i < mapchips_.Length; i++)
			{
				for (int j = 0; j < mapchips_[i].Length; j++)
				{
					MapChip mc = mapchips_[i][j];
					data.ChipModel cm = mc.GetModel();
					Area area = mc.GetArea();
					if (area != null && area.searchEnd_ == 1 &&
							area.IsHide())
					{
						continue;
					}
					if (modelType == C3TYPE_DEFAULT && cm.CheckType(C3TYPE_DEFAULT))
					{
						v.AddElement(mc);
					}
					if (modelType == 8 && cm.CheckType(8))
					{
						v.AddElement(mc);
					}
				}
			}
			return v;
		}

		/// <summary>
		/// Queues each visible chip in the view range as game objects for depth-sorted drawing,
		/// offset by (ofX, ofY). The depth key is tmpY + 14 + cliffAddY + z with z = -5 + height: a
		/// raised chip is drawn cliffAddY pixels higher, but the key adds cliffAddY back, so the
		/// key stays tied to the chip's ground row.
		/// </summary>
		public void RegistZSort(int ofX, int ofY, MapChip cursor)
		{
			// The area highlight is drawn only when a cursor chip with an area exists and the game
			// form is on top.
			bool reda = (cursor != null) && (cursor.GetArea() != null);
			if (!apdat_.IsTopForm(apdat_.frmGame_))
			{
				reda = false;
			}

			for (int y = viewAreaY_; y < viewAreaH_; y++)
			{
				for (int x = viewAreaX_; x < viewAreaW_; x++)
				{
					MapChip mc = mapchips_[y][x];

					if (mc.hide_ == 0)
					{
						continue;
					}
					ChipModel cm = mc.GetModel();
					Building b = mc.building_;

					Area area = mc.GetArea();
					if (area != null && area.IsHide())
					{
						continue;
					}

					int tmpX = mc.GetDrawX() + ofX;
					int tmpY = mc.GetDrawY() + ofY;
					// Example: a chip with ground draw y 100 and height 2 is drawn at 100 -
					// heightList[2], and its key is 100 + 14 + (-5 + 2) = 111 whatever
					// heightList[2] is.
					int z = -5;

					int cliffAddY = 0;
					int h = mc.GetHeight();

					bool useZSort = true;
					// In debug builds with the map-height option, height offsets and cliff faces
					// are skipped, so every chip is drawn flat.
					if (kairo.common.cfg.Config.DEBUG && cfg.MyConfig.mapHeight_)
					{
						useZSort = false;
					}

					if (mc.GetHeight() != 0 && useZSort)
					{
						cliffAddY = data.ChipModel.heightList[h];
						tmpY -= cliffAddY;
						z += h;
					}

					if (reda && cursor.areaID_ == mc.areaID_)
					{

						// Sprite 16 marks chips of the cursor's area and 18 the area's parent
						// chip; the +5 gives the mark a larger key than the chip drawn at the same
						// spot.
						int id = 16;
						if (mc.areaParent_ == 0)
						{
							id = 18;
						}

						apdat_.InsertGameObject(0, 4,
								cm.id_,
								tmpY + 14 + cliffAddY + z + 5,
								id, apdat_.resGame_.seb[id]
										.GetCurFrame(), tmpX, tmpY);
					}

					// Search-ended areas get only a cliff face (when raised) and an overlay
					// sprite; the chip's own graphics are skipped.
					if (area != null && area.searchEnd_ == 1)
					{
						if (mc.GetHeight() != 0)
						{
							apdat_.InsertGameObject(0, 4,
									-1,
									tmpY + 14 + cliffAddY + z, STEP_Y,
									mc.GetHeight(), tmpX, tmpY);
						}

						apdat_.InsertGameObject(0, 4,
								cm.id_,
								tmpY + 14 + cliffAddY + z, 14, 0, tmpX,
								tmpY);
						continue;
					}

					if (b != null && b.harvestIcon_ != -1)
					{
						// The icon id combines model and icon as model * 1000 + icon, so model 12
						// with icon 3 gives 12003; adding STEP_X and STEP_Y centers it on the
						// chip.
						int resID = mc.GetModelID() * 1000 + b.harvestIcon_;
						apdat_.InsertGameObject(0, 7, resID,
								tmpY + 14 + cliffAddY + z + 5, 0, 0, tmpX
										+ STEP_X, tmpY + STEP_Y);
					}

					// Type-20 and type-34 chips and flat type-19 chips are not registered here;
					// DrawOffScreen paints the flat ones.
					bool isSea = cm.CheckType(19);
					if (cm.CheckType(20) || cm.CheckType(34)
							|| (isSea && h == 0))
					{
						continue;
					}

					// Chips with original type 28 stay hidden until the player's event flag 2 is
					// set, and those with original type 27 or 17 until flag 3 is set.
					if (cm.CheckOriginalType(28))
					{
						if (!apdat_.player_.CheckEventFlag(2))
						{
							continue;
						}
					} else if (cm.CheckOriginalType(27) || cm.CheckOriginalType(17))
					{
						if (!apdat_.player_.CheckEventFlag(3))
						{
							continue;
						}
					}

					// A raised chip gets a cliff face unless both its x+1 and y+1 neighbors exist
					// and are at least as high as it; a missing or hidden neighbor (GetAryMapChip
					// returns null) always draws the face.
					if (h != 0 && useZSort)
					{
						MapChip ryouho = GetAryMapChip(x + 1, y);
						MapChip low = GetAryMapChip(x, y + 1);

						bool hikakuryouho = true;

						if (ryouho != null && low != null)
						{
							hikakuryouho = !((h <= ryouho.GetHeight())
									&& (!(h > low.GetHeight())));
						}
						if (hikakuryouho)
						{
							// The face sprite comes from the model named by this chip's
							// heightType_, framed by the height.
							ChipModel cm2 = apdat_.chipModel_[apdat_.chipModel_[mc
									.GetModelID()].heightType_];
							apdat_.InsertGameObject(0, 2, cm2.id_,
									tmpY + 14 + cliffAddY + z, cm2.seb_, h,
									tmpX, tmpY);
						}
					}

					// Chips under construction show a construction sprite instead of the model:
					// animated by build frame when the build type is 0, a fixed sprite otherwise.
					if (b != null && b.IsBuild()) {
						if (cm.GetBuildType() == 0) {
							apdat_.InsertGameObject(0, 4,
									-1,
									tmpY + 14 + cliffAddY + z, 6, b.GetBuildFrame(), tmpX,
									tmpY);
						} else {
							apdat_.InsertGameObject(0, 4,
									-1,
									tmpY + 14 + cliffAddY + z, 13, 0, tmpX,
									tmpY);
						}
						continue;
					}
					// Raised type-19 chips show only their cliff face.
					if (isSea && 0 < h) {
						continue;
					}
					// Type-21 chips draw a sea base in the shared sea phase first, then the chip
					// with a key one higher so it sorts after the base.
					if (cm.CheckType(21)) {
						ChipModel cm2 = apdat_.chipModel_[data.ChipModel.SEA_INDEX];
						apdat_.InsertGameObject(0, 2, cm2.id_,
								tmpY + 14 + cliffAddY + z, cm2.seb_,
								this.seaAddFrame_, tmpX, tmpY);
						apdat_.InsertGameObject(0, 2, cm.id_, tmpY
								+ 14 + cliffAddY + 1 + z,
								cm.seb_, mc.GetFrame(), tmpX, tmpY);
					} else {
						apdat_.InsertGameObject(0, 2, cm.id_, tmpY
								+ 14 + cliffAddY + z, cm.seb_, mc.GetFrame(),
								tmpX, tmpY);
					}
				}
			}
		}

		/// <summary>
		/// Draws glows for chips in lightChip_; nothing is drawn in time zone 1 or with quality
		/// off. A sprite entry qualifies only when its second value is -99; values 4 and 5 give the
		/// glow size and 6 and 7 its offset from the chip's draw position.
		/// </summary>
		public void DrawLight(Graphics g, int ofX, int ofY)
		{
			if (apdat_.GetTimeZone() == 1)
				return;

			if (!apdat_.CheckQuality())
				return;

			for (int i1 = 0; i1 < lightChip_.Size(); i1++)
			{
				MapChip mc = (MapChip)lightChip_.ElementAt(i1);
				ChipModel cm = mc.GetModel();

				Area area = mc.GetArea();
				if (area != null && area.searchEnd_ == 1 && area.IsHide())
				{
					continue;
				}
				if (mc.building_ != null && mc.building_.IsBuild())
				{
					continue;
				}

				int[][] sprites = apdat_.resChip_.seb[cm.seb_]
						.GetSprites(mc.GetFrame());
				// Model 95 reads sprite entry 2 and draws a plain glow; other light chips read
				// entry 1 and add the cross strokes.
				int no = cm.id_ == 95 ? 2 : 1;
				if (no < sprites.Length)
				{
					int[] sp = sprites[no];
					if (sp[1] == -99) {
	
						int a = 255;
						a = AppData.Clamp(a, 0, 255);
	
						g.SetRenderMode(1, a, 255);
						g.SetColor(Graphics.GetColorOfRGB(64, 32, 16));
						int tmpX = mc.GetDrawX() + sp[6] + ofX;
						int tmpY = mc.GetDrawHeightY() + sp[7] + ofY;

						int max_w = sp[4];
						int max_h = sp[5];
						bool closs = no == 1;

						// Three ellipses get brighter inward and share one center: for size 20 the
						// outer spans tmpX-20..tmpX+40, the middle tmpX-5..tmpX+25 and the inner
						// tmpX..tmpX+20, all centered on tmpX+10.
						g.SetRenderMode(1, 100, 255);
						DrawLight(g, tmpX - max_w, tmpY - max_h, max_w * 3, max_h * 3, closs);
						g.SetRenderMode(1, 150, 255);
						DrawLight(g, tmpX - max_w / 4, tmpY - max_h / 4,
								max_w + max_w / 2, max_h + max_h / 2, closs);
						g.SetRenderMode(1, 255, 255);
						DrawLight(g, tmpX, tmpY, max_w, max_h, closs);

						g.SetColor(Graphics
								.GetColorOfRGB(128, 64, 32));
						g.SetRenderMode(1, 255, 255);
						g.FillArc
										(tmpX + max_w / 2,
										 tmpY + max_h / 2,
									max_w / 4, max_h / 4,
												0,
												360);
						// Restores the normal render mode so later drawing is unaffected.
						g.SetRenderMode(0, 255, 0);

					}
				}

			}
		}

		/// <summary>
		/// Fills an ellipse in (x, y, w, h); with closs set it first draws two diagonals through
		/// the center, each made of the five lightInfo strokes.
		/// </summary>
		private void DrawLight(Graphics g, int x, int y, int w, int h, bool closs)
		{
			if (closs)
			{
				int cx = x + w / 2;
				int cy = y + h / 2;
				// Half the width: w = 60 gives 30, so the middle stroke runs from (cx-30, cy-30)
				// to (cx+30, cy+30) and the two outermost reach 18 each way, shifted 2 pixels up
				// or down.
				int max_w = (((w * 100) / 100) / 2);
				for (int i = 0; i < lightInfo.Length; i++)
				{
					int l = max_w * lightInfo[i][1] / 100;
					int x1 = cx - l;
					int y1 = cy - l + lightInfo[i][0];
					int x2 = cx + l;
					int y2 = cy + l + lightInfo[i][0];

					g.DrawLine(x1, y1, x2, y2, 1);
				}

				// The second pass mirrors the first across the vertical axis to form the other
				// diagonal.
				for (int i = 0; i < lightInfo.Length; i++)
				{
					int l = max_w * lightInfo[i][1] / 100;
					int x1 = cx + l;
					int y1 = cy - l + lightInfo[i][0];
					int x2 = cx - l;
					int y2 = cy + l + lightInfo[i][0];

					g.DrawLine(x1, y1, x2, y2, 1);
				}

			}
			g.FillArc(x, y, w, h, 0, 360);
		}
		
		/// <summary>
		/// Paints the flat layer for the view range straight to g: height-0 sea chips (types 20/34)
		/// in the shared sea phase, height-0 type-19 chips, and edge pieces along the last row and
		/// last column. Hidden and search-ended areas are skipped, and rows go in increasing order.
		/// </summary>
		public void DrawOffScreen(Graphics g, int ofX, int ofY)
		{
			for (int y = viewAreaY_; y < viewAreaH_; y++)
			{

				for (int x = viewAreaX_; x < viewAreaW_; x++)
				{
					MapChip mc = mapchips_[y][x];
					ChipModel cm = mc.GetModel();
					bool effect = false;

					if (mc.hide_ == 0)
					{
						continue;
					}

					Area area = mc.GetArea();
					if (area != null && area.IsHide())
					{
						continue;
					}
					if (area != null && area.searchEnd_ == 1)
					{
						continue;
					}

					int tmpX = mc.GetDrawX() + ofX;
					int tmpY = mc.GetDrawY() + ofY;

					if (mc.GetHeight() == 0 || effect)
					{
						if (cm.CheckType(20) || cm.CheckType(34) || effect)
						{
							apdat_.resChip_.DrawSeb(g, tmpX, tmpY,
									apdat_.chipModel_[data.ChipModel.SEA_INDEX].seb_,
									mc.GetFrame() + this.seaAddFrame_);
						} else if (cm.CheckType(19))
						{
							// A type-19 chip at frame 0 ignores the sea phase; other frames add
							// it.
							if (mc.GetFrame() != 0)
								apdat_.resChip_.DrawSeb(g, tmpX, tmpY,
										apdat_.chipModel_[mc.GetModelID()].seb_,
										mc.GetFrame() + this.seaAddFrame_);
							else
								apdat_.resChip_.DrawSeb(g, tmpX, tmpY,
										apdat_.chipModel_[mc.GetModelID()].seb_,
										mc.GetFrame());
						}

					}

					// Edge pieces use resGame_ sprite 11, frame 0 on the last row and frame 1 on
					// the last column; the corner chip gets both.
					if (mapchips_.Length - 1 == y)
						apdat_.resGame_.DrawSeb(g, tmpX, tmpY + STEP_Y - 1, 9 + 2, 0);
					if (mapchips_[0].Length - 1 == x)
						apdat_.resGame_.DrawSeb(g, tmpX, tmpY + STEP_Y - 1, 9 + 2, 1);
				}
			}
		}

		public MapChip GetAryMapChip(int ax, int ay)
		{
			return GetAryMapChip(ax, ay, false);
		}

		/// <summary>
		/// Returns null outside the grid, and also for chips in a hidden area unless force is set.
		/// </summary>
		public MapChip GetAryMapChip(int ax, int ay, bool force)
		{
			if (0 <= ay && ay < mapchips_.Length && 0 <= ax
					&& ax < mapchips_[ay].Length)
			{

				Area area = mapchips_[ay][ax].GetArea();
				if (!force && area != null && area.IsHide())
				{
					return null;
				}

				return mapchips_[ay][ax];
			}
			return null;
		}

		/// <summary>
		/// Finds the first area-parent chip sharing chip's areaID_; null for a null chip or no
		/// match.
		/// </summary>
		public MapChip GetParentChip(MapChip chip)
		{
			if (chip == null)
			{
				return null;
			}

			for (int i = 0; i < areaParent_.Size(); i++)
			{
				MapChip m = (MapChip)areaParent_.ElementAt(i);
				if (m.areaID_ == chip.areaID_)
				{
					return m;
				}
			}
			return null;
		}

		/// <summary>
		/// Collects every chip with the same areaID_, hidden ones included; null when chip or its
		/// area is null.
		/// </summary>
		public Vector GetAreChips(MapChip chip)
		{
			if (chip == null || chip.GetArea() == null)
			{
				return null;
			}

			Vector v = new Vector();

			for (int i = 0; i < mapchips_.Length; i++)
			{
				for (int j = 0; j < mapchips_[i].Length; j++)
				{
					if (mapchips_[i][j].areaID_ == chip.areaID_)
					{
						v.AddElement(mapchips_[i][j]);
					}
				}
			}

			return v;
		}

		/// <summary>
		/// Draws the whole area of par directly to g, positioned relative to par so par itself
		/// lands at (ofX, ofY); chips are drawn row by row, not depth-sorted.
		/// </summary>
		public void DrawArea(Graphics g, MapChip par, int ofX, int ofY)
		{
			for (int i = 0; i < mapchips_.Length; i++)
			{
				for (int j = 0; j < mapchips_[i].Length; j++)
				{
					if (mapchips_[i][j].areaID_ == par.areaID_)
					{
						MapChip mc = mapchips_[i][j];

						ChipModel cm = mc.GetModel();
						Area area = mc.GetArea();
						Building b = mc.building_;

						if (area != null && area.IsHide())
						{
							continue;
						}

						int tmpX = mc.GetDrawX() - par.GetDrawX() + ofX;
						int tmpY = mc.GetDrawY() - par.GetDrawY() + ofY;

						int cliffAddY = 0;

						if (mc.GetHeight() != 0)
						{
							cliffAddY = data.ChipModel.heightList[mc.GetHeight()];
							tmpY -= cliffAddY;
						}

						if (area != null && area.searchEnd_ == 1)
						{
							if (mc.GetHeight() != 0)
							{
								apdat_.resGame_.DrawSeb(g, tmpX, tmpY,
										STEP_Y, mc.GetHeight());
							}
							apdat_.resGame_.DrawSeb(g, tmpX, tmpY, 14, 0);
							continue;
						}

						bool isSea = cm.CheckType(19);

						if (mc.GetHeight() != 0)
						{
							ChipModel cm2 = apdat_.chipModel_[apdat_.chipModel_[mc.GetModelID()].heightType_];
							apdat_.resChip_.DrawSeb(g, tmpX, tmpY, cm2.seb_,
									mc.GetHeight());
						}
						if (b != null && b.IsBuild())
						{
							if (cm.GetBuildType() == 0)
							{
								apdat_.resGame_.DrawSeb(g, tmpX, tmpY, 6,
										b.GetBuildFrame());
							} else
							{
								apdat_.resGame_.DrawSeb(g, tmpX, tmpY, 13, 0);
							}
						} else if (isSea && cliffAddY == 0)
						{
							apdat_.resChip_
									.DrawSeb(g, tmpX, tmpY, cm.seb_, mc.GetFrame());
						} else if (cm.CheckType(21))
						{
							ChipModel cm2 = apdat_.chipModel_[data.ChipModel.SEA_INDEX];
							apdat_.resChip_.DrawSeb(g, tmpX, tmpY, cm2.seb_,
									this.seaAddFrame_);
							apdat_.resChip_.DrawSeb(g, tmpX, tmpY, cm.seb_,
									mc.GetFrame());
						} else
						{
							apdat_.resChip_
									.DrawSeb(g, tmpX, tmpY, cm.seb_, mc.GetFrame());
						}
					}
				}
			}
		}

		public int GetWidthNum()
		{
			return mapchips_[0].Length;
		}

		public int GetHeightNum()
		{
			return mapchips_.Length;
		}

		/// <summary>
		/// Sets pattern frames from neighbors: sand for type-19 chips (only when sand is set), then
		/// rivers, then roads.
		/// </summary>
		public void AdjustChip(bool sand)
		{
			if (sand)
			{
				AdjustSand();
			}
			AdjustRiver();
			AdjustRoad();
		}

		/// <summary>
		/// For each type-19 chip, marks every side and diagonal neighbor that exists and is not
		/// type 20 or 34, then picks a frame with InitSetFrame; cases not listed fall to frame 0.
		/// </summary>
		private void AdjustSand()
		{
			bool[] sand = new bool[4];
			bool[] sand2 = new bool[4];
			for (int y = 0; y < mapchips_.Length; y++)
			{
				for (int x = 0; x < mapchips_[y].Length; x++)
				{
					if (!mapchips_[y][x].GetModel().CheckType(19))
					{
						continue;
					}

					// Neighbors past the grid edge count as false.
					bool upSize = 0 <= y - 1;
					bool downSize = y + 1 < mapchips_.Length;
					bool leftSize = 0 <= x - 1;
					bool rightSize = x + 1 < mapchips_[0].Length;

					// Indexes 0..3 are the y-1, y+1, x-1 and x+1 neighbors; the diagonal array
					// holds (y-1,x-1), (y-1,x+1), (y+1,x-1) and (y+1,x+1).
					sand[0] = upSize
							&& (!(mapchips_[y - 1][x].GetModel().CheckType(20) || mapchips_[y - 1][x].GetModel().CheckType(34)));
					sand[1] = downSize
							&& (!(mapchips_[y + 1][x].GetModel().CheckType(20) || mapchips_[y + 1][x].GetModel().CheckType(34)));
					sand[2] = leftSize
							&& (!(mapchips_[y][x - 1].GetModel().CheckType(20) || mapchips_[y][x - 1].GetModel().CheckType(34)));
					sand[3] = rightSize
							&& (!(mapchips_[y][x + 1].GetModel().CheckType(20) || mapchips_[y][x + 1].GetModel().CheckType(34)));

					sand2[0] = upSize
							&& leftSize
							&& (!(mapchips_[y - 1][x - 1].GetModel().CheckType(20) || mapchips_[y - 1][x - 1]
									.GetModel().CheckType(34)));
					sand2[1] = upSize
							&& rightSize
							&& (!(mapchips_[y - 1][x + 1].GetModel().CheckType(20) || mapchips_[y - 1][x + 1]
									.GetModel().CheckType(34)));
					sand2[2] = downSize
							&& leftSize
							&& (!(mapchips_[y + 1][x - 1].GetModel().CheckType(20) || mapchips_[y + 1][x - 1]
									.GetModel().CheckType(34)));
					sand2[3] = downSize
							&& rightSize
							&& (!(mapchips_[y + 1][x + 1].GetModel().CheckType(20) || mapchips_[y + 1][x + 1]
									.GetModel().CheckType(34)));

					int sand_up = 0;
					int sand_down = 1;
					int sand_left = 2;
					int sand_right = 3;

					// With all four sides set the diagonals decide: only (y-1,x-1) unset gives 15
					// (STEP_Y), only (y-1,x+1) gives 11, only (y+1,x-1) gives 9, only (y+1,x+1)
					// gives 13.
					if (sand[sand_up] && sand[sand_down] && sand[sand_left] && sand[sand_right])
					{

						int sand2_upLeft = 0;
						int sand2_upRight = 1;
						int sand2_downLeft = 2;
						int sand2_downRight = 3;

						if (!sand2[sand2_upLeft] && sand2[sand2_upRight] && sand2[sand2_downLeft] && sand2[sand2_downRight])
						{
							mapchips_[y][x].InitSetFrame(STEP_Y);
						} else if (sand2[sand2_upLeft] && !sand2[sand2_upRight]
								&& sand2[sand2_downLeft] && sand2[sand2_downRight])
						{
							mapchips_[y][x].InitSetFrame(11);
						} else if (sand2[sand2_upLeft] && sand2[sand2_upRight]
								&& !sand2[sand2_downLeft] && sand2[sand2_downRight])
						{
							mapchips_[y][x].InitSetFrame(9);
						} else if (sand2[sand2_upLeft] && sand2[sand2_upRight]
								&& sand2[sand2_downLeft] && !sand2[sand2_downRight])
						{
							mapchips_[y][x].InitSetFrame(13);
						} else
						{
							mapchips_[y][x].InitSetFrame(0);
						}

					} else if (!sand[sand_up] && sand[sand_down] && sand[sand_left] && sand[sand_right])
					{
						mapchips_[y][x].InitSetFrame(5);
					} else if (sand[sand_up] && !sand[sand_down] && sand[sand_left] && sand[sand_right])
					{
						mapchips_[y][x].InitSetFrame(1);
					} else if (sand[sand_up] && sand[sand_down] && !sand[sand_left] && sand[sand_right])
					{
						mapchips_[y][x].InitSetFrame(7);
					} else if (sand[sand_up] && sand[sand_down] && sand[sand_left] && !sand[sand_right])
					{
						mapchips_[y][x].InitSetFrame(3);
					} else if (!sand[sand_up] && sand[sand_down] && !sand[sand_left] && sand[sand_right])
					{
						mapchips_[y][x].InitSetFrame(23);
					} else if (!sand[sand_up] && sand[sand_down] && sand[sand_left] && !sand[sand_right])
					{
						mapchips_[y][x].InitSetFrame(19);
					} else if (sand[sand_up] && !sand[sand_down] && !sand[sand_left] && sand[sand_right])
					{
						mapchips_[y][x].InitSetFrame(17);
					} else if (sand[sand_up] && !sand[sand_down] && sand[sand_left] && !sand[sand_right])
					{
						mapchips_[y][x].InitSetFrame(21);
					} else
					{
						mapchips_[y][x].InitSetFrame(0);
					}
				}
			}
		}

		/// <summary>
		/// Rivers (type 21) connect only to neighbors at exactly the same height.
		/// </summary>
		void AdjustRiver()
		{
			AdjustRoadPattern(21, 0);
		}

		/// <summary>
		/// Roads (type 6) connect across height differences of up to 2.
		/// </summary>
		void AdjustRoad()
		{
			AdjustRoadPattern(6, 2);
		}

		/// <summary>
		/// A side counts as connected when the neighbor exists, has the same type and differs in
		/// height by at most heightSub. Each of the 16 side combinations maps to one frame from 0
		/// to 15.
		/// </summary>
		void AdjustRoadPattern(int type, int heightSub)
		{
			bool[] sand = new bool[4];
			for (int y = 0; y < mapchips_.Length; y++)
			{
				for (int x = 0; x < mapchips_[y].Length; x++)
				{
					if (!mapchips_[y][x].GetModel().CheckType(type))
					{
						continue;
					}

					bool upSize = 0 <= y - 1;
					bool downSize = y + 1 < mapchips_.Length;
					bool leftSize = 0 <= x - 1;
					bool rightSize = x + 1 < mapchips_[0].Length;

					sand[0] = upSize
							&& mapchips_[y - 1][x].GetModel().CheckType(type);
					sand[1] = downSize
							&& mapchips_[y + 1][x].GetModel().CheckType(type);
					sand[2] = leftSize
							&& mapchips_[y][x - 1].GetModel().CheckType(type);
					sand[3] = rightSize
							&& mapchips_[y][x + 1].GetModel().CheckType(type);

					// Example: with heightSub 2, a road at height 1 connects to a road neighbor at
					// height 3 but not at height 4.
					int h = mapchips_[y][x].GetHeight();
					sand[0] = sand[0] && upSize
							&& (!(JMath.Abs(mapchips_[y - 1][x].GetHeight() - h) > heightSub));
					sand[1] = sand[1] && downSize
							&& (!(JMath.Abs(mapchips_[y + 1][x].GetHeight() - h) > heightSub));
					sand[2] = sand[2] && leftSize
							&& (!(JMath.Abs(mapchips_[y][x - 1].GetHeight() - h) > heightSub));
					sand[3] = sand[3] && rightSize
							&& (!(JMath.Abs(mapchips_[y][x + 1].GetHeight() - h) > heightSub));

					int ue = 0;
					int sita = 1;
					int hidari = 2;
					int migi = 3;

					// Example: only the y-1 and x+1 sides connected gives frame 12; all four gives
					// 3; none gives 0.
					if (!sand[ue] && !sand[sita] && !sand[hidari] && !sand[migi])
					{
						mapchips_[y][x].SetFrame(0);
					} else if (!sand[ue] && !sand[sita] && sand[hidari] && sand[migi])
					{
						mapchips_[y][x].SetFrame(1);
					} else if (sand[ue] && sand[sita] && !sand[hidari] && !sand[migi])
					{
						mapchips_[y][x].SetFrame(2);
					} else if (sand[ue] && sand[sita] && sand[hidari] && sand[migi])
					{
						mapchips_[y][x].SetFrame(3);
					} else if (!sand[ue] && !sand[sita] && !sand[hidari] && sand[migi])
					{
						mapchips_[y][x].SetFrame(4);
					} else if (!sand[ue] && sand[sita] && !sand[hidari] && !sand[migi])
					{
						mapchips_[y][x].SetFrame(5);
					} else if (!sand[ue] && !sand[sita] && sand[hidari] && !sand[migi])
					{
						mapchips_[y][x].SetFrame(6);
					} else if (sand[ue] && !sand[sita] && !sand[hidari] && !sand[migi])
					{
						mapchips_[y][x].SetFrame(7);
					} else if (sand[ue] && sand[sita] && !sand[hidari] && sand[migi])
					{
						mapchips_[y][x].SetFrame(8);
					} else if (!sand[ue] && sand[sita] && sand[hidari] && sand[migi])
					{
						mapchips_[y][x].SetFrame(9);
					} else if (sand[ue] && !sand[sita] && sand[hidari] && sand[migi])
					{
						mapchips_[y][x].SetFrame(ONE_STEP_COST);
					} else if (sand[ue] && sand[sita] && sand[hidari] && !sand[migi])
					{
						mapchips_[y][x].SetFrame(11);
					} else if (sand[ue] && !sand[sita] && !sand[hidari] && sand[migi])
					{
						mapchips_[y][x].SetFrame(12);
					} else if (!sand[ue] && sand[sita] && sand[hidari] && !sand[migi])
					{
						mapchips_[y][x].SetFrame(13);
					} else if (!sand[ue] && sand[sita] && !sand[hidari] && sand[migi])
					{
						mapchips_[y][x].SetFrame(14);
					} else if (sand[ue] && !sand[sita] && sand[hidari] && !sand[migi])
					{
						mapchips_[y][x].SetFrame(STEP_Y);
					}
				}
			}
		}

		/// <summary>
		/// Narrows the cell range to chips whose draw position lies in the pixel rectangle widened
		/// by one chip size each way, then pads two cells and clamps to the grid. A request equal
		/// to the last one returns at once.
		/// </summary>
		public void SetDrawArea(int x, int y, int w, int h)
		{
			if (oldViewAreaX_ == x
					&& oldViewAreaY_ == y && oldViewAreaW_ == w
					&& oldViewAreaH_ == h)
			{
				return;
			}

			oldViewAreaX_ = x;
			oldViewAreaY_ = y;
			oldViewAreaW_ = w;
			oldViewAreaH_ = h;

			// If no chip qualifies, X and Y stay near int.MaxValue and W and H near int.MinValue
			// after padding, so the drawing loops run zero times.
			viewAreaX_ = int.MaxValue;
			viewAreaY_ = int.MaxValue;
			viewAreaW_ = int.MinValue;
			viewAreaH_ = int.MinValue;

			for (int i = 0; i < mapchips_.Length; i++)
			{
				for (int j = 0; j < mapchips_[i].Length; j++)
				{
					MapChip mc = mapchips_[i][j];
					Area area = mc.GetArea();
					if (area != null && area.IsHide())
					{
						continue;
					}
					int ax = mc.GetDrawX();
					int ay = mc.GetDrawY();
					if (x - SIZE_W <= ax && ax <= x + w + SIZE_W
							&& y - SIZE_H <= ay && ay <= y + h + SIZE_H)
					{
						if (j < viewAreaX_)
						{
							viewAreaX_ = j;
						}
						if (viewAreaW_ < j)
						{
							viewAreaW_ = j;
						}
						if (i < viewAreaY_)
						{
							viewAreaY_ = i;
						}
						if (viewAreaH_ < i)
						{
							viewAreaH_ = i;
						}
					}

				}
			}

			// Starts clamp to 0 and ends to the grid size, so W and H act as exclusive bounds;
			// visible columns 5..12 on a 20-column grid give 3..14.
			viewAreaX_ -= 2;
			if (viewAreaX_ < 0)
			{
				viewAreaX_ = 0;
			}

			viewAreaY_ -= 2;
			if (viewAreaY_ < 0)
			{
				viewAreaY_ = 0;
			}

			viewAreaW_ += 2;
			if (mapchips_[0].Length <= viewAreaW_)
			{
				viewAreaW_ = mapchips_[0].Length;
			}

			viewAreaH_ += 2;
			if (mapchips_.Length <= viewAreaH_)
			{
				viewAreaH_ = mapchips_.Length;
			}
		}

		/// <summary>
		/// Clears the SetDrawArea cache so the next request recomputes even with an unchanged
		/// rectangle.
		/// </summary>
		public void InitDrawArea()
		{
			oldViewAreaX_ = int.MaxValue;
			oldViewAreaY_ = int.MaxValue;
			oldViewAreaW_ = int.MaxValue;
			oldViewAreaH_ = int.MaxValue;
		}

		public void Setup()
		{
			UpdateMapChipView();
		}

		/// <summary>
		/// Computes two bounds over chips not in hidden areas. bbox spans draw positions plus one
		/// chip: draw x from -570 to 570 gives bboxW_ = 1140 + 60 = 1200. The map box adds margins:
		/// X is min x - 60 and width span + 210; Y is min y - 72 and height span + 174. The view
		/// fields copy the map box.
		/// </summary>
		private void UpdateMapChipView()
		{
			mapBBoxX_ = int.MaxValue;
			mapBBoxY_ = int.MaxValue;
			mapBBoxW_ = int.MinValue;
			mapBBoxH_ = int.MinValue;

			bboxX_ = int.MaxValue;
			bboxY_ = int.MaxValue;
			bboxW_ = int.MinValue;
			bboxH_ = int.MinValue;

			MapChip[][] tmpChips = mapchips_;
			for (int i = 0; i < tmpChips.Length; i++)
			{
				for (int j = 0; j < tmpChips[i].Length; j++)
				{
					if (tmpChips[i][j].GetArea() != null
							&& tmpChips[i][j].GetArea().IsHide()) {
						continue;
					}
					if (tmpChips[i][j].GetDrawX() - SIZE_W < mapBBoxX_)
					{
						mapBBoxX_ = tmpChips[i][j].GetDrawX()
								- SIZE_W;
					}
					if (tmpChips[i][j].GetDrawY() - SIZE_H < mapBBoxY_)
					{
						mapBBoxY_ = tmpChips[i][j].GetDrawY()
								- SIZE_H;
					}
					if (mapBBoxW_ < tmpChips[i][j].GetDrawX() + STEP_X) {
						mapBBoxW_ = tmpChips[i][j].GetDrawX()
								+ STEP_X;
					}
					if (mapBBoxH_ < tmpChips[i][j].GetDrawY() + SIZE_H) {
						mapBBoxH_ = tmpChips[i][j].GetDrawY()
								+ SIZE_H;
					}

					if (tmpChips[i][j].GetDrawX() < bboxX_)
					{
						bboxX_ = tmpChips[i][j].GetDrawX();
					}
					if (tmpChips[i][j].GetDrawY() < bboxY_)
					{
						bboxY_ = tmpChips[i][j].GetDrawY();
					}
					if (bboxW_ < tmpChips[i][j].GetDrawX()) {
						bboxW_ = tmpChips[i][j].GetDrawX();
					}
					if (bboxH_ < tmpChips[i][j].GetDrawY()) {
						bboxH_ = tmpChips[i][j].GetDrawY();
					}

				}
			}
			bboxW_ -= bboxX_;
			bboxH_ -= bboxY_;
			bboxW_ += SIZE_W;
			bboxH_ += SIZE_H;

			mapBBoxW_ -= mapBBoxX_;
			mapBBoxH_ -= mapBBoxY_;
			// Y moves up a further 14 + 29 = 43 after the height was taken, giving 29 + 43 = 72
			// above the top chip in all.
			mapBBoxY_ -= STEP_Y - 1 + SIZE_H;
			mapBBoxW_ += SIZE_W << 1;
			mapBBoxH_ += SIZE_H << 2;

			viewX_ = mapBBoxX_;
			viewY_ = mapBBoxY_;
			viewW_ = mapBBoxW_;
			viewH_ = mapBBoxH_;
		}

		/// <summary>
		/// The float coordinates are truncated toward zero before conversion.
		/// </summary>
		public static int[] GetCellLocation(float x, float y)
		{
			return GetCellLocation((int)x, (int)y);
		}

		/// <summary>
		/// Converts a draw-pixel point to cell indices, inverting GetIsometricX/Y. The s = 100 cell
		/// steps keep the dividends positive so integer division rounds down for points not far on
		/// the negative side. Example: (60, 60), the center of cell (2, 1): u = 60 + 120 - 30 +
		/// 3000 = 3150, v = 60 - 30 + 15 + 1500 = 1545, then (3150/30 - 100)/2 = 2 and (1545/15 -
		/// 100)/2 = 1.
		/// </summary>
		public static int[] GetCellLocation(int x, int y)
		{

			int s = 100;
			int u = ((x + y * STEP_X / STEP_Y - STEP_X) + STEP_X * s);
			int v = ((y - x * STEP_Y / STEP_X) + STEP_Y + STEP_Y * s);
			getCellLocation_tmp[0] = (u / STEP_X - s) / 2;
			getCellLocation_tmp[1] = (v / STEP_Y - s) / 2;
			return getCellLocation_tmp;
		}

		public RouteNode[][] GetRouteMapDFS(int xi, int yi)
		{
			return GetRouteMapDFS(xi, yi, int.MaxValue, null);
		}

		/// <summary>
		/// Expands layer by layer: each pass of the outer loop empties the current layer, so a cell
		/// k steps away gets cost_ k * 10 and fromX_/fromY_ pointing back one step. Moves follow
		/// neighborRouteCost_[0] in the AppData.DIRECT1 directions, and negative costs block.
		/// </summary>
		public RouteNode[][] GetRouteMapDFS(int xi, int yi, int max,
												  RouteNode[][] nodeMap)
		{
			MapChip[][] chipAry = mapchips_;
			int w = GetWidthNum();
			int h = GetHeightNum();
			// Without a caller-supplied nodeMap the shared routeMap_ is used, so a later
			// GetRouteMap call overwrites this result.
			if (nodeMap == null)
			{
				if (routeMap_ == null
						|| routeMap_.Length != h
						|| routeMap_[0].Length != w)
				{
					routeMap_ = JTool.MakeArray<RouteNode[][]>(new int[]{ h, w});
				}
				nodeMap = routeMap_;
			}
			// Nodes are created once per array; later calls only reset fromX_, cost_ and flag_.
			if (nodeMap[0][0] == null)
			{
				for (int i = 0; i < h; i++)
				{
					for (int j = 0; j < w; j++)
					{
						nodeMap[i][j] = new RouteNode(j, i);
					}
				}
			}

			for (int i = 0; i < h; i++)
			{
				for (int j = 0; j < w; j++)
				{
					nodeMap[i][j].fromX_ = -1;
					nodeMap[i][j].cost_ = int.MaxValue;
					nodeMap[i][j].flag_ = 0;
				}
			}
			nodeMap[yi][xi].cost_ = 0;
			// Flag bit 1 marks a cell as reached so it is queued only once.
			nodeMap[yi][xi].flag_ |= 1; // USED

			int cost = 1;

			routeQueueIndex_ = 0;
			routeQueue_[routeQueueIndex_] = nodeMap[yi][xi];
			routeQueueSize_ = 1;

			while (routeQueueSize_ > 0)
			{
				int size = routeQueueSize_;
				for (int i = 0; i < size; i++)
				{
					RouteNode n = routeQueue_[routeQueueIndex_];
					routeQueueIndex_ = (routeQueueIndex_ + 1)
							% routeQueue_.Length;
					routeQueueSize_--;

					for (int d = 0; d < AppData.DIRECT1.Length; d++)
					{
						if (chipAry[n.y_][n.x_] == null)
							continue;
						int cost3 = chipAry[n.y_][n.x_].neighborRouteCost_[0][d];
						if (cost3 < 0)
						{
							continue;
						}
						int tmpX = n.x_ + AppData.DIRECT1[d][0];
						int tmpY = n.y_ + AppData.DIRECT1[d][1];

						RouteNode next = nodeMap[tmpY][tmpX];
						if ((next.flag_ & 1) != 0)
							continue;

						if (cost3 != -1)
						{
							next.fromX_ = n.x_;
							next.fromY_ = n.y_;
							next.cost_ = cost * ONE_STEP_COST;
							next.flag_ |= 1; // USED
							routeQueue_[(routeQueueIndex_ + routeQueueSize_)
									% routeQueue_.Length] = next;
							routeQueueSize_++;
						}
						else
						{
							next.flag_ |= 1;
						}
					}
				}
				// cost counts layers; with a finite max the search stops once cost reaches max.
				// Example: max 3 assigns the layers at costs 10 and 20 and leaves farther cells at
				// int.MaxValue.
				cost++;
				if (cost >= max)
					break;
			}
			return nodeMap;
		}

		public RouteNode[][] GetRouteMap(int type, int xi, int yi)
		{
			return GetRouteMap(type, xi, yi, -1, -1, -1, false);
		}

		public RouteNode[][] GetRouteMap(int type, int xi, int yi,
												 int priorityDir)
		{
			return GetRouteMap(type, xi, yi, -1, -1, priorityDir, false);
		}

		public RouteNode[][] GetRouteMap(int type, int xi1, int yi1,
												 int xi2, int yi2)
		{
			return GetRouteMap(type, xi1, yi1, xi2, yi2, -1, false);
		}

		public RouteNode[][] GetRouteMap(int type, int xi1, int yi1,
												 int xi2, int yi2, bool force)
		{
			return GetRouteMap(type, xi1, yi1, xi2, yi2, -1, force);
		}

		public RouteNode[][] GetRouteMap(int type, int xi1, int yi1,
												 int xi2, int yi2, int priorityDir)
		{
			return GetRouteMap(type, xi1, yi1, xi2, yi2, priorityDir, false);
		}

		public RouteNode[][] GetRouteMap(int type, int xi1, int yi1,
												 int xi2, int yi2, int priorityDir, bool force)
		{
			return GetRouteMap(type, xi1, yi1, xi2, yi2, priorityDir, force,
					null);
		}

		/// <summary>
		/// Runs the search in mode type; with force and a goal, a failed search (goal[0] == -1) is
		/// retried in C3TYPE_FORCE. The goal cell reached goes to goal, or to the shared
		/// getRouteMap_tmp when goal is null, and c3Type_ returns to C3TYPE_DEFAULT even if the
		/// search throws.
		/// </summary>
		public RouteNode[][] GetRouteMap(int type, int xi1, int yi1,
												 int xi2, int yi2, int priorityDir, bool force, int[] goal)
		{
			if (goal == null)
			{
				goal = getRouteMap_tmp;
			}
			c3Type_ = type;
			try
			{
				RouteNode[][] tmpMP = _getRouteMap(xi1, yi1, xi2, yi2,
											  priorityDir, goal);
				if (force && xi2 != -1 && yi2 != -1 && goal[0] == -1) {
					c3Type_ = C3TYPE_FORCE;
					tmpMP = _getRouteMap(xi1, yi1, xi2, yi2,
								  priorityDir, goal);
				}
				return tmpMP;
			}
			finally
			{
				c3Type_ = C3TYPE_DEFAULT;
			}
		}

		/// <summary>
		/// Best-first search from (xi1, yi1) over the shared routeMap_, ordered by hcost_ (path
		/// cost plus a distance term when a goal is given). It ends when the best queued entry
		/// cannot beat the best goal arrival pcost; the chosen goal node gets flag 8, its position
		/// goes to goal (or -1, -1), and paths are read back through fromX_/fromY_.
		/// </summary>
		private RouteNode[][] _getRouteMap(int xi1, int yi1, int xi2, int yi2,
													int priorityDir, int[] goal)
		{
			MapChip[][] chipAry = mapchips_;
			int w = GetWidthNum();
			int h = GetHeightNum();
			if (routeMap_ == null
					|| routeMap_.Length != h
					|| routeMap_[0].Length != w)
			{
				routeMap_ = JTool.MakeArray<RouteNode[][]>(new int[]{ h, w});
			}
			if (routeMap_[0][0] == null)
			{
				for (int i = 0; i < h; i++)
				{
					for (int j = 0; j < w; j++)
					{
						routeMap_[i][j] = new RouteNode(j, i);
					}
				}
			}
			for (int i = 0; i < h; i++)
			{
				for (int j = 0; j < w; j++)
				{
					RouteNode r = routeMap_[i][j];
					r.fromX_ = -1;
					// Flags: 1 popped, 2 currently queued, 4 accepted goal cell, 8 chosen goal.
					r.hcost_ = r.cost_ = int.MaxValue;
					r.flag_ = 0;
				}
			}

			int min = int.MaxValue;

			int target_x = 0;
			int target_y = 0;
			int gw = 1;
			int gh = 1;

			// A goal makes a plus shape of goal cells in the 3x3 block starting at (AX - 1, AY -
			// 1): the center is always accepted, corners never, and each side cell only when the
			// chip one DIRECT1 step away in direction (dir + 2) % 4 has a non-negative cost for
			// dir.
			if(xi2 != -1) {
				MapChip goalChip = mapchips_[yi2][xi2];
				if (goalChip != null) {
					routeMap_[yi2][xi2].flag_ |= 4;
					gw = 3;
					gh = 3;
					target_x = goalChip.GetAX() - (gw - 2);
					target_y = goalChip.GetAY() - (gh - 2);
					for (int i = 0; i < gh; i++) {
						for (int j = 0; j < gw; j++) {
							if ((i == 0 || i == gh - 1) && (j == 0 || j == gw - 1)) {
								continue;
							}
							int goal_x = target_x + j;
							int goal_y = target_y + i;
							if (goal_y < 0 || routeMap_.Length <= goal_y || goal_x < 0
									|| routeMap_[goal_y].Length <= goal_x) {
								continue;
							}
							if (1 <= i && i <= gh - 2 && 1 <= j && j <= gw - 2) {
								routeMap_[goal_y][goal_x].flag_ |= 4;
							} else {
								// FORCE mode reads cost row 1; other modes read row 0.
								int uichiType = 0;
								if (c3Type_ == C3TYPE_FORCE) {
									uichiType = 1;
								}
								int dir = -1;
								if (j == 0) {
									dir = 3;
								} else if (j == gw - 1) {
									dir = 1;
								} else if (i == 0) {
									dir = 0;
								} else {
									dir = 2;
								}
								MapChip msc = chipAry[goal_y
										+ AppData.DIRECT1[(dir + 2) % 4][1]][goal_x
										+ AppData.DIRECT1[(dir + 2) % 4][0]];
								int cost = msc.neighborRouteCost_[uichiType][dir];
								if (cost < 0 || msc == null) {
									continue;
								}
								routeMap_[goal_y][goal_x].flag_ |= 4;
								// A side reachable under row 0 counts as cost 0; min keeps the
								// smallest side cost, becomes 0 when no side qualified, and is
								// subtracted from later goal penalties.
								if (msc.neighborRouteCost_[0][dir] >= 0) {
									cost = 0;
								}
								if (cost < min) {
									min = cost;
								}
							}
						}
					}
					if (min == int.MaxValue) {
						min = 0;
					}
				}
			}

			routeMap_[yi1][xi1].cost_ = 0;
			routeMap_[yi1][xi1].hcost_ = 0;

			routeQueueIndex_ = 0;
			routeQueue_[routeQueueIndex_] = routeMap_[yi1][xi1];
			routeQueueSize_ = 1;

			bool ok = false;
			int pcost = int.MaxValue;
			RouteNode parent = null;
			// When the start is already a goal cell it becomes the first best goal, with pcost
			// equal to its side penalty.
			if ((routeMap_[yi1][xi1].flag_ & 4) != 0) {
				RouteNode next = routeMap_[yi1][xi1];
				int addCost = 0;
				if (next.x_ == target_x || next.x_ == target_x + gw - 1
						|| next.y_ == target_y || next.y_ == target_y + gh - 1) {
					int dir = 0;
					if (next.x_ == target_x) {
						dir = 1;
					} else if (next.y_ == target_y) {
						dir = 2;
					} else if (next.x_ == target_x + gw - 1) {
						dir = 3;
					}

					int uichiType = 0;
					if (c3Type_ == C3TYPE_FORCE) {
						uichiType = 1;
					}
					MapChip msc = chipAry[next.y_
							+ AppData.DIRECT1[dir][1]][next.x_
							+ AppData.DIRECT1[dir][0]];
					if ((msc != null)
							&& (msc.neighborRouteCost_[0][(dir + 2) % 4] < 0)) {
						addCost = msc.neighborRouteCost_[uichiType][(dir + 2) % 4]
								- min;
					}
				}
				pcost = addCost + next.cost_;
				parent = next;
			}

			// Counts enqueued nodes; in guest mode the search gives up with goal (-1, -1) once
			// more than 70 have been queued.
			int kakutei_checksum = 0;

			while (routeQueueSize_ > 0) {
				RouteNode qn = routeQueue_[routeQueueIndex_];
				routeQueueIndex_ = (routeQueueIndex_ + 1) % routeQueue_.Length;
				routeQueueSize_--;
				qn.flag_ &= ~2; // ENQUEUED
				qn.flag_ |= 1; // USED

				// A popped node still at int.MaxValue cost cannot lead anywhere cheaper, so the
				// search ends.
				if (qn.cost_ == int.MaxValue) {
					break;
				}

				if ((qn.flag_ & 4) != 0) {
					ok = true;
				}
				// Once a goal cell has been popped, the search ends when no queued node is cheaper
				// than the best goal arrival.
				if (pcost <= qn.cost_ && ok)
					break;

				for (int d = 0; d < AppData.DIRECT3.Length; d++) {

					MapChip msc = chipAry[qn.y_][qn.x_];
					ChipModel msc_chipModel = msc.GetModel();
					if (msc == null) {
						continue;
					}
					// Row 0 blocks only default mode; row 1 blocks every mode. Default and guest
					// also block where angleSea_ is 0 or the chip is type 27; sea moves cost 0 but
					// stop where angleSea_ is 1; rail and road moves cost 0 but only from chips of
					// types 27/17 or 28/16; sky and force moves cost 0.
					int chip_type = msc.neighborRouteCost_[0][AppData.DIRECT3_DIR[d]];
					if (chip_type < 0 && c3Type_ == C3TYPE_DEFAULT) {
						continue;
					}
					int cost = msc.neighborRouteCost_[1][AppData.DIRECT3_DIR[d]];
					if (cost < 0) {
						continue;
					}
					if (c3Type_ == C3TYPE_DEFAULT
							&& (msc.angleSea_[AppData.DIRECT3_DIR[d]] == 0
							|| msc_chipModel.CheckType(27))) {
						continue;
					} else if (c3Type_ == C3TYPE_SEA) {
						if (msc.angleSea_[AppData.DIRECT3_DIR[d]] == 1) {
							continue;
						}
						cost = 0;
					} else if (c3Type_ == C3TYPE_RAIL) {
						if (msc_chipModel.CheckType(27)
								|| msc_chipModel
										.CheckType(17)) {
							cost = 0;
						} else {
							continue;
						}
					} else if (c3Type_ == C3TYPE_ROAD) {
						if (msc_chipModel.CheckType(28)
								|| msc_chipModel
										.CheckType(16)) {
							cost = 0;
						} else {
							continue;
						}
					} else if (c3Type_ == C3TYPE_SKY) {
						cost = 0;
					} else if (c3Type_ == C3TYPE_GUEST) {
						if (msc.angleSea_[AppData.DIRECT3_DIR[d]] == 0
								|| msc_chipModel.CheckType(27)) {
							continue;
						}
						if (70 < kakutei_checksum) {

							goal[0] = goal[1] = -1;
							return routeMap_;
						}
					} else if (c3Type_ == C3TYPE_FORCE) {
						cost = 0;
					}

					int nx = qn.x_ + AppData.DIRECT3[d][0];
					int ny = qn.y_ + AppData.DIRECT3[d][1];
					// A change of direction from the previous step adds 1; from the start, any
					// direction other than priorityDir (when set) adds 1.
					if (qn.fromX_ != -1) {
						if (nx - qn.x_ != qn.x_ - qn.fromX_
								|| ny - qn.y_ != qn.y_ - qn.fromY_) {
							cost++;
						}
					} else {
						if (priorityDir != -1
								&& (AppData.DIRECT3_DIR[d] != priorityDir)) {
							cost++;
						}
					}
					int hcost = qn.cost_ + cost;
					// Distance term: Manhattan cell distance to the goal times 30; a neighbor at
					// (5, 5) with goal (8, 9) adds (3 + 4) * 30 = 210.
					if (xi2 != -1) {
						int tmpCost = nx - xi2;
						if (tmpCost < 0)
							tmpCost = -tmpCost;
						int tmpCost2 = ny - yi2;
						if (tmpCost2 < 0)
							tmpCost2 = -tmpCost2;

						tmpCost = (tmpCost + tmpCost2)
								* ONE_STEP_COST * 3;

						hcost += tmpCost;

					}
					RouteNode autoTile = routeMap_[ny][nx];
					// A neighbor is updated when the new hcost_ is not worse; an equal value also
					// replaces its parent.
					if (hcost > autoTile.hcost_)
						continue;
					autoTile.fromX_ = qn.x_;
					autoTile.fromY_ = qn.y_;
					autoTile.cost_ = qn.cost_ + cost;
					autoTile.hcost_ = hcost;

					// Arrivals on goal cells update pcost and parent when cheaper, with a side
					// penalty added for cells on the 3x3 border.
					if ((autoTile.flag_ & 4) != 0) {
						int addCost = 0;
						if (autoTile.x_ == target_x
								|| autoTile.x_ == target_x + gw - 1
								|| autoTile.y_ == target_y
								|| autoTile.y_ == target_y + gh - 1) {
							int dir = 0;
							if (autoTile.x_ == target_x) {
								dir = 1;
							} else if (autoTile.y_ == target_y) {
								dir = 2;
							} else if (autoTile.x_ == target_x + gw - 1) {
								dir = 3;
							}

							int uichiType = 0;
							if (c3Type_ == C3TYPE_FORCE) {
								uichiType = 1;
							}
							MapChip msc2 = chipAry[autoTile.y_
									+ AppData.DIRECT1[dir][1]][autoTile.x_
									+ AppData.DIRECT1[dir][0]];
							if ((msc2 != null)
									&& (msc2.neighborRouteCost_[0][(dir + 2) % 4] < 0)) {
								addCost = msc2.neighborRouteCost_[uichiType][(dir + 2) % 4]
										- min;
							}
						}
						addCost += autoTile.cost_;
						if (addCost < pcost) {
							pcost = addCost;
							parent = autoTile;
						}
					}

					// A new entry is inserted by shifting queued nodes with larger hcost_ one slot
					// toward the tail, keeping the ring sorted with the newcomer after equal
					// values.
					if ((autoTile.flag_ & 2) == 0) {
						int size = routeQueueSize_ - 1;
						for (; 0 <= size; size--) {
							RouteNode a = routeQueue_[(routeQueueIndex_ + size)
									% routeQueue_.Length];
							if (autoTile.hcost_ >= a.hcost_) {
								break;
							}
							routeQueue_[(routeQueueIndex_ + size + 1)
									% routeQueue_.Length] = a;
						}
						routeQueue_[(routeQueueIndex_ + size + 1)
								% routeQueue_.Length] = autoTile;
						routeQueueSize_++;
						kakutei_checksum++;
						autoTile.flag_ |= 2; // ENQUEUED
					}
					else {
						int idx = 0;
						for (; idx < routeQueueSize_; idx++) {
							RouteNode a = routeQueue_[(routeQueueIndex_ + idx)
									% routeQueue_.Length];
							if (autoTile.hcost_ <= a.hcost_) {
								break;
							}
						}
						int idx2 = idx;
						for (; idx2 < routeQueueSize_; idx2++) {
							RouteNode a = routeQueue_[(routeQueueIndex_ + idx2)
									% routeQueue_.Length];
							if (autoTile == a) {
								break;
							}
						}
						for (int i = idx2 - 1; idx <= i; i--) {
							routeQueue_[(routeQueueIndex_ + i + 1)
									% routeQueue_.Length] = routeQueue_[(routeQueueIndex_ + i)
									% routeQueue_.Length];
						}
						routeQueue_[(routeQueueIndex_ + idx)
								% routeQueue_.Length] = autoTile;
					}
				}
			}
			goal[0] = goal[1] = -1;
			if (parent != null) {
				parent.flag_ |= 8;
				goal[0] = parent.x_;
				goal[1] = parent.y_;
			}

			return routeMap_;

		}

		public bool CheckRange(int xi, int yi)
		{
			return (0 <= yi && yi < GetHeightNum()) && (0 <= xi && xi < GetWidthNum());
		}

		/// <summary>
		/// Cell to draw pixels: each x step moves (+30, +15) and each y step (-30, +15), so cell
		/// (2, 1) maps to (30, 45).
		/// </summary>
		public static int GetIsometricX(int xi, int yi)
		{
			return (xi * STEP_X - yi * STEP_X);
		}

		public static int GetIsometricY(int xi, int yi)
		{
			return (yi * STEP_Y + xi * STEP_Y);
		}

		public int[] GetIsometric(int xi, int yi)
		{
			getIsometricView_tmp[0] = GetIsometricX(xi, yi);
			getIsometricView_tmp[1] = GetIsometricY(xi, yi);
			return getIsometricView_tmp;
		}

		/// <summary>
		/// Adds half a chip to reach the cell center, plus a sub-cell offset of (ofsx - ofsy) * 2
		/// horizontally and (ofsx + ofsy) vertically; cell (2, 1) with no offset gives (60, 60).
		/// Returns a shared static array.
		/// </summary>
		public static int[] GetCellCenter(int xi, int yi, int ofsx, int ofsy)
		{
			getCellCenter_tmp[0] = GetIsometricX(xi, yi) + STEP_X
					+ (ofsx - ofsy) * 2;
			getCellCenter_tmp[1] = GetIsometricY(xi, yi) + STEP_Y
					+ (ofsx + ofsy);
			return getCellCenter_tmp;
		}

		public static int[] GetCellCenter(int xi, int yi)
		{
			return GetCellCenter(xi, yi, 0, 0);
		}

		private static int[][] crossPoint2Tmp_ = JTool
				.MakeArray<int[][]>(new int[]{ 2, 2 });

		/// <summary>
		/// Treats the two points as opposite corners of a rectangle in top view and returns the
		/// other two corners in draw pixels: [0] takes x from the second point and y from the
		/// first, [1] the reverse. The result is a shared static array.
		/// </summary>
		public static int[][] GetCrossPoint(int x1, int y1, int x2, int y2)
		{
			int x1Isometric = TransormTopViewX(x1, y1);
			int y1Isometric = TransormTopViewY(x1, y1);
			int x2Isometric = TransormTopViewX(x2, y2);
			int y2Isometric = TransormTopViewY(x2, y2);
			crossPoint2Tmp_[0][0] = TransormIsometricViewX(x2Isometric, y1Isometric);
			crossPoint2Tmp_[0][1] = TransormIsometricViewY(x2Isometric, y1Isometric);
			crossPoint2Tmp_[1][0] = TransormIsometricViewX(x1Isometric, y2Isometric);
			crossPoint2Tmp_[1][1] = TransormIsometricViewY(x1Isometric, y2Isometric);
			return crossPoint2Tmp_;
		}

		/// <summary>
		/// Draw pixels to top view: x' = isoX + 2 * isoY and y' = isoY - isoX / 2, so (30, 45)
		/// gives (120, 30).
		/// </summary>
		public static int TransormTopViewX(int isoX, int isoY)
		{
			return (isoX + (isoY << 1));
		}

		public static int TransormTopViewY(int isoX, int isoY)
		{
			return (isoY - isoX / 2);
		}

		/// <summary>
		/// Inverse of the top-view transform up to integer rounding: (120, 30) gives back (120/2 -
		/// 30, (30 + 60)/2) = (30, 45).
		/// </summary>
		public static int TransormIsometricViewX(int topX, int topY)
		{
			return (topX / 2 - topY);
		}

		public static int TransormIsometricViewY(int topX, int topY)
		{
			return (topY + topX / 2) / 2;
		}

		/// <summary>
		/// Finds the cell containing the point and compares the point with that cell's center in
		/// top view; the larger axis gives direction 1 or 3 (x positive or negative) or 2 or 0 (y
		/// positive or negative). Equal magnitudes, the exact center included, give -1.
		/// </summary>
		public static int GetPreferenceDirection(int x, int y)
		{
			int[] i = GetCellLocation(x, y);
			int xi = i[0];
			int yi = i[1];
			int preferenceDirection = -1;
			// xi and yi were read out before this call, and GetCellCenter fills a different
			// scratch array.
			i = GetCellCenter(xi, yi);
			int x2 = TransormTopViewX(x, y) -
			TransormTopViewX(i[0],i[1]);
			int y2 = TransormTopViewY(x, y) -
			TransormTopViewY(i[0],i[1]);
			int absx2 = JMath.Abs(x2);
			int absy2 = JMath.Abs(y2);
			if (absx2 > absy2) {
				if (x2 > 0) {
					preferenceDirection = 1;
				} else {
					preferenceDirection = 3;
				}
			} else if (absx2 < absy2) {
				if (y2 > 0) {
					preferenceDirection = 2;
				} else {
					preferenceDirection = 0;
				}
			}
			return preferenceDirection;
		}

		/// <summary>
		/// Collects type-20 or type-34 chips along the four grid edges (left column, right column,
		/// top row, bottom row), then drops chips in hidden areas; a corner chip can appear twice.
		/// </summary>
		public Vector GetCircleSea()
		{
			Vector circleSea = new Vector();
			for (int i = 0; i < mapchips_.Length; i++)
			{
				ChipModel cm = mapchips_[i][0].GetModel();
				if (cm.CheckType(20) || cm.CheckType(34))
				{
					circleSea.AddElement(mapchips_[i][0]);
				}
			}
			for (int i = 0; i < mapchips_.Length; i++)
			{
				ChipModel cm = mapchips_[i][mapchips_[0].Length - 1].GetModel();
				if (cm.CheckType(20) || cm.CheckType(34))
				{
					circleSea.AddElement(mapchips_[i][mapchips_[0].Length - 1]);
				}
			}
			for (int i = 0; i < mapchips_[0].Length; i++)
			{
				ChipModel cm = mapchips_[0][i].GetModel();
				if (cm.CheckType(20) || cm.CheckType(34))
				{
					circleSea.AddElement(mapchips_[0][i]);
				}
			}
			for (int i = 0; i < mapchips_[0].Length; i++)
			{
				ChipModel cm = mapchips_[mapchips_.Length - 1][i].GetModel();
				if (cm.CheckType(20) || cm.CheckType(34))
				{
					circleSea.AddElement(mapchips_[mapchips_.Length - 1][i]);
				}
			}

			// Removal runs backward so the indices still to visit stay valid.
			for (int i = circleSea.Size() - 1; 0 <= i; i--)
			{
				MapChip mc = (MapChip)circleSea.ElementAt(i);
				Area area = mc.GetArea();
				if (area != null && area.IsHide())
				{
					circleSea.RemoveElementAt(i);
				}
			}
			return circleSea;
		}

		/// <summary>
		/// Nearest chip in ports_[type] to a draw point, by squared cell distance; null when that
		/// list is empty. type must be 0..4.
		/// </summary>
		public MapChip GetNearPort(int type, int x, int y)
		{
			Vector v = ports_[type];

			int min = int.MaxValue;
			int[] cell = GetCellLocation(x, y);
			MapChip ret = null;
			for (int j = 0; j < v.Size(); j++)
			{
				MapChip m = (MapChip)v.ElementAt(j);
				int px = m.GetAX() - cell[0];
				int py = m.GetAY() - cell[1];
				int d = px * px + py * py;
				if (d < min)
				{
					min = d;
					ret = m;
				}
			}

			return ret;
		}

		public MapChip GetNearCircleSea(int x, int y)
		{
			Vector vec = GetCircleSea();
			int min = int.MaxValue;
			int[] cell = GetCellLocation(x, y);
			MapChip ret = null;
			for (int j = 0; j < vec.Size(); j++)
			{
				MapChip m = (MapChip)vec.ElementAt(j);
				int px = m.GetAX() - cell[0];
				int py = m.GetAY() - cell[1];
				int d = px * px + py * py;
				if (d < min)
				{
					min = d;
					ret = m;
				}
			}
			return ret;
		}

		/// <summary>
		/// Picks the border chip of area best suited for approach from the point (x, y). Border
		/// chips have at least one in-grid side neighbor outside the area; each is scored over
		/// those outside neighbors, the lowest score wins and earlier chips win ties.
		/// </summary>
		public MapChip GetNearAreaChip(Area area, int x, int y)
		{

			int[] look = GetCellLocation(x, y);
			Vector tmp = new Vector();
			for (int i = 0; i < mapchips_.Length; i++)
			{
				for (int j = 0; j < mapchips_[i].Length; j++)
				{
					MapChip mc = mapchips_[i][j];
					if (mc.areaID_ != area.id_)
					{
						continue;
					}
					tmp.AddElement(mc);
				}
			}
			for (int i = tmp.Size() - 1; 0 <= i; i--)
			{
				MapChip mc = (MapChip)tmp.ElementAt(i);
				bool remove = true;
				for (int j = 0; j < AppData.DIRECT1.Length; j++)
				{
					int px = mc.GetAX() + AppData.DIRECT1[j][0];
					int py = mc.GetAY() + AppData.DIRECT1[j][1];
					if (0 <= py && py < mapchips_.Length && 0 <= px
							&& px < mapchips_[py].Length
							&& mapchips_[py][px].areaID_ != mc.areaID_)
					{
						remove = false;
						break;
					}
				}
				if (remove)
				{
					tmp.RemoveElementAt(i);
				}
			}

			int[] point = new int[tmp.Size()];
			for (int i = 0; i < point.Length; i++)
			{
				MapChip mc = (MapChip)tmp.ElementAt(i);
				for (int j = 0; j < AppData.DIRECT1.Length; j++)
				{
					int tx = mc.GetAX() + AppData.DIRECT1[j][0];
					int ty = mc.GetAY() + AppData.DIRECT1[j][1];
					if (0 <= ty && ty < mapchips_.Length && 0 <= tx
							&& tx < mapchips_[ty].Length)
					{
						MapChip aryMapChip = mapchips_[ty][tx];
						ChipModel cm = mapchips_[ty][tx].GetModel();
						Area ar = aryMapChip.GetArea();
						if (aryMapChip.areaID_ == mc.areaID_)
						{
							continue;
						}
						// Per outside neighbor: 10000 if hidden, 1000 for sea, 1000 for beach, 100
						// for a height gap of 2 or more, plus its Manhattan cell distance to the
						// point's cell. One sea neighbor 3 cells away and one plain neighbor 2
						// away score 1003 + 2 = 1005.
						if (ar != null && ar.IsHide())
						{
							point[i] += 10000;
						}
						bool sea = cm.CheckType(20) || cm.CheckType(34);
						bool sand = aryMapChip.IsBeach();
						if (sea)
						{
							point[i] += 1000;
						}
						if (sand)
						{
							point[i] += 1000;
						}
						if (2 <= JMath.Abs(mc.GetHeight() - aryMapChip.GetHeight()))
						{
							point[i] += 100;
						}
						
						int dx = JMath.Abs(tx - look[0]);
						int dy = JMath.Abs(ty - look[1]);

						point[i] += dx + dy;
					}

				}
			}
			int min = int.MaxValue;
			int ret = 0;
			for (int i = 0; i < point.Length; i++)
			{
				if (point[i] < min)
				{
					min = point[i];
					ret = i;
				}
			}
			return (MapChip)tmp.ElementAt(ret);
		}

		/// <summary>
		/// noLimit searches every chip with areaParent_ 0; otherwise chips in search-ended hidden
		/// areas are left out.
		/// </summary>
		public MapChip GetAreaParent(Area area, bool noLimit)
		{
			if (area == null)
			{
				return null;
			}
			Vector aryChip = noLimit ? noLimitAreaParent_ : areaParent_;
			for (int i = 0; i < aryChip.Size(); i++)
			{
				MapChip mc = (MapChip)aryChip.ElementAt(i);
				if (mc.areaID_ == area.id_)
				{
					return mc;
				}
			}
			return null;
		}

		/// <summary>
		/// Recomputes each building's param_ from nearby buildings. Each param_ that exists is
		/// replaced by a zeroed array sized to the model; buildings whose model has circleEffect_ 1
		/// receive nothing, and the others sum contributions from finished buildings with nonzero
		/// circleEffect_ in the 9x9 block around them. With effect set, it returns one {change,
		/// chip} pair per receiving chip; otherwise null.
		/// </summary>
		public Vector ColParam(bool effect)
		{
			Vector houseChips = new Vector();
			Vector effects = new Vector();

			for (int i = 0; i < mapchips_.Length; i++)
			{
				for (int j = 0; j < mapchips_[i].Length; j++)
				{
					if(mapchips_[i][j].building_ == null)
						continue;
					
					MapChip mapChip = mapchips_[i][j];
					ChipModel model = mapChip.GetModel();
					
					Building building = mapChip.building_;
					
					int [] ary = null;
					// The old values are copied before the reset so the change can be computed at
					// the end.
					if (effect && building.param_ != null) {
						ary = new int [ building.param_.Length];
						for (int k = 0; k < ary.Length; k++) {
							ary[k] = building.param_[k];
						}
					}
					
					if(building.param_ != null)
						building.param_ = new short [model.param_.Length];
					
					if(model.circleEffect_ == 1)
						continue;
					if (effect) {
						effects.AddElement(new object[] { ary, mapChip});
					}
					houseChips.AddElement(mapChip);
				}
			}

			int range = 4;

			for (int m = 0; m < houseChips.Size(); m++) {
				MapChip mc = (MapChip) houseChips.ElementAt(m);

				if (mc.building_ == null) {
					continue;
				}
				int mx = mc.GetAX();
				int my = mc.GetAY();

				for (int k = my - range; k < my + range + 1; k++) {
					for (int i = mx - range; i < mx + range + 1; i++) {
						// Distance is Manhattan, so the far cells of the block (up to 8 away) get
						// no share.
						int dsit = JMath.Abs(i - mx) + JMath.Abs(k - my);
						if (i == mx && k == my) {
							continue;
						}
						if (k < 0 || mapchips_.Length <= k || i < 0
								|| mapchips_[k].Length <= i) {
							continue;
						}
						MapChip mc2 = mapchips_[k][i];
						ChipModel model = mc2.GetModel();
						Building building = mc2.building_;
						if (building == null) {
							continue;
						}

						if (model.circleEffect_ == 0 || building.IsBuild()) {
							continue;
						}

						// Falloff halves once per step past the first and drops to 0 below 25:
						// distance 1 gives 100%, 2 gives 50%, 3 gives 25%, 4 or more 0. A model
						// value of 40 at distance 2 adds 20.
						int percent = 100;
						for (int step = 0; step < dsit - 1; step++) {
							percent /= 2;
							if (percent < 25) {
								percent = 0;
								break;
							}
						}

						for (int e = 0; e < model.param_.Length; e++) {
							mc.building_.param_[e] += (short) (model.param_[e]
									* percent / 100);
							// Negative model values subtract, but the total is floored at 0 after
							// each addition.
							if (mc.building_.param_[e] < 0) {
								mc.building_.param_[e] = 0;
							}
						}
					}
				}
			}
			if(!effect)
				return null;
			
			// effects and houseChips were filled in the same iteration, so index m matches in
			// both.
			for (int m = 0; m < houseChips.Size(); m++) {
				MapChip mc = (MapChip) houseChips.ElementAt(m);
				object[] obj = (object[]) effects.ElementAt(m);
				int[] chipParam = (int[]) obj[0];
				for (int e = 0; e < chipParam.Length; e++) {
					chipParam[e] = mc.building_.param_[e] - chipParam[e];
				}
			}

			return effects;
		}

		public void RebuildCheck(MapChip target)
		{
			RebuildCheck(target, true);
		}

		/// <summary>
		/// Re-evaluates rebuild state for target alone or, with circle, for every building chip in
		/// the 9x9 block around it after running DownGradeCheck on each. Each chip's rebuild_,
		/// rebuildOk_ and rebuildWait_ are saved, RebuildCheckOne recomputes them, and the second
		/// loop decides what to keep.
		/// </summary>
		public void RebuildCheck(MapChip target, bool circle)
		{
			if (target == null || target.building_ == null)
			{
				return;
			}

			int j = 4;
			int mx = target.GetAX();
			int my = target.GetAY();
			Vector tmpChips = new Vector();
			if (circle) {
				for (int i = my - j; i < my + j + 1; i++) {
					for (int k = mx - j; k < mx + j + 1; k++) {
						if (i < 0 || mapchips_.Length <= i || k < 0
								|| mapchips_[i].Length <= k) {
							continue;
						}
						MapChip mc = mapchips_[i][k];
						if (mc == null || mc.building_ == null) {
							continue;
						}
						tmpChips.AddElement(mc);
					}
				}
			} else {
				tmpChips.AddElement(target);
			}
			if (circle) {
				for (int i = 0; i < tmpChips.Size(); i++) {
					MapChip mc = (MapChip) tmpChips.ElementAt(i);
					DownGradeCheck(mc);
				}
			}
			byte[][] flags = new byte[tmpChips.Size()][];
			for (int i = 0; i < flags.Length; i++) {
				MapChip mc = (MapChip) tmpChips.ElementAt(i);
				flags[i] = new byte[] { (byte) mc.building_.rebuild_,
						(byte) mc.building_.rebuildOk_,
						(byte) mc.building_.rebuildWait_ };
				RebuildCheckOne(mc);
				// A single-chip check that finds a rule starts the countdown at 5 instead of 127.
				if (!circle && mc.building_.rebuild_ == 0) {
					mc.building_.rebuildWait_ = (sbyte) 5;
				}
			}
			for (int i = 0; i < flags.Length; i++) {
				MapChip mc = (MapChip) tmpChips.ElementAt(i);
				// Chips under construction are set to the no-rebuild state. A chip that was
				// already waiting (saved rebuild_ 0) and still matches gets its saved values back
				// so its countdown is not restarted, with rebuildOk_ cleared in circle mode; newly
				// matching chips keep the fresh countdown.
				if (mc.building_.rebuild_ == 0 && mc.building_.IsBuild()) {
					mc.building_.rebuild_ = (sbyte) 1;
					mc.building_.rebuildOk_ = (sbyte) 1;
					mc.building_.rebuildWait_ = (sbyte) 0;
				} else if (mc.building_.rebuild_ == 0 && flags[i][0] == 0) {
					mc.building_.rebuild_ = (sbyte) flags[i][0];
					mc.building_.rebuildOk_ = (sbyte) flags[i][1];
					mc.building_.rebuildWait_ = (sbyte) flags[i][2];
					if (circle && mc.building_.rebuildOk_ == 1) {
						mc.building_.rebuildOk_ = (sbyte) 0;
					}
				}
			}
		}

		/// <summary>
		/// Marks the chip as not rebuildable, then asks each rebuild rule; if any accepts the
		/// chip's current model, rebuild_ becomes 0 and rebuildWait_ 127, which Updata counts down.
		/// Every matching rule has find_ reset.
		/// </summary>
		private void RebuildCheckOne(MapChip chip)
		{
			chip.building_.rebuild_ = (sbyte) 1;
			chip.building_.rebuildOk_ = (sbyte) 1;
			chip.building_.rebuildWait_ = (sbyte) 0;
			bool find = false;
			for (int i = 0; i < apdat_.rebuildList_.Length; i++) {
				if (apdat_.rebuildList_[i].CheckRebuild(chip.building_
						.GetHouseHuman(), this, chip, true, chip.GetModelID())) {
					find = true;
					apdat_.rebuildList_[i].find_ = 0;
				}
			}
			if (find) {
				chip.building_.rebuild_ = (sbyte) 0;
				chip.building_.rebuildWait_ = (sbyte) 127;
			}
		}

		/// <summary>
		/// Walks the build history from newest to oldest and stops at the first earlier model that
		/// can still be rebuilt into the current one. Otherwise it rebuilds the chip as that
		/// earlier model, keeps its house human, recomputes parameters, starts event 126, drops
		/// that history entry and moves to the next older one.
		/// </summary>
		private void DownGradeCheck(MapChip chip)
		{
			if (chip.building_ == null) {
				return;
			}
			if (chip.building_.buildHistory_ == null) {
				return;
			}
			if (chip.building_.buildHistory_.Size() <= 0) {
				return;
			}

			Human human = chip.building_.GetHouseHuman();

			for (int i = chip.building_.buildHistory_.Size() - 1; 0 <= i; i--) {
				int tmpID = ((short[]) chip.building_.buildHistory_
						.ElementAt(i))[0];
				if (CheckReBuild(chip, tmpID, chip.building_.GetModel().id_)) {
					return;
				}

				// The history is copied before Build and put back afterwards, so its entries
				// survive the call.
				Vector tmps = new Vector();
				for (int j = 0; j < chip.building_.buildHistory_.Size(); j++) {
					int a = ((short[]) chip.building_.buildHistory_.ElementAt(j))[0];
					tmps.AddElement(new short[] { (short) a });
				}

				chip.Build(tmpID);

				chip.building_.buildHistory_ = tmps;
				chip.building_.build_ = (sbyte) 1;

				// Recomputes every building's parameters on the whole map after each step down.
				ColParam(false);
				chip.building_.humanHouseID_ = human == null ? -1 : human.id_;
				chip.building_.downGradeFrame_ = (sbyte) 20;

				apdat_.eventList_[126].ExeEvent();

				chip.building_.buildHistory_.RemoveElementAt(i);
			}
		}

		/// <summary>
		/// True when some rebuild rule accepts srcModelID for this chip and leads to dstModelID.
		/// </summary>
		private bool CheckReBuild(MapChip chip, int srcModelID, int dstModelID)
		{
			for (int i = 0; i < apdat_.rebuildList_.Length; i++) {
				if (apdat_.rebuildList_[i].CheckRebuild(chip.building_
						.GetHouseHuman(), this, chip, true, srcModelID)
						&& apdat_.rebuildList_[i].dstChip_ == dstModelID) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Puts curX_/curY_ at the center of the first chip in ports_[1], or at 0, 0 when there is
		/// none.
		/// </summary>
		public void SetWharfCurPos()
		{
			Vector v = ports_[1];
			if (v.Size() <= 0) {
				curX_ = 0;
				curY_ = 0;
				return;
			}
			int j = 0;
			MapChip mc = (MapChip) v.ElementAt(j);
			curX_ = mc.GetDrawX() + STEP_X;
			curY_ = mc.GetDrawY() + STEP_Y;
		}

		/// <summary>
		/// Collects chips with a building outside hidden or search-ended areas.
		/// </summary>
		public Vector GetOpenChips()
		{
			Vector v = new Vector();
			for (int i = 0; i < mapchips_.Length; i++) {
				for (int j = 0; j < mapchips_[i].Length; j++) {
					MapChip mc = mapchips_[i][j];
					ChipModel cm = mc.GetModel();
					Area area = mc.GetArea();
					if (area != null
							&& (area.IsHide() || area.searchEnd_ == 1)) {
						continue;
					}
					if (mc.building_ == null) {
						continue;
					}
					v.AddElement(mc);
				}
			}
			return v;
		}
		
		/// <summary>
		/// Drops the chip lists and chip references, then asks AppData to collect; the grid rows
		/// stay allocated but hold nulls, so the map cannot be drawn or searched afterwards.
		/// </summary>
		public void Dispose ()
		{
			ports_ = null;
			housePos_ = null;
			buildPos_ = null;
			tourPos_ = null;
			areaParent_ = null;
			enemyHousePos_ = null;
			woodStockPos_ = null;
			foodStockPos_ = null;
			reseachHousePos_ = null;
			noLimitAreaParent_ = null;
			for (int i = 0; i < mapchips_.Length; i++) {
				for (int j = 0; j < mapchips_[i].Length; j++) {
					mapchips_[i][j] = null;
				}
			}	
			AppData.Gc();
		}
	}
}
