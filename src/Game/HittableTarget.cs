using UnityEngine;

namespace Game
{
    /// <summary>
    /// Wrapper for a target whose position needs to be tracked.  This class will
    /// contain the last position of the target when it was hit.
    /// </summary>
    public class HittableTarget : ITracker, Util.IFreeable
    {
        /// <summary>
        /// A reference to the target whose position we want to track.
        /// </summary>
        private ITargetable tgtRef_;

        /// <summary>
        /// The last known position of the target if it has died.
        /// </summary>
        private Vector2 lastPos_ = new Vector2();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="tgtRef">The target being referenced/tracked.</param>
        public HittableTarget(ITargetable tgtRef)
        {
            tgtRef_ = tgtRef;
            tgtRef_.addDeathListener(onDeath);
            // The position is captured at construction so getTargetPos still has a value if the
            // target dies before moving.
            lastPos_ = tgtRef_.getPosition();
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="o">The other HittableTarget to copy.</param>
        private HittableTarget(HittableTarget o)
        {
            tgtRef_ = o.tgtRef_;
            if (tgtRef_ != null)
            {
                tgtRef_.addDeathListener(onDeath);
            }
            lastPos_ = o.lastPos_;
        }

        /// <summary>
        /// ITracker return type (for clone purposes).
        /// </summary>
        public ITracker getTracker()
        {
            // Returns a copy with its own death listener, so freeing one copy does not affect the
            // others.
            HittableTarget r = new HittableTarget(this);
            return r;
        }

        /// <summary>
        /// Get the position of the target (or its last position if it's died).
        /// </summary>
        /// <returns>The position of the target.</returns>
        public Vector2 getTargetPos()
        {
            if (tgtRef_ == null)
            {
                return lastPos_;
            }

            return tgtRef_.getPosition();
        }

        /// <summary>
        /// Determine if this object is tracking the given target.
        /// </summary>
        /// <param name="tgt">A possible target.</param>
        /// <returns>True if the referenced target is still alive and equals tgt.</returns>
        public bool isTracking(ITrackable tgt)
        {
            // Returns false after the target's death, because onDeath clears tgtRef_.
            return (tgtRef_ != null) && (tgt.equals(tgtRef_));
        }

        /// <summary>
        /// This can be checked if it is tracking the exact same target.
        /// </summary>
        /// <param name="o">Another ITracker.</param>
        /// <returns>True if other is tracking the same target as this.</returns>
        public bool isTrackingSame(ITracker o)
        {
            return (tgtRef_ != null) && (o.isTracking(tgtRef_));
        }


        /// <summary>
        /// Called on target's death.  This executes before the targeter has a
        /// chance to respond.
        /// </summary>
        private void onDeath(ITargetable hitObj, bool triggered)
        {
            // The final position is saved before tgtRef_ is cleared, so getTargetPos keeps
            // returning where the target died.
            lastPos_ = tgtRef_.getPosition();
            tgtRef_ = null;
        }

        /// <summary>
        /// Clean up function called when this object is no longer being used.
        /// </summary>
        public void free()
        {
            if(tgtRef_ != null)
            {
                tgtRef_.removeDeathListener(onDeath);
                tgtRef_ = null;
            }
        }
    }
}
