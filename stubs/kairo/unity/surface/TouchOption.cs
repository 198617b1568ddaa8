// Framework: options of a touch area — flags, hit margins, drag settings and extra values (chainable).
namespace kairo.unity.surface
{
	public class TouchOption
	{
		// Flag bits the game passes through; the surface that handles the area reads them.
		public int flags_;
		// Hit margins around the area.
		public int marginLeft_;
		public int marginRight_;
		public int marginTop_;
		public int marginBottom_;
		// Drag: whether the area follows a drag, its steps on x/y, and an optional track
		// {x, y, width, height} split into dragSteps_ values counted from dragFirst_.
		public bool drag_;
		public int dragStepX_;
		public int dragStepY_;
		public int[] dragTrack_;
		public int dragSteps_;
		public int dragFirst_;
		// Extra values the area carries.
		public int[] extendValues_;

		private TouchOption()
		{
		}

		public static TouchOption Create()
		{
			return new TouchOption();
		}

		public static TouchOption Create(int flags)
		{
			TouchOption o = new TouchOption();
			o.flags_ = flags;
			return o;
		}

		public static TouchOption Create(int[] values)
		{
			TouchOption o = new TouchOption();
			o.extendValues_ = values;
			return o;
		}

		/// <summary>An area that follows drags in steps of (stepX, stepY).</summary>
		public static TouchOption Drag(int stepX, int stepY)
		{
			TouchOption o = new TouchOption();
			o.drag_ = true;
			o.dragStepX_ = stepX;
			o.dragStepY_ = stepY;
			return o;
		}

		/// <summary>A slider: a drag along the track (x, y, width, height) picks one of steps values from first.</summary>
		public static TouchOption Drag(int x, int y, int width, int height, int steps, int first)
		{
			TouchOption o = new TouchOption();
			o.drag_ = true;
			o.dragTrack_ = new int[] { x, y, width, height };
			o.dragSteps_ = steps;
			o.dragFirst_ = first;
			return o;
		}

		public TouchOption Flag(int flags)
		{
			flags_ |= flags;
			return this;
		}

		/// <summary>Widens the hit area by the margins.</summary>
		public TouchOption Margin(int left, int right, int top, int bottom)
		{
			marginLeft_ = left;
			marginRight_ = right;
			marginTop_ = top;
			marginBottom_ = bottom;
			return this;
		}

		public TouchOption ExtendValues(int value)
		{
			if (extendValues_ == null)
			{
				extendValues_ = new int[] { value };
			}
			else
			{
				int[] v = new int[extendValues_.Length + 1];
				extendValues_.CopyTo(v, 0);
				v[extendValues_.Length] = value;
				extendValues_ = v;
			}
			return this;
		}
	}
}
