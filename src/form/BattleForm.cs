/*
 * Runs one battle screen. _init builds the player side from the player's force members and the
 * enemy side from the encounter group, rolling each enemy's level, stat scaling and equip cap.
 * Update then calls _updata once or more per frame. _updata advances effects, telops, the stage
 * fade and skill effects, then drains the script_ queue of int[] entries through Script() before
 * the state_ machine queues the next entries. Player choices run as BattleCommand objects on the
 * command_ stack, and drawing goes through an offscreen render plus a depth-sorted zObj_ list.
 * Save and Load write and read the same field order so a battle can be restored.
 */
using System;
using java.io;
using java.util;
using game;
using data;
using surface;
using main;
using kairo.common.cfg;
using kairo.unity.io;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.util;
namespace form
{
	//
	//名前：戦闘
	//
	public class BattleForm : MyFormBase
	{
		/// <summary>
		/// Supplies area level, attribute and battle background; when GetArea() is null, areaTmpLv_
		/// stands in for the area level everywhere in this class.
		/// </summary>
		public data.Course course_;

		/// <summary>
		/// Encounter group; each data_ row is read as [enemy id, min count, max count], and the
		/// group also holds the talk tables, exeEvent_, eventGroup_ and changeBgm_.
		/// </summary>
		public data.Group group_;

		/// <summary>
		/// Far background layer, loaded by LoadResource from the stage's farID_ and tiled at
		/// farPos_; null when the stage has no such layer.
		/// </summary>
		private ResourceManager resFar_;

		/// <summary>
		/// Ground layer, tiled at groundPos_; enemies are drawn with the same horizontal offset.
		/// </summary>
		private ResourceManager resGround_;

		/// <summary>
		/// Single sprite drawn at groundPos_ just below the ground strip.
		/// </summary>
		private ResourceManager resLeft_;

		/// <summary>
		/// Near foreground layer, tiled at nearPos_ and drawn after the depth-sorted objects, so it
		/// covers them.
		/// </summary>
		private ResourceManager resNear_;

		/// <summary>
		/// Battle UI sprites, loaded from record 17 and indexed by the RESBATTLE_ constants below.
		/// </summary>
		public ResourceManager resBattle_;

		/// <summary>
		/// Sprite indices into resBattle_.seb: enemy target marker, player target marker, damage
		/// number backing, aura, menu icon.
		/// </summary>
		public const int RESBATTLE_SELECT_POINT = 0;

		public const int RESBATTLE_SELECT_PLAYER = 1;

		public const int RESBATTLE_DAMAGE_BACK = 2;

		public const int RESBATTLE_AURA = 3;

		public const int RESBATTLE_MENU_ICON = 4;

		/// <summary>
		/// Two sides: index 0 holds the player fighters, index 1 the enemy fighters. The same index
		/// is used as the side number in focus points, skill hit and user types, and process_
		/// lookups.
		/// </summary>
		public Vector[] force_;

		/// <summary>
		/// Acting order for the current turn, rebuilt in STATE_ACT_DECIDE and sorted by param 4 in
		/// descending order; processStep_ indexes into it during STATE_ACTION.
		/// </summary>
		public Vector process_;

		/// <summary>
		/// A fighter for every force member of the player, including those with force id 3 or more
		/// that stay out of force_[0]; Save writes force_[0] as indexes into this vector.
		/// </summary>
		public Vector playerAllForce_;

		/// <summary>
		/// Values for state_. Every change goes through ChangeState, which resets processStep_ to
		/// 0, so each state starts at step 0.
		/// </summary>
		public const int STATE_BATTLE_IN = 0;

		//戦闘開始アニメー

		public const int STATE_FIRST_CHECK = 1;

		//戦闘の先制攻撃チェック

		public const int STATE_MAIN_INPUT = 2;

		//プレイヤ入力

		public const int STATE_ENEMY_THINK = 3;

		//敵の思考

		public const int STATE_ACT_DECIDE = 4;

		//行動確定

		public const int STATE_ACTION = 5;

		//行動

		public const int STATE_TURN_END = 6;

		//戦闘ステータス戻し

		public const int STATE_STATE_ERR_RETURN = 7;

		//処理ステータス戻し

		public const int STATE_WIN = 8;

		//戦闘勝利

		public const int STATE_LOSE = 9;

		//戦闘失敗

		public const int STATE_ESCAPE = 10;

		//戦闘逃げだす

		public const int STATE_FADE_OUT = 11;

		//フェードアウト

		public const int STATE_BATTLE_END = 12;

		//戦闘終了

		public int state_;

		//処理ステップ
		private int processStep_;

		/// <summary>
		/// Horizontal scroll offsets of the far, ground and near layers; ProBattleIn eases them
		/// from their start values to 0.
		/// </summary>
		private int farPos_;

		private int groundPos_;

		private int nearPos_;

		/// <summary>
		/// Start offsets for the slide-in: far 20, near 180, ground -180 (Init sets ground to -81
		/// before the slide begins).
		/// </summary>
		private const int FAR_INIT_POS = 20;

		private const int NEAR_INIT_POS = 180;

		/// <summary>
		/// Length in frames of the slide-in step of ProBattleIn; DrawUpinfo also counts HP and MP
		/// up from 0 over the same span.
		/// </summary>
		public const int BATTILE_IN_MAX = 40;

		/// <summary>
		/// Frame counter that wraps to 0 instead of overflowing; it drives the friend blink every
		/// 20 frames and the aura blink every 8.
		/// </summary>
		public int loopFrame_;

		/// <summary>
		/// Reset to 0 in Init and carried through Save and Load.
		/// </summary>
		public int totalExp_;

		/// <summary>
		/// Values for fadeType_; FADE_NONE (-1) means no full-screen fade is drawn.
		/// </summary>
		public const int FADE_NONE = -1;

		public const int FADE_IN = 0;

		public const int FADE_OUT = 1;

		/// <summary>
		/// Counted up in STATE_FADE_OUT; once it passes FADE_MAX_FRAME (after 6 updates) the state
		/// becomes STATE_BATTLE_END.
		/// </summary>
		private int fadeFrame_;

		//フェードアウト、インフレーム

		private int fadeType_;

		//フェード種別

		private const int FADE_MAX_FRAME = 5;

		/// <summary>
		/// When true, the input script sets default attacks through SetAutoBattle instead of
		/// opening a command; pressing soft label 25 during STATE_ACTION clears it.
		/// </summary>
		public bool autoBattle_;

		//戦闘再描画不要パラメータ

		private bool drawRefreshCansel_;

		/// <summary>
		/// Values for endState_, read at fade-out and at battle end to pick events and how the map
		/// is restored.
		/// </summary>
		public const int END_STATE_LOSE = 0;

		public const int END_STATE_WIN = 1;

		public const int END_STATE_ESCAPE = 2;

		/// <summary>
		/// Outcome of the battle; set to END_STATE_LOSE or END_STATE_ESCAPE by those states.
		/// </summary>
		public int endState_;

		//戦闘導入楽曲

		private const int BGM_INTORO = 0;

		/// <summary>
		/// Index of the second BGM in sound_; index 0 (BGM_INTORO) is played first.
		/// </summary>
		private const int BGM_MAIN = 1;

		/// <summary>
		/// Row of SoundList chosen by group_.changeBgm_: element 0 is played when the battle starts
		/// and element 1 is started by Update once element 0 is prefetched.
		/// </summary>
		private int[] sound_;

		/// <summary>
		/// Set once Update has switched to the second BGM so the switch happens once.
		/// </summary>
		private bool battleIntroBgm_;

		/// <summary>
		/// Offscreen created in Init; it renders through DynamicRender at the size from GetLayout
		/// and is disposed in STATE_BATTLE_END.
		/// </summary>
		public Offscreen imgGameScreen_;

		/// <summary>
		/// Queue of int[] script entries. Element 0 is the type (0 to 9, matching the SCR_
		/// constants) and the remaining elements are parameters and progress counters that Script()
		/// changes in place.
		/// </summary>
		private Vector script_;

		/// <summary>
		/// Skill animations in flight; UpdataSkill advances them and resolves the effect of a
		/// finished one on its target.
		/// </summary>
		public Vector skillEffect_;

		/// <summary>
		/// Base screen positions: player row y 157, enemy row y 115, enemy depth 42; depths under
		/// SCALE_CHANGE_DEPTH (10) get scaled drawing in DrawZSort.
		/// </summary>
		private const int PLAYER_BASE_POS = 157;

		private const int ENEMY_BASE_POS = 115;

		private const int ENEMY_BASE_Z = 42;

		private const int SCALE_CHANGE_DEPTH = 10;

		/// <summary>
		/// Fighters captured in this battle. A type 9 script entry removes them from force_[1] and
		/// process_, and Finish hands their models to the player's captureEnemy_.
		/// </summary>
		public Vector captureBox_;

		/// <summary>
		/// Latest result of SetEnemyFriend, refreshed after each finished action and at turn end.
		/// </summary>
		private bool friend_;

		private const int FIRST_ACTION_STATE_NONE = 0;

		private const int FIRST_ACTION_STATE_PLAYER = 1;

		private const int FIRST_ACTION_STATE_ENEMY = 2;

		/// <summary>
		/// Holds a FIRST_ACTION_STATE_ value rolled in _init for event groups. It picks the
		/// surprise script, the wipe colour and the opening telop, and limits the first
		/// STATE_ACT_DECIDE to one side before being reset to NONE.
		/// </summary>
		private int firstActionState_;

		/// <summary>
		/// True while the cancel key is held during STATE_ACTION; together with autoBattle_ it
		/// makes IsHighSpeed true.
		/// </summary>
		public bool frameSkip_;

		/// <summary>
		/// When set, Init skips all battle setup and only restarts the BGM row from group_, so
		/// force_ and the other state must already be in place.
		/// </summary>
		public bool initCansel_;

		public const int MINI_SCREEN_OFFSET = 25;

		/// <summary>
		/// Height of the top status panel; the stage is drawn starting this far down.
		/// </summary>
		private const int TOP_HEIGHT = 52;

		public const int BOTTOM_HEIGHT = 76;

		/// <summary>
		/// Script type codes used by the AddCommand helpers and tested as literals in Script().
		/// </summary>
		private const int SCR_BATTLE_IN = 0;

		private const int SCR_CHANGE_STATE = 1;

		private const int SCR_INPUT_COMMAND = 2;

		private const int SCR_ITEM_EFFECT = 3;

		private const int SCR_CHANGE_CHAR = 4;

		private const int SCR_WIN = 5;

		private const int SCR_FIRST_SURPRISE = 6;

		private const int SCR_FIRST_TALK = 7;

		private const int SCR_END_TALK = 8;

		private const int SCR_CHECK_END_SCRIPT = 9;

		/// <summary>
		/// Upper bound for GetSkySpace, also the fps threshold below which Update runs two updates
		/// per frame at high speed.
		/// </summary>
		private const int SPACE_H_MAX = 30;

		/// <summary>
		/// Counter for the high-speed arrows in DrawStage; reset to 0 whenever high speed is off.
		/// </summary>
		private int highSpeedArrow_;

		/// <summary>
		/// Frame counter for the wipe in ProBattleIn; the wipe lasts MaxFrameBattleIn (15) frames.
		/// </summary>
		private int battleInCount_;

		private const int MaxFrameBattleIn = 15;

		/// <summary>
		/// Allocated in ProBattleIn with the longer screen side as its length, and carried through
		/// Save and Load.
		/// </summary>
		private int[] battleIn_;

		/// <summary>
		/// Slide-in frame counter in ProBattleIn step 3; DrawUpinfo uses it to count the HP and MP
		/// figures up.
		/// </summary>
		public int battleInFrame_;

		/// <summary>
		/// Index of the player fighter whose status timers ProStateErrReturn is counting down; -1
		/// when none was found.
		/// </summary>
		private int stateErrReturnchar_;

		/// <summary>
		/// Tags stored as element 0 of each int[] in effect_; each tag has its own layout, set by
		/// the matching Add method.
		/// </summary>
		public const int EFFECT_DAMAGE_NUM = 0;

		public const int EFFECT_NORMAL_EFFECT = 1;

		public const int EFFECT_POP_ENEMY = 2;

		public const int EFFECT_GET_CASKET = 3;

		private const int TOFF = 1;

		private const int TOFF2 = RESBATTLE_MENU_ICON;

		/// <summary>
		/// Line spacing of telop text in pixels; TELOP_SPEED is the upward scroll per update while
		/// more than three lines are queued.
		/// </summary>
		private const int TELOP_HEIGHT = 16;

		private const int TELOP_SPEED = 2;

		/// <summary>
		/// True while CheckTelop waits for a key; DrawTelop then shows the blinking prompt sprite.
		/// </summary>
		private bool telopBlinkFlag_;

		/// <summary>
		/// When true, DrawUpinfo skips drawing, and DrawCommand clears the flag and reports the
		/// bottom panel as drawn for that one frame.
		/// </summary>
		private bool drawCancel_;

		/// <summary>
		/// Kinds of zObj_ record; the kind decides which list DrawZSort indexes with ZOBJ_ID.
		/// </summary>
		public const int ZTYPE_PLAYER = 0;

		public const int ZTYPE_ENEMY = 1;

		public const int ZTYPE_SKILL_EFFECT = 2;

		public const int ZTYPR_COMMAND_EFFECT = 3;

		public const int ZTYPE_FOOD_ITEM = 4;

		public const int ZTYPE_EFFECT = 5;

		/// <summary>
		/// Slot offsets inside one zObj_ record; ZOBJ_END is the record length.
		/// </summary>
		private const int ZOBJ_TYPE = 0;

		private const int ZOBJ_ID = 1;

		private const int ZOBJ_DEPTH = 2;

		private const int ZOBJ_X = 3;

		private const int ZOBJ_Y = 4;

		private const int ZOBJ_SCALE = 5;

		private const int ZOBJ_OPT = 6;

		private const int ZOBJ_END = 7;

		/// <summary>
		/// Number of zObj_ records in use this frame; ClearZSortObjects resets it and AddZObj
		/// raises it.
		/// </summary>
		private int zSize_;

		/// <summary>
		/// Values for stageFadeMode_; IN counts the dark overlay down, OUT counts it up.
		/// </summary>
		public const int STAGE_FADE_NONE = 0;

		public const int STAGE_FADE_IN = 1;

		public const int STAGE_FADE_OUT = 2;

		private int stageFadeMode_;

		private int stageFadeFrame_;

		/// <summary>
		/// Progress markers set as methods run; ToString prints them, and _updata's catch throws an
		/// Exception carrying that text.
		/// </summary>
		private int errFunc_ = -1;
		private int errLine_ = -1;

		//テロップ
		private Vector telop_ = new Vector();

		/// <summary>
		/// Screen effects as int[] records, tagged by an EFFECT_ constant in element 0; advanced by
		/// UpdataEffect and drawn through the depth sort.
		/// </summary>
		private Vector effect_ = new Vector();

		/// <summary>
		/// One int[]{enemy id} per enemy created, so GetEnemyNumbar can count earlier enemies of
		/// the same id.
		/// </summary>
		private Vector enemyNumbar_ = new Vector();

		/// <summary>
		/// -1 outside Script(). While a script entry runs it is 1, so AddCommand inserts new
		/// entries directly after the running head entry and in the order they were added.
		/// </summary>
		private int insertScriptIndex_ = -1;

		/// <summary>
		/// Stack of BattleCommand objects; element 0 is the active one that is updated, drawn and
		/// asked for touch values.
		/// </summary>
		public Vector command_ = new Vector();

		/// <summary>
		/// Time of day from SetArea (0 to 3). It picks the telop prefix, the opening event and the
		/// icon frame; -1 shows no icon.
		/// </summary>
		private int timeZone_ = -1;

		/// <summary>
		/// 100 preallocated depth-sort records of ZOBJ_END ints each; AddZObj grows the table by 50
		/// when it is full.
		/// </summary>
		private int[][] zObj_ = JTool.MakeArray<int[][]>(new int[] { 100, ZOBJ_END });

		public BattleForm() : base(3)
		{
		}

		/// <summary>
		/// Builds a debug dump: the error markers, then one line per fighter as side:index:fighter,
		/// then every queued command.
		/// </summary>
		public override string ToString()
		{
			string str = "BattleForm:" + errFunc_ + "," + errLine_ + "\n";
			if (force_ != null)
			{
				for (int i = 0; i < force_.Length; i++)
				{
					if (force_[i] == null)
					{
						continue;
					}
					for (int j = 0; j < force_[i].Size(); j++)
					{
						Fighter fighter = (Fighter)force_[i].ElementAt(j);
						str = str + i + ":" + j + ":" + fighter + "\n";
					}
				}
			}
			if (command_ != null)
			{
				for (int k = 0; k < command_.Size(); k++)
				{
					str += (BattleCommand)command_.ElementAt(k);
				}
			}
			return str;
		}

		/// <summary>
		/// Offscreen size is the game size scaled by 100/60 plus one pixel; a 240 by 240 game area
		/// gives 401 by 401. The image is RGB with nearest-neighbour filtering.
		/// </summary>
		private void GetLayout(out int width, out int height, out Image.Format format, out Image.Filter filterMode)
		{
			width = (view_.GetGameWidth() * 100 / 60) + 1;
			height = (view_.GetGameHeight() * 100 / 60) + 1;
			format = Image.Format.RGB;
			filterMode = Image.Filter.Nearest;
		}

		/// <summary>
		/// Offscreen render callback: clears to black, moves the origin to a 240-pixel-high play
		/// area, draws the stage, and restores the origin in the finally block even when drawing
		/// throws.
		/// </summary>
		private bool DynamicRender(Graphics g, Offscreen offscreen)
		{
			g.SetColor(0, 0, 0);
			g.FillRect(0.0f, 0.0f, (float)view_.GetGameWidth(), (float)view_.GetGameHeight());
			int ox = g.GetOriginX();
			int oy = g.GetOriginY();
			// Pad mode 2 is the side layout, the same test IsSide makes; the play area is then
			// centred horizontally, otherwise it is pinned to the bottom edge.
			bool qvga = (pad_.GetMode() == 2);
			if (qvga)
			{
				g.SetOrigin((float)((view_.GetGameWidth() - 240) / 2), 0.0f);
			}
			else
			{
				g.SetOrigin(0.0f, (float)(view_.GetGameHeight() - 240));
			}
			try
			{
				if (state_ != 0)
				{
					errLine_ = 9;
					DrawStage(g, 0, TOP_HEIGHT);
				}
				else
				{
					// During battle-in the stage is drawn only in slide-in step 3; in the earlier
					// steps DrawBattleIn shows the map form instead.
					if (processStep_ == 3)
					{
						errLine_ = 7;
						DrawStage(g, 0, TOP_HEIGHT);
					}
					errLine_ = 8;
				}
				if (0 < command_.Size())
				{
					errLine_ = 10;
					BattleCommand command = (BattleCommand)command_.FirstElement();
					// Focus points are cleared once the stage and top panel have drawn them, so
					// the active command has to add them again for each render.
					command.focusPoint_.RemoveAllElements();
				}
				errLine_ = 11;
				return true;
			}
			finally
			{
				g.SetOrigin((float)ox, (float)oy);
			}
		}

		/// <summary>
		/// 必ずオーバーライドすることや
		/// </summary>
		/// <returns>成功すると true, 失敗すると false</returns>
		public override bool Init()
		{
			// Reset the error markers before any setup so a failure is reported against Init.
			errFunc_ = 0;
			errLine_ = 0;
			base.Init();
			// Key state and repeat timing are set up on both paths, before the initCansel_ choice.
			canvas_.DecideKeyState();
			canvas_.SetKeyRepeatInterval(10);
			canvas_.SetKeyDoubleInterval(4);
			flash_ = 0;
			if (!initCansel_)
			{
				farPos_ = FAR_INIT_POS;
				// The ground starts at -81; ProBattleIn step 3 eases it from -180 to 0.
				groundPos_ = -81;
				nearPos_ = NEAR_INIT_POS;
				totalExp_ = 0;
				fadeType_ = -1;
				autoBattle_ = false;
				errLine_ = 1;
				SoundPlayer soundPlayer_ = SoundPlayer.GetInstance();
				// Saved sound levels are scaled by 51, so level 5 gives 255 and level 0 also mutes
				// the channel; channel 0 uses ints[3] and channel 1 uses ints[4].
				soundPlayer_.SetVolume(0, apdat_.sysSave_.ints[3] * 51);
				soundPlayer_.SetMute(0, apdat_.sysSave_.ints[3] == 0);
				soundPlayer_.SetVolume(1, apdat_.sysSave_.ints[4] * 51);
				soundPlayer_.SetMute(1, apdat_.sysSave_.ints[4] == 0);
				command_ = new Vector();
				script_ = new Vector();
				skillEffect_ = new Vector();
				captureBox_ = new Vector();
				errLine_ = 2;
				// _init must run before ChangeState, because ChangeState walks force_[0], which
				// _init creates.
				_init();
				ChangeState(0);
			}
			else
			{
				// Restore path: only the BGM row is chosen again and started; all battle state is
				// kept as it is.
				sound_ = SoundList[((group_.changeBgm_ != 0) ? 0 : 1)];
				apdat_.PlayBgm(sound_[0]);
			}
			// The offscreen is created on both paths, since STATE_BATTLE_END disposes it.
			imgGameScreen_ = Offscreen.CreateOffscreen(DynamicRender, null, GetLayout, 0, 1);
			return true;
		}

		public void SetArea(data.Course course, data.Group group, int timeZone)
		{
			// Must be called before Init, because _init and LoadResource read course_ and group_.
			course_ = course;
			group_ = group;
			timeZone_ = timeZone;
		}

		public void ChangeState(int state)
		{
			// Switching state also resets processStep_ and drops every telop, so no state sees a
			// step counter or message left by the previous one.
			errFunc_ = 1;
			errLine_ = 0;
			drawRefreshCansel_ = true;
			state_ = state;
			processStep_ = 0;
			errLine_ = 1;
			// Requires force_ to exist; this clears the player fighters' input focus.
			for (int i = 0; i < force_[0].Size(); i++)
			{
				Fighter fighter = (Fighter)force_[0].ElementAt(i);
				//自動入力で設定される可能性があるので
				fighter.inputFocusChar_ = 0;
			}
			//テロップ
			DeleteTelop();
		}

		private void _init()
		{
			// Builds both sides, rolls the enemies, sets the first-action state and starts the
			// BGM; any exception is rethrown as it is.
			errFunc_ = 2;
			errLine_ = 0;
			try
			{
				errLine_ = 1;
				// Resources are loaded first, so the stage layers exist before anything draws.
				LoadResource();
				errLine_ = 2;
				enemyNumbar_ = new Vector();
				process_ = new Vector();
				playerAllForce_ = new Vector();
				Vector enemyBox = apdat_.player_.enemyBox_;
				for (int i = 0; i < enemyBox.Size(); i++)
				{
					Enemy enemy = (Enemy)enemyBox.ElementAt(i);
					// Only enemies in the box whose IsForce() is true take part.
					if (!enemy.IsForce())
					{
						continue;
					}
					playerAllForce_.AddElement(new Fighter(0, enemy, 0, this));
				}
				enemyBox = playerAllForce_;
				//戦闘へ向かう召喚ガーディアンを並び替える
				Enemy.ForceIDSort(enemyBox);
				errLine_ = 3;
				force_ = new Vector[2];
				force_[0] = new Vector();
				force_[1] = new Vector();
				for (int forceID = 0; forceID < playerAllForce_.Size(); forceID++)
				{
					Fighter fighter = (Fighter)playerAllForce_.ElementAt(forceID);
					// Members with force id 3 or more stay in playerAllForce_ but are not put on
					// the field.
					if (fighter.model_.GetForceID() >= 3)
					{
						continue;
					}
					fighter.enterBattle_ = 0;
					force_[0].AddElement(fighter);
				}
				errLine_ = 4;
				// Centres the player row on three 58-pixel slots: with two fighters the base is
				// 29, giving x 47 and 105; with one fighter the base is 58, giving x 76.
				int forceBaseX = (3 - force_[0].Size()) * 58 / 2;
				for (int forceID = 0; forceID < force_[0].Size(); forceID++)
				{
					Fighter fighter = (Fighter)force_[0].ElementAt(forceID);
					fighter.x_ = 26 + (forceID * 58) + forceBaseX - 8;
					// In the battle kept as the player's frmBattle_, the player row is raised by
					// 25 pixels.
					fighter.y_ = PLAYER_BASE_POS + (IsExAutoBattle() ? -25 : 0);
					fighter.z_ = 0;
				}
				errLine_ = 5;
				for (int g = 0; g < group_.data_.Length; g++)
				{
					int id = group_.data_[g][0];
					// Each group row spawns a random count of its enemy id between the row's min
					// and max.
					int num = AppData.GetRand(group_.data_[g][1], group_.data_[g][2]);
					for (int i = 0; i < num; i++)
					{
						int lv;
						if (course_.GetArea() != null)
						{
							// Level is drawn from the area level minus one to plus one and clamped
							// to 1..99, so an area of level 1 never yields level 0.
							lv = AppData.Clamp(AppData.GetRand(course_.GetArea().lv_ - 1, course_.GetArea().lv_ + 1), 1, 99);
						}
						else
						{
							lv = AppData.Clamp(AppData.GetRand(course_.areaTmpLv_ - 1, course_.areaTmpLv_ + 1), 1, 99);
						}
						errLine_ = 6;
						Enemy enemy = apdat_.enemyList_[id].GetInitEnemy(lv);
						enemy.battleGetExp_ = apdat_.enemyList_[id].exp_;
						errLine_ = 7;
						if (course_.GetArea() != null)
						{
							enemy.racialLv_ = Enemy.GetRacialLv(course_.GetArea().lv_);
						}
						else
						{
							enemy.racialLv_ = Enemy.GetRacialLv(course_.areaTmpLv_);
						}
						// battleRevision is a percentage starting at 100. It adds racialLv_ times
						// 10..15, another 10..15 when the enemy's attribute matches the course,
						// half the area level, and -10..10. Example: racial level 2 with roll 12
						// adds 24, area level 20 adds 10, and a roll of -3 gives 131, so each
						// entry of the GetParamPlane array becomes param*131/100.
						int battleRevision = 100;
						int revision = 0;
						revision = enemy.racialLv_ * AppData.GetRand(10, 15);
						battleRevision += revision;
						errLine_ = 8;
						if (enemy.attribute_ == course_.attribute_)
						{
							revision = AppData.GetRand(10, 15);
							battleRevision += revision;
						}
						if (course_.GetArea() != null)
						{
							revision = (course_.GetArea().lv_ * 5 / 10);
						}
						else
						{
							revision = (course_.areaTmpLv_ * 5 / 10);
						}
						battleRevision += revision;
						revision = AppData.GetRand(-10, 10);
						battleRevision += revision;
						int[] iParam = enemy.GetParamPlane();
						for (int p = 0; p < iParam.Length; p++)
						{
							iParam[p] = iParam[p] * battleRevision / 100;
						}
						errLine_ = 9;
						//レベル補正
						enemy.AdjustParam(lv);
						//闘いに参加する時点でのパラメータ確定
						int adjustLv = 0;
						int battleLv = 0;
						if (course_.GetArea() != null)
						{
							adjustLv = lv + (course_.GetArea().lv_ / 3);
							battleLv = course_.GetArea().lv_;
						}
						else
						{
							adjustLv = lv + (course_.areaTmpLv_ / 3);
							battleLv = course_.areaTmpLv_;
						}
						if (apdat_.player_.CheckEventFlag(13))
						{
							adjustLv += 10;
							adjustLv += (adjustLv / 2);
							adjustLv += battleLv;
						}
						errLine_ = 10;
						enemy.AdjustParam(adjustLv);
						errLine_ = 11;
						enemy.LearnSkill(false);
						errLine_ = 12;
						// Adds a random bonus of 1 to (racialLv_+1)*2, for example 1..6 at racial
						// level 2.
						enemy.SetAddParam(-1, AppData.GetRand(1, (enemy.racialLv_ + 1) * 2));
						//キャスケット決定
						errLine_ = 13;
						// Equip cap roll with randMax = racialLv_+1, over 0..100: below 5 gives
						// randMax+1, below 15 gives randMax-2, below 70 gives randMax-1, below 95
						// gives randMax-1 or randMax, and the rest gives randMax.
						int rankRand = AppData.GetRandInt(101);
						int randMax = enemy.racialLv_ + 1;
						if (rankRand < 5)
						{
							enemy.equipMax_ = randMax + 1;
						}
						else if (rankRand < 15)
						{
							enemy.equipMax_ = randMax - 2;
						}
						else if (rankRand < 70)
						{
							enemy.equipMax_ = randMax - 1;
						}
						else if (rankRand < 95)
						{
							enemy.equipMax_ = AppData.GetRand(randMax - 1, randMax);
						}
						else
						{
							enemy.equipMax_ = randMax;
						}
						// From randMax 3 upward a second roll overrides the first, with a chance
						// of 25, 50, 70 or 100 percent for randMax 3, 4, 5 or more. It sets
						// randMax-1, or randMax-2 on a further 70 percent roll when randMax is 4
						// or more.
						if (3 <= randMax)
						{
							int randRate = 100;
							if (randMax == 3)
							{
								randRate = 25;
							}
							if (randMax == 4)
							{
								randRate = 50;
							}
							if (randMax == 5)
							{
								randRate = 70;
							}
							if (AppData.GetRandInt(101) <= randRate)
							{
								if (4 <= randMax && AppData.GetRandInt(101) <= 70)
								{
									enemy.equipMax_ = randMax - 2;
								}
								else
								{
									enemy.equipMax_ = randMax - 1;
								}
							}
						}
						else if (randMax < 3)
						{
							if (enemy.equipMax_ < randMax)
							{
								int randRate = 100;
								if (randMax == 1)
								{
									randRate = 25;
								}
								if (randMax == 2)
								{
									randRate = 50;
								}
								if (AppData.GetRandInt(101) <= randRate)
								{
									enemy.equipMax_ = randMax;
								}
							}
						}
						// Final clamp to 1..5. For racial level 0 (randMax 1) every branch ends at
						// 1.
						if (enemy.equipMax_ < 1)
						{
							enemy.equipMax_ = 1;
						}
						if (5 < enemy.equipMax_)
						{
							enemy.equipMax_ = 5;
						}
						// The find record on the enemy list keeps the last island and area where
						// this enemy was met; battles without an area set otherFind_ to 0 instead.
						if (course_.GetArea() != null)
						{
							apdat_.enemyList_[id].lastFindIsland_ = enemy.captureIsland_ = course_.GetArea().GetIsLand().id_;
							apdat_.enemyList_[id].lastFindArea_ = enemy.captureArea_ = course_.GetArea().id_;
						}
						else
						{
							apdat_.enemyList_[id].otherFind_ = 0;
						}
						errLine_ = 14;
						// The lowest-numbered records keep the highest level and racial level ever
						// met.
						if (apdat_.enemyList_[id].lastFindLv_ < enemy.Lv_)
						{
							apdat_.enemyList_[id].lastFindLv_ = enemy.Lv_;
						}
						if (apdat_.enemyList_[id].lastFindRacialLv_ < enemy.racialLv_)
						{
							apdat_.enemyList_[id].lastFindRacialLv_ = enemy.racialLv_;
						}
						// The suffix letter comes from GetEnemyNumbar, which also records this id
						// for later enemies.
						force_[1].AddElement(new Fighter(1, enemy, GetEnemyNumbar(id), this));
					}
				}
				errLine_ = 15;
				Vector enemyForce = force_[1];
				// Centres the enemy row on 32-pixel slots: three enemies get x 160, 192 and 224; a
				// single enemy gets base 32 and x 192.
				int enemyForceBaseX = (3 - enemyForce.Size()) * 32 / 2;
				for (int forceID = 0; forceID < enemyForce.Size(); forceID++)
				{
					Fighter fighter = (Fighter)enemyForce.ElementAt(forceID);
					fighter.x_ = 136 + (forceID * 32) + 12 + 12 + enemyForceBaseX;
					fighter.y_ = ENEMY_BASE_POS;
					fighter.z_ = ENEMY_BASE_Z;
				}
				errLine_ = 16;
				// SetForce is called on every party member, on-field or not, and then on every
				// fighter of both sides, so each one holds references to both vectors.
				for (int fightersID = 0; fightersID < playerAllForce_.Size(); fightersID++)
				{
					Fighter fighter = (Fighter)playerAllForce_.ElementAt(fightersID);
					fighter.SetForce(force_[0], force_[1]);
				}
				errLine_ = 17;
				for (int forceID = 0; forceID < force_.Length; forceID++)
				{
					for (int i = 0; i < force_[forceID].Size(); i++)
					{
						Fighter fighter = (Fighter)force_[forceID].ElementAt(i);
						fighter.SetForce(force_[0], force_[1]);
					}
				}
				telop_ = new Vector();
				friend_ = apdat_.player_.SetEnemyFriend();
				errLine_ = 18;
				// Only event groups roll a first action. A roll of 80 or less in 0..99 gives none;
				// otherwise a second, separate roll of 50 or less gives the player the advantage
				// and puts the enemies in motion 11, and anything else gives the enemy the
				// advantage and puts the players in motion 11.
				if (group_.eventGroup_ == 1)
				{
					sound_ = SoundList[0];
					apdat_.PlayBgm(sound_[0]);
					if (AppData.GetRandInt(100) <= 80)
					{
						firstActionState_ = 0;
					}
					else if (AppData.GetRandInt(100) <= 50)
					{
						firstActionState_ = 1;
						for (int i = 0; i < force_[1].Size(); i++)
						{
							Fighter fighter = (Fighter)force_[1].ElementAt(i);
							if (fighter.IsDead())
							{
								continue;
							}
							fighter.motion_ = 11;
						}
					}
					else
					{
						firstActionState_ = 2;
						for (int i = 0; i < force_[0].Size(); i++)
						{
							Fighter fighter = (Fighter)force_[0].ElementAt(i);
							if (fighter.IsDead())
							{
								continue;
							}
							fighter.motion_ = 11;
						}
					}
				}
				else
				{
					firstActionState_ = 0;
				}
				errLine_ = 19;
				// changeBgm_ nonzero selects SoundList row 0, otherwise row 1; Update later starts
				// element 1 of the row.
				sound_ = SoundList[((group_.changeBgm_ != 0) ? 0 : 1)];
				apdat_.PlayBgm(sound_[0]);
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		public char GetEnemyNumbar(int ID)
		{
			// Counts earlier enemies of the same id: the first gets 'A', the second 'B', and from
			// the 26th on it stays 'Z'. The id is recorded only after counting.
			errFunc_ = 3;
			errLine_ = 0;
			char numbar = 'A';
			for (int count = 0; count < enemyNumbar_.Size(); count++)
			{
				int[] work = (int[])enemyNumbar_.ElementAt(count);
				if (work[0] == ID)
				{
					numbar++;
					if ('Z' < numbar)
					{
						numbar = 'Z';
					}
				}
			}
			enemyNumbar_.AddElement(new int[] { ID });
			return numbar;
		}

		public char GetEnemyNumChar(int type, int ID)
		{
			// Counts group_.data_ rows before index ID whose enemy id equals type, then advances
			// from 'A' once per row. With row types [5, 7, 5], type 5 at ID 2 gives 'B'. It counts
			// rows, not spawned enemies, and caps at 'Z'.
			errFunc_ = 4;
			errLine_ = 0;
			int loop = 0;
			for (int i = 0; i < group_.data_.Length && i < ID; i++)
			{
				if (group_.data_[i][0] != type)
				{
					continue;
				}
				loop++;
			}
			char numbar = 'A';
			for (int i = 0; i < loop; i++)
			{
				numbar++;
				if ('Z' < numbar)
				{
					numbar = 'Z';
				}
			}
			return numbar;
		}

		private bool Script()
		{
			// Processes the head of script_. A finished entry is removed and the loop goes on to
			// the next entry in the same frame; an entry that has to wait breaks out and is
			// retried next frame. True is returned when a talk form was pushed or a fighter still
			// has a script pending.
			errFunc_ = 3;
			errLine_ = 0;
			while (0 < script_.Size())
			{
				// Entries queued while this one runs are inserted directly after it (see
				// AddCommand); the finally block restores -1.
				insertScriptIndex_ = 1;
				try
				{
					errLine_ = 1;
					int[] work = (int[])script_.FirstElement();
					int type = work[0];
					if (type == 0)
					{
						errLine_ = 2;
						// Type 0 runs the battle-in animation until ProBattleIn reports it
						// finished.
						if (ProBattleIn())
						{
							script_.RemoveElementAt(0);
							continue;
						}
					}
					else if (type == 1)
					{
						errLine_ = 3;
						// Type 1 changes state at once, then the loop carries on with the next
						// entry.
						ChangeState(work[1]);
						script_.RemoveElementAt(0);
						continue;
					}
					else if (type == 2)
					{
						errLine_ = 4;
						int param1 = 1;
						// Type 2 is player input. In phase 0 it either sets auto attacks and
						// queues STATE_ENEMY_THINK, or pushes an input BattleCommand(0); in phase
						// 1 it runs ExecuteCommand each frame until no command is active.
						if (work[param1] == 0)
						{
							if (autoBattle_)
							{
								errLine_ = 5;
								SetAutoBattle();
								AddCommandChangeState(STATE_ENEMY_THINK);
								script_.RemoveElementAt(0);
								continue;
							}
							errLine_ = 6;
							PushBattleCommand(new BattleCommand(0));
							work[param1] = 1;
						}
						else if (work[param1] == 1)
						{
							errLine_ = 7;
							if (!ExecuteCommand())
							{
								script_.RemoveElementAt(0);
								continue;
							}
						}
					}
					else if (type == 3)
					{
						int param1 = 1;
						int param2 = 2;
						int param3 = 3;
						errLine_ = 8;
						// Type 3 is an item effect: [1] phase, [2] consumable index, [3] target.
						// Every player fighter is marked itemUseActNone_ while the command runs.
						if (work[param1] == 0)
						{
							errLine_ = 9;
							BattleCommand command = new BattleCommand(3);
							command.item_ = apdat_.consList_[work[param2]];
							command.target_ = work[param3];
							errLine_ = 10;
							PushBattleCommand(command);
							work[param1] = 1;
							errLine_ = 11;
							for (int i = 0; i < force_[0].Size(); i++)
							{
								Fighter fighter = (Fighter)force_[0].ElementAt(i);
								fighter.itemUseActNone_ = true;
							}
						}
						else if (work[param1] == 1)
						{
							errLine_ = 12;
							if (!ExecuteCommand())
							{
								script_.RemoveElementAt(0);
								continue;
							}
						}
					}
					else if (type == 4)
					{
						int param1 = 1;
						errLine_ = 13;
						// Type 4 is a character change; when it ends, the players are marked
						// itemUseActNone_ and friend_ is refreshed, since the line-up may have
						// changed.
						if (work[param1] == 0)
						{
							errLine_ = 14;
							PushBattleCommand(new BattleCommand(4));
							work[param1] = 1;
						}
						else if (work[param1] == 1)
						{
							errLine_ = 15;
							if (!ExecuteCommand())
							{
								errLine_ = 16;
								for (int i = 0; i < force_[0].Size(); i++)
								{
									Fighter fighter = (Fighter)force_[0].ElementAt(i);
									fighter.itemUseActNone_ = true;
								}
								errLine_ = 17;
								friend_ = apdat_.player_.SetEnemyFriend();
								
								script_.RemoveElementAt(0);
								continue;
							}
						}
					}
					else if (type == 5)
					{
						int param1 = 1;
						errLine_ = 18;
						// Type 5 is the win sequence. For the battle held as the player's
						// frmBattle_, a win sub-form is pushed through apdat_ instead of the
						// command stack; otherwise a BattleCommand(5) runs until done.
						if (IsExAutoBattle())
						{
							if (work[param1] == 0)
							{
								work[param1] = 1;
								apdat_.Push(SubForm.CreateBattleWin(new BattleCommand(5)));
							}
							else
							{
								script_.RemoveElementAt(0);
								continue;
							}
						}
						if (work[param1] == 0)
						{
							PushBattleCommand(new BattleCommand(5));
							work[param1] = 1;
						}
						else if (work[param1] == 1)
						{
							errLine_ = 19;
							if (!ExecuteCommand())
							{
								script_.RemoveElementAt(0);
								continue;
							}
						}
					}
					else if (type == 6)
					{
						int param1 = 1;
						int param2 = 2;
						int param3 = 3;
						errLine_ = 20;
						// Type 6 is the surprise display: [1] phase, [2] counter, [3] side. Phase
						// 0 puts emotion 7 on the living fighters of that side, phase 1 waits 11
						// updates, and phase 2 plays motion 12 on one fighter every 5 updates.
						// With three fighters the motions start at counts 0, 5 and 10, and the
						// entry is removed at count 15.
						if (work[param1] == 0)
						{
							errLine_ = 21;
							work[param1] = 1;
							work[param2] = 0;
							for (int i = 0; i < force_[work[param3]].Size(); i++)
							{
								Fighter fighter = (Fighter)force_[work[param3]].ElementAt(i);
								if (fighter.IsDead())
								{
									continue;
								}
								fighter.AddCommandEmotion(7, 10);
							}
						}
						else if (work[param1] == 1)
						{
							work[param2]++;
							if (10 < work[param2])
							{
								work[param1] = 2;
								work[param2] = 0;
							}
						}
						else if (work[param1] == 2)
						{
							errLine_ = 22;
							if (work[param2] / 5 < force_[work[param3]].Size())
							{
								if (work[param2] % 5 == 0)
								{
									Fighter fighter = (Fighter)force_[work[param3]].ElementAt(work[param2] / 5);
									fighter.AddCommandMotionToMotion(12, 0);
								}
							}
							else
							{
								script_.RemoveElementAt(0);
								continue;
							}
							work[param2]++;
						}
					}
					else if (type == 7 || type == 8)
					{
						//	"戦闘開始イベント" "戦闘終了イベント"
						errLine_ = 23;
						// Type 7 (start talk) first runs the event for the time of day (zones 0..3
						// map to events 157, 160, 158, 159) and event 139 when survival 8 is
						// present.
						if (type == 7)
						{
							errLine_ = 24;
							int timeZone = -1;
							if (timeZone_ == 0)
							{
								timeZone = 157;
							}
							if (timeZone_ == 1)
							{
								timeZone = 160;
							}
							if (timeZone_ == 2)
							{
								timeZone = 158;
							}
							if (timeZone_ == 3)
							{
								timeZone = 159;
							}
							if (timeZone != -1)
							{
								apdat_.eventList_[timeZone].ExeEvent();
							}
							if (apdat_.player_.GetSurvival(8) != null)
							{
								apdat_.eventList_[139].ExeEvent();
							}
						}
						int param1 = 1;
						// Talk lines run only when the group sets exeEvent_ to 1, except end talks
						// (type 8), which always run.
						if (group_.exeEvent_ == 1 || type == 8)
						{
							//exeEventがセットされていた場合のみ実行
							//	exeEventがなくても戦闘終了イベントだけは実行するように
							errLine_ = 25;
							int[][] talkEvent = group_.talkEvent_;
							if (type == 8)
							{
								talkEvent = group_.endTalkEvent_;
							}
							errLine_ = 26;
							// work[1] walks the talk table; each row is [talk id, group row or -1
							// for the leader]. One talk form is pushed per call and its Push
							// result is returned, so the next row follows on a later frame.
							if (work[param1] < talkEvent.Length)
							{
								errLine_ = 27;
								int[] data = talkEvent[work[param1]];
								string name = string.Empty;
								Enemy enemy = null;
								if (data[1] == -1)
								{
									//リーダーのデータ
									errLine_ = 28;
									enemy = apdat_.enemyList_[group_.GetGroupLeader()];
									name = enemy.name_;
								}
								else
								{
									errLine_ = 29;
									enemy = apdat_.enemyList_[group_.data_[data[1]][0]];
									name = enemy.name_ + GetEnemyNumChar(group_.data_[data[1]][0], data[1]);
								}
								work[param1]++;
								errLine_ = 30;
								SubForm sub = null;
								// Talk type -99 is opened with the speaker's enemy id and lettered
								// name; other talk types are opened without a speaker.
								if (apdat_.talkList_[data[0]].GetTalkType() == -99)
								{
									sub = SubForm.MakeTalkForm(data[0], 5, enemy.id_, string.Empty, name);
								}
								else
								{
									sub = SubForm.MakeTalkForm(data[0], -99, 0);
								}
								// For the battle held as the player's frmBattle_, the talk goes
								// through apdat_; otherwise it goes through this form's own Push.
								if (IsExAutoBattle())
								{
									return apdat_.Push(sub);
								}
								return Push(sub);
							}
							else
							{
								script_.RemoveElementAt(0);
								continue;
							}
						}
						else
						{
							script_.RemoveElementAt(0);
							continue;
						}
					}
					else if (type == 9)
					{
						int param1 = 1;
						// Type 9 waits until no living fighter has a pending script, then removes
						// the captured fighters from the enemy side and from process_, and takes
						// one of the capture item off the stock.
						for (int f = 0; f < force_.Length; f++)
						{
							for (int i = 0; i < force_[f].Size(); i++)
							{
								Fighter fighter = (Fighter)force_[f].ElementAt(i);
								if (fighter.IsDead())
								{
									continue;
								}
								if (0 < fighter.script_.Size())
								{
									return true;
								}
							}
						}
						for (int i = 0; i < captureBox_.Size(); i++)
						{
							Fighter fighter = (Fighter)captureBox_.ElementAt(i);
							force_[1].RemoveElement(fighter);
							process_.RemoveElement(fighter);
						}
						apdat_.consList_[work[param1]].Add(-1);
						script_.RemoveElementAt(0);
						continue;
					}
					break;
				}
				catch (Exception e)
				{
					throw e;
				}
				finally
				{
					insertScriptIndex_ = -1;
				}
			}
			return false;
		}

		private void AddCommandBattleIn()
		{
			// Type 0 entry with no parameters: the battle-in animation.
			AddCommand(new int[1]);
		}

		public void AddCommandChangeState(int state)
		{
			// Type 1 entry: switch to the given state when it reaches the head of the queue.
			AddCommand(new int[] { 1, state });
		}

		private void AddCommandInputCommand()
		{
			int param1 = 0;
			// Each helper builds [type, params...] with progress counters starting at 0, which is
			// the first phase in Script().
			AddCommand(new int[] { 2, param1 });
		}

		public void AddCommandItemEffect(int itemID, int target)
		{
			int param1 = 0;
			AddCommand(new int[] { 3, param1, itemID, target });
		}

		public void AddCommandChangeChar()
		{
			int param1 = 0;
			AddCommand(new int[] { 4, param1 });
		}

		public void AddCommandWin()
		{
			int param1 = 0;
			AddCommand(new int[] { 5, param1 });
		}

		private void AddCommandFirstSurprise(int type)
		{
			int param1 = 0;
			int param2 = 1;
			// Type 6 layout: [6, phase, counter, side]; the counter starts at 1 and phase 0 sets
			// it to 0.
			AddCommand(new int[] { 6, param1, param2, type });
		}

		private void AddCommandFirstTalk()
		{
			int param1 = 0;
			AddCommand(new int[] { 7, param1 });
		}

		private void AddCommandEndTalk()
		{
			int param1 = 0;
			AddCommand(new int[] { 8, param1 });
		}

		/// <summary>
		/// Type 9 layout: [9, consumable index used for the capture].
		/// </summary>
		private void AddCommandCheckEndScript(int itemID)
		{
			AddCommand(new int[] { 9, itemID });
		}

		private void AddCommand(int[] script)
		{
			// Outside Script() entries go to the end of the queue. Inside, they are inserted after
			// the running entry, and the index moves on so that adding A then B while the head
			// runs puts A at 1 and B at 2.
			if (insertScriptIndex_ == -1)
			{
				script_.AddElement(script);
				return;
			}
			script_.InsertElementAt(script, insertScriptIndex_);
			insertScriptIndex_++;
		}

		public override bool Update()
		{
			// Once sound loading is enabled and the sound_[0] resource reports prefetched, the
			// second BGM is started one time.
			base.Update();
			//戦闘曲を待つ
			if(cfg.MyConfig.SOUND_LOAD_OK &&
					!battleIntroBgm_ &&
			   apdat_.resSound_.sound[sound_[0]].GetState() == ResourceManager.mediaState.STATE_PREFETCHED
					) {
				apdat_.PlayBgm(sound_[BGM_MAIN]);
				battleIntroBgm_ = true;
			}
			// At high speed with fewer than 30 fps two updates run per frame, and a debug key
			// forces 20. The loop stops early when _updata returns false, which only the fade-out
			// and battle-end paths do.
			int updateCount = 1;
			if (IsHighSpeed() && formMan_.GetFps() < SPACE_H_MAX)
			{
				updateCount = 2;
			}
			if (Config.DEBUG && canvas_.CheckKeyState(16))
			{
				updateCount = 20;
			}
			for (int i = 0; i < updateCount; i++)
			{
				if (!_updata())
				{

					break;
				}
			}
			return true;
		}

		public bool _updata()
		{
			// One battle tick: animation and effect upkeep first, then the script queue, then the
			// state machine; the state machine runs only when the script queue is empty.
			errFunc_ = 4;
			errLine_ = 0;
			// The modulo wraps the counter to 0 at int.MaxValue instead of overflowing; the same
			// pattern is used for the other frame counters.
			loopFrame_ = (loopFrame_ + 1) % int.MaxValue;
			resBattle_.seb[RESBATTLE_SELECT_POINT].Frame();
			errLine_ = 1;
			UpdataEffect();
			errLine_ = 2;
			UpdataTelop();
			errLine_ = 3;
			UpdataStageFade();
			errLine_ = 4;
			UpdataSkill();
			errLine_ = 5;
			//戦闘でつかう
			apdat_.resEffect_.seb[11].Frame();
			apdat_.resEffect_.seb[12].Frame();
			apdat_.resEffect_.seb[13].Frame();
			apdat_.resEffect_.seb[14].Frame();
			Fighter.stateErrWaveFrame_ = (Fighter.stateErrWaveFrame_ + 1) % int.MaxValue;
			resBattle_.seb[RESBATTLE_AURA].Frame();
			apdat_.resCom_.seb[5].Frame();
			apdat_.resCom_.seb[6].Frame();
			resBattle_.seb[RESBATTLE_SELECT_PLAYER].Frame();
			bool cancel = canvas_.CheckKeyState(1048576);
			errLine_ = 6;
			// Fighters are updated from the back so removing index i keeps the lower indexes
			// valid; an enemy whose escapeFlag_ is 0 is removed from its side and from process_.
			for (int f = 0; f < force_.Length; f++)
			{
				Vector work = force_[f];
				for (int i = work.Size() - 1; 0 <= i; i--)
				{
					Fighter fighter = (Fighter)work.ElementAt(i);
					fighter.Updata(i, cancel);
					//メインループで必要な個別な処理
					if (f == 1 && fighter.escapeFlag_ == 0)
					{
						work.RemoveElementAt(i);
						process_.RemoveElement(fighter);
					}
				}
			}
			errLine_ = 7;
			if (Config.DEBUG)
			{
				// Debug keys move save_.ints[3] forward or back by 300, wrapping within 0..86399.
				int timeMax = 60 * 60 * 24;
				if (canvas_.CheckKeyRepeat(128))
				{
					apdat_.save_.ints[3] = (apdat_.save_.ints[3] + (60 * 5) + timeMax) % timeMax;
				}
				if (canvas_.CheckKeyRepeat(512))
				{
					apdat_.save_.ints[3] = (apdat_.save_.ints[3] - (60 * 5) + timeMax) % timeMax;
				}

				//敵キャラを任意の数で殺す
				if (state_ == STATE_MAIN_INPUT)
				{
					int enemyID = -1;
					if (canvas_.CheckKeyPulse(2))
					{
						enemyID = 0;
					}
					if (canvas_.CheckKeyPulse(4))
					{
						enemyID = 1;
					}
					if (canvas_.CheckKeyPulse(8))
					{
						enemyID = 2;
					}
					if (enemyID != -1 && enemyID < force_[1].Size())
					{
						Fighter fighter = (Fighter)force_[1].ElementAt(enemyID);
						fighter.AddCommandDamage(fighter.GetMaxParam(0), 3);
						fighter.SetNowParam(1, fighter.GetNowParam(1) - 5);
						return true;
					}
					int playerDeadNum = 0;
					for (int playerID = 0; playerID < force_[0].Size(); playerID++)
					{
						Fighter fighter = (Fighter)force_[0].ElementAt(playerID);
						playerDeadNum += fighter.IsDead() ? 1 : 0;
					}
					if (playerDeadNum == force_[0].Size())
					{
						ChangeState(STATE_LOSE);
						return true;
					}
				}
			}
			// Holding cancel during actions speeds the battle up through IsHighSpeed; any other
			// state clears the flag.
			if (state_ == STATE_ACTION)
			{
				//ボタンが押されたら処理落ち
				frameSkip_ = cancel;
			}
			else
			{
				frameSkip_ = false;
			}
			errLine_ = 8;
			
			// While script entries remain, the state machine is skipped, so each state branch
			// below queues its entries once and then waits. Each such batch ends with a state
			// change, so the same branch does not run again.
			if (Script()) {
				return true;
			}
			if (0 < script_.Size()) {
				return true;
			}


			try
			{
				if (state_ == STATE_BATTLE_IN)
				{
					//導入アニメーション再生
					errLine_ = 9;
					// Queue order: wipe and slide-in, switch to STATE_FIRST_CHECK, opening talk.
					// The talk runs after the state switch but before that state's branch can run.
					AddCommandBattleIn();
					AddCommandChangeState(STATE_FIRST_CHECK);
					AddCommandFirstTalk();
				}
				else if (state_ == STATE_FIRST_CHECK)
				{
					//先制攻撃チェック
					errLine_ = 10;
					// Player advantage plays the surprise on side 1 (enemies) and goes to input;
					// enemy advantage plays it on side 0 and skips input by going straight to
					// STATE_ENEMY_THINK.
					if (firstActionState_ == 1)
					{
						AddCommandFirstSurprise(1);
						AddCommandChangeState(STATE_MAIN_INPUT);
					}
					else if (firstActionState_ == 2)
					{
						AddCommandFirstSurprise(0);
						AddCommandChangeState(STATE_ENEMY_THINK);
					}
					else
					{
						AddCommandChangeState(STATE_MAIN_INPUT);
					}
				}
				else if (state_ == STATE_MAIN_INPUT)
				{
					//プレイヤ入力
					errLine_ = 11;
					// The battle held as the player's frmBattle_ never opens input: it may queue
					// an automatic capture and then goes to STATE_ENEMY_THINK.
					if (IsExAutoBattle())
					{
						//難易度の高い捕獲剤使用判定
						object[] autoCaptureData = CheckAutoCapture();
						if (autoCaptureData != null)
						{
							Fighter ownFighter = (Fighter)autoCaptureData[0];
							Vector consCapture = (Vector)autoCaptureData[1];
							//対象はプレイヤのランダム
							int target = -1;
							// Draws random player indexes until a living one comes up, so at least
							// one player fighter must be alive here.
							while (target == -1)
							{
								int targetTmp = AppData.GetRandInt(force_[0].Size());
								Fighter targetF = (Fighter)force_[0].ElementAt(targetTmp);
								if (!targetF.IsDead())
								{
									target = targetTmp;
								}
							}
							//条件に合致する一番能力の高い捕獲剤を使用
							Consumables item= null;
							for (int i = 0; i < consCapture.Size(); i++)
							{
								Consumables cons = (Consumables)consCapture.ElementAt(i);
								if(ownFighter.model_.attribute_ == cons.captureType_) {
									if(item == null || item.GetEffectNum() < cons.GetEffectNum()) {
										item = cons;
									}
								}
							}
							if (item != null)
							{
								ownFighter.AddCommandCapture(item.id_, 0, target);
							}
							else
							{
								item = null;
								//条件に合致しないものがあれば、条件の合わないものを使う。
								for (int i = 0; i < consCapture.Size(); i++)
								{
									Consumables cons = (Consumables)consCapture.ElementAt(i);
									if(item == null || item.GetEffectNum() < cons.GetEffectNum()) {
										item = cons;
									}
								}
								ownFighter.AddCommandCapture(item.id_, 0, target);
							}

							//捕獲判定の時行動選択できないようにする
							for (int i = 0; i < force_[0].Size(); i++)
							{
								Fighter fighter = (Fighter)force_[0].ElementAt(i);
								fighter.itemUseActNone_ = true;
							}
							//ゲーム終了処理を追加する
							AddCommandCheckEndScript(item.id_);
						}
						AddCommandChangeState(STATE_ENEMY_THINK);
					}
					else
					{
						AddCommandInputCommand();
					}
				}
				else if (state_ == STATE_ENEMY_THINK)
				{
					//敵の思考
					errLine_ = 12;
					// With no enemies left on the side, the turn is skipped and the battle is won.
					if (0 < force_[1].Size())
					{
						ChangeState(STATE_ACT_DECIDE);
					}
					else
					{
						ChangeState(STATE_WIN);
					}
				}
				else if (state_ == STATE_ACT_DECIDE)
				{
					//行動決定
					errLine_ = 13;
					// Builds the acting list from living fighters only. A first-action advantage
					// limits this one turn to the favoured side and then clears the advantage.
					process_ = new Vector();
					if (firstActionState_ == 1)
					{
						errLine_ = 14;
						firstActionState_ = 0;
						for (int i = 0; i < force_[0].Size(); i++)
						{
							Fighter fighter = (Fighter)force_[0].ElementAt(i);
							if (fighter.IsDead())
							{
								//戦闘不能は行動させない
								continue;
							}
							process_.AddElement(fighter);
						}
					}
					else if (firstActionState_ == 2)
					{
						errLine_ = 15;
						firstActionState_ = 0;
						for (int i = 0; i < force_[1].Size(); i++)
						{
							Fighter fighter = (Fighter)force_[1].ElementAt(i);
							if (fighter.IsDead())
							{
								//戦闘不能は行動させない
								continue;
							}
							process_.AddElement(fighter);
						}
					}
					else
					{
						errLine_ = 16;
						for (int f = 0; f < force_.Length; f++)
						{
							for (int i = 0; i < force_[f].Size(); i++)
							{
								Fighter fighter = (Fighter)force_[f].ElementAt(i);
								if (fighter.IsDead())
								{
								//戦闘不能は行動させない
								continue;
								}
								process_.AddElement(fighter);
							}
						}
					}
					//行動順に並び替える
					
					errLine_ = 17;
					// Selection-style sort, descending by param 4: for each slot i the scan from
					// the end swaps in any faster fighter. Speeds [5, 9, 7] become [7, 9, 5], then
					// [9, 7, 5].
					Vector vct = process_;
					for(int i=0;i< vct.Size() - 1;i++) {
						for(int j= vct.Size() - 1;j>i;j--) {
							Fighter front = (Fighter)vct.ElementAt(i);
							Fighter back = (Fighter)vct.ElementAt(j);
							if(front.GetNowParam(4) < back.GetNowParam(4)) {
								vct.SetElementAt(back, i);
								vct.SetElementAt(front, j);
							}
						}
					}
					errLine_ = 18;
					for (int i = 0; i < vct.Size(); i++)
					{
						Fighter fighter = (Fighter)vct.ElementAt(i);
						fighter.actionStep_ = 0;
						// ActCheck is evaluated once per turn before anyone acts, and the poison
						// check is reset so each fighter takes poison at most once per turn.
						fighter.actNoneDecide_ = !fighter.ActCheck();
						//毒ダメージチェックを行うかどうか
						fighter.poisonDamageCheck_ = false;
					}
					ChangeState(STATE_ACTION);
				}
				else if (state_ == STATE_ACTION)
				{
					//行動
					errLine_ = 19;
					// During auto battle the left soft key shows label 25, and pressing it turns
					// auto battle off.
					if (autoBattle_)
					{
						SetSoftLabel(AppData.softLabels_[25], AppData.softLabels_[0], null, null);
					}
					else
					{
						SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[0], null, null);
					}
					if (apdat_.IsPushSoftLabel(25))
					{
						autoBattle_ = false;
					}
					//効果表示
					if (0 < effect_.Size())
					{
						return true;
					}
					errLine_ = 20;
					// A side with no fighters left, for example after captures or escapes, ends
					// the turn at once.
					for (int f = 0; f < force_.Length; f++)
					{
						if (force_[f].Size() <= 0)
						{	
						//パーティみんないなったら終了
						ChangeState(STATE_TURN_END);
						return true;
						}
					}
					errLine_ = 21;
					// Actions also wait while any fighter still has a script pending, such as a
					// motion or damage display.
					for (int f = 0; f < force_.Length; f++)
					{
						for (int i = 0; i < force_[f].Size(); i++)
						{
							Fighter fighter = (Fighter)force_[f].ElementAt(i);
							if (0 < fighter.script_.Size())
							{
								return true;
							}
						}
					}
					errLine_ = 22;
					if (processStep_ < process_.Size())
					{
						errLine_ = 23;
						Fighter fighter = (Fighter)process_.ElementAt(processStep_);
						// Action() returns true when the current fighter has finished its turn;
						// only then do telops, poison and the defeat check run, and processStep_
						// moves on.
						if (fighter.Action())
						{
							errLine_ = 24;
							DeleteTelop();
							errLine_ = 25;
							if (!fighter.IsDead())
							{
								//毒ダメ
								if (fighter.poisonDamageCheck_ == false)
								{
									if (fighter.BodyStateCheck(0))
									{
										fighter.poisonDamageCheck_ = true;
										// Poison takes 5 percent of max HP, with the division done
										// first, times 90..110 percent, and at least a random
										// 1..5. Max HP 340 gives 15, then 13 at a roll of 90; max
										// HP 80 gives 0, so 1..5 applies. processStep_ is not
										// advanced, and the flag stops a second hit when this
										// fighter is revisited.
										int damage = fighter.GetMaxParam(0) / 100 * 5;
										damage = damage * AppData.GetRand(90, 110) / 100;
										if (damage < 5)
										{
											damage = AppData.GetRand(1, 5);
										}
										fighter.AddCommandDamage(damage, 2);
										return true;
									}
								}
							}
							errLine_ = 26;
							friend_ = apdat_.player_.SetEnemyFriend();
							errLine_ = 27;
							// As soon as either side has no living fighter the turn ends, skipping
							// the fighters still in process_.
							for (int forceID = 0; forceID < force_.Length; forceID++)
							{
								int liveNum = 0;
								for (int i = 0; i < force_[forceID].Size(); i++)
								{
									Fighter f = (Fighter)force_[forceID].ElementAt(i);
									liveNum += f.IsDead() ? 0 : 1;
								}
								if (liveNum == 0)
								{
									ChangeState(STATE_TURN_END);
									return true;
								}
							}
							processStep_++;
						}
					}
					else
					{
						ChangeState(STATE_TURN_END);
					}
				}
				else if (state_ == STATE_TURN_END)
				{
					// Turn end resets per-turn fighter fields on both sides and clears their
					// scripts. Side 0 is checked first, so when both sides are wiped out the
					// battle is lost.
					errLine_ = 28;
					DeleteTelop();
					errLine_ = 29;
					friend_ = apdat_.player_.SetEnemyFriend();
					errLine_ = 30;
					for (int forceID = 0; forceID < force_.Length; forceID++)
					{
						errLine_ = 31;
						int liveNum = 0;
						for (int i = 0; i < force_[forceID].Size(); i++)
						{
							errLine_ = 32;
							Fighter fighter = (Fighter)force_[forceID].ElementAt(i);
							liveNum += fighter.IsDead() ? 0 : 1;
							fighter.defence_ = 1;
							fighter.SubAuraTime();
							fighter.itemUseActNone_ = false;
							fighter.script_.RemoveAllElements();
						}
						if (liveNum == 0)
						{
							if (forceID == 0)
							{
								ChangeState(STATE_LOSE);
								return true;
							}
							else if (forceID == 1)
							{
								ChangeState(STATE_WIN);
								return true;
							}
						}
					}
					ChangeState(STATE_STATE_ERR_RETURN);
				}
				else if (state_ == STATE_STATE_ERR_RETURN)
				{
					errLine_ = 33;
					// Status timers are counted down; once ProStateErrReturn finishes, the next
					// turn's input starts.
					if (ProStateErrReturn())
					{
						//再戦闘に
						ChangeState(STATE_MAIN_INPUT);
					}
				}
				else if (state_ == STATE_WIN)
				{
					errLine_ = 34;
					// 	"戦闘終了イベント" "勝利時イベント"
					AddCommandEndTalk();
					AddCommandWin();
					AddCommandChangeState(STATE_FADE_OUT);
				}
				else if (state_ == STATE_LOSE)
				{
					errLine_ = 35;
					// Step 0 stops the BGM and shows the wipe-out telop; after more than 10
					// updates and a dismissed telop the fade-out starts.
					if (processStep_ == 0)
					{
						apdat_.PlayBgm(-1);
						apdat_.PlaySe(14);
						AddTelop(string.Empty);
						AddTelop("全滅しました…");
					}
					processStep_++;
					if (10 < processStep_ && CheckTelop())
					{
						endState_ = END_STATE_LOSE;
						ChangeState(STATE_FADE_OUT);
					}
				}
				else if (state_ == STATE_ESCAPE)
				{
					errLine_ = 36;
					int processStep0 = 0;
					int processStep1 = 1;
					// Step 0 staggers the living players by 5 frames each before motion 3 and
					// shows the escape telop; step 1 waits until all their scripts are empty.
					if (processStep_ == processStep0)
					{
						processStep_ = processStep1;
						errLine_ = 37;
						for (int i = 0; i < force_[0].Size(); i++)
						{
							Fighter fighter = (Fighter)force_[0].ElementAt(i);
							if (fighter.IsDead())
							{
								continue;
							}
							fighter.AddCommandWait(i * 5);
							fighter.AddCommandPlayMotion(3);
						}
						AddTelop(string.Empty);
						AddTelop("逃げだしました");
						apdat_.PlaySe(18);
					}
					else if (processStep_ == processStep1)
					{
						errLine_ = 38;
						endState_ = END_STATE_ESCAPE;
						bool animeEnd = true;
						for (int i = 0; i < force_[0].Size(); i++)
						{
							Fighter fighter = (Fighter)force_[0].ElementAt(i);
							if (fighter.IsDead())
							{
								continue;
							}
							if (fighter.script_.Size() == 0)
							{
								continue;
							}
							animeEnd = false;
							errLine_ = 39;
							int action = fighter.GetSprite()[0][1];
							// While a fighter's current sprite action is -99 it drifts 10 pixels
							// left and 5 down per update.
							if (action == -99)
							{
								fighter.x_ -= 10;
								fighter.y_ += 5;
							}
						}
						if (animeEnd)
						{
							ChangeState(STATE_FADE_OUT);
						}
					}
				}
				else if (state_ == STATE_FADE_OUT)
				{
					errLine_ = 40;
					// The fade starts from frame 0 on the first visit; after 6 updates the state
					// becomes STATE_BATTLE_END and the loss or escape event runs.
					if (processStep_ == 0)
					{
						fadeType_ = FADE_OUT;
						fadeFrame_ = 0;
						processStep_++;
					}
					if (fadeType_ != -1)
					{
						fadeFrame_++;
						if (FADE_MAX_FRAME < fadeFrame_)
						{
							ChangeState(STATE_BATTLE_END);
							if (endState_ == END_STATE_LOSE)
							{
								errLine_ = 41;
								// A loss in an area runs event 2 when the player has no reserve
								// casket and event 3 otherwise; a loss without an area runs event
								// 182.
								if (course_.GetArea() != null) {
									if (apdat_.player_.reserveCasket_.Size() <= 0) {
										apdat_.eventList_[2].ExeEvent();
									} else {
										apdat_.eventList_[3].ExeEvent();
									}
								} else {
									apdat_.eventList_[182].ExeEvent();
								}
							}
							else if (endState_ == END_STATE_ESCAPE)
							{
								apdat_.eventList_[4].ExeEvent();
							}
							// Returning false stops Update's loop for this frame; the battle held
							// as the player's frmBattle_ keeps going.
							if (!IsExAutoBattle())
							{

								return false;
							}
						}
						return true;
					}
				}
				else if (state_ == STATE_BATTLE_END)
				{
					//戦闘画面終了時の後処理
					errLine_ = 42;
					// Battle end writes HP, MP and aura back to the models and frees the offscreen
					// before leaving the battle.
					ReflectionParam();
					if (imgGameScreen_ != null)
					{
						imgGameScreen_.Dispose();
						imgGameScreen_ = null;
					}
					if (course_.GetArea() != null)
					{
						errLine_ = 43;
						// In an area, a lost or fled battle resets the search cursor to the
						// player's home cell, and a loss also counts a destroyed team and drops a
						// reserve casket.
						bool cursorReset = false;
						if (apdat_.player_.searchCourse_ != null)
						{
							apdat_.player_.searchCourse_.ClearEffect();
							if (endState_ != END_STATE_WIN)
							{
								cursorReset = true;
							}
						}
						errLine_ = 44;
						if (endState_ == END_STATE_LOSE)
						{
							apdat_.player_.destroyTeam_++;
							apdat_.player_.RemoveReserveCasket();
						}
						errLine_ = 45;
						//主人公に戻らず戦闘画面だけ置き換え
						if (!IsExAutoBattle())
						{
							apdat_.frmGame_.SetFadeType(0);
							formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
						}
						if (cursorReset)
						{
							errLine_ = 46;
							apdat_.player_.searchCourse_.Suspend(true);
							int[] cellCenter = Map.GetCellCenter((int)apdat_.player_.human_.homeX_, (int)apdat_.player_.human_.homeY_);
							apdat_.player_.SetCursor(0, cellCenter[0], cellCenter[1]);
						}
						if (IsExAutoBattle())
						{
							return false;
						}
					}
					else
					{
						errLine_ = 47;
						bool humanMove = false;
						// Without an area, any result other than a win sends the player and every
						// force member on the map home and pushes the return-home sub-form.
						if (endState_ != END_STATE_WIN)
						{
							humanMove = true;
						}
						if (endState_ == END_STATE_LOSE)
						{
							apdat_.player_.destroyTeam_++;
						}
						errLine_ = 48;
						if (!IsExAutoBattle())
						{
							//主人公に戻らず戦闘画面だけ置き換え
							apdat_.frmGame_.SetFadeType(0);
							formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
						}
						errLine_ = 49;
						if (humanMove)
						{
							errLine_ = 50;
							apdat_.player_.human_.ClearScript();
							apdat_.player_.human_.GoHome(true);
							apdat_.player_.human_.mapMoveMode_ = 0;
							errLine_ = 51;
							for (int i = 0; i < apdat_.humans_[2].Size(); i++)
							{
								Human human = (Human)apdat_.humans_[2].ElementAt(i);
								if (!human.enemyModel_.IsForce())
								{
										continue;
								}
								human.ClearScript();
								human.AddCommandWait(10 + i * 10);
								human.AddCommandHide(1);
								human.GoHome(true);
							}
							errLine_ = 52;
							apdat_.player_.state_ = 0;
							apdat_.player_.ClearSailingBottomInfo();
							errLine_ = 53;
							if(apdat_.frmGame_.resSailingBack_ != null) {
								apdat_.frmGame_.resSailingBack_.Dispose();
								apdat_.frmGame_.resSailingBack_ = null;
							}
							apdat_.Push(SubForm.CreateReturnHome(false));
						}
						if (IsExAutoBattle())
						{
							return false;
						}
					}
				}
			}
			catch (Exception e)
			{
				// Any failure in the state machine is replaced by an Exception whose message is
				// the ToString dump, including errFunc_ and errLine_.
				if (Config.DEBUG)
				{
					Log.Info(e);
				}
				throw new Exception(ToString());
			}
			return true;
		}

		private object[] CheckAutoCapture()
		{
			// Returns [the single living enemy fighter, capture items in stock] when the battle is
			// the player's frmBattle_, auto capture is not set to 1, at least one type-6
			// consumable is held, exactly one enemy is alive, and its HP ratio is 30 or less.
			// Otherwise, and on any exception, it returns null.
			try
			{
				if (!IsExAutoBattle())
				{
					return null;
				}
				if (apdat_.player_.autoCapture_ == 1)
				{
					//オフならば
					return null;
				}
				Vector checkCons = new Vector();
				//捕獲可能なアイテムをリストアップ
				for (int i = 0; i < apdat_.consList_.Length; i++)
				{
					Consumables cons = apdat_.consList_[i];
					if (cons.type_ != 6 || cons.GetNum() <= 0)
					{
						//捕獲剤じゃなかったり,所持数が0なら
						continue;
					}
					checkCons.AddElement(cons);
				}
				if (checkCons.Size() <= 0)
				{
					//捕獲剤を一つも持っていない
					return null;
				}
				Vector checkEnemy = new Vector();
				for (int i = 0; i < force_[1].Size(); i++)
				{
					Fighter fighter = (Fighter)force_[1].ElementAt(i);
					if (fighter.IsDead())
					{
						continue;
					}
					checkEnemy.AddElement(fighter);
				}
				if (checkEnemy.Size() != 1)
				{
					//1体以外
					return null;
				}
				Fighter enemyF = (Fighter)checkEnemy.ElementAt(0);
				if (enemyF.GetParamRatio(0) <= 30)
				{
					//HPが一定値以下になったら
					return new object[] { enemyF, checkCons };
				}
			}
			catch (Exception e)
			{
				if (Config.DEBUG)
				{
					Log.Info(e);
					Log.Info("自動捕獲でエラーなのでキャンセル", null);
				}
				return null;
			}
			return null;
		}

		public void ReflectionParam()
		{
			errFunc_ = 5;
			errLine_ = 0;
			// Copies each player fighter's battle HP, MP and aura back onto its model; negative HP
			// is stored as 0.
			for (int i = 0; i < force_[0].Size(); i++)
			{
				errLine_ = 1;
				Fighter fighter = (Fighter)force_[0].ElementAt(i);
				Enemy enemy = fighter.model_;
				errLine_ = 2;
				enemy.battleHP_ = fighter.GetNowParam(0);
				enemy.battleMP_ = fighter.GetNowParam(1);
				enemy.battleAura_ = fighter.auraValue_;
				if (enemy.battleHP_ <= 0)
				{
					enemy.battleHP_ = 0;
				}
			}
		}

		public override void Draw(Graphics g)
		{
			// Screen composition: offscreen stage, bottom panel, battle-in wipe and full-screen
			// fade, in that order.
			errFunc_ = 6;
			errLine_ = 0;
			base.Draw(g);
			if (imgGameScreen_ != null)
			{
				g.DrawImage(imgGameScreen_.Image, 0, 0);
			}
			if (pad_.GetMode() == 2)
			{
				g.SetOrigin((view_.GetGameWidth() - 240) / 2, 0);
			}
			else
			{
				g.SetOrigin(0, view_.GetGameHeight() - 240);
			}
			DrawBottomInfo(g);
			if (state_ == STATE_LOSE || state_ == STATE_STATE_ERR_RETURN)
			{
				// Touch mode 4 is registered while a loss or status recovery is waiting for a tap.
				GameView.AddTouch(4);
			}
			if (state_ == STATE_BATTLE_IN)
			{
				DrawBattleIn(g, -GetSkySpace());
			}
			if (fadeType_ != -1)
			{
				int alpha = 0;
				if (fadeType_ == FADE_OUT)
				{
					// The fade alpha is eased over 5 frames, from 0 to 255 when fading out and
					// from 255 to 0 when fading in.
					alpha = Graph.Easing(0, 255, 5, fadeFrame_, 0);
				}
				else
				{
					alpha = Graph.Easing(255, 0, 5, fadeFrame_, 0);
				}
				if (alpha != 0)
				{
					g.SetRenderMode(1, alpha, 255 - alpha);
					g.SetColor(0, 0, 0);
					g.FillRect(0, -GetSkySpace(), view_.GetGameWidth(), view_.GetGameHeight());
					g.SetRenderMode();
				}
			}
		}

		private bool IsSide()
		{
			// Pad mode 2 is treated as the side layout, where the play area is centred
			// horizontally.
			return pad_.GetMode() == 2;
		}

		private int GetSkySpace()
		{
			// Extra sky height above the 240-pixel stage: game height minus 240 in mode 0, minus a
			// further 41 in mode 1, 0 in mode 2, always clamped to 0..30. A height of 320 in mode
			// 0 gives 30; a height of 290 in mode 1 gives 9.
			int mode = pad_.GetMode();
			int space = 0;
			if (mode == 0)
			{
				space = view_.GetGameHeight() - 240;
			}
			else if (mode == 1)
			{
				space = view_.GetGameHeight() - 240 - 41;
			}
			if (SPACE_H_MAX < space)
			{
				space = SPACE_H_MAX;
			}
			if (space < 0)
			{
				space = 0;
			}
			return space;
		}

		private void DrawStage(Graphics g, int ofx, int ofy)
		{
			// Errors while drawing the stage are logged in debug builds and swallowed, so one bad
			// frame does not stop the battle.
			try
			{
				int originX = g.GetOriginX();
				int originY = g.GetOriginY();
				int overHeight = 240 - view_.GetGameHeight();
				if (overHeight < 0)
				{
					overHeight = 0;
				}
				try
				{
					errFunc_ = 7;
					errLine_ = 0;
					ClearZSortObjects();
					errLine_ = 1;
					int[] backColor = apdat_.frmGame_.GetBackColor();
					int skyR = backColor[0];
					int skyG = backColor[1];
					int skyB = backColor[2];
					int skySpace = GetSkySpace();
					// Sky gradient drawn every 2 rows with 4-row bars: red and blue darken by up
					// to 44 and green by up to 80 from the map's back colour, each floored at 0.
					for (int i = 0; i < 44 + skySpace; i += 2)
					{
						int r = Graph.Easing(skyR, skyR - 44, 44 + skySpace, i, 30);
						int gr = Graph.Easing(skyG, skyG - 80, 44 + skySpace, i, 30);
						int b = Graph.Easing(skyB, skyB - 44, 44 + skySpace, i, 30);
						r = (r < 0) ? 0 : r;
						gr = (gr < 0) ? 0 : gr;
						b = (b < 0) ? 0 : b;
						g.SetColor(r, gr, b);
						g.FillRect(ofx, ofy + i - skySpace, 240, 4);
					}
					// The clip covers the stage band, including the extra sky, while the
					// background layers are drawn.
					g.SetImageClip(ofx, ofy - GetSkySpace(), 240, 112 + GetSkySpace());
					errLine_ = 2;
					DrawRepeat(g, resFar_, 0, ofx + farPos_, ofy + 43);
					DrawRepeat(g, resGround_, 0, ofx + groundPos_, ofy + 43);
					errLine_ = 3;
					resLeft_.DrawSeb(g, ofx + groundPos_, ofy + 81, 0);
					errLine_ = 4;
					if (apdat_.save_.ints[6] == 1)
					{
						apdat_.frmGame_.DrawSky(g, 100);
					}
					errLine_ = 5;
					DrawStageFade(g, ofx, ofy - skySpace, 240, 113 + skySpace);
					// Sides are registered from the enemies down to the players; draw order is
					// still decided by ZSort. Players take nearPos_ and are lowered by 12 pixels
					// per size step; enemies take groundPos_.
					for (int forceID = force_.Length - 1; 0 <= forceID; forceID--)
					{
						errLine_ = 6;
						Vector wForce = force_[forceID];
						for (int i = 0; i < wForce.Size(); i++)
						{
							errLine_ = 7;
							Fighter fighter = (Fighter)wForce.ElementAt(i);
							if (fighter.IsDead())
							{
								continue;
							}
							int px = 0;
							int py = 0;
							if (forceID == 0)
							{
								px = nearPos_;
								py += fighter.model_.size_ * 12;
							}
							if (forceID == 1)
							{
								px = groundPos_;
							}
							errLine_ = 8;
							AddZObj((forceID == 0) ? 0 : 1, i, fighter.z_, px, py);
							if (fighter.throwItemIndex_ != -1)
							{
								errLine_ = 9;
								AddZObj(4, fighter.throwItemIndex_, fighter.throwItemZ_,
									fighter.throwItemX_, fighter.throwItemY_,
									fighter.throwItemEatRatio_);
							}
						}
					}
					errLine_ = 10;
					for (int i = skillEffect_.Size() - 1; 0 <= i; i--)
					{
						SkillEffect work = (SkillEffect)skillEffect_.ElementAt(i);
						AddZObj(2, i, work.z_, 0, 0);
					}
					errLine_ = 11;
					if (0 < command_.Size())
					{
						BattleCommand command = (BattleCommand)command_.FirstElement();
						for (int i = command.commandEffect_.Size() - 1; 0 <= i; i--)
						{
							SkillEffect work = (SkillEffect)command.commandEffect_.ElementAt(i);
							AddZObj(3, i, work.z_, 0, 0);
						}
					}
					errLine_ = 12;
					// Screen effects join the same depth list, so they interleave with fighters by
					// depth.
					RegistZsortEffect(0, 0);
					errLine_ = 13;
					ZSort();
					g.ClearImageClip();
					errLine_ = 14;
					DrawZSort(g);
					errLine_ = 15;
					g.ClearImageClip();
					// The near layer is drawn after the sorted objects and covers them.
					DrawRepeat(g, resNear_, 0, ofx + nearPos_, ofy + 111 + 1);
					// Each stage draw with flash_ above 0 lays a half-transparent white over the
					// stage and counts flash_ down by one.
					if (0 < flash_)
					{
						flash_--;
						g.SetColor(255, 255, 255);
						g.SetRenderMode(1, 128, 127);
						g.FillRect(ofx, ofy - GetSkySpace(), view_.GetGameWidth(), 112 + GetSkySpace());
						g.SetRenderMode();
					}
					if (0 < command_.Size())
					{
						errLine_ = 16;
						BattleCommand command = (BattleCommand)command_.FirstElement();
						for (int i = command.focusPoint_.Size() - 1; 0 <= i; i--)
						{
							errLine_ = 17;
							int[] point = (int[])command.focusPoint_.ElementAt(i);
							errLine_ = 18;
							Fighter fighter = (Fighter)force_[point[0]].ElementAt(point[1]);
							// Player target markers are lowered by a share of the marker sprite's
							// height that depends on model size: 25 percent for size 0, 60 percent
							// for size 1, the full height for size 2.
							if (point[0] == 0)
							{
								errLine_ = 19;
								Seb seb = resBattle_.seb[RESBATTLE_SELECT_PLAYER];
								int offsetY = 0;
								int height = seb.GetSprites(0)[0][7];
								if (fighter.model_.size_ == 0)
								{
									offsetY = height * 25 / 100;
								}
								if (fighter.model_.size_ == 1)
								{
									offsetY = height * 60 / 100;
								}
								if (fighter.model_.size_ == 2)
								{
									offsetY = height;
								}
								resBattle_.DrawSeb(g, (int)fighter.x_, (int)fighter.y_ + offsetY, RESBATTLE_SELECT_PLAYER);
							}
							else if (point[0] == 1)
							{
								errLine_ = 20;
								resBattle_.DrawSeb(g, (int)fighter.x_, (int)fighter.y_ + 4, RESBATTLE_SELECT_POINT);
							}
						}
					}
				}
				finally
				{
					g.SetOrigin(originX, originY);
				}
				errLine_ = 21;
				DrawUpinfo(g);
				errLine_ = 22;
				errLine_ = 23;
				if (IsHighSpeed())
				{
					highSpeedArrow_ = (highSpeedArrow_ + 1) % int.MaxValue;
					// One to three arrows cycling every 12 frames: frames 0..11 show one, 12..23
					// two, 24..35 three.
					int arrowNum = highSpeedArrow_ / 12 % 3 + 1;
					for (int i = 0; i < arrowNum; i++)
					{
						apdat_.resCom_.DrawSeb(g, 4 + i * 5, 230 - overHeight, 19, 1);
					}
				}
				else
				{
					highSpeedArrow_ = 0;
				}
				if (timeZone_ != -1)
				{
					apdat_.resGame_.DrawSeb(g, ofx + 4, ofy + 4, 12, timeZone_);
				}
			}
			catch (Exception e)
			{
				if (Config.DEBUG)
				{
					Log.Info(e);
				}
			}
		}

		public void DrawRepeat(Graphics g, ResourceManager res, int seb, int x, int y)
		{
			errFunc_ = 8;
			errLine_ = 0;
			// Tiles one sprite horizontally, stepping by sprite[4]. The start is brought into
			// (-step, 0]: with step 100, x 250 becomes 50 and then -50, so tiles land at -50, 50,
			// 150, and so on until the game width.
			int[] sprite = res.seb[seb].GetSprite(0, 0);
			x %= sprite[4];
			if (x > 0)
			{
				x -= sprite[4];
			}
			while (x < view_.GetGameWidth())
			{
				g.DrawImage(res.img[sprite[1]], x + sprite[6], y + sprite[7], sprite[2], sprite[3], sprite[4], sprite[5]);
				x += sprite[4];
			}
		}

		public void DrawUpinfo(Graphics g)
		{
			errFunc_ = 9;
			errLine_ = 0;
			// Draws the top status panel with three 79-pixel slots, one per player fighter; errors
			// are logged in debug builds and rethrown, and the origin is restored in finally.
			if (drawCancel_)
			{
				return;
			}
			int originX = g.GetOriginX();
			int originY = g.GetOriginY();
			try
			{
				int skySpace = GetSkySpace();
				g.SetOrigin(originX, originY - skySpace);
				// In pad mode 1 the map search view, and the sailing bar when it is 41 pixels
				// high, are drawn above the panel.
				if (pad_.GetMode() == 1)
				{
					apdat_.player_.DrawSearch(g, 0, 0, 240, view_.GetGameHeight());
					if (apdat_.player_.sailingBottomHeight_ == 41)
					{
						apdat_.frmGame_.DrawSailing(g, 0, -33);
					}
				}
				if (apdat_.CheckQuality())
				{
					for (int i = 0; i < TOP_HEIGHT; i += 2)
					{
						int r = Graph.Easing(1, 20, TOP_HEIGHT, i, 0);
						int gr = Graph.Easing(2, 43, TOP_HEIGHT, i, 0);
						int b = Graph.Easing(5, 73, TOP_HEIGHT, i, 0);
						g.SetColor(r, gr, b);
						g.FillRect(0, i, 240, 2);
					}
				}
				else
				{
					g.SetColor(20, 43, 73);
					g.FillRect(0, 0, 240, 52);
				}
				errLine_ = 1;
				g.SetColor(66, 194, 226);
				g.DrawRect(0, 0, 239, 51);
				g.SetColor(69, 156, 174);
				g.DrawRect(1, 1, 237, 49);
				Vector playerForce = force_[0];
				for (int i = 0; i < 3; i++)
				{
					int frameW = 78;
					int frameH = 50;
					g.SetColor(69, 156, 174);
					g.DrawRect(2 + (frameW + 1) * i, 1, frameW - 1, frameH - 1);
					g.SetColor(21, 104, 112);
					g.DrawRect(3 + (frameW + 1) * i, 2, frameW - 2 - 1, frameH - 2 - 1);
					if (i < 2)
					{
						g.SetColor(66, 194, 226);
						g.FillRect(80 + (frameW + 1) * i, 1, 1, frameH);
					}
				}
				errLine_ = 2;
				if (0 < command_.Size())
				{
					BattleCommand command = (BattleCommand)command_.FirstElement();
					// The slot of each focused player is filled with a blue gradient.
					for (int p = command.focusPoint_.Size() - 1; 0 <= p; p--)
					{
						int[] point = (int[])command.focusPoint_.ElementAt(p);
						if (point[0] == 0)
						{
							if (apdat_.CheckQuality())
							{
								for (int i = 0; i < 48; i += 2)
								{
									int r = Graph.Easing(0, 30, 48, i, 0);
									int gr = Graph.Easing(10, 30, 48, i, 0);
									int b = Graph.Easing(140, 255, 48, i, 0);
									g.SetColor(r, gr, b);
									g.FillRect(3 + point[1] * 79, 2 + i, 76, 2);
								}
							}
							else
							{
								g.SetColor(30, 30, 255);
								g.FillRect(3 + point[1] * 79, 2, 76, 48);
							}
						}
					}
				}
				errLine_ = 3;
				for (int i = 0; i < 3; i++)
				{
					// Slots past the player count are darkened instead of drawn.
					if (i >= playerForce.Size())
					{
						g.SetRenderMode(1, 180, 75);
						g.SetColor(0, 0, 0);
						g.FillRect(i * 80, 0, 80, 52);
						g.SetRenderMode();
						continue;
					}
					Fighter fighter = (Fighter)playerForce.ElementAt(i);
					Enemy model = fighter.model_;
					int panelW = 79;
					int px = panelW * i + 2;
					errLine_ = 4;
					// A dead fighter's slot gets a red frame and dark fill, shows only the name,
					// and skips the bars.
					if (fighter.IsDead())
					{
						g.SetColor(205, 79, 23);
						g.DrawRect(px, 0, 77, 51);
						g.SetColor(155, 70, 35);
						g.DrawRect(px, 1, 77, 49);
						g.SetColor(103, 22, 0);
						g.DrawRect(px + 1, 2, 75, 47);
						if (apdat_.CheckQuality())
						{
							for (int j = 0; j < 46; j += 2)
							{
								int r = Graph.Easing(3, 53, 46, j, 0);
								int gr = Graph.Easing(3, 22, 46, j, 0);
								int b = Graph.Easing(2, 0, 46, j, 0);
								g.SetColor(r, gr, b);
								g.FillRect(px + 2, 3 + j, 74, 2);
							}
						}
						else
						{
							g.SetColor(53, 22, 0);
							g.FillRect(px + 2, 3, 74, 46);
						}
						if (i == 0 || i == 2)
						{
							g.SetColor(205, 79, 23);
							g.FillRect((i == 0) ? 0 : 238, 0, 2, 52);
							g.SetColor(155, 70, 35);
							g.FillRect((i == 0) ? 1 : 239, 1, 1, 50);
						}
						else
						{
							g.SetColor(205, 79, 23);
							g.DrawRect(80, 0, 79, 51);
						}
					}
					errLine_ = 5;
					g.SetColor(fighter.IsDead() ? Graphics.GetColorOfRGB(131, 66, 22) : Graphics.GetColorOfRGB(164, 164, 164));
					g.DrawString(model.name_, px + 20 - 4 - 2 + g.GetOriginX(), 5 + g.GetOriginY());
					if (fighter.IsDead())
					{
						continue;
					}
					int offsetX = -2;
					model.DrawAttribute(g, px + 7 + offsetX - 2, 6);
					// Models whose friend_ is 0 show a blinking mark that alternates every 20
					// frames.
					if (model.friend_ == 0 && loopFrame_ / 20 % 2 == 0)
					{
						apdat_.resCom_.DrawSeb(g, px + 7 + offsetX - 2, 6, 64, 1);
					}
					errLine_ = 6;
					int offsetY = -2;
					g.SetColor(107, 166, 178);
					g.GetFont(null).GetSize();
					g.PushFont(10);
					g.DrawString("HP", 7 + px + offsetX - 2 + g.GetOriginX(), 20 + g.GetOriginY());
					g.DrawString("MP", 7 + px + offsetX - 2 + g.GetOriginX(), 36 + g.GetOriginY());
					g.PopFont();
					int scale = 100;
					// HP and MP are multiplied by 100 so the battle-in count-up eases smoothly
					// before being divided back for display.
					int hp = fighter.GetNowParam(0) * scale;
					int mp = fighter.GetNowParam(1) * scale;
					int frameMax = BATTILE_IN_MAX;
					int maxHp = fighter.GetMaxParam(0);
					int maxMp = fighter.GetMaxParam(1);
					if (state_ == STATE_BATTLE_IN && battleInFrame_ < frameMax)
					{
						hp = Graph.Easing(0, fighter.GetNowParam(0) * scale, frameMax, battleInFrame_, 80);
						mp = Graph.Easing(0, fighter.GetNowParam(1) * scale, frameMax, battleInFrame_, 80);
					}
					// Pinch is HP at or below 30 percent of max; it switches the number image and
					// the bar colour.
					bool pinch = fighter.GetNowParam(0) * 100 / maxHp <= 30;
					apdat_.DrawNumImage(g, pinch ? 54 : 49, hp / scale, 25 + px - 1 + offsetX, 21 + offsetY);
					errLine_ = 7;
					int barW = 57;
					// Bar fill is a percentage of 57 pixels: 45 of 90 HP gives 50 percent, a
					// 28-pixel fill.
					int ratio = hp * 100 / (maxHp * scale);
					g.SetColor(77, 77, 77);
					g.FillRect(px + 21 - 1 + offsetX - 3, 32 + offsetY, barW, 2);
					g.SetColor(pinch ? Graphics.GetColorOfRGB(251, 78, 22) : Graphics.GetColorOfRGB(26, 255, 174));
					g.FillRect(px + 21 - 1 + offsetX - 3, 32 + offsetY, barW * ratio / 100, 2);
					apdat_.DrawNumImage(g, 49, mp / scale, 25 + px - 1 + offsetX, 34);
					ratio = mp * 100 / (maxMp * scale);
					g.SetColor(77, 77, 77);
					g.FillRect(px + 21 - 1 + offsetX - 3, 47 + offsetY, barW, 2);
					g.SetColor(26, 255, 174);
					g.FillRect(px + 21 - 1 + offsetX - 3, 47 + offsetY, barW * ratio / 100, 2);
					errLine_ = 8;
					// The aura bar is 47 pixels high with auraValue_ read as a percent, so 60
					// gives 28 pixels. During aura time the height follows auraTime_ out of 3 (2
					// gives 66 percent, 31 pixels) and blinks every 8 frames.
					ratio = fighter.auraValue_ * 100 / 100;
					g.SetColor(0, 0, 0);
					g.FillRect(px + 76 - 2, 3, 3, 47);
					int auraH = 47 * ratio / 100;
					bool auraFull = fighter.IsAuraTime() || fighter.IsAuraMax();
					bool visible = true;
					if (fighter.IsAuraTime())
					{
						ratio = fighter.auraTime_ * 100 / 3;
						auraH = 47 * ratio / 100;
						visible = loopFrame_ / 8 % 2 == 0;
					}
					if (visible)
					{
						g.SetColor(auraFull ? Graphics.GetColorOfRGB(247, 12, 0) : Graphics.GetColorOfRGB(49, 101, 173));
						g.FillRect(px + 76 - 2, 3 + (47 - auraH), 3, auraH);
						if (0 < auraH - 2)
						{
							g.SetColor(auraFull ? Graphics.GetColorOfRGB(255, 63, 52) : Graphics.GetColorOfRGB(64, 133, 230));
							g.FillRect(px + 76 - 2, 5 + (47 - auraH) - 1, 2, auraH - 2);
						}
					}
				}
			}
			catch (Exception)
			{
				if (Config.DEBUG)
				{
					Log.Info("err=" + errLine_, null);
				}
				throw;
			}
			finally
			{
				g.SetOrigin(originX, originY);
			}
		}

		private int GetPosByCos(int maxFrame, int counter, int startPos, int endPos)
		{
			// Cosine ease from startPos to endPos. Once counter+1 reaches maxFrame it returns
			// endPos exactly; with 15 frames, counter 7, start -70 and end 240 it gives about 68.
			int distance = endPos - startPos;
			if (maxFrame <= counter + 1)
			{
				return distance + startPos;
			}
			return (int)((Math.Cos(Math.PI / maxFrame * (float)counter) / -2d + 0.5) * distance + startPos);
		}

		private void drawBattleInSub(Graphics g, bool isOpen, int red, int green, int blue)
		{
			// Wipe in half-brightness colour. The opening wipe grows from the left edge; the
			// closing wipe swaps start and end and is drawn from the right edge. Seven trailing
			// 10-pixel bands fade from full to one-seventh alpha.
			red /= 2;
			green /= 2;
			blue /= 2;
			int startPos = -70;
			int endPos = view_.GetGameWidth();
			if (!isOpen)
			{
				int tmp = startPos;
				startPos = endPos;
				endPos = tmp;
			}
			int pos = GetPosByCos(MaxFrameBattleIn, battleInCount_, startPos, endPos);
			g.SetColor(red, green, blue);
			if (isOpen)
			{
				g.FillRect(0, 0, pos, view_.GetGameHeight() + 1);
			}
			else
			{
				g.FillRect(view_.GetGameWidth() - pos, 0, pos, view_.GetGameHeight() + 1);
			}
			for (int i = 0; i < 7; i++)
			{
				g.SetColor(red, green, blue, (int)(255f * (7 - i) / 7f));
				if (isOpen)
				{
					g.FillRect(pos + i * 10, 0, 10, view_.GetGameHeight());
				}
				else
				{
					g.FillRect(view_.GetGameWidth() - pos - i * 10, 0, 10, view_.GetGameHeight() + 1);
				}
			}
		}

		public bool ProBattleIn()
		{
			// Battle-in in steps: 0 sets up, 1 runs the 15-frame wipe and queues the opening
			// telops, 2 resets the wipe counter, and 3 slides the layers in over 40 frames. It
			// returns true once, when step 3 ends, after setting processStep_ back to 0.
			errFunc_ = 10;
			errLine_ = 0;
			int size = (view_.GetGameWidth() < view_.GetGameHeight()) ? view_.GetGameHeight() : view_.GetGameWidth();
			if (processStep_ == 0)
			{
				errLine_ = 1;
				battleInFrame_ = 0;
				battleIn_ = new int[size];
				battleInCount_ = 0;
				processStep_ = 1;
			}
			else if (processStep_ == 1)
			{
				errLine_ = 2;
				battleInCount_++;
				if (battleInCount_ >= MaxFrameBattleIn)
				{
					// Without an advantage every enemy gets an appearance telop with a time-of-day
					// prefix; otherwise a single advantage or surprise line follows an empty line.
					if (firstActionState_ == FIRST_ACTION_STATE_NONE)
					{
						errLine_ = 3;
						string prefix = string.Empty;
						if (timeZone_ == 0)
						{
							prefix = "朝型体質の";
						}
						if (timeZone_ == 1)
						{
							prefix = "健康的な";
						}
						if (timeZone_ == 2)
						{
							prefix = "夕暮好きの";
						}
						if (timeZone_ == 3)
						{
							prefix = "夜行性の";
						}
						for (int i = 0; i < force_[1].Size(); i++)
						{
							Fighter fighter = (Fighter)force_[1].ElementAt(i);
							AddTelop(Language.LT("<co=255,255,0><0></co><1>があらわれた!", prefix + "\t" + fighter.GetName()));
						}
					}
					else if (firstActionState_ == FIRST_ACTION_STATE_PLAYER)
					{
						AddTelop(string.Empty);
						AddTelop("先制攻撃のチャンスだ!");
					}
					else if (firstActionState_ == FIRST_ACTION_STATE_ENEMY)
					{
						AddTelop(string.Empty);
						AddTelop("不意を突かれた!");
					}
					processStep_ = 2;
				}
			}
			else if (processStep_ == 2)
			{
				errLine_ = 4;
				processStep_ = 3;
				battleInCount_ = 0;
			}
			else if (processStep_ == 3)
			{
				errLine_ = 4;
				battleInFrame_++;
				if (battleInFrame_ < BATTILE_IN_MAX)
				{
					// The cancel key jumps to the last slide frame, which ends the slide on the
					// next update.
					if (canvas_.CheckKeyPulse(1048576))
					{
						battleInFrame_ = BATTILE_IN_MAX - 1;
					}
					farPos_ = Graph.Easing(FAR_INIT_POS, 0, BATTILE_IN_MAX, battleInFrame_, 80);
					groundPos_ = Graph.Easing(-180, 0, BATTILE_IN_MAX, battleInFrame_, 80);
					nearPos_ = Graph.Easing(NEAR_INIT_POS, 0, BATTILE_IN_MAX, battleInFrame_, 80);
				}
				else
				{
					farPos_ = 0;
					groundPos_ = 0;
					nearPos_ = 0;
					processStep_ = 0;
					return true;
				}
				battleInCount_++;
			}
			errLine_ = 5;
			return false;
		}

		public bool DrawBattleIn(Graphics g, int ofy)
		{
			// The map form is drawn under the opening wipe in steps 0 and 1. From step 2 the map's
			// offscreen is disposed, since the battle stage now covers the screen.
			int originY = g.GetOriginY();
			g.SetOrigin(g.GetOriginX(), 0);
			if (processStep_ <= 1)
			{
				apdat_.frmGame_.Draw(g);
			}
			else if (apdat_.frmGame_.imgGameScreen_ != null)
			{
				apdat_.frmGame_.imgGameScreen_.Dispose();
				apdat_.frmGame_.imgGameScreen_ = null;
			}
			// Wipe colour is blue by default, green for a player advantage and red for an enemy
			// advantage.
			int red = 50;
			int green = 50;
			int blue = 255;
			if (firstActionState_ == FIRST_ACTION_STATE_PLAYER)
			{
				red = 50;
				green = 255;
				blue = 50;
			}
			if (firstActionState_ == FIRST_ACTION_STATE_ENEMY)
			{
				red = 255;
				green = 50;
				blue = 50;
			}
			if (processStep_ == 1 || processStep_ == 2)
			{
				drawBattleInSub(g, true, red, green, blue);
			}
			if (processStep_ == 3)
			{
				drawBattleInSub(g, false, red, green, blue);
			}
			g.SetOrigin(g.GetOriginX(), originY);
			return false;
		}

		private bool ProStateErrReturn()
		{
			// Status recovery in steps: 0 finds the first living player with an active status
			// timer, 1 counts that fighter's timers down and adds a telop for each one that
			// cleared, 2 waits for the telop and moves to the next such player, and 3 counts the
			// enemy timers down and returns true.
			errFunc_ = 11;
			errLine_ = 0;
			if (processStep_ == 0)
			{
				errLine_ = 1;
				Vector playerForce = force_[0];
				stateErrReturnchar_ = -1;
				errLine_ = 2;
				for (int i = 0; i < playerForce.Size(); i++)
				{
					Fighter fighter = (Fighter)playerForce.ElementAt(i);
					if (fighter.IsDead())
					{
						continue;
					}
					for (int j = 0; j < fighter.bodyStateErrTime_.Length; j++)
					{
						if (0 < fighter.bodyStateErrTime_[j] && stateErrReturnchar_ == -1)
						{
							stateErrReturnchar_ = i;
						}
					}
					if (stateErrReturnchar_ != -1)
					{
						break;
					}
				}
				if (stateErrReturnchar_ != -1)
				{
					processStep_ = 1;
				}
				else
				{
					processStep_ = 3;
				}
			}
			else if (processStep_ == 1)
			{
				errLine_ = 4;
				// Past the last player, the step goes straight to the enemy countdown.
				if (stateErrReturnchar_ < force_[0].Size())
				{
					errLine_ = 5;
					Fighter fighter = (Fighter)force_[0].ElementAt(stateErrReturnchar_);
					for (int j = 0; j < fighter.bodyStateErrTime_.Length; j++)
					{
						bool wasErr = 0 < fighter.bodyStateErrTime_[j];
						// Timers never go below 0. Only timers that were active before this
						// decrement can produce a telop; timer 0 uses message 4 and timers 1 to 3
						// use messages 1 to 3.
						fighter.bodyStateErrTime_[j]--;
						if (fighter.bodyStateErrTime_[j] < 0)
						{
							fighter.bodyStateErrTime_[j] = 0;
						}
						if (!wasErr)
						{
							continue;
						}
						if (j == 1 && !fighter.BodyStateCheck(j))
						{
							AddTelop(fighter.GetActErrReturnStr(1));
						}
						if (j == 2 && !fighter.BodyStateCheck(j))
						{
							AddTelop(fighter.GetActErrReturnStr(2));
						}
						if (j == 3 && !fighter.BodyStateCheck(j))
						{
							AddTelop(fighter.GetActErrReturnStr(3));
						}
						if (j == 0 && !fighter.BodyStateCheck(j))
						{
							AddTelop(fighter.GetActErrReturnStr(4));
						}
					}
					processStep_ = 2;
				}
				else
				{
					processStep_ = 3;
				}
			}
			else if (processStep_ == 2)
			{
				errLine_ = 6;
				if (CheckTelop())
				{
					errLine_ = 7;
					DeleteTelop();
					stateErrReturnchar_++;
					errLine_ = 8;
					// Skips dead players and players with no active timer; step 1 then either
					// handles the found player or moves to step 3.
					while (stateErrReturnchar_ < force_[0].Size())
					{
						Fighter fighter = (Fighter)force_[0].ElementAt(stateErrReturnchar_);
						if (fighter.IsDead())
						{
							stateErrReturnchar_++;
						}
						else
						{
							bool hasErr = false;
							for (int j = 0; j < fighter.bodyStateErrTime_.Length; j++)
							{
								if (0 < fighter.bodyStateErrTime_[j])
								{
									hasErr = true;
									break;
								}
							}
							if (!hasErr)
							{
								stateErrReturnchar_++;
							}
							else
							{
								break;
							}
						}
					}
					processStep_ = 1;
				}
			}
			else if (processStep_ == 3)
			{
				errLine_ = 9;
				Vector enemyForce = force_[1];
				for (int i = 0; i < enemyForce.Size(); i++)
				{
					Fighter fighter = (Fighter)enemyForce.ElementAt(i);
					if (fighter.IsDead())
					{
						continue;
					}
					for (int j = 0; j < fighter.bodyStateErrTime_.Length; j++)
					{
						fighter.bodyStateErrTime_[j]--;
						if (fighter.bodyStateErrTime_[j] < 0)
						{
							fighter.bodyStateErrTime_[j] = 0;
						}
					}
				}
				return true;
			}
			return false;
		}

		private void DrawBottomInfo(Graphics g)
		{
			// The bottom panel starts at y 164, raised by the screen's shortfall below 240 in the
			// side layout. An active command that draws its own panel replaces the default panel
			// and telop.
			int x = 0;
			int y = 164;
			if (IsSide())
			{
				y -= 240 - view_.GetGameHeight();
			}
			if (DrawCommand(g, x, y))
			{
				return;
			}
			if (apdat_.CheckQuality())
			{
				for (int i = 0; i < 70; i += 2)
				{
					int r = Graph.Easing(1, 20, 52, i, 50);
					int gr = Graph.Easing(2, 43, 52, i, 50);
					int b = Graph.Easing(5, 73, 52, i, 50);
					g.SetColor(r, gr, b);
					g.FillRect(0, y + 3 + i, 240, 2);
				}
			}
			else
			{
				g.SetColor(20, 43, 73);
				g.FillRect(0, y + 3, 240, 70);
			}
			g.SetColor(11, 62, 99);
			g.DrawRect(-1, y, 241, 75);
			g.DrawRect(0, 2 + y, 239, 71);
			g.SetColor(126, 193, 241);
			g.DrawRect(-1, 1 + y, 241, 73);
			DrawTelop(g);
		}

		public void AddEffDamageNum(int type, int point, sbyte critical, int x, int y)
		{
			int frame = 0;
			int wait = 3;
			// Layout [tag, type, value, critical, x, y, frame, wait]; the frame count starts after
			// 3 updates of wait.
			effect_.AddElement(new int[] { EFFECT_DAMAGE_NUM, type, point, critical, x, y, frame, wait });
		}

		public void AddEffect(int seb, int x, int y, int z)
		{
			int frame = 0;
			// Layout [tag, sprite, x, y, depth, frame].
			effect_.AddElement(new int[] { EFFECT_NORMAL_EFFECT, seb, x, y, z, frame });
		}

		public void AddEffectPopEnemy(int type, int modelID, int seb, int x, int y, int z)
		{
			int startX = x;
			int startY = y;
			// Layout [tag, side type, model id, sprite, startX, startY, x, y, depth, count,
			// frame]. count starts at -113 and rises by 170 per update, reaching 57 on the first
			// update.
			int count = -113;
			int frame = 0;
			effect_.AddElement(new int[] { EFFECT_POP_ENEMY, type, modelID, seb, startX, startY, x, y, z, count, frame });
		}

		public void AddEffectGetCasket(int x, int y, int z, int wait)
		{
			int frame = 0;
			// Layout [tag, x, y, depth, wait, frame]; the frame count starts once wait drops below
			// 0.
			effect_.AddElement(new int[] { EFFECT_GET_CASKET, x, y, z, wait, frame });
		}

		private void UpdataEffect()
		{
			errFunc_ = 12;
			errLine_ = 0;
			// Effects are walked from the back so removing index i keeps the rest valid.
			for (int i = effect_.Size() - 1; 0 <= i; i--)
			{
				errLine_ = 1;
				int[] work = (int[])effect_.ElementAt(i);
				if (work[0] == EFFECT_DAMAGE_NUM)
				{
					errLine_ = 2;
					int point = 2;
					int frame = 6;
					int wait = 7;
					work[wait]--;
					if (work[wait] <= 0)
					{
						work[frame]++;
						// A damage number ends after digits times 4 plus 16 frames: 123 has 3
						// digits, so it ends at frame 29.
						int endFrame = AppData.GetNumWidth(work[point]) * damageTable.Length + 16;
						if (endFrame < work[frame])
						{
							effect_.RemoveElementAt(i);
						}
					}
				}
				else if (work[0] == EFFECT_NORMAL_EFFECT)
				{
					errLine_ = 3;
					int seb = 1;
					int frame = 5;
					int maxFrame = apdat_.GetEffectMaxFrame(work[seb]);
					// A normal effect plays one loop of its sprite and is removed when the frame
					// wraps back to 0.
					work[frame] = (work[frame] + 1) % maxFrame;
					if (work[frame] == 0)
					{
						effect_.RemoveElementAt(i);
					}
				}
				else if (work[0] == EFFECT_POP_ENEMY)
				{
					errLine_ = 4;
					int count = 9;
					int frame = 10;
					work[frame]++;
					// A pop-in ends once count passes 4096, which takes 25 updates from -113.
					work[count] += 170;
					if (4096 < work[count])
					{
						work[count] = 4096;
						effect_.RemoveElementAt(i);
					}
				}
				else if (work[0] == EFFECT_GET_CASKET)
				{
					errLine_ = 5;
					int wait = 4;
					int frame = 5;
					work[wait]--;
					if (work[wait] < 0)
					{
						work[frame]++;
						// A casket ends 5 frames after twice the length of effect 19, because it
						// plays effect 19 at half speed.
						if (apdat_.GetEffectMaxFrame(19) * 2 + 5 <= work[frame])
						{
							effect_.RemoveElementAt(i);
						}
					}
				}
			}
		}

		private void RegistZsortEffect(int ofx, int ofy)
		{
			errFunc_ = 13;
			errLine_ = 0;
			for (int i = effect_.Size() - 1; 0 <= i; i--)
			{
				int[] work = (int[])effect_.ElementAt(i);
				if (work[0] == EFFECT_DAMAGE_NUM)
				{
					errLine_ = 1;
					// Damage numbers get depth -100, so the descending sort draws them last, on
					// top, and their scale flag 1 keeps them unscaled.
					AddZObj(ZTYPE_EFFECT, i, -100, ofx, ofy, (sbyte)1);
				}
				else if (work[0] == EFFECT_NORMAL_EFFECT)
				{
					errLine_ = 2;
					int z = 4;
					AddZObj(ZTYPE_EFFECT, i, work[z], ofx, ofy);
				}
				else if (work[0] == EFFECT_POP_ENEMY)
				{
					errLine_ = 3;
					int z = 8;
					AddZObj(ZTYPE_EFFECT, i, work[z], ofx, ofy, (sbyte)0);
				}
				else if (work[0] == EFFECT_GET_CASKET)
				{
					errLine_ = 4;
					int z = 3;
					AddZObj(ZTYPE_EFFECT, i, work[z], ofx, ofy);
				}
			}
		}

		private void DrawEffect(Graphics g, int index, int ofx, int ofy)
		{
			errFunc_ = 14;
			errLine_ = 0;
			try
			{
				int[] work = (int[])effect_.ElementAt(index);
				if (work[0] == EFFECT_DAMAGE_NUM)
				{
					int point = 2;
					int critical = 3;
					int x = 4;
					int y = 5;
					int frame = 6;
					int wait = 7;
					// A damage number stays hidden until its wait has run out. Its backing
					// switches to frame 1 from frame 5 and shakes down 1 pixel at frame 7 and up 1
					// pixel at frame 9. Image 55 is used when critical is 0 and image 49
					// otherwise.
					if (work[wait] <= 0)
					{
						int backFrame = 0;
						int shake = 0;
						if (5 <= work[frame])
						{
							backFrame = 1;
						}
						if (work[frame] == 7)
						{
							shake = 1;
						}
						if (work[frame] == 9)
						{
							shake = -1;
						}
						resBattle_.DrawSeb(g, work[x] + ofx, work[y] + shake + ofy, RESBATTLE_DAMAGE_BACK, backFrame);
						int[] table = damageTable;
						int numImage = 49;
						if (work[critical] == 0)
						{
							numImage = 55;
						}
						AppData.DrawNumAnime(g, string.Empty + work[point], numImage, work[x] + ofx, work[y] - 11 - 5 + 2 + ofy, 0, 2, table, work[frame], true, 2);
					}
				}
				else if (work[0] == EFFECT_NORMAL_EFFECT)
				{
					int seb = 1;
					int x = 2;
					int y = 3;
					int frame = 5;
					apdat_.DrawEffect(g, work[x] + ofx, work[y] + ofy, work[seb], work[frame]);
				}
				else if (work[0] == EFFECT_POP_ENEMY)
				{
					int type = 1;
					int modelID = 2;
					int seb = 3;
					int startX = 4;
					int startY = 5;
					int count = 9;
					int frame = 10;
					// The pop-in follows a Bezier arc from the start through a point 120 pixels
					// aside and 240 up to 240 pixels aside; type 0 mirrors the arc. Before count
					// reaches 0 the enemy stays at its start.
					int swing = 120;
					if (work[type] == 0)
					{
						swing = -swing;
					}
					int[] pos = new int[2];
					pos[0] = work[startX];
					pos[1] = work[startY];
					if (0 <= work[count])
					{
						Graph.Bezier(work[startX], work[startY], work[startX] + swing, work[startY] - 240, work[startX] + swing * 2, work[startY], work[count], pos);
					}
					// The model is drawn at its start y with the arc height passed separately, and
					// effect 16 plays at the start point.
					apdat_.enemyList_[work[modelID]].Draw(g, pos[0] + ofx, work[startY] + ofy, pos[1] - work[startY], work[seb], 0);
					apdat_.DrawEffect(g, work[startX] + ofx, work[startY] + 4 + ofy, 16, work[frame]);
				}
				else if (work[0] == EFFECT_GET_CASKET)
				{
					int x = 1;
					int y = 2;
					int wait = 4;
					int frame = 5;
					apdat_.resGame_.DrawSeb(g, work[x] + ofx, work[y] + ofy, 54, 0);
					// The casket shows effect 19 at half speed after its wait, and a second sprite
					// once that effect is past frame 2.
					if (work[wait] < 0 && work[frame] < apdat_.GetEffectMaxFrame(19) * 2)
					{
						apdat_.DrawEffect(g, work[x] + ofx, work[y] - 17 - 6 + ofy, 19, work[frame] / 2);
						if (2 < work[frame] / 2)
						{
							apdat_.resCom_.DrawSeb(g, work[x] - 15 + ofx, work[y] - 17 - 6 - 6 + 2 + ofy, 12);
						}
					}
				}
			}
			catch (Exception e)
			{
				if (Config.DEBUG)
				{
					Log.Info(e);
				}
			}
		}

		public int GetEffectNum(int type)
		{
			// Counts queued screen effects with the given EFFECT_ tag.
			int num = 0;
			for (int i = 0; i < effect_.Size(); i++)
			{
				int[] work = (int[])effect_.ElementAt(i);
				if (work[0] == type)
				{
					num++;
				}
			}
			return num;
		}

		public void DeleteTelop()
		{
			telop_.RemoveAllElements();
		}

		public bool CheckTelop()
		{
			// Returns true when no telop is queued or when a key is pressed (always, for the
			// battle held as the player's frmBattle_); a key press also clears the telops. While
			// it returns false the prompt blinks.
			if (telop_.Size() <= 0)
			{
				telopBlinkFlag_ = false;
				return true;
			}
			telopBlinkFlag_ = true;
			if (canvas_.CheckKeyPulse(1048576) || canvas_.CheckKeyPulse(131072) || canvas_.CheckKeyPulse(524288) || canvas_.CheckKeyPulse(65536) || canvas_.CheckKeyPulse(262144) || IsExAutoBattle())
			{
				telopBlinkFlag_ = false;
				DeleteTelop();
				return true;
			}
			return false;
		}

		public void AddTelop(string str)
		{
			errFunc_ = 15;
			errLine_ = 0;
			// Each new line is placed one TELOP_HEIGHT below the last line, so a line queued
			// behind one at y 16 starts at y 32.
			int y = 0;
			if (0 < telop_.Size())
			{
				object[] last = (object[])telop_.LastElement();
				int[] pos = (int[])last[1];
				y = pos[0] + TELOP_HEIGHT;
			}
			telop_.AddElement(new object[] { java.lang.JString.New(str), new int[] { y } });
		}

		private void UpdataTelop()
		{
			errFunc_ = 16;
			errLine_ = 0;
			telopBlinkFlag_ = false;
			apdat_.resCom_.seb[56].Frame();
			// Scrolling only starts with four or more lines: all lines move up 2 pixels, and a
			// line at -16 or above is removed. Once fewer than four remain, lines snap to 0, 16
			// and 32.
			if (3 < telop_.Size())
			{
				for (int i = telop_.Size() - 1; 0 <= i; i--)
				{
					object[] work = (object[])telop_.ElementAt(i);
					int[] pos = (int[])work[1];
					pos[0] -= TELOP_SPEED;
					if (pos[0] <= -TELOP_HEIGHT)
					{
						telop_.RemoveElementAt(i);
					}
				}
				if (telop_.Size() < 4)
				{
					for (int i = telop_.Size() - 1; 0 <= i; i--)
					{
						object[] work = (object[])telop_.ElementAt(i);
						int[] pos = (int[])work[1];
						if (pos[0] != TELOP_HEIGHT * i)
						{
							pos[0] = TELOP_HEIGHT * i;
						}
					}
				}
			}
		}

		public void DrawTelop(Graphics g)
		{
			int overHeight = 0;
			if (IsSide())
			{
				overHeight = 240 - view_.GetGameHeight();
				if (overHeight < 0)
				{
					overHeight = 0;
				}
			}
			// Telops go in the bottom panel at y 177, raised by the shortfall below 240 in the
			// side layout.
			DrawTelop(g, 7, 177 - overHeight, 226, 52);
		}

		public void DrawTelop(Graphics g, int x, int y, int w, int h)
		{
			errFunc_ = 17;
			errLine_ = 0;
			g.SetClip(x, y + 3, w, h - 6 + 4);
			// At most the first four lines are drawn, centred, and the clip keeps them inside the
			// panel.
			int lineMax = 4;
			for (int i = 0; i < telop_.Size(); i++)
			{
				if (i < lineMax)
				{
					object[] work = (object[])telop_.ElementAt(i);
					string str = (string)work[0];
					int[] pos = (int[])work[1];
					g.SetColor(255, 255, 255);
					g.DrawString2(str, x + w / 2, y + 6 + pos[0], 2);
				}
			}
			g.ClearClip();
			if (telopBlinkFlag_)
			{
				int overHeight = 0;
				if (IsSide())
				{
					overHeight = 240 - view_.GetGameHeight();
					if (overHeight < 0)
					{
						overHeight = 0;
					}
				}
				apdat_.resCom_.DrawSeb(g, 220, 228 - overHeight, 56);
			}
		}

		public bool PushBattleCommand(BattleCommand command)
		{
			// The newest command goes to index 0 and becomes the active one.
			command_.InsertElementAt(command, 0);
			return true;
		}

		public bool PopBattleCommand()
		{
			if (0 < command_.Size())
			{
				BattleCommand command = (BattleCommand)command_.FirstElement();
				// Mode 3 marks the active command to be finished and removed on the next
				// ExecuteCommand.
				command.procMode_ = 3;
			}
			return true;
		}

		private bool ExecuteCommand()
		{
			// Finishes and removes commands in mode 3, initializes new ones in mode 0 into mode 1,
			// then updates the top one. It returns true while the top command is active (mode 1 or
			// 2) and false once the stack is empty or the top is idle.
			for (int i = command_.Size() - 1; 0 <= i; i--)
			{
				BattleCommand command = (BattleCommand)command_.ElementAt(i);
				if (command.procMode_ == 3)
				{
					command.Finish();
					command_.RemoveElementAt(i);
				}
			}
			for (int i = command_.Size() - 1; 0 <= i; i--)
			{
				BattleCommand command = (BattleCommand)command_.ElementAt(i);
				if (command.procMode_ == 0)
				{
					command.Init();
					command.procMode_ = 1;
				}
			}
			if (0 < command_.Size())
			{
				BattleCommand command = (BattleCommand)command_.FirstElement();
				if (command.procMode_ == 1 || command.procMode_ == 2)
				{
					command.Updata();
					// Update sets mode 1 to 2 and DrawCommand sets 2 back to 1, so the two
					// alternate between updating and drawing.
					if (command.procMode_ == 1)
					{
						command.procMode_ = 2;
					}
					return true;
				}
			}
			return false;
		}

		private bool DrawCommand(Graphics g, int ofx, int ofy)
		{
			try
			{
				// A pending drawCancel_ is used up here, reporting the panel as drawn so
				// DrawBottomInfo draws nothing for that frame.
				if (drawCancel_)
				{
					drawCancel_ = false;
					return true;
				}
				if (0 < command_.Size())
				{
					BattleCommand command = (BattleCommand)command_.FirstElement();
					if (command.procMode_ == 2 || command.procMode_ == 1)
					{
						if (apdat_.CheckQuality())
						{
							for (int i = 0; i < 70; i += 2)
							{
								int r = Graph.Easing(1, 20, 52, i, 50);
								int gr = Graph.Easing(2, 43, 52, i, 50);
								int b = Graph.Easing(5, 73, 52, i, 50);
								g.SetColor(r, gr, b);
								g.FillRect(0, ofy + 3 + i, 240, 2);
							}
						}
						else
						{
							g.SetColor(20, 43, 73);
							g.FillRect(0, ofy + 3, 240, 70);
						}
						g.SetColor(11, 62, 99);
						g.DrawRect(-1, ofy, 241, 75);
						g.DrawRect(0, 2 + ofy, 239, 71);
						g.SetColor(126, 193, 241);
						g.DrawRect(-1, 1 + ofy, 241, 73);
						command.Draw(g, ofx, ofy);
						if (command.procMode_ == 2)
						{
							command.procMode_ = 1;
						}
						return true;
					}
				}
			}
			catch (Exception e)
			{
				if (Config.DEBUG)
				{
					Log.Info(e);
				}
			}
			return false;
		}

		public void SetAutoBattle()
		{
			errFunc_ = 18;
			errLine_ = 0;
			// Every player is set to main command 0 aimed at enemy 0, or at the first living enemy
			// when enemy 0 is missing or dead. With enemies [dead, alive] the target becomes 1.
			for (int i = 0; i < force_[0].Size(); i++)
			{
				Fighter fighter = (Fighter)force_[0].ElementAt(i);
				fighter.mainCommand_ = 0;
				fighter.subCommand_ = 0;
				Fighter target = null;
				if (fighter.subCommand_ < force_[1].Size())
				{
					target = (Fighter)force_[1].ElementAt(fighter.subCommand_);
				}
				if (target == null || target.IsDead())
				{
					for (int j = 0; j < force_[1].Size(); j++)
					{
						Fighter enemy = (Fighter)force_[1].ElementAt(j);
						if (!enemy.IsDead())
						{
							fighter.subCommand_ = j;
							break;
						}
					}
				}
			}
		}

		public void AddZObj(int type, int id, float depth, float x, float y)
		{
			// Overloads fill the missing scale or option with 0 and forward to the full version.
			AddZObj(type, id, depth, x, y, (sbyte)0, 0);
		}

		public void AddZObj(int type, int id, float depth, float x, float y, int opt)
		{
			AddZObj(type, id, depth, x, y, (sbyte)0, opt);
		}

		public void AddZObj(int type, int id, float depth, float x, float y, sbyte scale)
		{
			AddZObj(type, id, depth, x, y, scale, 0);
		}

		public void AddZObj(int type, int id, float depth, float x, float y, sbyte scale, int opt)
		{
			// When the table is full it is grown by 50. Old records are kept as they are and new
			// slots get fresh arrays, so records can be reused across frames and ClearZSortObjects
			// only resets the count.
			if (zObj_.Length <= zSize_)
			{
				int[][] newObj = new int[zObj_.Length + 50][];
				for (int i = 0; i < newObj.Length; i++)
				{
					if (i < zObj_.Length)
					{
						newObj[i] = zObj_[i];
					}
					else
					{
						newObj[i] = new int[ZOBJ_END];
					}
				}
				zObj_ = newObj;
			}
			int[] obj = zObj_[zSize_];
			obj[ZOBJ_TYPE] = type;
			obj[ZOBJ_ID] = id;
			// Depth and position are truncated to int when stored.
			obj[ZOBJ_DEPTH] = (int)depth;
			obj[ZOBJ_X] = (int)x;
			obj[ZOBJ_Y] = (int)y;
			obj[ZOBJ_SCALE] = scale;
			obj[ZOBJ_OPT] = opt;
			zSize_++;
		}

		public void ClearZSortObjects()
		{
			// Starts a new frame's depth list; old record contents are overwritten by AddZObj.
			zSize_ = 0;
		}

		private void ZSort()
		{
			int[][] obj = zObj_;
			int size = zSize_;
			// Bubble sort, descending by depth, swapping only on strictly greater depth, so equal
			// depths keep their order. Depths [0, 42, -100] become [42, 0, -100]: enemies at 42
			// first, players at 0 next, damage numbers last and on top.
			for (int i = 0; i < size - 1; i++)
			{
				for (int j = size - 1; j > i; j--)
				{
					if (obj[j][ZOBJ_DEPTH] > obj[j - 1][ZOBJ_DEPTH])
					{
						int[] tmp = obj[j];
						obj[j] = obj[j - 1];
						obj[j - 1] = tmp;
					}
				}
			}
		}

		private void DrawZSort(Graphics g)
		{
			for (int i = 0; i < zSize_; i++)
			{
				int[] obj = zObj_[i];
				try
				{
					// Scaled drawing is turned on for a single record only when it has scale 0 and
					// a depth below 10, and never for the battle held as the player's frmBattle_.
					// The finally block turns both global flags off so they never leak to the next
					// record.
					cfg.MyConfig.sebScaleDraw_ = !IsExAutoBattle() && (obj[ZOBJ_SCALE] == 0 && ScaleCheck(obj[ZOBJ_DEPTH]));
					if (obj[ZOBJ_TYPE] == ZTYPE_PLAYER || obj[ZOBJ_TYPE] == ZTYPE_ENEMY)
					{
						Fighter fighter = (Fighter)force_[(obj[ZOBJ_TYPE] == ZTYPE_PLAYER) ? 0 : 1].ElementAt(obj[ZOBJ_ID]);
						Enemy.scaleDraw_ = cfg.MyConfig.sebScaleDraw_;
						fighter.Draw(g, obj[ZOBJ_X], obj[ZOBJ_Y], apdat_.stageList_[course_.battleBack_].IsShadow());
					}
					else if (obj[ZOBJ_TYPE] == ZTYPE_SKILL_EFFECT)
					{
						SkillEffect effect = (SkillEffect)skillEffect_.ElementAt(obj[ZOBJ_ID]);
						effect.DrawEffect(g, (int)effect.x_ + obj[ZOBJ_X], (int)effect.y_ + obj[ZOBJ_Y]);
					}
					else if (obj[ZOBJ_TYPE] == ZTYPR_COMMAND_EFFECT)
					{
						if (0 < command_.Size())
						{
							BattleCommand command = (BattleCommand)command_.FirstElement();
							SkillEffect effect = (SkillEffect)command.commandEffect_.ElementAt(obj[ZOBJ_ID]);
							effect.DrawEffect(g, obj[ZOBJ_X], obj[ZOBJ_Y]);
						}
					}
					else if (obj[ZOBJ_TYPE] == ZTYPE_FOOD_ITEM)
					{
						apdat_.consList_[obj[ZOBJ_ID]].DrawIconCenter(g, obj[ZOBJ_X], obj[ZOBJ_Y], obj[ZOBJ_OPT]);
					}
					else if (obj[ZOBJ_TYPE] == ZTYPE_EFFECT)
					{
						DrawEffect(g, obj[ZOBJ_ID], obj[ZOBJ_X], obj[ZOBJ_Y]);
					}
				}
				finally
				{
					cfg.MyConfig.sebScaleDraw_ = false;
					Enemy.scaleDraw_ = false;
				}
			}
		}

		public bool ScaleCheck(int depth)
		{
			// Depths below 10 count as near; the player row at depth 0 qualifies, the enemy row at
			// 42 does not.
			return depth < SCALE_CHANGE_DEPTH;
		}

		private void UpdataSkill()
		{
			errFunc_ = 19;
			errLine_ = 0;
			SkillEffect hitEffect = null;
			// Walks effects from the back. Any effect whose hit target or user index no longer
			// exists on its side is dropped; a hit frame flashes the target; at most one finished
			// effect is resolved per update.
			for (int i = skillEffect_.Size() - 1; 0 <= i; i--)
			{
				SkillEffect effect = (SkillEffect)skillEffect_.ElementAt(i);
				bool end = effect.Updata();
				bool valid = true;
				if (!AppData.CheckLength(force_, effect.hitType_))
				{
					valid = false;
				}
				if (valid && !AppData.CheckLength(force_[effect.hitType_], effect.hitIndex_))
				{
					valid = false;
				}
				if (!valid)
				{
					if (Config.DEBUG)
					{
						Log.Info("skill hit err type=" + effect.hitType_ + " index=" + effect.hitIndex_, null);
					}
					skillEffect_.RemoveElementAt(i);
				}
				else
				{
					valid = true;
					if (effect.userSkillID_ != -1)
					{
						if (!AppData.CheckLength(force_, effect.userType_))
						{
							valid = false;
						}
						if (valid && !AppData.CheckLength(force_[effect.userType_], effect.userIndex_))
						{
							valid = false;
						}
						if (!valid)
						{
							Log.Info("skill user err type=" + effect.userType_ + " index=" + effect.userIndex_, null);
							skillEffect_.RemoveElementAt(i);
							continue;
						}
					}
					if (effect.hitTiming_ && effect.hitType_ != -1 && effect.hitIndex_ != -1)
					{
						errLine_ = 1;
						Fighter fighter = (Fighter)force_[effect.hitType_].ElementAt(effect.hitIndex_);
						fighter.model_.SetFlash(true);
					}
					if (end)
					{
						hitEffect = effect;
						skillEffect_.RemoveElementAt(i);
						break;
					}
				}
			}
			errLine_ = 2;
			if (hitEffect != null && hitEffect.userSkillID_ != -1)
			{
				errLine_ = 3;
				Fighter target = (Fighter)force_[hitEffect.hitType_].ElementAt(hitEffect.hitIndex_);
				errLine_ = 4;
				Fighter user = (Fighter)force_[hitEffect.userType_].ElementAt(hitEffect.userIndex_);
				Skill skill = apdat_.skillList_[hitEffect.userSkillID_];
				// The hit roll is 0..100 against the skill's hitRatio_; a higher roll is a dodge,
				// shown with motion 7 and a telop.
				if (AppData.GetRandInt(101) > skill.hitRatio_)
				{
					target.AddCommandPlayMotion(7);
					AddTelop(Language.LT("<0>はすばやくよけた!", target.GetName()));
					return;
				}
				if (skill.type_ == 0)
				{
					errLine_ = 5;
					int damage = user.GetDamage(target, skill.GetEffectNum(), skill.attribute_);
					int attrCheck = target.model_.CheckAttribute(skill.attribute_);
					int attrNormal = 0;
					int attrWeak = 1;
					int attrResist = 2;
					int attrNullify = 3;
					int attrAbsorb = 4;
					int damageType = 0;
					// Weak attributes show damage type 4 and resisted ones type 5; normal,
					// nullified and absorbed hits all use type 0.
					if (attrCheck == attrNormal || attrCheck == attrNullify || attrCheck == attrAbsorb)
					{
						damageType = 0;
					}
					if (attrCheck == attrWeak)
					{
						damageType = 4;
					}
					if (attrCheck == attrResist)
					{
						damageType = 5;
					}
					target.AddCommandDamage(damage, damageType);
				}
				else if (skill.type_ == 1)
				{
					errLine_ = 6;
					// Heal is the skill value plus the user's param -1, at least 1, times 90..110
					// percent. With event flag 13 it also adds that param as a percent and Lv/2*3:
					// 40 becomes 44 and then 74 at level 21 with param 10.
					int heal = skill.GetEffectNum() + user.model_.GetParam(-1);
					if (heal == 0)
					{
						heal = 1;
					}
					int point = heal * AppData.GetRand(90, 110) / 100;
					if (apdat_.player_.CheckEventFlag(13))
					{
						point += point * user.model_.GetParam(-1) / 100;
						point += user.model_.Lv_ / 2 * 3;
					}
					target.AddCommandHeal(point);
				}
				else if (skill.type_ == 2)
				{
					errLine_ = 6;
					int revive = skill.GetEffectNum();
					if (revive == 0)
					{
						revive = 1;
					}
					target.AddCommandRevive(revive);
				}
				else if (skill.type_ == 3 || skill.type_ == 4 || skill.type_ == 5 || skill.type_ == 6)
				{
					errLine_ = 7;
					// Cure skill types 3, 6, 5 and 4 map to status 0, 1, 2 and 3; inflict types 7,
					// 10, 9 and 8 below use the same mapping.
					int stateErr = -1;
					if (skill.type_ == 3)
					{
						stateErr = 0;
					}
					if (skill.type_ == 6)
					{
						stateErr = 1;
					}
					if (skill.type_ == 5)
					{
						stateErr = 2;
					}
					if (skill.type_ == 4)
					{
						stateErr = 3;
					}
					target.AddCommandAntiStateErr(stateErr);
				}
				else if (skill.type_ == 7 || skill.type_ == 8 || skill.type_ == 9 || skill.type_ == 10)
				{
					errLine_ = 8;
					int stateErr = -1;
					if (skill.type_ == 7)
					{
						stateErr = 0;
					}
					if (skill.type_ == 10)
					{
						stateErr = 1;
					}
					if (skill.type_ == 9)
					{
						stateErr = 2;
					}
					if (skill.type_ == 8)
					{
						stateErr = 3;
					}
					target.AddCommandStateErr(stateErr, skill.GetEffectNum());
				}
				else if (skill.type_ == 11 || skill.type_ == 12 || skill.type_ == 13)
				{
					errLine_ = 9;
					// Buff types 11, 12 and 13 raise params 2, 3 and 4; event flag 13 adds the
					// user's param -1 as a percent plus Lv/5*2. Debuff types 14, 15 and 16 below
					// apply the same amount as a negative change.
					int param = -1;
					if (skill.type_ == 11)
					{
						param = 2;
					}
					if (skill.type_ == 12)
					{
						param = 3;
					}
					if (skill.type_ == 13)
					{
						param = 4;
					}
					int up = skill.GetEffectNum();
					if (apdat_.player_.CheckEventFlag(13))
					{
						up += up * user.model_.GetParam(-1) / 100;
						up += user.model_.Lv_ / 5 * 2;
					}
					target.AddCommandStateUp(param, up);
				}
				else if (skill.type_ == 14 || skill.type_ == 15 || skill.type_ == 16)
				{
					errLine_ = 10;
					int param = -1;
					if (skill.type_ == 14)
					{
						param = 2;
					}
					if (skill.type_ == 15)
					{
						param = 3;
					}
					if (skill.type_ == 16)
					{
						param = 4;
					}
					int down = skill.GetEffectNum();
					if (apdat_.player_.CheckEventFlag(13))
					{
						down += down * user.model_.GetParam(-1) / 100;
						down += user.model_.Lv_ / 5 * 2;
					}
					target.AddCommandStateUp(param, -down);
				}
				else if (skill.type_ == 17)
				{
					target.AddCommandStateAllHeal();
				}
				else if (skill.type_ == 18)
				{
					target.AddCommandAuraUp(skill.GetEffectNum());
				}
			}
		}

		public void SetStageFade(int type)
		{
			// Setting NONE also resets the fade frame, so the next fade starts from clear.
			stageFadeMode_ = type;
			if (type == STAGE_FADE_NONE)
			{
				stageFadeFrame_ = 0;
			}
		}

		private void UpdataStageFade()
		{
			// The frame moves one step per update within 0..5: up while fading out, down while
			// fading in.
			int maxFrame = 5;
			if (stageFadeMode_ == STAGE_FADE_OUT)
			{
				stageFadeFrame_++;
				if (maxFrame < stageFadeFrame_)
				{
					stageFadeFrame_ = maxFrame;
				}
			}
			else if (stageFadeMode_ == STAGE_FADE_IN)
			{
				stageFadeFrame_--;
				if (stageFadeFrame_ < 0)
				{
					stageFadeFrame_ = 0;
				}
			}
		}

		private void DrawStageFade(Graphics g, int x, int y, int w, int h)
		{
			if (stageFadeMode_ == STAGE_FADE_NONE)
			{
				return;
			}
			int maxFrame = 5;
			// The overlay alpha eases from 0 to 128 over 5 frames, so the stage is darkened by at
			// most half.
			int alpha = Graph.Easing(0, 128, maxFrame, stageFadeFrame_, 0);
			if (alpha != 0)
			{
				g.SetRenderMode(1, alpha, 255 - alpha);
				g.SetColor(0, 0, 0);
				g.FillRect(x, y, w, h);
				g.SetRenderMode();
			}
		}

		private void LoadResource()
		{
			// Reloads the battle UI from record 17, then the four stage layers from records 13 to
			// 16, named with the two-digit stage id, so id 7 gives img07.inf and seb07.inf. An id
			// of -1 leaves that layer null.
			if (resBattle_ != null)
			{
				resBattle_.Dispose();
			}
			resBattle_ = new ResourceManager(null, null, null, null, null, null, null);
			resBattle_.Load(RecordStore.ReadRecord(1, 17), 3);
			Stage stage = apdat_.stageList_[course_.battleBack_];
			ResourceManager[] resources = new ResourceManager[] { resFar_, resGround_, resLeft_, resNear_ };
			int[][] resData = new int[][]
			{
				new int[] { stage.farID_, 13 },
				new int[] { stage.groundID_, 14 },
				new int[] { stage.leftID_, 15 },
				new int[] { stage.nearID_, 16 }
			};
			for (int i = 0; i < resources.Length; i++)
			{
				if (resources[i] != null)
				{
					resources[i].Dispose();
				}
				resources[i] = null;
				if (resData[i][0] != -1)
				{
					string no = StringUtil.FormatString(string.Empty + resData[i][0], 2, '0');
					resources[i] = new ResourceManager("img" + no + ".inf", "seb" + no + ".inf", null, null, null, null, null);
					resources[i].Load(RecordStore.ReadRecord(1, resData[i][1]), 3);
				}
				// The array holds copies of the field references, so each new layer is written
				// back to its field by index.
				if (i == 0)
				{
					resFar_ = resources[i];
				}
				if (i == 1)
				{
					resGround_ = resources[i];
				}
				if (i == 2)
				{
					resLeft_ = resources[i];
				}
				if (i == 3)
				{
					resNear_ = resources[i];
				}
			}
		}

		public override bool Finish()
		{
			errFunc_ = 20;
			errLine_ = 0;
			base.Finish();
			errFunc_ = 21;
			// Captured models replace the player's captureEnemy_ list. The box is walked from the
			// back, so they are added in reverse capture order.
			apdat_.player_.captureEnemy_.RemoveAllElements();
			for (int i = captureBox_.Size() - 1; 0 <= i; i--)
			{
				Fighter fighter = (Fighter)captureBox_.ElementAt(i);
				apdat_.player_.captureEnemy_.AddElement(fighter.model_);
				captureBox_.RemoveElementAt(i);
			}
			errFunc_ = 22;
			if (resFar_ != null)
			{
				resFar_.Dispose();
			}
			resFar_ = null;
			if (resGround_ != null)
			{
				resGround_.Dispose();
			}
			resGround_ = null;
			if (resLeft_ != null)
			{
				resLeft_.Dispose();
			}
			resLeft_ = null;
			if (resNear_ != null)
			{
				resNear_.Dispose();
			}
			resNear_ = null;
			if (resBattle_ != null)
			{
				resBattle_.Dispose();
			}
			resBattle_ = null;
			errFunc_ = 23;
			// Every fighter on both sides is disposed; force_ is then null, so no other member
			// that reads force_ may run after Finish.
			for (int f = 0; f < force_.Length; f++)
			{
				for (int i = 0; i < force_[f].Size(); i++)
				{
					Fighter fighter = (Fighter)force_[f].ElementAt(i);
					fighter.Dispose();
				}
				force_[f].RemoveAllElements();
			}
			force_ = null;
			return true;
		}

		public override bool Resume()
		{
			base.Resume();
			return true;
		}

		public bool IsHighSpeed()
		{
			// True only during actions, while cancel is held or auto battle is on.
			return state_ == STATE_ACTION && (frameSkip_ || autoBattle_);
		}

		public void DrawAutoBattle(Graphics g, int x, int y, int w, int h)
		{
			// Drawing path for the battle held as the player's frmBattle_: the stage is drawn
			// straight into g, at full width, without the panels, and the fade covers the whole
			// screen.
			errFunc_ = 21;
			errLine_ = 0;
			try
			{
				base.Draw(g);
				if (state_ == STATE_BATTLE_IN)
				{
					if (processStep_ == 3)
					{
						errLine_ = 7;
						DrawAutoBattleStage(g, x, y);
					}
					errLine_ = 8;
				}
				else
				{
					errLine_ = 9;
					DrawAutoBattleStage(g, x, y);
				}
				if (0 < command_.Size())
				{
					errLine_ = 10;
					BattleCommand command = (BattleCommand)command_.FirstElement();
					command.focusPoint_.RemoveAllElements();
				}
				errLine_ = 11;
				if (fadeType_ != -1)
				{
					int alpha = 0;
					if (fadeType_ == 1)
					{
						alpha = Graph.Easing(0, 255, 5, fadeFrame_, 0);
					}
					else
					{
						alpha = Graph.Easing(255, 0, 5, fadeFrame_, 0);
					}
					if (alpha != 0)
					{
						g.SetRenderMode(1, alpha, 255 - alpha);
						g.SetColor(0, 0, 0);
						g.FillRect(0.0f, 0.0f, (float)view_.GetGameWidth(), (float)view_.GetGameHeight());
						g.SetRenderMode();
					}
				}
			}
			finally
			{
				g.ClearImageClip();
			}
		}

		private void DrawAutoBattleStage(Graphics g, int ofx, int ofy)
		{
			try
			{
				errFunc_ = 7;
				errLine_ = 0;
				ClearZSortObjects();
				errLine_ = 1;
				int[] backColor = apdat_.frmGame_.GetBackColor();
				int skyR = backColor[0];
				int skyG = backColor[1];
				int skyB = backColor[2];
				for (int i = 0; i < 44; i += 2)
				{
					int r = Graph.Easing(skyR, skyR - 44, 44, i, 30);
					int gr = Graph.Easing(skyG, skyG - 80, 44, i, 30);
					int b = Graph.Easing(skyB, skyB - 44, 44, i, 30);
					r = (r < 0) ? 0 : r;
					gr = (gr < 0) ? 0 : gr;
					b = (b < 0) ? 0 : b;
					g.SetColor(r, gr, b);
					g.FillRect(0, ofy + i, view_.GetGameWidth(), 4);
				}
				errLine_ = 2;
				g.SetRenderMode(1, 216, 39);
				DrawRepeat(g, resFar_, 0, ofx + farPos_, ofy + 43);
				g.SetRenderMode();
				DrawRepeat(g, resGround_, 0, ofx + groundPos_, ofy + 43);
				errLine_ = 3;
				// The left sprite never starts right of x 0.
				resLeft_.DrawSeb(g, (0 < ofx + groundPos_) ? 0 : ofx + groundPos_, ofy + 81, 0);
				errLine_ = 4;
				apdat_.frmGame_.DrawSky(g, 100);
				errLine_ = 5;
				DrawStageFade(g, 0, ofy, view_.GetGameWidth(), 113);
				// Centres the 240-pixel battle area in the width left after two side soft keys:
				// width 480 with 40-pixel keys gives (480-80-240)/2 = 80.
				int enemyForceBase = ofx + ((view_.GetGameWidth() - view_.GetSideSoftWidth() * 2 - 240) / 2);
				for (int forceID = force_.Length - 1; 0 <= forceID; forceID--)
				{
					errLine_ = 6;
					Vector wFoece = force_[forceID];
					for (int i = 0; i < wFoece.Size(); i++)
					{
						errLine_ = 7;
						Fighter fighter = (Fighter)wFoece.ElementAt(i);
						if (fighter.IsDead())
						{
							continue;
						}
						int px = 0;
						int py = 0;
						if (forceID == 0)
						{
							px = nearPos_;
							py += IsExAutoBattle() ? 0 : fighter.model_.size_ * 12;
						}
						if (forceID == 1)
						{
							px = groundPos_;
						}
						errLine_ = 8;
						// Objects are moved up by TOP_HEIGHT because this view has no top panel.
						AddZObj((forceID == 0) ? 0 : 1, i, fighter.z_,
							px + enemyForceBase, py + (ofy - TOP_HEIGHT));
						if (fighter.throwItemIndex_ != -1)
						{
							errLine_ = 9;
							AddZObj(4, fighter.throwItemIndex_, fighter.throwItemZ_,
								fighter.throwItemX_ + enemyForceBase,
								fighter.throwItemY_ + (ofy - TOP_HEIGHT),
								fighter.throwItemEatRatio_);
						}
					}
				}
				errLine_ = 10;
				for (int i = skillEffect_.Size() - 1; 0 <= i; i--)
				{
					SkillEffect work = (SkillEffect)skillEffect_.ElementAt(i);
					AddZObj(2, i, work.z_, enemyForceBase, ofy - TOP_HEIGHT);
				}
				errLine_ = 11;
				errLine_ = 12;
				RegistZsortEffect(enemyForceBase, ofy - TOP_HEIGHT);
				errLine_ = 13;
				ZSort();
				errLine_ = 14;
				DrawZSort(g);
				errLine_ = 15;
				if (0 < flash_)
				{
					flash_--;
					g.SetColor(255, 255, 255);
					g.SetRenderMode(1, 128, 127);
					g.FillRect(0, ofy, view_.GetGameWidth(), 112);
					g.SetRenderMode();
				}
				if (timeZone_ != -1)
				{
					apdat_.resGame_.DrawSeb(g, ofx + 4, ofy + 4, 12, timeZone_);
				}
			}
			catch (Exception e)
			{
				if (Config.DEBUG)
				{
					Log.Info(e);
				}
			}
		}

		public bool IsExAutoBattle()
		{
			// True when this instance is the battle stored in the player's frmBattle_, which is
			// the check behind every ex-auto branch in this class.
			return ReferenceEquals(apdat_.player_.frmBattle_, this);
		}

		public void Save(OutputStream os)
		{
			// The field order must match Load exactly. The course is written as a list index, or
			// as its four fields when it has no area. Players are written in full and force_[0] as
			// indexes into playerAllForce_; enemies are written in full.
			sbyte isArea = (course_.GetArea() != null) ? (sbyte)0 : (sbyte)1;
			StreamUtil.WriteByte(os, isArea);
			if (isArea == 0)
			{
				StreamUtil.WriteInt(os, AppData.IndexOf(apdat_.courseList_, course_));
			}
			else
			{
				StreamUtil.WriteInt(os, course_.areaTmpLv_);
				StreamUtil.WriteInt(os, course_.attribute_);
				StreamUtil.WriteInt(os, course_.battleBack_);
				StreamUtil.WriteInt(os, course_.areaIndex_);
			}
			StreamUtil.WriteInt(os, AppData.IndexOf(apdat_.groupList_, group_));
			StreamUtil.WriteInt(os, playerAllForce_.Size());
			for (int i = 0; i < playerAllForce_.Size(); i++)
			{
				Fighter fighter = (Fighter)playerAllForce_.ElementAt(i);
				fighter.Save(os);
			}
			StreamUtil.WriteInt(os, force_[0].Size());
			for (int i = 0; i < force_[0].Size(); i++)
			{
				Fighter fighter = (Fighter)force_[0].ElementAt(i);
				StreamUtil.WriteInt(os, playerAllForce_.IndexOf(fighter));
			}
			StreamUtil.WriteInt(os, force_[1].Size());
			for (int i = 0; i < force_[1].Size(); i++)
			{
				Fighter fighter = (Fighter)force_[1].ElementAt(i);
				fighter.Save(os);
			}
			StreamUtil.WriteInt(os, process_.Size());
			for (int i = 0; i < process_.Size(); i++)
			{
				Fighter fighter = (Fighter)process_.ElementAt(i);
				// Each acting fighter is written as one index per side, with -1 for the side it is
				// not on.
				for (int forceID = 0; forceID < force_.Length; forceID++)
				{
					StreamUtil.WriteInt(os, force_[forceID].IndexOf(fighter));
				}
			}
			StreamUtil.WriteInt(os, state_);
			StreamUtil.WriteInt(os, processStep_);
			StreamUtil.WriteInt(os, farPos_);
			StreamUtil.WriteInt(os, groundPos_);
			StreamUtil.WriteInt(os, nearPos_);
			StreamUtil.WriteInt(os, telop_.Size());
			for (int i = 0; i < telop_.Size(); i++)
			{
				object[] work = (object[])telop_.ElementAt(i);
				StreamUtil.WriteString(os, (string)work[0]);
				StreamUtil.WriteInt(os, ((int[])work[1])[0]);
			}
			StreamUtil.WriteInt(os, loopFrame_);
			StreamUtil.WriteInt(os, totalExp_);
			StreamUtil.WriteInt(os, fadeFrame_);
			StreamUtil.WriteInt(os, fadeType_);
			StreamUtil.WriteBoolean(os, autoBattle_);
			StreamUtil.WriteBoolean(os, drawRefreshCansel_);
			StreamUtil.WriteInt(os, endState_);
			ext.util.Lib.WriteIntArray(os, sound_);
			StreamUtil.WriteBoolean(os, battleIntroBgm_);
			StreamUtil.WriteInt(os, effect_.Size());
			for (int i = 0; i < effect_.Size(); i++)
			{
				ext.util.Lib.WriteIntArray(os, (int[])effect_.ElementAt(i));
			}
			StreamUtil.WriteInt(os, enemyNumbar_.Size());
			for (int i = 0; i < enemyNumbar_.Size(); i++)
			{
				StreamUtil.WriteInt(os, ((int[])enemyNumbar_.ElementAt(i))[0]);
			}
			StreamUtil.WriteInt(os, insertScriptIndex_);
			StreamUtil.WriteInt(os, script_.Size());
			for (int i = 0; i < script_.Size(); i++)
			{
				ext.util.Lib.WriteIntArray(os, (int[])script_.ElementAt(i));
			}
			StreamUtil.WriteInt(os, skillEffect_.Size());
			for (int i = 0; i < skillEffect_.Size(); i++)
			{
				SkillEffect work = (SkillEffect)skillEffect_.ElementAt(i);
				work.Save(os);
			}
			StreamUtil.WriteInt(os, captureBox_.Size());
			for (int i = 0; i < captureBox_.Size(); i++)
			{
				// A captured fighter still on the enemy side is written as its index; one already
				// removed is written as -1 followed by the full fighter.
				int index = force_[1].IndexOf(captureBox_.ElementAt(i));
				StreamUtil.WriteInt(os, index);
				if (index == -1)
				{
					Fighter fighter = (Fighter)captureBox_.ElementAt(i);
					fighter.Save(os);
				}
			}
			StreamUtil.WriteBoolean(os, friend_);
			StreamUtil.WriteInt(os, firstActionState_);
			StreamUtil.WriteBoolean(os, frameSkip_);
			StreamUtil.WriteInt(os, flash_);
			StreamUtil.WriteInt(os, timeZone_);
			StreamUtil.WriteInt(os, stageFadeMode_);
			StreamUtil.WriteInt(os, stageFadeFrame_);
			StreamUtil.WriteInt(os, stateErrReturnchar_);
			ext.util.Lib.WriteIntArray(os, battleIn_);
			StreamUtil.WriteInt(os, battleInFrame_);
		}

		public void Load(InputStream stream)
		{
			// Singletons are fetched first, because Fighter.Load and LoadResource use them.
			// loadLine records how far reading got, for the debug log before the exception is
			// rethrown.
			apdat_ = AppData.GetInstance();
			canvas_ = Canvas.GetInstance();
			view_ = GameView.GetInstance();
			pad_ = GamePad.GetInstance();
			int loadLine = -1;
			try
			{
				sbyte isArea = StreamUtil.ReadByte(stream);
				if (isArea == 0)
				{
					course_ = apdat_.courseList_[StreamUtil.ReadInt(stream)];
				}
				else
				{
					course_ = new data.Course();
					course_.areaTmpLv_ = StreamUtil.ReadInt(stream);
					course_.attribute_ = StreamUtil.ReadInt(stream);
					course_.battleBack_ = StreamUtil.ReadInt(stream);
					course_.areaIndex_ = StreamUtil.ReadInt(stream);
				}
				loadLine = 0;
				group_ = apdat_.groupList_[StreamUtil.ReadInt(stream)];
				loadLine = 1;
				force_ = new Vector[2];
				force_[0] = new Vector();
				force_[1] = new Vector();
				int num = StreamUtil.ReadInt(stream);
				playerAllForce_ = new Vector();
				for (int i = 0; i < num; i++)
				{
					Fighter fighter = new Fighter();
					fighter.Load(stream, this);
					playerAllForce_.AddElement(fighter);
				}
				loadLine = 2;
				num = StreamUtil.ReadInt(stream);
				for (int i = 0; i < num; i++)
				{
					force_[0].AddElement(playerAllForce_.ElementAt(StreamUtil.ReadInt(stream)));
				}
				num = StreamUtil.ReadInt(stream);
				for (int i = 0; i < num; i++)
				{
					Fighter fighter = new Fighter();
					fighter.Load(stream, this);
					force_[1].AddElement(fighter);
				}
				loadLine = 3;
				num = StreamUtil.ReadInt(stream);
				process_ = new Vector();
				for (int i = 0; i < num; i++)
				{
					for (int j = 0; j < force_.Length; j++)
					{
						int index = StreamUtil.ReadInt(stream);
						// Negative indexes are skipped, so each acting fighter is restored from
						// the side it was on.
						if (index < 0)
						{
							continue;
						}
						process_.AddElement(force_[j].ElementAt(index));
					}
				}
				loadLine = 4;
				state_ = StreamUtil.ReadInt(stream);
				processStep_ = StreamUtil.ReadInt(stream);
				farPos_ = StreamUtil.ReadInt(stream);
				groundPos_ = StreamUtil.ReadInt(stream);
				nearPos_ = StreamUtil.ReadInt(stream);
				num = StreamUtil.ReadInt(stream);
				telop_ = new Vector();
				for (int i = 0; i < num; i++)
				{
					string str = StreamUtil.ReadString(stream);
					//テロップ
					int y = StreamUtil.ReadInt(stream);
					telop_.AddElement(new object[] { str, new int[] { y } });
				}
				loadLine = 5;
				loopFrame_ = StreamUtil.ReadInt(stream);
				totalExp_ = StreamUtil.ReadInt(stream);
				fadeFrame_ = StreamUtil.ReadInt(stream);
				fadeType_ = StreamUtil.ReadInt(stream);
				autoBattle_ = StreamUtil.ReadBoolean(stream);
				loadLine = 6;
				drawRefreshCansel_ = StreamUtil.ReadBoolean(stream);
				endState_ = StreamUtil.ReadInt(stream);
				sound_ = ext.util.Lib.ReadIntArray(stream);
				battleIntroBgm_ = StreamUtil.ReadBoolean(stream);
				num = StreamUtil.ReadInt(stream);
				effect_ = new Vector();
				for (int i = 0; i < num; i++)
				{
					effect_.AddElement(ext.util.Lib.ReadIntArray(stream));
				}
				num = StreamUtil.ReadInt(stream);
				enemyNumbar_ = new Vector();
				for (int i = 0; i < num; i++)
				{
					int id = StreamUtil.ReadInt(stream);
					enemyNumbar_.AddElement(new int[] { id });
				}
				insertScriptIndex_ = StreamUtil.ReadInt(stream);
				num = StreamUtil.ReadInt(stream);
				script_ = new Vector();
				for (int i = 0; i < num; i++)
				{
					script_.AddElement(ext.util.Lib.ReadIntArray(stream));
				}
				loadLine = 7;
				num = StreamUtil.ReadInt(stream);
				skillEffect_ = new Vector();
				for (int i = 0; i < num; i++)
				{
					SkillEffect obj = new SkillEffect();
					obj.Load(stream);
					skillEffect_.AddElement(obj);
				}
				loadLine = 8;
				num = StreamUtil.ReadInt(stream);
				captureBox_ = new Vector();
				for (int i = 0; i < num; i++)
				{
					int index = StreamUtil.ReadInt(stream);
					if (index == -1)
					{
						Fighter fighter = new Fighter();
						fighter.Load(stream, this);
						captureBox_.AddElement(fighter);
					}
					else
					{
						captureBox_.AddElement(force_[1].ElementAt(index));
					}
				}
				friend_ = StreamUtil.ReadBoolean(stream);
				loadLine = 9;
				firstActionState_ = StreamUtil.ReadInt(stream);
				frameSkip_ = StreamUtil.ReadBoolean(stream);
				flash_ = StreamUtil.ReadInt(stream);
				timeZone_ = StreamUtil.ReadInt(stream);
				stageFadeMode_ = StreamUtil.ReadInt(stream);
				stageFadeFrame_ = StreamUtil.ReadInt(stream);
				stateErrReturnchar_ = StreamUtil.ReadInt(stream);
				battleIn_ = ext.util.Lib.ReadIntArray(stream);
				battleInFrame_ = StreamUtil.ReadInt(stream);
				loadLine = 10;
				// Resources are loaded last, after course_ is known; Init is then expected with
				// initCansel_ set so setup is not repeated.
				LoadResource();
			}
			catch (Exception e)
			{
				if (Config.DEBUG)
				{
					Log.Info(e);
					Log.Info("errLine=" + loadLine, null);
				}
				throw e;
			}
		}

		public override int GetTouchValue(int type, int index)
		{
		    // Only the high 16 bits of the type are compared. The masked value 1638400 returns the
		    // active command's focus_, or -1 when no command is active.
		    type = (int) ((long) type & 0xffff0000L);
		    switch (type) {
		    case 1638400:
		        if (0 < command_.Size()) {
		            BattleCommand com = (BattleCommand) command_.FirstElement();
		            return com.focus_;
		        }
		        return -1;
		    }
			return base.GetTouchValue(type, index);
		}

		public override void SetTouchValue(int type, int value) {
		    // The active command gets the first chance to take the value; the base class handles
		    // it when there is no command or the command rejects it.
		    type = (int)((long) type & 0xffff0000L);
		    BattleCommand com = null;
		    if (0 < command_.Size()) {
		        com = (BattleCommand) command_.FirstElement();
		    }
		    if (com == null || !com.SetTouchValue(type, value)) {
		        base.SetTouchValue(type, value);
		    }
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// BGM rows, each [first, second]; sound_ takes row 0 when changeBgm_ is nonzero and row 1
		/// otherwise.
		/// </summary>
		private static int[][] SoundList = new int[][]
		{
			new int[] { 2, 1 }, new int[] { 2, 0 },
		};

		//ウェイト透明化後点滅カウントだけ反映.
		public static int flash_ = 0;

		private static readonly int[] TJumpTable =
		{
			0, 3, 5, 8, 8, 5, 3
		};

		private static readonly int[] TJumpTable2 =
		{
			0, 6, 8, 10, 11, 11, 10, 8, 6, 2, 1, 2, 3, 2, 1
		};

		/// <summary>
		/// Animation table for damage numbers; its length also sets the frames per digit in
		/// UpdataEffect's end frame.
		/// </summary>
		private static readonly int[] damageTable = { 1, 1, 0, 0 };
	}
}
