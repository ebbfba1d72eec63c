/*
 * Draws a collision shape as a translucent scene object at a creature's position and sets its
 * alpha from a fixed curve over half a second. The constructor builds the object from the shape
 * with the given colour at ANIM_ALPHA, adds it to the scene and listens for the creature's death.
 * Each update follows the creature while it is tracked, otherwise the last stored position, and
 * sets alpha from FADE_TWEEN at the elapsed fraction. free drops the death listener only when the
 * creature is still tracked, then releases the object.
 */
using UnityEngine;
using GameUtil;
using Scene;
using Gfx;
using Collision;
using Util;
using Math;

namespace Game
{
    public class AoEAnimation : IUpdatedConditional
    {
        private static readonly float ANIM_TIME = 0.5f;
        private static readonly float ANIM_ALPHA = 0.075f;
        private static readonly CustomEase FADE_TWEEN = CreateTweener();

        // Tracking.
        private float currTime_ = 0.0f;
        private Creature creatureRef_;
        private Vector2 creaturePos_;
        private GraphicSceneObject gfxObj_;

        public AoEAnimation(Creature creatureRef, CollisionShape area, Color color)
        {
            this.creatureRef_ = creatureRef;
            // The position is copied now so the shape still has a place to sit once the creature
            // reference is cleared.
            this.creaturePos_ = this.creatureRef_.pos_;
            this.creatureRef_.hitObj_.addDeathListener(onCreatureDeath);

            this.gfxObj_ =
                DrawUtil.toSceneObject(
                    area,
                    SceneType.COMBAT,
                    ColorUtil.CLEAR,
                    0.0f,
                    ZGroup.PARTICLES,
                    this.creaturePos_.y,
                    ColorUtil.CreateColor(color, ANIM_ALPHA));
            SceneMgr.Instance.addSceneObject(this.gfxObj_);
            this.currTime_ = 0.0f;
        }

        /// <summary>
        /// The curve's points run from (0,0) up to y 1 at x 0.5, then down to y 0 at x 1.
        /// </summary>
        private static CustomEase CreateTweener()
        {
            Vector2 p1 = new Vector2(0.25f, 0.50f);
            Vector2 p2 = new Vector2(0.50f, 1.00f);
            Vector2 p3 = new Vector2(0.75f, 0.75f);
            Vector2 p4 = new Vector2(1.00f, 0.00f);
            CustomEase tweener = new CustomEase(Vector2Util.ZERO, p1, new Vector2[]{ p2, p3, p4});
            return tweener;
        }

        public void update(float elapsedTime)
        {
            if (this.creatureRef_ != null)
            {
                this.creaturePos_ = this.creatureRef_.pos_;
            }
            this.gfxObj_.moveTo(this.creaturePos_);

            this.currTime_ += elapsedTime;
            // For example, 0.25 s elapsed gives percent 0.5, the point where the curve's y is 1.
            float percent = this.currTime_ / ANIM_TIME;
            float alpha = FADE_TWEEN.getValue(percent);
            this.gfxObj_.setAlpha(alpha);
        }

        public bool doneUpdating()
        {
            return this.currTime_ / ANIM_TIME >= 1.0f;
        }

        /// <summary>
        /// On a triggered death the creature's final position is kept. In every case the reference
        /// is cleared, so update stops following the creature and free skips removing the listener.
        /// </summary>
        public void onCreatureDeath(ITargetable hitObj, bool triggered)
        {
            if (triggered)
            {
                this.creaturePos_ = this.creatureRef_.pos_;
            }
            this.creatureRef_ = null;
        }

        public void free()
        {
            // Cleanup.
            if (this.creatureRef_ != null)
            {
                this.creatureRef_.hitObj_.removeDeathListener(onCreatureDeath);
            }
            this.gfxObj_.free();
        }
    }
}
