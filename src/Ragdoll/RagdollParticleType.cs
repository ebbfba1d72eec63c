/*
 * Holds the tunable settings for one kind of ragdoll particle burst, plus the emitter template
 * that every burst of that kind clones. The public constructor and the SetColor load callback both
 * derive the emission rate so the top of totalParticles_ fits in the fixed 0.1 s window, and both
 * reset the lifetime and alpha ranges to shared defaults. RagdollParticleObject reads these fields
 * when it is constructed.
 */
using Loading;
using Math;
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;
using Range = Math.Range;

//Class that represents a type of particle emission and the static data regarding them (most of the fields can vary by some probability at execution time)
namespace Ragdoll
{
    public class RagdollParticleType
    {
        private static readonly Range DEFAULT_TOTAL_PARTICLES = new Range(30f, 40f);
        private static readonly Range DEFAULT_INITIAL_SPEED = new Range(50f, 75f);
        private static readonly Range PARTICLE_LIFETIME_RANGE = new Range(15f, 75f);
        private static readonly Range PARTICLE_ALPHA_PROGRESSION = new Range(50f, 0f);

        private static readonly float PARTICLE_EMISSION_DURATION = 0.1f;
        /// <summary>
        /// Static initializers run in textual order, so this line must stay below the ranges and
        /// the duration it reads.
        /// </summary>
        public static readonly RagdollParticleType DEFAULT_PARTICLE_TYPE = new RagdollParticleType(DEFAULT_TOTAL_PARTICLES, DEFAULT_INITIAL_SPEED, ColorUtil.LIGHT_BLUE);

        internal string name_;
        private Color color_;

        private RagdollParticleEmitter emitter_;
        internal float emissionRate_; //particles per second
        internal float emissionDuration_;  //in seconds
        internal Range totalParticles_;
        internal Range particleLifeTime_;
        internal Range alphaProgression_;

        private RagdollParticleType()
        {
        }

        public RagdollParticleType(Range totalParticles, Range initialSpeed, Color color)
        {
            name_ = "ProgrammaticParticleType";
            color_ = color;
            totalParticles_ = totalParticles;
            totalParticles_.order();
            emissionDuration_ = PARTICLE_EMISSION_DURATION;
            // Taking the rate from the range end fits the maximum count into the window: the
            // default 30 to 40 range gives 40 / 0.1 = 400 per second.
            emissionRate_ = totalParticles_.end_ / PARTICLE_EMISSION_DURATION;
            emitter_ = new RagdollParticleEmitterCircle(5f, initialSpeed);
            particleLifeTime_ = PARTICLE_LIFETIME_RANGE;
            alphaProgression_ = PARTICLE_ALPHA_PROGRESSION;
        }


        /// <summary>
        /// Each entry names a loaded parameter, its default and the callback that stores it. The
        /// first two write fields by name.
        /// </summary>
        private static List<Loading.Loadable> GetLoadableParams()
        {
            return new List<Loading.Loadable>()
            {
                LoadableRange.CreateInstance("TotalParticles", DEFAULT_TOTAL_PARTICLES, LoadableUtil.SetVarByNameCallback<RagdollParticleType, Range>("totalParticles_")),
                LoadableRange.CreateInstance("InitialSpeed", DEFAULT_INITIAL_SPEED, LoadableUtil.SetVarByNameCallback<RagdollParticleType, Range>("particleLifeTime_")),
                LoadableColor.CreateInstance("ParticleColor", Color.white, SetColor),
            };
        }
        private static void SetColor(object target, Color val)
        {
            RagdollParticleType type = target as RagdollParticleType;
            type.color_ = ColorUtil.LightenedCopy(val,0.75f / 2.55f); //Make the color lighter. Values over 1.0 might overflow for certain hues.
            // Besides the color, this callback repeats the derived setup of the public
            // constructor, so loaded types get the same emission window and rate.
            type.totalParticles_.order();
            type.emissionDuration_ = PARTICLE_EMISSION_DURATION;
            type.emissionRate_ = type.totalParticles_.end_ / PARTICLE_EMISSION_DURATION;
            // The emitter is built from particleLifeTime_ as it stands here, before the next line
            // resets that field to the default lifetime range. Swapping these two lines changes
            // which range the emitter receives.
            type.emitter_ = new RagdollParticleEmitterCircle(5f, type.particleLifeTime_);
            type.particleLifeTime_ = PARTICLE_LIFETIME_RANGE;
            type.alphaProgression_ = PARTICLE_ALPHA_PROGRESSION;
        }


        internal RagdollParticleEmitter createEmitter()
        {
            // Each burst works on the Clone() result rather than on the template held here.
            return (RagdollParticleEmitter)emitter_.Clone();
        }

        public Color getColor()
        {
            return color_;
        }
    }
}
