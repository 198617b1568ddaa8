/*
 * Links the game to the server-side service on top of KairoBase as a lazily created singleton. It
 * caches the billing, lineup, install and notify singletons and forwards init, load, write and
 * new-game calls to the ones it uses. OnStart runs blocking steps in order: a forced version-up
 * that ends startup, a billing fetch with retries, an install bonus dialog, the ad decision and a
 * lineup dialog. Once started, Update watches for form changes and may launch a background
 * provision thread with a connecting form. System data is stored as billing, lineup and install
 * blocks in that order.
 */
using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.system;
using kairo.unity.ui;
using kairo.unity.util;
using java.lang;
using java.io;
using main;
using form;
using surface;
using system;
using system.billing;
using system.billing.ui;
using system.form;
using system.friend;
using system.install;
using system.lineup;
using system.notification;

namespace system
{

	/// <summary>
	/// Kairo service.
	/// Kairoサーバー連携
	/// </summary>
	public class KairoService : KairoBase
	{
		//アプリ
		private static AppData apdat_;
		private static MyBilling billing_;
		private static MyFriend friend_;
		private static MyLineup lineup_;
		private static MyInstall install_;
		private static MyNotify notify_;

		/// <summary>
		/// プロビジョンスレッド
		/// ショップ用バックグラウンドストア搬送スレッド
		/// </summary>
		private JThread provideThread_;

		/// <summary>
		/// 広告を表示することできたか
		/// </summary>
		private bool bShowAdmob_;

		/// <summary>
		/// 商品一覧取得重大エラー
		/// </summary>
		public const int FLAG_BILLING_LIST_ERR = 1 << 16;

		/// <summary>
		/// アイテム入庫
		/// </summary>
		public const int FLAG_BILLING_IN = 1 << 17;

		/// <summary>
		/// アイテム出庫
		/// </summary>
		public const int FLAG_BILLING_OUT = 1 << 18;

		/// <summary>
		/// 注文受付項目
		/// </summary>
		public const int FLAG_BILLING_NOTES = 1 << 19;

		/// <summary>
		/// 受領済み注文受付
		/// </summary>
		public const int FLAG_BILLING_CONFIRM = 1 << 20;

		/// <summary>
		/// ゲームセーブデータインストールボーナス取得
		/// </summary>
		public const int FLAG_INSTALL_BONUS_GAME_SAVE_DATA = 1 << 21;

		/// <summary>
		/// システムセーブデータインストールボーナス取得
		/// </summary>
		public const int FLAG_INSTALL_BONUS_SYSTEM_SAVE_DATA = 1 << 0;

		/// <summary>
		/// 自動プロビジョンをさせるかどうか
		/// </summary>
		private bool autoProvision_ = true;

		/// <summary>
		/// 前回のフォームID
		/// 再入場を考慮し毎回プロビジョンしないために持っておく
		/// </summary>
		private int lastFormId_ = -1;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		private KairoService() : base()
		{
			//広告表示を非表示
			bShowAdmob_ = false;

			// Cached once here and shared through the static fields by the other methods.
			apdat_ = AppData.GetInstance();
			billing_ = MyBilling.GetInstance();
			lineup_ = MyLineup.GetInstance();
			install_ = MyInstall.GetInstance();
			notify_ = MyNotify.GetInstance();
		}

		/// <summary>
		/// Kairoサービスのインスタンスを取得します。
		/// </summary>
		/// <returns>Kairoサービス</returns>
		public new static KairoService GetInstance()
		{
			// Created on first use; instance_ is the base class field, and the cast assumes it
			// holds this type.
			if (instance_ == null)
			{
				instance_ = new KairoService();
			}
			return (KairoService)instance_;
		}

		/// <summary>
		/// Kairoサービスの初期化を行います。
		/// </summary>
		protected override void OnInit()
		{
			// Billing, lineup and install are initialised in this order.
			billing_.Init();
			lineup_.Init();
			install_.Init();
		}
		
		/// <summary>
		/// サーバー起動ルーチンを行います。
		/// </summary>
		public override void OnStart()
		{
			//フォームマネージャ
			FormManager formMgr = FormManager.GetInstance();

			//無限ループに陥らないようにバージョンアップ時は決まった動作を行い後は何もしない
			if (appliVersion_ < GetLatestVersion())
			{
				//強制的なバージョンアップ
				SubForm form = SubForm.MakeDialog(KairoText.LT("ｱﾌﾟﾘのﾊﾞｰｼﾞｮﾝｱｯﾌﾟを行います"));
				// Polls every 10 ms until the dialog is no longer usable, then opens the store
				// page for this package and removes all forms; the return skips the rest of
				// OnStart.
				formMgr.Push(form);

				while (form.CheckUsable())
				{
					try
					{
						JThread.Sleep(10);
					}
					catch (System.Exception)
					{
					}
				}
				
				//ブラウザを開き自画面に誘導する
				string packageName = IApplication.GetCurrentApp().GetPackageName();
				Canvas.OpenBrowser("market://details?id=" + packageName +
					"&referrer=utm_source%3Dappli%26utm_medium%3" +
					"Dhouse_ad%26utm_content%3D" + packageName +
					"_lite%26utm_campaign%3Dbanner");
				
				//すべてのフォームを破棄
				formMgr.RemoveAllForms();

				return;
			}

			//商品一覧の取得
			//取れない場合一定回数リトライ
			for (int i = 0; i < 3; i++)
			{
				// Up to 3 attempts with a 1 s pause after each failure; both updates must succeed
				// in the same attempt, and after three failures startup continues without them.
				try
				{
					billing_.UpdateBillingItems(false);
					billing_.UpdateApplyTask(false);
					break;
				}
				catch (System.Exception)
				{
					JThread.Sleep(1000);					
				}
			}

			//インストールボーナスの取得
			if (apdat_.sysSave_.ints[28] == 1)
			{
				//初回記念
				SubForm form = new SubForm(SubForm.TYPE_INSTALL_BONUS);
				// Shown when sysSave_.ints[28] is 1; OnStart blocks until the dialog closes.
				formMgr.Push(form);

				//表示中は待つ
				while (form.CheckUsable())
				{
					try
					{
						JThread.Sleep(10);
					}
					catch (System.Exception)
					{
					}
				}
			}

			//ストア購入者でない場合、広告枠を表示する
			BillingItem item = billing_.GetItem(0);
			// Ads are enabled and the lineup started only when item 0 has state 0 and startCount_
			// is 2 or more.
			if (item.GetState() == 0 &&
					startCount_ > 1)
			{			
				bShowAdmob_ = true;
				lineup_.Start();
			}

			//ラインナップの表示
			MyLineup lineup = MyLineup.GetInstance();
			if (lineup.CheckShowableLineup())
			{
				//データのダウンロード
				LineupForm form = new LineupForm(0);
				// Waited on like the dialogs above, then a further 500 ms pass before OnStart
				// returns.
				formMgr.Push(form);

				//表示中は待つ
				while (form.CheckUsable())
				{
					try
					{
						JThread.Sleep(10);
					}
					catch (System.Exception)
					{
					}
				}

				//終了待ち
				try
				{
					JThread.Sleep(500);
				}
				catch (System.Exception)
				{
				}
			}
		}

		/// <summary>
		/// 接続できた時に呼ばれる処理
		/// </summary>
		/// <param name="cgi">CGIの名前</param>
		/// <param name="send">送信データ</param>
		/// <param name="split">分割フラグ</param>
		protected override void Connected(string cgi, byte[] send, bool split)
		{
			// The base handling runs first; market purchase registration is tried only while
			// logged in, and any error from it is ignored.
			base.Connected(cgi, send, split);

			//ログイン中に接続できた場合
			if (login_ == true)
			{
				//エラーを無視
				try
				{
					//マーケット内購入追加時の通知を行う
					BillingManager billingMgr = BillingManager.GetInstance();
					billingMgr.ConnectRegistMarketPurchase();
				}
				catch (System.Exception)
				{
				}
			}
		}

		/// <summary>
		/// 広告枠を表示するかどうか
		/// </summary>
		/// <returns>表示する場合true</returns>
		public bool IsAdmobSale()
		{
			//広告枠を表示する商品情報
			BillingItem billItem = billing_.GetItem(0);
			// Uses the same test as OnStart: true when billing item 0 has state 0.
			return (billItem.GetState() == 0);
		}

		/// <summary>
		/// KairoServiceの更新を行います。
		/// </summary>
		public override void Update()
		{
			base.Update();

			//開始時の接続を待つ必要はないためリターン
			if (start_ == false)
			{
				// Until start_ is set nothing happens, and lastFormId_ is not updated either.
				return;
			}

			//フォーム
			FormManager formMgr = FormManager.GetInstance();

			//フォーム数が0なら処理を行わない
			if (formMgr.GetFormsNum() <= 0)
			{
				// lastFormId_ is updated at the end of each call that gets past this check, so
				// staying on one form does not trigger provisioning again; a form with id 0 never
				// triggers it.
				return;
			}

			//現在フォーム
			FormBase curForm = formMgr.GetForm(0);

			//ストア搬送ルーチンを起動して、遷移している画面が前回と異なる場合のみ
			if (autoProvision_ == true && provideThread_ == null &&
					curForm.GetId() != lastFormId_ &&
					curForm.GetId() != 0)
			{
				//保有者を問い合わせして必要があったら搬送イベントを作成する
				if (billing_.CheckNextConsume())
				{
					//消費待ちのアトで起動する
					provideThread_ = new JThread(new System.Threading.ThreadStart(
						delegate()
						{
							// On the new thread: registers the apply task, then refreshes it; if a
							// consume is still pending afterwards, automatic provisioning is
							// switched off.
							try
							{
								//搬送意思の受け入れ
								BillingManager provideMgr = BillingManager.GetInstance();
								provideMgr.RegistApplyTask(true);

								//状態の問い合わせを図る
								provideMgr.UpdateApplyTask(true);

								//搬送できなかった場合は自動搬送を抑止する
								if (provideMgr.CheckNextConsume())
								{
									autoProvision_ = false;
								}
							}
							catch (System.Exception e)
							{
								//エラーが継続的にでて通信量が増えることは避けたいため、一切再試行しない方針をとる
								if (Config.PRINT)
								{
									Log.Info(e);
								}
								// Any failure switches automatic provisioning off with no retry,
								// since nothing here sets it back to true.
								autoProvision_ = false;
							}
							finally
							{
								// In every case the connecting form is told to close and
								// provideThread_ is cleared, letting a later form change start a
								// new run unless autoProvision_ is now false.
								ConnectForm.close_ = true;
								provideThread_ = null;
							}
						}));
					provideThread_.Start();
					try
					{
						// A 20 ms pause lets a quick run finish; the connecting form is pushed
						// only if the thread is still running.
						JThread.Sleep(20);
					}
					catch (System.Exception)
					{
					}

					//通信中なら通信画面と連結する
					if (provideThread_ != null)
					{
						formMgr.Push(new ConnectForm());
					}
				}
				else
				{
					//保有者を問い合わせて状態変化がある場合は搬送イベントを作成する
					billing_.UpdateApplyTask(true);
				}
			}

			//前回のフォームIDを更新する	
			lastFormId_ = curForm.GetId();
		}

		/// <summary>
		/// KairoServiceの後処理を行います。
		/// </summary>
		public override void Finish()
		{
			//ビリングアイテム
			if (billing_ != null)
			{
				// Billing is finished before the base service.
				billing_.Finish();
			}
			base.Finish();
		}

		/// <summary>
		/// Kairoサービスのデータ読み込みを行います。
		/// </summary>
		/// <param name="stream">入力ストリーム</param>
		protected override void OnLoad(java.io.InputStream stream)
		{
			// Blocks are read in the order OnWrite writes them; the install block is read only
			// when Check(1) holds.
			billing_.Load(StreamUtil.Read(stream, true));
			lineup_.Load(StreamUtil.Read(stream, true));
			if (Check(1))
			{
				install_.Load(StreamUtil.Read(stream, true));
			}
		}

		/// <summary>
		/// Kairoサービスのデータを書き込みを行います。
		/// </summary>
		/// <param name="os">出力ストリーム</param>
		protected override void OnWrite(java.io.OutputStream os)
		{
			// Billing, lineup and install blocks are written through StreamUtil with the flag
			// true, mirroring the reads in OnLoad.
			StreamUtil.Write(os, billing_.Write(), true);
			StreamUtil.Write(os, lineup_.Write(), true);
			StreamUtil.Write(os, install_.Write(), true);
		}

		/// <summary>
		/// 新しいゲームを始めた
		/// </summary>
		/// <param name="take">引継ぎをするかどうか</param>
		protected override void OnNewGame(bool take)
		{
			billing_.NewGame(take);
		}

		/// <summary>
		/// ゲームデータ読み込みを行います。
		/// </summary>
		/// <param name="stream">入力ストリーム</param>
		protected override void OnLoadGame(java.io.InputStream stream)
		{
			// Game data carries only the billing block, mirrored by OnWriteGame.
			billing_.LoadGame(StreamUtil.Read(stream, true));
		}

		/// <summary>
		/// ゲームデータを書き込みを行います。
		/// </summary>
		/// <param name="os">出力ストリーム</param>
		protected override void OnWriteGame(java.io.OutputStream os)
		{
			StreamUtil.Write(os, billing_.WriteGame(), true);
		}

		/// <summary>
		/// ゲームデータを保存する。
		/// </summary>
		public override void Save()
		{
			apdat_.SaveSystem();
		}

		/// <summary>
		/// 全てのデータを保存する。
		/// </summary>
		public override void SaveAll()
		{
			// Game data is saved with both flags only when a game save exists; system data is
			// saved in either case.
			if (apdat_.save_ != null)
			{
				apdat_.SaveGame(true);
				apdat_.SaveGame(false);
			}
			apdat_.SaveSystem();
		}

		/// <summary>
		/// アプリのバージョンの確認
		/// </summary>
		public bool CheckAppliVersion()
		{
			// Queries the server version first, then reports true when the running app version is
			// older than the latest.
			ConnectVersion();
			return appliVersion_ < GetLatestVersion();
		}
	}
}
