/*
 * Plays a colour-tinted teleport effect: a particle burst at the start and at the target position,
 * plus a tracer that flies from the start toward a tracked target. Particle types are built once
 * per colour and kept in static dictionaries. A static count of live animations picks one of three
 * tracer tiers, so the more animations are running, the fewer particles each new tracer emits. The
 * constructor raises that count, and update steers the tracer until it arrives, then passes it to
 * the limbo manager to fade. free lowers the count again, so each instance must be freed exactly
 * once.
 */
using UnityEngine;
using System.Collections.Generic;
using Scene;
using Util;
using Math;
using Gfx;
using Game;

namespace Game {
    public class TeleportAnimation : Util.IUpdatedConditional {

        public static readonly float         FADE_OUT_TIME          = 0.667f;
        /// <summary>
        /// Speed floor, in units per second, for the tracer, so a nearby target is still reached
        /// quickly instead of the tracer creeping the whole TRACER_ANIM_TIME.
        /// </summary>
        public static readonly float         TRACER_MIN_SPD         = 150;
        public static readonly float         TRACER_ANIM_TIME       = 0.50f;

        /// <summary>
        /// Tier thresholds checked against CurrTeleportAnimationCount: below 5 uses the full
        /// tracer, 5 to 14 the reduced one, and 15 or more the minimal one.
        /// </summary>
        public static readonly int           TELEPORT_SOFT_LIMIT    = 5;
        public static readonly int           TELEPORT_HARD_LIMIT    = 15;

        public static readonly Vector2       GRAVITY                = new Vector2(0, -150.0f);
        public static readonly Range         ANGLE_RANGE            = Range.ANGLE_RANGE_DEG;
        public static readonly Range         INITIAL_SPEED          = new Range(15, 15.0f);
        public static readonly Range         ACCELERATION           = new Range(-60.0f, -60.0f);
        public static readonly Range         PARTICLE_LIFE_TIME     = new Range(0.3f, 0.5f);
        public static readonly Range         HELPER_LIFE_TIME       = new Range(0.5f, 0.5f);
        public static readonly Range         SMALL_TOTAL_PARTICLES  = new Range(4f, 7f);
        public static readonly Range         LARGE_TOTAL_PARTICLES  = new Range(5f, 10f);
        public static readonly Range         HELPER_TOTAL_PARTICLES = new Range(4.0f, 4.0f);
        public static readonly Range         HELPER_TOTAL_PARTICLES_S = new Range(2.0f, 2.0f);
        public static readonly Range         HELPER_TOTAL_PARTICLES_H = new Range(1.0f, 1.0f);
        public static readonly Range         TRACER_TOTAL_PARTICLES = new Range(60.0f, 60.0f);

        public static readonly float         TRACER_EMISSION_RATE = 60;
        public static readonly float         TRACER_EMISSION_RATE_S = 45;
        public static readonly float         TRACER_EMISSION_RATE_H = 30;

        /// <summary>
        /// Number of instances constructed but not yet freed; it already includes the instance
        /// being built when its tracer type is chosen.
        /// </summary>
        private static int CurrTeleportAnimationCount = 0;

        /// <summary>
        /// Per-colour caches that are only ever added to, so each ParticleType stays alive and is
        /// reused for every later animation of that colour.
        /// </summary>
        private static readonly Dictionary<Color, ParticleType> LargeFxs = new Dictionary<Color, ParticleType>();
        private static readonly Dictionary<Color, ParticleType> SmallFxs = new Dictionary<Color, ParticleType>();
        /// <summary>
        /// The tracer has three caches because one colour gets a different particle budget per
        /// tier; a single dictionary would hand back whichever tier first created the entry.
        /// </summary>
        private static readonly Dictionary<Color, ParticleType> TracerFxs = new Dictionary<Color, ParticleType>();
        private static readonly Dictionary<Color, ParticleType> TracerSoftFxs = new Dictionary<Color, ParticleType>();
        private static readonly Dictionary<Color, ParticleType> TracerHardFxs = new Dictionary<Color, ParticleType>();

        private float               currTime_;
        private ITracker            target_;
        private Vector2             targetPos_ = new Vector2();
        private GraphicSceneObject  teleportFxObj_;
        private GraphicSceneObject  teleportFxObj2_;
        private GraphicSceneObject  tracerObj_;
        private bool                tracing_;
        private Limbo.LimboMgr      limboMgrRef_;

        public TeleportAnimation( Vector2 startPos,
                                  ITracker target,
                                  SceneType sceneType,
                                  Scene.ZGroup zGroup,
                                  Color color,
                                  bool large,
                                  Limbo.LimboMgr limboMgrRef) {

            CurrTeleportAnimationCount++;

            // The tracker returned here is what this instance keeps and frees in free(), not the
            // one passed in.
            this.target_ = target.getTracker();

            //Setup the particle system basics
            targetPos_ = target_.getTargetPos();

            ParticleType particleFx;

            if (large) {
                particleFx = GetLargeParticleFx(color);
            }
            else {
                particleFx = GetSmallParticleFx(color);
            }

            // One particle system backs both burst objects; the local reference is released only
            // after both scene objects have been created from it.
            var particles = new ParticleSystem(particleFx);
            
            teleportFxObj_ = new GraphicSceneObject(particles, sceneType, startPos, zGroup, startPos.y);
            SceneMgr.Instance.addSceneObject(teleportFxObj_);

            teleportFxObj2_ = new GraphicSceneObject(particles, sceneType, targetPos_, zGroup, targetPos_.y);
            SceneMgr.Instance.addSceneObject(teleportFxObj2_);

            particles.free();

            // Runs after the counter increment, so with 4 animations already live this one sees 5
            // and takes the soft tier.
            particleFx = GetTracerFx(color);
            particles = new ParticleSystem(particleFx);
            
            this.tracerObj_ = new GraphicSceneObject(particles, sceneType, startPos, zGroup, startPos.y);
            SceneMgr.Instance.addSceneObject(tracerObj_);

            particles.free();

            limboMgrRef_ = limboMgrRef;

            tracing_ = true;
            currTime_ = 0;
        }

        /// <summary>
        /// Returns the cached type for this colour, creating and caching it on first use.
        /// </summary>
        private static ParticleType GetLargeParticleFx(Color color) {

            ParticleType particleFx;

            if (LargeFxs.ContainsKey(color)) {
                particleFx = LargeFxs[color];
            }
            else {
                var test = new VectorArt(1, 0, -6, 6,
                    ColorUtil.CLEAR, 0, color);
                var emitter = new ParticleEmitterCircle(10, false, GRAVITY, Math.Range.ZERO, Math.Range.ZERO, Math.Range.ANGLE_RANGE_DEG);
                particleFx = new ParticleType(
                    emitter,
                    Math.Range.SHRINK,
                    false,
                    0.50f,
                    20,
                    LARGE_TOTAL_PARTICLES,
                    PARTICLE_LIFE_TIME,
                    test);

                // The emitter and art are released once the ParticleType has been built from them.
                emitter.free();
                test.free();

                LargeFxs.Add(color, particleFx);
            }

            return particleFx;
        }

        /// <summary>
        /// Every call builds a new ParticleSystem from the shared cached type; the caller gets its
        /// own system.
        /// </summary>
        public ParticleSystem GetLargeTeleportGfx(Color color) {

            ParticleType particleFx = GetLargeParticleFx(color);

            var particles = new ParticleSystem(particleFx);

            return particles;
        }

        private static ParticleType GetSmallParticleFx(Color color) {

            ParticleType particleFx;

            if (SmallFxs.ContainsKey(color)) {
                particleFx = SmallFxs[color];
            }
            else {
                var test = new VectorArt(1, 0, -3, 3,
                                           ColorUtil.CLEAR, 0, color);
                var emitter = new ParticleEmitterCircle(5, false, GRAVITY, Math.Range.ZERO, Math.Range.ZERO, Math.Range.ANGLE_RANGE_DEG);
                particleFx = new ParticleType(
                    emitter,
                    Math.Range.SHRINK,
                    false,
                    0.50f,
                    14,
                    SMALL_TOTAL_PARTICLES,
                    PARTICLE_LIFE_TIME,
                    test);

                emitter.free();
                test.free();

                SmallFxs.Add(color, particleFx);
            }

            return particleFx;
        }

        public static ParticleSystem GetSmallTeleportGfx(Color color) {

            ParticleType particleFx = GetSmallParticleFx(color);

            var particles = new ParticleSystem(particleFx);

            return particles;
        }

        /// <summary>
        /// Looks up the cache for the current tier and fills it on a miss, so the type is keyed by
        /// both colour and tier.
        /// </summary>
        private static ParticleType GetTracerFx(Color color) {

            ParticleType particleFx;

            var tracerPool = GetTracerCache();

            if (tracerPool.ContainsKey(color)) {
                particleFx = tracerPool[color];
            }
            else {
                particleFx = CreateTracerFx(color);

                tracerPool.Add(color, particleFx);
            }

            return particleFx;
        }

        /// <summary>
        /// Example: with 16 live animations neither threshold is met, so the hard-tier cache is
        /// used.
        /// </summary>
        private static Dictionary<Color, ParticleType> GetTracerCache() {
            if (CurrTeleportAnimationCount < TELEPORT_SOFT_LIMIT) {
                return TracerFxs;
            }
            else if (CurrTeleportAnimationCount < TELEPORT_HARD_LIMIT) {
                return TracerSoftFxs;
            }
            else {
                return TracerHardFxs;
            }
        }

        /// <summary>
        /// Uses the same thresholds as GetTracerCache; the two must agree or a cache would store a
        /// type built for another tier.
        /// </summary>
        private static ParticleType CreateTracerFx(Color color) {
            if (CurrTeleportAnimationCount < TELEPORT_SOFT_LIMIT) {
                return CreateTracerFx(color, HELPER_TOTAL_PARTICLES, TRACER_EMISSION_RATE);
            }
            else if (CurrTeleportAnimationCount < TELEPORT_HARD_LIMIT) {
                return CreateTracerFx(color, HELPER_TOTAL_PARTICLES_S, TRACER_EMISSION_RATE_S);
            }
            else {
                return CreateTracerFx(color, HELPER_TOTAL_PARTICLES_H, TRACER_EMISSION_RATE_H);
            }
        }

        /// <summary>
        /// Builds a nested effect in which each particle emitted by the plane emitter carries its
        /// own helper particle system. The helper system emits the tier's helper count of 4, 2 or 1
        /// particles, and the tracer's emission rate is 60, 45 or 30.
        /// </summary>
        private static ParticleType CreateTracerFx(Color color, Range helperTotalParticles, float tracerEmissionRate) {

            ParticleType particleFx;

            var helperMat = new VectorArt(
                0, 1, 0, 1,
                ColorUtil.CLEAR, 0, color);

            var helperEmitter = new ParticleEmitterCircle(2, false, GRAVITY, INITIAL_SPEED, ACCELERATION, Math.Range.ANGLE_RANGE_DEG);
            var helperType = new ParticleType(
                helperEmitter,
                Math.Range.ONE,
                false,
                0.01f,
                400,
                helperTotalParticles,
                HELPER_LIFE_TIME,
                helperMat);

            helperEmitter.free();
            helperMat.free();

            var helperParticle = new ParticleSystem(helperType);


            var tracerEmitter = new ParticleEmitterPlane(6, 0, false, Math.Vector2Util.ZERO, Math.Range.ZERO, Math.Range.ZERO);
            particleFx = new ParticleType(
                tracerEmitter,
                Math.Range.SHRINK,
                true,
                1,
                tracerEmissionRate,
                TRACER_TOTAL_PARTICLES,
                PARTICLE_LIFE_TIME,
                helperParticle);

            tracerEmitter.free();
            helperParticle.free();
            return particleFx;
        }

        /// <summary>
        /// Moves the tracer toward the target's current position, which is re-read every frame so
        /// it chases a moving target. Speed is the remaining distance over the remaining time,
        /// floored at TRACER_MIN_SPD. Example: 60 units left at currTime_ 0.2 gives 60 / 0.3 = 200
        /// units per second, so a 0.016 s frame moves 3.2 units.
        /// </summary>
        public void update(float elapsedTime) {

            currTime_ += elapsedTime;

            if (tracing_) {

                targetPos_ = target_.getTargetPos();

                if (currTime_ < TRACER_ANIM_TIME) {

                    Vector2 tracerPos = tracerObj_.getPosition();
                    Vector2 remainingDir = targetPos_ - tracerPos;

                    float origMag = remainingDir.magnitude;
                    float currMag = origMag;

                    // If the tracer already sits on the target, Unity leaves this a zero vector,
                    // and the zero distance ends tracing below.
                    remainingDir.Normalize();

                    float traceSpeed = origMag / (TRACER_ANIM_TIME - currTime_);
                    if (traceSpeed < TRACER_MIN_SPD) {
                        traceSpeed = TRACER_MIN_SPD;
                    }
                    float maxMagnitude = elapsedTime * traceSpeed;

                    // When the remaining distance fits in this frame's step, the full distance is
                    // applied so the tracer lands exactly on the target, and tracing stops. For
                    // example, 2 units left against a 150 × 0.016 = 2.4 step finishes here.
                    if (currMag > maxMagnitude) {
                        currMag = maxMagnitude;
                    }
                    else {
                        tracing_ = false;
                    }

                    remainingDir.x *= currMag;
                    remainingDir.y *= currMag;

                    tracerObj_.move(remainingDir);
                }
                else {
                    // Once the time window is used up, the tracer snaps to the target rather than
                    // taking a partial step.
                    tracerObj_.moveTo(targetPos_);
                    tracing_ = false;
                }

                // Passing the tracer to the limbo manager lets it fade on its own; nulling the
                // field keeps free() from releasing an object this instance no longer owns.
                if (!tracing_) {

                    //break the connection to the teleport animation, and let the tracer fade out
                    limboMgrRef_.sendFinishableObj(tracerObj_);
                    tracerObj_ = null;
                }
            }
        }

        /// <summary>
        /// Done once the tracer has been handed off and the start-position burst reports it has
        /// finished.
        /// </summary>
        public bool doneUpdating() {
            return !tracing_ && teleportFxObj_.isFinished();
        }

        public void free() {

            // Balances the increment in the constructor; skipping this call or calling it twice
            // shifts the tier chosen for later tracers.
            CurrTeleportAnimationCount--;

            teleportFxObj_.free();
            teleportFxObj2_.free();

            // Null when the tracer has already been handed to the limbo manager.
            if (tracerObj_ != null) {
                tracerObj_.free();
            }

            target_.free();
        }
    }
}
