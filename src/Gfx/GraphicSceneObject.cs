/*
 * Wraps a Graphic in a scene object that forwards transform, alpha, colour, timing, finishing and
 * event calls to it, and registers itself with the GraphicMgr singleton. Each object is also a
 * node of a circular doubly linked list kept in prev_ and next_, spliced by addAfter, addBefore
 * and removeFromList. Copying overloads clone the passed Graphic, while ref overloads take
 * ownership of it and null the caller's variable. free unsubscribes, frees the graphic and leaves
 * gfx_ null.
 */
namespace Gfx {
using System;
using Util;
using Loading;
using Scene;
using Math;
using Limbo;
using UnityEngine;
using Object = System.Object;

public class GraphicSceneObject : SceneObject, IFadableObject, IFinishableObject, IUpdated, IFreeable {
	
	/// <summary>
	/// Neighbours in a circular list; a node in no list points to itself in both directions, as
	/// every constructor and removeFromList leave it.
	/// </summary>
	internal GraphicSceneObject prev_;
	internal GraphicSceneObject next_;
	/// <summary>
	/// Guards subscribe and unsubscribe so repeated calls reach GraphicMgr at most once per state
	/// change.
	/// </summary>
	private bool subscribed_ = false;

	
	/// <summary>
	/// Active group of GraphicMgr when this object subscribed; setGraphic compares it with the
	/// current active group.
	/// </summary>
	internal GraphicGroup group_;
	private Graphic gfx_ = null;
	/// <summary>
	/// Ratio saved by stop and restored by resume, e.g. a graphic running at 0.5 is set to 0 by
	/// stop, and resume sets 0.5 back.
	/// </summary>
	private float timeRatio_ = 1;
	private bool stopped_ = false;
	private bool renderable_ = false;

	/// <summary>
	/// Builds a self-linked node with no graphic and no subscription, so gfx_ stays null here.
	/// </summary>
	internal GraphicSceneObject() {
		next_ = this;
		prev_ = this;
	}
	public GraphicSceneObject(Graphic graphic, SceneType sceneType, Vector2 pos) : this (graphic, sceneType, pos, ZGroup.DEFAULT, 0) {
	}
	public GraphicSceneObject(Graphic graphic, SceneType sceneType, Vector2 pos, ZGroup zGroup) : this (graphic, sceneType, pos, zGroup, 0) {
	}
	public GraphicSceneObject(Graphic graphic, SceneType sceneType, Vector2 pos, ZGroup zGroup, int z) : this (graphic, sceneType, zGroup, z) {
		gfx_.moveTo(pos);
	}
	/// <summary>
	/// The int cast truncates toward zero, so z 2.9 becomes 2 and -1.5 becomes -1.
	/// </summary>
	public GraphicSceneObject(Graphic graphic, SceneType sceneType, Vector2 pos, ZGroup zGroup, float z) : this (graphic, sceneType, pos, zGroup, (int)z) {
	}
	public GraphicSceneObject(Graphic graphic, SceneType sceneType) : this (graphic, sceneType, ZGroup.DEFAULT) {
	}
	public GraphicSceneObject(Graphic graphic, SceneType sceneType, ZGroup zGroup) : this (graphic, sceneType, zGroup, 0 ) {
	}
	public GraphicSceneObject(Graphic graphic, SceneType sceneType, ZGroup zGroup, float z) : this (graphic, sceneType, zGroup, (int)z ) {
	}
	public GraphicSceneObject(Graphic graphic, SceneType sceneType, ZGroup zGroup, int z) : base (sceneType, zGroup, z) {
		// The clone is owned and later freed by this object; the caller's Graphic is left
		// untouched.
		gfx_ = graphic.Clone() as Graphic;
		setGameObjRef(gfx_.gameObj_);
		timeRatio_ = 1;
		stopped_ = false;
		renderable_ = gfx_.isRenderable();
		next_ = this;
		prev_ = this;
		subscribe();
	}

	public GraphicSceneObject (ref Graphic graphic, SceneType sceneType, Vector2 pos) : this (ref graphic, sceneType, pos, ZGroup.DEFAULT, 0) {
	}
	public GraphicSceneObject (ref Graphic graphic, SceneType sceneType, Vector2 pos, ZGroup zGroup) : this (ref graphic, sceneType, pos, zGroup, 0) {
	}
	public GraphicSceneObject (ref Graphic graphic, SceneType sceneType, Vector2 pos, ZGroup zGroup, int z) : this (ref graphic, sceneType, zGroup, z) {
		gfx_.moveTo(pos);
	}
	public GraphicSceneObject (ref Graphic graphic, SceneType sceneType, Vector2 pos, ZGroup zGroup, float z) : this (ref graphic, sceneType, pos, zGroup, (int)z) {
	}
	public GraphicSceneObject (ref Graphic graphic, SceneType sceneType) : this (ref graphic, sceneType, ZGroup.DEFAULT) {
	}
	public GraphicSceneObject (ref Graphic graphic, SceneType sceneType, ZGroup zGroup) : this (ref graphic, sceneType, zGroup, 0 ) {
	}
	public GraphicSceneObject (ref Graphic graphic, SceneType sceneType, ZGroup zGroup, float z) : this (ref graphic, sceneType, zGroup, (int)z ) {
	}
	public GraphicSceneObject (ref Graphic graphic, SceneType sceneType, ZGroup zGroup, int z) : base (sceneType, zGroup, z) {
		gfx_ = graphic;
		// Ownership moves here: nulling the caller's variable keeps it from reaching the graphic
		// this object will free.
		graphic = null;
		setGameObjRef(gfx_.gameObj_);
		timeRatio_ = 1;
		stopped_ = false;
		renderable_ = gfx_.isRenderable();
		next_ = this;
		prev_ = this;
		subscribe();
	}
	
	/// <summary>
	/// Goes through the cloning constructor, so the copy gets its own graphic and its own
	/// subscription, then copies the stop state so resume on the copy restores the saved ratio.
	/// </summary>
	private GraphicSceneObject(GraphicSceneObject o) : this (o.gfx_, o.getSceneType(), o.getZGroup(), o.getZIndex()) {
		timeRatio_ = o.timeRatio_;
		stopped_ = o.stopped_;
		renderable_ = o.renderable_;
	}
	
	/// <summary>
	/// Joins the two neighbours around this node, then self-links it; on an already self-linked
	/// node nothing changes.
	/// </summary>
	internal void removeFromList() {
		prev_.next_ = next_;
		next_.prev_ = prev_;
		prev_ = this;
		next_ = this;
	}
	
	/// <summary>
	/// Inserts o between this and its old next; o's former neighbours are not relinked, so o should
	/// be self-linked first.
	/// </summary>
	internal void addAfter(GraphicSceneObject o) {
		o.next_ = next_;
		o.prev_ = this;
		next_.prev_ = o;
		next_ = o;
	}
	
	internal void addBefore(GraphicSceneObject o) {
		o.next_ = this;
		o.prev_ = prev_;
		prev_.next_ = o;
		prev_ = o;
	}
	
	internal void subscribe() {
		if (!subscribed_) {
			subscribed_ = true;
			GraphicMgr.Instance.subscribeSceneObj(this);
			group_ = GraphicMgr.Instance.activeGroup_;
		}
	}
	internal void unsubscribe() {
		if (subscribed_) {
			subscribed_ = false;
			GraphicMgr.Instance.unsubcribleSceneObj(this);
		}
	}
	
	public float width_ { get { return gfx_.width_; } }
	public float height_ { get { return gfx_.height_; } }
	public AABBox getBounds () { return gfx_.getBounds(); }
	
	public override void update(float elapsedTime) {
		base.update(elapsedTime);
		gfx_.update(elapsedTime);
	}
	public bool isFinished() {
		return gfx_.isFinished();
	}
	public void finish() {
		gfx_.finish();
	}
	public void finishInTime(float time) {
		gfx_.finishInTime(time);
	}
	
	public void stop() {
		// Without this check a second stop would save the already zeroed ratio and resume could
		// never restore the real one.
		if (!stopped_) {
			stopped_ = true;
			timeRatio_ = gfx_.getTimeRatio();
			gfx_.setTimeRatio(0);
		}
	}
	public void resume() {
		if (stopped_) {
			stopped_ = false;
			gfx_.setTimeRatio(timeRatio_);
		}
	}
	public void restart() {
		gfx_.restart();
	}

	public Graphic getGraphic() {
		// Returns a clone, so changes by the caller do not reach the live graphic.
		return gfx_.Clone() as Graphic;
	}
	public void setGraphic(Graphic graphic) {
		setGraphic(graphic, true);
	}
	public void setGraphic(Graphic graphic, bool keepSettings) {
		Graphic g = graphic.Clone() as Graphic;
		setGraphic(ref g, keepSettings);
	}
	public void setGraphic(ref Graphic graphic) {
		setGraphic(ref graphic, true);
	}
	/// <summary>
	/// The old graphic's settings must be read before gfx_.free; with keepSettings false the zeroed
	/// locals are never applied and the new graphic keeps its own values.
	/// </summary>
	public void setGraphic(ref Graphic graphic, bool keepSettings) {
		Graphic g = graphic;
		graphic = null;
		
		Vector2 pos = new Vector2();
		float alpha = 0;
		Vector2 scale = new Vector2();
		float orientation = 0;
		if (keepSettings) {
			pos = gfx_.getPosition();
			alpha = gfx_.getAlpha();
			scale = gfx_.getScale();
			orientation = gfx_.getOrientation();
		}
		setGameObjRef(g.gameObj_);
		gfx_.free();
		gfx_ = g;
		// A graphic swapped in while this object's group is not the active group starts paused.
		if (GraphicMgr.Instance.activeGroup_ != group_) {
			gfx_.pauseGraphic();
		}

		if (keepSettings) {
			gfx_.moveTo(pos);
			gfx_.setAlpha(alpha);
			gfx_.setScale(scale);
			gfx_.setOrientation(orientation);
		}
	}
	
	public void setAlpha(float alpha) {
		gfx_.setAlpha(alpha);
	}
	public float getAlpha() {
		return gfx_.getAlpha();
	}
	public void setColor(Color color) {
		gfx_.setColor(color);
	}
	public void setScale(float scale) {
		gfx_.setScale(scale);
	}
	public void setScale(float scaleX, float scaleY) {
		gfx_.setScale(scaleX, scaleY);
	}
	public void setScale(Vector2 scale) {
		gfx_.setScale(scale);
	}
	public Vector2 getScale() {
		return gfx_.getScale();
	}
	public float getOrientation() {
		return gfx_.getOrientation();
	}
	public void setOrientation(float angleDeg) {
		gfx_.setOrientation(angleDeg);
	}
	
	internal void pauseGraphic() {
		gfx_.pauseGraphic();
	}
	internal void unpauseGraphic() {
		gfx_.unpauseGraphic();
	}
	
	public void setTimeRatio(float ratio) {
		gfx_.setTimeRatio(ratio);
	}

	public void move(Vector2 dist) {
		gfx_.move(dist);
	}
	public void moveTo(Vector2 pos) {
		gfx_.moveTo(pos);
	}
	public Vector2 getPosition() {
		return gfx_.getPosition();
	}
	
	public void addEventListener(System.Action<GraphicEventType, bool> callback, GraphicEventType eventType) {
		gfx_.addEventListener(callback, eventType);
	}
	public void removeEventListener(System.Action<GraphicEventType, bool> callback, GraphicEventType eventType) {
		gfx_.removeEventListener(callback, eventType);
	}
	
	public override void render(int offsetX, int offsetY) {
	}
	
	public override object Clone() {
		return new GraphicSceneObject(this);
	}
	/// <summary>
	/// Frees the base first, then leaves the manager before freeing the graphic; any forwarding
	/// call afterwards meets a null gfx_.
	/// </summary>
	public override void free() {
		base.free();
		unsubscribe();
		gfx_.free();
		gfx_ = null;
	}
}

}
