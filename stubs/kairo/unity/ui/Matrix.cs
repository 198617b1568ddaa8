// Framework: 2D affine transform (row vector times matrix, post-multiplied).
namespace kairo.unity.ui
{
	public class Matrix
	{
		// x' = a*x + c*y + tx ; y' = b*x + d*y + ty
		private float a_ = 1, b_, c_, d_ = 1, tx_, ty_;

		public Matrix()
		{
		}

		public void Set(Matrix m)
		{
			a_ = m.a_;
			b_ = m.b_;
			c_ = m.c_;
			d_ = m.d_;
			tx_ = m.tx_;
			ty_ = m.ty_;
		}

		/// <summary>Then translates by (dx, dy).</summary>
		public void PostTranslate(float dx, float dy)
		{
			tx_ += dx;
			ty_ += dy;
		}

		/// <summary>Then scales by (sx, sy) about the point (px, py).</summary>
		public void PostScale(float sx, float sy, float px, float py)
		{
			a_ *= sx;
			c_ *= sx;
			tx_ = (tx_ - px) * sx + px;
			b_ *= sy;
			d_ *= sy;
			ty_ = (ty_ - py) * sy + py;
		}
	}
}
