/*
 * Holds a stage's terrain type and four ids read from a packed string, plus a rule for which
 * terrain types draw shadows.
 */
namespace data
{
	using StringArrayStream = ext.util.StringArrayStream;
	
	public class Stage : BaseData
	{
        public const int TYPE_GRASSLAND = 0;//草原
        public const int TYPE_WATER_SIDE = 1;//水辺
        public const int TYPE_BEACH = 2;//砂浜
        public const int TYPE_SNOW = 3;//雪原
        public const int TYPE_MARSH = 4;//沼
        public const int TYPE_MOUNTAIN = 5;//山
        public const int TYPE_JUNGLE = 6;//密林
        public const int TYPE_DESERT = 7;//砂漠
        public const int TYPE_VOLCANO = 8;//火山
        public const int TYPE_CAVE = 9;//洞窟
        public const int TYPE_PIRATE = 10;//海賊船
        public const int TYPE_COLOSSEUM = 11;//コロシアム
        public const int TYPE_SEA = 12;//海
        public const int TYPE_SKY = 13;//天界

        /// <summary>
        /// Display names indexed by the TYPE_ constants, with 14 entries for types 0 to 13.
        /// </summary>
        public static readonly string[] typeName = new string[]{
                "草原",
                "水辺",
                "砂浜",
                "雪原",
                "沼",
                "山",
                "密林",
                "砂漠",
                "火山",
                "洞窟",
                "海賊船",
                "コロシアム",
                "海",
                "空"
            };

        public int type_ = 0;
        public int farID_ = -1;
        public int groundID_ = -1;
        public int nearID_ = -1;
        public int leftID_ = -1;

        public Stage(){
        }

        public static Stage UnPack(string s)
        {
            StringArrayStream ss = new StringArrayStream(s);
            Stage data = new Stage();
            // The first packed value serves as both the stage id and its terrain type, so the id
            // is also the index into typeName.
            data.type_ = data.id_ = ss.GetInt();
            data.farID_ = ss.GetInt();
            data.groundID_ = ss.GetInt();
            data.nearID_ = ss.GetInt();
            data.leftID_ = ss.GetInt();
            return data;
        }

        public bool IsShadow()
        {
            // Every type except water side, sea and sky casts a shadow, and so does any value
            // outside 0 to 13.
            return type_ != TYPE_WATER_SIDE && type_ != TYPE_SEA && type_ != TYPE_SKY;
        }
    }
}
