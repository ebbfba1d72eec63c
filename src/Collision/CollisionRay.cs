/*
 * Provides 2D collision shapes: a straight segment stored as a midpoint plus two endpoint offsets,
 * an abstract base that holds position, bounding radius, scale and orientation, and a composite
 * made of several child shapes. Pair tests use double dispatch: collidesWith first rejects on
 * bounding circles, then calls o.collidesWithRay(this) (or the matching method), so the second
 * shape picks the pair-specific routine in CollisionAlgorithms. Overlap queries follow the same
 * route through getOverlap and getOverlapWithX, writing the chosen axis into a ref argument. The
 * composite forwards every query to its children and combines the results. Its static scratch
 * vectors Axis and Dist, and the CollisionAlgorithms.IAREA_POINT used by containsPos, are shared
 * by all instances.
 */
using System.Collections.Generic;

using UnityEngine;

using Math;
using Loading;
using Util;

namespace Collision {
	/// <summary>
	/// A segment centred on pos_. r_ is half its length, so the bounding circle passes through both
	/// endpoints.
	/// </summary>
	public class CollisionRay : CollisionShape {
		/// <summary>
		/// Endpoints are stored relative to pos_ and are mirrored around it. Example: start (0,0)
		/// and end (4,2) give pos_ (2,1), p1_ (-2,-1), p2_ (2,1), length_ about 4.47 and r_ about
		/// 2.24.
		/// </summary>
		internal Vector2 p1_ = new Vector2();
		internal Vector2 p2_ = new Vector2();
		/// <summary>
		/// Unit vector from p1_ to p2_. Unity's Normalize gives a zero vector for a zero-length
		/// ray, which also zeroes axis_ and span_.
		/// </summary>
		internal Vector2 dir_ = new Vector2();
		/// <summary>
		/// dir_ turned 90 degrees counterclockwise, so it is the segment's normal.
		/// </summary>
		internal Vector2 axis_ = new Vector2();
		/// <summary>
		/// Both components hold the projection of pos_ onto axis_, because the whole segment
		/// projects to one value along its own normal.
		/// </summary>
		internal Vector2 span_ = new Vector2();
		/// <summary>
		/// Full length. setScale does not update it, while r_ is scaled.
		/// </summary>
		internal float length_;

		/// <summary>
		/// Leaves position and radius at zero. scale_ stays at its initializer of 1.
		/// </summary>
		private CollisionRay () : base(Vector2Util.ZERO, 0) {
		}
		/// <summary>
		/// Takes absolute endpoints and sets the same fields as resetRay, but leaves scale_
		/// untouched.
		/// </summary>
		public CollisionRay (Vector2 start, Vector2 end) {
			orientation_ = 0;
			pos_.x = (start.x + end.x) / 2;
			pos_.y = (start.y + end.y) / 2;
			p1_.x = start.x - pos_.x;
			p1_.y = start.y - pos_.y;
			p2_.x = end.x - pos_.x;
			p2_.y = end.y - pos_.y;
			dir_.x = p2_.x - p1_.x;
			dir_.y = p2_.y - p1_.y;
			length_ = dir_.magnitude;
			dir_.Normalize ();
			r_ = length_ / 2;

			axis_.x = -dir_.y;
			axis_.y = dir_.x;
			
			span_.x = pos_.x * axis_.x + pos_.y * axis_.y;
			span_.y = span_.x;
		}
		/// <summary>
		/// Vector2 is a struct, so each assignment copies the value and the new ray changes
		/// independently of o.
		/// </summary>
		public CollisionRay (CollisionRay o) : base(o) {
			p1_ = o.p1_;
			p2_ = o.p2_;
			dir_ = o.dir_;
			axis_ = o.axis_;
			span_ = o.span_;
			length_ = o.length_;
		}

		/// <summary>
		/// StartPos writes p1_ directly. EndPos then rebuilds the ray through SetEnd, which reads
		/// p1_, so StartPos has to be applied first for the start to take effect.
		/// </summary>
		static List<Loadable> GetLoadableParams () {
			List<Loadable> loadables = new List<Loadable> ();
			loadables.Add (LoadableVector2.CreateInstance ("StartPos", Vector2Util.ZERO, LoadableUtil.SetVarByNameCallback <CollisionRay, Vector2> ("p1_")));
			loadables.Add (LoadableVector2.CreateInstance ("EndPos", Vector2Util.ZERO, SetEnd));
			return loadables;
		}
		/// <summary>
		/// Uses p1_ as the absolute start. That holds while pos_ is still zero, as after the
		/// private constructor.
		/// </summary>
		static void SetEnd (object target, Vector2 pos) {
			CollisionRay ray = (target as CollisionRay);
			ray.resetRay (ray.p1_, pos);
		}
		/// <summary>
		/// Rebuilds every field from absolute endpoints. It also resets scale_ to 1 and
		/// orientation_ to 0, which drops any earlier scaling or rotation.
		/// </summary>
		public void resetRay (Vector2 start, Vector2 end) {
			scale_ = 1.0f;
			orientation_ = 0;
			pos_.x = (start.x + end.x) / 2;
			pos_.y = (start.y + end.y) / 2;
			p1_.x = start.x - pos_.x;
			p1_.y = start.y - pos_.y;
			p2_.x = end.x - pos_.x;
			p2_.y = end.y - pos_.y;
			dir_.x = p2_.x - p1_.x;
			dir_.y = p2_.y - p1_.y;
			length_ = dir_.magnitude;
			dir_.Normalize ();
			r_ = length_ / 2;

			axis_.x = -dir_.y;
			axis_.y = dir_.x;
			
			span_.x = pos_.x * axis_.x + pos_.y * axis_.y;
			span_.y = span_.x;
		}

		/// <summary>
		/// Projects the centre onto axis and spreads it by the projected half-length. Example: pos_
		/// (2,1), dir_ (0.894,0.447), r_ 2.236 and axis (1,0) give dot 2 and csProj 2, so the span
		/// is (0,4). Both branches return [dot-|csProj|, dot+|csProj|], which keeps x no greater
		/// than y.
		/// </summary>
		internal override Vector2 getSpan(Vector2 axis) {
			float dot = pos_.x * axis.x + pos_.y * axis.y;

			float csProj = dir_.x * axis.x + dir_.y * axis.y;

			csProj *= r_;

			if(csProj < 0) {
				// ray points away from axis
				// [--span--][----ray----O]
				return new Vector2(dot + csProj, dot - csProj);
			} else {
				// the ray and the axis converge
				// [---------------span----x---O]
				return new Vector2(dot - csProj, dot + csProj);
			}
		}
		/// <summary>
		/// The comparison is strict, so bounding circles that only touch return false without
		/// calling the exact test.
		/// </summary>
		public override bool collidesWith(CollisionShape o) {
			float r = r_ + o.r_;
			float dx = pos_.x - o.pos_.x;
			float dy = pos_.y - o.pos_.y;
			float dist2 = dx * dx + dy * dy;
			if(dist2 < r * r) {
				return o.collidesWithRay(this);
			} else {
				return false;
			}
		}
		/// <summary>
		/// The CollisionAlgorithms routines take their arguments in the order their names show, so
		/// circle and poly come before this ray, and the ray comes first for the others.
		/// </summary>
		internal override bool collidesWithCircle(CollisionCircle o) {
			return CollisionAlgorithms.checkCircleRay(o, this);
		}
		internal override bool collidesWithPoly(CollisionPoly o) {
			return CollisionAlgorithms.checkPolyRay(o, this);
		}
		internal override bool collidesWithRay(CollisionRay o) {
			return CollisionAlgorithms.checkRayRay(this, o);
		}
		internal override bool collidesWithTriangle(CollisionTriangle o) {
			return CollisionAlgorithms.checkRayTriangle(this, o);
		}
		internal override bool collidesWithPoint(CollisionPoint o) {
			return CollisionAlgorithms.checkRayPoint(this, o);
		}
		/// <summary>
		/// Swaps roles so that o's own getOverlapWithRay picks the routine for its type.
		/// </summary>
		public override float getOverlap(CollisionShape o, ref Vector2 outAxis) {
			return o.getOverlapWithRay(this, ref outAxis);
		}
		internal override float getOverlapWithCircle(CollisionCircle o, ref Vector2 outAxis) {
			return CollisionAlgorithms.overlapCircleRay(o, this, ref outAxis);
		}
		internal override float getOverlapWithPoly(CollisionPoly o, ref Vector2 outAxis) {
			return CollisionAlgorithms.overlapPolyRay(o, this, ref outAxis);
		}
		internal override float getOverlapWithRay(CollisionRay o, ref Vector2 outAxis) {
			return CollisionAlgorithms.overlapRayRay(this, o, ref outAxis);
		}
		internal override float getOverlapWithTriangle(CollisionTriangle o, ref Vector2 outAxis) {
			return CollisionAlgorithms.overlapRayTriangle(this, o, ref outAxis);
		}
		internal override float getOverlapWithPoint(CollisionPoint o, ref Vector2 outAxis) {
			return CollisionAlgorithms.overlapRayPoint(this, o, ref outAxis);
		}

		/// <summary>
		/// Rotates the offsets, dir_ and axis_ about pos_ with the standard 2D rotation matrix.
		/// pos_ and r_ do not change. v can be reused because struct assignment copies it. span_ is
		/// recomputed because axis_ has moved.
		/// </summary>
		public override void rotateRad(float angle) {
			orientation_ += angle;
			float sin = Mathf.Sin (angle);
			float cos = Mathf.Cos (angle);
			Vector2 v = new Vector2(0,0);

			v.x = p1_.x * cos - p1_.y * sin;
			v.y = p1_.x * sin + p1_.y * cos;
			p1_ = v;

			v.x = p2_.x * cos - p2_.y * sin;
			v.y = p2_.x * sin + p2_.y * cos;
			p2_ = v;

			v.x = dir_.x * cos - dir_.y * sin;
			v.y = dir_.x * sin + dir_.y * cos;
			dir_ = v;

			v.x = axis_.x * cos - axis_.y * sin;
			v.y = axis_.x * sin + axis_.y * cos;
			axis_ = v;

			float dot = Vector2Util.Dot (pos_, axis_);
			span_.x = dot;
			span_.y = dot;
		}
		/// <summary>
		/// Scales by the ratio to the current scale. Example: going from 1 to 2 multiplies by 2,
		/// then going from 2 to 3 multiplies by 1.5. After a scale of 0, the next call divides by
		/// zero.
		/// </summary>
		public override void setScale(float scale) {
			float relativeScale = scale / scale_;
			p1_.x *= relativeScale; p1_.y *= relativeScale;
			p2_.x *= relativeScale; p2_.y *= relativeScale;
			r_ *= relativeScale;
			scale_ = scale;
		}
		/// <summary>
		/// The endpoints are relative, so only pos_ and the span, which depends on pos_, need
		/// updating.
		/// </summary>
		public override void moveTo(Vector2 pos) {
			pos_ = pos;
			
			float dot = Vector2Util.Dot (pos_, axis_);
			span_.x = dot;
			span_.y = dot;
		}
		/// <summary>
		/// The box is built from the relative endpoints, so it is around the origin of the shape
		/// and does not include pos_. top takes the smaller y.
		/// </summary>
		public override AABBox getBounds() {
			float left, right;
			if(p1_.x < p2_.x) {
				left = p1_.x;
				right = p2_.x;
			} else {
				left = p2_.x;
				right = p1_.x;
			}
			float top, bottom;
			if(p1_.y < p2_.y) {
				top = p1_.y;
				bottom = p2_.y;
			} else {
				top = p2_.y;
				bottom = p1_.y;
			}

			return new AABBox(left, right, top, bottom);
		}
		/// <summary>
		/// A segment has no area, so it reports zero.
		/// </summary>
		public override float computeMomentOfInertia() {
			return 0;
		}
		public override object Clone() {
			return new CollisionRay(this);
		}

		/// <summary>
		/// The points are relative to pos_. Vector2 copies mean callers cannot change the ray
		/// through them.
		/// </summary>
		public override List<Vector2> getRelativeOutlinePoints () {
			List<Vector2> outline = new List<Vector2> ();
			outline.Add (p1_);
			outline.Add (p2_);
			return outline;
		}

		/// <summary>
		/// Solves p2 + s*o.dir_ = p1 + t*dir_ using 2D cross products. Example: a ray from (0,0) to
		/// (2,0) and one from (1,-1) to (1,1) give v2 (1,-1) and ratio 1/1, so the result is (1,0).
		/// With parallel rays, denom2 is zero.
		/// </summary>
		public Vector2 getIntersectionOfCollidingRays (CollisionRay o) {
			Vector2 p1 = pos_ + p1_;
			Vector2 p2 = o.pos_ + o.p1_;
			Vector2 v2 = p2 - p1;
			float denom1 = Vector2Util.Cross(v2, dir_);
			float denom2 = Vector2Util.Cross(dir_, o.dir_);
			float ratio1 = denom1 / denom2;
			return p2 + ratio1 * o.dir_;
		}
	}
	/// <summary>
	/// pos_ is the centre in world space, r_ the radius used for broad rejection, orientation_ the
	/// accumulated rotation in radians and scale_ the current absolute scale.
	/// </summary>
	public abstract class CollisionShape : IArea, System.ICloneable {
		internal Vector2 pos_;
		internal float scale_ = 1;
		internal float r_;
		internal float orientation_;

		/// <summary>
		/// Lets subclasses set every field themselves. scale_ stays at 1.
		/// </summary>
		protected CollisionShape () {
		}
		public CollisionShape (Vector2 pos, float r) {
			pos_ = pos;
			r_ = r;
		}
		/// <summary>
		/// Chains through the (pos, r) constructor, then copies scale and orientation.
		/// </summary>
		public CollisionShape (CollisionShape o) : this (o.pos_, o.r_){
			scale_ = o.scale_;
			orientation_ = o.orientation_;
		}
		public virtual Vector2 getPosition () {
			return pos_;
		}
		public float getRadius () {
			return r_;
		}

		public abstract void moveTo(Vector2 pos);
		/// <summary>
		/// Default move goes through moveTo, so subclasses only need to implement moveTo.
		/// </summary>
		public virtual void move(Vector2 dist) {
			moveTo(pos_ + dist);
		}
		internal abstract Vector2 getSpan(Vector2 axis);

		public abstract bool collidesWith(CollisionShape o);
		internal abstract bool collidesWithCircle(CollisionCircle o);
		internal abstract bool collidesWithPoly(CollisionPoly o);
		internal abstract bool collidesWithRay(CollisionRay o);
		internal abstract bool collidesWithTriangle(CollisionTriangle o);
		internal abstract bool collidesWithPoint(CollisionPoint o);

		/// <summary>
		/// Rejects on the bounding circle first, then resets the shared IAREA_POINT to pos and runs
		/// the exact point test against it.
		/// </summary>
		public bool containsPos(Vector2 pos) {
			float dx = pos_.x - pos.x;
			float dy = pos_.y - pos.y;
			float dist2 = dx * dx + dy * dy;
			if(dist2 < r_ * r_) {
				CollisionAlgorithms.IAREA_POINT.reset(pos);
				bool collides = collidesWithPoint(CollisionAlgorithms.IAREA_POINT);
				return collides;
			} else {
				return false;
			}
		}

		public abstract float getOverlap(CollisionShape o, ref Vector2 outAxis);
		internal abstract float getOverlapWithCircle(CollisionCircle o, ref Vector2 outAxis);
		internal abstract float getOverlapWithPoly(CollisionPoly o, ref Vector2 outAxis);
		internal abstract float getOverlapWithRay(CollisionRay o, ref Vector2 outAxis);
		internal abstract float getOverlapWithTriangle(CollisionTriangle o, ref Vector2 outAxis);
		internal abstract float getOverlapWithPoint(CollisionPoint o, ref Vector2 outAxis);

		public abstract void rotateRad (float angle);
		public void rotate (float angle) {
			rotateRad (angle * Mathf.Deg2Rad);
		}
		/// <summary>
		/// Rotates by the difference from the current angle. Example: from 0.5 to 1.5 rotates by
		/// 1.0, so only rotateRad needs overriding.
		/// </summary>
		public void setOrientationRad (float angle) {
			rotateRad (angle - orientation_);
		}
		/// <summary>
		/// Converts the degrees to radians before subtracting orientation_, which is stored in
		/// radians.
		/// </summary>
		public void setOrientation (float angle) {
			rotateRad (angle * Mathf.Deg2Rad - orientation_);
		}
		public float getOrientation () {
			return orientation_ * Mathf.Rad2Deg;
		}
		public float getOrientationRad () {
			return orientation_;
		}

		public abstract void setScale(float scale);
		public float getScale() {
			return scale_;
		}

		public abstract AABBox getBounds();
		public abstract float computeMomentOfInertia();

		public abstract object Clone();
		public abstract List<Vector2> getRelativeOutlinePoints();
	}
	/// <summary>
	/// A composite shape. pos_ is the mean of the child centres, and r_ covers every child's
	/// bounding circle.
	/// </summary>
	public class CollisionShapeAssembly : CollisionShape {
		/// <summary>
		/// Child shapes owned by the assembly. Constructors store clones, while SetShapes stores
		/// the given objects.
		/// </summary>
		protected List<CollisionShape> shapes_ = new List<CollisionShape>();
		
		private CollisionShapeAssembly() {
		}
		public CollisionShapeAssembly(params CollisionShape[] shapes) : this(new List<CollisionShape>(shapes)) {
		}
		/// <summary>
		/// Clones each input so later changes to the caller's shapes do not reach the assembly.
		/// Example: circles of radius 1 at (0,0) and (4,0) give pos_ (2,0) and r_ 3. An empty list
		/// divides pos_ by zero.
		/// </summary>
		public CollisionShapeAssembly(List<CollisionShape> shapes) {
			pos_.x = 0; pos_.y = 0;
			int numShapes = shapes.Count;
			for(int i = 0; i < numShapes; i++) {
				CollisionShape o = shapes[i];
				o = (CollisionShape)o.Clone();
				shapes_.Add(o);
				pos_ += o.pos_;
			}
			pos_ /= numShapes;
			r_ = 0;
			for(int i = 0; i < numShapes; i++) {
				CollisionShape o = shapes[i];
				Dist.x = o.pos_.x - pos_.x; Dist.y = o.pos_.y - pos_.y;
				float len = Dist.magnitude;
				len += o.r_;
				if(len > r_) {
					r_ = len;
				}
			}
		}
		/// <summary>
		/// Clones every child, so the copy shares no shapes with o.
		/// </summary>
		public CollisionShapeAssembly(CollisionShapeAssembly o) : base(o) {
			int numShapes = o.shapes_.Count;
			for(int i = 0; i < numShapes; i++) {
				CollisionShape s = o.shapes_[i];
				shapes_.Add((CollisionShape)s.Clone());
			}
		}

		static List<Loadable> GetLoadableParams () {
			List<Loadable> loadables = new List<Loadable> ();
			loadables.Add (LoadableList.CreateInstance <CollisionShape> ("Shapes", null, SetShapes));
			return loadables;
		}
		/// <summary>
		/// Adds the loaded shapes without cloning them. The centre and radius come from this list
		/// only, using the same mean and enclosing-radius rule as the constructor.
		/// </summary>
		static void SetShapes (object target, List<CollisionShape> shapes) {
			CollisionShapeAssembly fish = (target as CollisionShapeAssembly);
			fish.pos_ = Vector2Util.ZERO;
			foreach (CollisionShape o in shapes) {
				fish.shapes_.Add (o);
				fish.pos_ += o.pos_;
			}
			fish.pos_ /= shapes.Count;
			fish.r_ = 0;
			foreach (CollisionShape o in shapes) {
				Dist = o.pos_ - fish.pos_;
				float len = Dist.magnitude;
				len += o.r_;
				if (len > fish.r_) {
					fish.r_ = len;
				}
			}
		}

		/// <summary>
		/// Returns ListUtil.Clone of shapes_ rather than the field itself.
		/// </summary>
		public List<CollisionShape> getShapes () {
			return ListUtil.Clone <CollisionShape> (shapes_) as List <CollisionShape>;
		}

		/// <summary>
		/// Unites the children's spans into their smallest x and largest y. It reads shapes_[0], so
		/// it needs at least one child.
		/// </summary>
		internal override Vector2 getSpan(Vector2 axis) {
			Vector2 span = shapes_[0].getSpan(axis);
			int numShapes = shapes_.Count;
			for(int i = 1; i < numShapes; i++) {
				CollisionShape o = shapes_[i];
				Vector2 oSpan = o.getSpan(axis);
				if(oSpan.x < span.x) {
					span.x = oSpan.x;
				}
				if(oSpan.y > span.y) {
					span.y = oSpan.y;
				}
			}
			return span;
		}
		/// <summary>
		/// After the assembly's bounding-circle test, each child runs its own collidesWith against
		/// o. The loop stops at the first hit.
		/// </summary>
		public override bool collidesWith(CollisionShape o) {
			float r = r_ + o.r_;
			float dx = pos_.x - o.pos_.x;
			float dy = pos_.y -o.pos_.y;
			float dist2 = dx * dx + dy * dy;
			if(dist2 < r * r) {
				int numShapes = shapes_.Count;
				for(int i = 0; i < numShapes; i++) {
					CollisionShape shape = shapes_[i];
					if(shape.collidesWith(o)) {
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// True if any child hits the circle. The other collidesWithX overrides follow the same
		/// any-child rule.
		/// </summary>
		internal override bool collidesWithCircle(CollisionCircle o) {
			int numShapes = shapes_.Count;
			for(int i = 0; i < numShapes; i++) {
				CollisionShape shape = shapes_[i];
				if(shape.collidesWithCircle(o)) {
					return true;
				}
			}
			return false;
		}
		internal override bool collidesWithPoly(CollisionPoly o) {
			int numShapes = shapes_.Count;
			for(int i = 0; i < numShapes; i++) {
				CollisionShape shape = shapes_[i];
				if(shape.collidesWithPoly(o)) {
					return true;
				}
			}
			return false;
		}
		internal override bool collidesWithRay(CollisionRay o) {
			int numShapes = shapes_.Count;
			for(int i = 0; i < numShapes; i++) {
				CollisionShape shape = shapes_[i];
				if(shape.collidesWithRay(o)) {
					return true;
				}
			}
			return false;
		}
		internal override bool collidesWithTriangle(CollisionTriangle o) {
			int numShapes = shapes_.Count;
			for(int i = 0; i < numShapes; i++) {
				CollisionShape shape = shapes_[i];
				if(shape.collidesWithTriangle(o)) {
					return true;
				}
			}
			return false;
		}
		internal override bool collidesWithPoint(CollisionPoint o) {
			int numShapes = shapes_.Count;
			for(int i = 0; i < numShapes; i++) {
				CollisionShape shape = shapes_[i];
				if(shape.collidesWithPoint(o)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Scratch axis shared by all assemblies for the children after the first.
		/// </summary>
		static Vector2 Axis = new Vector2();
		/// <summary>
		/// Keeps the largest child overlap. The first child writes outAxis directly, and later
		/// children replace it only when strictly greater, so on a tie the earlier child's axis
		/// stays.
		/// </summary>
		public override float getOverlap(CollisionShape o, ref Vector2 outAxis) {
			CollisionShape me = shapes_[0];
			float overlap = me.getOverlap(o, ref outAxis);
			int numShapes = shapes_.Count;
			for(int i = 1; i < numShapes; i++) {
				me = shapes_[i];
				float newOverlap = me.getOverlap(o, ref Axis);
				if(newOverlap > overlap) {
					overlap = newOverlap;
					outAxis.x = Axis.x;
					outAxis.y = Axis.y;
				}
			}
			return overlap;
		}
		internal override float getOverlapWithCircle(CollisionCircle o, ref Vector2 outAxis) {
			CollisionShape me = shapes_[0];
			float overlap = me.getOverlapWithCircle(o, ref outAxis);
			int numShapes = shapes_.Count;
			for(int i = 1; i < numShapes; i++) {
				me = shapes_[i];
				float newOverlap = me.getOverlapWithCircle(o, ref Axis);
				if(newOverlap > overlap) {
					overlap = newOverlap;
					outAxis.x = Axis.x;
					outAxis.y = Axis.y;
				}
			}
			return overlap;
		}
		internal override float getOverlapWithPoly(CollisionPoly o, ref Vector2 outAxis) {
			CollisionShape me = shapes_[0];
			float overlap = me.getOverlapWithPoly(o, ref outAxis);
			int numShapes = shapes_.Count;
			for(int i = 1; i < numShapes; i++) {
				me = shapes_[i];
				float newOverlap = me.getOverlapWithPoly(o, ref Axis);
				if(newOverlap > overlap) {
					overlap = newOverlap;
					outAxis.x = Axis.x;
					outAxis.y = Axis.y;
				}
			}
			return overlap;
		}
		internal override float getOverlapWithRay(CollisionRay o, ref Vector2 outAxis) {
			CollisionShape me = shapes_[0];
			float overlap = me.getOverlapWithRay(o, ref outAxis);
			int numShapes = shapes_.Count;
			for(int i = 1; i < numShapes; i++) {
				me = shapes_[i];
				float newOverlap = me.getOverlapWithRay(o, ref Axis);
				if(newOverlap > overlap) {
					overlap = newOverlap;
					outAxis.x = Axis.x;
					outAxis.y = Axis.y;
				}
			}
			return overlap;
		}
		internal override float getOverlapWithTriangle(CollisionTriangle o, ref Vector2 outAxis) {
			CollisionShape me = shapes_[0];
			float overlap = me.getOverlapWithTriangle(o, ref outAxis);
			int numShapes = shapes_.Count;
			for(int i = 1; i < numShapes; i++) {
				me = shapes_[i];
				float newOverlap = me.getOverlapWithTriangle(o, ref Axis);
				if(newOverlap > overlap) {
					overlap = newOverlap;
					outAxis.x = Axis.x;
					outAxis.y = Axis.y;
				}
			}
			return overlap;
		}
		internal override float getOverlapWithPoint(CollisionPoint o, ref Vector2 outAxis) {
			CollisionShape me = shapes_[0];
			float overlap = me.getOverlapWithPoint(o, ref outAxis);
			int numShapes = shapes_.Count;
			for(int i = 1; i < numShapes; i++) {
				me = shapes_[i];
				float newOverlap = me.getOverlapWithPoint(o, ref Axis);
				if(newOverlap > overlap) {
					overlap = newOverlap;
					outAxis.x = Axis.x;
					outAxis.y = Axis.y;
				}
			}
			return overlap;
		}

		static Vector2 Dist = new Vector2();
		/// <summary>
		/// Turns each child about its own centre, then swings that centre around the assembly's
		/// pos_ with Vector2Util.RotateRadCopy. pos_ and r_ stay the same.
		/// </summary>
		public override void rotateRad(float angle) {
			int numShapes = shapes_.Count;
			for(int i = 0; i < numShapes; i++) {
				CollisionShape o = shapes_[i];
				o.rotateRad(angle);
				Vector2 pos = o.getPosition();
				Vector2 dist = pos - pos_;
				dist = Vector2Util.RotateRadCopy(dist, angle) + pos_;
				o.moveTo(dist);
			}
			orientation_ += angle;
		}
		/// <summary>
		/// Gives each child the absolute scale and moves its centre away from pos_ by the ratio.
		/// Example: a child offset by (2,0) becomes offset by (4,0) when scaling from 1 to 2.
		/// </summary>
		public override void setScale(float scale) {
			float relativeScale = scale / scale_;
			int numShapes = shapes_.Count;
			for(int i = 0; i < numShapes; i++) {
				CollisionShape o = shapes_[i];
				o.setScale(scale);
				Vector2 pos = o.getPosition();
				Vector2 dist = pos - pos_;
				dist *= relativeScale;
				dist += pos_;
				o.moveTo(dist);
			}
			r_ *= relativeScale;
			scale_ = scale;
		}
		/// <summary>
		/// Unites the children's boxes, with top taken as the smallest value and bottom as the
		/// largest.
		/// </summary>
		public override AABBox getBounds() {
			CollisionShape me = shapes_[0];
			AABBox box = me.getBounds();
			float left = box.l_;
			float right = box.r_;
			float top = box.t_;
			float bottom = box.b_;
			int numShapes = shapes_.Count;
			for(int i = 1; i < numShapes; i++) {
				me = shapes_[i];
				box = me.getBounds();
				if(box.l_ < left) {
					left = box.l_;
				}
				if(box.r_ > right) {
					right = box.r_;
				}
				if(box.t_ < top) {
					top = box.t_;
				}
				if(box.b_ > bottom) {
					bottom = box.b_;
				}
			}
			return new AABBox(left, right, top, bottom);
		}

		/// <summary>
		/// Moves every child and the centre by the same step, so the children keep their offsets.
		/// </summary>
		public override void move(Vector2 dist) {
			int numShapes = shapes_.Count;
			for(int i = 0; i < numShapes; i++) {
				CollisionShape o = shapes_[i];
				o.move(dist);
			}
			pos_ += dist;
		}
		/// <summary>
		/// Goes through move because moving the children needs a step, not a target.
		/// </summary>
		public override void moveTo(Vector2 pos) {
			move (pos - pos_);
		}
		/// <summary>
		/// The assembly does not compute a moment of inertia and always throws.
		/// </summary>
		public override float computeMomentOfInertia() {
			throw new System.NotSupportedException();
		}
		public override object Clone() {
			return new CollisionShapeAssembly(this);
		}

		/// <summary>
		/// Always throws. Outlines must be taken from each child, and nested assemblies throw in
		/// the same way.
		/// </summary>
		public override List<Vector2> getRelativeOutlinePoints () {
			throw new System.Exception("CollisionShapeAssemblys cannot produce outlines.  Use getShapes() and get outlines for each of it's shapes instead.  Take care that these shapes aren't Assemblies themselves.");
		}
	}
}
