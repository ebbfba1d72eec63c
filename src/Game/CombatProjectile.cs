/*
 * A combat projectile that snapshots the shooter's stats at creation, clones its behavior and its
 * hit and death handlers, and links each clone back to itself. The constructor sets the position
 * before calling the behavior's init, then subscribes the projectile to the static SubscribedList
 * and registers it with the CombatEngine. The engine updates it from there. Death is marked by
 * forceDeath and resolved later by free, which tells death listeners, releases handlers, behavior
 * and trackers, and unsubscribes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Collision;
using Limbo;
using Util;

namespace Game
{
	public class CombatProjectile : CollidableObject<CombatProjectile>,
			IStat, ITracker,
			IKillable<CombatProjectile>, IFreeable
	{
		/// <summary>
		/// Shared scratch vector used only inside the constructor.
		/// </summary>
		private static Vector2 Pos;
		/// <summary>
		/// Every live projectile that the CombatEngine iterates each frame. subscribed_ keeps an
		/// entry from being added twice.
		/// </summary>
		internal static readonly List<CombatProjectile> SubscribedList =
				new List<CombatProjectile>();
		private bool subscribed_ = false;
		
		internal Behavior behavior_;
		internal ITracker target_;
		internal ITracker shooterTgt_;
		internal StatSnapshot statSnapshot_;
		internal bool isDead_;
		internal bool mirroredGfx_;
		internal List<HitHandler> hitHandlers_ = new List<HitHandler>();
		internal List<DeathHandler> deathHandlers_ = new List<DeathHandler>();
		
		private List<Action<CombatProjectile, bool>> deathListeners_ = 
			new List<Action<CombatProjectile, bool>>();
		
		public CombatProjectile(
				CollisionShape shape,
				ITracker shooterPos,
				IStat stats,
				ITracker target,
				Behavior behavior,
				List<HitHandler> onHit,
				List<DeathHandler> onDeath,
				bool mirroredGfx) : base(shape)
		{
			if (shape != null)
			{
				this.setShape(shape);
			}
			//set stats
			this.mirroredGfx_ = mirroredGfx;
			// Trackers are obtained from the arguments and owned here; free, and setTracker for
			// target_, release them.
			this.target_ = target.getTracker();
			this.shooterTgt_ = shooterPos.getTracker();
			//take snapshot of stats
			this.statSnapshot_ = stats.getSnapshot();
			
			//update position
			Pos = this.shooterTgt_.getTargetPos();
			// The position is set before the behavior's init runs, because behaviors read the
			// projectile's position there.
			this.moveTo(Pos);
			
			//prepare the status effect handlers
			for (int i = 0, size = onHit.Count; i < size; i++)
			{
				HitHandler h = onHit[i];
				h = h.Clone() as HitHandler;
				this.hitHandlers_.Add(h);
				h.setProjectile(this);
			}
			
			//prepare the status effect handlers
			for (int i = 0, size = onDeath.Count; i < size; i++)
			{
				DeathHandler d = onDeath[i];
				d = d.Clone() as DeathHandler;
				this.deathHandlers_.Add(d);
				d.setProjectile(this);
			}
			
			//start the behavior
			this.behavior_ = behavior.Clone() as Behavior;
			this.behavior_.proj_ = this;
			this.behavior_.init();
			
			this.subscribe();
			
			//add this projectile to the combat engine
			CombatEngine engine = GameMgr.Instance.getCombatEngine();
			engine.addProjectile(this);
		}
		
		public void subscribe()
		{
			if (!this.subscribed_)
			{
				SubscribedList.Add(this);
				this.subscribed_ = true;
			}
		}
		/// <summary>
		/// Does nothing if not subscribed, so a repeated call is harmless. IndexOf makes the
		/// removal linear in the list size.
		/// </summary>
		public void unsubscribe()
		{
			if (this.subscribed_)
			{
				int idx = SubscribedList.IndexOf(this);
				NavPathUtil.RemoveAtWithLastSwap(
						SubscribedList, idx);
				this.subscribed_ = false;
			}
		}
		/// <summary>
		/// The listener list is swapped out before the calls, so callbacks may add or remove
		/// listeners without affecting this loop. Each listener then fires once; a later free finds
		/// them gone and does not call them again with false.
		/// </summary>
		public void forceDeath()
		{
			this.isDead_ = true;
			List<Action<CombatProjectile, bool>> listeners =
				this.deathListeners_;
			this.deathListeners_ = 
				new List<Action<CombatProjectile, bool>>();
			for (int i = 0, size = listeners.Count; i < size; i++)
			{
				Action<CombatProjectile, bool> l = listeners[i];
				l(this, true);
			}
		}

		public ITracker getTracker()
		{
			return this.target_.getTracker();
		}
		/// <summary>
		/// The old target tracker is freed before the new one is taken.
		/// </summary>
		internal void setTracker(ITracker tracker)
		{
			this.target_.free();
			this.target_ = tracker.getTracker();
		}
		public Vector2 getTargetPos()
		{
			return this.target_.getTargetPos();
		}
		public bool isTracking(ITrackable tgt)
		{
			return this.target_.isTracking(tgt);
		}
		public bool isTrackingSame(ITracker o)
		{
			return this.target_.isTrackingSame(o);
		}
		public Vector2 getShooterPos()
		{
			return this.shooterTgt_.getTargetPos();
		}
		
		/// <summary>
		/// A base value of 1.0 is used, so the result is the snapshot's value for that stat applied
		/// to 1.
		/// </summary>
		public float getValue(StatType type)
		{
			return this.getValue(type, 1.0f);
		}

		public float getValue(StatType type, float baseValue)
		{
			return this.statSnapshot_.getValue(type, baseValue);
		}
		
		/// <summary>
		/// A clone is returned, so callers cannot change this projectile's snapshot.
		/// </summary>
		public StatSnapshot getSnapshot()
		{
			return this.statSnapshot_.Clone() as StatSnapshot;
		}
		
		public void addDeathListener(
				Action<CombatProjectile, bool> callback)
		{
			this.deathListeners_.Add(callback);
		}
		
		public void removeDeathListener(
				Action<CombatProjectile, bool> callback)
		{
			int index = this.deathListeners_.IndexOf(callback);
			if (index >= 0)
			{
				this.deathListeners_.RemoveAt(index);
			}
		}
		/// <summary>
		/// Listeners still registered get false, meaning the projectile was freed without
		/// forceDeath. They run first, while handlers, behavior and trackers are still intact.
		/// </summary>
		public override void free()
		{
			List<Action<CombatProjectile, bool>> listeners =
				this.deathListeners_;
			this.deathListeners_ = 
				new List<Action<CombatProjectile, bool>>();
			for (int i = 0, size = listeners.Count; i < size; i++)
			{
				Action<CombatProjectile, bool> l = listeners[i];
				l(this, false);
			}
			base.free();
			for (int i = 0, size = this.hitHandlers_.Count; i < size; i++)
			{
				HitHandler h = this.hitHandlers_[i];
				h.free();
			}
			for (int i = 0, size = this.deathHandlers_.Count; i < size; i++)
			{
				DeathHandler d = this.deathHandlers_[i];
				d.free();
			}
			this.behavior_.free();
			this.target_.free();
			this.shooterTgt_.free();
			// Unsubscribing comes last. CombatEngine collects dead projectiles into its own list
			// before freeing them, because this changes SubscribedList.
			this.unsubscribe();
		}
	}
}
