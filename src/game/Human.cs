using System;
using data;
using main;
using java.io;
using java.lang;
using java.util;
using kairo.unity.ui;
using kairo.unity.util;

namespace game
{
	/// <summary>
	/// A person on an island map: an islander (type 0, AppData.humans_[0], the player's own
	/// character among them), a guest (type 1) or a companion monster (type 2). Islanders and
	/// companions live in a house chip of the home map, walk the roads between home and work,
	/// build what is under construction and work the harvest chips; the player's character also
	/// travels: to a search area, and over the world map to other islands.
	///
	/// States (state_): 0 companion life, 1 islander life, 2 back to life (a companion leaves the
	/// party), 3 islander resting at home, 4 companion joins the party (walks to the wharf and
	/// waits there hidden), 5 guest visit (ashore from a tour vehicle: tours shops and sights,
	/// queueing and paying at each, a hotel by night, then boards again), 6 voyage to the island
	/// being searched (or home), 7 walk to the area being searched and start the search, 8 free
	/// on a search island.
	/// The script (script_) queues {WAIT n}, {HIDE v} and {STATE s}; it runs while the state is a
	/// resting one (0, 1, 3, 5, 8), so a queued state starts once a trip in progress has ended.
	/// Positions: x_,y_ are map pixels of the feet (world-map pixels while mapMoveMode_ is 1).
	/// </summary>
	public class Human
	{
		public enum SEB_TYPE : int
		{
			HOME = 0,
			GUEST = 1,
			ENEMY = 2,
		}

		/// <summary>Jump heights in pixels, one per frame.</summary>
		public static int[] TJumpTable = { 0, 3, 5, 8, 8, 5, 3 };

		private static AppData apdat_ = null;

		public const int STATE_ENEMY_LIFE = 0;
		public const int STATE_LIFE = 1;
		public const int STATE_BACK_LIFE = 2;
		public const int STATE_REST = 3;
		public const int STATE_JOIN_PARTY = 4;
		public const int STATE_GUEST = 5;
		public const int STATE_GO_SEARCH_MAP = 6;
		public const int STATE_GO_SEARCH_AREA = 7;
		public const int STATE_SEARCH_ISLAND = 8;

		// Steps inside the life states.
		private const int LIFE_DECIDE = 0;
		private const int LIFE_WALK = 1;
		private const int LIFE_WORK = 2;
		private const int LIFE_IDLE = 3;
		private const int LIFE_SEARCHING = 4;

		// Script commands.
		private const int SCR_WAIT = 0;
		private const int SCR_HIDE = 1;
		private const int SCR_STATE = 2;

		/// <summary>Game seconds that pass per update (GameForm steps time by 13 s).</summary>
		private const int STEP_SEC = 13;

		/// <summary>Pixels walked per update on an island and sailed per update on the world map.</summary>
		private const int WALK_SPEED = 2;
		private const float SAIL_SPEED = 0.3f;

		/// <summary>resBody_ animations of people: standing, walking by DIRECT1 direction, working, sailing.</summary>
		private const int BODY_STAND = 1;
		private static readonly int[] BODY_WALK = { 3, 4, 2, 5 };
		private const int BODY_WORK = 6;
		private const int BODY_SAIL = 31;

		/// <summary>resEnemy_ animations of companions: standing, walking right, walking left.</summary>
		private const int ENEMY_STAND = 2;
		private const int ENEMY_WALK_RIGHT = 18;
		private const int ENEMY_WALK_LEFT = 19;

		/// <summary>Balloons: a harvest brought in, no house to go to.</summary>
		private const int FUKIDASHI_HARVEST = 1;
		private const int FUKIDASHI_NO_HOUSE = 2;

		/// <summary>Guests stay this many updates (not counting a night in a hotel) before leaving.</summary>
		private const int GUEST_STAY = 1200;

		// Steps of a guest's visit: choose where to go, walk (to a spot, or back to the vehicle
		// when goingHome_), wait in the spot's line, stay in a hotel.
		private const int GUEST_DECIDE = 0;
		private const int GUEST_WALK = 1;
		private const int GUEST_QUEUE = 2;
		private const int GUEST_HOTEL = 3;

		/// <summary>Updates the guest at the head of a line is served before paying.</summary>
		private const int GUEST_SERVE = 20;

		public int type_;
		public int id_;
		public int characterIndex_;
		public data.Enemy enemyModel_;

		public Map map_;

		public float x_;
		public float y_;

		public int drawX_;
		public int drawY_;
		/// <summary>Jump height, fixed point 4096 per pixel.</summary>
		public int drawH_;

		/// <summary>Screen position where the person was last drawn.</summary>
		public int[] paint_ = new int[2];

		public int homeX_ = -1;
		public int homeY_ = -1;
		public int workX_ = -1;
		public int workY_ = -1;

		public int state_;
		public int processStep_;

		public Vector script_ = new Vector();

		/// <summary>0 hidden, 1 shown.</summary>
		public int hide_ = 1;

		public int moveHP_;

		/// <summary>0 on an island map, 1 travelling on the world map.</summary>
		public int mapMoveMode_;

		/// <summary>How the person moves: 1 walking, 4 by sea, 8 by air (Map/WorldMap C3TYPE).</summary>
		public int moveState_ = Map.C3TYPE_DEFAULT;

		/// <summary>Look of the aircraft when flying: 3 the custom craft.</summary>
		public int vehicleType_;

		/// <summary>Shop a guest queues at, and its place in the line (-1 none).</summary>
		public int visitChipAx_ = -1;
		public int visitChipAy_ = -1;
		public int visitQueueIndex_ = -1;

		/// <summary>Side of the shop the guest's line runs to (AppData.GetVisitOrderPosition dir).</summary>
		private int visitDir_;

		/// <summary>Spots a guest has still to tour.</summary>
		private int visitNum_;

		/// <summary>DIRECT1 direction faced: 0 up, 1 right, 2 down, 3 left.</summary>
		private int dir_ = 2;
		private int seb_ = BODY_STAND;
		private int frame_;
		private int jump_ = -1;

		/// <summary>Island path: int[]{ax, ay} cells; world path: int[]{x, y} pixels.</summary>
		private Vector route_ = new Vector();
		private int routeIndex_;

		private int wait_;
		/// <summary>Work done in game seconds, carried between updates.</summary>
		private int workSec_;

		private int fukidashi_ = -1;
		private int fukidashiTime_;

		private float oldX_;
		private float oldY_;

		/// <summary>Island travelled to by state 6; a guest's own island.</summary>
		private int tripIsland_ = -1;

		/// <summary>The walk in progress leads home, for a rest.</summary>
		private bool goingHome_;

		public Human()
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
		}

		/// <summary>type: 0 islander (id = character index), 1 guest, 2 companion (id = box id).</summary>
		public Human(int type, int id)
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
			type_ = type;
			id_ = id;
			characterIndex_ = (type == (int)SEB_TYPE.ENEMY) ? 0 : id;
			state_ = (type == (int)SEB_TYPE.ENEMY) ? STATE_ENEMY_LIFE : (type == (int)SEB_TYPE.GUEST) ? STATE_GUEST : STATE_LIFE;
			seb_ = (type == (int)SEB_TYPE.ENEMY) ? ENEMY_STAND : BODY_STAND;
			moveHP_ = GetMoveHPMax();
			wait_ = (type == (int)SEB_TYPE.GUEST) ? GUEST_STAY : 0;
		}

		public data.Character GetCharacter()
		{
			return apdat_.charList_[characterIndex_];
		}

		private bool IsEnemy()
		{
			return type_ == (int)SEB_TYPE.ENEMY;
		}

		private bool IsPlayer()
		{
			return apdat_.player_ != null && apdat_.player_.human_ == this;
		}

		private int GetLifeState()
		{
			if (IsEnemy())
			{
				return STATE_ENEMY_LIFE;
			}
			if (type_ == (int)SEB_TYPE.GUEST)
			{
				return STATE_GUEST;
			}
			return STATE_LIFE;
		}

		/// <summary>The home chip while this person still lives in it, else null.</summary>
		public MapChip GetHouseChip()
		{
			if (homeX_ < 0 || homeY_ < 0 || apdat_.player_ == null)
			{
				return null;
			}
			MapChip chip = apdat_.player_.GetHomeMap().GetAryMapChip(homeX_, homeY_, true);
			if (chip == null || chip.building_ == null || chip.building_.IsBuild() || chip.building_.humanHouseID_ != id_)
			{
				return null;
			}
			return chip;
		}

		/// <summary>Stamina: 100 for people; a companion's work stamina param.</summary>
		public int GetMoveHPMax()
		{
			if (IsEnemy() && enemyModel_ != null)
			{
				return Math.Max(1, enemyModel_.GetParam(data.Enemy.PARAM_WORK_HP_MAX));
			}
			return 100;
		}

		/// <summary>Work power: 10 for people, a companion's work param; the house adds its bonus.</summary>
		public int GetWorkPow()
		{
			int pow = 10;
			if (IsEnemy() && enemyModel_ != null)
			{
				pow = Math.Max(1, enemyModel_.GetParam(data.Enemy.PARAM_WORK_MAX));
			}
			MapChip house = GetHouseChip();
			if (house != null)
			{
				pow += house.GetModel().houseAddWorkPow_;
			}
			return pow;
		}

		public bool Visible()
		{
			return hide_ != 0 && state_ != STATE_REST;
		}

		// ---------------------------------------------------------------- position

		public void SetMap(Map map)
		{
			map_ = map;
			route_.RemoveAllElements();
			routeIndex_ = 0;
		}

		public void SetPosition(float x, float y, int dir)
		{
			x_ = x;
			y_ = y;
			oldX_ = x;
			oldY_ = y;
			dir_ = dir;
			UpdateDrawPos();
		}

		/// <summary>The feet 8 pixels below the centre of cell ax,ay.</summary>
		private void SetCellPosition(int ax, int ay)
		{
			int[] c = Map.GetCellCenter(ax, ay);
			SetPosition(c[0], c[1] + 8, dir_);
		}

		private int[] GetCell()
		{
			int[] c = Map.GetCellLocation(x_, y_ - 8);
			int[] cell = new int[] { c[0], c[1] };
			if (map_ != null)
			{
				cell[0] = (int)AppData.Clamp(cell[0], 0, map_.GetWidthNum() - 1);
				cell[1] = (int)AppData.Clamp(cell[1], 0, map_.GetHeightNum() - 1);
			}
			return cell;
		}

		/// <summary>Draw position: on an island the feet rise with the height of the cell stood on.</summary>
		private void UpdateDrawPos()
		{
			drawX_ = (int)x_;
			drawY_ = (int)y_;
			if (mapMoveMode_ == 0 && map_ != null)
			{
				int[] cell = GetCell();
				MapChip chip = map_.GetAryMapChip(cell[0], cell[1], true);
				if (chip != null)
				{
					drawY_ -= ChipModel.heightList[chip.GetHeight()];
				}
			}
		}

		public void RecordPosition()
		{
			if (oldX_ != x_ || oldY_ != y_)
			{
				float dx = x_ - oldX_;
				float dy = y_ - oldY_;
				// Screen motion to DIRECT1 direction: +x cell goes right-down, +y cell left-down.
				if (0 <= dx && 0 <= dy)
				{
					dir_ = 1;
				}
				else if (dx < 0 && 0 <= dy)
				{
					dir_ = 2;
				}
				else if (dx < 0 && dy < 0)
				{
					dir_ = 3;
				}
				else
				{
					dir_ = 0;
				}
			}
			oldX_ = x_;
			oldY_ = y_;
			UpdateDrawPos();
		}

		// ---------------------------------------------------------------- script

		public void AddCommandWait(int frame)
		{
			script_.AddElement(new int[] { SCR_WAIT, frame });
		}

		/// <summary>Sets hide_ (0 hidden, 1 shown) when its turn comes.</summary>
		public void AddCommandHide(int hide)
		{
			script_.AddElement(new int[] { SCR_HIDE, hide });
		}

		public void AddCommandState(int state)
		{
			script_.AddElement(new int[] { SCR_STATE, state });
		}

		public void ClearScript()
		{
			script_.RemoveAllElements();
		}

		public void ClearFukidashi()
		{
			fukidashi_ = -1;
			fukidashiTime_ = 0;
		}

		private void SetFukidashi(int type, int time)
		{
			fukidashi_ = type;
			fukidashiTime_ = time;
		}

		/// <summary>Leaves the current job; a building being built loses its worker.</summary>
		public void ClearWork()
		{
			Building b = GetWorkBuilding();
			if (b != null && b.IsBuild())
			{
				b.buildWorker_ = 1;
			}
			workX_ = -1;
			workY_ = -1;
			workSec_ = 0;
			goingHome_ = false;
			if (state_ == GetLifeState() && (processStep_ == LIFE_WORK || processStep_ == LIFE_WALK))
			{
				processStep_ = LIFE_DECIDE;
				route_.RemoveAllElements();
			}
		}

		public void ChangeState(int state)
		{
			state_ = state;
			processStep_ = 0;
			wait_ = (state == STATE_GUEST) ? GUEST_STAY : 0;
			route_.RemoveAllElements();
			routeIndex_ = 0;
		}

		private bool IsRestingState()
		{
			return state_ == STATE_ENEMY_LIFE || state_ == STATE_LIFE || state_ == STATE_REST || state_ == STATE_GUEST
				|| state_ == STATE_SEARCH_ISLAND;
		}

		/// <summary>
		/// Goes home. warp puts the person at once on the home map at home (or the wharf when
		/// homeless), back on land and in daily life; otherwise the way home is walked (sailed).
		/// </summary>
		public void GoHome(bool warp)
		{
			Map home = apdat_.player_.GetHomeMap();
			// Going home ends the player's search, if one was running.
			if (IsPlayer() && apdat_.player_.state_ == Player.STATE_SEARCH)
			{
				apdat_.player_.state_ = Player.STATE_NORMAL;
			}
			if (warp)
			{
				if (IsPlayer())
				{
					// A voyage cut short closes its strip; the trip is over.
					if (mapMoveMode_ != 0)
					{
						apdat_.player_.ChangeSailingBottomState(Player.SAILING_BOTTOM_STATE_CLOSE);
					}
					if (apdat_.player_.state_ == Player.STATE_GOING)
					{
						apdat_.player_.state_ = Player.STATE_NORMAL;
					}
				}
				tripIsland_ = -1;
				mapMoveMode_ = 0;
				moveState_ = Map.C3TYPE_DEFAULT;
				SetMap(home);
				if (0 <= homeX_ && 0 <= homeY_)
				{
					SetCellPosition(homeX_, homeY_);
				}
				else
				{
					MapChip wharf = GetWharf(home);
					if (wharf != null)
					{
						SetCellPosition(wharf.GetAX(), wharf.GetAY());
					}
				}
				ClearWork();
				ChangeState(GetLifeState());
				return;
			}
			if (map_ == home && mapMoveMode_ == 0)
			{
				ClearWork();
				ChangeState(GetLifeState());
				GoHomeWalk();
				return;
			}
			tripIsland_ = apdat_.player_.GetHomeIsland().id_;
			ChangeState(STATE_GO_SEARCH_MAP);
			// Already at sea: the voyage is planned again from here; on land the wharf comes first.
			processStep_ = (mapMoveMode_ != 0) ? 1 : 0;
		}

		public void GoHome()
		{
			GoHome(false);
		}

		/// <summary>Runs the head of the script when the person is free for it.</summary>
		private void Script()
		{
			while (0 < script_.Size() && IsRestingState())
			{
				int[] work = (int[])script_.FirstElement();
				if (work[0] == SCR_WAIT)
				{
					work[1]--;
					if (0 < work[1])
					{
						return;
					}
				}
				else if (work[0] == SCR_HIDE)
				{
					hide_ = work[1];
				}
				else if (work[0] == SCR_STATE)
				{
					script_.RemoveElementAt(0);
					StartState(work[1]);
					continue;
				}
				script_.RemoveElementAt(0);
			}
		}

		private void StartState(int state)
		{
			ClearWork();
			ChangeState(state);
			if (state == STATE_GO_SEARCH_MAP)
			{
				tripIsland_ = apdat_.player_.searchIslandIndex_;
			}
		}

		// ---------------------------------------------------------------- per frame

		/// <summary>Decides what to do next: runs the script and the state's choices.</summary>
		public void Control(int index)
		{
			Script();
			if (0 < fukidashiTime_)
			{
				fukidashiTime_--;
				if (fukidashiTime_ <= 0)
				{
					fukidashi_ = -1;
				}
			}
			if (state_ == STATE_ENEMY_LIFE || state_ == STATE_LIFE)
			{
				ControlLife();
			}
			else if (state_ == STATE_GUEST)
			{
				ControlGuest();
			}
		}

		/// <summary>Moves and works for one step; false when a guest has left for good.</summary>
		public bool Update(int index)
		{
			switch (state_)
			{
				case STATE_ENEMY_LIFE:
				case STATE_LIFE:
					UpdateLife();
					break;
				case STATE_GUEST:
					if (!UpdateGuest())
					{
						return false;
					}
					break;
				case STATE_BACK_LIFE:
					if (hide_ == 0)
					{
						hide_ = 1;
						GoHome(true);
					}
					else
					{
						ChangeState(GetLifeState());
					}
					break;
				case STATE_REST:
					UpdateRest();
					break;
				case STATE_JOIN_PARTY:
					UpdateJoinParty();
					break;
				case STATE_GO_SEARCH_MAP:
					UpdateVoyage();
					break;
				case STATE_GO_SEARCH_AREA:
					UpdateGoSearchArea();
					break;
				case STATE_SEARCH_ISLAND:
					UpdateSearchIsland();
					break;
			}
			Animate();
			return true;
		}

		// ---------------------------------------------------------------- daily life

		/// <summary>
		/// Chooses the next thing to do in daily life: rest at home when worn out or at night, else
		/// build, else work a harvest chip, else stroll. The player's character waits by the area
		/// while a search runs.
		/// </summary>
		private void ControlLife()
		{
			if (IsPlayer() && processStep_ == LIFE_SEARCHING)
			{
				Player p = apdat_.player_;
				if (p.state_ == Player.STATE_SEARCH && p.searchCourse_ != null)
				{
					return;
				}
				// The search is over: back to normal and home.
				if (p.state_ == Player.STATE_SEARCH)
				{
					p.state_ = Player.STATE_NORMAL;
				}
				processStep_ = LIFE_DECIDE;
				GoHome();
				return;
			}
			if (processStep_ != LIFE_DECIDE || hide_ == 0 || map_ == null || mapMoveMode_ != 0)
			{
				return;
			}
			if (0 < wait_)
			{
				wait_--;
				return;
			}
			if (map_ != apdat_.player_.GetHomeMap())
			{
				Stroll();
				return;
			}
			bool night = apdat_.GetTimeZone() == 3;
			if (moveHP_ <= 0 || night)
			{
				if (GoHomeWalk())
				{
					return;
				}
			}
			if (0 < moveHP_ && FindWork())
			{
				return;
			}
			Stroll();
		}

		/// <summary>Sets off home; false when there is no home to go to.</summary>
		private bool GoHomeWalk()
		{
			MapChip house = GetHouseChip();
			if (house == null || map_ != apdat_.player_.GetHomeMap())
			{
				SetFukidashi(FUKIDASHI_NO_HOUSE, 40);
				return false;
			}
			workX_ = -1;
			workY_ = -1;
			if (StartWalk(house.GetAX(), house.GetAY()))
			{
				goingHome_ = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// A job on the home map: a building under construction nobody is building, else a harvest
		/// chip not ready yet and not worked by anyone, nearest to home first; companions may also
		/// train at a dojo (type 22) next to their home.
		/// </summary>
		private bool FindWork()
		{
			Map map = map_;
			int[] cell = GetCell();
			int baseX = (0 <= homeX_) ? homeX_ : cell[0];
			int baseY = (0 <= homeY_) ? homeY_ : cell[1];
			MapChip best = null;
			int bestScore = int.MaxValue;
			for (int i = 0; i < map.mapchips_.Length; i++)
			{
				for (int j = 0; j < map.mapchips_[i].Length; j++)
				{
					MapChip chip = map.mapchips_[i][j];
					Building b = chip.building_;
					if (b == null || !chip.CheckSearchEnd())
					{
						continue;
					}
					Area area = chip.GetArea();
					if (area != null && area.IsHide())
					{
						continue;
					}
					int score;
					if (b.IsBuild())
					{
						if (b.buildWorker_ == 0)
						{
							continue;
						}
						score = 0;
					}
					else
					{
						ChipModel m = b.GetModel();
						bool harvest = m.IsHarvest() && b.harvestIcon_ == -1;
						bool dojo = IsEnemy() && m.CheckType(ChipModel.TYPE_DOJO)
							&& Math.Abs(j - baseX) <= 1 && Math.Abs(i - baseY) <= 1;
						if (!harvest && !dojo)
						{
							continue;
						}
						if (IsWorkedByOther(j, i))
						{
							continue;
						}
						score = 1000;
					}
					score += Math.Abs(j - baseX) + Math.Abs(i - baseY);
					if (score < bestScore)
					{
						bestScore = score;
						best = chip;
					}
				}
			}
			if (best == null)
			{
				return false;
			}
			if (!StartWalk(best.GetAX(), best.GetAY()))
			{
				return false;
			}
			workX_ = best.GetAX();
			workY_ = best.GetAY();
			if (best.building_.IsBuild())
			{
				best.building_.buildWorker_ = 0;
			}
			return true;
		}

		private bool IsWorkedByOther(int ax, int ay)
		{
			for (int t = 0; t < apdat_.humans_.Length; t++)
			{
				Vector list = apdat_.humans_[t];
				for (int i = 0; i < list.Size(); i++)
				{
					Human h = (Human)list.ElementAt(i);
					if (h != this && h.workX_ == ax && h.workY_ == ay)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>Walks to a random open cell within 3 steps, then pauses.</summary>
		private void Stroll()
		{
			int[] cell = GetCell();
			for (int i = 0; i < 10; i++)
			{
				int ax = cell[0] + AppData.GetRand(-3, 3);
				int ay = cell[1] + AppData.GetRand(-3, 3);
				MapChip chip = map_.GetAryMapChip(ax, ay);
				if (chip == null || (ax == cell[0] && ay == cell[1]))
				{
					continue;
				}
				ChipModel m = chip.GetModel();
				if (m.CheckType(ChipModel.TYPE_SEA) || m.CheckType(ChipModel.TYPE_PERFECT_BLUE) || m.CheckType(ChipModel.TYPE_RIVER))
				{
					continue;
				}
				workX_ = -1;
				workY_ = -1;
				if (StartWalk(ax, ay))
				{
					return;
				}
			}
			processStep_ = LIFE_IDLE;
			wait_ = AppData.GetRand(20, 60);
		}

		/// <summary>Plans a walk from here to cell ax,ay and starts it; false when there is no way.</summary>
		private bool StartWalk(int ax, int ay)
		{
			if (!PlanRoute(ax, ay))
			{
				return false;
			}
			processStep_ = LIFE_WALK;
			return true;
		}

		/// <summary>
		/// Fills route_ with the cells from here to ax,ay using the map's walking route search (the
		/// guests' search for a guest). The goal cell is added after the end cell next to it that
		/// the search settles on.
		/// </summary>
		private bool PlanRoute(int ax, int ay)
		{
			route_.RemoveAllElements();
			routeIndex_ = 0;
			if (map_ == null || !map_.CheckRange(ax, ay))
			{
				return false;
			}
			int[] start = GetCell();
			if (start[0] == ax && start[1] == ay)
			{
				route_.AddElement(new int[] { ax, ay });
				return true;
			}
			int[] goal = new int[2];
			int c3Type = (type_ == (int)SEB_TYPE.GUEST) ? Map.C3TYPE_GUEST : Map.C3TYPE_DEFAULT;
			RouteNode[][] nodes = map_.GetRouteMap(c3Type, start[0], start[1], ax, ay, dir_, false, goal);
			if (goal[0] == -1)
			{
				return false;
			}
			Vector back = new Vector();
			int x = goal[0];
			int y = goal[1];
			for (int guard = 0; guard < nodes.Length * nodes[0].Length; guard++)
			{
				back.AddElement(new int[] { x, y });
				RouteNode n = nodes[y][x];
				if (n.fromX_ == -1 || (x == start[0] && y == start[1]))
				{
					break;
				}
				x = n.fromX_;
				y = n.fromY_;
			}
			for (int i = back.Size() - 1; 0 <= i; i--)
			{
				int[] c = (int[])back.ElementAt(i);
				if (c[0] == start[0] && c[1] == start[1])
				{
					continue;
				}
				route_.AddElement(c);
			}
			if (goal[0] != ax || goal[1] != ay)
			{
				route_.AddElement(new int[] { ax, ay });
			}
			return 0 < route_.Size();
		}

		/// <summary>Steps along route_; true once the last cell is reached. Each cell costs 1 stamina.</summary>
		private bool Walk()
		{
			if (route_.Size() <= routeIndex_)
			{
				return true;
			}
			int[] cell = (int[])route_.ElementAt(routeIndex_);
			int[] c = Map.GetCellCenter(cell[0], cell[1]);
			if (StepTo(c[0], c[1] + 8))
			{
				routeIndex_++;
				if (0 < moveHP_ && type_ != (int)SEB_TYPE.GUEST)
				{
					moveHP_--;
				}
				return route_.Size() <= routeIndex_;
			}
			return false;
		}

		/// <summary>Walks a step straight towards the map pixel tx,ty; true once there.</summary>
		private bool StepTo(float tx, float ty)
		{
			float dx = tx - x_;
			float dy = ty - y_;
			float dist = (float)Math.Sqrt(dx * dx + dy * dy);
			if (dist <= WALK_SPEED)
			{
				x_ = tx;
				y_ = ty;
				return true;
			}
			x_ += dx * WALK_SPEED / dist;
			y_ += dy * WALK_SPEED / dist;
			return false;
		}

		private void UpdateLife()
		{
			if (processStep_ == LIFE_WALK)
			{
				if (!Walk())
				{
					return;
				}
				route_.RemoveAllElements();
				if (goingHome_)
				{
					// Reached home: in for a rest.
					goingHome_ = false;
					if (IsEnemy())
					{
						processStep_ = LIFE_IDLE;
						wait_ = 40;
						moveHP_ = GetMoveHPMax();
					}
					else
					{
						ChangeState(STATE_REST);
					}
					return;
				}
				if (0 <= workX_ && GetWorkBuilding() != null)
				{
					processStep_ = LIFE_WORK;
					return;
				}
				processStep_ = LIFE_IDLE;
				wait_ = AppData.GetRand(20, 60);
				return;
			}
			if (processStep_ == LIFE_WORK)
			{
				Work();
				return;
			}
			if (processStep_ == LIFE_IDLE)
			{
				// A pause also gives a little stamina back, half as fast as a rest at home.
				workSec_ += STEP_SEC;
				if (120 <= workSec_)
				{
					workSec_ -= 120;
					moveHP_ = Math.Min(GetMoveHPMax(), moveHP_ + 1);
				}
				wait_--;
				if (wait_ <= 0)
				{
					wait_ = 0;
					processStep_ = LIFE_DECIDE;
				}
			}
		}

		private Building GetWorkBuilding()
		{
			if (workX_ < 0 || workY_ < 0 || apdat_.player_ == null)
			{
				return null;
			}
			MapChip chip = apdat_.player_.GetHomeMap().GetAryMapChip(workX_, workY_, true);
			return chip == null ? null : chip.building_;
		}

		/// <summary>
		/// One step of work at workX_,workY_: each worked game minute (scaled by work power)
		/// builds or grows the chip by a minute and costs a point of stamina. A finished building
		/// opens; a grown harvest shows its icon, then is brought in as FOOD and/or WOOD.
		/// </summary>
		private void Work()
		{
			Building b = GetWorkBuilding();
			if (b == null || moveHP_ <= 0)
			{
				ClearWork();
				processStep_ = LIFE_DECIDE;
				return;
			}
			if (b.harvestIcon_ != -1)
			{
				// The grown crop is shown for a moment before it is taken in.
				wait_--;
				if (wait_ <= 0)
				{
					BringInHarvest(b);
					ClearWork();
					processStep_ = LIFE_DECIDE;
				}
				return;
			}
			workSec_ += STEP_SEC * GetWorkPow() / 10;
			int minutes = workSec_ / 60;
			if (minutes <= 0)
			{
				return;
			}
			workSec_ -= minutes * 60;
			moveHP_ = Math.Max(0, moveHP_ - minutes);
			if (b.IsBuild())
			{
				b.buildTime_ += minutes;
				if (b.GetBuildTimeMax() <= b.buildTime_)
				{
					b.build_ = 1;
					b.buildTime_ = 0;
					b.buildWorker_ = 1;
					Map home = apdat_.player_.GetHomeMap();
					home.RebuildCheck(b.mapChip_);
					apdat_.player_.UpdataMapInfo();
					ClearWork();
					processStep_ = LIFE_DECIDE;
				}
				return;
			}
			ChipModel model = b.GetModel();
			if (!model.IsHarvest())
			{
				// Training at a dojo: the work itself is the point, until stamina runs out.
				return;
			}
			b.AddWorkProgress(minutes);
			if (b.GetWorkProgressMax() <= b.workProgressNow_)
			{
				int reserve = model.GetHarvestReserve();
				b.harvestIcon_ = (sbyte)reserve;
				b.reserveHarvest_ = (sbyte)model.GetHarvest(reserve);
				wait_ = 30;
			}
		}

		/// <summary>
		/// Takes in a grown harvest: the drawn row of the harvest's script {point kind (0 FOOD,
		/// 1 WOOD, 2 GOLD), percent, amount} is added to the player's points.
		/// </summary>
		private void BringInHarvest(Building b)
		{
			ChipModel model = b.GetModel();
			int reserve = b.harvestIcon_;
			int row = b.reserveHarvest_;
			b.harvestIcon_ = -1;
			b.reserveHarvest_ = -1;
			b.workProgressNow_ = 0;
			b.frame_ = 0;
			if (!AppData.CheckLength(model.harvest_, reserve))
			{
				return;
			}
			data.Harvest harvest = apdat_.harvestList_[model.harvest_[reserve][1]];
			if (harvest.script_ == null || !AppData.CheckLength(harvest.script_, row) || harvest.script_[row].Length <= 0)
			{
				return;
			}
			int[] result = harvest.script_[row];
			int kind = (int)AppData.Clamp(result[0], 0, (int)Player.POINT.GOLD);
			int amount = (2 < result.Length) ? Math.Max(1, result[2]) : 1;
			apdat_.player_.AddResearchPoint(Player.RESEARCH_ADD_HARVEST, (Player.POINT)kind, amount);
			SetFukidashi(FUKIDASHI_HARVEST, 40);
		}

		/// <summary>
		/// Resting inside the house: stamina comes back by the house's heal power (and its
		/// at-home bonus) each game minute; out again when full and it is not night.
		/// </summary>
		private void UpdateRest()
		{
			MapChip house = GetHouseChip();
			if (house == null)
			{
				ChangeState(GetLifeState());
				return;
			}
			int heal = 1 + house.GetModel().houseHealPow_ + Math.Max(0, house.building_.GetParam(ChipModel.PARAM_AT_HOME)) / 10;
			workSec_ += STEP_SEC;
			if (60 <= workSec_)
			{
				workSec_ -= 60;
				moveHP_ = Math.Min(GetMoveHPMax(), moveHP_ + heal);
			}
			if (GetMoveHPMax() <= moveHP_ && apdat_.GetTimeZone() != 3)
			{
				workSec_ = 0;
				ChangeState(STATE_LIFE);
			}
		}

		// ---------------------------------------------------------------- guests

		/// <summary>
		/// Puts a guest ashore at the port cell ax,ay of map, where its vehicle from island waits
		/// (the cell is the guest's home: it boards there again); it tours visitNum spots.
		/// </summary>
		public void Disembark(Map map, int ax, int ay, int island, int visitNum)
		{
			SetMap(map);
			SetCellPosition(ax, ay);
			homeX_ = ax;
			homeY_ = ay;
			tripIsland_ = island;
			visitNum_ = visitNum;
			hide_ = 1;
			ChangeState(STATE_GUEST);
		}

		/// <summary>
		/// Where a guest goes next: into a hotel by night, else to the next spot to tour while its
		/// stay lasts, else back to its vehicle.
		/// </summary>
		private void ControlGuest()
		{
			if (processStep_ != GUEST_DECIDE || map_ == null)
			{
				return;
			}
			if (apdat_.GetTimeZone() == AppData.TIME_ZONE_NIGHT && GoVisit(map_.hotelPos_))
			{
				return;
			}
			if (0 < wait_ && 0 < visitNum_ && GoVisit(map_.tourPos_))
			{
				return;
			}
			goingHome_ = true;
			if (!PlanRoute(homeX_, homeY_))
			{
				// No way back on foot: the vehicle takes the guest aboard where it stands.
				route_.RemoveAllElements();
			}
			processStep_ = GUEST_WALK;
		}

		/// <summary>Sets off for a random spot of the list whose line has room; false when none can be reached.</summary>
		private bool GoVisit(Vector spots)
		{
			int n = spots.Size();
			int first = (0 < n) ? AppData.GetRandInt(n) : 0;
			for (int i = 0; i < n; i++)
			{
				MapChip chip = (MapChip)spots.ElementAt((first + i) % n);
				int ax = chip.GetAX();
				int ay = chip.GetAY();
				if (Building.GUEST_QUEUE_MAX <= apdat_.GetGoVisitNum(type_, ax, ay) || !PlanRoute(ax, ay))
				{
					continue;
				}
				// The walk ends next to the spot, where its line starts.
				int[] last = (int[])route_.LastElement();
				if (last[0] == ax && last[1] == ay)
				{
					route_.RemoveElementAt(route_.Size() - 1);
				}
				visitChipAx_ = ax;
				visitChipAy_ = ay;
				visitQueueIndex_ = -1;
				goingHome_ = false;
				processStep_ = GUEST_WALK;
				return true;
			}
			return false;
		}

		/// <summary>One step of a guest's visit; false once it has boarded its vehicle again.</summary>
		private bool UpdateGuest()
		{
			if (processStep_ != GUEST_HOTEL && 0 < wait_)
			{
				wait_--;
			}
			if (processStep_ == GUEST_WALK)
			{
				if (!Walk())
				{
					return true;
				}
				route_.RemoveAllElements();
				if (goingHome_)
				{
					goingHome_ = false;
					Vehicle.Board(tripIsland_, homeX_, homeY_);
					return false;
				}
				JoinLine();
			}
			else if (processStep_ == GUEST_QUEUE)
			{
				UpdateLine();
			}
			else if (processStep_ == GUEST_HOTEL && apdat_.GetTimeZone() != AppData.TIME_ZONE_NIGHT)
			{
				// Out of the hotel in the morning.
				hide_ = 1;
				processStep_ = GUEST_DECIDE;
			}
			return true;
		}

		/// <summary>The building of the spot visited while it still takes guests (a price or a hotel), else null.</summary>
		private Building GetVisitBuilding()
		{
			MapChip chip = (map_ == null) ? null : map_.GetAryMapChip(visitChipAx_, visitChipAy_, true);
			if (chip == null || chip.building_ == null || chip.building_.IsBuild())
			{
				return null;
			}
			Building b = chip.building_;
			return (b.IsShopChip() || b.GetModel().CheckType(ChipModel.TYPE_HOTEL)) ? b : null;
		}

		/// <summary>At the spot: joins the end of its line, which runs out on the side the guest came from.</summary>
		private void JoinLine()
		{
			if (GetVisitBuilding() == null)
			{
				LeaveLine();
				processStep_ = GUEST_DECIDE;
				return;
			}
			int[] cell = GetCell();
			int dx = cell[0] - visitChipAx_;
			int dy = cell[1] - visitChipAy_;
			if (Math.Abs(dy) <= Math.Abs(dx))
			{
				visitDir_ = (0 <= dx) ? 0 : 2;
			}
			else
			{
				visitDir_ = (0 < dy) ? 1 : 3;
			}
			visitQueueIndex_ = apdat_.GetVisitLastLineQueueIndex(type_, visitChipAx_, visitChipAy_) + 1;
			workSec_ = 0;
			processStep_ = GUEST_QUEUE;
		}

		/// <summary>
		/// In a spot's line: moves up to its place; at the head it is served (workSec_ counts the
		/// updates), pays the building's guest price as guest money and leaves the line, into the
		/// hotel for the night when the spot is one.
		/// </summary>
		private void UpdateLine()
		{
			Building b = GetVisitBuilding();
			if (b == null)
			{
				LeaveLine();
				processStep_ = GUEST_DECIDE;
				return;
			}
			int[] pos = apdat_.GetVisitOrderPosition(visitChipAx_, visitChipAy_, visitQueueIndex_, visitDir_);
			if (!StepTo(pos[0], pos[1]) || 0 < visitQueueIndex_)
			{
				return;
			}
			workSec_++;
			if (workSec_ < GUEST_SERVE)
			{
				return;
			}
			workSec_ = 0;
			int price = b.GetGuestPrice();
			if (0 < price)
			{
				apdat_.player_.AddMoney(Player.MONEY_TYPE_GUEST, price);
			}
			bool hotel = b.GetModel().CheckType(ChipModel.TYPE_HOTEL);
			LeaveLine();
			if (hotel)
			{
				hide_ = 0;
				processStep_ = GUEST_HOTEL;
			}
			else
			{
				visitNum_--;
				processStep_ = GUEST_DECIDE;
			}
		}

		/// <summary>Leaves the line of the spot visited; those behind move up a place.</summary>
		private void LeaveLine()
		{
			int ax = visitChipAx_;
			int ay = visitChipAy_;
			int index = visitQueueIndex_;
			visitChipAx_ = -1;
			visitChipAy_ = -1;
			visitQueueIndex_ = -1;
			if (index < 0)
			{
				return;
			}
			Vector list = apdat_.humans_[type_];
			for (int i = 0; i < list.Size(); i++)
			{
				Human h = (Human)list.ElementAt(i);
				if (h.visitChipAx_ == ax && h.visitChipAy_ == ay && index < h.visitQueueIndex_)
				{
					h.visitQueueIndex_--;
				}
			}
		}

		// ---------------------------------------------------------------- party and trips

		private static MapChip GetWharf(Map map)
		{
			if (map == null || map.ports_ == null || map.ports_[ChipModel.VEHICLE_PORT_WHARF].Size() <= 0)
			{
				return null;
			}
			return (MapChip)map.ports_[ChipModel.VEHICLE_PORT_WHARF].ElementAt(0);
		}

		/// <summary>Step 0 walks to the home wharf, step 1 waits there hidden until called home.</summary>
		private void UpdateJoinParty()
		{
			if (processStep_ == 0)
			{
				if (route_.Size() <= 0)
				{
					MapChip wharf = GetWharf(map_);
					if (wharf == null || !PlanRoute(wharf.GetAX(), wharf.GetAY()))
					{
						hide_ = 0;
						processStep_ = 1;
						return;
					}
				}
				if (Walk())
				{
					route_.RemoveAllElements();
					hide_ = 0;
					processStep_ = 1;
				}
			}
		}

		/// <summary>
		/// Voyage of the player's character to tripIsland_ (the search island, or home). Steps:
		/// 0 walk to the wharf, 1 put to sea on the world map and plan the sea route, 2 sail it,
		/// 3 land at the island's wharf.
		/// </summary>
		private void UpdateVoyage()
		{
			Player p = apdat_.player_;
			if (processStep_ == 0)
			{
				if (route_.Size() <= 0)
				{
					MapChip wharf = GetWharf(map_);
					if (wharf == null || !PlanRoute(wharf.GetAX(), wharf.GetAY()))
					{
						processStep_ = 1;
						return;
					}
				}
				if (Walk())
				{
					route_.RemoveAllElements();
					processStep_ = 1;
				}
				return;
			}
			if (processStep_ == 1)
			{
				if (tripIsland_ < 0)
				{
					tripIsland_ = p.searchIslandIndex_;
				}
				WorldMap world = apdat_.worldMap_;
				int fromIsland = (map_ != null) ? map_.id_ : p.GetHomeIsland().id_;
				WorldChip from = world.GetPortChip(fromIsland);
				WorldChip to = world.GetPortChip(tripIsland_);
				if (from == null || to == null || fromIsland == tripIsland_)
				{
					processStep_ = 3;
					return;
				}
				PlanVoyage(from, to);
				int[] start = (int[])route_.ElementAt(0);
				mapMoveMode_ = 1;
				x_ = start[0];
				y_ = start[1];
				oldX_ = x_;
				oldY_ = y_;
				p.sailingMoveLengthNow_ = 0;
				p.sailingMoveLengthMax_ = GetVoyageLength();
				p.ChangeSailingBottomState(Player.SAILING_BOTTOM_STATE_OPEN);
				p.state_ = Player.STATE_GOING;
				processStep_ = 2;
				return;
			}
			if (processStep_ == 2)
			{
				if (Sail())
				{
					processStep_ = 3;
				}
				return;
			}
			// Landing.
			Land();
		}

		/// <summary>
		/// Plans the route between two ports on the world map: by sea where the sea connects them
		/// (moveState_ 4), else straight through the air (moveState_ 8). route_ holds pixel points.
		/// </summary>
		private void PlanVoyage(WorldChip from, WorldChip to)
		{
			route_.RemoveAllElements();
			routeIndex_ = 1;
			WorldMap world = apdat_.worldMap_;
			int[][][] nodes = world.GetRouteMap(WorldMap.C3TYPE_SEA, from.GetAX(), from.GetAY(), to.GetAX(), to.GetAY());
			int[] near = WorldMap.GetNearNeighborNode(nodes, to.GetAX(), to.GetAY());
			Vector back = new Vector();
			if (near != null)
			{
				int[] c = WorldMap.GetCellCenter(to.GetAX(), to.GetAY());
				back.AddElement(new int[] { c[0], c[1] });
				int x = near[2];
				int y = near[3];
				for (int guard = 0; guard < nodes.Length * nodes[0].Length; guard++)
				{
					c = WorldMap.GetCellCenter(x, y);
					back.AddElement(new int[] { c[0], c[1] });
					int[] n = nodes[y][x];
					if (n[4] == -1 || (x == from.GetAX() && y == from.GetAY()))
					{
						break;
					}
					x = n[4];
					y = n[5];
				}
			}
			if (1 < back.Size())
			{
				moveState_ = WorldMap.C3TYPE_SEA;
				for (int i = back.Size() - 1; 0 <= i; i--)
				{
					route_.AddElement(back.ElementAt(i));
				}
				int[] first = (int[])route_.ElementAt(0);
				int[] s = WorldMap.GetCellCenter(from.GetAX(), from.GetAY());
				if (first[0] != s[0] || first[1] != s[1])
				{
					route_.InsertElementAt(new int[] { s[0], s[1] }, 0);
				}
			}
			else
			{
				moveState_ = WorldMap.C3TYPE_SKY;
				int[] s = WorldMap.GetCellCenter(from.GetAX(), from.GetAY());
				route_.AddElement(new int[] { s[0], s[1] });
				int[] e = WorldMap.GetCellCenter(to.GetAX(), to.GetAY());
				route_.AddElement(new int[] { e[0], e[1] });
			}
		}

		private float GetVoyageLength()
		{
			float len = 0;
			for (int i = 1; i < route_.Size(); i++)
			{
				int[] a = (int[])route_.ElementAt(i - 1);
				int[] b = (int[])route_.ElementAt(i);
				len += (float)Math.Sqrt((b[0] - a[0]) * (b[0] - a[0]) + (b[1] - a[1]) * (b[1] - a[1]));
			}
			return len;
		}

		/// <summary>Sails along the world route; the travelled length feeds the voyage strip.</summary>
		private bool Sail()
		{
			Player p = apdat_.player_;
			float step = SAIL_SPEED;
			while (0 < step && routeIndex_ < route_.Size())
			{
				int[] pt = (int[])route_.ElementAt(routeIndex_);
				float dx = pt[0] - x_;
				float dy = pt[1] - y_;
				float dist = (float)Math.Sqrt(dx * dx + dy * dy);
				if (dist <= step)
				{
					x_ = pt[0];
					y_ = pt[1];
					step -= dist;
					p.sailingMoveLengthNow_ += dist;
					routeIndex_++;
					continue;
				}
				x_ += dx * step / dist;
				y_ += dy * step / dist;
				p.sailingMoveLengthNow_ += step;
				step = 0;
			}
			if (p.sailingMoveLengthMax_ < p.sailingMoveLengthNow_)
			{
				p.sailingMoveLengthNow_ = p.sailingMoveLengthMax_;
			}
			return route_.Size() <= routeIndex_;
		}

		/// <summary>
		/// Arrives at tripIsland_: home means normal life again; another island loads its map and
		/// the character stands at its wharf, free to look around (state 8).
		/// </summary>
		private void Land()
		{
			Player p = apdat_.player_;
			bool bySea = moveState_ != WorldMap.C3TYPE_SKY;
			mapMoveMode_ = 0;
			moveState_ = Map.C3TYPE_DEFAULT;
			route_.RemoveAllElements();
			p.ChangeSailingBottomState(Player.SAILING_BOTTOM_STATE_CLOSE);
			if (p.state_ == Player.STATE_GOING)
			{
				p.state_ = Player.STATE_NORMAL;
			}
			Map target;
			if (tripIsland_ == p.GetHomeIsland().id_)
			{
				target = p.GetHomeMap();
			}
			else
			{
				target = p.GetSearchMap();
				if (target == null || target.id_ != tripIsland_)
				{
					target = p.LoadSearchMap();
				}
				if (target == null)
				{
					target = p.GetHomeMap();
				}
			}
			tripIsland_ = -1;
			SetMap(target);
			MapChip wharf = GetWharf(target);
			if (wharf != null)
			{
				SetCellPosition(wharf.GetAX(), wharf.GetAY());
			}
			else
			{
				SetPosition(target.curX_, target.curY_, dir_);
			}
			if (target == p.GetHomeMap())
			{
				ChangeState(GetLifeState());
			}
			else
			{
				ChangeState(STATE_SEARCH_ISLAND);
				if (this == p.human_)
				{
					// The explorer's arrival: the banner (type 50), then the view moves to the search map.
					apdat_.Push(form.SubForm.CreateArriveIsland(apdat_.islandList_[target.id_], bySea));
					apdat_.Push(form.SubForm.CreateArriveSearchIsland());
				}
			}
		}

		/// <summary>
		/// Walk to the area of the course being searched. On another island the voyage comes
		/// first. At the area the search starts and the character waits there in daily life.
		/// </summary>
		private void UpdateGoSearchArea()
		{
			Player p = apdat_.player_;
			data.Course course = p.GetSearchCourse();
			if (course == null || course.GetArea() == null)
			{
				p.state_ = Player.STATE_NORMAL;
				ChangeState(GetLifeState());
				return;
			}
			Area area = course.GetArea();
			data.Island island = area.GetIsLand();
			Map target = (island.homeIsland_ == 0) ? p.GetHomeMap() : p.GetSearchMap();
			if (target == null || target.id_ != island.id_ || map_ != target || mapMoveMode_ != 0)
			{
				// Sail there first, then come back to this state.
				script_.InsertElementAt(new int[] { SCR_STATE, STATE_GO_SEARCH_AREA }, 0);
				ChangeState(STATE_GO_SEARCH_MAP);
				tripIsland_ = island.id_;
				return;
			}
			if (processStep_ == 0)
			{
				p.state_ = Player.STATE_GOING;
				MapChip parent = target.GetAreaParent(area, true);
				if (parent == null || !PlanRoute(parent.GetAX(), parent.GetAY()))
				{
					processStep_ = 2;
					return;
				}
				processStep_ = 1;
				return;
			}
			if (processStep_ == 1)
			{
				if (!Walk())
				{
					return;
				}
				route_.RemoveAllElements();
				processStep_ = 2;
				return;
			}
			p.state_ = Player.STATE_SEARCH;
			p.StartSearch();
			ChangeState(STATE_LIFE);
			processStep_ = LIFE_SEARCHING;
		}

		/// <summary>Free time on a search island: strolls about until called elsewhere.</summary>
		private void UpdateSearchIsland()
		{
			if (processStep_ == LIFE_DECIDE)
			{
				Stroll();
				return;
			}
			UpdateLife();
		}

		// ---------------------------------------------------------------- drawing

		private void Animate()
		{
			bool moving = oldX_ != x_ || oldY_ != y_;
			int seb;
			if (IsEnemy())
			{
				seb = moving ? ((dir_ == 1 || dir_ == 2) ? ENEMY_WALK_RIGHT : ENEMY_WALK_LEFT) : ENEMY_STAND;
				if (seb != seb_)
				{
					seb_ = seb;
					frame_ = 0;
				}
				int max = apdat_.resEnemy_.seb[seb_].GetMaxFrame();
				frame_ = (max <= 0) ? 0 : (frame_ + 1) % max;
			}
			else
			{
				if (mapMoveMode_ != 0)
				{
					seb = BODY_SAIL;
				}
				else if (moving)
				{
					seb = BODY_WALK[dir_];
				}
				else if (state_ == STATE_LIFE && processStep_ == LIFE_WORK)
				{
					seb = BODY_WORK;
				}
				else
				{
					seb = BODY_STAND;
				}
				if (seb != seb_)
				{
					seb_ = seb;
					frame_ = 0;
				}
				frame_ = apdat_.player_.GetNextLoopFrame(seb_, frame_)[0];
			}
			// A small hop when a harvest comes in.
			if (fukidashi_ == FUKIDASHI_HARVEST && jump_ == -1 && fukidashiTime_ == 40)
			{
				jump_ = 0;
			}
			if (0 <= jump_)
			{
				drawH_ = TJumpTable[jump_] * 4096;
				jump_++;
				if (TJumpTable.Length <= jump_)
				{
					jump_ = -1;
					drawH_ = 0;
				}
			}
		}

		/// <summary>
		/// Queues the person for the depth-sorted drawing (AppData z-sort type 1: id is the index
		/// in humans_[type_], seb the list, x,y the screen feet). The key is the feet on the
		/// ground, so people sort with the chips they stand among.
		/// </summary>
		public void RegistZSort(int index, int ofsX, int ofsY)
		{
			if (!Visible())
			{
				return;
			}
			int z = (int)y_ + ofsY + 1;
			apdat_.InsertGameObject(0, 1, index, z, type_, 0, drawX_ + ofsX, drawY_ + ofsY);
		}

		/// <summary>Draws the person with the feet at screen x,y and remembers where.</summary>
		public void Draw(Graphics g, int x, int y)
		{
			paint_[0] = x;
			paint_[1] = y;
			int h = drawH_ / 4096;
			if (mapMoveMode_ != 0)
			{
				if (moveState_ == WorldMap.C3TYPE_SKY)
				{
					if (vehicleType_ == 3)
					{
						apdat_.vehicleList_[7].DrawMap(g, x, y - 4, 0, 0, 1);
					}
					else
					{
						apdat_.resVehicle_.DrawSeb(g, x, y, apdat_.vehicleList_[5].seb_, 0, 1);
					}
					return;
				}
				GetCharacter().Draw(g, x, y, BODY_SAIL, frame_);
				return;
			}
			if (IsEnemy())
			{
				enemyModel_.Draw(g, x, y, -h, seb_, frame_);
				return;
			}
			GetCharacter().Draw(g, x, y - h, seb_, frame_);
		}

		/// <summary>Drawn over the map after sorting: the person's balloon.</summary>
		public void DrawOpt(Graphics g, int ofsX, int ofsY)
		{
			if (!Visible() || fukidashi_ < 0 || mapMoveMode_ != 0)
			{
				return;
			}
			apdat_.DrawBalloon(g, fukidashi_, drawX_ + ofsX, drawY_ + ofsY - 30 - drawH_ / 4096);
		}

		// ---------------------------------------------------------------- save

		/// <summary>
		/// Writes the person for AppData's game save; Load reads the same order. The map is stored
		/// as its Player map index, a companion by its box id.
		/// </summary>
		public void Save(OutputStream os)
		{
			StreamUtil.WriteInt(os, type_);
			StreamUtil.WriteInt(os, id_);
			StreamUtil.WriteInt(os, characterIndex_);
			StreamUtil.WriteInt(os, enemyModel_ != null ? enemyModel_.boxID_ : -1);
			StreamUtil.WriteInt(os, (map_ != null && apdat_.player_ != null) ? apdat_.player_.MapIndexOf(map_) : -1);
			StreamUtil.WriteFloat(os, x_);
			StreamUtil.WriteFloat(os, y_);
			StreamUtil.WriteInt(os, dir_);
			StreamUtil.WriteInt(os, homeX_);
			StreamUtil.WriteInt(os, homeY_);
			StreamUtil.WriteInt(os, workX_);
			StreamUtil.WriteInt(os, workY_);
			StreamUtil.WriteInt(os, state_);
			StreamUtil.WriteInt(os, processStep_);
			StreamUtil.WriteInt(os, hide_);
			StreamUtil.WriteInt(os, moveHP_);
			StreamUtil.WriteInt(os, mapMoveMode_);
			StreamUtil.WriteInt(os, moveState_);
			StreamUtil.WriteInt(os, vehicleType_);
			StreamUtil.WriteInt(os, visitChipAx_);
			StreamUtil.WriteInt(os, visitChipAy_);
			StreamUtil.WriteInt(os, visitQueueIndex_);
			StreamUtil.WriteInt(os, visitDir_);
			StreamUtil.WriteInt(os, visitNum_);
			StreamUtil.WriteInt(os, wait_);
			StreamUtil.WriteInt(os, workSec_);
			StreamUtil.WriteInt(os, tripIsland_);
			StreamUtil.WriteBoolean(os, goingHome_);
			StreamUtil.WriteInt(os, routeIndex_);
			StreamUtil.WriteInt(os, route_.Size());
			for (int i = 0; i < route_.Size(); i++)
			{
				ext.util.Lib.WriteIntArray(os, (int[])route_.ElementAt(i));
			}
			StreamUtil.WriteInt(os, script_.Size());
			for (int i = 0; i < script_.Size(); i++)
			{
				ext.util.Lib.WriteIntArray(os, (int[])script_.ElementAt(i));
			}
		}

		/// <summary>Call after Player.Load, so the maps and the companion box exist.</summary>
		public void Load(InputStream var_in)
		{
			type_ = StreamUtil.ReadInt(var_in);
			id_ = StreamUtil.ReadInt(var_in);
			characterIndex_ = StreamUtil.ReadInt(var_in);
			int boxID = StreamUtil.ReadInt(var_in);
			int mapIndex = StreamUtil.ReadInt(var_in);
			x_ = StreamUtil.ReadFloat(var_in);
			y_ = StreamUtil.ReadFloat(var_in);
			dir_ = StreamUtil.ReadInt(var_in);
			homeX_ = StreamUtil.ReadInt(var_in);
			homeY_ = StreamUtil.ReadInt(var_in);
			workX_ = StreamUtil.ReadInt(var_in);
			workY_ = StreamUtil.ReadInt(var_in);
			state_ = StreamUtil.ReadInt(var_in);
			processStep_ = StreamUtil.ReadInt(var_in);
			hide_ = StreamUtil.ReadInt(var_in);
			moveHP_ = StreamUtil.ReadInt(var_in);
			mapMoveMode_ = StreamUtil.ReadInt(var_in);
			moveState_ = StreamUtil.ReadInt(var_in);
			vehicleType_ = StreamUtil.ReadInt(var_in);
			visitChipAx_ = StreamUtil.ReadInt(var_in);
			visitChipAy_ = StreamUtil.ReadInt(var_in);
			visitQueueIndex_ = StreamUtil.ReadInt(var_in);
			visitDir_ = StreamUtil.ReadInt(var_in);
			visitNum_ = StreamUtil.ReadInt(var_in);
			wait_ = StreamUtil.ReadInt(var_in);
			workSec_ = StreamUtil.ReadInt(var_in);
			tripIsland_ = StreamUtil.ReadInt(var_in);
			goingHome_ = StreamUtil.ReadBoolean(var_in);
			routeIndex_ = StreamUtil.ReadInt(var_in);
			route_ = new Vector();
			int num = StreamUtil.ReadInt(var_in);
			for (int i = 0; i < num; i++)
			{
				route_.AddElement(ext.util.Lib.ReadIntArray(var_in));
			}
			script_ = new Vector();
			num = StreamUtil.ReadInt(var_in);
			for (int i = 0; i < num; i++)
			{
				script_.AddElement(ext.util.Lib.ReadIntArray(var_in));
			}
			map_ = (0 <= mapIndex) ? apdat_.player_.GetMap(mapIndex) : null;
			if (map_ == null)
			{
				map_ = apdat_.player_.GetHomeMap();
			}
			enemyModel_ = null;
			if (boxID != -1)
			{
				Vector box = apdat_.player_.enemyBox_;
				for (int i = 0; i < box.Size(); i++)
				{
					data.Enemy e = (data.Enemy)box.ElementAt(i);
					if (e.boxID_ == boxID)
					{
						enemyModel_ = e;
						break;
					}
				}
			}
			seb_ = IsEnemy() ? ENEMY_STAND : BODY_STAND;
			frame_ = 0;
			oldX_ = x_;
			oldY_ = y_;
			UpdateDrawPos();
		}
	}
}
