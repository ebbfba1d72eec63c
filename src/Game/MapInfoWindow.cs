/*
 * Builds an animated overlay placed at a map's position on the world map, in one of two variants.
 * The first constructor makes a disabled diamond button with a lock icon. The second makes a play
 * button, showing the ad-start graphic with a cost when ads are supported and the cost is
 * non-zero. Both start fully transparent. update raises alpha each frame until close() is called,
 * then lowers it. doneUpdating reports when alpha has reached zero, and the owner then calls free.
 */
using UnityEngine;
using System.Collections.Generic;

using Collision;
using Math;
using Scene;
using Gfx;
using Input;
using Util;

namespace Game
{
    public class MapInfoWindow : IUIUpdatedConditional, IUIHoverListener
    {
        /// <summary>
        /// Fading out takes the same duration as fading in.
        /// </summary>
        private static readonly float FADE_OUT_TIME = WindowUtil.FADE_IN_TIME;

        public static readonly int BTN_WIDTH = 45;
        public static readonly int BTN_HEIGHT = 45;
        /// <summary>
        /// Integer halves, so a width of 45 gives 22 and a width of 48 gives 24.
        /// </summary>
        public static readonly int BTN_HALF_WIDTH = BTN_WIDTH / 2;
        public static readonly int BTN_HALF_HEIGHT = BTN_HEIGHT / 2;

        /// <summary>
        /// The four points form a diamond: left, top, right and bottom tips around the origin.
        /// </summary>
        private static readonly List<Vector2> BUTTON_POINTS = ListUtil.Create(Vector2Util.NEG_UNIT_X * BTN_HALF_WIDTH,
                                                                              Vector2Util.UNIT_Y * BTN_HALF_HEIGHT,
                                                                              Vector2Util.UNIT_X * BTN_HALF_WIDTH,
                                                                              Vector2Util.NEG_UNIT_Y * BTN_HALF_HEIGHT);
        /// <summary>
        /// Static and shared by every window. Moving it for one window moves it for all.
        /// </summary>
        private static readonly CollisionShape BUTTON_SHAPE = new CollisionPoly(BUTTON_POINTS);

        public static readonly int AD_BTN_WIDTH = 48;
        public static readonly int AD_BTN_HEIGHT = 48;
        public static readonly int AD_BTN_HALF_WIDTH = AD_BTN_WIDTH / 2;
        public static readonly int AD_BTN_HALF_HEIGHT = AD_BTN_HEIGHT / 2;

        private static readonly List<Vector2> AD_BUTTON_POINTS = ListUtil.Create(Vector2Util.NEG_UNIT_X * AD_BTN_HALF_WIDTH,
                                                                                 Vector2Util.UNIT_Y * AD_BTN_HALF_HEIGHT,
                                                                                 Vector2Util.UNIT_X * AD_BTN_HALF_WIDTH,
                                                                                 Vector2Util.NEG_UNIT_Y * AD_BTN_HALF_HEIGHT);
        private static readonly CollisionShape AD_BUTTON_SHAPE = new CollisionPoly(AD_BUTTON_POINTS);

        /// <summary>
        /// The window's current anchor position. moveTo needs it to turn an absolute target into a
        /// relative move.
        /// </summary>
        private Vector2 pos_;

        private Button playBtn_ = null;
        private GraphicSceneObject bgObj_;

        private bool close_;

        public MapInfoWindow(AABBox anchorBounds, AABBox displayBounds)
        {
            pos_ = anchorBounds.center_;

            // set up the window bounds
            AABBox windowBounds;
            windowBounds = new AABBox();
            Vector2 anchorOffset;
            anchorOffset = new Vector2();
            WindowUtil.GetWindowBounds(anchorBounds,
                                       0,
                                       0,
                                       displayBounds,
                                       WindowPositions.VERTICAL,
                                       ref anchorOffset,
                                       ref windowBounds);


            // set up the button itself
            BUTTON_SHAPE.moveTo(anchorBounds.center_);

            VectorArt btnArt = new VectorArt(BUTTON_POINTS, Button.BORDER_COLOR_DISABLED, Button.BORDER_LINE_WIDTH, Button.BG_COLOR_DISABLED);

            Graphic lockGfx = UiButton.GetLockGfx();

            Graphic btnGfx = new Graphic(new Graphic[] { btnArt, lockGfx });

            // The locked variant draws into the MAP_BTN_ID group at int.MaxValue and has no play
            // button, so playBtn_ stays null.
            bgObj_ = new GraphicSceneObject(btnGfx, SceneType.WORLD_MAP, anchorBounds.center_, ZGroup.MAP_BTN_ID, int.MaxValue);
            SceneMgr.Instance.addSceneObject(bgObj_);

            btnArt.free();
            lockGfx.free();
            btnGfx.free();
            bgObj_.setAlpha(0);
            close_ = false;
        }

        public MapInfoWindow(AABBox anchorBounds, AABBox displayBounds, uint cost, System.Action onPlay)
        {
            pos_ = anchorBounds.center_;

            // set up the window bounds
            AABBox windowBounds;
            windowBounds = new AABBox();
            Vector2 anchorOffset;
            anchorOffset = new Vector2();
            WindowUtil.GetWindowBounds(anchorBounds,
                                       0,
                                       0,
                                       displayBounds,
                                       WindowPositions.VERTICAL,
                                       ref anchorOffset,
                                       ref windowBounds);

            // set up the button itself
            CollisionShape shapeCopy = AD_BUTTON_SHAPE;
            shapeCopy.moveTo(anchorBounds.center_);

            Graphic btnGfx;
            // The ad graphic is used only when both conditions hold. The cost text and a
            // half-scale wifi icon are each offset by half the other's width so they straddle the
            // centre above the button art.
            if (Glitch.EngineConstants.Instance.AD_SUPPORTED && cost > 0)
            {
                btnGfx = UiButton.CreateAdStartBtnGfx();
                btnGfx.move(Vector2Util.UNIT_Y * -4);
                Gfx.Text costText = new Text(cost.ToString(), FontMgr.RECKENER, 10, Base.SHIELD_GREEN);
                Gfx.Graphic wifiGfx = UiButton.GetWifiGfx();
                wifiGfx.setScale(0.5f);
                costText.moveTo(new Vector2(wifiGfx.width_ * 0.5f - 0.5f, 9.5f));
                wifiGfx.moveTo(new Vector2(-costText.width_ * 0.5f -2f, 8.75f));
                btnGfx.addGraphic(costText);
                btnGfx.addGraphic(wifiGfx);
                costText.free();
                wifiGfx.free();
            }
            else
            {
                btnGfx = UiButton.CreateStartBtnGfx();
            }
            // Both button graphics are nudged a quarter unit to the right.
            btnGfx.move(Vector2Util.UNIT_X * 0.25f);
            playBtn_ = new Button(shapeCopy, btnGfx, SceneType.WORLD_MAP, ZGroup.OVERLAY, int.MaxValue, InputGroup.WORLD_MAP.flag_, onPlay);

            btnGfx.free();

            // create gfx
            VectorArt bgArt = WindowUtil.CreateAnchoredWindowBgArt(anchorOffset, windowBounds);
            bgObj_ = new GraphicSceneObject(bgArt, SceneType.WORLD_MAP, ZGroup.OVERLAY);

            // free and skip adding to the scene
            bgArt.free();
            playBtn_.setAlpha(0);
            bgObj_.setAlpha(0);
            close_ = false;
        }

        public void moveTo(Vector2 pos)
        {
            // Converts the absolute target into a delta, so the button and the background keep
            // their relative offset.
            move(pos - pos_);
        }

        public void move(Vector2 dist)
        {
            pos_ += dist;

            if (playBtn_ != null)
            {
                playBtn_.move(dist);
            }
            bgObj_.move(dist);
        }

        /// <summary>
        /// Reads the current alpha back each frame and shifts it by elapsedTime divided by the fade
        /// time, so a full fade takes that many seconds. close_ decides the direction.
        /// </summary>
        public void update(float elapsedTime)
        {
            float endAlpha = bgObj_.getAlpha();
            if (close_)
            {
                endAlpha -= elapsedTime / FADE_OUT_TIME;
            }
            else
            {
                endAlpha += elapsedTime / WindowUtil.FADE_IN_TIME;
            }

            if (playBtn_ != null)
            {
                playBtn_.setAlpha(endAlpha);
            }
            bgObj_.setAlpha(endAlpha);
        }

        public bool doneUpdating()
        {
            // The window starts at alpha 0, so this returns true before the first update as well
            // as after a finished fade-out.
            return bgObj_.getAlpha() <= 0;
        }

        public void close()
        {
            close_ = true;
        }

        public void fakeHover(Vector2 pos)
        {
        }

        /// <summary>
        /// playBtn_ is null in the locked variant, so it is freed only when present.
        /// </summary>
        public void free()
        {
            bgObj_.free();
            if (playBtn_ != null)
            {
                playBtn_.free();
            }
        }
    }
}
