using System;
using UnityEngine;

namespace Util {
    //=============================================================================
    /// The primary difference between References and ConstReferences it to have them
    /// be separate classes so that they can be treated differently in the UnityEditor
    /// and/or in assets.
    //=============================================================================
    [Serializable]
    public class Reference<T> {
        public Reference( T initialValue ) {
            val_ = initialValue;
        }

        /// <summary>
        /// Allows updating the currently stored value
        /// </summary>
        public T value_ {
            get { return val_; }
            set { val_ = value; }
        }

        /// <summary>
        /// A null Reference throws NullReferenceException here.
        /// </summary>
        public static implicit operator T( Reference<T> reference ) {
            return reference.val_;
        }






        /// <summary>
        /// Returns a ConstReference that will always refer to value currently contained within this reference
        /// </summary>
        /// <returns></returns>
        public ConstReference<T> getConstRef() {
            // The ConstReference holds this Reference, not a copy of the value, so later writes to
            // value_ are visible through it.
            return new ConstReference<T>( this );
        }





        /// <summary>
        /// See "value_" and implicit cast operator above.
        /// This is backed by a variable that is needed by Unity to show it in the Inspector
        /// If this was not done, the value would remain inaccessible in the Inspector
        /// </summary>
        [SerializeField]
        private T val_;
    }


    //=============================================================================
    public class ConstReference<T> {
        /// <summary>
        /// There is no setter; the value changes only through the wrapped Reference.
        /// </summary>
        public ConstReference( Reference<T> value ) {
            val_ = value;
        }

        public T value_ {
            get { return val_.value_; }
        }

        public static implicit operator T( ConstReference<T> reference ) {
            return reference.val_.value_;
        }

        private Reference<T> val_;
    }
}
