using Gfx;
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Game
{
    /// <summary>
    /// Nearest-enemy targeter that prefers enemies without any of effectFlags_. It falls back to
    /// the nearest affected enemy only when every candidate is affected.
    /// </summary>
    public class TargeterStatus : Targeter
    {
        private HittableObject target_;
        private bool hasFx_;
        private uint effectFlags_;
        /// <summary>
        /// Starts with radius 0. The effective radius comes from the RNG stat, with range_ as its
        /// default, on each updateTarget and getRngOverlay.
        /// </summary>
        private Collision.CollisionCircle area_ = new Collision.CollisionCircle(
            Math.Vector2Util.ZERO, 0.0f);

        private uint targetedTeams_;
        private float range_;
        private float currTgtDist_;
        private Math.AABBox visibleDims_;

        public TargeterStatus(Vector2 pos, float range, uint effectFlags,
            uint targetedTeams)
        {
            area_.moveTo(pos);
            pos_ = pos;
            range_ = range;
            effectFlags_ = effectFlags;
            targetedTeams_ = targetedTeams;
            visibleDims_ = Scene.ViewportType.COMBAT_AREA.getDims();
        }

        /// <summary>
        /// Construct a copy of the given other targeter.
        /// </summary>
        /// <param name="o">The original targeter.</param>
        private TargeterStatus(TargeterStatus o)
        {
            Vector2 opos = o.area_.getPosition();
            area_.moveTo(opos);
            pos_ = o.pos_;
            range_ = o.range_;
            target_ = o.target_;
            targetedTeams_ = o.targetedTeams_;
            effectFlags_ = o.effectFlags_;
            hasFx_ = o.hasFx_;
            visibleDims_ = o.visibleDims_;
            if (target_ != null)
            {
                target_.addDeathListener(onTargetDeath);
            }
        }

        /// <summary>
        /// Move the targeting system (usually a circle in this case).
        /// </summary>
        /// <param name="dist">The difference in position in each dimension.</param>
        public override void move(Vector2 dist)
        {
            pos_ += dist;
            area_.move(dist);
        }

        /// <summary>
        /// Move the targeting system (usually a circle in this case) to a specific position.
        /// </summary>
        /// <param name="pos">The new position to move the targeting system to.</param>
        public override void moveTo(Vector2 pos)
        {
            pos_ = pos;
            area_.moveTo(pos);
        }

        /// <summary>
        /// Update what the tracker is targeting.
        /// </summary>
        /// <param name="stats">The updater's stats.</param>
        public override void updateTarget(IStat stats)
        {
            float crng = stats.getValue(StatType.RNG, range_);
            area_.setRadius(crng);

            // A target that has picked up one of the effects is dropped and the search rerun, so
            // this shooter moves on to unaffected enemies. hasValidTarget is checked first, so
            // target_ is not null when hasStatEffects is called.
            if (!hasValidTarget() || target_.hasStatEffects(effectFlags_))
            {
                if (target_ != null)
                {
                    //clear old target
                    target_.removeDeathListener(onTargetDeath);
                    target_ = null;
                }

                CombatEngine ce = GameMgr.Instance.getCombatEngine();
                ce.hittableObjs_.onCollisions(area_, evalTarget);

                if (target_ != null)
                {
                    target_.addDeathListener(onTargetDeath);
                }
            }
        }

        /// <summary>
        /// Evaluate a target.  This is called for each target while.
        /// </summary>
        /// <param name="target">A hittable target.</param>
        private void evalTarget(HittableObject target)
        {
            if (target.isDead())
            {
                return;
            }

            Team team = target.getTeam();

            //check if the target qualifies for the team we're after.
            if ((team.flag_ & targetedTeams_) != 0)
            {
                Vector2 tpos = target.getPosition();

                //check if the position is withing the visible game area.
                if (visibleDims_.containsPos(tpos))
                {
                    if (target_ == null)
                    {
                        target_ = target;
                        currTgtDist_ = Math.Vector2Util.DistSqrd(pos_, tpos);
                        // hasFx_ records whether the current best candidate is affected, so later
                        // candidates are compared within the same class.
                        hasFx_ = target.hasStatEffects(effectFlags_);
                    }
                    else if (hasFx_ == true)
                    {
                        bool foundFx = target.hasStatEffects(effectFlags_);
                        if (foundFx == true)
                        {
                            //check which target is closer
                            float dSqrd = Math.Vector2Util.DistSqrd(pos_, tpos);
                            if (dSqrd < currTgtDist_)
                            {
                                target_ = target;
                                currTgtDist_ = dSqrd;
                            }
                        }
                        else
                        {
                            // Any unaffected enemy replaces an affected one regardless of
                            // distance.
                            target_ = target;
                            hasFx_ = false;
                            currTgtDist_ = Math.Vector2Util.DistSqrd(pos_, tpos);
                        }
                    }
                    else
                    {
                        bool foundFx = target.hasStatEffects(effectFlags_);
                        // Once the best candidate is unaffected, affected enemies are never
                        // considered, however close they are.
                        if (foundFx == false)
                        {
                            //check which target is closer
                            float dSqrd = Math.Vector2Util.DistSqrd(pos_, tpos);
                            if (dSqrd < currTgtDist_)
                            {
                                target_ = target;
                                currTgtDist_ = dSqrd;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When the target dies, remove it from this tracker.
        /// </summary>
        /// <param name="hitObj">The hit object that's dieing.</param>
        /// <param name="triggered">
        /// True if this hitObj's death was triggered by an explicit startDeath1
        /// call or whether this was a "process kill" i.e. the object collected
        /// during the CombatEngine's updateProcessing call.
        /// </param>
        private void onTargetDeath(ITargetable hitObj, bool triggered)
        {
            target_ = null;
        }

        /// <summary>
        /// Determines if the targeter has a valid target.
        /// </summary>
        /// <returns>True if the targeter has a currently valid target.</returns>
        public override bool hasValidTarget()
        {
            return (target_ != null) &&
                (target_.collidesWithShape(area_)) &&
                (!target_.isDead());
        }

        /// <summary>
        /// Return an ITracker representing where the targeter is looking i.e.
        /// the targeting area's position if there's no target or the current
        /// target otherwise.
        /// </summary>
        public override ITracker getTracker()
        {
            ITracker ct = null;
            if (target_ != null)
            {
                ct = new HittableTarget(target_);
            }
            else
            {
                ct = new StaticTarget(pos_);
            }

            return ct;
        }

        /// <summary>
        /// Returns the target's position if it exists.  Else returns the
        /// targeting circle's position.
        /// </summary>
        public override Vector2 getTargetPos()
        {
            if (target_ != null)
            {
                return target_.getPosition();
            }
            return pos_;
        }

        /// <summary>
        /// Determine if we're tracking the given target.  This would mean that we've
        /// acquired the given target as an actual target (i.e. not broken line
        /// of sight or killed the target or just don't have in-range target).
        /// </summary>
        /// <param name="tgt">Possible target.</param>
        /// <returns>True if we're actually targeting the parameter target.</returns>
        public override bool isTracking(ITrackable tgt)
        {
            return (target_ != null) && (target_ == tgt);
        }

        /// <summary>
        /// Tell us if we are tracking a particular target.  False, otherwise.
        /// </summary>
        /// <param name="o">The ITracker that may potentially be tracked.</param>
        /// <returns>True if we are currently tracking o.</returns>
        public override bool isTrackingSame(ITracker o)
        {
            return (target_ != null) && (o.isTracking(target_));
        }

        /// <summary>
        /// Get the graphic for the range overlay.
        /// </summary>
        /// <param name="stats">
        /// The updater's stats, which may or may not be used depending on whether
        /// or not the range overlay needs to be scaled by the range stat.
        /// </param>
        /// <returns>The range overlay graphic.</returns>
        public override List<GraphicSceneObject> getRngOverlay(IStat stats)
        {
            List<GraphicSceneObject> r = new List<GraphicSceneObject>();

            float crng = stats.getValue(StatType.RNG, range_);
            // Sets the real radius, not a scale, so the overlay and the next targeting search
            // share this radius.
            area_.setRadius(crng);

            GraphicSceneObject gt = GameUtil.DrawUtil.toSceneObject(area_,
                Scene.SceneType.COMBAT, Constants.TOWER_RIM_COLOR,
                Constants.RANGE_RIM_WIDTH, Scene.ZGroup.RANGE_OVERLAYS, 0,
                Constants.TOWER_INNER_COLOR);
            r.Add(gt);

            return r;
        }

        /// <summary>
        /// Clone this targeter.
        /// </summary>
        /// <returns>A targeter that does not get fired updates.</returns>
        public override object Clone()
        {
            TargeterStatus clone = new TargeterStatus(this);
            return clone;
        }

        /// <summary>
        /// Should be called when this targeter is done being used to ensure
        /// that there are no dangling references.
        /// </summary>
        public override void free()
        {
            if (target_ != null)
            {
                target_.removeDeathListener(onTargetDeath);
                target_ = null;
            }
        }
    }
}
