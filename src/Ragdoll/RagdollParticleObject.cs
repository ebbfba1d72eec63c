/*
 * Simulates and draws one burst of ragdoll particles. The constructor takes a particle budget and
 * an emission interval from a RagdollParticleType, places a cloned emitter and calls
 * applyForcePush on the RagdollMgr around the spawn point. updateGraphics advances the clock,
 * moves and ages particles, drops expired ones and emits newly scheduled ones. updateMeshAsTri or
 * updateMeshAsQuad then write the particles into mesh arrays owned by the caller. Particles sit
 * newest first in a singly linked list behind the particles_ head node, and the fade and despawn
 * methods trim from that head while keeping particleCount_ and particlesFadingOut_ in step.
 */
using Limbo;
using Math;
using System.Collections.Generic;
using UnityEngine;
using Util;

//Class that represents a particle emission on the game world and their graphic updates and data regarding them
namespace Ragdoll
{
    public class RagdollParticleObject : IFinishableObject, IFreeable
    {
        /// <summary>
        /// Objects are chained in a circular list through these links. A lone object points at
        /// itself in both, so unlinking never meets null.
        /// </summary>
        internal RagdollParticleObject prev_;
        internal RagdollParticleObject next_;

        private const float MAX_PARTICLE_LENGTH = 100f;
        private const float FRICTION = 65f;
        internal const float FADE_OUT_TIME = 0.5f;
        /// <summary>
        /// Seconds per alpha step. Dividing the remaining fade time by it maps 0.5 s to 255, so
        /// 0.25 s left gives alpha 127.
        /// </summary>
        private const float PRE_DIV_FADE_OUT_TIME = FADE_OUT_TIME / 255f;
        private const float FADE_OUT_SPEED = 20f;
        private const float SPEED_ALPHA_VARIATION = 0.5f;
        private const float MIN_SPEED_ALPHA_FACTOR = 0.5f;

        /// <summary>
        /// Head node only: real particles start at particles_.next_ and the list ends at null. A
        /// deathTime_ of float.MaxValue marks a particle that is not fading.
        /// </summary>
        internal RagdollParticle particles_ = new RagdollParticle();



        internal RagdollParticleType type_;
        internal int particleCount_;
        /// <summary>
        /// Counts particles whose deathTime_ has been set, a subset of particleCount_.
        /// </summary>
        internal int particlesFadingOut_;
        private int totalParticles_;

        private RagdollParticleEmitter emitter_;
        internal float currTime_;
        private float endTime_;
        private float fullDuration_;

        private float defaultParticleCount_;
        private float emissionTime_;
        /// <summary>
        /// Clock time at which the next particle is due. It is stepped by emissionTime_ and only
        /// acted on while it is at most endTime_.
        /// </summary>
        private float nextEmit_;
        private bool finished_;


        private RagdollParticleObject()
        {
            next_ = this;
            prev_ = this;
        }

        internal RagdollParticleObject(RagdollParticleType type, RagdollMgr mgr, Vector2 pos) : this()
        {
            type_ = type;
            emitter_ = type.createEmitter();
            currTime_ = 0f;
            particleCount_ = 0;
            particlesFadingOut_ = 0;

            endTime_ = type.emissionDuration_;
            // The emission window plus the longest particle life; getDurationLeft counts down from
            // this.
            fullDuration_ = endTime_ + type_.particleLifeTime_.end_;

            float varRand = MathUtil.Rand();
            defaultParticleCount_ = type.totalParticles_.getValue(varRand);
            // The cast truncates, so a rolled 35.7 with multiplier 1 allows 35 particles at once.
            totalParticles_ = (int)(defaultParticleCount_ * mgr.graphicLvl_.multiplier_);
            // The graphic level scales the rate too. The default type emits 400 per second, so
            // multiplier 1 gives emissionTime_ 0.0025 s and 40 slots in the 0.1 s window. A
            // multiplier of 0 makes emissionTime_ infinite under float division, so nothing is
            // emitted.
            emissionTime_ = 1f / (type.emissionRate_ * mgr.graphicLvl_.multiplier_);
            nextEmit_ = emissionTime_;
            finished_ = false;

            emitter_.moveTo(pos);

            float initialSpeed = emitter_.getSpeed();
            float affectRadius = initialSpeed * 0.75f;
            // The push radius is three quarters of the emitter speed, so speed 60 pushes within 45
            // units.
            mgr.applyForcePush(pos, initialSpeed, affectRadius);
        }

        internal void removeFromList()
        {
            // Relinks the neighbours around this object and then self-links it, so a second call
            // changes nothing.
            prev_.next_ = next_;
            next_.prev_ = prev_;
            prev_ = this;
            next_ = this;
        }

        internal void addAfter(RagdollParticleObject o)
        {
            // o's links are set from next_ before next_ is overwritten. o must not still be linked
            // elsewhere, or its old neighbours keep pointing at it.
            o.next_ = next_;
            o.prev_ = this;
            next_.prev_ = o;
            next_ = o;
        }

        internal void addBefore(RagdollParticleObject o)
        {
            o.next_ = this;
            o.prev_ = prev_;
            prev_.next_ = o;
            prev_ = o;
        }


        /// <summary>
        /// Each read returns a new, separate self-linked object with no type or emitter assigned.
        /// </summary>
        internal static RagdollParticleObject DUMMY
        {
            get
            {
                return new RagdollParticleObject();
            }
        }

        public bool isFinished()
        {
            return finished_;
        }

        public void finish()
        {
            // Jumps the clock to the end of the emission window. The next updateGraphics still
            // emits any slots due at or before endTime_, capacity allowing, and after that
            // finished_ only waits for the list to empty.
            currTime_ = endTime_;
        }

        public int getParticleCount()
        {
            return particleCount_;
        }

        public int getParticlesFadingOut()
        {
            return particlesFadingOut_;
        }

        public int getTotalParticles()
        {
            return totalParticles_;
        }

        public float getDurationLeft()
        {
            return fullDuration_ - currTime_;
        }

        public int fadeParticlesOut(int particlesToFade)
        {
            // Only particles not yet fading can be marked, and the method returns the part of the
            // request it could not meet. With 10 particles, 3 of them fading, asking for 5 marks 5
            // from the head; asking for 9 marks all 7 and returns 2.
            int particlesAvailableToFade = particleCount_ - particlesFadingOut_;
            if (particlesAvailableToFade <= particlesToFade)
            {
                particlesToFade -= particlesAvailableToFade;
                particlesFadingOut_ = particleCount_;
                for (RagdollParticle p = particles_.next_; p != null; p = p.next_)
                {
                    if (p.deathTime_ == float.MaxValue)
                    {
                        p.deathTime_ = currTime_ + FADE_OUT_TIME;
                    }
                }
            }
            else
            {
                particlesFadingOut_ += particlesToFade;
                RagdollParticle p = particles_.next_;
                // Walks from the head, so the newest particles fade first. Reaching this branch
                // means enough unmarked particles exist before the list ends.
                while (particlesToFade > 0)
                {
                    if(p.deathTime_ == float.MaxValue)
                    {
                        p.deathTime_ = currTime_ + FADE_OUT_TIME;
                        particlesToFade--;
                    }
                    p = p.next_;
                }
            }
            return particlesToFade;
        }

        public int despawnParticles(int particlesToDespawn)
        {
            RagdollParticle last = particles_;
            // A request covering every particle removes them all and returns the excess.
            if (particlesToDespawn >= particleCount_)
            {
                particlesToDespawn -= particleCount_;
                particleCount_ = 0;
                particlesFadingOut_ = 0;
                // last stays on the head node, so each step unlinks the current first particle and
                // the head ends with next_ null.
                for (RagdollParticle p = particles_.next_; p != null; p = p.next_)
                {
                    last.next_ = p.next_;
                }
            }
            else
            {
                // Removes from the head, newest first, whether fading or not, and lowers the
                // fading count for each fading one removed. This branch always returns 0.
                particleCount_ -= particlesToDespawn;
                RagdollParticle p = particles_.next_;
                while (particlesToDespawn > 0)
                {
                    particlesToDespawn--;
                    if(p.deathTime_ != float.MaxValue)
                    {
                        particlesFadingOut_--;
                    }
                    last.next_ = p.next_;
                    p = p.next_;
                }
                particlesToDespawn = 0;
            }
            return particlesToDespawn;
        }

        public int despawnFadingOutParticles(int particlesToDespawn)
        {
            RagdollParticle last = particles_;
            // Removes only fading particles; last advances past live ones so they stay linked.
            // With 4 fading, a request of 6 removes all 4 and returns 2, while a request of 3
            // unlinks the first 3 fading from the head and returns 0.
            if (particlesToDespawn >= particlesFadingOut_)
            {
                for (RagdollParticle p = particles_.next_; p != null; p = p.next_)
                {
                    if (p.deathTime_ != float.MaxValue)
                    {
                        last.next_ = p.next_;
                    }
                    else
                    {
                        last = p;
                    }
                }
                particleCount_ -= particlesFadingOut_;
                particlesToDespawn -= particlesFadingOut_;
                particlesFadingOut_ = 0;
            }
            else
            {
                particleCount_ -= particlesToDespawn;
                particlesFadingOut_ -= particlesToDespawn;
                RagdollParticle p = particles_.next_;
                while (particlesToDespawn > 0)
                {
                    if (p.deathTime_ != float.MaxValue)
                    {
                        last.next_ = p.next_;
                        particlesToDespawn--;
                    }
                    else
                    {
                        last = p;
                    }
                    p = p.next_;
                }
            }
            return particlesToDespawn;
        }

        public void validateCountValues()
        {
            int particleCount = 0;
            int particlesFadingOut = 0;

            // Recounts both totals by walking the list.
            for (RagdollParticle p = particles_.next_; p != null; p = p.next_)
            {
                particleCount++;
                if (p.deathTime_ != float.MaxValue)
                {
                    particlesFadingOut++;
                }
            }
            if(particleCount == particleCount_ && particlesFadingOut != particlesFadingOut_)
            {
            }
        }


        internal void updateGraphics(float elapsedTime)
        {
            if (!finished_)
            {
                // The clock advances even with no particles, because emission scheduling and
                // finished_ depend on it.
                currTime_ += elapsedTime;
                // Friction is a speed loss per update of 65 per second. At dt 0.02 speed drops by
                // 1.3, and it clamps at 0 instead of going negative.
                float friction = FRICTION * elapsedTime;
                RagdollParticle last = particles_;
                for (RagdollParticle p = particles_.next_; p != null; p = p.next_)
                {
                    // A particle lives until deathTime_; reaching killTime_ only starts its fade.
                    if (currTime_ < p.deathTime_)
                    {
                        p.pos_ += (p.dir_ * p.speed_ + p.force_) * elapsedTime;

                        // The flag skips friction for one update only and is then cleared.
                        if(p.ignoreFriction_)
                        {
                            p.ignoreFriction_ = false;
                        }
                        else
                        {
                            if (p.speed_ < friction)
                            {
                                p.speed_ = 0f;
                            }
                            else
                            {
                                p.speed_ -= friction;
                            }
                        }

                        // force_ acts for a single update: it moves the particle once and is then
                        // cleared.
                        p.force_.x = 0f;
                        p.force_.y = 0f;

                        // Past killTime_, a particle that is not yet fading gets a 0.5 s fade and
                        // joins the fading count. The MaxValue check keeps an existing fade from
                        // restarting.
                        if (p.deathTime_ == float.MaxValue && currTime_ > p.killTime_)
                        {
                            p.deathTime_ = currTime_ + FADE_OUT_TIME;
                            particlesFadingOut_++;
                        }

                        last = p;
                    }
                    else
                    {
                        // The expired particle is unlinked by bridging from last, which does not
                        // advance. The fading count drops too, since a particle reaching this
                        // branch has a finite deathTime_.
                        last.next_ = p.next_;
                        particleCount_--;
                        particlesFadingOut_--;
                    }
                    
                }



                // Catches up on every slot missed since the last update, but never past endTime_.
                while (nextEmit_ <= currTime_ && nextEmit_ <= endTime_)
                {
                    if (particleCount_ < totalParticles_)
                    {
                        float varRand = MathUtil.Rand();
                        float startSpeed = type_.particleLifeTime_.getValue(varRand * varRand); // Squaring makes the randomness better distributed along de range
                        float movingTime = startSpeed + nextEmit_;
                        RagdollParticle p = emitter_.emit(startSpeed, movingTime);

                        // New particles go right after the head, which is why fade and despawn
                        // calls reach the newest first.
                        p.next_ = particles_.next_;
                        particles_.next_ = p;

                        float missedEmitTime = currTime_ - nextEmit_;
                        // Moves a late particle along dir_ by the time since its scheduled slot. A
                        // slot at 0.02 emitted at clock 0.025 moves 0.005 along dir_.
                        p.pos_ += p.dir_ * missedEmitTime;

                        nextEmit_ += emissionTime_;
                        particleCount_++;
                    }
                    else
                    {
                        // At the cap, the schedule skips ahead to the first slot at or after the
                        // current clock. With clock 0.055, nextEmit_ 0.02 and interval 0.01, 3.5
                        // rounds up to 4, so nextEmit_ becomes 0.06.
                        float missedEmit = currTime_ - nextEmit_;
                        missedEmit /= emissionTime_;
                        missedEmit = Mathf.Ceil(missedEmit);
                        nextEmit_ += missedEmit * emissionTime_;
                        break;
                    }
                }



                // The object is finished only once the emission window has passed and every
                // particle has been unlinked.
                finished_ = currTime_ >= endTime_ && particles_.next_ == null;
            }
        }
        
        public int updateMeshAsTri(int nextIndex, Vector2[] uvs, Color32[] colors, Vector3[] vertices, int[] indices)
        {
            // Color32 is a struct, so tc is a local value whose alpha is rewritten for each
            // particle.
            Color32 tc = type_.getColor(); //Tri Color

            for (RagdollParticle p = particles_.next_; p != null; p = p.next_)
            {
                //Add new vertices to arrays

                int triId = nextIndex * 3;
                int qd1 = triId + 1; //up down
                int qd2 = triId + 2; //up down

                // Alpha is 255 for particles that are not fading and falls from 255 to 0 over the
                // fade. Particles slower than 20 are scaled by 0.5 to 1.0: speed 10 gives 0.75 and
                // speed 0 halves the alpha.
                float alpha = 255f;
                if(p.deathTime_ != float.MaxValue)
                {
                    alpha = (p.deathTime_ - currTime_) / PRE_DIV_FADE_OUT_TIME;
                }
                if(p.speed_ < FADE_OUT_SPEED)
                {
                    alpha *= MIN_SPEED_ALPHA_FACTOR + (p.speed_ / FADE_OUT_SPEED) * SPEED_ALPHA_VARIATION;
                }
                tc.a = (byte)alpha;


                // Tail length is HALF_SQRT_3 plus speed/65, capped at 100. The tip vertex trails
                // behind pos_, opposite dir_.
                float extraLength = UnityEngine.Mathf.Min(MathUtil.HALF_SQRT_3 + p.speed_ / FRICTION, MAX_PARTICLE_LENGTH);

                uvs[triId] = Vector2Util.ZERO;
                uvs[qd1] = Vector2Util.UNIT_X;
                uvs[qd2] = Vector2Util.UNIT_Y;

                colors[triId] = tc;
                colors[qd1] = tc;
                colors[qd2] = tc;

                // The two base vertices sit half of dir_'s perpendicular to either side of pos_,
                // so the triangle's tip points back along the motion.
                Vector2 norm = Vector2Util.PerpCopy(p.dir_) * 0.5f;

                vertices[triId] = (Vector3)(p.pos_ - p.dir_ * extraLength);
                vertices[qd1] = (Vector3)(p.pos_ + norm);
                vertices[qd2] = (Vector3)(p.pos_ - norm);

                // Indices map one to one onto vertices, three per particle from nextIndex*3. The
                // returned nextIndex tells the caller where the next object continues.
                indices[triId] = triId;
                indices[qd1] = qd1;
                indices[qd2] = qd2;


                nextIndex++;
            }

            return nextIndex;
        }

        /// <summary>
        /// Writes one quad of 4 vertices and 6 indices per particle; vertices are placed at
        /// nextIndex*4, so the caller has to size and space the arrays for that.
        /// </summary>
        public int updateMeshAsQuad(int nextIndex, Vector2[] uvs, Color32[] colors, Vector3[] vertices, int[] indices)
        {
            Color32 tc = type_.getColor(); //Tri Color

            for (RagdollParticle p = particles_.next_; p != null; p = p.next_)
            {
                //Add new vertices to arrays
                int vertId = nextIndex * 4;
                int qd1 = vertId + 1; //up down
                int qd2 = vertId + 2; //up down
                int qd3 = vertId + 3;

                int triId = nextIndex * 6;
                
                // Same fade alpha as the triangle path, but without the dimming for slow
                // particles.
                if (p.deathTime_ != float.MaxValue)
                {
                    float fadeoutTime = p.deathTime_ - currTime_;
                    tc.a = (byte)(fadeoutTime / PRE_DIV_FADE_OUT_TIME);
                }
                else
                {
                    tc.a = 255;
                }

                uvs[vertId] = Vector2Util.ZERO;
                uvs[qd1] = Vector2Util.UNIT_X;
                uvs[qd2] = Vector2Util.UNIT_Y;
                uvs[qd3] = Vector2Util.ONE;

                colors[vertId] = tc;
                colors[qd1] = tc;
                colors[qd2] = tc;
                colors[qd3] = tc;

                // Half the quad's length along dir_: (1 + speed/65), capped at 100, then halved.
                // Speed 65 gives 1.
                float extraLength = UnityEngine.Mathf.Min(1f + p.speed_ / FRICTION, MAX_PARTICLE_LENGTH) * 0.5f;
                Vector2 extraNorm = Vector2Util.PerpCopy(p.dir_) * 0.5f;

                Vector2 addVec = p.dir_ * extraLength;
                // Corners are pos_ plus or minus the half-length along dir_, plus or minus half
                // the perpendicular, written so that 0, 1, 2, 3 go round the quad.
                Vector2 v1 = addVec + extraNorm;
                Vector2 v2 = addVec - extraNorm;

                vertices[vertId] = (Vector3)(p.pos_ + v1);
                vertices[qd1] = (Vector3)(p.pos_ + v2);
                vertices[qd2] = (Vector3)(p.pos_ - v1);
                vertices[qd3] = (Vector3)(p.pos_ - v2);

                // Two triangles share the 1 to 3 diagonal: (0,1,3) and (1,2,3).
                indices[triId] = vertId;
                indices[triId + 1] = qd1;
                indices[triId + 2] = qd3;

                indices[triId + 3] = qd1;
                indices[triId + 4] = qd2;
                indices[triId + 5] = qd3;


                nextIndex++;
            }

            return nextIndex;
        }

        private Vector3[] to3D(IList<Vector2> vertices2D)
        {
            Vector3[] v3d = new Vector3[vertices2D.Count];
            for (int i = 0; i < v3d.Length; i++)
            {
                v3d[i] = new Vector3(vertices2D[i].x, vertices2D[i].y, 0f);
            }
            return v3d;
        }

        public void free()
        {
            // Only unlinks this object from the object chain; its particle list is not touched.
            removeFromList();
        }
    }
}
