/*
 * Builds a modal overlay announcing an unlocked tower, fades it in and out, and reports when it
 * can be freed. The constructor stacks title, tower art, name, description and accept button
 * top-down by threading a running y through the init methods, then sizes a box to the widest
 * piece, centers it on the overlay viewport and registers the scene and input objects. update
 * moves alpha toward 1 while open and toward 0 after close(). doneUpdating turns true only after
 * close() and a full fade-out, and free() removes what the constructor registered.
 */
using Collision;
using Gfx;
using Input;
using Math;
using Scene;
using Sound;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Util;

namespace Game
{
	// Window that displays when you unlock a tower
	public class UnlockedWindow : IUIUpdatedConditional
	{
		public UnlockedWindow(TowerType towerType, Action onClick)
		{
			SoundMgr.Instance.stopAllInterruptableSounds();

			open_ = true;
			onClick_ = onClick;

			displayDims_ = ViewportType.OVERLAY.getDims();

			// Each init step adds its piece's height to y and returns the new y; x stays 0, so
			// pieces are centered on x = 0 until shifted by adjustment below.
			Vector2 pos = new Vector2();
			pos.y = WindowUtil.BORDER;
			pos = initTitle(pos);
			pos = initTowerGraphic(pos, towerType);
			pos = initTowerNameUi(pos, towerType);
			pos = initDescriptionUi(pos, towerType);
			pos = initButton(pos);

			// Get dims
			float maxWidth = 0;
			foreach (GraphicSceneObject gobj in gfxObjs_)
			{
				maxWidth = Mathf.Max(gobj.width_, maxWidth);
			}

			// Width is the widest piece plus BORDER on each side, so a 160-wide description gives
			// 180; height is the final y plus a bottom BORDER, the top one being the starting y.
			AABBox bgBounds = new AABBox(0, maxWidth + 2 * WindowUtil.BORDER, 0, pos.y + WindowUtil.BORDER);
			bgBounds.moveTo(displayDims_.center_);

			// Pieces were laid out from y = 0 downward around x = 0, so adding the box's center x
			// and top edge drops them into the centered box.
			Vector2 adjustment = new Vector2(bgBounds.center_.x, bgBounds.t_);

			GraphicSceneObject darkenBg = new GraphicSceneObject(WindowUtil.DARKENED_BG_ART, 
				SceneType.OVERLAY, ZGroup.OVERLAY);
			Graphic wndBgArt = WindowUtil.CreateWindowBgArt(bgBounds);
			GraphicSceneObject gameplay = new GraphicSceneObject(wndBgArt, SceneType.OVERLAY, ZGroup.OVERLAY);
			wndBgArt.free();

			SceneMgr.Instance.addSceneObject(darkenBg);
			SceneMgr.Instance.addSceneObject(gameplay);

			foreach (GraphicSceneObject gso in gfxObjs_)
			{
				gso.move(adjustment);
				SceneMgr.Instance.addSceneObject(gso);
			}

			acceptBtn_.move(adjustment);

			// Added after the shift loop so the dimmer and the box keep their own positions, yet
			// they still fade and get freed with the rest.
			gfxObjs_.Add(darkenBg);
			gfxObjs_.Add(gameplay);

			// -1 forces setAlpha to see a change; with alpha_ already 0, setAlpha(0) would skip
			// pushing 0 to the objects.
			alpha_ = -1;
			setAlpha(0.0f);

			displayDims_.dialate(10);
			bgBounds.dialate(1);

			// A click anywhere on the screen runs the same callback as the accept button, while a
			// second object over the window box runs an empty handler.
			bgClick_ = new InteractiveObject(
				new CollisionPoly(displayDims_),
				SceneType.OVERLAY, ZGroup.OVERLAY, 0,
				InputGroup.GAMEPLAY.flag_, false,
				onClick_);

			bgClickInterceptor_ = new InteractiveObject(new CollisionPoly(bgBounds),
				SceneType.OVERLAY, ZGroup.OVERLAY, 0,
				InputGroup.GAMEPLAY.flag_, false,
				onBackgroundClick);

			InputMgr.Instance.addInteractiveObject(bgClick_);
			InputMgr.Instance.addInteractiveObject(bgClickInterceptor_);

			SoundMgr.Instance.playSound(GameMgr.GetVictorySnd());

			InputMgr.Instance.addInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onBack);

			// Make the UI button the latest thing
			acceptBtn_.setZIndex(0);
		}

		#region Init

		/// <summary>
		/// Tower art shorter than this still reserves 30 units of height.
		/// </summary>
		private static readonly float MINIMUM_TOWER_HEIGHT = 30;
		private static readonly int TITLE_FONT_SIZE = 20;
		private static readonly float DESCRIPTION_WIDTH = 160;
		private static readonly AABBox TitleBounds = new AABBox();
		/// <summary>
		/// TitleBounds must stay declared above Title: static fields initialize in order, so
		/// CreateTitle's ref write would otherwise be overwritten by new AABBox().
		/// </summary>
		private static readonly Text Title = CreateTitle("UNLOCKED", Base.SHIELD_GREEN, ref TitleBounds);

		private static Text CreateTitle(string title, Color color, ref AABBox outBounds)
		{
			Text retVal = new Text(title, FontMgr.RECKENER, TITLE_FONT_SIZE, color, TextAlignment.Center);
			outBounds = retVal.getBounds();

			return retVal;
		}

		private Vector2 initTitle(Vector2 pos)
		{
			// Half the height before placing and half after centers the piece on pos and leaves y
			// at its bottom edge.
			pos.y += TitleBounds.height_ * 0.5f;
			gfxObjs_.Add(new GraphicSceneObject(Title, SceneType.OVERLAY, pos, ZGroup.OVERLAY));

			pos.y += TitleBounds.height_ * 0.5f;
			return pos;
		}

		private Vector2 initTowerGraphic(Vector2 pos, TowerType towerType)
		{
			Graphic gfx = towerType.getGraphic();
			float height = Mathf.Max(MINIMUM_TOWER_HEIGHT, gfx.height_);
			pos.y += height * 0.5f;
			gfxObjs_.Add(new GraphicSceneObject(gfx,
				SceneType.OVERLAY, pos, ZGroup.OVERLAY));
			pos.y += height * 0.5f;

			gfx.free();

			return pos;
		}

		private Vector2 initTowerNameUi(Vector2 pos, TowerType towerType)
		{
			AABBox bounds = new AABBox();
			Graphic gfx = UiMgr.CreateNameText(towerType.getDisplayName() + " Program",
				towerType.getColor(), TextAlignment.Center, ref bounds);

			pos.y += bounds.height_ * 0.5f;
			gfxObjs_.Add(new GraphicSceneObject(gfx, SceneType.OVERLAY, pos, ZGroup.OVERLAY));
			pos.y += bounds.height_ * 0.5f + 2.0f;

			gfx.free();

			return pos;
		}

		private Vector2 initDescriptionUi(Vector2 pos, TowerType towerType)
		{
			// Wrap width is 160 or the widest piece placed so far, whichever is larger.
			float maxWidth = DESCRIPTION_WIDTH;
			foreach (GraphicSceneObject gso in gfxObjs_)
			{
				maxWidth = Mathf.Max(gso.width_, maxWidth);
			}

			AABBox bounds = new AABBox();
			Graphic gfx = UiMgr.CreateDescriptionText(towerType.getDescriptionText(),
				maxWidth, ColorUtil.WHITE, TextAlignment.Center, ref bounds);

			pos.y += bounds.height_ * 0.5f;
			gfxObjs_.Add(new GraphicSceneObject(gfx, SceneType.OVERLAY, pos, ZGroup.OVERLAY));
			pos.y += bounds.height_ * 0.5f;

			gfx.free();

			return pos;
		}

		private Vector2 initButton(Vector2 pos)
		{
			// Half width is half the art plus 13, floored: a 40-wide graphic gives 33, so the box
			// spans -33 to 33 and is 24 tall.
			int wDiv2 = Mathf.FloorToInt(AcceptBtnGfx.width_ * 0.5f + 13);
			int hDiv2 = 12;

			AABBox btnBounds = new AABBox(-wDiv2, wDiv2, -hDiv2, hDiv2);
			acceptBtn_ = new Button(btnBounds, AcceptBtnGfx, SceneType.OVERLAY, ZGroup.OVERLAY, 0,
				InputGroup.GAMEPLAY.flag_,
				onAccept);

			pos.y += WindowUtil.BTN_SPACER + btnBounds.height_ * 0.5f;
			acceptBtn_.moveTo(pos);
			pos.y += btnBounds.height_ * 0.5f;

			return pos;
		}

		private static readonly Graphic AcceptBtnGfx = UiButton.CreateAcceptGraphic(8);
		#endregion

		#region update
		public void update(float elapsedTime)
		{
			if (open_)
			{
				// Alpha rises by elapsed time over FADE_IN_TIME, so from 0 it reaches 1 after 0.5
				// of elapsed time, and falls back over 0.15 after close(); setAlpha clamps any
				// overshoot.
				setAlpha(alpha_ + elapsedTime / WindowUtil.FADE_IN_TIME);
			}
			else
			{
				setAlpha(alpha_ - elapsedTime / WindowUtil.FADE_OUT_TIME);
			}
		}

		public bool doneUpdating()
		{
			return !open_ && alpha_ <= 1e-06f;
		}
		#endregion
		#region alpha
		private void setAlpha(float alpha)
		{
			alpha = Mathf.Clamp01(alpha);
			// Skipping unchanged values means a fully open window, clamped at 1 every frame, does
			// no per-object work.
			if (alpha_ != alpha)
			{
				alpha_ = alpha;
				foreach (GraphicSceneObject gso in gfxObjs_)
				{
					gso.setAlpha(alpha_);
				}
				acceptBtn_.setAlpha(alpha_);
			}
		}
		#endregion
		#region on click
		private void onBackgroundClick()
		{
			// Do nothing
		}
		#endregion
		#region closing

		private bool onBack(InputAction action, InputState state)
		{
			return false;
		}

		private void onAccept()
		{
			onClick_();
		}

		public void close()
		{
			open_ = false;
		}

		#endregion
		#region hover
		public void fakeHover(Vector2 pos)
		{
			// Do nothing!
		}
		#endregion
		#region freeing

		/// <summary>
		/// The listener is removed with the same action, state, group and handler it was added
		/// with; ClearAndFree also releases the dimmer and box objects.
		/// </summary>
		public void free()
		{
			InputMgr.Instance.removeInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onBack);

			ListUtil.ClearAndFree(gfxObjs_);

			acceptBtn_.free();
			bgClick_.free();
			bgClickInterceptor_.free();
		}
		#endregion

		#region fields
		private bool open_;
		private float alpha_;
		private Action onClick_;

		private Button acceptBtn_;
		private InteractiveObject bgClick_;
		private InteractiveObject bgClickInterceptor_;

		private AABBox displayDims_ = new AABBox();

		private List<GraphicSceneObject> gfxObjs_ = new List<GraphicSceneObject>();
		#endregion
	}
}
