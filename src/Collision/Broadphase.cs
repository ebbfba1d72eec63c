/*
 * Keeps a list of collidable objects for a spatial structure that subclasses supply, and
 * subclasses also implement the actual overlap queries. Objects join and leave through addObject
 * and removeObject, which set or clear each object's back-reference so the object can report its
 * own changes through dirty. Subclasses hook onAdd and onRemove to maintain their structure, and
 * bring it up to date in updateBroadphase, which the cross-broadphase queries call on both sides
 * before iterating. The Cond variants take bool-returning callbacks, whose meaning each subclass
 * defines.
 */
namespace Collision
{
	using System.Collections.Generic;
	using System;
	using UnityEngine;

	public abstract class Broadphase<ObjectType>
		where ObjectType : CollidableObject<ObjectType>
	{
		public readonly bool collidesWithSelf_;

		List<ObjectType> objects_ = new List<ObjectType>();


		protected Broadphase(bool collidesWithSelf)
		{
			collidesWithSelf_ = collidesWithSelf;
		}

		public int getCount()
		{
			return objects_.Count;
		}

		/// <summary>
		/// Returns a copy, so callers can add or remove entries without touching the internal list.
		/// </summary>
		public List<ObjectType> getObjects()
		{
			return new List<ObjectType>(objects_);
		}

		public void addObject(ObjectType obj)
		{
			// The back-reference is set before onAdd runs, so a subclass hook already sees the
			// object linked to this broadphase.
			obj.broadphase_ = this;
			objects_.Add(obj);
			onAdd(obj);
		}

		// overridable from subclasses for internals
		protected virtual void onAdd(ObjectType obj)
		{
		}

		public void removeObject(ObjectType obj)
		{
			obj.broadphase_ = null;
			objects_.Remove(obj);
			onRemove(obj);
		}

		// overridable from subclasses for internals
		protected virtual void onRemove(ObjectType obj)
		{
		}

		public abstract bool hasCollision(CollisionShape query);
		


		public void onCollisionsWithObject<OtherType>(OtherType query, Action<ObjectType> callback)
			where OtherType : CollidableObject<OtherType>
		{
			onCollisions(query.shape_, callback);
		}

		public abstract void onCollisions(CollisionShape query, Action<ObjectType> callback);

		public abstract void onCollisionsSelf(Action<ObjectType, ObjectType> callback);

		/// <summary>
		/// Queries the larger set once per object of the smaller set. With 10 objects here and 3 in
		/// o, three lookups run against this structure. On equal counts, this side's objects are
		/// looked up in o. The Reversed call keeps this side's object as the first callback
		/// argument.
		/// </summary>
		public void onCollisionsBetween<OtherType>(Broadphase<OtherType> o, Action<ObjectType, OtherType> callback)
			where OtherType : CollidableObject<OtherType>
		{
			updateBroadphase();
			o.updateBroadphase();
			int objectCount = objects_.Count;
			int otherCount = o.objects_.Count;
			if (objectCount > otherCount)
			{
				for (int i = 0; i < otherCount; i++)
				{
					var objI = o.objects_[i];
					onCollisionsWithObjectInternal(objI, callback);
				}
			}
			else
			{
				for (int i = 0; i < objectCount; i++)
				{
					var objI = objects_[i];
					o.onCollisionsWithObjectInternalReversed(objI, callback);
				}
			}
		}

		internal abstract void onCollisionsWithObjectInternal<OtherType>(OtherType rhsBroadphaseObj, Action<ObjectType, OtherType> callback)
			where OtherType : CollidableObject<OtherType>;

		internal abstract void onCollisionsWithObjectInternalReversed<OtherType>(OtherType lhsBroadphaseObj, Action<OtherType, ObjectType> callback)
			where OtherType : CollidableObject<OtherType>;


		public void onCondCollisionsWithObject<OtherType>(OtherType query, Func<ObjectType, bool> callback)
			where OtherType : CollidableObject<OtherType>
		{
			onCondCollisions(query.shape_, callback);
		}

		public abstract void onCondCollisions(CollisionShape query, Func<ObjectType, bool> callback);

		public abstract void onCondCollisionsSelf(Func<ObjectType, ObjectType, bool> callback);

		/// <summary>
		/// Uses the same size-based choice as onCollisionsBetween. The bool returned by each
		/// internal call is not used here.
		/// </summary>
		public void onCondCollisionsBetween<OtherType>(Broadphase<OtherType> o, Func<ObjectType, OtherType, bool> callback)
			where OtherType : CollidableObject<OtherType>
		{
			updateBroadphase();
			o.updateBroadphase();
			int objectCount = objects_.Count;
			int otherCount = o.objects_.Count;
			if (objectCount > otherCount)
			{
				for (int i = 0; i < otherCount; i++)
				{
					var objI = o.objects_[i];
					onCondCollisionsWithObjectInternal(objI, callback);
				}
			}
			else
			{
				for (int i = 0; i < objectCount; i++)
				{
					var objI = objects_[i];
					o.onCondCollisionsWithObjectInternalReversed(objI, callback);
				}
			}
		}

		internal abstract bool onCondCollisionsWithObjectInternal<OtherType>(OtherType rhsBroadphaseObj, Func<ObjectType, OtherType, bool> callback)
			where OtherType : CollidableObject<OtherType>;

		internal abstract bool onCondCollisionsWithObjectInternalReversed<OtherType>(OtherType lhsBroadphaseObj, Func<OtherType, ObjectType, bool> callback)
			where OtherType : CollidableObject<OtherType>;

		public void clear()
		{
			// Works from a copy and empties the list first, because removeFromBroadphase calls
			// back into removeObject. Remove there then finds nothing, but the back-reference is
			// still cleared and onRemove still runs.
			List<ObjectType> was = new List<ObjectType>(objects_);
			objects_.Clear();
			for (int i = 0, count = was.Count; i < count; ++i)
				// doing this directly messes with the callback
				was[i].removeFromBroadphase();
		}

		// Broadphase structure must be updated before object can be safely used.
		// assumption that it's only dirty after an object has been put into the
		// broadphase structure
		internal abstract void updateBroadphase();

		internal abstract void dirty(CollidableObject<ObjectType> obj);
	}
}
