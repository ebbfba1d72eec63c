/*
 * A circle shape built on CollisionShape's pos_, r_, scale_ and orientation_ fields. Tests use
 * double dispatch: collidesWith and getOverlap call back into the other shape's WithCircle method,
 * so each pair lands on one routine. This class's own WithX overrides pass itself as lhs to the
 * matching CollisionAlgorithms method.
 */
using System;
using System.Collections.Generic;
using Loading;
using Math;
using UnityEngine;

namespace Collision
{
    public class CollisionCircle : CollisionShape
    {
        /// <summary>
        /// readonly fixes only the reference, so reset or setRadius on this shared instance changes
        /// it for every user.
        /// </summary>
        public static readonly CollisionCircle DUMMY_CIRCLE = new CollisionCircle(Vector2Util.ZERO, 0);

        private CollisionCircle() : base(Vector2Util.ZERO, 0)
        {
        }

        public CollisionCircle(Vector2 pos, float r)
            : base(pos, r)
        {
        }

        public CollisionCircle(CollisionCircle o)
            : base(o)
        {
        }

        private static List<Loadable> GetLoadableParams()
        {
            var parameters = new List<Loadable>();
            // The field names are given as strings, so renaming pos_ or r_ is not caught by the
            // compiler. The defaults are the origin and radius 0.
            parameters.Add(LoadableVector2.CreateInstance("Position", Vector2Util.ZERO, LoadableUtil.SetVarByNameCallback<CollisionCircle, Vector2>("pos_")));
            parameters.Add(LoadableFloat.CreateInstance("Radius", 0f, LoadableUtil.SetVarByNameCallback<CollisionCircle, float>("r_")));

            return parameters;
        }

        /// <summary>
        /// Resetting scale_ to 1 lets a later setScale treat r as the unscaled radius. orientation_
        /// is cleared as well.
        /// </summary>
        public void reset(Vector2 pos, float r)
        {
            pos_ = pos;
            r_ = r;
            scale_ = 1;
            orientation_ = 0;
        }

        /// <summary>
        /// Same reset with radius 0.
        /// </summary>
        public void reset(Vector2 pos)
        {
            pos_ = pos;
            r_ = 0;
            scale_ = 1;
            orientation_ = 0;
        }

        public void setRadius(float radius) { r_ = radius; }

        internal override Vector2 getSpan(Vector2 axis)
        {
            float centerDist = pos_.x * axis.x + pos_.y * axis.y;
            return new Vector2(centerDist - r_, centerDist + r_);
        }

        /// <summary>
        /// A cheap prefilter on both shapes' r_, compared squared to avoid a square root, before
        /// dispatch to the other shape for the exact test. Strict &lt; means touching fails: radii
        /// 2 and 3 with centers 5 apart give 25 &lt; 25, which is false.
        /// </summary>
        public override bool collidesWith(CollisionShape o)
        {
            float totalRadius = r_ + o.r_;
            float distx = pos_.x - o.pos_.x;
            float disty = pos_.y - o.pos_.y;
            float distSqr = distx * distx + disty * disty;
            return distSqr < totalRadius * totalRadius && o.collidesWithCircle(this);
        }

        /// <summary>
        /// Returns true without a test; when reached from collidesWith, the radius prefilter there
        /// is already the exact circle test.
        /// </summary>
        internal override bool collidesWithCircle(CollisionCircle o)
        {
            return true;
        }

        internal override bool collidesWithPoly(CollisionPoly o)
        {
            return CollisionAlgorithms.checkCirclePoly(this, o);
        }

        internal override bool collidesWithRay(CollisionRay o)
        {
            return CollisionAlgorithms.checkCircleRay(this, o);
        }

        internal override bool collidesWithTriangle(CollisionTriangle o)
        {
            return CollisionAlgorithms.checkCircleTriangle(this, o);
        }

        /// <summary>
        /// Also returns true unconditionally, so the answer relies on the caller having already
        /// compared distance with the radii.
        /// </summary>
        internal override bool collidesWithPoint(CollisionPoint o)
        {
            return true;
        }

        public override float getOverlap(CollisionShape o, ref Vector2 outAxis)
        {
            return o.getOverlapWithCircle(this, ref outAxis);
        }

        internal override float getOverlapWithCircle(CollisionCircle o, ref Vector2 outAxis)
        {
            return CollisionAlgorithms.overlapCircleCircle(this, o, ref outAxis);
        }

        internal override float getOverlapWithPoly(CollisionPoly o, ref Vector2 outAxis)
        {
            return CollisionAlgorithms.overlapCirclePoly(this, o, ref outAxis);
        }

        internal override float getOverlapWithRay(CollisionRay o, ref Vector2 outAxis)
        {
            return CollisionAlgorithms.overlapCircleRay(this, o, ref outAxis);
        }

        internal override float getOverlapWithTriangle(CollisionTriangle o, ref Vector2 outAxis)
        {
            return CollisionAlgorithms.overlapCircleTriangle(this, o, ref outAxis);
        }

        internal override float getOverlapWithPoint(CollisionPoint o, ref Vector2 outAxis)
        {
            return CollisionAlgorithms.overlapCirclePoint(this, o, ref outAxis);
        }

        /// <summary>
        /// Only the stored angle changes; bounds and outline here do not use it.
        /// </summary>
        public override void rotateRad(float angle)
        {
            orientation_ = orientation_ + angle;
        }

        /// <summary>
        /// Undoes the previous scale before applying the new one. Example: r_ 4 at scale_ 2
        /// followed by setScale(3) gives 4 / 2 × 3 = 6.
        /// </summary>
        public override void setScale(float scale)
        {
            r_ = r_ / scale_ * scale;
            scale_ = scale;
        }

        public override void moveTo(Vector2 pos)
        {
            pos_ = pos;
        }

        public override AABBox getBounds()
        {
            return new AABBox(pos_.x - r_, pos_.x + r_, pos_.y - r_, pos_.y + r_);
        }

        /// <summary>
        /// Example: r_ = 2 gives 0.5·π·Square(4).
        /// </summary>
        public override float computeMomentOfInertia()
        {
            return 0.5f * Mathf.PI * MathUtil.Square(r_ * r_);
        }

        public override System.Object Clone()
        {
            return new CollisionCircle(this);
        }

        public override List<Vector2> getRelativeOutlinePoints()
        {
            // Uses 16 points below radius 8 and 2·r + 1 from 8 up. Example: r_ = 10 gives 21
            // points about 17.1 degrees apart. pos_ is not added, so the points surround the
            // origin.
            int VERTEX_NUM = r_ < 8 ? 16 : 2 * (int)r_ + 1;
            var vertices = new List<Vector2>();
            for (int i = 0; i < VERTEX_NUM;  i++)
            {
                float angle = (360.0f / VERTEX_NUM) * (i + 0);
                Vector2 vert1 = Vector2Util.Create(angle, r_);

                vertices.Add(vert1);
            }

            return vertices;
        }
    }
}
