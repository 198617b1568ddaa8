using java.io;
using java.lang;
using java.util;
using kairo.unity.util;
using ui = kairo.unity.ui;

namespace data
{
	/// <summary>
	/// One exploration of a course, run in the panel at the bottom of the main screen.
	///
	/// StartSearch lays the course's events out along its length in event_ (rows {metre, kind,
	/// id, started}, the last one the goal). The party walks (ProSearch, once a frame); reaching
	/// a row runs it: a search event shows its objects and queues its scripts as commands
	/// (SearchEvent.AddCommand*), a battle row starts a battle, an event row starts a FixEvent,
	/// the goal queues the search end. Commands run one at a time; walking goes on when none
	/// are left. Battles, talks and result forms run as forms of their own while the command
	/// waits.
	///
	/// The search stops by Suspend: Suspend(false) pauses it (ReStart carries on from the same
	/// metre with the rest of event_), Suspend(true) ends it for good (a lost or fled battle).
	/// ProSearch returns true while the search is stopped; Player then drops a force-ended
	/// search, or a finished one whose event_ is empty.
	/// </summary>
	public class SearchCourse
	{
		/// <summary>event_ row kinds.</summary>
		public const int KIND_SEARCH = 0;
		public const int KIND_BATTLE = 1;
		public const int KIND_EVENT = 2;
		public const int KIND_END = 9;

		/// <summary>event_ row fields.</summary>
		private const int EV_POS = 0;
		private const int EV_KIND = 1;
		private const int EV_ID = 2;
		private const int EV_STARTED = 3;

		/// <summary>Commands past the SearchEvent.EVENT_TYPE_* range.</summary>
		private const int CMD_TERM = 100;
		private const int CMD_EVENT_END = 101;
		private const int CMD_SUSPEND = 102;
		private const int CMD_WAIT_EFFECT = 103;

		/// <summary>States.</summary>
		private const int STATE_READY = 0;
		private const int STATE_WALK = 1;
		private const int STATE_EVENT = 2;
		private const int STATE_BATTLE = 3;
		private const int STATE_FORM = 4;
		private const int STATE_SUSPEND = 5;
		private const int STATE_END_FORM = 6;
		private const int STATE_END_BREAK = 7;
		private const int STATE_END = 8;

		/// <summary>Panel height when open, the same as the auto-battle panel.</summary>
		public const int PANEL_HEIGHT = 58;

		/// <summary>Sub-metre steps: positions are kept in 1/64 metre.</summary>
		private const int POS_UNIT = 64;

		/// <summary>Course length used for a course without a limit, per batch of events.</summary>
		private const int FREE_LENGTH = 480;

		/// <summary>The first event comes after this many metres.</summary>
		private const int FIRST_EVENT_POS = 5;

		/// <summary>Panel layout.</summary>
		private const int PARTY_X = 64;
		private const int GROUND_Y = 46;
		private const int OBJ_X = PARTY_X + 56;

		/// <summary>Frames an emotion icon stays up.</summary>
		private const int EMOTION_TIME = 30;

		/// <summary>Effect shown when something is gained.</summary>
		private const int EFFECT_GET = 19;

		private static main.AppData apdat_;

		private Course course_;

		/// <summary>Course rows still ahead: {metre, kind, id, started}.</summary>
		public Vector event_ = new Vector();

		/// <summary>Achievements of this search (Island.ACHIEVE_* as JInteger), turned into island progress at the end.</summary>
		public Vector achievePoint_ = new Vector();

		/// <summary>Reward of the next opened special casket (Course.GetInfo layout).</summary>
		public int[] casketInfo_;

		/// <summary>0 while every event has been done in full; 1 once one was skipped or failed.</summary>
		public int perfect_;

		/// <summary>Current panel height, 0 to PANEL_HEIGHT.</summary>
		public int openHeight_;

		private Vector command_ = new Vector();
		private int insertPos_;
		private int state_ = STATE_READY;
		private bool forceEnd_;
		private int pos_;
		private int scroll_;
		private int frame_;
		private int cmdFrame_;
		private int[] curEntry_;
		private SearchEvent curEvent_;
		private int[][] obj_;
		private int emotion_ = -1;
		private int emotionFrame_;
		private int talkEnemy_ = -1;
		private Vector effect_ = new Vector();
		private ui.ResourceManager res_;

		public SearchCourse()
		{
			if (apdat_ == null)
			{
				apdat_ = main.AppData.GetInstance();
			}
		}

		public SearchCourse(Course course) : this()
		{
			course_ = course;
		}

		public Course GetCourse()
		{
			return course_;
		}

		/// <summary>Course length in metres, or -1 for a course without a limit.</summary>
		private int GetLength()
		{
			int len = course_.GetLength();
			return (len < 0) ? -1 : len;
		}

		/// <summary>Metres walked.</summary>
		private int GetPos()
		{
			return pos_ / POS_UNIT;
		}

		/// <summary>Progress in percent (0 on a course without a limit).</summary>
		public int GetSearchRatio()
		{
			int len = GetLength();
			if (len <= 0)
			{
				return 0;
			}
			int r = GetPos() * 100 / len;
			if (100 < r)
			{
				r = 100;
			}
			return r;
		}

		/// <summary>True while the party is out on the course.</summary>
		public bool IsActive()
		{
			return state_ == STATE_WALK || state_ == STATE_EVENT || state_ == STATE_BATTLE || state_ == STATE_FORM;
		}

		/// <summary>True once the search was ended for good (Suspend(true)).</summary>
		public bool IsForceEnd()
		{
			return forceEnd_;
		}

		/// <summary>Records an achievement (Island.ACHIEVE_*).</summary>
		public void AddAchievePoint(int type)
		{
			achievePoint_.AddElement(new JInteger(type));
		}

		// ---------------------------------------------------------------- start and stop

		/// <summary>Starts the search from the beginning of the course.</summary>
		public void StartSearch()
		{
			pos_ = 0;
			scroll_ = 0;
			perfect_ = 0;
			forceEnd_ = false;
			achievePoint_.RemoveAllElements();
			command_.RemoveAllElements();
			event_.RemoveAllElements();
			obj_ = null;
			curEvent_ = null;
			curEntry_ = null;
			MakeEvents(0);
			Go();
		}

		/// <summary>Carries on a paused search from where it stopped.</summary>
		public void ReStart()
		{
			forceEnd_ = false;
			Go();
		}

		private void Go()
		{
			state_ = STATE_WALK;
			apdat_.player_.state_ = game.Player.STATE_SEARCH;
		}

		/// <summary>
		/// Stops the search. With force it ends for good (IsForceEnd); otherwise it is paused and
		/// ReStart resumes it, replaying the row that was under way. Either way the player is no
		/// longer searching.
		/// </summary>
		public void Suspend(bool force)
		{
			// The row under way goes back to the front so a resume or a load replays it.
			if (curEntry_ != null)
			{
				event_.InsertElementAt(curEntry_, 0);
				curEntry_ = null;
			}
			command_.RemoveAllElements();
			curEvent_ = null;
			obj_ = null;
			emotion_ = -1;
			talkEnemy_ = -1;
			if (force)
			{
				forceEnd_ = true;
				state_ = STATE_END;
			}
			else
			{
				state_ = STATE_SUSPEND;
				SendHome();
			}
			apdat_.player_.state_ = game.Player.STATE_NORMAL;
		}

		/// <summary>Queues a pause that runs before anything else still queued.</summary>
		public void AddCommandSuspend()
		{
			command_.InsertElementAt(new int[] { CMD_SUSPEND }, 0);
			if (state_ == STATE_WALK)
			{
				state_ = STATE_EVENT;
			}
		}

		/// <summary>Sends the hero home from the course.</summary>
		private void SendHome()
		{
			game.Human h = apdat_.player_.human_;
			if (h != null && h.state_ == 1)
			{
				h.script_.RemoveAllElements();
				h.GoHome();
			}
		}

		/// <summary>Clears the effects and the emotion icon (after a battle).</summary>
		public void ClearEffect()
		{
			effect_.RemoveAllElements();
			emotion_ = -1;
		}

		/// <summary>Frees the background images.</summary>
		public void Dispose()
		{
			if (res_ != null)
			{
				res_.Dispose();
				res_ = null;
			}
		}

		// ---------------------------------------------------------------- course layout

		/// <summary>
		/// Lays out the course's events from metre start: random events (eventNum_ {min, max}
		/// rolls of randomEvent_ rows {percent, kind, id}) spaced by eventInterval_ {min, max}
		/// metres, the first after FIRST_EVENT_POS; fixed events (fixEvent_ rows {kind, id[,
		/// metre]}, spread evenly when no metre is given); then the goal at the course length.
		/// A course without a limit gets a batch of FREE_LENGTH metres and no goal.
		/// </summary>
		private void MakeEvents(int start)
		{
			int len = GetLength();
			int end = (len < 0) ? start + FREE_LENGTH : len;
			Vector list = new Vector();
			int num = RollRange(course_.eventNum_, 0);
			int p = start + FIRST_EVENT_POS;
			int[][] random = course_.randomEvent_;
			for (int i = 0; i < num && p < end && random != null && 0 < random.Length; i++)
			{
				int[] row = RollRow(random);
				if (3 <= row.Length)
				{
					list.AddElement(new int[] { p, row[1], row[2], 0 });
				}
				int step = RollRange(course_.eventInterval_, FIRST_EVENT_POS);
				p += (step < 1) ? 1 : step;
			}
			int[][] fix = course_.fixEvent_;
			if (fix != null)
			{
				for (int i = 0; i < fix.Length; i++)
				{
					int[] row = fix[i];
					if (row.Length < 2)
					{
						continue;
					}
					int at = (2 < row.Length) ? start + row[2] : start + (end - start) * (i + 1) / (fix.Length + 1);
					if (end <= at)
					{
						at = end - 1;
					}
					list.AddElement(new int[] { at, row[0], row[1], 0 });
				}
			}
			// Stable sort by metre: rows at the same metre keep their order.
			for (int i = 1; i < list.Size(); i++)
			{
				for (int j = i; 0 < j && ((int[])list.ElementAt(j))[EV_POS] < ((int[])list.ElementAt(j - 1))[EV_POS]; j--)
				{
					object t = list.ElementAt(j);
					list.SetElementAt(list.ElementAt(j - 1), j);
					list.SetElementAt(t, j - 1);
				}
			}
			for (int i = 0; i < list.Size(); i++)
			{
				event_.AddElement(list.ElementAt(i));
			}
			if (0 <= len)
			{
				event_.AddElement(new int[] { len, KIND_END, 0, 0 });
			}
		}

		/// <summary>A value between range[0] and range[1]; one value is used as it is, none gives def.</summary>
		private static int RollRange(int[] range, int def)
		{
			if (range == null || range.Length <= 0)
			{
				return def;
			}
			if (range.Length == 1)
			{
				return range[0];
			}
			return main.AppData.GetRand(range[0], range[1]);
		}

		/// <summary>Picks a row by its percent in column 0, the way Course.GetInfo does. Gives up on the first row after 1000 misses.</summary>
		private static int[] RollRow(int[][] rows)
		{
			for (int i = 0; i < 1000; i++)
			{
				int[] row = rows[main.AppData.GetRandInt(rows.Length)];
				if (main.AppData.GetRandInt(100 + 1) <= row[0])
				{
					return row;
				}
			}
			return rows[0];
		}

		// ---------------------------------------------------------------- per frame

		/// <summary>
		/// Runs one frame of the search. Returns true while it is stopped: paused, ended for good,
		/// or finished (event_ empty).
		/// </summary>
		public bool ProSearch()
		{
			frame_ = (frame_ + 1) % int.MaxValue;
			UpdatePanel();
			UpdateEffect();
			switch (state_)
			{
			case STATE_READY:
				return false;
			case STATE_SUSPEND:
			case STATE_END:
				return true;
			case STATE_WALK:
				Walk();
				return false;
			case STATE_EVENT:
				RunCommand();
				return false;
			case STATE_BATTLE:
				// An inline battle is over once the player drops it; a full-screen battle hands
				// the screen back when it ends. A lost or fled battle has called Suspend(true).
				if (apdat_.player_.frmBattle_ == null && apdat_.IsTopForm(apdat_.frmGame_))
				{
					AddAchievePoint(Island.ACHIEVE_BATTLE);
					state_ = STATE_EVENT;
				}
				return false;
			case STATE_FORM:
				if (apdat_.IsTopForm(apdat_.frmGame_))
				{
					state_ = STATE_EVENT;
				}
				return false;
			case STATE_END_FORM:
				if (apdat_.IsTopForm(apdat_.frmGame_))
				{
					FinishEnd();
				}
				return false;
			case STATE_END_BREAK:
				if (apdat_.IsTopForm(apdat_.frmGame_))
				{
					state_ = STATE_END;
				}
				return false;
			}
			return false;
		}

		private void UpdatePanel()
		{
			if (IsActive())
			{
				openHeight_ = (openHeight_ + 4 < PANEL_HEIGHT) ? openHeight_ + 4 : PANEL_HEIGHT;
			}
			else
			{
				openHeight_ = (0 < openHeight_ - 4) ? openHeight_ - 4 : 0;
			}
			if (0 <= emotion_)
			{
				emotionFrame_++;
			}
		}

		private void UpdateEffect()
		{
			for (int i = effect_.Size() - 1; 0 <= i; i--)
			{
				int[] e = (int[])effect_.ElementAt(i);
				e[3]++;
				if (apdat_.GetEffectMaxFrame(e[0]) <= e[3])
				{
					effect_.RemoveElementAt(i);
				}
			}
		}

		private void AddEffect(int id, int x, int y)
		{
			effect_.AddElement(new int[] { id, x, y, 0 });
		}

		/// <summary>Walks on; reaching the next row runs it.</summary>
		private void Walk()
		{
			if (event_.Size() <= 0)
			{
				if (GetLength() < 0)
				{
					// A course without a limit runs out of rows: the next batch is laid out.
					MakeEvents(GetPos());
					return;
				}
				// A limited course always ends with its goal row; without one, the goal is here.
				event_.AddElement(new int[] { GetPos(), KIND_END, 0, 0 });
			}
			int[] next = (int[])event_.ElementAt(0);
			int target = next[EV_POS] * POS_UNIT;
			int speed = (int)(course_.GetMoveSpeed() * 16f);
			int meet = apdat_.player_.GetMeetingSpeed();
			if (meet == game.Player.MEET_SPEED_WARP)
			{
				pos_ = target;
			}
			else
			{
				int mul = (meet == game.Player.MEET_SPEED_FORCE) ? 3 : (meet == game.Player.MEET_SPEED_HIGH) ? 2 : 1;
				pos_ += speed * mul;
				scroll_ += speed * mul / 16;
			}
			if (pos_ < target)
			{
				return;
			}
			pos_ = target;
			event_.RemoveElementAt(0);
			curEntry_ = next;
			StartEntry(next);
		}

		/// <summary>Runs a course row: queues its commands and switches to running them.</summary>
		private void StartEntry(int[] entry)
		{
			insertPos_ = command_.Size();
			int kind = entry[EV_KIND];
			int id = entry[EV_ID];
			if (kind == KIND_SEARCH)
			{
				SearchEvent ev = main.AppData.CheckLength(apdat_.searchEventList_, id) ? apdat_.searchEventList_[id] : null;
				if (ev == null)
				{
					curEntry_ = null;
					return;
				}
				// A row already started before a pause is replayed without counting it again.
				if (entry[EV_STARTED] == 0)
				{
					if (!ev.Check())
					{
						curEntry_ = null;
						return;
					}
					ev.exeNum_++;
					entry[EV_STARTED] = 1;
				}
				curEvent_ = ev;
				obj_ = ev.GetEventObj(OBJ_X, GROUND_Y);
				ev.AddCommandFind(this);
				AddCommand(new int[] { CMD_TERM });
			}
			else if (kind == KIND_BATTLE)
			{
				if (id < 0)
				{
					AddCommandSearchBattle();
				}
				else
				{
					AddCommandBattle(id, -1);
				}
			}
			else if (kind == KIND_EVENT)
			{
				AddCommandCallEvent(id);
			}
			else if (kind == KIND_END)
			{
				AddCommandSearchEnd();
			}
			AddCommand(new int[] { CMD_EVENT_END });
			state_ = STATE_EVENT;
		}

		/// <summary>Adds a command after the one being run (or after the row's earlier commands).</summary>
		private void AddCommand(int[] cmd)
		{
			if (command_.Size() < insertPos_)
			{
				insertPos_ = command_.Size();
			}
			command_.InsertElementAt(cmd, insertPos_);
			insertPos_++;
		}

		/// <summary>Runs the first command. Waits keep it at the front until they are over.</summary>
		private void RunCommand()
		{
			if (command_.Size() <= 0)
			{
				state_ = STATE_WALK;
				return;
			}
			int[] cmd = (int[])command_.ElementAt(0);
			int type = cmd[0];
			if (type == SearchEvent.EVENT_TYPE_EMOTION_ICON)
			{
				if (cmdFrame_ == 0)
				{
					emotion_ = cmd[1];
					emotionFrame_ = 0;
				}
				if (Hold(EMOTION_TIME))
				{
					return;
				}
				emotion_ = -1;
				Done();
				return;
			}
			if (type == SearchEvent.EVENT_TYPE_WAIT)
			{
				if (Hold(cmd[1]))
				{
					return;
				}
				Done();
				return;
			}
			if (type == CMD_WAIT_EFFECT)
			{
				if (Hold(cmd[1]))
				{
					return;
				}
				Done();
				return;
			}
			// The rest run at once; commands they add go right after them.
			command_.RemoveElementAt(0);
			cmdFrame_ = 0;
			insertPos_ = 0;
			switch (type)
			{
			case SearchEvent.EVENT_TYPE_SEARCH_BATTLE:
				if (HasBattleGroup())
				{
					int[] g = course_.ChoiceEnemyGroupIndex();
					StartBattle(g[0], g[1]);
				}
				break;
			case SearchEvent.EVENT_TYPE_EX_BATTLE:
				StartBattle(cmd[1], cmd[2]);
				break;
			case SearchEvent.EVENT_TYPE_BATTLE:
				StartBattle(FindLeaderGroup(talkEnemy_), -1);
				break;
			case SearchEvent.EVENT_TYPE_GET_POINT:
			{
				int[] info = course_.GetInfo(course_.getPoint_);
				if (info != null)
				{
					Grant(info);
				}
				break;
			}
			case SearchEvent.EVENT_TYPE_CHAR_FREE:
				FreeChar();
				break;
			case SearchEvent.EVENT_TYPE_CHAR_TALK:
				ShowForm(form.SubForm.MakeTalkForm(cmd[2], Talk.TYPE_CHARACTER, cmd[1], string.Empty));
				break;
			case SearchEvent.EVENT_TYPE_RESCUE_EVENT:
				ShowForm(form.SubForm.CreateRescueEvent(cmd[1], cmd[2]));
				break;
			case SearchEvent.EVENT_TYPE_CALL_EVENT:
				// The event is queued; the main screen runs queued events before the search
				// moves again.
				if (main.AppData.CheckLength(apdat_.eventList_, cmd[1]))
				{
					apdat_.eventList_[cmd[1]].ExeEvent();
				}
				break;
			case SearchEvent.EVENT_TYPE_END_SEARCH:
				StartEnd();
				break;
			case SearchEvent.EVENT_TYPE_SHOVEL:
				Dig();
				break;
			case SearchEvent.EVENT_TYPE_HAMMER:
				Destruct(cmd[1]);
				break;
			case SearchEvent.EVENT_TYPE_USE_ITEM_GROW:
				Grow();
				break;
			case SearchEvent.EVENT_TYPE_FLYING_OBJ:
				AddEffect(cmd[1], PARTY_X, GROUND_Y - 30);
				AddCommand(new int[] { SearchEvent.EVENT_TYPE_WAIT, apdat_.GetEffectMaxFrame(cmd[1]) });
				break;
			case SearchEvent.EVENT_TYPE_EX_CASKET:
				OpenCasket(SearchEvent.SHOW_WOOD_CASKET, 2, casketInfo_);
				casketInfo_ = null;
				break;
			case SearchEvent.EVENT_TYPE_TALK_ENEMY:
				talkEnemy_ = cmd[2];
				ShowForm(form.SubForm.MakeTalkForm(cmd[1], Talk.TYPE_ENEMY, cmd[2], string.Empty));
				break;
			case SearchEvent.EVENT_TYPE_SLEEP:
				Sleep();
				break;
			case SearchEvent.EVENT_TYPE_USE_ITEM:
				UseItem(cmd[1], cmd[2]);
				break;
			case SearchEvent.EVENT_TYPE_IGNORE:
				// The met enemy is left alone and goes away.
				HideObj(SearchEvent.SHOW_ENEMY);
				talkEnemy_ = -1;
				perfect_ = 1;
				break;
			case SearchEvent.EVENT_TYPE_DETOUR:
				// The party goes round the place, leaving whatever was there.
				HideObj(-1);
				perfect_ = 1;
				break;
			case SearchEvent.EVENT_TYPE_TALK:
				ShowForm(form.SubForm.MakeTalkForm(cmd[1], Talk.TALK_DEFAULT, 0, string.Empty));
				break;
			case SearchEvent.EVENT_TYPE_RESERVE_CASKET:
				OpenCasket(SearchEvent.SHOW_CASKET, 0, cmd.Length > 1 ? Sub(cmd, 1) : null);
				break;
			case CMD_TERM:
				if (curEvent_ != null)
				{
					if (curEvent_.CheckTerm(this))
					{
						curEvent_.AddCommandTrue(this);
					}
					else
					{
						curEvent_.AddCommandFalse(this);
					}
				}
				break;
			case CMD_EVENT_END:
				curEvent_ = null;
				curEntry_ = null;
				obj_ = null;
				talkEnemy_ = -1;
				break;
			case CMD_SUSPEND:
				Suspend(false);
				return;
			}
			if (state_ == STATE_EVENT && command_.Size() <= 0)
			{
				state_ = STATE_WALK;
			}
		}

		/// <summary>Counts a waiting command's frames; true while it still waits.</summary>
		private bool Hold(int frames)
		{
			cmdFrame_++;
			return cmdFrame_ <= frames;
		}

		/// <summary>Drops a waiting command that is over.</summary>
		private void Done()
		{
			command_.RemoveElementAt(0);
			cmdFrame_ = 0;
			if (command_.Size() <= 0)
			{
				state_ = STATE_WALK;
			}
		}

		private static int[] Sub(int[] a, int from)
		{
			int[] r = new int[a.Length - from];
			JSystem.Arraycopy(a, from, r, 0, r.Length);
			return r;
		}

		/// <summary>Shows a form and waits until the main screen is on top again.</summary>
		private void ShowForm(form.SubForm f)
		{
			if (f == null)
			{
				return;
			}
			state_ = STATE_FORM;
			apdat_.Push(f);
		}

		// ---------------------------------------------------------------- command bodies

		/// <summary>
		/// Starts a battle with a group on this course: full screen when the player chose it
		/// (autoBattleMode_ 1), otherwise in the bottom panel.
		/// </summary>
		private void StartBattle(int groupID, int timeZone)
		{
			if (!main.AppData.CheckLength(apdat_.groupList_, groupID))
			{
				return;
			}
			Group group = apdat_.groupList_[groupID];
			state_ = STATE_BATTLE;
			if (apdat_.player_.autoBattleMode_ == 1)
			{
				apdat_.frmBattle_ = new form.BattleForm();
				apdat_.frmBattle_.SetArea(course_, group, timeZone);
				form.FormManager.GetInstance().ChangeCurrentForm(apdat_.frmBattle_, false);
			}
			else
			{
				apdat_.player_.frmBattle_ = new form.BattleForm();
				apdat_.player_.frmBattle_.SetArea(course_, group, timeZone);
				apdat_.player_.frmBattle_.Init();
			}
		}

		/// <summary>The first group led by the enemy, or a group chosen the course's usual way.</summary>
		private int FindLeaderGroup(int enemyID)
		{
			if (0 <= enemyID)
			{
				for (int i = 0; i < apdat_.groupList_.Length; i++)
				{
					Group g = apdat_.groupList_[i];
					if (g != null && g.data_ != null && 0 < g.data_.Length && g.GetGroupLeader() == enemyID)
					{
						return i;
					}
				}
			}
			return HasBattleGroup() ? course_.ChoiceEnemyGroupIndex()[0] : -1;
		}

		/// <summary>True when the course has groups to choose from (Course.ChoiceEnemyGroupIndex needs one).</summary>
		private bool HasBattleGroup()
		{
			return course_.battleGroup_ != null && 0 < course_.battleGroup_.Length;
		}

		/// <summary>
		/// Gives a reward in Course.GetInfo layout at once: points, an item, equipment, a chip,
		/// money, a captured enemy or a research.
		/// </summary>
		private void Grant(int[] info)
		{
			game.Player player = apdat_.player_;
			int kind = info[0];
			string name = null;
			if (kind == Course.GET_EVENT_TYPE_POINT)
			{
				int num = (2 < info.Length) ? info[2] : 1;
				player.AddResearchPoint(1, (game.Player.POINT)info[1], num, form.SubForm.GET_COIN_TYPE.IN_GAME);
				name = game.Player.GetPointName((game.Player.POINT)info[1]) + "×" + num;
			}
			else if (kind == Course.GET_EVENT_TYPE_ITEM)
			{
				apdat_.consList_[info[1]].Add(1);
				name = apdat_.consList_[info[1]].name_;
			}
			else if (kind == Course.GET_EVENT_TYPE_EQUIP)
			{
				apdat_.equipList_[info[1]].Add(1);
				name = apdat_.equipList_[info[1]].name_;
			}
			else if (kind == Course.GET_EVENT_TYPE_BUILD)
			{
				apdat_.chipModel_[info[1]].Add(1);
				name = apdat_.chipModel_[info[1]].name_;
			}
			else if (kind == Course.GET_EVENT_TYPE_MONEY)
			{
				player.AddMoney(game.Player.MONEY_TYPE_OTHER, info[1]);
				name = main.AppData.CommaSeparate(info[1]) + "Ｇ";
			}
			else if (kind == Course.GET_EVENT_TYPE_ENEMY)
			{
				Area area = course_.GetArea();
				int lv = (area != null) ? area.lv_ : course_.areaTmpLv_;
				if (lv < 1)
				{
					lv = 1;
				}
				player.AddEnemyBox(apdat_.enemyList_[info[1]].GetInitEnemy(lv));
				name = apdat_.enemyList_[info[1]].name_;
			}
			else if (kind == Course.GET_EVENT_TYPE_RESEARCH)
			{
				apdat_.researchList_[info[1]].find_ = 0;
				name = apdat_.researchList_[info[1]].name_;
			}
			if (name != null)
			{
				AddEffect(EFFECT_GET, PARTY_X, GROUND_Y - 20);
				apdat_.AddPopup(Language.LT("<0>を手に入れました", name));
			}
		}

		/// <summary>The first object of the type still shown, or null; type -1 matches any.</summary>
		private int[] FindObj(int type)
		{
			if (obj_ == null)
			{
				return null;
			}
			for (int i = 0; i < obj_.Length; i++)
			{
				if (obj_[i][SearchEvent.OBJ_SHOW] == 1)
				{
					continue;
				}
				if (type == -1 || obj_[i][SearchEvent.OBJ_TYPE] == type)
				{
					return obj_[i];
				}
			}
			return null;
		}

		/// <summary>Hides every object of the type; type -1 hides all.</summary>
		private void HideObj(int type)
		{
			if (obj_ == null)
			{
				return;
			}
			for (int i = 0; i < obj_.Length; i++)
			{
				if (type == -1 || obj_[i][SearchEvent.OBJ_TYPE] == type)
				{
					obj_[i][SearchEvent.OBJ_SHOW] = 1;
				}
			}
		}

		/// <summary>Wears the survival tool of the type by one use; a tool that breaks starts the broken-tool talk.</summary>
		private void UseTool(int type)
		{
			Survival s = apdat_.player_.GetSurvival(type);
			if (s == null || s.IsNotLife())
			{
				return;
			}
			if (s.UseSubLife(1))
			{
				apdat_.eventList_[FixEvent.EV_FIRST_BREAK_SURVIVAL].ExeEvent();
			}
		}

		/// <summary>Frees the person (or the boy) caught at this place; the person becomes known.</summary>
		private void FreeChar()
		{
			if (obj_ == null)
			{
				return;
			}
			for (int i = 0; i < obj_.Length; i++)
			{
				int[] o = obj_[i];
				int type = o[SearchEvent.OBJ_TYPE];
				if ((type != SearchEvent.SHOW_CAUGHT && type != SearchEvent.SHOW_CHINPAN) || o[SearchEvent.OBJ_CAUGHT] != 0)
				{
					continue;
				}
				o[SearchEvent.OBJ_CAUGHT] = 1;
				if (type == SearchEvent.SHOW_CAUGHT)
				{
					Character c = apdat_.charList_[o[SearchEvent.OBJ_INDEX]];
					c.find_ = 0;
					apdat_.AddPopup(Language.LT("<0>を助けました", c.name_));
				}
				AddEffect(EFFECT_GET, o[SearchEvent.OBJ_X], o[SearchEvent.OBJ_Y] - 20);
			}
		}

		/// <summary>Digs up what is buried here: it shows, and its treasure goes into the reserved caskets.</summary>
		private void Dig()
		{
			int[] o = FindObj(SearchEvent.SHOW_OBJ_BURIED);
			UseTool(Survival.TYPE_DIG);
			AddAchievePoint(Island.ACHIEVE_DIG);
			if (o != null)
			{
				o[SearchEvent.OBJ_STATE] = 1;
				AddEffect(EFFECT_GET, o[SearchEvent.OBJ_X], o[SearchEvent.OBJ_Y]);
			}
			int[] info = course_.GetCasketInfo();
			if (info != null)
			{
				apdat_.player_.AddReserveCasket(0, info);
			}
		}

		/// <summary>
		/// Breaks an obstacle with the effect given: 34 a rock (hammer), 32 a tree (hatchet),
		/// 44 grass. The obstacle goes once the effect has played, and its reward is given.
		/// </summary>
		private void Destruct(int effect)
		{
			int objType = SearchEvent.SHOW_OBJ_GRASS;
			int[] info = null;
			if (effect == 34)
			{
				objType = SearchEvent.SHOW_OBJ_ROCK;
				UseTool(Survival.TYPE_BREAK_ROCK);
				info = course_.GetRockInfo();
			}
			else if (effect == 32)
			{
				objType = SearchEvent.SHOW_OBJ_WOOD;
				UseTool(Survival.TYPE_BREAK_WOOD);
				info = course_.GetWoodInfo();
			}
			else
			{
				info = course_.GetGrassInfo();
			}
			AddAchievePoint(Island.ACHIEVE_DESTRUCT);
			int[] o = FindObj(objType);
			int x = (o != null) ? o[SearchEvent.OBJ_X] : OBJ_X;
			int y = (o != null) ? o[SearchEvent.OBJ_Y] : GROUND_Y;
			AddEffect(effect, x, y);
			if (o != null)
			{
				o[SearchEvent.OBJ_SHOW] = 1;
			}
			AddCommand(new int[] { CMD_WAIT_EFFECT, apdat_.GetEffectMaxFrame(effect) });
			if (info != null)
			{
				Grant(info);
			}
		}

		/// <summary>Feeds the growing spot: the area gains the grow tool's experience (1 without the tool).</summary>
		private void Grow()
		{
			Area area = course_.GetArea();
			Survival s = apdat_.player_.GetSurvival(Survival.TYPE_GROW);
			int exp = (s != null) ? s.GetSearchEffectValue() : 1;
			if (s != null)
			{
				UseTool(Survival.TYPE_GROW);
			}
			int[] o = FindObj(SearchEvent.SHOW_GROW);
			if (o != null)
			{
				AddEffect(EFFECT_GET, o[SearchEvent.OBJ_X], o[SearchEvent.OBJ_Y] - 20);
			}
			if (area == null)
			{
				return;
			}
			bool up = area.AddExp(exp);
			// Further levels the same experience reaches.
			while (area.lv_ < Area.LV_MAX && area.AddExp(0))
			{
				up = true;
			}
			if (up)
			{
				apdat_.AddPopup(Language.LT("<0>がLv<1>になりました", area.name_ + "\t" + area.lv_));
			}
		}

		/// <summary>Rests the party at a healing spot: each member regains the sleep tool's percent of HP and MP (all without the tool).</summary>
		private void Sleep()
		{
			Survival s = apdat_.player_.GetSurvival(Survival.TYPE_SLEEP);
			int ratio = (s != null) ? s.GetSearchEffectValue() : 100;
			if (s != null)
			{
				UseTool(Survival.TYPE_SLEEP);
			}
			Vector force = apdat_.player_.GetForce();
			for (int i = 0; i < force.Size(); i++)
			{
				Enemy e = (Enemy)force.ElementAt(i);
				int hp = e.GetParam(Enemy.PARAM_HP_MAX);
				int mp = e.GetParam(Enemy.PARAM_MP_MAX);
				e.battleHP_ += hp * ratio / 100;
				e.battleMP_ += mp * ratio / 100;
				if (hp < e.battleHP_)
				{
					e.battleHP_ = hp;
				}
				if (mp < e.battleMP_)
				{
					e.battleMP_ = mp;
				}
			}
			int[] o = FindObj(SearchEvent.SHOW_HEAL_SPOT);
			AddEffect(EFFECT_GET, (o != null) ? o[SearchEvent.OBJ_X] : PARTY_X, GROUND_Y - 20);
		}

		/// <summary>Uses num of the item if the player has them; otherwise the place is left undone.</summary>
		private void UseItem(int id, int num)
		{
			Consumables c = apdat_.consList_[id];
			if (num <= c.GetNum())
			{
				c.Add(-num);
				apdat_.eventList_[FixEvent.EV_USE_ITEM].ExeEvent(c.name_);
			}
			else
			{
				perfect_ = 1;
				apdat_.eventList_[FixEvent.EV_NOT_USE_ITEM].ExeEvent(c.name_);
			}
		}

		/// <summary>Opens the casket shown here (its frame turns open) and reserves its reward in a casket of the given kind.</summary>
		private void OpenCasket(int objType, int casketType, int[] info)
		{
			int[] o = FindObj(objType);
			if (o == null)
			{
				o = FindObj(objType == SearchEvent.SHOW_CASKET ? SearchEvent.SHOW_WOOD_CASKET : SearchEvent.SHOW_CASKET);
			}
			if (o != null)
			{
				o[SearchEvent.OBJ_FRAME] = 1;
				AddEffect(EFFECT_GET, o[SearchEvent.OBJ_X], o[SearchEvent.OBJ_Y] - 10);
			}
			if (info != null)
			{
				apdat_.player_.AddReserveCasket(casketType, info);
			}
		}

		/// <summary>
		/// The goal is reached: the search counts as cleared (and perfect if nothing was
		/// skipped), the party goes home and the result screen opens.
		/// </summary>
		private void StartEnd()
		{
			AddAchievePoint(Island.ACHIEVE_CLEAR);
			if (perfect_ == 0)
			{
				AddAchievePoint(Island.ACHIEVE_PERFECT);
			}
			command_.RemoveAllElements();
			curEntry_ = null;
			curEvent_ = null;
			obj_ = null;
			apdat_.player_.state_ = game.Player.STATE_NORMAL;
			SendHome();
			state_ = STATE_END_FORM;
			apdat_.Push(form.SubForm.CreateSearchEnd(this));
		}

		/// <summary>After the result screen, a still fogged area opens (SubForm type 44) before the search ends.</summary>
		private void FinishEnd()
		{
			Area area = course_.GetArea();
			if (area != null && area.searchEnd_ == 1)
			{
				state_ = STATE_END_BREAK;
				apdat_.Push(form.SubForm.CreateBreakArea(area));
				return;
			}
			state_ = STATE_END;
		}

		// ---------------------------------------------------------------- commands from search events

		public void AddCommandEmotion(int icon)
		{
			AddCommand(new int[] { SearchEvent.EVENT_TYPE_EMOTION_ICON, icon });
		}

		public void AddCommandWait(int frames)
		{
			AddCommand(new int[] { SearchEvent.EVENT_TYPE_WAIT, frames });
		}

		/// <summary>A battle with a group the course picks.</summary>
		public void AddCommandSearchBattle()
		{
			AddCommand(new int[] { SearchEvent.EVENT_TYPE_SEARCH_BATTLE });
		}

		/// <summary>A battle with the given group; timeZone is -1 or the time zone of an extended group.</summary>
		public void AddCommandBattle(int groupID, int timeZone)
		{
			AddCommand(new int[] { SearchEvent.EVENT_TYPE_EX_BATTLE, groupID, timeZone });
		}

		/// <summary>A battle with the group led by the enemy met here.</summary>
		public void AddCommandNormalBattle()
		{
			AddCommand(new int[] { SearchEvent.EVENT_TYPE_BATTLE });
		}

		public void AddCommandGetPoint()
		{
			AddCommand(new int[] { SearchEvent.EVENT_TYPE_GET_POINT });
		}

		public void AddCommandShovel()
		{
			AddCommand(new int[] { SearchEvent.EVENT_TYPE_SHOVEL });
		}

		/// <summary>Breaks an obstacle; effect 34 rock, 32 tree, 44 grass.</summary>
		public void AddCommandDestructObj(int effect)
		{
			AddCommand(new int[] { SearchEvent.EVENT_TYPE_HAMMER, effect });
		}

		public void AddCommandCharFree()
		{
			AddCommand(new int[] { SearchEvent.EVENT_TYPE_CHAR_FREE });
		}

		/// <summary>A talk by person charIndex.</summary>
		public void AddCommandTalkChar(int charIndex, int talkID)
		{
			AddCommand(new int[] { SearchEvent.EVENT_TYPE_CHAR_TALK, charIndex, talkID });
		}

		public void AddCommandResucueEvent(int eventID, int charIndex)
		{
			AddCommand(new int[] { SearchEvent.EVENT_TYPE_RESCUE_EVENT, eventID, charIndex });
		}

		public void AddCommandCallEvent(int eventID)
		{
			AddCommand(new int[] { SearchEvent.EVENT_TYPE_CALL_EVENT, eventID });
		}

		public void AddCommandSearchEnd()
		{
			AddCommand(new int[] { SearchEvent.EVENT_TYPE_END_SEARCH });
		}

		public void AddCommandCheckGrow()
		{
			AddCommand(new int[] { SearchEvent.EVENT_TYPE_USE_ITEM_GROW });
		}

		/// <summary>Something flies past: effect id plays over the party.</summary>
		public void AddCommandFlyingObj(int effect)
		{
			AddCommand(new int[] { SearchEvent.EVENT_TYPE_FLYING_OBJ, effect });
		}

		/// <summary>Opens the special casket whose reward is in casketInfo_.</summary>
		public void AddCommandOpenExCasket()
		{
			AddCommand(new int[] { SearchEvent.EVENT_TYPE_EX_CASKET });
		}

		/// <summary>An enemy talks (talk talkID) before it is fought or left.</summary>
		public void AddCommandEnemy(int talkID, int enemyID)
		{
			AddCommand(new int[] { SearchEvent.EVENT_TYPE_TALK_ENEMY, talkID, enemyID });
		}

		public void AddCommandSleep()
		{
			AddCommand(new int[] { SearchEvent.EVENT_TYPE_SLEEP });
		}

		public void AddCommandUseItem(int itemID, int num)
		{
			AddCommand(new int[] { SearchEvent.EVENT_TYPE_USE_ITEM, itemID, num });
		}

		public void AddCommandIgnore()
		{
			AddCommand(new int[] { SearchEvent.EVENT_TYPE_IGNORE });
		}

		public void AddCommandDetour()
		{
			AddCommand(new int[] { SearchEvent.EVENT_TYPE_DETOUR });
		}

		public void AddCommandTalk(int talkID)
		{
			AddCommand(new int[] { SearchEvent.EVENT_TYPE_TALK, talkID });
		}

		/// <summary>A casket with a reward in Course.GetInfo layout, kept until the search ends.</summary>
		public void AddCommandAddReserveCasket(int[] info)
		{
			int[] cmd = new int[info.Length + 1];
			cmd[0] = SearchEvent.EVENT_TYPE_RESERVE_CASKET;
			JSystem.Arraycopy(info, 0, cmd, 1, info.Length);
			AddCommand(cmd);
		}

		// ---------------------------------------------------------------- drawing

		/// <summary>
		/// Draws the panel with its bottom edge at ofy, areaW wide: the course background, the
		/// objects of the place reached, the party, effects, the distance and the course name.
		/// </summary>
		public void DrawSearch(ui.Graphics g, int ofx, int ofy, int areaW, int areaH)
		{
			if (openHeight_ <= 0)
			{
				return;
			}
			int top = ofy - openHeight_;
			g.ClipRect(ofx, top, areaW, openHeight_, true);
			try
			{
				g.SetColor(40, 72, 48);
				g.FillRect(ofx, top, areaW, openHeight_);
				if (res_ == null)
				{
					res_ = course_.LoadResource();
				}
				// The background tiles scroll with the walk; the offset wraps at one tile.
				int tileW = res_.seb[0].GetSprite(0, 0)[4];
				int bx = ofx - ((0 < tileW) ? scroll_ % tileW : 0);
				apdat_.DrawRepeat(g, res_, 0, 0, bx, top + 2, 0, ofx + areaW);
				if (obj_ != null)
				{
					for (int i = 0; i < obj_.Length; i++)
					{
						SearchEvent.Draw(g, obj_[i], ofx, top, course_);
					}
				}
				DrawParty(g, ofx + PARTY_X, top + GROUND_Y);
				for (int i = 0; i < effect_.Size(); i++)
				{
					int[] e = (int[])effect_.ElementAt(i);
					apdat_.DrawEffect(g, ofx + e[1], top + e[2], e[0], e[3]);
				}
				g.SetColor(255, 255, 255);
				g.DrawString(course_.name_, ofx + 4, top + 4);
				string dist = (GetLength() < 0) ? GetPos() + "m" : GetPos() + "/" + GetLength() + "m";
				g.DrawString(dist, ofx + areaW - 4, top + 4, 4);
			}
			finally
			{
				g.PopClip();
			}
		}

		/// <summary>The hero in front, the companions of the first three places behind, and the emotion icon over the hero.</summary>
		private void DrawParty(ui.Graphics g, int x, int y)
		{
			bool walking = state_ == STATE_WALK;
			int seb = walking ? 2 : 1;
			int max = apdat_.resBody_.seb[seb].GetMaxFrame();
			int frame = (0 < max) ? (walking ? frame_ / 2 : 0) % max : 0;
			Vector force = apdat_.player_.GetForce();
			int n = 0;
			for (int i = 0; i < force.Size(); i++)
			{
				Enemy e = (Enemy)force.ElementAt(i);
				if (3 <= e.GetForceID() || e.IsDead())
				{
					continue;
				}
				n++;
				e.Draw(g, x - n * 22, y, 0, 3, walking ? frame_ / 2 : 0);
			}
			apdat_.player_.Draw(g, x, y, seb, frame);
			if (0 <= emotion_)
			{
				apdat_.resCom_.DrawSeb(g, x, y - 34 - emotionFrame_ / 4 % 2, 53, emotion_);
			}
		}

		// ---------------------------------------------------------------- save

		/// <summary>
		/// Write order: course id, state, metre (1/64), perfect, force end, achievements (count,
		/// ints), rows (count, IA each; a row under way is written first and replayed on load).
		/// </summary>
		public void Save(OutputStream os)
		{
			StreamUtil.WriteInt(os, course_.id_);
			StreamUtil.WriteInt(os, state_);
			StreamUtil.WriteInt(os, pos_);
			StreamUtil.WriteInt(os, perfect_);
			StreamUtil.WriteBoolean(os, forceEnd_);
			StreamUtil.WriteInt(os, achievePoint_.Size());
			for (int i = 0; i < achievePoint_.Size(); i++)
			{
				StreamUtil.WriteInt(os, ((JInteger)achievePoint_.ElementAt(i)).IntValue());
			}
			// A battle in progress is saved with the player, so its row is not replayed.
			bool replay = curEntry_ != null && state_ != STATE_BATTLE;
			StreamUtil.WriteInt(os, event_.Size() + (replay ? 1 : 0));
			if (replay)
			{
				ext.util.Lib.WriteIntArray(os, curEntry_);
			}
			for (int i = 0; i < event_.Size(); i++)
			{
				ext.util.Lib.WriteIntArray(os, (int[])event_.ElementAt(i));
			}
		}

		/// <summary>
		/// Reads what Save wrote. A search that was under way walks on (a battle in progress is
		/// waited for); the search-end screens, which are not saved, count as seen.
		/// </summary>
		public static SearchCourse Load(InputStream stream)
		{
			SearchCourse sc = new SearchCourse();
			sc.course_ = apdat_.courseList_[StreamUtil.ReadInt(stream)];
			int state = StreamUtil.ReadInt(stream);
			sc.pos_ = StreamUtil.ReadInt(stream);
			sc.perfect_ = StreamUtil.ReadInt(stream);
			sc.forceEnd_ = StreamUtil.ReadBoolean(stream);
			int n = StreamUtil.ReadInt(stream);
			for (int i = 0; i < n; i++)
			{
				sc.achievePoint_.AddElement(new JInteger(StreamUtil.ReadInt(stream)));
			}
			n = StreamUtil.ReadInt(stream);
			for (int i = 0; i < n; i++)
			{
				sc.event_.AddElement(ext.util.Lib.ReadIntArray(stream));
			}
			sc.scroll_ = sc.pos_ / 16;
			if (state == STATE_WALK || state == STATE_EVENT || state == STATE_FORM)
			{
				sc.state_ = STATE_WALK;
			}
			else if (state == STATE_BATTLE)
			{
				sc.state_ = STATE_BATTLE;
			}
			else if (STATE_END_FORM <= state)
			{
				sc.state_ = STATE_END;
			}
			else
			{
				sc.state_ = state;
			}
			if (sc.IsActive())
			{
				sc.openHeight_ = PANEL_HEIGHT;
			}
			return sc;
		}
	}
}
