/*
 * Bridges Unity C# code to two Android Java classes, plugin.Config and plugin.Utility, through
 * AndroidJavaClass handles created once in the static constructor and shared by every method. Init
 * calls Config directly on the calling thread, while the other calls are wrapped in a delegate and
 * passed to IApplication.GetCurrentApp().RunOnUiThread. Java int answers come back through that
 * call and are cast to int, and the yes/no queries become bools by comparing the answer with 1.
 */
using UnityEngine;
using System.Threading;
using kairo.unity.ui;

namespace native
{
    public static class AppPlugin
    {
        private static AndroidJavaClass Config;
        private static AndroidJavaClass Utility;
     
        /// <summary>
        /// Runs once, before the first use of any member, so Config and Utility are set before any
        /// call below.
        /// </summary>
        static AppPlugin() {
			Config = new AndroidJavaClass("plugin.Config");
			Utility = new AndroidJavaClass("plugin.Utility");
        }

        public static void Init(int language, bool log, string licenseKey) {
			// Unlike the other calls, this one is not routed through RunOnUiThread.
			Config.CallStatic("init",language, log, licenseKey);
        }
       
        public static void Finish() {
            IApplication.GetCurrentApp().RunOnUiThread(new ThreadStart(()=>{
                    Config.CallStatic("finish");
                    }),
                    true);
         }

        public static int ShowPurchaseLog(string title, int num, string text, bool log) {
            // RunOnUiThread hands back the delegate's result as an object, and the (int) cast
            // unboxes it.
            return (int) IApplication.GetCurrentApp().RunOnUiThread(new IApplication.UIMethod(()=>{
                return Utility.CallStatic<int>("showPurchaseLog", title, num, text, log);
            }),
            true);
        }

        /// <summary>
        /// The plug-in's int answers (0 none, no, cancel) on the UI thread.
        /// </summary>
        private static int CallInt(string method, params object[] args) {
            return (int) IApplication.GetCurrentApp().RunOnUiThread(new IApplication.UIMethod(()=>{
                return Utility.CallStatic<int>(method, args);
            }),
            true);
        }

        /// <summary>
        /// Counterpart of CallInt for Java methods whose result is not needed.
        /// </summary>
        private static void Call(string method, params object[] args) {
            IApplication.GetCurrentApp().RunOnUiThread(new ThreadStart(()=>{
                Utility.CallStatic(method, args);
            }),
            true);
        }

        /// <summary>
        /// Whether the app of packageName is on the device (install bonuses).
        /// </summary>
        public static bool IsInstalled(string packageName) {
            // Only an exact 1 counts as installed, so 0 or any other number gives false.
            return CallInt("isInstalled", packageName) == 1;
        }

        public static void ShowOfferwall() {
            Call("showOfferwall");
        }

        /// <summary>
        /// Points earned on the offer wall and not yet spent.
        /// </summary>
        public static int GetOfferwallBalance() {
            return CallInt("getOfferwallBalance");
        }

        public static void SpendOfferwallBalance(int amount) {
            Call("spendOfferwallBalance", amount);
        }

        /// <summary>
        /// Starts the sign-in to the game service; IsSignedIn tells the outcome.
        /// </summary>
        public static void SignIn() {
            Call("signIn");
        }

        public static void SignOut() {
            Call("signOut");
        }

        public static bool IsSignedIn() {
            return CallInt("isSignedIn") == 1;
        }

        /// <summary>
        /// Same pattern as Call, written out inline.
        /// </summary>
        public static void LaunchMailer(string subject, string text) {
            IApplication.GetCurrentApp().RunOnUiThread(new ThreadStart(()=>{
                Utility.CallStatic("launchMailer", subject, text);
            }), 
            true);
        }
    }
}
