using System;
using data;
using main;
using java.io;
using java.lang;
using kairo.unity.ui;
using kairo.unity.util;

namespace game
{
	/// <summary>
	/// One cell of an island Map: the ground model from the map data, an optional Building placed
	/// on it, its height, its area and the route costs to its four neighbours.
	///
	/// Map row format (one line per cell after the "h,w" header of the map file, read by UnPack):
	///   model,height,area,parent
	/// - model:  ChipModel id (index into AppData.chipModel_) of the cell as the map starts.
	/// - height: height step 0..5 (ChipModel.heightList); sea and beach are 0, flat land 1.
	/// - area:   Area id (index into AppData.areaList_) of the unexplored area the cell belongs
	///           to, or -1 for none.
	/// - parent: 0 on the one cell that stands for its area (the area's label cell), 1 otherwise.
	/// Example "12,1,-1,1" is model 12 at height 1 outside any area. Empty tokens read as 0.
	/// On the home map (createBuild) a cell whose model is a placed object, that is removable
	/// (BUILD_INFO_REMOVE) or not natural terrain (types 0, 18, 19, 20, 21, 34), also gets a
	/// finished Building of that model.
	/// </summary>
	public class MapChip
	{
		private static AppData apdat_ = null;

		/// <summary>The map that holds this cell; null for a detached preview cell.</summary>
		private Map map_;

		private int ax_ = -1;

		private int ay_ = -1;

		/// <summary>Model of the ground under any building.</summary>
		private int groundModelID_;

		public sbyte height_;

		/// <summary>Area id, -1 for none.</summary>
		public int areaID_ = -1;

		/// <summary>0 when this cell is its area's parent cell.</summary>
		public int areaParent_ = 1;

		/// <summary>0 hides the cell from drawing (used while an area opens).</summary>
		public int hide_ = 1;

		/// <summary>Animation frame of the ground.</summary>
		public int frame_;

		/// <summary>Ground frame fixed by the map pass (beach edges); restored on demolition.</summary>
		private int initFrame_;

		public Building building_;

		/// <summary>
		/// [0] walking cost to each DIRECT1 neighbour (-1 blocked), [1] cost when forced (-1 only
		/// when there is no reachable cell).
		/// </summary>
		public int[][] neighborRouteCost_ = new int[][] { new int[] { -1, -1, -1, -1 }, new int[] { -1, -1, -1, -1 } };

		/// <summary>Per DIRECT1 direction: 0 when the neighbour is open sea, 1 otherwise.</summary>
		public int[] angleSea_ = new int[4];

		/// <summary>Extra forced cost per height step of a blocked move.</summary>
		private const int CLIMB_COST = 10;

		/// <summary>Extra forced cost of stepping into water.</summary>
		private const int WATER_COST = 50;

		public MapChip()
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
		}

		public MapChip(Map map, int ax, int ay)
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
			map_ = map;
			ax_ = ax;
			ay_ = ay;
		}

		/// <summary>
		/// Sets the cell to one model. With createBuild a placed-object model also gets a Building
		/// whose build_ is build (1 finished, 0 under construction).
		/// </summary>
		public void _initParam(bool createBuild, int modelID, int build)
		{
			groundModelID_ = modelID;
			frame_ = 0;
			initFrame_ = 0;
			building_ = null;
			ChipModel model = apdat_.chipModel_[modelID];
			// A detached preview cell always shows the model as a building.
			if (createBuild && (map_ == null || IsObjectModel(model)))
			{
				building_ = new Building(this, model, (sbyte)build);
			}
		}

		/// <summary>Reads one map row; see the class comment for its format.</summary>
		public void UnPack(string s, bool createBuild)
		{
			ext.util.StringArrayStream dat = new ext.util.StringArrayStream(s);
			int model = dat.GetInt();
			height_ = (sbyte)dat.GetInt();
			areaID_ = dat.GetInt();
			areaParent_ = dat.GetInt();
			hide_ = 1;
			_initParam(createBuild, model, 1);
		}

		/// <summary>
		/// A placed object (house, tree, road...) rather than ground: removable, or of a type that
		/// is not natural terrain.
		/// </summary>
		private static bool IsObjectModel(ChipModel model)
		{
			if (model.removeChip_ == 0)
			{
				return false;
			}
			if (model.CheckBuildInfo(ChipModel.BUILD_INFO_REMOVE))
			{
				return true;
			}
			int type = model.GetOriginalType();
			return !(type == ChipModel.TYPE_NATURE || type == ChipModel.TYPE_HEIGHT || type == ChipModel.TYPE_BEACH
				|| type == ChipModel.TYPE_SEA || type == ChipModel.TYPE_RIVER || type == ChipModel.TYPE_PERFECT_BLUE);
		}

		private ChipModel GetGroundModel()
		{
			return apdat_.chipModel_[groundModelID_];
		}

		/// <summary>Sea, beach or river ground, which demolition leaves in place.</summary>
		private bool IsWaterGround()
		{
			ChipModel g = GetGroundModel();
			return g.CheckOriginalType(ChipModel.TYPE_SEA) || g.CheckOriginalType(ChipModel.TYPE_PERFECT_BLUE)
				|| g.CheckOriginalType(ChipModel.TYPE_BEACH) || g.CheckOriginalType(ChipModel.TYPE_RIVER);
		}

		public int GetAX()
		{
			return ax_;
		}

		public int GetAY()
		{
			return ay_;
		}

		public int GetDrawX()
		{
			return Map.GetIsometricX(ax_, ay_);
		}

		public int GetDrawY()
		{
			return Map.GetIsometricY(ax_, ay_);
		}

		/// <summary>Screen y of the cell's top face, raised by its height.</summary>
		public int GetDrawHeightY()
		{
			return GetDrawY() - ChipModel.heightList[GetHeight()];
		}

		/// <summary>The building's height when one stands here, otherwise the ground's.</summary>
		public int GetHeight()
		{
			if (building_ != null)
			{
				return building_.height_;
			}
			return height_;
		}

		public int GetModelID()
		{
			if (building_ != null)
			{
				return building_.modelID_;
			}
			return groundModelID_;
		}

		public ChipModel GetModel()
		{
			return apdat_.chipModel_[GetModelID()];
		}

		public string GetName()
		{
			return GetModel().name_;
		}

		public Area GetArea()
		{
			if (areaID_ < 0 || !AppData.CheckLength(apdat_.areaList_, areaID_))
			{
				return null;
			}
			return apdat_.areaList_[areaID_];
		}

		/// <summary>True outside any area or once the area has been explored (searchEnd_ 0).</summary>
		public bool CheckSearchEnd()
		{
			Area area = GetArea();
			return area == null || area.searchEnd_ == 0;
		}

		/// <summary>A shown, explored cell whose finished building can be looked at.</summary>
		public bool IsSelectChip()
		{
			if (hide_ == 0 || !CheckSearchEnd())
			{
				return false;
			}
			Area area = GetArea();
			if (area != null && area.IsHide())
			{
				return false;
			}
			return building_ != null && !building_.IsBuild();
		}

		public bool IsBeach()
		{
			return GetGroundModel().CheckOriginalType(ChipModel.TYPE_BEACH);
		}

		public int GetFrame()
		{
			if (building_ != null)
			{
				return building_.frame_;
			}
			return frame_;
		}

		public void SetFrame(int frame)
		{
			if (building_ != null)
			{
				building_.frame_ = frame;
				return;
			}
			frame_ = frame;
		}

		/// <summary>Fixes the ground frame chosen by the map (beach edges).</summary>
		public void InitSetFrame(int frame)
		{
			initFrame_ = frame;
			frame_ = frame;
		}

		/// <summary>
		/// Whether model may go here. The demolish model (removeChip_ 0) needs a removable building;
		/// any other model needs explored ground that takes it: sea, beach and river by the
		/// model's build-place bits, other ground by its BUILD_OK bit (a cleared lot counts as its
		/// ground), and an existing removable building only when the model may be built over
		/// buildings.
		/// </summary>
		public bool CheckBuild(ChipModel model)
		{
			if (model == null || hide_ == 0 || !CheckSearchEnd())
			{
				return false;
			}
			Area area = GetArea();
			if (area != null && area.IsHide())
			{
				return false;
			}
			if (building_ != null && building_.IsBuild())
			{
				return false;
			}
			if (model.removeChip_ == 0)
			{
				return building_ != null && building_.GetModel().CheckBuildInfo(ChipModel.BUILD_INFO_REMOVE);
			}
			ChipModel cur = GetModel();
			if (cur.id_ == model.id_)
			{
				return false;
			}
			// A cleared lot takes a new building as bare ground does.
			bool standing = building_ != null && !IsLot();
			if (standing)
			{
				if (!cur.CheckBuildInfo(ChipModel.BUILD_INFO_REMOVE) || !model.CheckBuildPlace(ChipModel.BUILD_PLACE_BUILD))
				{
					return false;
				}
			}
			ChipModel ground = GetGroundModel();
			if (ground.CheckOriginalType(ChipModel.TYPE_SEA) || ground.CheckOriginalType(ChipModel.TYPE_PERFECT_BLUE))
			{
				return model.CheckBuildPlace(ChipModel.BUILD_PLACE_SEA);
			}
			if (ground.CheckOriginalType(ChipModel.TYPE_BEACH))
			{
				return model.CheckBuildPlace(ChipModel.BUILD_PLACE_BEACH);
			}
			if (ground.CheckOriginalType(ChipModel.TYPE_RIVER))
			{
				return model.CheckBuildPlace(ChipModel.BUILD_PLACE_RIVER);
			}
			if (standing)
			{
				return true;
			}
			return ground.CheckBuildInfo(ChipModel.BUILD_INFO_BUILD_OK);
		}

		/// <summary>A cleared lot: the building left by demolition, of the demolish model (removeChip_ 0).</summary>
		private bool IsLot()
		{
			return building_ != null && building_.GetModel().removeChip_ == 0;
		}

		/// <summary>
		/// Starts building model here: a new Building under construction (build_ 0) replaces any
		/// building, with an empty history.
		/// </summary>
		public void Build(int modelID)
		{
			building_ = new Building(this, apdat_.chipModel_[modelID], (sbyte)0);
			if (map_ != null)
			{
				UpdateAround(map_);
			}
		}

		/// <summary>
		/// Clears the cell. With build set (laying a road) modelID is placed at once as a finished
		/// building. Otherwise the building goes and land ground becomes modelID, the cleared-lot
		/// model, left standing as a finished lot building (GameForm's REPLACE moves a building
		/// onto it, and Map.RebuildCheck looks around it); sea, beach and river ground stay bare.
		/// </summary>
		public void Destruct(Map map, int modelID, bool build)
		{
			ChipModel model = apdat_.chipModel_[modelID];
			if (build)
			{
				building_ = new Building(this, model, (sbyte)1);
			}
			else
			{
				building_ = null;
				if (!IsWaterGround())
				{
					groundModelID_ = modelID;
					building_ = new Building(this, model, (sbyte)1);
				}
				frame_ = initFrame_;
			}
			UpdateAround(map);
		}

		/// <summary>Refreshes the route costs of this cell and its four neighbours.</summary>
		private void UpdateAround(Map map)
		{
			if (map == null || ax_ < 0 || ay_ < 0)
			{
				return;
			}
			UpdateNeighborRouteCost(map);
			for (int d = 0; d < AppData.DIRECT1.Length; d++)
			{
				MapChip n = map.GetAryMapChip(ax_ + AppData.DIRECT1[d][0], ay_ + AppData.DIRECT1[d][1], true);
				if (n != null)
				{
					n.UpdateNeighborRouteCost(map);
				}
			}
		}

		/// <summary>Water a walker cannot enter: open sea, or a river without a bridge on it.</summary>
		private static bool IsWater(ChipModel m)
		{
			return m.CheckOriginalType(ChipModel.TYPE_SEA) || m.CheckOriginalType(ChipModel.TYPE_PERFECT_BLUE)
				|| m.CheckOriginalType(ChipModel.TYPE_RIVER);
		}

		/// <summary>
		/// Works out neighborRouteCost_ and angleSea_ for the four DIRECT1 directions. A step costs
		/// ONE_STEP_COST plus the neighbour's walkCost_. Walking is blocked into water, across a
		/// height step over 1, or out of water; such steps keep a forced cost with a penalty.
		/// Off-map cells and cells of hidden areas cannot be entered at all.
		/// </summary>
		public void UpdateNeighborRouteCost(Map map)
		{
			ChipModel own = GetModel();
			bool ownWater = IsWater(own);
			for (int d = 0; d < AppData.DIRECT1.Length && d < 4; d++)
			{
				MapChip n = map.GetAryMapChip(ax_ + AppData.DIRECT1[d][0], ay_ + AppData.DIRECT1[d][1]);
				if (n == null)
				{
					neighborRouteCost_[0][d] = -1;
					neighborRouteCost_[1][d] = -1;
					angleSea_[d] = 0;
					continue;
				}
				ChipModel nm = n.GetModel();
				bool sea = nm.CheckOriginalType(ChipModel.TYPE_SEA) || nm.CheckOriginalType(ChipModel.TYPE_PERFECT_BLUE);
				angleSea_[d] = sea ? 0 : 1;
				int cost = Map.ONE_STEP_COST + Math.Max(0, nm.walkCost_);
				int step = JMath.Abs(n.GetHeight() - GetHeight());
				bool water = IsWater(nm);
				bool blocked = water || ownWater || 1 < step;
				int penalty = 0;
				if (1 < step)
				{
					penalty += CLIMB_COST * step;
				}
				if (water || ownWater)
				{
					penalty += WATER_COST;
				}
				neighborRouteCost_[1][d] = cost + penalty;
				neighborRouteCost_[0][d] = blocked ? -1 : cost;
			}
		}

		/// <summary>
		/// Draws the area this parent cell stands for at x,y (the cell's own draw position maps to
		/// x,y). searchEnd is the area's searchEnd_ as the caller read it; Map.DrawArea draws an
		/// unexplored area (1) covered. A detached cell draws its model alone.
		/// </summary>
		public void Draw(Graphics g, int x, int y, int searchEnd)
		{
			if (map_ == null)
			{
				GetModel().Draw(g, x, y, GetFrame());
				return;
			}
			map_.DrawArea(g, this, x, y);
		}

		/// <summary>
		/// Writes the changeable state: ground model, ground frame, shown flag and the building
		/// (flag byte 0 then Building.Save, or 1 for none). Load reads the same order.
		/// </summary>
		public void Save(OutputStream os)
		{
			StreamUtil.WriteInt(os, groundModelID_);
			StreamUtil.WriteInt(os, frame_);
			StreamUtil.WriteInt(os, initFrame_);
			StreamUtil.WriteByte(os, (sbyte)hide_);
			if (building_ != null)
			{
				StreamUtil.WriteByte(os, (sbyte)0);
				building_.Save(os);
			}
			else
			{
				StreamUtil.WriteByte(os, (sbyte)1);
			}
		}

		public void Load(InputStream var_in)
		{
			groundModelID_ = StreamUtil.ReadInt(var_in);
			frame_ = StreamUtil.ReadInt(var_in);
			initFrame_ = StreamUtil.ReadInt(var_in);
			hide_ = StreamUtil.ReadByte(var_in);
			building_ = null;
			if (StreamUtil.ReadByte(var_in) == 0)
			{
				building_ = new Building();
				building_.Load(var_in);
				building_.mapChip_ = this;
			}
		}
	}
}
