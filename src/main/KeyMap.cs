namespace main
{
	/// <summary>
	/// Key bits by meaning, for Canvas.CheckKeyPulse/CheckKeyRepeat. They keep the values of
	/// Canvas: up 131072, down 524288, left 65536, right 262144, select/fire 1048576.
	/// </summary>
	public static class KeyMap
	{
		public const int KY_U = 131072;

		public const int KY_D = 524288;

		public const int KY_L = 65536;

		public const int KY_R = 262144;

		/// <summary>決定: the select/fire key.</summary>
		public const int KY_DECIDE = 1048576;
	}
}
