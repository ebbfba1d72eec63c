/*
 * Emits particles on the outline of a rectangle centred on the emitter. A random direction from
 * the centre is stretched until it meets the nearer edge. The point is then rotated by angle_,
 * multiplied by scale_ and moved to pos_, and the particle's angle is that direction plus angle_.
 * Width and height are kept as halves: the constructor halves them directly, while the loader
 * writes the full values into the half fields and SetAcceleration halves them afterwards.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Loading;
using Math;
using Util;
using Range = Math.Range;

namespace Gfx {
    public class ParticleEmitterOuterRectangle : ParticleEmitter {

        private bool orient_;
        private Vector2 gravity_;
        private Range acceleration_;
        private Range initialSpeed_;
        private float halfWidth_;
        private float halfHeight_;

        private ParticleEmitterOuterRectangle() { }

        public ParticleEmitterOuterRectangle(float width, float height, bool orientParticles, Vector2 gravity, Range initialSpd, Range accel) {
            halfWidth_ = width / 2f;
            halfHeight_ = height / 2f;
            orient_ = orientParticles;
            acceleration_ = accel;
            gravity_ = gravity;
            initialSpeed_ = initialSpd;
        }

        private ParticleEmitterOuterRectangle(ParticleEmitterOuterRectangle o) : base(o) {
            halfWidth_ = o.halfWidth_;
            halfHeight_ = o.halfHeight_;
            orient_ = o.orient_;
            acceleration_ = o.acceleration_;
            gravity_ = o.gravity_;
            initialSpeed_ = o.initialSpeed_;
        }

        // unique requirements 1
        private static List<Loadable> GetLoadableParams() {
            List<Loadable> params_ = new List<Loadable>();
            // Stores the full loaded width in halfWidth_, which becomes a half only once
            // SetAcceleration runs. Width and Height must therefore be set before Acceleration,
            // and that callback must run once per load.
            params_.Add(LoadableFloat.CreateInstance("Width", 0f, LoadableUtil.SetVarByNameCallback<ParticleEmitterOuterRectangle, float>("halfWidth_")));
            params_.Add(LoadableFloat.CreateInstance("Height", 0f, LoadableUtil.SetVarByNameCallback<ParticleEmitterOuterRectangle, float>("halfHeight_")));
            params_.Add(LoadableBool.CreateInstance("OrientParticles", true, LoadableUtil.SetVarByNameCallback<ParticleEmitterOuterRectangle, bool>("orient_")));
            params_.Add(LoadableVector2.CreateInstance("Gravity", Vector2Util.ZERO, LoadableUtil.SetVarByNameCallback<ParticleEmitterOuterRectangle, Vector2>("gravity_")));
            params_.Add(LoadableRange.CreateInstance("InitialSpeed", Range.ZERO, LoadableUtil.SetVarByNameCallback<ParticleEmitterOuterRectangle, Range>("initialSpeed_")));
            params_.Add(LoadableRange.CreateInstance("Acceleration", Range.ZERO, SetAcceleration));
            return params_;
        }

        private static void SetAcceleration(object target, Range val) {
            ParticleEmitterOuterRectangle emitter = target as ParticleEmitterOuterRectangle;
            emitter.acceleration_ = val;
            emitter.acceleration_.order();
            emitter.initialSpeed_.order();
            // For example, a loaded Width of 10 and Height of 4 become half extents of 5 and 2.
            emitter.halfWidth_ *= 0.5f;
            emitter.halfHeight_ *= 0.5f;
        }
        // end unique requirements

        // unique requirement 2
        internal override Particle emit(Graphic graphic, float lifeTime, float killTime) {
            float angleToRectBoundary = RandomMgr.Instance.randFloatUpto(360);
            Vector2 position = new Vector2(1f, 0f);
            position = position.RotateCopy(angleToRectBoundary);

            // A direction whose x is exactly zero points straight up or down and would divide by
            // zero below, so y is set to the edge directly. A direction that is only near vertical
            // gets a huge s, fails the height check and falls back to the y bound.
            if (position.x == 0) {
                if (position.y < 0) {
                    position.y = -halfHeight_;
                } else {
                    position.y = halfHeight_;
                }
            } else {
                // find the scale that should be applied to the position for it to land on the edge of the rectangle
                // scale x boundry
                float s;
                if (position.x < 0) {
                    // s stretches the x component to the side edge. With half extents 5 and 2 and
                    // a 45 degree direction (0.707, 0.707), s is about 7.07 and y would be 5,
                    // which is past the top edge at 2.
                    s = halfWidth_ / -position.x;
                } else {
                    s = halfWidth_ / position.x;
                }
                // calc y with x pinned to bounds
                float y = position.y * s;
                // height will overflow bounds
                if (y > halfHeight_ || y < -halfHeight_) {
                    // use y bounds as scale
                    if (position.y < 0) {
                        // The top or bottom edge is nearer here. In the example s becomes about
                        // 2.83, giving the point (2, 2) on the top edge.
                        s = halfHeight_ / -position.y;
                    } else {
                        s = halfHeight_ / position.y;
                    }
                }
                // apply scale to rectangle
                position.y *= s;
                position.x *= s;
            }

            // Rotating and scaling come before adding pos_, so the emitter position is neither
            // rotated nor scaled.
            position = position.RotateCopy(angle_);
            position *= scale_;
            position += pos_;

            // The angle stays the direction from the centre; it is not the normal of the edge the
            // point lies on.
            angleToRectBoundary += angle_;

            float srcPosition = RandomMgr.Instance.randFloat();
            float initialSpd = initialSpeed_.getValue(srcPosition) * scale_;

            srcPosition = RandomMgr.Instance.randFloat();
            float accel = acceleration_.getValue(srcPosition) * scale_;

            Particle ret = new Particle(graphic, position, lifeTime, killTime, angleToRectBoundary, initialSpd, accel, gravity_, orient_);
            return ret;
        }
        // end unique requirements

        public override object Clone() {
            return new ParticleEmitterOuterRectangle(this);
        }
    }
}
