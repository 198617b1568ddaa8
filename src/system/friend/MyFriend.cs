namespace system.friend
{
	/// <summary>
	/// Friend invitations. KairoService only keeps a slot for it; inviting goes through
	/// AppData.CallIntroduction and the mailer.
	/// </summary>
	public class MyFriend
	{
	}
}
