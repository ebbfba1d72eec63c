/*
 * Shows a fading information window: a bordered background and a content graphic, placed relative
 * to an anchor point by an alignment, with an input hit area that tracks hovering. The window
 * fades in from zero after construction, dims to a lower alpha while the pointer or a fake hover
 * is over it, and fades out after close. doneUpdating reports when the fade-out has reached zero.
 * InfoWindowAlignment supplies the x and y multipliers that shift the window from its anchor.
 */
using System.Collections.Generic;
using UnityEngine;
using Gfx;
using GameUtil;
using Math;
using Scene;
using Input;
using Collision;

namespace Game {
    public class InfoWindow : IUIUpdatedConditional, IUIHoverListener {
        // Statics
        private static CollisionPoint FakeHoverPoint = new CollisionPoint(Vector2Util.ZERO);
        private static List<ViewportType> Viewports = new List<ViewportType>();

        // Constants
        internal static readonly float FADE_IN_TIME = 0.5f;
        internal static readonly float FADE_OUT_TIME = 1.5f;
        internal static readonly float FAST_FADE_OUT_TIME = 0.5f;

        // Members
        internal GraphicSceneObject bg_;
        internal GraphicSceneObject content_;
        internal Vector2 pos_ = new Vector2();
        private InteractiveObject interObj_;
        internal bool show_;
        internal int z_;
        internal SceneType sType_;
        internal InfoWindowAlignment alignment_;
        private bool hovering_;
        private bool fakeHovering_;
        private float hoverAlpha_;
        private float maxAlpha_;
        /***********************************************  CONSTRUCTORS ********************************************/

        public InfoWindow(Vector2 pos, Graphic content, SceneType sType) 
                : this(pos, content, sType, InfoWindowAlignment.CENTER, null, 0) {
            return;
        }

        public InfoWindow(Vector2 pos, Graphic content, SceneType sType, InfoWindowAlignment alignment) 
                : this(pos, content, sType, alignment, null, 0) {
            return;
        }

        public InfoWindow(Vector2 pos, Graphic content, SceneType sType, InfoWindowAlignment alignment, ZGroup zGroup) 
                : this(pos, content, sType, alignment, zGroup, 0) {
            return;
        }

        public InfoWindow(Vector2 pos, Graphic content, SceneType sType, InfoWindowAlignment alignment, ZGroup zGroup, int z) {
            // A null alignment falls back to CENTER.
            if (alignment == null) {
                alignment = InfoWindowAlignment.CENTER;
            }
            // Recksat info windows need to be moved up 2 units
            // to align properly with the tower menu 
            bool recksatWindow = false;
            if (content is Text) {
                Text t = (Text)content;
                Font f = t.getFont();
                recksatWindow = (f == FontMgr.RECKENER || f == FontMgr.RECKENER_BOLD);   
            }
            alignment_ = alignment;
            pos_.x = pos.x;
            pos_.y = pos.y;
            z_ = z;
            sType_ = sType;
            AABBox bounds = new AABBox(content.getBounds());
            // The background and hit box reach 5000 units past the content on each horizontal side
            // and WindowUtil.BORDER beyond it vertically.
            bounds.reset(bounds.l_-5000f, bounds.r_+5000f, bounds.t_-WindowUtil.BORDER, bounds.b_+WindowUtil.BORDER); 
            VectorArt bgGfx = new VectorArt(bounds.l_, bounds.r_, bounds.t_, bounds.b_, WindowUtil.BORDER_COLOR, WindowUtil.BORDER_LINE_WIDTH, WindowUtil.BG_COLOR);
            Vector2 newPos = new Vector2();
            // Offsets the anchor by the alignment multiplier times the background size and
            // subtracts the bounds center. An xMul of 0.5 moves the window right by half its
            // width, -0.5 moves it left, and 0 keeps it centered on pos.
            newPos.x = pos.x + alignment.xMul_*bgGfx.width_ - bounds.center_.x;
            newPos.y = pos.y + alignment.yMul_*bgGfx.height_ - bounds.center_.y;
            bg_ = new GraphicSceneObject(bgGfx, sType, newPos, zGroup, z);
            if (recksatWindow) {
                // The content is raised 2 units and newPos is restored before the hit area is
                // placed, so only the text moves and the collision box stays on the background.
                newPos.y += 2.0f;
                content_ = new GraphicSceneObject(content, sType, newPos, zGroup, z); 
                newPos.y -= 2.0f;
            } else {
                content_ = new GraphicSceneObject(content, sType, newPos, zGroup, z); 
            }
            bgGfx.free();
            SceneMgr.Instance.addSceneObject(bg_);
            SceneMgr.Instance.addSceneObject(content_);
            // The hit area is the widened bounds, moved to the same position as the background.
            CollisionPoly boundWindow = new CollisionPoly(bounds);
            boundWindow.move(newPos);
            InputGroup group = InputGroup.GAMEPLAY;
            interObj_ = new InteractiveObject(boundWindow, sType, zGroup, z, group.flag_, true, null, onHover, onHoverOut); 
            InputMgr.Instance.addInteractiveObject(interObj_);
            show_ = true;
            // Both start fully transparent, and update fades them in.
            bg_.setAlpha(0.0f);
            content_.setAlpha(0.0f);
            hovering_ = false;
            fakeHovering_ = false;
            maxAlpha_ = WindowUtil.WINDOW_ALPHA;
            hoverAlpha_ = WindowUtil.HOVER_ALPHA;
            return;
        }
        /************************************************ OPERATIONS ***********************************************/
        public void moveTo(Vector2 pos) {
            move(pos-pos_);
        }
        public void move(Vector2 dist) {
            bg_.move(dist);
            content_.move(dist);
            interObj_.move(dist);
            pos_ += dist;
        }

        public void update(float elapsedTime) {
            // Alpha is read back from bg_ each frame and content_ always gets the same value, so
            // the two fade together.
            float alpha = bg_.getAlpha();
            float newAlpha;
            float change;
            if (show_) {
                // While shown and hovered, alpha falls toward hoverAlpha_ at
                // (maxAlpha_-hoverAlpha_)/HOVER_FADE_TIME per second and stops there. A window
                // still below hoverAlpha_ keeps fading in even when hovered.
                if ((hovering_ || fakeHovering_) && alpha >= hoverAlpha_) {
                    change = (maxAlpha_-hoverAlpha_)*elapsedTime/WindowUtil.HOVER_FADE_TIME;
                    newAlpha = alpha - change;
                    if (newAlpha < hoverAlpha_) { newAlpha = hoverAlpha_; }
                } else {
                    // When not hovered, alpha above hoverAlpha_ rises back at the hover rate, and
                    // alpha below it fades in at 1/FADE_IN_TIME per second; both are capped at
                    // WINDOW_ALPHA.
                    if (alpha >= hoverAlpha_) {
                        change = (maxAlpha_-hoverAlpha_)*elapsedTime/WindowUtil.HOVER_FADE_TIME; 
                    } else {
                        change = elapsedTime/WindowUtil.FADE_IN_TIME;
                    }
                    newAlpha = alpha + change;
                }
            } else {
                // After close, alpha drops by elapsedTime/1.5 with no lower clamp; for example,
                // 0.1 s removes about 0.067. doneUpdating accepts any value at or below zero.
                change = elapsedTime/FADE_OUT_TIME;
                newAlpha = alpha - change;
            }
            if (newAlpha > WindowUtil.WINDOW_ALPHA) { newAlpha = WindowUtil.WINDOW_ALPHA; }
            bg_.setAlpha(newAlpha);
            content_.setAlpha(newAlpha);
            // A fake hover lasts for a single update, so fakeHover must be called again each frame
            // to keep the window dimmed.
            fakeHovering_ = false;
        }

        public bool doneUpdating() {
            // True only after close, once the fade-out has reached zero.
            return !show_ && bg_.getAlpha() <= 0;
        }

        public void speedUpClose() {
            return;
        }

        public void close() {
            if (show_) {
                show_ = false;
            }
        }

        private void onHover() { hovering_ = true; }

        private void onHoverOut() { hovering_ = false; }

        public void fakeHover(Vector2 pos) {
            // Converts pos into each viewport the scene type uses and stops at the first one whose
            // point hits the window.
            Viewports = sType_.getViewportTypes();
            foreach (ViewportType vType in Viewports) {
                Vector2 posPt = SceneMgr.Instance.toViewportSpace(pos, vType);
                FakeHoverPoint.reset(posPt);
                if (interObj_.collidesWithPoint(FakeHoverPoint)) {
                    fakeHovering_ = true;
                    break;
                }
            }
            Viewports.Clear();
        }
        /************************************************* MEMORY **************************************************/
        public void free() {
            bg_.free();
            content_.free();
            interObj_.free();
            hovering_ = false;
        }
    }

    /// <summary>
    /// The multipliers are fractions of the window size that shift it from its anchor. xMul &gt; 0
    /// counts as left-aligned and yMul &gt; 0 as top-aligned, matching the predicates below, and 0
    /// centers the window on that axis.
    /// </summary>
    public class InfoWindowAlignment {
        public static readonly InfoWindowAlignment CENTER = new InfoWindowAlignment(0,0);
        public static readonly InfoWindowAlignment TOP = new InfoWindowAlignment(0,0.5f);
        public static readonly InfoWindowAlignment TOP_LEFT = new InfoWindowAlignment(0.5f,0.5f);
        public static readonly InfoWindowAlignment TOP_RIGHT = new InfoWindowAlignment(-0.5f,0.5f);
        public static readonly InfoWindowAlignment BOTTOM = new InfoWindowAlignment(0,-0.5f);
        public static readonly InfoWindowAlignment BOTTOM_LEFT = new InfoWindowAlignment(0.5f,-0.5f);
        public static readonly InfoWindowAlignment BOTTOM_RIGHT = new InfoWindowAlignment(-0.5f,-0.5f);
        public static readonly InfoWindowAlignment LEFT = new InfoWindowAlignment(0.5f, 0);
        public static readonly InfoWindowAlignment RIGHT = new InfoWindowAlignment(-0.5f, 0);

        internal float xMul_;
        internal float yMul_;
        
        public InfoWindowAlignment(float xMul, float yMul) { 
            xMul_ = xMul;
            yMul_ = yMul;
        }

        public bool isBottomAligned() { return yMul_ < 0; }
        public bool isTopAligned() { return yMul_ > 0; }
        public bool isRightAligned() { return xMul_ < 0; }
        public bool isLeftAligned() { return xMul_ > 0; }
    }
}
