/*
 * Keeps one shared form manager targeting 20 fps and times each update and draw phase into
 * PrintForm fields. PreUpdate stores the start time that Updated subtracts from, and PreDraw does
 * the same for Drawn. PreUpdate also remembers the top form's id, type and character index, so a
 * type-0 SubForm whose character changes between frames gets its wait_ set to 5.
 */
using kairo;
using kairo.unity.form;
using form;
using main;
using java.lang;

namespace form
{
	public class FormManager : FormManagerBase
	{
		private static FormManager instance_ = null;
        private long subTime_;
		private int lastTopFormId_;
		private int lastTopFormType_;
		private int lastTopFormChara_;
		public int loopCounter_;
        internal long beginUpdateTime_;
        internal long beginDrawTime_;
        public long frameMillSecond_;

        internal FormManager()
        {
        		SetTargetFps(20);
				// -1 ensures the first top form never matches a previous id.
				lastTopFormId_ = -1;
				lastTopFormType_ = -1;
        }
        
        public static FormManager GetInstance()
		{
			if(instance_ == null){
				instance_ = new FormManager();
			}
			return instance_;
		}
		
		public override void Resume()
		{
			base.Resume();
		}

        protected override void PreUpdate()
		{
			base.PreUpdate();
			FormBase topForm = GetTopForm();
            if (topForm.GetId() == 5)
            {
                SubForm f = (SubForm)topForm;
                // Example: type 0 on both frames with character 1 then 2 sets wait_ to 5.
                if (topForm.GetId() == lastTopFormId_ && f.type_ == 0 && f.type_ == lastTopFormType_ && f.humanCharaIndex_ != lastTopFormChara_)
                {
                    f.wait_ = 5;
                }
                lastTopFormType_ = f.type_;
                lastTopFormChara_ = f.humanCharaIndex_;
            }
			// Recorded after the check so the next frame compares against this one.
			lastTopFormId_ = topForm.GetId();
            beginUpdateTime_ = JSystem.CurrentTimeMillis();
        }
        protected override void Updated ()
        {
            AppData appData = AppData.GetInstance();
            PrintForm.updateMSec_ = JSystem.CurrentTimeMillis() - beginUpdateTime_;

            appData.PlaySeFinal();

            //呼ばれた回数を数える
            loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
            base.Updated();
        }
        protected override void PreDraw()
        {
            base.PreDraw();
            beginDrawTime_ = JSystem.CurrentTimeMillis();
        }
        protected override void Drawn ()
        {
            base.Drawn();
            PrintForm.drawMSec_ = JSystem.CurrentTimeMillis() - beginDrawTime_;
        }
    }
}
