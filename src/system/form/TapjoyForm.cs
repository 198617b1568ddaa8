using form;
using main;

namespace system.form
{
	/// <summary>
	/// The offer wall (the bonus menu): points earned there become medals once the player is back
	/// in the game.
	/// </summary>
	public class TapjoyForm
	{
		/// <summary>
		/// Set when the wall was shown: the balance is asked for on the next game frame.
		/// </summary>
		private static bool check_;

		public static void ShowOfferwall()
		{
			check_ = true;
			native.AppPlugin.ShowOfferwall();
		}

		/// <summary>
		/// Spends the wall's balance as medals and opens a notice; true when it did (the game
		/// then skips the rest of its frame).
		/// </summary>
		public static bool AcquireBalance()
		{
			if (!check_) {
				return false;
			}
			check_ = false;
			int balance = native.AppPlugin.GetOfferwallBalance();
			if (balance <= 0) {
				return false;
			}
			native.AppPlugin.SpendOfferwallBalance(balance);
			AppData.GetInstance().AddTicket(balance, 1, SubForm.GET_COIN_TYPE.TAPJOY);
			return FormManager.GetInstance().Push(SubForm.MakeDialog(MyFormBase.LT("ﾒﾀﾞﾙを<0>枚手に入れた", "" + balance)));
		}
	}
}
