/*
 * Equip combines fixed item data with the player's state for that item. The fixed data is read
 * from a string by UnPack. The player state is five sbyte fields (new, found, count, composition
 * flag, strengthen level): Save and Load write and read them in the same order, and NewGame resets
 * them. The strengthen level affects stat values through GetParam, the slot numbers,
 * GetStrengthenCost and the text from GetExplain. GetSalePrice returns one static buffer that
 * every instance shares.
 */
using System ;
using ext.util ;
using java.io ;
using kairo.unity.ui ;
using kairo.unity.util ;

namespace data
{
	public class Equip : BaseData
	{
		public string  name_ = string.Empty ;
		public int  iconU_ ;
		public int  iconV_ ;
		public int  type_ ;
		public const int  TYPE_WEPON = 0  ;
		public const int  TYPE_ACCESSORIES = 1  ;
		private int  slot_ ;
		public int  shopRank_ ;
		// param
		private int[]  param_ ;
		public int[]  attSub_ ;
		
		public const int  PARAM_HP = 0  ;
		public const int  PARAM_MP = 1  ;
		public const int  PARAM_ATK = 2  ;
		public const int  PARAM_DEF = 3  ;
		public const int  PARAM_SPD = 4  ;
		public const int  PARAM_WORK = 5  ;
		public const int  PARAM_WISE = 6  ;
		public const int  PARAM_END = 7  ;
		public int  critical_ ;
		public int  skill_ ;
		public int  overwriteAttribute_ ;
		public int  atkSkl_ ;
		public int[][]  compItem_ ;
		public int  compResult_ ;
		public int[]  price_ ;
		private string  explain_ ;
		public int  effectArea_ ;
		public sbyte  find_ = 1 ;
		public const int  COMP_EQUIP = 0  ;
		public const int  COMP_GOLD = 1  ;
		public const int  PRICE_MONEY = 0  ;
		public const int  PRICE_GOLD = 1  ;
		public sbyte  compOk_ = 1 ;
		public sbyte  new_ ;
		public sbyte  newDelete_ ;
		
		
		/// <summary>
		/// Indexed by strengthen_. Any level past the end of the array uses the last entry.
		/// </summary>
		private int[]  strengthenCost = new int[]{3,7,12,18,30} ;
		public sbyte  num_ ;
		public const  sbyte  NUM_MAX = 99  ;
		
		/// <summary>
		/// Entry i is replaced with GetParam(i), so this order must stay in line with PARAM_HP
		/// through PARAM_WISE (0 to 6).
		/// </summary>
		private String[]  replaceTable = new String[]{"<HP>","<MP>","<attack>","<defence>","<speed>","<work>","<wise>"} ;
		public sbyte  strengthen_ ;
		
		
		/// <summary>
		/// The fields are read in a fixed order that must match the layout of the data string. The
		/// shared apdat_ is created on the first call. The persistent fields keep their initial
		/// values (find_ and compOk_ start at 1).
		/// </summary>
		public static new Equip UnPack(String s )
		{
			if(apdat_ == null )
			{
				apdat_ = main.AppData.GetInstance() ;
			}
			Equip  d = new Equip() ;
			 StringArrayStream  dat = new StringArrayStream(s ) ;
			
			d.id_ = dat.GetInt() ;
			d.name_ = dat.GetString() ;
			d.iconU_ = dat.GetInt() ;
			d.iconV_ = dat.GetInt() ;
			d.type_ = dat.GetInt() ;
			d.slot_ = dat.GetInt() ;
			d.shopRank_ = dat.GetInt() ;
			d.param_ = dat.GetIntArray() ;
			d.attSub_ = dat.GetIntArray() ;
			d.critical_ = dat.GetInt() ;
			d.skill_ = dat.GetInt() ;
			d.overwriteAttribute_ = dat.GetInt() ;
			d.atkSkl_ = dat.GetInt() ;
			d.compItem_ = dat.GetDoubleArray() ;
			d.compResult_ = dat.GetInt() ;
			d.price_ = dat.GetIntArray() ;
			d.explain_ = dat.GetString() ;
			d.effectArea_ = dat.GetInt() ;
			return d ;
		}
		public const int  ATTACK_AREA_SINGLE = 0  ;
		public const int  ATTACK_AREA_ALL = 1  ;
		public override void  Save( OutputStream os )
		{
			// Only the five player-state bytes are written, and Load must read them in this same
			// order. The fixed data always comes from UnPack.
			StreamUtil.WriteByte(os,new_) ;
			StreamUtil.WriteByte(os,find_) ;
			StreamUtil.WriteByte(os,num_) ;
			StreamUtil.WriteByte(os,compOk_) ;
			StreamUtil.WriteByte(os,strengthen_) ;
		}
		
		public override void  Load( InputStream stream)
		{
			new_ = StreamUtil.ReadByte(stream) ;
			find_ = StreamUtil.ReadByte(stream) ;
			num_ = StreamUtil.ReadByte(stream) ;
			compOk_ = StreamUtil.ReadByte(stream) ;
			strengthen_ = StreamUtil.ReadByte(stream) ;
		}
		
		/// <summary>
		/// strengthen_ is also reset here, so a new game starts without upgrades.
		/// </summary>
		public override void  NewGame()
		{
			// These are the same defaults as the field initializers.
			new_ = 0 ;
			find_ = 1 ;
			num_ = 0 ;
			compOk_ = 1 ;
			strengthen_ = 0 ;
		}
		
		public int  GetNum()
		{
			return num_ ;
		}
		
		public void  Add( int num )
		{
			// The total is clamped to the range 0 to NUM_MAX. For example, 95 + 10 gives 99. Any
			// positive result clears find_.
			int  total = num_ + num ;
			
			if( total < 0 )
				total = 0 ;
			
			if( NUM_MAX < total )
				total = NUM_MAX ;
			
			num_ = (sbyte) total ;
			
			if( 0 < num_ )
				find_ = 0 ;
		}
		
		public void  DrawIcon( Graphics g , int x , int y )
		{
			// sz[1] selects the image, and sz[4] and sz[5] are the cell width and height. iconU_
			// and iconV_ select the cell.
			int[]  sz = BaseData.apdat_.resCom_.seb[62].GetSprite(0 , 0 ) ;
			Image  img = BaseData.apdat_.resCom_.img[sz[1]] ;
			
			g.DrawImage(img , x , y , iconU_ * sz[4] , iconV_ * sz[5] , sz[4] , sz[5]) ;
		}
		
		public bool  CheckComp()
		{
			return 0 < compItem_.Length && compResult_ != -1 ;
		}
		
		public bool  IsBuy()
		{
			return 0 <= shopRank_ && price_ != null && 0 < price_.Length ;
		}
		
		/// <summary>
		/// Every instance shares this buffer and each call overwrites it, so callers must copy the
		/// values before calling again.
		/// </summary>
		private static int[]  tmpSalePrice_ = new int[2] ;
		public int[]  GetSalePrice()
		{
			if( IsBuy() )
			{
				tmpSalePrice_[0] = price_[0] ;
				// The sale price is one twentieth of price_[1], never less than 1. For example, 50
				// gives 2, and 10 gives 0, which is raised to 1. An item that cannot be bought
				// returns {0, 1}.
				tmpSalePrice_[1] = price_[1] / 20 ;
				
				if( tmpSalePrice_[1] < 1 )
					tmpSalePrice_[1] = 1 ;
			}
			else
			{
				tmpSalePrice_[0] = 0 ;
				tmpSalePrice_[1] = 1 ;
			}
			
			return tmpSalePrice_ ;
		}
		
		public int  GetSlotNum()
		{
			// Each strengthen level uses up one slot, with a floor of 1. For example, 3 slots at
			// level 2 leaves 1.
			int  result = slot_ - strengthen_ ;
			if( result < 1 )
				result = 1 ;
			return result ;
		}
		
		public int  GetSlotOriginalNum()
		{
			return slot_ ;
		}
		
		public int  GetParam(int  type )
		{
			return GetParam(type , strengthen_ ) ;
		}
		
		public int  GetParam(int  type , int strengthen )
		{
			int  base_param = param_[type] ;
			
			int  string_param = 0 ;
			
			// The bonus applies only to positive base values: base/10, at least 3, multiplied by
			// the level. For example, base 50 at level 2 gives 5*2, for a total of 60. Base 20 at
			// level 2 gives 3*2, for a total of 26.
			if( 0 < strengthen && 0 < base_param )
			{
				string_param = base_param / 10 ;
				if( string_param <= 3 )
				 	string_param = 3 ;
				string_param *= strengthen ;
			}
			
			return base_param + string_param ;
		}
		
		public int  GetStrengthenNum()
		{
			return GetStrengthenNum(strengthen_ ) ;
		}
		
		public int  GetStrengthenNum( int strengthen )
		{
			return slot_ - strengthen ;
		}
		
		public bool  IsStrengthen()
		{
			return 0 < slot_ - strengthen_ ;
		}
		
		public int  GetStrengthenCost()
		{
			int  cost = 0 ;
			
			// When CheckLength rejects strengthen_ as an index, the highest cost tier is used.
			if( ! main.AppData.CheckLength(strengthenCost , strengthen_ ) )
			{
				cost = strengthenCost[strengthenCost.Length-1] ;
			}
			else
			{
				cost = strengthenCost[strengthen_] ;
			}
			
			if( type_ == Equip.TYPE_WEPON )
			{
				if( 0 < slot_ - 1 )
				{
					// For example, a weapon with base cost 3 and 3 slots costs 3*2+2*4 = 14. If it
					// also hits all targets, that becomes 14*2 + strengthen_*10.
					cost = cost * 2 + (slot_ - 1) * 4 ;
				}
				
				if( effectArea_ == Equip.ATTACK_AREA_ALL )
				{
					cost = cost * 2 + strengthen_ * 10 ;
				}
			}
			return cost ;
		}
		
		public string  GetExplain()
		{
			string  str = explain_ ;
			
			for( int  i = 0 ; i < replaceTable.Length ; i ++ )
			{
				// Each tag becomes the current strengthened value, not the base value.
				str = StringUtil.Replace(str , replaceTable[i] , "" + GetParam(i) ) ;
			}
			return str ;
		}
		
		public string  GetStrengthenStr()
		{
			int  max = int.MinValue ;
			int  maxIndex = -1 ;
			
			// The largest nonzero base parameter wins. Because the comparison is strict, the first
			// index wins a tie. If every value is zero, the HP name is returned.
			for( int  i = 0 ; i < param_.Length ; i ++ )
			{
				if( param_[i] == 0 )
					continue ;
				
				if( max < param_[i] )
				{
					max = param_[i] ;
					maxIndex = i ;
				}
			}
			
			if( maxIndex == -1 )
				return Enemy.GetParamName(Equip.PARAM_HP , false ) ;
			
			// Indexes 5 and 6 map to PARAM_WISE and PARAM_WORK, which is the reverse of their
			// constant values.
			int[]  table = new int[]{Equip.PARAM_HP, Equip.PARAM_MP, Equip.PARAM_ATK, Equip.PARAM_DEF, 
				Equip.PARAM_SPD, Equip.PARAM_WISE, Equip.PARAM_WORK} ;
			return Enemy.GetParamName(table[maxIndex] , false ) ;
		}
	}
}
