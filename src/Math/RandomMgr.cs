// The game's shared random number source (RandomMgr.Instance), seeded from the clock at start.
using System;

namespace Math
{
	public class RandomMgr : RandomGenerator
	{
		public static readonly RandomMgr Instance = new RandomMgr();

		private RandomMgr()
			: base(Environment.TickCount)
		{
		}
	}
}
