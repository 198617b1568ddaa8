using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using java.lang;
using main;
using game;
using form;

namespace surface
{
	/// <summary>
	/// Touch effect.
	/// タッチエフェクト単体のクラス
	/// </summary>
	public class TouchEffect
	{
		//タッチエフェクトのIDを表す定数
		//ボタンがタップされた ID_BUTTON
		public const int ID_BUTTON = 0;

		//建築時のタブを一定座標でタップ ID_BUILDTAB
		public const int ID_BUILDTAB = 1;

		//人間がタップされた ID_HUMAN
		public const int ID_HUMAN = 2;

		//マップチップがタップされた ID_MAPCHIP
		public const int ID_MAPCHIP = 3;

		/// <summary>
		/// コンポーネント
		/// </summary>
		public SurfaceBase surface_;

		/// <summary>
		/// X座標
		/// </summary>
		public float x_;

		/// <summary>
		/// Y座標
		/// </summary>
		public float y_;

		/// <summary>
		/// X方向の速度
		/// </summary>
		public float vx_;

		/// <summary>
		/// Y方向の速度
		/// </summary>
		public float vy_;

		/// <summary>
		/// X方向の加速度
		/// </summary>
		public float ax_;

		/// <summary>
		/// Y方向の加速度
		/// </summary>
		public float ay_;

		/// <summary>
		/// 時刻
		/// </summary>
		public long time_;

		/// <summary>
		/// キー
		/// </summary>
		public long key_;

		/// <summary>
		/// ID
		/// </summary>
		public int id_;

		/// <summary>
		/// 引数
		/// </summary>
		public object arg_;

		/// <summary>
		/// 前回のフレームの時刻
		/// </summary>
		internal long lastFrameTime_;

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="surface">サーフェイス</param>
		/// <param name="id">ID</param>
		/// <param name="x">X座標</param>
		/// <param name="y">Y座標</param>
		/// <param name="component">コンポーネント</param>
		public void Init(SurfaceBase surface, int id, float x, float y, 
			TouchComponent component)
		{
			Init(surface, id, x, y, component, null);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="surface">サーフェイス</param>
		/// <param name="id">ID</param>
		/// <param name="x">X座標</param>
		/// <param name="y">Y座標</param>
		/// <param name="component">コンポーネント</param>
		/// <param name="arg">引数</param>
		public void Init(SurfaceBase surface, int id, float x, float y,
			TouchComponent component, object arg)
		{
			surface_ = surface;
			id_ = id;
			x_ = x;
			y_ = y;
			time_ = lastFrameTime_ = JSystem.CurrentTimeMillis();
			arg_ = arg;

			//コンポーネント
			key_ = 0;
			if (component != null)
			{
				key_ = component.GetKey();
			}

			//速度を0にする
			vx_ = vy_ = 0;

			//加速度を0にする
			ax_ = ay_ = 0;
		}

		/// <summary>
		/// 計算
		/// </summary>
		/// <returns>消去の判定。</returns>
		public bool Frame()
		{
			//生存タイム
			int effectTime = 8;//50ms ex 8 400ms

			//残存タイム
			int remainTime = (int)(JSystem.CurrentTimeMillis() - time_) / 50;

			// An effect lives for 8 ticks of 50 ms, which is 400 ms, and returning true tells the
			// manager to remove it.
			if (remainTime >= effectTime)
			{
				return true;
			}

			//前のフレームの速度
			double prevVx = vx_;
			double prevVy = vy_;

			//経過時間
			double elapseTime = (JSystem.CurrentTimeMillis() - lastFrameTime_) / 1000d;

			//X方向の速度を計算する
			x_ += (float)(vx_ * elapseTime);

			//Y方向の速度を計算する
			y_ += (float)(vy_ * elapseTime);

			//X方向の加速度を計算する
			vx_ += (float)(ax_ * elapseTime);
			// When acceleration makes the velocity cross zero, the velocity is held at 0, so
			// deceleration stops motion instead of reversing it.
			if ((prevVx >= 0 && vx_ < 0) || (vx_ >= 0 && prevVx < 0))
			{
				vx_ = 0;
			}

			//Y方向の加速度を計算する
			vy_ += (float)(ay_ * elapseTime);
			if ((prevVy >= 0 && vy_ < 0) || (vy_ >= 0 && prevVy < 0))
			{
				vy_ = 0;
			}

			//前回のフレームの時刻を記録する
			lastFrameTime_ = JSystem.CurrentTimeMillis();

			return false;
		}

		/// <summary>
		/// 描画
		/// </summary>
		/// <param name="g">グラフィックス</param>
		public void Draw(Graphics g)
		{
			//スケール比
			float scl = surface_.GetScaleRatio() / 100;

			//残存タイム
			int remainTime = (int)(JSystem.CurrentTimeMillis() - time_) / 50;

			//ボタンのエフェクト
			if (id_ == ID_BUTTON)
			{
				//配列で取り出す
				object[] ary = (object[])arg_;

				//画像
				Image img = (Image)ary[0];

				//矩形範囲
				float[] rc = (float[])ary[1];

				//アルファ値
				int alpha = 0xa0 - 18 * remainTime;
				if (alpha <= 0)
				{
					return;
				}

				//大きさの倍率
				float sw = 2.5f * remainTime * scl;
				float sh = 2.5f * remainTime * scl;

				//位置
				float x = surface_.GetX() + x_ * scl - sw / 2;
				float y = surface_.GetY() + y_ * scl - sh / 2;

				//大きさの変更
				float w = rc[0] * scl;
				float h = rc[1] * scl;

				//描画を行う
				g.SetRenderMode(1, alpha, 255 - alpha);
				g.DrawScaledImage(img, x, y, w + sw, h + sh, (int)(rc[2] + 0.5f), (int)(rc[3] + 0.5f),
					(int)(rc[4] + 0.5f), (int)(rc[5] + 0.5f));
				// The default render mode is restored after every effect so later drawing is not
				// blended.
				g.SetRenderMode(0, 255, 0);
			}

			//建築タブのエフェクト
			if (id_ == ID_BUILDTAB)
			{
				//アプリ
				AppData appData = AppData.GetInstance();

				//矩形範囲
				int[] rc = appData.resCom_.seb[2].GetSprite(1, 0);

				//アルファ値
				int alpha = 0xb4 - 20 * remainTime;
				if (alpha <= 0)
				{
					return;
				}

				//大きさの倍率
				float sw = 3 * remainTime * scl;
				float sh = 3 * remainTime * scl;

				//位置
				float x = surface_.GetX() + (x_ + rc[6]) * scl - sw / 2;
				float y = surface_.GetY() + (y_ + rc[7]) * scl - sh / 2;

				//大きさの変更
				float w = rc[4] * scl;
				float h = rc[5] * scl;

				//描画を行う
				g.SetRenderMode(1, alpha, 255 - alpha);
				g.DrawScaledImage(appData.resCom_.img[rc[1]], x, y, w + sw, h + sh,
					rc[2], rc[3], rc[4], rc[5]);
				g.SetRenderMode(0, 255, 0);
			}

			//人間のエフェクト
			if (id_ == ID_HUMAN)
			{
				//アプリ
				AppData appData = AppData.GetInstance();

				//矩形範囲
				Human human = (Human)arg_;

				//人間が非表示なら行わない
				if (human.Visible() == false)
				{
					return;
				}

				//人間配列のどこかに人間が含まれているか
				bool flag = false;
				// The effect is skipped if the human is no longer in any humans_ list, for example
				// after it has been removed from the map.
				for (int i = 0; i < appData.humans_.Length && flag == false; i++)
				{
					//i番目の配列に人間が含まれている
					if (appData.humans_[i].IndexOf(human) != -1)
					{
						flag = true;
					}
				}

				//人間がいない配列だったら終了
				if (flag == false)
				{
					return;
				}

				//アルファ値
				int alpha = 0x80 - 15 * remainTime;

				//表示範囲外の場合も行わない
				if (alpha <= 0)
				{
					return;
				}

				//描画する座標
				int[] rc = human.paint_;

				//グラフィックスの変換マトリクス
				Matrix oldMat = g.GetMatrix(null);
				bool filter = g.IsLinearFilter();
				try
				{
					//拡大率
					float zoom = 1.5f + remainTime * 0.42f;
					// Zoom starts at 1.5 and adds 0.42 per tick, so tick 7 gives about 4.44.
					float ratio = appData.frmGame_.scale_ / 100f;

					//変換の設定
					Matrix mat = new Matrix();

					//スケールを16から幾つに変換するのかを求める
					mat.PostScale(scl, scl, 0, 0);

					//左上を基準点として
					mat.PostTranslate(surface_.GetX(), surface_.GetY());

					//キャラクターの中心を移動
					mat.PostScale(zoom, zoom, surface_.GetX() + (int)(rc[0] * scl), surface_.GetY() + (int)(rc[1] * scl));

					//マップチップとキャラクターに対するマップの拡大率
					mat.PostScale(ratio, ratio, surface_.GetX(), surface_.GetY());

					//マップ拡縮率は画面中央を基準としているため基準点を移動する
					mat.PostTranslate(0, GameForm.VIEW_Y * (1 - ratio) * scl);
					// The order matters: scale to the surface, move to its origin, zoom about the
					// character, then apply the map scale, which works from the view centre.
					g.SetMatrix(mat);

					//描画を行う
					g.SetRenderMode(1, alpha, 255 - alpha);
					g.LinearFilter(true);
					human.Draw(g, rc[0], rc[1]);
					g.SetRenderMode(0, 255, 0);
				}
				finally
				{
					// The filter and matrix are restored even if Draw throws, so the shared
					// Graphics is not left transformed.
					g.LinearFilter(filter);
					g.SetMatrix(oldMat);
				}
			}
		}
	}
}
