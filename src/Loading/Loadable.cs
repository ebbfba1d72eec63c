using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Glitch;
using System.Xml.Serialization;

using System.Reflection;
using System.IO;
using Limbo;
using Util;

namespace Loading {
    public class LoadBehavior : Util.CustomEnum<LoadBehavior> {

        public static readonly LoadBehavior LOAD_IN_EDITOR = new LoadBehavior("LoadInEditor");
        public static readonly LoadBehavior NORMAL = new LoadBehavior("Normal");
        public static readonly LoadBehavior LOAD_IN_BACKGROUND = new LoadBehavior("LoadInBackground");

        public LoadBehavior(string name):base(name) {
        }
    }

    /// <summary>
    /// Loadable is based off of the Visitor pattern. Visit takes an Object that it can "load" properties from.
    /// Assumes that all the work is done by the visitee.
    /// </summary>
    public abstract class Loadable {
        internal string name_;

        /// <summary>
        /// Performs work when loading the target.
        /// </summary>
        public abstract void load(object target, Loadable valueLoadable);

        /// <summary>
        /// Performs work when getting the value of a loadable object.
        /// </summary>
        public abstract object getValue();

        /// <summary>
        /// Performs work when performing custom editor logic such as in OnGUI.
        /// </summary>
        protected abstract void doOnGUI();

        /// <summary>
        /// Creates a JsonNode object for this loadable's value.
        /// </summary>
        /// <returns>A newly created JsonNode.</returns>
        protected abstract JsonNode doToJson();

        protected Loadable(string name) {
            name_ = name;
        }

        protected string getName() {
            return name_;
        }

        protected void setName(string name) {
            name_ = name;
        }

        /// <summary>
        /// For most Loadable types, they consist of one action; but some models such as RadialOffsetLoadable perform
        /// several actions to achieve the same effect. This select case is caused by the difference between
        /// the model's Loadable and a Loadable stored as a duplicated copy (default Loadables, for instance).
        /// </summary>
        public virtual IEnumerable<VoidType> iterativeLoad(System.Object target, Loadable valueLoadable) {
            load(target, valueLoadable);
            yield break;
        }

        /// <summary>
        /// For most Loadable types, they consist of one getter; but some models such as RadialOffsetLoadable perform
        /// several getter calls to achieve the same effect. This is caused by the difference between
        /// the model's Loadable and a Loadable stored as a duplicated copy (default Loadables, for instance).
        /// </summary>
        public virtual IEnumerable<object> iterativeGetValue() {
            yield return getValue();
        }

        public virtual bool isDefault(Loadable defaultLoadable) {
            return false;
        }

        public bool isSameType(Loadable other) {
            bool sameType = (GetType() == other.GetType());
            return sameType && doIsSameType(other);
        }

        /// <summary>
        /// Any references for this object must also be updated (i.e. 'next_' part of a linked list).
        /// </summary>
        public virtual void updateLoadable() {
        }

        /// <summary>
        /// Any any references for this object two must also be updated (i.e. 'next_' part of a linked list).
        /// </summary>
        public virtual IEnumerable<VoidType> iterativeUpdateLoadables() {
            yield break;
        }

        protected virtual bool doIsSameType(Loadable other) {
            return true;
        }

        /// <summary>
        /// Restores the caller's GUI.changed flag unless doOnGUI itself changed something, so the
        /// flag reports this loadable's edits on top of the earlier state.
        /// </summary>
        public void OnGUI() {
            bool oldChange = GUI.changed;
            GUI.changed = false;

            doOnGUI();

            if (GUI.changed) {

            }
            else {
                GUI.changed = oldChange;
            }
        }

        /// <summary>
        /// Writes the type's full name under "T" and the value under "V"; FromJson relies on this
        /// pair to find the type again by reflection.
        /// </summary>
        internal JsonNode toJson() {
            Type t = this.GetType();
            string typeStr = t.FullName;
            JsonNode valueXml = doToJson();

            JsonNode pairXml = Json.Create();
            pairXml["T"] = typeStr;
            pairXml["V"] = valueXml;
            return pairXml;
        }

        internal JsonNode toJson(Loadable defaultLoadable) {
            Type t = this.GetType();
            string typeStr = t.FullName;
            JsonNode valueXml = doToJson(defaultLoadable);

            JsonNode pairXml = Json.Create();
            pairXml["T"] = typeStr;
            pairXml["V"] = valueXml;
            return pairXml;
        }

        /// <summary>
        /// The default implementation ignores the defaults and writes the full value; subclasses
        /// can override it to write less.
        /// </summary>
        protected virtual JsonNode doToJson(Loadable defaultLoadable) {
            return doToJson();
        }

        public static Loadable FromJson(JsonNode value, bool loadForEditor) {
            Loadable toReturn = null;
            if (value != null) {
                string t = (string)value["T"];
                if (t != string.Empty && t != null) {
                    Type t2 = Util.ReflectionUtil.GetTypeFromFullName(t);
                    MethodInfo fromJson = Util.ReflectionUtil.GetAnyMethod(t2, "FromJson", new Type[] { });
                    // The target type must declare a static FromJson taking the value node and the
                    // editor flag; the cast yields null if the result is not a Loadable.
                    toReturn = Util.ReflectionUtil.Invoke(fromJson, null, value["V"], loadForEditor) as Loadable;
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Yields null placeholders between the steps to spread the load across iterations. A
        /// caller must take the last non-null item as the result, and a missing or empty type
        /// yields only null.
        /// </summary>
        public static IEnumerable<Loadable> IterativeFromJson(JsonNode value, bool loadForEditor) {
            if (value == null) {
                yield return null;
            } else {
                string t = (string)value["T"];
                if (t != string.Empty && t != null) {
                    Type t2 = ReflectionUtil.GetTypeFromFullName(t);
                    yield return null;
                    // Types without IterativeFromJson fall back to the one-shot FromJson.
                    MethodInfo iterativeFromJson = t2.GetMethod("IterativeFromJson", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                    yield return null;
                    if (iterativeFromJson != null) {
                        IEnumerable<Loadable> iterable = (ReflectionUtil.Invoke(iterativeFromJson, null, value["V"], loadForEditor) as IEnumerable<Loadable>);
                        yield return null;
                        foreach (Loadable lc in iterable) {
                            yield return lc;
                        }
                    } else {
                        MethodInfo fromJson = Util.ReflectionUtil.GetAnyMethod(t2, "FromJson", new Type[] { });
                        yield return null;
                        Loadable lc = Util.ReflectionUtil.Invoke(fromJson, null, value["V"], loadForEditor) as Loadable;
                        yield return lc;
                    }
                } else {
                    yield return null;
                }
            }
        }
    }
}
