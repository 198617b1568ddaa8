/*
 * Runs the main play screen as a state machine over state_ (main view, build, destruct, map
 * select, world map, road build, replace) and a view mode_ (island map or world map). Update()
 * handles pending dialogs and timers, then calls _update() once or twice per frame to advance
 * humans, vehicles, sailing encounters, trophy animations and the game clock; Key() reads input
 * only on the first pass. Touch events go through OnTouchCamera(), which moves the camera, the
 * cursor and the drag positions that the key handlers and hit tests read back through
 * GetDrugPos(). Draw() shows two offscreens, the world view and the top info bar. The world view
 * is painted by DrawOffscreen or DrawOffscreenMap over a background from UpdateOffscreen. Bottom
 * bars, resource counters, the sailing strip and the map selector are drawn on top of both.
 */
using java.util;
using java.lang;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.io;
using kairo.unity.util;
using kairo.unity.surface;
using kairo.unity.graph;
using kairo.unity.math;
using kairo.unity.m3d4.util3d;
using data;
using main;
using surface;
using game;
using cfg;
using system.form;
using kairo.common.cfg;

namespace form
{
	/// <summary>
	/// Screen form that owns the play camera, the cursor, the build, destruct and replace sub-modes
	/// and the sailing strip; it reads and writes game state through apdat_ and its player_.
	/// </summary>
	public class GameForm : MyFormBase
	{
		/// <summary>
		/// State values index softLabels_ directly, so they must stay 0 to 6 and keep this order.
		/// </summary>
		public const int STATE_MAIN = 0;

		public const int STATE_BUILD = 1;

		public const int STATE_DESTRUCT = 2;

		public const int STATE_MAP_SELECT = 3;

		public const int STATE_MAP = 4;

		public const int STATE_BUILD_ROAD = 5;

		public const int STATE_REPLACE = 6;

		/// <summary>
		/// Current sub-mode; change it through ChangeState so drag positions, focus and soft labels
		/// are reset with it.
		/// </summary>
		public int state_ = STATE_MAIN;

		private const int MAIN_VIEW_X = 0;

		private const int MAIN_VIEW_Y = 25;

		private const int MAIN_VIEW_W = 240;

		private const int MAIN_VIEW_H = 215;

		private const int MAP_VIEW_X = 0;

		private const int MAP_VIEW_Y = 25;

		private const int MAP_VIEW_W = 240;

		private const int MAP_VIEW_H = 215;

		public const int BOTTOM_INFO_BAR = 0;

		/// <summary>
		/// Index into apdat_.chipModel_ for the model being built, or in destruct mode the value
		/// passed to DestructMode; build and destruct both read chipModel_[buildNo_] without a
		/// range check.
		/// </summary>
		private int buildNo_;

		/// <summary>
		/// Counts 0 to 19 while a build or replace cursor is shown; the preview model is drawn only
		/// while it is below 10, giving a 10-frame on, 10-frame off blink.
		/// </summary>
		private int constructBlinkWait_ = 0;

		public int buildEffectX_;

		public int buildEffectY_;

		/// <summary>
		/// Frames left of the cooldown after building or destructing at (buildEffectX_,
		/// buildEffectY_); set to 40 after an action and cleared as soon as the cursor leaves that
		/// cell.
		/// </summary>
		public int buildEffectWait_ = 0;

		public bool isShowMainMenu_ = false;

		/// <summary>
		/// Set by every draw of the main area or world map so the next offscreen render repaints;
		/// DynamicRender clears it after painting.
		/// </summary>
		private bool requestUpdateOffscreen_;

		/// <summary>
		/// Top-left of the visible world region in world pixels; VIEW_X - camX_ is the draw offset
		/// used throughout the painters.
		/// </summary>
		public int camX_;

		public int camY_;

		/// <summary>
		/// Camera position at the last background repaint; UpdateOffscreen compares it with
		/// camX_/camY_ to find the scroll delta, and int.MaxValue forces a full repaint.
		/// </summary>
		private int qCamX_;

		private int qCamY_;

		/// <summary>
		/// Cell where a two-tap road or road-removal line started, or -1 when none is pending;
		/// GetBuildRoadList builds the line from here to the pointer cell.
		/// </summary>
		private int buildRoadStartX_ = -1;

		private int buildRoadStartY_ = -1;

		private const int CURSOR_HIDE_WAIT = 40;

		/// <summary>
		/// Cursor speed factor between 1 and 2, derived in MoveCursor from the time between Key()
		/// calls.
		/// </summary>
		public float cursorAccel_ = 1f;

		/// <summary>
		/// Consecutive frames a direction has been held; selects the speed tier in MoveCursor and
		/// returns to 0 on release.
		/// </summary>
		private int cursorPressCnt_ = 0;

		/// <summary>
		/// Frames the cursor and its info bar stay visible after the cursor last moved; set to
		/// CURSOR_HIDE_WAIT on movement and counted down otherwise.
		/// </summary>
		private int cursorHideWait_ = 0;

		/// <summary>
		/// Cursor position on the world map; the island map cursor is kept in player_ instead.
		/// </summary>
		public int mapCursorX_;

		public int mapCursorY_;

		/// <summary>
		/// Last date, time and money drawn in the top bar; InitOffscreen sets them to -1 so the
		/// next UpdateOffscreenTopBar call always redraws.
		/// </summary>
		private int offYear_;

		private int offMonth_;

		private int offHour_;

		private int offMin_;

		private long offMoney_;

		/// <summary>
		/// Set during DrawOffscreen and read by DrawMainArea in the same frame to choose between
		/// the bottom chip bar and the human info bar; MakeOffscreen clears both.
		/// </summary>
		private bool drawBottomChipInfoFlag_;

		private bool drawHumanInfoFlag_;

		public int[] i4_ = new int[4];

		/// <summary>
		/// Background color last used to fill the offscreen; a difference from GetBackColor marks
		/// the background for a full repaint in UpdateOffscreen.
		/// </summary>
		public int[] backColor_ = new int[] { 255, 0, 255 };

		public const int SCR_EVENT = 0;

		public const int SCR_WAIT = 1;

		public const int SCR_SCENE = 2;

		public const int SCR_FADE = 3;

		public const int SCR_CHANGE_FORM = 4;

		public const int SCR_SPECIAL = 5;

		/// <summary>
		/// Queue of int[] commands whose first element is one of the SCR_ codes, filled by the
		/// AddCommand methods.
		/// </summary>
		public Vector script_;

		public bool sceneMode_ = false;

		/// <summary>
		/// Function and step markers updated as drawing and updating progress; ToString and the
		/// error log in Draw report them to show where a failure happened.
		/// </summary>
		private int errFunc_ = 0;

		private int errLine_ = 0;

		public SubForm menu_;

		public int frame_;

		public int loopCounter_;

		/// <summary>
		/// Guards the one-time setup in Init (zoom, orientation, touch value) across later Init
		/// calls.
		/// </summary>
		private bool init_ = false;

		private const int DLGID_TESTLIMIT = 100;

		public const int DLGID_USE_COIN = 99;

		public const int DLGID_GOTO_COIN_SHOP = 98;

		public const int FADE_NONE = -1;

		public const int FADE_IN = 0;

		public const int FADE_OUT = 1;

		/// <summary>
		/// Frames elapsed in the current fade; Update ends the fade once it passes FADE_MAX_FRAME.
		/// </summary>
		private int fadeFrame_ = 0;

		private int fadeType_;

		private const int FADE_MAX_FRAME = 5;

		/// <summary>
		/// Human followed by touch or cursor, or null; cleared whenever another form is on top or
		/// the human leaves the current map.
		/// </summary>
		public Human focus_;

		public bool trackingFocus_;

		private int focusWait_;

		public const int MODE_MAIN = 0;

		public const int MODE_MAP = 1;

		public int mode_ = 0;

		/// <summary>
		/// Selection index saved by a touch on the map selector so Key can compare the new choice
		/// with the one from before the touch; -1 when unused.
		/// </summary>
		private int mapChangeSelectOld_ = -1;

		private int mapChangeSelect_;

		private Vector3D[] showTriangle_;

		/// <summary>
		/// Stage of the time-of-day music change in PlayBGM: 0 watching for a new time zone, 1
		/// fading out, 2 fading in.
		/// </summary>
		private int bgmStep_;

		private int bgmOldTimeZone_ = -1;

		private int bgmFadeFrame_ = -1;

		private int bgmIndex_ = -1;

		private bool firstIntro_;

		public const int CAMERA_MODE_NORMAL = 0;

		public const int CAMERA_MODE_PURSUIT = 1;

		public int cameraMode_ = CAMERA_MODE_NORMAL;

		/// <summary>
		/// Choices shown in the map selector, {0, 1} or {0, 1, 2}; each value equals its index,
		/// which Key and DrawMapSelect rely on when comparing indices with values.
		/// </summary>
		private int[] mapSelectList_;

		private const int SHOW_NAME_TIME = 60;

		/// <summary>
		/// Frames left to show the island name banner; ChangeState sets it to SHOW_NAME_TIME when
		/// the current map is not home.
		/// </summary>
		private int showIslandNameTime_ = 0;
		private int oldGameWidth_;
		private int oldGameHeight_;

		/// <summary>
		/// Game size seen by the last _draw; a change re-centers the world map camera on the world
		/// cursor.
		/// </summary>
		private int oldDrawAreaW_ = -1;
		private int oldDrawAreaH_ = -1;

		/// <summary>
		/// Zoom in percent for the island map, where 100 shows one world pixel per screen pixel;
		/// GetScale returns 100 on the world map whatever this holds.
		/// </summary>
		public int scale_;

		/// <summary>
		/// Raw pinch accumulator kept in [scale min, scale max + PINCH_SACLE_PADDING]; values above
		/// 100 lose the padding before becoming the zoom, so pinch values 100 to 140 all give 100.
		/// </summary>
		public int pinchScaleValue_;

		public const int PINCH_SACLE_PADDING = 40;

		/// <summary>
		/// World view offscreen, sized by GetLayout and painted through DynamicRender.
		/// </summary>
		public Offscreen imgGameScreen_;

		/// <summary>
		/// Top info bar offscreen, 32 pixels high, painted through DynamicRenderTop.
		/// </summary>
		public Offscreen imgGameScreenTop_;

		public bool buildTrackX_;

		public bool buildTrachY_;

		public bool isBuildTrack_;

		public int buildDownX_;

		public int buildDownY_;

		public bool buildLock_;

		/// <summary>
		/// Frames since a build-cell drag started; the edge arrows in DrawMainArea fade out after
		/// 20 frames.
		/// </summary>
		public int touchBuildDragFrame_;

		public bool touchSkip_;

		/// <summary>
		/// Set when a touch starts in main or map state; the first drag or key move then re-centers
		/// the cursor on the camera before moving it.
		/// </summary>
		public bool touchCursorRevision_;

		/// <summary>
		/// Raised by ProgressTime when the hour changes to a multiple of 8; Update saves once and
		/// clears it.
		/// </summary>
		public bool autoSave_;

		private int buildTouchFrame_;

		internal bool marketCheck_ = false;

		/// <summary>
		/// Time of the previous Key() call in milliseconds; diffKeyTime_ holds the gap, clamped to
		/// 0..1000.
		/// </summary>
		internal long lastKeyTime_ = 0L;

		internal long diffKeyTime_ = 0L;

		/// <summary>
		/// Forces the next top bar render to redraw even when date and money are unchanged.
		/// </summary>
		public bool refreshTopBar_;

		internal int cloudX_;

		internal int cloudY_;

		/// <summary>
		/// When set, DrawOffscreenMap fills the view with the background color and draws the whole
		/// world map shifted by shakeX_/shakeY_ instead of the normal world layers.
		/// </summary>
		public bool drawExMapFlag_;

		public int shakeX_;

		public int shakeY_;

		/// <summary>
		/// Smoothed sailing progress in strip pixels; DrawSailing moves it halfway toward the
		/// target each frame.
		/// </summary>
		private float drawSailingCam_;

		/// <summary>
		/// Background resource for the sailing strip, loaded on first draw and disposed when the
		/// strip is below the screen or the form finishes; PlayBGM plays track 7 while it exists.
		/// </summary>
		public ResourceManager resSailingBack_;

		private bool firstInit_;

		/// <summary>
		/// Seconds, minutes and hours advanced by the last ProgressTime call.
		/// </summary>
		public int proSec_;

		public int proMin_;

		public int proHour_;

		/// <summary>
		/// Horizontal phase of the second sky layer; DrawSky uses a quarter of it, so that layer
		/// moves 1 pixel every 4 frames.
		/// </summary>
		private int skyPosX_ = 0;
		/// <summary>
		/// Set once the intro sound reaches state 3; PlayBGM does nothing before that.
		/// </summary>
		private bool bgmIntro_;
		/// <summary>
		/// Volume last sent during a fade so the same value is not sent twice; -1 between fades.
		/// </summary>
		private int fadeVolume_;
		private int[] updateOffscreenTopBar_tmp = new int[2];
		/// <summary>
		/// Two reusable rectangles (x, y, w, h) for UpdateOffscreen; at most one horizontal and one
		/// vertical strip are repainted per call, so two rows suffice. The returned array is this
		/// shared buffer.
		/// </summary>
		private int[][] updateOffscreen_tmp = new int[2][] { new int[4], new int[4] };
		/// <summary>
		/// Frame counters for the slide-in and slide-out of the bottom chip bar, both capped at 5.
		/// </summary>
		private int drawBottomChipInfoCloseFrame_;
		private int drawBottomChipInfoOpenFrame_;

		/// <summary>
		/// True while a press in the view drags the camera; false once the press lands on the build
		/// or road end cell, on release, or after a pinch.
		/// </summary>
		internal bool touchDragCamera_;
		/// <summary>
		/// True while a press started on the current build cell or road end, so drags move the
		/// cursor instead of the camera and edge touches scroll.
		/// </summary>
		internal bool touchBuildDrag_;
		/// <summary>
		/// World position under the finger while pressing in main or map state, or null; on release
		/// drugEndPos_ keeps a copy with a 40-frame countdown in element 2. GetDrugPos prefers
		/// drugEndPos_, then drugPos_, then the player cursor.
		/// </summary>
		private int[] drugPos_;
		private int[] drugEndPos_;
		/// <summary>
		/// Shared result buffer of GetCurCellLocation; callers read it before the next call.
		/// </summary>
		private int[] getCurCellLocation_tmp = new int[2];

		/// <summary>
		/// Release velocity of a camera fling in X and Z; MoveCursor decays it and carries the
		/// fractional part in touchCameraDecimal_.
		/// </summary>
		internal Vector3D touchCameraSpeed_ = new Vector3D();
		internal Vector3D touchCameraDecimal_ = new Vector3D();
		/// <summary>
		/// Recent drag deltas, newest first, at most 5; the newest is compared with the release
		/// delta to compute the fling.
		/// </summary>
		internal FastVector touchCameraPoint_ = new FastVector();

		private Vector3D[] triangle_ = new Vector3D[] { new Vector3D(), new Vector3D(), new Vector3D() };

		/// <summary>
		/// Left and right soft label indices per state, indexed by state_; SetStateSoftLabel
		/// replaces some of them at run time.
		/// </summary>
		private static readonly int[][] softLabels_ = new int[][]
		{
			new int[]{ 7, 8 },
			new int[]{ 0, 3 },
			new int[]{ 0, 3 },
			new int[]{ 27, 3 },
			new int[]{ 21, 3 },
			new int[]{ 0, 3 },
			new int[]{ 0, 3 },
		};

		/// <summary>
		/// Shared static view rectangle in screen pixels; Draw and ViewChange set it to the full
		/// width and the height below a 25-pixel top bar. Some painters set VIEW_W/VIEW_H to the
		/// game size, and Draw resets them each frame.
		/// </summary>
		public static int VIEW_X = 0;
		public static int VIEW_Y = 25;
		public static int VIEW_W = 240;
		public static int VIEW_H = 215;

		/// <summary>
		/// Process-wide counter: the first Update raises it from 0 to 1, the next one sets it to 2
		/// and may push the bonus form, and it then stays at 2, so the check runs once per process.
		/// </summary>
		private static int playBonusCheck_ = 0;

		//初期値０
		public static int[] waveTable_ = new int[] { 0, -1, -2, -2, -1, 0, 1, 2, 2, 1 };
		//割合のテーブル
		public static int[] cloudPosRatio_ = new int[] { 20, 60, 80, 90, 110, 125 };

		/// <summary>
		/// Order of the three resource counters drawn at the top right in _draw.
		/// </summary>
		private static Player.POINT[] pointList_ = new Player.POINT[]{
				Player.POINT.FOOD,
				Player.POINT.WOOD,
				Player.POINT.GOLD
		};

		/// <summary>
		/// Rows of (time, sky frame 0 weight, sky frame 1 weight) for DrawSky; column 0 is
		/// multiplied by 60 and compared with minutes times 10, so a value of 40 is reached at
		/// minute 240. Rows must ascend, and the last row lies past the end of the day.
		/// </summary>
		private static readonly int[][] TIME_TABLE = new int[][]{
			new int[]{ 0		, 0		, 100 },
			new int[]{ 0x28     , 0		, 100 },
			new int[]{ 0x32		, 0		, 70 },
			new int[]{ 0x3C		, 0		, 40 },
			new int[]{ 0x3E		, 100	, 0 },
			new int[]{ 0x41		, 40	, 0 },
			new int[]{ 0x46		, 0		, 0 },
			new int[]{ 0x50		, 0		, 0 },
			new int[]{ 0x64		, 0		, 0 },
			new int[]{ 0x8C		, 0x14	, 0 },
			new int[]{ 0x96		, 0x28	, 0 },
			new int[]{ 0xA0		, 0x3C	, 0 },
			new int[]{ 0xB4		, 100	, 0 },
			new int[]{ 0xB9		, 50	, 0x32 },
			new int[]{ 0xC8		, 0		, 100 },
			new int[]{ 0xD2		, 0		, 100 },
			new int[]{ 0xFA		, 0		, 100 },
		};
		//--朝日、日中・日陰の明るさを調整しています
		//  朝日　　昼　　　夜空　　星の色	
		private static readonly int[][] BACK_COLORS = new int[][]{
			new int[]{ 0x0,		0x32,	0x32,	0x64 },
			new int[]{ 0x4,		0x32,	0x32,	0x64 },
			new int[]{ 0x5,		0x38,	0x81,	0x7a },
			new int[]{ 0x6,		0x38,	0x81,	0x7a },
			new int[]{ 0x7,		0x69,	0xed,	0xff },
			new int[]{ 0x8,		0x69,	0xed,	0xff },
			new int[]{ 0xa,		0x69,	0xed,	0xff },
			new int[]{ 0xd,		0x69,	0xed,	0xff },
			new int[]{ 0xe,		0x87,	0xd8,	0xea },
			new int[]{ 0xf,		0xc3,	0x98,	0x98 },
			new int[]{ 0x10,	0xdc,	0x78,	0x3c },
			new int[]{ 0x12,	0xff,	0x3c,	0x00 },
			new int[]{ 0x13,	0x32,	0x32,	0x64 },
			new int[]{ 0x14,	0x32,	0x32,	0x64 },
			new int[]{ 0x15,	0x32,	0x32,	0x64 },
			new int[]{ 0x19,	0x32,	0x32,	0x64 },
		};

		/// <summary>
		/// Shared return buffer of GetBackColor; its values change on the next call, so callers
		/// copy them, as UpdateOffscreen does into backColor_.
		/// </summary>
		private static int[] tmpColor_ = new int[3];

		public GameForm()
			: base(2)
		{
		}

		/// <summary>
		/// For debug.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Debug summary of the state, the error markers and the embedded battle form.
			return "GamemForm:" + this.state_ + "," + this.errFunc_ + "," + this.errLine_ + "\n" + this.apdat_.player_.frmBattle_;
		}

		public override bool Init()
		{
			base.Init();
			// Allows market items to be received while this form is active; Finish clears it.
			AppData.receiveMarketItemOk = true;

			// Zoom starts at 100 with the pinch value at 120, which the pinch mapping turns back
			// into 100; orientation comes from system save slot 20.
			if (!init_)
			{
				scale_ = 100;
				pinchScaleValue_ = 100 + 20;
				app_.SetOrientation(apdat_.sysSave_.ints[20]);
				// Re-applies the stored touch value through the overridden SetTouchValue.
				SetTouchValue(393216, GetTouchValue(393216, 0));
			}

			// The menu subform is created once and reused whenever soft label 8 is pressed.
			if (this.menu_ == null)
			{
				this.menu_ = new SubForm(2, 5, 28);
			}
			// ChangeState(0) resets focus, drag positions and soft labels before anything is
			// drawn.
			ChangeState(0);
			apdat_.player_.UpdataMapInfo();

			// Triangle buffers used by the hit tests in GetCursorChip and CheckTouchCell; they
			// must exist before either test runs.
			checkTriangle_ = new Vector3D[]{
				new Vector3D(),
				new Vector3D(),
				new Vector3D(),
			};
			showTriangle_ = new Vector3D[]{
				new Vector3D(),
				new Vector3D(),
				new Vector3D(),
			};

			// Resets caches and the view rectangle so SetCursor below sizes the camera from
			// current values; MakeOffscreen at the end resets them again after recreating the
			// images.
			InitOffscreen();

			{
				int[] cursor = apdat_.player_.GetCursor();
				SetCursor(cursor[0], cursor[1]);
			}

			// On the first Init, remember the current time zone and choose BGM track 4 for zone 3
			// and 3 otherwise, the same rule PlayBGM uses after a fade.
			if (bgmOldTimeZone_ == -1)
			{
				bgmOldTimeZone_ = apdat_.GetTimeZone();
				this.bgmIndex_ = bgmOldTimeZone_ == 3 ? 4 : 3;
			}

			// Intro sound 25 is started only once per form; PlayBGM waits for it before playing
			// the regular track.
			if (!firstIntro_)
			{
				apdat_.PlayBgm(25);
				firstIntro_ = true;
			}

			cameraMode_ = CAMERA_MODE_NORMAL;
			focus_ = null;
			mapSelectList_ = null;

			// With event flag 1 set, the island name banner shows for SHOW_NAME_TIME frames on
			// entry.
			if (apdat_.player_.CheckEventFlag(1))
			{
				showIslandNameTime_ = SHOW_NAME_TIME;
			}

			drugEndPos_ = null;
			MakeOffscreen();
			isShowMainMenu_ = false;
			init_ = true;
			return true;
		}

		/// <summary>
		/// Disposes and recreates both offscreens bound to this form's render and layout callbacks,
		/// then resets caches so the first render paints fully; the info flags are cleared so no
		/// bar is drawn from stale data.
		/// </summary>
		private void MakeOffscreen()
		{
			drawBottomChipInfoFlag_ = false;
			drawHumanInfoFlag_ = false;

			if (imgGameScreen_ != null)
				imgGameScreen_.Dispose();
			
			if (imgGameScreenTop_ != null)
				imgGameScreenTop_.Dispose();

			imgGameScreen_ = Offscreen.CreateOffscreen(DynamicRender, null, GetLayout, 0, 1);
			imgGameScreenTop_ = Offscreen.CreateOffscreen(DynamicRenderTop, null, GetLayoutTop, 0, 1);
			InitOffscreen();
		}

		/// <summary>
		/// Offscreen render callback: paints only after _draw has requested it, using the world map
		/// painter in map mode or when the selector shows the world map (the same test as _draw),
		/// and returns false when nothing was painted.
		/// </summary>
		private bool DynamicRender(Graphics g, Offscreen offscreen)
		{
			if (!requestUpdateOffscreen_)
				return false;

			if (this.mode_ == 1 || (this.state_ == 3 && mapChangeSelect_ == 1))
			{
				DrawOffscreenMap(g, offscreen);
			}
			else
			{
				DrawOffscreen(g, offscreen);
			}

			requestUpdateOffscreen_ = false;
			return true;
		}

		/// <summary>
		/// Paints the island view into the offscreen in depth order, then overlays the sky, lights,
		/// building markers, area objects, the build or replace preview, road cells, the cursor and
		/// the focus marker. An exception inside the try ends painting for this frame without being
		/// reported, and true is returned either way; errLine_ shows how far it got.
		/// </summary>
		public bool DrawOffscreen(Graphics g, Offscreen offscreen)
		{
			errFunc_ = 11;
			errLine_ = 0;
			Map map = apdat_.player_.GetCurrentMap();
			errLine_ = 1;
			// The cursor is hidden in scene mode and while a fade runs.
			bool cursorDraw = !this.sceneMode_;

			if (this.fadeType_ != FADE_NONE)
			{
				cursorDraw = false;
			}

			MapChip cursor = this.GetCursorChip();
			// Offsets that convert world pixels to offscreen pixels; e.g. camX_ 300 with VIEW_X 0
			// gives ofsX -300.
			int ofsX = VIEW_X - camX_;
			int ofsY = VIEW_Y - camY_;

			try
			{
				// The offscreen works in game space, so the view size becomes the game size here;
				// Draw resets it each frame.
				VIEW_W = GetGameWidth();
				VIEW_H = GetGameHeight();
				// Tells the map which world rectangle is visible; -ofsX equals camX_ - VIEW_X.
				map.SetDrawArea(-ofsX, -ofsY, VIEW_W, VIEW_H);
				// Scrolls or repaints the static background before sorted objects are drawn over
				// it.
				this.UpdateOffscreen(g);
				errLine_ = 2;
				apdat_.ClearZSortObjects();
				// The cursor chip joins the depth sort only in main state while the cursor is
				// visible or a finger is down, so it is drawn in depth order among buildings.
				map.RegistZSort(ofsX, ofsY, state_ == STATE_MAIN && (0 < cursorHideWait_ || drugPos_ != null) ? cursor : null);

				for (int type = 0; type < this.apdat_.humans_.Length; type++)
				{
					Vector vec = this.apdat_.humans_[type];
					for (int i = 0; i < vec.Size(); i++)
					{
						Human human = (Human)vec.ElementAt(i);
						if (human.mapMoveMode_ != 0)
							continue;
						// Humans with mapMoveMode_ other than 0 are on the world map and are not
						// drawn here.
						if (human.map_ != map)
							continue;
						human.RegistZSort(i, ofsX, ofsY);
					}
				}

				errLine_ = 3;

				for (int i = 0; i < this.apdat_.player_.tourVehicle_.Size(); i++)
				{
					Vehicle vehicle = (Vehicle)this.apdat_.player_.tourVehicle_.ElementAt(i);
					vehicle.RegistMainZSort(ofsX, ofsY);
				}

				errLine_ = 4;
				this.apdat_.RegistZSortEffect(ofsX, ofsY);
				this.apdat_.Zsort(0);

				if (Config.DEBUG)
				{
					if (this.apdat_.depthCheck_ != null)
						this.apdat_.depthCheck_.RemoveAllElements();
				}

				this.apdat_.DrawZSortObjects(g, 0, 268435455);

				// Vehicles are drawn after the sorted layer, so they appear above it.
				for (int i = 0; i < this.apdat_.player_.tourVehicle_.Size(); i++)
				{
					Vehicle vehicle = (Vehicle)this.apdat_.player_.tourVehicle_.ElementAt(i);
					vehicle.DrawMain(g, ofsX, ofsY);
				}

				if (Config.DEBUG)
				{
					if (this.apdat_.depthCheck_ != null)
					{
						for (int i = 0; i < this.apdat_.depthCheck_.Size(); i++)
						{
							int[] value = (int[])this.apdat_.depthCheck_.ElementAt(i);
							if (value[0] == 1)
								g.SetColor(255, 0, 0);
							if (value[0] == 11)
								g.SetColor(0, 0, 255);
							if (value[0] == 2)
								g.SetColor(0, 255, 0);
							g.FillRect(value[1] - 32, value[2], 64, 1);
						}
					}
				}

				errLine_ = 5;

				// The time-of-day tint goes over the sorted scene but under the light layer and
				// every marker drawn after it.
				DrawSky(g, GetScale());

				map.DrawLight(g, ofsX, ofsY);

				g.SetImageClip(VIEW_X, VIEW_Y, VIEW_W, VIEW_H);

				for (int type = 0; type < this.apdat_.humans_.Length; type++)
				{
					Vector vec = this.apdat_.humans_[type];
					for (int i = 0; i < vec.Size(); i++)
					{
						Human human = (Human)vec.ElementAt(i);
						if (human.map_ != map)
							continue;
						human.DrawOpt(g, ofsX, ofsY);
					}
				}

				errLine_ = 6;

				// Building markers are drawn only on the home island.
				if (this.apdat_.player_.IsCurrentMapIsHome())
				{
					for (int i = 0; i < map.mapchips_.Length; i++)
					{
						for (int j = 0; j < map.mapchips_[i].Length; j++)
						{
							Building building = map.mapchips_[i][j].building_;
							if (building == null)
								continue;

							// A type 22 building with no master assigned gets an extra marker
							// above it.
							if (map.mapchips_[i][j].GetModel().CheckType(22) && apdat_.player_.GetMaster(j, i) == null)
							{
								int x = map.mapchips_[i][j].GetDrawX() + 30 + ofsX;
								int y = map.mapchips_[i][j].GetDrawHeightY() + 15 + ofsY;
								apdat_.resGame_.DrawSeb(g, x - 24, y - 15 - 12, 57);
							}

							// rebuildOk_ 0 shows icon frame 0; otherwise a positive
							// downGradeFrame_ shows frame 1 and is counted down here, so the icon
							// starts downGradeFrame_/2 pixels higher and sinks 1 pixel every 2
							// frames.
							if (building.rebuildOk_ == 0)
							{
								int x = map.mapchips_[i][j].GetDrawX() + 30 + ofsX;
								int y = map.mapchips_[i][j].GetDrawHeightY() + 15 + ofsY;
								this.apdat_.resGame_.DrawSeb(g, x, y - 15, 46, 0);
							}
							else if (0 < building.downGradeFrame_)
							{
								int x = map.mapchips_[i][j].GetDrawX() + 30 + ofsX;
								int y = map.mapchips_[i][j].GetDrawHeightY() + 15 + ofsY;
								this.apdat_.resGame_.DrawSeb(g, x, y - 15 - building.downGradeFrame_ / 2, 46, 1);
								building.downGradeFrame_--;
							}
						}
					}
				}

				errLine_ = 7;

				// Event objects of areas that are searched, not hidden and not flagged with
				// drawObject_ 1 are drawn at their parent chip.
				for (int i = 0; i < map.noLimitAreaParent_.Size(); i++)
				{
					MapChip chip = (MapChip)map.noLimitAreaParent_.ElementAt(i);
					data.Area area = chip.GetArea();

					if (area == null)
						continue;
					if (area.IsHide() || area.searchEnd_ == 0 || area.drawObject_ == 1)
						continue;

					for (int j = 0; j < area.eventObj_.Length; j++)
					{
						area.DrawObject(g, j, chip.GetDrawX() + 30 + ofsX, chip.GetDrawHeightY() + 15 + ofsY, frame_);
					}
				}

				errLine_ = 8;

				if (apdat_.player_.currentMapIndex_ == 0)
					apdat_.DrawMainAreaEffect(g, ofsX, ofsY);

				errLine_ = 9;
				// In main state only a selectable chip with no followed human counts as selected;
				// in build and replace states the blink counter advances instead.
				bool curChipSelect = cursor != null;
				if (curChipSelect)
				{
					if (this.state_ == STATE_MAIN)
					{
						if (!cursor.IsSelectChip())
							curChipSelect = false;
						if (trackingFocus_ || focus_ != null)
							curChipSelect = false;
					}
					else if (this.state_ == STATE_BUILD || this.state_ == STATE_REPLACE)
					{
						constructBlinkWait_ = (constructBlinkWait_ + 1) % 20;
					}

					// buildTouchFrame_ drives the 20-frame pulse drawn around the build cursor.
					if (IsBuildState())
						buildTouchFrame_ = (buildTouchFrame_ + 1) % 20;
				}

				errLine_ = 10;
				// Build preview: the model is drawn at the cursor during the visible half of the
				// blink.
				if (curChipSelect && this.buildNo_ != -1 && this.state_ == STATE_BUILD)
				{
					if (constructBlinkWait_ < 10)
					{
						ChipModel model = this.apdat_.chipModel_[buildNo_];
						model.Draw(g, cursor.GetDrawX() + ofsX, cursor.GetDrawHeightY() + ofsY);

						// For a house model the 8 neighbor cells of the cursor are highlighted;
						// the cursor cell itself is skipped.
						if (model.IsHouseChip())
						{
							int acx = cursor.GetAX();
							int acy = cursor.GetAY();
							for (int by = acy - 1; by < acy + 2; by++)
							{
								for (int bx = acx - 1; bx < acx + 2; bx++)
								{
									if (by == acy && bx == acx)
										continue;

									MapChip mapChip = map.GetAryMapChip(bx, by);
									if (mapChip != null)
									{
										this.apdat_.resGame_.DrawSeb(g, mapChip.GetDrawX() + ofsX, mapChip.GetDrawHeightY() + ofsY, 16);
									}
								}
							}
						}
						else if (model.IsExHarvestChip() || model.CheckType(12) || model.CheckType(22))
						{
							// For harvest-type, type 12 or type 22 models, the cells around each
							// resident's home are highlighted where the model can be built and the
							// building has no house resident; type 22 looks only at humans_[2],
							// the others at humans_[0] and humans_[2].
							Vector target = new Vector();

							int[] fromList;
							if (model.CheckType(22))
							{
								fromList = new int[] { 2 };
							}
							else
							{
								fromList = new int[] { 0, 2 };
							}
							for (int j = 0; j < fromList.Length; j++)
							{
								for (int k = 0; k < this.apdat_.humans_[fromList[j]].Size(); k++)
								{
									Human human = (Human)this.apdat_.humans_[fromList[j]].ElementAt(k);
									if (human.homeX_ == -1 || human.homeY_ == -1)
										continue;

									target.AddElement(new int[]{ human.homeX_, human.homeY_ });
								}
							}

							for (int j = 0; j < target.Size(); j++)
							{
								int[] cell = (int[])target.ElementAt(j);
								int ax = cell[0];
								int ay = cell[1];

								for (int by = ay - 1; by < ay + 2; by++)
								{
									for (int bx = ax - 1; bx < ax + 2; bx++)
									{
										if (by == ay && bx == ax)
											continue;

										MapChip mapChip = map.GetAryMapChip(bx, by);
										if (mapChip != null && mapChip.CheckBuild(model) )
										{
											if (mapChip.building_.GetHouseHuman() != null)
												continue;

											this.apdat_.resGame_.DrawSeb(g, mapChip.GetDrawX() + ofsX, mapChip.GetDrawHeightY() + ofsY, 16);
										}
									}
								}
							}
						}

						// Shows how many humans of the matching kind still lack a house, next to
						// the preview.
						this.DrawNoHouseInfo(g, model, cursor.GetDrawX() + ofsX + 6, cursor.GetDrawHeightY() + ofsY - 22);
					}
				}

				errLine_ = 11;
				// Replace preview: the chosen source model is drawn at the cursor with the same
				// blink.
				if (curChipSelect && this.state_ == STATE_REPLACE && this.replaceModel_ != -1 && this.constructBlinkWait_ < 10)
				{
					data.ChipModel model = this.apdat_.chipModel_[replaceModel_];
					model.Draw(g, cursor.GetDrawX() + ofsX, cursor.GetDrawHeightY() + ofsY);
				}

				errLine_ = 12;
				if (this.state_ == STATE_BUILD)
				{
					ChipModel model = this.apdat_.chipModel_[buildNo_];
					// Models limited by count show how many are still owned next to the cursor.
					if (cursor != null && model.noNumLimit_ == 1)
					{
						apdat_.DrawNumImage(g, 24, ":", model.num_, "", cursor.GetDrawX() + 60 + 11 + ofsX, cursor.GetDrawHeightY() - 14 + ofsY, 2, 4);
					}
				}

				// Road cells are highlighted while placing a road, and while removing one once the
				// start cell is set.
				if (this.state_ == STATE_BUILD_ROAD || (state_ == STATE_DESTRUCT && buildRoadStartX_ != -1))
				{
					Vector list = GetBuildRoadList();

					for (int i = 0; i < list.Size(); i++)
					{
						int[] cell = (int[])list.ElementAt(i);
						MapChip mapchip = map.mapchips_[cell[1]][cell[0]];
						int drawX = mapchip.GetDrawX() + ofsX;
						int drawY = mapchip.GetDrawHeightY() + ofsY;
						this.apdat_.resGame_.DrawSeb(g, drawX, drawY, 16, 0);
					}
				}

				errLine_ = 13;
				bool cursorDrawOk = true;
				// In destruct state the cursor and its info are hidden while effect 0 is found,
				// the same effect id Key adds when a building is removed.
				if (state_ == STATE_DESTRUCT)
					cursorDrawOk = !apdat_.SearchEffect(0);

				bool drawCursorInfo = this.focus_ == null && cursorDrawOk &&
					(state_ == STATE_MAIN || state_ == STATE_BUILD || state_ == STATE_DESTRUCT || state_ == STATE_BUILD_ROAD || state_ == STATE_REPLACE);

				if (drawCursorInfo)
				{
					if (cursor != null)
					{
						bool curChipSelected = false;

						if (state_ == STATE_DESTRUCT)
						{
							// In destruct state the cursor shows on alternate 8-loop spans
							// (loopCounter_/8 even) unless a road removal start is set, in which
							// case it stays on.
							curChipSelected = loopCounter_ / 8 % 2 == 0 || this.buildRoadStartX_ != -1;
						}
						else if (state_ == STATE_REPLACE)
						{
							curChipSelected = true;
						}
						else
						{
							curChipSelected = (0 < this.cursorHideWait_ || drugEndPos_ != null || drugPos_ != null || IsBuildState());
						}

						if (apdat_.IsTopForm(this))
						{
							if (curChipSelected)
							{
								if (this.state_ == STATE_MAIN)
								{
									// The animated cursor frame advances every 8 loops and wraps
									// at the sprite's frame count.
									int index = loopCounter_ / 8 % apdat_.resGame_.seb[3].GetMaxFrame();
									this.apdat_.resGame_.DrawSeb(g,
										cursor.GetDrawX() + ofsX,
										cursor.GetDrawHeightY() + ofsY,
										3, index);
								}
								else if (this.state_ == STATE_BUILD || this.state_ == STATE_BUILD_ROAD || this.state_ == STATE_REPLACE)
								{
									int index = loopCounter_ / 8 % apdat_.resGame_.seb[3].GetMaxFrame();
									// Pulse: frame runs 0..19 offset by 14; scale grows from 1.1
									// to 1.48 and alpha eases from 128 to 0, e.g. frame 0 gives
									// scale 1.1 and alpha 128. The enlarged sprite stays centered
									// by shifting it half the size difference.
									int frame = (this.buildTouchFrame_ + 14) % 20;

									this.apdat_.resGame_.DrawSeb(g,
										cursor.GetDrawX() + ofsX,
										cursor.GetDrawHeightY() + ofsY,
										3, index);

									int[] frameRect = apdat_.resGame_.seb[3].GetSprite(index, 0);
									float scale = 1.1f + frame * 0.02f;
									int alpha = Graph.Easing(128, 0, 20, frame, 0);
									int w = (int)(frameRect[4] * scale);
									int h = (int)(frameRect[5] * scale);
									g.SetRenderMode(1, alpha);
									int cx = cursor.GetDrawX() + ofsX;
									int cy = cursor.GetDrawHeightY() + ofsY;
									apdat_.DrawSebScale(g, cx + (frameRect[4] - w) / 2, cy + (frameRect[5] - h) / 2, apdat_.resGame_.seb[3], index, w, h);
									g.SetRenderMode();

									if (this.state_ == STATE_REPLACE)
									{
										this.apdat_.resCom_.DrawSeb(g,
											cursor.GetDrawX() + ofsX + 18,
											cursor.GetDrawHeightY() + ofsY - 20,
											76
										);
									}

								}
								else if (this.state_ == STATE_DESTRUCT)
								{
									if (buildRoadStartX_ != -1)
									{
										int frame = (this.buildTouchFrame_ + 14) % 20;

										int[] frameRect = apdat_.resGame_.seb[5].GetSprite(0, 0);
										float scale = 1.1f + frame * 0.02f;
										int alpha = Graph.Easing(128, 0, 20, frame, 0);
										int w = (int)(frameRect[4] * scale);
										int h = (int)(frameRect[5] * scale);
										g.SetRenderMode(1, alpha);
										int cx = cursor.GetDrawX() + ofsX;
										int cy = cursor.GetDrawHeightY() + ofsY;
										apdat_.DrawSebScale(g, cx + (frameRect[4] - w) / 2, cy + (frameRect[5] - h) / 2, apdat_.resGame_.seb[5], 0, w, h);
										g.SetRenderMode();
									}

									this.apdat_.resGame_.DrawSeb(g,
										cursor.GetDrawX() + ofsX,
										cursor.GetDrawHeightY() + ofsY,
										5, 0);
								}
							}

							// Requests the bottom chip bar, drawn by DrawMainArea in the same
							// frame.
							drawBottomChipInfoFlag_ = true;
						}
					}
				}
				else if (focus_ != null && apdat_.IsTopForm(this))
				{
					drawHumanInfoFlag_ = true;
				}

				errLine_ = 14;
				// Pointer sprite frame 1 marks a cell where the current action is not allowed: no
				// chip, not buildable, unsearched, the replace source itself, or not replaceable;
				// frame 0 otherwise.
				if (cursorDrawOk && apdat_.IsTopForm(this))
				{
					if (0 < this.cursorHideWait_ || drugPos_ != null || drugEndPos_ != null)
					{
						if (!trackingFocus_ && cursorDraw)
						{
							if (this.focus_ == null || (this.focus_ != null && this.cameraMode_ == CAMERA_MODE_NORMAL))
							{
								int frameOffset = 0;
								if (state_ == STATE_BUILD || state_ == STATE_DESTRUCT)
								{
									if (cursor == null)
									{
										frameOffset = 1;
									}
									else if (cursor != null && !cursor.CheckBuild(apdat_.chipModel_[buildNo_]))
									{
										frameOffset = 1;
									}
									else if (cursor != null && !cursor.CheckSearchEnd())
									{
										frameOffset = 1;
									}
								}

								// During the post-build cooldown the pointer stays on frame 0 even
								// though the cell is now occupied.
								if (state_ == STATE_BUILD && 0 < buildEffectWait_)
								{
									frameOffset = 0;
								}

								if (state_ == STATE_REPLACE && replaceModel_ != -1)
								{
									if (cursor != null && !cursor.CheckBuild(apdat_.chipModel_[replaceModel_]))
										frameOffset = 1;
									if (cursor != null && replaceX_ == cursor.GetAX() && replaceY_ == cursor.GetAY())
										frameOffset = 1;
								}
								else if (state_ == STATE_REPLACE && replaceModel_ == -1)
								{
									if (cursor != null && !cursor.GetModel().CheckBuildInfo(2))
										frameOffset = 1;
								}

								// The pointer is drawn at the finger position while touching, else
								// at the cursor.
								int[] posCursor = this.GetDrugPos();
								apdat_.resCom_.DrawSeb(g, posCursor[0] + ofsX, posCursor[1] + ofsY, 3, frameOffset);
							}
						}
					}
				}

				//--マッピングされていない建物の印--
				errLine_ = 15;
				// Areas that are not searched and have break_ set get a marker at their parent
				// chip, except the one under the cursor.
				if (this.state_ == STATE_MAIN)
				{
					for (int i = 0; i < map.areaParent_.Size(); i++)
					{
						MapChip chip = (MapChip)map.areaParent_.ElementAt(i);

						//--カーソル地点は大丈夫--
						if (chip == cursor)
							continue;

						data.Area area = chip.GetArea();

						if (area == null || area.searchEnd_ == 1 || area.break_ == 0)
						{
							continue;
						}

						// Uses the current frame of sprite set 18, which Update advances once per
						// frame.
						int[] seaFrame = apdat_.resGame_.seb[18].GetSprite(apdat_.resGame_.seb[18].GetCurFrame(), 1);
						g.DrawImage(apdat_.resGame_.img[seaFrame[1]], chip.GetDrawX() + seaFrame[6] + ofsX, chip.GetDrawHeightY() + seaFrame[7] + ofsY - 24, seaFrame[2], seaFrame[3], seaFrame[4], seaFrame[5]);
					}
				}

				// The followed human gets a marker above the head; the player's own character on a
				// search map gets a bobbing marker instead, stepping 1 pixel every 12 frames over
				// 3 positions.
				if (this.focus_ != null)
				{
					if (this.focus_ == this.apdat_.player_.human_ && apdat_.player_.IsCharSearchMap() && apdat_.player_.state_ == 0)
					{

						apdat_.resGame_.DrawSeb(
							g,
							focus_.drawX_ + ofsX - 12,
							focus_.drawY_ - 30 + ofsY - 24 + frame_ / 12 % 3 - focus_.drawH_ / 4096, 21, 0);
					}
					else
					{
						apdat_.resCom_.DrawSeb(g, focus_.drawX_ + ofsX, focus_.drawY_ - 30 + ofsY - focus_.drawH_ / 4096, 4);
					}
				}

				g.ClearImageClip();

				DrawDrugArea(g, cursor, ofsX, ofsY);
			}
			catch (System.Exception)
			{
			}

			return true;
		}

		/// <summary>
		/// World map painter: either the whole world in shake mode, or the scrolled background, the
		/// world chips with the cursor island highlighted, the player's ship and helicopter in
		/// depth order, then vehicles sorted by their bottom edge, and the sky tint.
		/// </summary>
		private bool DrawOffscreenMap(Graphics g, Offscreen offscreen)
		{
			if (this.mode_ != 1 && !(this.state_ == STATE_MAP_SELECT && mapChangeSelect_ == 1))
				return false;

			int ofsX = VIEW_X - camX_;
			int ofsY = VIEW_Y - camY_;
			VIEW_W = GetGameWidth();
			VIEW_H = GetGameHeight();

			g.SetImageClip(VIEW_X, VIEW_Y, VIEW_W, VIEW_H);

			if (drawExMapFlag_)
			{
				int[] bc = GetBackColor();
				g.SetColor(bc[0], bc[1], bc[2]);
				g.FillRect(VIEW_X, VIEW_Y, VIEW_W, VIEW_H);
				apdat_.worldMap_.DrawAll(g, ofsX + this.shakeX_, ofsY + this.shakeY_);
				DrawSky(g, GetScale());
				g.ClearImageClip();
				return true;
			}

			UpdateOffscreen(g);

			// カーソル地点
			WorldChip cursor = GetCursorWorldChip();
			apdat_.ClearZSortObjects();

			// カーソルが選択されているかどうかのフラグ
			bool cursorDraw = false;

			// cursorDraw is set when the cursor's island id matches any parent chip.
			if ((cursor != null))
			{
				for (int i = 0; i < apdat_.worldMap_.parentChips_.Size(); i++)
				{
					WorldChip parentChip = (WorldChip)apdat_.worldMap_.parentChips_.ElementAt(i);
					
					if (cursor.islandID_ == parentChip.islandID_)
					{
						cursorDraw = true;
						break;
					}
				}
			}

			apdat_.worldMap_.Draw(g, ofsX, ofsY, cursor, false, cursorDraw);

			for (int id = 0; id < this.apdat_.humans_[0].Size(); id++)
			{
				Human human = (Human)apdat_.humans_[0].ElementAt(id);
				// Only the player's human is drawn here, and only while it moves on the world map.
				if (human == this.apdat_.player_.human_ && human.mapMoveMode_ != 0)
				{
					this.apdat_.player_.human_.RegistZSort(id, ofsX, ofsY);
				}
			}

			// Helicopter positions are stored scaled by 4096; its depth comes from its cell's draw
			// y adjusted by the cell height, so it sorts among the chips.
			int[] heliCell = WorldMap.GetCellLocation(apdat_.player_.heliPosX_ / 4096, apdat_.player_.heliPosY_ / 4096);
			WorldChip heli = apdat_.worldMap_.GetAryMapChip(heliCell[0], heliCell[1]);
			int zPos = 0;
			if (heli != null)
			{
				zPos = heli.GetDrawY() + ofsY + 5
					- WorldMap.heightList[heli.height_]
					+ heli.height_;
			}
			apdat_.InsertGameObject(0, 9, 0, zPos, 0, 0, ofsX, ofsY);

			for (int i = 0; i < apdat_.player_.tourVehicle_.Size(); i++)
			{
				Vehicle vehicle = (Vehicle)apdat_.player_.tourVehicle_.ElementAt(i);
				vehicle.RegistMapZSort(ofsX, ofsY);
			}

			apdat_.Zsort(0);
			apdat_.DrawZSortObjects(g, 0);


			// Sorts the player's vehicle list in place, ascending by bottom edge (mapY_ + mapH_),
			// so lower vehicles are drawn later; each pass i pulls the smallest remaining bottom
			// edge to index i, and the new order stays in tourVehicle_.
			Vector shipList = apdat_.player_.tourVehicle_;
			for (int i = 0; i < shipList.Size() - 1; i++)
			{
				for (int j = shipList.Size() - 1; i < j; j--)
				{
					Vehicle shipI = (Vehicle)shipList.ElementAt(i);
					Vehicle shipJ = (Vehicle)shipList.ElementAt(j);
					if (shipI.mapY_ + shipI.mapH_ > shipJ.mapY_ + shipJ.mapH_)
					{
						shipList.SetElementAt(shipJ, i);
						shipList.SetElementAt(shipI, j);
					}
				}
			}
			for (int i = 0; i < apdat_.player_.tourVehicle_.Size(); i++)
			{
				Vehicle vehicle = (Vehicle)apdat_.player_.tourVehicle_.ElementAt(i);
				vehicle.DrawMap(g, ofsX, ofsY);
			}

			DrawSky(g, GetScale());

			return true;
		}

		/// <summary>
		/// Top bar render callback; UpdateOffscreenTopBar decides what to repaint and always
		/// returns painted.
		/// </summary>
		private bool DynamicRenderTop(Graphics g, Offscreen offscreen)
		{
			UpdateOffscreenTopBar(g);
			return true;
		}

		private bool StaticRender(Graphics g, Offscreen offscreen)
		{
			UpdateOffscreen(g);
			return true;
		}

		/// <summary>
		/// World offscreen size: big enough for the view at 60 percent zoom, the lowest value
		/// GetScaleMin returns; e.g. a 240-pixel view width gives 401 pixels.
		/// </summary>
		private void GetLayout(out int width, out int height, out Image.Format format, out Image.Filter filterMode)
		{
			width = (view_.GetGameWidth() * 100) / 60 + 1;
			height = (view_.GetGameHeight() * 100) / 60 + 1;

			format = Image.Format.Format_565;
			filterMode = Image.Filter.Nearest;
		}

		/// <summary>
		/// The top bar offscreen spans the view width at a fixed 32-pixel height.
		/// </summary>
		private void GetLayoutTop(out int width, out int height, out Image.Format format, out Image.Filter filterMode)
		{
			width = view_.GetGameWidth();
			height = 32;
			format = Image.Format.Format_565;
			filterMode = Image.Filter.Nearest;
		}

		/// <summary>
		/// Forces the next UpdateOffscreen call to repaint the whole background.
		/// </summary>
		public void ResetOffscreen()
		{
			qCamX_ = qCamY_ = int.MaxValue;
		}

		/// <summary>
		/// Invalidates every cache (top bar values, last draw size, scroll position) and refreshes
		/// the view rectangle.
		/// </summary>
		public void InitOffscreen()
		{
			this.oldDrawAreaW_ = -1;
			this.oldDrawAreaH_ = -1;
			this.offYear_ = -1;
			this.offMonth_ = -1;
			this.offHour_ = -1;
			this.offMin_ = -1;
			this.offMoney_ = -1L;
			this.refreshTopBar_ = true;
			ResetOffscreen();
			ViewChange();
		}

		public override bool Update()
		{
			apdat_.RestoreiOSMedal();

			// A pending medal dialog takes over this frame; the field is cleared first so it is
			// pushed only once.
			if (apdat_.receiveMedalDialog_ != null)
			{
				BillingForm dialog = apdat_.receiveMedalDialog_;
				apdat_.receiveMedalDialog_ = null;
				return Push(dialog);
			}

			if (playBonusCheck_ == 1)
			{
				playBonusCheck_ = 2;
				if (0 < apdat_.sysSave_.ints[13])
				{
					return Push(new SubForm(29));
				}
			}
			else if (playBonusCheck_ != 2)
			{
				playBonusCheck_++;
			}

			// Play time counts only on frames where PlayBonusCount reports true.
			if (apdat_.PlayBonusCount())
				apdat_.player_.playTime_++;

			errFunc_ = 1;
			errLine_ = 0;
			base.Update();

			// Any dialog result is consumed here; the finally block clears dialog_ even when
			// returning early.
			if (dialog_ != null)
			{
				try
				{
					if (dialog_.dialogId_ == DLGID_TESTLIMIT)
					{
						Canvas.OpenBrowser(Config.URL_SITE);
						this.formMan_.RemoveAllForms();
						return true;
					}
				}
				finally
				{
					dialog_ = null;
				}
			}

			if (Config.DEBUG)
			{
				if (canvas_.CheckKeyPulse(512))
				{
					MyConfig.mapHeight_ = !MyConfig.mapHeight_;
				}

				if (canvas_.CheckKeyPulse(1))
				{
					errFunc_ = -1;
					return formMan_.Push(new DebugForm());
				}
			}

			PlayBGM();

			// While fading, the game does not advance; once the fade passes FADE_MAX_FRAME it
			// ends, scene mode is cleared and false is returned for that frame.
			if (fadeType_ != FADE_NONE)
			{
				if ((fadeFrame_ += 1) > FADE_MAX_FRAME)
				{
					fadeFrame_ = 0;
					fadeType_ = FADE_NONE;
					sceneMode_ = false;
					return false;
				}

				return true;
			}

			// Captured enemies are announced one per frame: the first is dequeued, its capture
			// flag cleared, the capture count raised and its form pushed.
			if (0 < apdat_.player_.captureEnemy_.Size())
			{
				SubForm subForm = new SubForm(35);
				subForm.targetEnemy_ = (Enemy)apdat_.player_.captureEnemy_.ElementAt(0);
				apdat_.enemyList_[subForm.targetEnemy_.id_].isCapture_ = 0;
				apdat_.player_.captureEnemy_.RemoveElementAt(0);
				apdat_.player_.allCaptureNum_++;
				return Push(subForm);
			}

			// Double speed: with save slot 7 at 1, main state runs _update twice per frame while
			// Key still runs only on the first pass.
			int loopCount = 1;
			if (state_ == STATE_MAIN && apdat_.save_.ints[7] == 1)
				loopCount = 2;

			if (Config.DEBUG)
			{
				if (canvas_.CheckKeyState(16))
				{
					loopCount = 40;
					if (canvas_.CheckKeyState(64))
						loopCount = 100;
				}
			}

			if (apdat_.IsPushSoftLabel(8))
			{
				errFunc_ = -1;
				return this.Push(this.menu_);
			}

			if (apdat_.IsPushSoftLabel(7))
			{
				errFunc_ = -1;
				return this.Push(new SubForm(7));
			}

			if (apdat_.IsPushSoftLabel(21))
			{
				ChangeState(STATE_MAP_SELECT);
			}

			errLine_ = 2020;
			apdat_.UpdataPopup();
			// Shared sprite animations advance once per frame, outside the speed loop.
			this.apdat_.resGame_.seb[16].Frame();
			this.apdat_.resGame_.seb[18].Frame();
			this.apdat_.resGame_.seb[20].Frame();

			// Each pass stops if another form came on top or a fade began during the previous
			// pass.
			for (int i = 0; i < loopCount; i++)
			{
				if (!this.apdat_.IsTopForm(this))
					break;

				if (this.fadeType_ != FADE_NONE)
					break;

				this._update(i);
			}

			if (autoSave_)
			{
				apdat_.SaveGame(true);
				autoSave_ = false;
			}

			// A live touch drops any lingering release position; otherwise the release position
			// expires once its countdown drops below zero, e.g. 40 lasts 41 more frames.
			if (drugPos_ != null)
			{
				drugEndPos_ = null;
			}

			if (drugEndPos_ != null)
			{
				drugEndPos_[2] -= 1;

				if (drugEndPos_[2] < 0)
				{
					drugEndPos_ = null;
				}
			}

			errFunc_ = -1;
			// The modulo keeps the counter non-negative; it wraps to 0 one step before
			// int.MaxValue.
			this.loopCounter_ = (this.loopCounter_ + 1) % int.MaxValue;
			return true;
		}


		public void SetCursor(int x, int y)
		{
			SetCursor(x, y, true);
		}

		/// <summary>
		/// Moves the cursor and centers the camera on it. With limit, the cursor is clamped to the
		/// map's view rect minus 6 pixels and the camera to the rect minus the game size; e.g. game
		/// width 240, view 0..1000 and cursor x 100 give camX_ = clamp(-20, 0, 760) = 0. Island
		/// mode stores the cursor in player_, world mode in mapCursorX_/Y_.
		/// </summary>
		public void SetCursor(int x, int y, bool limit)
		{
			int width = GetGameWidth();
			int height = GetGameHeight();

			if (this.mode_ == 0)
			{
				if (limit)
				{
					Map map = apdat_.player_.GetCurrentMap();
					int maxX = map.viewX_ + map.viewW_;
					int maxY = map.viewY_ + map.viewH_;
					apdat_.player_.SetCursor(AppData.Clamp(x, map.viewX_, maxX - 6), AppData.Clamp(y, map.viewY_, maxY - 6));
					int[] cursor = apdat_.player_.GetCursor();
					camX_ = AppData.Clamp(cursor[0] - width / 2, map.viewX_, maxX - width);
					camY_ = AppData.Clamp(cursor[1] - height / 2, map.viewY_, maxY - height);
				}
				else
				{
					apdat_.player_.SetCursor(x, y);
					int[] cursor = apdat_.player_.GetCursor();
					camX_ = cursor[0] - width / 2;
					camY_ = cursor[1] - height / 2;
				}
			}
			else if (limit)
			{
				WorldMap map = apdat_.worldMap_;
				int maxX = map.viewX_ + map.viewW_;
				int maxY = map.viewY_ + map.viewH_;
				mapCursorX_ = AppData.Clamp(x, map.viewX_, maxX - 6);
				mapCursorY_ = AppData.Clamp(y, map.viewY_, maxY - 6);
				camX_ = AppData.Clamp(mapCursorX_ - width / 2, map.viewX_, maxX - width);
				camY_ = AppData.Clamp(mapCursorY_ - height / 2, map.viewY_, maxY - height);
			}
			else
			{
				mapCursorX_ = x;
				mapCursorY_ = y;
				camX_ = mapCursorX_ - width / 2;
				camY_ = mapCursorY_ - height / 2;
			}
		}

		/// <summary>
		/// One simulation pass; returns early while a dialog is open, and on extra passes
		/// (frameCount &gt; 0) also when another form is on top.
		/// </summary>
		private bool _update(int frameCount)
		{
			errLine_ = 1;

			errLine_ = 2;
			if (dialog_ != null)
				return true;

			if (frameCount > 0 && this.formMan_.GetTopForm() != this)
				return false;

			errLine_ = 5;
			frame_ = (frame_ + 1) % int.MaxValue;

			errLine_ = 6;
			this.apdat_.UpdataEffect();

			// The simulation runs only in main and world map states; the build-type states only
			// count down their cooldown.
			if (state_ == STATE_MAIN || state_ == STATE_MAP)
			{
				// Each of these steps may end the pass early by returning true, skipping the rest
				// of the simulation for this pass.
				if (TapjoyForm.AcquireBalance())
					return true;

				// update auto battle now
				apdat_.player_.ProAutoBattle();

				if (this.ProSailing())
					return true;

				errLine_ = 7;
				apdat_.StartEvent(25);
				errLine_ = 8;

				if (apdat_.ExeEvent(GetId()))
					return true;

				errLine_ = 9;
				apdat_.player_.GetCurrentMap().Updata();
				errLine_ = 10;
				apdat_.player_.SailingBottomUpData();
				errLine_ = 11;
				apdat_.player_.ProSearch();
				errLine_ = 12;

				// A true result from ProHeli ends the pass with false.
				if (apdat_.player_.ProHeli())
					return false;

				//--トロフィー獲得--
				if (0 < apdat_.player_.trophyEvent_.Size())
				{
					// The trophy animation advances once per Update and only for the first queued
					// entry, an int[] of trophy index, step and counter. Steps 0 and 1 each last
					// 21 frames, with a sound at the start of step 0 and the end of step 1; steps
					// 2 and 3 last twice their animation length; step 4 records the clear date,
					// starts the trophy's event when its id is in range, and dequeues it.
					if (frameCount == 0)
					{
						errLine_ = 13;
						apdat_.eventList_[181].ExeEvent();

						int pos_trophy = 0;
						int pos_step = 1;
						int pos_cnt = 2;
						int[] trophyStat = (int[])apdat_.player_.trophyEvent_.ElementAt(0);

						if (trophyStat[pos_step] == 0)
						{
							if (trophyStat[pos_cnt] == 0)
							{
								//扉出現
								apdat_.PlaySe(16);
							}
							trophyStat[pos_cnt]++;
							if (20 < trophyStat[pos_cnt])
							{
								trophyStat[pos_cnt] = 0;
								trophyStat[pos_step] = 1;
							}
						}
						else if (trophyStat[pos_step] == 1)
						{
							trophyStat[pos_cnt]++;
							if (20 < trophyStat[pos_cnt])
							{
								//扉を開く
								apdat_.PlaySe(15);
								trophyStat[pos_cnt] = 0;
								trophyStat[pos_step] = 2;
							}
						}
						else if (trophyStat[pos_step] == 2)
						{
							trophyStat[pos_cnt]++;
							if ((apdat_.GetEffectMaxFrame(19) * 2) < trophyStat[pos_cnt])
							{
								trophyStat[pos_cnt] = 0;
								trophyStat[pos_step] = 3;
							}
						}
						else if (trophyStat[pos_step] == 3)
						{
							trophyStat[pos_cnt]++;
							if ((apdat_.resBody_.seb[42].GetMaxFrame() * 2) < trophyStat[pos_cnt])
							{
								trophyStat[pos_cnt] = 0;
								trophyStat[pos_step] = 4;
							}
						}
						else if (trophyStat[pos_step] == 4)
						{
							trophyStat[pos_cnt]++;
							if (0 < trophyStat[pos_cnt])
							{
								errLine_ = 14;
								Trophy trophy = apdat_.trophyList_[trophyStat[pos_trophy]];
								trophy.SetClearTime(apdat_.save_.ints[1], apdat_.save_.ints[2]);
								if (AppData.CheckLength(apdat_.eventList_, trophy.callEvent_))
								{
									errLine_ = 15;
									apdat_.StartEvent(trophy.callEvent_);
								}
								apdat_.player_.trophyEvent_.RemoveElementAt(0);
								return true;
							}
						}

					}
				}

				errLine_ = 16;
				// Control runs for every vehicle before any vehicle's Updata.
				for (int i = 0; i < this.apdat_.player_.tourVehicle_.Size(); i++)
				{
					game.Vehicle vehicle = (game.Vehicle)this.apdat_.player_.tourVehicle_.ElementAt(i);
					vehicle.Control();
				}

				for (int i = 0; i < this.apdat_.player_.tourVehicle_.Size(); i++)
				{
					game.Vehicle vehicle = (game.Vehicle)this.apdat_.player_.tourVehicle_.ElementAt(i);
					vehicle.Updata(i);
					vehicle.RecordPosition();
				}

				errLine_ = 17;
				// Humans are walked from the end so RemoveElementAt(i) for a human whose Update
				// returns false does not skip the next one.
				for (int type = 0; type < this.apdat_.humans_.Length; type++)
				{
					Vector vec = this.apdat_.humans_[type];
					for (int i = vec.Size() - 1; 0 <= i; i--)
					{
						Human human = (Human)vec.ElementAt(i);
						human.Control(i);
					}

					for (int i = vec.Size() - 1; 0 <= i; i--)
					{
						Human human = (Human)vec.ElementAt(i);
						bool face = !human.Update(i);
						human.RecordPosition();

						if (face)
							vec.RemoveElementAt(i);
					}
				}

				// Each pass adds 13 seconds of game time, so double speed adds 26 per frame.
				int timeProgress = 13;
				this.ProgressTime(timeProgress, frameCount);
			}
			else if (this.state_ == STATE_BUILD)
			{
				if (0 < this.buildEffectWait_)
					this.buildEffectWait_--;
			}
			else if (this.state_ == STATE_DESTRUCT)
			{
				if (0 < this.buildEffectWait_)
					this.buildEffectWait_--;
			}
			else if (this.state_ == STATE_REPLACE)
			{
				if (0 < this.buildEffectWait_)
					this.buildEffectWait_--;
			}

			// Input is handled once per Update, on the first pass.
			if (frameCount == 0)
			{
				this.Key();
			}

			return true;
		}

		/// <summary>
		/// Handles input for the current state; diffKeyTime_ is the gap since the previous call,
		/// clamped to 0..1000 ms, and feeds the cursor acceleration in MoveCursor.
		/// </summary>
		public bool Key()
		{
			long now = JSystem.CurrentTimeMillis();
			diffKeyTime_ = AppData.Clamp(now - lastKeyTime_, 0L, 1000L);
			lastKeyTime_ = now;

			if (state_ == STATE_MAIN)
			{
				// The pointer position used to pick a focus is read before the cursor moves this
				// frame.
				int[] drug = GetDrugPos();
				int ox = drug[0];
				int oy = drug[1];

				// カーソル移動
				bool mv = this.MoveCursor();
				Map map = apdat_.player_.GetCurrentMap();

				// ﾌｫｰｶｽ外れる条件
				if (focus_ != null)
				{
					if (!focus_.Visible() || focus_.map_ != map)
					{
						focus_ = null;
					}
				}

				if (focus_ != null)
				{
					if (focus_.mapMoveMode_ != 0)
						focus_ = null;
				}

				// メイン画面でカーソルを動かしたら、追跡解除
				if (mv)
				{
					focus_ = null;
					this.cameraMode_ = CAMERA_MODE_NORMAL;
				}

				// With no finger down and no lingering release, focus is kept only if the human is
				// still listed in some humans_ vector; if none remains, the first visible human on
				// this map whose 15 by 25 box above its feet contains the pointer becomes the
				// focus.
				if (drugPos_ == null && drugEndPos_ == null)
				{
					bool unmatch = false;
					if (focus_ != null)
					{
						if (focus_.Visible())
						{
							for (int i = 0; i < apdat_.humans_.Length && !unmatch; i++)
							{
								if (apdat_.humans_[i].IndexOf(focus_) != -1)
								{
									unmatch = true;
								}
							}
						}
						else
						{
							focus_ = null;
							cameraMode_ = CAMERA_MODE_NORMAL;
						}
					}

					if (!unmatch)
						focus_ = null;

					if (focus_ == null)
					{
						int w = 15;
						int h = 25;
						for (int i = 0; i < apdat_.humans_.Length && focus_ == null; i++)
						{
							for (int j = 0; j < apdat_.humans_[i].Size() && focus_ == null; j++)
							{
								Human human = (Human)apdat_.humans_[i].ElementAt(j);
								if (map != human.map_)
									continue;

								int x = human.drawX_ - w / 2;
								int y = human.drawY_ - h - human.drawH_ / 4096;
								bool hit = (x < ox && ox < x + w && y < oy && oy < y + h);
								if (hit && human.Visible())
								{
									focus_ = human;
									break;
								}
							}
						}
					}

					// Pursuit: while more than 8 pixels away (squared distance over 64) the cursor
					// covers half the remaining distance each frame, then snaps; e.g. dx 20, dy 0
					// gives 400 > 64 and a 10-pixel step. The camera then recenters on the cursor.
					if (cameraMode_ == CAMERA_MODE_PURSUIT)
					{
						if (focus_ != null)
						{
							int[] drugPos = this.GetDrugPos();
							int dx = (int)focus_.x_ - drugPos[0];
							int dy = (int)focus_.y_ - drugPos[1] - focus_.drawH_ / 4096;
							int dist = dx * dx + dy * dy;

							if (8 * 8 < dist)
							{
								apdat_.player_.SetCursor(drugPos[0] + dx / 2, drugPos[1] + dy / 2);
							}
							else
							{
								apdat_.player_.SetCursor((int)focus_.x_, (int)focus_.y_ - focus_.drawH_ / 4096);
							}

							drugPos = this.GetDrugPos();
							SetCursor(drugPos[0], drugPos[1]);
						}
						else
						{
							this.cameraMode_ = CAMERA_MODE_NORMAL;
						}
					}
				}

				// Confirm on a focused human: the first press starts pursuit, the next opens its
				// details; the player's own character on a search map offers the return home
				// dialog instead.
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (focus_ != null)
					{
						if (focus_ == apdat_.player_.human_ && apdat_.player_.IsCharSearchMap() && apdat_.player_.state_ == 0)
						{
							return Push(SubForm.CreateReturnHome(true));
						}

						if (this.cameraMode_ == CAMERA_MODE_NORMAL)
						{
							this.cameraMode_ = CAMERA_MODE_PURSUIT;
						}
						else if (this.cameraMode_ == CAMERA_MODE_PURSUIT)
						{
							if (focus_.type_ == 2)
							{
								// Passes the indices of every boxed enemy and the position of the
								// focused one, 0 if it is not found.
								int[] list = new int[apdat_.player_.enemyBox_.Size()];
								int index = 0;
								for (int i = 0; i < list.Length; i++)
								{
									list[i] = i;
									Enemy enemy = (Enemy)apdat_.player_.enemyBox_.ElementAt(i);
									if (focus_.enemyModel_ == enemy)
									{
										index = i;
									}
								}
								return Push(SubForm.CreateEnemyState(list, index, false));
							}
							else if (focus_.type_ == 0)
							{
								MapChip chip = focus_.GetHouseChip();

								if (chip != null)
								{
									return Push(SubForm.CreateChipInfo(chip));
								}
							}
						}

						return true;
					}

					// Without focus, confirm acts on the cursor chip: an area parent opens the
					// area form unless another island is being searched, and a selectable building
					// on the home island opens its info or the master house form.
					MapChip mapChip = this.GetCursorChip();
					if (mapChip != null)
					{
						Map curMap = apdat_.player_.GetCurrentMap();
						MapChip parentMapChip = apdat_.player_.GetCurrentMap().GetParentChip(mapChip);

						if (parentMapChip != null && parentMapChip.GetArea() != null)
						{
							if (curMap.id_ != apdat_.player_.searchIslandIndex_)
							{
								string txt = Language.LT("<0>を\n探検中です", apdat_.islandList_[apdat_.player_.searchIslandIndex_].GetName());
								return Push(SubForm.MakeDialog(txt));
							}

							SubForm subForm = new SubForm(22);
							subForm.chip_ = parentMapChip;
							return Push(subForm);
						}
						else if (mapChip.IsSelectChip() && apdat_.player_.IsCurrentMapIsHome() && mapChip.building_ != null)
						{
							if (mapChip.GetModel().CheckType(22))
							{
							    SubForm subForm = new SubForm(SubForm.TYPE_MASTER_HOUSE);
							    subForm.chip_ = mapChip;
							    Push(subForm);

							}
							else
							{
								return Push(SubForm.CreateChipInfo(mapChip));
							}
						}
					}
				}
			}
			else if (state_ == STATE_BUILD)
			{
				MoveCursor();
				MapChip cursor = this.GetCursorChip();
				ChipModel target = this.apdat_.chipModel_[buildNo_];

				// A cell where the model cannot be built is treated as no cursor.
				if (cursor != null && !cursor.CheckBuild(target))
					cursor = null;

				// The cooldown ends as soon as the cursor leaves the cell it started on.
				if (cursor == null ||
					(0 < this.buildEffectWait_ && (cursor.GetAX() != this.buildEffectX_ || cursor.GetAY() != buildEffectY_)))
				{
					this.buildEffectWait_ = 0;
				}

				// Building needs enough wood and, for count-limited models, one owned piece; on
				// success it builds, pays, uses up a piece, then gives each human in lists 0 and 2
				// without a house the nearest house of kind 1 or 8 respectively.
				if (canvas_.CheckKeyPulse(1048576) && cursor != null)
				{
					if (this.apdat_.player_.GetResearchPoint(Player.POINT.WOOD) < target.buildCost_)
					{
						apdat_.RemoveAllPopup();
						apdat_.AddPopup(Language.LT("<0>が足りません", Player.GetPointName(Player.POINT.WOOD)));
					}
					else if (target.noNumLimit_ == 1 && target.num_ <= 0)
					{
						apdat_.RemoveAllPopup();
						apdat_.AddPopup(Language.LT("<0>を持っていません", target.name_));
					}
					else
					{
						apdat_.PlaySe(26);
						cursor.Build(buildNo_);
						this.apdat_.player_.UpdataMapInfo();
						apdat_.player_.AddResearchPoint(1, Player.POINT.WOOD, -target.buildCost_, SubForm.GET_COIN_TYPE.IN_GAME);

						if (target.noNumLimit_ == 1)
						{
							target.Add(-1);
						}

						int[] fromList = new int[]{ 0, 2 };
						for (int id = 0; id < fromList.Length; id++)
						{
							Vector human_ = apdat_.humans_[fromList[id]];
							for (int i = 0; i < human_.Size(); i++)
							{
								Human human = (Human)human_.ElementAt(i);
								if (human.GetHouseChip() != null)
									continue;

								Vector vec = apdat_.player_.GetHomeMap().GetHouseChip(fromList[id] == 0 ? 1 : 8);
								if (vec.Size() <= 0)
									continue;

								MapChip house = human.map_.GetNearHouse(vec, (int)human.x_, (int)human.y_);

								if (house != null)
								{
									human.homeX_ = (short)house.GetAX();
									human.homeY_ = (short)house.GetAY();
									house.building_.humanHouseID_ = human.id_;
								}
							}
						}
					}

					// The effect position and 40-frame cooldown are set after every confirm press,
					// whether the build went ahead or a popup was shown.
					this.buildEffectX_ = cursor.GetAX();
					this.buildEffectY_ = cursor.GetAY();

					this.buildEffectWait_ = 40;
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					ChangeState(STATE_MAIN);
				}
				else if (apdat_.IsPushSoftLabel(17))
				{
				}
			}
			else if (state_ == STATE_BUILD_ROAD)
			{
				// Event 534 may take over the frame before road input is read.
				if (apdat_.eventList_[534].ExeEvent())
					return true;

				MoveCursor();
				MapChip cursor = this.GetCursorChip();

				if (canvas_.CheckKeyPulse(1048576))
				{
					// The first confirm stores the start cell; the second charges
					// GetBuildRoadPrice in wood, changes each buildable cell on the line, then
					// clears the start.
					if (buildRoadStartX_ == -1)
					{
						if (cursor != null)
						{
							buildRoadStartX_ = cursor.GetAX();
							buildRoadStartY_ = cursor.GetAY();

							SetStateSoftLabel();
						}
					}
					else
					{
						int roadPrice = GetBuildRoadPrice();

						if (this.apdat_.player_.GetResearchPoint(Player.POINT.WOOD) < roadPrice)
						{
							apdat_.AddPopup(Language.LT("<0>が足りません", Player.GetPointName(Player.POINT.WOOD)));
						}
						else
						{
							apdat_.PlaySe(26);
							this.apdat_.player_.AddResearchPoint(1, Player.POINT.WOOD, -roadPrice, SubForm.GET_COIN_TYPE.IN_GAME);

							Map map = this.apdat_.player_.GetHomeMap();
							Vector cells = GetBuildRoadList();

							for (int i = 0; i < cells.Size(); i++)
							{
								int[] cell = (int[])cells.ElementAt(i);
								MapChip mapChip = map.mapchips_[cell[1]][cell[0]];
								ChipModel model = this.apdat_.chipModel_[buildNo_];

								if (mapChip.CheckBuild(model))
								{
									// Each buildable line cell is changed to the road model
									// through Destruct with the flag true, followed by
									// RebuildCheck on that chip.
									mapChip.Destruct(map, model.id_, true);
									this.apdat_.player_.GetHomeMap().RebuildCheck(mapChip);
								}
							}

							buildRoadStartX_ = -1;
							buildRoadStartY_ = -1;
							this.apdat_.player_.UpdataMapInfo();
						}
					}
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					this.ResetOffscreen();
					this.ChangeState(STATE_MAIN);
				}
				else if (apdat_.IsPushSoftLabel(28))
				{
					buildRoadStartX_ = -1;
					buildRoadStartY_ = -1;
					SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3]);
				}
			}
			else if (state_ == STATE_DESTRUCT)
			{
				MoveCursor();
				MapChip cursor = this.GetCursorChip();
				ChipModel target = this.apdat_.chipModel_[buildNo_];

				if (cursor == null || !cursor.CheckBuild(target))
					cursor = null;

				if (cursor == null ||
					(0 < this.buildEffectWait_ && (cursor.GetAX() != this.buildEffectX_ || cursor.GetAY() != buildEffectY_)))
				{
					this.buildEffectWait_ = 0;
				}

				// Confirm is held off during the cooldown. With a road start, each type 6 cell on
				// the line is removed; a type 6 cell under the cursor only sets the start; any
				// other building fires events for its history and types, releases its master,
				// returns a count-limited model, refunds half its cost, is removed and shows the
				// removal effects.
				if (canvas_.CheckKeyPulse(1048576) && cursor != null)
				{
					if (0 < this.buildEffectWait_)
						return true;

					ChipModel model = cursor.GetModel();

					if (buildRoadStartX_ != -1)
					{
						this.apdat_.PlaySe(27);
						Map map = this.apdat_.player_.GetHomeMap();
						Vector cells = GetBuildRoadList();

						for (int i = 0; i < cells.Size(); i++)
						{
							int[] cell = (int[])cells.ElementAt(i);
							MapChip chip = map.mapchips_[cell[1]][cell[0]];

							if (chip.GetModel().CheckType(6))
							{
								if (this.apdat_.player_.GetSurvival(11) != null)
								{
									// The refund is half the build cost rounded down, e.g. 15
									// gives 7, and only when survival 11 is present; nothing is
									// added when it rounds to 0.
									int value = chip.GetModel().buildCost_ / 2;
									if (0 < value)
									{
										this.apdat_.player_.AddResearchPoint(1, Player.POINT.WOOD, value, SubForm.GET_COIN_TYPE.IN_GAME);
										this.apdat_.AddEffectAddPoint(Player.POINT.WOOD, value, chip.GetDrawX() + 15 + 4, chip.GetDrawHeightY() + 15 + 12);
									}
								}

								chip.Destruct(map, target.id_, false);
								this.apdat_.player_.GetHomeMap().RebuildCheck(chip);
							}
						}

						buildRoadStartX_ = -1;
						buildRoadStartY_ = -1;
						this.apdat_.player_.UpdataMapInfo();
					}
					else if (model.CheckType(6))
					{
						buildRoadStartX_ = cursor.GetAX();
						buildRoadStartY_ = cursor.GetAY();
						SetStateSoftLabel();
					}
					else
					{
						if (0 < cursor.building_.buildHistory_.Size())
						{
							this.apdat_.eventList_[142].ExeEvent();
						}

						if (model.CheckType(13))
						{
							this.apdat_.eventList_[30].ExeEvent();
						}

						if (model.CheckType(31))
						{
							this.apdat_.eventList_[105].ExeEvent();
						}

						if (model.CheckType(29))
						{
							this.apdat_.eventList_[103].ExeEvent();
						}

						if (model.CheckType(30))
						{
							this.apdat_.eventList_[104].ExeEvent();
						}

						if (cursor.GetModel().CheckType(22))
						{
							short[] master = apdat_.player_.GetMaster(cursor.GetAX(), cursor.GetAY());
							if (master != null)
							{
								if (Config.DEBUG)
									Log.Info("師匠解除");

								master[4] = master[5] = -1;
							}
						}

						ChipModel destModel = cursor.building_.GetDestructModel();
						if (destModel.noNumLimit_ == 1)
						{
							destModel.Add(1);
						}

						if (this.apdat_.player_.GetSurvival(11) != null)
						{
							int value = cursor.building_.GetDestructModel().buildCost_ / 2;
							if (0 < value)
							{
								this.apdat_.player_.AddResearchPoint(1, Player.POINT.WOOD, value, SubForm.GET_COIN_TYPE.IN_GAME);
								this.apdat_.AddEffectAddPoint(Player.POINT.WOOD, value, cursor.GetDrawX() + 15 + 4, cursor.GetDrawHeightY() + 15 + 12);
							}
						}

						cursor.Destruct(apdat_.player_.GetHomeMap(), buildNo_, false);
						this.apdat_.AddEffect(0, cursor.GetDrawX() + 30, cursor.GetDrawHeightY() + 15 - 1, 0);
						this.apdat_.PlaySe(27);

						// Old chip effects are replaced by ones from ColParam, walked from the
						// end; within each entry every nonzero color adds an effect whose last
						// argument grows by 50 per color already added.
						this.apdat_.RemoveSetChipEffect();
						Vector homeBeforeEvent = this.apdat_.player_.GetHomeMap().ColParam(true);
						for (int i = homeBeforeEvent.Size() - 1; 0 <= i; i--)
						{
							object[] obj = (object[])homeBeforeEvent.ElementAt(i);
							int[] color = (int[])obj[0];
							MapChip chip = (MapChip)obj[1];
							int order = 0;

							for (int j = 0; j < color.Length; j++)
							{
								if (color[j] == 0)
									continue;

								this.apdat_.AddSetChipEffect(j, color[j], chip.GetDrawX() + 30, chip.GetDrawHeightY() + 15, order * 50);
								order++;
							}
						}

						this.apdat_.player_.GetHomeMap().RebuildCheck(cursor);
						this.apdat_.player_.UpdataMapInfo();

						this.buildEffectX_ = cursor.GetAX();
						this.buildEffectY_ = cursor.GetAY();

						this.buildEffectWait_ = 40;
					}
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					ChangeState(STATE_MAIN);
				}
			}
			else if (state_ == STATE_REPLACE)
			{
				MoveCursor();
				MapChip cursor = this.GetCursorChip();

				// Replace mode only reacts on a cell holding a selectable building; elsewhere only
				// the cancel label works.
				if (cursor == null || cursor.building_ == null || !cursor.IsSelectChip())
				{
					if (apdat_.IsPushSoftLabel(3))
					{
						ChangeState(STATE_MAIN);
					}
					return true;
				}

				// Each confirm first checks for 20 wood. The first confirm picks a source whose
				// model allows replacing; a confirm on another cell where the source model can be
				// built swaps the two.
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (this.apdat_.player_.GetResearchPoint(Player.POINT.WOOD) < 20)
					{
						apdat_.AddPopup(Language.LT("<0>が足りません", Player.GetPointName(Player.POINT.WOOD)));
					}
					else if (replaceModel_ == -1)
					{
						if (cursor.GetModel().CheckBuildInfo(2))
						{
							replaceX_ = cursor.GetAX();
							replaceY_ = cursor.GetAY();
							replaceModel_ = cursor.GetModelID();
						}
					}
					else if (replaceX_ != cursor.GetAX() || replaceY_ != cursor.GetAY())
					{
						ChipModel replaceTarget = this.apdat_.chipModel_[replaceModel_];
						if (cursor.CheckBuild(replaceTarget))
						{
							// Histories and harvest lists of both cells are captured before either
							// cell is rebuilt, so they can be swapped afterwards.
							int cursorModelID = cursor.GetModelID();
							Vector cursorHistory = cursor.building_.buildHistory_;
							Vector sourceHistory = apdat_.player_.GetHomeMap().mapchips_[replaceY_][replaceX_].building_.buildHistory_;
							Vector cursorHarvest = cursor.building_.shopHarvest_;
							Vector sourceHarvest = apdat_.player_.GetHomeMap().mapchips_[replaceY_][replaceX_].building_.shopHarvest_;

							cursor.Build(replaceModel_);
							MapChip source = apdat_.player_.GetHomeMap().mapchips_[replaceY_][replaceX_];

							// A moved type 22 building takes its master record's position with it.
							if (cursor.GetModel().CheckType(22))
							{
								short[] master = apdat_.player_.GetMaster(replaceX_, replaceY_);
								if (master != null)
								{
									master[4] = (short)cursor.GetAX();
									master[5] = (short)cursor.GetAY();
								}
							}

							// If the cursor cell held a type 19 model, the source cell is cleared
							// with destructID_ instead of receiving that model, with the removal
							// effect and cooldown.
							if (apdat_.chipModel_[cursorModelID].CheckType(19))
							{
								source.Destruct(apdat_.player_.GetHomeMap(), destructID_, false);
								this.apdat_.AddEffect(0, source.GetDrawX() + 30, source.GetDrawHeightY() + 14, 0);
								this.buildEffectX_ = cursor.GetAX();
								this.buildEffectY_ = cursor.GetAY();
								this.buildEffectWait_ = 40;
							}
							else
							{
								source.Build(cursorModelID);
							}

							source.building_.buildHistory_ = cursorHistory;
							cursor.building_.buildHistory_ = sourceHistory;
							source.building_.shopHarvest_ = cursorHarvest;
							cursor.building_.shopHarvest_ = sourceHarvest;

							apdat_.player_.GetHomeMap().RebuildCheck(cursor);
							apdat_.player_.GetHomeMap().RebuildCheck(source);
							// build_ is set to 0 on both buildings after the swap.
							cursor.building_.build_ = 0;
							source.building_.build_ = 0;

							int[] fromList = new int[] { 0, 2 };
							for (int id = 0; id < fromList.Length; id++)
							{
								Vector human_ = apdat_.humans_[fromList[id]];
								for (int i = 0; i < human_.Size(); i++)
								{
									Human human = (Human)human_.ElementAt(i);
									if (human.GetHouseChip() != null)
										continue;

									Vector vec = apdat_.player_.GetHomeMap().GetHouseChip(id == 0 ? 1 : 8);
									if (vec.Size() <= 0)
										continue;

									MapChip house = human.map_.GetNearHouse(vec, (int)human.x_, (int)human.y_);

									if (house != null)
									{
										human.homeX_ = (short)house.GetAX();
										human.homeY_ = (short)house.GetAY();
										house.building_.humanHouseID_ = human.id_;
									}
								}
							}

							this.apdat_.RemoveSetChipEffect();
							Vector homeBeforeEvent = this.apdat_.player_.GetHomeMap().ColParam(true);
							for (int i = homeBeforeEvent.Size() - 1; 0 <= i; i--)
							{
								object[] obj = (object[])homeBeforeEvent.ElementAt(i);
								int[] color = (int[])obj[0];
								MapChip chip = (MapChip)obj[1];
								int order = 0;

								for (int j = 0; j < color.Length; j++)
								{
									if (color[j] == 0)
										continue;

									this.apdat_.AddSetChipEffect(j, color[j], chip.GetDrawX() + 30, chip.GetDrawHeightY() + 15, order * 50);
									order++;
								}
							}

							this.apdat_.player_.UpdataMapInfo();
							this.apdat_.player_.AddResearchPoint(1, Player.POINT.WOOD, -20, SubForm.GET_COIN_TYPE.IN_GAME);

							// Cleared so the next confirm picks a new source.
							replaceX_ = -1;
							replaceY_ = -1;
							replaceModel_ = -1;
						}
					}
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					ChangeState(STATE_MAIN);
				}
			}
			else if (state_ == STATE_MAP)
			{
				MoveCursor();

				if (canvas_.CheckKeyPulse(1048576))
				{
					WorldChip cursor = this.GetCursorWorldChip();
					if (cursor != null)
					{
						WorldChip parentChip = apdat_.worldMap_.GetParentChip(cursor);
						if (parentChip != null)
						{
							// Islands that are not selectable consume the key without opening
							// anything.
							if (!parentChip.IsSelect(false))
								return true;

							return Push(SubForm.CreateIslnadInfo(parentChip));
						}
					}
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					// Cancel returns to the home island with the cursor on the center of the
					// player's home cell.
					apdat_.player_.currentMapIndex_ = 0;
					int[] cell = Map.GetCellCenter(apdat_.player_.human_.homeX_, apdat_.player_.human_.homeY_);
					apdat_.player_.SetCursor(0, cell[0], cell[1]);
					apdat_.frmGame_.mode_ = 0;
					apdat_.frmGame_.SetCursor(cell[0], cell[1]);
					ChangeState(STATE_MAIN);
				}
			}
			else if (state_ == STATE_MAP_SELECT)
			{
				int size = this.mapSelectList_.Length;
				int oldIndex = mapSelectList_[this.mapChangeSelect_];
				// A touch on the selector saved the pre-touch selection, which replaces the value
				// read above so the change is still detected.
				if (this.mapChangeSelectOld_ != -1)
				{
					oldIndex = mapChangeSelectOld_;
					mapChangeSelectOld_ = -1;
				}

				// Left and right cycle with wrap-around; e.g. 3 choices and selection 0 moving
				// left gives (0 - 1 + 3) % 3 = 2.
				if (canvas_.CheckKeyRepeat(65536))
				{
					mapChangeSelect_ = (mapChangeSelect_ - 1 + size) % size;
				}

				if (canvas_.CheckKeyRepeat(262144) || apdat_.IsPushSoftLabel(27))
				{
					mapChangeSelect_ = (mapChangeSelect_ + 1 + size) % size;
				}

				int newIndex = mapSelectList_[mapChangeSelect_];

                // Values 0 and 2 show the home or the search island (currentMapIndex_ 0 or 1) in
                // island mode; value 1 switches to world mode and centers the world cursor on the
                // island being searched, or the home island.
                if (newIndex == 0)
                {
                    apdat_.player_.currentMapIndex_ = 0;
                    mode_ = MODE_MAIN;
                    if (oldIndex != newIndex)
                        SetPlayerCursor(true);
                }
                else if (newIndex == 2)
                {
                    apdat_ .player_.currentMapIndex_ = 1;
                    mode_ = MODE_MAIN;
                    if (oldIndex != newIndex)
                        SetPlayerCursor(true);
                }
                else
                {
					mode_ = MODE_MAP;
					if (oldIndex != newIndex)
					{
						SetPlayerCursor(true);
						data.Island island = (apdat_.player_.GetSearchIsland() != null ? apdat_.player_.GetSearchIsland() : apdat_.player_.GetHomeIsland());
						Vector chips = apdat_.worldMap_.parentChips_;

						for (int i = 0; i < chips.Size(); i++)
						{
							WorldChip chip = (WorldChip)chips.ElementAt(i);
							data.Island chipIsland = chip.GetIsland();
							if (island == chipIsland)
							{
								mapCursorX_ = chip.GetDrawX();
								mapCursorY_ = chip.GetDrawY();
								break;
							}
						}

						SetCursor(mapCursorX_, mapCursorY_);
					}
				}

				if (oldIndex != newIndex)
				{
					ViewChange();
				}

				// Cancel, up, down or confirm closes the selector into map or main state according
				// to the chosen mode.
				if (apdat_.IsPushSoftLabel(3) || canvas_.CheckKeyPulse(131072) || canvas_.CheckKeyPulse(524288) || canvas_.CheckKeyPulse(1048576))
				{
					ChangeState(mode_ == MODE_MAP ? STATE_MAP : STATE_MAIN);
				}
			}

			// Soft labels are refreshed every frame, so changes such as a new road start show at
			// once.
			SetStateSoftLabel();

			return true;
		}

		/// <summary>
		/// Puts cursor slot 0 on the center of the player's home cell while sailing, or on the
		/// character on a search or home map, recentering the camera when that map is shown; on a
		/// search map slot 1 follows the character and slot 0 stays on the home cell.
		/// </summary>
		public void SetPlayerCursor(bool sailing)
		{
			if (sailing && apdat_.player_.IsSailing())
			{
				int[] cursor = Map.GetCellCenter(apdat_.player_.human_.homeX_, apdat_.player_.human_.homeY_);
				apdat_.player_.SetCursor(0, cursor[0], cursor[1]);
				if (apdat_.player_.currentMapIndex_ == 0)
					SetCursor(cursor[0], cursor[1]);
			}
			else if (apdat_.player_.IsCharSearchMap())
			{
				int x = (int)apdat_.player_.human_.x_;
				int y = (int)apdat_.player_.human_.y_;
				apdat_.player_.SetCursor(1, x, y);
				SetCursor(x, y);

				int[] cursor = Map.GetCellCenter(apdat_.player_.human_.homeX_, apdat_.player_.human_.homeY_);
				apdat_.player_.SetCursor(0, cursor[0], cursor[1]);
				if (apdat_.player_.currentMapIndex_ == 0)
					SetCursor(cursor[0], cursor[1]);
			}
			else if (apdat_.player_.IsCharHomeMap())
			{
				int x = (int)apdat_.player_.human_.x_;
				int y = (int)apdat_.player_.human_.y_;
				apdat_.player_.SetCursor(0, x, y);
				SetCursor(x, y);
			}
		}

		/// <summary>
		/// Repaints the top bar when year, month, hour or money changed, when the minute is a
		/// multiple of 10, on request or during a fade, or else when the game size changed; the
		/// money text is drawn on every call.
		/// </summary>
		public void UpdateOffscreenTopBar(Graphics g)
		{
			bool draw = false;
			int setYear = apdat_.save_.ints[1];
			int setMonth = apdat_.save_.ints[2];
			int setTime = apdat_.save_.ints[3];
			// save_ ints[3] holds seconds into the day; e.g. 45300 gives hour 12 and minute 35.
			int setHour = setTime / 3600;
			int setMin = (setTime - setHour * 60 * 60) / 60;

			if (offYear_ != setYear || offMonth_ != setMonth || offHour_ != setHour || (setMin % 10 == 0) || offMoney_ != apdat_.player_.GetMoney() || this.refreshTopBar_ || this.fadeType_ != FADE_NONE)
			{
				offYear_ = setYear;
				offMonth_ = setMonth;
				offHour_ = setHour;
				offMoney_ = apdat_.player_.GetMoney();
				this.refreshTopBar_ = false;
				draw = true;
			}
			else if (oldGameWidth_ != surface.GameView.GetInstance().GetGameWidth() || oldGameHeight_ != surface.GameView.GetInstance().GetGameHeight())
			{
				// A size change is only checked when nothing else triggered the redraw.
				oldGameWidth_ = surface.GameView.GetInstance().GetGameWidth();
				oldGameHeight_ = surface.GameView.GetInstance().GetGameHeight();
				draw = true;
			}

			if (draw)
			{
				DrawUpInfoBar(g);
				apdat_.resGame_.DrawSeb(g, 1, 2, 12, apdat_.GetTimeZone());
				apdat_.DrawNumImage(g, 57, setYear, 0x2b, 1, 0, 4);
				apdat_.resGame_.DrawSeb(g, 45, 0, 2, 0);
				{
					// Korean text moves the month number 2 pixels right.
					int offset = AppData.IsKO() ? 2 : 0;
					apdat_.DrawNumImage(g, 42, setMonth, 0x2b, 9 + offset, 0, 4);
				}
				apdat_.resGame_.DrawSeb(g, 46, 12, 2, 1);
				int addMinToShowByFrame = 10;
				// Minutes show in steps of 10 with zero padding: 35 shows as 30 and 7 as 00.
				setMin = (setMin / addMinToShowByFrame) * addMinToShowByFrame;
				apdat_.DrawNumImage(g, 41, setHour, 84, 10, 0, 4);
				apdat_.resCom_.DrawSeb(g, 85, 10, 41, 10);
				string text = "" + setMin;

				if ((setMin / addMinToShowByFrame <= 0))
				{
					text = "0" + setMin;
				}

				apdat_.DrawNumImage(g, 41, text, 105, 10, 0, 4);
			}

			g.SetColor(255, 255, 255);
			// Right-aligned to the bar's right edge, x 235 on a 240-pixel wide game.
			g.DrawString(AppData.CommaSeparate(apdat_.player_.GetMoney()) + "Ｇ", 235 + (view_.GetGameWidth() - 240), 7, 4);
		}

		/// <summary>
		/// Draws the bar background in three slices: left cap, center repeated to fill, right cap;
		/// e.g. width 240, 20-pixel caps and a 50-pixel center leave 200 pixels filled by four
		/// center copies, and a shorter remainder draws a cropped last copy.
		/// </summary>
		private void DrawUpInfoBar(Graphics g)
		{
			int sLeft = 0;
			int sCen = 1;
			int sRig = 2;

			Seb seb = this.apdat_.resGame_.seb[0];
			int wLeft = seb.GetSprite(sLeft, 0)[4];
			int wCen = seb.GetSprite(sCen, 0)[4];
			int wRig = seb.GetSprite(sRig, 0)[4];
			int cx = view_.GetGameWidth();
			int x = 0;
			int y = 0;
			int offx = cx - wLeft - wRig;
			int allx = 0;

			Image[] img = this.apdat_.resGame_.img;
			int[] data = new int[]{ sLeft, sCen, sRig };
			for (int j = 0; j < data.Length; j++)
			{
				int[] spr = this.apdat_.resGame_.seb[0].GetSprite(data[j], 0);
				int width = 0;

				if (data[j] == sLeft || data[j] == sRig)
				{
					width = spr[4];
					g.DrawImage(img[spr[1]], x + allx + spr[6], y + spr[7], spr[2], spr[3], width, spr[5]);
					allx += width;
				}
				else
				{
					while (0 < offx)
					{
						width = wCen;
						if (offx - width < 0)
							width = offx;
						if (spr[4] < width)
							width = spr[4];
						g.DrawImage(img[spr[1]], x + allx + spr[6], y + spr[7], spr[2], spr[3], width, spr[5]);
						allx += width;
						offx -= width;
					}
				}
			}
		}


		/// <summary>
		/// Scratch point and triangle for the hit tests; checkTriangle_ holds nulls until Init
		/// fills it, so the hit tests need Init to have run.
		/// </summary>
		private Vector3D hitPoint_ = new Vector3D();
		private Vector3D[] checkTriangle_ = new Vector3D[3];

		/// <summary>
		/// Repaints the static background of the view from the island map or world map. The full
		/// path fills the view with backColor_ and draws everything; the scroll path copies the
		/// previous image by the camera delta and repaints only the exposed strips. Returns the
		/// shared rectangle buffer and restores VIEW_W/VIEW_H on exit.
		/// </summary>
		public int[][] UpdateOffscreen(Graphics g)
		{
			bool offBack = false;
			int[] color = GetBackColor();
			Map map = null;
			if (this.mode_ == MODE_MAIN)
			{
				map = apdat_.player_.GetCurrentMap();
			}

			// A changed background color, the map's sea redraw flag or the map selector mark the
			// cache dirty and clear the sea flag.
			if (backColor_[0] != color[0] || backColor_[1] != color[1] || backColor_[2] != color[2] || (map != null && map.seaDrawUpdata_) || this.state_ == STATE_MAP_SELECT)
			{
				if (map != null)
					map.seaDrawUpdata_ = false;
				backColor_[0] = color[0];
				backColor_[1] = color[1];
				backColor_[2] = color[2];
				qCamX_ = int.MaxValue;
				offBack = true;
			}

			// offBack is forced true here, so every call takes the full repaint branch.
			offBack = true;

			if (!offBack && qCamX_ == camX_ && qCamY_ == camY_)
				return null;

			int opx = VIEW_W;
			int opy = VIEW_H;

			try
			{
				VIEW_W = GetGameWidth();
				VIEW_H = GetGameHeight();
				int[][] scratch = updateOffscreen_tmp;
				int spLoop = 0;

				if (qCamX_ == int.MaxValue || offBack)
				{
					scratch[spLoop][0] = VIEW_X;
					scratch[spLoop][1] = VIEW_Y;
					scratch[spLoop][2] = VIEW_W;
					scratch[spLoop][3] = VIEW_H;
					spLoop++;

					g.SetColor(backColor_[0], backColor_[1], backColor_[2]);
					g.FillRect(VIEW_X, VIEW_Y, VIEW_W, VIEW_H);
					g.SetImageClip(VIEW_X, VIEW_Y, VIEW_W, VIEW_H);

					if (this.mode_ == 0)
					{
						if (map != null)
							map.DrawOffScreen(g, VIEW_X - camX_, VIEW_Y - camY_);
					}
					else
					{
						apdat_.worldMap_.Draw(g, VIEW_X - camX_, VIEW_Y - camY_, null, true, false);
					}

					g.ClearImageClip();
				}
				else
				{
					// Scroll path: xx is the shift to apply; e.g. the camera moving right by 10
					// gives xx -10, copying the image 10 pixels left and leaving a 10-pixel strip
					// on the right to repaint. A shift larger than the view repaints everything.
					int xx = qCamX_ - camX_;
					int yy = qCamY_ - camY_;
					int px = JMath.Abs(xx);
					int py = JMath.Abs(yy);
					int dx = VIEW_X;
					int dy = VIEW_Y;
					int dw = VIEW_W;
					int dh = VIEW_H;
					dw -= px;
					if (xx < 0) dx += px;
					dh -= py;
					if (yy < 0) dy += py;

					if (dw < 0 || dh < 0)
					{
						scratch[spLoop][0] = VIEW_X;
						scratch[spLoop][1] = VIEW_Y;
						scratch[spLoop][2] = VIEW_W;
						scratch[spLoop][3] = VIEW_H;
						spLoop++;
					}
					else
					{
						if (xx != 0 || yy != 0)
							g.CopyArea(dx, dy, dw, dh, xx, yy);

						if (xx < 0)
						{
							scratch[spLoop][0] = VIEW_W - px;
							scratch[spLoop][1] = VIEW_Y;
							scratch[spLoop][2] = px;
							scratch[spLoop][3] = VIEW_H;
							spLoop++;
						}
						else if (0 < xx)
						{
							scratch[spLoop][0] = 0;
							scratch[spLoop][1] = VIEW_Y;
							scratch[spLoop][2] = px;
							scratch[spLoop][3] = VIEW_H;
							spLoop++;
						}

						if (yy < 0)
						{
							scratch[spLoop][0] = VIEW_X;
							scratch[spLoop][1] = VIEW_Y + VIEW_H - py;
							scratch[spLoop][2] = VIEW_W;
							scratch[spLoop][3] = py;
							spLoop++;
						}
						else if (0 < yy)
						{
							scratch[spLoop][0] = VIEW_X;
							scratch[spLoop][1] = VIEW_Y;
							scratch[spLoop][2] = VIEW_W;
							scratch[spLoop][3] = py;
							spLoop++;
						}
					}

					g.SetColor(backColor_[0], backColor_[1], backColor_[2]);

					for (int i = 0; i < spLoop; i++)
					{
						g.FillRect(scratch[i][0], scratch[i][1], scratch[i][2], scratch[i][3]);
						g.SetImageClip(scratch[i][0], scratch[i][1], scratch[i][2], scratch[i][3]);

						if (this.mode_ == 0)
						{
							if (map != null)
								map.DrawOffScreen(g, VIEW_X - camX_, VIEW_Y - camY_);
						}
						else
						{
							apdat_.worldMap_.Draw(g, VIEW_X - camX_, VIEW_Y - camY_, null, true, false);
						}

						g.ClearImageClip();
					}
				}

				// The painted camera position is kept for the next delta.
				qCamX_ = camX_;
				qCamY_ = camY_;
				return scratch;
			}
			finally
			{
				VIEW_W = opx;
				VIEW_H = opy;
			}
		}

		public void Bg(Graphics g)
		{
		}

		/// <summary>
		/// Per-frame draw: recreates offscreens when needed, resets the view rectangle, keeps the
		/// zoom in range, draws the screen and overlays the fade; exceptions are logged with
		/// errLine_ when printing is on and rethrown.
		/// </summary>
		public override void Draw(Graphics g)
		{
			if (imgGameScreen_ == null)
			{
				MakeOffscreen();
			}

			base.Draw(g);
			this.errFunc_ = 2;
			errLine_ = 0;

			// Focus is cleared whenever another form is on top.
			if (!apdat_.IsTopForm(this))
			{
				this.focus_ = null;
			}

			if (mode_ == MODE_MAP)
			{
				VIEW_X = 0;
				VIEW_Y = 25;
				VIEW_W = view_.GetGameWidth();
				VIEW_H = view_.GetGameHeight() - 25;
			}
			else
			{
				VIEW_X = 0;
				VIEW_Y = 25;
				VIEW_W = view_.GetGameWidth();
				VIEW_H = view_.GetGameHeight() - 25;
			}

			// The zoom is first clamped to [min, max + padding]; SetScale then clamps it again to
			// [min, max].
			int scale = GetScale();
			int fixed_ = AppData.Clamp(scale, GetScaleMin(), GetScaleMax() + PINCH_SACLE_PADDING);
			if (fixed_ != scale)
			{
				SetScale(fixed_);
			}

			try
			{
				this._draw(g);
			}
			catch (System.Exception err)
			{
				if (Config.PRINT)
					Log.Info("errLine=" + this.errLine_);

				throw err;
			}

			// Fade overlay: black with alpha eased from 0 to 255 (fade out) or 255 to 0 (fade in)
			// over FADE_MAX_FRAME frames.
			if (this.fadeType_ != GameForm.FADE_NONE)
			{
				GameForm gframe = this;
				int alpha = 0;
				if (this.fadeType_ == FADE_OUT)
				{
					alpha = Graph.Easing(0, 255, FADE_MAX_FRAME, gframe.fadeFrame_, 0);
				}
				else
				{
					alpha = Graph.Easing(255, 0, FADE_MAX_FRAME, gframe.fadeFrame_, 0);
				}

				if (alpha != 0)
				{
					g.SetRenderMode(1, alpha, 255 - alpha);
					g.SetColor(0, 0, 0);
					g.FillRect(0, 0, this.view_.GetGameWidth(), this.view_.GetGameHeight());
					g.SetRenderMode();
				}
			}

			errFunc_ = -1;
		}

		/// <summary>
		/// Draws the screen: touch areas, the world map or island view from the offscreens with
		/// their overlays, the resource counters, the trophy box, the sailing and battle strip,
		/// popups and the map selector.
		/// </summary>
		public void _draw(Graphics g)
		{
			if (apdat_.IsTopForm(this))
			{
				if (this.state_ == STATE_MAIN || this.state_ == STATE_MAP || IsBuildState())
				{
					// Once a touch has started on the view, its area grows to 2000 by 2000 from
					// -1000 so the drag keeps tracking outside the view.
					if (this.view_.CheckFirstTouch(17))
					{
						GameView.AddTouch(g, 17,
							-1000, -1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(40));
					}
					else
					{
						GameView.AddTouch(g, 17,
							VIEW_X, VIEW_Y,
							VIEW_W, VIEW_H, 0,
							TouchOption.Drag(1, 1));
					}


					// In main state a strip from above the screen to just under the top bar
					// becomes touch component 4 with value 22.
					if (this.state_ == STATE_MAIN)
					{
						GameView.AddTouch(g, 4,
							VIEW_X, -200,
							VIEW_W, 200 + VIEW_Y + 10, 22,
							TouchOption.Create(32));
					}
				}
			}

			if (this.oldDrawAreaW_ != this.view_.GetGameWidth() || this.oldDrawAreaH_ != this.view_.GetGameHeight())
			{
				this.oldDrawAreaW_ = this.view_.GetGameWidth();
				this.oldDrawAreaH_ = this.view_.GetGameHeight();

				if (this.mode_ == MODE_MAIN)
				{

				}
				else if (this.mode_ == MODE_MAP)
				{
					camX_ = mapCursorX_ - GetGameWidth() / 2;
					camY_ = mapCursorY_ - GetGameHeight() / 2;
				}
			}

			// World map branch: requests a fresh offscreen, draws the top bar and the scaled view,
			// then the player's island marker, course markers, the helicopter and, while the
			// cursor is shown, the island info popup.
			if (this.mode_ == MODE_MAP || (this.state_ == STATE_MAP_SELECT && mapChangeSelect_ == 1))
			{
				requestUpdateOffscreen_ = true;

				g.DrawImage(imgGameScreenTop_.Image, 0, 0);
				g.DrawScaledImage(imgGameScreen_.Image,
					VIEW_X, VIEW_Y, VIEW_W, VIEW_H,
					VIEW_X, VIEW_Y, GetGameWidth(), GetGameHeight());


				g.SetClip(VIEW_X, VIEW_Y, VIEW_W, VIEW_H);
				int ofsX = VIEW_X - camX_;
				int ofsY = VIEW_Y - camY_;

				for (int i = 0; i < apdat_.worldMap_.parentChips_.Size(); i++)
				{
					WorldChip chip = (WorldChip)apdat_.worldMap_.parentChips_.ElementAt(i);
					if (chip.islandID_ == apdat_.player_.human_.map_.id_)
					{
						int w = chip.drawX_ + ofsX;
						int h = chip.drawY_ + ofsY;
						this.apdat_.resCom_.DrawSeb(g, w, h - 12, 22, 2);

						// The character portrait is clipped to an 18 by 15 frame.
						g.ClipRect(w + 2, h + 2 - 12, 18, 15, true);
						apdat_.player_.Draw(g, w + 12, h + 24 - 12, 1, 0);
						g.PopClip();
					}

					for (int j = 0; j < apdat_.islandList_[chip.islandID_].area_.Length; j++)
					{
						int w = chip.drawX_ + ofsX;
						int h = chip.drawY_ + ofsY;
						data.Area area = apdat_.areaList_[apdat_.islandList_[chip.islandID_].area_[j]];
						if (area.CheckSearchCourse(this.apdat_.player_.searchCourse_))
						{
							this.apdat_.resCom_.DrawSeb(g, w + 12 + 8, h + 24 - 12 - 16, 53, 6);
							break;
						}
					}
				}

				WorldChip cursor = this.GetCursorWorldChip();
				apdat_.player_.DrawHeli(g, ofsX, ofsY, false);

				if (apdat_.IsTopForm(this))
				{
					if (0 < this.cursorHideWait_)
					{
						if (cursor != null && cursor.IsSelect(true))
						{
							for (int i = 0; i < apdat_.worldMap_.parentChips_.Size(); i++)
							{
								WorldChip chip = (WorldChip)apdat_.worldMap_.parentChips_.ElementAt(i);
								if (chip.islandID_ == cursor.islandID_)
								{
									int w = chip.GetDrawX() + 10 + ofsX - 61;
									int h = chip.GetDrawY() + 5 + ofsY - 25 - 30;
									apdat_.resGame_.DrawSeb(g, w, h, 17, 0, 0);

									Island island = chip.GetIsland();

									// Island mark: 24 by default, 53 with pirateShipFlag_ 0, 52
									// with colosseumFlag_ 0, the colosseum taking precedence when
									// both are 0.
									int markId = 24;
									if (island != null)
									{
										if (island.pirateShipFlag_ == 0)
										{
											markId = 53;
										}
										if (island.colosseumFlag_ == 0)
										{
											markId = 52;
										}
									}

									apdat_.resGame_.DrawSeb(g,
										w + 16,
										h + 16,
										markId);

									g.SetColor(AppData.COLOR_FONT_BLACK);
									g.DrawString(chip.GetIsland().GetName(), chip.GetDrawX() + ofsX + 10, h + 4, 2);

									if (0 < island.GetClearAreaRatio())
									{
										apdat_.resGame_.DrawSeb(g, w + 61 - 26 - 22, h + 23, 60, 0);
										island.DrawClearAreaRatio(g, w + 61 - 26 + 18, h + 23);
									}

									if (island.CheckInvest())
									{
										apdat_.resGame_.DrawSeb(g, w + 61 - 26 - 22, h + 23 + 14, 60, 1);
										int bx = w + 61 - 26 + 18;
										int by = h + 23 + 14;

										g.SetColor(255, 255, 255);
										g.DrawRect(bx, by, 52, 12 - 1);
										g.SetColor(254, 191, 83);
										g.FillRect(bx + 1, by + 1, 52 - 1, 12 - 2);

										apdat_.DrawMater(g, 58, bx + 4, by + 1, island.GetTotalInvestRatio());
									}

									break;
								}
							}
						}

						int offset = 0;
						this.apdat_.resCom_.DrawSeb(g, this.mapCursorX_ + ofsX, this.mapCursorY_ + ofsY, 3, offset);
					}
				}

				g.ClearClip();
			}
			else
			{
				// Island view: composes the offscreens and bottom bars, then shows the island name
				// banner while its timer runs.
				this.DrawMainArea(g);

				if (0 < this.showIslandNameTime_)
				{
					this.showIslandNameTime_--;

					int adjustX = (view_.GetGameWidth() - 240) / 2;
					g.SetClip(57 + adjustX, 41, 122, 21);
					apdat_.resGame_.DrawSeb(g, 57 + adjustX, 41, 17, 0, 0);
					g.ClearClip();

					g.SetColor(AppData.COLOR_FONT_BLACK);
					Island island = apdat_.player_.GetCurrentIsland();
					string islandName = island.GetName();
					int islandNameWidth = g.GetFont(null).StringWidth(islandName);
					g.DrawString(islandName, view_.GetGameWidth() / 2, 46, 2);

					int markId = 24;
					if (island != null)
					{
						if (island.pirateShipFlag_ == 0)
						{
							markId = 53;
						}
						if (island.colosseumFlag_ == 0)
						{
							markId = 52;
						}
					}

					apdat_.resGame_.DrawSeb(g,
						view_.GetGameWidth() / 2 - islandNameWidth / 2 - 16, 4 + 53,
						markId);
				}
			}

			if (apdat_.player_.heliState_ == 1)
			{
				apdat_.resGame_.DrawSeb(g, 0, 26, 39);
			}

			int origx = g.GetOriginX();
			int origy = g.GetOriginY();

			try
			{
				// Counters are laid out for a 240-pixel width and shifted right by the extra
				// width; the origin is restored in finally.
				g.SetOrigin(origx + (view_.GetGameWidth() - 240), origy);

				int width = apdat_.resGame_.seb[1].GetBoundingRect()[2];
				apdat_.resGame_.DrawSeb(g, 240 - width, VIEW_Y, 1);

				for (int i = 0; i < GameForm.pointList_.Length; i++)
				{
					int x = 120 + i * 45 - 14;
					apdat_.resCom_.DrawSeb(g, x, VIEW_Y, 44, (int)pointList_[i]);
					apdat_.DrawNumImage(g, 24,
									apdat_.player_.GetResearchPoint(pointList_[i]),
									x + 40, VIEW_Y + 2, 0, 4);
					x = x + 40 + 1;
					g.SetColor(58, 32, 4);
					g.FillRect(x, VIEW_Y + 2, 2, 10);
					// A 10-pixel bar shows the point ratio in tenths, e.g. 73 percent fills 7
					// pixels; it turns red at 100 percent.
					int pointRatio = 10 * apdat_.player_.GetResearchPointRatio(pointList_[i]) / 100;
					if (0 < pointRatio)
					{
						g.SetColor((10 <= pointRatio) ? Graphics.GetColorOfRGB(255, 0, 0) : Graphics.GetColorOfRGB(35, 255, 109));
						g.FillRect(x, VIEW_Y + 2 + (10 - pointRatio), 2, pointRatio);
					}
				}
			}
			finally
			{
				g.SetOrigin(origx, origy);
			}

			if (state_ == STATE_MAIN || state_ == STATE_MAP)
			{
				if (apdat_.IsTopForm(this))
				{
					DrawTrophyEvent(g, 0, VIEW_Y + 1);
				}
			}

			// An embedded battle is always drawn in its clip; the search panel and sailing strip
			// also show while the battle's state is 0, otherwise framing lines are drawn.
			if (state_ == STATE_MAIN || state_ == STATE_MAP)
			{
				int width = this.view_.GetSideSoftWidth();
				// Shifts layouts designed for a 240-pixel height down to the actual bottom.
				int sailingOfsY = this.view_.GetGameHeight() - 240;
				int GWIDTH = this.view_.GetGameWidth() - this.view_.GetSideSoftWidth() * 2;
				int GHEIGHT = this.view_.GetGameHeight();

				if (this.apdat_.player_.frmBattle_ == null)
				{
					this.apdat_.player_.DrawSearch(g, width, 240 + sailingOfsY, GWIDTH, GHEIGHT);
					this.DrawSailing(g, width, 240 - apdat_.player_.sailingBottomHeight_ + sailingOfsY);
				}
				else
				{
					if (this.apdat_.player_.frmBattle_.state_ == 0)
					{
						this.apdat_.player_.DrawSearch(g, width, 240 + sailingOfsY, GWIDTH, GHEIGHT);
						this.DrawSailing(g, width, 240 - apdat_.player_.sailingBottomHeight_ + sailingOfsY);
					}

					int sizeW = view_.GetGameWidth();
					g.ClipRect(0, 182 + sailingOfsY, sizeW, 58, true);
					this.apdat_.player_.frmBattle_.DrawAutoBattle(g, width, 152 + sailingOfsY, 240, 240);
					g.PopClip();

					if (this.apdat_.player_.frmBattle_.state_ != 0)
					{
						g.SetColor(6, 118, 150);
						g.FillRect(0, 179 + sailingOfsY, sizeW, 1);
						g.SetColor(0, 149, 234);
						g.FillRect(0, 180 + sailingOfsY, sizeW, 1);
						g.SetColor(6, 118, 150);
						g.FillRect(0, 181 + sailingOfsY, sizeW, 1);
						g.SetColor(6, 118, 150);
						g.FillRect(0, 238 + sailingOfsY, sizeW, 1);
						g.SetColor(0, 149, 234);
						g.FillRect(0, 239 + sailingOfsY, sizeW, 1);
					}
				}
			}

			if (apdat_.IsTopForm(this))
			{
				apdat_.DrawPopup(g, view_.GetGameWidth() - 240, 69);
			}

			if (this.state_ == STATE_MAP_SELECT)
			{
				this.DrawMapSelect(g, 0, 93 + (view_.GetGameHeight() - 240) / 2);
				SubForm.DrawBattleMembar(g, 1 + view_.GetSideSoftWidth(), view_.GetGameHeight() - 43, 1, true);
			}
		}

		/// <summary>
		/// Drives encounters while the player's human moves on the world map (mapMoveMode_ not 0).
		/// With no enemy queued it counts down a random delay, picks a group from the island under
		/// the player, decides flee or fight and queues one record; with a record queued it moves
		/// it and starts a battle on contact. Always returns false.
		/// </summary>
		private bool ProSailing()
		{
			if (this.apdat_.player_.frmBattle_ != null)
				return false;

			if (apdat_.player_.human_.mapMoveMode_ == 0)
			{
				apdat_.player_.mapEnemy_.RemoveAllElements();
				apdat_.player_.mapApperEnemyCount_ = -1;
				return false;
			}

			if (apdat_.player_.mapEnemy_.Size() <= 0)
			{
				// The delay comes from GetRand(100, 400) in the air (moveState_ 8) and
				// GetRand(200, 400) otherwise, then is counted down each pass.
				if (apdat_.player_.mapApperEnemyCount_ == -1)
				{
					if (apdat_.player_.human_.moveState_ == 8)
					{
						apdat_.player_.mapApperEnemyCount_ = AppData.GetRand(100, 400);
					}
					else
					{
						apdat_.player_.mapApperEnemyCount_ = AppData.GetRand(200, 400);
					}
				}

				apdat_.player_.mapApperEnemyCount_--;

				if (apdat_.player_.mapApperEnemyCount_ < 0)
				{
					apdat_.player_.mapApperEnemyCount_ = -1;

					int[] cell = WorldMap.GetCellLocation(apdat_.player_.human_.x_, apdat_.player_.human_.y_);
					WorldChip worldchip = apdat_.worldMap_.GetAryMapChip(cell[0], cell[1]);

					if (worldchip == null)
						return false;
					//-- 海域の取得 --
					data.Island island = worldchip.GetIsland();

					if (island == null)
						return false;

					int[][] enemys = null;
					if (apdat_.player_.human_.moveState_ == 8)
					{
						enemys = island.skyEnemy_;
					}
					else
					{
						enemys = island.seaEnemy_;
					}

					if (enemys == null || enemys.Length <= 0)
						return false;

					int gid = -1;

					// Rolls through the list until an entry's chance ([i][1]) passes; the first
					// passing entry's group id ([i][0]) is used.
					while (gid == -1)
					{
						for (int i = 0; i < enemys.Length && gid == -1; i++)
						{
							if (AppData.GetRandInt(101) <= enemys[i][1])
							{
								gid = enemys[i][0];
							}
						}
					}

					int typeFaild = 0;
					int typeFight = 1;

					// With moveState_ 4 the encounter is a flee (kind 0) when GetRandInt(100) is
					// at most 50; otherwise it is a fight (kind 1).
					int result = (apdat_.player_.human_.moveState_ == 4 && AppData.GetRandInt(100) <= 50) ? typeFaild : typeFight;

					int x = 0;
					int moveModeInit = 0;
					int moveModeEnd = 0;
					int adjust = 3;

					int eid = apdat_.groupList_[gid].GetGroupLeader();
					int lv = (apdat_.player_.human_.moveState_ == 8) ? island.skyLv_ : island.seaLv_;


					// A fleeing enemy enters from one end: side 1 starts at -200, side 3 past the
					// route end; a fighting one appears just ahead of the player's current
					// position.
					if (result == typeFaild)
					{
						adjust = (AppData.GetRandInt(100) <= 50) ? 3 : 1;
						x = (adjust == 1) ? -200 : (int)apdat_.player_.sailingMoveLengthMax_ * 2 + 240;
						moveModeInit = 30;
					}
					else
					{
						x = ((apdat_.player_.human_.moveState_ == 8 ? 70 : 60) + (int)apdat_.player_.sailingMoveLengthNow_ * 2);
						moveModeInit = 110;
					}

					// Record layout by index: 0 kind, 1 strip x, 2 value DrawSailing adds to y, 3
					// frame counter, 4 side (1 or 3), 5 leader enemy id, 6 status (1 until
					// contact), 7 group id, 8 level.
					this.apdat_.player_.mapEnemy_.AddElement(new int[] { result, x, moveModeInit, moveModeEnd, adjust, eid, 1, gid, lv });
				}
			}
			else
			{
				int kind = 0;
				int xPos = 1;
				int pos = 3;
				int modeEnd = 4;
				int status = 6;
				int gid = 7;
				int lv = 8;

				int[] data = (int[])this.apdat_.player_.mapEnemy_.ElementAt(0);

				//-- 敵の状況を見ている地点 --
				int mapMotionSize = 30 + (int)apdat_.player_.sailingMoveLengthNow_ * 2;
				// mapMotionSize is the player's strip position, using the same 30-pixel offset
				// DrawSailing adds to the player.
				bool overChange = false;

				//-- 敵の逃げ --------------------
				if (data[kind] == 0)
				{
					// A fleeing enemy moves 6 pixels per pass; coming within 16 pixels of the
					// player starts the battle.
					data[xPos] = data[xPos] + ((data[modeEnd] == 1) ? 6 : (-6));
					data[pos]++;

					if (JMath.Abs(mapMotionSize - data[xPos]) <= 16)
					{
						data[status] = 0;
						overChange = true;
					}
				}

				//-- 敵の戦闘 --------------------
				if (data[kind] == 1)
				{
					// A fighting enemy animates within 60 pixels and triggers the battle within
					// 20.
					if (JMath.Abs(mapMotionSize - data[xPos]) <= ((apdat_.player_.human_.moveState_ == 8) ? 60 : 60))
					{
						data[pos]++;
					}

					if (JMath.Abs(mapMotionSize - data[xPos]) <= 20)
					{
						data[status] = 0;
						overChange = true;
					}
				}

				// Sky battles use attribute 3 and background 13, sea ones 2 and 12; auto battle
				// mode 1 switches to a full battle form, otherwise the battle runs in
				// player_.frmBattle_, and ProSailing does nothing while that is set.
				if (overChange)
				{
					apdat_.PlaySe(32);

					Course course = new Course();
					course.areaTmpLv_ = data[lv];

					course.attribute_ = (apdat_.player_.human_.moveState_ == 8) ? 3 : 2;
					course.battleBack_ = (apdat_.player_.human_.moveState_ == 8) ? 13 : 12;

					course.areaIndex_ = -1;

					FormManager formMan = FormManager.GetInstance();

					if (apdat_.player_.autoBattleMode_ == 1)
					{
						apdat_.frmBattle_ = new BattleForm();
						this.apdat_.frmBattle_.SetArea(course, this.apdat_.groupList_[data[gid]], -1);
						formMan.ChangeCurrentForm(this.apdat_.frmBattle_, false);
					}
					else
					{
						this.apdat_.player_.frmBattle_ = new BattleForm();
						this.apdat_.player_.frmBattle_.SetArea(course, this.apdat_.groupList_[data[gid]], -1);
						this.apdat_.player_.frmBattle_.Init();
					}

					this.apdat_.player_.mapEnemy_.RemoveElementAt(0);
				}
			}

			return false;
		}

		/// <summary>
		/// Draws the sailing strip: parallax background, clouds, the home island and destination,
		/// the player, an approaching enemy, a foreground layer, the sky tint and a percent meter.
		/// The background resource is loaded on demand and released when the strip is below the
		/// screen.
		/// </summary>
		public void DrawSailing(Graphics g, int ofx, int ofy)
		{
			if (view_.GetGameHeight() <= ofy)
			{
				this.firstInit_ = false;

				if (this.resSailingBack_ != null)
				{
					this.resSailingBack_.Dispose();
				}

				this.resSailingBack_ = null;
				this.drawSailingCam_ = 0;
				return;
			}

			if (this.resSailingBack_ == null)
			{
				int backgroundID = 12;
				int seaSkyID = 1;
				// 00 - 海
				if (apdat_.player_.human_.moveState_ == 8)
				{
					backgroundID = 13;
					seaSkyID = 0;
				}

				// Resource names use two-digit zero padding, e.g. background 12 gives img12.inf.
				this.resSailingBack_ = new ResourceManager("img" + StringUtil.FormatString((backgroundID + ""), 2, '0') + ".inf", "seb" + StringUtil.FormatString((seaSkyID + ""), 2, '0') + ".inf", null, null, null, null, null);
				this.resSailingBack_.Load(RecordStore.ReadRecord(1, 20), 3);
			}

			int GWIDTH = view_.GetGameWidth();
			int BWIDTH = 33;

			g.SetColor(11, 200, 243);
			g.DrawLine(0, ofy, GWIDTH, ofy, 1);
			g.SetColor(84, 108, 112);
			g.DrawRect(0, ofy + 1, GWIDTH - 1, BWIDTH - 1 - 1);
			g.SetColor(11, 157, 186);
			g.DrawLine(0, ofy + 1, GWIDTH, ofy + 1, 1);

			int progress = 0;
			int prolimit = (int)apdat_.player_.sailingMoveLengthMax_ * 2;
			int proimm = (int)apdat_.player_.sailingMoveLengthNow_ * 2;

			// After the first frame, drawSailingCam_ moves halfway toward the target; e.g. target
			// 100 from 0 gives 50, 75, 87.5.
			if (this.firstInit_)
			{
				float newSailingCam = (apdat_.player_.sailingMoveLengthNow_ * 2.0f - this.drawSailingCam_) / 2.0f;
				this.drawSailingCam_ = this.drawSailingCam_ + newSailingCam;
			}
			else
			{
				this.firstInit_ = true;
				this.drawSailingCam_ = apdat_.player_.sailingMoveLengthNow_ * 2;
			}

			proimm = (int)this.drawSailingCam_;

			int islandOffset = 30;
			int offsetTime = 120;
			int sailX = 0;
			// Once the player passes 90 pixels the scene scrolls left with it, capped at the route
			// length minus 180; e.g. length 400 and position 200 give sailX -110.
			if (offsetTime - islandOffset < proimm)
			{
				int moveLength = proimm - (offsetTime - islandOffset);
				int maxMoveLength = prolimit - islandOffset * 3 - (offsetTime - islandOffset);

				sailX = moveLength;
				sailX = -AppData.Clamp(sailX, 0, maxMoveLength);
			}

			int put = 0;
			try
			{
				//Background
				put = 0;
				// The background moves at two thirds of the scroll speed.
				apdat_.DrawRepeat(g, this.resSailingBack_, 0, 0, ofx + sailX * 10 / 15, ofy + 2, 0, view_.GetGameWidth());

				//-- 雲 --
				put = 1;
				// Clouds sit at cloudPosRatio_ percent of the route and bob on waveTable_,
				// even-indexed ones at half the rate of the others.
				for (int i = 0; i < cloudPosRatio_.Length; i++)
				{
					int camPos = prolimit * cloudPosRatio_[i] / 100;
					int flow = 4;
					if (i % 2 == 0)
						flow = 8;
					this.resSailingBack_.DrawSeb(g, ofx + camPos + sailX + sailX / 4 + islandOffset, ofy + 2 + waveTable_[(proimm / flow) % waveTable_.Length] / 2, 0, 0, 1);
				}

				//-- 自分の島 --
				put = 2;
				if (apdat_.player_.human_.moveState_ != 8)
				{
					this.apdat_.resGame_.DrawSeb(g, ofx + islandOffset - 10 + sailX, ofy + 30, 24);

					//-- 到着地点 --
					put = 3;
					int backIslandID = 24;
					data.Island backIsland = apdat_.player_.GetSearchIsland();
					int waveOffset = 0;
					if (backIsland != null)
					{
						if (backIsland.colosseumFlag_ == 0)
						{
							backIslandID = 52;
						}
						// Here the pirate ship check comes second, so pirateShipFlag_ 0 decides
						// the mark when both flags are 0, and the pirate ship also bobs.
						if (backIsland.pirateShipFlag_ == 0)
						{
							backIslandID = 53;
							waveOffset = (waveTable_[(proimm / 2) % waveTable_.Length] / 2 == 0) ? 1 : 0;

						}
					}
					apdat_.resGame_.DrawSeb(g, ofx + islandOffset + prolimit + sailX, ofy + 30 + waveOffset, backIslandID);
				}

				int pox = ofx + islandOffset + sailX + proimm;

				//-- 自分キャラ --
				if (apdat_.player_.human_.moveState_ == 8)
				{
					if (apdat_.player_.human_.vehicleType_ == 3)
					{
						this.apdat_.vehicleList_[7].DrawMap(g, pox, ofy + 30 - 8, 0, 0, 1);
					}
					else
					{
						this.apdat_.resGame_.DrawSeb(g, pox, ofy + 30 + waveTable_[(proimm / 2) % waveTable_.Length] / 2, 48);
					}
				}
				else
				{
					apdat_.charList_[apdat_.player_.human_.characterIndex_].Draw(g, pox, ofy + 30 + waveTable_[(proimm / 2) % waveTable_.Length] / 2, 31);
				}

				//-- 敵の発見 --
				bool encounterSpange = false;
				if (0 < apdat_.player_.mapEnemy_.Size())
				{
					int kind = 0;
					int idX = 1;
					int idY = 2;
					int cam = 3;
					int frm = 4;
					int eid = 5;
					int status = 6;
					int[] enemyData = (int[])apdat_.player_.mapEnemy_.ElementAt(0);
					encounterSpange = (enemyData[status] == 0);
					Enemy enemy = apdat_.enemyList_[enemyData[eid]];
					int move = 0;

					// A fleeing enemy is drawn between three effect layers, mirrored when its side
					// is 1; a fighting one jumps along a curve whose parameter rises 163 per
					// frame.
					if (enemyData[kind] == move)
					{
						int animetionTime = apdat_.GetEffectMaxFrame(5);
						int adjust = (enemyData[frm] == 3) ? 1 : (-1);
						int effectId = 5 + ((enemyData[frm] == 1) ? 1 : 0);

						if (enemyData[frm] == 1)
						{
							g.SetFlipMode(2);
						}

						apdat_.DrawEffect(g, enemyData[idX] + ofx + (-10) * adjust + sailX, enemyData[idY] + ofy - 2 - enemyData[cam] % animetionTime / 2, effectId, (enemyData[cam] + 4 + animetionTime) % animetionTime);

						if (enemyData[frm] == 1)
						{
							g.SetFlipMode(0);
						}

						enemy.SetSeb((enemyData[frm] == 3) ? 18 : 19);
						enemy.Frame();
						enemy.Draw(g, enemyData[idX] + ofx + sailX, enemyData[idY] + ofy, 0);

						if (enemyData[frm] == 1)
						{
							g.SetFlipMode(2);
						}

						apdat_.DrawEffect(g, enemyData[idX] + ofx + sailX, enemyData[idY] + ofy, effectId, (enemyData[cam] + animetionTime) % animetionTime);
						apdat_.DrawEffect(g, enemyData[idX] + ofx + (8) * adjust + sailX, enemyData[idY] + ofy + 2 - enemyData[cam] % animetionTime, effectId, ((enemyData[cam] * 2) + animetionTime) % animetionTime);

						if (enemyData[frm] == 1)
						{
							g.SetFlipMode(0);
						}
					}
					else
					{
						int enemyJump = 163 * enemyData[cam];

						// 163 × 25 = 4075, so the parameter reaches its 4096 cap on frame 26.
						if (4096 < enemyJump)
						{
							enemyJump = 4096;
						}

						int jump = Graph.Bezier(0, 0, 0, -160, 0, -80, enemyJump, null)[1];

						enemy.SetSeb((enemyData[frm] == 3) ? 18 : 19);
						enemy.Frame();
						enemy.Draw(g, enemyData[idX] + ofx + sailX, enemyData[idY] + ofy, jump);
					}
				}

				// A contact flash shows once the status drops to 0.
				if (encounterSpange)
				{
					apdat_.DrawEffect(g, pox, ofy + 30, 4, false);
				}

				if (apdat_.player_.human_.moveState_ == 8)
				{
					apdat_.DrawRepeat(g, this.resSailingBack_, 0, 0, ofx + ((sailX * 20) / 10) - (int)(this.drawSailingCam_ / 10), ofy + 2, 2, GWIDTH);
				}
				else
				{
					apdat_.DrawRepeat(g, this.resSailingBack_, 0, 0, ofx + ((sailX * 20) / 10) - (int)(this.drawSailingCam_ / 10), ofy + 2 + waveTable_[(proimm / 2) % waveTable_.Length], 2, GWIDTH);
				}
			}
			catch (System.Exception)
			{
				Log.Info("errline=" + put);
			}

			g.SetClip(0, ofy + 1, GWIDTH, BWIDTH - 2);
			DrawSky(g, 100);
			g.ClearClip();

			int xofs = GWIDTH - view_.GetSideSoftWidth();
			int per = 0;
			// Percent of the route done; it stays 0 when the route length is 0.
			if (0 < prolimit)
			{
				per = proimm * 100 / prolimit;
			}

			apdat_.DrawScaleMater(g, apdat_.resGame_, 22, 0, ofy + BWIDTH, per, GWIDTH);
			apdat_.resCom_.DrawSeb(g, xofs - 12, ofy + BWIDTH - 1, 52, 10);
			apdat_.DrawNumImage(g, 52, per, xofs - 14, ofy + BWIDTH - 1, 0, 4);
		}

		/// <summary>
		/// Draws the selector with one 34-pixel button per choice, registered as touch component 3
		/// with value 0x200000 ORed with its index. E.g. width 240, 3 choices and 44-pixel spacing
		/// give buttons at x 64, 108 and 152; 2 choices with 56-pixel spacing give 75 and 131.
		/// </summary>
		private void DrawMapSelect(Graphics g, int x, int y)
		{
			// Fill Rect
			GameView.AddTouch(4);
			int iAlpha = 128;

			// The bar is translucent only at high quality.
			if (apdat_.CheckQuality())
			{
				g.SetRenderMode(1, iAlpha, 255 - iAlpha);
			}

			int width = this.view_.GetGameWidth();
			g.SetColor(63, 149, 211);
			g.FillRect(x, y, width, 48);
			g.SetColor(158, 236, 255);
			g.DrawLine(0, y + 2, width, y + 2, 1);
			g.DrawLine(0, y + 48 - 3, width, y + 48 - 3, 1);

			g.SetRenderMode();

			int size = this.mapSelectList_.Length;
			int width_ = 34;
			int height_ = 34;

			apdat_.resGame_.DrawSeb(g, 21 + (width - 240) / 2, 59, 49);

			string name = "";

			if (mapSelectList_[this.mapChangeSelect_] == 0)
			{
				name = "自分の島を見ます";
			}
			else if(mapSelectList_[this.mapChangeSelect_] == 2)
			{
				name = "派遣中のﾒﾝﾊﾞｰを追います";
			}
			else
			{
				name = "周辺の島を見ます";
			}

			g.SetColor(255, 255, 255);

			g.DrawString(name, width / 2, 64, 2);

			int offsetHeight = size == 3 ? 44 : 56;

			int x_ = width / 2 - width_ / 2;
			x_ -= (size / 2) * (offsetHeight / 2);
			x_ -= size % 2 != 0 ? (width_ / 2) : 0;

			for (int i = 0; i < size; i++)
			{
				if (i == mapSelectList_[mapChangeSelect_])
				{
					g.SetColor(152, 164, 143);
					g.DrawRect(x_, y + 6, width_ - 1, height_ - 1);
					g.SetColor(236, 255, 223);
					g.DrawRect(x_, y + 6, width_ - 1 - 1, height_ - 1 - 1);
					g.SetColor(203, 217, 184);
					g.DrawLine(x_ + 1, y + 6 + 1, x_ + width_ - 1 - 1 - 1, y + 6 + 1, 1);
					g.SetColor(78, 218, 0);
					g.FillRect(x_ + 1, y + 6 + 2, width_ - 3, height_ - 4);
				}
				else
				{
					g.SetColor(82, 123, 135);
					g.DrawRect(x_, y + 6, width_ - 1, height_ - 1);
					g.SetColor(128, 192, 210);
					g.DrawRect(x_, y + 6, width_ - 1 - 1, height_ - 1 - 1);
					g.SetColor(7, 178, 229);
					g.DrawLine(x_ + 1, y + 6 + 1, x_ + width_ - 1 - 1 - 1, y + 6 + 1, 1);
					g.SetColor(6, 139, 181);
					g.FillRect(x_ + 1, y + 6 + 2, width_ - 3, height_ - 4);
				}

				GameView.AddTouch(g, 3,
					x_, y + 6, width_ - 1, height_ - 1,
					2097152 | i,
					TouchOption.Create().Margin(40, 40, 40, 40));
				
				apdat_.resGame_.DrawSeb(g, x_ + 4, y + 6 + 3, 21, i);

				if (i == mapSelectList_[mapChangeSelect_])
				{
					apdat_.resCom_.DrawSeb(g, x_ - 2, y + 24, 27, 0);
					apdat_.resCom_.DrawSeb(g, x_ + 35, y + 24, 27, 1);
				}

				x_ += offsetHeight;
			}
		}

		/// <summary>
		/// Composes the island view from the offscreens, shows edge arrows while a build cell is
		/// dragged near the view edge, and draws the bottom bar chosen during DrawOffscreen.
		/// </summary>
		private void DrawMainArea(Graphics g)
		{
			requestUpdateOffscreen_ = true;

			g.DrawImage(imgGameScreenTop_.Image, 0, 0);
			g.DrawScaledImage(imgGameScreen_.Image,
				VIEW_X, VIEW_Y, VIEW_W, VIEW_H,
				VIEW_X, VIEW_Y, GetGameWidth(), GetGameHeight());

			g.SetClip(VIEW_X, VIEW_Y, VIEW_W, VIEW_H);

			// The arrows start fading once the drag is 20 frames old and are gone 20 frames later;
			// the 24-pixel edge bands match those MoveCursor uses to scroll.
			if (IsBuildState() && view_.CheckFirstTouch(17) && !isBuildTrack_ && touchBuildDrag_)
			{
				touchBuildDragFrame_++;
				int alpha = 255;
				if (20 < touchBuildDragFrame_)
				{
					alpha = Graph.Easing(255, 0, 20, touchBuildDragFrame_ - 20, 0);
				}

				if (0 < alpha)
				{
					MapChip cursor = this.GetCursorChip();
					if (cursor != null)
					{
						g.SetRenderMode(1, alpha);
						// Screen position of the cursor chip center converted from world pixels
						// with the zoom; e.g. scale 200 doubles the distance from the camera.
						int cx = VIEW_X + (cursor.GetDrawX() + 30 - camX_) * GetScale() / 100;
						int cy = VIEW_Y + (cursor.GetDrawHeightY() + 15 - camY_) * GetScale() / 100;
						apdat_.resGame_.DrawSeb(g, cx + SHOW_NAME_TIME, cy - 30, 62, 0);
						apdat_.resGame_.DrawSeb(g, cx + SHOW_NAME_TIME, cy + 30, 62, 1);
						apdat_.resGame_.DrawSeb(g, cx - SHOW_NAME_TIME, cy + 30, 62, 2);
						apdat_.resGame_.DrawSeb(g, cx - SHOW_NAME_TIME - 2, cy - 30 - 7, 62, 3);
						g.SetRenderMode();
					}
				}

				int tx = view_.lastTouchX;
				int ty = view_.lastTouchY;
				int width = VIEW_W;
				int height = VIEW_H - 22;
				if (ty < VIEW_Y + 24)
				{
					apdat_.DrawSebScale(g, VIEW_X, VIEW_Y, apdat_.resGame_.seb[64], 0, width, -1);
					apdat_.resGame_.DrawSeb(g, VIEW_X + width / 2, VIEW_Y, 63, 0);
				}
				if (VIEW_X + width - 24 < tx)
				{
					apdat_.DrawSebScale(g, VIEW_X + width, VIEW_Y, apdat_.resGame_.seb[64], 1, -1, height);
					apdat_.resGame_.DrawSeb(g, VIEW_X + width, VIEW_Y + height / 2, 63, 1);
				}
				if (VIEW_Y + height - 24 < ty)
				{
					apdat_.DrawSebScale(g, VIEW_X, VIEW_Y + height, apdat_.resGame_.seb[64], 2, width, -1);
					apdat_.resGame_.DrawSeb(g, VIEW_X + width / 2, VIEW_Y + height, 63, 2);
				}
				if (tx < VIEW_X + 24)
				{
					apdat_.DrawSebScale(g, VIEW_X, VIEW_Y, apdat_.resGame_.seb[64], 3, -1, height);
					apdat_.resGame_.DrawSeb(g, VIEW_X, VIEW_Y + height / 2, 63, 3);
				}
			}

			MapChip curs = this.GetCursorChip();

			int ofsX = VIEW_X - camX_;
			int ofsY = VIEW_Y - camY_;

			if (this.drawBottomChipInfoFlag_)
				this.DrawBottomChipInfo(g, ofsX, ofsY, curs);

			if (this.drawHumanInfoFlag_)
				this.DrawHumanInfo(g, this.focus_);

			g.ClearClip();

			errLine_ = 33;
		}

		public override bool Resume()
		{
			base.Resume();
			return true;
		}

		public override bool Finish()
		{
			base.Finish();
			AppData.receiveMarketItemOk = false;
			
			if (resSailingBack_ != null)
				resSailingBack_.Dispose();
			
			resSailingBack_ = null;
			return true;
		}

		/// <summary>
		/// Switches the sub-state and resets per-state UI: drag positions only when the state
		/// actually changes, plus focus, pursuit, scene mode and the selector; the island name
		/// timer restarts when away from home. For the map selector it builds the choice list and
		/// preselects the current view; mode_ follows the main and map states, and a mode change
		/// refreshes the view rectangle.
		/// </summary>
		public void ChangeState(int state)
		{
			if (this.state_ != state)
			{
				this.drugPos_ = null;
				this.drugEndPos_ = null;
			}

			// Labels are set for the new state before state_ changes, using the road start as it
			// is now.
			SetStateSoftLabel(state);

			this.showIslandNameTime_ = 0;

			if (!apdat_.player_.IsCurrentMapIsHome())
			{
				this.showIslandNameTime_ = SHOW_NAME_TIME;
			}

			this.frame_ = 0;
			this.dialog_ = null;
			this.state_ = state;
			this.sceneMode_ = false;
			this.cameraMode_ = CAMERA_MODE_NORMAL;
			this.focus_ = null;
			this.mapSelectList_ = null;
			this.mapChangeSelectOld_ = -1;

			int oldMode = this.mode_;
			if (state_ == STATE_MAP)
			{
				this.mode_ = MODE_MAP;
			}
			else if (state_ == STATE_MAIN)
			{
				this.mode_ = MODE_MAIN;
			}
			else if (state_ == STATE_MAP_SELECT)
			{
				// 0:自分の島	1:島マップ	2:デヴィルマップ

				if (apdat_.player_.IsCharSearchMap())
				{
					this.mapSelectList_ = new int[]{ 0, 1, 2 };
				}
				else
				{
					this.mapSelectList_ = new int[]{ 0, 1 };
				}

				if (this.mode_ == MODE_MAP)
				{
					this.mapChangeSelect_ = CheckList(mapSelectList_, 1);
				}
				else
				{
					if (apdat_.player_.currentMapIndex_ == 0)
					{
						this.mapChangeSelect_ = CheckList(mapSelectList_, 0);
					}
                    else
                    {
						this.mapChangeSelect_ = CheckList(mapSelectList_, 2);
					}
				}
			}

			apdat_.player_.UpdataMapInfo();

			if (oldMode != this.mode_)
			{
				ViewChange();
			}
		}

		/// <summary>
		/// Index of key in ary, or 0 when absent.
		/// </summary>
		private int CheckList(int[] ary, int key)
		{
			for (int i = 0; i < ary.Length; i++)
			{
				if (ary[i] == key)
				{
					return i;
				}
			}

			return 0;
		}

		/// <summary>
		/// Both modes use the same rectangle: full width under a 25-pixel top bar.
		/// </summary>
		private void ViewChange()
		{
			if (mode_ == MODE_MAP)
			{
				VIEW_X = 0;
				VIEW_Y = 25;
				VIEW_W = view_.GetGameWidth();
				VIEW_H = view_.GetGameHeight() - 25;
			}
			else
			{
				VIEW_X = 0;
				VIEW_Y = 25;
				VIEW_W = view_.GetGameWidth();
				VIEW_H = view_.GetGameHeight() - 25;
			}
		}

		public void SetStateSoftLabel()
		{
			this.SetStateSoftLabel(state_);
		}

		/// <summary>
		/// Labels stay as they are during fades. Road state with a start cell shows label 28 on the
		/// right, the cancel Key handles; main state after event flag 1 shows label 21 on the left,
		/// which opens the map selector.
		/// </summary>
		public void SetStateSoftLabel(int state)
		{
			if (this.fadeType_ != FADE_NONE)
				return;

			int[] softLabel = softLabels_[state];
			if (softLabel != null)
			{
				int l = softLabel[0];
				int r = softLabel[1];

				if (state == STATE_BUILD_ROAD && buildRoadStartX_ != -1)
				{
					r = 28;
				}

				if (state == STATE_MAIN && apdat_.player_.CheckEventFlag(1))
				{
					l = 21;
				}

				SetSoftLabel(AppData.softLabels_[l], AppData.softLabels_[r]);
			}
		}

		/// <summary>
		/// Also passes the right label to the game pad's bonus indicator.
		/// </summary>
		public void SetSoftLabel(string left, string right, string soft3 = null, string soft4 = null)
		{
			GamePad.GetInstance().UpdateSoftLabelBonasVisible(right);
			base.SetSoftLabel(left, right, soft3, soft4);
		}

		/// <summary>
		/// 時間の経過。
		/// </summary>
		/// <returns></returns>
		public void ProgressTime(int add, int frameCount)
		{
			errFunc_ = 10;
			errLine_ = 0;

			// Advances game time and runs hourly and monthly work. Elapsed seconds, minutes and
			// hours are kept in proSec_, proMin_ and proHour_.
			int leastTime = apdat_.save_.ints[3];
			int leastHour = leastTime / 3600;
			int leastMin = (leastTime - leastHour * 60 * 60) / 60;

			int leastMonth = apdat_.save_.ints[2];

			errLine_ = 10000;
			// Time is kept in seconds; every full day of 86400 advances the month, and reaching 13
			// wraps to month 1 of the next year. E.g. month 12 at 86390 plus 13 gives month 1,
			// year + 1 and 3 seconds.
			apdat_.save_.ints[3] += add;

			errLine_ = 1;
			while (86400 <= apdat_.save_.ints[3])
			{
				apdat_.save_.ints[2]++;
				apdat_.save_.ints[3] -= 86400;

				if (apdat_.save_.ints[2] % 13 == 0)
				{
					apdat_.save_.ints[2] = 1;
					apdat_.save_.ints[1]++;
				}
			}

			errLine_ = 2;

			int finalTime = apdat_.save_.ints[3];

			int finalHour = finalTime / 3600;
			int finalMin = (finalTime - finalHour * 60 * 60) / 60;
			// proMin_ wraps a negative difference, e.g. minute 59 to minute 0 gives 1.
			proSec_ = finalTime - leastTime;
			proMin_ = finalMin - leastMin;

			if (proMin_ < 0)
			{
				proMin_ = 60 + proMin_;
			}

			proHour_ = finalHour - leastHour;

			errLine_ = 3;
			// From year 6, in month 4 from hour 7, SubForm(10) is pushed while event flag 11 is
			// off.
			if (5 < apdat_.save_.ints[1] && apdat_.save_.ints[2] == 4 &&
				7 <= finalHour && !apdat_.player_.CheckEventFlag(11))
			{
				Push(new SubForm(10));
			}

			// 時間経過
			if (leastHour != finalHour)
			{
				// An hour change to 0, 8 or 16 requests an autosave; OneHourProcess returning true
				// ends the call before the monthly work.
				if (finalHour % 8 == 0)
					autoSave_ = true;

				if (apdat_.player_.OneHourProcess())
				{
					return;
				}
			}

			errLine_ = 4;
			// 月が変わった時
			if (leastMonth != apdat_.save_.ints[2])
			{
				// 維持費
				errLine_ = 5;
				// Monthly: upkeep of every building outside hidden areas is charged as money.
				Map map = apdat_.player_.GetHomeMap();

				errLine_ = 6;
				int sum = 0;
				for (int i = 0; i < map.mapchips_.Length; i++)
				{
					for (int j = 0; j < map.mapchips_[i].Length; j++)
					{
						MapChip mapChip = map.mapchips_[i][j];
						data.Area area = mapChip.GetArea();
						Building building = mapChip.building_;
						if (building == null || (area != null && area.IsHide()))
							continue;

						sum += building.GetOneMonthCost();
					}
				}

				errLine_ = 7;
				if (0 < sum)
					apdat_.player_.AddMoney(1, -sum);

				errLine_ = 8;
				// 宿無し
				int index = -1;
				// Then one event about the first resident in humans_[0] with state 1 or 3 and no
				// house; if none, a random no-house event for the first humans_[2] entry with
				// state 0 or 1 and no house.
				for (int i = 0; i < this.apdat_.humans_[0].Size(); i++)
				{
					Human human = (Human)this.apdat_.humans_[0].ElementAt(i);
					if (human.state_ == 1 || human.state_ == 3)
					{
						if (human.GetHouseChip() == null)
						{
							index = i;
							break;
						}
					}
				}

				if (index != -1)
					apdat_.eventList_[106].ExeEvent(4, index, "");

				errLine_ = 9;
				if (index == -1)
				{
					// 住処なし
					index = -1;
					for (int i = 0; i < this.apdat_.humans_[2].Size(); i++)
					{
						Human human = (Human)this.apdat_.humans_[2].ElementAt(i);

						if (human.state_ == 0 || human.state_ == 1)
						{
							if (human.GetHouseChip() == null)
							{
								index = i;
								break;
							}
						}
					}

					if (index != -1)
					{
						int r = AppData.GetRandInt(data.FixEvent.noHouseList.Length);
						apdat_.eventList_[data.FixEvent.noHouseList[r]].ExeEvent(6, index, "");
					}
				}

				// 従者の歩合
				errLine_ = 10;
                int[][][][] pointTables = new int[][][][] {
					apdat_.player_.foodPointTable_, 
					apdat_.player_.woodPointTable_, 
					apdat_.player_.goldPointTable_, 
				};
		
				// Point, money and guest tables keep [last, this] month slots; this month's are
				// cleared every month, and last month's too when the new month is 1.
				int p_last = 0, p_this = 1;
                for (int i = 0; i < pointTables.Length; i++)
                {
                    int[][][] pointTable = pointTables[i];
                    int c = 0, d = 1;
                    pointTable[0][p_this][c] = 0;
                    pointTable[0][p_this][d] = 0;
                    pointTable[1][p_this][c] = 0;
                    pointTable[1][p_this][d] = 0;
                    if (apdat_.save_.ints[2] == 1)
                    {
                        pointTable[0][p_last][c] = 0;
                        pointTable[0][p_last][d] = 0;
                        pointTable[1][p_last][c] = 0;
                        pointTable[1][p_last][d] = 0;
                    }
                }
				// (宿屋+デヴィル)のpoint
				errLine_ = 11;
				for (int i = 0; i < apdat_.player_.moneyTable_.Length; i++)
				{
                    long[][] moneyTable = apdat_.player_.moneyTable_[i];
					int r = 0, w = 1; 
					moneyTable[p_this][r] = 0;
					moneyTable[p_this][w] = 0;
                    if (apdat_.save_.ints[2] == 1)
                    {
						moneyTable[p_last][r] = 0;
						moneyTable[p_last][w] = 0;
                    }
                }

				// 客が来る来ない
				errLine_ = 12;
				apdat_.player_.guestNum_[p_this] = 0;
                if (apdat_.save_.ints[2] == 1)
                {
					apdat_.player_.guestNum_[p_last] = 0;
                }
			}
		}

		/// <summary>
		/// カーソルを移動
		/// </summary>
		/// <returns></returns>
		public bool MoveCursor()
		{
			// Moves the cursor from direction keys, edge touches during a build drag, or fling
			// inertia, and returns whether it moved. accel = gap / 50 ms, clamped to 1..2; held
			// frames up to 3/accel move 3 pixels (4 diagonally), up to 20/accel 6 (8), and beyond
			// that 12 (10).
			cursorAccel_ = AppData.Clamp(diffKeyTime_ / 50f, 1f, 2f);
			int addPosX = 0;
			int addPosY = 0;

			// カーソルスピード
			int base_, addBasePos;
			if (this.cursorPressCnt_ <= (int)(3 / this.cursorAccel_))
			{
				base_ = (int)(3 * this.cursorAccel_);
				addBasePos = (int)(4 * this.cursorAccel_);
			}
			else if (this.cursorPressCnt_ <= (int)(20 / this.cursorAccel_))
			{
				base_ = (int)(6 * this.cursorAccel_);
				addBasePos = (int)(8 * this.cursorAccel_);
			}
			else
			{
				base_ = (int)(12 * this.cursorAccel_);
				addBasePos = (int)(10 * cursorAccel_);
			}

			bool uf = canvas_.CheckKeyState(131072);
			bool df = canvas_.CheckKeyState(524288);
			bool lf = canvas_.CheckKeyState(65536);
			bool rf = canvas_.CheckKeyState(262144);

			if (uf || df || lf || rf)
			{
				drugEndPos_ = null;
			}

			bool touchBuildDrag = false;
			// During a build drag, a finger within 24 pixels of an edge acts as that direction
			// key.
			if (!uf && !df && !lf && !rf && IsBuildState() && view_.CheckFirstTouch(17) && !isBuildTrack_ && touchBuildDrag_)
			{
				int tx = view_.lastTouchX;
				int ty = view_.lastTouchY;
				int width = VIEW_W;
				int height = VIEW_H - 22;
				if (ty < VIEW_Y + 24)
				{
					uf = true;
				}
				if (VIEW_X + width - 24 < tx)
				{
					rf = true;
				}
				if (VIEW_Y + height - 24 < ty)
				{
					df = true;
				}
				if (tx < VIEW_X + 24)
				{
					lf = true;
				}

				touchBuildDrag = uf || rf || df || lf;
			}

			// Diagonals move twice as far in x as in y, matching the 60 by 30 cell diamonds used
			// in the hit tests.
			if (rf && uf)
			{
				addPosX = addBasePos;
				addPosY = -addBasePos / 2;
			}
			else if (rf && df)
			{
				addPosX = addBasePos;
				addPosY = addBasePos / 2;
			}
			else if (lf && uf)
			{
				addPosX = -addBasePos;
				addPosY = -addBasePos / 2;
			}
			else if (lf && df)
			{
				addPosX = -addBasePos;
				addPosY = addBasePos / 2;
			}
			else if (uf)
			{
				addPosY = -base_;
			}
			else if (df)
			{
				addPosY = +base_;
			}
			else if (rf)
			{
				addPosX = base_;
			}
			else if (lf)
			{
				addPosX = -base_;
			}

			int oldCurPosX = 0;
			int oldCurPosY = 0;

			if (this.mode_ == MODE_MAP)
			{
				oldCurPosX = mapCursorX_;
				oldCurPosY = mapCursorY_;
			}
			else
			{
				int[] cursor = apdat_.player_.GetCursor();
				oldCurPosX = cursor[0];
				oldCurPosY = cursor[1];
			}

			// no hit
			if (addPosX == 0 && addPosY == 0)
			{
				// Inertia: the fling speed is added to an accumulator and divided by 1.75 each
				// frame, each component zeroed below 0.5; the whole part moves the view and the
				// fraction stays. E.g. speed 10 adds 10, 5.71, 3.27, 1.87, 1.07 and 0.61 over six
				// frames.
				this.cursorPressCnt_ = 0;
				if (this.touchCameraSpeed_.GetX() != 0 || this.touchCameraSpeed_.GetZ() != 0)
				{
					this.touchCameraDecimal_.Add(this.touchCameraSpeed_);
					this.touchCameraSpeed_.Set(this.touchCameraSpeed_.GetX() / 1.75f, this.touchCameraSpeed_.GetY() / 1.75f, this.touchCameraSpeed_.GetZ() / 1.75f);
					if (JMath.Abs(this.touchCameraSpeed_.GetX()) < 0.5f)
					{
						this.touchCameraSpeed_.SetX(0);
					}
					if (JMath.Abs(this.touchCameraSpeed_.GetZ()) < 0.5f)
					{
						this.touchCameraSpeed_.SetZ(0);
					}

					addPosX = (int)this.touchCameraDecimal_.GetX();
					addPosY = (int)this.touchCameraDecimal_.GetZ();

					this.touchCameraDecimal_.Add(-addPosX, 0, -addPosY);
					// In build states the cursor moves instead of the camera, kept to the map box
					// by AddBuildCursor.
					if (IsBuildState())
					{
						int[] pos = apdat_.player_.GetCursor();
						int[] cursorAdd = this.AddBuildCursor(pos[0], pos[1], addPosX, addPosY);
						if (cursorAdd != null)
						{
							this.SetCursor(pos[0] + cursorAdd[0], pos[1] + cursorAdd[1]);
						}
						else
						{
							this.SetCursor(pos[0] + addPosX, pos[1] + addPosY);
						}
					}
					else
					{
						SetCameraPosition(camX_ + addPosX, camY_ + addPosY);
					}

					return true;
				}
			}
			else
			{
				// hit
				this.cursorPressCnt_++;
				// カメラ移動
				if (touchBuildDrag)
				{
					// An edge drag moves the cursor within the map bounding box and scrolls the
					// camera by the same amount, clamped to the view rect.
					Map map = apdat_.player_.GetCurrentMap();
					int mapMaxBoundX = map.bboxX_ + map.bboxW_;
					int mapMaxBoundY = map.bboxY_ + map.bboxH_;
					int[] curPosCursor = apdat_.player_.GetCursor();
					int curPosXXX = AppData.Clamp(curPosCursor[0] + addPosX, map.bboxX_, mapMaxBoundX);
					int curPosYYY = AppData.Clamp(curPosCursor[1] + addPosY, map.bboxY_, mapMaxBoundY);
					apdat_.player_.SetCursor(curPosXXX, curPosYYY);

					this.camX_ = AppData.Clamp(camX_ + addPosX, map.viewX_, mapMaxBoundX - GetGameWidth());
					this.camY_ = AppData.ClampMin(camY_ + addPosY, map.viewY_);
					this.camY_ = AppData.ClampMax(camY_, mapMaxBoundY - GetGameHeight());
				}
				else
				{
					if (touchCursorRevision_)
					{
						SetCursor(camX_ + GetGameWidth() / 2, camY_ + GetGameHeight() / 2);
						touchCursorRevision_ = false;
					}

					this.SetCursor(oldCurPosX + addPosX, oldCurPosY + addPosY);
				}

				this.touchCameraSpeed_.Set(0, 0, 0);
			}

			//---カーソルの変化ない時はYラインにしない---
			int newCurPosX = 0;
			int newCurPosY = 0;
			// xcursor position
			if (this.mode_ == MODE_MAP)
			{
				newCurPosX = mapCursorX_;
				newCurPosY = mapCursorY_;
			}
			else
			{
				int[] cursor = apdat_.player_.GetCursor();
				newCurPosX = cursor[0];
				newCurPosY = cursor[1];
			}

			// Any change restarts the 40-frame cursor visibility; otherwise the timer runs down to
			// 0.
			bool change = (oldCurPosX != newCurPosX || oldCurPosY != newCurPosY);
			if (change)
			{
				this.cursorHideWait_ = GameForm.CURSOR_HIDE_WAIT;
			}
			else
			{
				this.cursorHideWait_ = AppData.ClampMin(this.cursorHideWait_ - 1, 0);
			}

			return change;
		}

		/// <summary>
		/// 建築時のカーソル移動
		/// </summary>
		/// <param name="x">カーソルの現在地</param>
		/// <param name="y">カーソルの現在地</param>
		/// <param name="addX">移動地</param>
		/// <param name="addY">移動地</param>
		private int[] AddBuildCursor(int x, int y, int addX, int addY)
		{
			// Returns the cursor delta to apply: inside the bounding box, the requested delta if
			// the result stays inside, else zero; outside it, the delta that moves the cursor onto
			// the nearest box edge, whatever was requested. It never returns null.
			Map map = apdat_.player_.GetCurrentMap();

			// まず現在のカーソルが枠内かどうか
			bool inMap = KairoMath.CheckHitPointRect(x, y, map.bboxX_, map.bboxY_, map.bboxW_, map.bboxH_);

			if (inMap)
			{
				// 加算した後が枠内か
				bool addXInMap = KairoMath.CheckHitPointRect(x + addX, y + addY, map.bboxX_, map.bboxY_, map.bboxW_, map.bboxH_);
				if (addXInMap)
				{
					return new int[] { addX, addY };
				}
				else
				{
					return new int[] { 0, 0 };
				}
			}
			else
			{
				int addXCalc = 0;
				int addYCalc = 0;

				//外から内に
				if (x < map.bboxX_)
				{
					addXCalc = map.bboxX_ - x;
				}

				if (map.bboxX_ + map.bboxW_ < x)
				{
					addXCalc = map.bboxX_ + map.bboxW_ - x;
				}

				if (y < map.bboxY_)
				{
					addYCalc = map.bboxY_ - y;
				}

				if (map.bboxY_ + map.bboxH_ < y)
				{
					addYCalc = map.bboxY_ + map.bboxH_ - y;
				}

				return new int[] { addXCalc, addYCalc };
			}
		}

		/// <summary>
		/// スクリプトの先頭を取り出す。
		/// </summary>
		/// <returns></returns>
		public int[] GetFirstScript()
		{
			if (this.script_.Size() == 0)
				return null;

			return (int[])script_.FirstElement();
		}

		/// <summary>
		/// スクリプトのクリア
		/// </summary>
		public void ClearScript()
		{
			script_.RemoveAllElements();
		}

		/// <summary>
		/// 指定フレーム分のWAITを追加
		/// </summary>
		/// <param name="wait">待ち時間。</param>
		public void AddCommandWait(int wait)
		{
			script_.AddElement(new int[] { SCR_WAIT, wait });
		}

		/// <summary>
		/// イベントを呼び出す
		/// </summary>
		/// <param name="evtId">呼び出すイベント。</param>
		public void AddCommandEvent(int evtId)
		{
			script_.AddElement(new int[] { SCR_EVENT, evtId });
		}

		/// <summary>
		/// コマンドのシーン処理
		/// </summary>
		/// <param name="on">ONかOFFか。</param>
		public void AddCommandScene(int on)
		{
			script_.AddElement(new int[] { SCR_SCENE, on });
		}

		/// <summary>
		/// コマンドのフェード
		/// </summary>
		/// <param name="fadeType">フェードのタイプ。 (FADE_IN, FADE_OUT)</param>
		public void AddCommandFade(int fadeType)
		{
			script_.AddElement(new int[] { SCR_FADE, fadeType });
		}

		/// <summary>
		/// コマンドのフレームの切り替え
		/// </summary>
		/// <param name="formId">フォームID。</param>
		public void AddCommandChangeForm(int formId)
		{
			script_.AddElement(new int[] { SCR_CHANGE_FORM, formId });
		}

		/// <summary>
		/// たくさんある引数を返せるやつ。
		/// </summary>
		/// <param name="arg">可変が可能な引数</param>
		public void AddCommandSpecial(int[] arg)
		{
			// A null argument list gives a command holding only SCR_SPECIAL; otherwise the
			// arguments follow it, e.g. {5, 9} becomes {SCR_SPECIAL, 5, 9}.
			if (arg == null)
				arg = new int[0];

			int[] newArg = new int[arg.Length + 1];
			newArg[0] = SCR_SPECIAL;

			if (0 < arg.Length)
				JSystem.Arraycopy(arg, 0, newArg, 1, arg.Length);

			script_.AddElement(newArg);
		}

		/// <summary>
		/// カーソルの配置しているチップのバッファー。
		/// </summary>
		/// <returns></returns>
		private MapChip GetCursorChip()
		{
			// In normal select mode, the chip of the pointer cell. Otherwise the 2 by 2 block
			// starting at that cell is tested from the last chip added, each against the upper and
			// lower halves of its 60 by 30 diamond and a 60-wide face as tall as its height, so a
			// raised chip can be picked by its side; the cell chip is the fallback.
			int[] cell = this.GetCurCellLocation();
			Map map = apdat_.player_.GetCurrentMap();
			if (apdat_.IsSelectModeNormal())
			{
				return map.GetAryMapChip(cell[0], cell[1]);
			}

			Vector count = new Vector();

			for (int ay = cell[1]; ay < cell[1] + 2; ay++)
			{
				for (int ax = cell[0]; ax < cell[0] + 2; ax++)
				{
					MapChip chip = map.GetAryMapChip(ax, ay);
					if (chip == null)
						continue;

					count.AddElement(chip);
				}
			}

			int[] drugPos = GetDrugPos();

			for (int i = count.Size() - 1; 0 <= i; i--)
			{
				MapChip data = (MapChip)count.ElementAt(i);
				int cx = drugPos[0];
				int cy = drugPos[1];

				// 上
				hitPoint_.Set(cx, 0, cy);

				checkTriangle_[0].Set(data.GetDrawX(), 0, data.GetDrawHeightY() + 14);
				checkTriangle_[1].Set(data.GetDrawX() + 30, 0, data.GetDrawHeightY() - 15 + 14);
				checkTriangle_[2].Set(data.GetDrawX() + 60, 0, data.GetDrawHeightY() + 14);

				if (KairoMath.CheckHitPointTriangle(hitPoint_, checkTriangle_[0], checkTriangle_[1], checkTriangle_[2]))
				{
					return data;
				}

				// 下
				checkTriangle_[0].Set(data.GetDrawX(), 0, data.GetDrawHeightY() + 14);
				checkTriangle_[1].Set(data.GetDrawX() + 30, 0, data.GetDrawHeightY() + 15 + 14);
				checkTriangle_[2].Set(data.GetDrawX() + 60, 0, data.GetDrawHeightY() + 14);
				if (KairoMath.CheckHitPointTriangle(hitPoint_, checkTriangle_[0], checkTriangle_[1], checkTriangle_[2]))
				{
					return data;
				}

				if (KairoMath.CheckHitPointRect(cx, cy,
						data.GetDrawX(), data.GetDrawHeightY() + 14,
						60,
						ChipModel.heightList[data.GetHeight()]))
				{
					return data;
				}
			}

			return map.GetAryMapChip(cell[0], cell[1]);
		}

		/// <summary>
		/// World chip under the world cursor, or whatever GetAryMapChip gives for that cell.
		/// </summary>
		private WorldChip GetCursorWorldChip()
		{
			int[] cell = this.GetCurCellLocation();
			return apdat_.worldMap_.GetAryMapChip(cell[0], cell[1]);
		}

		/// <summary>
		/// マップの場合セルで、ワールドマップの場合の Worldチップで調べます。
		/// </summary>
		/// <returns>The current selected cell.</returns>
		private int[] GetCurCellLocation()
		{
			// Island mode uses the pointer position, world mode the world cursor; the result is
			// the shared buffer.
			if (this.mode_ == MODE_MAIN)
			{
				int[] drugPos = GetDrugPos();
				int[] cell = Map.GetCellLocation(drugPos[0], drugPos[1]);
				getCurCellLocation_tmp[0] = cell[0];
				getCurCellLocation_tmp[1] = cell[1];
			}
			else
			{
				int[] cell = WorldMap.GetCellLocation(this.mapCursorX_, this.mapCursorY_);
				getCurCellLocation_tmp[0] = cell[0];
				getCurCellLocation_tmp[1] = cell[1];
			}

			return getCurCellLocation_tmp;
		}

		/// <summary>
		/// Draws the bottom bar for a chip: name and address once searched, with a work meter for
		/// harvest buildings, then in main state the area label above the area's parent chip,
		/// converted from world to screen pixels.
		/// </summary>
		private void DrawChipInfo(Graphics g, MapChip chip, int ofX, int ofY, bool areaInfo, int barOffset)
		{
			if (chip == null)
				return;

			int marginX = view_.GetSideSoftWidth();
			int marginY = view_.GetGameHeight() - 240;
			int width = view_.GetGameWidth() - marginX * 2;

			int origx = g.GetOriginX();
			int origy = g.GetOriginY();

			try
			{
				g.SetOrigin(marginX, marginY);
				// 名称 場所
				if (chip.CheckSearchEnd())
				{
					this.DrawDownBar(g, 0, 218 + barOffset, width);
					g.SetColor(255, 255, 255);
					string heading = "";
					if (Language.English())
					{
						g.PushFont(10);
					}
					if (apdat_.player_.CheckEventFlag(1))
					{
						heading = apdat_.islandList_[apdat_.player_.GetCurrentMap().id_].GetName() + " ";
					}
					g.DrawString(heading + Language.LT(chip.GetName(), ""), 8, 223 + barOffset);

					string add = Language.LT("住所", "").Trim();
					if (chip.building_ != null && chip.GetModel().IsHarvest())
					{
						g.DrawString(add + "  " + chip.GetAX() + "," + chip.GetAY(), ANCRX(200), 223 + barOffset, 4);
						apdat_.DrawMater(g, 47, ANCRX(208), 225 + barOffset, chip.building_.GetWorkProgressRatio());
					}
					else
					{
						g.DrawString(add + "  " + chip.GetAX() + "," + chip.GetAY(), ANCRX(228), 223 + barOffset, 4);
					}
					if (Language.English())
					{
						g.PopFont();
					}
				}

				// エリアの周りにマーク
				if (!areaInfo)
					return;

				g.SetOrigin(0, 0);
				// Screen pixels per 100 world pixels; with VIEW_X 0 this is 10000 / scale, e.g. 50
				// at scale 200, so x * 100 / 50 doubles world offsets.
				int guiTotalSizeWidth = GetGameWidth() * 100 / VIEW_W;
				int guiTotalSizeHeight = GetGameHeight() * 100 / VIEW_H;

				int[] guiRect = apdat_.resGame_.seb[17].GetBoundingRect();
				// Keeps the label centered by half the size difference between world and screen
				// scale.
				int guiX = ((guiRect[2] * 100 / guiTotalSizeWidth) - guiRect[2]) / 2;
				int guiY = ((guiRect[3] * 100 / guiTotalSizeHeight) - guiRect[3]) / 2;

				int scale = 0;
				// Above 100 percent the label rises 10 pixels per extra 100 percent of zoom.
				if (100 < GetScale())
				{
					int subBase = 10;
					scale = subBase * (GetScale() - 100) / 100;
				}

				data.Area area = chip.GetArea();
				if (area != null)
				{
					Map map = apdat_.player_.GetCurrentMap();
					for (int i = 0; i < map.areaParent_.Size(); i++)
					{
						MapChip cal = (MapChip)map.areaParent_.ElementAt(i);
						if (cal.areaID_ == chip.areaID_)
						{
							int x = cal.GetDrawX() + ofX - 31;
							int y = cal.GetDrawHeightY() + ofY - 30 - 12 - scale;
							x = x * 100 / guiTotalSizeWidth + guiX;
							y = y * 100 / guiTotalSizeHeight + guiY;

							this.apdat_.resGame_.DrawSeb(g, x, y, 17);
							this.apdat_.DrawNumImage(g, 48, area.lv_, x + 63 + 6, y + 20 + 1, 0, 2);

							g.SetColor(30, 30, 30);
							string str = area.name_;
							g.DrawString(str, x + 61, y + 4, 2);

							if (cal.GetArea().CheckSearchCourse(this.apdat_.player_.searchCourse_))
							{
								if (this.apdat_.player_.searchCourse_.IsActive())
								{
									this.apdat_.resCom_.DrawSeb(g, x + 50 - 10, y + 34, 22, 2);
									g.ClipRect(x + 52 - 10, y + 36, 18, 15, true);
									apdat_.player_.Draw(g, x + 62 - 10, y + 58, 1, 0);
									g.PopClip();
								}

								this.apdat_.resCom_.DrawSeb(g, x + 68 + 4 - 6, y + 40 + 8 - 2, 53, 6);

								if (0 < this.apdat_.player_.reserveCasket_.Size())
								{
									this.apdat_.resGame_.DrawSeb(g, x + 34, y + 55, 34);
									this.apdat_.resGame_.DrawSeb(g, x + 49, y + 71, 26, 0);
									this.apdat_.resCom_.DrawSeb(g, x + 59, y + 61, 48, 13);
									this.apdat_.DrawNumImage(g, 48, this.apdat_.player_.reserveCasket_.Size(), x + 79 - 2, y + 60, 0, 2);
								}
							}
						}
					}
				}
			}
			finally
			{
				g.SetOrigin(origx, origy);
			}
		}

		/// <summary>
		/// 下ろし金。
		/// </summary>
		/// <param name="g">Graphics</param>
		/// <param name="x">ｘ位置</param>
		/// <param name="y">ｙ位置</param>
		/// <param name="w">横幅</param>
		public void DrawDownBar(Graphics g, int x, int y, int w)
		{
			// Stretches the first sprite of set 4 to width w at its own height.
			int[] spr = this.apdat_.resGame_.seb[4].GetSprite(0, 0);
			Image img = this.apdat_.resGame_.img[spr[1]];
			g.DrawScaledImage(img, x, y, w, spr[5], 0, 0, spr[4], spr[5]);
		}

		/// <summary>
		/// Enters road placement for type 6 models, otherwise single-cell building; sets the
		/// model's new_ to 1 and resets road start, blink and focus before the state change.
		/// </summary>
		public bool BuildMode(int no)
		{
			this.buildNo_ = no;
			this.buildRoadStartX_ = -1;
			this.buildRoadStartY_ = -1;
			this.constructBlinkWait_ = 0;
			this.focus_ = null;
			this.trackingFocus_ = false;
			this.apdat_.chipModel_[no].new_ = 1;
			if (apdat_.chipModel_[no].CheckType(6))
			{
				ChangeState(STATE_BUILD_ROAD);
			}
			else
			{
				ChangeState(STATE_BUILD);
			}
			return true;
		}

		/// <summary>
		/// The state changes first, then the model and the road start are set.
		/// </summary>
		public bool DestructMode(int destructNo)
		{
			ChangeState(STATE_DESTRUCT);
			this.buildNo_ = destructNo;
			this.buildRoadStartX_ = -1;
			this.buildRoadStartY_ = -1;
			this.focus_ = null;
			this.trackingFocus_ = false;
			return true;
		}

		/// <summary>
		/// Replace mode: source cell and model picked by the first confirm, -1 when none;
		/// destructID_ is the id used when the source must be cleared.
		/// </summary>
		private int replaceX_ = -1;
		private int replaceY_ = -1;
		private int replaceModel_ = -1;
		private int destructID_ = -1;

		public void ReplaceMode(int des)
		{
			ChangeState(STATE_REPLACE);
			this.focus_ = null;
			this.trackingFocus_ = false;
			buildRoadStartX_ = -1;
			buildRoadStartY_ = -1;

			replaceX_ = -1;
			replaceY_ = -1;
			replaceModel_ = -1;

			destructID_ = des;
		}



		/// <summary>
		/// Tints the view by time of day with two sky layers, skipped without alpha support or at
		/// low quality. Finds the TIME_TABLE rows around now, interpolates their weights and draws
		/// each layer with alpha up to 96. E.g. second 18000 gives now 3000, rows 50 and 60, ratio
		/// 0, weights 0 and 70, so only layer 1 is drawn, at alpha 67.
		/// </summary>
		public void DrawSky(Graphics g, int scale)
		{
			if (!Graphics.CheckAlphaRectEnable())
				return;

			bool quality = apdat_.CheckQuality();

			if (!quality)
				return;

			int now = apdat_.save_.ints[3] / 60 * 10;

			int skySizeW = apdat_.resGame_.seb[10].GetSprite(1, 0)[4];
			skyPosX_ = (skyPosX_ + 1) % (skySizeW * 4);

			for (int i = 1; i < GameForm.TIME_TABLE.Length; i++)
			{
				int time = GameForm.TIME_TABLE[i][0] * 60;
				if (now < time)
				{
					int ratio = (now - GameForm.TIME_TABLE[i - 1][0] * 60) * 100 / (GameForm.TIME_TABLE[i][0] * 60 - GameForm.TIME_TABLE[i - 1][0] * 60);

					int day = 1;
					int night = 2;
					int nightOnThat = (GameForm.TIME_TABLE[i - 1][day] * (100 - ratio) + GameForm.TIME_TABLE[i][day] * ratio) / 100;
					int nightOn = (GameForm.TIME_TABLE[i - 1][night] * (100 - ratio) + GameForm.TIME_TABLE[i][night] * ratio) / 100;

					if (0 < nightOnThat)
					{
						int alpha = 96 * nightOnThat / 100;
						g.SetRenderMode(1, alpha, 255 - alpha);
						DrawScaleSky(g, scale, 0, 0, view_.GetGameWidth(), 0);
						g.SetRenderMode();
					}

					if (0 < nightOn)
					{
						int alpha = 96 * nightOn / 100;
						g.SetRenderMode(1, alpha, 255 - alpha);
						DrawScaleSky(g, scale, skyPosX_ / 4, 0, view_.GetGameWidth(), 1);
						g.SetRenderMode();
					}

					break;
				}
			}
		}

		/// <summary>
		/// Tiles the sky sprite across the view, widened by 100 / scale to cover the zoomed area
		/// and stretched to at least the game height; the start x is wrapped into (-sprite width,
		/// 0] so tiling starts left of the edge.
		/// </summary>
		private void DrawScaleSky(Graphics g, int scale, int x, int y, int width, int frame)
		{
			int[] spr = this.apdat_.resGame_.seb[10].GetSprite(frame, 0);
			Image img = this.apdat_.resGame_.img[spr[1]];
			int spriteWidth = spr[4];
			width = width * 100 / scale;
			int height = GetGameHeight();

			x = x % spriteWidth;

			if (x > 0)
				x -= spriteWidth;

			while (x < width)
			{
				g.DrawScaledImage(img, x + spr[6], y + spr[7], spr[4], spr[5] < height ? height : spr[5], spr[2], spr[3], spr[4], spr[5]);
				x += spriteWidth;
			}
		}

		/// <summary>
		/// Uses the minute of the day.
		/// </summary>
		public int[] GetBackColor()
		{
			return GetBackColor(apdat_.save_.ints[3] / 60);
		}

		/// <summary>
		/// Background color for a minute of the day from BACK_COLORS rows of (hour, r, g, b). High
		/// quality interpolates between the rows around the minute, e.g. minute 870 between hours
		/// 14 and 15 gives ratio 50 and red (135 + 195) / 2 = 165; low quality returns the later
		/// row unchanged. The shared tmpColor_ is returned.
		/// </summary>
		public int[] GetBackColor(int minu)
		{
			if (apdat_.CheckQuality())
			{
				for (int i = 1; i < BACK_COLORS.Length; i++)
				{
					int time = BACK_COLORS[i][0] * 60;
					if (minu < time)
					{
						int ratio = (minu - BACK_COLORS[i - 1][0] * 60) * 100 / (BACK_COLORS[i][0] * 60 - BACK_COLORS[i - 1][0] * 60);

						int r = (BACK_COLORS[i - 1][1] * (100 - ratio) + BACK_COLORS[i][1] * ratio) / 100;
						int gre = (BACK_COLORS[i - 1][2] * (100 - ratio) + BACK_COLORS[i][2] * ratio) / 100;
						int b = (BACK_COLORS[i - 1][3] * (100 - ratio) + BACK_COLORS[i][3] * ratio) / 100;

						tmpColor_[0] = r;
						tmpColor_[1] = gre;
						tmpColor_[2] = b;
						return tmpColor_;
					}
				}
			}
			else
			{
				for (int i = 1; i < BACK_COLORS.Length; i++)
				{
					int time = BACK_COLORS[i][0] * 60;
					if (minu < time)
					{
						tmpColor_[0] = BACK_COLORS[i][1];
						tmpColor_[1] = BACK_COLORS[i][2];
						tmpColor_[2] = BACK_COLORS[i][3];
						return tmpColor_;
					}
				}
			}

			return tmpColor_;
		}

		/// <summary>
		/// Restarts the fade; Update holds the simulation until it ends and SetStateSoftLabel skips
		/// label changes meanwhile.
		/// </summary>
		public void SetFadeType(int type)
		{
			this.fadeFrame_ = 0;
			this.fadeType_ = type;
		}

		public void PlayBGM()
		{
			if (!MyConfig.SOUND_LOAD_OK)
				return;

			// Nothing plays until the intro sound reaches state 3.
			if (!bgmIntro_)
			{
				if (apdat_.resSound_.sound[25].GetState() == 3)
				{
					bgmIntro_ = true;
				}
				else
					return;
			}

			// Volume settings are levels times 51; fades round to multiples of 51 and send a value
			// only when that step changes.
			int volume = apdat_.sysSave_.ints[3] * 51;
			int last = 50;
			// A change into time zone 3 or 0 plays a sound, runs the matching event and starts a
			// 50-frame fade-out, then a 100-frame fade-in on the new track (4 for zone 3, 3
			// otherwise); at the end both channels are restored from settings and the zone is
			// recorded.
			if (bgmStep_ == 0)
			{
				int nextTimeZone = apdat_.GetTimeZone();
				if (bgmOldTimeZone_ != nextTimeZone)
				{
					if (nextTimeZone == 3 || nextTimeZone == 0)
					{
						apdat_.PlaySe(nextTimeZone == 3 ? 22 : 21);
						apdat_.eventList_[nextTimeZone == 3 ? 127 : 128].ExeEvent();
						fadeVolume_ = -1;
						bgmFadeFrame_ = 0;
						bgmStep_ = 1;
					}
				}
			}
			else if (bgmStep_ == 1)
			{
				bgmFadeFrame_++;
				if (bgmFadeFrame_ < last)
				{
					int priVolume = (volume / 51) * 51;
					volume = Graph.Easing(volume, 0, last, bgmFadeFrame_, 100);
					volume = (volume / 51) * 51;

					if (priVolume != volume && fadeVolume_ != volume)
					{
						fadeVolume_ = volume;
						SoundPlayer sound = SoundPlayer.GetInstance();
						sound.SetVolume(0, volume);
					}
				}
				else
				{
					bgmIndex_ = apdat_.GetTimeZone() == 3 ? 4 : 3;
					fadeVolume_ = -1;
					bgmFadeFrame_ = 0;
					bgmStep_ = 2;
				}
			}
			else if (bgmStep_ == 2)
			{
				bgmFadeFrame_++;
				if (bgmFadeFrame_ < last * 2)
				{
					int priVolume = (volume / 51) * 51;
					volume = Graph.Easing(0, volume, last * 2, bgmFadeFrame_, 100);
					volume = (volume / 51) * 51;

					if (priVolume != volume && fadeVolume_ != volume)
					{
						fadeVolume_ = volume;
						SoundPlayer sound = SoundPlayer.GetInstance();
						sound.SetVolume(0, volume);
					}
				}
				else
				{
					fadeVolume_ = -1;
					bgmOldTimeZone_ = apdat_.GetTimeZone();
					bgmFadeFrame_ = 0;
					bgmStep_ = 0;
					SoundPlayer sound = SoundPlayer.GetInstance();
					sound.SetVolume(0, apdat_.sysSave_.ints[3] * 51);
					sound.SetVolume(1, apdat_.sysSave_.ints[4] * 51);
				}
			}

			// The sailing track 7 takes precedence while the sailing strip resource is loaded.
			if (resSailingBack_ != null)
			{
				apdat_.PlayBgm(7);
			}
			else
			{
				apdat_.PlayBgm(bgmIndex_);
			}
		}

		/// <summary>
		/// Cells of a straight road from the start cell toward the pointer cell along the axis with
		/// the larger difference, ties keeping x fixed; off-map and hidden-area cells are skipped.
		/// Entries are {x, y, mode}, mode 2 along a row and 1 along a column; e.g. start (3,5) and
		/// cursor (8,6) give x 3..8 at y 5. Empty without a start.
		/// </summary>
		public Vector GetBuildRoadList()
		{
			int[] cell = this.GetCurCellLocation();
			Vector vec = new Vector();
			Map map = apdat_.player_.GetHomeMap();

			if (this.buildRoadStartX_ != -1)
			{
				int xMin = AppData.Min(this.buildRoadStartX_, cell[0]);
				int yMin = AppData.Min(this.buildRoadStartY_, cell[1]);
				int xMax = AppData.Max(this.buildRoadStartX_, cell[0]);
				int yMax = AppData.Max(this.buildRoadStartY_, cell[1]);

				int mode = 0;
				if (xMax - xMin > yMax - yMin)
				{
					//X方向で近い
					yMax = yMin = this.buildRoadStartY_;
					mode = 2;
				}
				else
				{
					xMax = xMin = this.buildRoadStartX_;
					mode = 1;
				}

				for (int i = yMin; i <= yMax; i++)
				{
					for (int j = xMin; j <= xMax; j++)
					{
						if (0 <= j && j < map.GetWidthNum() && 0 <= i && i < map.GetHeightNum())
						{
							MapChip chip = map.mapchips_[i][j];
							data.Area area = chip.GetArea();
							if (area != null && area.IsHide())
								continue;

							vec.AddElement(new int[] { chip.GetAX(), chip.GetAY(), mode });
						}
					}
				}
			}

			return vec;
		}

		/// <summary>
		/// Sum of the model's build cost over line cells that do not already hold it and allow
		/// building it.
		/// </summary>
		public int GetBuildRoadPrice()
		{
			Vector vec = this.GetBuildRoadList();
			ChipModel model = this.apdat_.chipModel_[this.buildNo_];
			Map map = this.apdat_.player_.GetHomeMap();
			int sum = 0;

			for (int i = 0; i < vec.Size(); i++)
			{
				int[] cell = (int[])vec.ElementAt(i);
				MapChip mapChip = map.mapchips_[cell[1]][cell[0]];
				data.ChipModel samp = mapChip.GetModel();
				if (samp.id_ == model.id_)
					continue;

				if (mapChip.CheckBuild(model))
				{
					sum += model.buildCost_;
				}
			}

			return sum;
		}

		/// <summary>
		/// Cost of the first type 6 model times the line cells already holding it; the bottom bar
		/// shows half of it as the refund.
		/// </summary>
		public int DestructRoadPrice()
		{
			Vector vec = this.GetBuildRoadList();
			data.ChipModel model = null;
			for (int i = 0; i < this.apdat_.chipModel_.Length; i++)
			{
				if (this.apdat_.chipModel_[i] != null && this.apdat_.chipModel_[i].CheckType(6))
				{
					model = apdat_.chipModel_[i];
					break;
				}
			}
			Map map = this.apdat_.player_.GetHomeMap();
			int sum = 0;

			for (int i = 0; i < vec.Size(); i++)
			{
				int[] cell = (int[])vec.ElementAt(i);
				MapChip mapChip = map.mapchips_[cell[1]][cell[0]];
				data.ChipModel samp = mapChip.GetModel();
				if (samp.id_ != model.id_)
					continue;

				sum += model.buildCost_;
			}

			return sum;
		}


		/// <summary>
		/// Draws the bottom bar for the state: removal target and refund in destruct, cost and name
		/// in build, sliding chip info in main, road prompts and price, or replace prompts.
		/// </summary>
		private void DrawBottomChipInfo(Graphics g, int ofsX, int ofsY, MapChip curChip)
		{
			int marginX = view_.GetSideSoftWidth();
			int marginY = view_.GetGameHeight() - 240;
			int width = view_.GetGameWidth() - marginX * 2;

			int origx = g.GetOriginX();
			int origy = g.GetOriginY();
			g.SetOrigin(marginX, marginY);

			try
			{
				if (state_ == GameForm.STATE_MAIN || state_ == GameForm.STATE_BUILD || state_ == GameForm.STATE_DESTRUCT)
				{
					if (state_ == GameForm.STATE_DESTRUCT)
					{
						//--- 建築時の解体 ---
						int adjustY = 218;
						this.DrawDownBar(g, 0, adjustY, width);
						adjustY += 5;

						bool doraDestFlag = false;
						if (this.apdat_.player_.GetSurvival(11) != null)
						{
							doraDestFlag = true;
						}

						if (this.buildRoadStartX_ == -1)
						{
							if (curChip != null && curChip != null && curChip.CheckBuild(this.apdat_.chipModel_[this.buildNo_]))
							{
								g.SetColor(255, 255, 255);
								g.DrawString(LT("『<0>』を撤去", curChip.GetModel().name_), 4, adjustY);

								// Rebuild
								if (curChip.building_.IsRebuild())
								{
									apdat_.DrawBalloon(g, 29, 32, 221);
								}

								int doraGet = curChip.building_.GetDestructModel().buildCost_ / 2;
								if (doraDestFlag && 0 < doraGet)
								{
									apdat_.resCom_.DrawSeb(g, ANCRX(203), 223, 12);
									apdat_.DrawNumImage(g, 42, doraGet, ANCRX(199), 223, 0, 4);
									apdat_.resCom_.DrawSeb(g, ANCRX(236 - AppData.GetNumWidth(doraGet) * 10 - 22 - 29 - 4), 222, 44, 1);
								}
							}
						}
						else
						{
							g.SetColor(255, 255, 255);
							g.DrawString("どこまで撤去しますか?", 4, adjustY);

							int doraGet = (DestructRoadPrice() / 2);
							if (doraDestFlag && 0 < doraGet)
							{

								apdat_.resCom_.DrawSeb(g, ANCRX(203), 223, 12);
								apdat_.DrawNumImage(g, 42, doraGet, ANCRX(199), 223, 0, 4);
								apdat_.resCom_.DrawSeb(g, ANCRX(236 - AppData.GetNumWidth(doraGet) * 10 - 22 - 29 - 4), 222, 44, 1);
							}
						}
					}
					else if (state_ == GameForm.STATE_BUILD)
					{
						// 建築
						int adjustY = 218;
						this.DrawDownBar(g, 0, adjustY, width);

						data.ChipModel target = this.apdat_.chipModel_[this.buildNo_];

						if (0 < target.buildCost_)
						{
							apdat_.resCom_.DrawSeb(g, 10, 221, 44, 1);
							apdat_.DrawNumImage(g, 42, target.buildCost_, 28, 223);
							if (apdat_.player_.GetResearchPoint(Player.POINT.WOOD) < target.buildCost_)
							{
								apdat_.DrawBalloon(g, 4, 32, 221);
							}
						}

						g.SetColor(255, 255, 255);
						g.DrawString(target.name_, ANCRX(232), 223, 4);
					}
					else
					{
						// Main state: the bar slides in over 5 frames while the cursor is shown
						// (offset eased from 22 to 0) and slides out over 5 frames after it hides.
						if (0 < cursorHideWait_ || drugPos_ != null || drugEndPos_ != null)
						{
							drawBottomChipInfoCloseFrame_ = 0;
							drawBottomChipInfoOpenFrame_ = drawBottomChipInfoOpenFrame_ + 1;

							if (drawBottomChipInfoOpenFrame_ <= 5)
							{
								DrawChipInfo(g, curChip, ofsX, ofsY, state_ == GameForm.STATE_MAIN, Graph.Easing(22, 0, 5, drawBottomChipInfoOpenFrame_, 80));
							}
							else
							{
								drawBottomChipInfoOpenFrame_ = 5;
								DrawChipInfo(g, curChip, ofsX, ofsY, state_ == GameForm.STATE_MAIN, 0);
							}
						}
						else
						{
							drawBottomChipInfoOpenFrame_ = 0;
							drawBottomChipInfoCloseFrame_++;
							if (drawBottomChipInfoCloseFrame_ <= 5)
							{
								DrawChipInfo(g, curChip, ofsX, ofsY, state_ == GameForm.STATE_MAIN, Graph.Easing(0, 22, 5, drawBottomChipInfoCloseFrame_, 80));
							}
							else
							{
								drawBottomChipInfoCloseFrame_ = 5;
							}
						}
					}
				}
				else if (state_ == GameForm.STATE_BUILD_ROAD)
				{
					// 建築
					int adjustY = 218;
					this.DrawDownBar(g, 0, adjustY, width);

					g.SetColor(255, 255, 255);

					if (this.buildRoadStartX_ == -1)
					{
						g.DrawString(LT("どこから<0>を敷きますか?", this.apdat_.chipModel_[this.buildNo_].name_), 4, 223);
					}
					else
					{
						g.DrawString("どこまで敷きますか?", 4, 223);

						int price = this.GetBuildRoadPrice();
						apdat_.DrawNumImage(g, 42, price, ANCRX(232), 224, 0, 4);
						apdat_.resCom_.DrawSeb(g, ANCRX(236 - AppData.GetNumWidth(price) * 10 - 22), 221, 44, 1);
						if (apdat_.player_.GetResearchPoint(Player.POINT.WOOD) < price)
						{
							apdat_.DrawBalloon(g, 4, ANCRX(236 - AppData.GetNumWidth(price) * 10 - 12), 218);
						}
					}
				}
				else if (state_ == GameForm.STATE_REPLACE)
				{
					//交換
					int adjustY = 218;
					this.DrawDownBar(g, 0, adjustY, width);

					g.SetColor(255, 255, 255);

					if (replaceModel_ == -1)
					{
						g.DrawString("交換元を選択してください", 4, 223);
					}
					else
					{
						g.DrawString("交換先を選択してください", 4, 223);
					}

				}
			}
			finally
			{
				g.SetOrigin(origx, origy);
			}
		}

		/// <summary>
		/// Counts humans without a house in humans_[0] for type 1 models or humans_[2] for type 8,
		/// type 8 taking precedence, and shows the count when positive.
		/// </summary>
		public void DrawNoHouseInfo(Graphics g, data.ChipModel model, int x, int y)
		{
			int check = -1;
			if (model.CheckType(1))
				check = 0;
			if (model.CheckType(8))
				check = 2;

			if (check != -1)
			{
				int num = 0;
				for (int i = 0; i < this.apdat_.humans_[check].Size(); i++)
				{
					Human human = (Human)this.apdat_.humans_[check].ElementAt(i);

					if (human.GetHouseChip() == null)
					{
						num++;
					}
				}

				if (0 < num)
				{
					int adjustX = x;
					int adjustY = y;
					apdat_.resGame_.DrawSeb(g, adjustX, adjustY, 55);

					apdat_.DrawNumImage(g, 49,
										num,
										adjustX + 37, adjustY + 1, 0, 4);
					apdat_.resCom_.DrawSeb(g, adjustX + 38, adjustY + 1, 49, check == 0 ? 21 : 20);
				}
			}
		}

		/// <summary>
		/// Draws the first queued trophy animation from the step and counter advanced in _update:
		/// the box slides in from x -105 over 20 frames, the trophy drops in during step 1 with its
		/// caption after 10 frames, the effect plays at half speed in step 2, and the character
		/// animates in step 3.
		/// </summary>
		private void DrawTrophyEvent(Graphics g, int ofsX, int ofsY)
		{
			if (0 < apdat_.player_.trophyEvent_.Size())
			{
				int index = 0;
				int step = 1;
				int cnt = 2;
				int[] step_ = (int[])apdat_.player_.trophyEvent_.ElementAt(0);
				int frame = 0;

				Trophy trophy = apdat_.trophyList_[step_[index]];

				if (step_[step] == 0)
				{
					frame = Graph.Easing(-105, 1, 20, step_[cnt], 80);
					DrawTrophyEventBox(g, frame + ofsX, ofsY);
					apdat_.player_.Draw(g, frame + ofsX + 32, ofsY + 50, 50, 0);
				}
				else if (step_[step] == 1 || step_[step] == 2 || step_[step] == 3)
				{
					DrawTrophyEventBox(g, ofsX + 1, ofsY);

					int offset = 0;

					if (step_[step] == 3)
					{
						offset = step_[cnt] % apdat_.resBody_.seb[42].GetMaxFrame();
					}

					apdat_.player_.Draw(g, ofsX + 32 + 1, ofsY + 50, step_[step] == 3 ? 42 : 50, offset);

					g.SetColor(255, 255, 255);

					if (Language.English())
					{
						g.PushFont(8);
					}
					g.DrawString(LF(",,+2"), trophy.name_, ofsX + 1 + 52, ofsY + 4, 2);
					if (Language.English())
					{
						g.PopFont();
					}

					int adjust = 0;
					if (step_[step] == 1)
					{
						adjust = Graph.Easing(-5, 0, 10, step_[cnt], 80);
					}

					trophy.Draw(g, ofsX + 1 + 45 - 1, ofsY + adjust + 34, true);

					if ((step_[step] == 1 && 10 < step_[cnt]) || step_[step] == 2 || step_[step] == 3)
					{
						g.SetColor(255, 255, 255);
						if (Language.English())
						{
							g.PushFont(8);
						}
						g.DrawString(LF(",,+2"), (step_[step] == 3 ? "NEW ﾄﾛﾌｨ獲得!!" : "条件達成"), ofsX + 1 + 52, ofsY + 55, 2);
						if (Language.English())
						{
							g.PopFont();
						}
					}

					if (step_[step] == 2 && step_[cnt] / 2 < apdat_.GetEffectMaxFrame(19))
					{
						apdat_.DrawEffect(g, ofsX + 1 + 50 + 2, ofsY + 41, 19, step_[cnt] / 2);
					}
				}
			}
		}

		private void DrawTrophyEventBox(Graphics g, int x, int y)
		{
			g.SetColor(10, 112, 208);
			g.DrawRect(x, y, 104, 71);
			g.SetColor(34, 210, 253);
			g.DrawRect(x + 1, y + 1, 102, 69);
			g.SetColor(29, 146, 244);
			g.DrawRect(x + 2, y + 2, 100, 67);

			SubForm.FillRect(g, x + 3, y + 3, 99, 66, new int[]{100, 167, 255}, new int[]{25, 133, 235}, 2);
			apdat_.resGame_.DrawSeb(g, x + 3, y + 20, 56);
		}

		/// <summary>
		/// Bottom bar for the focused human: residents (type 0) show name, move HP over max and
		/// work power; enemies (type 2) show force, level, progress to the next level and
		/// equipment; type 1 shows name and an HP meter.
		/// </summary>
		private void DrawHumanInfo(Graphics g, Human human)
		{
			if (human == null)
				return;

			int marginX = view_.GetSideSoftWidth();
			int marginY = view_.GetGameHeight() - 240;
			int width = view_.GetGameWidth() - marginX * 2;

			int origx = g.GetOriginX();
			int origy = g.GetOriginY();

			try
			{
				g.SetOrigin(marginX, marginY);
				this.DrawDownBar(g, 0, 218, width);
				g.SetColor(255, 255, 255);

				// キャラクター
				if (human.type_ == 0)
				{
					g.DrawString(human.GetCharacter().name_, 6, 223);
					int offset = ANCRX(230);
					int top = 224;
					apdat_.DrawNumImage(g, 48,
										human.GetMoveHPMax(),
										offset, top, 0, 4);

					offset -= AppData.GetNumWidth(human.GetMoveHPMax()) * 9 + 5;
					apdat_.resCom_.DrawSeb(g, offset, top, 48, 16);

					offset -= 3;
					apdat_.DrawNumImage(g, 48,
										human.moveHP_,
										offset, top, 0, 4);
					offset = ANCRX(kairo.unity.util.Language.English() ? 138 : 149);

					apdat_.resCom_.DrawSeb(g, offset, top - 1, 81, 1);

					offset -= 8;

					apdat_.DrawNumImage(g, 48, human.GetWorkPow(), offset, top, 0, 4);

					offset -= 51;

					apdat_.resCom_.DrawSeb(g, offset, top - 1, 81, 0);
				}
				else if (human.type_ == 2)
				{
					Enemy enemy = human.enemyModel_;
					int adjustX = 6;
					int adjustY = 223;

					int width_ = 0;
					// 所属
					if (enemy.IsForce())
					{
						width_ = 21;
						apdat_.resWindowItem_.DrawSeb(g, adjustX, adjustY + 4, 3, enemy.GetForceID() < 3 ? 0 : 1);
					}
					// Lv
					apdat_.resCom_.DrawSeb(g, adjustX + width_, adjustY + 2 - 2, 15);
					apdat_.DrawNumImage(g, 48, enemy.Lv_, adjustX + 15 + width_, adjustY + 1 - 2);

					// exp
					int expBase = Enemy.GetLvExp(enemy.Lv_ + 1) - Enemy.GetLvExp(enemy.Lv_);
					// Experience within the current level against the span to the next; if
					// GetRatio gives 25, the bar fills 25 * 31 / 100 = 7 of 31 pixels.
					int exp = enemy.exp_ - Enemy.GetLvExp(enemy.Lv_);

					int ratio = AppData.GetRatio(exp, expBase);
					g.SetColor(11, 108, 74);
					g.FillRect(adjustX + width_, adjustY + 2 - 2 + 10, 31, 2);
					g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(26, 255, 174));
					g.FillRect(adjustX + width_, adjustY + 2 - 2 + 10, (ratio * 31 / 100), 2);

					// 名称
					g.SetColor(255, 255, 255);
					g.DrawString(enemy.name_, adjustX + width_ + 13 + 2 + 14 + 6, adjustY);

					//アイコンの表示
					SubForm.DrawEquipSlot(g, enemy, ANCRX(adjustX + width_ + 13 + 2 + 14 + 64 + 6), adjustY - 2);
				}
				else if (human.type_ == 1)
				{
					g.DrawString(human.GetCharacter().name_, 6, 223);
					int offset = ANCRX(kairo.unity.util.Language.English() ? 170 : 179);
					apdat_.resCom_.DrawSeb(g, offset, 223, 81, 1);

					apdat_.DrawMater(g, 47, ANCRX(208), 225,
									 AppData.GetRatio(human.moveHP_, human.GetMoveHPMax()));
				}
			}
			finally
			{
				g.SetOrigin(origx, origy);
			}
		}

		/// <summary>
		/// Anchors an x from the 240-pixel layout to the right edge of a wider area, e.g. width 320
		/// maps 200 to 280.
		/// </summary>
		public int ANCRX(int value)
		{
			int width = view_.GetGameWidth() - view_.GetSideSoftWidth() * 2;
			if (width == 240)
				return value;

			return width - (240 - value);
		}

		public override int GetTouchValue(int type, int index)
		{
			return base.GetTouchValue(type, index);
		}

		/// <summary>
		/// Only the high 16 bits select the handler: selector buttons (0x200000) save the old
		/// selection and take value as the new one; other types go to the base form with the masked
		/// type.
		/// </summary>
		public override void SetTouchValue(int type, int value)
		{
			type = (int)(type & 0xffff0000);

			if (type == 2097152)
			{
				this.mapChangeSelectOld_ = this.mapChangeSelect_;
				this.mapChangeSelect_ = value;
			}
			else
			{
				base.SetTouchValue(type, value);
			}
		}

		/// <summary>
		/// Only the view area, component 17, is handled here, returning false; other components
		/// return true.
		/// </summary>
		public override bool OnTouchEvent(TouchEvent e)
		{
			if (e.component.id == 17)
			{
				OnTouchCamera(e.type, e.component.value, e);
				return false;
			}

			return true;
		}

		private int[] getScaleRange_tmp = new int[2];

		/// <summary>
		/// Dispatches on the event type: 0 starts a touch, 8 moves it, 5 acts as a tap when no drag
		/// was recorded, 1 ends it with a fling speed, 12 applies a pinch. Positions are converted
		/// to world pixels, e.g. scale 200 and screen x 100 give camX_ + 50.
		/// </summary>
		public void OnTouchCamera(int type, int v, TouchEvent e)
		{
			int tapx = camX_ + e.x * 100 / GetScale();
			int tapy = camY_ + (e.y - VIEW_Y) * 100 / GetScale();
			float dragX = e.dx * 100 / GetScale();
			float dragY = e.dy * 100 / GetScale();

			switch (type)
			{
				case 0:
					this.touchCameraPoint_.RemoveAllElements();
					this.touchCameraSpeed_.Set(0, 0, 0);
					this.touchDragCamera_ = true;
					this.touchBuildDrag_ = false;
					this.cursorHideWait_ = CURSOR_HIDE_WAIT;
					this.buildDownX_ = e.x;
					this.buildDownY_ = e.y;
					this.isBuildTrack_ = false;
					buildLock_ = true;
					this.touchBuildDragFrame_ = 0;

					this.drugPos_ = null;
					this.drugEndPos_ = null;

					// Main and map: the cursor jumps to the touch; in main state a human under the
					// finger becomes the focus with a touch effect, otherwise the focus is
					// cleared.
					if (this.state_ == STATE_MAIN || this.state_ == STATE_MAP)
					{
						if (mode_ == MODE_MAIN)
						{
							apdat_.player_.SetCursor(tapx, tapy);
						}
						else if (mode_ == MODE_MAP)
						{
							mapCursorX_ = tapx;
							mapCursorY_ = tapy;
						}

						this.touchCursorRevision_ = true;

						drugPos_ = new int[2];
						drugPos_[0] = tapx;
						drugPos_[1] = tapy;

						if (this.state_ == STATE_MAIN)
						{
							Human human = GetTouchHuman();

							if (human != null)
							{
								drugPos_ = null;

								if (human != this.focus_)
								{
									TouchEffect effect = this.view_.AddEffect(2, 0, 0, -1, null);
									effect.arg_ = human;

									focus_ = human;
									cameraMode_ = CAMERA_MODE_NORMAL;
								}
							}
							else
							{
								focus_ = null;
								cameraMode_ = CAMERA_MODE_NORMAL;
							}
						}
					}
					else if (IsBuildState())
					{
						// Build states: a press on the current cell or road end, with a slightly
						// enlarged hit area, starts a build drag instead of a camera drag; placing
						// a road with no start yet presses confirm at once to set it.
						touchBuildDrag_ = false;
						drugPos_ = new int[] { tapx, tapy };
						MapChip cv = GetCursorChip();
						int cellx = -1;
						int celly = -1;

						if (cv != null)
						{
							cellx = cv.GetAX();
							celly = cv.GetAY();
						}
						else
						{
							int[] cell = Map.GetCellLocation(tapx, tapy);
							cellx = cell[0];
							celly = cell[1];
						}

						this.drugPos_ = null;
						int[] buildRoad = this.GetBuildRoadLastLocation();

						if (cellx == buildRoad[0] && celly == buildRoad[1] || this.CheckTouchCell(buildRoad[0], buildRoad[1], tapx, tapy))
						{
							this.touchBuildDrag_ = true;
							this.touchDragCamera_ = false;

							if (this.state_ == STATE_BUILD_ROAD && buildRoadStartX_ == -1)
							{
								this.touchCameraPoint_.AddElement(new int[2]);
								canvas_.KeyClick(1048576);
							}
						}
					}
					break;

				case 8:
					// Drags with two or more touches are left to the pinch, and movement under 4
					// pixels from the press is ignored until it has been exceeded once.
					if (UnityEngine.Input.touchCount >= 2)
					{
						break;
					}

					// 掴んだ瞬間は建設的な移動を行わない
					if (buildLock_ && JMath.Abs(this.buildDownX_ - e.x) < 4 && JMath.Abs(this.buildDownY_ - e.y) < 4)
						break;

					buildLock_ = false;
					this.drugEndPos_ = null;

					if (this.touchDragCamera_)
					{
						if (this.touchCursorRevision_)
						{
							SetCursor(camX_ + GetGameWidth() / 2, camY_ + GetGameHeight() / 2);
							this.touchCursorRevision_ = false;
						}

						// A drag longer than 25 world pixels sets touchSkip_.
						if (dragX * dragX + dragY * dragY > 625)
						{
							this.touchSkip_ = true;
						}

						this.cursorHideWait_ = 0;

						// In build states a camera drag moves the cursor, kept one pixel inside
						// the map bounding box; otherwise the camera moves opposite to the drag.
						if (IsBuildState())
						{
							int[] pos = apdat_.player_.GetCursor();
							int x = pos[0] - (int)dragX;
							int y = pos[1] - (int)dragY;

							int curx = pos[0] - (int)dragX;
							int cury = pos[1] - (int)dragY;

							Map map = apdat_.player_.GetCurrentMap();
							if (x < map.bboxX_)
							{
								curx = map.bboxX_ + 1;
							}

							if (map.bboxX_ + map.bboxW_ < x)
							{
								curx = map.bboxX_ + map.bboxW_ - 1;
							}

							if (y < map.bboxY_)
							{
								cury = map.bboxY_ + 1;
							}

							if (map.bboxY_ + map.bboxH_ < y)
							{
								cury = map.bboxY_ + map.bboxH_ - 1;
							}

							SetCursor(curx, cury);
						}
						else
						{
							SetCameraPosition(camX_ - (int)dragX, camY_ - (int)dragY);
						}
					}

					if (this.touchBuildDrag_)
					{
						apdat_.player_.SetCursor(tapx, tapy);
					}

					if (IsBuildState())
					{
						this.cursorHideWait_ = CURSOR_HIDE_WAIT;
					}

					// Keeps up to 5 recent drag deltas, newest first, reusing the oldest array.
					int[] speed = null;
					if (this.touchCameraPoint_.Size() < 5)
					{
						speed = new int[] { (int)dragX, (int)dragY };
					}
					else
					{
						speed = (int[])this.touchCameraPoint_.LastElement();
						speed[0] = (int)dragX;
						speed[1] = (int)dragY;
						this.touchCameraPoint_.RemoveElementAt(this.touchCameraPoint_.Size() - 1);
					}

					this.touchCameraPoint_.InsertElementAt(speed, 0);
					break;

				case 5:
					if (this.touchCameraPoint_.Size() == 0)
					{
						if (state_ == STATE_MAIN)
						{
							drugPos_ = new int[] { tapx, tapy };
							drugPos_ = null;

							// Main state: with a focus, the first tap starts pursuit (with a
							// one-time explanation) and a tap on the pursued human opens its
							// details; with no focus the tap acts as confirm.
							if (focus_ != null)
							{
								if (cameraMode_ == CAMERA_MODE_PURSUIT)
								{
									int width = 27;
									int height = 31;
									int x = focus_.drawX_ - width / 2;
									int y = focus_.drawY_ - height - focus_.drawH_ / 4096;

									bool hit = (x < tapx && tapx < x + width && y < tapy && tapy < y + height);

									if (hit && focus_.Visible())
									{
										canvas_.KeyClick(1048576);
									}
								}
								else
								{
									SetCursor(camX_ + GetGameWidth() / 2, camY_ + GetGameHeight() / 2);
									cameraMode_ = CAMERA_MODE_PURSUIT;

									if (!apdat_.player_.CheckEventFlag(16))
									{
										this.Push(SubForm.MakeTalkForm("人の追跡を開始します。<br>このあと、もう一回人をタッチすると詳しい情報も見れます。", "", 0, 0, null));
										apdat_.player_.EventFlagOn(16);
									}
								}
							}
							else
							{
								canvas_.KeyClick(1048576);
							}
						}
						else if (state_ == STATE_MAP)
						{
							canvas_.KeyClick(1048576);
						}

						// A build drag ends with confirm, plus a placement effect for the cell in
						// build state; a plain tap in a build state pushes a camera move to the
						// tapped chip.
						if (this.touchBuildDrag_)
						{
							canvas_.KeyClick(1048576);

							if (this.state_ == STATE_BUILD)
							{
								int[] cell = this.GetCurCellLocation();

								TouchEffect effect = this.view_.AddEffect(3, 0, 0, -1, null);
								effect.arg_ = new int[] { cell[0], cell[1], this.buildNo_ };
							}
						}
						else if (IsBuildState())
						{
							int tapx2 = camX_ + e.x * 100 / GetScale();
							int tapy2 = camY_ + (e.y - VIEW_Y) * 100 / GetScale();
							drugPos_ = new int[] { tapx2, tapy2 };
							MapChip target = this.GetCursorChip();
							drugPos_ = null;

							if (target != null)
							{
								Push(SubForm.CreateMoveCamera(target.GetDrawX() + 30, target.GetDrawHeightY() + 15, 20));
							}
						}
					}

					break;

				case 1:
					// Fling speed is the release delta minus the newest stored delta; a pointer in
					// use leaves a 40-frame lingering position.
					if (this.touchCameraPoint_.Size() > 0 && this.touchDragCamera_)
					{
						int[] camera = ((int[])this.touchCameraPoint_.FirstElement());
						this.touchCameraSpeed_.Set((int)dragX - camera[0], 0, (int)dragY - camera[1]);
						this.touchCameraDecimal_.Set(0, 0, 0);
					}

					if (this.drugPos_ != null)
					{
						this.drugEndPos_ = new int[] { this.drugPos_[0], this.drugPos_[1], 40 };
					}

					this.touchDragCamera_ = false;
					this.drugPos_ = null;
					break;

				case 12:
					// Pinch: e.g. a pinch value of 180 gives zoom 140, and 120 gives 100.
					this.touchBuildDrag_ = false;
					this.pinchScaleValue_ = AppData.Clamp(this.pinchScaleValue_ + e.pinch, GetScaleMin(), GetScaleMax() + PINCH_SACLE_PADDING);
					int newScale = this.pinchScaleValue_;
					if (newScale > 100)
					{
						newScale = AppData.ClampMin(newScale - PINCH_SACLE_PADDING, 100);
					}
					SetScale(newScale);
					this.touchDragCamera_ = false;

					break;
			}
		}

		/// <summary>
		/// Moves the camera, clamped to the map's view rect, and puts the cursor at the center of
		/// the game area; in island mode the cursor is first set clamped to the requested point,
		/// then recentered.
		/// </summary>
		public void SetCameraPosition(int x, int y)
		{
			if (this.mode_ == MODE_MAIN)
			{
				Map map = this.apdat_.player_.GetCurrentMap();
				int mapMaxBoundX = map.viewX_ + map.viewW_;
				int mapMaxBoundY = map.viewY_ + map.viewH_;

				apdat_.player_.SetCursor(AppData.Clamp(x, map.viewX_, mapMaxBoundX - 6), AppData.Clamp(y, map.viewY_, mapMaxBoundY - 6));
				camX_ = AppData.Clamp(x, map.viewX_, mapMaxBoundX - GetGameWidth());
				camY_ = AppData.ClampMin(y, map.viewY_);
				camY_ = AppData.ClampMax(camY_, mapMaxBoundY - GetGameHeight());
				apdat_.player_.SetCursor(camX_ + GetGameWidth() / 2, camY_ + GetGameHeight() / 2);
			}
			else
			{
				WorldMap map = apdat_.worldMap_;
				int mapMaxBoundX = map.viewX_ + map.viewW_;
				int mapMaxBoundY = map.viewY_ + map.viewH_;

				camX_ = AppData.Clamp(x, map.viewX_, mapMaxBoundX - GetGameWidth());
				camY_ = AppData.ClampMin(y, map.viewY_);
				camY_ = AppData.ClampMax(camY_, mapMaxBoundY - GetGameHeight());
				mapCursorX_ = camX_ + GetGameWidth() / 2;
				mapCursorY_ = camY_ + GetGameHeight() / 2;
			}
		}

		private int[] GetDrugPos()
		{
			if (drugEndPos_ != null)
				return drugEndPos_;

			return drugPos_ != null ? drugPos_ : apdat_.player_.GetCursor();
		}

		private int[] GetScaleRange()
		{
			getScaleRange_tmp[0] = GetScaleMin();
			getScaleRange_tmp[1] = GetScaleMax();

			return getScaleRange_tmp;
		}

		/// <summary>
		/// 75 percent on views wider than 240, otherwise 60, the value of SHOW_NAME_TIME.
		/// </summary>
		private int GetScaleMin()
		{
			if (240 < view_.GetGameWidth())
				return 100 * 3 / 4;
			return GameForm.SHOW_NAME_TIME;
		}

		private int GetScaleMax()
		{
			return 200;
		}

		/// <summary>
		/// Clamps the zoom, then keeps the center fixed by moving the camera by half the change in
		/// visible size; e.g. 100 to 200 on a 240-wide area shrinks it to 120 and moves camX_ 60
		/// right. The background is then repainted in full.
		/// </summary>
		public void SetScale(int scale)
		{
			int[] range = GetScaleRange();
			scale = AppData.Clamp(scale, range[0], range[1]);

			if (scale == GetScale())
				return;

			int oldSizeWidth = GetGameWidth();
			int oldSizeHeight = GetGameHeight();
			scale_ = scale;

			SetCameraPosition(this.camX_ - (GetGameWidth() - oldSizeWidth) / 2, this.camY_ - (GetGameHeight() - oldSizeHeight) / 2);

			ResetOffscreen();
		}

		/// <summary>
		/// The world map is always drawn at 100 percent.
		/// </summary>
		public int GetScale()
		{
			if (mode_ == MODE_MAP)
				return 100;

			return this.scale_;
		}

		/// <summary>
		/// World pixels visible across the view at the current zoom, e.g. 240 screen pixels at 120
		/// percent show 200.
		/// </summary>
		public int GetGameWidth()
		{
			return (this.view_.GetGameWidth() - VIEW_X) * 100 / GetScale();
		}

		public int GetGameHeight()
		{
			return (this.view_.GetGameHeight() - VIEW_Y) * 100 / GetScale();
		}

		internal Human GetHuman()
		{
			return GetHuman(apdat_.save_.ints[4], apdat_.save_.ints[5]);
		}

		internal Human GetHuman(int x, int y)
		{
			return GetHuman(x, y, 6, 6);
		}

		/// <summary>
		/// Returns null for any input.
		/// </summary>
		internal Human GetHuman(int x, int y, int px, int py)
		{
			Human value = null;
			return value;
		}

		public int GetViewOffsetX()
		{
			return VIEW_X - camX_;
		}

		public int GetViewOffsetY()
		{
			return VIEW_Y - camY_;
		}

		public MapChip GetBuildRoadLast()
		{
			int[] last = this.GetBuildRoadLastLocation();
			return apdat_.player_.GetCurrentMap().mapchips_[last[1]][last[0]];
		}

		/// <summary>
		/// End cell of the road line: the last entry, or the first when the last is the start cell
		/// (line running toward lower coordinates); with no line, the pointer cell from the shared
		/// buffer.
		/// </summary>
		public int[] GetBuildRoadLastLocation()
		{
			int[] ret;
			Vector v = this.GetBuildRoadList();

			if (v.Size() == 0)
			{
				ret = this.GetCurCellLocation();
				Log.Info("lcX=" + ret[0] + " lcY=" + ret[1]);
			}
			else
			{
				ret = (int[])v.LastElement();

				if (ret[0] == this.buildRoadStartX_ && ret[1] == buildRoadStartY_)
				{
					ret = (int[])v.FirstElement();
				}
			}

			return ret;
		}

		/// <summary>
		/// Like the cursor hit test, but the diamond is widened by 1000 / scale pixels (10 at 100
		/// percent) and the face enlarged likewise, so a finger lands more easily; without a chip
		/// the cell is placed at ((x - y) * 30, (x + y) * 15). A hit on a half stores its triangle
		/// in showTriangle_.
		/// </summary>
		private bool CheckTouchCell(int xi, int yi, int tx, int ty)
		{
			Map map = apdat_.player_.GetCurrentMap();
			MapChip chip = map.GetAryMapChip(xi, yi);
			int cx = xi * 30 - yi * 30;
			int cy = yi * 15 + xi * 15;
			int height = 0;

			if (chip != null)
			{
				cx = chip.GetDrawX();
				cy = chip.GetDrawHeightY();
				height = chip.GetHeight();
			}

			cy = cy - 2;

			//-- 上 --
			hitPoint_.Set(tx, 0, ty);

			int add = 1000 / GetScale();
			checkTriangle_[0].Set(cx - add, 0, cy + 15);
			checkTriangle_[1].Set(cx + 30, 0, cy - 15 + 15 - add / 2);
			checkTriangle_[2].Set(cx + 60 + add, 0, cy + 15);

			if (KairoMath.CheckHitPointTriangle(hitPoint_, checkTriangle_[0], checkTriangle_[1], checkTriangle_[2]))
			{
				showTriangle_[0].Set(checkTriangle_[0]);
				showTriangle_[1].Set(checkTriangle_[1]);
				showTriangle_[2].Set(checkTriangle_[2]);

				return true;
			}

			//-- 下 --
			checkTriangle_[0].Set(cx - add, 0, cy + 15);
			checkTriangle_[1].Set(cx + 30, 0, cy + 15 + 15 + add / 2);
			checkTriangle_[2].Set(cx + 60 + add, 0, cy + 15);

			if (KairoMath.CheckHitPointTriangle(hitPoint_, checkTriangle_[0], checkTriangle_[1], checkTriangle_[2]))
			{
				showTriangle_[0].Set(checkTriangle_[0]);
				showTriangle_[1].Set(checkTriangle_[1]);
				showTriangle_[2].Set(checkTriangle_[2]);

				return true;
			}

			if (KairoMath.CheckHitPointRect(tx, ty, cx - add,
						cy + 14 - add,
						60 + add * 2,
						ChipModel.heightList[height] + add * 2))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Build, destruct, road and replace states share the drag and cursor behavior for
		/// building.
		/// </summary>
		private bool IsBuildState()
		{
			return (state_ == STATE_BUILD || state_ == STATE_DESTRUCT || state_ == STATE_BUILD_ROAD || state_ == STATE_REPLACE);
		}

		/// <summary>
		/// First visible human on the current map whose 27 by 31 box above its feet contains the
		/// pointer, larger than the 15 by 25 box Key uses.
		/// </summary>
		private Human GetTouchHuman()
		{
			int[] drug = GetDrugPos();
			int ox = drug[0];
			int oy = drug[1];
			Map map = apdat_.player_.GetCurrentMap();

			int w = 27;
			int h = 31;
			for (int type = 0; type < apdat_.humans_.Length; type++)
			{
				for (int j = 0; j < apdat_.humans_[type].Size(); j++)
				{
					Human human = (Human)apdat_.humans_[type].ElementAt(j);
					if (human.map_ != map)
						continue;

					int x = human.drawX_ - w / 2;
					int y = human.drawY_ - h - human.drawH_ / 4096;
					bool hit = (x < ox && ox < x + w && y < oy && oy < y + h);
					if (hit && human.Visible())
					{
                        return human;
                    }
				}
			}

			return null;
		}

		private void DrawDrugArea(Graphics g, MapChip chip, int ofsX, int ofsY)
		{
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
