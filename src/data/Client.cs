/*
 * Describes a client unpacked from a master string (id, name, u_, v_ in that order) and draws that
 * client's cell from a shared sprite sheet. UnPack sets the shared apdat_ that Draw reads.
 */
using util = kairo.unity.util;
using ui = kairo.unity.ui;

namespace data {
	/// <summary>依頼人モデル</summary>
	public class Client: BaseData {
		
		/// <summary>依頼人の名前</summary>
		public string name_ = string.Empty;

		/// <summary>図位置</summary>
		public int u_;

		/// <summary>列位置</summary>
		public int v_;

		/// <summary>文字列からデータ生成。</summary>
		/// <param name="s">文字列</param>
		/// <returns>モデルインスタンス</returns>
		public static Client UnPack( string s ) {
			if ( apdat_ == null ) {
				apdat_ = main.AppData.GetInstance();
			}
			ext.util.StringArrayStream dat = new ext.util.StringArrayStream( s );
			return new Client(){
			   id_   = dat.GetInt(),
			   name_ = dat.GetString(),
			   u_    = dat.GetInt(),
			   v_    = dat.GetInt()
			};
		}

		/// <summary>描画。</summary>
		/// <param name="g">描画インスタンス</param>
		/// <param name="x">x</param>
		/// <param name="y">y</param>
		public void Draw( ui.Graphics g, int x, int y ) {
			// p_data[4] and p_data[5] act as the cell size, so u_ and v_ pick a column and row,
			// and p_data[6] and p_data[7] offset the drawing position. For example, u_ 2 with a
			// cell width of 24 reads from x 48.
			int[] p_data = apdat_.resGame_.seb[ 32 ].GetSprite( 0, 0 );
			ui.Image img = apdat_.resGame_.img[ p_data[ 1 ] ];
			g.DrawImage( img, x + p_data[ 6 ], y + p_data[ 7 ], this.u_ * p_data[ 4 ], this.v_ * p_data[ 5 ], p_data[ 4 ], p_data[ 5 ] );
		}
		
	}
}
