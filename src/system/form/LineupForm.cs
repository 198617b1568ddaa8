using form;
using system.lineup;

namespace system.form
{
	/// <summary>
	/// Shows the maker's lineup at start (mode 0): opens the lineup pages (SubForm TYPE_LINEUP)
	/// and closes itself when they close, so KairoService can wait on it.
	/// </summary>
	public class LineupForm : MyFormBase
	{
		private SubForm pages_;

		/// <summary>
		/// mode 0, the start of the app, is the only mode.
		/// </summary>
		public LineupForm(int mode) : base(13)
		{
		}

		/// <summary>
		/// True while the form is on the stack.
		/// </summary>
		public bool CheckUsable()
		{
			return IsAlive();
		}

		public override bool Init()
		{
			base.Init();
			MyLineup.GetInstance().Shown();
			return true;
		}

		public override bool Update()
		{
			base.Update();
			if (pages_ == null) {
				pages_ = new SubForm(SubForm.TYPE_LINEUP);
				return Push(pages_);
			}
			// Back on top: the pages were closed.
			return Pop();
		}
	}
}
