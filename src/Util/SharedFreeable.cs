using System;

namespace Util {
    //=============================================================================
    /// This is a class that is modeled after the same standard C++ class that
    /// has the same purpose. This class is designed around the IFreeable interface,
    /// which requires a 'free()' function.
    //=============================================================================
    public class SharedFreeable<T> : IFreeable, ICloneable where T : IFreeable {

        /// <summary>
        /// Consumes the reference passed in (clearing the argument) and increments the
        /// reference count of the object now tracked by this SharedFreeable instance
        /// </summary>
        /// <param name="obj"></param>
        public SharedFreeable(ref T obj) {
            // Clearing the caller's variable leaves this wrapper as the caller's handle to the
            // object.
            freeable_ = obj;
            obj = default(T);
            RefCountMgr.Instance.incRef(freeable_);
        }


        /// <summary>
        /// This is the clonehelper constructor, is actually straight-forward
        /// </summary>
        /// <param name="obj"></param>
        private SharedFreeable(T obj) {
            freeable_ = obj;
            RefCountMgr.Instance.incRef(freeable_);
        }

        /// <summary>
        /// The wrapped instance will be of type T, which is why this is 'obj'
        /// </summary>
        public T obj_ {
            get { return freeable_; }
        }



        public object Clone() {
            // The clone wraps the same object and adds one count, so each clone needs its own
            // free().
            return new SharedFreeable<T>(freeable_);
        }

        /// <summary>
        /// Refcount free check - if this is the last SharedFreeable, then
        /// passes free() call into the wrapped instance of T
        /// </summary>
        public void free() {
            // The wrapped free() runs only when the count reaches zero. Calling free() twice on
            // one wrapper decrements twice.
            if (RefCountMgr.Instance.decRef(freeable_)) {
                freeable_.free();
            }
        }

        private T freeable_;
    }
}
