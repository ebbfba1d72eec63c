using System;
using Util;
using UnityEngine;

namespace Scene
{
	/// <summary>
	/// A drawable item in a scene. It is ordered by z index first and then by tIndex_.
	/// </summary>
	public abstract class SceneObject : Affectable<SceneObject>, IComparable<SceneObject>
	{
		// represents diplay order in scene
		// z uses a float.
		// note that z is ignored for ordering 2D flat scenes
		internal int nextZ_;
		internal int zIndex_;
		internal ZGroup zGroup_;

		// when we switch between layers, then we set this
		internal SceneLayer layer_;
		
		// the scene that we got added to
		internal Scene scene_;
		
		// the type (determines dimensions and z etc)
		internal SceneType sceneType_;
		
		// game object in the scene
		internal GameObject gameObjRef_;
		
		// used internally for sorting scene objects
		internal int nextT_;
		internal int tIndex_;
		
		internal bool dirty_;
		
		// for sorting only
		internal int currIndex_;
	
		// don't draw
		internal bool visible_ = true;

		public abstract override object Clone();

		public abstract void render(int offsetX, int offsetY);

		public SceneObject() : this(null, ZGroup.DEFAULT, 0) {}
		public SceneObject(SceneType sceneType) : this(sceneType, ZGroup.DEFAULT, 0) {}
		public SceneObject(SceneType sceneType, ZGroup zGroup) : this(sceneType, zGroup, 0) {}
		public SceneObject(SceneType sceneType, ZGroup zGroup, int z)
		{
			zIndex_ = z;
			nextZ_ = z;
			zGroup_ = zGroup;
			sceneType_ = sceneType;
		}
		
		protected SceneObject(SceneObject o) : base(o)
		{
			nextZ_ = o.nextZ_;
			zIndex_ = o.zIndex_;
			zGroup_ = o.zGroup_;
			visible_ = o.visible_;
			layer_ = o.layer_;
			scene_ = o.scene_;
			sceneType_ = o.sceneType_;
			gameObjRef_ = o.gameObjRef_;
		}
		
		public int CompareTo(SceneObject other)
		{
			// compare z index first,
			// then if z index is the same, depth index
			int dif = this.zIndex_ - other.zIndex_;
			if (dif == 0)
			{
				return this.tIndex_ - other.tIndex_;
			}
			return dif;
		}
		
		public void setZGroup(ZGroup group)
		{
			if (group == null)
			{
				group = ZGroup.DEFAULT;
			}

			if (scene_ != null)
			{
				// The scene moves the object into the new group while zGroup_ still holds the old
				// group.
				scene_.moveToGroup(this, group);
			}
			zGroup_ = group;
		}
		
		public ZGroup getZGroup()
		{
			return zGroup_;
		}
		
		public void setZIndex(float z)
		{
			this.setZIndex((int)z);
		}
		
		public void setZIndex(int z)
		{
			// Once the object is in a layer, the new z is only queued in nextZ_ and the layer is
			// marked dirty. zIndex_ changes when the layer re-sorts.
			if (layer_ != null)
			{
				layer_.dirty(this);
			}
			else
			{
				// If it is not sorted into a layer yet, then just
				// set the actual z index
				this.zIndex_ = z;
			}
			this.nextZ_ = z;
		}
		
		public int getZIndex()
		{
			// Returns the pending z, so a caller sees its own setZIndex value before the layer
			// re-sorts.
			return this.nextZ_;
		}

		public int setUnitySortingOrder(int sortingOrder)
		{
			// Gives each renderer, including inactive children, its own order in a row. The return
			// value is the next free order, for the following object.
			foreach (Renderer r in this.gameObjRef_.GetComponentsInChildren<Renderer>(true))
			{
				r.sortingOrder = sortingOrder;
				++sortingOrder;
			}

			return sortingOrder;
		}
		
		public void setVisible(bool visible)
		{
			visible_ = visible;
			foreach (Renderer r in this.gameObjRef_.GetComponentsInChildren<Renderer>(true))
			{
				r.enabled = visible_;
			}
		}
		
		public bool getVisible()
		{
			return visible_;
		}
		
		public void setSceneType(SceneType sceneType)
		{
			if (this.sceneType_ != sceneType)
			{
				this.sceneType_ = sceneType;
				// An object already in a layer is moved again, so it ends up in the scene that
				// matches the new type.
				if (layer_ != null)
				{
					removeFromScene();
					SceneMgr.Instance.addSceneObject(this);
				}
			}
			if (gameObjRef_ != null)
			{
				// The Unity layer is set even when the type has not changed, so a replaced game
				// object still gets the right layer.
				gameObjRef_.layer = sceneType_.layer_;
				if (gameObjRef_.transform.childCount > 0)
				{
					updateChildrenLayer(this.gameObjRef_.transform);
				}
			}
		}

		private void updateChildrenLayer(Transform parent)
		{
			foreach (Transform child in parent)
			{
				child.gameObject.layer = parent.gameObject.layer;
				if (child.gameObject.transform.childCount > 0)
				{
					updateChildrenLayer(child.gameObject.transform);
				}
			}
		}

		internal void setSceneTypeToCover()
		{
			// no check against type or adding to scene needed / valid
			if (gameObjRef_ != null)
			{
				gameObjRef_.layer = SceneType.COVER.layer_;
				if (gameObjRef_.transform.childCount > 0)
				{
					updateChildrenLayer(this.gameObjRef_.transform);
				}
			}
		}
		
		public SceneType getSceneType()
		{
			return sceneType_;
		}
		
		internal void setActive(bool active)
		{
			if (this.gameObjRef_ != null)
			{
				this.gameObjRef_.SetActive(active);
				if (gameObjRef_.transform.childCount > 0)
				{
					setChildrenActive(this.gameObjRef_.transform, active);
				}
			}
		}

		internal void setChildrenActive(Transform parent, bool active)
		{
			foreach (Transform child in parent)
			{
				child.gameObject.SetActive(active);
				if (child.gameObject.transform.childCount > 0)
				{
					setChildrenActive(child.gameObject.transform, active);
				}
			}
		}

		public bool inScene()
		{
			return scene_ != null;
		}
		
		public void removeFromScene()
		{
			if (scene_ != null)
			{
				scene_.removeSceneObject(this);
				scene_ = null;
			}
		}
		
		// to set from editor script
		protected void setGameObjRef(GameObject gameObjRef)
		{
			if (gameObjRef_ != null)
			{
				// Keeps the active state of the old game object on the new one.
				bool lastActive = gameObjRef_.activeSelf;
				gameObjRef_ = gameObjRef;
				this.setActive(lastActive);
			}
			else
			{
				gameObjRef_ = gameObjRef;
			}

			if (sceneType_ != null)
			{
				gameObjRef_.layer = sceneType_.layer_;
				if (gameObjRef_.transform.childCount > 0)
				{
					updateChildrenLayer(this.gameObjRef_.transform);
				}
			}
		}

		public override void free()
		{
			base.free();
			
			this.removeFromScene();
			
			// Resets the pooled state so a reused object starts visible and with no scene type or
			// game object.
			visible_ = true;
			sceneType_ = null;
			gameObjRef_ = null;
		}
	}
}
