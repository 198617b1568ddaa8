// Stand-in for the device's blocking dialog: records its text as drawn and answers as a user who declines.
namespace kairo.unity.ui
{
	public class Dialog
	{
		public const int DIALOG_YESNO = 3;

		public const int BUTTON_OK = 1;
		public const int BUTTON_NO = 8;

		private readonly int type_;
		private readonly string title_;
		private string text_ = string.Empty;

		public Dialog(int type, string title)
		{
			type_ = type;
			title_ = title ?? string.Empty;
		}

		public void SetText(string text)
		{
			text_ = text ?? string.Empty;
		}

		/// <summary>Shows the dialog; yes/no dialogs are answered No, others OK.</summary>
		public int Show()
		{
			Graphics.Record("dialog: [" + title_ + "] " + text_.Replace("\n", " "));
			if (type_ == DIALOG_YESNO)
			{
				return BUTTON_NO;
			}
			return BUTTON_OK;
		}
	}
}
