// Stand-in for the Android plug-in bridge: calls reach no device; each is recorded, and the purchase-log dialog answers as on cancel.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaClass
	{
		// The plug-in classes the app ships.
		private static readonly string[] known_ = { "plugin.Config", "plugin.Utility" };
		private static readonly List<string> calls_ = new List<string>();
		private readonly string className_;

		/// Throws for a class the app's plug-in does not have.
		public AndroidJavaClass(string className)
		{
			if (Array.IndexOf(known_, className) < 0)
			{
				throw new InvalidOperationException("java class not found: " + className);
			}
			className_ = className;
		}

		private void Record(string method, object[] args)
		{
			lock (calls_)
			{
				calls_.Add(className_ + "." + method + "(" + string.Join(", ", args ?? new object[0]) + ")");
			}
		}

		public void CallStatic(string method, params object[] args)
		{
			Record(method, args);
		}

		/// A call with a result. Only showPurchaseLog returns one: the dialog closes as if
		/// cancelled (0; 1 would be "send").
		public T CallStatic<T>(string method, params object[] args)
		{
			Record(method, args);
			if (className_ == "plugin.Utility" && Array.IndexOf(new[] { "showPurchaseLog", "isInstalled", "getOfferwallBalance", "isSignedIn" }, method) >= 0 && typeof(T) == typeof(int))
			{
				return (T)(object)0;
			}
			throw new InvalidOperationException("java method not found: " + className_ + "." + method);
		}

		/// The calls made so far, "class.method(args)", oldest first (for the host and tests).
		public static string[] GetCalls()
		{
			lock (calls_)
			{
				return calls_.ToArray();
			}
		}
	}
}
