using System;
using Collision;
using UnityEngine;
using Math;

namespace Game
{
    // Represents a source of light in the grid -- can be one of many.
    //
    // This class maintains a doubly linked list among its instances -- we could
    // be spawning quite a few light sources -- this is an optimization to quickly
    // traverse though active light objects AND quickly clear the ones that become
    // inactive. After a light is removed from the linked list, it's meant to be
    // garbage collected.
    //
    // Nil is a DUMMY instance, next_ == prev_ == self 
    public class LightSource : CollidableObject<LightSource>
    {
        internal LightSource prev_, next_;

        #region Private instance fields
        private float waveWidth_;
        private float currTime_;
        private float periodTime_;
        private float radius_;
        private int blurRadius_;
        private float currRadius_;
        #endregion

        #region Static constants
        private static readonly float WAVE_TIME = 5f;
        private static readonly float WAVE_VARIATION = 2f;
        private static readonly float WAVE_LENGTH_RATIO = .075f;
        #endregion

        #region Internal instance fields
        internal float renderRadius_;
        internal Vector2 pos_;
        #endregion

        /// <summary>
        /// The first collision circle uses blurRadius plus the wave width, because the light starts
        /// at radius 0. For example, a radius of 100 gives a wave width of 7.5.
        /// </summary>
        public LightSource(Vector2 pos, float radius, FogMgr fogMgrRef) : base(new CollisionCircle(pos, fogMgrRef.blurRadius_ + radius * WAVE_LENGTH_RATIO))
        {
            next_ = this;
            prev_ = this;

            currRadius_ = 0;
            blurRadius_ = fogMgrRef.blurRadius_;
            renderRadius_ = currRadius_;
            pos_ = pos;
            radius_ = radius;
            currTime_ = 0.0f;
            // Each light gets its own pulse period around WAVE_TIME, shifted by a random offset
            // within WAVE_VARIATION.
            periodTime_ = WAVE_TIME + Math.RandomMgr.Instance.randFloatBetween(-WAVE_VARIATION, WAVE_VARIATION);
            waveWidth_ = radius_ * WAVE_LENGTH_RATIO;
        }

        // Constructs a dummy for circular linked list representation
        private LightSource() : base(CollisionPoint.ZERO)
        {
            next_ = this;
            prev_ = this;
        }

        public static LightSource DUMMY
        {
            get {
                // Each access builds a new sentinel, so a list head must be stored, not read again
                // from DUMMY.
                LightSource rval = new LightSource();
                return rval;
            }
        }

        internal void removeFromList()
        {
            // On a node already alone, this leaves it unchanged.
            prev_.next_ = next_;
            next_.prev_ = prev_;
            prev_ = this;
            next_ = this;
        }

        internal void addAfter(LightSource o)
        {
            // o is linked in without being unlinked first, so it must be alone, not part of
            // another list.
            o.next_ = next_;
            o.prev_ = this;
            next_.prev_ = o;
            next_ = o;
        }

        internal void addBefore(LightSource o)
        {
            // As with addAfter, o must not be part of another list.
            o.next_ = this;
            o.prev_ = prev_;
            prev_.next_ = o;
            prev_ = o;
        }

        public override void move(Vector2 dist)
        {
            base.move(dist);
            pos_ += dist;
        }

        public override void moveTo(Vector2 pos)
        {
            // Goes through move so that pos_ and the collision shape shift together.
            move(pos - pos_);
        }

        public bool isFinished()
        {
            // Also true for a new light before its first update, because currRadius_ starts at 0.
            return currRadius_ == 0;
        }
        
        internal static readonly float CONVERGENCE_SPD = .05f;
        internal static readonly float MIN_SPEED;
        public void update(float elapsedTime)
        {
            currTime_ += elapsedTime;
            if (radius_ != currRadius_)
            {
                // need consisten convergence -- otherwise, some light sources will only
                // ever smoothly approach their target (asymptotic funciton) and never
                // reach the minimum speed
                float diff = radius_ - currRadius_;
                // Each step covers 5% of the remaining gap. For example, growing from 0 toward 100
                // moves 5 on the first update.
                float dir = diff * CONVERGENCE_SPD;
                if (dir > 0)
                {
                    if (dir < MIN_SPEED)
                    {
                        if (diff < MIN_SPEED)
                        {
                            dir = diff;
                        } else
                        {
                            dir = MIN_SPEED;
                        }
                    }
                } else
                {
                    if (dir > -MIN_SPEED)
                    {
                        if (diff > -MIN_SPEED)
                        {
                            dir = diff;
                        } else
                        {
                            dir = -MIN_SPEED;
                        }
                    }
                }
                // Once the step is too small to change the float, this snaps to the target so that
                // radius_ == currRadius_ can be reached.
                if (currRadius_ + dir == currRadius_)
                {
                    dir = diff;
                }
                currRadius_ += dir;
                // The collision circle covers the blur and the full wave width beyond the current
                // radius.
                this.setShape(new CollisionCircle(pos_, currRadius_ + blurRadius_ + waveWidth_));
                // The drawn radius swings by up to waveWidth_ around the current radius, once per
                // periodTime_.
                renderRadius_ = currRadius_ + Mathf.Sin(currTime_ / periodTime_ * Mathf.PI * 2f) * waveWidth_;
            } else
            {
                renderRadius_ = radius_ + Mathf.Sin(currTime_ / periodTime_ * Mathf.PI * 2f) * waveWidth_;
            }
        }

        public override void free()
        {
            base.free();
            // Unlinking after base.free() keeps the list from holding a freed light.
            removeFromList();
        }
    }
}
