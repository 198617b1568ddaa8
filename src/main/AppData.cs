/*
 * Gathers helpers on the shared application object: sprite-based number drawing with comma
 * overlays, positions of visitors queued at a map cell, an encoded password string format, and
 * carrying progress between games through numbered binary slots in sysSave_. SaveNextGame writes
 * each progress category into its own sysSave_.bins slot and then calls SaveSystem; LoadNextGame
 * reads the same slots back with matching layouts, so the two must change together. Time helpers
 * share one time zone ID kept in sysSave_.strs[12] and the reused date_ field. The remaining
 * methods look up market purchases, queue purchase events, adjust the ticket balance and test the
 * language code.
 */
using System;
using form;
using data;
using game;
using kairo.unity.ui;
using kairo.unity.util;
using java.io;
using java.lang;
using java.util;
using ext.util;
using native;
using market;
using kairo.common.cfg;
namespace main
{
public partial class AppData
{
        /// <summary>
        /// Draws value as digit sprites from sprite set seb and returns the left edge actually
        /// used. Width comes from the digit count only, because commas are drawn as overlays in a
        /// second pass and take no cell. Example: value 12345 with cellWidth 5 gives w = 25; the
        /// digits land at x, x+5, x+10, x+15 and x+20, and with anchor bit 4 set x first moves left
        /// by 25.
        /// </summary>
        public int DrawCommaNum(Graphics g, int seb, long value, int x, int y, int anchor)
        {
                int startX = 0;
                // 数字描画
                int[] prop = resCom_.seb[seb].GetSprite(0, 0);
                // Element 4 of the first sprite of frame 0 is used as the fixed width of every
                // digit cell.
                int cellWidth = prop[4];
                string str = "" + value;
                int w = StringEx.Length(str) * cellWidth;
                // From here on str holds the grouped text, but w was already measured on the plain
                // digits.
                str = CommaSeparate(value);
                // 右詰の場合は位置調整
                if ((anchor & 2) != 0)
                {
                        // Anchor bit 2 centres the number on x, bit 4 right-aligns it; if neither
                        // bit is set, x is the left edge.
                        x -= w / 2;
                }
                else if ((anchor & 4) != 0)
                {
                        x -= w;
                }
                int num = 0;
                // 先に数字描画
                for (int i = 0; i < StringEx.Length(str); i++)
                {
                        char c = StringEx.CharAt(str, i);
                        if (c == ',')
                        {
                        }
                        else
                        {
                                // A digit's frame number is its character code minus '0', so
                                // frames 0 to 9 must be the digits.
                                resCom_.DrawSeb(g, x + num, y, seb, c - '0');
                                num += cellWidth;
                        }
                }
                // The second pass restarts num at 0 and advances it only on digits, so each comma
                // lands where the following digit starts, one pixel left and five pixels down,
                // using frame 11.
                startX = x;
                num = 0;
                // カンマ描画
                for (int i = 0; i < StringEx.Length(str); i++)
                {
                        char c = StringEx.CharAt(str, i);
                        if (c == ',')
                        {
                                resCom_.DrawSeb(g, x - 1 + num, y + 6 - 1, seb, 11);
                        }
                        else
                        {
                                num += cellWidth;
                        }
                }
                return startX;
        }
        /// <summary>
        /// Returns the highest visitQueueIndex_ among humans of this type whose visit target is
        /// cell (xi, yi), or -1 when none target it.
        /// </summary>
        public int GetVisitLastLineQueueIndex(int humanType, int xi, int yi)
        {
                int idx = -1;
                for (int i = 0; i < (humans_[humanType]).Size(); i++)
                {
                    Human hm = (Human)humans_[humanType].ElementAt(i);
                    if (xi == hm.visitChipAx_ && yi == hm.visitChipAy_)
                    {
                        if (idx < hm.visitQueueIndex_)
                        {
                            idx = hm.visitQueueIndex_;
                        }
                    }
                }
                return idx;
        }
        /// <summary>
        /// Counts how many humans of this type have cell (xi, yi) as their visit target.
        /// </summary>
        public int GetGoVisitNum(int humanType, int xi, int yi)
        {
                int num = 0;
                for (int i = 0; i < (humans_[humanType]).Size(); i++)
                {
                    Human hm = (Human)humans_[humanType].ElementAt(i);
                    if (xi == hm.visitChipAx_ && yi == hm.visitChipAy_)
                    {
                        num++;
                    }
                }
                return num;
        }
        /// <summary>
        /// Computes the screen point for the index-th place in the queue at cell (ax, ay), facing
        /// dir. The result is the shared getVisitOrderPosition_tmp array, which the next call
        /// overwrites, so callers must copy it before calling again.
        /// </summary>
        public int[] GetVisitOrderPosition(int ax, int ay, int index, int dir)
        {
                int[] center = game.Map.GetCellCenter(ax, ay);
                int[] d = null;
                // Indexes past the end of VISIT_QUEUE_OFFSET are passed through ClampMax with the
                // table's last index.
                d = VISIT_QUEUE_OFFSET[ClampMax(index, VISIT_QUEUE_OFFSET.Length - 1)];
                int xx = d[0];
                int yy = d[1];
                // 方向によるoffset変更
                if (dir == 0)
                {
                        xx = d[0];
                        yy = d[1];
                }
                else if (dir == 1)
                {
                        xx = -d[1];
                        yy = d[0];
                }
                else if (dir == 2)
                {
                        xx = -d[0];
                        yy = -d[1];
                }
                else
                {
                        xx = d[1];
                        yy = -d[0];
                }
                int x = 0;
                int y = 0;
                x = center[0];
                y = center[1];
                // Projects grid units onto the isometric screen, 16 pixels across and 8 down per
                // diagonal. Example: offset {1,0} with dir 1 becomes xx 0, yy 1, so x = centre - 8
                // and y = centre + 4, plus the 8 added below.
                x = x + (xx * 8 - yy * 8);
                y = y + (xx * 4 + yy * 4);
                getVisitOrderPosition_tmp[0] = x;
                getVisitOrderPosition_tmp[1] = y + 8;
                return getVisitOrderPosition_tmp;
        }
        /// <summary>
        /// 数値を描画する<br>
        /// １文字ごとに、５×６に切り分けた画像を使います<br>
        /// anchorが右の場合：数値の右端に<br>
        /// anchorが中央の場合：数値の中央に<br>
        /// 総描画幅を返します
        /// </summary>
        public static int DrawMoneyNumImage(Graphics g, string value, int seb, int x, int y, int padding, int anchor, sbyte type)
        {
                // Reads the cell width from sprite set seb on the static apdat_ instance.
                int[] prop = apdat_.resCom_.seb[seb].GetSprite(0, 0);
                int cellWidth = prop[4];
                int suffix = 0;
                if (type == 0)
                {
                        suffix = 2;
                }
                // The width counts every character of value, commas and backslashes included, plus
                // two extra cells for the suffix when type is 0. Example: "1,234" with cellWidth 5
                // and padding 1 gives (5 + 2) * 6 - 1 = 41.
                int w = (StringEx.Length(value) + suffix) * (cellWidth + padding) - padding;
                int startX = x;
                // 右詰の場合は位置調整
                if ((anchor & 2) != 0)
                {
                        x -= w / 2;
                }
                else if ((anchor & 4) != 0)
                {
                        x -= w;
                }
                for (int i = 0; i < StringEx.Length(value); i++)
                {
                        char c = StringEx.CharAt(value, i);
                        // Backslash and comma characters take no step in this pass; only digits
                        // are drawn, each one pixel left of x.
                        if (c == '\\')
                        {
                                continue;
                        }
                        if (c == ',')
                        {
                                continue;
                        }
                        apdat_.resCom_.DrawSeb(g, x - 1, y, seb, c - '0');
                        x += cellWidth + padding;
                }
                if (type == 0)
                {
                        // Type 0 draws suffix frame 12 just after the last digit, then rewinds x
                        // and redoes the alignment so the comma pass lines up with the digits.
                        apdat_.resCom_.DrawSeb(g, x, y, seb, 12);
                        x = startX;
                        w = (StringEx.Length(value) + 2) * (cellWidth + padding) - padding;
                        // 右詰の場合は位置調整
                        if ((anchor & 2) != 0)
                        {
                                x -= w / 2;
                        }
                        else if ((anchor & 4) != 0)
                        {
                                x -= w;
                        }
                        // x advances only on digits here, so a comma is drawn where the next digit
                        // was drawn, five pixels lower. In "1,234" the comma sits at the second
                        // digit's position, x + 5.
                        for (int i = 0; i < StringEx.Length(value); i++)
                        {
                                char c = StringEx.CharAt(value, i);
                                if (c == '\\')
                                {
                                        continue;
                                }
                                if (c == ',')
                                {
                                        apdat_.resCom_.DrawSeb(g, x - 1, y + 6 - 1, seb, 11);
                                }
                                else
                                {
                                        x += cellWidth + padding;
                                }
                        }
                }
                return w;
        }
        /// <summary>
        /// Compresses src, prefixes the compressed bytes with their 8-byte CRC64, encrypts the
        /// whole buffer in place with enc_key, and returns it as Base64 text.
        /// </summary>
        public static string PasswordEncode(byte[] src)
        {
                sbyte[] enc_key = new sbyte[]{
                0x00,
                0x00,
                0x00,
                0x00,
                0x00,
                0x00
        };
                // The checksum covers the compressed bytes, not src, and occupies bytes 0 to 7 of
                // the buffer.
                byte[] tmp = Compressor.Compress(src);
                src = new byte[tmp.Length + 8];
                JSystem.Arraycopy(EncodeUtil.LongToByteAry(CRC64.GetValue(tmp), true), 0, src, 0, 8);
                JSystem.Arraycopy(tmp, 0, src, 8, tmp.Length);
                Encrypter.Encode(src, enc_key);
                return Base64.Encode(src);
        }
        /// <summary>
        /// Reverses PasswordEncode: Base64-decodes, decrypts in place, checks the 8-byte checksum
        /// against the rest, and expands it. Returns null when the checksum fails. Input that
        /// decodes to fewer than 8 bytes gives a negative array length, which throws.
        /// </summary>
        public static byte[] PassworDecode(string src)
        {
                sbyte[] enc_key = new sbyte[]{
                0x00,
                0x00,
                0x00,
                0x00,
                0x00,
                0x00
        };
                byte[] ans = Base64.Decode(src);
                Encrypter.Decode(ans, enc_key);
                byte[] l_decrc_blockData = new byte[ans.Length - 8];
                bool l_crcMatch = false;
                // Reads the stored checksum with the byte-order flag false and then true, and
                // accepts whichever one matches the data's CRC64.
                for (int i = 0; i < 2; i++)
                {
                        long l_encCrcSum = EncodeUtil.ByteAryToLong(ans, i == 1);
                        JSystem.Arraycopy(ans, 8, l_decrc_blockData, 0, l_decrc_blockData.Length);
                        if (CRC64.GetValue(l_decrc_blockData) == l_encCrcSum)
                        {
                                l_crcMatch = true;
                                break;
                        }
                }
                if (!l_crcMatch)
                {
                        return null;
                }
                return Compressor.Expand(l_decrc_blockData);
        }
        /// <summary>
        /// Serializes carried-over progress into fixed sysSave_.bins slots, each as an int count
        /// followed by one value per entry, then persists them with SaveSystem. LoadNextGame reads
        /// the slots back with the same layout.
        /// </summary>
        public void SaveNextGame()
        {
                // 発見済み図鑑リスト
                ByteArrayOutputStream baos = new ByteArrayOutputStream();
                StreamUtil.WriteInt(baos, enemyList_.Length);
                for (int i = 0; i < enemyList_.Length; i++)
                {
                    // Per-enemy byte: 1 when found, but 2 when isCapture_ is 0, which overrides 1;
                    // otherwise 0.
                    sbyte find_ = 0;
                    // 発見フラグと表示情報フラグを２ビットに圧縮して保存
                    if (enemyList_[i].IsFind())
                    {
                        find_ = 1;
                    }
                    if (enemyList_[i].isCapture_ == 0)
                    {
                        find_ = 2;
                    }
                    StreamUtil.WriteByte(baos, find_);
                }
                sysSave_.bins[9] = baos.ToByteArray();
                baos = null;
                // サバイバルレベル
                baos = new ByteArrayOutputStream();
                StreamUtil.WriteInt(baos, survivalList_.Length);
                for (int i = 0; i < survivalList_.Length; i++)
                {
                    // Levels, counts and flags are stored as single signed bytes, so only values
                    // from -128 to 127 survive unchanged.
                    StreamUtil.WriteByte(baos, (sbyte)survivalList_[i].GetLv());
                }
                sysSave_.bins[1] = baos.ToByteArray();
                baos = null;
                // トロフィー
                baos = new ByteArrayOutputStream();
                StreamUtil.WriteInt(baos, trophyList_.Length);
                for (int i = 0; i < trophyList_.Length; i++)
                {
                    StreamUtil.WriteByte(baos, (sbyte)trophyList_[i].find_);
                }
                sysSave_.bins[2] = baos.ToByteArray();
                baos = null;
                // 消費アイテム
                baos = new ByteArrayOutputStream();
                StreamUtil.WriteInt(baos, consList_.Length);
                for (int i = 0; i < consList_.Length; i++)
                {
                    StreamUtil.WriteByte(baos, (sbyte)consList_[i].GetNum());
                }
                sysSave_.bins[3] = baos.ToByteArray();
                baos = null;
                // 装備
                baos = new ByteArrayOutputStream();
                StreamUtil.WriteInt(baos, equipList_.Length);
                for (int i = 0; i < equipList_.Length; i++)
                {
                    StreamUtil.WriteByte(baos, (sbyte)equipList_[i].GetNum());
                }
                sysSave_.bins[4] = baos.ToByteArray();
                baos = null;
                // 増改築
                baos = new ByteArrayOutputStream();
                StreamUtil.WriteInt(baos, rebuildList_.Length);
                for (int i = 0; i < rebuildList_.Length; i++)
                {
                    StreamUtil.WriteByte(baos, rebuildList_[i].find_);
                }
                sysSave_.bins[8] = baos.ToByteArray();
                baos = null;
                // 設計図
                baos = new ByteArrayOutputStream();
                Vector v = player_.GetMaster();
                StreamUtil.WriteInt(baos, v.Size());
                for (int i = 0; i < v.Size(); i++)
                {
                    short[] s = (short[])v.ElementAt(i);
                    Lib.WriteShortArray(baos, s);
                }
                sysSave_.bins[5] = baos.ToByteArray();
                baos = null;
                // Slot 6 stores the ids of force members whose GetForceID() is below 3, preceded
                // by how many there are.
                baos = new ByteArrayOutputStream();
                Vector stv = player_.GetForce();
                Vector list = new Vector();
                for (int i = 0; i < stv.Size(); i++)
                {
                    Enemy en = (Enemy)stv.ElementAt(i);
                    if (en.GetForceID() < 3)
                    {
                        list.AddElement(en);
                    }
                }
                StreamUtil.WriteInt(baos, list.Size());
                for (int i = 0; i < list.Size(); i++)
                {
                    Enemy en = (Enemy)list.ElementAt(i);
                    StreamUtil.WriteInt(baos, en.id_);
                }
                sysSave_.bins[6] = baos.ToByteArray();
                baos = null;
                // スタート時のイベント
                baos = new ByteArrayOutputStream();
                // Event flags are stored inverted: 0 means flag 10 or 12 was on.
                StreamUtil.WriteByte(baos, player_.CheckEventFlag(10) ? (sbyte)0 : (sbyte)1);
                StreamUtil.WriteByte(baos, player_.CheckEventFlag(12) ? (sbyte)0 : (sbyte)1);
                sysSave_.bins[7] = baos.ToByteArray();
                baos = null;
                baos = new ByteArrayOutputStream();
                StreamUtil.WriteInt(baos, equipList_.Length);
                for (int i = 0; i < equipList_.Length; i++)
                {
                    StreamUtil.WriteByte(baos, (sbyte)equipList_[i].strengthen_);
                }
                sysSave_.bins[10] = baos.ToByteArray();
                baos = null;
                baos = new ByteArrayOutputStream();
                Vector mhis = apdat_.player_.marketHistory_;
                StreamUtil.WriteInt(baos, mhis.Size());
                for (int i = 0; i < mhis.Size(); i++)
                {
                    StreamUtil.WriteString(baos, (string) mhis.ElementAt(i));
                }
                sysSave_.bins[11] = baos.ToByteArray();
                baos = null;
                baos = new ByteArrayOutputStream();
                // Slot 13 holds whatever MyBilling serializes for its carry-over consume
                // information.
                system.billing.MyBilling.GetInstance().SerializeV3HikitsugiConsumeInfo(baos);
                sysSave_.bins[13] = baos.ToByteArray();
                baos.Close();
                baos = new ByteArrayOutputStream();
                StreamUtil.WriteInt(baos, apdat_.installList_.Length);
                for (int i = 0; i < apdat_.installList_.Length; i++)
                {
                    // Slot 14 stores one long per install entry, the value held in its getTime_.
                    StreamUtil.WriteLong(baos, apdat_.installList_[i].getTime_.Get());
                }
                sysSave_.bins[14] = baos.ToByteArray();
                baos = null;
            // 記録
            SaveSystem();
        }
        /// <summary>
        /// Restores the slots written by SaveNextGame into the current lists and player. Each list
        /// loop stops at the smaller of the stored count and the current list length, so extra
        /// stored entries are left unread and missing ones leave items unchanged.
        /// </summary>
        public void LoadNextGame()
        {
                ByteArrayInputStream @is = null;
                int len = 0;
                // 発見済み図鑑リスト
                if (0 < sysSave_.bins[9].Length)
                {
                    @is = new ByteArrayInputStream(sysSave_.bins[9]);
                    len = StreamUtil.ReadInt(@is);
                    for (int i = 0; i < len && i < enemyList_.Length; i++)
                    {
                        sbyte find_ = StreamUtil.ReadByte(@is);
                        // 発見フラグと表示情報フラグを２ビットに圧縮して以前に保存したので展開
                        if (find_ == 1)
                        {
                            enemyList_[i].otherFind_ = 0;
                        }
                        if (find_ == 2)
                        {
                            enemyList_[i].isCapture_ = 0;
                        }
                    }
                    @is = null;
                }
                // サバイバルレベル
                @is = new ByteArrayInputStream(sysSave_.bins[1]);
                len = StreamUtil.ReadInt(@is);
                for (int i = 0; i < len && i < survivalList_.Length; i++)
                {
                    survivalList_[i].SetLv(StreamUtil.ReadByte(@is));
                }
                @is = null;
                // トロフィー
                @is = new ByteArrayInputStream(sysSave_.bins[2]);
                len = StreamUtil.ReadInt(@is);
                for (int i = 0; i < len && i < trophyList_.Length; i++)
                {
                    trophyList_[i].find_ = StreamUtil.ReadByte(@is);
                }
                @is = null;
                // 消費アイテム
                @is = new ByteArrayInputStream(sysSave_.bins[3]);
                len = StreamUtil.ReadInt(@is);
                for (int i = 0; i < len && i < consList_.Length; i++)
                {
                    // Consumables and equipment go through Add, so the stored counts are added to
                    // whatever the lists already hold.
                    consList_[i].Add(StreamUtil.ReadByte(@is));
                }
                @is = null;
                // 装備
                @is = new ByteArrayInputStream(sysSave_.bins[4]);
                len = StreamUtil.ReadInt(@is);
                for (int i = 0; i < len && i < equipList_.Length; i++)
                {
                    equipList_[i].Add(StreamUtil.ReadByte(@is));
                }
                @is = null;
                // 増改築
                @is = new ByteArrayInputStream(sysSave_.bins[8]);
                len = StreamUtil.ReadInt(@is);
                for (int i = 0; i < len && i < rebuildList_.Length; i++)
                {
                    rebuildList_[i].find_ = StreamUtil.ReadByte(@is);
                }
                @is = null;
                // 設計図
                @is = new ByteArrayInputStream(sysSave_.bins[5]);
                len = StreamUtil.ReadInt(@is);
                for (int i = 0; i < len; i++)
                {
                    // Stored blueprints are appended to the master list, and event flag 7 is
                    // turned on when at least one was stored.
                    player_.GetMaster().AddElement(Lib.ReadShortArray(@is));
                }
                if (0 < len)
                {
                    player_.EventFlagOn(7);
                }
                @is = null;
                // スタート時のイベント
                @is = new ByteArrayInputStream(sysSave_.bins[7]);
                // A stored 0 turns the matching event flag on, mirroring the inverted write in
                // SaveNextGame.
                if (StreamUtil.ReadByte(@is) == 0)
                {
                    player_.EventFlagOn(10);
                }
                if (StreamUtil.ReadByte(@is) == 0)
                {
                    player_.EventFlagOn(12);
                }
                @is = null;
                @is = new ByteArrayInputStream(sysSave_.bins[10]);
                len = StreamUtil.ReadInt(@is);
                for (int i = 0; i < len && i < equipList_.Length; i++)
                {
                    equipList_[i].strengthen_ = StreamUtil.ReadByte(@is);
                }
                @is = null;
                @is = new ByteArrayInputStream(sysSave_.bins[11]);
                len = StreamUtil.ReadInt(@is);
                // The history is rebuilt from scratch, and any entry matching a purchase's
                // developer payload is then replaced by that purchase's product ID at the same
                // index.
                apdat_.player_.marketHistory_ = new Vector();
                for (int i = 0; i < len; i++)
                {
                    apdat_.player_.marketHistory_.AddElement(StreamUtil.ReadString(@is));
                }
                for (int i = 0; i < apdat_.player_.marketHistory_.Size(); i++)
                {
                    string productId = (string)apdat_.player_.marketHistory_.ElementAt(i);
                    string v2 = GetMarketProductId(productId);
                    if (v2 == null)
                    {
                        continue;
                    }
                    // Removing and reinserting at i keeps the list order and length, so the loop
                    // index stays valid.
                    apdat_.player_.marketHistory_.RemoveElementAt(i);
                    apdat_.player_.marketHistory_.InsertElementAt(v2, i);
                    if (Config.PRINT)
                    {
                        Lib.Log("#### v2 productId/payload" + v2 + "/" + productId);
                    }
                }
                @is = null;
                // MyBilling
                system.billing.MyBilling.GetInstance().DeserializeV3HikitsugiConsumeInfo(sysSave_.bins[13]);
                @is = new ByteArrayInputStream(sysSave_.bins[14]);
                len = StreamUtil.ReadInt(@is);
                for (int i = 0; i < apdat_.installList_.Length && i < len; i++)
                {
                    Install ins = apdat_.installList_[i];
                    // Restores the stored time, and entries that IsGet then reports as obtained
                    // have new_ cleared.
                    ins.getTime_.Set(StreamUtil.ReadLong(@is));
                    if (ins.IsGet())
                    {
                        ins.new_ = 0;
                    }
                }
        }
        /// <summary>
        /// Returns the product ID of the first market purchase whose developer payload equals the
        /// argument, or null when none match.
        /// </summary>
        public static string GetMarketProductId(string V2developerPayload)
        {
                Market market = Market.GetInstance();
                Vector<Market.PurchaseSaveData> hikitsuguList = market.GetPurchaseList();
                for (int i = 0; i < hikitsuguList.Size(); i++)
                {
                    Market.PurchaseSaveData psd = hikitsuguList.ElementAt(i);
                    if (psd.developerPayload_.Equals(V2developerPayload))
                    {
                        return psd.productID_;
                    }
                }
                return null;
        }
        /// <summary>
        /// Compares by reference, not Equals, and returns -1 when either argument is null or no
        /// element is the same object.
        /// </summary>
        public static int IndexOf(object[] ary, object obj)
        {
                if (ary == null || obj == null)
                {
                    return -1;
                }
                for (int i = 0; i < ary.Length; i++)
                {
                    if (ary[i] == obj)
                    {
                        return i;
                    }
                }
                return -1;
        }
        public static bool SendMail(string address, string subject, string body)
        {
                return true;
        }
        /// <summary>
        /// Draws every part of a sprite frame at size width by height. A width or height of -1 uses
        /// the part's own size. The same size is applied to every part.
        /// </summary>
        public void DrawSebScale(Graphics g, int x, int y, Seb seb, int frame, int width, int height)
        {
                ResourceManager rm_ = seb.GetManager();
                int[][] spries = seb.GetSprites(frame);
                foreach (int[] s in spries)
                {
                        // Parts whose image index s[1] is negative are skipped; s[2] to s[5] give
                        // the source rectangle, and s[6] and s[7] the offset from x, y.
                        if (s[1] < 0)
                        {
                                continue;
                        }
                        int w = width;
                        int h = height;
                        if (w == -1)
                        {
                                w = s[4];
                        }
                        if (h == -1)
                        {
                                h = s[5];
                        }
                        Image i = rm_.img[s[1]];
                        g.DrawScaledImage(i, x + s[6], y + s[7], w, h, s[2], s[3], s[4], s[5]);
                }
        }
        public static bool CallIntroduction(int mode)
        {
                // Uses a fixed title and no extra text.
                return CallTwitter("お友達にこのアプリを紹介", string.Empty, mode);
        }
        public static bool CallTwitter(string title, string text, int mode)
        {
            // Puts a fixed promotional message with a download link before text, then opens the
            // mail composer. Returns true whether or not a mail is sent.
            text = "無料「開拓ｻﾊﾞｲﾊﾞﾙ島 for Android」はココからDLできるよ\nhttp://app.example/friend/?gm=79&dl=store\n\n" + text;
            IApplication app = IApplication.GetCurrentApp();
            native.AppPlugin.LaunchMailer(title, text);
            return true;
        }
        /// <summary>
        /// Queues the purchase as an object pair, the item and an int array {type, id}, on
        /// purchaseItemEvent_ for later handling.
        /// </summary>
        public void MarketCallBack(MarketConvert.MarketConvertData item, int type, int id)
        {
            if (Config.DEBUG)
            {
                Log.Info("AppData.marketCallBack() :購入イベントに[ " + item.GetName() + " ]が追加されました", null);
            }
            purchaseItemEvent_.Add(new object[]{
            item,
            new int[]{ type, id }
        });
        }
        /// <summary>
        /// Returns the current day of the month in the time zone chosen by GetCalendarTimeZone.
        /// </summary>
        public int GetRealDate()
        {
                JCalendar cal = GetCalendar(ClockTime.GetTime());
                return cal.Get(JCalendar.DATE);
        }
        public long GetTimeSec()
        {
                // Integer division drops the milliseconds.
                return ClockTime.GetTime() / 1000L;
        }
        /// <summary>
        /// The first call stores the device's default zone ID in sysSave_.strs[12]. Later calls
        /// rebuild the zone from that stored ID, so results keep the first-seen zone even if the
        /// device setting changes.
        /// </summary>
        public JTimeZone GetCalendarTimeZone()
        {
                if (sysSave_.strs[12] == null || StringEx.Length(sysSave_.strs[12]) <= 0)
                {
                    JTimeZone nowTimeZone = JTimeZone.GetDefault();
                    sysSave_.strs[12] = nowTimeZone.GetID();
                    if (Config.DEBUG)
                    {
                        Lib.Log("---- time zone=" + sysSave_.strs[12] + " -----");
                    }
                    return nowTimeZone;
                }
                JTimeZone timeZone = JTimeZone.GetTimeZone(sysSave_.strs[12]);
                return timeZone;
        }
        /// <summary>
        /// Builds a calendar for ms in the stored zone. It goes through the shared date_ field, so
        /// it is not safe to call from several threads at once.
        /// </summary>
        public JCalendar GetCalendar(long ms)
        {
                JCalendar calendar = JCalendar.GetInstance();
                calendar.SetTimeZone(GetCalendarTimeZone());
                date_.SetTime(ms);
                calendar.SetTime(date_);
                return calendar;
        }
        /// <summary>
        /// Returns how many seconds from now until the next 04:00 after time sec. Example: if sec
        /// is now and it is 23:00, the target is 04:00 tomorrow, which gives 18000.
        /// </summary>
        public long GetNextDay4HourSec(long sec)
        {
                // nextマジックナンバーは4時
                long ret = this.GetNextDay4Hour(sec).GetTimeInMillis() / 1000L;
                return ret - GetTimeSec();
        }
        /// <summary>
        /// Returns the same day at 04:00:00 when time's hour is 0 to 3, and otherwise the next day
        /// at 04:00:00. Exactly 04:00 already counts as past, so it moves to the next day. Adding
        /// one to d at the end of a month relies on the calendar rolling the date over into the
        /// next month.
        /// </summary>
        public JCalendar GetNextDay4Hour(long time)
        {
                JCalendar c = apdat_.GetCalendar(time * 1000L);
                int y = c.Get(JCalendar.YEAR);
                int m = c.Get(JCalendar.MONTH);
                int d = c.Get(JCalendar.DATE);
                int h = c.Get(JCalendar.HOUR_OF_DAY);
                int wd = c.Get(JCalendar.DAY_OF_WEEK);
                // マジックナンバーは4時
                if (0 <= h && h < 4)
                {
                    c.Set(y, m, d, 4, 0, 0);
                }
                else
                {
                    c.Set(y, m, d + 1, 4, 0, 0);
                }
                return c;
        }
        /// <summary>
        /// Returns 0 when there is no player; otherwise returns the player's GOLD research points.
        /// </summary>
        public int GetTicketNum()
        {
                if (player_ == null)
                {
                    return 0;
                }
                return apdat_.player_.GetResearchPoint(Player.POINT.GOLD);
        }
        /// <summary>
        /// Adds add GOLD research points and returns the new total, or 0 when there is no player.
        /// </summary>
        public int AddTicket(int add, int addType, SubForm.GET_COIN_TYPE eGetCoinType)
        {
                if (player_ == null)
                {
                    return 0;
                }
                apdat_.player_.AddResearchPoint(addType, Player.POINT.GOLD, add, eGetCoinType);
                form.FormManager fm = form.FormManager.GetInstance();
                // When another form is on top, the game form's offscreen image is reset and all
                // forms are redrawn, so the screen underneath shows the new total.
                if ((object)fm.GetTopForm() != (object)frmGame_)
                {
                    frmGame_.ResetOffscreen();
                    fm.DrawAllForms();
                }
                return apdat_.player_.GetResearchPoint(Player.POINT.GOLD);
        }
        /// <summary>
        /// Does the same payload-to-product-ID lookup as GetMarketProductId, as a private instance
        /// method.
        /// </summary>
        private string GetDeveloperPayloadToProductToProductID(string payload)
        {
                Market market = Market.GetInstance();
                Vector<Market.PurchaseSaveData> hikitsuguList = market.GetPurchaseList();
                for (int i = 0; i < hikitsuguList.Size(); i++)
                {
                    Market.PurchaseSaveData psd = hikitsuguList.ElementAt(i);
                    if (psd.developerPayload_.Equals(payload))
                    {
                        return psd.productID_;
                    }
                }
                return null;
        }
        public static bool IsJapaneseStyle()
        {
                string s = Language.GetLanguageCode();
                if (s == null)
                {
                    return false;
                }
                // Matches any code starting with ja, zh or ko, ignoring case, so "ja_JP" and
                // "ZH-tw" return true and "en" returns false.
                if (!System.Text.RegularExpressions.Regex.IsMatch(s, "^(ja|zh|ko)", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                {
                    return false;
                }
                return true;
        }
        public static bool IsKO()
        {
                string s = Language.GetLanguageCode();
                if (s == null)
                {
                    return false;
                }
                // Only an exact, case-sensitive "ko" counts, so "ko-KR" returns false.
                if (s.Equals("ko"))
                {
                    return true;
                }
                return false;
        }
}
}
