/*
 * Emits every particle from the emitter's position itself, varying only the angle, initial speed
 * and acceleration. The angle is angle_ plus a value drawn from angleRng_, which defaults to
 * Range.ANGLE_RANGE_DEG. Speed and acceleration are drawn from their ranges and multiplied by
 * scale_, which has no effect on position here. Loading writes the fields through named callbacks,
 * and the Acceleration callback orders all three ranges.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Loading;
using Math;
using Util;
using Range = Math.Range;

namespace Gfx {

    public class ParticleEmitterPoint : ParticleEmitter {

        private bool orient_;
        private Vector2 gravity_;
        private Range acceleration_;
        private Range initialSpeed_;
        private Range angleRng_;

        private ParticleEmitterPoint() { }

        /// <summary>
        /// Leaving out the angle range uses Range.ANGLE_RANGE_DEG, matching the AngleRange
        /// parameter's default.
        /// </summary>
        public ParticleEmitterPoint(bool orientParticles, Vector2 gravity, Range initialSpd, Range accel) :
            this(orientParticles, gravity, initialSpd, accel, Range.ANGLE_RANGE_DEG) { }

        public ParticleEmitterPoint(bool orientParticles, Vector2 gravity, Range initialSpd, Range accel, Range angleRng) {
            orient_ = orientParticles;
            gravity_ = gravity;
            initialSpeed_ = initialSpd;
            acceleration_ = accel;
            angleRng_ = angleRng;
        }

        private ParticleEmitterPoint(ParticleEmitterPoint o) : base(o) {
            orient_ = o.orient_;
            gravity_ = o.gravity_;
            initialSpeed_ = o.initialSpeed_;
            acceleration_ = o.acceleration_;
            angleRng_ = o.angleRng_;
        }

        private static List<Loadable> GetLoadableParams() {
            List<Loadable> params_ = new List<Loadable>();
            params_.Add(LoadableBool.CreateInstance("OrientParticles", true, LoadableUtil.SetVarByNameCallback<ParticleEmitterPoint, bool>("orient_")));
            params_.Add(LoadableVector2.CreateInstance("Gravity", Vector2Util.ZERO, LoadableUtil.SetVarByNameCallback<ParticleEmitterPoint, Vector2>("gravity_")));
            params_.Add(LoadableRange.CreateInstance("InitialSpeed", Range.ZERO, LoadableUtil.SetVarByNameCallback<ParticleEmitterPoint, Range>("initialSpeed_")));
            params_.Add(LoadableRange.CreateInstance("Acceleration", Range.ZERO, SetAcceleration));
            params_.Add(LoadableRange.CreateInstance("AngleRange", Range.ANGLE_RANGE_DEG, LoadableUtil.SetVarByNameCallback<ParticleEmitterPoint, Range>("angleRng_")));
            return params_;
        }

        /// <summary>
        /// Orders the new acceleration range together with the initial speed and angle ranges
        /// already stored. With a target of another type, the cast yields null and the assignment
        /// throws.
        /// </summary>
        private static void SetAcceleration(object target, Range val) {
            ParticleEmitterPoint emitter = target as ParticleEmitterPoint;
            emitter.acceleration_ = val;
            emitter.acceleration_.order();
            emitter.initialSpeed_.order();
            emitter.angleRng_.order();
        }

        internal override Particle emit(Graphic graphic, float lifeTime, float killTime) {
            float srcTest = RandomMgr.Instance.randFloat();
            // Each of the three values in emit uses its own random draw, so angle, speed and
            // acceleration vary independently.
            float angleRelDeg = angle_ + angleRng_.getValue(srcTest);
            
            srcTest = RandomMgr.Instance.randFloat();
            float initialSpd = initialSpeed_.getValue(srcTest) * scale_;

            srcTest = RandomMgr.Instance.randFloat();
            float accel = acceleration_.getValue(srcTest) * scale_;

            // pos_ is passed straight through, so all particles start at one point.
            Particle ret = new Particle(graphic, pos_, lifeTime, killTime, angleRelDeg, initialSpd, accel, gravity_, orient_);
            return ret;
        }

        public override object Clone() {
            return new ParticleEmitterPoint(this);
        }
    }
}
