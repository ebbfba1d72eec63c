/*
 * Emits particles from random points along a straight segment centred on the emitter. The segment
 * lies at angle_ plus orientation_ degrees, and each particle receives that angle plus 90. The
 * offset along the segment, the initial speed and the acceleration are each drawn from RandomMgr,
 * and scale_ multiplies all three. When loaded, the Acceleration callback orders the acceleration
 * and speed ranges.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Loading;
using Math;
using Util;
using Range = Math.Range;

namespace Gfx {

    public class ParticleEmitterPlane : ParticleEmitter {

        private Vector2 gravity_;
        private Range acceleration_;
        private Range initialSpeed_;
        private float width_;
        private float orientation_;
        private bool orient_;

        private ParticleEmitterPlane() { }

        public ParticleEmitterPlane(float width, float orientation, bool orientParticles, Vector2 gravity, Range initialSpd, Range accel) {
            width_ = width;
            orientation_ = orientation;
            orient_ = orientParticles;
            gravity_ = gravity;
            initialSpeed_ = initialSpd;
            acceleration_ = accel;
        }

        private ParticleEmitterPlane(ParticleEmitterPlane o) : base(o) {
            gravity_ = o.gravity_;
            acceleration_ = o.acceleration_;
            initialSpeed_ = o.initialSpeed_;
            width_ = o.width_;
            orientation_ = o.orientation_;
            orient_ = o.orient_;
        }

        private static List<Loadable> GetLoadableParams() {
            List<Loadable> params_ = new List<Loadable>();
            params_.Add(LoadableFloat.CreateInstance("Width", 0f, LoadableUtil.SetVarByNameCallback<ParticleEmitterPlane, float>("width_")));
            // Orientation is in degrees and is added to angle_ in emit.
            params_.Add(LoadableFloat.CreateInstance("Orientation", 0f, LoadableUtil.SetVarByNameCallback<ParticleEmitterPlane, float>("orientation_")));
            params_.Add(LoadableBool.CreateInstance("OrientParticles", true, LoadableUtil.SetVarByNameCallback<ParticleEmitterPlane, bool>("orient_")));
            params_.Add(LoadableVector2.CreateInstance("Gravity", Vector2Util.ZERO, LoadableUtil.SetVarByNameCallback<ParticleEmitterPlane, Vector2>("gravity_")));
            params_.Add(LoadableRange.CreateInstance("InitialSpeed", Range.ZERO, LoadableUtil.SetVarByNameCallback<ParticleEmitterPlane, Range>("initialSpeed_")));
            params_.Add(LoadableRange.CreateInstance("Acceleration", Range.ZERO, SetAcceleration));
            return params_;
        }

        /// <summary>
        /// Orders the new acceleration range and the stored initial speed range. A target of
        /// another type leaves emitter null, and the assignment throws.
        /// </summary>
        private static void SetAcceleration(object target, Range val) {
            ParticleEmitterPlane emitter = target as ParticleEmitterPlane;
            emitter.acceleration_ = val;
            emitter.acceleration_.order();
            emitter.initialSpeed_.order();
        }

        internal override Particle emit(Graphic graphic, float lifeTime, float killTime) {
            // Centres the draw on the segment. With width 4, a draw of 3 gives an offset of 1, and
            // every result lies between -2 and 2.
            float offset = RandomMgr.Instance.randFloatUpto(width_) - width_ * 0.5f;
            // Scaling after centring keeps the segment centred on pos_.
            offset *= scale_;

            float angleRelDeg = angle_ + orientation_;
            float angleAbsRad = angleRelDeg * Mathf.Deg2Rad;
            // With angle_ 0, orientation_ 90 and offset 1, the point lies about (0, 1) from pos_.
            Vector2 position = new Vector2(Mathf.Cos(angleAbsRad) * offset + pos_.x, Mathf.Sin(angleAbsRad) * offset + pos_.y);

            // Speed and acceleration each take their own random value.
            float srcTest = RandomMgr.Instance.randFloat();
            float initialSpd = initialSpeed_.getValue(srcTest) * scale_;

            srcTest = RandomMgr.Instance.randFloat();
            float accel = acceleration_.getValue(srcTest) * scale_;

            angleRelDeg += 90; // emit from side of plane - no particles facing the direction they shoot from

            Particle ret = new Particle(graphic, position, lifeTime, killTime, angleRelDeg, initialSpd, accel, gravity_, orient_);
            return ret;
        }

        public override object Clone() {
            return new ParticleEmitterPlane(this);
        }
    }
}
