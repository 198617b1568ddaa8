// Stand-in for the in-house banner surface: placed like any surface, shows nothing, has no touch areas.
using kairo.unity.surface;

namespace kairo.unity.ad
{
	public class GameBanner : SurfaceBase
	{
		private static GameBanner instance_;

		private GameBanner()
		{
		}

		public static GameBanner GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new GameBanner();
			}
			return instance_;
		}
	}
}
