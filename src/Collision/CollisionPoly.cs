/*
 * Implements a convex polygon collision shape for separating-axis tests. Vertices are stored as
 * offsets from pos_, and each edge contributes a unit normal in axes_. projs_ caches the min and
 * max of the offsets along each normal, and spans_ adds the projection of pos_ to give world-space
 * intervals. The constructors and reset methods build these lists together. Moving, rotating or
 * scaling must end with computeSpans, plus computeProjections when offsets change length, so
 * spans_ matches the geometry. pivot_ is the offset between pos_ and the position reported by
 * getPosition.
 */
using System;
using System.Collections.Generic;
using Util;
using Loading;
using Math;
using UnityEngine;
namespace Collision {
	public class CollisionPoly : CollisionShape {
		/// <summary>
		/// A box over the full float range. The width float.MaxValue - float.MinValue overflows to
		/// positive infinity, so its extents and radius are infinite.
		/// </summary>
		public static readonly CollisionPoly UNLIMITED = new CollisionPoly(float.MinValue, float.MaxValue, float.MinValue, float.MaxValue);
		internal List<Vector2> points_ = new List<Vector2>();
		internal List<Vector2> axes_ = new List<Vector2>();
		internal List<Vector2> projs_ = new List<Vector2>();
		internal List<Vector2> spans_ = new List<Vector2>();

		/// <summary>
		/// Offset of pos_ from the caller-visible position. getPosition subtracts it, moveTo adds
		/// it back, and rotation turns it, so the shape swings around that position.
		/// </summary>
		private Vector2 pivot_;
		private CollisionPoly():base(Math.Vector2Util.ZERO, 0) {
		}

		/// <summary>
		/// Builds the shape from world-space vertices in order. lastPoint starts at the final
		/// vertex, so points_[i] is input vertex i-1 (wrapping). axes_[i] is the normal of the edge
		/// from points_[i] to points_[i+1], and r_ ends as the largest vertex distance from the
		/// centroid.
		/// </summary>
		public CollisionPoly(List<Vector2> points) {
			orientation_ = 0;
			pos_ = PolygonUtil.ComputeCentroid(points);
			pivot_ = pos_;
			r_ = 0;
			float len = 0;
			int count = points.Count;
			Vector2 lastPoint = points.Last();
			for (int pi = 0; pi < count; pi++) {
				Vector2 point = points[pi];
				Vector2 dX = lastPoint - pos_;
				len = dX.sqrMagnitude;
				if (r_ < len) {
					r_ = len;
				}
				points_.Add(dX);
				Vector2 axis = point - lastPoint;
				axis = Vector2Util.PerpCopy(axis);
				axis.Normalize();
				axes_.Add(axis);
				spans_.Add(new Vector2());
				
				lastPoint = point;
			}

			r_ = Mathf.Sqrt(r_);
			
			computeProjections();
			computeSpans();
		}

		public CollisionPoly(Vector2 pos, Vector2 extents):this(pos, extents, true) {
		}

		/// <summary>
		/// Builds an axis-aligned box centred on pos. For extents (2,1) the corners are (±2,±1),
		/// the axes X and Y, the projections [-2,2] and [-1,1], and r_ = √5 ≈ 2.24. Opposite edges
		/// share a normal, so two axes suffice and the projections are written directly.
		/// </summary>
		public CollisionPoly(Vector2 pos, Vector2 extents, bool pivotOnCenter) {			
			pos_ = pos;
			r_ = extents.magnitude;
			if (pivotOnCenter) {
				pivot_.x = 0;
				pivot_.y = 0;
			} else {
				pivot_.x = pos_.x;
				pivot_.y = pos_.y;
			}
			points_.Add(new Vector2(extents.x, extents.y));
			points_.Add(new Vector2(extents.x, -extents.y));
			points_.Add(new Vector2(-extents.x, -extents.y));
			points_.Add(new Vector2(-extents.x, extents.y));

			axes_.Add(Vector2Util.UNIT_X);
			axes_.Add(Vector2Util.UNIT_Y);

			projs_.Add(new Vector2(-extents.x, extents.x));
			projs_.Add(new Vector2(-extents.y, extents.y));
			spans_.Add(new Vector2());
			spans_.Add(new Vector2());

			computeSpans ();
		}

		public CollisionPoly(float left, float right, float top, float bottom) : this(left, right, top, bottom, true) {
		}
		/// <summary>
		/// Converts edges to a centre and half-sizes: left 0, right 4, top 0, bottom 2 gives pos
		/// (2,1) and extents (2,1).
		/// </summary>
		public CollisionPoly(float left, float right, float top, float bottom, bool pivotOnCenter) : this(new Vector2((left + right) * 0.5f, (top + bottom) * 0.5f), new Vector2((right - left) * 0.5f, (bottom - top) * 0.5f), pivotOnCenter) {
		}
		public CollisionPoly(Rect aabb) : this(aabb.xMin, aabb.xMax, aabb.yMin, aabb.yMax) {
		}
		public CollisionPoly(AABBox aabb) : this(aabb.l_, aabb.r_, aabb.t_, aabb.b_) {
		}
		/// <summary>
		/// Copies every cached list into the new instance's own lists, so the clone can be moved or
		/// rotated without changing the source.
		/// </summary>
		public CollisionPoly(CollisionPoly o):base(o) {
			pivot_ = o.pivot_;
			points_.AddRange(o.points_);
			axes_.AddRange(o.axes_);
			projs_.AddRange(o.projs_);
			spans_.AddRange(o.spans_);
		}

		static List<Loadable> GetLoadableParams() {
			List<Loadable> arr = new List<Loadable>();
			arr.Add(LoadableList.CreateInstance<Vector2>("Points", null, SetPoints));
			return arr;
		}

		/// <summary>
		/// Loader callback that casts the target to CollisionPoly and rebuilds it from the loaded
		/// vertices.
		/// </summary>
		static void SetPoints(object target, List<Vector2> points) {
			CollisionPoly poly = target as CollisionPoly;
			poly.reset(points);
		}

		/// <summary>
		/// Same steps as the list constructor, after clearing the lists and restoring unit scale
		/// and zero orientation so the instance can be reused.
		/// </summary>
		public void reset(List<Vector2> points) {
			axes_.Clear();
			projs_.Clear();
			spans_.Clear();
			points_.Clear();
			scale_ = 1f;
			orientation_ = 0;
			pos_ = PolygonUtil.ComputeCentroid(points);
			pivot_ = pos_;
			r_ = 0;
			float len = 0;
			int count = points.Count;
			Vector2 lastPoint = points.Last();
			for (int pi = 0; pi < count; pi++) {
				Vector2 point = points[pi];
				Vector2 dX = lastPoint - pos_;
				len = dX.sqrMagnitude;
				if (r_ < len) {
					r_ = len;
				}
				points_.Add(dX);
				Vector2 axis = point - lastPoint;
				axis = Vector2Util.PerpCopy(axis);
				axis.Normalize();
				axes_.Add(axis);
				spans_.Add(Vector2.zero);
				
				lastPoint = point;
			}

			r_ = Mathf.Sqrt (r_);

			computeProjections();
			computeSpans();
		}

		public void reset(float left, float right, float top, float bottom) {
			reset(left, right, top, bottom, true);
		}

		/// <summary>
		/// Once the edges are made relative to the centre, left = -xx and right = xx (likewise top
		/// and bottom), so corners and projections are symmetric; e.g. 0,4,0,2 gives pos (2,1), xx
		/// 2, yy 1 and r_ √5.
		/// </summary>
		public void reset(float left, float right, float top, float bottom, bool pivotOnCenter) {
			axes_.Clear();
			projs_.Clear();
			spans_.Clear();
			points_.Clear();
			scale_ = 1f;
			orientation_ = 0;
			pos_.x = (left + right) * 0.5f;
			pos_.y = (top + bottom) * 0.5f;
			if (pivotOnCenter) {
				pivot_.x = 0;
				pivot_.y = 0;
			} else {
				pivot_.x = pos_.x;
				pivot_.y = pos_.y;
			}

			left -= pos_.x;
			right -= pos_.x;
			top -= pos_.y;
			bottom -= pos_.y;

			points_.Add(new Vector2(left, top));
			points_.Add(new Vector2(left, bottom));
			points_.Add(new Vector2(right, bottom));
			points_.Add(new Vector2(right, top));

			axes_.Add(Vector2Util.UNIT_X);
			axes_.Add(Vector2Util.UNIT_Y);

			float xx = (right - left) * 0.5f;
			float yy = (bottom - top) * 0.5f;

			r_ = xx * xx + yy * yy;
			r_ = Mathf.Sqrt(r_);

			projs_.Add(new Vector2(-xx, xx));
			projs_.Add(new Vector2(-yy, yy));
			spans_.Add(new Vector2());
			spans_.Add(new Vector2());

			computeSpans();
		}

		public void reset(Vector2 pos, Vector2 extents) {
			reset(pos, extents, true);
		}

		public void reset(Vector2 pos, Vector2 extents, bool pivotOnCenter) {
			axes_.Clear();
			projs_.Clear();
			spans_.Clear();
			points_.Clear();
			scale_ = 1f;
			orientation_ = 0;
			
			pos_ = pos;
			r_ = extents.magnitude;
			if (pivotOnCenter) {
				pivot_.x = 0;
				pivot_.y = 0;
			} else {
				pivot_.x = pos_.x;
				pivot_.y = pos_.y;
			}
			points_.Add(new Vector2(extents.x, extents.y));
			points_.Add(new Vector2(extents.x, -extents.y));
			points_.Add(new Vector2(-extents.x, -extents.y));
			points_.Add(new Vector2(-extents.x, extents.y));
			
			axes_.Add(Vector2Util.UNIT_X);
			axes_.Add(Vector2Util.UNIT_Y);
			
			projs_.Add(new Vector2(-extents.x, extents.x));
			projs_.Add(new Vector2(-extents.y, extents.y));
			spans_.Add(new Vector2());
			spans_.Add(new Vector2());

			computeSpans ();
		}
		
		/// <summary>
		/// For each axis, finds the min (x) and max (y) of the offsets' dot products with it. The
		/// else-if is enough because a new minimum can never also exceed the running maximum. Needs
		/// at least one vertex.
		/// </summary>
		void computeProjections() {
			projs_.Clear();
			int count = axes_.Count;
			for (int ii = 0; ii < count; ii++) {
				Vector2 axis = axes_[ii];
				
				Vector2 point = points_[0];
				float val = Vector2Util.Dot(point, axis);
				Vector2 proj = new Vector2(val, val);
				int jj = 1;
				int jsz = points_.Count;
				for (; jj < jsz; jj++) {
					point = points_[jj];
					val = Vector2Util.Dot(point, axis);
					if (val < proj.x) {
						proj.x = val;
					} else if (val > proj.y) {
						proj.y = val;
					}
				}
				
				projs_.Add(proj);
			}
		}
		
		/// <summary>
		/// Shifts each cached projection by pos_·axis to get a world interval; e.g. pos (3,0), axis
		/// (1,0), projection [-2,2] gives span [1,5]. The loop runs over spans_, so axes_ and
		/// projs_ need at least as many entries.
		/// </summary>
		void computeSpans() {
			int count = spans_.Count;
			for (int ii = 0; ii < count; ii++) {
				Vector2 axis = axes_[ii];
				Vector2 proj = projs_[ii];
				float posVal = Vector2Util.Dot(pos_, axis);
				spans_[ii] = new Vector2(posVal + proj.x, posVal + proj.y);
			}
		}
		
		/// <summary>
		/// Computes the interval live from the current vertices instead of reading spans_, so it
		/// works for any axis, not only edge normals.
		/// </summary>
		internal override Vector2 getSpan(Vector2 axis) {
			Vector2 val = points_[0];
			float proj = Vector2Util.Dot(val, axis);
			Vector2 proj2 = new Vector2(proj, proj);

			int ii = 1;
			int sz = points_.Count;
			for (; ii < sz; ii++) {
				val = points_[ii];
				proj = Vector2Util.Dot(val, axis);
				if (proj < proj2.x) {
					proj2.x = proj;
				} else if (proj > proj2.y) {
					proj2.y = proj;
				}
			}

			proj = Vector2Util.Dot(pos_, axis);
			proj2.x += proj;
			proj2.y += proj;

			return proj2;
		}

		/// <summary>
		/// Finds the vertex whose stored offset is nearest pos and returns the unit direction from
		/// pos to it. Offsets are relative to pos_, so pos is compared in that frame.
		/// </summary>
		internal Vector2 getClosestVertexAxis(Vector2 pos) {
			Vector2 vertPoint;
			float closestSqrDist = float.MaxValue;
			int closestIdx = 0;
			int ii = 0;
			int sz = points_.Count;
			for (; ii < sz; ii++) {
				vertPoint = points_[ii];
				float dist = (vertPoint - pos).sqrMagnitude;
				if (dist < closestSqrDist) {
					closestSqrDist = dist;
					closestIdx = ii;
				}
			}
			vertPoint = points_[closestIdx];
			Vector2 axis = vertPoint - pos;
			axis.Normalize();
			return axis;
		}

		/// <summary>
		/// Quick reject on the two bounding circles (strict &lt;, so circles that only touch fail),
		/// then double dispatch into the other shape's polygon test.
		/// </summary>
		public override bool collidesWith(CollisionShape o) {
			float r = r_ + o.r_;
			float dx = pos_.x - o.pos_.x;
			float dy = pos_.y - o.pos_.y;
			float dist = dx * dx + dy * dy;
			return	dist < r * r &&
					o.collidesWithPoly(this);
		}

		internal override bool collidesWithCircle  (CollisionCircle o) {
			return CollisionAlgorithms.checkCirclePoly (o, this);
		}
		internal override bool collidesWithPoly	   (CollisionPoly o) {
			return CollisionAlgorithms.checkPolyPoly (this, o);
		}
		internal override bool collidesWithRay	   (CollisionRay o) {
			return CollisionAlgorithms.checkPolyRay (this, o);
		}
		internal override bool collidesWithTriangle(CollisionTriangle o) {
			return CollisionAlgorithms.checkPolyTriangle (this, o);
		}
		internal override bool collidesWithPoint   (CollisionPoint o) {
			return CollisionAlgorithms.checkPolyPoint (this, o);
		}

		public override float getOverlap(CollisionShape o, ref Vector2 outAxis) {
			return o.getOverlapWithPoly(this, ref outAxis);
		}
		
		internal override float getOverlapWithCircle(CollisionCircle o, ref Vector2 outAxis) {
			return CollisionAlgorithms.overlapCirclePoly(o, this, ref outAxis);
		}

		internal override float getOverlapWithPoly(CollisionPoly o, ref Vector2 outAxis) {
			return CollisionAlgorithms.overlapPolyPoly(this, o, ref outAxis);
		}

		internal override float getOverlapWithRay(CollisionRay o, ref Vector2 outAxis) {
			return CollisionAlgorithms.overlapPolyRay(this, o, ref outAxis);
		}

		internal override float getOverlapWithTriangle(CollisionTriangle o, ref Vector2 outAxis) {
			return CollisionAlgorithms.overlapPolyTriangle(this, o, ref outAxis);
		}
		internal override float getOverlapWithPoint(CollisionPoint o, ref Vector2 outAxis) {
			return CollisionAlgorithms.overlapPolyPoint(this, o, ref outAxis);
		}

		/// <summary>
		/// Rotates offsets and normals by the same angle, which keeps their dot products, so projs_
		/// stays valid and only spans_ is recomputed.
		/// </summary>
		public override void rotateRad(float angle) {
			orientation_ += angle;

			float s = Mathf.Sin(angle);
			float c = Mathf.Cos(angle);
			
			Vector2 pt = new Vector2();
			Vector2 point;
			{
				int ii = 0;
				int sz = points_.Count;
				for (; ii < sz; ii++) {
					point = points_[ii];
					pt.x = point.x * c - point.y * s;
					pt.y = point.x * s + point.y * c;
					points_[ii] = pt;
				}
			}
			{
				int ii = 0;
				int sz = axes_.Count;
				for (; ii < sz; ii++) {
					point = axes_[ii];
					pt.x = point.x * c - point.y * s;
					pt.y = point.x * s + point.y * c;
					axes_[ii] = pt;
				}
			}
			// Turns the pivot offset around the caller-visible position. With pivot_ zero, pos_
			// stays where it is.
			pos_ -= pivot_;
			pt.x = pivot_.x * c - pivot_.y * s;
			pt.y = pivot_.x * s + pivot_.y * c;
			pivot_ = pt;
			pos_ += pivot_;

			computeSpans();
		}

		/// <summary>
		/// Multiplies offsets and r_ by the ratio to the current scale; e.g. going from 1 to 2
		/// doubles both. Projections are recomputed because the offsets' lengths change.
		/// </summary>
		public override void setScale(float scale) {
			if (scale != scale_) {
				float diff = scale / scale_;
				{
					int ii = 0;
					int sz = points_.Count;
					for (; ii < sz; ii++) {
						Vector2 point = points_[ii];
						points_[ii] = point * diff;
					}
				}
				computeProjections();
				computeSpans();
				
				r_ *= diff;
				scale_ = scale;
			}
		}
		
		/// <summary>
		/// Inverse of getPosition: stores pos + pivot_.
		/// </summary>
		public override void moveTo(Vector2 pos) {
			pos_ = pos + pivot_;
			computeSpans();
		}

		public override void move(Vector2 dist) {
			pos_ += dist;
			computeSpans();
		}

		public override Vector2 getPosition() {
			return pos_ - pivot_;
		}

		/// <summary>
		/// Adds pos_ to the min and max of the current, possibly rotated offsets.
		/// </summary>
		public override AABBox getBounds() {
			Vector2 point = points_[0];
			float minX = point.x;
			float maxX = point.x;
			float minY = point.y;
			float maxY = point.y;
			int ii = 1;
			int sz = points_.Count;
			for (; ii < sz; ii++) {
				point = points_[ii];
				if (point.x < minX) {
					minX = point.x;
				} else if (point.x > maxX) {
					maxX = point.x;
				}

				if (point.y < minY) {
					minY = point.y;
				} else if (point.y > maxY) {
					maxY = point.y;
				}
			}

			return new AABBox(pos_.x + minX, pos_.x + maxX, pos_.y + minY, pos_.y + maxY);
		}

		/// <summary>
		/// Sums each edge's term over the vertex offsets and divides by 12, giving the polygon's
		/// second moment of area about pos_ with no mass factor. It follows the current scale and
		/// vertex order.
		/// </summary>
		public override float computeMomentOfInertia() {
			float acc = 0;
			int ii = 0;
			int sz = points_.Count;
			Vector2 lastPoint = points_.Last();
			for (; ii < sz; ii++) {
				Vector2 point = points_[ii];
				acc += (point.x * (point.x + lastPoint.x) + lastPoint.x * lastPoint.x + point.y * (point.y + lastPoint.y) + lastPoint.y * lastPoint.y) * Vector2Util.Cross(point, lastPoint);
				lastPoint = point;
			}
			return acc / 12f;
		}

		public override object Clone() {
			return new CollisionPoly(this);
		}

		/// <summary>
		/// Offsets relative to getPosition() rather than to pos_, since pos_ = position + pivot_.
		/// </summary>
		public override List<Vector2> getRelativeOutlinePoints() {
			List<Vector2> arr = new List<Vector2>();
			int ii = 0;
			int sz = points_.Count;
			for (; ii < sz; ii++) {
				arr.Add(points_[ii] + pivot_);
			}
			return arr;
		}
	}
}
