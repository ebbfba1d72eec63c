using Gfx;
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Game
{
    /// <summary>
    /// Nearest-enemy targeter that never picks whatever ignoredTarget_ is tracking.
    /// </summary>
    public class TargeterExclude : Targeter
    {
        private HittableObject target_;
        private Collision.CollisionShape area_;
        private uint targetedTeams_;
        private float currTgtDist_;
        private bool scale_;
        private ITracker ignoredTarget_;
        private Math.AABBox visibleDims_;

        public TargeterExclude(Vector2 pos, float range, uint targetedTeams,
            bool scale, ITracker ignoredTarget)
        {
            pos_ = pos;
            scale_ = scale;
            area_ = new Collision.CollisionCircle(pos, range);
            targetedTeams_ = targetedTeams;
            visibleDims_ = Scene.ViewportType.COMBAT_AREA.getDims();
            // A fresh tracker is taken from the given one so this instance owns its own copy and
            // can free it in free().
            ignoredTarget_ = ignoredTarget.getTracker();
        }

        /// <summary>
        /// Create a copy of this TargeterExclude.
        /// </summary>
        /// <param name="o">The targeter to copy.</param>
        private TargeterExclude(TargeterExclude o)
        {
            pos_ = o.pos_;
            area_ = o.area_.Clone() as Collision.CollisionShape;
            target_ = o.target_;
            targetedTeams_ = o.targetedTeams_;
            if (target_ != null)
            {
                // Each copy needs its own death listener, otherwise its target_ would keep
                // pointing at a dead object.
                target_.addDeathListener(onTargetDeath);
            }
            currTgtDist_ = o.currTgtDist_;
            scale_ = o.scale_;
            visibleDims_ = o.visibleDims_;
            // The ignored tracker is duplicated rather than shared, since free() on either
            // instance frees its own tracker.
            ignoredTarget_ = o.ignoredTarget_.getTracker();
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
        /// Update what the tracker is targeting.
        /// </summary>
        /// <param name="stats">The updater's stats.</param>
        public override void updateTarget(IStat stats)
        {
            //only resize when scaling is turned on.
            if (scale_)
            {
                float rng = stats.getValue(StatType.RNG);
                area_.setScale(rng);
            }

            if (!hasValidTarget())
            {
                if (target_ != null)
                {
                    //clear old target
                    target_.removeDeathListener(onTargetDeath);
                    target_ = null;
                }

                CombatEngine ce = GameMgr.Instance.getCombatEngine();
                // target_ is null here, so evalTarget starts the nearest-enemy search from scratch
                // over everything touching the area.
                ce.hittableObjs_.onCollisions(area_, evalTarget);

                if (target_ != null)
                {
                    // The listener is attached only after the search. evalTarget may replace
                    // target_ many times during the scan, and attaching earlier would leave
                    // listeners on the rejected candidates.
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
            // The ignored tracker reports false once its target has died, so the exclusion lapses
            // after death, and a StaticTarget excludes nothing.
            if (target.isDead() || ignoredTarget_.isTracking(target))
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
                    }
                    else
                    {
                        //check which target is closer
                        float dSqrd = Math.Vector2Util.DistSqrd(pos_, tpos);
                        // Strict less-than keeps the first-seen enemy when distances tie, so the
                        // collision iteration order decides ties.
                        if (dSqrd < currTgtDist_)
                        {
                            target_ = target;
                            currTgtDist_ = dSqrd;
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

            //resize the circle according to the rng stat if scale_ is true.
            float scale;
            if (scale_)
            {
                scale = stats.getValue(StatType.RNG);
            }
            else
            {
                scale = 1.0f;
            }

            // This scale is applied to the live area, so drawing the overlay can change the range
            // used for targeting.
            area_.setScale(scale);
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
            TargeterExclude clone = new TargeterExclude(this);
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

            // Frees the ignored tracker as well, removing its death listener on the excluded
            // enemy.
            ignoredTarget_.free();
        }
    }
}
