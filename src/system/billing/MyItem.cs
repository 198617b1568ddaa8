/*
 * A billing item that also keeps a list of ConsumeInfo records. Init repeats the product-id
 * parsing of BillingItem.Init. Serialize and Deserialize add a count-prefixed list of those
 * records after the base fields. Deserialize fills the list only under a save-data switch,
 * building each record against this item and the current time.
 */
namespace system.billing
{
	using java.lang;
	using java.io;
	using java.util;
	using kairo.unity.util;
	using main;
	using system.billing.ui;
	//---------------------------------------------------------------------------------------

	public class MyItem : BillingItem
	{
		public ConsumeInfo			 info_;
		/// <summary>
		/// Written after the base fields as an int count, followed by each record in list order.
		/// </summary>
		public Vector<ConsumeInfo>	 consumeInfoList_;
		public		MyItem()
		{
			this.consumeInfoList_		 = new Vector<ConsumeInfo>();
		}

		public override void	 Init(int id, int flag, string productId, string name, string price, int type, string explain)
		{
			this.id_				 =id;
			this.flag_				 =new SecureInt(flag);
			this.productId_			 = SecureString.ValueOf(productId);
			this.name_				 =name;
			this.type_				 =type;
			this.price_				 =(price == null)?string.Empty:price;
			this.explain_			 =(explain == null)?string.Empty:explain;
			this.state_				 =new SecureInt(STATE_SALE);
			this.provision_			 =false;
			this.consuming_			 =false;
			this.seriesName_		 =null;
			this.seriesNumber_		 =new SecureInt(-1);
			// GetPlatformProductID returns its argument unchanged, so this round trip leaves the
			// product id as given.
			this.productId_			 = (SecureString)GetPlatformProductID((string)this.productId_);
			if (productId != null) {
				string[] prodStr	 =StringUtil.Split(productId, "_");
				int prodLen			 =prodStr.Length;
				// The first part starting with "base" or "case" ends the value parts. For
				// "coin_100_base", prodLen becomes 2 and testProduct_ becomes true. provisionType_
				// is then "coin" and provisionValueS_ is "100", which is parsed to 100.
				for (int pI = 0;pI < prodStr.Length;pI++) {
					if (prodStr[pI].StartsWith("base") || prodStr[pI].StartsWith("case")) {
						this.testProduct_		 =prodStr[pI].StartsWith("base");
						prodLen				 =pI;
						break;
					}
				}
				if (0 < prodStr.Length) {
					this.provisionType_		 = SecureString.ValueOf(prodStr[0]);
				}
				if (2 <= prodLen) {
					this.provisionValueS_	 = SecureString.ValueOf(prodStr[1]);
				}
				if (this.provisionValueS_ != null) {
					this.provisionValueI_	 =new SecureInt(0);
					if (this.provisionValueS_.Equals("on")) {
						this.provisionValueI_	 =new SecureInt(1);
					}
					else if (this.provisionValueS_.Equals("off")) {
						this.provisionValueI_	 =new SecureInt(0);
					}
					else {
						try {
							this.provisionValueI_	 =new SecureInt(JInteger.ParseInt(SecureString.ToString(this.provisionValueS_)));
						}
						catch (System.Exception e) {
						}
					}
				}
				// Uses the full part count, not prodLen: "a_b_c_4" gives series name "a_b_c" and
				// series number 4.
				if (3 < prodStr.Length) {
					this.seriesName_	 = SecureString.ValueOf(prodStr[0] + "_" + prodStr[1] + "_" + prodStr[2]);
					this.seriesNumber_	 =new SecureInt(JInteger.ParseInt(prodStr[3]));
				}
			}
		}

		public override void	 Serialize(OutputStream os)
		{
			base.Serialize(os);
			StreamUtil.WriteInt(os, this.consumeInfoList_.Size());
			for (int consumeInfoListI = 0;consumeInfoListI < this.consumeInfoList_.Size();consumeInfoListI++) {
				this.consumeInfoList_.ElementAt(consumeInfoListI).	 Serialize(os);
			}
		}

		public override void	 Deserialize(InputStream stream)
		{
			base.Deserialize(stream);
			long currentTimeMillis	 =JSystem.CurrentTimeMillis();

			// The count and records are read only when this save slot holds 1, and then the list
			// is replaced rather than appended to.
			if (AppData.GetInstance().sysSave_.ints[30] == 1) {
				this.consumeInfoList_		 = new Vector<ConsumeInfo>();	// Reset data.
				int consumeInfoList		 =StreamUtil.ReadInt(stream);
				for (int consumeInfoListI = 0;consumeInfoListI < consumeInfoList;consumeInfoListI++) {
					ConsumeInfo consumeInfo	 =new ConsumeInfo(this, 0, currentTimeMillis);
					consumeInfo.	 Deserialize(stream, false);
					this.consumeInfoList_.AddElement(consumeInfo);
				}
			}
		}
	}
}
