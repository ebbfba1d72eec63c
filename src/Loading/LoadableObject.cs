/*
 * Wraps a single inner Loadable that stands for an object parameter. The inner one is
 * LoadableObjectSuperclass when the type is a loadable subclassed object and LoadableObjectBase
 * otherwise. Every operation, including loading, value reads, default and type checks, updates,
 * GUI and JSON, is forwarded to the inner loadable. Methods that take a second Loadable cast it to
 * LoadableObject and pass its inner loadable along. JSON nests the inner loadable under L, next to
 * the name N.
 */
using System;
using System.Collections.Generic;

using Util;

namespace Loading
{
    public class LoadableObject : Loadable
    {
        // Wraps either LoadableObjectBase or LoadableObjectSuperclass
        private Loadable loadable_;

        public LoadableObject()
            : base(string.Empty)
        {
        }

        /// <summary>
        /// Chooses the inner wrapper from T and passes the callback to it; no default value is
        /// taken.
        /// </summary>
        public static LoadableObject CreateInstance<T>(string loadParamName, Action<object, T> loadCallback)
        {
            LoadableObject loadable = new LoadableObject();

            loadable.name_ = loadParamName;

            if (LoadableUtil.IsLoadableSubclassedObject(typeof(T)))
            {
                loadable.loadable_ = LoadableObjectSuperclass.CreateInstance(loadParamName, loadCallback);
            }
            else
            {
                loadable.loadable_ = LoadableObjectBase.CreateInstance(loadParamName, loadCallback);
            }

            return loadable;
        }

        public override void load(object target, Loadable assetLoadable)
        {
            // The other loadable must also be a LoadableObject; its inner loadable supplies the
            // data to this instance's inner load.
            LoadableObject loadable = (LoadableObject)assetLoadable;
            loadable_.load(target, loadable.loadable_);
        }

        public override IEnumerable<VoidType> iterativeLoad(object target, Loadable assetLoadable)
        {
            LoadableObject loadable = (LoadableObject)assetLoadable;
            foreach (VoidType vt in loadable_.iterativeLoad(target, loadable.loadable_))
            {
                yield return vt;
            }
        }
        
        public override object getValue()
        {
            return loadable_.getValue();
        }

        public override IEnumerable<object> iterativeGetValue()
        {
            foreach (object o in loadable_.iterativeGetValue())
            {
                yield return o;
            }
        }

        public override bool isDefault(Loadable defaultLoadable)
        {
            LoadableObject loadable = (LoadableObject)defaultLoadable;
            return loadable_.isDefault(loadable.loadable_);
        }

        /// <summary>
        /// Two instances count as the same type when their inner loadables are the same type.
        /// </summary>
        protected override bool doIsSameType(Loadable other)
        {
            LoadableObject l = other as LoadableObject;
            return loadable_.isSameType(l.loadable_);
        }

        public override void updateLoadable()
        {
            loadable_.updateLoadable();
        }

        public override IEnumerable<VoidType> iterativeUpdateLoadables()
        {
            return loadable_.iterativeUpdateLoadables();
        }

        protected override void doOnGUI()
        {
            loadable_.OnGUI();
        }

        protected override JsonNode doToJson()
        {
            JsonNode data = Json.Create();
            data["N"] = name_;
            data["L"] = loadable_.toJson();

            return data;
        }

        /// <summary>
        /// Writes the inner loadable against the default's inner loadable, so the default must also
        /// be a LoadableObject.
        /// </summary>
        protected override JsonNode doToJson(Loadable defaultLoadable)
        {
            LoadableObject loadable = (LoadableObject)defaultLoadable;

            JsonNode data = Json.Create();
            data["N"] = name_;
            data["L"] = loadable_.toJson(loadable.loadable_);

            return data;
        }

        public static Loadable FromJson(JsonNode data, bool loadForEditor)
        {
            return new LoadableObject()
            {
                name_ = (string)data["N"],
                loadable_ = Loadable.FromJson(data["L"], loadForEditor),
            };
        }

        /// <summary>
        /// Passes null progress items through and keeps the last non-null inner loadable, then
        /// yields the finished wrapper.
        /// </summary>
        public static IEnumerable<Loadable> IterativeFromJson(JsonNode data, bool loadForEditor)
        {
            LoadableObject res = new LoadableObject();

            res.name_ = (string)data["N"];

            res.loadable_ = null;
            foreach (Loadable loadable in Loadable.IterativeFromJson(data["L"], loadForEditor))
            {
                if (loadable == null)
                {
                    yield return null;
                }
                else
                {
                    res.loadable_ = loadable;
                }
            }
            
            yield return res;
        }
    }
}
