/*
 * Keeps the world map as a grid of WorldChip rows and provides its loading, drawing, coordinate
 * conversion and route search. UnPack builds the grid from text and then calls UpdataMapInfo,
 * which recomputes the visible bounding box and the parent, port and home-island indexes that the
 * lookup methods scan. Draw queues game objects or paints an offscreen layer, and DrawAll paints
 * every chip directly. GetRouteMap runs a best-first search over the grid whose step rules come
 * from c3Type_, reusing one node array and one ring-buffer queue across calls. Several helpers
 * return shared arrays that their next call overwrites.
 */
using java.lang;
using java.util;
using ext.util;
using main;
using kairo.unity.ui;
using StringUtil=kairo.unity.util.StringUtil;
using data;

namespace game {

    // ================================================================
    /**
     * ワールドマップ
     *
     */
    public class WorldMap {

        //==========================================================================
        // 変数
        //==========================================================================

        private static AppData apdat_ = null;

        /** チップサイズ X */
        public const int CHIP_W = 20;
        /** チップサイズ Y */
        public const int CHIP_H = 9;
        /** マップサイズ X */
        public const int SIZE_W = 20;
        /** マップサイズ Y */
        public const int SIZE_H = 9;

        /** ステップ X */
        public const int STEP_X = 10;
        /** ステップ Y */
        public const int STEP_Y = 5;

        /** ワールドマップタイル情報 */
        public WorldChip[][]	mapchips_;
        /** 高さ一覧 */
        public static readonly int[] heightList = { 0, 2, 4, 6, 8, 9 };
        /** 移動コストタイプ（デフォルト） */
        public const int C3TYPE_DEFAULT = 1;
        /** 移動コストタイプ（強制一律） */
        public const int C3TYPE_FORCE = 2;
        /** 移動コストタイプ(海上) */
        public const int C3TYPE_SEA = 4;
        /** 移動コストタイプ(空中) */
        public const int C3TYPE_SKY = 8;
        /** 移動コストタイプ(陸路) */
        public const int C3TYPE_ROAD = 0x10;
        /** 移動コストタイプ(鉄道) */
        public const int C3TYPE_RAIL = 0x20;
        /** 移動コストタイプ */
        public int	c3Type_;

        /** 移動コストによる迂回要素 */
        public int	c3xi_;
        /** 移動コストによる迂回要素 */
        public int	c3yi_;

        /** 親画面状態で 1マス移動するのに必要なコスト */
        public const int ONE_STEP_COST = 10;

        /** 表示エリア左上X座標 */
        public int viewX_;
        /** 表示エリア左上Y座標 */
        public int viewY_;
        /** 表示エリア幅 */
        public int viewW_;
        /** 表示エリア高さ */
        public int viewH_;

        /** 先頭地域結合座標X */
        public int mapBBoxX_;
        /** 先頭地域結合座標Y */
        public int mapBBoxY_;
        /** 先頭地域結合座標の幅 */
        public int mapBBoxW_;
        /** 先頭地方結合座標の高さ */
        public int mapBBoxH_;

        /** 親地域一覧 */
        public Vector	parentChips_			= new Vector();

        /** 港地域一覧 */
        public Vector	portChips_				= new Vector();

        /** ワールドマップの基準島 */
        public WorldChip	homeIslandChip_;

        /// <summary>
        /// GetCellLocation, GetIsometric and GetCellCenter return these arrays themselves, so a
        /// caller must copy the two values before calling the same method again.
        /// getIsometricView_tmp belongs to each instance, while the other two are shared by all
        /// maps.
        /// </summary>
        private static int[]	getCellLocation_tmp	= new int[2];
        private int[] getIsometricView_tmp			= new int[2];
        private static int[]	getCellCenter_tmp	= new int[2];

        /// <summary>
        /// Search nodes indexed [y][x], eight ints each: cost, estimate, own x and y, predecessor x
        /// and y, processed flag and in-queue flag. The array is allocated on the first search with
        /// the grid size at that time and is handed to callers as is.
        /// </summary>
        private int[][][]	routeMap_;

        /// <summary>
        /// Ring buffer of node references kept sorted by ascending estimate (node[1]).
        /// routeQueueIndex_ is the head slot and routeQueueSize_ the count, and positions wrap
        /// modulo 256.
        /// </summary>
        private int[][]		routeQueue_		= new int[ 256 ][];
        private int			routeQueueIndex_;
        private int			routeQueueSize_;

        //==========================================================================
        // メソッド
        //==========================================================================
        public WorldMap() {
            if ( apdat_ == null ) apdat_	= AppData.GetInstance();
        }

        /**
         * データ展開
         * @param String データ
         */
        public void UnPack(string dat) {
            // The first text line is the header "version,rows,columns", and each following line is
            // one chip record, row by row. For the header "v,2,3", records 1 to 3 form row 0 and
            // records 4 to 6 form row 1.
            var sa			= StringUtil.Split(dat, "\n");
			
            string[] tsa	= StringUtil.Split( sa[ 0 ], ",");
			
            string ver		= tsa[ 0 ];
            int ynum		= JInteger.ParseInt(tsa[1]);
            int xnum		= JInteger.ParseInt(tsa[2]);
			
            mapchips_		= new WorldChip[ ynum ][];

            int cindex		= 1;
			
            for (int yi=0; yi<ynum; yi++) {
                mapchips_[ yi ]	= new WorldChip[ xnum ];
                for (int xi=0; xi<xnum; xi++) {
                    mapchips_[yi][xi] = new WorldChip(xi,yi);
                    // cindex only advances, so the text needs at least rows times columns records
                    // after the header.
                    mapchips_[yi][xi].UnPack(sa[cindex++]);
                }
            }

            // The bounding box, the view and the parent, port and home lists all derive from the
            // freshly built grid, so they are rebuilt here.
            UpdataMapInfo();
        }

        /**
         * マップチップ描画
         * @param CTCGraphics g グラフィックス
         * @param int ofX X座標オフセット
         * @param int ofY Y座標オフセット
         * @param WorldChip cursor カーソル地点
         * @param boolean offscreen オフスクリーンかどうか
         * @param boolean parentArea 親地域を描くかどうか
         */
        public void Draw(Graphics g, int ofX, int ofY, WorldChip cursor, bool offscreen, bool parentArea) {
            // The cursor highlights its island only when it sits on a chip whose island is
            // selectable without the sea check. This value is computed once for the whole pass.
            bool cursorIsland = cursor != null && cursor.GetIsland() != null && cursor.IsSelect(false);

            for (int yi=0; yi<this.mapchips_.Length; yi++) {
                for (int xi=0; xi<this.mapchips_[yi].Length; xi++) {
                    WorldChip chip = this.mapchips_[yi][xi];
                    Island island = chip.GetIsland();
                    WorldChipModel model	= chip.GetModel();

                    int xd	= chip.GetDrawX() + ofX;
                    int yd	= chip.GetDrawY() + ofY;
                    int hp	= 0;
                    int hh	= 0;

                    // Raising a chip works like this: height 2 gives hh 4 and hp 2, so yd moves up
                    // 4, while yd+4+hh+hp still equals the unraised y plus 4 plus 2. heightList is
                    // indexed by height_, so height_ must be 0 to 5. The offscreen layer ignores
                    // height.
                    if (chip.height_ != 0 && !offscreen) {
                        hh += heightList[chip.height_];
                        yd -= hh;
                        hp += chip.height_;
                    }

                    // The model flags use 0 as set, so sea_ 0 marks sea. Hidden islands are
                    // skipped. Sea-hidden islands are drawn as sea, and so are road or railroad
                    // chips whose player event flag (2 for road_, 3 for railroad_) is not set.
                    bool sea_	= model.sea_ == 0;
                    if (island != null) {
                        if (island.IsHide()) continue;
                        if (island.IsHideSea()) sea_=true;
                    }
                    if (model.road_ == 0 && !apdat_.player_.CheckEventFlag(2)) sea_=true;
                    if (model.railroad_ == 0 && !apdat_.player_.CheckEventFlag(3)) sea_=true;

					
                    if (sea_) {
                        if (offscreen) {
                            // オフスクリーン
                            apdat_.resWorldChip_.DrawSeb(	g, xd, yd,
                                                          apdat_.worldChipModelList_[WorldChipModel.SEA_INDEX].seb_);
                        }
                        else {
                            // Onscreen sea chips only queue the parent-area marker for chips of
                            // the cursor's island. The sea sprite itself is painted only in the
                            // offscreen pass.
                            if (parentArea) {
                                if (cursorIsland && cursor.islandID_ == chip.islandID_) {
                                    int icon	= 19;	// ワールドマップ親エリア
                                    if (chip.areaParent_ == 0) icon = 20;	// ワールドマップ親島
                                    apdat_.InsertGameObject(0, 4, 0,
                                                yd+4+hh+hp+5, icon, apdat_.resGame_.seb[icon].GetCurFrame(),
                                                xd, yd);
                                }
                            }

                        }
                    }
                    else {
                        // The offscreen land layer paints only flat chips that are neither road
                        // nor railroad and whose sprite bounding rect spans exactly CHIP_H between
                        // its entries 1 and 3.
                        if (offscreen) {
                            // オフスクリーン
                            if (chip.height_ == 0 && model.road_ != 0 && model.railroad_ != 0) {
                                int[] seb =	apdat_.resWorldChip_.seb[ model.seb_ ].GetBoundingRect();
                                if ((seb[ 3 ] - seb[ 1 ]) == CHIP_H) {
                                    apdat_.resWorldChip_.DrawSeb(	g, xd, yd,
                                                                 model.seb_);
                                }
                            };
                        }
                        else {
						
                            // Raised chips queue two objects with the same fourth argument: the
                            // height base (sprite 0, frame height_) and then the model sprite.
                            if (chip.height_ != 0) {
                                apdat_.InsertGameObject(0, 8, 0, yd+4+hh+hp, 0, chip.height_, xd, yd);
                                apdat_.InsertGameObject(0, 8, model.id_, yd+4+hh+hp, model.seb_, 0, xd, yd);
                            }
                            else if (model.road_ == 0 || model.railroad_ == 0) {
                                // 道以外は海に挿げる
                                hh = heightList[heightList.Length-2];
                                // Road and railroad chips reach this branch only once their event
                                // flag is set. Since their height is 0, hh becomes heightList[4] =
                                // 8, which is used in place of a real raise when computing the
                                // fourth argument.
                                apdat_.InsertGameObject(0, 8, model.id_, yd+4+hh+hp, model.seb_, 0, xd, yd);
                            }
                            else {
                                // 移動可能な道のみ挿げる
                                int[] seb =	apdat_.resWorldChip_.seb[ model.seb_ ].GetBoundingRect();
                                // This complements the offscreen pass: flat sprites taller than
                                // CHIP_H are queued here, since the offscreen pass paints only the
                                // ones exactly CHIP_H tall.
                                if ((seb[ 3 ] - seb[ 1 ]) > CHIP_H) {
                                    apdat_.InsertGameObject(0, 8, model.id_, yd+4+hh+hp,
                                                            model.seb_, 0, xd, yd);
                                }
                            }

                            // 海エリア以外は親地域を挿げる
                            if (model.sea_ != 0 && parentArea) {
                                // Chips of the cursor's island get the parent marker here too,
                                // using the hh computed above, which is 8 for road and railroad
                                // chips.
                                if (cursorIsland && cursor.islandID_ == chip.islandID_) {
                                    int icon	= 19;	// ワールドマップ親エリア
                                    if (chip.areaParent_ == 0) icon = 20;	// ワールドマップ親島
                                    apdat_.InsertGameObject(0, 4, 0,
                                                yd+4+hh+hp+5, icon, apdat_.resGame_.seb[icon].GetCurFrame(), xd, yd);
                                }
                            }

                        }
					
                    }
                }
            }

        }

        /// <summary>
        /// Paints every non-hidden chip straight into g, with no offscreen split and no parent
        /// markers. Height always raises the chip and adds the height base sprite.
        /// </summary>
        public void DrawAll(Graphics g, int ofX, int ofY) {
            for (int yi=0; yi<this.mapchips_.Length; yi++) {
                for (int xi=0; xi<this.mapchips_[yi].Length; xi++) {
                    WorldChip chip = this.mapchips_[yi][xi];
                    Island island = chip.GetIsland();
                    WorldChipModel model	= chip.GetModel();

                    int xd	= chip.GetDrawX() + ofX;
                    int yd	= chip.GetDrawY() + ofY;

                    // Every ClipRect pushed here is popped in both branches below. The
                    // hidden-island continue comes after the push, so it pops the clip before
                    // skipping the tile.
                    if ( chip.clip_ != null ) {
                        // The clip rectangle gets the same ofX/ofY shift as the chip position.
                        g.ClipRect( chip.clip_[ 0 ] + ofX, chip.clip_[ 1 ] + ofY, chip.clip_[ 2 ], chip.clip_[ 3 ], true );
                    }

                    bool sea_	= model.sea_ == 0;
                    if (island != null) {
                        if (island.IsHide()) {
                            if ( chip.clip_ != null ) g.PopClip();
                            continue;
                        }
                        if (island.IsHideSea()) sea_ = true;
                    }
                    if (model.road_ == 0 && !apdat_.player_.CheckEventFlag(2)) sea_=true;
                    if (model.railroad_ == 0 && !apdat_.player_.CheckEventFlag(3)) sea_=true;


                    // Sea chips use the sea model's sprite at their unraised position, whatever
                    // their own model is.
                    if (sea_) {
                        apdat_.resWorldChip_.DrawSeb( g, xd, yd, apdat_.worldChipModelList_[WorldChipModel.SEA_INDEX].seb_);

                        if ( chip.clip_ != null ) g.PopClip();
                    }
                    else {
                        int hh	= 0;
                        if (chip.height_ != 0) {
                            hh	= heightList[chip.height_];
                            yd -=  hh;
                        }
                        if (chip.height_ != 0) {
                            apdat_.resWorldChip_.DrawSeb( g, xd, yd, 0,  chip.height_);
                            apdat_.resWorldChip_.DrawSeb( g, xd, yd, model.seb_,  chip.height_ );
                        }
                        else {
                            apdat_.resWorldChip_.DrawSeb( g, xd, yd, model.seb_,  chip.height_ );
                        }

                        if ( chip.clip_ != null ) g.PopClip();
                    }
                }
            }
        }

        /// <summary>
        /// Draws only the chips that share par's island, shifted so that par's own draw position
        /// lands at (ofX, ofY). For example, the chip one column right of par draws at (ofX+10,
        /// ofY+5). If par has no island, nothing is drawn, because chips without an island are
        /// skipped.
        /// </summary>
        public void DrawIslandGroup( Graphics g, WorldChip par, int ofX, int ofY ) {
            for (int yi=0; yi<this.mapchips_.Length; yi++) {
                for (int xi=0; xi<this.mapchips_[yi].Length; xi++) {
                    WorldChip chip = this.mapchips_[yi][xi];
                    Island island = chip.GetIsland();
                    if ( island == null || par.GetIsland() != island ) continue;

                    int xd	= chip.GetDrawX() - par.GetDrawX() + ofX;
                    int yd	= chip.GetDrawY() - par.GetDrawY() + ofY;

                    if (chip.height_ != 0) {
                        yd -=  heightList[chip.height_];
                        apdat_.resWorldChip_.DrawSeb( g, xd, yd, 0,  chip.height_);
                    }

                    apdat_.resWorldChip_.DrawSeb( g, xd, yd, chip.GetModel().seb_ );
                }
            }
        }

        /**
         * マップデータIndex更新
         */
        public void UpdataMapInfo() {
            // The view box is recomputed first. It depends only on chip positions and island hide
            // state, not on the lists rebuilt below.
            UpdateMapChipView();

            // The lists are replaced rather than cleared, so Vectors handed out earlier keep their
            // old contents.
            parentChips_	= new Vector();
            portChips_		= new Vector();
            homeIslandChip_	= null;
			
            for (int ym=0; ym<mapchips_.Length; ym++) {
                for (int xm=0; xm<mapchips_[ym].Length; xm++) {
                    WorldChip chip	= mapchips_[ym][xm];
                    Island island	= chip.GetIsland();
                    WorldChipModel model	= chip.GetModel();
                    //領土がありそれが基準領土ならそのチップを記憶
                    if ( island != null && island.homeIsland_ == 0 && chip.areaParent_ == 0 ) {
                        homeIslandChip_ = chip;
                    }
                    // Parent chips (areaParent_ 0) and port chips (model port_ 0) are the sets
                    // that GetParentChip, GetPortPoint and GetPortChip search.
                    if ( chip.areaParent_ == 0 ) {
                        parentChips_.AddElement(chip);
                    }
                    if ( model.port_ == 0 ) {
                        portChips_.AddElement(chip);
                    }
                }
            }
        }

        /**
         * マップチップのビューを更新する
         */
        public void UpdateMapChipView() {

            // The extremes start at the opposite ends so that the first visible chip sets them. W
            // and H hold the maximum x and y until they are converted below.
            mapBBoxX_ = int.MaxValue;
            mapBBoxY_ = int.MaxValue;
            mapBBoxW_ = int.MinValue;
            mapBBoxH_ = int.MinValue;

            foreach ( WorldChip[] chips in mapchips_ ) {
                foreach ( WorldChip chip in chips ) {
                    Island island = chip.GetIsland();
                    // Hidden islands are excluded, so the box covers only what is shown.
                    if ( island != null && island.IsHide() ) continue;
                    // Each chip is taken to span 20 left and 10 right of its draw x, and 9 above
                    // and below its draw y.
                    if ( chip.GetDrawX() - 20 < mapBBoxX_ ) { mapBBoxX_ = chip.GetDrawX() - 20; }
                    if ( chip.GetDrawY() - 9 < mapBBoxY_ ) { mapBBoxY_ = chip.GetDrawY() - 9; }
                    if ( mapBBoxW_ < chip.GetDrawX() + 10 ) { mapBBoxW_ = chip.GetDrawX() + 10; }
                    if ( mapBBoxH_ < chip.GetDrawY() + 9 ) { mapBBoxH_ = chip.GetDrawY() + 9; }
                }
            }

            // With one chip at draw (0,0), X=-20, Y=-9, W=10 and H=9 become W=30 and H=18, and
            // then Y=-22, W=70 and H=54. The view is set to exactly this box.
            mapBBoxW_ -= mapBBoxX_;
            mapBBoxH_ -= mapBBoxY_;
            mapBBoxY_ -= 13;
            mapBBoxW_ += 40;
            mapBBoxH_ += 36;

            viewX_	= mapBBoxX_;
            viewY_	= mapBBoxY_;
            viewW_	= mapBBoxW_;
            viewH_	= mapBBoxH_;
        }


        /**
         * 座標から左上を(0.0)とした座標を求める。
         * @param x
         * @param y
         * @return x,y
         */
        public static int[] GetCellLocation(float x, float y) { return GetCellLocation( (int)x, (int)y ); }

        /// <summary>
        /// Inverts the isometric projection. The div offsets keep ix and iy positive for moderately
        /// negative input, so the integer divisions round down instead of toward zero. For example,
        /// the centre (20,10) of cell (1,0) gives ix 1030 and iy 505, so (103-100)/2=1 and
        /// (101-100)/2=0. The result is the shared static buffer.
        /// </summary>
        public static int[] GetCellLocation(int x, int y) {
			
            // 歪み
            var div	= 100;
            var ix	= x + y * 10 / 5 - 10 + 10 * div;
            var iy	= y - x * 5 / 10 + 5 + 5 * div;
			
            getCellLocation_tmp[0]	= ((ix / 10) - div) / 2;
            getCellLocation_tmp[1]	= ((iy / 5) - div) / 2;
            return getCellLocation_tmp;
        }

        /**
         * マップチップを取得
         * @param ax Aスペース位置
         * @param ay Aスペース位置
         * @return WorldChip
         */
        public WorldChip GetAryMapChip(int ax, int ay) {
            // ax is the column and ay the row. Anything outside the grid, including negative
            // values, returns null.
            if (ay < 0 || mapchips_.Length <= ay || ax < 0 || mapchips_[ay].Length <= ax) {
                return null;
            }
            return mapchips_[ay][ax];
        }

        /**
         * 親チップを取得する
         * @param chip
         * @return 親チップ
         */
        public WorldChip GetParentChip(WorldChip chip) {
            // A linear scan of parentChips_ that returns the first chip with the same islandID_. A
            // chip with islandID_ -1 matches a parent chip that also has no island.
            if ( chip == null ) return null;
            for ( var i = 0 ; i < parentChips_.Size() ; i++ ) {
                var c	= (WorldChip)parentChips_.ElementAt(i) ;
                if ( c.islandID_ == chip.islandID_ ) return c;
            }
            return null;
        }

        /**
         * 親チップを取得する
         * @param island
         * @return 親チップ
         */
        public WorldChip GetParentChip(Island island) {
            if ( island == null ) return null;
            for ( var i = 0 ; i < parentChips_.Size() ; i++ ) {
                var c	= (WorldChip)parentChips_.ElementAt(i) ;
                if ( c.islandID_ == island.id_ ) return c;
            }
            return null;
        }

        /**
         * 指定島の港情報を取得
         * @param map 地図
         * @return 地点
         */
        public int[] GetPortPoint(Map map) {
            // Returns the centre of the first port chip whose island's mapIndex_ equals map.id_,
            // as the shared GetCellCenter buffer, or null when none matches.
            for (int i = 0; i < portChips_.Size() ; i++) {
                WorldChip	chip	= (WorldChip)portChips_.ElementAt(i);
                Island	c	= chip.GetIsland();
                if (map.id_ == c.mapIndex_) {
                    return GetCellCenter(chip.GetAX(), chip.GetAY());
                }
            }
            return null;
        }

        /**
         * 指定島の港情報を取得
         * @param island 島
         * @return 地点
         */
        public int[] GetPortPoint(Island island) { return GetPortPoint(island.id_); }

        /**
         * 指定島番号の港情報を取得
         * @param islandIndex 島番号
         * @return 地点
         */
        public int[] GetPortPoint(int islandIndex) {
            // The same scan keyed by island id. The returned array is the shared GetCellCenter
            // buffer.
            for (int i = 0; i < portChips_.Size() ; i++) {
                WorldChip	chip	= (WorldChip)portChips_.ElementAt(i);
                Island	c	= chip.GetIsland();
                if (islandIndex == c.id_) {
                    return GetCellCenter(chip.GetAX(), chip.GetAY());
                }
            }
            return null;
        }

        /**
         * 指定島番号の港チップを取得
         * @param islandIndex 島番号
         * @return 港チップ
         */
        public WorldChip GetPortChip(int islandIndex) {
            // Returns the chip itself rather than its centre, so the result is not overwritten by
            // later calls.
            for (int i = 0; i < portChips_.Size() ; i++) {
                WorldChip	chip	= (WorldChip)portChips_.ElementAt(i);
                Island	c	= chip.GetIsland();
                if (islandIndex == c.id_) {
                    return chip;
                }
            }
            return null;
        }

        /**
         * 等測ワールド地点の座標
         * @param xi
         * @param yi
         * @return x,y
         */
        public static int GetIsometricX(int xi, int yi) { return xi * 10 - yi * 10; }

        /**
         * 等測ワールド地点の座標
         * @param xi
         * @param yi
         * @return x,y
         */
        public static int GetIsometricY(int xi, int yi) { return yi *  5 + xi *  5; }

        /**
         * 等測ワールド地点の座標
         * @param xi
         * @param yi
         * @return x,y
         */
        public int[] GetIsometric(int xi, int yi) {
            getIsometricView_tmp[0]	= GetIsometricX(xi, yi);
            getIsometricView_tmp[1]	= GetIsometricY(xi, yi);
            return getIsometricView_tmp;
        }

        /**
         * 等測ワールド地点のセルの中心位置の座標
         * @param xi
         * @param yi
         * @return x,y
         */
        public static int[] GetCellCenter(int xi, int yi, int ofsx, int ofsy) {
            // Adds half a tile (10, 5) to reach the cell centre. Each unit of ofsx moves by
            // (+2,+1) and each unit of ofsy by (-2,+1). For example, (2,1) with no offsets gives
            // (20,20).
            getCellCenter_tmp[0]	= GetIsometricX(xi, yi) + 10 + (ofsx - ofsy) * 2;
            getCellCenter_tmp[1]	= GetIsometricY(xi, yi) + 5  + (ofsx + ofsy);
            return getCellCenter_tmp;
        }

        /**
         * 等測ワールド地点のセルの中心位置の座標
         * @param xi
         * @param yi
         * @return x,y
         */
        public static int[] GetCellCenter(int xi, int yi) { return GetCellCenter(xi, yi, 0, 0); }

        /**
         * 経路情報一覧取得
         * @param xi1
         * @param yi1
         * @return 経路情報一覧 - [ [ "コスト,到着予想コスト", 自分X, 自分Y, 直前X, 直前Y, 処理済みか, キューにあるか ] ]
         */
        public int[][][] GetRouteMap(int type, int xi, int yi) { return GetRouteMap(type, xi, yi, -1, -1, -1, false); }

        /**
         * 経路情報一覧取得
         * @param xi1
         * @param yi1
         * @param xi2
         * @param yi2
         * @param type 経路作成タイプ
         * @return 経路情報一覧 - [ [ "コスト,到着予想コスト", 自分X, 自分Y, 直前X, 直前Y , 処理済みか, キューにあるか] ]
         */
        public int[][][] GetRouteMap(int type, int xi, int yi, int priorityDir) { return GetRouteMap(type, xi, yi, -1, -1, priorityDir, false); }

        /**
         * 経路情報一覧取得
         * @param xi1
         * @param yi1
         * @param xi2
         * @param yi2
         * @param type 経路作成タイプ
         * @return 経路情報一覧 - [ [ "コスト,到着予想コスト", 自分X, 自分Y, 直前X, 直前Y , 処理済みか, キューにあるか] ]
         */
        public int[][][] GetRouteMap(int type, int xi1, int yi1, int xi2, int yi2) { return GetRouteMap(type, xi1, yi1, xi2, yi2, -1, false); }

        public int[][][] GetRouteMap(int type, int xi1, int yi1, int xi2, int yi2, bool force) { return GetRouteMap(type, xi1, yi1, xi2, yi2, -1, force); }

        public int[][][] GetRouteMap(int type, int xi1, int yi1, int xi2, int yi2, int priorityDir) { return GetRouteMap(type, xi1, yi1, xi2, yi2, priorityDir, false); }

        /**
         * 経路情報一覧取得
         * @param xi1
         * @param yi1
         * @param xi2
         * @param yi2
         * @param type 経路作成タイプ
         * @return 経路情報一覧 - [ [ "コスト,到着予想コスト", 自分X, 自分Y, 直前X, 直前Y , 処理済みか, キューにあるか] ]
         */
        public int[][][] GetRouteMap(int type, int xi1, int yi1, int xi2, int yi2, int priorityDir, bool force) {

            // c3Type_ selects the step rules in GetNodeCost for this call only. The finally block
            // restores the default and sets c3xi_/c3yi_ to -1, so a caller that needs that tile
            // must set it before each call.
            this.c3Type_		= type;

            try {

                // The result is routeMap_ itself and is shared with every later search, so it must
                // be read before the next GetRouteMap call.
                var map		= _getRouteMap(xi1, yi1, xi2, yi2, priorityDir);

                // Forced retry: when no neighbour of the goal has a finite cost, the whole search
                // runs again with C3TYPE_FORCE, which skips the sea and height rules.
                if ( force && xi2 != -1 && yi2 != -1 ) {
                    var node	= GetNearNeighborNode(map, xi2, yi2);
                    if ( node == null ) {
                        this.c3Type_		= C3TYPE_FORCE;
                        map			= _getRouteMap(xi1, yi1, xi2, yi2, priorityDir);
                    }
                }

                return map;
            }
            finally {
                this.c3Type_		= C3TYPE_DEFAULT;
                this.c3xi_			= -1;
                this.c3yi_			= -1;
            }
        }

        /// <summary>
        /// Best-first search with a Manhattan estimate when a goal is given. When xi2 is -1 it
        /// expands in plain cost order and fills costs for every reachable cell. Each node records
        /// its predecessor in entries 4 and 5, so a path is read back starting from the goal.
        /// </summary>
        private int[][][] _getRouteMap(int xi1, int yi1, int xi2, int yi2, int priorityDir) {

            var width	= GetWidthNum();
            var height	= GetHeightNum();

            // Allocated once, so later searches keep the dimensions of the first one.
            if ( this.routeMap_ == null ) {
                this.routeMap_	=
                    JTool.MakeArray< int [][][] >( new int[] {height, width, 8 } );
            }

            //開始点設定
            for (int yi=0; yi<height; yi++) {
                for (int xi=0; xi<width; xi++) {
                    var route			= this.routeMap_[ yi ][ xi ];
                    route[ 0 ]		= int.MaxValue;			// 出発地点からの確定コスト
                    route[ 1 ]		= int.MaxValue;			// ゴール地点までの予想コスト
                    route[ 2 ]		= xi;					// 自分X
                    route[ 3 ]		= yi;					// 自分Y
                    route[ 4 ]		= -1;					// 直前X
                    route[ 5 ]		= -1;					// 直前Y
                    route[ 6 ]		= 0;					// このノード処理済みか
                    route[ 7 ]		= 0;					// キューにあるか
                }
            }

            // Only the start node gets a finite cost. Every other node stays at int.MaxValue until
            // it is relaxed.
            this.routeMap_[ yi1 ][ xi1 ][ 0 ]   = 0;	// 出発地点からの確定コスト
            this.routeMap_[ yi1 ][ xi1 ][ 1 ]   = 0;	// ゴール地点までの予想コスト

            //ルートキュー初期化
            this.routeQueueIndex_		= 0;
            this.routeQueue_[ this.routeQueueIndex_ ]	= this.routeMap_[ yi1 ][ xi1 ];
            this.routeQueueSize_		= 1;

            do {
                //キューから取り出し
                var curRoute	= this.routeQueue_[ this.routeQueueIndex_ ];
                this.routeQueueIndex_	=
                    (this.routeQueueIndex_ + 1) % this.routeQueue_.Length;
                this.routeQueueSize_--;
			
                // This flag is not checked when relaxing, so a processed node is queued again if
                // an equal or lower estimate reaches it.
                curRoute[ 7 ]	= 0;
                curRoute[ 6 ]	= 1;

                //終了判定
                if ( curRoute[ 0 ] == int.MaxValue ) break;		// コストが無限大ならこれ以上進めない
                // Reaching the goal returns at once, which also skips the sea-start correction
                // after the loop.
                if (xi2 == curRoute[ 2 ] && yi2 == curRoute[ 3 ]){
                    //ゴールに到着したので終了
                    return this.routeMap_;
                }
			
                //隣接ノードを全部キューに詰める
                for (int i=0; i<AppData.DIRECT3.Length; i++){
                    int xi		= curRoute[2] + AppData.DIRECT3[i][0];
                    int yi		= curRoute[3] + AppData.DIRECT3[i][1];
                    int value	= 0;

                    if ( xi < 0 || width  <= xi || yi < 0 || height <= yi ) continue;

                    //ノードのコストを計算
                    int cost = GetNodeCost(xi, yi, curRoute);

                    //移動不可ならとばす
                    if ( cost == int.MaxValue || cost < 0 ) continue;

                    //ゴールまでの予測コストを作成
                    if ( xi2 != -1 ) {
                        int xj1		= xi - xi2;
                        if ( xj1 < 0 ) xj1 = -xj1;
                        int yj1		= yi - yi2;
                        if ( yj1 < 0 ) yj1 = -yj1;
                        // The estimate is the Manhattan distance times 10. For example, neighbour
                        // (3,4) with goal (6,2) gives (3+2)*10 = 50.
                        value		= (xj1+yj1)*10;
                    }

                    var route	= this.routeMap_[ yi ][ xi ];

                    //最短だったらキューに入れる
                    if ( cost + value <= route[ 1 ] ) {
                        // Equal estimates also pass (<=), so a later path with the same estimate
                        // replaces the recorded predecessor.
                        route[ 4 ]	= curRoute[ 2 ];
                        route[ 5 ]	= curRoute[ 3 ];
                        route[ 0 ]	= cost;
                        route[ 1 ]	= cost + value;

                        // A node already in the queue keeps its slot even when its estimate drops,
                        // so the ring is ordered by the values each node had when it was inserted.
                        if ( route[ 7 ] == 0 ) {
                            int ci	= this.routeQueueSize_ - 1;
                            // Insertion starts from the tail. With estimates [10, 30] and a new
                            // 20, the 30 shifts one slot on and the 20 goes between them. Equal
                            // estimates stop the shift, so ties leave in arrival order.
                            for (; 0 <= ci; ci--) {
                                int[]	iroute	= this.routeQueue_[ (this.routeQueueIndex_ + ci) % this.routeQueue_.Length ];
                                if ( route[ 1 ] >= iroute[ 1 ] ) break;
                                this.routeQueue_[ (this.routeQueueIndex_ + ci + 1) % this.routeQueue_.Length ]	= iroute;
                            }
                            this.routeQueue_[ (this.routeQueueIndex_ + ci + 1) % this.routeQueue_.Length ]	= route;
                            this.routeQueueSize_++;
                            route[ 7 ]	= 1;
                        }
                    }
                }
            }
            while (this.routeQueueSize_ > 0); 	// キューが0になるまで

            // 出発地点が海だったらコストを修正する
            if ( this.c3Type_ == C3TYPE_DEFAULT ) {
                // This is reached only when the goal was not popped. In default mode a sea start
                // still seeded its neighbours, but its own cost is reported as unreachable.
                var mchip	= this.mapchips_[ yi1 ][ xi1 ];
                var model	= mchip.GetModel();
                if ( model.sea_ == 0 ) {
                    this.routeMap_[ yi1 ][ xi1 ][ 0 ]	= int.MaxValue;
                }
            }

            return this.routeMap_;
        }

        /// <summary>
        /// Returns the cumulative cost of stepping from node from onto (x,y), or int.MaxValue when
        /// the step is not allowed. Sky mode and the c3xi_/c3yi_ tile bypass every terrain rule
        /// with a flat 10. ROAD, RAIL and any other type not in the switch also get a flat 10.
        /// </summary>
        private int GetNodeCost(int x, int y, int[] from) {
            var chip	= this.mapchips_[ y ][ x ];
            var model	= chip.GetModel();
            if ( model == null ) return int.MaxValue;

            int cost	= from[ 0 ];
            if ( this.c3Type_ == C3TYPE_SKY || ( x == this.c3xi_ && y == this.c3yi_ ) ) {
                return cost + ONE_STEP_COST;
            }
            int step	= ONE_STEP_COST;

            switch ( this.c3Type_ ) {
            case C3TYPE_DEFAULT:
            {
                // 海?
                if ( model.sea_ == 0 ) return int.MaxValue;

                // 段差チェック
                int d	=
                    JMath.Abs(
                        this.mapchips_[ from[ 3 ] ][ from[ 2 ] ].height_
                        - this.mapchips_[ y ][ x ].height_ );
                // Default mode allows a height difference of at most one level per step, measured
                // against the tile the step comes from.
                if ( 1 < d ) return int.MaxValue;

                // 方向転換時のコスト？
                if ( from[ 4 ] != -1 && from[ 5 ] != -1 ) {
                    // Turning penalty example: from reached (2,1) from (1,1). Stepping on to (3,1)
                    // keeps the direction and costs from[0]+10, while stepping to (2,2) turns and
                    // costs from[0]+11.
                    if ( x - from[ 2 ] != from[ 2 ] - from[ 4 ]
                         || y - from[ 3 ] != from[ 3 ] - from[ 5 ] ) {
                        cost++;
                    }
                }
            }
            break;
            case C3TYPE_FORCE: // 強制
            {
                // コスト修正なし
            }
            break;
            // Sea mode refuses tiles whose model sea_ is 1. It adds the same turning penalty and
            // also adds height_ to the cost.
            case C3TYPE_SEA:
            {
                // 海でないなら進入不可
                if ( model.sea_ == 1 ) return int.MaxValue;

                // 方向転換時のコスト？
                if ( from[ 4 ] != -1 && from[ 5 ] != -1 ) {
                    if ( x - from[ 2 ] != from[ 2 ] - from[ 4 ]
                         || y - from[ 3 ] != from[ 3 ] - from[ 5 ] ) {
                        cost++;
                    }
                }

                // 標高を増やし足す
                cost	+= chip.height_;
            }
            break;
            }

            return cost + step;
        }

        public static int[] GetNearNeighborNode(int[][][] nodeMap, int x, int y) {
            return GetNearNeighborNode(nodeMap, x, y, null);
        }
        /// <summary>
        /// Returns the neighbour (offsets from AppData.DIRECT1) with the lowest node[0]. If
        /// priority is among the neighbours, it is returned at once, compared by reference. Returns
        /// null when no in-bounds neighbour has a finite cost, which GetRouteMap uses to detect an
        /// unreached goal.
        /// </summary>
        public static int[] GetNearNeighborNode(int[][][] nodeMap, int x, int y, int[] priority) {
            var cost	= int.MaxValue;
            int[] rn	= null;

            //隣接ノードから最小コストのものを探す
            for (int i=0; i<AppData.DIRECT1.Length; i++) {
                int xi		= x + AppData.DIRECT1[ i ][ 0 ];
                int yi		= y + AppData.DIRECT1[ i ][ 1 ];
                // The width is taken from row 0, so nodeMap must be rectangular.
                if ( yi < 0 || nodeMap.Length <= yi || xi < 0 || nodeMap[ 0 ].Length <= xi ) continue;
                var n		= nodeMap[ yi ][ xi ];
                if ( priority != null && n == priority ) return priority;
                int c		= n[ 0 ];
                if ( c < cost ) {
                    cost	= c;
                    rn		= n;
                }
            }

            return rn;
        }

        /**
         * マップの横幅を得る
         * @return マップの横幅
         */
        public int GetWidthNum() {
            // UnPack builds a rectangular grid, so row 0 gives the width. An empty grid gives 0.
            if ( 0 < mapchips_.Length )
                return mapchips_[ 0 ].Length;
            return 0;
        }

        /**
         * マップの高さを得る
         * @return マップの高さ
         */
        public int GetHeightNum() {
            return mapchips_.Length;
        }

        /// <summary>
        /// With road true this collects chips whose model road_ is 0. With road false it collects
        /// those whose railroad_ is 0.
        /// </summary>
        public Vector GetRoadChip( bool road ) {
            var list	= new Vector();
            for ( var yi = 0; yi < mapchips_.Length; ++yi ) {
                for ( var xi = 0; xi < mapchips_[ yi ].Length; ++xi ) {
                    var model	= mapchips_[ yi ][ xi ].GetModel();
                    if ( road && model.road_ == 0 ) {
                        list.AddElement( mapchips_[ yi ][ xi ] );
                    }
                    else if ( !road && model.railroad_ == 0 ) {
                        list.AddElement( mapchips_[ yi ][ xi ] );
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// islandID_ is compared directly, so passing -1 collects every chip without an island.
        /// </summary>
        public Vector GetIslandGroup( int island ) {
            var list	= new Vector();
            for ( var yi = 0; yi < mapchips_.Length; ++yi ) {
                for ( var xi = 0; xi < mapchips_[ yi ].Length; ++xi ) {
                    var chip	= mapchips_[ yi ][ xi ];
                    if ( chip.islandID_ != island ) continue;
                    list.AddElement( chip );
                }
            }

            return list;
        }
    }
}
