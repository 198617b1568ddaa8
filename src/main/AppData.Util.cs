using System;
using form;
using data;
using game;
using market;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.util;
using java.lang;
using java.util;
using surface;

namespace main
{
/// <summary>
/// Helpers the forms share: numbers and random values, table lookups, the form stack, soft
/// keys, events and the game clock.
/// </summary>
public partial class AppData
{
        //===============================================================
        // Numbers
        //===============================================================

        private static readonly System.Random random_ = new System.Random();

        /// <summary>A random value in 0 .. n-1 (0 when n is not positive).</summary>
        public static int GetRandInt(int n)
        {
                if (n <= 0)
                {
                        return 0;
                }
                lock (random_)
                {
                        return random_.Next(n);
                }
        }

        /// <summary>A random value in 0 .. n-1.</summary>
        public static int Random(int n)
        {
                return GetRandInt(n);
        }

        /// <summary>A random value in min .. max, both included (either order).</summary>
        public static int GetRand(int min, int max)
        {
                if (max < min)
                {
                        int t = min;
                        min = max;
                        max = t;
                }
                return min + GetRandInt(max - min + 1);
        }

        public static int Max(int a, int b)
        {
                return a < b ? b : a;
        }

        public static int Min(int a, int b)
        {
                return a < b ? a : b;
        }

        public static int Clamp(int value, int min, int max)
        {
                if (value < min)
                {
                        return min;
                }
                if (max < value)
                {
                        return max;
                }
                return value;
        }

        public static long Clamp(long value, long min, long max)
        {
                if (value < min)
                {
                        return min;
                }
                if (max < value)
                {
                        return max;
                }
                return value;
        }

        public static float Clamp(float value, float min, float max)
        {
                if (value < min)
                {
                        return min;
                }
                if (max < value)
                {
                        return max;
                }
                return value;
        }

        /// <summary>value, but not below min.</summary>
        public static int ClampMin(int value, int min)
        {
                return value < min ? min : value;
        }

        /// <summary>value, but not above max.</summary>
        public static int ClampMax(int value, int max)
        {
                return max < value ? max : value;
        }

        /// <summary>value as a percentage of max (0 when max is 0).</summary>
        public static int GetRatio(int value, int max)
        {
                if (max == 0)
                {
                        return 0;
                }
                return (int)((long)value * 100 / max);
        }


        /// <summary>Pages needed for num entries at perPage a page; at least one.</summary>
        public static int GetPageMax(int num, int perPage)
        {
                if (num <= 0 || perPage <= 0)
                {
                        return 1;
                }
                return (num + perPage - 1) / perPage;
        }

        /// <summary>Characters of value when written out (digits, and the sign).</summary>
        public static int GetNumWidth(long value)
        {
                int width = value < 0 ? 2 : 1;
                value = value < 0 ? -(value / 10) : value / 10;
                while (0 < value)
                {
                        width++;
                        value /= 10;
                }
                return width;
        }

        /// <summary>Index of value in ary, or -1.</summary>
        public static int Search(int[] ary, int value)
        {
                if (ary == null)
                {
                        return -1;
                }
                for (int i = 0; i < ary.Length; i++)
                {
                        if (ary[i] == value)
                        {
                                return i;
                        }
                }
                return -1;
        }

        /// <summary>True when index is a valid position in list (an array or a Vector).</summary>
        public static bool CheckLength(object list, int index)
        {
                if (list == null || index < 0)
                {
                        return false;
                }
                Vector v = list as Vector;
                if (v != null)
                {
                        return index < v.Size();
                }
                Array a = list as Array;
                if (a != null)
                {
                        return index < a.Length;
                }
                return false;
        }

        /// <summary>Frees memory between the large loading steps.</summary>
        public static void Gc()
        {
                JSystem.Gc();
        }

        /// <summary>
        /// An S-curve from start to end over maxFrame frames: the first half speeds up and the
        /// second slows down, each half curved by strength (see Graph.Easing).
        /// </summary>
        public static int Easing2(int start, int end, int maxFrame, int frame, int strength)
        {
                if (maxFrame <= 0 || maxFrame <= frame)
                {
                        return end;
                }
                if (frame <= 0)
                {
                        return start;
                }
                int half = maxFrame / 2;
                int mid = start + (end - start) / 2;
                if (frame <= half)
                {
                        return Graph.Easing(start, mid, half, frame, -JMath.Abs(strength));
                }
                return Graph.Easing(mid, end, maxFrame - half, frame - half, JMath.Abs(strength));
        }

        /// <summary>
        /// The index-th of num equal parts of left .. right with gap pixels between parts, as
        /// {left, right}.
        /// </summary>
        public int[] GetEvenlyDivisionArea(int left, int right, int num, int index, int gap)
        {
                if (num <= 0)
                {
                        return new int[] { left, right };
                }
                int width = (right - left - gap * (num - 1)) / num;
                int x = left + index * (width + gap);
                return new int[] { x, x + width };
        }

        /// <summary>Puts arg into text: tab-separated values replace &lt;0&gt;, &lt;1&gt; ...</summary>
        public string Replace(string text, string arg)
        {
                return StringUtil.Replace(text, arg);
        }

        //===============================================================
        // Tables
        //===============================================================

        private static readonly string[] ADJUST_TABLE_NAMES = {
                "chipModel", "consumables", "vehicle", "character", "survival", "enemy", "event",
                "searchEvent", "course", "area" };

        /// <summary>
        /// Places the rows of a freshly unpacked table at their ids, so a row is reached as
        /// list[id]. Ids left out stay null. kind names the table (0 chips, 2 vehicles,
        /// 3 characters, 4 survival, 5 enemies, 6 events, 7 search events, 8 courses, 9 areas)
        /// in the error for a repeated id.
        /// </summary>
        public object AdjustDataList(object list, int kind)
        {
                Array src = (Array)list;
                int max = -1;
                foreach (object o in src)
                {
                        BaseData row = o as BaseData;
                        if (row != null && max < row.id_)
                        {
                                max = row.id_;
                        }
                }
                Array dst = Array.CreateInstance(src.GetType().GetElementType(), max + 1);
                foreach (object o in src)
                {
                        BaseData row = o as BaseData;
                        if (row == null)
                        {
                                continue;
                        }
                        if (row.id_ < 0)
                        {
                                throw new ArgumentException("negative id " + row.id_ + " in table " + kind);
                        }
                        if (dst.GetValue(row.id_) != null)
                        {
                                string name = kind < ADJUST_TABLE_NAMES.Length ? ADJUST_TABLE_NAMES[kind] : ("" + kind);
                                throw new ArgumentException("id " + row.id_ + " twice in table " + name);
                        }
                        dst.SetValue(row, row.id_);
                }
                return dst;
        }

        //===============================================================
        // Form stack
        //===============================================================

        // Forms put on the stack by Push: while such windows wait on top, a new one goes beneath them,
        // so windows pushed in a row show in the order pushed.
        private readonly System.Collections.Generic.List<FormBase> pushed_ = new System.Collections.Generic.List<FormBase>();

        public bool Push(SubForm form)
        {
                FormManager fm = FormManager.GetInstance();
                // Forgets the pushed forms that have left the stack.
                for (int i = pushed_.Count - 1; 0 <= i; i--)
                {
                        if (fm.GetFormIndex(pushed_[i]) < 0)
                        {
                                pushed_.RemoveAt(i);
                        }
                }
                int at = fm.GetFormsNum();
                while (0 < at && pushed_.Contains(fm.GetForm(at - 1)))
                {
                        at--;
                }
                pushed_.Add(form);
                return at == fm.GetFormsNum() ? fm.Push(form) : fm.Insert(at, form);
        }

        public bool IsTopForm(FormBase form)
        {
                return form != null && FormManager.GetInstance().GetTopForm() == form;
        }

        /// <summary>Closes every menu (a SubForm that is a menu), wherever it is on the stack; other forms stay.</summary>
        public bool RemoveAllMenuForms()
        {
                FormManager fm = FormManager.GetInstance();
                for (int i = fm.GetFormsNum() - 1; 0 <= i; i--)
                {
                        SubForm sub = fm.GetForm(i) as SubForm;
                        if (sub != null && sub.IsMenu())
                        {
                                fm.Remove(sub);
                        }
                }
                return true;
        }

        /// <summary>Closes every SubForm, so the screen under them shows.</summary>
        public bool RemoveAllSubForms()
        {
                FormManager fm = FormManager.GetInstance();
                for (int i = fm.GetFormsNum() - 1; 0 <= i; i--)
                {
                        SubForm sub = fm.GetForm(i) as SubForm;
                        if (sub != null)
                        {
                                fm.Remove(sub);
                        }
                }
                return true;
        }

        //===============================================================
        // Soft keys
        //===============================================================

        /// <summary>True when the soft key now showing label (softLabels_[label]) was pressed this frame.</summary>
        public bool IsPushSoftLabel(int label)
        {
                if (label < 0 || softLabels_.Length <= label)
                {
                        return false;
                }
                string text = softLabels_[label];
                if (text.Length == 0)
                {
                        return false;
                }
                Canvas canvas = Canvas.GetInstance();
                if (canvas.CheckKeyPulse(Canvas.KEY_SOFT1) && text.Equals(canvas.GetSoftLabel(0)))
                {
                        return true;
                }
                if (canvas.CheckKeyPulse(Canvas.KEY_SOFT2) && text.Equals(canvas.GetSoftLabel(1)))
                {
                        return true;
                }
                return false;
        }

        /// <summary>The soft key with label, or the key(s) in keyBits, pressed this frame.</summary>
        public bool IsPushSoftLabel(int label, int keyBits)
        {
                return IsPushSoftLabel(label) || Canvas.GetInstance().CheckKeyPulse(keyBits);
        }

        //===============================================================
        // Game clock and settings
        //===============================================================

        public const int TIME_ZONE_MORNING = 0;
        public const int TIME_ZONE_DAY = 1;
        public const int TIME_ZONE_EVENING = 2;
        public const int TIME_ZONE_NIGHT = 3;

        /// <summary>
        /// Part of the game day: 0 morning (5:00-7:00), 1 day (7:00-16:00), 2 evening
        /// (16:00-19:00), 3 night (19:00-5:00). Lights are off by day; night has its own music.
        /// </summary>
        public int GetTimeZone()
        {
                if (save_ == null)
                {
                        return TIME_ZONE_DAY;
                }
                int hour = save_.ints[SAVE_INT_TIME] / 3600;
                if (5 <= hour && hour < 7)
                {
                        return TIME_ZONE_MORNING;
                }
                if (7 <= hour && hour < 16)
                {
                        return TIME_ZONE_DAY;
                }
                if (16 <= hour && hour < 19)
                {
                        return TIME_ZONE_EVENING;
                }
                return TIME_ZONE_NIGHT;
        }

        /// <summary>True when the screen setting is "描画優先" (quality); always outside a game.</summary>
        public bool CheckQuality()
        {
                return save_ == null || save_.ints[SAVE_INT_QUALITY] == 1;
        }

        /// <summary>
        /// True when a map cell is chosen by its grid position (keys); false while the screen is
        /// touched, when the game picks the cell under the finger.
        /// </summary>
        public bool IsSelectModeNormal()
        {
                GameView view = SurfaceManager.view_;
                return view == null || !view.IsTouch();
        }

        //===============================================================
        // Events
        //===============================================================

        /// <summary>Queues event id when its conditions hold (each event runs at most as often as its data allows).</summary>
        public void StartEvent(int id)
        {
                if (!CheckLength(eventList_, id))
                {
                        return;
                }
                eventList_[id].ExeAutoEvent(true);
        }

        /// <summary>
        /// Runs the queued events, oldest first, while the form formId is on top. The first step
        /// that needs a window pushes it and returns true; the event goes on from the next step
        /// when the window has closed. A waiting (delayed) event holds the queue.
        /// </summary>
        public bool ExeEvent(int formId)
        {
                FormBase top = FormManager.GetInstance().GetTopForm();
                if (top == null || top.GetId() != formId || player_ == null)
                {
                        return false;
                }
                Vector stock = player_.delayEventStock_;
                while (0 < stock.Size())
                {
                        DelayEvent ev = (DelayEvent)stock.LastElement();
                        SubForm form = FixEvent.ExeEvent(ev, true);
                        if (ev.active_ == 1)
                        {
                                stock.RemoveElement(ev);
                        }
                        if (form != null)
                        {
                                Push(form);
                                return true;
                        }
                        if (ev.active_ != 1)
                        {
                                return false;
                        }
                }
                return false;
        }

        //===============================================================
        // Medals and market purchases
        //===============================================================

        /// <summary>Medals held now (free and paid).</summary>
        public int GetMedalsNum()
        {
                return GetTicketNum();
        }

        /// <summary>
        /// Hands over one market purchase queued by MarketCallBack while the island is on top:
        /// medals are added (or the ad-off is applied), the product is recorded in the market
        /// history, the save is written and the received-item window is shown.
        /// </summary>
        public void RestoreiOSMedal()
        {
                if (!receiveMarketItemOk || player_ == null || purchaseItemEvent_.Size() == 0)
                {
                        return;
                }
                if (!IsTopForm(frmGame_))
                {
                        return;
                }
                object[] ev = (object[])purchaseItemEvent_.FirstElement();
                purchaseItemEvent_.RemoveElementAt(0);
                MarketConvert.MarketConvertData item = (MarketConvert.MarketConvertData)ev[0];
                if (MarketConvert.MarketConvertData.IsAdOfftype(item.type_))
                {
                        sysSave_.ints[INT_SYS_AD] = 0;
                }
                else
                {
                        int medal = MarketConvert.MarketConvertData.GetTypeToMedal(item.type_);
                        if (0 < medal)
                        {
                                AddTicket(medal, 1, SubForm.GET_COIN_TYPE.PURCHASE);
                        }
                }
                int[] key = (int[])ev[1];
                string productId = FindMarketProductId(key[0], key[1]);
                // CheckMarketHistory is true while the id is not yet recorded.
                if (productId != null && player_.CheckMarketHistory(productId))
                {
                        player_.marketHistory_.AddElement(productId);
                }
                SaveSystem();
                Push(SubForm.CreateRecivedMarket(item));
        }
        /// <summary>Market product id of the catalogue entry with convert type and item id, or null.</summary>
        private static string FindMarketProductId(int type, int id)
        {
                for (int i = 0; i < MarketConvert.listAry.Length; i++)
                {
                        MarketConvert.MarketConvertList[] list = MarketConvert.listAry[i];
                        for (int j = 0; j < list.Length; j++)
                        {
                                if (list[j].GetData().type_ == type && list[j].itemID_ == id)
                                {
                                        return list[j].productID_;
                                }
                        }
                }
                return null;
        }
}
}
