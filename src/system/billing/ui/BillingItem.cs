/*
 * The catalog entry for one purchasable product, holding display data, a FLAG_* bitmask, a sale or
 * purchased state and whether its content has been provisioned. Init derives a provision type and
 * value, a test-product mark and an optional series name and number from the underscore-separated
 * product id. Serialize and Deserialize carry only state, flags, provision and consuming; the
 * other fields keep what Init set.
 */
namespace system.billing.ui
{
	using java.lang;
	using java.io;
	using kairo.unity.util;
	using system.billing.util;
	//---------------------------------------------------------------------------------------

	public class BillingItem
	{
		public const int	 TYPE_INAPP		=0, TYPE_SUBSCRIPTION	=1;
		public const int	 STATE_SALE		=0, STATE_PURCHASED	=1;
		/// <summary>
		/// Bit values combined in flag_ and tested with Check, On and Off; all of them fit in the
		/// single byte that Serialize writes.
		/// </summary>
		public const int	 FLAG_CONSUME	 =0x00000001;
		public const int	 FLAG_GAMEONLY	 =0x00000002;
		public const int	 FLAG_NOTSALE	 =0x00000004;
		public const int	 FLAG_NEW		 =0x00000008;

		internal			int			 id_;
		internal			SecureInt	 flag_			=new SecureInt();	// FLAG_*
		internal			SecureString	 productId_;
		internal			string		 name_;
		internal			int			 type_;
		internal			string		 price_;
		internal			string		 explain_;
		internal			SecureInt	 state_			=new SecureInt();
		internal			bool		 provision_;
		internal			Purchase	 purchase_;
		internal			bool		 purchaseNow_;
		internal			SecureString	 provisionType_;
		internal			SecureString	 provisionValueS_;
		internal			SecureInt	 provisionValueI_=new SecureInt();
		internal			bool		 testProduct_;
		internal			bool		 consuming_;
		internal			bool		 recovery_;
		internal			SecureString	 seriesName_;
		internal			SecureInt	 seriesNumber_	 =new SecureInt();

		public BillingItem()
		{
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public virtual void	 Init(int id, int flag, string productId, string name, string price, int type, string explain)
		{
			this.	 id_				 =id;
			this.	 flag_				 =new SecureInt(flag);
			this.	 productId_			 = SecureString.ValueOf(productId);
			this.	 name_				 =name;
			this.	 type_				 =type;
			this.	 price_				 =(price == null)?string.Empty:price;
			this.	 explain_			 =(explain == null)?string.Empty:explain;
			this.	 state_				 =new SecureInt(STATE_SALE);
			this.	 provision_			 =false;
			this.	 consuming_			 =false;
			this.	 seriesName_		 =null;
			this.	 seriesNumber_		 =new SecureInt(-1);
			this.	 productId_			 = (SecureString)GetPlatformProductID((string)this.productId_);
			if (productId != null) {
				string[] prodStr	 =StringUtil.Split(productId, "_");
				// prodLen counts the parts before the first "base" or "case" part. So "pack_case"
				// yields no value text, while "pack_on" yields value 1.
				int prodLen			 =prodStr.Length;
				for (int pI = 0;pI < prodStr.Length;pI++) {
					// Match "base" and "case".
					if (prodStr[pI].StartsWith("base") || prodStr[pI].StartsWith("case")) {
						this.	 testProduct_		 =prodStr[pI].StartsWith("base");
						prodLen				 =pI;
						break;
					}
				}
				if (0 < prodStr.Length) {
					this.	 provisionType_		 = SecureString.ValueOf(prodStr[0]);
				}
				if (2 <= prodLen) {
					this.	 provisionValueS_	 = SecureString.ValueOf(prodStr[1]);
				}
				// Without value text, provisionValueI_ keeps its previous value. Text that is
				// neither "on", "off" nor an int leaves it at 0.
				if (this.	 provisionValueS_ != null) {
					this.	 provisionValueI_	 =new SecureInt(0);
					if (this.	 provisionValueS_.Equals("on")) {
						this.	 provisionValueI_	 =new SecureInt(1);
					}
					else if (this.	 provisionValueS_.Equals("off")) {
						this.	 provisionValueI_	 =new SecureInt(0);
					}
					else {
						try {
							this.	 provisionValueI_	 =new SecureInt(JInteger.ParseInt(SecureString.ToString(this.	 provisionValueS_)));
						}
						catch (System.Exception e) {
						}
					}
				}
				// Four or more parts give a series: the first three parts joined form the name,
				// and the fourth must parse as an int.
				if (3 < prodStr.Length) {
					this.	 seriesName_		 = SecureString.ValueOf(prodStr[0] + "_" + prodStr[1] + "_" + prodStr[2]);
					this.	 seriesNumber_		 =new SecureInt(JInteger.ParseInt(prodStr[3]));
				}
			}
		}

		public int	 GetId()
		{
			return this.	 id_;
		}

		public string	 GetProductId()
		{
			return SecureString.ToString(this.	 productId_);
		}

		public string	 GetName()
		{
			return this.	 name_;
		}

		public int	 GetItemType()
		{
			return this.	 type_;
		}

		public string	 GetPrice()
		{
			return this.	 price_;
		}

		public string	 GetExplain()
		{
			return this.	 explain_;
		}

		public int	 GetState()
		{
			return this.	 state_.	 Get();
		}

		/// <summary>
		/// Replaces the state with a new SecureInt rather than changing the existing one, as On and
		/// Off also do for flags.
		/// </summary>
		internal	 void ChangeState(int state)
		{
			this.	 state_			 =new SecureInt(state);
		}

		public string	 GetProvisionType()
		{
			return SecureString.ToString(this.	 provisionType_);
		}

		public int	 GetProvisionValue()
		{
			return this.	 provisionValueI_.	 Get();
		}

		public string	 GetProvisionValueText()
		{
			return SecureString.ToString(this.	 provisionValueS_);
		}

		public string	 GetSeriesName()
		{
			return SecureString.ToString(this.	 seriesName_);
		}

		public int	 GetSeriesNumber()
		{
			return this.	 seriesNumber_.	 Get();
		}

		public bool CheckTestProduct()
		{
			return this.testProduct_;
		}

		/// <summary>
		/// With force, the stored flag is returned as is. Otherwise a FLAG_GAMEONLY item reports
		/// false while CheckPlayingGame returns false.
		/// </summary>
		public bool CheckProvision(bool force=false)
		{
			if (force) {
				return this.provision_;
			}

			BillingManager billingManager = BillingManager.GetInstance();

			// ※ゲーム進行中のみ付与する設定なら、前提条件を満たしているか検査する
			if (this.Check(FLAG_GAMEONLY) && !billingManager.CheckPlayingGame()) return false;

			return this.provision_;
		}
		public void SetProvision(bool provision)
		{
			this.provision_ = provision;
		}

		public Purchase GetPurchase()
		{
			return this.purchase_;
		}
		public void SetPurchase(Purchase purchase)
		{
			this.purchase_ = purchase;
		}

		/// <summary>
		/// True when any bit of the mask is set, so Check(FLAG_CONSUME | FLAG_NEW) passes with
		/// either one.
		/// </summary>
		public bool Check(int bit)
		{
			return !((this.flag_.Get() & bit) == 0);
		}
		public void On(int bit)
		{
			this.flag_			 =new SecureInt(this.	 flag_.Get() | bit);
		}
		public void Off(int bit)
		{
			this.flag_			 =new SecureInt(this.	 flag_.Get() & ~bit);
		}

		public virtual void	 Serialize(OutputStream os)
		{
			// State and flags are cast to one byte each, and the order (state, flags, provision,
			// consuming) must match Deserialize.
			StreamUtil.WriteByte(os, (byte)this.	 state_.	 Get());
			StreamUtil.WriteByte(os, (byte)this.	 flag_.	 Get());
			StreamUtil.WriteBoolean(os, this.	 provision_);
			StreamUtil.WriteBoolean(os, this.	 consuming_);
		}

		public virtual void	 Deserialize(InputStream stream)
		{
			this.state_			 =new SecureInt((int)StreamUtil.ReadByte(stream));
			int flag			 =StreamUtil.ReadByte(stream);

			this.provision_		 =StreamUtil.ReadBoolean(stream);
			this.consuming_		 =StreamUtil.ReadBoolean(stream);
			// Only the FLAG_NEW bit is taken from the stream; every other flag bit comes from the
			// in-memory flag_, so flags set by Init are kept after loading.
			this.flag_			 = new SecureInt(BitUtil.Off(this.flag_.Get(), FLAG_NEW) | (flag & FLAG_NEW));
		}

		/// <summary>
		/// Returns the id unchanged; Init passes every product id through here.
		/// </summary>
		public static string	 GetPlatformProductID(string productID)
		{
			return productID;
		}
	}
}
