using Gfx;
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Game
{
    /// <summary>
    /// A targeter that searches for targets when out-of-range (acquireArea_)
    /// and continues to target them until it exits its release area.
    /// </summary>
    public class TargeterHysteretic : Targeter
    {
        private HittableObject target_;
        /// <summary>
        /// A target is acquired only inside acquireArea_ but kept until it leaves releaseArea_. A
        /// release area larger than the acquire area gives the hysteresis.
        /// </summary>
        private Collision.CollisionShape acquireArea_;
        private Collision.CollisionShape releaseArea_;
        private uint targetedTeams_;
        private float currTgtDist_;
        private bool scale_;
        /// <summary>
        /// Set when getTracker hands out the current target. Until that happens, updateTarget
        /// searches again every call, so an unused pick can still be replaced by a nearer enemy.
        /// </summary>
        private bool gaveTracker_;
        private Math.AABBox visibleDims_;

        public TargeterHysteretic(Vector2 pos, float acquireRange,
            float releaseRange, uint targetedTeams, bool scale)
        {
            pos_ = pos;
            scale_ = scale;
            acquireArea_ = new Collision.CollisionCircle(pos, acquireRange);
            releaseArea_ = new Collision.CollisionCircle(pos, releaseRange);
            targetedTeams_ = targetedTeams;
            visibleDims_ = Scene.ViewportType.COMBAT_AREA.getDims();
            gaveTracker_ = false;
        }

        public TargeterHysteretic(Collision.CollisionShape acquireArea,
            Collision.CollisionShape releaseArea, uint targetedTeams,
            bool scale)
        {
            scale_ = scale;
            acquireArea_ = acquireArea.Clone() as Collision.CollisionShape;
            releaseArea_ = releaseArea.Clone() as Collision.CollisionShape;
            pos_ = acquireArea_.getPosition();
            targetedTeams_ = targetedTeams;
            visibleDims_ = Scene.ViewportType.COMBAT_AREA.getDims();
            gaveTracker_ = false;
        }

        /// <summary>
        /// Clone a targeter.
        /// </summary>
        /// <param name="o">Other targeter.</param>
        private TargeterHysteretic(TargeterHysteretic o)
        {
            pos_ = o.pos_;
            acquireArea_ = o.acquireArea_.Clone() as Collision.CollisionShape;
            releaseArea_ = o.releaseArea_.Clone() as Collision.CollisionShape;
            target_ = o.target_;
            targetedTeams_ = o.targetedTeams_;
            if (target_ != null)
            {
                target_.addDeathListener(onTargetDeath);
            }
            currTgtDist_ = o.currTgtDist_;
            scale_ = o.scale_;
            // gaveTracker_ is not copied, so a clone searches again on its first update.
            visibleDims_ = o.visibleDims_;
        }

        /// <summary>
        /// Move the targeting system (usually a circle in this case).
        /// </summary>
        /// <param name="dist">The difference in position in each dimension.</param>
        public override void move(Vector2 dist)
        {
            pos_ += dist;
            acquireArea_.move(dist);
            releaseArea_.move(dist);
        }

        /// <summary>
        /// Move the targeting system (usually a circle in this case) to a specific position.
        /// </summary>
        /// <param name="pos">The new position to move the targeting system to.</param>
        public override void moveTo(Vector2 pos)
        {
            pos_ = pos;
            acquireArea_.moveTo(pos);
            releaseArea_.moveTo(pos);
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
                gaveTracker_ = true;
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
                acquireArea_.setScale(rng);
                // Both shapes get the same scale factor, so the ratio between release and acquire
                // range is preserved.
                releaseArea_.setScale(rng);
            }

            // Once a tracker has been given out, the target is kept while it stays inside the
            // release area, even after it leaves the acquire area.
            if(!gaveTracker_ || !hasValidTarget())
            {
                // Reset before the search so the new pick must be handed out again before it
                // becomes sticky.
                gaveTracker_ = false;

                if (target_ != null)
                {
                    //clear old target
                    target_.removeDeathListener(onTargetDeath);
                    target_ = null;
                }

                CombatEngine ce = GameMgr.Instance.getCombatEngine();
                // The search uses the acquire area, while validity uses the release area. A target
                // can be kept beyond the acquire range, but only acquired within it.
                ce.hittableObjs_.onCollisions(acquireArea_, evalTarget);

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
                    }
                    else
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
            // Validity is checked against the release area, not the acquire area, so a target that
            // drifts out of acquire range is still kept.
            return (target_ != null) &&
                (target_.collidesWithShape(releaseArea_)) &&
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

            // Only the acquire area is drawn and scaled here, so the release area keeps whatever
            // scale the last updateTarget gave it.
            acquireArea_.setScale(scale);
            GraphicSceneObject gt = GameUtil.DrawUtil.toSceneObject(acquireArea_,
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
            TargeterHysteretic clone = new TargeterHysteretic(this);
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
