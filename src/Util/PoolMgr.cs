using System;
using System.Collections.Generic;

namespace Util {
    //=============================================================================
    /// This is a simple way to manage pools of objects that are used regularly
    /// and may want to stay dormant for a while instead of being freed.
    //=============================================================================
    public static class PoolMgr {
        /// <summary>
        /// Used to create a Pool within the compiler's automatic type detection
        /// </summary>
        /// <typeparam name="T">The type of object being created in the Pool</typeparam>
        /// <param name="constructFunc">The function that the pool uses to construct initial objects during init</param>
        /// <param name="initialSize">Allows initialization of the Pool with this many objects</param>
        public static Pool<T> CreatePool<T>(Func<T> constructFunc, int initialSize) where T : class, IFreeable {
            // Dictionary.Add throws ArgumentException if a pool for T already exists, so each type
            // gets at most one pool. The dictionary is kept only for counts; callers use the
            // returned pool.
            PoolBase<T> pool = new PoolConstructedByFunc<T>(constructFunc, initialSize);
            Pools.Add(typeof(T), pool);
            return pool;
        }


        //Creates a Pool whose objects are constructed with new T()
        public static Pool<T> CreatePool<T>(int initialSize) where T : class, IFreeable, new() {
            PoolBase<T> pool = new PoolNewable<T>(initialSize);
            Pools.Add(typeof(T), pool);
            return pool;
        }



        //---------------------------------------------------------------------
        // static data members
        //---------------------------------------------------------------------
        static Dictionary<Type, ICounted> Pools = new Dictionary<Type, ICounted>();
        //---------------------------------------------------------------------
        // instance classes
        //---------------------------------------------------------------------

        private abstract class PoolBase<T> : ICounted, Pool<T> where T : class, IFreeable {
            //---------------------------------------------------------------------
            // instance methods
            //---------------------------------------------------------------------
            /// <summary>
            /// Each Pool implements its own create method that determines how to create a new instance of the object
            /// </summary>
            /// <returns>A new instance of the Pool's object</returns>
            public abstract T create();

            /// <param name="initialObjs">A list of objects created using the child class specific method</param>
            public PoolBase(List<T> initialObjs) {
                // The list is adopted, not copied, and every initial object counts as both created
                // and idle.
                objs_ = initialObjs;
                objsInList_ = objs_.Count;
                totalInstances_ = objsInList_;
            }

            /// <summary>
            /// Returns the number of instances of this pool that currently exist outside the pool
            ///  (e.g. have been created, but are still in use)
            /// </summary>
            public int instancesInUse_ {
                // Example: 10 created with 3 idle in the list means 7 in use.
                get { return totalInstances_ - objsInList_; }
            }

            /// <summary>
            /// Returns the total number of instances of this pool, both inside and outside the pool. 
            ///  When this number is greater than getInstancesInUse, it means there are freed objects that are ready for use again
            /// </summary>
            /// <returns></returns>
            public int getTotalInstances() {
                return totalInstances_;
            }

            /// <summary>
            /// Returns the number of instances of the pool that currently exist outside the pool
            /// </summary>
            public int getInstancesInUse() {
                return instancesInUse_;
            }

            /// <summary>
            /// Places the provided object back into the list of objects contained within this pool
            /// </summary>
            public void free(T instance) {
                // No check is made that the instance came from this pool or is not already inside
                // it; freeing twice stores it twice. The instance's own free() is not called here.
                ++objsInList_;
                objs_.Add(instance);
            }
            //---------------------------------------------------------------------
            // instance members
            //---------------------------------------------------------------------
            //The number of objects currently inside the list
            protected int objsInList_;
            //The total number of objects that have been created on behalf of this pool
            protected int totalInstances_;
            //A list of the instances that are currently inside the pool
            protected List<T> objs_;
        }


        //Fully implemented pool that requires an implementation of new T() to construct objects
        private class PoolNewable<T> : PoolBase<T> where T : class, IFreeable, new() {
            public PoolNewable(int initialSize) : base(ListUtil.Create<T>(initialSize)) { }

            public override T create() {
                // Taking from the back keeps RemoveAt O(1). objsInList_ must stay equal to
                // objs_.Count.
                if (0 < objsInList_) {
                    --objsInList_;
                    T retVal = objs_[objsInList_];
                    objs_.RemoveAt(objsInList_);
                    return retVal;
                }
                //otherwise
                ++totalInstances_;
                // totalInstances_ grows only when a new object is built, never when an idle one is
                // reused.
                return new T();
            }
        }


        //Fully implemented pool that relies on having a function passed in during construction that knows how to create T
        private class PoolConstructedByFunc<T> : PoolBase<T> where T : class, IFreeable {
            /// <summary>
            /// Initial objects come from createFunc too, so pre-built and later objects are made
            /// the same way.
            /// </summary>
            public PoolConstructedByFunc(Func<T> createFunc, int initialSize) : base(ListUtil.Create<T>(initialSize, createFunc)) {
                //a little hacky, but want to be able to create more objects as needed
                createFunc_ = createFunc;
            }

            public override T create() {
                if (0 < objsInList_) {
                    --objsInList_;
                    T retVal = objs_[objsInList_];
                    objs_.RemoveAt(objsInList_);
                    return retVal;
                }
                //otherwise
                ++totalInstances_;
                // Reached only when the pool is empty.
                return createFunc_();
            }

            private Func<T> createFunc_;
        }



        /// <summary>
        /// Used to store Pools of different types within a single Dictionary that can be
        /// tracked for debugging information. 
        /// </summary>
        private interface ICounted {
            /// <summary>
            /// Lets pools of different T share one dictionary for counting.
            /// </summary>
            int getTotalInstances();
            int getInstancesInUse();
        }
    }
}
