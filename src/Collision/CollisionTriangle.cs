/*
 * Triangle collision shape for separating-axis tests. It keeps its vertices relative to the
 * centroid pos_, along with three things for each edge: the unit edge normal, the (min,max)
 * projection of the vertices on it in proj*, and that interval shifted into world space in span*.
 * Construction and reset fill all of these. Rotation, scaling and moving update only what they
 * change and then recompute spans. Collision and overlap calls first reject with the bounding
 * radius r_, then double-dispatch to the other shape, which forwards to CollisionAlgorithms.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Loading;

using Math;

namespace Collision
{
	public class CollisionTriangle : CollisionShape
	{
		/// <summary>
		/// Once construction or reset has run, these hold offsets from pos_, not world coordinates.
		/// </summary>
		internal Vector2 pointA_;
		internal Vector2 pointB_;
		internal Vector2 pointC_;
		/// <summary>
		/// Unit normals of each edge, built by swapping and negating the edge delta; rotateRad
		/// turns them, scaling leaves them alone.
		/// </summary>
		internal Vector2 axisAB_ = new Vector2();
		internal Vector2 axisBC_ = new Vector2();
		internal Vector2 axisCA_ = new Vector2();
		/// <summary>
		/// Min in x and max in y of the relative vertices projected on the matching axis; they
		/// depend only on shape, rotation and scale, not on position.
		/// </summary>
		internal Vector2 projAB_ = new Vector2();
		internal Vector2 projBC_ = new Vector2();
		internal Vector2 projCA_ = new Vector2();
		/// <summary>
		/// proj* shifted by the projection of pos_ on the same axis, giving world-space intervals;
		/// recomputed after every move, rotation or scale.
		/// </summary>
		internal Vector2 spanAB_ = new Vector2();
		internal Vector2 spanBC_ = new Vector2();
		internal Vector2 spanCA_ = new Vector2();
		/// <summary>
		/// Starts equal to the centroid, so pos_ minus pivot_ starts at the origin; getPosition
		/// reports that difference and moveTo sets it.
		/// </summary>
		internal Vector2 pivot_;

		private CollisionTriangle()
			:base(Vector2Util.ZERO, 0) {}

		/// <summary>
		/// Example: A(0,0), B(3,0), C(0,3) gives centroid (1,1) and axisAB (0,1). The relative
		/// vertices are (-1,-1), (2,-1) and (-1,2), and r_ is sqrt(5): the largest squared
		/// distance, rooted once at the end. Projections must come before spans, which build on
		/// them.
		/// </summary>
		public CollisionTriangle(Vector2 pointA, Vector2 pointB, Vector2 pointC)
		{
			pos_ = (pointA + pointB + pointC) / 3;
			pivot_ = pos_;
			pointA_ = pointA;
			pointB_ = pointB;
			pointC_ = pointC;
			
			axisAB_.x = pointA_.y - pointB_.y;
			axisAB_.y = pointB_.x - pointA_.x;
			axisAB_.Normalize();
			axisBC_.x = pointB_.y - pointC_.y;
			axisBC_.y = pointC_.x - pointB_.x;
			axisBC_.Normalize();
			axisCA_.x = pointC_.y - pointA_.y;
			axisCA_.y = pointA_.x - pointC_.x;
			axisCA_.Normalize();

			pointA_.x -= pos_.x;
			pointA_.y -= pos_.y;
			r_ = pointA_.x * pointA_.x + pointA_.y * pointA_.y;
			pointB_.x -= pos_.x;
			pointB_.y -= pos_.y;
			float dist = pointB_.x * pointB_.x + pointB_.y * pointB_.y;
			if (r_ < dist) r_ = dist;
			pointC_.x -= pos_.x;
			pointC_.y -= pos_.y;
			dist = pointC_.x * pointC_.x + pointC_.y * pointC_.y;
			if (r_ < dist) r_ = dist;
			r_ = Mathf.Sqrt(r_);

			computeProjections();
			computeSpans();
		}

		/// <summary>
		/// Copies every cached value, so the clone needs no recomputation; Vector2 is a struct, so
		/// the two shapes share no vertex state.
		/// </summary>
		public CollisionTriangle(CollisionTriangle o)
			:base(o)
		{
			pointA_ = o.pointA_;
			pointB_ = o.pointB_;
			pointC_ = o.pointC_;
			axisAB_ = o.axisAB_;
			axisBC_ = o.axisBC_;
			axisCA_ = o.axisCA_;
			projAB_ = o.projAB_;
			projBC_ = o.projBC_;
			projCA_ = o.projCA_;
			spanAB_ = o.spanAB_;
			spanBC_ = o.spanBC_;
			spanCA_ = o.spanCA_;
			pivot_ = o.pivot_;
		}

		/// <summary>
		/// PointA and PointB are only stored by name; the PointC entry builds the triangle, because
		/// SetLastPoint calls reset with all three points. PointC must therefore stay last in this
		/// list.
		/// </summary>
		private static List<Loadable> GetLoadableParams()
		{
			var loadables = new List<Loadable>();
			loadables.Add(LoadableVector2.CreateInstance("PointA", Vector2Util.ZERO, LoadableUtil.SetVarByNameCallback <CollisionTriangle, Vector2>("pointA_")));
			loadables.Add(LoadableVector2.CreateInstance("PointB", Vector2Util.ZERO, LoadableUtil.SetVarByNameCallback <CollisionTriangle, Vector2>("pointB_")));
			loadables.Add(LoadableVector2.CreateInstance("PointC", Vector2Util.ZERO, SetLastPoint));
			return loadables;
		}

		private static void SetLastPoint(object target, Vector2 pos)
		{
			var tri = target as CollisionTriangle;
			tri.reset(tri.pointA_, tri.pointB_, pos);
		}

		/// <summary>
		/// Same setup as the three-point constructor, but it also restores scale_ to 1 and
		/// orientation_ to 0, discarding earlier rotation and scaling.
		/// </summary>
		public void reset(Vector2 pointA, Vector2 pointB, Vector2 pointC)
		{
			scale_ = 1;
			orientation_ = 0;
			pos_ = (pointA + pointB + pointC) / 3;
			pivot_ = pos_;
			pointA_ = pointA;
			pointB_ = pointB;
			pointC_ = pointC;
			
			axisAB_.x = pointA_.y - pointB_.y;
			axisAB_.y = pointB_.x - pointA_.x;
			axisAB_.Normalize();
			axisBC_.x = pointB_.y - pointC_.y;
			axisBC_.y = pointC_.x - pointB_.x;
			axisBC_.Normalize();
			axisCA_.x = pointC_.y - pointA_.y;
			axisCA_.y = pointA_.x - pointC_.x;
			axisCA_.Normalize();

			pointA_ -= pos_;
			r_ = pointA_.x * pointA_.x + pointA_.y * pointA_.y;
			pointB_ -= pos_;
			float dist = pointB_.x * pointB_.x + pointB_.y * pointB_.y;
			if (r_ < dist) r_ = dist;
			pointC_ -= pos_;
			dist = pointC_.x * pointC_.x + pointC_.y * pointC_.y;
			if (r_ < dist) r_ = dist;
			r_ = Mathf.Sqrt(r_);

			computeProjections();
			computeSpans();
		}

		private void computeProjections()
		{
			// Min and max start at A's projection and then widen with B and C; a value below min
			// cannot also exceed max, hence the else. In the constructor example, the projections
			// on axisAB (0,1) are -1, -1 and 2, giving (-1, 2).
			projAB_.x = pointA_.x * axisAB_.x + pointA_.y * axisAB_.y;
			projAB_.y = projAB_.x;
			float proj = pointB_.x * axisAB_.x + pointB_.y * axisAB_.y;
			if (proj < projAB_.x) projAB_.x = proj;
			else if (proj > projAB_.y) projAB_.y = proj;
			proj = pointC_.x * axisAB_.x + pointC_.y * axisAB_.y;
			if (proj < projAB_.x) projAB_.x = proj;
			else if (proj > projAB_.y) projAB_.y = proj;
			
			projBC_.x = pointA_.x * axisBC_.x + pointA_.y * axisBC_.y;
			projBC_.y = projBC_.x;
			proj = pointB_.x * axisBC_.x + pointB_.y * axisBC_.y;
			if (proj < projBC_.x) projBC_.x = proj;
			else if (proj > projBC_.y) projBC_.y = proj;
			proj = pointC_.x * axisBC_.x + pointC_.y * axisBC_.y;
			if (proj < projBC_.x) projBC_.x = proj;
			else if (proj > projBC_.y) projBC_.y = proj;

			projCA_.x = pointA_.x * axisCA_.x + pointA_.y * axisCA_.y;
			projCA_.y = projCA_.x;
			proj = pointB_.x * axisCA_.x + pointB_.y * axisCA_.y;
			if (proj < projCA_.x) projCA_.x = proj;
			else if (proj > projCA_.y) projCA_.y = proj;
			proj = pointC_.x * axisCA_.x + pointC_.y * axisCA_.y;
			if (proj < projCA_.x) projCA_.x = proj;
			else if (proj > projCA_.y) projCA_.y = proj;
		}

		private void computeSpans()
		{
			// Continuing the constructor example, pos_ (1,1) on axisAB (0,1) gives tp 1, so spanAB
			// becomes (0, 3): edge AB lies at y 0 and C at y 3.
			float tp = pos_.x * axisAB_.x + pos_.y * axisAB_.y;
			spanAB_.x = tp + projAB_.x;
			spanAB_.y = tp + projAB_.y;
			tp = pos_.x * axisBC_.x + pos_.y * axisBC_.y;
			spanBC_.x = tp + projBC_.x;
			spanBC_.y = tp + projBC_.y;
			tp = pos_.x * axisCA_.x + pos_.y * axisCA_.y;
			spanCA_.x = tp + projCA_.x;
			spanCA_.y = tp + projCA_.y;
		}

		/// <summary>
		/// Uncached form of the same computation for any axis, such as one supplied by another
		/// shape; it returns the world-space (min,max) interval.
		/// </summary>
		internal override Vector2 getSpan(Vector2 axis)
		{
			var span = new Vector2();
			span.x = pointA_.x * axis.x + pointA_.y * axis.y;
			span.y = span.x;
			float proj = pointB_.x * axis.x + pointB_.y * axis.y;
			if (proj < span.x) span.x = proj;
			else if (proj > span.y) span.y = proj;
			proj = pointC_.x * axis.x + pointC_.y * axis.y;
			if (proj < span.x) span.x = proj;
			else if (proj > span.y) span.y = proj;
			proj = pos_.x * axis.x + pos_.y * axis.y;
			span.x += proj;
			span.y += proj;
			return span;
		}

		/// <summary>
		/// Picks the vertex with the smallest squared distance to pos, comparing the stored
		/// relative vertices as they are, and returns the unit vector from pos towards it. Ties
		/// fall through: if A equals B, then B or C wins; if B equals C, C wins.
		/// </summary>
		internal Vector2 getClosestVertexAxis(Vector2 pos)
		{
			float distA = Vector2Util.DistSqrd(pointA_, pos);
			float distB = Vector2Util.DistSqrd(pointB_, pos);
			float distC = Vector2Util.DistSqrd(pointC_, pos);
			var axis = new Vector2();
			if (distA < distB && distA < distC)
			{
				axis.x = pointA_.x - pos.x;
				axis.y = pointA_.y - pos.y;
			}
			else if (distB < distC)
			{
				axis.x = pointB_.x - pos.x;
				axis.y = pointB_.y - pos.y;
			}
			else
			{
				axis.x = pointC_.x - pos.x;
				axis.y = pointC_.y - pos.y;
			}
			axis.Normalize();
			return axis;
		}

		public override bool collidesWith(CollisionShape o)
		{
			// Bounding-circle check first: if the centres are at least r_ + o.r_ apart, the exact
			// test is skipped. Comparing squared distances avoids a square root.
			float minDist = r_ + o.r_;
			float dx = pos_.x - o.pos_.x;
			float dy = pos_.y - o.pos_.y;
			float distSqrd = (dx * dx) + (dy * dy);
			// Double dispatch: the other shape picks the pair-specific algorithm through its
			// collidesWithTriangle.
			return distSqrd < minDist * minDist && o.collidesWithTriangle(this);
		}

		internal override bool collidesWithCircle(CollisionCircle o)
		{
			return CollisionAlgorithms.checkCircleTriangle(o, this);
		}

		internal override bool collidesWithPoly(CollisionPoly o)
		{
			return CollisionAlgorithms.checkPolyTriangle(o, this);
		}

		internal override bool collidesWithRay(CollisionRay o)
		{
			return CollisionAlgorithms.checkRayTriangle(o, this);
		}

		internal override bool collidesWithTriangle(CollisionTriangle o)
		{
			return CollisionAlgorithms.checkTriangleTriangle(o, this);
		}

		internal override bool collidesWithPoint(CollisionPoint o)
		{
			return CollisionAlgorithms.checkTrianglePoint(this, o);
		}

		/// <summary>
		/// Same double-dispatch pattern for overlap, passing outAxis along by ref.
		/// </summary>
		public override float getOverlap(CollisionShape o, ref Vector2 outAxis)
		{
			return o.getOverlapWithTriangle(this, ref outAxis);
		}

		internal override float getOverlapWithCircle(CollisionCircle o, ref Vector2 outAxis)
		{
			return CollisionAlgorithms.overlapCircleTriangle(o, this, ref outAxis);
		}

		internal override float getOverlapWithPoly(CollisionPoly o, ref Vector2 outAxis)
		{
			return CollisionAlgorithms.overlapPolyTriangle(o, this, ref outAxis);
		}

		internal override float getOverlapWithRay(CollisionRay o, ref Vector2 outAxis)
		{
			return CollisionAlgorithms.overlapRayTriangle(o, this, ref outAxis);
		}

		internal override float getOverlapWithTriangle(CollisionTriangle o, ref Vector2 outAxis)
		{
			return CollisionAlgorithms.overlapTriangleTriangle(this, o, ref outAxis);
		}

		internal override float getOverlapWithPoint(CollisionPoint o, ref Vector2 outAxis)
		{
			return CollisionAlgorithms.overlapTrianglePoint(this, o, ref outAxis);
		}

		public override void rotateRad(float angle)
		{
			// Vertices and edge normals turn by the same angle, so their projections stay valid
			// and only spans need recomputing. The pivot offset is rotated too and pos_ is rebuilt
			// from it, so getPosition stays put while the centroid orbits it.
			orientation_ += angle;
			float sina = Mathf.Sin(angle);
			float cosa = Mathf.Cos(angle);
			float tp = pointA_.x * cosa - pointA_.y * sina;
			pointA_.y = pointA_.x * sina + pointA_.y * cosa;
			pointA_.x = tp;
			tp = pointB_.x * cosa - pointB_.y * sina;
			pointB_.y = pointB_.x * sina + pointB_.y * cosa;
			pointB_.x = tp;
			tp = pointC_.x * cosa - pointC_.y * sina;
			pointC_.y = pointC_.x * sina + pointC_.y * cosa;
			pointC_.x = tp;
			tp = axisAB_.x * cosa - axisAB_.y * sina;
			axisAB_.y = axisAB_.x * sina + axisAB_.y * cosa;
			axisAB_.x = tp;
			tp = axisBC_.x * cosa - axisBC_.y * sina;
			axisBC_.y = axisBC_.x * sina + axisBC_.y * cosa;
			axisBC_.x = tp;
			tp = axisCA_.x * cosa - axisCA_.y * sina;
			axisCA_.y = axisCA_.x * sina + axisCA_.y * cosa;
			axisCA_.x = tp;
			pos_ -= pivot_;
			tp = pivot_.x * cosa - pivot_.y * sina;
			pivot_.y = pivot_.x * sina + pivot_.y * cosa;
			pivot_.x = tp;
			pos_ += pivot_;
			computeSpans();
		}

		public override void setScale(float scale)
		{
			// The new scale is relative to the current scale_: going from 1 to 2 gives mod 2, then
			// back to 1 gives 0.5. The axes stay unit length, so projections must be redone, and
			// r_ scales by the same factor. The stored scale becomes the divisor of the next call.
			float mod = scale / scale_;
			pointA_ *= mod;
			pointB_ *= mod;
			pointC_ *= mod;
			computeProjections();
			computeSpans();
			r_ *= mod;
			scale_ = scale;
		}

		public override void moveTo(Vector2 pos)
		{
			// Places the shape's origin at pos; the centroid sits pivot_ away from it.
			pos_ = pos + pivot_;
			computeSpans();
		}

		public override void move(Vector2 dist)
		{
			// Relative move; pivot_ is unchanged, so getPosition shifts by dist as well.
			pos_ += dist;
			computeSpans();
		}

		public override Vector2 getPosition()
		{
			return pos_-pivot_;
		}

		public override AABBox getBounds()
		{
			// Uses the relative vertices only, so the box is centred near the centroid and does
			// not include pos_. A and B seed min and max, then C widens them.
			float minX, maxX;
			if (pointB_.x < pointA_.x)
			{
				minX = pointB_.x;
				maxX = pointA_.x;
			}
			else
			{
				minX = pointA_.x;
				maxX = pointB_.x;
			}
			float minY, maxY;
			if (pointB_.y < pointA_.y)
			{
				minY = pointB_.y;
				maxY = pointA_.y;
			}
			else
			{
				minY = pointA_.y;
				maxY = pointB_.y;
			}
			if (pointC_.x < minX)
			{
				minX = pointC_.x;
			}
			else if (pointC_.x > maxX)
			{
				maxX = pointC_.x;
			}
			if (pointC_.y < minY)
			{
				minY = pointC_.y;
			}
			else if (pointC_.y > maxY)
			{
				maxY = pointC_.y;
			}
			return new AABBox(minX, maxX, minY, maxY);
		}

		public override float computeMomentOfInertia()
		{
			// ab is the triangle's extent across edge AB, i.e. its height, and da is the length of
			// AB. ez is C's offset from A along AB's direction, since hz is perpendicular to AB's
			// normal. These combine into the formula divided by 36.
			float ab = projAB_.y - projAB_.x;
			float da = Vector2Util.Dist(pointA_, pointB_);
			Vector2 ed = pointC_ - pointA_;
			Vector2 hz = -Vector2Util.PerpCopy(axisAB_);
			float ez = Vector2Util.Dot(ed, hz);
			return (da * ab * ((da * da) - (ez * da) + (ez * ez) + (ab * ab))) / 36;
		}

		public override System.Object Clone()
		{
			return new CollisionTriangle(this);
		}

		public override List<Vector2> getRelativeOutlinePoints()
		{
			var points = new List<Vector2>();
			// Adding pivot_ back gives points relative to the shape origin; before any rotation or
			// scaling these equal the input points.
			points.Add(pointA_ + pivot_);
			points.Add(pointB_ + pivot_);
			points.Add(pointC_ + pivot_);
			return points;
		}
	}
}
