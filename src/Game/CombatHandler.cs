using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// Base for hit and death handlers; holds the owning projectile.
	/// </summary>
	public class CombatHandler
	{
		/**
		 * The projectile associated with this HitHandler
		 */
		protected CombatProjectile proj_;
		
		//shell constructor
		public CombatHandler() {}
		//deep copy constructor
		protected CombatHandler(CombatHandler o)
		{
			this.proj_ = o.proj_;
		}
		
		//internal function to set the associated projectile
		internal void setProjectile(CombatProjectile proj)
		{
			this.proj_ = proj;
		}
		
		//description stuff to be filled out by the derived classes
		public virtual List<Description> getDescriptions(
			IStat stats)
		{
			return new List<Description>();
		}
	}
}
