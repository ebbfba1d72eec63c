/*
 * Chooses a target inside a collision shape. updateTarget keeps the current target while it still
 * touches the shape. Otherwise it searches the combat engine's hittable objects for the first
 * living one of a targeted team that is on screen and inside the shape. A death listener on the
 * chosen target clears the reference when it dies. Trackers and target positions point at the
 * shape's position, not at the target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Collision;
using Gfx;
using Scene;

namespace Game
{
    public class TargeterArea : Targeter
    {
        private bool scale_;

        private HittableObject target_;
        private CollisionShape area_;
        /// <summary>
        /// Bitmask of Team flags this targeter may choose.
        /// </summary>
        private uint targetedTeams_;

        /// <summary>
        /// Bounds of the combat viewport; candidates outside it are passed over.
        /// </summary>
        private Math.AABBox visibleDims_ = new Math.AABBox();

        public TargeterArea(CollisionShape area, uint targetedTeams, bool scale)
        {
            // A private copy, since setScale and move change the shape.
            area_ = area.Clone() as CollisionShape;
            targetedTeams_ = targetedTeams;
            visibleDims_ = ViewportType.COMBAT_AREA.getDims();
            pos_ = area.getPosition();
            scale_ = scale;
        }

        public override void move(Vector2 dist)
        {
            pos_ += dist;
            area_.move(dist);
        }

        public override void moveTo(Vector2 pos)
        {
            pos_ = pos;
            area_.moveTo(pos);
        }

        public override void updateTarget(IStat stats)
        {
            if(scale_)
            {
                float newRng = stats.getValue(StatType.RNG);
                // The range stat, read with a base of 1, becomes the shape's scale factor.
                area_.setScale(newRng);
            }
            if(!hasValidTarget())
            {
                if(target_ != null)
                {
                    // The listener added when the target was chosen is removed before the
                    // reference is dropped.
                    target_.removeDeathListener(onTargetDeath);
                    target_ = null;
                }
                CombatEngine combatEngine = GameMgr.Instance.getCombatEngine();
                // evalTarget returns false once it stores a target and true for every skipped
                // candidate, and that is the answer the conditional query receives.
                combatEngine.hittableObjs_.onCondCollisions(area_, evalTarget);
                if(target_ != null)
                {
                    target_.addDeathListener(onTargetDeath);
                }
            }
        }

        private bool evalTarget(HittableObject target)
        {
            if(target.isDead())
            {
                return true;
            }
            Team team = target.getTeam();
            if((team.flag_ & targetedTeams_) != 0)
            {
                Vector2 otherPos = target.getPosition();
                if(visibleDims_.containsPos(otherPos) && target.collidesWithShape(area_))
                {
                    target_ = target;
                    return false;
                }
            }
            return true;
        }

        private void onTargetDeath(ITargetable obj, bool triggered)
        {
            target_ = null;
        }

        public override bool hasValidTarget()
        {
            if(target_ != null)
            {
                return target_.collidesWithShape(area_);
            }
            return false;
        }

        public override ITracker getTracker()
        {
            Vector2 pos = area_.getPosition();
            StaticTarget pointTgt = new StaticTarget(pos);
            return pointTgt;
        }

        public override Vector2 getTargetPos()
        {
            return area_.getPosition();
        }

        public override bool isTracking(ITrackable tgt)
        {
            return false;
        }

        public override bool isTrackingSame(ITracker o)
        {
            return false;
        }

        public override List<GraphicSceneObject> getRngOverlay(IStat stats)
        {
            float scale;
            if(scale_)
            {
                scale = stats.getValue(StatType.RNG);
            }
            else
            {
                scale = 1;
            }
            // The shape is rescaled here too, to 1 when not scaling, so the overlay shows the
            // current range; this also changes the shape used for targeting.
            area_.setScale(scale);

            List<GraphicSceneObject> graphics = new List<GraphicSceneObject>();
            GraphicSceneObject g = GameUtil.DrawUtil.toSceneObject(area_, SceneType.COMBAT, Constants.TOWER_RIM_COLOR, Constants.RANGE_RIM_WIDTH, ZGroup.RANGE_OVERLAYS, 0, Constants.TOWER_INNER_COLOR);
            graphics.Add(g);
            return graphics;
        }

        public override object Clone()
        {
            TargeterArea clone = new TargeterArea(area_, targetedTeams_, scale_);
            clone.target_ = target_;
            if(clone.target_ != null)
            {
                // The clone registers its own listener, so a death clears the target in both
                // copies.
                clone.target_.addDeathListener(clone.onTargetDeath);
            }
            return clone;
        }

        public override void free()
        {
            if(target_ != null)
            {
                target_.removeDeathListener(onTargetDeath);
            }
        }
    }
}
