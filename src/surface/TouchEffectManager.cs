using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.common.cfg;

namespace surface
{
	/// <summary>
	/// Touch effect manager.
	/// タッチエフェクト管理クラス。
	/// </summary>
	public class TouchEffectManager
	{
		/// <summary>
		/// インスタンス
		/// </summary>
		internal static TouchEffectManager instance_;

		/// <summary>
		/// エフェクトを管理するベクトル
		/// </summary>
		public FastVector<TouchEffect> effects = new FastVector<TouchEffect>();

		/// <summary>
		/// エフェクトのバッファ
		/// </summary>
		private FastVector<TouchEffect> effectsBuffer_ = new FastVector<TouchEffect>();

		/// <summary>
		/// コンストラクタ
		/// </summary>
		private TouchEffectManager()
		{

		}

		/// <summary>
		/// タッチエフェクト管理のインスタンスを取得する。
		/// </summary>
		/// <returns>タッチエフェクト管理</returns>
		public static TouchEffectManager GetInstance()
		{
			if (instance_ != null)
			{
				return instance_;
			}

			//インスタンスの生成
			instance_ = new TouchEffectManager();

			return instance_;
		}

		/// <summary>
		/// タッチエフェクトを登録する。
		/// </summary>
		/// <param name="effect">タッチエフェクト</param>
		public void Add(TouchEffect effect)
		{
			effects.Add(effect);
		}

		/// <summary>
		/// 計算
		/// </summary>
		public void Frame()
		{
			// The loop runs backwards so removing at i does not shift elements still to be
			// visited.
			for (int i = effects.Size() - 1; i >= 0; i--)
			{
				bool flag = effects.ElementAt(i).Frame();
				if (flag == true)
				{
					// Removed effects stay in effectsBuffer_ and are reused by AddEffect.
					effects.RemoveElementAt(i);
				}
			}
		}

		/// <summary>
		/// 描画
		/// </summary>
		/// <param name="g">グラフィックス</param>
		public void Draw(Graphics g)
		{
			for (int i = 0; i < effects.Size(); i++)
			{
				// One failing effect is logged and skipped so the others still draw; an invalid
				// effect remains until Frame expires it.
				try
				{
					effects.ElementAt(i).Draw(g);
				}
				catch (System.Exception e)
				{
					if (Config.PRINT)
					{
						Log.Info(e);
					}
				}
			}
		}

		/// <summary>
		/// 全てのタッチエフェクト情報をクリアする。
		/// </summary>
		public void Clear()
		{
			//本体をクリアする
			for (int i = effects.Size() - 1; i >= 0; i--)
			{
				RemoveEffect(i);
			}

			//バッファで管理しているのでキープして消す
			effects.RemoveAllElementsKeep();
		}

		/// <summary>
		/// タッチエフェクトを削除する。
		/// </summary>
		/// <param name="effect">タッチエフェクト</param>
		public void RemoveEffect(TouchEffect effect)
		{
			effects.RemoveElement(effect);
		}

		/// <summary>
		/// タッチエフェクトを削除する。
		/// </summary>
		/// <param name="index">配列インデックス</param>
		public void RemoveEffect(int index)
		{
			effects.RemoveElementAt(index);
		}

		/// <summary>
		/// サーフェイスの一致するタッチエフェクトを削除する。
		/// </summary>
		/// <param name="surface">コンポーネント</param>
		public void RemoveSurface(SurfaceBase surface)
		{
			for (int i = effects.Size() - 1; i >= 0; i--)
			{
				if (effects.ElementAt(i).surface_ == surface)
				{
					RemoveEffect(i);
				}
			}
		}

		/// <summary>
		/// IDの一致するタッチエフェクトを削除する。
		/// </summary>
		/// <param name="id">ID</param>
		public void RemoveId(int id)
		{
			for (int i = effects.Size() - 1; i >= 0; i--)
			{
				if (effects.ElementAt(i).id_ == id)
				{
					RemoveEffect(i);
				}
			}
		}

		/// <summary>
		/// 指定サーフェイスのタッチエフェクトをIDで削除する。
		/// </summary>
		/// <param name="surface">タッチエフェクトのサーフェイス</param>
		/// <param name="componentId">コンポーネントのＩＤ</param>
		public void RemoveComponentId(SurfaceBase surface, int componentId)
		{
			for (int i = effects.Size() - 1; i >= 0; i--)
			{
				//タッチエフェクト
				TouchEffect effect = effects.ElementAt(i);

				//同じサーフェイスで更にコンポーネントのＩＤが同じならエフェクトを削除する
				if (effect.surface_ == surface && TouchComponent.GetId(effect.key_) == componentId)
				{
					RemoveEffect(i);
				}
			}
		}

		/// <summary>
		/// 指定サーフェイスのタッチエフェクトをキーで削除する。
		/// </summary>
		/// <param name="surface">タッチエフェクトのサーフェイス</param>
		/// <param name="componentKey">コンポーネントのキー</param>
		public void RemoveComponentKey(SurfaceBase surface, long componentKey)
		{
			for (int i = effects.Size() - 1; i >= 0; i--)
			{
				//タッチエフェクト
				TouchEffect effect = effects.ElementAt(i);

				//同じサーフェイスで更にキーが同じならエフェクトを削除する
				if (effect.surface_ == surface && effect.key_ == componentKey)
				{
					RemoveEffect(i);
				}
			}
		}
		
		/// <summary>
		/// タッチエフェクトを登録する。
		/// </summary>
		/// <param name="surface">コンポーネント</param>
		/// <param name="id">ID</param>
		/// <param name="x">X座標</param>
		/// <param name="y">Y座標</param>
		/// <param name="component">コンポーネント</param>
		/// <returns>タッチエフェクト</returns>
		public TouchEffect AddEffect(SurfaceBase surface, int id, float x, float y, TouchComponent component)
		{
			return AddEffect(surface, id, x, y, component, null);
		}

		/// <summary>
		/// タッチエフェクトを登録する。
		/// </summary>
		/// <param name="surface">コンポーネント</param>
		/// <param name="id">ID</param>
		/// <param name="x">X座標</param>
		/// <param name="y">Y座標</param>
		/// <param name="component">コンポーネント</param>
		/// <param name="arg">引数</param>
		/// <returns>タッチエフェクト</returns>
		public TouchEffect AddEffect(SurfaceBase surface, int id, float x, float y,
			TouchComponent component, object arg)
		{
			TouchEffect newEffect = null;

			//バッファの空きを探す
			for (int i = 0; i < effectsBuffer_.Size(); i++)
			{
				//エフェクト
				TouchEffect effect = effectsBuffer_.ElementAt(i);

				//現在のエフェクトが既にある場合は使用できない
				if (effects.Contains(effect) == true)
				{
					continue;
				}
				newEffect = effect;
				break;
			}

			//エフェクトの生成
			if (newEffect == null)
			{
				// The buffer is never shrunk, so its size is the highest number of effects that
				// were active at once.
				effectsBuffer_.Add(newEffect = new TouchEffect());
			}

			//初期化
			newEffect.Init(surface, id, x, y, component, arg);
			// The return value is the live pooled object; callers must not keep it past its
			// lifetime, because it will be re-initialised.
			Add(newEffect);

			return newEffect;
		}
	}
}
