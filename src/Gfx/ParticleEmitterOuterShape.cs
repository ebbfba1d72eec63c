/*
 * Emits particles from random points on the outline of a closed polygon whose points are relative
 * to the emitter. The constructor builds a unit direction and a starting distance for each edge,
 * plus the total perimeter, from points_. SetAcceleration, the loader's path, builds the same
 * tables again. emit picks a distance along the perimeter, finds the edge that covers it and steps
 * along that edge. Edge i runs from the point before i to points_[i], and edge 0 starts from the
 * last point.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Loading;
using Math;
using Util;
using Range = Math.Range;

namespace Gfx {

    public class ParticleEmitterOuterShape : ParticleEmitter {

        private bool orient_;
        private Vector2 gravity_;
        private Range acceleration_;
        private Range initialSpeed_;
        private List<Vector2> points_;
        private List<Vector2> dirs_;
        private List<float> dists_;
        private float perimeter_;

        private ParticleEmitterOuterShape() { }

        public ParticleEmitterOuterShape(List<Vector2> points, bool orientParticles, Vector2 gravity, Range initialSpd, Range accel) {
            // Copies the caller's list, so later changes to that list do not reach the emitter.
            points_ = new List<Vector2>(points);
            dists_ = new List<float>();
            dirs_ = new List<Vector2>();
            orient_ = orientParticles;
            acceleration_ = accel;
            gravity_ = gravity;
            initialSpeed_ = initialSpd;
            perimeter_ = 0f;

            // Precomputes each edge's unit direction and the cumulative distance at which it
            // starts. For points (0,0), (4,0), (4,3) the closing edge has length 5,
            // so dists_ = [0, 5, 9] and the perimeter is 12. Needs at least one point.
            Vector2 last = points_.Last();
            foreach (Vector2 p in points_) {
                Vector2 dir = p - last;
                float mag = dir.magnitude;
                if (mag > 0) {
                    dir = dir / mag;
                }
                dirs_.Add(dir);
                dists_.Add(perimeter_);
                perimeter_ += mag;
                last = p;
            }
        }

        private ParticleEmitterOuterShape(ParticleEmitterOuterShape o) : base(o) {
            // Creates new lists, so a clone and its source never share point or edge tables.
            points_ = new List<Vector2>(o.points_);
            dists_ = new List<float>(o.dists_);
            dirs_ = new List<Vector2>(o.dirs_);
            orient_ = o.orient_;
            acceleration_ = o.acceleration_;
            gravity_ = o.gravity_;
            initialSpeed_ = o.initialSpeed_;
            perimeter_ = o.perimeter_;
        }

        private static List<Loadable> GetLoadableParams() {
            List<Loadable> params_ = new List<Loadable>();
            // SetAcceleration rebuilds the edge tables from points_, so the points have to be
            // stored before it runs; Points comes before Acceleration in this list.
            params_.Add(LoadableList.CreateInstance<Vector2>("Points", null, LoadableUtil.SetVarByNameCallback<ParticleEmitterOuterShape, List<Vector2>>("points_")));
            params_.Add(LoadableBool.CreateInstance("OrientParticles", true, LoadableUtil.SetVarByNameCallback<ParticleEmitterOuterShape, bool>("orient_")));
            params_.Add(LoadableVector2.CreateInstance("Gravity", Vector2Util.ZERO, LoadableUtil.SetVarByNameCallback<ParticleEmitterOuterShape, Vector2>("gravity_")));
            params_.Add(LoadableRange.CreateInstance("InitialSpeed", Range.ZERO, LoadableUtil.SetVarByNameCallback<ParticleEmitterOuterShape, Range>("initialSpeed_")));
            params_.Add(LoadableRange.CreateInstance("Acceleration", Range.ZERO, SetAcceleration));
            return params_;
        }

        private static void SetAcceleration(object target, Range val) {
            ParticleEmitterOuterShape emitter = target as ParticleEmitterOuterShape;
            emitter.acceleration_ = val;
            // Fresh lists replace the old tables, so running this again does not append a second
            // set of edges.
            emitter.dists_ = new List<float>();
            emitter.dirs_ = new List<Vector2>();
            emitter.acceleration_.order();
            emitter.initialSpeed_.order();

            emitter.perimeter_ = 0f;

            Vector2 last = emitter.points_.Last();
            foreach (Vector2 p in emitter.points_) {
                Vector2 dir = p - last;
                float mag = dir.magnitude;
                if (mag > 0) {
                    dir = dir / mag;
                }
                emitter.dirs_.Add(dir);
                emitter.dists_.Add(emitter.perimeter_);
                emitter.perimeter_ += mag;
                last = p;
            }
        }

        internal override Particle emit(Graphic graphic, float lifeTime, float killTime) {
            float pos = RandomMgr.Instance.randFloatUpto(perimeter_);
            int count = points_.Count;
            int i = 1;
            // Stops at the first edge whose start is at or past pos, then steps back one. With the
            // tables from the constructor example, pos 7 stops at i 2, falls back to edge 1 and
            // gives (0,0) + (1,0) * 2 = (2,0). pos 3 falls to edge 0, which starts from the last
            // point (4,3), and gives (1.6, 1.2).
            for (; i < count && dists_[i] < pos; i++) { ; }
            --i;
            Vector2 basePos = i == 0 ? points_.Last() : points_[i - 1];
            Vector2 shapePosition = basePos + dirs_[i] * (pos - dists_[i]);

            // The orientation comes from the unrotated local point, and angle_ is added below to
            // match the rotation applied to the position.
            float angleToShapeEdge = Vector2Util.GetOrientation(shapePosition);
            shapePosition = shapePosition.RotateCopy(angle_);
            shapePosition *= scale_;
            shapePosition += pos_;
            angleToShapeEdge += angle_;

            float srcPosition = RandomMgr.Instance.randFloat();
            float initialSpd = initialSpeed_.getValue(srcPosition) * scale_;

            srcPosition = RandomMgr.Instance.randFloat();
            float accel = acceleration_.getValue(srcPosition) * scale_;

            Particle ret = new Particle(graphic, shapePosition, lifeTime, killTime, angleToShapeEdge, initialSpd, accel, gravity_, orient_);
            return ret;
        }

        public override object Clone() {
            return new ParticleEmitterOuterShape(this);
        }
    }
}
