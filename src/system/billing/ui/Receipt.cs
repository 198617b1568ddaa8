/*
 * Wraps one Unity IAP product receipt, keeping the product ID and receipt text encoded in
 * SecureString fields and decoding them on each read. GetJson builds a JSON string from the
 * decoded receipt, product ID and purchase time. That JSON feeds the order ID, the Purchase object
 * and server verification, and the verification result is cached against it. Save and Load move
 * the stored fields in one fixed order. The static PasswordEncode and PasswordDecode methods do
 * the encoding: compress, prefix a CRC64, encrypt and Base64 on the way in, then the reverse with
 * a CRC check.
 */
using java.io;
using kairo.unity.util;

namespace system.billing.ui
{
    using System.Text;
    using java.lang;
    using kairo.common.cfg;
    using kairo.unity.system;
    using main;
    using UnityEngine.Purchasing;
    using util;
    using ext.util;

    /// <summary>
    /// owned は指定可能なレシートです
    /// </summary>
    public class Receipt
    {
        /// <summary>
        /// Only Consume moves the state to Consume; nothing in this class sets it back to None.
        /// </summary>
        private enum State : int
        {
            None,
            Consume,
        }

        SecureString productID_;
        SecureString receipt_;
        SecureInt state_;
        private UnityEngine.Purchasing.ProductType productType_;

        internal bool paymentComplete_;
        /// <summary>
        /// Purchase time parsed from the receipt JSON; 0 when the field is missing or not a number.
        /// </summary>
        internal SecureLong purchaseTime_;

        // void → -1
        // true → 1
        // false → 0
        int IsTicketProductTmp_ = -1; // 使用チケットか。キャッシュ

        /// <summary>
        /// The last verification result and the JSON it was computed for; VerificationReceipt
        /// reuses the result while GetJson still returns the same text.
        /// </summary>
        string verificationResultTmp_ = string.Empty; // 検証結果
        string verificationJsonTmp_ = string.Empty; // 検証した json データ（キャッシュ用）

        private Receipt()
        {
        }

        /// <summary>
        /// owned 指定可能なレシートクラスです
        /// </summary>
        public Receipt(UnityEngine.Purchasing.Product p, string receipt = null)
        {
            this.productID_ = (SecureString)PasswordEncode(p.definition.storeSpecificId);
            this.receipt_ = (SecureString)PasswordEncode(receipt == null ? p.receipt : receipt);
            this.productType_ = p.definition.type;
            this.state_ = (SecureInt)(int)State.None;
            this.paymentComplete_ = false;

            long _t = 0;
            // A non-null receipt argument replaced p.receipt above. purchaseTime_ must hold a
            // value before GetJsonParam runs, because GetJson puts it into the JSON it builds. The
            // parsed value then replaces 0, and a failed parse keeps 0.
            this.purchaseTime_ = (SecureLong)00;
            if (long.TryParse(this.GetJsonParam("purchaseTime"), out _t))
            {
                this.purchaseTime_ = (SecureLong)_t;
            }
        }

        public override bool Equals(object o)
        {
            if (!(o is Receipt))
            {
                return false;
            }
            if (o == this)
            {
                return true;
            }
            Receipt target = (Receipt)o;
            return object.ReferenceEquals(this.productID_, target.productID_) && object.ReferenceEquals(this.receipt_, target.receipt_);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public void Copy(Receipt r)
        {
            // Copies the stored, still-encoded strings without re-encoding them, along with the
            // state and type; paymentComplete_, purchaseTime_ and the caches keep their own
            // values.
            this.productID_ = (SecureString)r.productID_.Get();
            this.receipt_ = (SecureString)r.receipt_.Get();
            this.state_ = (SecureInt)r.state_.Get();
            this.productType_ = r.productType_;
        }

        public system.billing.util.Purchase GetPurchase()
        {
            // Builds a Purchase from the item type ("subs" or "inapp"), the adjusted JSON and that
            // JSON's "signature" field.
            string _json = this.GetJson();
            return new system.billing.util.Purchase(Receipt.GetItemType(this.productType_), _json, util.Json.ReadJSon(_json, "signature"));
        }

        /// <summary>
        /// consume 消耗アイテム処理をする
        /// InAppの場合のみ有効です
        /// </summary>
        public void Consume()
        {
            // Non-consumables ignore Consume, and IsConsume returns false for them.
            if (this.productType_ != ProductType.Consumable)
            {
                return;
            }

            this.state_ = (SecureInt)(int)State.Consume;
        }

        /// <summary>
        /// isConsume 消耗アイテム状態を確認
        /// InAppの場合のみ有効です
        /// </summary>
        public bool IsConsume()
        {
            if (this.productType_ != ProductType.Consumable)
            {
                return false;
            }

            return (int)this.state_ == (int)State.Consume;
        }

        public string GetJson()
        {
            // Rebuilt on every call from freshly decoded values, so each GetJsonParam or
            // GetOrderId call decodes both stored strings again.
            return util.Json.AdjustJson(this.GetReceipt(), this.GetProductID(), string.Empty + this.purchaseTime_);
        }

        public string GetJsonParam(string tag)
        {
            return util.Json.ReadJSon(this.GetJson(), tag);
        }

        public string GetReceipt()
        {
            return PasswordDecodeToString((string)this.receipt_);
        }

        public string GetProductID()
        {
            return PasswordDecodeToString((string)this.productID_);
        }

        public ProductType GetProductType()
        {
            return this.productType_;
        }

        public string GetOrderId()
        {
            return this.GetJsonParam("orderId");
        }

        public bool IsTicketProduct()
        {
            // Asks StoreBase once per instance; later calls return the cached 0 or 1 answer.
            if (this.IsTicketProductTmp_ == -1)
            {
                this.IsTicketProductTmp_ = 0;
                if (StoreBase.IsPaymentProduct(this.GetProductID()))
                {
                    this.IsTicketProductTmp_ = 1;
                }
            }

            return this.IsTicketProductTmp_ == 1;
        }

        /// <summary>
        /// レシートを検証します。
        /// </summary>
        public string VerificationReceipt()
        {
            // The cache is checked by comparing the current JSON with the last verified JSON, so
            // any change in receipt, product ID or purchase time leads to a new server call.
            if (this.verificationJsonTmp_ == this.GetJson())
            {
                return this.verificationResultTmp_;
            }

            var bririlinBase = kairo.unity.system.KairoBase.GetInstance();
            string productId = this.GetProductID();
            string orderId = this.GetOrderId();
            string query = this.GetJson();
            // Prefers the "token" field and falls back to "purchaseToken" when it is absent.
            string token = util.Json.ReadJSon(query, "token");
            if(token == null) {
                token = util.Json.ReadJSon(query, "purchaseToken");
            }

            string result = bririlinBase.VerificationReceipt(productId, orderId, token, true);
            this.verificationJsonTmp_ = this.GetJson();
            this.verificationResultTmp_ = result;

            return result;
        }

        public void Save(OutputStream stream)
        {
            // Writes the stored, still-encoded strings, so Load can assign them back without
            // encoding again; the order must match Load. The verification and ticket caches are
            // not saved and start fresh after Load.
            StreamUtil.WriteString(stream, this.productID_);
            StreamUtil.WriteString(stream, this.receipt_);
            StreamUtil.WriteInt(stream, (int)this.state_);
            StreamUtil.WriteInt(stream, (int)this.productType_);
            StreamUtil.WriteBoolean(stream, this.paymentComplete_);
            StreamUtil.WriteLong(stream, (long)this.purchaseTime_);
        }

        public static Receipt Load(InputStream stream)
        {
            var receipt = new Receipt();
            receipt.productID_ = (SecureString)StreamUtil.ReadString(stream);
            receipt.receipt_ = (SecureString)StreamUtil.ReadString(stream);
            receipt.state_ = (SecureInt)StreamUtil.ReadInt(stream);
            receipt.productType_ = (ProductType)StreamUtil.ReadInt(stream);
            receipt.paymentComplete_ = StreamUtil.ReadBoolean(stream);
            receipt.purchaseTime_ = (SecureLong)StreamUtil.ReadLong(stream);
            return receipt;
        }

        public static string GetItemType(UnityEngine.Purchasing.Product p)
        {
            return GetItemType(p.definition.type);
        }

        public static string GetItemType(UnityEngine.Purchasing.ProductType type)
        {
            // Anything other than a subscription maps to "inapp".
            return ProductType.Subscription == type ? "subs" : "inapp";
        }

        private static byte[] PASSKEY = { 0, 0, 0, 0, 0, 0 };

        /// <summary>
        /// Layout before encryption: 8 bytes of CRC64 over the compressed data, then the compressed
        /// bytes. The whole buffer is encrypted in place and then Base64-encoded. Config.PRINT is
        /// switched off during the work and restored in finally, even when an exception is thrown.
        /// </summary>
        public static string PasswordEncode(byte[] src)
        {
            var prePrint = Config.PRINT;

            try
            {
                Config.PRINT = false;

                //圧縮して少しでも短く
                byte[] comp = Compressor.Compress(src);
                src = new byte[comp.Length + 8];
                JSystem.Arraycopy(EncodeUtil.LongToByteAry(CRC64.GetValue(comp), false), 0, src, 0, 8);
                JSystem.Arraycopy(comp, 0, src, 8, comp.Length);

                //暗号化
                Encrypter.Encode(src, PASSKEY);

                //パスワードにするためにBASE64
                return Base64.Encode(src);
            }
            finally
            {
                Config.PRINT = prePrint;
            }
        }

        public static string PasswordEncode(string src)
        {
            return PasswordEncode(StringEx.GetBytes(src));
        }

        /// <summary>
        /// Reverses PasswordEncode: Base64-decode, decrypt in place, split off the 8-byte CRC, and
        /// expand only when the CRC of the remaining bytes matches; a mismatch returns null.
        /// Config.PRINT is muted and restored as in PasswordEncode.
        /// </summary>
        public static byte[] PasswordDecodeToBytes(string src)
        {
            var prePrint = Config.PRINT;

            try
            {
                Config.PRINT = false;

                //BASE64デコード
                byte[] decoded = Base64.Decode(src);

                //対象ソースの復号
                Encrypter.Decode(decoded, PASSKEY);

                //ソースの整形
                long crc = EncodeUtil.ByteAryToLong(decoded, false);
                byte[] source = new byte[decoded.Length - 8];
                JSystem.Arraycopy(decoded, 8, source, 0, source.Length);

                //解凍前のCRC判定
                if (CRC64.GetValue(source) != crc)
                {
                    return null;
                }

                //解凍
                return Compressor.Expand(source);
            }
            finally
            {
                Config.PRINT = prePrint;
            }
        }

        /// <summary>
        /// Reads the expanded bytes as UTF-8; a null from a CRC mismatch makes Encoding.GetString
        /// throw ArgumentNullException.
        /// </summary>
        public static string PasswordDecodeToString(string src)
        {
            return System.Text.Encoding.UTF8.GetString(PasswordDecodeToBytes(src));
        }
    }
}
