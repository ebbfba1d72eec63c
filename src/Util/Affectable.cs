using System;
using System.Collections.Generic;

namespace Util
{
    /// <summary>
    /// Dead-simple abstract class that is the base for StatSystem (which should be used, usually).<br/>
    /// Intentionally does not store Fx special handling policies,
    /// nor any type of notions of stacking or exclusivity.
    /// </summary>
    public class Affectable<T> : IAffectable<T>, IUpdated, ICloneable, IFreeable
        where T : class, IAffectable<T>, IUpdated, ICloneable
    {
        /// <summary>
        /// obj_ is null when this instance is not itself a T.
        /// </summary>
        public Affectable()
        {
            // default behavior: affectable is the targets themselves
            obj_ = this as T;
        }

        public Affectable(T objRef)
        {
            // custom behavior - share some other pool of fxs
            obj_ = objRef;
        }

        // copy constructor
        // deep-copies all Fx lists
        // can be re-targeted if cloning happends between different things
        public Affectable(Affectable<T> o) : this()
        {
            // Chaining to this() means the copy targets itself, not o's target; call resetTarget
            // to move the copied effects elsewhere.
            foreach (var kv in o.fxs_)
            {
                // The cast uses 'as', so a Clone that returns another type stores null.
                fxs_.Add(kv.Key, kv.Value.Clone() as FxList);
            }
        }

        public void resetTarget(T newTarget)
        {
            obj_ = newTarget;

            foreach (var kv in fxs_)
            {
                kv.Value.resetTarget(newTarget);
            }
        }

        /// <summary>
        /// Effects are grouped into one list per ReqType. A list's target is fixed when it is first
        /// created, as obj_ cast to ReqType, which is null if obj_ is not a ReqType.
        /// </summary>
        public void applyFx<ReqType>(Fx<ReqType> fx) where ReqType : class
        {
            var type = typeof(ReqType);
            FxList<ReqType> lst;
            if (!fxs_.ContainsKey(type))
            {
                lst = new FxList<ReqType>(obj_ as ReqType);
                fxs_[type] = lst;
            }
            else
            {
                lst = fxs_[type] as FxList<ReqType>;
            }
            lst.applyFx(fx);
        }

        public virtual void update(float elapsedTime)
        {
            foreach (var lst in fxs_.Values)
            {
                lst.update(elapsedTime);
            }
        }

        public virtual object Clone()
        {
            return new Affectable<T>(this);
        }

        /// <summary>
        /// Lists are freed but stay in the dictionary.
        /// </summary>
        public virtual void free()
        {
            foreach (var lst in fxs_.Values)
            {
                lst.free();
            }
        }

        private T obj_;
        private Dictionary<Type, FxList> fxs_ = new Dictionary<Type, FxList>();
    }
}
