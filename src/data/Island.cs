using java.io;
using kairo.unity.util;
using ui = kairo.unity.ui;
using StringArrayStream = ext.util.StringArrayStream;

namespace data
{
	/// <summary>
	/// An island of the world map. The flags follow the game's rule that 0 means yes:
	/// homeIsland_ 0 the player's island, noHuman_ 0 uninhabited, pirateShipFlag_ 0 the pirate
	/// ship, colosseumFlag_ 0 the colosseum island, hide_ 0 hidden, hideSea_ 0 shown as sea,
	/// investOk_[k] 0 investment kind k open.
	/// Investments: kind k has investEnvent_[k].Length steps, row {price, event}; paying a step
	/// and landing the money helicopter calls AddLvInvest, which starts the step's event (the
	/// events raise the island's guest and vehicle levels).
	/// </summary>
	public class Island : BaseData
	{
		/// <summary>Number of investment kinds.</summary>
		public const int INVEST_MAX = 4;

		/// <summary>
		/// Achievement types that SearchCourse.AddAchievePoint records. Types 0 (first clear),
		/// 2 (casket) and 6 (event) are passed as numbers by SubForm 11, Player and SearchEvent.
		/// </summary>
		public const int ACHIEVE_CLEAR = 1;
		public const int ACHIEVE_BATTLE = 3;
		public const int ACHIEVE_DESTRUCT = 4;
		public const int ACHIEVE_DIG = 5;
		public const int ACHIEVE_PERFECT = 7;

		/// <summary>Coin slots: one coin for each 20% of achievement.</summary>
		public const int GOLD_SLOT = 5;

		/// <summary>Names of the investment kinds.</summary>
		public static string[] investNames_ = new string[] {
			"観光",
			"流通",
			"商店",
			"交通"
		};

		/// <summary>One-line explanations of the investment kinds.</summary>
		public static string[] investExplain_ = new string[] {
			"島からの観光客が増えます",
			"島との流通が良くなります",
			"お店を巡る数が増えます",
			"移動手段が向上します"
		};

		/// <summary>Name.</summary>
		public string name_ = string.Empty;

		/// <summary>Map file index (record 1/3 list.inf).</summary>
		public int mapIndex_;

		public int homeIsland_ = 1;
		public int noHuman_ = 1;
		public int pirateShipFlag_ = 1;
		public int colosseumFlag_ = 1;

		/// <summary>Values of hide_ and hideSea_ at the start of a game.</summary>
		public sbyte firstHide_;
		public sbyte firstHideSea_;

		/// <summary>0 = hidden; an event reveals it.</summary>
		public int hide_;

		/// <summary>0 = drawn as sea.</summary>
		public int hideSea_;

		/// <summary>Area indices of the island.</summary>
		public int[] area_;

		/// <summary>Persons living on the island (charList_ indices), in the order guests are found.</summary>
		public int[] guest_;

		/// <summary>Client giving the island's events; -1 = none.</summary>
		public int eventClientID_ = -1;

		/// <summary>Achievement needed for 100%.</summary>
		public int achieveMax_ = 1;

		/// <summary>Achievement reached.</summary>
		public int achieveNow_;

		/// <summary>Achievement each ACHIEVE_* type is worth here.</summary>
		public int[] achieveTable_;

		/// <summary>Events started at achievement ratios: rows {percent, event}.</summary>
		public int[][] achieveEvent_;

		/// <summary>Events started at clear-area ratios: rows {percent, event}.</summary>
		public int[][] frontierEvent_;

		/// <summary>Coin slot flags, one per 20% of achievement: 1 = coin still to be won.</summary>
		public int[] getGold_;

		/// <summary>Investment steps per kind: rows {price, event}.</summary>
		public int[][][] investEnvent_;

		/// <summary>Steps paid per kind.</summary>
		public int[] investEnventStep_;

		/// <summary>Values of investOk_ at the start of a game.</summary>
		public int[] firstInvestOk_;

		/// <summary>0 = investment kind open.</summary>
		public int[] investOk_;

		/// <summary>Sea encounters: rows {group, percent}, and their level.</summary>
		public int[][] seaEnemy_;
		public int seaLv_;

		/// <summary>Sky encounters: rows {group, percent}, and their level.</summary>
		public int[][] skyEnemy_;
		public int skyLv_;

		/// <summary>Values of the visit levels at the start of a game.</summary>
		public int[] firstVisitLv_;

		/// <summary>Route levels to this island per vehicle type; -1 = no route. Vehicles whose lv_ equals it are used.</summary>
		public int visitShipLv_ = -1;
		public int visitCarLv_ = -1;
		public int visitTrainLv_ = -1;
		public int visitSkyLv_ = -1;

		/// <summary>Guests that may be met so far (the first addGuestNum_ of guest_).</summary>
		public int addGuestNum_;

		/// <summary>Extra shops each of the island's guests tours on a visit (the 商店 investment).</summary>
		public int addGuestMove_;

		public Island()
		{
		}

		/// <summary>
		/// Row layout: I id, S name, I mapIndex, B homeIsland, B noHuman, B pirateShip,
		/// B colosseum, B hide, B hideSea, IA area, IA guest, I eventClientID, I achieveMax,
		/// IA achieveTable (worth of each ACHIEVE_* type), DA achieveEvent (rows {percent, event}),
		/// DA frontierEvent (rows {percent, event}), IA investOk (4 values, 0 open),
		/// DA invest0, DA invest1, DA invest2, DA invest3 (rows {price, event}),
		/// DA seaEnemy (rows {group, percent}), I seaLv, DA skyEnemy, I skyLv,
		/// I visitShipLv, I visitCarLv, I visitTrainLv, I visitSkyLv (-1 no route).
		/// </summary>
		public static Island UnPack(string s)
		{
			if (apdat_ == null)
			{
				apdat_ = main.AppData.GetInstance();
			}
			StringArrayStream ss = new StringArrayStream(s);
			Island data = new Island();
			data.id_ = ss.GetInt();
			data.name_ = ss.GetString();
			data.mapIndex_ = ss.GetInt();
			data.homeIsland_ = ss.GetByte();
			data.noHuman_ = ss.GetByte();
			data.pirateShipFlag_ = ss.GetByte();
			data.colosseumFlag_ = ss.GetByte();
			data.firstHide_ = ss.GetByte();
			data.firstHideSea_ = ss.GetByte();
			data.area_ = ss.GetIntArray();
			data.guest_ = ss.GetIntArray();
			data.eventClientID_ = ss.GetInt();
			data.achieveMax_ = ss.GetInt();
			data.achieveTable_ = ss.GetIntArray();
			data.achieveEvent_ = ss.GetDoubleArray();
			data.frontierEvent_ = ss.GetDoubleArray();
			data.firstInvestOk_ = new int[INVEST_MAX];
			int[] ok = ss.GetIntArray();
			for (int i = 0; i < INVEST_MAX; i++)
			{
				// Kinds the row leaves out stay closed.
				data.firstInvestOk_[i] = (i < ok.Length) ? ok[i] : 1;
			}
			data.investEnvent_ = new int[INVEST_MAX][][];
			for (int i = 0; i < INVEST_MAX; i++)
			{
				data.investEnvent_[i] = ss.GetDoubleArray();
			}
			data.seaEnemy_ = ss.GetDoubleArray();
			data.seaLv_ = ss.GetInt();
			data.skyEnemy_ = ss.GetDoubleArray();
			data.skyLv_ = ss.GetInt();
			data.firstVisitLv_ = new int[] { ss.GetInt(), ss.GetInt(), ss.GetInt(), ss.GetInt() };
			if (data.achieveMax_ <= 0)
			{
				// Ratios divide by it.
				data.achieveMax_ = 1;
			}
			data.NewGame();
			return data;
		}

		public override void NewGame()
		{
			hide_ = firstHide_;
			hideSea_ = firstHideSea_;
			achieveNow_ = 0;
			getGold_ = new int[GOLD_SLOT];
			for (int i = 0; i < getGold_.Length; i++)
			{
				getGold_[i] = 1;
			}
			investEnventStep_ = new int[INVEST_MAX];
			investOk_ = new int[INVEST_MAX];
			java.lang.JSystem.Arraycopy(firstInvestOk_, 0, investOk_, 0, INVEST_MAX);
			visitShipLv_ = firstVisitLv_[0];
			visitCarLv_ = firstVisitLv_[1];
			visitTrainLv_ = firstVisitLv_[2];
			visitSkyLv_ = firstVisitLv_[3];
			addGuestNum_ = 0;
			addGuestMove_ = 0;
		}

		/// <summary>
		/// Write order: hide, hideSea, achieveNow, getGold (IA), investStep (IA), investOk (IA),
		/// visitShip, visitCar, visitTrain, visitSky, addGuestNum, addGuestMove.
		/// </summary>
		public override void Save(OutputStream os)
		{
			StreamUtil.WriteByte(os, hide_);
			StreamUtil.WriteByte(os, hideSea_);
			StreamUtil.WriteInt(os, achieveNow_);
			ext.util.Lib.WriteIntArray(os, getGold_);
			ext.util.Lib.WriteIntArray(os, investEnventStep_);
			ext.util.Lib.WriteIntArray(os, investOk_);
			StreamUtil.WriteInt(os, visitShipLv_);
			StreamUtil.WriteInt(os, visitCarLv_);
			StreamUtil.WriteInt(os, visitTrainLv_);
			StreamUtil.WriteInt(os, visitSkyLv_);
			StreamUtil.WriteInt(os, addGuestNum_);
			StreamUtil.WriteInt(os, addGuestMove_);
		}

		public override void Load(InputStream stream)
		{
			hide_ = StreamUtil.ReadByte(stream);
			hideSea_ = StreamUtil.ReadByte(stream);
			achieveNow_ = StreamUtil.ReadInt(stream);
			getGold_ = ext.util.Lib.ReadIntArray(stream);
			investEnventStep_ = ext.util.Lib.ReadIntArray(stream);
			investOk_ = ext.util.Lib.ReadIntArray(stream);
			visitShipLv_ = StreamUtil.ReadInt(stream);
			visitCarLv_ = StreamUtil.ReadInt(stream);
			visitTrainLv_ = StreamUtil.ReadInt(stream);
			visitSkyLv_ = StreamUtil.ReadInt(stream);
			addGuestNum_ = StreamUtil.ReadInt(stream);
			addGuestMove_ = StreamUtil.ReadInt(stream);
		}

		/// <summary>The island's name; the player's own island carries the name the player gave it.</summary>
		public string GetName()
		{
			if (homeIsland_ == 0 && apdat_.player_ != null && apdat_.player_.islandName_ != null)
			{
				return apdat_.player_.islandName_;
			}
			return name_;
		}

		public bool IsHide()
		{
			return hide_ == 0;
		}

		public bool IsHideSea()
		{
			return hideSea_ == 0;
		}

		/// <summary>True when the island is shown and at least one of its areas has been explored.</summary>
		public bool IsFindIsland()
		{
			if (IsHide())
			{
				return false;
			}
			for (int i = 0; i < area_.Length; i++)
			{
				Area a = apdat_.areaList_[area_[i]];
				if (a != null && a.searchEnd_ == 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>The persons living on the island, as Character, in guest_ order.</summary>
		public java.util.Vector GetGuest()
		{
			java.util.Vector v = new java.util.Vector();
			for (int i = 0; i < guest_.Length; i++)
			{
				v.AddElement(apdat_.charList_[guest_[i]]);
			}
			return v;
		}

		/// <summary>Number of the island's areas whose search has ended.</summary>
		private int GetClearAreaNum()
		{
			int n = 0;
			for (int i = 0; i < area_.Length; i++)
			{
				Area a = apdat_.areaList_[area_[i]];
				if (a != null && a.searchEnd_ == 0)
				{
					n++;
				}
			}
			return n;
		}

		/// <summary>Percent of the island's areas explored (0 with no areas).</summary>
		public int GetClearAreaRatio()
		{
			if (area_.Length <= 0)
			{
				return 0;
			}
			return GetClearAreaNum() * 100 / area_.Length;
		}

		/// <summary>Explored areas over all areas, such as "3/5".</summary>
		public string GetClearInfoStr()
		{
			return GetClearAreaNum() + "/" + area_.Length;
		}

		/// <summary>
		/// Draws the clear ratio as a 52×11 star bar with its left edge at x: a full star per 20%
		/// and a half star for a remaining 10%.
		/// </summary>
		public void DrawClearAreaRatio(ui.Graphics g, int x, int y)
		{
			g.SetColor(255, 255, 255);
			g.DrawRect(x, y, 52, 11);
			g.SetColor(254, 191, 83);
			g.FillRect(x + 1, y + 1, 51, 10);
			int ratio = GetClearAreaRatio();
			int pos = 0;
			while (0 < ratio)
			{
				if (0 <= ratio - 20)
				{
					apdat_.DrawEffect(g, x + 2 + pos, y + 2, 18, 0);
					ratio -= 20;
					pos += 10;
				}
				else
				{
					if (ratio - 10 < 0)
					{
						break;
					}
					apdat_.DrawEffect(g, x + 2 + pos, y + 2, 18, 1);
					ratio -= 10;
					pos += 10;
				}
			}
		}

		/// <summary>Achievement reached, in percent of achieveMax_.</summary>
		public int GetAchieveRatio()
		{
			int r = achieveNow_ * 100 / achieveMax_;
			return (100 < r) ? 100 : r;
		}

		/// <summary>
		/// What a search's achievements (ACHIEVE_* types, as JInteger) are worth here. Types the
		/// island does not list are worth nothing.
		/// </summary>
		public int GetAchievePoint(java.util.Vector types)
		{
			int sum = 0;
			for (int i = 0; i < types.Size(); i++)
			{
				int type = ((java.lang.JInteger)types.ElementAt(i)).IntValue();
				if (main.AppData.CheckLength(achieveTable_, type))
				{
					sum += achieveTable_[type];
				}
			}
			return sum;
		}

		/// <summary>Starts, once each, the events of every achievement ratio reached.</summary>
		public void StartAchieveEvent()
		{
			StartRatioEvent(achieveEvent_, GetAchieveRatio(), false);
		}

		/// <summary>
		/// Starts, once each, the events of every clear-area ratio reached (these free the island's
		/// persons). With term the events' own conditions must pass too.
		/// </summary>
		public void StartFrontierEvent(bool term)
		{
			StartRatioEvent(frontierEvent_, GetClearAreaRatio(), term);
		}

		private static void StartRatioEvent(int[][] list, int ratio, bool term)
		{
			if (list == null)
			{
				return;
			}
			for (int i = 0; i < list.Length; i++)
			{
				int[] row = list[i];
				if (row.Length < 2 || ratio < row[0])
				{
					continue;
				}
				if (!main.AppData.CheckLength(apdat_.eventList_, row[1]))
				{
					continue;
				}
				FixEvent ev = apdat_.eventList_[row[1]];
				if (!ev.CheckEvent())
				{
					ev.ExeAutoEvent(true, term);
				}
			}
		}

		/// <summary>The open investment kinds that have steps, each as int[]{kind}, in kind order.</summary>
		public java.util.Vector GetOpenInvest()
		{
			java.util.Vector v = new java.util.Vector();
			for (int i = 0; i < INVEST_MAX; i++)
			{
				if (investOk_[i] == 0 && 0 < investEnvent_[i].Length)
				{
					v.AddElement(new int[] { i });
				}
			}
			return v;
		}

		/// <summary>True when some investment kind is open.</summary>
		public bool CheckInvest()
		{
			return 0 < GetOpenInvest().Size();
		}

		/// <summary>True when every step of the kind has been paid.</summary>
		public bool IsInvestMax(int kind)
		{
			return investEnvent_[kind].Length <= investEnventStep_[kind];
		}

		/// <summary>
		/// Called when the invested money arrives: counts the step and starts its event, which
		/// carries the step's effect.
		/// </summary>
		public void AddLvInvest(int kind)
		{
			if (IsInvestMax(kind))
			{
				return;
			}
			int[] step = investEnvent_[kind][investEnventStep_[kind]];
			investEnventStep_[kind]++;
			if (1 < step.Length && main.AppData.CheckLength(apdat_.eventList_, step[1]))
			{
				apdat_.eventList_[step[1]].StartEvent(Talk.TALK_DEFAULT, 0, GetName());
			}
		}

		/// <summary>Money paid into the island over all kinds.</summary>
		public long GetTotalInvestMoney()
		{
			long sum = 0L;
			for (int k = 0; k < INVEST_MAX; k++)
			{
				for (int i = 0; i < investEnventStep_[k] && i < investEnvent_[k].Length; i++)
				{
					sum += investEnvent_[k][i][0];
				}
			}
			return sum;
		}

		/// <summary>Steps paid over all steps of the open kinds, in percent (0 with none open).</summary>
		public int GetTotalInvestRatio()
		{
			int max = 0;
			int now = 0;
			for (int k = 0; k < INVEST_MAX; k++)
			{
				if (investOk_[k] != 0)
				{
					continue;
				}
				max += investEnvent_[k].Length;
				now += (investEnventStep_[k] < investEnvent_[k].Length) ? investEnventStep_[k] : investEnvent_[k].Length;
			}
			if (max <= 0)
			{
				return 0;
			}
			return now * 100 / max;
		}

		/// <summary>
		/// Sends a tour vehicle of the given move type (0 ship, 1 car, 2 train, 3 aircraft) from
		/// this island to the player's island: the model whose level equals the island's route
		/// level for that type, or the first model of the type, with the island's guests aboard.
		/// </summary>
		public void AddNewVehicle(int moveType)
		{
			int model = GetVehicleModel(moveType);
			if (model == -1)
			{
				return;
			}
			// A route keeps the one vehicle that shuttles on it; opening it again adds none.
			for (int i = 0; i < apdat_.player_.tourVehicle_.Size(); i++)
			{
				game.Vehicle old = (game.Vehicle)apdat_.player_.tourVehicle_.ElementAt(i);
				if (old.islandID_ == id_ && apdat_.vehicleList_[old.modelID_].moveType_ == moveType)
				{
					return;
				}
			}
			game.Vehicle v = new game.Vehicle();
			v.modelID_ = model;
			v.islandID_ = id_;
			v.state_ = game.Vehicle.STATE_COME;
			v.guest_ = GetVisitGuestNum();
			// It sets out from this island's port (the point is a shared array, read at once).
			int[] port = apdat_.worldMap_.GetPortPoint(this);
			if (port != null)
			{
				v.mapX_ = port[0];
				v.mapY_ = port[1];
			}
			apdat_.player_.tourVehicle_.AddElement(v);
		}

		/// <summary>
		/// The vehicle model (vehicleList_ index) on this island's route of a move type: the one
		/// whose level equals the route level, or the first of the type; -1 when there is none.
		/// </summary>
		public int GetVehicleModel(int moveType)
		{
			int lv = GetVisitLv(moveType);
			int model = -1;
			for (int i = 0; i < apdat_.vehicleList_.Length; i++)
			{
				VehicleModel vm = apdat_.vehicleList_[i];
				if (vm == null || vm.moveType_ != moveType)
				{
					continue;
				}
				if (model == -1 || vm.lv_ == lv)
				{
					model = i;
				}
				if (vm.lv_ == lv)
				{
					break;
				}
			}
			return model;
		}

		/// <summary>Guests a vehicle brings on a trip: the island's persons met so far (find_ 0).</summary>
		public int GetVisitGuestNum()
		{
			int n = 0;
			for (int i = 0; i < guest_.Length; i++)
			{
				if (apdat_.charList_[guest_[i]].find_ == 0)
				{
					n++;
				}
			}
			return n;
		}

		/// <summary>The route level for a vehicle move type.</summary>
		private int GetVisitLv(int moveType)
		{
			if (moveType == VehicleModel.MOVE_TYPE_SHIP)
			{
				return visitShipLv_;
			}
			if (moveType == VehicleModel.MOVE_TYPE_CAR)
			{
				return visitCarLv_;
			}
			if (moveType == VehicleModel.MOVE_TYPE_TRAIN)
			{
				return visitTrainLv_;
			}
			return visitSkyLv_;
		}
	}
}
