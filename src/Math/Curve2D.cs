// Base of the 2D curves (BezierCurve2D, BezierCurve2DCubic, EaseCurve2D): start and end points,
// with the length measured along the curve sampled as straight segments.
using System;
using UnityEngine;

namespace Math
{
	public abstract class Curve2D : ICurve2D
	{
		// Segments used by getApproxLength().
		private const uint DEFAULT_PRECISION = 16;

		protected Vector2 start_;
		protected Vector2 end_;

		protected Curve2D(Vector2 start, Vector2 end)
		{
			start_ = start;
			end_ = end;
		}

		public abstract Vector2 getValue(float t);

		public float getApproxLength()
		{
			return getApproxLength(DEFAULT_PRECISION);
		}

		// Sum of the lengths of precision straight segments between samples at equal steps of t.
		public float getApproxLength(uint precision)
		{
			float length = 0.0f;
			Vector2 prev = getValue(0.0f);
			for (uint i = 1; i <= precision; i++)
			{
				Vector2 next = getValue((float)i / precision);
				length += Vector2Util.Dist(prev, next);
				prev = next;
			}
			return length;
		}
	}
}
