/*
 * Keeps one shared manager that owns a layered scene for each SceneType, a Viewport for each
 * ViewportType, and a separate cover scene shown through its own cover viewport. init must run
 * before any other call, because both lists stay empty until then. Scenes and viewports are then
 * looked up by the val_ index of their enum value. Each frame, updateGraphics rescales viewport
 * rectangles if the screen size changed, restacks cameras after a viewport was shown, and renders
 * the visible viewports in index order, then the cover. The remaining methods route objects into
 * scenes, set camera bounds, and convert points between screen and camera space.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Scene
{
	public class SceneMgr
	{
		public const float UNITY_Z_INCREMENT = 0.1f;

		private List<Scene> scenes_ = new List<Scene>();
		private Scene coverScene_;

		private List<Viewport> viewports_ = new List<Viewport>();
		private Viewport coverViewport_;
		/// <summary>
		/// Starts true so the first updateGraphics restacks every camera. Only showViewport sets it
		/// again, and updateGraphics clears it after the refresh.
		/// </summary>
		private bool viewportsDirty_ = true;

		public static readonly SceneMgr Instance = new SceneMgr();

		private SceneMgr()
		{
		}

		/// <summary>
		/// Screen size from the last rescale; updateGraphics compares it with the live size every
		/// frame.
		/// </summary>
		private Math.AABBox currStageDims_;


		public void init()
		{
			currStageDims_ = this.getStageDims();

			// build scene layers
			for (int i = 0; i < SceneType.SIZE.val_; ++i)
			{
				// One scene per SceneType index below SIZE, so scenes_[t.val_] is valid for each
				// such type; the cover scene is held apart in coverScene_.
				scenes_.Add(new LayeredScene<SceneLayerList>());
			}
			coverScene_ = new LayeredScene<SceneLayerList>();

			// build the viewports
			for (int i = 0; i < ViewportType.SIZE.val_; ++i)
			{
				ViewportType vType = (ViewportType)i;
				// The viewport takes the scene of its SceneType, so two viewport types naming the
				// same SceneType would share one scene object.
				Scene scene = scenes_[vType.sceneType_.val_];
				Viewport v = new Viewport(vType, scene);
				viewports_.Add(v);
			}

			coverViewport_ = new Viewport(ViewportType.COVER, coverScene_);
			// The cover viewport is shown here once and is never indexed through showViewport or
			// hideViewport.
			coverViewport_.show();
		}
		
		// get dims of the whole stage
		public float getStageWidth()
		{
			return Screen.width;
		}
		public float getStageHeight()
		{
			return Screen.height;
		}
		
		public Math.AABBox getStageDims()
		{
			return new Math.AABBox(0f, Screen.width,
			                       0f, Screen.height);
		}
		
		public Math.AABBox getCoverDims()
		{
			return ViewportType.COVER.getDims();
		}

		public void addCoverResizeListener(Action<Math.AABBox, bool> listener)
		{
			ViewportType.COVER.addResizeListener(listener);
		}

		public void removeCoverResizeListener(Action<Math.AABBox, bool> listener)
		{
			ViewportType.COVER.removeResizeListener(listener);
		}

		public void addSceneObject(SceneObject obj)
		{
			Scene scene = scenes_[obj.sceneType_.val_];
			scene.addSceneObject(obj);
		}

		public void addCoverObject(SceneObject obj)
		{
			// setSceneType retags the object's Unity layer, and its children's, to the cover layer
			// before it joins the cover scene.
			obj.setSceneType(SceneType.COVER);
			coverScene_.addSceneObject(obj);
		}

		public void removeSceneObject(SceneObject obj)
		{
			// The null check makes a second removal do nothing; clearing scene_ makes inScene
			// report false afterwards.
			if (obj.scene_ != null)
			{
				obj.scene_.removeSceneObject(obj);
				obj.scene_ = null;
			}
		}

		public void showViewport(ViewportType type)
		{
			viewportsDirty_ = true;
			Viewport v = viewports_[type.val_];
			v.show();
		}

		public void hideViewport(ViewportType type)
		{
			// Viewport.hide lowers a show count and only really hides at zero, so each
			// showViewport needs a matching hideViewport.
			Viewport v = viewports_[type.val_];
			v.hide();
		}

		public void setViewportBgColor(ViewportType type, Color color)
		{
			Viewport v = viewports_[type.val_];
			v.bgColor_ = color;
		}

		public void updateGraphics(float elapsedTime)
		{
			// A size change re-derives every viewport rectangle and fires the resize listeners
			// before this frame renders.
			if (currStageDims_ != this.getStageDims())
			{
				this.updateViewportDims();
			}

			if (viewportsDirty_)
			{
				// reset to indicate these will be camOnTop
				foreach (Viewport v in viewports_)
				{
					// Hidden viewports are refreshed too, and the cover camera goes last.
					v.camera_.refreshCamOnTop();
				}
				coverViewport_.camera_.refreshCamOnTop();
				viewportsDirty_ = false;
			}
					
			// Hidden viewports skip both the camera update and scene rendering.
			foreach (Viewport v in viewports_)
			{
				if (v.isVisible_)
				{
					// order layers before calls to graphics update 
					// and rendering
					v.updateGraphics(elapsedTime);
				}
			}
			
			coverViewport_.updateGraphics(elapsedTime);

			DebugDrawer.Instance.updateGraphics(elapsedTime);
		}
		
		private void updateViewportDims()
		{
			for (int i = 0; i < ViewportType.SIZE; ++i)
			{
				ViewportType vType = (ViewportType)i;
				vType.updateDims();
			}
			// The loop only reaches types below SIZE, so the cover type is rescaled on its own.
			ViewportType.COVER.updateDims();
			currStageDims_ = this.getStageDims();
		}
		
		public Camera getCamera(ViewportType targetViewport)
		{
			Viewport viewport = viewports_[targetViewport.val_];
			return viewport.camera_;
		}

		public void setCameraBounds(ViewportType vType, Math.AABBox bounds)
		{
			Viewport viewport = viewports_[vType.val_];
			Camera cam = viewport.camera_;

			cam.bounds_ = bounds;
			// Bounds narrower than the view field are widened evenly on both sides. For example,
			// bounds 300 wide with a 480-wide view field give xOffs 90, so l_ drops by 90 and r_
			// rises by 90, making them exactly 480 wide. Height is handled the same way with t_
			// and b_.
			if (bounds.width_ < cam.vField_.width_)
			{
				// set width to be wider. Center viewfield.
				float xOffs = cam.vField_.width_ - bounds.width_;
				xOffs *= 0.5f;
				
				// even if val goes negative it's fine
				cam.bounds_.l_ -= xOffs;
				cam.bounds_.r_ += xOffs;
			}

			// check if height is restrictive
			if (bounds.height_ < cam.vField_.height_)
			{
				// set height to be wider. Center viewfield.
				float yOffs = cam.vField_.height_ - bounds.height_;
				yOffs *= 0.5f;
				
				// even if val goes negative it's fine
				cam.bounds_.t_ -= yOffs;
				cam.bounds_.b_ += yOffs;
			}
			
			// readjust now that we've clamped
			cam.clampToBounds();
		}

		public bool isViewportVisible(ViewportType vType)
		{
			Viewport viewport = viewports_[vType.val_];
			return viewport.isVisible();
		}

		public bool isInsideViewport(Vector2 pos, ViewportType targetViewport)
		{
			// Only the viewport type's screen rectangle is tested; camera position plays no part.
			return targetViewport.dims_.containsPos(pos);
		}
		
		public bool isScreenPosInViewport(ViewportType targetViewport, Vector2 screenPos)
		{
			return (targetViewport.dims_.containsPos(screenPos));
		}
		
		public Vector2 toViewportSpace(Vector2 pos, ViewportType targetViewport)
		{
			Viewport dstViewport = viewports_[targetViewport.val_];
			// Removes the viewport's screen origin and adds the camera's view origin. With dims
			// top-left (100,0), view field top-left (50,20) and pos (130,40), the result is
			// (80,60). fromViewportSpace maps (80,60) back to (130,40).
			return pos - targetViewport.dims_.topLeft_ + dstViewport.camera_.vField_.topLeft_;
		}
		
		public Vector2 fromViewportSpace(Vector2 pos, ViewportType currentViewport)
		{
			Viewport currViewport = viewports_[currentViewport.val_];
			return pos + (currentViewport.dims_.topLeft_ - currViewport.camera_.vField_.topLeft_);
		}
	}
}
