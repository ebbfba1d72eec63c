// An ease drawn through points (ratio, value) given in increasing ratio order: getValue joins them
// with straight lines and holds the first / last value outside their ratios.
using System;
using UnityEngine;

namespace Math
{
	public class CustomEase : IEase
	{
		private Vector2[] points_;

		public CustomEase(Vector2 p0, Vector2 p1, params Vector2[] rest)
		{
			points_ = new Vector2[rest.Length + 2];
			points_[0] = p0;
			points_[1] = p1;
			rest.CopyTo(points_, 2);
		}

		public float getValue(float ratio)
		{
			if (ratio <= points_[0].x)
			{
				return points_[0].y;
			}
			for (int i = 1; i < points_.Length; i++)
			{
				Vector2 prev = points_[i - 1];
				Vector2 curr = points_[i];
				if (ratio <= curr.x)
				{
					return prev.y + (curr.y - prev.y) * (ratio - prev.x) / (curr.x - prev.x);
				}
			}
			return points_[points_.Length - 1].y;
		}
	}
}
