/*
 * Abstract base for per-projectile behaviours. Each one holds the CombatProjectile it drives in
 * proj_, is set up with init, advanced each frame with update, copied with Clone, and releases its
 * resources in free. The copy constructor keeps the same projectile reference.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Loading;
using Util;

namespace Game {
	public abstract class Behavior : ICloneable, IFreeable {
		
		internal CombatProjectile proj_;
		
		public Behavior() {
		}
		
		protected Behavior(Behavior o)  {
			proj_ = o.proj_;
		}
		
		public abstract void update(float elaspedTime);

		public virtual void init() {
		}
		
		public abstract object Clone();
		
		public virtual List<Description> getDescriptions(IStat stats) {
			return new List<Description>();
		}

		public abstract void free();
	}
}
