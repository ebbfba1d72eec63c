// A float interval from start_ to end_; getValue(t) interpolates it, so it also serves as a
// linear IEase (e.g. SHRINK runs 1 to 0). Text form: "(start, end)".
using System;
using System.Globalization;

namespace Math
{
	public struct Range : IEase
	{
		public float start_;
		public float end_;

		public Range(float start, float end)
		{
			start_ = start;
			end_ = end;
		}

		public static Range ZERO
		{
			get { return new Range(0.0f, 0.0f); }
		}

		public static Range ONE
		{
			get { return new Range(1.0f, 1.0f); }
		}

		// Full turn in degrees.
		public static Range ANGLE_RANGE_DEG
		{
			get { return new Range(0.0f, 360.0f); }
		}

		// From 1 down to 0.
		public static Range SHRINK
		{
			get { return new Range(1.0f, 0.0f); }
		}

		// start_ at t = 0, end_ at t = 1; not clamped.
		public float getValue(float t)
		{
			return start_ + (end_ - start_) * t;
		}

		// Swaps the ends if needed so that start_ <= end_.
		public void order()
		{
			if (start_ > end_)
			{
				float tmp = start_;
				start_ = end_;
				end_ = tmp;
			}
		}

		public override string ToString()
		{
			return "(" + start_.ToString("R", CultureInfo.InvariantCulture) + ", " + end_.ToString("R", CultureInfo.InvariantCulture) + ")";
		}

		public static Range Parse(string data)
		{
			float[] values = Vector2Util.ParseFloats(data);
			return new Range(values[0], values[1]);
		}
	}
}
