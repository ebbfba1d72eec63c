// Constants and helpers for Vector2, usable as Vector2Util.X(v) or as v.X() extensions.
// Angles turn +x toward +y (x cos - y sin, x sin + y cos), as the collision shapes and
// transforms do; GetOrientation is atan2(y, x). Text form: "(x, y)".
using System;
using System.Globalization;
using UnityEngine;

namespace Math
{
	public static class Vector2Util
	{
		public static readonly Vector2 ZERO = new Vector2(0.0f, 0.0f);
		public static readonly Vector2 ONE = new Vector2(1.0f, 1.0f);
		public static readonly Vector2 NEG_ONE = new Vector2(-1.0f, -1.0f);
		public static readonly Vector2 UNIT_X = new Vector2(1.0f, 0.0f);
		public static readonly Vector2 UNIT_Y = new Vector2(0.0f, 1.0f);
		public static readonly Vector2 NEG_UNIT_X = new Vector2(-1.0f, 0.0f);
		public static readonly Vector2 NEG_UNIT_Y = new Vector2(0.0f, -1.0f);
		// One axis positive, the other negative: XOR is (1, -1), NEG_XOR is (-1, 1).
		public static readonly Vector2 XOR = new Vector2(1.0f, -1.0f);
		public static readonly Vector2 NEG_XOR = new Vector2(-1.0f, 1.0f);

		// Collinearity tolerance of InLine, as the sine of the turn between the two segments.
		private const float IN_LINE_SINE = 0.00001f;

		// The vector of that length pointing at angleDeg (UNIT_X turned by angleDeg).
		public static Vector2 Create(float angleDeg, float length)
		{
			return RotateCopy(UNIT_X, angleDeg) * length;
		}

		public static float Dot(Vector2 a, Vector2 b)
		{
			return a.x * b.x + a.y * b.y;
		}

		// z of the 3D cross product; positive when b is turned from a toward +y.
		public static float Cross(Vector2 a, Vector2 b)
		{
			return a.x * b.y - a.y * b.x;
		}

		public static float Dist(Vector2 a, Vector2 b)
		{
			return Mathf.Sqrt(DistSqrd(a, b));
		}

		public static float DistSqrd(Vector2 a, Vector2 b)
		{
			float dx = b.x - a.x;
			float dy = b.y - a.y;
			return dx * dx + dy * dy;
		}

		// Not clamped: t outside 0..1 extrapolates.
		public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
		{
			return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
		}

		// The vector turned by +90 degrees, e.g. (1, 0) gives (0, 1).
		public static Vector2 PerpCopy(this Vector2 v)
		{
			return new Vector2(-v.y, v.x);
		}

		public static Vector2 RotateCopy(this Vector2 v, float angleDeg)
		{
			return RotateRadCopy(v, angleDeg * Mathf.Deg2Rad);
		}

		public static Vector2 RotateRadCopy(this Vector2 v, float angleRad)
		{
			float s = Mathf.Sin(angleRad);
			float c = Mathf.Cos(angleRad);
			return new Vector2(v.x * c - v.y * s, v.x * s + v.y * c);
		}

		// Degrees in -180..180; the angle that RotateCopy turns UNIT_X by to point along v.
		public static float GetOrientation(Vector2 v)
		{
			return GetOrientationRad(v) * Mathf.Rad2Deg;
		}

		public static float GetOrientationRad(Vector2 v)
		{
			return Mathf.Atan2(v.y, v.x);
		}

		public static Vector2 AbsCopy(this Vector2 v)
		{
			return new Vector2(Mathf.Abs(v.x), Mathf.Abs(v.y));
		}

		public static Vector2 FloorCopy(this Vector2 v)
		{
			return new Vector2(Mathf.Floor(v.x), Mathf.Floor(v.y));
		}

		public static Vector2 CeilCopy(this Vector2 v)
		{
			return new Vector2(Mathf.Ceil(v.x), Mathf.Ceil(v.y));
		}

		// True when c continues the line through a and b.
		public static bool InLine(Vector2 a, Vector2 b, Vector2 c)
		{
			Vector2 ab = b - a;
			Vector2 bc = c - b;
			return Mathf.Abs(Cross(ab, bc)) <= IN_LINE_SINE * ab.magnitude * bc.magnitude;
		}

		public static string ToString(Vector2 v)
		{
			return "(" + v.x.ToString("R", CultureInfo.InvariantCulture) + ", " + v.y.ToString("R", CultureInfo.InvariantCulture) + ")";
		}

		// Reads "(x, y)", the form ToString and Vector2.ToString write.
		public static Vector2 FromString(string data)
		{
			float[] values = ParseFloats(data);
			return new Vector2(values[0], values[1]);
		}

		public static Vector2 Parse(string data)
		{
			return FromString(data);
		}

		// The comma-separated numbers of "(a, b, ...)"; shared by Vector3Util and Vector4Util.
		internal static float[] ParseFloats(string data)
		{
			string[] parts = data.Trim().TrimStart('(').TrimEnd(')').Split(',');
			float[] values = new float[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				values[i] = float.Parse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
			}
			return values;
		}
	}
}
