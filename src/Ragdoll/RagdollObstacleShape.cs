using UnityEngine;
using Math;
using Collision;
using Util;

/**
@mainpage RagdollMgr Documentation

@section intro_sec Introduction

Documentation can be found in RagdollMgr.cs.
*/

namespace Ragdoll
{
	/**
	 * Obstacles defined by collision shapes.
	 */
	public class RagdollObstacleShape : CollidableObject<RagdollObstacleShape>, RagdollObstacle, IFreeable
	{
		/// <summary>
		/// Cached position so onCollision reads a field instead of calling into the shape for every
		/// hit.
		/// </summary>
		internal Vector2 pos_;
		internal RagdollObstacleShape(CollisionShape shape) : base(shape)
		{
			pos_ = shape.getPosition();
		}
		public override void move(Vector2 dist) {
			base.move(dist);
			// The cache must be refreshed after every move, or collision sides are chosen from an
			// old position.
			this.pos_ = getPosition();
		}
		public override void moveTo(Vector2 pos) {
			base.moveTo(pos);
			this.pos_ = getPosition();
		}

		/// <summary>
		/// Explicit implementations send the obstacle interface to the collidable base methods.
		/// </summary>
		Vector2 RagdollObstacle.getPosition()
		{
			return base.getPosition();
		}

		void RagdollObstacle.setScale(float scale)
		{
			base.setScale(scale);
		}
	}
}
