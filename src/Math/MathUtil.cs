// Numeric constants and small helpers shared by the game.
using System;
using UnityEngine;

namespace Math
{
	public static class MathUtil
	{
		public const float SQRT_2 = 1.41421356f;
		public const float SQRT1_2 = 0.707106781f;
		public const float HALF_SQRT_3 = 0.866025404f;

		public static float Square(float x)
		{
			return x * x;
		}

		public static int Square(int x)
		{
			return x * x;
		}

		// Uniform in [0, 1), drawn from the shared RandomMgr.
		public static float Rand()
		{
			return RandomMgr.Instance.randFloat();
		}

		// The same angle in degrees within [0, 360), e.g. -30 gives 330 and 370 gives 10.
		public static float PositiveAngle(float angleDeg)
		{
			angleDeg %= 360.0f;
			if (angleDeg < 0.0f)
			{
				angleDeg += 360.0f;
			}
			return angleDeg;
		}

		// Halves round up (2.5 gives 3, -2.5 gives -2), so every pixel offset snaps the same way.
		public static int RoundToInt(float x)
		{
			return Mathf.FloorToInt(x + 0.5f);
		}
	}
}
