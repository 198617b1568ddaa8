/*
 * A queued grant or cancel of content, built either from a BillingItem or from a gift string. Init
 * copies name, product id and provision fields from the item, or parses them from the gift and
 * fills a missing name from the BillingManager catalog. Only item id, gift text, type and notice
 * are serialized, and Deserialize rebuilds the rest by rerunning Init.
 */
namespace system.billing.ui
{
	using java.lang;
	using java.io;
	using kairo.unity.util;
	using system.billing;
	//---------------------------------------------------------------------------------------

	public class ApplyTask
	{
		public const	int	 TYPE_PROVISION	=0;
		public const	int	 TYPE_CANCEL	=1;
		public		BillingItem	 item_;
		public		SecureString	 gift_;
		public		bool	 notice_;
		public		bool	 lock_;
		public		int	 type_;
		public		SecureString	 name_;
		public		SecureString	 productId_;
		public		SecureString	 provisionType_;
		public		SecureString	 provisionValueS_;
		public		int	 talkCharaId_;
		public		SecureString	 talkText_;
		public		SecureInt	 provisionValueI_	 =new SecureInt();
		public		ApplyTask()
		{
		}

		public		ApplyTask(BillingItem item, int type, bool notice)
		{
			Init(item, string.Empty, type, notice);
		}

		public		ApplyTask(string gift)
		{
			Init(null, gift, TYPE_PROVISION, true);
		}

		private void	 Init(BillingItem item, string gift, int type, bool notice)
		{
			this.item_			 =item;
			// A null gift becomes empty, so IsGift and the Length checks below see no gift rather
			// than null.
			this.gift_			 = new SecureString((gift != null)?gift:string.Empty);
			this.type_			 =type;
			this.notice_		 =notice;
			this.lock_			 =false;
			this.name_			 = new SecureString(string.Empty);
			this.productId_		 = new SecureString(string.Empty);
			this.provisionType_	 = new SecureString(string.Empty);
			this.provisionValueS_= new SecureString(string.Empty);
			this.provisionValueI_= new SecureInt(0);
			if (this.item_ != null) {
				this.name_			 = new SecureString(this.item_.GetName());
				this.productId_		 = new SecureString(this.item_.GetProductId());
				this.provisionType_	 = new SecureString(this.item_.GetProvisionType());
				this.provisionValueS_= new SecureString(this.item_.GetProvisionValueText());
				this.provisionValueI_= new SecureInt(this.item_.GetProvisionValue());
			}
			else if (this.gift_.Length() > 0) {
				// A tab marks a talk reaction: the part before the tab is parsed as a character id
				// and the next part becomes the talk text, while the provision fields stay empty.
				if (this.gift_.IndexOf((int)'\t') != -1) {	// 「トークリアクション」
					string[] words		 =StringUtil.Split(this.gift_.ToString(), "\t");
					this.talkCharaId_	 =JInteger.ParseInt(words[0]);
					this.talkText_		 =new SecureString(words[1]);
				}
				else if (this.gift_.StartsWith("@")) {	// スクリプト
				}
				else {
					// A gift starting with "@" is a script and parses nothing. Any other gift is
					// "<product id>,<name>": "coin_300" with no comma gives productId_ "coin_300",
					// provisionType_ "coin", provisionValueS_ "300" and provisionValueI_ 300.
					string[] words		 =StringUtil.Split(this.gift_.ToString(), ",");	// <product id>,<name>
					this.productId_		 =new SecureString(words[0]);
					if (1 < words.Length) {
						this.name_		 =new SecureString(words[1]);
					}
					words				 =StringUtil.Split(this.productId_.Get(), "_");	// <type>_<value>
					if (0 < words.Length) {
						this.provisionType_	 =new SecureString(words[0]);
					}
					if (1 < words.Length) {
						this.provisionValueS_=new SecureString(words[1]);
					}
					// "on" maps to 1 and "off" to 0. A value that does not parse as an int leaves
					// provisionValueI_ at 0 from the reset above.
					try {
						if (this.provisionValueS_.Equals("on")) {
							this.provisionValueI_=new SecureInt(1);
						}
						else if (this.provisionValueS_.Equals("off")) {
							this.provisionValueI_=new SecureInt(0);
						}
						else {
							this.provisionValueI_= new SecureInt(JInteger.ParseInt(this.provisionValueS_.Get()));
						}
					}
					catch (System.Exception e) {
					}
					// With no name in the gift, catalog items of the same provision type are
					// scanned. An exact value-text match wins, then any item where both values
					// exceed 1, then any other item of that type. Within each group the last match
					// in the array is kept.
					if (this.name_.Length() == 0) {
						BillingManager billingManager
							=BillingManager.GetInstance();
						BillingItem[] billingItems				=billingManager.GetItems();
						BillingItem   sameValueBillingItem		=null;
						BillingItem   otherValueList			=null;
						BillingItem   otherValueOtherTypeBilling=null;
						for (int i = 0;i < billingItems.Length;i++) {
							if (null == billingItems[i]) {
								continue;
							}
							if (!billingItems[i].GetProvisionType().Equals(SecureString.ToString(this.provisionType_))) {
								continue;
							}
							if (billingItems[i].GetProvisionValueText().Equals(SecureString.ToString(this.provisionValueS_))) {
								sameValueBillingItem  = billingItems[i];
							}
							else if (billingItems[i].GetProvisionValue() > 1 && this.provisionValueI_.Get() > 1) {
								otherValueList		  = billingItems[i];
							}
							else {
								otherValueOtherTypeBilling= billingItems[i];
							}
						}
						if (sameValueBillingItem != null) {
							this.name_= new SecureString(sameValueBillingItem.GetName());
						}
						else if (otherValueList != null) {
							this.name_= new SecureString(otherValueList.GetName());
						}
						else if (otherValueOtherTypeBilling != null) {
							this.name_= new SecureString(otherValueOtherTypeBilling.GetName());
						}
					}
				}
			}
		}

		public void	 Serialize(OutputStream os)
		{
			// An item is recorded by id_, or -1 when there is none. Deserialize uses this value as
			// an index into BillingManager.GetItems.
			StreamUtil.WriteInt(os, ((this.item_ != null)?this.	 item_.	 id_:-1));
			StreamUtil.WriteString(os, ((this.gift_ != null)?this.	 gift_.	 Get():string.Empty));
			StreamUtil.WriteByte(os, (byte)this.type_);
			StreamUtil.WriteBoolean(os, this.notice_);
		}

		public void	 Deserialize(InputStream stream)
		{
			BillingManager billingManager	 =BillingManager.GetInstance();
			BillingItem[] billingItems		 =billingManager.GetItems();
			this.item_			 =null;
			int itemId			 =StreamUtil.ReadInt(stream);
			// An id outside the catalog array leaves item_ null, so the task falls back to its
			// gift, if any.
			if (0 <= itemId && itemId < billingItems.Length) {
				this.item_		 =billingItems[itemId];
			}
			this.gift_			 = new SecureString(StreamUtil.ReadString(stream));
			this.type_			 =StreamUtil.ReadByte(stream);
			this.notice_		 =StreamUtil.ReadBoolean(stream);
			// Rerunning Init rebuilds name, product id and provision fields, none of which are in
			// the stream.
			Init(this.item_, SecureString.ToString(this.gift_), this.type_, this.notice_);
		}

		public bool	 Enable()
		{
			return IsItem() || IsGift();
		}

		public bool	 IsItem()
		{
			return this.item_ != null;
		}

		public bool	 IsGift()
		{
			return this.gift_ != null && this.gift_.Length() > 0;
		}

		public bool	 IsGiftScript()
		{
			return this.gift_ != null && this.gift_.Length() > 0 && this.gift_.StartsWith("@");
		}

		public bool	 IsGameApply()
		{
			// A gift always counts as a game apply; an item does only when it has FLAG_GAMEONLY.
			return IsGift() || (IsItem() && this.item_.	 Check(BillingItem.FLAG_GAMEONLY));
		}

		public bool	 Equals(ApplyTask obj)
		{
			// Items compare by reference and type, and gifts compare by text. Two tasks with
			// neither item nor gift are equal, and any mixed pairing is not.
			if (IsItem() && obj.IsItem()) {
				return this.item_ == obj.item_ && this.type_ == obj.type_;
			}
			else if (IsGift() && obj.IsGift()) {
				return this.gift_.Equals(obj.gift_);
			}
			else if (!IsGift() && !IsItem() && !obj.IsGift() && !obj.IsItem()) {
				return true;
			}
			return false;
		}
	}
}
