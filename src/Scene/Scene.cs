/*
 * Groups scene objects for rendering. LayeredScene keeps one layer per ZGroup value, sends each
 * object to the layer for its zGroup_, and renders the layers in ZGroup order. scene_ is checked
 * on add and remove so an object belongs to one scene at a time, and objCount_ tracks membership
 * for isEmpty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;

//Class that has a collection of SceneObject and redirects them to their SceneLayer during the call of SceneMgr.Render()
namespace Scene
{
    public abstract class Scene
    {
        protected int objCount_ = 0;

        public abstract void addSceneObject(SceneObject obj);
        public abstract void removeSceneObject(SceneObject obj);
        public abstract void render(Camera cam);

        internal abstract void moveToGroup(SceneObject obj, ZGroup newGroup);

        public Scene()
        {
        }

        public bool isEmpty()
        {
            return objCount_ == 0;
        }
    }

    public class LayeredScene<T> : Scene where T : SceneLayer, new()
    {
        private List<T> layers_ = new List<T>();

        public LayeredScene()
        {
            // The layer index equals the ZGroup value, so layers_[(int)group] addresses a group
            // directly.
            for (int i = 0; i < (int)ZGroup.SIZE; i++)
            {
                T l = new T();
                layers_.Add(l);
            }
        }
        
        public override void addSceneObject(SceneObject obj)
        {
            if (obj.scene_ != null)
            {
                throw new Exception("Adding an object from another Scene. Remove it first");
            }
            obj.scene_ = this;
            SceneLayer layer = layers_[(int)obj.zGroup_];
            layer.addSceneObject(obj);
            objCount_++;
        }

        public override void removeSceneObject(SceneObject obj)
        {
            if (obj.scene_ != this)
            {
                throw new Exception("Trying to remove an object from the wrong SceneLayer");
            }
            SceneLayer layer = layers_[(int)obj.zGroup_];
            layer.removeSceneObject(obj);
            obj.scene_ = null;
            // layer_ is cleared here as well, since the layer's own removal leaves it set.
            obj.layer_ = null;
            objCount_--;
        }

        public override void render(Camera cam)
        {
            // One sorting counter runs through all layers, so each layer continues numbering where
            // the previous one stopped and later groups get higher orders.
            int currUnitySortingOrder = 0;
            for (int i = 0; i < (int)ZGroup.SIZE; i++)
            {
                SceneLayer layer = layers_[i];
                layer.render(cam, ref currUnitySortingOrder);
            }
        }

        internal override void moveToGroup(SceneObject obj, ZGroup newGroup)
        {
            // A new group moves the object between layers; the same group only marks it dirty so
            // its layer re-sorts it. objCount_ is unchanged either way.
            if (obj.zGroup_ != newGroup)
            {
                obj.layer_.removeSceneObject(obj);
                obj.layer_ = null;
                SceneLayer layer = layers_[(int)newGroup];
                layer.addSceneObject(obj);
            }
            else
            {
                obj.layer_.dirty(obj);
            }
        }
    }
}
