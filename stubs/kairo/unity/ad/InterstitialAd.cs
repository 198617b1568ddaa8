// Stand-in for a full-screen ad: loading always fails at once, so nothing is ever shown.
namespace kairo.unity.ad
{
	public class InterstitialAd
	{
		public enum State
		{
			NONE,
			LOADING,
			LOADED,
			FAILED,
			SHOWN,
			DISPOSED,
		}

		private State state_ = State.NONE;
		private string adUnitId_;

		public InterstitialAd()
		{
		}

		public void SetAdUnitId(string id)
		{
			adUnitId_ = id;
		}

		/// <summary>Requests an ad; no ad network answers, so the request fails.</summary>
		public void Load()
		{
			state_ = State.FAILED;
		}

		public State GetState()
		{
			return state_;
		}

		/// <summary>Shows a loaded ad (never loaded here, so nothing shows).</summary>
		public void Show()
		{
			if (state_ == State.LOADED)
			{
				state_ = State.SHOWN;
			}
		}

		public void Dispose()
		{
			state_ = State.DISPOSED;
		}
	}
}
