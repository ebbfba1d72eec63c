using System.Collections.Generic;
using System;
using UnityEngine;
using Loading;
using Math;
using Util;
using Range = Math.Range;

namespace Gfx {
    /// <summary>
    /// Particle contains information about a particle of this system.
    /// </summary>
    public class Particle : ICloneable {
        /// <summary>
        /// Singly linked list link; ParticleSystem keeps an empty head Particle whose next_ starts
        /// the live list.
        /// </summary>
        internal Particle next_;
        internal Vector2 accel_ = new Vector2(0, 0),
                       speed_ = new Vector2(0, 0);

        /// <summary>
        /// killTime_ is in the owning system's clock (emit time plus lifetime); lifeTime_ is the
        /// span used to turn remaining time into a 0..1 progress ratio.
        /// </summary>
        internal float killTime_,
                      lifeTime_;
        internal Vector2 pos_;
        internal Graphic gfx_;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="graphic">Graphic of this particle.</param>
        /// <param name="pos">Position of this particle.</param>
        /// <param name="lifeTime">Lifespan of this particle.</param>
        /// <param name="killTime">Time at which this particle is destroyed.</param>
        /// <param name="angle">Angle of motion of this particle.</param>
        /// <param name="speed">Speed of this particle.</param>
        /// <param name="accel">Acceleration of this particle.</param>
        /// <param name="gravity">Gravity effect on this particle.</param>
        /// <param name="orient">Specifies whether or not particle's sprite rotates based on angle of motion.</param>
        internal Particle(Graphic graphic, Vector2 pos, float lifeTime, float killTime, float angle, float speed, float accel, Vector2 gravity, bool orient) {
            lifeTime_ = lifeTime;
            killTime_ = killTime;

            // Gravity is assigned first and the directional acceleration added after it, so accel_
            // ends up as gravity plus accel along the motion angle.
            accel_.x = gravity.x;
            // The angle is in degrees; for example angle 90 and speed 5 give speed_ (0, 5).
            float angleRad = angle * Mathf.Deg2Rad;
            float cos = Mathf.Cos(angleRad);
            float sin = Mathf.Sin(angleRad);
            speed_.x = cos * speed;
            speed_.y = sin * speed;

            accel_.x += (cos * accel);
            accel_.y = (sin * accel) + gravity.y;
            pos_ = pos;

            // Each particle owns a clone of the template graphic, so freeing or recoloring one
            // particle never touches the template or the other particles.
            gfx_ = graphic.Clone() as Graphic;
            gfx_.moveTo(pos_);
            if (orient) {
                // Only the sprite is turned; motion direction already comes from speed_.
                gfx_.setOrientation(angle);
            }
        }
        
        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="o">Particle object to be copied from.</param>
        private Particle(Particle o) {
            // next_ is deliberately left out; the copy starts unlinked and the caller links it.
            lifeTime_ = o.lifeTime_;
            killTime_ = o.killTime_;
            pos_ = o.pos_;
            // Vector2 is a struct, so these assignments copy the values rather than sharing them.
            accel_ = o.accel_;
            speed_ = o.speed_;
            gfx_ = o.gfx_.Clone() as Graphic;
        }
        
        /// <summary>
        /// Default constructor, used for the head of a particle list.
        /// </summary>
        public Particle() {}
	
        /// <summary>
        /// Deallocate and initialize parameters for use in other ParticleSystems.
        /// </summary>
        internal void free() {
            // Unlinks before freeing so a freed particle cannot keep the rest of the list
            // reachable.
            next_ = null;
            gfx_.free();
        }



        /**
         * Make a deep copy of this Particle object.
         * 
         * @return deep copy of this Particle object
         */
        public System.Object Clone() {
            // Deep copy: the graphic is cloned, the next_ link is not.
            Particle p = new Particle(this);
            return p;
        }
    }


    /// <summary>
    /// A Particle system is described mostly by its ParticleEmitter. 
    /// A ParticleEmitter's job is to emit the particles which are shown at similar positions
    /// with subtle variations in direction.
    /// </summary>
    public abstract class ParticleEmitter : IFreeable, ICloneable {
        /// <summary>
        /// Orientation in degrees, compared with the degree-based angle passed to particles.
        /// </summary>
        protected float angle_;
        protected float scale_ = 1;
        protected Vector2 pos_ = new Vector2(0, 0);
        
        public ParticleEmitter() {}
        
        /**
         * Copy constructor.
         * 
         * @param o ParticleEmitter object to be copied from
         */
        protected ParticleEmitter(ParticleEmitter o) {
            angle_ = o.angle_;
            scale_ = o.scale_;
            pos_ = o.pos_;
        }
	
        /**
         * Move this ParticleEmitter object by given distance.
         * 
         * @param dist the distance to move this ParticleEmitter object
         */
        public void move(Vector2 dist) {
            pos_ += dist;
        }
	
        /**
         * Move this ParticleEmitter object to the given position.
         * 
         * @param pos the position to move this ParticleEmitter object to
         */
        public void moveTo(Vector2 pos) {
            pos_ = pos;
        }
	
        /**
         * Return this ParticleEmitter object's position.
         * 
         * @return this ParticleEmitter object's position
         */
        public Vector2 getPosition() {
            return pos_;
        }
	
        /**
         * Rotate this ParticleEmitter object by given amount of degrees.
         * 
         * @param angleDegrees amount to rotate (in degrees)
         */
        public void rotate(float angleDegrees) {
            angle_ += angleDegrees;
        }
	
        /**
         * Rotate this ParticleEmitter object to the specified degrees.
         * 
         * @param angleDegrees amount in degrees to rotate to
         */
        public void rotateTo(float angleDegrees) {
            angle_ = angleDegrees;
        }
	
        /**
         * Set the scale of this ParticleEmitter object.
         * 
         * @param scale value to set
         */
        public void setScale(float scale) {
            scale_ = scale;
        }
    
        public float getScale() {
            return scale_;
        }
        
        /**
         * Free this ParticleEmitter object's resources.
         */
	    public virtual void free() {
            // Resets to the field defaults so the instance can be reused like a freshly
            // constructed emitter.
            angle_ = 0;
            scale_ = 1;
            pos_.x = 0;
            pos_.y = 0;
	    }
	
	    /**
	     * Spawn a particle sharing the similar properties as this ParticleEmitter object at its position.
	     * 
	     * @param graphic Graphic object to be set
	     * @param lifeTime time elapsed before particle lifetime ends
     	 * @param killTime particle's kill time
	     */
	    internal abstract Particle emit(Graphic graphic,
	    		                        float lifeTime,
	    		                        float killTime);

	    public abstract System.Object Clone();
    }


    /// <summary>
    /// A Graphic that emits and animates particles described by a ParticleType.
    /// </summary>
    public class ParticleSystem : Graphic {
        /// <summary>
        /// Sentinel head that is never emitted or freed; live particles start at particles_.next_,
        /// which lets removal always edit prevParticle.next_ without a special case for the first
        /// node.
        /// </summary>
        private Particle particles_ = new Particle();
        
        private bool finished_;
        private bool loopable_;
        private ParticleType particleType_;
        private int particleCount_;
        private float currTime_;
        private float endTime_;
        private ParticleEmitter emitter_;
        private Graphic particleGfx_;
        private int totalParticles_;
        private float emissionTime_;
        /// <summary>
        /// Time on currTime_'s clock at which the next pending emission is due.
        /// </summary>
        private float nextEmit_;
        
        private ParticleSystem() {
            // Outside game mode no GameObject is made, and every field except the head stays
            // unset.
            if (EditorUtilWrapper.IN_GAME_MODE) {
                setGameObject(new GameObject("ParticleSystem", typeof(SpriteRenderer)));
            }
        }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="particleType">Information about the particles of this ParticleSystem.</param>
        public ParticleSystem(ParticleType particleType) {
            if (EditorUtilWrapper.IN_GAME_MODE) {
                setGameObject(new GameObject("ParticleSystem", typeof(SpriteRenderer)));
                particleType_ = particleType;
                particleGfx_ = particleType.graphic_.Clone() as Graphic;
                emitter_ = particleType.createEmitter();
                loopable_ = particleType.loopable_;

                currTime_ = 0;
                particleCount_ = 0;
                // Emission stops once currTime_ reaches this time; looping pushes it later by one
                // emitDuration_.
                endTime_ = particleType_.emitDuration_;

                float randomVal = RandomMgr.Instance.randFloat();
                // Rolls a random particle cap per run; for a Range of 10..10 the cap is always 10.
                totalParticles_ = Mathf.FloorToInt(particleType.totalParticles_.getValue(randomVal));
                // Seconds between emissions; for example a rate of 10 gives 0.1 s. A rate of zero
                // gives infinity.
                emissionTime_ = (1.0f / particleType.emitRate_);
                nextEmit_ = emissionTime_;
                finished_ = false;
            }
        }
        
        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="o">ParticleSystem object from which to copy from.</param>
        public ParticleSystem(ParticleSystem o) : base(o) {
            if (EditorUtilWrapper.IN_GAME_MODE) {
            	// The base copy constructor leaves gameObj_ pointing at the source's object; this
            	// destroys the reference before creating a fresh one so the two systems never
            	// share a GameObject.
            	UnityEngine.Object.Destroy(gameObj_);
                setGameObject(new GameObject("ParticleSystem", typeof(SpriteRenderer)));
                gameObj_.transform.position = o.gameObj_.transform.position;
                gameObj_.transform.localScale = o.gameObj_.transform.localScale;
                gameObj_.transform.rotation = o.gameObj_.transform.rotation;
                particleType_ = o.particleType_;
                finished_ = o.finished_;
                loopable_ = o.loopable_;
                emitter_ = o.emitter_.Clone() as ParticleEmitter;
                currTime_ = o.currTime_;
                particleCount_ = o.particleCount_;
                endTime_ = o.endTime_;
                totalParticles_ = o.totalParticles_;

                // Rebuilds the list in the same order, parenting each cloned particle to the new
                // GameObject and activating it.
                if (o.particles_.next_ != null) {
                    Particle prevParticle = particles_;
                    for (Particle currParticle = o.particles_.next_; currParticle != null; currParticle = currParticle.next_) {
                        prevParticle.next_ = currParticle.Clone() as Particle;
                        prevParticle = prevParticle.next_;
                        prevParticle.gfx_.gameObj_.transform.parent = gameObj_.transform;
                        prevParticle.gfx_.gameObj_.SetActive(true);
                    }
                }

                particleGfx_ = o.particleGfx_.Clone() as Graphic;
                emissionTime_ = o.emissionTime_;
                nextEmit_ = o.nextEmit_;
            }
        }


        private static List<Loadable> GetLoadableParams() {
            List<Loadable> loadableParams = new List<Loadable>();
            loadableParams.Add(LoadableParticleTypeName.CreateInstance("ParticleType", null,
                                                                       SetParticleType));
            return loadableParams;
        }

        /// <summary>
        /// Editor callback; it resets all run state the same way the public constructor does, so
        /// the name lookup and the re-initialisation must stay together.
        /// </summary>
        private static void SetParticleType(System.Object target, string particleTypeName) {
            ParticleSystem targetParticleSys = target as ParticleSystem;
            targetParticleSys.particleType_ =
                GraphicMgr.Instance.getParticleType(particleTypeName);
            if (EditorUtilWrapper.IN_GAME_MODE) {
                targetParticleSys.particleGfx_ = targetParticleSys.particleType_.graphic_.Clone() as Graphic;
                targetParticleSys.emitter_ = targetParticleSys.particleType_.createEmitter();
                targetParticleSys.loopable_ = targetParticleSys.particleType_.loopable_;

                targetParticleSys.currTime_ = 0;
                targetParticleSys.particleCount_ = 0;
                targetParticleSys.endTime_ = targetParticleSys.particleType_.emitDuration_;

                float randomVal = RandomMgr.Instance.randFloat();
                targetParticleSys.totalParticles_ =
                    Mathf.FloorToInt(
                                     targetParticleSys.particleType_.totalParticles_.
                                         getValue(randomVal));

                // final initializing processes
                targetParticleSys.emissionTime_ =
                    (1f / targetParticleSys.particleType_.emitRate_);
                targetParticleSys.nextEmit_ = targetParticleSys.emissionTime_;
                targetParticleSys.finished_ = false;
            }
        }


        /// <summary>
        /// Returns the estimated time at which loop info will end.
        /// </summary>
        /// <returns>time to finish current loop</returns>
        public override float getTimeToFinishLoop() {
            // Remaining emit time plus the longest possible particle life, scaled by the time
            // ratio; for example end 10, current 4 and max life 0.4 give 6.4 before scaling.
            return (endTime_ - currTime_ + particleType_.particleLifetime_.end_) * getTimeRatio();
        }


        /// <summary>
        /// Check if this ParticleSystem has finished running.
        /// </summary>
        /// <returns>true if finished</returns>
        public override bool isFinished() {
            return finished_;
        }


        /// <summary>
        /// ParticleSystem will finish by stopping emitting particles and wait for existing particles to stop emitting.
        /// </summary>
        public override void finish() {
            // Only looping systems need cutting short; a non-looping system already stops at its
            // endTime_. Setting endTime_ to now halts emission while live particles still fade
            // out.
            if (loopable_) {
                loopable_ = false;
                endTime_ = currTime_;
            }
        }


        /// <summary>
        /// Restarts the ParticleSystem.
        /// </summary>
        public override void restart() {
            // Resets run state the same way construction does and rolls a new particle cap.
            finished_ = false;

            endTime_ = particleType_.emitDuration_;
            currTime_ = 0;
            particleCount_ = 0;
            loopable_ = particleType_.loopable_;
            nextEmit_ = emissionTime_;

            float randomVal = RandomMgr.Instance.randFloat();
            totalParticles_ = Mathf.FloorToInt(particleType_.totalParticles_.getValue(randomVal));

            // Frees every live particle while the head stays in place.
            while (particles_.next_ != null) {
                Particle particleAbove = particles_.next_;
                particles_.next_ = particleAbove.next_;
                particleAbove.free();
            }
        }


        protected override void SetAlphaToGameObject() {
            float alpha = getAlpha();

            // Sets the system alpha directly here; the next doUpdate rescales it by each
            // particle's progress.
            for (Particle currParticle = particles_.next_; currParticle != null; currParticle = currParticle.next_) {
                currParticle.gfx_.setAlpha(alpha);
            }
        }
        
        
        protected override void SetColorToGameObject(Color color) {
            // The template is tinted too, so particles emitted later share the color.
            particleGfx_.setColor(color);

            for (Particle currParticle = particles_.next_; currParticle != null; currParticle = currParticle.next_) {
                currParticle.gfx_.setColor(color);
            }
        }

	
	    /**
	     * Updates logical information about this Graphic object given the information about its GameObject.
	     */

        protected override void doUpdate(float elapsedTime) {
            // Scales the frame time once, so currTime_, motion and the child graphic updates all
            // run on the scaled clock.
            elapsedTime *= getTimeRatio();
            currTime_ += elapsedTime;

            // set emitter position (scale, angle) = (gameObj position (scale, angle))
            emitter_.moveTo(getPosition());
            emitter_.setScale(getScale().x);
            emitter_.rotateTo(getOrientation());

            float currAlpha = getAlpha();

            Particle prevParticle = particles_;
            Particle currParticle = particles_.next_;
            // for every existing individual particle
            while (currParticle != null) {
                // A particle is removed on the first frame where currTime_ reaches killTime_, not
                // after it.
                if (currTime_ < currParticle.killTime_) {
                    // if a particle hasn't reached its kill time yet, update accel, speed, pos and xform values
                    currParticle.speed_ += currParticle.accel_ * elapsedTime;
                    currParticle.pos_ += currParticle.speed_ * elapsedTime;
                    currParticle.gfx_.moveTo(currParticle.pos_);
                    currParticle.gfx_.update(elapsedTime);

                    // alpha based on progression
                    float ratio = 1f - ((currParticle.killTime_ - currTime_) /
                                        currParticle.lifeTime_);
                    float alpha = particleType_.alphaProgression_.getValue(ratio);
                    alpha *= currAlpha;
                    currParticle.gfx_.setAlpha(alpha);

                    prevParticle = currParticle;
                    currParticle = currParticle.next_;
                } else {
                    // else preemptively remove from the current particle list as it has reached end of life
                    prevParticle.next_ = currParticle.next_;
                    Particle particleAbove = currParticle;
                    currParticle = currParticle.next_;
                    particleCount_--;
                    particleAbove.free();
                }
            }

            /*
             * Note: nextEmit_: it's not actually the next emission time, it's just the time of the current emission.
             * emission is happening continuously @ a rate specified by the user, but in terms of the rate, it's ONE
             * continuous emission of particles, at specified intervals and in this method we constantly attempt to emit
             * a NEW particle each frame indefinitely.
             */
            while (nextEmit_ <= currTime_ && nextEmit_ <= endTime_) {
                /*
                 * while we still need to emit, create new particles at their appropriate "home" position and add to particle list
                 * and increment number of particles currently existing.
                 */
                if (particleCount_ < totalParticles_) {
                    float randomVal = RandomMgr.Instance.randFloat();
                    float lifetime = (particleType_.particleLifetime_.getValue(randomVal));
                    // Measured from the scheduled emit time rather than now, so particles from the
                    // same long frame age apart.
                    float killTime = lifetime + nextEmit_;
                    Particle newParticle = emitter_.emit(particleGfx_, lifetime, killTime);
                    // New particles go at the head of the list.
                    newParticle.next_ = particles_.next_;
                    particles_.next_ = newParticle;

                    // update accel, speed, pos and xform values for this particle.
                    float deltaTime = (currTime_ - nextEmit_);
                    newParticle.speed_ += newParticle.accel_ * deltaTime;
                    newParticle.pos_ += newParticle.speed_ * deltaTime;

                    // alpha progression
                    float alphaProgression = particleType_.alphaProgression_.getValue(deltaTime / lifetime);
                    alphaProgression *= currAlpha;
                    newParticle.gfx_.setAlpha(alphaProgression);

                    newParticle.gfx_.update(deltaTime);
                    newParticle.gfx_.moveTo(newParticle.pos_);

                    newParticle.gfx_.gameObj_.transform.parent = gameObj_.transform;
                    newParticle.gfx_.gameObj_.SetActive(true);
                    newParticle.gfx_.setGameObjectLayer(gameObj_.layer);
                    nextEmit_ += emissionTime_;
                    particleCount_++;
                } else {
                    // else it's reached max number of particles it can emit; just move up next emit time 
                    // to the next possible emit time after nextEmit_
                    float nextEmitTime = currTime_ - nextEmit_;
                    nextEmitTime /= emissionTime_;
                    nextEmitTime = Mathf.Ceil(nextEmitTime);
                    nextEmit_ += (nextEmitTime * emissionTime_);
                    break;
                }
            }

            // A looping system fires FINISHED every emission period; a non-looping one fires it
            // once, when the last particle dies, and then sets finished_.
            if (currTime_ >= endTime_) {
                // if loopable, trigger finished event and extend the end time;
                // else trigger finished event once all particles are gone
                if (loopable_) {
                    callEventListeners(GraphicEventType.FINISHED);
                    endTime_ += particleType_.emitDuration_;
                } else if (particles_.next_ == null) {
                    callEventListeners(GraphicEventType.FINISHED);
                    finished_ = true;
                }
            }
        }



	    /**
	     * Make a copy of this ParticleSystem.
	     * 
	     * @return a deep copy of this particle system
	     */
	    public override System.Object Clone() {
        	ParticleSystem a = new ParticleSystem(this);
	        return a;
	    }
	
	    /**
	     * Call to deallocate resources
	     */
	    public override void free() {
            base.free();
            // Frees live particles; the head and template graphic stay owned here.
            while (particles_.next_ != null) {
                Particle particleAbove = particles_.next_;
                particles_.next_ = particleAbove.next_;
                particleAbove.free();
            }
            // particleGfx_ exists only in game mode, so freeing it is guarded the same way.
            if (EditorUtilWrapper.IN_GAME_MODE) {
                particleGfx_.free();
            }
        }

	    public string getName() {
	    	return particleType_.name_;
	    }
    }

    public class ParticleType : IFreeable {
        public String name_;
        internal bool loopable_,
                      gfxIsParticleSys_;
        internal float emitRate_,
                       emitDuration_;
        internal Range totalParticles_,
                       particleLifetime_;
        internal IEase alphaProgression_;
        internal Graphic graphic_;
        /// <summary>
        /// Kept private as a prototype; each system gets its own clone through createEmitter.
        /// </summary>
        private ParticleEmitter emitter_;

        private ParticleType() {}

        public ParticleType(ParticleEmitter emitter,
                            IEase alphaProgression,
                            bool loopable,
                            float emitDuration,
                            float emitRate,
                            Range totalParticles,
                            Range particleLifeTime,
                            Graphic graphic)
                : this("ProgrammaticParticleType", emitter, alphaProgression, loopable,
                                   emitDuration, emitRate, totalParticles, particleLifeTime, graphic) {}

        public ParticleType(String name,
                            ParticleEmitter emitter,
                            IEase alphaProgression,
                            bool loopable,
                            float emitDuration,
                            float emitRate,
                            Range totalParticles,
                            Range particleLifeTime,
                            Graphic graphic) {
            this.name_ = name;
            // Emitter and graphic are cloned, so later changes to the caller's objects do not
            // reach this type.
            this.emitter_ = emitter.Clone() as ParticleEmitter;
            this.alphaProgression_ = alphaProgression;
            this.loopable_ = loopable;
            this.emitDuration_ = emitDuration;
            this.emitRate_ = emitRate;
            this.totalParticles_ = totalParticles;
            this.particleLifetime_ = particleLifeTime;
            this.graphic_ = graphic.Clone() as Graphic;
            // Recorded so callers can tell when a particle's graphic is itself a particle system.
            gfxIsParticleSys_ = this.graphic_ is ParticleSystem;
        }
        
        /// <summary>
        /// Field names here must match the strings exactly; "Alpha Progression" loads a Range into
        /// alphaProgression_, typed IEase.
        /// </summary>
        public static List<Loadable> GetLoadableParams() {
            List<Loadable> loadableParams = new List<Loadable>();
            // Name param
            String name = GetUniqueParticleTypeName();
            loadableParams.Add(LoadableString.CreateInstance("Name", name,
                                                              LoadableUtil.
                                                                  SetVarByNameCallback
                                                                  <ParticleType, String>(
                                                                                         "name_")));
            // Gfx param
            loadableParams.Add(LoadableObject.
                              CreateInstance<Graphic
                                 >("Particle Gfx", SetGraphic));
            // total particles param
            loadableParams.Add(LoadableRange.CreateInstance("Total Particles", new Range(10, 10),
                                                                LoadableUtil.
                                                                    SetVarByNameCallback
                                                                    <ParticleType,
                                                                        Range
                                                                    >(
                                                                      "totalParticles_")));
            // Emit rate param
            loadableParams.Add(LoadableFloat.CreateInstance("Emit Rate(/sec)", 10,
                                                            LoadableUtil.
                                                                SetVarByNameCallback
                                                                <ParticleType, float
                                                                >(
                                                                  "emitRate_")));
            // emit duration param
            loadableParams.Add(
                               LoadableFloat.CreateInstance("Emit Duration", 10,
                                                            LoadableUtil.
                                                                SetVarByNameCallback
                                                                <ParticleType, float
                                                                >(
                                                                  "emitDuration_")));
            // Loopable param
            loadableParams.Add(LoadableBool.CreateInstance("Loopable", true,
                                                           LoadableUtil.
                                                               SetVarByNameCallback
                                                               <ParticleType, bool
                                                               >(
                                                                 "loopable_")));
            // particles lifetime param
            loadableParams.Add(
                               LoadableRange.CreateInstance("Particles Lifetime",
                                                            new Range(0.2f,
                                                                      0.4f),
                                                            LoadableUtil.
                                                                SetVarByNameCallback
                                                                <ParticleType,
                                                                    Range
                                                                >(
                                                                  "particleLifetime_")));
            // alpha progression param
            loadableParams.Add(
                               LoadableRange.CreateInstance("Alpha Progression",
                                                            Range.SHRINK,
                                                            LoadableUtil.
                                                                SetVarByNameCallback
                                                                <ParticleType,
                                                                    Range
                                                                >(
                                                                  "alphaProgression_")));
            // emitter
            loadableParams.Add(LoadableObject.CreateInstance<ParticleEmitter>("Emitter",
                                                                             LoadableUtil.
                                                                                 SetVarByNameCallback
                                                                                 <ParticleType,
                                                                                    ParticleEmitter>
                                                                                 ("emitter_")));
            return loadableParams;
        }

        /// <summary>
        /// Unlike the constructor, the editor value is stored without cloning.
        /// </summary>
        private static void SetGraphic(System.Object target, Graphic val) {
            ParticleType particleType = target as ParticleType;
            particleType.graphic_ = val;
            particleType.gfxIsParticleSys_ = val is ParticleSystem;
        }

        /// <summary>
        /// Returns the first unused name among "ParticleType1", "ParticleType2", and so on; with 1
        /// and 2 taken it returns "ParticleType3".
        /// </summary>
        internal static String GetUniqueParticleTypeName() {
            List<String> existingParticleTypeNames =
                    GraphicMgr.Instance.getParticleTypeNames();
            String generatedName = "ParticleType1";
            int counter = 2;
            while (existingParticleTypeNames.IndexOf(generatedName) >= 0) {
                generatedName = "ParticleType" + counter;
                counter++;
            }
            return generatedName;
        }
        
        /// <summary>
        /// Each system gets its own emitter copy, so moving one system's emitter never moves
        /// another's.
        /// </summary>
        internal ParticleEmitter createEmitter() {
            return this.emitter_.Clone() as ParticleEmitter;
        }

        public void free() {
            if (emitter_ != null) {
                emitter_.free();
            }
            if (graphic_ != null) {
                graphic_.free();
            }
        }
    }

    public class ResDependentGraphic : Graphic {
        public ResDependentGraphic() {
            if (EditorUtilWrapper.IN_GAME_MODE) {
                setGameObject(new GameObject("ResDependentGfx", typeof(SpriteRenderer)));
            }
        }
    
        public ResDependentGraphic(ResDependentGraphic o) : base(o) {}
        
        private static List<Loadable> GetLoadableParams() {
            List<Loadable> loadableParams = new List<Loadable>();
            // The GameObject is supplied by the loader through Graphic.SetGameObject.
            loadableParams.Add(LoadableResDependentGameObject.CreateInstance("Graphic",
                                                                             Graphic.
                                                                                 SetGameObject));
            return loadableParams;
        }

        public override System.Object Clone() {
            return new ResDependentGraphic(this);
        }
    }
}
