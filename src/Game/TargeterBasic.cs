/*
 * Chooses the nearest living, on-screen hittable object of a targeted team within a collision
 * shape, measured from this targeter's position. The target is kept while it is alive and still
 * touches the shape. Otherwise updateTarget clears it, visits every candidate the combat engine
 * reports and keeps the closest. A death listener on the chosen target clears the reference, and
 * the tracker follows the target when there is one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Collision;
using Gfx;
using Scene;

namespace Game
{
    public class TargeterBasic : Targeter
    {
        private HittableObject target_;
        private CollisionShape area_;
        private uint targetedTeams_;
        /// <summary>
        /// Squared distance from pos_ to the current target, compared during a search.
        /// </summary>
        private float currTgtDist_;
        private bool scale_;

        private Math.AABBox visibleDims_ = new Math.AABBox();

        public TargeterBasic(UnityEngine.Vector2 pos, float range, uint targetedTeams, bool scale)
        {
            this.pos_ = pos;
            scale_ = scale;
            // A circle centred on pos with radius range, later rescaled with the range stat when
            // scale is set.
            area_ = new CollisionCircle(pos, range);
            targetedTeams_ = targetedTeams;
            visibleDims_ = ViewportType.COMBAT_AREA.getDims();
        }

        public TargeterBasic(CollisionShape area, uint targetedTeams, bool scale)
        {
            scale_ = scale;
            // The shape is copied because this targeter moves and rescales it.
            area_ = area.Clone() as CollisionShape;
            pos_ = area_.getPosition();
            targetedTeams_ = targetedTeams;
            visibleDims_ = ViewportType.COMBAT_AREA.getDims();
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

        public override ITracker getTracker()
        {
            ITracker tgt;
            if(target_ != null)
            {
                // With a target, the tracker follows that object; otherwise it marks pos_.
                tgt = new HittableTarget(target_);
            }
            else
            {
                tgt = new StaticTarget(pos_);
            }
            return tgt;
        }

        public override Vector2 getTargetPos()
        {
            if(target_ != null)
            {
                return target_.getPosition();
            }
            return pos_;
        }

        public override bool isTracking(ITrackable tgt)
        {
            return (target_ != null && ReferenceEquals(target_, tgt));
        }

        public override bool isTrackingSame(ITracker o)
        {
            // Asks the other tracker whether it follows this targeter's target, so the two match
            // only when both aim at the same object.
            return (target_ != null && o.isTracking(target_));
        }

        public override void updateTarget(IStat stats)
        {
            if(scale_)
            {
                float newRng = stats.getValue(StatType.RNG);
                area_.setScale(newRng);
            }
            if(!hasValidTarget())
            {
                if(target_ != null)
                {
                    target_.removeDeathListener(onTargetDeath);
                    // Clearing the target before the search makes the first accepted candidate the
                    // starting best.
                    target_ = null;
                }
                CombatEngine combatEngine = GameMgr.Instance.getCombatEngine();
                // Unlike the area and beam targeters, every candidate is visited so the closest
                // can be found.
                combatEngine.hittableObjs_.onCollisions(area_, evalTarget);
                if(target_ != null)
                {
                    target_.addDeathListener(onTargetDeath);
                }
            }
        }

        private void evalTarget(HittableObject target)
        {
            if(target.isDead())
            {
                return;
            }
            Team team = target.getTeam();
            if((team.flag_ & targetedTeams_) != 0)
            {
                Vector2 otherPos = target.getPosition();
                if(visibleDims_.containsPos(otherPos))
                {
                    if(target_ == null)
                    {
                        target_ = target;
                        // Squared distances keep the order of real ones without a square root:
                        // candidates 3 and 4 units away give 9 and 16, so the first is kept.
                        currTgtDist_ = Math.Vector2Util.DistSqrd(pos_, otherPos);
                    }
                    else
                    {
                        float otherDist = Math.Vector2Util.DistSqrd(pos_, otherPos);
                        // Strict less-than keeps the earlier candidate on a tie.
                        if(otherDist < currTgtDist_)
                        {
                            target_ = target;
                            currTgtDist_ = otherDist;
                        }
                    }
                }
            }
        }

        private void onTargetDeath(ITargetable hitObj, bool triggered)
        {
            target_ = null;
        }

        public override bool hasValidTarget()
        {
            // Also rejects a target that is dead while still inside the shape.
            return (target_ != null && target_.collidesWithShape(area_) && !target_.isDead());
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
            area_.setScale(scale);

            GraphicSceneObject rng = GameUtil.DrawUtil.toSceneObject(area_, SceneType.COMBAT, Constants.TOWER_RIM_COLOR, Constants.RANGE_RIM_WIDTH, ZGroup.RANGE_OVERLAYS, 0, Constants.TOWER_INNER_COLOR);
            List<GraphicSceneObject> graphics = new List<GraphicSceneObject>();
            graphics.Add(rng);
            return graphics;
        }

        public override object Clone()
        {
            TargeterBasic clone = new TargeterBasic(area_, targetedTeams_, scale_);
            clone.target_ = target_;
            if(clone.target_ != null)
            {
                clone.target_.addDeathListener(clone.onTargetDeath);
            }
            // Search state and viewport bounds are copied too; the clone adds its own death
            // listener for the shared target.
            clone.currTgtDist_ = currTgtDist_;
            clone.visibleDims_ = visibleDims_;

            return clone;
        }

        public override void free()
        {
            if(target_ != null)
            {
                target_.removeDeathListener(onTargetDeath);
                target_ = null;
            }
        }
    }
}
