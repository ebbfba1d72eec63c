/*
 * Shows a modal end-of-game panel. Static fields build the title, the message lines, the signature
 * and the accept graphic once, record their bounds, and size a bordered background to fit them.
 * The constructor adds these as scene objects, stacks them vertically around a center point, and
 * adds an accept button, two do-nothing interactive areas and a BACK listener, all starting fully
 * transparent. update fades the window in while it is open and out after close; doneUpdating
 * reports when the fade-out is over, and free releases the scene objects, button, interactive
 * areas and listener.
 */
using System;
using System.Collections.Generic;

using Game;
using Collision;
using Gfx;
using Input;
using Math;
using Scene;
using Util;

using UnityEngine;

namespace Game
{
	public class EndGameWindow : IUIUpdatedConditional, IUIHoverListener
	{
		private static readonly int TITLE_FONT_SIZE = 24;
		private static readonly int FONT_SIZE = 10;
		private static readonly float TEXT_MAX_WIDTH = 320f;
		
		/// <summary>
		/// Each bounds field must be declared before the text that fills it by ref, and all of them
		/// before TOTAL_HEIGHT and TOTAL_WIDTH, because static initializers run in textual order.
		/// </summary>
		private static readonly AABBox TitleBounds = new AABBox();
		private static readonly Text Title = CreateTitle("SERVERS DEFENDED",
				TITLE_FONT_SIZE, ref TitleBounds);
		
		private static readonly AABBox TextBounds = new AABBox();
		private static readonly Text Text = CreateText("Congratulations!",
				FONT_SIZE + 1, ref TextBounds);
		
		private static readonly AABBox TextBounds2 = new AABBox();
		private static readonly Text Text2 = CreateText(
				"Please enjoy the remaining Challenge maps\n and Survival mode",
				FONT_SIZE, ref TextBounds2);
		
		private static readonly AABBox TextBounds3 = new AABBox();
		private static readonly Text Text3 = CreateText(
				"Thank you for playing!",
				FONT_SIZE, ref TextBounds3);
		
		private static readonly AABBox SignatureBounds = new AABBox();
		private static readonly Text Signature = CreateSignature(
				"                        -Bririnia",
				FONT_SIZE, ref SignatureBounds);
		
		private static readonly Graphic ACCEPT_GFX = UiButton.CreateAcceptGraphic(8);
		/// <summary>
		/// For example, an accept graphic 40 wide gives a half width of floor(20 + 13) = 33, making
		/// the button 66 wide.
		/// </summary>
		private static readonly int BUTTON_HALF_W = Mathf.FloorToInt(
				ACCEPT_GFX.width_*0.5f + 13);
		private static readonly int BUTTON_HALF_H = 12;
		private static readonly AABBox BUTTON_BOUNDS = new AABBox(
				-BUTTON_HALF_W, BUTTON_HALF_W, -BUTTON_HALF_H, BUTTON_HALF_H);
		
		/// <summary>
		/// The three SPACER gaps match the three spacer steps in the constructor's layout. When
		/// adding a line, update this sum, the width below and the layout together.
		/// </summary>
		private static readonly float TOTAL_HEIGHT =
				WindowUtil.BORDER + TitleBounds.height_ +
				WindowUtil.SPACER*3 + TextBounds.height_ +
                TextBounds2.height_ + TextBounds3.height_ +
				SignatureBounds.height_ + BUTTON_BOUNDS.height_ + WindowUtil.BORDER;
		/// <summary>
		/// The window is as wide as its widest item plus a border on each side.
		/// </summary>
		private static readonly float TOTAL_WIDTH =
				WindowUtil.BORDER + Mathf.Max(TitleBounds.width_,
				            Mathf.Max(TextBounds.width_, Mathf.Max(TextBounds2.width_,
				            Mathf.Max(TextBounds3.width_,
				            Mathf.Max(SignatureBounds.width_,
				            BUTTON_BOUNDS.width_))))) + WindowUtil.BORDER;
		private static readonly AABBox BG_DIMS = new AABBox(TOTAL_WIDTH,
		        TOTAL_HEIGHT, true);
		private static readonly Graphic BG_GFX = new VectorArt(BG_DIMS,
				WindowUtil.BORDER_COLOR,
				WindowUtil.BORDER_LINE_WIDTH, WindowUtil.BG_COLOR);
		
		private static Text CreateTitle(string title, int fontSize, ref AABBox outBounds)
		{
			// The title is uppercased before measuring, so its bounds match what is drawn.
			Text text = new Text(title.ToUpper(), FontMgr.RECKENER, fontSize,
					Base.SHIELD_GREEN, TextAlignment.Center, TEXT_MAX_WIDTH);
			outBounds = text.getBounds();
			return text;
		}
		
		private static Text CreateText(string text, int fontSize, ref AABBox outBounds)
		{
			Text t = new Text(text, FontMgr.DROID_MONO, fontSize,
					Base.SHIELD_GREEN, TextAlignment.Center, TEXT_MAX_WIDTH);
			outBounds = t.getBounds();
			return t;
		}

		/// <summary>
		/// Unlike CreateText, this passes no maximum width.
		/// </summary>
		private static Text CreateSignature(string text, int fontSize, ref AABBox outBounds)
		{
			Text t = new Text(text, FontMgr.DROID_MONO, fontSize,
					Base.SHIELD_GREEN, TextAlignment.Center);
			outBounds = t.getBounds();
			return t;
		}
		
		private void onAcceptClick()
		{
			close();
		}
		
		public EndGameWindow(Vector2 centerPos, SceneType sceneType,
				ZGroup zGroup, uint inputGroups)
		{
			open_ = true;
			inputGroups_ = inputGroups;
			
			GraphicSceneObject bgClickInterceptorSo = new GraphicSceneObject(
					WindowUtil.DARKENED_BG_ART, sceneType,
					centerPos, zGroup, 10);
			GraphicSceneObject bgSo = new GraphicSceneObject(BG_GFX, sceneType,
					centerPos, zGroup, 10);
			GraphicSceneObject titleSo = new GraphicSceneObject(Title,
					sceneType, zGroup, 10);
			GraphicSceneObject textSo = new GraphicSceneObject(Text,
					sceneType, zGroup, 10);
			GraphicSceneObject text2So = new GraphicSceneObject(Text2,
					sceneType, zGroup, 10);
			GraphicSceneObject text3So = new GraphicSceneObject(Text3,
					sceneType, zGroup, 10);
			GraphicSceneObject signatureSo = new GraphicSceneObject(Signature,
					sceneType, zGroup, 10);
			
			SceneMgr.Instance.addSceneObject(bgClickInterceptorSo);
			SceneMgr.Instance.addSceneObject(bgSo);
			SceneMgr.Instance.addSceneObject(titleSo);
			SceneMgr.Instance.addSceneObject(textSo);
			SceneMgr.Instance.addSceneObject(text2So);
			SceneMgr.Instance.addSceneObject(text3So);
			SceneMgr.Instance.addSceneObject(signatureSo);
			
			// The button is created at z-index 0 and raised to 10 after the interactive areas are
			// added.
			acceptBtn_ = new Button(BUTTON_BOUNDS, ACCEPT_GFX, sceneType,
					zGroup, 0, inputGroups, onAcceptClick);
			
			gfxObjs_.Add(bgClickInterceptorSo);
			gfxObjs_.Add(bgSo);
			gfxObjs_.Add(titleSo);
			gfxObjs_.Add(textSo);
			gfxObjs_.Add(text2So);
			gfxObjs_.Add(text3So);
			gfxObjs_.Add(signatureSo);
			
			Vector2 pos = centerPos;
			// Layout starts at the title's center, half its height inside the top border, measured
			// from the window center.
			pos += new Vector2(0, -TOTAL_HEIGHT*0.5f + WindowUtil.BORDER + TitleBounds.height_*0.5f);
			titleSo.moveTo(pos);
			
			titleSo.move(Vector2Util.UNIT_Y*2);
			
			// Each following item moves down by half the heights of the item above and of itself,
			// plus a spacer, with small fixed pixel adjustments.
			pos.y += (TitleBounds.height_+TextBounds.height_)*0.5f+WindowUtil.SPACER - 3;
			textSo.moveTo(pos);

			pos.y += (TextBounds.height_+TextBounds2.height_)*0.5f+WindowUtil.SPACER - 5;
			text2So.moveTo(pos);
			
			pos.y += (TextBounds2.height_+TextBounds3.height_)*0.5f+WindowUtil.SPACER + 5;
			text3So.moveTo(pos);
			
			pos.y += (TextBounds3.height_+SignatureBounds.height_)*0.5f;
			signatureSo.moveTo(pos);
			
			pos.y += SignatureBounds.height_*0.5f + BUTTON_BOUNDS.height_*0.5f + 3;
			acceptBtn_.moveTo(pos);
			
			// Setting -1 first makes setAlpha's change check pass, so every object is actually set
			// to 0 on creation.
			alpha_ = -1.0f;
			setAlpha(0.0f);
			
			// This area covers the background box grown by 1 and centered on the window.
			AABBox darkCollision = BG_DIMS;
			darkCollision.dialate(1);
			darkCollision.moveTo(centerPos);
			
			// This area covers the whole WINDOWS viewport grown by 10. Both areas use a do-nothing
			// callback.
			AABBox clickCollision = ViewportType.WINDOWS.getDims();
			clickCollision.dialate(10);
			bgClick_ = new InteractiveObject(new CollisionPoly(clickCollision),
					sceneType, zGroup, 10, inputGroups_, false, doNothing);
			bgClickInterceptor_ = new InteractiveObject(
					new CollisionPoly(darkCollision),
					sceneType, zGroup, 10, inputGroups_, false, doNothing);
			
			InputMgr.Instance.addInteractiveObject(bgClick_);
			InputMgr.Instance.addInteractiveObject(bgClickInterceptor_);
			acceptBtn_.setZIndex(10);
			
			// The BACK action gets a handler that does nothing and returns false.
			InputMgr.Instance.addInputActionListener(InputAction.BACK,
			        InputState.PRESSED, inputGroups_, doNothing);
		}
		
		public void close()
		{
			// This only starts the fade-out; the objects stay alive until free.
			open_ = false;
		}
		
		public void fakeHover(Vector2 pos)
		{
		}
		
		public void update(float elapsedTime)
		{
			if (open_)
			{
				// Alpha rises by elapsedTime/FADE_IN_TIME per update. For example, a FADE_IN_TIME
				// of 0.5 with 0.1 s frames reaches full opacity after 5 updates.
				setAlpha(alpha_ + elapsedTime/WindowUtil.FADE_IN_TIME);
			}
			else
			{
				setAlpha(alpha_ - elapsedTime/WindowUtil.FADE_OUT_TIME);
			}
		}
		
		public bool doneUpdating()
		{
			// This is true only after close has been called and the fade has reached zero.
			return !open_ && alpha_ <= 1e-06f;
		}
		
		private void setAlpha(float alpha)
		{
			// The value is clamped to [0, 1], and the objects are only updated when the value
			// actually changes.
			alpha = Mathf.Clamp01(alpha);
			
			if (alpha_ != alpha)
			{
				alpha_ = alpha;
				
				foreach (GraphicSceneObject sceneObj in gfxObjs_)
				{
					sceneObj.setAlpha(alpha_);
				}
				
				acceptBtn_.setAlpha(alpha_);
			}
		}
		
		public void free()
		{
			// The removal must pass the same action, state, groups and handler that the
			// constructor registered.
			InputMgr.Instance.removeInputActionListener(InputAction.BACK,
			        InputState.PRESSED, inputGroups_, doNothing);
			
			ListUtil.ClearAndFree(gfxObjs_);
			acceptBtn_.free();
			
			bgClick_.free();
			bgClickInterceptor_.free();
		}
		
		private void doNothing()
		{
		}
		
		/// <summary>
		/// This overload serves the BACK listener; the parameterless one serves the interactive
		/// areas.
		/// </summary>
		private bool doNothing(InputAction action, InputState state)
		{
			return false;
		}
		
		private bool open_;
		private float alpha_;
		
		private List<GraphicSceneObject> gfxObjs_ = new List<GraphicSceneObject>();
		private Button acceptBtn_;
		private uint inputGroups_;
		private InteractiveObject bgClick_;
		private InteractiveObject bgClickInterceptor_;
	}
}
