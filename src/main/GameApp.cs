using form;
using kairo.unity.form;
using kairo.unity.ui;
using market;
using surface;

namespace main
{
	/// <summary>
	/// The game's application. The engine makes it once, calls Start once, then Update every
	/// frame until it answers false (no form is left). Making it makes it the current
	/// application (IApplication.GetCurrentApp).
	/// </summary>
	public class GameApp : IApplication
	{
		public GameApp()
			: base()
		{
		}

		/// <summary>The game's form manager; MyBilling casts this to form.FormManager.</summary>
		public override FormManagerBase GetFormManager()
		{
			return FormManager.GetInstance();
		}

		/// <summary>
		/// Sets the program going: the form manager first (everything after asks for it), then the
		/// surfaces on the canvas, the market (CreateInstance must run before Setup, and before
		/// AppData reads product ids), the shared data with its forms, and the boot form on the stack.
		/// </summary>
		public void Start()
		{
			FormManager fm = FormManager.GetInstance();
			SurfaceManager.Setup();
			Market.CreateInstance();
			Market.Setup();
			AppData apdat = AppData.GetInstance();
			fm.Push(apdat.frmBoot_);
		}

		/// <summary>One frame: input, the top form's update, every form's draw. False once no form is left.</summary>
		public bool Update()
		{
			FormManager fm = FormManager.GetInstance();
			if (fm.IsEmpty())
			{
				return false;
			}
			fm.Frame();
			// The service's per-frame work: provisioning deliveries and queued payment reports.
			system.KairoService.GetInstance().Update();
			return !fm.IsEmpty();
		}
	}
}
