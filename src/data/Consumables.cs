/*
 * Models one consumable item. The static UnPack reads its definition from a master string in a
 * fixed order, while NewGame, Add, Save and Load keep per-game state in find_, new_ and num_, with
 * the count held between 0 and MAX_NUM (99). Other methods derive battle targeting, effect rolls,
 * crafting checks and prices from the unpacked fields. The drawing and effect methods read the
 * shared apdat_, which this UnPack does not set, so it must already be set when they run.
 */
using util = kairo.unity.util;
using ui = kairo.unity.ui;
using kairo.unity;

namespace data {
    /// <summary>消費品モデル</summary>
    public class Consumables: BaseData {
        
        /// <summary>消費品の種類はHP回復。</summary>
        public const int TYPE_HP_HEAL = 0;

        /// <summary>消費品の種類はMP回復。</summary>
        public const int TYPE_MP_HEAL = 1;

        /// <summary>消費品の種類は戦闘不能解除。</summary>
        public const int TYPE_REVIVE = 2;

        /// <summary>消費品の種類は毒解除。</summary>
        public const int TYPE_ANTIDOTE = 3;

        /// <summary>消費品の種類は混乱解除。</summary>
        public const int TYPE_ANTICONFU = 4;

        /// <summary>消費品の種類は麻痺解除。</summary>
        public const int TYPE_ANTIPARA = 5;

        /// <summary>消費品の種類は捕獲。</summary>
        public const int TYPE_CAPTURE = 6;

        /// <summary>消費品の種類は全体HP回復。</summary>
        public const int TYPE_HP_ALL_HEAL = 7;

        /// <summary>消費品の種類は全体MP回復。</summary>
        public const int TYPE_MP_ALL_HEAL = 8;

        /// <summary>消費品の種類はHP基礎値アップ。</summary>
        public const int TYPE_PARAM_UP_HP = 9;

        /// <summary>消費品の種類はMP基礎値アップ。</summary>
        public const int TYPE_PARAM_UP_MP = 10;

        /// <summary>消費品の種類は攻撃力基礎値アップ。</summary>
        public const int TYPE_PARAM_UP_ATK = 11;

        /// <summary>消費品の種類は防御力基礎値アップ。</summary>
        public const int TYPE_PARAM_UP_DEF = 12;

        /// <summary>消費品の種類は素早さ基礎値アップ。</summary>
        public const int TYPE_PARAM_UP_SPD = 13;

        /// <summary>消費品の種類は賢さ基礎値アップ。</summary>
        public const int TYPE_PARAM_UP_WISE = 14;

        /// <summary>消費品の種類はレベルアップ。</summary>
        public const int TYPE_LV_UP = 15;

        /// <summary>消費品の種類はスロットアップ。</summary>
        public const int TYPE_SLOT_UP = 16;
        
        /// <summary>名前</summary>
        public string name_ = string.Empty;

        /// <summary>使用回数の制限</summary>
        public sbyte limit_;
        
        /// <summary>アイコンの図位置。(-1で無し。)</summary>
        public int iconU_;
        
        /// <summary>アイコンの列位置。(-1で無し。)</summary>
        public int iconV_;

        /// <summary>ゲーム開始時に所持しているアイテムの所持数。</summary>
        public int firstGet_;

        /// <summary>ショップランク。負=非販売。0以上=ランク値。</summary>
        public int shopRank_;

        /// <summary>使用演出ＩＤ(-1で無し)</summary>
        public int battleEffectID_;

        /// <summary>消費品の種別</summary>
        public sbyte type_;

        /// <summary>回復値、捕獲成功率に使用する[上限値/割合値]。上限値は基本値に特技を加味した上限。</summary>
        public int[] effectNum_;

        /// <summary>進化コード１捕獲成功率に使用する[成功率対プレイヤー敵レベル差値]。負の値でマイナス。</summary>
        public sbyte captureType_;

        /// <summary>パラメタ計算式</summary>
        public int[][] paramScript_;
        
        /// <summary>生成コスト。[生成に使われる所持品\数]。</summary>
        public int[] cost_;
        
        /// <summary>値段。負=非販売。0以上=値段。</summary>
        public int price_;
        
        /// <summary>バトルにて使用制限を設けない。</summary>
        public const int USE_LIMIT_NONE = 0;

        /// <summary>バトルにてのみ使用可能にする。</summary>
        public const int USE_LIMIT_BATTLE = 1;

        /// <summary>メイン画面からのみ使用可能にする。</summary>
        public const int USE_LIMIT_MAIN = 2;

        /// <summary>入手したのでフィールド画面の新規確認の際は見る。</summary>
        public sbyte new_;

        /// <summary>所持トレジャー数。</summary>
        private sbyte num_;
        
        /// <summary>発見枠消去を拒否する。(1=拒否。)</summary>
        public sbyte newDelete_;

        /// <summary>最大値</summary>
        public const sbyte MAX_NUM = 99;
        
        /// <summary>使用対象選択を行わない。</summary>
        public const int BATTLE_USE_TARGET_NONE = -1;

        /// <summary>使用対象は自分側。</summary>
        public const int BATTLE_USE_TARGET_PLAYER = 0;

        /// <summary>使用対象は敵側。</summary>
        public const int BATTLE_USE_TARGET_ENEMY = 1;

        /// <summary>入手発見欄に乗せる新規確認をする。全て所持した。</summary>
        public sbyte find_ = 1;

        /// <summary>説明文</summary>
        public string explain_ = string.Empty;

        /// <summary>文字列からデータ生成。</summary>
        /// <param name="s">文字列</param>
        /// <returns>モデルインスタンス</returns>
        public static Consumables UnPack( string s ) {
            // Fields are read in stored order; moving or dropping one line misaligns every later
            // field.
            ext.util.StringArrayStream dat = new ext.util.StringArrayStream( s );
            return new Consumables(){
               id_           = dat.GetInt(),
               name_         = dat.GetString(),
               limit_        = dat.GetByte(),
               iconU_        = dat.GetInt(),
               iconV_        = dat.GetInt(),
               firstGet_     = dat.GetInt(),
               shopRank_     = dat.GetInt(),
               battleEffectID_ = dat.GetInt(),
               type_         = dat.GetByte(),
               effectNum_    = dat.GetIntArray(),
               captureType_  = dat.GetByte(),
               paramScript_  = dat.GetDoubleArray(),
               cost_         = dat.GetIntArray(),
               price_        = dat.GetInt(),
               explain_      = dat.GetString()
            };
        }

        /// <summary>ゲーム開始時に呼んで初期化。</summary>
        public override void NewGame() {
            // The starting stock goes through Add, so it is capped at 99 and clears find_ when
            // positive.
            this.find_ = 1;
            this.new_ = 0;
            this.num_ = 0;
            
            Add( this.firstGet_ );
        }
        
        /// <summary>個数を増減。負の値を入れると減る。</summary>
        /// <param name="num">個数</param>
        public void Add( int num ) {
            // The sum is computed as int before clamping, so a large num cannot wrap the sbyte
            // count. For example 90 + 20 = 110 is stored as 99, and 3 - 10 is stored as 0.
            int total = this.num_ + num;
            // find_ is cleared based on the unclamped total and is never set back to 1 here.
            if ( 0 < total ) {
                this.find_ = 0;
            }
            if ( Consumables.MAX_NUM < total ) {
                total = Consumables.MAX_NUM;
            }
            if ( total < 0 ) {
                total = 0;
            }
            // The cast keeps the value because total is now within 0..99.
            this.num_ = (sbyte)total;
        }

        /// <summary>個数を得る。</summary>
        /// <returns>個数</returns>
        public int GetNum() {
            return this.num_;
        }

        /// <summary>セーブ時に呼ばれる。</summary>
        /// <param name="os">セーブストリーム</param>
        public override void Save( java.io.OutputStream os ) {
            // Writes three bytes in the order find_, new_, num_; Load must read them back in that
            // same order.
            util.StreamUtil.WriteByte( os, this.find_ );
            util.StreamUtil.WriteByte( os, this.new_ );
            util.StreamUtil.WriteByte( os, this.num_ );
        }
        
        /// <summary>ロード時に呼ばれる。</summary>
        /// <param name="stream">ロードストリーム</param>
        public override void Load( java.io.InputStream stream ) {
            this.find_ = util.StreamUtil.ReadByte( stream );
            this.new_ = util.StreamUtil.ReadByte( stream );
            this.num_ = util.StreamUtil.ReadByte( stream );
        }

        /// <summary>アイコンを描画する。</summary>
        /// <param name="g">描画インスタンス</param>
        /// <param name="x">x描画位置</param>
        /// <param name="y">y描画位置</param>
        public void DrawIcon( ui.Graphics g, int x, int y ) {
            // p_data[4] and p_data[5] serve as the icon cell size, so iconU_ and iconV_ select a
            // column and row in the sheet. The icon's top-left corner is drawn at x, y.
            int[] p_data = apdat_.resCom_.seb[ 61 ].GetSprite( 0, 0 );
            ui.Image img = apdat_.resCom_.img[ p_data[ 1 ] ];
            g.DrawImage( img, x, y, this.iconU_ * p_data[ 4 ], this.iconV_ * p_data[ 5 ], p_data[ 4 ], p_data[ 5 ] );
        }
        
        /// <summary>アイコンを描画する。</summary>
        /// <param name="g">描画インスタンス</param>
        /// <param name="x">中央x位置</param>
        /// <param name="y">中央y位置</param>
        /// <param name="ratio">画像に対する縮小率。0～100-(100-199のスケール扱い。)。</param>
        public void DrawIconCenter( ui.Graphics g, int x, int y, int ratio ) {
            int[] p_data = apdat_.resCom_.seb[ 61 ].GetSprite( 0, 0 );
            ui.Image img = apdat_.resCom_.img[ p_data[ 1 ] ];
            // Only the width is scaled by ratio, and the height stays full. For example, a cell
            // width of 32 with ratio 50 gives 16.
            int width = p_data[ 4 ] * ratio / 100;
            // With sebScaleDraw_, the source rectangle is drawn at double size, so x and y move
            // back by a full width and height to keep the centre. Otherwise they move back by
            // half.
            if ( cfg.MyConfig.sebScaleDraw_ ) {
                x -= width;
                y -= p_data[ 5 ];
                g.DrawScaledImage( img, x, y, width * 2, p_data[ 5 ] * 2, this.iconU_ * p_data[ 4 ], this.iconV_ * p_data[ 5 ], width, p_data[ 5 ] );
            } else {
                x -= ( width / 2 );
                y -= ( p_data[ 5 ] / 2 );
                g.DrawImage( img, x, y, this.iconU_ * p_data[ 4 ], this.iconV_ * p_data[ 5 ], width, p_data[ 5 ] );
            }
            
        }

        /// <summary>生成可不可能消費品リストか。(その場で生成)</summary>
        /// <returns>生成判定の値。0=可。1=不可。2=所持品上限で不可。</returns>
        public int IsCreate() {
            // Only the first positive cost decides. The result is 0 if one more item still fits
            // under 99 and 2 if the count is already 99. A cost array with no positive entry
            // returns 1. Owned materials are not checked here.
            for ( int i = 0; i < this.cost_.Length; i++ ) {
                if ( 0 < this.cost_[i] ) {
                    if ( this.num_ + 1 <= Consumables.MAX_NUM ) {
                        return 0;
                    } else {
                        return 2;
                    }
                }
            }
            return 1;
        }

        /// <summary>生成に必要なポイントのリストを得る。(その場で生成)</summary>
        /// <returns>[][2](0=ポイントインデックス。1=ポイント値。)。</returns>
        public java.util.Vector GetCreatePoint() {
            // Each entry is {cost index, amount}, for positive costs only. When there are none,
            // the method returns null rather than an empty Vector.
            java.util.Vector point_list = new java.util.Vector();
            for ( int i = 0; i < this.cost_.Length; i++ ) {
                if ( 0 < this.cost_[i] ) {
                    point_list.AddElement( new int[]{ i, this.cost_[i] } );
                }
            }
            
            return point_list.Size() == 0 ? null : point_list;
        }
        
        /// <summary>回復値。捕獲の割合値を得た。</summary>
        /// <returns>回復値。または捕獲の割合値。</returns>
        public int GetEffectNum() {
            // effectNum_ must hold at least two values, which are passed as the bounds to
            // AppData.GetRand.
            return main.AppData.GetRand( effectNum_[ 0 ], effectNum_[ 1 ] );
        }
        
        
        ///<summary>指定したプレイヤ・モンスをターゲットに選択して使用することが可能か。</summary>
        ///<returns>BATTLE_USE_TARGET_NONE=使用者のみ対象。BATTLE_USE_TARGET_PLAYER=プレイヤー側。BATTLE_USE_TARGET_ENEMY=エネミー側。</returns>
        public int BattleUseTarget() {
            // Capture is the only type aimed at the enemy side. Healing and cure types target the
            // player side, and stat-up, level-up, slot-up and unknown types select no target.
            switch ( this.type_ ) {
                case Consumables.TYPE_HP_HEAL: return Consumables.BATTLE_USE_TARGET_PLAYER;
                case Consumables.TYPE_MP_HEAL: return Consumables.BATTLE_USE_TARGET_PLAYER;
                case Consumables.TYPE_REVIVE: return Consumables.BATTLE_USE_TARGET_PLAYER;
                case Consumables.TYPE_ANTIDOTE: return Consumables.BATTLE_USE_TARGET_PLAYER;
                case Consumables.TYPE_ANTICONFU: return Consumables.BATTLE_USE_TARGET_PLAYER;
                case Consumables.TYPE_ANTIPARA: return Consumables.BATTLE_USE_TARGET_PLAYER;
                case Consumables.TYPE_CAPTURE: return Consumables.BATTLE_USE_TARGET_ENEMY;
                case Consumables.TYPE_HP_ALL_HEAL: return Consumables.BATTLE_USE_TARGET_PLAYER;
                case Consumables.TYPE_MP_ALL_HEAL: return Consumables.BATTLE_USE_TARGET_PLAYER;
                case Consumables.TYPE_PARAM_UP_HP: return Consumables.BATTLE_USE_TARGET_NONE;
                case Consumables.TYPE_PARAM_UP_MP: return Consumables.BATTLE_USE_TARGET_NONE;
                case Consumables.TYPE_PARAM_UP_ATK: return Consumables.BATTLE_USE_TARGET_NONE;
                case Consumables.TYPE_PARAM_UP_DEF: return Consumables.BATTLE_USE_TARGET_NONE;
                case Consumables.TYPE_PARAM_UP_SPD: return Consumables.BATTLE_USE_TARGET_NONE;
                case Consumables.TYPE_PARAM_UP_WISE: return Consumables.BATTLE_USE_TARGET_NONE;
                default: return Consumables.BATTLE_USE_TARGET_NONE;
            }
        }
        
        /// <summary>(バトル用)演出インスタンスを生成し返す。</summary>
        /// <returns>演出インスタンス。nullで演出無し。</returns>
        public SkillEffect GetBattleEffect() {
            // -1 means no effect. Any other ID indexes apdat_.skillEffectList_, and the GetCopy
            // result of that entry is returned.
            if ( this.battleEffectID_ == -1 ) {
                return null;
            } else {
                return apdat_.skillEffectList_[ this.battleEffectID_ ].GetCopy();
            }
        }

        /// <summary>非売品か。</summary>
        public bool IsNotForSale() {
            // A price of zero counts as not for sale, the same as a negative one.
            return ( this.price_ <= 0 );
        }
        
        /// <summary>購入可能か。</summary>
        public bool IsBuy() {
            // Needs both a non-negative shop rank and a positive price, so a price of 0 is never
            // buyable.
            return ( 0 <= this.shopRank_ && 0 < this.price_ );
        }

        /// <summary>売却価格を求める。</summary>
        public int GetSalePrice() {
            // The sale price is one fifth of the price, truncated, and never below 1. For example
            // 120 gives 24 and 3 gives 1; items priced 0 or below also get 1.
            int sell_num = this.price_ / 5;
            if ( sell_num < 1 ) {
                sell_num = 1;
            }
            return sell_num;
        }
    }
}
