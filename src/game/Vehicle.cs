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
	/// A tour vehicle (Player.tourVehicle_) bringing guests from another island: it travels the
	/// world map to the home island, stays at the matching port of the home map while its guests
	/// look around (they go ashore as Human type 1), travels back once all are aboard, rests at
	/// its island and sets out again with the island's guests, on the route's current model.
	/// States: 0 coming (world map), 1 at the home port, 2 going back (world map), 3 at its island.
	/// The kind of port follows the model's moveType_: 0 ship to a wharf, 1 bus to a bus stop,
	/// 2 train to a station, 3 aircraft to a heliport.
	/// </summary>
	public class Vehicle
	{
		private static AppData apdat_ = null;

		public const int STATE_COME = 0;
		public const int STATE_STAY = 1;
		public const int STATE_BACK = 2;
		public const int STATE_HOME = 3;

		/// <summary>Updates spent at its own island between trips.</summary>
		private const int REST_TIME = 600;

		/// <summary>World-map pixels per update.</summary>
		private const int SPEED = 1;

		/// <summary>AppData z-sort type of a resVehicle_ animation.</summary>
		private const int ZSORT_VEHICLE = 11;

		/// <summary>Index in AppData.vehicleList_.</summary>
		public int modelID_;

		/// <summary>Island the guests come from.</summary>
		public int islandID_ = -1;

		public int state_;

		public int mapX_;
		public int mapY_;
		/// <summary>Height of the vehicle's sprite on the world map, for drawing order.</summary>
		public int mapH_;

		private int goalX_;
		private int goalY_;

		private int mainX_ = -1;
		private int mainY_ = -1;

		private int oldMapX_;
		private int oldMapY_;

		/// <summary>0 faces right, 1 faces left.</summary>
		private int dir_;
		private int frame_;
		private int wait_;

		/// <summary>Guests on board; at the home port, the guests still ashore.</summary>
		public int guest_;

		public Vehicle()
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
		}

		private data.VehicleModel GetModel()
		{
			return apdat_.vehicleList_[modelID_];
		}

		/// <summary>Home-map port kind for the model: wharf, bus stop, station or heliport.</summary>
		private int GetPortType()
		{
			switch (GetModel().moveType_)
			{
				case 1:
					return ChipModel.VEHICLE_PORT_BUSSTOP;
				case 2:
					return ChipModel.VEHICLE_PORT_STATION;
				case 3:
					return ChipModel.VEHICLE_PORT_HELIPORT;
			}
			return ChipModel.VEHICLE_PORT_WHARF;
		}

		/// <summary>Sets the travel goal for the state.</summary>
		public void Control()
		{
			int[] goal = null;
			if (state_ == STATE_COME)
			{
				goal = apdat_.worldMap_.GetPortPoint(apdat_.player_.GetHomeIsland());
			}
			else if (state_ == STATE_BACK && 0 <= islandID_)
			{
				goal = apdat_.worldMap_.GetPortPoint(islandID_);
			}
			if (goal != null)
			{
				goalX_ = goal[0];
				goalY_ = goal[1];
				if (goalX_ != mapX_)
				{
					dir_ = (goalX_ < mapX_) ? 1 : 0;
				}
			}
		}

		/// <summary>One step: travel, wait at the port for the guests, or rest at its island.</summary>
		public void Updata(int index)
		{
			frame_ = (frame_ + 1) % int.MaxValue;
			if (state_ == STATE_COME || state_ == STATE_BACK)
			{
				int dx = goalX_ - mapX_;
				int dy = goalY_ - mapY_;
				int dist = (int)Math.Sqrt(dx * dx + dy * dy);
				if (dist <= SPEED)
				{
					mapX_ = goalX_;
					mapY_ = goalY_;
					if (state_ == STATE_COME)
					{
						Arrive();
					}
					else
					{
						state_ = STATE_HOME;
						wait_ = REST_TIME;
					}
					return;
				}
				mapX_ += dx * SPEED / dist;
				mapY_ += dy * SPEED / dist;
				if (dx * SPEED / dist == 0 && dy * SPEED / dist == 0)
				{
					// Less than a pixel on both axes: step along the longer one.
					if (Math.Abs(dx) < Math.Abs(dy))
					{
						mapY_ += Math.Sign(dy);
					}
					else
					{
						mapX_ += Math.Sign(dx);
					}
				}
			}
			else if (state_ == STATE_STAY)
			{
				if (guest_ <= 0)
				{
					state_ = STATE_BACK;
				}
			}
			else if (state_ == STATE_HOME)
			{
				wait_--;
				if (wait_ <= 0)
				{
					SetOff();
				}
			}
		}

		/// <summary>
		/// At its island: takes the route's model for the current level and the island's guests
		/// aboard, and sets out; with nobody to bring it rests again.
		/// </summary>
		private void SetOff()
		{
			data.Island island = apdat_.islandList_[islandID_];
			int model = island.GetVehicleModel(GetModel().moveType_);
			if (0 <= model)
			{
				modelID_ = model;
			}
			guest_ = island.GetVisitGuestNum();
			if (guest_ <= 0)
			{
				wait_ = REST_TIME;
				return;
			}
			state_ = STATE_COME;
		}

		/// <summary>
		/// Docks at the home port of its kind; its guests go ashore there (each a person of the
		/// island met so far, touring 1 + addGuestMove_ spots) and count as visitors.
		/// </summary>
		private void Arrive()
		{
			state_ = STATE_STAY;
			Map home = apdat_.player_.GetHomeMap();
			Vector ports = home.ports_[GetPortType()];
			if (ports.Size() <= 0)
			{
				// No port of this kind at home any more: the visit is called off.
				state_ = STATE_BACK;
				return;
			}
			MapChip port = (MapChip)ports.ElementAt(0);
			int[] c = Map.GetCellCenter(port.GetAX(), port.GetAY());
			mainX_ = c[0];
			mainY_ = c[1];
			data.Island island = apdat_.islandList_[islandID_];
			int num = 0;
			for (int i = 0; i < island.guest_.Length && num < guest_; i++)
			{
				if (apdat_.charList_[island.guest_[i]].find_ != 0)
				{
					continue;
				}
				Human h = new Human((int)Human.SEB_TYPE.GUEST, island.guest_[i]);
				h.Disembark(home, port.GetAX(), port.GetAY(), islandID_, 1 + island.addGuestMove_);
				apdat_.humans_[(int)Human.SEB_TYPE.GUEST].AddElement(h);
				num++;
			}
			guest_ = num;
			apdat_.player_.guestNum_[0] += guest_;
			apdat_.player_.guestNum_[1] += guest_;
			apdat_.player_.allGuestVisitNum_ += guest_;
		}

		/// <summary>A guest of the island is back at the port cell ax,ay: it boards the vehicle docked there.</summary>
		public static void Board(int islandID, int ax, int ay)
		{
			int[] c = Map.GetCellCenter(ax, ay);
			Vector list = apdat_.player_.tourVehicle_;
			for (int i = 0; i < list.Size(); i++)
			{
				Vehicle v = (Vehicle)list.ElementAt(i);
				if (v.state_ == STATE_STAY && v.islandID_ == islandID && v.mainX_ == c[0] && v.mainY_ == c[1] && 0 < v.guest_)
				{
					v.guest_--;
					return;
				}
			}
		}

		public void RecordPosition()
		{
			oldMapX_ = mapX_;
			oldMapY_ = mapY_;
		}

		private int GetSeb()
		{
			return GetModel().seb_;
		}

		/// <summary>Queues the docked vehicle for the home map's depth sorting (type 11).</summary>
		public void RegistMainZSort(int ofsX, int ofsY)
		{
			if (state_ != STATE_STAY || mainX_ < 0)
			{
				return;
			}
			apdat_.InsertGameObject(0, ZSORT_VEHICLE, modelID_, mainY_ + ofsY + 1, GetSeb(), frame_ / 8 % Math.Max(1, apdat_.resVehicle_.seb[GetSeb()].GetMaxFrame()), mainX_ + ofsX, mainY_ + ofsY);
		}

		/// <summary>Queues the travelling vehicle for the world map's depth sorting (type 11).</summary>
		public void RegistMapZSort(int ofsX, int ofsY)
		{
			if (state_ != STATE_COME && state_ != STATE_BACK)
			{
				return;
			}
			mapH_ = 0;
			int[] rect = apdat_.resVehicle_.seb[GetSeb()].GetBoundingRect();
			if (rect != null && 3 < rect.Length)
			{
				mapH_ = rect[3];
			}
			apdat_.InsertGameObject(0, ZSORT_VEHICLE, modelID_, mapY_ + ofsY + 1, GetSeb(), dir_, mapX_ + ofsX, mapY_ + ofsY);
		}

		/// <summary>Over the home map: the number of guests above the docked vehicle.</summary>
		public void DrawMain(Graphics g, int ofsX, int ofsY)
		{
			if (state_ != STATE_STAY || mainX_ < 0 || guest_ <= 0)
			{
				return;
			}
			apdat_.DrawNumImage(g, 49, guest_, mainX_ + ofsX, mainY_ + ofsY - 30);
		}

		/// <summary>Over the world map, in bottom-edge order: the travelling vehicle itself.</summary>
		public void DrawMap(Graphics g, int ofsX, int ofsY)
		{
			if (state_ != STATE_COME && state_ != STATE_BACK)
			{
				return;
			}
			GetModel().DrawMap(g, mapX_ + ofsX, mapY_ + ofsY, dir_, frame_ / 8, 1);
		}

		/// <summary>Load reads the same order.</summary>
		public void Save(OutputStream os)
		{
			StreamUtil.WriteInt(os, modelID_);
			StreamUtil.WriteInt(os, islandID_);
			StreamUtil.WriteInt(os, state_);
			StreamUtil.WriteInt(os, mapX_);
			StreamUtil.WriteInt(os, mapY_);
			StreamUtil.WriteInt(os, mainX_);
			StreamUtil.WriteInt(os, mainY_);
			StreamUtil.WriteInt(os, dir_);
			StreamUtil.WriteInt(os, wait_);
			StreamUtil.WriteInt(os, guest_);
		}

		public void Load(InputStream var_in)
		{
			modelID_ = StreamUtil.ReadInt(var_in);
			islandID_ = StreamUtil.ReadInt(var_in);
			state_ = StreamUtil.ReadInt(var_in);
			mapX_ = StreamUtil.ReadInt(var_in);
			mapY_ = StreamUtil.ReadInt(var_in);
			mainX_ = StreamUtil.ReadInt(var_in);
			mainY_ = StreamUtil.ReadInt(var_in);
			dir_ = StreamUtil.ReadInt(var_in);
			wait_ = StreamUtil.ReadInt(var_in);
			guest_ = StreamUtil.ReadInt(var_in);
			oldMapX_ = mapX_;
			oldMapY_ = mapY_;
			goalX_ = mapX_;
			goalY_ = mapY_;
		}
	}
}
