/*
 * Extension method that reports whether a Bounds has both its center and its extents equal to
 * Vector3Util.ZERO.
 */
using System;
using UnityEngine;

namespace Math
{
	public static class BoundsUtil
	{
		public static bool IsZero(this Bounds bounds)
		{
			return bounds.center == Vector3Util.ZERO && bounds.extents == Vector3Util.ZERO;
		}
	}
}
