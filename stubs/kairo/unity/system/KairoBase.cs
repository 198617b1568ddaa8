// Framework: base of the game's service to its server (login, version check, receipts, payments, saved service data), talking to the in-process stand-in server.
using System;
using System.Collections.Generic;
using System.IO;
using java.io;
using kairo.unity.io;
using kairo.unity.system.payment;
using kairo.unity.util;

namespace kairo.unity.system
{
	public abstract class KairoBase
	{
		/// Saved data holds the service blocks the game writes in OnWrite, install block included.
		public const int FLAG_SAVE_INSTALL = 1 << 0;

		protected static KairoBase instance_;

		protected int appliVersion_;
		protected bool login_;
		protected bool start_;
		protected int startCount_;

		private string deviceId_ = string.Empty;
		private object root_;
		private bool init_;
		private bool loading_;
		private int flag_;
		private int latestVersion_;
		private string userId_ = string.Empty;
		private readonly List<PaymentDataRecord> unsent_ = new List<PaymentDataRecord>();

		protected KairoBase()
		{
		}

		public static KairoBase GetInstance()
		{
			return instance_;
		}

		// The game's parts of the service.
		protected abstract void OnInit();
		public abstract void OnStart();
		protected abstract void OnLoad(InputStream stream);
		protected abstract void OnWrite(OutputStream os);
		protected abstract void OnNewGame(bool take);
		protected abstract void OnLoadGame(InputStream stream);
		protected abstract void OnWriteGame(OutputStream os);
		/// Saves the service's data through the game's own save.
		public abstract void Save();
		public abstract void SaveAll();

		/// appliVersion: the app's version; logDomain/domain: debug and release server hosts (the
		/// game hands the one in use to Lib.SetHost);
		/// data: the service's saved data (made by Write; null or empty on a first boot), read
		/// after the game's OnInit; option: service options (0: none); root: extra paths that
		/// mark a rooted device (a string of ','-separated paths or a string[]), on top of the
		/// usual su paths.
		public void Init(int appliVersion, string logDomain, string domain, byte[] data, int option, object root)
		{
			appliVersion_ = appliVersion;
			latestVersion_ = appliVersion;
			root_ = root;
			OnInit();
			loading_ = true;
			try
			{
				Load(data);
			}
			finally
			{
				loading_ = false;
			}
			init_ = true;
			if (deviceId_.Length == 0)
			{
				// First boot: this install gets its device id.
				deviceId_ = Guid.NewGuid().ToString("N");
			}
		}

		public bool IsInit()
		{
			return init_;
		}

		/// True on a rooted device: one of the usual su binaries or superuser apps, or a path
		/// given at Init, exists.
		public bool CheckRoot()
		{
			List<string> paths = new List<string> {
				"/system/bin/su", "/system/xbin/su", "/sbin/su", "/su/bin/su", "/system/sd/xbin/su",
				"/data/local/su", "/data/local/bin/su", "/data/local/xbin/su",
				"/system/app/Superuser.apk", "/system/app/SuperSU.apk" };
			if (root_ is string[])
			{
				paths.AddRange((string[])root_);
			}
			else if (root_ is string)
			{
				paths.AddRange(((string)root_).Split(','));
			}
			foreach (string p in paths)
			{
				if (p.Length > 0 && (System.IO.File.Exists(p) || Directory.Exists(p)))
				{
					return true;
				}
			}
			return false;
		}

		/// Logs in, checks the version, then runs the game's OnStart. An unreachable server does
		/// not stop the start: the app runs offline (login_ false) with the last known version.
		public void Start()
		{
			startCount_++;
			try
			{
				Login();
				ConnectVersion();
			}
			catch (IOException e)
			{
				Log.Info(e);
			}
			OnStart();
			start_ = true;
		}

		private void Login()
		{
			userId_ = Connect("regist", Http.Query("uid", userId_, "device", deviceId_, "ver", appliVersion_.ToString()), false);
			login_ = true;
		}

		/// Asks the server for the latest app version.
		public void ConnectVersion()
		{
			string reply = Connect("version", Http.Query("ver", appliVersion_.ToString()), false);
			latestVersion_ = int.Parse(reply.Trim());
		}

		/// The latest version the server reported (the app's own until it answers).
		public int GetLatestVersion()
		{
			return latestVersion_;
		}

		public string GetUserId()
		{
			return userId_;
		}

		public bool Check(int bit)
		{
			return (flag_ & bit) != 0;
		}

		/// One request to the server; Connected runs after it succeeds. Throws IOException on failure.
		protected string Connect(string cgi, string query, bool split)
		{
			string reply = Http.Connect(cgi, query);
			Connected(cgi, System.Text.Encoding.UTF8.GetBytes(query ?? string.Empty), split);
			return reply;
		}

		/// Called after each successful request (split: the data went in parts).
		protected virtual void Connected(string cgi, byte[] send, bool split)
		{
			if (!login_ && cgi != "regist")
			{
				// The server is back: log in again.
				try
				{
					Login();
				}
				catch (IOException e)
				{
					Log.Info(e);
				}
			}
		}

		/// Per-frame work: sends payment records queued while the server was unreachable.
		public virtual void Update()
		{
			if (!start_ || !login_ || unsent_.Count == 0)
			{
				return;
			}
			List<PaymentDataRecord> list;
			lock (unsent_)
			{
				list = new List<PaymentDataRecord>(unsent_);
				unsent_.Clear();
			}
			try
			{
				UsePaymentMoney(list, false);
			}
			catch (IOException e)
			{
				Log.Info(e);
				login_ = false;
			}
		}

		public virtual void Finish()
		{
			start_ = false;
		}

		/// Checks a store receipt with the server: "OK" if the server knows the order, "NG" if
		/// not (check: ask even if the order was checked before). Throws IOException when the
		/// server cannot be reached.
		public string VerificationReceipt(string productId, string orderId, string token, bool check)
		{
			return Connect("receipt", Http.Query("productId", productId, "orderId", orderId, "token", token, "uid", userId_, "check", check ? "1" : "0"), false);
		}

		/// Reports paid currency spent. async: queue the records for Update; otherwise send now
		/// (throws IOException when the server cannot be reached).
		public void UsePaymentMoney(List<PaymentDataRecord> records, bool async)
		{
			if (async)
			{
				lock (unsent_)
				{
					unsent_.AddRange(records);
				}
				return;
			}
			List<string> lines = new List<string>();
			foreach (PaymentDataRecord r in records)
			{
				// Only records flagged for sending go to the server.
				if (r.IsSend())
				{
					lines.Add(r.ToString());
				}
			}
			if (lines.Count == 0)
			{
				return;
			}
			Connect("payment", Http.Query("uid", userId_, "data", string.Join("\n", lines)), lines.Count > 1);
		}

		/// Reports store purchases (one line each) to the server; footer: extra parameters the
		/// billing adds. Throws IOException when the server cannot be reached.
		public void ConnectPurchase(string data, string footer)
		{
			Connect("purchase", Http.Query("uid", userId_, "data", data) + (footer ?? string.Empty), false);
		}

		/// The service's saved data: a header (flags, device id, user id, start count) then the
		/// game's blocks.
		public byte[] Write()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			StreamUtil.WriteInt(os, flag_ | FLAG_SAVE_INSTALL);
			StreamUtil.WriteString(os, deviceId_);
			StreamUtil.WriteString(os, userId_);
			StreamUtil.WriteInt(os, startCount_);
			OnWrite(os);
			return os.ToByteArray();
		}

		/// Reads data made by Write (null or empty: nothing saved yet); the game's parts must be
		/// set up first (Init does this).
		private void Load(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return;
			}
			if (!init_ && !loading_)
			{
				throw new InvalidOperationException("service data loaded before Init");
			}
			ByteArrayInputStream s = new ByteArrayInputStream(data);
			flag_ = StreamUtil.ReadInt(s);
			deviceId_ = StreamUtil.ReadString(s) ?? string.Empty;
			userId_ = StreamUtil.ReadString(s) ?? string.Empty;
			startCount_ = StreamUtil.ReadInt(s);
			OnLoad(s);
		}

		/// A new game begins (take: carry over purchases into it).
		public void NewGame(bool take)
		{
			OnNewGame(take);
		}

		/// The service's part of a game save.
		public byte[] WriteGame()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			OnWriteGame(os);
			return os.ToByteArray();
		}

		public void LoadGame(byte[] data)
		{
			OnLoadGame(new ByteArrayInputStream(data ?? new byte[0]));
		}
	}
}
