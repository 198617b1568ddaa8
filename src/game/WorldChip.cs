/*
 * Holds one world-map tile: its grid position packed into a short, its precomputed isometric draw
 * position, and the model, height, island and parent flag read from one comma-separated record.
 * Model and island lookups index the shared AppData lists, whose instance the coordinate
 * constructor caches in a static field.
 */
using ext.util;
using kairo.unity.ui;
using main;
using StringUtil=kairo.unity.util.StringUtil;
using data;

namespace game {

    // ================================================================
    /**	
     * ワールドマップの地域データ
     *
     */
    public class WorldChip {
        //==========================================================================
        // 変数
        //==========================================================================
        private static AppData apdat_ = null;

        /** 都市アドレス	address_ = (yi<<8)+xi;*/
        private short address_;

        /** 地域モデルID */
        public int modelId_;

        /** 地域の高さ */
        public sbyte height_;
        /** 島所属島ID */
        public int islandID_;
        /** 地域親子関係 */
        public sbyte areaParent_;

        public int				drawX_;
        public int				drawY_;
        public int[]			clip_;

        //==========================================================================
        // メソッド
        //==========================================================================
        public WorldChip() { }
        public WorldChip(int xi, int yi) {
            if ( apdat_ == null ) apdat_ = AppData.GetInstance();
			
            // Only the low 8 bits of each coordinate are kept, x in the low byte and y in the high
            // byte, so (3,1) packs to 0x0103.
            address_ = (short)((0x00ff & xi) | (0xff00 & (yi<<8)));

            // Same projection as WorldMap.GetIsometricX/Y: chip (3,1) draws at (20,20).
            drawX_	= GetAX() * 10 - GetAY() * 10;
            drawY_	= GetAY() *  5 + GetAX() *  5;

        }
        public int GetAX() { return address_ & 0xff;}
        /// <summary>
        /// The short widens to int before masking, so rows 128 to 255 still come back as positive
        /// values.
        /// </summary>
        public int GetAY() { return (address_ & 0xff00) >> 8;}
        public int GetDrawX() { return drawX_;}
        public int GetDrawY() { return drawY_;}

        /**
         * ワールドマップチップのデータ
         * @param String データ
         */
        public void UnPack(string s) {
            // Fields are read in a fixed order: model id, height, island id, parent flag.
            StringArrayStream stream = new StringArrayStream(s, ",");
            // モデルID
            modelId_ = stream.GetInt();
            height_ = stream.GetByte();
            islandID_ = stream.GetInt();
            areaParent_ = stream.GetByte();
        }

        public WorldChipModel GetModel() {
            if (modelId_ == -1) return null;
            return apdat_.worldChipModelList_[modelId_];
        }

        public Island GetIsland() {
            if ( islandID_ == -1 ) return null;
            return apdat_.islandList_[islandID_];
        }

        //相対アドレス選択可能判定
        public bool IsSelect(bool seaCheck) {
            Island il = GetIsland();
            if ( il != null ) {
                if ( seaCheck ) {
                    if ( GetModel().sea_ == 0 ) return false;
                }
                // Selectable only when the chip has an island and neither hide flag of that island
                // is 0. With seaCheck, a model whose sea_ is 0 is refused first. Chips without an
                // island return false.
                return !(il.hide_ == 0 || il.hideSea_ == 0);
            }
            return ( il != null );
        }
    }
}
