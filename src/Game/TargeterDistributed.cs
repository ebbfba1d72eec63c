using Gfx;
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Game
{
    /// <summary>
    /// Spreads fire by preferring the enemy that has gone longest without being reserved by any
    /// TargeterDistributed, falling back to the nearest one only when those times tie.
    /// </summary>
    public class TargeterDistributed : Targeter
    {
        /// <summary>
        /// Seconds a reservation lasts. While an enemy's entry is younger than this, evalTarget
        /// skips it, so other shooters of this type look elsewhere.
        /// </summary>
        private static readonly float RESERVE_TIME = 1f;
        /// <summary>
        /// Number of updateTarget calls spent on a still-valid target before searching again, so a
        /// shooter does not hold one enemy forever.
        /// </summary>
        private static readonly int UPDATES_TO_LOOK_FOR_NEW_TARGET = 150;

        /// <summary>
        /// Shared by every instance and never locked, so it must only be touched from the single
        /// update thread.
        /// </summary>
        private static List<ReservedTargetInfo> ReservedTargets = new List<ReservedTargetInfo>();

        private int updatesOnSameTarget_;
        private HittableObject target_;
        private Math.AABBox visibleDims_ = new Math.AABBox();
        private Collision.CollisionShape area_;
        private uint targetedTeams_;
        private float currTgtDist_;
        private float currTgtTimeSinceLastReserve_;
        private bool scale_;

        public TargeterDistributed(Vector2 pos, float range, uint targetedTeams,
            bool scale)
        {
            pos_ = pos;
            scale_ = scale;
            area_ = new Collision.CollisionCircle(pos, range);
            targetedTeams_ = targetedTeams;
            // The visible combat area is captured once here; targets outside it are never picked,
            // even when they are inside the range shape.
            visibleDims_ = Scene.ViewportType.COMBAT_AREA.getDims();
        }

        public TargeterDistributed(Collision.CollisionShape area,
            uint targetedTeams, bool scale)
        {
            scale_ = scale;
            // The shape is cloned because move, moveTo and setScale change it, and the caller's
            // shape must not move with this targeter.
            area_ = area.Clone() as Collision.CollisionShape;
            pos_ = area_.getPosition();
            targetedTeams_ = targetedTeams;
            visibleDims_ = Scene.ViewportType.COMBAT_AREA.getDims();
            updatesOnSameTarget_ = 0;
        }

        /// <summary>
        /// Call this once per update before the targeters update for hte given frame.
        /// (Single threaded).
        /// </summary>
        internal static void UpdateDistribution(float elapsedTime)
        {
            // The count is decremented on removal because the swap-remove moves the last entry
            // into the current slot. That slot must be checked again, so the index is not
            // advanced.
            int count = ReservedTargets.Count;
            int index = 0;
            while (index < count)
            {
                ReservedTargetInfo rti = ReservedTargets[index];
                rti.timeSinceLastReserved_ += elapsedTime;
                if (rti.timeSinceLastReserved_ >= RESERVE_TIME)
                {
                    NavPathUtil.RemoveAtWithLastSwap(ReservedTargets, index);
                    --count;
                }
                else
                {
                    ++index;
                }
            }
        }

        /// <summary>
        /// Clear out all distribution state.
        /// </summary>
        internal static void ClearDistribution()
        {
            ReservedTargets.Clear();
        }

        /// <summary>
        /// Determine how long it's been since a target was last reserved (if at all).
        /// A large time means that no other shooters are targeting it; whereas a
        /// small time means that other shooters have recently been targeting it.
        /// </summary>
        /// <param name="target">The target in question.</param>
        /// <returns>
        /// A value between 0 and float.MaxValue representing how long it's been since
        /// a shooter recently targeted this target.
        /// </returns>
        private static float GetTimeSinceLastReserve(HittableObject target)
        {
            // A linear scan, so each lookup costs O(reserved count). It runs once for every
            // candidate in every search.
            foreach (ReservedTargetInfo rti in ReservedTargets)
            {
                //check if the target matches.
                if (target == rti.target_)
                {
                    return rti.timeSinceLastReserved_;
                }
            }

            // MaxValue marks an enemy with no reservation, which always beats any reserved one in
            // evalTarget.
            return float.MaxValue;
        }

        /// <summary>
        /// Determine if given target is currently reserved.
        /// </summary>
        /// <param name="target">The target in question.</param>
        /// <returns>True if another shooter is targeting this target</returns>
        private static bool IsReserved(HittableObject target)
        {
            foreach (ReservedTargetInfo rti in ReservedTargets)
            {
                //check if the target matches.
                if (target == rti.target_)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reserve the given target so that other Shooters will know that it's
        /// been targeted recently.
        /// </summary>
        /// <param name="target">The target to reserve.</param>
        private static void Reserve(HittableObject target)
        {
            // notFound stays true when no entry exists, so a new one must be added. An existing
            // entry only has its timer reset, so each target keeps at most one entry.
            bool notFound = true;
            foreach (ReservedTargetInfo rti in ReservedTargets)
            {
                //check if we've already got a reserve entry for this target.
                if (target == rti.target_)
                {
                    rti.timeSinceLastReserved_ = 0.0f;
                    notFound = false;
                    break;
                }
            }

            if (notFound)
            {
                ReservedTargets.Add(new ReservedTargetInfo(target));
            }
        }

        /// <summary>
        /// Unreserve a target so that other Shooters know that it's no longer
        /// being targeted, and can consider targeting it.
        /// </summary>
        /// <param name="target">The target to unreserve.</param>
        private static void Unreserve(HittableObject target)
        {
            int count = ReservedTargets.Count;
            int index = 0;
            while (index < count)
            {
                ReservedTargetInfo rti = ReservedTargets[index];
                if (target == rti.target_)
                {
                    // Removes only the first match. That is enough because Reserve never adds
                    // duplicates.
                    NavPathUtil.RemoveAtWithLastSwap(ReservedTargets, index);
                    break;
                }

                ++index;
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
                // The range stat is applied as a scale on the shape, not as a radius, so the
                // shape's base size multiplied by the stat gives the effective range.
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
                // evalTarget is called for each object touching the area and writes target_
                // directly. target_ must therefore be null beforehand, or the old target would
                // take part as a starting candidate.
                ce.hittableObjs_.onCollisions(area_, evalTarget);

                if (target_ != null)
                {
                    updatesOnSameTarget_ = 0;
                    target_.addDeathListener(onTargetDeath);
                    // Reserving after the search means this shooter's own pick is skipped by
                    // shooters that evaluate later in the same frame.
                    Reserve(target_);
                }
            }
            else
            {
                //stick with the same target for a while before looking for a new one.
                ++updatesOnSameTarget_;
                // With 150 updates, the target is reconsidered every 150th call while it stays
                // valid, whatever the frame rate.
                if (updatesOnSameTarget_ >= UPDATES_TO_LOOK_FOR_NEW_TARGET)
                {
                    HittableObject oldTarget = target_;
                    target_.removeDeathListener(onTargetDeath);
                    // The current target was reserved by this shooter less than RESERVE_TIME ago
                    // unless it was re-reserved long enough before, so evalTarget usually rejects
                    // it. That pushes the shooter toward a different enemy.
                    target_ = null; //remove it because it'll try and recon it.
                    CombatEngine ce = GameMgr.Instance.getCombatEngine();
                    ce.hittableObjs_.onCollisions(area_, evalTarget);

                    if (target_ != null)
                    {
                        target_.addDeathListener(onTargetDeath);
                        // Re-picking the same enemy does not refresh its reservation, so the entry
                        // can expire and let other shooters join in.
                        if (target_ != oldTarget)
                        {
                            Reserve(target_);
                        }
                    }
                    updatesOnSameTarget_ = 0;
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
                float trsr = GetTimeSinceLastReserve(target);
                // Recently reserved enemies are excluded entirely rather than ranked low. If every
                // enemy in range is reserved, this shooter gets no target this update.
                if (trsr < RESERVE_TIME)
                {
                    //don't allow this target to be picked again just yet.
                    return;
                }

                Vector2 tpos = target.getPosition();
                
                //check if the position is withing the visible game area.
                if (visibleDims_.containsPos(tpos))
                {
                    if (target_ == null)
                    {
                        target_ = target;
                        currTgtDist_ = Math.Vector2Util.DistSqrd(pos_, tpos);
                        currTgtTimeSinceLastReserve_ = trsr;
                    }
                    else
                    {
                        //check which target is closer
                        float dSqrd = Math.Vector2Util.DistSqrd(pos_, tpos);
                        // Time since reservation ranks first and squared distance only breaks
                        // exact ties. Unreserved enemies all read MaxValue, so among them the
                        // nearest wins.
                        if ((trsr > currTgtTimeSinceLastReserve_) ||
                            ((trsr == currTgtTimeSinceLastReserve_) &&
                            (dSqrd < currTgtDist_)))
                        {
                            target_ = target;
                            currTgtDist_ = dSqrd;
                            currTgtTimeSinceLastReserve_ = trsr;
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
            // Unreserve runs before target_ is cleared because it needs the dying target to find
            // its entry.
            Unreserve(target_);
            target_ = null;
        }

        /// <summary>
        /// Determines if the targeter has a valid target.
        /// </summary>
        /// <returns>True if the targeter has a currently valid target.</returns>
        public override bool hasValidTarget()
        {
            // An enemy stays valid only while it touches the area and is alive. Leaving the
            // visible area alone does not drop it.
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

            // This changes the live area's scale, so drawing the overlay also affects the range
            // used by the next updateTarget.
            area_.setScale(scale);
            GraphicSceneObject gt = GameUtil.DrawUtil.toSceneObject(area_,
                Scene.SceneType.COMBAT, Constants.TOWER_RIM_COLOR,
                Constants.RANGE_RIM_WIDTH, Scene.ZGroup.RANGE_OVERLAYS, 0,
                Constants.TOWER_INNER_COLOR);
            List<GraphicSceneObject> r = new List<GraphicSceneObject>();
            r.Add(gt);

            return r;
        }

        /// <summary>
        /// Clone this targeter.
        /// </summary>
        /// <returns>A targeter that does not get fired updates.</returns>
        public override object Clone()
        {
            // The constructor clones area_, so the copy moves independently. The reservation timer
            // is not carried over.
            TargeterDistributed clone = new TargeterDistributed(area_, targetedTeams_, scale_);
            clone.target_ = target_;
            if (clone.target_ != null)
            {
                // The clone registers its own death listener so that it clears its copy of target_
                // independently.
                clone.target_.addDeathListener(clone.onTargetDeath);
            }
            clone.currTgtDist_ = currTgtDist_;
            clone.visibleDims_ = visibleDims_;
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

        /// <summary>
        /// Keeps track of since when a target has been reserved.
        /// </summary>
        private class ReservedTargetInfo
        {
            /// <summary>
            /// The target that's reserved.
            /// </summary>
            public HittableObject target_;

            /// <summary>
            /// Time since the target was last reserved.  A large value implies
            /// that no other shooters are currently targeting the target whereas
            /// a small value implies that many other shooters have recently
            /// targeted this target.
            /// </summary>
            public float timeSinceLastReserved_;

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="target">The target being reserved.</param>
            public ReservedTargetInfo(HittableObject target)
            {
                target_ = target;
                timeSinceLastReserved_ = 0.0f;
            }
        }
    }
}
