/*
 * Wraps a collision shape and an optional data object for use in a Broadphase. The
 * self-referential type parameter lets callbacks receive the concrete object type. Every method
 * that moves, scales, rotates or replaces the shape first sets dirty_ and calls the owning
 * broadphase's dirty when the object is in one. Shape and overlap queries delegate to the stored
 * shape, and the typed collidesWith methods add a bounding-radius rejection first. Broadphase sets
 * and clears the link, and free detaches the object before releasing its data.
 */
namespace Collision
{
	using System.Collections.Generic;
	using System;
	using UnityEngine;

	public class CollidableObject<T> : ICollidable, Util.IFreeable
		where T : CollidableObject<T>
	{
		internal bool dirty_;
		internal Broadphase<T> broadphase_;
		internal CollisionTreeNode<T> broadphaseNode_;
		internal CollisionShape shape_;

		public object data_;

		public CollidableObject(CollisionShape shape)
			: this(shape, null)
		{
		}

		public CollidableObject(CollisionShape shape, object data)
		{
			shape_ = (CollisionShape)shape.Clone();
			data_ = data;
		}

		/// <summary>
		/// setShape only clones here, because a new object has no broadphase yet. With
		/// copyOrCloneData false or a null source value, data_ stays null. An ICloneable value is
		/// cloned, and any other value is shared by reference.
		/// </summary>
		public CollidableObject(CollidableObject<T> o, bool copyOrCloneData)
		{
			setShape(o.shape_);
			if (copyOrCloneData && o.data_ != null)
			{
				if (o.data_ is ICloneable)
				{
					this.data_ = ((ICloneable)o.data_).Clone();
				}
				else
				{
					// Assumes object will not be modified
					this.data_ = o.data_;
				}
			}
		}

		public CollidableObject(CollidableObject<T> o)
			: this (o, true)
		{
		}

		/// <summary>
		/// Registers one loadable parameter, Shape. Its setter SetShape assigns the loaded shape
		/// directly, without cloning it or notifying a broadphase.
		/// </summary>
		public static List<Loading.Loadable> GetLoadableParams()
		{
			var l = new List<Loading.Loadable>();
			l.Add(Loading.LoadableObject.CreateInstance<CollisionShape>("Shape", SetShape));
			return l;
		}

		static void SetShape(object target, CollisionShape shape)
		{
			CollidableObject<T> t = target as CollidableObject<T>;
			t.shape_ = shape;
		}

		public Vector2 getPosition()
		{
			return shape_.getPosition();
		}

		public virtual void move(Vector2 dist)
		{
			// Notifies the broadphase before the shape changes. When the object is not in a
			// broadphase, only the shape moves. The mutators below follow the same pattern.
			if (broadphase_ != null)
			{
				dirty_ = true;
				broadphase_.dirty(this);
			}

			shape_.move(dist);
		}

		public virtual void moveTo(Vector2 pos)
		{
			if (broadphase_ != null)
			{
				dirty_ = true;
				broadphase_.dirty(this);
			}

			shape_.moveTo(pos);
		}

		public void setScale(float scale)
		{
			if (broadphase_ != null)
			{
				dirty_ = true;
				broadphase_.dirty(this);
			}

			shape_.setScale(scale);
		}

		public float getRadius()
		{
			return shape_.getRadius();
		}

		public void rotate(float angle)
		{
			if (broadphase_ != null)
			{
				dirty_ = true;
				broadphase_.dirty(this);
			}

			shape_.rotate(angle);
		}

		public void rotateRad(float angle)
		{
			if (broadphase_ != null)
			{
				dirty_ = true;
				broadphase_.dirty(this);
			}

			shape_.rotateRad(angle);
		}

		public void setOrientation(float angle)
		{
			if (broadphase_ != null)
			{
				dirty_ = true;
				broadphase_.dirty(this);
			}

			shape_.setOrientation(angle);
		}

		public void setOrientationRad(float angle)
		{
			if (broadphase_ != null)
			{
				dirty_ = true;
				broadphase_.dirty(this);
			}

			shape_.setOrientationRad(angle);
		}

		public float getOrientation()
		{
			return shape_.getOrientation();
		}

		public float getOrientationRad()
		{
			return shape_.getOrientationRad();
		}

		public bool inBroadphase()
		{
			return broadphase_ != null;
		}

		public virtual void removeFromBroadphase()
		{
			// dirty_ is reset because no broadphase remains to be notified. The cast to T relies
			// on the runtime object being a T, as the type constraint expects.
			if (broadphase_ != null)
			{
				dirty_ = false;
				broadphase_.removeObject((T)this);
			}
		}

		// -- non-mutation
		public bool collidesWith<OtherType>(OtherType o)
			where OtherType : CollidableObject<OtherType>
		{
			return shape_.collidesWith(o.shape_);
		}

		public bool collidesWithShape(CollisionShape shape)
		{
			return shape_.collidesWith(shape);
		}

		// handle circular broad phase collision without casting to CollisionCircle
		// common since the Broadphase tree uses CollisionCircles and circle is the
		// extent of the tree.
		public bool collidesWithCircle(CollisionCircle o)
		{
			// Cheap rejection on bounding radii comes before the exact test. For example, radii 1
			// and 2 with centres (0,0) and (3,0) give dist2 9 and rsum squared 9, so 9 < 9 fails
			// and even touching shapes skip the exact test. The four methods below repeat this
			// check.
			var rsum = shape_.r_ + o.r_;
			var x = shape_.pos_.x - o.pos_.x;
			var y = shape_.pos_.y - o.pos_.y;
			var dist2 = x * x + y * y;

			return dist2 < rsum * rsum
				&& shape_.collidesWithCircle(o);
		}

		public bool collidesWithPoly(CollisionPoly o)
		{
			var rsum = shape_.r_ + o.r_;
			var x = shape_.pos_.x - o.pos_.x;
			var y = shape_.pos_.y - o.pos_.y;
			var dist2 = x * x + y * y;

			return dist2 < rsum * rsum
				&& shape_.collidesWithPoly(o);
		}

		public bool collidesWithRay(CollisionRay o)
		{
			var rsum = shape_.r_ + o.r_;
			var x = shape_.pos_.x - o.pos_.x;
			var y = shape_.pos_.y - o.pos_.y;
			var dist2 = x * x + y * y;

			return dist2 < rsum * rsum
				&& shape_.collidesWithRay(o);
		}

		public bool collidesWithTriangle(CollisionTriangle o)
		{
			var rsum = shape_.r_ + o.r_;
			var x = shape_.pos_.x - o.pos_.x;
			var y = shape_.pos_.y - o.pos_.y;
			var dist2 = x * x + y * y;

			return dist2 < rsum * rsum
				&& shape_.collidesWithTriangle(o);
		}

		public bool collidesWithPoint(CollisionPoint o)
		{
			var rsum = shape_.r_ + o.r_;
			var x = shape_.pos_.x - o.pos_.x;
			var y = shape_.pos_.y - o.pos_.y;
			var dist2 = x * x + y * y;

			return dist2 < rsum * rsum
				&& shape_.collidesWithPoint(o);
		}

		/// <summary>
		/// Overlap queries skip the radius rejection and pass outAxis by ref straight to the
		/// shape's method.
		/// </summary>
		public float getOverlap<OtherType>(OtherType o, ref Vector2 outAxis)
			where OtherType : CollidableObject<OtherType>
		{
			return shape_.getOverlap(o.shape_, ref outAxis);
		}

		public float getOverlapWithShape(CollisionShape shape, ref Vector2 outAxis)
		{
			return shape_.getOverlap(shape, ref outAxis);
		}

		public float getOverlapWithCircle(CollisionCircle shape, ref Vector2 outAxis)
		{
			return shape_.getOverlapWithCircle(shape, ref outAxis);
		}

		public float getOverlapWithPoly(CollisionPoly shape, ref Vector2 outAxis)
		{
			return shape_.getOverlapWithPoly(shape, ref outAxis);
		}

		public float getOverlapWithRay(CollisionRay shape, ref Vector2 outAxis)
		{
			return shape_.getOverlapWithRay(shape, ref outAxis);
		}

		public float getOverlapWithTriangle(CollisionTriangle shape, ref Vector2 outAxis)
		{
			return shape_.getOverlapWithTriangle(shape, ref outAxis);
		}

		public float getOverlapWithPoint(CollisionPoint shape, ref Vector2 outAxis)
		{
			return shape_.getOverlapWithPoint(shape, ref outAxis);
		}

		/// <summary>
		/// Queries a broadphase of any object type with this object's shape, the same as calling
		/// onCollisionsWithObject on that broadphase with this object.
		/// </summary>
		public void onCollisions<ObjectType>(Broadphase<ObjectType> broadphase, Action<ObjectType> callback)
			where ObjectType : CollidableObject<ObjectType>
		{
			broadphase.onCollisions(shape_, callback);
		}

		/// <summary>
		/// Returns a clone, not the stored instance. Changes meant to reach this object go through
		/// setShape, which notifies the broadphase.
		/// </summary>
		public CollisionShape getShape()
		{
			return (CollisionShape)shape_.Clone();
		}

		public void setShape(CollisionShape shape)
		{
			if (broadphase_ != null)
			{
				dirty_ = true;
				broadphase_.dirty(this);
			}

			shape_ = (CollisionShape)shape.Clone();
		}

		/// <summary>
		/// Detaches from the broadphase first, then frees data_ only when it implements
		/// Util.IFreeable.
		/// </summary>
		public virtual void free()
		{
			removeFromBroadphase();
			if (data_ is Util.IFreeable)
			{
				((Util.IFreeable)data_).free();
			}
		}
	}
}
