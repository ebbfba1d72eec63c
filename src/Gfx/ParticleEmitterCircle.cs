/*
 * Emits particles from random points within a circle around the emitter's position, and gives each
 * particle the same angle that placed it. Settings come from a constructor or from the loadable
 * parameters, whose callbacks write the fields; the Acceleration callback also orders the speed
 * and angle ranges. Each emit call draws four random values from RandomMgr: distance from the
 * centre, angle, initial speed and acceleration. scale_ multiplies the distance, speed and
 * acceleration.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Loading;
using Math;
using Util;
using Range = Math.Range;

namespace Gfx {

    public class ParticleEmitterCircle : ParticleEmitter {

        private bool orient_;
        private Vector2 gravity_;
        private Range acceleration_;
        private Range initialSpeed_;
        private Range angleRng_;
        private float radius_;

        private ParticleEmitterCircle() { }

        /// <summary>
        /// Without an angle range, Range.ANGLE_RANGE_DEG is used, the same default as the
        /// AngleRange parameter.
        /// </summary>
        public ParticleEmitterCircle(float radius, bool orientParticles, Vector2 gravity, Range initialSpd, Range accel) :
            this(radius, orientParticles, gravity, initialSpd, accel, Range.ANGLE_RANGE_DEG) { }

        public ParticleEmitterCircle(float radius, bool orientParticles, Vector2 gravity, Range initialSpd, Range accel, Range angleRng) {
            radius_ = radius;
            orient_ = orientParticles;
            gravity_ = gravity;
            initialSpeed_ = initialSpd;
            acceleration_ = accel;
            angleRng_ = angleRng;
        }

        private ParticleEmitterCircle(ParticleEmitterCircle o) : base(o) {
            orient_ = o.orient_;
            gravity_ = o.gravity_;
            acceleration_ = o.acceleration_;
            initialSpeed_ = o.initialSpeed_;
            angleRng_ = o.angleRng_;
            radius_ = o.radius_;
        }

        // unique requirement 1
        private static List<Loadable> GetLoadableParams() {
            List<Loadable> params_ = new List<Loadable>();
            params_.Add(LoadableFloat.CreateInstance("Radius", 0f, LoadableUtil.SetVarByNameCallback<ParticleEmitterCircle, float>("radius_")));
            params_.Add(LoadableBool.CreateInstance("OrientParticles", true, LoadableUtil.SetVarByNameCallback<ParticleEmitterCircle, bool>("orient_")));
            params_.Add(LoadableVector2.CreateInstance("Gravity", Vector2Util.ZERO, LoadableUtil.SetVarByNameCallback<ParticleEmitterCircle, Vector2>("gravity_")));
            params_.Add(LoadableRange.CreateInstance("InitialSpeed", Range.ZERO, LoadableUtil.SetVarByNameCallback<ParticleEmitterCircle, Range>("initialSpeed_")));
            params_.Add(LoadableRange.CreateInstance("Acceleration", Range.ZERO, SetAcceleration));
            params_.Add(LoadableRange.CreateInstance("AngleRange", Range.ANGLE_RANGE_DEG, LoadableUtil.SetVarByNameCallback<ParticleEmitterCircle, Range>("angleRng_")));
            return params_;
        }

        /// <summary>
        /// Acceleration's load callback: stores the range, then calls order() on it and on the
        /// initial speed and angle ranges. If the target is not a ParticleEmitterCircle, the as
        /// cast gives null and the first assignment throws NullReferenceException.
        /// </summary>
        private static void SetAcceleration(object target, Range val) {
            ParticleEmitterCircle emitter = target as ParticleEmitterCircle;
            emitter.acceleration_ = val;
            emitter.acceleration_.order();
            emitter.initialSpeed_.order();
            emitter.angleRng_.order();
        }

        // end unique requirements

        // unique requirement 2
        internal override Particle emit(Graphic graphic, float lifeTime, float killTime) {
            float radius = RandomMgr.Instance.randFloatUpto(radius_ * scale_);
            float srcTest = RandomMgr.Instance.randFloat();
            // The sampled angle is in degrees and is added to the emitter's own angle_.
            float angleRelDeg = angle_ + angleRng_.getValue(srcTest);

            float angleAbsRad = angleRelDeg * Mathf.Deg2Rad;
            // For example, with angle_ 0, a sampled offset of 90 and radius 2, the point lies
            // about (0, 2) from pos_.
            Vector2 position = new Vector2(Mathf.Cos(angleAbsRad) * radius + pos_.x, Mathf.Sin(angleAbsRad) * radius + pos_.y);

            float srcPosition = RandomMgr.Instance.randFloat();
            float initialSpd = initialSpeed_.getValue(srcPosition) * scale_;

            // Acceleration gets a fresh random value, so it varies independently of the speed
            // draw.
            srcPosition = RandomMgr.Instance.randFloat();
            float accel = acceleration_.getValue(srcPosition) * scale_;
             
            // Particle receives the same angle that placed the point, so the particle's position
            // and its angle agree.
            Particle ret = new Particle(graphic, position, lifeTime, killTime, angleRelDeg, initialSpd, accel, gravity_, orient_);
            return ret;
        }
        // end unique requirements

        public override object Clone() {
            return new ParticleEmitterCircle(this);
        }
    }
}
