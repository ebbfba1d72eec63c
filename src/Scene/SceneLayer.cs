/*
 * Keeps a layer's scene objects in draw order and renders them. SceneLayerList stores objects in
 * objects_ sorted by zIndex_ and then tIndex_. Add, remove and dirty only flag changes, and the
 * next render re-sorts by merging the flagged objects back into the unflagged ones. Each object's
 * currIndex_ tracks its slot in objects_, which removal relies on.
 */
using Math;
using System;
using System.Collections.Generic;
using Util;

//Class that has SceneObject and produces graphic updates to them during the call of SceneMgr.Render()
namespace Scene
{
    public abstract class SceneLayer
    {
        public abstract void render(Camera cam, ref int unitySortingOrder);
        public abstract bool isEmpty();

        internal abstract void addSceneObject(SceneObject obj);
        internal abstract void removeSceneObject(SceneObject obj);
        internal abstract void dirty(SceneObject obj);

        public SceneLayer()
        {
        }
    }

    public class SceneLayerList : SceneLayer
    {
        private List<SceneObject> objects_ = new List<SceneObject>();
        private bool dirty_ = false;
        /// <summary>
        /// Increasing stamp handed out by dirty, so among equal z the most recently added or
        /// dirtied object sorts last.
        /// </summary>
        private int tIndexCounter_ = 0;
        private int objectCount_ = 0;
        /// <summary>
        /// Spare list swapped with objects_ after each rebuild, so no new list is made per render.
        /// </summary>
        private List<SceneObject> orderedObjects_ = new List<SceneObject>();
        private List<SceneObject> dirtyObjs_ = new List<SceneObject>();
        private List<SceneObject> cleanObjs_ = new List<SceneObject>();
        private List<SceneObject> tempObjects_;
        
        public SceneLayerList()
        {
        }

        public override bool isEmpty()
        {
            return objectCount_ == 0;
        }

        internal override void addSceneObject(SceneObject obj)
        {
            if (obj.layer_ != null)
            {
                throw new Exception("Adding an object from another SceneBroadphase. Remove it first");
            }
            obj.layer_ = this;
            objects_.Add(obj);
            dirty(obj);
            obj.setActive(true);
            // New objects start at the end of the list; the pending dirty flag lets the next
            // render move them to their sorted slot.
            obj.currIndex_ = objectCount_;
            objectCount_++;
        }

        internal override void removeSceneObject(SceneObject obj)
        {
            objectCount_--;
            // Removal swaps with the last element: in [A,B,C,D], removing B puts D at index 1, and
            // D is flagged dirty so the next render restores order. toSwap is read before the
            // removal changes the list.
            SceneObject toSwap = objects_[objectCount_];
            ListUtil.RemoveAtWithLastSwap(objects_, obj.currIndex_);
            toSwap.currIndex_ = obj.currIndex_;
            obj.currIndex_ = -1;
            toSwap.dirty_ = true;
            dirty_ = true;
            // Cleared after toSwap is flagged, so when obj is itself the last element it still
            // ends up not dirty.
            obj.dirty_ = false;
            obj.setActive(false);
        }

        private void updateBroadphase()
        {
            // No need to reorder anything as no object have changed their position or removed.
            // Objects can only be added on top of objects with same and greater indentityIndex.
            if (dirty_)
            {
                int i = 0;
                for (; i < objectCount_; i++)
                {
                    SceneObject so = objects_[i];
                    if (so.dirty_)
                    {
                        dirtyObjs_.Add(so);
                        // Flagged objects take their pending z and t values; clean objects keep
                        // theirs and are already in order.
                        so.zIndex_ = so.nextZ_;
                        so.tIndex_ = so.nextT_;
                        so.dirty_ = false;
                    }
                    else
                    {
                        cleanObjs_.Add(so);
                    }
                }
                // Sort uses SceneObject's own comparison, and the merge below relies on it
                // matching z-then-t order.
                dirtyObjs_.Sort();
                i = 0;
                int cleanCounter = 0;
                int dirtyCounter = 0;
                int dirtyEnd = dirtyObjs_.Count;
                int cleanEnd = cleanObjs_.Count;
                orderedObjects_.Clear();
                while (cleanCounter < cleanEnd && dirtyCounter < dirtyEnd)
                {
                    SceneObject cleanObj = cleanObjs_[cleanCounter];
                    SceneObject dirtyObj = dirtyObjs_[dirtyCounter];
                    // Merges by z, then by t, and on equal t the dirty object goes first. Each
                    // object's currIndex_ is set to its new slot.
                    if (cleanObj.zIndex_ < dirtyObj.zIndex_)
                    {
                        orderedObjects_.Add(cleanObj);
                        cleanObj.currIndex_ = i;
                        cleanCounter++;
                    }
                    else if (dirtyObj.zIndex_ < cleanObj.zIndex_)
                    {
                        orderedObjects_.Add(dirtyObj);
                        dirtyObj.currIndex_ = i;
                        dirtyCounter++;
                    }
                    else if (cleanObj.tIndex_ < dirtyObj.tIndex_)
                    {
                        orderedObjects_.Add(cleanObj);
                        cleanObj.currIndex_ = i;
                        cleanCounter++;
                    }
                    else
                    {
                        orderedObjects_.Add(dirtyObj);
                        dirtyObj.currIndex_ = i;
                        dirtyCounter++;
                    }
                    i++;
                }
                // Whichever side is left over is already sorted and is appended as it is.
                for (; cleanCounter < cleanEnd; cleanCounter++)
                {
                    SceneObject so = cleanObjs_[cleanCounter];
                    orderedObjects_.Add(so);
                    so.currIndex_ = i;
                    i++;
                }
                for (; dirtyCounter < dirtyEnd; dirtyCounter++)
                {
                    SceneObject so = dirtyObjs_[dirtyCounter];
                    orderedObjects_.Add(so);
                    so.currIndex_ = i;
                    i++;
                }
                cleanObjs_.Clear();
                dirtyObjs_.Clear();
                // The lists are swapped rather than copied; the old one is cleared before the next
                // rebuild.
                tempObjects_ = objects_;
                objects_ = orderedObjects_;
                orderedObjects_ = tempObjects_;
                dirty_ = false;
            }
        }

        public override void render(Camera cam, ref int unitySortingOrder)
        {
            updateBroadphase();
            // The negated, rounded left and top view edges give the offset for drawing in camera
            // space.
            int camHClamped = -MathUtil.RoundToInt(cam.vField_.l_);
            int camVClamped = -MathUtil.RoundToInt(cam.vField_.t_);
            for (int i = 0; i < objectCount_; i++)
            {
                SceneObject so = objects_[i];
                // Hidden objects get no sorting order and are not drawn, but they keep their place
                // in the list.
                if (so.visible_)
                {
                    unitySortingOrder = so.setUnitySortingOrder(unitySortingOrder);
                    so.render(camHClamped, camVClamped);
                }
            }
        }

        internal override void dirty(SceneObject obj)
        {
            dirty_ = true;
            // Pre-increment, so the first stamp is 1.
            obj.nextT_ = ++tIndexCounter_;
            obj.dirty_ = true;
        }
    }
}
