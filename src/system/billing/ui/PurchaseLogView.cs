/*
 * Holds a title together with a log count, text and log switch, and passes them to the native
 * purchase-log dialog. When the dialog returns 1, the billing manager's purchase log is cleared
 * and the app state is saved.
 */
using kairo.common.cfg;
using kairo.unity.ui;
using kairo.unity.util;

namespace system.billing.ui
{

    /// <summary>
    /// 購入ログ
    /// </summary>
    public class PurchaseLogView
    {
        private string title_;

        private int num_;

        private string text_;

        private bool log_;

        public PurchaseLogView(string title)
        {
            this.title_ = title;
        }

        /// <summary>
        /// Turns every "&lt;br&gt;" into a newline before storing, so the native dialog receives
        /// plain line breaks.
        /// </summary>
        public void SetLog(int num, string text, bool log)
        {
            this.num_ = num;
            this.text_ = StringUtil.Replace(text, "<br>", "\n");
            this.log_ = log;
        }

        public void Show()
        {
            // Only a return of 1 from the native dialog counts as a send request.
            int ret = native.AppPlugin.ShowPurchaseLog(this.title_, this.num_, this.text_, this.log_);
            if (ret == 1)
            {//	送信実行
                IApplication app = IApplication.GetCurrentApp();
                BillingManager manager = BillingManager.GetInstance();
                manager.ClearPurchaseLog();

                kairo.unity.system.KairoBase bririlinBase = kairo.unity.system.KairoBase.GetInstance();
                // Any exception from Save is caught and ignored; ClearPurchaseLog has already run
                // by then.
                try
                {
                    bririlinBase.Save();
                }
                catch (System.Exception)
                {
                }
            }
        }
    }
}
