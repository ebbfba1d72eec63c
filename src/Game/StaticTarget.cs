using UnityEngine;

namespace Game
{
    /// <summary>
    /// Wrapper for a fixed position used as a target.
    /// </summary>
    public class StaticTarget : ITracker, Util.IFreeable
    {
        private Vector2 pos_ = new Vector2();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="pos">The fixed position being targeted.</param>
        public StaticTarget(Vector2 pos)
        {
            pos_ = pos;
        }

        public ITracker getTracker()
        {
            StaticTarget r = new StaticTarget(pos_);
            return r;
        }

        public Vector2 getTargetPos()
        {
            return pos_;
        }

        public bool isTracking(ITrackable tgt)
        {
            // A fixed position tracks no object, so it never matches any target or any other
            // tracker.
            return false;
        }

        public bool isTrackingSame(ITracker o)
        {
            return false;
        }

        /// <summary>
        /// Holds no listeners, so there is nothing to release.
        /// </summary>
        public void free()
        {
        }
    }
}
