// Stand-in for the ad banner view: no ad ever loads, so it takes no height.
namespace kairo.unity.ad
{
	public static class AdMobView
	{
		/// <summary>Height of the loaded banner (0: none loads on the stand-in).</summary>
		public static int GetAdHeight()
		{
			return 0;
		}
	}
}
