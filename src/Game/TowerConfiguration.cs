using System;
using System.Collections.Generic;

using UnityEngine;

namespace Game
{
	/// <summary>
	/// Base class definition for a tower configuration (in the visitor pattern sense) which describes how a tower can be upgraded, etc.
	/// </summary>
	/// <remarks>
	/// Also contains the definition of TowerCost, which defines the cost and other properties for building a tower with this configuration.
	/// </remarks>
	public abstract class TowerConfiguration
	{
		/// <summary>
		/// Configure the specified tower given whether it's been upgraded from another tower (prevTower)
		/// </summary>
		public abstract void configure(Tower tower, Tower prevTower);

		/// <summary>
		/// Gets the graphical display overlays for this tower given the stats of its shooter and its position
		/// </summary>
		/// <returns>The list of graphical display overlays to show</returns>
		/// <param name="tower">The tower in question</param>
		/// <param name="towerStats">The tower's shooter's stats</param>
		public abstract List<Gfx.GraphicSceneObject> getTowerOverlays(Tower tower, IStat towerStats);

		/// <summary>
		/// Gets the graphical display overlays for this tower given the position and stats of its shooter
		/// </summary>
		/// <returns>The list of graphical display overlays to show</returns>
		/// <param name="pos">The position of the tower in question</param>
		/// <param name="stats">The stats of the tower's shooter</param>
		public abstract List<Gfx.GraphicSceneObject> getOverlays(Vector2 pos, IStat stats);

		/// <summary>
		/// Returns the descriptions of the stats for the given stat instance
		/// </summary>
		/// <param name="stats">The IStat instance to get descriptions for</param>
		public abstract List<Description> getDescriptions(IStat stats);

		protected static float TOWER_OVERLAY_ALPHA = 0.65f;
		/// <summary>
		/// Box is 5 units wide and high, centred on the shooter (from -2.5 to 2.5 on each axis).
		/// </summary>
		public static Math.AABBox SHOOTER_DIMS = new Math.AABBox(-2.5f, 2.5f, -2.5f, 2.5f);

		/// <summary>
		/// Shared scratch list reused across calls to avoid allocations; a caller must clear it
		/// before use and must not hold it across another call that may fill it.
		/// </summary>
		protected static List<Nav.NavGridCell> Cells = new List<Nav.NavGridCell>(); // scratch

		/// <summary>
		/// Adds the shooter shooterRef to the tower's list of shooters.
		/// </summary>
		/// <remarks>
		/// This method is only called by children of this class.
		/// </remarks>
		protected void addTowerShooter(Tower tower, Shooter shooterRef)
		{
			// Duplicates are not checked, so adding the same shooter twice leaves two entries.
			tower.shooters_.Add(shooterRef);
		}

		/// <summary>
		/// Removes the shooter shooterRef from the tower's list of shooters.
		/// </summary>
		/// <remarks>
		/// This method is only called by children of this class.
		/// </remarks>
		protected void removeTowerShooter(Tower tower, Shooter shooterRef)
		{
			// Removes only the first matching entry; a shooter added twice stays once. A shooter
			// not on the tower is ignored.
			int i = tower.shooters_.IndexOf(shooterRef);
			if (i >= 0) {
				tower.shooters_.RemoveAt(i);
			}
		}

		/// <summary>
		/// Sets up <c>targeter</c> as a new <see cref="Targeter"/> that belongs to this tower.
		/// <param name="targeterRef">The <see cref="Targeter"/> to add to this tower.</param>
		/// </summary>
		protected void addTowerTargeter(Tower tower, Targeter targeterRef)
		{
			tower.targeters_.Add(targeterRef);
		}

		/// <summary>
		/// Removes the targeter targeterRef from the tower's list of targeters.
		/// </summary>
		/// <remarks>
		/// This method is only called by children of this class.
		/// </remarks>
		/// <param name="tower">Tower.</param>
		/// <param name="targeterRef">Targeter reference.</param>
		protected void removeTowerTargeter(Tower tower, Targeter targeterRef)
		{
			// Same rule as for shooters: only the first match is removed, and an absent targeter
			// is a no-op.
			int i = tower.targeters_.IndexOf(targeterRef);
			if (i >= 0) {
				tower.targeters_.RemoveAt(i);
			}
		}

		/// <summary>
		/// Gets the tower's shooters.
		/// </summary>
		/// <returns>The tower's shooters.</returns>
		/// <param name="tower">Tower.</param>
		protected List<Shooter> getTowerShooters(Tower tower)
		{
			// Returns a copy so callers can add or remove shooters on the tower while iterating
			// the result without invalidating it.
			return new List<Shooter>(tower.shooters_);
		}

		/// <summary>
		/// Gets the tower's targeters.
		/// </summary>
		/// <returns>The tower's targeters.</returns>
		/// <param name="tower">Tower.</param>
		protected List<Targeter> getTowerTargeters(Tower tower)
		{
			// Copy for the same reason as getTowerShooters: the tower's own list may change during
			// iteration.
			return new List<Targeter>(tower.targeters_);
		}

		/// <summary>
		/// Configure the specified tower.
		/// </summary>
		public void configure(Tower tower)
		{
			// A null prevTower means the tower is newly built rather than upgraded.
			configure(tower, null);
		}

		/// <summary>
		/// Gets the additional button used to activate additional UI for this tower
		/// </summary>
		/// <remarks>
		/// This should usually be left to null
		/// </remarks>
		/// <returns>The button to be added to the bottom info panel for this tower if specified</returns>
		/// <param name="tower">The tower in question</param>
		/// <param name="btnBounds">The suggested bounds of the button that would be added</param>
		public virtual Button getExtraInfoWndBtn(Tower tower, Math.AABBox btnBounds)
		{
			return null;
		}
	}

	/// <summary>
	/// Defines a cost for building a brand new tower.
	/// </summary>
	/// <remarks>
	/// In addition to storing the mineral cost, it also stores the cooldown before this tower can be purchased
	/// again, in case it's built/destroyed in rapid succession.
	/// </remarks>
	public class TowerCost : System.ICloneable
	{
		/// <summary>
		/// Shared static instance; callers must clone it rather than mutate its fields, or every
		/// tower using the default cost would change.
		/// </summary>
		public static readonly TowerCost DEFAULT_COST = new TowerCost(0, 0.0f);

		internal uint minerals_;
		internal float cooldown_; // cooldown (in seconds) required before another tower of this config can be bought
		internal uint mineralRefund_;

		/// <summary>
		/// Parameterless constructor kept private so the loader can create an instance and then
		/// fill fields from the parameters listed in GetLoadableParams.
		/// </summary>
		TowerCost()
		{}

		public TowerCost(uint minerals, float cooldown)
		{
			minerals_ = minerals;
			cooldown_ = cooldown;
		}

		static List<Loading.Loadable> GetLoadableParams()
		{
			List<Loading.Loadable> parms = new List<Loading.Loadable>();
			// Fields are set by name through reflection-style callbacks, so renaming minerals_ or
			// cooldown_ silently breaks loading from data files. A missing "Cost" key loads as 0.
			parms.Add(Loading.LoadableUint.CreateInstance("Cost", 0, Loading.LoadableUtil.SetVarByNameCallback<TowerCost, uint>("minerals_")));
			parms.Add(Loading.LoadableFloat.CreateInstance("Cooldown", 0.0f, Loading.LoadableUtil.SetVarByNameCallback<TowerCost, float>("cooldown_")));
			return parms;
		}

		/// <summary>
		/// Gets the mineral cost.
		/// </summary>
		/// <returns>The mineral cost.</returns>
		public uint getMineralCost()
		{
			return minerals_;
		}

		/// <summary>
		/// Gets the cooldown.
		/// </summary>
		public float getCooldown()
		{
			return cooldown_;
		}

		public object Clone()
		{
			// Only minerals and cooldown carry over into the clone; mineralRefund_ is not passed
			// through the constructor, so the clone's refund is always 0.
			TowerCost cost = new TowerCost(minerals_, cooldown_);
			return cost;
		}
	}
}
