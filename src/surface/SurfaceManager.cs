/*
 * Lays out the game screen as three surfaces: the game view, the touch control pad and an ad
 * banner. They are kept in static fields and in the base class surface list. Setup must run once
 * at startup: it fixes the wide flag from the orientation at that moment, restores saved view and
 * pad settings, and registers the surfaces. AdjustSurfaceLayout later refreshes the ad state,
 * picks one of three pad modes from the free height, and sizes and places all three surfaces. Draw
 * and DrawComponents add touch effects and conditional component drawing on top of the base
 * drawing.
 */
using kairo.common.cfg;
using kairo.unity.ad;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.ui;
using main;
using form;
using system;
using system.billing;
using System;
using java.lang;
using kairo.unity.io;
using kairo.unity.util;

namespace surface
{
	/// <summary>
	/// Surface manager.
	/// サーフェイス管理クラス
	/// </summary>
	public class SurfaceManager : SurfaceManagerBase
	{
		/// <summary>
		/// サーフェイスマネージャのインスタンス
		/// </summary>
		internal static SurfaceManager instance_;

		/// <summary>
		/// ゲーム画面を管理するサーフェイス
		/// </summary>
		public static GameView view_;

		/// <summary>
		/// 操作ボタンを管理するサーフェイス
		/// </summary>
		public static GamePad gpad_;

		/// <summary>
		/// 広告表示を管理するサーフェイス
		/// </summary>
		public static GameBanner gban_;

		/// <summary>
		/// ワイド表示かどうか
		/// </summary>
		internal bool wide_;

		/// <summary>
		/// レイアウトモードかどうか
		/// </summary>
		internal bool layoutMode_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		private SurfaceManager() : base()
		{

		}

		/// <summary>
		/// サーフェイスマネージャのセットアップを行います。
		/// プログラム起動時に呼び出す必要があります。
		/// </summary>
		public static void Setup()
		{
			//既に初期化されていたら処理を行わない
			if (instance_ != null)
			{
				// Repeated calls return here, so the instance, the wide flag and the surface list
				// are built only by the first call.
				return;
			}

			//インスタンスの生成
			instance_ = new SurfaceManager();

			//カレントアプリ
			IApplication curApp = IApplication.GetCurrentApp();

			//ワイド表示の設定
			if (curApp.IsSide() == false)
			{
				// For a non-side app, wide means landscape at setup time, e.g. 1280x720 gives
				// true; AdjustSurfaceLayout compares the current size against this flag.
				instance_.wide_ = curApp.GetWidth() > curApp.GetHeight();
			}
			else
			{
				// A side app inverts the test, so a portrait reading such as 720x1280 counts as
				// wide.
				instance_.wide_ = curApp.GetWidth() < curApp.GetHeight();
			}

			//キャンバス
			Canvas canvas = Canvas.GetInstance();
			canvas.SetSurfaceManager(instance_);

			//ストレージからシステムデータを取り出す
			JarInflater dis = null;
			try
			{
				// Any failure while opening system.dat or loading from it lands in the empty
				// catch, so the view and pad keep their defaults.
				dis = new JarInflater(Storage.Read(3, false, "system.dat"));

				// The view reads its part first and the pad continues from the same stream, so
				// this order must match the stored data.
				GameView.Load(dis);
				GamePad.Load(dis);
			}
			catch (System.Exception)
			{
				//ストレージに保存されていない為、データは作成しない
			}
			finally
			{
				//ストリームを閉じる
				if (dis != null)
				{
					dis.Close();
				}
				dis = null;
			}

			//コンポーネント
			instance_.surfaceList_.Add(view_ = GameView.GetInstance());
			// The view, pad and banner are added to the base list in this order and are also kept
			// in the static fields the layout code uses.
			instance_.surfaceList_.Add(gpad_ = GamePad.GetInstance());
			instance_.surfaceList_.Add(gban_ = GameBanner.GetInstance());
		}

		/// <summary>
		/// レイアウトの調整を行います。
		/// </summary>
		public override void AdjustSurfaceLayout()
		{
			//アプリデータの起動
			AppData appData = AppData.GetInstance();

			//キャンバス
			Canvas canvas = Canvas.GetInstance();

			//タッチ効果
			TouchEffectManager effectMgr = TouchEffectManager.GetInstance();

			//フォームマネージャ
			FormManager formMgr = FormManager.GetInstance();

			//フォーム数が0なら処理を行わない
			if (formMgr.GetFormsNum() == 0)
			{
				return;
			}

			//現在フォーム
			FormBase curForm = formMgr.GetForm(0);

			//操作パッドの高さ
			bool firstLayout = (gpad_.GetHeight() == 0);

			//広告ビューの表示位置を変更
			UpdateAdMobView();

			//ステータスバーの高さ取得
			if (!canvas.IsGetStatusBarHeight())
			{
				// Status bar height and position are requested only while the canvas reports it
				// does not have them yet.
				canvas.GetStatusBarHeight();
			}
			
			//ステータスバー位置の取得
			if (!canvas.IsGetStatusBarPosition())
			{
				canvas.GetStatusBarPosition();
			}

			//アプリのサイズ
			IApplication curApp = IApplication.GetCurrentApp();
			int screenWidth = curApp.GetWidth();
			int screenHeight = curApp.GetHeight();

			//キャンバスのサイズ
			int canvasWidth = canvas.GetWidth2();
			int canvasHeight = canvas.GetHeight2();
			
			// If the current orientation no longer matches wide_, both size pairs are swapped so
			// later arithmetic uses the setup orientation; e.g. wide_ false, non-side app, screen
			// now 1280x720, becomes 720x1280.
			if ((wide_ == false && ((curApp.IsSide() == false && screenWidth > screenHeight) ||
				(curApp.IsSide() == true && screenWidth < screenHeight))) ||
				(wide_ == true && ((curApp.IsSide() == false && screenWidth < screenHeight) ||
				(curApp.IsSide() == true && screenWidth > screenHeight))))
			{
				int buf = screenWidth;
				screenWidth = screenHeight;
				screenHeight = buf;
				buf = canvasWidth;
				canvasWidth = canvasHeight;
				canvasHeight = buf;
			}

			//広告枠のサイズ調整
			if (Config.AD_SIZE == 4 || screenHeight > screenWidth)
			{
				// The ad height is taken off both heights only when ads are enabled, and only for
				// AD_SIZE 4 or a portrait size.
				if (Config.ADMOB_ENABLE)
				{
					screenHeight -= AdMobView.GetAdHeight();
					canvasHeight -= AdMobView.GetAdHeight();
				}
			}

			float sr0 = curApp.GetScaleRatio(true);
			// The pad scale below is vscl*100/320, three quarters of the ratio: a ratio of 200
			// gives vscl 480 and a pad scale of 150.
			float vscl = 240f * sr0 / 100;

			//スケール
			view_.SetScaleRatio(curApp.GetScaleRatio(false));
			gpad_.SetScaleRatio(vscl * 100 / 320);

			//ビューの幅
			int viewWidth = view_.GetWidth();
			// Sizes from before this layout, used at the end to detect whether the view or pad
			// changed size.
			int viewHeight = view_.GetHeight();
			int gpadWidth = gpad_.GetWidth();
			int gpadHeight = gpad_.GetHeight();

			//スケールのリサイズ
			float viewScl = view_.GetScaleRatio();
			float gpadScl = gpad_.GetScaleRatio();

			//ビューの横幅はスケールに準拠
			view_.SetSize((int)(240 * viewScl / 100 + 0.01f), (int)(240 * viewScl / 100 + 0.01f));

			//操作部の横幅はビューに合わせ
			//高さは画面サイズに合わせる
			gpad_.SetSize(view_.GetWidth(), canvasHeight);

			//操作部の高さを決定
			int attachHeight = (int)(GamePad.SIZE_FULL * gpadScl / 100 + 0.01f);
			// Candidate pad heights scale the GamePad constants by the pad scale; the added 0.01
			// keeps a product like 96.99999 from truncating to 96.
			int plainHeight = (int)(GamePad.SIZE_PLAIN * gpadScl / 100 + 0.01f);
			int plainHeightMin = (int)(GamePad.SIZE_PLAIN_MIN * gpadScl / 100 + 0.01f);

			//残りの高さ
			int surplusHeight = screenHeight - view_.GetHeight();

			//操作部のモードを取得
			int newMode = gpad_.GetMode();
			// Free height below the square view picks the mode: under the minimum plain height
			// gives 2, under the full height gives 1, otherwise the saved sysSave_.ints[22], or 1
			// without save data; e.g. a height of 1280 with a 480 view leaves 800.
			if (surplusHeight < plainHeightMin)
			{
				newMode = 2;
			}
			else if (surplusHeight < attachHeight)
			{
				newMode = 1;
			}
			else
			{
				//初期データの場合はデフォルトに従う
				newMode = (appData.sysSave_ != null && appData.sysSave_.ints != null) ? appData.sysSave_.ints[22] : 1;
			}

			//操作部のモードを変更
			if (newMode != gpad_.GetMode())
			{
				gpad_.SetMode(newMode);
			}

			//実際の高さを決定
			int realHeight = 0;
			if (newMode == 0)
			{
				realHeight = attachHeight;
			}
			else if (newMode == 1)
			{
				// Mode 1 subtracts the status bar and caps at plainHeight; e.g. 800 free, a 50
				// status bar and SIZE_PLAIN 65 at scale 150 (plainHeight 97) give 97. Mode 2 keeps
				// 0.
				surplusHeight -= canvas.GetStatusBarHeight();
				realHeight = (surplusHeight < plainHeight ? surplusHeight : plainHeight);
			}

			//操作部の高さを変更
			gpad_.SetHeight(realHeight);

			//全画面表示のオン・オフ
			bool feFullscreen = false;
			if (newMode == 2)
			{
				feFullscreen = true;
			}
			// Only mode 2 turns full screen on, and the canvas is toggled only when its state
			// differs.
			if (feFullscreen != canvas.IsFullscreen())
			{
				canvas.Fullscreen(feFullscreen);
				if (firstLayout == true)
				{
					// Only on the first layout, when the pad height was still 0, the thread pauses
					// 100 ms before the canvas size is re-read; an interrupted sleep is ignored.
					try
					{
						JThread.Sleep(100);
					}
					catch (System.Exception)
					{
					}
				}				
			}

			//キャンバスのサイズ
			canvasWidth = canvas.GetWidth2();
			// Re-read after any full-screen switch and without the orientation swap; the view, pad
			// and banner are placed in this size.
			canvasHeight = canvas.GetHeight2();

			//広告枠のサイズ調整
			if (Config.AD_SIZE == 4 || screenHeight > screenWidth)
			{
				if (Config.ADMOB_ENABLE)
				{
					// Only the canvas height is reduced here, because screenHeight already lost
					// the ad height above.
					canvasHeight -= AdMobView.GetAdHeight();
				}
			}

			//フルスクリーンの設定
			if (newMode == 2)
			{
				//ビューのサイズ
				view_.SetSize(canvasWidth, canvasHeight);

				//ビューの位置はキャンバスの左上
				view_.SetLocation(0, 0);
			}
			else
			{
				//ビューのビューポートサイズ
				int viewportViewHeight = 0;

				//アプリがビューポートを持っている場合
				if (layoutMode_ == true)
				{
					// With layout mode on, the app viewport height scaled by the view scale
					// becomes an upper bound on the view height.
					int[] viewport = curApp.GetViewport();
					viewportViewHeight = (int)(viewport[1] * viewScl / 100 + 0.01f);
				}

				//操作部の下の高さ分引く
				view_.SetHeight(canvasHeight - realHeight);

				//ビューが本来より高くなった時はビューの高さを補正する
				if (viewportViewHeight > 0 && view_.GetHeight() > viewportViewHeight)
				{
					view_.SetHeight(viewportViewHeight);
				}

				//ビューの位置をキャンバスの中央に合わせる
				view_.SetLocation((canvasWidth - view_.GetWidth()) / 2, canvasHeight - (view_.GetHeight() + realHeight));
			}

			//操作部の幅と高さを変更
			gpad_.SetSize(canvasWidth, canvasHeight);

			//操作部の位置をキャンバスの中央に合わせる
			gpad_.SetLocation((canvasWidth - gpad_.GetWidth()) / 2, 0);

			//ビューのY軸が0以下の場合0にする
			if (view_.GetY() < 0)
			{
				// The view sits directly above the pad area at y = canvasHeight minus view and pad
				// heights, so a tall view could get a negative y, which is clamped to the top.
				view_.SetLocation(view_.GetX(), 0);
			}

			//操作部の横幅か操作部の高さが変わっていたらエフェクトマネージャからパネルをクリアする
			if (gpadWidth != gpad_.GetWidth() || gpadHeight != gpad_.GetHeight())
			{
				// A size change drops every touch effect attached to that surface, so effects
				// placed for the old size are not drawn.
				effectMgr.RemoveSurface(gpad_);
			}

			//ビューの横幅か高さが変わっていたらエフェクトマネージャからグラフィックスをクリアする
			if (viewWidth != view_.GetWidth() || viewHeight != view_.GetHeight())
			{
				effectMgr.RemoveSurface(view_);
			}

			//管理広告を配置する
			gban_.SetLocation(0, canvasHeight);
			// The banner sits right below the laid-out canvas height, as wide as the screen and as
			// tall as the ad.
			gban_.SetSize(screenWidth, AdMobView.GetAdHeight());			
		}

		/// <summary>
		/// サーフェイスを描画します。
		/// </summary>
		/// <param name="g">グラフィクス</param>
		public override void Draw(Graphics g)
		{
			//キャンバス
			Canvas canvas = Canvas.GetInstance();

			//タッチ効果
			TouchEffectManager effectMgr = TouchEffectManager.GetInstance();

			//サーフェイスから描画
			base.Draw(g);

			//タッチ効果を描画
			effectMgr.Draw(g);

			//タッチ効果のフレーム計算を行う
			effectMgr.Frame();
		}

		/// <summary>
		/// 操作可能範囲の表示を考慮して描画
		/// </summary>
		public override void DrawComponents(Graphics g)
		{
			// Components are drawn only while the touch range display is on and the pad or view is
			// touched; in every other case this override draws nothing.
			if (gpad_.visibleTouchRange_)
			{
				if (gpad_.IsTouch() || view_.IsTouch())
				{
					base.DrawComponents(g);
				}
				return;
			}
		}

		/// <summary>
		/// Called at the start of each layout; besides refreshing the ad flag it sets
		/// GamePad.SIZE_PLAIN to 65, which the layout then scales into plainHeight.
		/// </summary>
		public void UpdateAdMobView()
		{
			//キャンバス取得
			Canvas canvas = Canvas.GetInstance();

			//広告枠のサイズ調整
			KairoService kairoSvc = KairoService.GetInstance();
			MyBilling billing = MyBilling.GetInstance();
			// The ad flag is recomputed only once the service is initialised: off in the editor,
			// when billing item 0 passes its provision check, or while forms are capturing;
			// otherwise it keeps its previous value.
			if (kairoSvc.IsInit())
			{
				Config.ADMOB_ENABLE = !Config.UNITY_EDITOR && !billing.GetItem(0).CheckProvision(false) && !(IApplication.GetCurrentApp().GetFormManager().IsCapturing());
			}
			canvas.UpdateAdMobView();
			
			//ゲームパッドには広告の位置を考慮させない
			GamePad.SIZE_PLAIN = 65;
		}

		/// <summary>
		/// 専用レイアウトのモードのオン・オフ
		/// </summary>
		/// <param name="enable">可否</param>
		public void SetLayoutMode(bool enable)
		{
			// Read by AdjustSurfaceLayout to cap the view height at the app viewport, so it takes
			// effect at the next layout.
			layoutMode_ = enable;
		}

		/// <summary>
		/// 専用レイアウトのモードかどうか
		/// </summary>
		/// <returns>可否</returns>
		public bool IsLayoutMode()
		{
			return layoutMode_;
		}
	}
}
