using ext.util;
using java.io;
using java.lang;
using kairo.common.cfg;
using kairo.unity.system;
using kairo.unity.util;
using main;
using form;

namespace system.billing.ui
{

    public class ConsumeInfo
    {
        /// <summary>
        /// Bit values for flag_, set with BitOn and tested with Check; FLAG_LOG_ADDED is 2 and
        /// FLAG_LOG_SEVER_DATA is 4. FLAG_LOG_SEVER_DATA is set by the constructor for medal items,
        /// and it decides whether the product and order IDs are serialized.
        /// </summary>
        public const int FLAG_LOG_ADDED = 1 << 1;
        public const int FLAG_LOG_SEVER_DATA = 1 << 2;

        /// <summary>
        /// Owning item, the source of the purchase time and IDs; GetPurchaseTime and Deserialize
        /// treat a null parent as having no purchase time (0).
        /// </summary>
        public BillingItem parent_;

        /// <summary>
        /// Remaining uses; the bonus can lift it above consumeLifeMax_, and SubConsumeLife never
        /// leaves it below zero.
        /// </summary>
        private ExInt consumeLifeNow_;
        private ExInt consumeLifeMax_;
        private ExInt bonusValue_;
        /// <summary>
        /// Starts at 1, and Apply sets it to 0; IsAppli is true only at 0.
        /// </summary>
        private ExByte apply_;
        /// <summary>
        /// Purchase time in milliseconds: GetValidityPeriod divides its difference from ClockTime
        /// by 1000 to get seconds.
        /// </summary>
        private ExLong purchaseTime_;
        private ExInt flag_;

        private kairo.unity.util.SecureString productId_;
        private kairo.unity.util.SecureString orderId_;

        /// <summary>
        /// Leaves every field unset; Deserialize assigns the counts, apply marker, purchase time
        /// and flag, but sets the IDs only when the stream carries them.
        /// </summary>
        public ConsumeInfo()
        {
        }

        /// <summary>
        /// Creates every wrapper before branching, so later getters find a value even when the item
        /// is not a medal or the parent lacks IDs.
        /// </summary>
        public ConsumeInfo(BillingItem parent, int bonus, long purchaseTime)
        {
            this.parent_ = parent;
            this.consumeLifeNow_ = new ExInt();
            this.consumeLifeMax_ = new ExInt();
            this.bonusValue_ = new ExInt();
            this.purchaseTime_ = new ExLong(purchaseTime);
            this.apply_ = new ExByte(1);
            this.flag_ = new ExInt();
            this.productId_ = new kairo.unity.util.SecureString(string.Empty);
            this.orderId_ = new kairo.unity.util.SecureString(string.Empty);

            // Example: a medal item with provision value 100 and bonus 25 gets max 100, current
            // 125 and bonus 25. Other provision types keep all counts at 0, so IsConsume returns
            // false for them.
            if (this.parent_.GetProvisionType() != null && (this.parent_.GetProvisionType()).Equals("medal"))
            {
                //	限界数
                this.bonusValue_.Set(bonus);
                this.consumeLifeMax_.Set(this.parent_.GetProvisionValue());
                this.consumeLifeNow_.Set(this.consumeLifeMax_.Get() + bonus);
                this.BitOn(FLAG_LOG_SEVER_DATA);
            }

            // The empty-string IDs set above stay in place when the parent, its product ID or its
            // purchase is missing; a null order ID is stored as empty.
            if (parent != null)
            {
                if (parent.GetProductId() != null)
                {
                    this.productId_ = new kairo.unity.util.SecureString(parent.GetProductId());
                }

                if (parent.GetPurchase() != null)
                {
                    string _orderId = parent.GetPurchase().GetOrderId();
                    if (_orderId == null)
                    {
                        this.orderId_ = new kairo.unity.util.SecureString(string.Empty);
                    }
                    else
                    {
                        this.orderId_ = new kairo.unity.util.SecureString(_orderId);
                    }
                }
            }
        }

        /// <summary>
        /// 期限無し
        /// </summary>
        public static bool IsIndefinitePeriod()
        {
            // True exactly when Language.Japanese() is; only then does IsValidityPeriod apply the
            // time limit.
            return Language.Japanese();
        }
        public string GetProductId()
        {
            return this.productId_.Get();
        }

        public string GetOrderId()
        {
            return this.orderId_.Get();
        }

        /// <summary>
        /// Sets the given bits and keeps the others.
        /// </summary>
        public void BitOn(int flag)
        {
            this.flag_.Set(BitUtil.On(this.flag_.Get(), flag));
        }

        public bool Check(int flag)
        {
            return BitUtil.Check(this.flag_.Get(), flag);
        }

        /// <summary>
        /// 有効期間の管理
        /// </summary>
        public bool IsValidityPeriod()
        {
            // When IsIndefinitePeriod is false, every item counts as valid regardless of purchase
            // time; otherwise it is valid while GetValidityPeriod has seconds left.
            if (!IsIndefinitePeriod())
            {
                return true;
            }
            return (0 < this.GetValidityPeriod());
        }

        /// <summary>
        /// 有効期限
        /// </summary>
        public long GetValidityPeriod()
        {
            // Returns the remaining seconds, never negative, and 0 when there is no purchase time.
            // Example: an item bought 10 days ago has 864000 s elapsed, so 15552000 − 864000 =
            // 14688000 s remain outside debug builds.
            long purchaseMillTime = this.GetPurchaseTime();
            if (purchaseMillTime <= 0)
            {
                return 0;
            }

            long time = ClockTime.GetTime();
            time = (time - purchaseMillTime) / 1000;

            long validityPeriod;
            if (Config.DEBUG)
            {
                // Debug builds take the day count from DebugForm instead of the fixed 180 days.
                validityPeriod = (DebugForm.GetPurcaseItemLimit() * 24 * 3600) - time;
            }
            else
            {
                validityPeriod = (180 * 24 * 3600) - time;
            }

            if (validityPeriod < 0)
            {
                validityPeriod = 0;
            }
            return validityPeriod;
        }

        public string GetValidityPeriodStr()
        {
            // Zero remaining time returns the fixed text with no countdown.
            long safeTime = this.GetValidityPeriod();

            if (safeTime <= 0)
            {
                return "有効期間です";
            }

            // With at least one whole day left, the shown day count is one higher: 14688000 s is
            // 170 whole days and shows as 171.
            long day = safeTime / (24 * 3600);
            if (0 < day)
            {
                return "有効期間 " + (day + 1) + "日";
            }

            // 期限消化までの時間を計算
            safeTime -= day * 24 * 3600;
            safeTime /= 1;
            // Here day is 0, so less than a day remains. For 3725 s, hour is 1, minute 2 and
            // second 5, giving 1:02:05, with minutes and seconds padded to two digits.
            long hour = safeTime / 3600;
            long minute = (safeTime - (hour * 3600)) / 60;
            long second = (safeTime - (hour * 3600)) % 60;

            string strHour = "" + hour;
            string strMinute = StringUtil.FormatString("" + minute, 2, '0');
            string strSecond = StringUtil.FormatString("" + second, 2, '0');

            return "有効期間 " + strHour + ":" + strMinute + ":" + strSecond;
        }

        public long GetPurchaseTime()
        {
            // Chooses the source in this order: the stored purchaseTime_ when parent_.Check(1)
            // holds; else the live purchase's time when the parent's state is 1 and a purchase
            // exists; else 0. A 0 result makes GetValidityPeriod return 0.
            if (null == this.parent_)
            {
                return 0;
            }

            if (this.parent_.Check(1))
            {
                return this.purchaseTime_.Get();
            }
            else
            {
                if (this.parent_.GetState() == 1 && this.parent_.GetPurchase() != null)
                {
                    return this.parent_.GetPurchase().GetPurchaseTime();
                }
            }
            return 0;
        }

        public void SetPurchaseTime(long purchageTime)
        {
            // Outside Config.DEBUG the call is ignored and purchaseTime_ keeps its value.
            if (!Config.DEBUG)
            {
                return;
            }
            this.purchaseTime_.Set(purchageTime);
        }

        public int GetConsumeLife()
        {
            return this.GetConsumeLife(true);
        }


        /// <summary>
        /// With invalidIsZero false, the stored count is returned even after the period ends; the
        /// parameterless overload passes true.
        /// </summary>
        public int GetConsumeLife(bool invalidIsZero)
        {
            if (invalidIsZero && !this.IsValidityPeriod())
            {
                return 0;
            }
            return this.consumeLifeNow_.Get();
        }

        /// <summary>
        /// Takes up to sub from the remaining count and returns the part it could not cover.
        /// Example: with 10 left and sub 3, 7 remain and 0 is returned; with 2 left and sub 5, the
        /// count drops to -3, is reset to 0, and 3 is returned. An expired or already empty item
        /// returns sub unchanged.
        /// </summary>
        public int SubConsumeLife(int sub)
        {
            //	有効期間が終了している場合は処理しない
            if (!this.IsValidityPeriod())
            {
                return sub;
            }

            //	既にキャンセル済み
            if (0 >= this.consumeLifeNow_.Get())
            {
                return sub;
            }

            this.consumeLifeNow_.Add(-sub);
            int ret = this.consumeLifeNow_.Get();
            if (0 < ret)
            {
                return 0;
            }

            sub = JMath.Abs(this.consumeLifeNow_.Get());
            this.consumeLifeNow_.Set(0);

            return sub;
        }

        public int GetConsumeMax()
        {
            return this.consumeLifeMax_.Get();
        }

        public int GetConsumeBonus()
        {
            return this.bonusValue_.Get();
        }

        /// <summary>
        /// Replaces bonusValue_ rather than adding to it, while the current count grows by value.
        /// Calling it twice with 10 leaves the bonus at 10 and the count 20 higher.
        /// </summary>
        public void AddConsumeBonus(int value)
        {
            this.bonusValue_.Set(value);
            this.consumeLifeNow_.Add(value);
        }

        /// <summary>
        /// True only when a maximum above zero exists; the constructor sets one only for medal
        /// items, and Deserialize can restore one.
        /// </summary>
        public bool IsConsume()
        {
            return (0 < this.consumeLifeMax_.Get());
        }

        public bool IsAppli()
        {
            return this.apply_.Get() == 0;
        }

        public void Apply()
        {
            this.apply_.Set(0);
        }

        public static int BONUS_RATIO = 25;

        /// <summary>
        /// Order must match Deserialize: now, max, bonus, apply byte, purchase time and flag, then
        /// both IDs only if the flag just written has FLAG_LOG_SEVER_DATA.
        /// </summary>
        internal void Serialize(OutputStream os)
        {
            StreamUtil.WriteInt(os, this.consumeLifeNow_.Get());
            StreamUtil.WriteInt(os, this.consumeLifeMax_.Get());
            StreamUtil.WriteInt(os, this.bonusValue_.Get());
            StreamUtil.WriteByte(os, this.apply_.Get());
            StreamUtil.WriteLong(os, this.purchaseTime_.Get());
            StreamUtil.WriteInt(os, this.flag_.Get());
            if (this.Check(FLAG_LOG_SEVER_DATA))
            {
                StreamUtil.WriteString(os, this.productId_.Get());
                StreamUtil.WriteString(os, this.orderId_.Get());
            }
        }

        internal void Deserialize(InputStream stream, bool bInGame)
        {
            this.consumeLifeNow_ = new ExInt(StreamUtil.ReadInt(stream));
            this.consumeLifeMax_ = new ExInt(StreamUtil.ReadInt(stream));
            this.bonusValue_ = new ExInt(StreamUtil.ReadInt(stream));
            this.apply_ = new ExByte(StreamUtil.ReadByte(stream));

            AppData appData = AppData.GetInstance();
            // Whether purchase time and flag are present depends on a value being 1: in the system
            // save when not in game, or in the game save when in game.
            if ((!bInGame && appData.sysSave_.ints[30] == 1) ||
                (bInGame && appData.save_.ints[14] == 1))
            {
                //	購入日時取得
                this.purchaseTime_ = new ExLong(StreamUtil.ReadLong(stream));

                //	復元フラグ
                this.flag_ = new ExInt(StreamUtil.ReadInt(stream));
                // Tests the flag just read, mirroring Serialize, so the IDs are read only when
                // they were written.
                if (this.Check(FLAG_LOG_SEVER_DATA))
                {
                    this.productId_ = new kairo.unity.util.SecureString(StreamUtil.ReadString(stream));
                    this.orderId_ = new kairo.unity.util.SecureString(StreamUtil.ReadString(stream));
                }
            }
            else
            {
                //	メモリ上に保持している購入時間
                long purchanceTime = 0;
                // Without those stream fields, the purchase time comes from the parent's live
                // purchase (0 if there is none), and the flag is cleared, which turns
                // FLAG_LOG_SEVER_DATA off.
                if (null != this.parent_ && this.parent_.GetPurchase() != null)
                {
                    purchanceTime = this.parent_.GetPurchase().GetPurchaseTime();
                }
                this.purchaseTime_ = new ExLong(purchanceTime);
                this.flag_ = new ExInt();
            }
        }

        public bool IsSetOrderId()
        {
            // Items without FLAG_LOG_SEVER_DATA count as having an order ID; flagged items need a
            // non-empty one.
            if (!this.Check(FLAG_LOG_SEVER_DATA))
            {
                //	フラグを持っていない場合はレコードを更新していないので、
                //	復元した時には orderId がない
                return true;
            }

            if (null != this.orderId_ && 0 < this.orderId_.Length())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Replaces the order ID with the given string and logs it only when Config.PRINT is on.
        /// </summary>
        public void SetOrderId(string orderId)
        {
            this.orderId_ = new kairo.unity.util.SecureString(orderId);

            if (Config.PRINT)
            {
                Log.Info("    [ORDER_ID_CHECK]    SetOrderId    orderId_[" + this.orderId_ + "]", null);
            }
        }

    }
}
