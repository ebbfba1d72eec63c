// Constants and helpers for Vector3, with v.RoundCopy() / v.FloorCopy() extensions.
using System;
using UnityEngine;

namespace Math
{
	public static class Vector3Util
	{
		public static readonly Vector3 ZERO = new Vector3(0.0f, 0.0f, 0.0f);
		public static readonly Vector3 UNIT_X = new Vector3(1.0f, 0.0f, 0.0f);
		public static readonly Vector3 UNIT_Y = new Vector3(0.0f, 1.0f, 0.0f);

		public static Vector3 RoundCopy(this Vector3 v)
		{
			return new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
		}

		public static Vector3 FloorCopy(this Vector3 v)
		{
			return new Vector3(Mathf.Floor(v.x), Mathf.Floor(v.y), Mathf.Floor(v.z));
		}

		// Reads "(x, y, z)", the form Vector3.ToString writes.
		public static Vector3 Parse(string data)
		{
			float[] values = Vector2Util.ParseFloats(data);
			return new Vector3(values[0], values[1], values[2]);
		}
	}
}
