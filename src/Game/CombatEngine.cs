/*
 * Runs one combat step per frame while the action state is STARTED. The step updates hittable
 * objects, the distributed targeter and every subscribed projectile's behavior. It then tests
 * projectiles against hittables in a broadphase, passing each overlap to the projectile's hit
 * handlers, and updates those handlers. Projectiles flagged dead are collected, their death
 * handlers run, and they are freed. A GAME_END listener, removed again in free, clears all
 * projectiles.
 */
using System;
using System.Collections.Generic;
using Collision;
using Gfx;
using Scene;
using Util;
using GameUtil;
using UnityEngine;

namespace Game
{
	public class CombatEngine : ActionDrivenObject
	{
		private Game gameRef_;
		private Vector2 lPos_ = new Vector2();
		private Vector2 rPos_ = new Vector2();
		private Vector2 axis_ = new Vector2();
		/// <summary>
		/// Receives projectiles through addProjectile, which the CombatProjectile constructor
		/// calls.
		/// </summary>
		private Broadphase<CombatProjectile> projectiles_ = 
			new CollisionTree<CombatProjectile>(false);
		internal Broadphase<HittableObject> hittableObjs_ = 
			new CollisionTree<HittableObject>(false);
		/// <summary>
		/// Sentinel of a circular linked list of hittables. Walks start at next_ and stop on
		/// returning to it.
		/// </summary>
		private HittableObject hittableObjList_ = HittableObject.DUMMY;
		private List<CombatProjectile> deadProjectiles_ = new List<CombatProjectile>();
		public CombatEngine(
			Game gameRef)
		{
			this.gameRef_ = gameRef;
			this.gameRef_.addEventListener(
				GameEventType.GAME_END.flag_,
				this.onGameEnd);
		}
		
		public void update(float elapsedTime)
		{
			if (this.getState() == ActionState.STARTED)
			{
				//update hittable objects
				for (HittableObject obj = this.hittableObjList_.next_;
					obj != this.hittableObjList_; obj = obj.next_)
				{
					obj.update(elapsedTime);
				}
				
				TargeterDistributed.UpdateDistribution(elapsedTime);
				
				//update projectile behaviors
				int count = CombatProjectile.SubscribedList.Count;
				// The count is read before the loop. Projectiles created during these updates
				// subscribe at the end of the list and are first updated next frame.
				for (int i = 0; i < count; i++)
				{
					CombatProjectile proj = CombatProjectile.SubscribedList[i];
					proj.behavior_.update(elapsedTime);
				}
				
				//collide with combatables
				this.projectiles_.onCollisionsBetween(
					this.hittableObjs_, 
					this.checkHit);
					
				//update combat handlers
				count = CombatProjectile.SubscribedList.Count;
				for (int i = 0; i < count; i++)
				{
					CombatProjectile proj = CombatProjectile.SubscribedList[i];
					for (int j = 0, jsize = proj.hitHandlers_.Count;
							 j < jsize; j++)
					{
						HitHandler h = proj.hitHandlers_[j];
						h.update(elapsedTime);
					}
				}
				
				//clean up projectiles
				for (int i = 0; i < count; i++)
				{
					CombatProjectile proj = CombatProjectile.SubscribedList[i];
					if (proj.isDead_)
					{
						this.deadProjectiles_.Add(proj);
					}
				}
				
				// Dead projectiles are gathered into a separate list before freeing, because free
				// unsubscribes each one from SubscribedList, which would disturb an index loop
				// over it. Death handlers run before free so they can still read the projectile.
				count = this.deadProjectiles_.Count;
				for (int i = 0; i < count; i++)
				{
					CombatProjectile proj = this.deadProjectiles_[i];
					for (int j = 0, jsize = proj.deathHandlers_.Count;
							 j < jsize; j++)
					{
						DeathHandler d = proj.deathHandlers_[j];
						d.onDeath();
					}
					proj.free();
				}
				this.deadProjectiles_.Clear();
			}
		}
		
		/// <summary>
		/// Pushes two overlapping hittables apart along the line between their centres. Radii 10
		/// and 10 with centres 15 apart overlap by 5, and 5 × 0.05 moves each one 0.25 away from
		/// the other, so overlap is resolved gradually over frames.
		/// </summary>
		private void onHittableCollision(
				HittableObject lhs, 
				HittableObject rhs)
		{
			lPos_ = lhs.getPosition();
			rPos_ = rhs.getPosition();
			float lhsRadius = lhs.getRadius();
			float rhsRadius = rhs.getRadius();
			axis_ = lPos_ - rPos_;
			float distPenetration = axis_.magnitude;
			axis_.Normalize();
			distPenetration = lhsRadius + rhsRadius - distPenetration;
			distPenetration *= 0.05f;
			if (distPenetration > 0.0f)
			{
				lPos_ = lPos_ + axis_ * distPenetration;	
				rPos_ = rPos_ - axis_ * distPenetration;
				lhs.moveTo(lPos_);
				rhs.moveTo(rPos_);
			}
		}
		
		/// <summary>
		/// Every hit handler of the projectile is told about the target; any filtering is left to
		/// the handlers.
		/// </summary>
		private void checkHit(
			CombatProjectile proj,
			HittableObject target)
		{
			for (int i = 0, size = proj.hitHandlers_.Count; i < size; i++)
			{
				HitHandler h = proj.hitHandlers_[i];
				h.onHit(target);
			}
		}
		
		public void addHittableObject(HittableObject obj)
		{
			// obj is linked before the sentinel, which puts it at the end of the loop that update
			// walks, and is also added to the broadphase.
			this.hittableObjList_.addBefore(obj);
			this.hittableObjs_.addObject(obj);
		}
		
		public void addProjectile(CombatProjectile proj)
		{
			this.projectiles_.addObject(proj);
		}
		
		public void collideWithHittableObjects(
			CollisionShape query,
			Action<HittableObject> callback)
		{
			this.hittableObjs_.onCollisions(query, callback);
		}

		public bool isOccupiedByHittableObject(
			CollisionShape area)
		{
			return this.hittableObjs_.hasCollision(area);
		}

		public List<Gfx.GraphicSceneObject> getHittableObjDisplays(
			SceneType sceneType)
		{
			// Builds scene objects for the hittable broadphase, all drawn in one fixed color.
			List<GraphicSceneObject> gfxObjs = 
				this.hittableObjs_.toSceneObjects(
					sceneType,
					ColorUtil.CreateColor(0xFF0F0FFF));
			return gfxObjs;
		}
		
		/// <summary>
		/// A copy of SubscribedList is passed on, since freeing a projectile unsubscribes it and
		/// would change the list being walked.
		/// </summary>
		private void onGameEnd(GameEvent evnt)
		{
			TargeterDistributed.ClearDistribution();
			List<CombatProjectile> toClear = 
				new List<CombatProjectile>(
					CombatProjectile.SubscribedList);
			ListUtil.ClearAndFree(toClear);
			this.projectiles_.clear();
		}
		
		/// <summary>
		/// Unlike onGameEnd, this frees the projectiles held by the broadphase rather than those in
		/// SubscribedList.
		/// </summary>
		public override void free()
		{
			TargeterDistributed.ClearDistribution();
			this.gameRef_.removeEventListener(
				GameEventType.GAME_END.flag_,
				this.onGameEnd);
			List<CombatProjectile> toClear = 
				this.projectiles_.getObjects();
			ListUtil.ClearAndFree(toClear);
			this.projectiles_.clear();
		}
	}
}
