/*
 * Builds a clickable UI button from four scene objects (default, hover, pressed, disabled) stacked
 * at the same position, plus an InteractiveObject registered with InputMgr that routes pointer
 * events to the private onBtn handlers. Two constructors take a graphic for each state and build
 * the scene objects directly. Every other constructor computes or takes a shape and goes through
 * construct, which draws backgrounds around a cloned label. The handlers swap which scene object
 * is visible and fire the caller's callbacks only while active_ is set. setVisible and setActive
 * together decide whether the default or disabled look shows and whether input is registered at
 * all.
 */
using UnityEngine;
using System;
using Limbo;
using Collision;
using Math;
using Gfx;
using Scene;
using Input;
using Util;

namespace Game {
    public class Button : IButton, IFadableObject, IFreeable {
        public static readonly Color BG_COLOR = ColorUtil.DarkenedCopy(Base.SHIELD_GREEN, 0.95f);
        /// <summary>
        /// The disabled fill is darker and premultiplied at 0.35 alpha, and it is paired with a
        /// near-black border.
        /// </summary>
        public static readonly Color BG_COLOR_DISABLED = ColorUtil.CreatePreMultipliedColor(ColorUtil.DarkenedCopy(Base.SHIELD_GREEN, 0.75f), 0.35f);

        public static readonly Color BORDER_COLOR = Base.SHIELD_GREEN;
        public static readonly Color BORDER_COLOR_DISABLED = ColorUtil.LightenedCopy(ColorUtil.BLACK, 0.1f);
        public static readonly float BORDER_LINE_WIDTH = 1.0f;

        /// <summary>
        /// Used as the fill for both the hover and pressed backgrounds in construct, so those two
        /// states look identical when a background is drawn.
        /// </summary>
        public static readonly Color HOVER_COLOR = ColorUtil.CreatePreMultipliedColor(Base.SHIELD_GREEN, 0.15f);

        public static readonly int DEFAULT_TXT_FONT_SIZE = 12;
        public static readonly Color DEFAULT_TXT_COLOR = Base.SHIELD_GREEN;

        /// <summary>
        /// Shared by every instance as a scratch shape. The box-based paths and the width/height
        /// constructor reset it to the button's box just before handing it on, so its contents are
        /// only meaningful right after a reset.
        /// </summary>
        private static readonly CollisionPoly BtnShape = new CollisionPoly(Vector2Util.ZERO, Vector2Util.ZERO); // NOTE: This is cached data, be sure to call reset() before using

        /// <summary>
        /// Centre position taken from the shape or the pos argument. It is read before construct
        /// moves the shape to the origin, and all four scene objects are created at it.
        /// </summary>
        private Vector2 btnPos_;
        private float btnWidth_;
        private float btnHeight_;
        /// <summary>
        /// World-space box kept in step by move. moveTo measures from its center, and getBounds
        /// returns it.
        /// </summary>
        private AABBox btnBounds_;

        /// <summary>
        /// Only one of these four is visible at a time; which one depends on active_, visible_ and
        /// the last pointer event.
        /// </summary>
        private GraphicSceneObject disabled_;
        private GraphicSceneObject default_;
        private GraphicSceneObject hover_;
        private GraphicSceneObject pressed_;

        private Action onClick_;
        private Action onHover_;
        private Action onOut_;

        /// <summary>
        /// Registered with InputMgr while the button is visible; its callbacks are the onBtn
        /// handlers below.
        /// </summary>
        private InteractiveObject interactiveObj_;

        /// <summary>
        /// Every construction path sets visible_ to true and active_ starts true, so a new button
        /// shows its default look.
        /// </summary>
        private bool visible_;
        private bool active_ = true;

        public Button(Vector2 pos, string text, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick) : this(pos, text, sceneType, zGroup, zIndex, inputGroups, onClick, null, null) {
        }

        public Button(Vector2 pos, string text, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick, Action onHover) : this(pos, text, sceneType, zGroup, zIndex, inputGroups, onClick, onHover, null) {
        }

        /// <summary>
        /// Sizes the box to the rendered text rather than taking one from the caller.
        /// </summary>
        public Button(Vector2 pos, string text, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick, Action onHover, Action onOut) {
            Text txtGfx = new Text(text, FontMgr.RECKENER, DEFAULT_TXT_FONT_SIZE, DEFAULT_TXT_COLOR, TextAlignment.Center);

            // Y move to approximately fix rendering being off by a pixel
            txtGfx.move(Vector2Util.UNIT_Y);

            // Adds four units of horizontal padding, and one unit to the height before rounding
            // up. For a 40x10 text at (100, 50), halfWidth is 22 and halfHeight is ceil(11) * 0.5
            // = 5.5, giving x from 78 to 122 and y from 44.5 to 55.5.
            float halfWidth = (txtGfx.width_ + 4.0f) * 0.5f;
            float halfHeight = Mathf.Ceil(txtGfx.height_ + 1.0f) * 0.5f;
            AABBox dims = new AABBox(pos.x - halfWidth, pos.x + halfWidth, pos.y - halfHeight, pos.y + halfHeight);

            construct(dims, txtGfx, sceneType, zGroup, zIndex, inputGroups, onClick, onHover, onOut);

            // construct works on a clone of the content, so the temporary Text can be freed here.
            txtGfx.free();
        }

        public Button(CollisionShape shape, Graphic content, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick) : this(shape, content, sceneType, zGroup, zIndex, inputGroups, onClick, null, null) {
        }

        public Button(CollisionShape shape, Graphic content, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick, Action onHover) : this(shape, content, sceneType, zGroup, zIndex, inputGroups, onClick, onHover, null) {
        }

        /// <summary>
        /// Shape variant that always draws the background.
        /// </summary>
        public Button(CollisionShape shape, Graphic content, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick, Action onHover, Action onOut) {
            construct(shape, content, true, sceneType, zGroup, zIndex, inputGroups, onClick, onHover, onOut);
        }

        public Button(CollisionShape shape, Graphic content, bool showBg, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick) : this(shape, content, showBg, sceneType, zGroup, zIndex, inputGroups, onClick, null, null) {
        }

        public Button(CollisionShape shape, Graphic content, bool showBg, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick, Action onHover) : this(shape, content, showBg, sceneType, zGroup, zIndex, inputGroups, onClick, onHover, null) {
        }

        public Button(CollisionShape shape, Graphic content, bool showBg, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick, Action onHover, Action onOut) {
            construct(shape, content, showBg, sceneType, zGroup, zIndex, inputGroups, onClick, onHover, onOut);
        }

        public Button(Vector2 pos, Graphic content, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick) : this(pos, content, sceneType, zGroup, zIndex, inputGroups, onClick, null, null) {
        }

        public Button(Vector2 pos, Graphic content, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick, Action onHover) : this(pos, content, sceneType, zGroup, zIndex, inputGroups, onClick, onHover, null) {
        }

        /// <summary>
        /// The box matches the content size exactly, centred on pos, with no padding.
        /// </summary>
        public Button(Vector2 pos, Graphic content, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick, Action onHover, Action onOut) {
            float halfWidth = content.width_ * 0.5f;
            float halfHeight = content.height_ * 0.5f;
            AABBox dims = new AABBox(pos.x - halfWidth, pos.x + halfWidth, pos.y - halfHeight, pos.y + halfHeight);

            construct(dims, content, sceneType, zGroup, zIndex, inputGroups, onClick, onHover, onOut);
        }

        public Button(AABBox dims, Graphic content, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick) : this(dims, content, sceneType, zGroup, zIndex, inputGroups, onClick, null, null) {
        }

        public Button(AABBox dims, Graphic content, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick, Action onHover) : this(dims, content, sceneType, zGroup, zIndex, inputGroups, onClick, onHover, null) {
        }

        public Button(AABBox dims, Graphic content, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick, Action onHover, Action onOut) : this(dims, content, true, sceneType, zGroup, zIndex, inputGroups, onClick, onHover, onOut) {
        }

        public Button(AABBox dims, Graphic content, bool showBg, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick) : this(dims, content, showBg, sceneType, zGroup, zIndex, inputGroups, onClick, null, null) {
        }

        public Button(AABBox dims, Graphic content, bool showBg, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick, Action onHover) : this(dims, content, showBg, sceneType, zGroup, zIndex, inputGroups, onClick, onHover, null) {
        }

        public Button(AABBox dims, Graphic content, bool showBg, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick, Action onHover, Action onOut) {
            construct(dims, content, showBg, sceneType, zGroup, zIndex, inputGroups, onClick, onHover, onOut);
        }

        public Button(AABBox dims, string text, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick) : this(dims, text, sceneType, zGroup, zIndex, inputGroups, onClick, null, null) {
        }

        public Button(AABBox dims, string text, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick, Action onHover) : this(dims, text, sceneType, zGroup, zIndex, inputGroups, onClick, onHover, null) {
        }

        /// <summary>
        /// Uses the caller's box as-is instead of sizing it to the text, and nudges the label 1.5
        /// units instead of 1.
        /// </summary>
        public Button(AABBox dims, string text, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick, Action onHover, Action onOut) {
            Graphic txtGfx = new Text(text, FontMgr.RECKENER, DEFAULT_TXT_FONT_SIZE, DEFAULT_TXT_COLOR, TextAlignment.Center);

            // Y move to approximately fix rendering being off by a pixel
            txtGfx.move(Vector2Util.UNIT_Y * 1.5f);

            construct(dims, txtGfx, sceneType, zGroup, zIndex, inputGroups, onClick, onHover, onOut);

            txtGfx.free();
        }

        public Button(Vector2 pos, int width, int height, Graphic defaultGfx, Graphic hoverGfx, Graphic pressedGfx, Graphic disabledGfx, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick) : this(pos, width, height, defaultGfx, hoverGfx, pressedGfx, disabledGfx, sceneType, zGroup, zIndex, inputGroups, onClick, null, null) {
        }

        public Button(Vector2 pos, int width, int height, Graphic defaultGfx, Graphic hoverGfx, Graphic pressedGfx, Graphic disabledGfx, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick, Action onHover) : this(pos, width, height, defaultGfx, hoverGfx, pressedGfx, disabledGfx, sceneType, zGroup, zIndex, inputGroups, onClick, onHover, null) {
        }

        /// <summary>
        /// Takes a caller-supplied graphic for each state and skips construct, so no background is
        /// drawn and no label is cloned.
        /// </summary>
        public Button(Vector2 pos, int width, int height, Graphic defaultGfx, Graphic hoverGfx, Graphic pressedGfx, Graphic disabledGfx, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick, Action onHover, Action onOut) {
            btnPos_.x = pos.x;
            btnPos_.y = pos.y;

            default_ = new GraphicSceneObject(defaultGfx, sceneType, pos, zGroup, zIndex);
            hover_ = new GraphicSceneObject(hoverGfx, sceneType, pos, zGroup, zIndex);
            pressed_ = new GraphicSceneObject(pressedGfx, sceneType, pos, zGroup, zIndex);
            disabled_ = new GraphicSceneObject(disabledGfx, sceneType, pos, zGroup, zIndex);

            SceneMgr.Instance.addSceneObject(default_);
            SceneMgr.Instance.addSceneObject(hover_);
            SceneMgr.Instance.addSceneObject(pressed_);
            SceneMgr.Instance.addSceneObject(disabled_);

            hover_.setVisible(false);
            pressed_.setVisible(false);
            disabled_.setVisible(false);

            visible_ = true;

            onClick_ = onClick;
            onHover_ = onHover;
            onOut_ = onOut;

            btnWidth_ = width;
            btnHeight_ = height;

            // The left and bottom edges snap down to whole units while the graphics stay at the
            // unrounded pos. For pos (10.5, 20) with width 7 and height 5, l = floor(7.0) = 7 and
            // b = floor(17.5) = 17, so the bounds span 7 to 14 and 17 to 22.
            float l = pos.x - btnWidth_*0.5f;
            float b = pos.y - btnHeight_*0.5f;

            b = Mathf.Floor(b);
            l = Mathf.Floor(l);

            btnBounds_ = new AABBox(l, l + btnWidth_, b, b + btnHeight_);

            // NOTE: Up/Rollout and Down/Press pairs are assumed to be the same (this is purely to ensure expected behavior by using the same method name in our event handler)
            BtnShape.reset(l, l + btnWidth_, b, b + btnHeight_);
            // The hit area is the shared BtnShape, just reset to the same rounded box as
            // btnBounds_.
            interactiveObj_ = new InteractiveObject(BtnShape, sceneType, zGroup, zIndex, inputGroups, false, onBtnClick, onBtnHover, onBtnOut, onBtnDown, onBtnOut, onBtnDown, onBtnOut);
            InputMgr.Instance.addInteractiveObject(interactiveObj_);
        }

        public Button(CollisionShape shape, Graphic defaultGfx, Graphic hoverGfx, Graphic pressedGfx, Graphic disabledGfx, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick) : this(shape, defaultGfx, hoverGfx, pressedGfx, disabledGfx, sceneType, zGroup, zIndex, inputGroups, onClick, null, null) {
        }

        public Button(CollisionShape shape, Graphic defaultGfx, Graphic hoverGfx, Graphic pressedGfx, Graphic disabledGfx, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick, Action onHover) : this(shape, defaultGfx, hoverGfx, pressedGfx, disabledGfx, sceneType, zGroup, zIndex, inputGroups, onClick, onHover, null) {
        }

        /// <summary>
        /// Takes its position from the shape and passes the shape to InteractiveObject without
        /// moving it.
        /// </summary>
        public Button(CollisionShape shape, Graphic defaultGfx, Graphic hoverGfx, Graphic pressedGfx, Graphic disabledGfx, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick, Action onHover, Action onOut) {
            btnPos_ = shape.getPosition();

            default_ = new GraphicSceneObject(defaultGfx, sceneType, btnPos_, zGroup, zIndex);
            hover_ = new GraphicSceneObject(hoverGfx, sceneType, btnPos_, zGroup, zIndex);
            pressed_ = new GraphicSceneObject(pressedGfx, sceneType, btnPos_, zGroup, zIndex);
            disabled_ = new GraphicSceneObject(disabledGfx, sceneType, btnPos_, zGroup, zIndex);

            SceneMgr.Instance.addSceneObject(default_);
            SceneMgr.Instance.addSceneObject(hover_);
            SceneMgr.Instance.addSceneObject(pressed_);
            SceneMgr.Instance.addSceneObject(disabled_);

            hover_.setVisible(false);
            pressed_.setVisible(false);
            disabled_.setVisible(false);

            visible_ = true;

            onClick_ = onClick;
            onHover_ = onHover;
            onOut_ = onOut;

            btnBounds_ = shape.getBounds();
            // Width and height are rounded down to an even whole number: a bounds width of 45
            // gives floor(22.5) * 2 = 44.
            btnWidth_ = (Mathf.FloorToInt((float)btnBounds_.width_ * 0.5f)) * 2;
            btnHeight_ = (Mathf.FloorToInt((float)btnBounds_.height_ * 0.5f)) * 2;

            // NOTE: Up/Rollout and Down/Press pairs are assumed to be the same (this is purely to ensure expected behavior by using the same method name in our event handler)
            interactiveObj_ = new InteractiveObject(shape, sceneType, zGroup, zIndex, inputGroups, false, onBtnClick, onBtnHover, onBtnOut, onBtnDown, onBtnOut, onBtnDown, onBtnOut);
            InputMgr.Instance.addInteractiveObject(interactiveObj_);
        }

        /// <summary>
        /// Defaults showBg to true for the box-based paths.
        /// </summary>
        private void construct(AABBox dims, Graphic content, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick, Action onHover, Action onOut) {
            construct(dims, content, true, sceneType, zGroup, zIndex, inputGroups, onClick, onHover, onOut);
        }

        private void construct(AABBox dims, Graphic content, bool showBg, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick, Action onHover, Action onOut) {
            // Loads the box into the shared BtnShape so the rest of setup can treat it as a
            // CollisionShape.
            BtnShape.reset(dims.l_, dims.r_, dims.t_, dims.b_);
            construct(BtnShape, content, showBg, sceneType, zGroup, zIndex, inputGroups, onClick, onHover, onOut);
        }

        /// <summary>
        /// Shared setup for label-plus-background buttons. The caller's content is cloned, so the
        /// caller may free its own graphic once this returns.
        /// </summary>
        private void construct(CollisionShape shape, Graphic content, bool showBg, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick, Action onHover, Action onOut) {
            Graphic label = content.Clone() as Graphic;

            btnPos_ = shape.getPosition();

            // The backgrounds are drawn from the shape while it sits at the origin, so they come
            // out in local coordinates and are then placed at btnPos_ by their scene objects.
            shape.moveTo(Vector2Util.ZERO);

            // Each state graphic is a composite of its own background and the shared label.
            if (showBg) {
                Graphic bg = GameUtil.DrawUtil.toGraphic(shape, BORDER_COLOR, BORDER_LINE_WIDTH, BG_COLOR);
                Graphic bgHover = GameUtil.DrawUtil.toGraphic(shape, BORDER_COLOR, BORDER_LINE_WIDTH, HOVER_COLOR);
                Graphic bgClick = GameUtil.DrawUtil.toGraphic(shape, BORDER_COLOR, BORDER_LINE_WIDTH, HOVER_COLOR);
                Graphic bgDisabled = GameUtil.DrawUtil.toGraphic(shape, BORDER_COLOR_DISABLED, BORDER_LINE_WIDTH, BG_COLOR_DISABLED);
                Graphic defaultGfx = new Graphic(new Graphic[] { bg, label });
                Graphic hoverGfx = new Graphic(new Graphic[] { bgHover, label });
                Graphic pressedGfx = new Graphic(new Graphic[] { bgClick, label });
                Graphic disabledGfx = new Graphic(new Graphic[] { bgDisabled, label });

                // The intermediate graphics are freed once the composites exist, and the
                // composites once the scene objects exist; the fields keep only the scene objects.
                bg.free();
                bgHover.free();
                bgClick.free();
                bgDisabled.free();

                default_ = new GraphicSceneObject(defaultGfx, sceneType, btnPos_, zGroup, zIndex);
                hover_ = new GraphicSceneObject(hoverGfx, sceneType, btnPos_, zGroup, zIndex);
                pressed_ = new GraphicSceneObject(pressedGfx, sceneType, btnPos_, zGroup, zIndex);
                disabled_ = new GraphicSceneObject(disabledGfx, sceneType, btnPos_, zGroup, zIndex);

                defaultGfx.free();
                hoverGfx.free();
                pressedGfx.free();
                disabledGfx.free();
            } else {
                default_ = new GraphicSceneObject(label, sceneType, btnPos_, zGroup, zIndex);
                hover_ = new GraphicSceneObject(label, sceneType, btnPos_, zGroup, zIndex);
                pressed_ = new GraphicSceneObject(label, sceneType, btnPos_, zGroup, zIndex);
                disabled_ = new GraphicSceneObject(label, sceneType, btnPos_, zGroup, zIndex);
            }

            // Puts the shape back so the bounds and the InteractiveObject see it at the button's
            // real position.
            shape.moveTo(btnPos_);

            SceneMgr.Instance.addSceneObject(default_);
            SceneMgr.Instance.addSceneObject(hover_);
            SceneMgr.Instance.addSceneObject(pressed_);
            SceneMgr.Instance.addSceneObject(disabled_);

            // Only the default look starts visible.
            hover_.setVisible(false);
            pressed_.setVisible(false);
            disabled_.setVisible(false);

            visible_ = true;

            onClick_ = onClick;
            onHover_ = onHover;
            onOut_ = onOut;

            btnBounds_ = shape.getBounds();
            // Same even rounding as the explicit-graphics constructor.
            btnWidth_ = (Mathf.FloorToInt((float)btnBounds_.width_ * 0.5f)) * 2;
            btnHeight_ = (Mathf.FloorToInt((float)btnBounds_.height_ * 0.5f)) * 2;

            // NOTE: Up/Rollout and Down/Press pairs are assumed to be the same (this is purely to ensure expected behavior by using the same method name in our event handler)
            interactiveObj_ = new InteractiveObject(shape, sceneType, zGroup, zIndex, inputGroups, false, onBtnClick, onBtnHover, onBtnOut, onBtnDown, onBtnOut, onBtnDown, onBtnOut);
            InputMgr.Instance.addInteractiveObject(interactiveObj_);

            // The label is freed last, after every scene object that uses it has been created.
            label.free();
        }

        /// <summary>
        /// Restores the default look, then fires onClick_. Ignored while inactive, so a disabled
        /// button never fires its callback.
        /// </summary>
        private void onBtnClick() {
            if (active_) {
                default_.setVisible(true);
                hover_.setVisible(false);
                pressed_.setVisible(false);

                if (onClick_ != null) {
                    onClick_();
                }
            }
        }

        /// <summary>
        /// Shows the hover look and fires onHover_, only while active.
        /// </summary>
        private void onBtnHover() {
            if (active_) {
                default_.setVisible(false);
                hover_.setVisible(true);
                pressed_.setVisible(false);

                if (onHover_ != null) {
                    onHover_();
                }
            }
        }

        /// <summary>
        /// Pressing only changes the look; there is no caller callback for it.
        /// </summary>
        private void onBtnDown() {
            if (active_) {
                default_.setVisible(false);
                hover_.setVisible(false);
                pressed_.setVisible(true);
            }
        }

        /// <summary>
        /// Passed to InteractiveObject in three slots, so each of those events restores the default
        /// look and fires onOut_.
        /// </summary>
        private void onBtnOut() {
            if (active_) {
                default_.setVisible(true);
                hover_.setVisible(false);
                pressed_.setVisible(false);

                if (onOut_ != null) {
                    onOut_();
                }
            }
        }

        /// <summary>
        /// Even-rounded sizes fixed at construction in most paths; move does not update them.
        /// </summary>
        public float width_ { get { return btnWidth_; } }
        public float height_ { get { return btnHeight_; } }

        /// <summary>
        /// Switches between the disabled and default looks, and visible_ decides whether the chosen
        /// one actually shows, so a hidden button stays hidden. Hover and pressed are cleared
        /// either way, and a call with the current value does nothing.
        /// </summary>
        public void setActive(bool active) {
            if (active != active_) {
                if (active) {
                    disabled_.setVisible(false);
                    default_.setVisible(visible_);
                    hover_.setVisible(false);
                    pressed_.setVisible(false);
                } else {
                    disabled_.setVisible(visible_);
                    default_.setVisible(false);
                    hover_.setVisible(false);
                    pressed_.setVisible(false);
                }

                active_ = active;
            }
        }

        /// <summary>
        /// Showing restores the default or disabled look depending on active_ and registers input
        /// again. Hiding clears all four looks and unregisters, so a hidden button gets no pointer
        /// events. The guard prevents adding or removing the same InteractiveObject twice.
        /// </summary>
        public void setVisible(bool visible) {
            if (visible_ != visible) {
                visible_ = visible;

                if (visible) {
                    if (active_) {
                        default_.setVisible(true);
                    } else {
                        disabled_.setVisible(true);
                    }
                    InputMgr.Instance.addInteractiveObject(interactiveObj_);
                } else {
                    disabled_.setVisible(false);
                    default_.setVisible(false);
                    hover_.setVisible(false);
                    pressed_.setVisible(false);
                    InputMgr.Instance.removeInteractiveObject(interactiveObj_);
                }
            }
        }

        public bool isVisible() {
            return visible_;
        }

        public void setOnClick(Action onClick) {
            onClick_ = onClick;
        }

        /// <summary>
        /// Moves every look, the bounds and the hit area by the same delta so they stay aligned.
        /// </summary>
        public void move(Vector2 dist) {
            default_.move(dist);
            hover_.move(dist);
            pressed_.move(dist);
            disabled_.move(dist);

            btnBounds_.move(dist);

            interactiveObj_.move(dist);
        }

        /// <summary>
        /// Turns a target for the bounds center into a delta: a center of (50, 50) moved to (80,
        /// 40) shifts everything by (30, -10).
        /// </summary>
        public void moveTo(Vector2 pos) {
            move(pos - btnBounds_.center_);
        }

        /// <summary>
        /// Reads the default scene object's position; for the width/height constructor this is the
        /// unrounded pos, not the bounds center.
        /// </summary>
        public Vector2 getPosition() {
            return default_.getPosition();
        }

        public AABBox getBounds() {
            return btnBounds_;
        }

        public void setZGroup(ZGroup zGroup) {
            default_.setZGroup(zGroup);
            hover_.setZGroup(zGroup);
            pressed_.setZGroup(zGroup);
            disabled_.setZGroup(zGroup);
            interactiveObj_.setZGroup(zGroup);
        }

        public void setZIndex(int z) {
            default_.setZIndex(z);
            hover_.setZIndex(z);
            pressed_.setZIndex(z);
            disabled_.setZIndex(z);
            interactiveObj_.setZIndex(z);
        }

        public void setInputGroups(uint inputGroups) {
            interactiveObj_.setInputGroups(inputGroups);
        }

        /// <summary>
        /// Applied to every look so a fade holds across state changes; getAlpha reads only the
        /// default one.
        /// </summary>
        public void setAlpha(float alpha) {
            default_.setAlpha(alpha);
            hover_.setAlpha(alpha);
            pressed_.setAlpha(alpha);
            disabled_.setAlpha(alpha);
        }

        public float getAlpha() {
            return default_.getAlpha();
        }

        /// <summary>
        /// Frees all four scene objects and unregisters input.
        /// </summary>
        public void free() {
            default_.free();
            hover_.free();
            pressed_.free();
            disabled_.free();

            InputMgr.Instance.removeInteractiveObject(interactiveObj_);
        }
    }
}
