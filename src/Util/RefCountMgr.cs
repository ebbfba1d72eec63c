using System.Collections.Generic;

namespace Util {
    //=============================================================================
    /// This is a very simple class that can be used to judge how many instances
    /// of a single object are alive at any given point during execution
    //=============================================================================
    public class RefCountMgr {
        //---------------------------------------------------------------------
        // static data members
        //---------------------------------------------------------------------
        public static readonly RefCountMgr Instance = new RefCountMgr();
        //---------------------------------------------------------------------
        // instance methods
        //---------------------------------------------------------------------
        /// manage and track an object
        public void incRef(object obj) {
            // Keys use Equals and GetHashCode, so distinct objects that compare equal share one
            // count.
            if (refCounter_.ContainsKey(obj)) {
                ++refCounter_[obj];
            }
            else {
                refCounter_.Add(obj, 1);
            }
        }
        //---------------------------------------------------------------------

        // stop tracking object if no longer referenced
        public bool decRef(object obj) {
            // An untracked object throws KeyNotFoundException. Returns true exactly when the last
            // reference is removed, and the entry is dropped then.
            int count = refCounter_[obj];
            if (1 == count) {
                refCounter_.Remove(obj);
                return true;
            }
            --refCounter_[obj];
            return false;
        }
        //---------------------------------------------------------------------
        // instance members
        //---------------------------------------------------------------------
        //a list for keeping track of the actual number of references of an object for the shared ptrs
        readonly Dictionary<object, int> refCounter_ = new Dictionary<object, int>();
        //---------------------------------------------------------------------
        // private constructor - this is also used as a singleton here
        //---------------------------------------------------------------------
        private RefCountMgr() { }
    }
}
