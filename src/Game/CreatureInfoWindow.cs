using UnityEngine;
using System;
using System.Collections.Generic;

using Collision;
using Gfx;
using Input;
using Math;
using Scene;
using Util;

namespace Game {
	/// <summary>
	/// Creature info window
	/// Window which shows creature descriptions
	/// </summary>
	public class CreatureInfoWindow : IUIUpdatedConditional, IUIHoverListener, IFreeable {
		/// <summary>
		/// The bounds of the window to clip to.
		/// </summary>
		private AABBox bounds_;
		
		/// <summary>
		/// The bounds of the description's textart.
		/// </summary>
		private AABBox descBounds_;
		
		/// <summary>
		/// The bounds of the anchor to determin placement.
		/// </summary>
		private AABBox anchorBounds_;
		
		/// <summary>
		/// The creature button this window is associated with.
		/// Is null for window spawned by death.
		/// </summary>
		private CreatureButton creatureBtn_;
		
		/// <summary>
		/// bgObj_ - The scene object for the window background.
		/// descObj_ - The scenecontrol object for the description text.
		/// </summary>
		private GraphicSceneObject bgObj_;
		/// <summary>
		/// Built once from the descriptions; only the background art is rebuilt as the anchor
		/// moves.
		/// </summary>
		private GraphicSceneObject descObj_;
		/// <summary>
		/// screenInterObj_ - The interactive object for capturing clicks to the screen that are beyond the window.
		/// wndInterObj_ - The interactive object for capturing clicks within the window.
		/// </summary>
		private InteractiveObject screenInterObj_;
		private InteractiveObject wndInterObj_;
		
		/// <summary>
		/// open_ - Whether the window is currently open or not.
		/// hovering_ - whether the mouse is currently hovering over the window or not.
		/// hoverAlpha_ - the alpha of the window when hovered
		/// maxAlpha_ - the max alpha of the window (when not hovered)
		/// </summary>
		private bool open_ = true;
		/// <summary>
		/// fakeHovering_ is set by fakeHover and is never cleared in this class.
		/// </summary>
		private bool hovering_, fakeHovering_;
		private float hoverAlpha_;
		private float maxAlpha_;
	    
		public CreatureInfoWindow(List<Description> descriptions, SceneType sceneType, AABBox anchorBounds, AABBox bounds) {
			bounds_ = bounds;
			anchorBounds_ = anchorBounds;
			
			// descBounds_ sets the window size, and the text is later shifted so its top-left
			// lands inside the border.
			Graphic descGfx = CreateCreatureDescriptionGfx(descriptions, ref descBounds_);
			
			// place the window above the anchor
			AABBox aBounds = new AABBox();
			Vector2 anchorOffset = new Vector2();
			WindowUtil.GetWindowBounds(anchorBounds_, descBounds_.width_, descBounds_.height_,
				bounds,   WindowPositions.TOP, ref anchorOffset, ref aBounds);
			VectorArt wndArt = WindowUtil.CreateAnchoredWindowBgArt(anchorOffset, aBounds);
			
			// Moves the text's own top-left corner onto the window's inner top-left, allowing for
			// side and top borders.
			Vector2 pos = new Vector2(aBounds.l_ - descBounds_.l_ + WindowUtil.BORDER, aBounds.t_ - descBounds_.t_ + WindowUtil.TOP_BORDER);
			descGfx.moveTo(pos);
			
			bgObj_ = new GraphicSceneObject(wndArt, sceneType, ZGroup.OVERLAY);
			descObj_ = new GraphicSceneObject(descGfx, sceneType, ZGroup.OVERLAY);
			
			SceneMgr.Instance.addSceneObject(bgObj_);
			SceneMgr.Instance.addSceneObject(descObj_);
			
			CollisionPoly screenShape = new CollisionPoly(bounds);
			
			// A full-screen input shape that closes the window on any click.
			screenInterObj_ = new InteractiveObject(screenShape, sceneType, ZGroup.DEFAULT, 0, InputGroup.GAMEPLAY.flag_, true, close);

			//click on the screen to close
			InputMgr.Instance.addInteractiveObject(screenInterObj_);
			
			bgObj_.setAlpha(0); descObj_.setAlpha(0);
			
			// we're now per-frame copying anything we need, no need to keep them in memory
			descGfx.free();
			wndArt.free();
			
			// set alpha values
			maxAlpha_ = WindowUtil.WINDOW_ALPHA;
			hoverAlpha_ = WindowUtil.HOVER_ALPHA;
		}
		
		/// <summary>
		/// Window anchored below a creature button; it follows the button while the button shifts
		/// and closes when it fades out.
		/// </summary>
		public CreatureInfoWindow(CreatureButton creatureBtn, AABBox bounds) {
			creatureBtn_ = creatureBtn;
			bounds_ = bounds;
			
			anchorBounds_ = creatureBtn.getBounds();
			
			List<Description> descriptions = creatureBtn.getDescriptions();
			Graphic descGfx = CreateCreatureDescriptionGfx(descriptions, ref descBounds_);
			
			// place the window below the creature button
			AABBox aBounds = new AABBox();
			Vector2 anchorOffset = new Vector2();
			WindowUtil.GetWindowBounds(anchorBounds_, descBounds_.width_, descBounds_.height_,
				bounds,   WindowPositions.BOTTOM, ref anchorOffset, ref aBounds);
			VectorArt wndArt = WindowUtil.CreateAnchoredWindowBgArt(anchorOffset, aBounds);
			
			Vector2 pos = new Vector2(aBounds.l_ - descBounds_.l_ + WindowUtil.BORDER, aBounds.t_ - descBounds_.t_ + WindowUtil.TOP_BORDER);
			descGfx.moveTo(pos);
			
			bgObj_ = new GraphicSceneObject(wndArt, SceneType.OVERLAY, ZGroup.OVERLAY);
			descObj_ = new GraphicSceneObject(descGfx, SceneType.OVERLAY, ZGroup.OVERLAY);
			
			SceneMgr.Instance.addSceneObject(bgObj_);
			SceneMgr.Instance.addSceneObject(descObj_);
			
			CollisionPoly wndShape = new CollisionPoly(aBounds);
			CollisionPoly screenShape = new CollisionPoly(bounds);
			
			screenInterObj_ = new InteractiveObject(screenShape, SceneType.OVERLAY, ZGroup.OVERLAY, 0,
				InputGroup.GAMEPLAY.flag_, true, close);
			wndInterObj_ = new InteractiveObject(wndShape, SceneType.OVERLAY, ZGroup.OVERLAY, 0,
				InputGroup.GAMEPLAY.flag_, true, null, onHover, onHoverOut);
	
			//click on the window to close, while hoving to keep it open
			InputMgr.Instance.addInteractiveObject(screenInterObj_);
			InputMgr.Instance.addInteractiveObject(wndInterObj_);
			
			bgObj_.setAlpha(0); descObj_.setAlpha(0);
			
			// we're now per-frame copying anything we need, no need to keep them in memory
			descGfx.free();
			wndArt.free();
			
			// A button already fading out closes the window at once, so it only ever fades out.
			if(creatureBtn_.fadingOut()) {
				close();
			}
			
			// set alpha values
			maxAlpha_ = WindowUtil.WINDOW_ALPHA;
			hoverAlpha_ = WindowUtil.HOVER_ALPHA;
		}
		
		/// <summary>
		/// No references to the user to close this window are stored, use close() to close safely.
		/// </summary>
		public CreatureInfoWindow() {
		}
		
		/// <summary>
		/// Description pre-processing method.
		/// Pads the label area and the width so the name fits.
		/// </summary>
		private static Graphic CreateCreatureDescriptionGfx(List<Description> descriptions, ref AABBox outBounds) {
			float nameWidth = 0;
			float labelWidth = 30;
			float valueWidth = 60;
			// Starts at 90 (30 label plus 60 value); labels wider than 30 widen the label column
			// and leave the value column at 60.
			float descWidth = valueWidth + labelWidth;
			
			// get the largest label width
			for(int i = 0, iend = descriptions.Count; i < iend; i++) {
				Description desc = descriptions[i];
				DescriptionType type = desc.getType();
				if(type != DescriptionType.DESCRIPTION && type != DescriptionType.NAME) {
					float lWidth = type.getLabelWidth();
					if(lWidth > labelWidth) {
						labelWidth = lWidth;
					}
				} else if(type == DescriptionType.NAME) {
					// we need to make sure the name fits in the top bar
					// make a text object and see how wide it is
					AABBox bounds = new AABBox();
					String text = desc.getDescription();
					// The name text is built only to measure it, then freed.
					Text name = UiMgr.CreateNameText(text, desc.getColor(), ref bounds);
					name.free();
					nameWidth = bounds.width_;
				}
			}
			// if width < labelWidth then pad it
			if(descWidth < (valueWidth + labelWidth)) {
				descWidth = valueWidth + labelWidth;
			}
			// if the name is too wide, then pad the entire window
			if(descWidth < nameWidth) {
				// A long name widens the whole window; the value column takes the extra room,
				// since it gets descWidth minus labelWidth.
				descWidth = nameWidth;
			}
			
			Graphic descGfx = UiMgr.CreateDescriptionGfx(descriptions, labelWidth, descWidth-labelWidth, ref outBounds);
			return descGfx;
		}
		
		public void update(float elapsedTime) {
			float alpha = bgObj_.getAlpha();
			float newAlpha;
			float deltaAlpha;
			
			if(open_) {
				if(hovering_ || fakeHovering_) {
					// we're at (or past) hover alpha, use the old fade rate
					if(alpha >= hoverAlpha_) {
						deltaAlpha = (maxAlpha_-hoverAlpha_)*elapsedTime/WindowUtil.HOVER_FADE_TIME;
						newAlpha = alpha - deltaAlpha;
						//make sure we don't overfade
						if(newAlpha < hoverAlpha_) {
							newAlpha = hoverAlpha_;
						}
					} else {
						// we're below hover alpha, use a normal fadein
						deltaAlpha = elapsedTime/WindowUtil.FADE_IN_TIME;
						newAlpha = alpha + deltaAlpha;
					}
				} else {
					// Not hovered, alpha only rises, by the slow hover rate once above hover
					// alpha, up to max alpha.
					if(alpha >= hoverAlpha_) {
						deltaAlpha = (maxAlpha_-hoverAlpha_)*elapsedTime/WindowUtil.HOVER_FADE_TIME;
					} else {
						deltaAlpha = elapsedTime/WindowUtil.FADE_IN_TIME;
					}
					newAlpha = alpha + deltaAlpha;
					if(newAlpha > maxAlpha_) {
						newAlpha = maxAlpha_;
					}
				}
			} else {
				// open_ is false
				deltaAlpha = elapsedTime/WindowUtil.FADE_OUT_TIME;
				newAlpha = alpha - deltaAlpha;
				// Clamped at 0 so doneUpdating's <= 0 test is met exactly.
				if(newAlpha < 0) {
					newAlpha = 0;
				}
			}
			
			// the creature button may be in the process of switching to a new part of the field
			// the anchor bounds for this window need to be updated accordingly
			if(creatureBtn_ != null) {
				anchorBounds_ = creatureBtn_.getBounds();
				
				// replace the old background vector art
				AABBox aBounds = new AABBox();
				Vector2 anchorOffset = new Vector2();
				WindowUtil.GetWindowBounds(anchorBounds_, descBounds_.width_, descBounds_.height_,
					bounds_,   WindowPositions.BOTTOM, ref anchorOffset, ref aBounds);
				VectorArt wndArt = WindowUtil.CreateAnchoredWindowBgArt(anchorOffset, aBounds);
				Vector2 pos = new Vector2(aBounds.l_ - descBounds_.l_ + WindowUtil.BORDER, aBounds.t_ - descBounds_.t_ + WindowUtil.TOP_BORDER);
				descObj_.moveTo(pos);
				// The background is rebuilt every frame around the button's current bounds, and
				// the text follows it.
				bgObj_.setGraphic(wndArt, false);
				wndArt.free();
				
				// when the button is fading out stop trying to anchor to it and start closing this window
				if(creatureBtn_.fadingOut()) {
					close();
				}
			}
			
			
			bgObj_.setAlpha(newAlpha);
			descObj_.setAlpha(newAlpha);
		}
		
		public bool doneUpdating() {
			// Done only after close() and a full fade-out, so the owner may free it then.
			return !open_ && bgObj_.getAlpha() <= 0;
		}
		
		// always let the user have the option of closing this
		public void close() {
			if(open_) {
				// Guarded by open_ so the unclick and the input removal run once, even when close
				// comes from both the button and the screen click.
				open_ = false;
				
				//clear the clicked button's highlighting
				if(creatureBtn_ != null) {
					// The reference is cleared after unclick so update stops re-anchoring and does
					// not close again.
					creatureBtn_.unclick();
					creatureBtn_ = null;
				}
				
				//close interobjects to prevent additional callbacks
				if(screenInterObj_ != null) {
					InputMgr.Instance.removeInteractiveObject(screenInterObj_	);
				}
				if(wndInterObj_ != null) {
					InputMgr.Instance.removeInteractiveObject(wndInterObj_);
				}
			}
		}
		
		private void onHover() {
			hovering_ = true;
		}
		
		private void onHoverOut() {
			hovering_ = false;
		}
		
		/// <summary>
		/// performs hover window stay open functionality
		/// if the point collides with this window's interobject, the window stays open
		/// this function is used when the mouse returns to the window
		/// pre: pos must be in screen coordinates
		/// </summary>
		public void fakeHover(Vector2 pos) {
			
			// The window may show in several viewports; the screen point is tested in each and one
			// hit is enough.
			List<ViewportType> viewports = SceneType.OVERLAY.getViewportTypes();
			for(int i = 0, iend = viewports.Count; i < iend; i++) {
				ViewportType viewport = viewports[i];
				
				Vector2 p = SceneMgr.Instance.toViewportSpace(pos, viewport);
				FakeHoverPoint.reset(p);

				if(wndInterObj_.collidesWithPoint(FakeHoverPoint)) {
					fakeHovering_ = true;
					break;
				}
			}
		}
		
		public void free() {
			bgObj_.free(); descObj_.free();
			if(screenInterObj_ != null) {
				screenInterObj_.free();
			}
			if(wndInterObj_ != null) {
				wndInterObj_.free();
			}
		}
		
		//CollisionPoint FakeHoverPoint has static scope to avoid its constant reallocation
		private static readonly CollisionPoint FakeHoverPoint = new CollisionPoint(Vector2Util.ZERO);
	}
	
}
