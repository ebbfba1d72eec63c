/*
 * Emits particles from random points inside a rectangle centred on the emitter, with an angle
 * drawn from angleRng_ plus angle_. The rectangle stays axis-aligned and unscaled: the offset is
 * added to pos_ without applying angle_ or scale_. angle_ affects only the particle's angle, and
 * scale_ only its speed and acceleration. As in the outline variant, the constructor halves width
 * and height directly, while the loader writes the full values into the half fields and
 * SetAcceleration halves them.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Loading;
using Math;
using Util;
using Range = Math.Range;

namespace Gfx {

    public class ParticleEmitterRectangle : ParticleEmitter {

        private bool orient_;
        private Vector2 gravity_;
        private Range acceleration_;
        private Range initialSpeed_;
        private float halfWidth_;
        private float halfHeight_;
        private Range angleRng_;

        private ParticleEmitterRectangle() { }

        /// <summary>
        /// Defaults the angle range to Range.ANGLE_RANGE_DEG.
        /// </summary>
        public ParticleEmitterRectangle(float width, float height, bool orientParticles, Vector2 gravity, Range initialSpd, Range accel) :
            this(width, height, orientParticles, gravity, initialSpd, accel, Range.ANGLE_RANGE_DEG) { }

        public ParticleEmitterRectangle(float width, float height, bool orientParticles, Vector2 gravity, Range initialSpd, Range accel, Range angleRange) {
            halfWidth_ = width / 2f;
            halfHeight_ = height / 2f;
            orient_ = orientParticles;
            acceleration_ = accel;
            gravity_ = gravity;
            initialSpeed_ = initialSpd;
            angleRng_ = angleRange;
        }

        private ParticleEmitterRectangle(ParticleEmitterRectangle o) : base(o) {
            halfWidth_ = o.halfWidth_;
            halfHeight_ = o.halfHeight_;
            orient_ = o.orient_;
            acceleration_ = o.acceleration_;
            gravity_ = o.gravity_;
            initialSpeed_ = o.initialSpeed_;
            angleRng_ = o.angleRng_;
        }

        // unique requirement 1
        private static List<Loadable> GetLoadableParams() {
            List<Loadable> params_ = new List<Loadable>();
            // The full loaded width lands in halfWidth_ and SetAcceleration halves it later. Width
            // and Height must therefore be set before it, and it must run only once per load.
            params_.Add(LoadableFloat.CreateInstance("Width", 0f, LoadableUtil.SetVarByNameCallback<ParticleEmitterRectangle, float>("halfWidth_")));
            params_.Add(LoadableFloat.CreateInstance("Height", 0f, LoadableUtil.SetVarByNameCallback<ParticleEmitterRectangle, float>("halfHeight_")));
            params_.Add(LoadableBool.CreateInstance("OrientParticles", true, LoadableUtil.SetVarByNameCallback<ParticleEmitterRectangle, bool>("orient_")));
            params_.Add(LoadableVector2.CreateInstance("Gravity", Vector2Util.ZERO, LoadableUtil.SetVarByNameCallback<ParticleEmitterRectangle, Vector2>("gravity_")));
            params_.Add(LoadableRange.CreateInstance("InitialSpeed", Range.ZERO, LoadableUtil.SetVarByNameCallback<ParticleEmitterRectangle, Range>("initialSpeed_")));
            params_.Add(LoadableRange.CreateInstance("Acceleration", Range.ZERO, SetAcceleration));
            params_.Add(LoadableRange.CreateInstance("AngleRange", Range.ANGLE_RANGE_DEG, LoadableUtil.SetVarByNameCallback<ParticleEmitterRectangle, Range>("angleRng_")));
            return params_;
        }

        private static void SetAcceleration(object target, Range val) {
            ParticleEmitterRectangle emitter = target as ParticleEmitterRectangle;
            emitter.acceleration_ = val;
            emitter.acceleration_.order();
            emitter.initialSpeed_.order();
            emitter.angleRng_.order();
            // For example, a loaded Width of 10 gives halfWidth_ 5, so x is drawn between -5 and
            // 5.
            emitter.halfHeight_ *= 0.5f;
            emitter.halfWidth_ *= 0.5f;
        }
        // end unique requirements

        // unique requirement 2
        internal override Particle emit(Graphic graphic, float lifeTime, float killTime) {
            Vector2 position;
            // x and y come from separate draws within the half extents.
            position.x = RandomMgr.Instance.randFloatBetween(-halfWidth_, halfWidth_);
            position.y = RandomMgr.Instance.randFloatBetween(-halfHeight_, halfHeight_);

            float srcTest = RandomMgr.Instance.randFloat();
            // The angle is drawn independently of the position, not derived from it.
            float angleRelDeg = angleRng_.getValue(srcTest);
            position = position + pos_;
            angleRelDeg += angle_;

            // Speed and acceleration each take their own random value and are multiplied by
            // scale_.
            srcTest = RandomMgr.Instance.randFloat();
            float initialSpd = initialSpeed_.getValue(srcTest) * scale_;

            srcTest = RandomMgr.Instance.randFloat();
            float accel = acceleration_.getValue(srcTest) * scale_;

            Particle ret = new Particle(graphic, position, lifeTime, killTime, angleRelDeg, initialSpd, accel, gravity_, orient_);
            return ret;
        }
        // end unique requirements

        public override object Clone() {
            // Goes through the private copy constructor, which also copies the base state through
            // base(o).
            return new ParticleEmitterRectangle(this);
        }
    }
}
