// Seedable source of random numbers: the same seed gives the same sequence of draws.
// Upper bounds are exclusive (randIntUpto(list.Count) is a valid index).
using System;

namespace Math
{
	public class RandomGenerator
	{
		// randFloat has 24 random bits, all a float holds, so it never rounds up to 1.
		private const int FLOAT_STEPS = 1 << 24;

		private System.Random random_;

		public RandomGenerator(int seed)
		{
			random_ = new System.Random(seed);
		}

		public RandomGenerator(uint seed)
			: this(unchecked((int)seed))
		{
		}

		public void setSeed(uint seed)
		{
			random_ = new System.Random(unchecked((int)seed));
		}

		// Uniform in [0, 1).
		public float randFloat()
		{
			return random_.Next(FLOAT_STEPS) / (float)FLOAT_STEPS;
		}

		// Uniform in [0, max).
		public float randFloatUpto(float max)
		{
			return randFloat() * max;
		}

		// Uniform in [min, max).
		public float randFloatBetween(float min, float max)
		{
			return min + randFloat() * (max - min);
		}

		// 0 .. max - 1.
		public int randIntUpto(int max)
		{
			return random_.Next(max);
		}

		// min .. max - 1.
		public int randIntBetween(int min, int max)
		{
			return min + random_.Next(max - min);
		}

		// 0 .. max - 1.
		public uint randUintUpto(uint max)
		{
			return (uint)random_.Next((int)max);
		}

		public bool randBoolean()
		{
			return random_.Next(2) == 0;
		}
	}
}
