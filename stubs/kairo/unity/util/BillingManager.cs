// Stand-in for in-app billing over the game's item, task and receipt classes: the store owns nothing, so every item stays unpaid unless a test buys one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using java.io;
using java.util;
using kairo.unity.system;
using UnityEngine.Purchasing;

namespace kairo.unity.util
{
	/// Keeps the item table, purchases, apply tasks, receipts and purchase log. A purchase counts
	/// only once the game's server accepts its receipt. The game names the closed type
	/// BillingManager (a global alias in src/system/billing/BillingManager.cs).
	public class BillingManager<TItem, TTask, TReceipt>
		where TItem : class, new()
		where TTask : class, new()
		where TReceipt : class
	{
		// The game's BillingItem values.
		private const int STATE_SALE = 0;
		private const int STATE_PURCHASED = 1;
		private const int FLAG_CONSUME = 0x1;
		private const int FLAG_GAMEONLY = 0x2;
		private const int TYPE_SUBSCRIPTION = 1;
		// The game's ApplyTask and PurchaseRecord values.
		private const int TASK_PROVISION = 0;
		private const int TASK_CANCEL = 1;
		private const int LOG_PURCHASE = 0;
		private const int LOG_CONSUME = 1;
		private const int LOG_PROVISION = 2;
		// Layout version of Write.
		private const int SAVE_VERSION = 1;

		/// The store's public key for signed receipts.
		public static SecureString BASE64_PUBLIC_KEY;

		protected static BillingManager<TItem, TTask, TReceipt> instance_;

		private readonly object lock_ = new object();
		private TItem[] items_ = new TItem[0];
		private string paymentProduct_;
		private readonly List<TTask> tasks_ = new List<TTask>();
		private readonly List<TReceipt> receipts_ = new List<TReceipt>();
		private readonly Vector log_ = new Vector();
		private bool playing_;
		private bool sendingLog_;
		private bool finished_;

		public static BillingManager<TItem, TTask, TReceipt> GetInstance()
		{
			return instance_;
		}

		/// Builds the items from table rows {id, flags, product id, name, price, type, explain};
		/// flags is a bit string, its first character bit 0 ("1100" is CONSUME|GAMEONLY).
		/// paymentProduct names the paid-currency product; listener: the store event receiver
		/// (none: the manager polls the store itself).
		protected void Init<T>(string[][] table, string paymentProduct, object listener) where T : TItem, new()
		{
			lock (lock_)
			{
				paymentProduct_ = paymentProduct;
				StoreBase.SetPaymentProduct(paymentProduct);
				int max = -1;
				foreach (string[] row in table)
				{
					max = Math.Max(max, int.Parse(row[0]));
				}
				// Items sit at the index of their id, so saved tasks find them by id.
				TItem[] items = new TItem[max + 1];
				foreach (string[] row in table)
				{
					int flag = 0;
					for (int b = 0; b < row[1].Length; b++)
					{
						if (row[1][b] == '1')
						{
							flag |= 1 << b;
						}
					}
					T item = new T();
					((dynamic)item).Init(int.Parse(row[0]), flag, row[2], row[3], row[4], int.Parse(row[5]), row[6]);
					items[int.Parse(row[0])] = item;
				}
				items_ = items;
			}
		}

		/// Items by id; ids without an item are null.
		public TItem[] GetItems()
		{
			return items_;
		}

		public TItem GetItem(int id)
		{
			TItem[] items = items_;
			return id >= 0 && id < items.Length ? items[id] : null;
		}

		public TItem GetItem(string productId)
		{
			foreach (TItem item in items_)
			{
				if (item != null && ProductId(item) == productId)
				{
					return item;
				}
			}
			return null;
		}

		/// The items of the paid currency (payment true) or the other items.
		public Vector GetItemList(bool payment)
		{
			Vector v = new Vector();
			foreach (TItem item in items_)
			{
				if (item != null && StoreBase.IsPaymentProduct(ProductId(item)) == payment)
				{
					v.AddElement(item);
				}
			}
			return v;
		}

		public Vector GetItemListAll()
		{
			Vector v = new Vector();
			foreach (TItem item in items_)
			{
				if (item != null)
				{
					v.AddElement(item);
				}
			}
			return v;
		}

		public List<TReceipt> GetReceipts()
		{
			return receipts_;
		}

		/// The purchase log (the game's PurchaseRecord objects), oldest first.
		public Vector GetPurchaseLog()
		{
			return log_;
		}

		public void ClearPurchaseLog()
		{
			lock (lock_)
			{
				log_.RemoveAllElements();
			}
		}

		public virtual void UpdateBillingItems(bool detail)
		{
			UpdateBillingItems(detail, false);
		}

		/// Asks the store for the owned purchases. Each one whose receipt the game's server
		/// accepts marks its item purchased. detail: a full update, which also returns to sale
		/// the items whose purchase the store no longer reports (a lapsed subscription);
		/// force: check every receipt with the server again. Throws when the items are not set
		/// up; a server that cannot be reached leaves the states as they were.
		public void UpdateBillingItems(bool detail, bool force)
		{
			lock (lock_)
			{
				if (items_.Length == 0)
				{
					throw new InvalidOperationException("billing items are not initialised");
				}
				List<TItem> owned = new List<TItem>();
				foreach (Product p in StoreBase.GetOwned())
				{
					TItem item = GetItem(p.definition.storeSpecificId);
					if (item == null)
					{
						continue;
					}
					TReceipt receipt = FindReceipt(p);
					if (receipt == null)
					{
						receipt = (TReceipt)Activator.CreateInstance(typeof(TReceipt), p, null);
						receipts_.Add(receipt);
					}
					dynamic r = receipt;
					string result;
					try
					{
						if (force)
						{
							// A receipt with another json never matches the cached check.
							SetField(receipt, "verificationJsonTmp_", string.Empty);
						}
						result = r.VerificationReceipt();
					}
					catch (IOException e)
					{
						Log.Info(e);
						owned.Add(item);
						continue;
					}
					if (result != "OK")
					{
						continue;
					}
					owned.Add(item);
					if (State(item) != STATE_PURCHASED && !(bool)r.IsConsume())
					{
						dynamic purchase = r.GetPurchase();
						((dynamic)item).SetPurchase(purchase);
						ChangeState(item, STATE_PURCHASED);
						AddLog(ProductId(item), (string)r.GetOrderId(), LOG_PURCHASE, purchase);
					}
				}
				if (detail)
				{
					foreach (TItem item in items_)
					{
						if (item != null && State(item) == STATE_PURCHASED && !owned.Contains(item) && !IsConsumable(item))
						{
							ChangeState(item, STATE_SALE);
						}
					}
				}
			}
		}

		private TReceipt FindReceipt(Product p)
		{
			string order = StoreReceipt.Field(p.receipt, "orderId");
			foreach (TReceipt receipt in receipts_)
			{
				dynamic r = receipt;
				if ((string)r.GetProductID() == p.definition.storeSpecificId && (string)r.GetOrderId() == order)
				{
					return receipt;
				}
			}
			return null;
		}

		private TReceipt ReceiptOf(TItem item)
		{
			dynamic purchase = ((dynamic)item).GetPurchase();
			if (purchase == null)
			{
				return null;
			}
			string order = purchase.GetOrderId();
			foreach (TReceipt receipt in receipts_)
			{
				dynamic r = receipt;
				if ((string)r.GetProductID() == ProductId(item) && (string)r.GetOrderId() == order)
				{
					return receipt;
				}
			}
			return null;
		}

		/// A consumable item: flagged so, or a paid-currency product the game does not keep as
		/// non-consumable.
		private bool IsConsumable(TItem item)
		{
			dynamic d = item;
			if ((bool)d.Check(FLAG_CONSUME))
			{
				return true;
			}
			string pid = ProductId(item);
			if (!StoreBase.IsPaymentProduct(pid))
			{
				return false;
			}
			TReceipt receipt = ReceiptOf(item);
			int type = receipt == null ? (int)ProductType.Consumable : (int)((dynamic)receipt).GetProductType();
			return !CheckPaymentProduct_NonConsumable(type, pid, paymentProduct_);
		}

		/// True while a purchased consumable waits to be consumed and handed over.
		public bool CheckNextConsume()
		{
			lock (lock_)
			{
				foreach (TItem item in items_)
				{
					if (item != null && State(item) == STATE_PURCHASED && IsConsumable(item))
					{
						return true;
					}
				}
				return false;
			}
		}

		/// Consumes each purchased consumable at the store and registers a task to hand it over
		/// (notice: show the hand-over to the player). The item is then on sale again.
		public void RegistApplyTask(bool notice)
		{
			lock (lock_)
			{
				if (finished_)
				{
					return;
				}
				foreach (TItem item in items_)
				{
					if (item == null || State(item) != STATE_PURCHASED || !IsConsumable(item))
					{
						continue;
					}
					TReceipt receipt = ReceiptOf(item);
					dynamic purchase = ((dynamic)item).GetPurchase();
					string order = purchase == null ? string.Empty : (string)purchase.GetOrderId();
					StoreBase.Consume(ProductId(item), order);
					if (receipt != null)
					{
						((dynamic)receipt).Consume();
					}
					AddLog(ProductId(item), order, LOG_CONSUME, purchase);
					ChangeState(item, STATE_SALE);
					tasks_.Add(NewTask(item, TASK_PROVISION, notice));
				}
			}
			SaveService();
		}

		/// Registers tasks for purchased items not yet handed over and for ended subscriptions
		/// still in force; execute: also carry out the waiting tasks (tasks that need a game in
		/// progress wait for one). A task the game refuses stays for a later call.
		public void UpdateApplyTask(bool execute)
		{
			List<TTask> run = new List<TTask>();
			lock (lock_)
			{
				if (finished_)
				{
					return;
				}
				foreach (TItem item in items_)
				{
					if (item == null || IsConsumable(item))
					{
						continue;
					}
					dynamic d = item;
					bool provided = (bool)d.CheckProvision(true);
					if (State(item) == STATE_PURCHASED && !provided && FindTask(item) == null)
					{
						tasks_.Add(NewTask(item, TASK_PROVISION, true));
					}
					else if (State(item) == STATE_SALE && provided && (int)d.GetItemType() == TYPE_SUBSCRIPTION && FindTask(item) == null)
					{
						tasks_.Add(NewTask(item, TASK_CANCEL, false));
					}
				}
				if (!execute)
				{
					return;
				}
				foreach (TTask task in tasks_)
				{
					dynamic t = task;
					if ((bool)t.lock_ || ((bool)t.IsGameApply() && !CheckPlayingGame()))
					{
						continue;
					}
					t.lock_ = true;
					run.Add(task);
				}
			}
			foreach (TTask task in run)
			{
				if (!ExecuteApplyTask(task))
				{
					((dynamic)task).lock_ = false;
				}
			}
		}

		private TTask FindTask(TItem item)
		{
			foreach (TTask task in tasks_)
			{
				if (((dynamic)task).item_ == item)
				{
					return task;
				}
			}
			return null;
		}

		private TTask NewTask(TItem item, int type, bool notice)
		{
			return (TTask)Activator.CreateInstance(typeof(TTask), item, type, notice);
		}

		/// Carries out one task: hand over or cancel. True when done (or handed to the game).
		public virtual bool ExecuteApplyTask(TTask task)
		{
			if ((int)((dynamic)task).type_ == TASK_CANCEL)
			{
				Cancel(task);
			}
			else
			{
				Provisioning(task);
			}
			return true;
		}

		/// The item is handed over: it counts as provided, the task ends and is logged.
		public virtual void Provisioning(TTask task)
		{
			dynamic t = task;
			TItem item = (TItem)t.item_;
			lock (lock_)
			{
				if (item != null)
				{
					((dynamic)item).SetProvision(true);
					dynamic purchase = ((dynamic)item).GetPurchase();
					AddLog(ProductId(item), purchase == null ? string.Empty : (string)purchase.GetOrderId(), LOG_PROVISION, purchase);
				}
				tasks_.Remove(task);
			}
			SaveService();
		}

		/// The item is taken back: it no longer counts as provided, and the task ends.
		public virtual void Cancel(TTask task)
		{
			dynamic t = task;
			TItem item = (TItem)t.item_;
			lock (lock_)
			{
				if (item != null)
				{
					((dynamic)item).SetProvision(false);
				}
				tasks_.Remove(task);
			}
			SaveService();
		}

		private void SaveService()
		{
			KairoBase service = KairoBase.GetInstance();
			if (service != null && service.IsInit())
			{
				service.Save();
			}
		}

		/// Whether a game is in progress (one was started or loaded).
		public virtual bool CheckPlayingGame()
		{
			return playing_;
		}

		/// Whether a purchase of a paid-currency product of this store type is kept (not consumed).
		public virtual bool CheckPaymentProduct_NonConsumable(int productType, string productID, string paymentProduct)
		{
			return productType == (int)ProductType.Subscription;
		}

		/// A new game begins; each game-only item goes into it or not (take).
		public void NewGame(bool take)
		{
			lock (lock_)
			{
				playing_ = true;
				foreach (TItem item in items_)
				{
					if (item != null && (bool)((dynamic)item).Check(FLAG_GAMEONLY))
					{
						TakePurchaseItem(item, take);
					}
				}
			}
		}

		/// A purchased item goes into a new game (take) or stays out of it.
		public virtual void TakePurchaseItem(TItem item, bool take)
		{
			if (State(item) == STATE_PURCHASED)
			{
				((dynamic)item).SetProvision(take);
			}
		}

		/// The game save's part: for each game-only item its id and whether it is provided.
		public byte[] WriteGame()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			List<TItem> list = new List<TItem>();
			foreach (TItem item in items_)
			{
				if (item != null && (bool)((dynamic)item).Check(FLAG_GAMEONLY))
				{
					list.Add(item);
				}
			}
			StreamUtil.WriteInt(os, list.Count);
			foreach (TItem item in list)
			{
				StreamUtil.WriteInt(os, (int)((dynamic)item).GetId());
				StreamUtil.WriteBoolean(os, (bool)((dynamic)item).CheckProvision(true));
			}
			return os.ToByteArray();
		}

		/// Reads WriteGame's data; the loaded game is in progress.
		public void LoadGame(byte[] data)
		{
			lock (lock_)
			{
				playing_ = true;
				if (data == null || data.Length == 0)
				{
					return;
				}
				ByteArrayInputStream s = new ByteArrayInputStream(data);
				int n = StreamUtil.ReadInt(s);
				for (int i = 0; i < n; i++)
				{
					TItem item = GetItem(StreamUtil.ReadInt(s));
					bool provided = StreamUtil.ReadBoolean(s);
					if (item != null)
					{
						((dynamic)item).SetProvision(provided);
					}
				}
			}
		}

		/// Extra parameters added when purchases are reported to the server.
		public virtual string GetMarketPurchaseFooterParam()
		{
			return string.Empty;
		}

		/// Reports the purchase-log records not yet sent to the game's server.
		public void ConnectRegistMarketPurchase()
		{
			List<object> records = new List<object>();
			lock (lock_)
			{
				// Reporting connects to the server, whose Connected hook calls back here.
				if (sendingLog_)
				{
					return;
				}
				for (int i = 0; i < log_.Size(); i++)
				{
					if ((bool)GetField(log_.ElementAt(i), "send_"))
					{
						records.Add(log_.ElementAt(i));
					}
				}
				if (records.Count == 0)
				{
					return;
				}
				sendingLog_ = true;
			}
			try
			{
				List<string> lines = new List<string>();
				foreach (object rec in records)
				{
					lines.Add(rec.ToString().Replace("\n", " "));
				}
				KairoBase.GetInstance().ConnectPurchase(string.Join("\n", lines), GetMarketPurchaseFooterParam());
				foreach (object rec in records)
				{
					SetField(rec, "send_", false);
				}
			}
			finally
			{
				sendingLog_ = false;
			}
		}

		/// The app is closing: no more tasks are registered or carried out (the data stays
		/// for saving).
		public void Finish()
		{
			lock (lock_)
			{
				finished_ = true;
			}
		}

		public virtual void Load(byte[] data)
		{
			Load<TItem>(data, true);
		}

		/// Reads data made by Write. full: the data holds tasks, receipts and the log after
		/// the items (older data holds items only). Saved items missing from the table are
		/// made as T so their purchases are kept.
		protected void Load<T>(byte[] data, bool full) where T : TItem, new()
		{
			if (data == null || data.Length == 0)
			{
				return;
			}
			lock (lock_)
			{
				ByteArrayInputStream s = new ByteArrayInputStream(data);
				int version = StreamUtil.ReadInt(s);
				if (version != SAVE_VERSION)
				{
					throw new InvalidDataException("billing data version " + version);
				}
				int n = StreamUtil.ReadInt(s);
				for (int i = 0; i < n; i++)
				{
					int id = StreamUtil.ReadInt(s);
					string pid = StreamUtil.ReadString(s);
					byte[] block = StreamUtil.Read(s, true);
					TItem item = GetItem(id);
					if (item == null || ProductId(item) != pid)
					{
						item = GetItem(pid);
					}
					if (item == null)
					{
						T made = new T();
						((dynamic)made).Init(id, 0, pid, pid, string.Empty, 0, string.Empty);
						if (id >= items_.Length)
						{
							Array.Resize(ref items_, id + 1);
						}
						if (items_[id] != null)
						{
							continue;
						}
						items_[id] = made;
						item = made;
					}
					((dynamic)item).Deserialize((InputStream)new ByteArrayInputStream(block));
				}
				if (!full)
				{
					return;
				}
				tasks_.Clear();
				n = StreamUtil.ReadInt(s);
				for (int i = 0; i < n; i++)
				{
					TTask task = new TTask();
					((dynamic)task).Deserialize((InputStream)new ByteArrayInputStream(StreamUtil.Read(s, true)));
					tasks_.Add(task);
				}
				receipts_.Clear();
				n = StreamUtil.ReadInt(s);
				MethodInfo load = typeof(TReceipt).GetMethod("Load", BindingFlags.Public | BindingFlags.Static, new Type[] { typeof(InputStream) });
				for (int i = 0; i < n; i++)
				{
					receipts_.Add((TReceipt)load.Invoke(null, new object[] { new ByteArrayInputStream(StreamUtil.Read(s, true)) }));
				}
				log_.RemoveAllElements();
				n = StreamUtil.ReadInt(s);
				for (int i = 0; i < n; i++)
				{
					object rec = NewRecord(string.Empty, string.Empty);
					((dynamic)rec).Deserialize((InputStream)new ByteArrayInputStream(StreamUtil.Read(s, true)));
					log_.AddElement(rec);
				}
			}
		}

		/// Layout: version; items (id, product id, the item's own block); tasks; receipts; the
		/// purchase log; each block length-prefixed.
		public virtual byte[] Write()
		{
			lock (lock_)
			{
				ByteArrayOutputStream os = new ByteArrayOutputStream();
				StreamUtil.WriteInt(os, SAVE_VERSION);
				List<TItem> items = new List<TItem>();
				foreach (TItem item in items_)
				{
					if (item != null)
					{
						items.Add(item);
					}
				}
				StreamUtil.WriteInt(os, items.Count);
				foreach (TItem item in items)
				{
					StreamUtil.WriteInt(os, (int)((dynamic)item).GetId());
					StreamUtil.WriteString(os, ProductId(item));
					ByteArrayOutputStream b = new ByteArrayOutputStream();
					((dynamic)item).Serialize((OutputStream)b);
					StreamUtil.Write(os, b.ToByteArray(), true);
				}
				StreamUtil.WriteInt(os, tasks_.Count);
				foreach (TTask task in tasks_)
				{
					ByteArrayOutputStream b = new ByteArrayOutputStream();
					((dynamic)task).Serialize((OutputStream)b);
					StreamUtil.Write(os, b.ToByteArray(), true);
				}
				StreamUtil.WriteInt(os, receipts_.Count);
				foreach (TReceipt receipt in receipts_)
				{
					ByteArrayOutputStream b = new ByteArrayOutputStream();
					((dynamic)receipt).Save((OutputStream)b);
					StreamUtil.Write(os, b.ToByteArray(), true);
				}
				StreamUtil.WriteInt(os, log_.Size());
				for (int i = 0; i < log_.Size(); i++)
				{
					ByteArrayOutputStream b = new ByteArrayOutputStream();
					((dynamic)log_.ElementAt(i)).Serialize((OutputStream)b);
					StreamUtil.Write(os, b.ToByteArray(), true);
				}
				return os.ToByteArray();
			}
		}

		// Logs a step of a purchase into its PurchaseRecord (one per product and order).
		private void AddLog(string productId, string orderId, int state, object purchase)
		{
			object rec = null;
			for (int i = 0; i < log_.Size(); i++)
			{
				dynamic r = log_.ElementAt(i);
				if ((string)r.GetProductId() == productId && (string)r.GetOrderId() == orderId)
				{
					rec = log_.ElementAt(i);
					break;
				}
			}
			if (rec == null)
			{
				rec = NewRecord(productId, orderId);
				log_.AddElement(rec);
			}
			((dynamic)rec).ChangeState(state, (dynamic)purchase);
		}

		// The game's PurchaseRecord sits beside its ApplyTask.
		private object NewRecord(string productId, string orderId)
		{
			Type t = typeof(TTask).Assembly.GetType(typeof(TTask).Namespace + ".PurchaseRecord", true);
			return Activator.CreateInstance(t, productId, orderId);
		}

		private static string ProductId(TItem item)
		{
			return (string)((dynamic)item).GetProductId();
		}

		private static int State(TItem item)
		{
			return (int)((dynamic)item).GetState();
		}

		// The item's state setter is internal to the game, as is the record's send flag; the
		// framework reaches them through reflection.
		private static void ChangeState(TItem item, int state)
		{
			MethodInfo m = item.GetType().GetMethod("ChangeState", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			m.Invoke(item, new object[] { state });
		}

		private static FieldInfo Field(object o, string name)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null)
				{
					return f;
				}
			}
			throw new MissingFieldException(o.GetType().Name, name);
		}

		private static object GetField(object o, string name)
		{
			return Field(o, name).GetValue(o);
		}

		private static void SetField(object o, string name, object v)
		{
			Field(o, name).SetValue(o, v);
		}
	}
}
