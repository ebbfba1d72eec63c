/*
 * Shows a fading overlay window above a base. The constructor uses WindowUtil to place a text
 * description and background art relative to the base's bounds within the info display, adds both
 * at zero alpha and registers two input regions. update fades them in, and doneUpdating stays
 * false until close hides the images and unregisters the regions. free releases the images and the
 * regions.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using Collision;
using Gfx;
using Input;
using Math;
using Scene;
using Util;

using UnityEngine;

#endregion // Using Directives

namespace Game {

	public class BaseInfoWindow : IUIUpdatedConditional, IUpdatedConditional, IUIHoverListener, IUpdated, IFreeable {
		// Member Variables

		private Base		base_;
		/// <summary>
		/// True from construction until the first close; it makes close run only once and tells the
		/// updater, through doneUpdating, when to drop the window.
		/// </summary>
		private bool		open_;

		private	GraphicSceneObject	descObj_;

		private InteractiveObject	wndInterObj_;
		private InteractiveObject	screenInterObj_;

		/// <summary>
		/// Index 0 is the background, and update reads its alpha as the current fade level for
		/// every image.
		/// </summary>
		private List<GraphicSceneObject>	imgs_ = new List<GraphicSceneObject>();

		public BaseInfoWindow(Base baseRef) {
			open_ = true;

			base_ = baseRef;

			Graphic wndDesc = CreateBaseDescription( baseRef);

			Vector2		useLocation = new Vector2();
			AABBox		windowBounds = new AABBox();

			AABBox baseBounds = baseRef.shape_.getBounds();
			AABBox screenBounds = Game.GetInfoDisplayBounds();
			AABBox wndDescBounds = wndDesc.getBounds();

			// The description's right and bottom edges serve as its width and height, measured
			// from its local origin.
			float textWidth = wndDescBounds.r_;
			float textHeight = wndDescBounds.b_;

			WindowUtil.GetWindowBounds( baseBounds, textWidth, textHeight, screenBounds, WindowPositions.TOP, ref useLocation, ref windowBounds);

			Graphic wndBgArt = WindowUtil.CreateAnchoredWindowBgArt( useLocation, windowBounds);

			Vector2				wndDescPos = new Vector2( windowBounds.l_ + WindowUtil.BORDER, windowBounds.t_ + WindowUtil.BORDER + WindowUtil.BORDER);
			GraphicSceneObject	wndBgObj = new GraphicSceneObject( wndBgArt, SceneType.OVERLAY);
			descObj_	=  new GraphicSceneObject( wndDesc, SceneType.OVERLAY, wndDescPos);

			SceneMgr.Instance.addSceneObject( wndBgObj);
			SceneMgr.Instance.addSceneObject( descObj_);

			imgs_.Add( wndBgObj);
			imgs_.Add( descObj_);

			CollisionPoly	screenPoly = new CollisionPoly( screenBounds);
			CollisionPoly	wndPoly = new CollisionPoly( windowBounds);

			// This region spans the whole info display and has close as its callback, while the
			// window's own region below gets only the hover callbacks.
			screenInterObj_ = new InteractiveObject( screenPoly, SceneType.OVERLAY, ZGroup.DEFAULT, 0, InputGroup.GAMEPLAY.flag_, true, close);
			wndInterObj_ =  new InteractiveObject( wndPoly, SceneType.OVERLAY, ZGroup.DEFAULT, 0, InputGroup.GAMEPLAY.flag_, true, null, onHover, onHoverOut);

			InputMgr.Instance.addInteractiveObject( screenInterObj_);
			InputMgr.Instance.addInteractiveObject( wndInterObj_);

			wndDescPos.x = windowBounds.center_.x;
			wndDescPos.y = windowBounds.b_;

			for (int ii = imgs_.Count, jj = 0; jj < ii; ++jj) {
				GraphicSceneObject obj = imgs_[jj];
				obj.setAlpha( 0.0f);
			}

			wndDesc.free();
			wndBgArt.free();
		}

		private static Graphic CreateBaseDescription( Base baseRef) {
			Vector2	offset = new Vector2();
			Text	desc = new Text( "Space Colony", FontMgr.DROID_BOLD, 12, ColorUtil.LIGHT_BLUE, TextAlignment.Left);

			offset.y += desc.height_;

			return desc;
		}

		public void update( float elapsedTime) {
			GraphicSceneObject obj = imgs_[0];
			float alpha = obj.getAlpha();
			float newAlpha;

			// Alpha rises by elapsedTime / FADE_IN_TIME each frame, so a climb from 0 reaches the
			// WINDOW_ALPHA cap after WINDOW_ALPHA × FADE_IN_TIME seconds and then holds there.
			float deltaUnits = elapsedTime / WindowUtil.FADE_IN_TIME;
			newAlpha = alpha + deltaUnits;

			if (newAlpha > WindowUtil.WINDOW_ALPHA) {
				newAlpha = WindowUtil.WINDOW_ALPHA;
			}

			for (int ii = imgs_.Count, jj = 0; jj < ii; ++jj) {
				obj = imgs_[jj];
				obj.setAlpha( newAlpha);
			}
		}

		public bool doneUpdating() {
			return !open_;
		}

		private void onBuild() {
			Game game = GameMgr.Instance.getGame();

			uint workerCost = base_.getWorkerCost();
			bool canPay = game.canPay( workerCost);

			if (canPay) {
				game.removeMinerals( workerCost);

				base_.createWorker();

				Graphic wndDesc = CreateBaseDescription( base_);
				descObj_.setGraphic( wndDesc);
				wndDesc.free();
			}
		}

		private void onHover() {
		}

		private void onHoverOut() {
		}

		/// <summary>
		/// Guarded by open_, so repeated calls do nothing; the images are only hidden here and stay
		/// allocated until free.
		/// </summary>
		public void close() {
			if (open_) {
				open_ = false;

				for (int ii = imgs_.Count, jj = 0; jj < ii; ++jj) {
					GraphicSceneObject obj = imgs_[jj];
					obj.setVisible( false);
				}

				InputMgr.Instance.removeInteractiveObject( screenInterObj_);
				InputMgr.Instance.removeInteractiveObject( wndInterObj_);
			}
		}

		public void fakeHover( Vector2 pos) {
		}

		/// <summary>
		/// Releases the images and both input regions whether or not close ran; only the base
		/// reference is cleared, and only while the window is still open.
		/// </summary>
		public void free() {
			if (open_) {
				base_ = null;
			}

			ListUtil.ClearAndFree( imgs_);

			wndInterObj_.free();
			screenInterObj_.free();
		}
	}
}
