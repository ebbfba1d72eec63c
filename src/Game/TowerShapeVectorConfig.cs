/*
 * Base for outline shapes: subclasses produce vertices for a radius, while the base stores miter
 * and cap flags and numbers each instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public abstract class TowerShapeVectorConfig
	{
		private static int NextConfigId;

		internal bool miter_;

		internal bool caps_;

		/// <summary>
		/// Each construction takes the next value of the static counter, starting at 1.
		/// </summary>
		protected int configId_ = ++TowerShapeVectorConfig.NextConfigId;

		public TowerShapeVectorConfig(bool miter, bool caps)
		{
			this.miter_ = miter;
			this.caps_ = caps;
		}

		public abstract List<Vector2> getPoints(float radius);

		public bool getMiter()
		{
			return this.miter_;
		}

		public bool getCaps()
		{
			return this.caps_;
		}
	}
}
