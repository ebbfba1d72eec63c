// Helpers for Vector4.
using System;
using UnityEngine;

namespace Math
{
	public static class Vector4Util
	{
		// Reads "(x, y, z, w)", the form Vector4.ToString writes.
		public static Vector4 Parse(string data)
		{
			float[] values = Vector2Util.ParseFloats(data);
			return new Vector4(values[0], values[1], values[2], values[3]);
		}
	}
}
