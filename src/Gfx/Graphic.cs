// The base of every drawn thing: a graphic owning a Unity GameObject, and a composite whose child
// graphics (clones of those given) hang under that object, so they move, scale and turn with it.
using System;
using System.Collections.Generic;
using UnityEngine;
using Math;
using Util;

namespace Gfx {

    public class Graphic : ICloneable, IFreeable {
        /// <summary>
        /// Blank graphics (an empty object) for loadables and scene objects to start from.
        /// </summary>
        public static readonly Graphic DEFAULT_GFX = new Graphic(new Graphic[0]);
        public static readonly Graphic DUMMY = new Graphic(new Graphic[0]);

        private static readonly Vector3 Z_AXIS = new Vector3(0, 0, 1);

        /// <summary>
        /// Inactive until a scene object shows it; position, scale and orientation live on its
        /// transform.
        /// </summary>
        protected internal GameObject gameObj_;

        private List<Graphic> children_ = new List<Graphic>();
        private Dictionary<GraphicEventType, List<Action<GraphicEventType, bool>>> listeners_ =
            new Dictionary<GraphicEventType, List<Action<GraphicEventType, bool>>>();

        private Vector2 scale_ = Vector2Util.ONE;
        /// <summary>
        /// Degrees about the z axis, turning +x toward +y (the angle Vector2Util.RotateCopy uses).
        /// </summary>
        private float orientation_;
        private float alpha_ = 1;
        /// <summary>
        /// A child shows its own alpha times its parent's (getAlpha returns the product).
        /// </summary>
        private float parentAlpha_ = 1;
        private float timeRatio_ = 1;
        private bool paused_;

        /// <summary>
        /// For subclasses, which make their own game object and pass it to setGameObject.
        /// </summary>
        protected Graphic() {}

        public Graphic(params Graphic[] gfxs) : this((IList<Graphic>)gfxs) {}

        public Graphic(List<Graphic> gfxs) : this((IList<Graphic>)gfxs) {}

        private Graphic(IList<Graphic> gfxs) {
            setGameObject(new GameObject("Graphic"));
            foreach (Graphic gfx in gfxs) {
                addGraphic(gfx);
            }
        }

        /// <summary>
        /// Copy constructor: copies the game object (without the children's objects) and clones each
        /// child at the same local placement. Listeners are not copied.
        /// </summary>
        protected Graphic(Graphic o) {
            scale_ = o.scale_;
            orientation_ = o.orientation_;
            alpha_ = o.alpha_;
            timeRatio_ = o.timeRatio_;
            paused_ = o.paused_;
            if (o.gameObj_ != null) {
                foreach (Graphic child in o.children_) {
                    child.gameObj_.transform.SetParent(null, false);
                }
                setGameObject(UnityEngine.Object.Instantiate(o.gameObj_));
                foreach (Graphic child in o.children_) {
                    Transform src = child.gameObj_.transform;
                    src.SetParent(o.gameObj_.transform, false);
                    Graphic copy = child.Clone() as Graphic;
                    attachGraphic(copy, false);
                    copy.gameObj_.transform.localPosition = src.localPosition;
                    copy.gameObj_.transform.localRotation = src.localRotation;
                    copy.gameObj_.transform.localScale = src.localScale;
                }
            }
        }

        /// <summary>
        /// Adds a clone of gfx as a child; it keeps its world placement, so placing it before adding
        /// sets its offset from this graphic.
        /// </summary>
        public void addGraphic(Graphic gfx) {
            attachGraphic(gfx.Clone() as Graphic, true);
        }

        private void attachGraphic(Graphic child, bool worldPositionStays) {
            children_.Add(child);
            child.gameObj_.transform.SetParent(gameObj_.transform, worldPositionStays);
            child.gameObj_.SetActive(true);
            child.parentAlpha_ = getAlpha();
            child.applyAlpha();
        }

        public GameObject getGameObject() {
            return gameObj_;
        }

        /// <summary>
        /// Takes obj as this graphic's object, hidden until a scene object shows it.
        /// </summary>
        protected void setGameObject(GameObject obj) {
            gameObj_ = obj;
            gameObj_.SetActive(false);
        }

        /// <summary>
        /// Loader callback: a copy of the loaded object replaces the current one.
        /// </summary>
        public static void SetGameObject(object target, GameObject obj) {
            // The loader passes null when no object is set for this resolution.
            if (obj != null) {
                Graphic gfx = target as Graphic;
                UnityEngine.Object.Destroy(gfx.gameObj_);
                gfx.setGameObject(UnityEngine.Object.Instantiate(obj));
            }
        }

        public void setGameObjectLayer(int layer) {
            SetLayer(gameObj_.transform, layer);
        }

        private static void SetLayer(Transform transform, int layer) {
            transform.gameObject.layer = layer;
            foreach (Transform child in transform) {
                SetLayer(child, layer);
            }
        }

        public bool isRenderable() {
            return gameObj_.GetComponentsInChildren<Renderer>(true).Length > 0;
        }

        // --- placement (world position; scale and orientation relative to a parent graphic)

        public void moveTo(Vector2 pos) {
            Vector3 p = gameObj_.transform.position;
            p.x = pos.x;
            p.y = pos.y;
            gameObj_.transform.position = p;
        }

        public void move(Vector2 dist) {
            moveTo(getPosition() + dist);
        }

        public Vector2 getPosition() {
            return gameObj_.transform.position;
        }

        public void setScale(float scale) {
            setScale(new Vector2(scale, scale));
        }

        public void setScale(float scaleX, float scaleY) {
            setScale(new Vector2(scaleX, scaleY));
        }

        /// <summary>
        /// Replaces the transform's scale (Text then reapplies its font factor).
        /// </summary>
        public virtual void setScale(Vector2 scale) {
            scale_ = scale;
            gameObj_.transform.localScale = new Vector3(scale.x, scale.y, 1);
        }

        public Vector2 getScale() {
            return scale_;
        }

        /// <summary>
        /// Turns the object about the world z axis by the change, so a turn the object was built
        /// with (Text's flip about x) is kept.
        /// </summary>
        public void setOrientation(float angleDeg) {
            gameObj_.transform.rotation = Quaternion.AngleAxis(angleDeg - orientation_, Z_AXIS) *
                                          gameObj_.transform.rotation;
            orientation_ = angleDeg;
        }

        public float getOrientation() {
            return orientation_;
        }

        /// <summary>
        /// World box of everything drawn (children included); a zero box at the position when
        /// nothing is.
        /// </summary>
        public AABBox getBounds() {
            // Renderers give no bounds while inactive, so the object is shown for the measure.
            bool activeSelf = gameObj_.activeSelf;
            gameObj_.SetActive(true);
            AABBox bounds = AABBox.UNCOLLIDABLE;
            bool found = false;
            foreach (Renderer r in gameObj_.GetComponentsInChildren<Renderer>(true)) {
                Bounds b = r.bounds;
                if (b.size != Vector3.zero) {
                    bounds.merge(new AABBox(b));
                    found = true;
                }
            }
            gameObj_.SetActive(activeSelf);
            if (!found) {
                Vector2 pos = getPosition();
                bounds = new AABBox(pos.x, pos.x, pos.y, pos.y);
            }
            return bounds;
        }

        public float width_ {
            get { return getBounds().width_; }
        }

        public float height_ {
            get { return getBounds().height_; }
        }

        // --- colour and alpha

        public void setAlpha(float alpha) {
            alpha_ = Mathf.Clamp01(alpha);
            applyAlpha();
        }

        public float getAlpha() {
            return alpha_ * parentAlpha_;
        }

        private void applyAlpha() {
            SetAlphaToGameObject();
            foreach (Graphic child in children_) {
                child.parentAlpha_ = getAlpha();
                child.applyAlpha();
            }
        }

        /// <summary>
        /// Sets the colour shown (its alpha too) on this graphic and its children; alpha_ is kept
        /// and shown again by the next setAlpha.
        /// </summary>
        public void setColor(Color color) {
            SetColorToGameObject(color);
            foreach (Graphic child in children_) {
                child.setColor(color);
            }
        }

        /// <summary>
        /// Default: the alpha of the material tint of this graphic's own renderers.
        /// </summary>
        protected virtual void SetAlphaToGameObject() {
            foreach (Renderer r in getOwnRenderers()) {
                Color tint = r.material.color;
                tint.a = getAlpha();
                r.material.color = tint;
            }
        }

        /// <summary>
        /// Default: the material tint of this graphic's own renderers (multiplying the vertex
        /// colours).
        /// </summary>
        protected virtual void SetColorToGameObject(Color color) {
            foreach (Renderer r in getOwnRenderers()) {
                r.material.color = color;
            }
        }

        /// <summary>
        /// The renderers in this graphic's object that have a material, without the children's.
        /// </summary>
        private List<Renderer> getOwnRenderers() {
            List<Renderer> renderers = new List<Renderer>();
            foreach (Renderer r in gameObj_.GetComponentsInChildren<Renderer>(true)) {
                if (r.sharedMaterial != null) {
                    renderers.Add(r);
                }
            }
            foreach (Graphic child in children_) {
                foreach (Renderer r in child.gameObj_.GetComponentsInChildren<Renderer>(true)) {
                    renderers.Remove(r);
                }
            }
            return renderers;
        }

        // --- time

        /// <summary>
        /// doUpdate gets the frame time as it is (a subclass scales it by getTimeRatio itself); the
        /// children get it scaled by this graphic's time ratio.
        /// </summary>
        public void update(float elapsedTime) {
            if (!paused_) {
                doUpdate(elapsedTime);
                float childTime = elapsedTime * timeRatio_;
                foreach (Graphic child in children_) {
                    child.update(childTime);
                }
            }
        }

        protected virtual void doUpdate(float elapsedTime) {}

        public void setTimeRatio(float ratio) {
            timeRatio_ = ratio;
        }

        public float getTimeRatio() {
            return timeRatio_;
        }

        public void pauseGraphic() {
            paused_ = true;
        }

        public void unpauseGraphic() {
            paused_ = false;
        }

        /// <summary>
        /// Ends looping; a still graphic is finished at once, a composite when all its children are.
        /// </summary>
        public virtual void finish() {
            foreach (Graphic child in children_) {
                child.finish();
            }
        }

        public virtual bool isFinished() {
            foreach (Graphic child in children_) {
                if (!child.isFinished()) {
                    return false;
                }
            }
            return true;
        }

        public virtual void restart() {
            foreach (Graphic child in children_) {
                child.restart();
            }
        }

        public virtual float getTimeToFinishLoop() {
            float time = 0;
            foreach (Graphic child in children_) {
                time = Mathf.Max(time, child.getTimeToFinishLoop());
            }
            return time;
        }

        /// <summary>
        /// Finishes, speeding the graphic up when its loop would take longer than time to end.
        /// </summary>
        public void finishInTime(float time) {
            finish();
            float timeLeft = getTimeToFinishLoop();
            if (timeLeft > time) {
                setTimeRatio(timeRatio_ * timeLeft / time);
            }
        }

        // --- events

        public void addEventListener(Action<GraphicEventType, bool> callback, GraphicEventType eventType) {
            if (!listeners_.ContainsKey(eventType)) {
                listeners_[eventType] = new List<Action<GraphicEventType, bool>>();
            }
            listeners_[eventType].Add(callback);
        }

        public void removeEventListener(Action<GraphicEventType, bool> callback, GraphicEventType eventType) {
            if (listeners_.ContainsKey(eventType)) {
                listeners_[eventType].Remove(callback);
            }
        }

        /// <summary>
        /// Calls each listener of the event with triggered true (free calls them with false).
        /// </summary>
        protected void callEventListeners(GraphicEventType eventType) {
            if (listeners_.ContainsKey(eventType)) {
                foreach (Action<GraphicEventType, bool> callback in listeners_[eventType].ToArray()) {
                    callback(eventType, true);
                }
            }
        }

        public virtual System.Object Clone() {
            return new Graphic(this);
        }

        /// <summary>
        /// Frees the children, destroys the game object and tells the listeners (triggered false).
        /// </summary>
        public virtual void free() {
            foreach (Graphic child in children_) {
                child.free();
            }
            children_.Clear();
            UnityEngine.Object.Destroy(gameObj_);
            foreach (KeyValuePair<GraphicEventType, List<Action<GraphicEventType, bool>>> pair in listeners_) {
                foreach (Action<GraphicEventType, bool> callback in pair.Value.ToArray()) {
                    callback(pair.Key, false);
                }
            }
            listeners_.Clear();
        }
    }
}
