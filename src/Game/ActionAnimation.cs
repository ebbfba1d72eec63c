/*
 * Shows a copy of a creature's graphic on the particle layer that changes scale and fades over
 * ANIMATION_TIME. The constructor clones the creature's graphic, adds the clone to the scene and
 * registers a death listener. Each update advances the timer, sets scale and alpha from the two
 * ranges, and keeps the clone on the living owner's position and facing. Once doneUpdating reports
 * true, free removes the listener if the owner is still tracked and releases the clone.
 */
using System;
using UnityEngine;
using GameUtil;
using Scene;
using Gfx;
using Collision;
using Util;
using Math;
using Range = Math.Range;

namespace Game
{
    public class ActionAnimation : IUpdatedConditional
    {
        // Ending vals.
        private static readonly Range ALPHA_PROGRESSION = new Range(1.0f, 0.0f);
        private static readonly Range SCALE_PROGRESSION = new Range(1.0f, 4.0f);
        private static readonly float ANIMATION_TIME = 1.0f;

        // Tracking.
        private Creature owner_ = null;
        private GraphicSceneObject gfxObj_ = null;
        private float currTime_ = 0.0f;

        public ActionAnimation(Creature creature)
        {
            float startScale = SCALE_PROGRESSION.getValue(0.0f);
            // Alpha is halved here and in update, so the copy never goes above half of
            // ALPHA_PROGRESSION's value.
            float startAlpha = ALPHA_PROGRESSION.getValue(0.0f) * 0.5f;
            this.gfxObj_ = creature.gfxObj_.Clone() as GraphicSceneObject;
            // The clone is restarted and then stopped, so it does not run its own animation
            // alongside the creature.
            this.gfxObj_.restart();
            this.gfxObj_.stop();
            this.gfxObj_.setZGroup(ZGroup.PARTICLES);
            // Using the creature's y as the Z index ties draw order to its vertical position.
            this.gfxObj_.setZIndex(creature.pos_.y);
            this.gfxObj_.setScale(startScale);
            this.gfxObj_.setAlpha(startAlpha);

            SceneMgr.Instance.addSceneObject(this.gfxObj_);
            this.currTime_ = 0.0f;
            this.owner_ = creature;
            this.owner_.hitObj_.addDeathListener(onDeath);
        }

        private void onDeath(ITargetable hitObj, bool triggered)
        {
            // Clearing owner_ leaves the copy where it last was, and makes free skip removing the
            // listener.
            this.owner_ = null;
        }

        public void update(
            float elapsedTime)
        {
            this.currTime_ += elapsedTime;
            // For example, 0.25 s in gives percent 0.25; the clamp holds the final scale and alpha
            // if time overruns.
            float percent = this.currTime_ / ANIMATION_TIME;
            if (percent > 1.0f)
            {
                percent = 1.0f;
            }

            float scale = SCALE_PROGRESSION.getValue(percent);
            float alpha = ALPHA_PROGRESSION.getValue(percent) * 0.5f;
            this.gfxObj_.setScale(scale);
            this.gfxObj_.setAlpha(alpha);

            if (this.owner_ != null)
            {
                this.gfxObj_.moveTo(owner_.pos_);
                float dir = this.owner_.gfxObj_.getOrientation();
                this.gfxObj_.setOrientation(dir);
            }
        }
        
        public bool doneUpdating()
        {
            float percent = this.currTime_ / ANIMATION_TIME;
            return percent >= 1.0f;
        }

        public void free()
        {
            // Cleanup resources.
            if (this.owner_ != null)
            {
                // The listener is only removed while the owner is alive, since onDeath already
                // cleared owner_.
                this.owner_.hitObj_.removeDeathListener(onDeath);
            }
            this.gfxObj_.free();
        }
    }
}
