// Framework: build-wide settings of the app (debug switches, ad and site settings, version).
namespace kairo.common.cfg
{
	public static class Config
	{
		// Release build: debug code and commands are off.
		public static readonly bool DEBUG = false;
		public static readonly bool DEBUG_CMD = false;
		// Debug print; Receipt turns it off for a moment while it encodes.
		public static bool PRINT = false;
		// Debug overlay toggled by KEY_NUM1 on the boot screen (drawn only in debug builds).
		public static bool SHOW_DEBUG = false;
		// Full version, not the trial.
		public static readonly bool TRIAL_VERSION = false;
		// Not running inside the Unity editor.
		public static readonly bool UNITY_EDITOR = false;

		// Banner shown; SurfaceManager recomputes it from the ad-off purchase.
		public static bool ADMOB_ENABLE = true;
		// Banner size kind: 0 standard banner (4 would be the size kept in landscape too).
		public static readonly int AD_SIZE = 0;

		// Program version 2.15 (BootForm's CLIENT_VER 215).
		public static readonly int PROGRAM_MAJER = 2;
		public static readonly int PROGRAM_MINOR = 15;

		// The maker's site and version-up page (opened only through the browser stand-in).
		public static readonly string URL_SITE = "https://app.example/";
		public static readonly string URL_VERSIONUP = "https://app.example/versionup/";

		// Renderer statistics shown by PrintForm in debug builds.
		public static int drawImageCount_;
		public static int createImageArea_;
	}
}
