/*
 * Records one purchase by product and order ID, with the current state, a send_ marker, and a
 * per-state timestamp in whole seconds for PURCHASE, CONSUME and PROVISION. ChangeState moves the
 * record to a new state, stamping that state's slot and setting send_ whenever the stamp changes.
 * GetTimeStamp and GetTimeStampNengappi format a slot as a date-time or a date. Serialize and
 * Deserialize share one field layout.
 */
using kairo.unity.util;
using java.lang;
using java.io;
using java.util;
using kairo.unity.system;

namespace system.billing.ui
{
    public class PurchaseRecord
    {
        /// <summary>
        /// NONE also marks unset timestamp slots; the other three values double as indexes into
        /// timestamp_.
        /// </summary>
        public const int NONE = -1;
        public const int PURCHASE = 0;
        public const int CONSUME = 1;
        public const int PROVISION = 2;

        internal string productId_;
        internal string orderId_;
        /// <summary>
        /// Seconds since the epoch, one slot per state index; a value of 0 or below reads as unset.
        /// </summary>
        internal int[] timestamp_;
        internal int state_;
        /// <summary>
        /// Set by ChangeState when a timestamp changes; nothing in this class clears it.
        /// </summary>
        internal bool send_;

        public PurchaseRecord()
            : this(string.Empty, string.Empty)
        {
        }

        public PurchaseRecord(string productId, string orderId)
        {
            this.productId_ = productId;
            this.orderId_ = orderId;
            this.timestamp_ = new int[3];
            for (int i = 0; i < this.timestamp_.Length; i++)
            {
                this.timestamp_[i] = NONE;
            }
            this.state_ = NONE;
            this.send_ = false;
        }
        
        public override string ToString()
        {
            return this.GetProductId() + " (" + this.GetState() + ") [" + this.GetTimeStamp(PURCHASE) + "][" + this.GetTimeStamp(CONSUME) + "][" + this.GetTimeStamp(PROVISION) + "]\n" + this.GetOrderId();
        }

        public string GetProductId()
        {
            return this.productId_;
        }

        public string GetOrderId()
        {
            return this.orderId_;
        }

        public string GetTimeStamp(int state)
        {
            // Unset slots give an empty string. The int seconds are widened to long before
            // multiplying by 1000, because the millisecond value would overflow an int. Each
            // single-digit field except the year gets a leading zero, so a month of 3 shows as 03.
            // The state must be 0 to 2.
            if (this.timestamp_[state] <= 0)
            {
                return string.Empty;
            }

            JCalendar calendar = JCalendar.GetInstance();
            calendar.SetTimeInMillis((long)this.timestamp_[state] * 1000);
            string _y = JString.ValueOf(calendar.Get(JCalendar.YEAR));
            string _m = JString.ValueOf(calendar.Get(JCalendar.MONTH) + 1);
            string _d = JString.ValueOf(calendar.Get(JCalendar.DAY_OF_MONTH));
            string _h = JString.ValueOf(calendar.Get(JCalendar.HOUR_OF_DAY));
            string _i = JString.ValueOf(calendar.Get(JCalendar.MINUTE));
            string _s = JString.ValueOf(calendar.Get(JCalendar.SECOND));

            if (1 == StringEx.Length(_m))
            {
                _m = "0" + _m;
            }
            if (1 == StringEx.Length(_d))
            {
                _d = "0" + _d;
            }
            if (1 == StringEx.Length(_h))
            {
                _h = "0" + _h;
            }
            if (1 == StringEx.Length(_i))
            {
                _i = "0" + _i;
            }
            if (1 == StringEx.Length(_s))
            {
                _s = "0" + _s;
            }
            return _y + "-" + _m + "-" + _d + " " + _h + ":" + _i + ":" + _s;
        }

        /// <summary>
        /// Same conversion as GetTimeStamp, but only year-month-day is returned; the hour, minute
        /// and second values are not used.
        /// </summary>
        public string GetTimeStampNengappi(int state)
        {
            if (this.timestamp_[state] <= 0)
            {
                return string.Empty;
            }

            JCalendar calendar = JCalendar.GetInstance();
            calendar.SetTimeInMillis((long)this.timestamp_[state] * 1000);
            string _y = JString.ValueOf(calendar.Get(JCalendar.YEAR));
            string _m = JString.ValueOf(calendar.Get(JCalendar.MONTH) + 1);
            string _d = JString.ValueOf(calendar.Get(JCalendar.DAY_OF_MONTH));
            string _h = JString.ValueOf(calendar.Get(JCalendar.HOUR_OF_DAY));
            string _i = JString.ValueOf(calendar.Get(JCalendar.MINUTE));
            string _s = JString.ValueOf(calendar.Get(JCalendar.SECOND));

            if (1 == StringEx.Length(_m))
            {
                _m = "0" + _m;
            }
            if (1 == StringEx.Length(_d))
            {
                _d = "0" + _d;
            }
            if (1 == StringEx.Length(_h))
            {
                _h = "0" + _h;
            }
            if (1 == StringEx.Length(_i))
            {
                _i = "0" + _i;
            }
            if (1 == StringEx.Length(_s))
            {
                _s = "0" + _s;
            }
            return _y + "-" + _m + "-" + _d;
        }


        public int GetState()
        {
            return this.state_;
        }

        public void ChangeState(int state, system.billing.util.Purchase purchase)
        {
            // A repeated state changes nothing, so its slot keeps the earlier stamp. PURCHASE uses
            // the store's purchase time when a purchase is given; every other case uses the
            // current clock. The state must be PURCHASE, CONSUME or PROVISION because it indexes
            // timestamp_.
            if (this.state_ == state)
            {
                return;
            }

            long time = ClockTime.GetTime();
            if (state == PURCHASE)
            {
                if (null != purchase)
                {
                    time = purchase.GetPurchaseTime();
                }
            }

            // Milliseconds to whole seconds. send_ is set only when this differs from the slot, so
            // restamping within the same second does not mark the record.
            int v_time = (int)(time / 1000);

            this.state_ = state;
            if (v_time != this.timestamp_[state])
            {
                this.send_ = true;
                this.timestamp_[state] = v_time;
            }
        }

        /// <summary>
        /// Layout: product ID, order ID, three int timestamps, the state as one byte, then send_.
        /// Deserialize reads in the same order, and both sides loop over the same three-slot array.
        /// </summary>
        public void Serialize(OutputStream os)
        {
            StreamUtil.WriteString(os, this.productId_);
            StreamUtil.WriteString(os, this.orderId_);
            for (int i = 0; i < this.timestamp_.Length; i++)
            {
                StreamUtil.WriteInt(os, this.timestamp_[i]);
            }
            StreamUtil.WriteByte(os, (byte)this.state_);
            StreamUtil.WriteBoolean(os, this.send_);
        }

        public void Deserialize(InputStream stream)
        {
            this.productId_ = StreamUtil.ReadString(stream);
            this.orderId_ = StreamUtil.ReadString(stream);
            for (int i = 0; i < this.timestamp_.Length; i++)
            {
                this.timestamp_[i] = StreamUtil.ReadInt(stream);
            }
            this.state_ = StreamUtil.ReadByte(stream);
            this.send_ = StreamUtil.ReadBoolean(stream);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

    }
}
