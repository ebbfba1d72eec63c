/*
 * Represents a collision shape of zero size: a single position with radius 0. A collision test
 * first checks whether the point lies inside the other shape's bounding circle, then hands off to
 * that shape's point-specific test. Overlap queries go through two virtual calls to reach the
 * matching CollisionAlgorithms routine. Rotation and scale only update the stored fields, because
 * a point has no extent to transform.
 */
using System.Collections.Generic;
using Loading;
using Math;
using UnityEngine;
namespace Collision {
	public class CollisionPoint : CollisionShape {
		/// <summary>
		/// Shared instance at the origin. reset and moveTo can still change its contents, and any
		/// such change is seen by everyone using it.
		/// </summary>
		public static readonly CollisionPoint ZERO = new CollisionPoint (Vector2Util.ZERO);
		private CollisionPoint():base(Vector2Util.ZERO, 0f) {
		}

		public CollisionPoint(Vector2 pos):base(pos, 0f) {
		}

		public CollisionPoint(CollisionPoint o):base(o) {
		}

		private static List<Loadable> GetLoadableParams() {
			List<Loadable> arr = new List<Loadable>();
			arr.Add(LoadableVector2.CreateInstance("Position", Vector2Util.ZERO, LoadableUtil.SetVarByNameCallback<CollisionPoint, Vector2>("pos_")));
			return arr;
		}

		/// <summary>
		/// Reuses this instance by copying the coordinates into pos_ and restoring unit scale and
		/// zero orientation.
		/// </summary>
		public void reset(Vector2 pos) {
			pos_.x = pos.x;
			pos_.y = pos.y;
			scale_ = 1f;
			orientation_ = 0f;
		}

		/// <summary>
		/// A point projects onto an axis as one value, so the interval's minimum and maximum are
		/// equal; e.g. pos (2,3) on axis (1,0) gives (2,2).
		/// </summary>
		internal override Vector2 getSpan(Vector2 axis) {
			float v = pos_.x * axis.x + pos_.y * axis.y;
			return new Vector2(v, v);
		}

		/// <summary>
		/// Rejects unless this point lies strictly inside the other shape's bounding circle of
		/// radius o.r_, then lets that shape run its own point test.
		/// </summary>
		public override bool collidesWith(CollisionShape o) {
			float dx = pos_.x - o.pos_.x;
			float dy = pos_.y - o.pos_.y;
			float distSq = dx * dx + dy * dy;
			return	distSq < o.r_ * o.r_ &&
					o.collidesWithPoint(this);
		}

		internal override bool collidesWithCircle(CollisionCircle o) {
			return true;
		}

		internal override bool collidesWithPoly(CollisionPoly o) {
			return CollisionAlgorithms.checkPolyPoint(o, this);
		}
		internal override bool collidesWithRay(CollisionRay o) {
			return	CollisionAlgorithms.checkRayPoint (o, this);
		}
		internal override bool collidesWithTriangle(CollisionTriangle o) {
			return CollisionAlgorithms.checkTrianglePoint(o, this);
		}
		internal override bool collidesWithPoint(CollisionPoint o) {
			return true;
		}

		public override float getOverlap(CollisionShape o, ref Vector2 outAxis) {
			return o.getOverlapWithPoint(this, ref outAxis);
		}

		internal override float getOverlapWithCircle(CollisionCircle o, ref Vector2 outAxis) {
			return CollisionAlgorithms.overlapCirclePoint(o, this, ref outAxis);
		}
		internal override float getOverlapWithPoly(CollisionPoly o, ref Vector2 outAxis) {
			return CollisionAlgorithms.overlapPolyPoint(o, this, ref outAxis);
		}
		internal override float getOverlapWithRay(CollisionRay o, ref Vector2 outAxis) {
			return CollisionAlgorithms.overlapRayPoint(o, this, ref outAxis);
		}
		internal override float getOverlapWithTriangle(CollisionTriangle o, ref Vector2 outAxis) {
			return CollisionAlgorithms.overlapTrianglePoint(o, this, ref outAxis);
		}
		internal override float getOverlapWithPoint(CollisionPoint o, ref Vector2 outAxis) {
			return CollisionAlgorithms.overlapPointPoint(this, o, ref outAxis);
		}

		public override void rotateRad(float angle) {
			orientation_ += angle;
		}

		public override void setScale(float scale) {
			scale_ = scale;
		}

		public override void moveTo(Vector2 pos) {
			pos_ = pos;
		}

		/// <summary>
		/// A degenerate box with zero width and height at the point.
		/// </summary>
		public override AABBox getBounds() {
			return new AABBox(pos_.x, pos_.x, pos_.y, pos_.y);
		}

		public override float computeMomentOfInertia() {
			return 0;
		}

		public override object Clone() {
			return new CollisionPoint(this);
		}
		public override List<Vector2> getRelativeOutlinePoints() {
			List<Vector2> arr = new List<Vector2>();
			arr.Add(Vector2Util.ZERO);
			arr.Add(Vector2Util.ZERO);
			return arr;
		}
	}
}
