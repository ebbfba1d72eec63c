/*
 * Builds and runs the floating info panels for towers. There are previews of a tower type for
 * building, selecting or unlocking, and a panel for a placed tower with sell, upgrade and optional
 * extra buttons. Each static factory lays out a description graphic from CreateTowerDescriptionGfx
 * and sizes the window around it and its buttons via WindowUtil. It then registers a scene object,
 * interactive objects and input listeners, all starting at alpha 0. Each frame, update fades the
 * panel in, dims it while hovered, keeps tower buttons current and rebuilds the sell button when
 * the refund changes. close and open hide and re-show the same objects and registrations, and free
 * releases them.
 */
using System.Collections.Generic;
using UnityEngine;
using Input;
using Gfx;
using Scene;
using Util;
using Collision;
using Math;

namespace Game {
    /// <summary>
    /// Instances come only from the static factories. One instance can be closed and reopened
    /// repeatedly, because open and close are each guarded by open_.
    /// </summary>
    public class TowerInfoWindow : IUIUpdatedConditional, IUIHoverListener {
        /// <summary>
        /// Font size of the bracketed keyboard shortcut drawn at the description block's top-right
        /// corner.
        /// </summary>
        private static readonly int SHORTCUT_FONT_SIZE = 7;

        private static readonly string SELL_BTN_TXT = "SELL";

        private static readonly string UPGRADE_BTN_TXT = "UPGRADE";

        /// <summary>
        /// Single reusable point for fakeHover hit tests. It is reset to each viewport-space
        /// position instead of allocated per call, so every window shares it.
        /// </summary>
        private static readonly CollisionPoint FakeHoverPoint = new CollisionPoint(Vector2Util.ZERO);

        /// <summary>
        /// Scratch bounds that UiMgr.CreateNameText fills. Only its width_ is read, right after the
        /// call, to measure the tower name.
        /// </summary>
        private static AABBox Bounds = default(AABBox);

        /// <summary>
        /// Sell, upgrade and extra buttons are given these bounds, spanning -24..24 by -15..15
        /// around the button centre.
        /// </summary>
        private static readonly AABBox BUTTON_BOUNDS = GetButtonBounds();

        /// <summary>
        /// Unlock button bounds, -30..30 by -18..18, larger than BUTTON_BOUNDS to hold two text
        /// lines and the energy icon.
        /// </summary>
        private static readonly AABBox UNLOCK_BOUNDS = GetUnlockBounds();

        /// <summary>
        /// Endpoints of the one-pixel underline added to the sell button with non-touch input,
        /// relative to the button's graphic origin, both at y -1.25.
        /// </summary>
        private static readonly List<Vector2> SELL_BTN_UNDERLINE_POINT_LIST = ListUtil.Create<Vector2>(new Vector2(-7.875f, -1.25f), // left
                new Vector2(-4.375f, -1.25f)); // right

        /// <summary>
        /// Same kind of underline for the upgrade button, at a different x range.
        /// </summary>
        private static readonly List<Vector2> UPGRADE_BTN_UNDERLINE_POINT_LIST = ListUtil.Create<Vector2>(new Vector2(-14.75f, -1.25f), // left
                new Vector2(-11f, -1.25f)); // right

        /// <summary>
        /// Set only for windows of a placed tower; update reads its costs_ entry for the next
        /// level.
        /// </summary>
        private TowerType type_;

        /// <summary>
        /// Starts true so a new window is live at once. close clears it, and update, open and close
        /// all branch on it.
        /// </summary>
        private bool open_ = true;

        /// <summary>
        /// Every button the window shows; alpha, visibility and freeing apply to the whole list.
        /// update may swap the sell button inside it.
        /// </summary>
        private List<Button> btns_ = new List<Button>();
        /// <summary>
        /// Scene objects of the window. Index 0 is the background-plus-description graphic, and its
        /// alpha is the source value for the fade in update.
        /// </summary>
        private List<GraphicSceneObject> imgs_ = new List<GraphicSceneObject>();
        /// <summary>
        /// Handle into btns_ so update can enable or disable the upgrade button; null when none was
        /// created.
        /// </summary>
        private Button upgradeBtnRef_;
        /// <summary>
        /// Handle into btns_ so update can replace the sell button when the refund changes; null
        /// when none was created.
        /// </summary>
        private Button sellBtnRef_;

        /// <summary>
        /// Null for build, select and unlock windows. When set, it enables the per-frame button
        /// checks in update and select/unselect in open and close.
        /// </summary>
        private Tower tower_;
        /// <summary>
        /// Used for refund values and bound into the sell and upgrade callbacks.
        /// </summary>
        private TowerMgr towerMgr_;

        /// <summary>
        /// Window-sized hover area, present in every window and carrying only hover callbacks.
        /// </summary>
        private InteractiveObject wndInterObj_;
        /// <summary>
        /// Full-screen object whose callback is close. Build windows leave it null, so every use of
        /// it is null-checked.
        /// </summary>
        private InteractiveObject screenInterObj_;

        /// <summary>
        /// Set and cleared by the hover callbacks of wndInterObj_.
        /// </summary>
        private bool hovering_;

        /// <summary>
        /// Alpha the window settles at while hovered; update fades down to it from above.
        /// </summary>
        private float hoverAlpha_;
        /// <summary>
        /// Upper alpha limit. When it equals hoverAlpha_, as in tower windows, hovering produces no
        /// dimming because the fall rate becomes zero.
        /// </summary>
        private float maxAlpha_;

        /// <summary>
        /// One-frame flag set by fakeHover and cleared at the end of every update.
        /// </summary>
        private bool fakeHovering_;

        /// <summary>
        /// Records whether the sell shortcut listener was registered, so close, open and free add
        /// or remove it in pairs.
        /// </summary>
        private bool canSell_;
        /// <summary>
        /// Same pairing role for the upgrade shortcut listener; false unless the upgrade button was
        /// built.
        /// </summary>
        private bool canUpgrade_;

        /// <summary>
        /// Refund currently shown on the sell button; update compares it with the live refund to
        /// decide whether to rebuild.
        /// </summary>
        private float sellValue_;

        /// <summary>
        /// Private so only the static factories construct windows.
        /// </summary>
        private TowerInfoWindow() {
        }

        private static AABBox GetButtonBounds() {
            int w = 24;
            int h = 15;

            AABBox b = new AABBox(-w, w, -h, h);

            return b;
        }

        private static AABBox GetUnlockBounds() {
            int w = 30;
            int h = 18;

            AABBox b = new AABBox(-w, w, -h, h);

            return b;
        }

        /// <summary>
        /// Returns a clone of TowerMgr.UpgradeNoBlur at 0.9 alpha and 0.9 scale; the clone belongs
        /// to the caller.
        /// </summary>
        private static Graphic GetDarkUpgradeIcon() {
            Graphic g = TowerMgr.UpgradeNoBlur.Clone() as Graphic;
            g.setAlpha(0.9f);
            g.setScale(0.9f);

            return g;
        }

        /// <summary>
        /// Stacks the label and cost lines around the origin. The label moves toward -y by half the
        /// cost text's height minus 1, and the cost moves toward +y by half the label's height plus
        /// 1 and left by 7.5. This leaves room for the energy icon, placed right of centre by half
        /// the cost width plus 2. The parts are freed once combined, and the caller frees the
        /// returned graphic.
        /// </summary>
        private static Graphic GetUnlockButtonContent(TowerType type) {
            Text unlockTxt = new Text("UNLOCK FOR", FontMgr.RECKENER, Button.DEFAULT_TXT_FONT_SIZE, Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
            Text costTxt = new Text(type.getUnlockCost().ToString(), FontMgr.RECKENER, Button.DEFAULT_TXT_FONT_SIZE,
                Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
            Graphic energy = Energy.GetEnergyGfx();

            unlockTxt.move(Vector2Util.NEG_UNIT_Y * ((costTxt.height_ * 0.5f) - 1));
            costTxt.move((Vector2Util.UNIT_Y * ((unlockTxt.height_ * 0.5f) + 1)) + (Vector2Util.NEG_UNIT_X * 15) * 0.5f);
            energy.move((Vector2Util.UNIT_Y * (unlockTxt.height_ * 0.5f)) + (Vector2Util.UNIT_X * ((costTxt.width_ * 0.5f) + 2)));

            Graphic unlockBtnContent = new Graphic(unlockTxt, costTxt, energy);
            unlockTxt.free();
            costTxt.free();
            energy.free();

            return unlockBtnContent;
        }

        /// <summary>
        /// Builds the description block for a tower type at level lvl and reports its extent
        /// through outBounds. Widths are settled before layout: a scan of the descriptions sizes
        /// the label column and the overall width, then UiMgr lays them out with a value column of
        /// normalTextWidth minus labelWidth. minWidth lets callers force the block to be at least
        /// as wide as their buttons.
        /// </summary>
        public static Graphic CreateTowerDescriptionGfx(TowerType type, int lvl, float minWidth, IStat stats, bool built, bool canUpgrade, bool showCost,
                string shortcut, ref AABBox outBounds) {
            List<Description> descriptions = type.getDescriptions(lvl, built, stats);

            float nameWidth = 0;
            float minTextWidth = 60;
            float labelWidth = 40;
            float normalTextWidth = minTextWidth + labelWidth;

            // The cost line appears when showCost is set or whenever this level is free. It lists
            // this level's minerals, or Free, followed by each later level: costs 10, 20 and 30 on
            // a three-level type at lvl 0 give "10 / 20 / 30".
            TowerCost nextLvlCost = type.getCost(lvl);
            if (showCost || nextLvlCost.minerals_ == 0) {
                string txt = (nextLvlCost.minerals_ == 0) ? "Free" : nextLvlCost.minerals_.ToString();

                for (int i = lvl + 1; i < type.getLevelCount(); ++i) {
                    TowerCost cost = type.getCost(i);
                    txt += " / " + cost.getMineralCost();
                }

                descriptions.Add(new Description(DescriptionType.COST, txt));
            }

            // Cooldown is listed only for unbuilt previews and only when it is non-zero.
            if (!built && nextLvlCost.cooldown_ != 0) {
                descriptions.Add(new Description(DescriptionType.COOLDOWN, nextLvlCost.cooldown_ + " sec"));
            }

            // The starting width is 60 + 40 = 100. A DESCRIPTION entry sets it to 125, a NAME
            // entry records the measured name width, and any other entry can only widen the label
            // column.
            int size = descriptions.Count;
            for (int i = 0; i < size; ++i) {
                Description d = descriptions[i];
                DescriptionType dType = d.getType();

                if (dType == DescriptionType.DESCRIPTION) {
                    normalTextWidth = 125;
                } else if (dType == DescriptionType.NAME) {
                    string nameTxt = d.getDescription();
                    // The created name text is freed at once; only the measured width left in the
                    // shared Bounds is kept.
                    Text nameTxtGfx = UiMgr.CreateNameText(nameTxt, d.getColor(), ref Bounds);
                    nameTxtGfx.free();

                    //update max text width
                    nameWidth = Bounds.width_;
                } else {
                    float labelDiff = dType.getLabelWidth();
                    if (labelDiff > labelWidth) {
                        labelWidth = labelDiff;
                    }
                }
            }

            // Widening rules, in order: at least 60 of text beside the labels, at least the name
            // width, at least minWidth. With 55-wide labels, a 125 description width stays 125
            // because it exceeds 115; a 140-wide name then raises it to 140.
            if (normalTextWidth < minTextWidth + labelWidth) {
                normalTextWidth = minTextWidth + labelWidth;
            }

            if (normalTextWidth < nameWidth) {
                normalTextWidth = nameWidth;
            }

            if (normalTextWidth < minWidth) {
                normalTextWidth = minWidth;
            }

            // The label column is labelWidth wide and the value column takes the remainder of the
            // chosen width.
            Graphic result = UiMgr.CreateDescriptionGfx(descriptions, labelWidth, normalTextWidth - labelWidth, ref outBounds);

            /*
			Show shortcut for upgrade or sell if it's not touch input.
			*/
            if (!Glitch.EngineConstants.Instance.TOUCH_INPUT && shortcut != string.Empty) {
                // Drawn only with non-touch input and a non-empty shortcut. It is right-aligned at
                // the block's top-right corner and offset along +y by half its own height plus
                // 2.5.
                Text shortcutTxt = new Text("[" + shortcut + "]", FontMgr.DROID_BOLD, SHORTCUT_FONT_SIZE, ColorUtil.LightenedCopy(ColorUtil.LIGHT_BLUE, 0.6666667f),
                                            TextAlignment.Right);
                Vector2 shortcutTxtPos = outBounds.topRight_ + new Vector2(0, (shortcutTxt.height_ / 2f) + 2.5f);

                shortcutTxt.moveTo(shortcutTxtPos);

                result.addGraphic(shortcutTxt);
            }

            return result;
        }

        /// <summary>
        /// Unlock preview: level-0 description at default stats, plus an unlock button that runs
        /// onUnlock and is active only when unlockable. Everything lives in the WINDOWS scene under
        /// the RESEARCH input group. Hover dims the panel from full opacity down to WINDOW_ALPHA.
        /// </summary>
        public static TowerInfoWindow CreateUnlockInfoWindow(TowerType type, AABBox anchorBounds, AABBox bounds, bool unlockable,
                System.Action onUnlock) {
            TowerInfoWindow tow = new TowerInfoWindow();
            tow.hoverAlpha_ = WindowUtil.WINDOW_ALPHA;
            tow.maxAlpha_ = 1;

            Graphic unlockBtnContent = GetUnlockButtonContent(type);
            Button unlockBtn = new Button(UNLOCK_BOUNDS, unlockBtnContent, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.RESEARCH.flag_, onUnlock);
            // The unlock button's width is passed as minWidth, so the description is never
            // narrower than the button.
            float unlockWidth = unlockBtn.width_;

            unlockBtn.setActive(unlockable);

            AABBox descBounds = new AABBox();

            Graphic descriptionGfx = TowerInfoWindow.CreateTowerDescriptionGfx(type, 0, unlockWidth, StatSnapshot.DEFAULT_SNAPSHOT, false,
                                     false, true, string.Empty, ref descBounds);
            float infoWidth = descBounds.width_;
            float infoHeight = descBounds.height_;

            AABBox wndBounds = new AABBox();
            Vector2 wndAnchorPoint = new Vector2();
            // Height grows by a spacer and the button height below the description before
            // WindowUtil places the window vertically against anchorBounds within bounds.
            infoHeight += WindowUtil.BTN_SPACER;

            infoHeight += unlockBtn.height_;
            WindowUtil.GetWindowBounds(anchorBounds, infoWidth, infoHeight, bounds, WindowPositions.VERTICAL, ref wndAnchorPoint, ref wndBounds);

            Graphic bgGfx = WindowUtil.CreateAnchoredWindowBgArt(wndAnchorPoint, wndBounds);

            // Offsets the description so its own left and top edges land BORDER and TOP_BORDER
            // inside the window, independent of where its local origin lies.
            Vector2 bgTgtPos = new Vector2(wndBounds.l_ - descBounds.l_ + WindowUtil.BORDER, wndBounds.t_ - descBounds.t_ + WindowUtil.TOP_BORDER);

            descriptionGfx.moveTo(bgTgtPos);

            Graphic gfx = new Graphic(bgGfx, descriptionGfx);

            GraphicSceneObject gso = new GraphicSceneObject(gfx, SceneType.WINDOWS, ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(gso);
            tow.imgs_.Add(gso);

            // Centres the button horizontally and seats its bottom edge BORDER + 2 above the
            // window's bottom edge.
            Vector2 tgtPos = new Vector2(wndBounds.center_.x, wndBounds.b_ - unlockBtn.height_ / 2 - WindowUtil.BORDER - 2);

            unlockBtn.moveTo(tgtPos);
            unlockBtn.setZIndex(0);

            tow.btns_.Add(unlockBtn);

            // The full-screen object calls close. The window-sized one has no click callback, only
            // hover in and out.
            CollisionPoly co = new CollisionPoly(AABBox.UNLIMITED);
            CollisionPoly wndCo = new CollisionPoly(wndBounds);

            tow.screenInterObj_ = new InteractiveObject(co, SceneType.WINDOWS, ZGroup.OVERLAY, 0,
                    InputGroup.RESEARCH.flag_, true, tow.close);

            tow.wndInterObj_ = new InteractiveObject(wndCo, SceneType.WINDOWS, ZGroup.OVERLAY, 0,
                    InputGroup.RESEARCH.flag_, true, null, tow.onHover, tow.onHoverOut);

            InputMgr.Instance.addInteractiveObject(tow.screenInterObj_);
            InputMgr.Instance.addInteractiveObject(tow.wndInterObj_);

            // Everything starts fully transparent; update raises alpha on later frames.
            int size = tow.imgs_.Count;
            for (int i = 0; i < size; ++i) {
                GraphicSceneObject gfxSceneObj = tow.imgs_[i];
                gfxSceneObj.setAlpha(0f);
            }

            size = tow.btns_.Count;
            for (int i = 0; i < size; ++i) {
                Button btn = tow.btns_[i];
                btn.setAlpha(0f);
            }

            // Temporary graphics are released here; the window holds on to the scene object and
            // the button.
            descriptionGfx.free();
            bgGfx.free();
            gfx.free();

            unlockBtnContent.free();

            return tow;
        }

        /// <summary>
        /// Same layout as the unlock window without any button: level-0 description, vertical
        /// placement, a screen-wide close area and hover dimming from 1 to WINDOW_ALPHA.
        /// </summary>
        public static TowerInfoWindow CreateSelectInfoWindow(TowerType type, AABBox anchorBounds, AABBox bounds) {
            TowerInfoWindow tow = new TowerInfoWindow();
            tow.hoverAlpha_ = WindowUtil.WINDOW_ALPHA;
            tow.maxAlpha_ = 1;

            AABBox descBounds = new AABBox();
            Graphic descriptionGfx = TowerInfoWindow.CreateTowerDescriptionGfx(type, 0, 0f, StatSnapshot.DEFAULT_SNAPSHOT, false,
                                     false, true, string.Empty, ref descBounds);
            float infoWidth = descBounds.width_;
            float infoHeight = descBounds.height_;

            AABBox wndBounds = new AABBox();
            Vector2 wndAnchorPoint = new Vector2();

            WindowUtil.GetWindowBounds(anchorBounds, infoWidth, infoHeight, bounds, WindowPositions.VERTICAL, ref wndAnchorPoint, ref wndBounds);

            Graphic bgGfx = WindowUtil.CreateAnchoredWindowBgArt(wndAnchorPoint, wndBounds);

            Vector2 bgTgtPos = new Vector2(wndBounds.l_ - descBounds.l_ + WindowUtil.BORDER, wndBounds.t_ - descBounds.t_ + WindowUtil.TOP_BORDER);

            descriptionGfx.moveTo(bgTgtPos);

            Graphic gfx = new Graphic(bgGfx, descriptionGfx);

            GraphicSceneObject gso = new GraphicSceneObject(gfx, SceneType.WINDOWS, ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(gso);
            tow.imgs_.Add(gso);

            CollisionPoly co = new CollisionPoly(AABBox.UNLIMITED);
            CollisionPoly wndCo = new CollisionPoly(wndBounds);

            tow.screenInterObj_ = new InteractiveObject(co, SceneType.WINDOWS, ZGroup.OVERLAY, 0,
                    InputGroup.RESEARCH.flag_, true, tow.close);

            tow.wndInterObj_ = new InteractiveObject(wndCo, SceneType.WINDOWS, ZGroup.OVERLAY, 0,
                    InputGroup.RESEARCH.flag_, true, null, tow.onHover, tow.onHoverOut);

            InputMgr.Instance.addInteractiveObject(tow.screenInterObj_);
            InputMgr.Instance.addInteractiveObject(tow.wndInterObj_);

            int size = tow.imgs_.Count;
            for (int i = 0; i < size; ++i) {
                GraphicSceneObject gfxSceneObj = tow.imgs_[i];
                gfxSceneObj.setAlpha(0f);
            }

            size = tow.btns_.Count;
            for (int i = 0; i < size; ++i) {
                Button btn = tow.btns_[i];
                btn.setAlpha(0f);
            }

            descriptionGfx.free();
            bgGfx.free();
            gfx.free();

            return tow;
        }

        /// <summary>
        /// Build tooltip: the cost is shown only when free, and the keyboard shortcut is included.
        /// It is placed with WindowPositions.TOP in the OVERLAY scene under GAMEPLAY input. It has
        /// no screen-wide close object, so it closes only when close is called on it. Hover fades
        /// it from WINDOW_ALPHA down to HOVER_ALPHA.
        /// </summary>
        public static TowerInfoWindow CreateBuildInfoWindow(TowerType type, AABBox anchorBounds, AABBox bounds, string shortcut) {
            TowerInfoWindow buildInfo = new TowerInfoWindow();
            buildInfo.hoverAlpha_ = WindowUtil.HOVER_ALPHA;
            buildInfo.maxAlpha_ = WindowUtil.WINDOW_ALPHA;

            AABBox descBounds = new AABBox();
            Graphic descriptionGfx = TowerInfoWindow.CreateTowerDescriptionGfx(type, 0, 0f, StatSnapshot.DEFAULT_SNAPSHOT, false,
                                     false, false, shortcut, ref descBounds);
            float infoWidth = descBounds.width_;
            float infoHeight = descBounds.height_;

            AABBox wndBounds = new AABBox();
            Vector2 wndAnchorPoint = new Vector2();

            /*
			@if tooltips need to be aware of other tooltips when deciding
			where to position itself, need to stop using WindowPositions.TOP
			*/
            WindowUtil.GetWindowBounds(anchorBounds, infoWidth, infoHeight, bounds, WindowPositions.TOP, ref wndAnchorPoint, ref wndBounds);

            Graphic bgGfx = WindowUtil.CreateAnchoredWindowBgArt(wndAnchorPoint, wndBounds);

            Vector2 bgTgtPos = new Vector2(wndBounds.l_ - descBounds.l_ + WindowUtil.BORDER, wndBounds.t_ - descBounds.t_ + WindowUtil.TOP_BORDER);

            descriptionGfx.moveTo(bgTgtPos);

            Graphic gfx = new Graphic(bgGfx, descriptionGfx);

            GraphicSceneObject gso = new GraphicSceneObject(gfx, SceneType.OVERLAY, ZGroup.OVERLAY);
            buildInfo.imgs_.Add(gso);

            SceneMgr.Instance.addSceneObject(gso);

            // Grows the hover area by HOVER_BORDER on the left, right and top after the background
            // is drawn, so the pointer counts as hovering slightly outside the drawn window. The
            // bottom edge is unchanged.
            wndBounds.l_ -= WindowUtil.HOVER_BORDER;
            wndBounds.r_ += WindowUtil.HOVER_BORDER;
            wndBounds.t_ -= WindowUtil.HOVER_BORDER;

            CollisionPoly wndCo = new CollisionPoly(wndBounds);

            buildInfo.wndInterObj_ = new InteractiveObject(wndCo, SceneType.OVERLAY, ZGroup.OVERLAY, 0,
                    InputGroup.GAMEPLAY.flag_, true, null, buildInfo.onHover, buildInfo.onHoverOut);

            InputMgr.Instance.addInteractiveObject(buildInfo.wndInterObj_);

            int size = buildInfo.imgs_.Count;
            for (int i = 0; i < size; ++i) {
                GraphicSceneObject gfxSceneObj = buildInfo.imgs_[i];
                gfxSceneObj.setAlpha(0f);
            }

            size = buildInfo.btns_.Count;
            for (int i = 0; i < size; ++i) {
                Button btn = buildInfo.btns_[i];
                btn.setAlpha(0f);
            }

            descriptionGfx.free();
            bgGfx.free();
            gfx.free();

            return buildInfo;
        }

        /// <summary>
        /// Overload that supplies a throwaway out position and discards the side WindowUtil picks.
        /// </summary>
        public static TowerInfoWindow CreateTowerInfoWindow(Tower tower, TowerMgr towerMgr, UiMgr uiMgr, AABBox bounds, WindowPositions wndPositions) {
            WindowPositions position = WindowPositions.BOTTOM;
            return CreateTowerInfoWindow(tower, towerMgr, uiMgr, bounds, wndPositions, ref position);
        }

        /// <summary>
        /// Panel for a placed tower. Sell is offered when the tower reports it is sellable, and
        /// upgrade when the map allows upgrades and the tower is below its last configuration. The
        /// level's configuration may add an extra button. The button row width sets the minimum
        /// description width, the chosen window side comes back in outPosition, and shortcut and
        /// cancel listeners are registered alongside the interactive objects.
        /// </summary>
        public static TowerInfoWindow CreateTowerInfoWindow(Tower tower, TowerMgr towerMgr, UiMgr uiMgr, AABBox bounds, WindowPositions wndPositions,
                ref WindowPositions outPosition) {
            TowerInfoWindow info = new TowerInfoWindow();
            info.type_ = tower.type_;
            info.tower_ = tower;
            info.towerMgr_ = towerMgr;
            info.hoverAlpha_ = WindowUtil.WINDOW_ALPHA;
            info.maxAlpha_ = WindowUtil.WINDOW_ALPHA;
            info.canSell_ = tower.isSellable();

            GameMap gameMap = GameMgr.Instance.getGameMap();

            bool canUpgrade = gameMap.canUpgrade();

            AABBox wndBounds = new AABBox();
            Vector2 wndAnchorPoint = new Vector2();

            AABBox anchorBounds = tower.getAnchorBounds();

            TowerConfiguration config = tower.type_.configs_[tower.lvl_];

            Button sellButton = null;
            Button upgradeButton = null;

            // May be null; every later use checks for it.
            Button extraInfoWndBtn = config.getExtraInfoWndBtn(tower, BUTTON_BOUNDS);

            if (info.canSell_) {
                // Refund is captured so update can notice when it changes and rebuild the button.
                info.sellValue_ = towerMgr.getRefundValue(tower);

                Text sellText = new Text(SELL_BTN_TXT, FontMgr.RECKENER, Button.DEFAULT_TXT_FONT_SIZE - 2, Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
                Text sellValueText = new Text(info.sellValue_.ToString(), FontMgr.RECKENER_BOLD, Button.DEFAULT_TXT_FONT_SIZE, Button.DEFAULT_TXT_COLOR,
                                              TextAlignment.Center);

                // Two-line layout: the label shifts by 1.75 minus half the value's height, and the
                // value by 1.25 plus half the label's height, so the pair straddles the button
                // centre.
                sellText.move(Vector2Util.UNIT_Y * (1.75f - sellValueText.height_ * 0.5f));
                sellValueText.move(Vector2Util.UNIT_Y * (1.25f + sellText.height_ * 0.5f));

                Graphic sellGfx;
                // The underline is added only with non-touch input, the same condition under which
                // descriptions show keyboard shortcuts.
                if (Glitch.EngineConstants.Instance.TOUCH_INPUT) {
                    sellGfx = new Graphic(sellText, sellValueText);
                } else {
                    Graphic sellUnderline = new TiledGraphic(SELL_BTN_UNDERLINE_POINT_LIST, TiledGraphic.FAKE_AA_MATERIAL, 1f, Button.DEFAULT_TXT_COLOR);
                    sellGfx = new Graphic(sellText, sellValueText, sellUnderline);

                    sellUnderline.free();
                }

                // A click binds towerMgr and tower into OnSell, the same path the SELL_TOWER
                // shortcut takes.
                sellButton = new Button(BUTTON_BOUNDS, sellGfx, SceneType.OVERLAY, ZGroup.OVERLAY, 0, InputGroup.GAMEPLAY.flag_,
                    FunctionUtil.Bind<TowerMgr, Tower>(OnSell, towerMgr, tower));
                info.sellBtnRef_ = sellButton;

                sellText.free();
                sellValueText.free();
                sellGfx.free();

                // Registered only here; canSell_ tracks it so close, open and free keep
                // registration paired.
                InputMgr.Instance.addInputActionListener(InputAction.SELL_TOWER, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, info.onSellShortcut);
            }

            info.canUpgrade_ = false;

            //Add upgrade button
            if (canUpgrade && tower.lvl_ < tower.type_.configs_.Count - 1) {
                // The button shows the next level's mineral cost.
                TowerCost cost = tower.type_.costs_[tower.lvl_ + 1];

                Text upgradeText = new Text(UPGRADE_BTN_TXT, FontMgr.RECKENER, Button.DEFAULT_TXT_FONT_SIZE - 2, Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
                Text upgradeValueText = new Text(cost.minerals_.ToString(), FontMgr.RECKENER_BOLD, Button.DEFAULT_TXT_FONT_SIZE,
                                                 Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
                upgradeText.move(Vector2Util.UNIT_Y * (1.75f - upgradeValueText.height_ * 0.5f));
                upgradeValueText.move(Vector2Util.UNIT_Y * (1.25f + upgradeText.height_ * 0.5f));

                Graphic upgradeGfx;
                if (Glitch.EngineConstants.Instance.TOUCH_INPUT) {
                    upgradeGfx = new Graphic(upgradeText, upgradeValueText);
                } else {
                    Graphic upgradeUnderline = new TiledGraphic(UPGRADE_BTN_UNDERLINE_POINT_LIST, TiledGraphic.FAKE_AA_MATERIAL, 1f, Button.DEFAULT_TXT_COLOR);
                    upgradeGfx = new Graphic(upgradeText, upgradeValueText, upgradeUnderline);

                    upgradeUnderline.free();
                }

                upgradeButton = new Button(BUTTON_BOUNDS, upgradeGfx, SceneType.OVERLAY, ZGroup.OVERLAY, 0, Input.InputGroup.GAMEPLAY.flag_,
                                           FunctionUtil.Bind<TowerMgr, Tower>(OnUpgrade, towerMgr, tower));
                info.upgradeBtnRef_ = upgradeButton;

                upgradeText.free();
                upgradeValueText.free();
                upgradeGfx.free();
                info.canUpgrade_ = true;

                InputMgr.Instance.addInputActionListener(InputAction.UPGRADE_TOWER, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, info.onUpgradeShortcut);
            }

            // Row width sums the present buttons with one spacer between neighbours. Sell and
            // upgrade alone at 48 wide each give 48 + BTN_SPACER + 48.
            float buttonWidth = 0;
            if (sellButton != null) {
                buttonWidth += sellButton.width_;
            }

            if (extraInfoWndBtn != null) {
                if (buttonWidth > 0) {
                    buttonWidth += WindowUtil.BTN_SPACER;
                }
                buttonWidth += extraInfoWndBtn.width_;
            }

            if (upgradeButton != null) {
                if (buttonWidth > 0) {
                    buttonWidth += WindowUtil.BTN_SPACER;
                }
                buttonWidth += upgradeButton.width_;
            }

            AABBox descBounds = new AABBox();
            // Uses the tower's live stats and level, with buttonWidth as minWidth so the text
            // block spans at least the button row.
            Graphic descriptionGfx = TowerInfoWindow.CreateTowerDescriptionGfx(tower.type_, tower.lvl_, buttonWidth, tower.statObj_, true, canUpgrade, false,
                                     string.Empty, ref descBounds);
            float infoWidth = descBounds.width_;
            float infoHeight = descBounds.height_;

            // One row height is added below the description, taken from the first button present
            // in sell, extra, upgrade order.
            if (sellButton != null || extraInfoWndBtn != null || upgradeButton != null) {
                infoHeight += WindowUtil.BTN_SPACER;

                if (sellButton != null) {
                    infoHeight += sellButton.height_;
                } else if (extraInfoWndBtn != null) {
                    infoHeight += extraInfoWndBtn.height_;
                } else {
                    infoHeight += upgradeButton.height_;
                }
            }

            // Window width is the wider of the button row and the description.
            if (buttonWidth > infoWidth) {
                WindowUtil.GetWindowBounds(anchorBounds, buttonWidth, infoHeight, bounds, wndPositions, ref wndAnchorPoint, ref wndBounds, ref outPosition);
            } else {
                WindowUtil.GetWindowBounds(anchorBounds, infoWidth, infoHeight, bounds, wndPositions, ref wndAnchorPoint, ref wndBounds, ref outPosition);
            }

            Graphic bgGfx = WindowUtil.CreateAnchoredWindowBgArt(wndAnchorPoint, wndBounds);

            Vector2 bgTgtPos = new Vector2(wndBounds.l_ - descBounds.l_ + WindowUtil.BORDER, wndBounds.t_ - descBounds.t_ + WindowUtil.TOP_BORDER);

            descriptionGfx.moveTo(bgTgtPos);

            Graphic gfx = new Graphic(bgGfx, descriptionGfx);

            GraphicSceneObject gso = new GraphicSceneObject(gfx, SceneType.OVERLAY, ZGroup.OVERLAY);
            info.imgs_.Add(gso);

            SceneMgr.Instance.addSceneObject(gso);

            //add mouse listener
            CollisionPoly co = new CollisionPoly(AABBox.UNLIMITED);
            // The screen-wide object closes the window; the window-sized one only tracks hover.
            CollisionPoly wndCo = new CollisionPoly(wndBounds);

            info.screenInterObj_ = new InteractiveObject(co, SceneType.OVERLAY, ZGroup.OVERLAY, 0,
                    InputGroup.GAMEPLAY.flag_, true, info.close);

            info.wndInterObj_ = new InteractiveObject(wndCo, SceneType.OVERLAY, ZGroup.OVERLAY, 0,
                    InputGroup.GAMEPLAY.flag_, true, null, info.onHover, info.onHoverOut);

            InputMgr.Instance.addInteractiveObject(info.screenInterObj_);
            InputMgr.Instance.addInteractiveObject(info.wndInterObj_);

            // Right mouse and escape both route to close. These two listeners stay registered
            // through close and open and are removed only in free.
            InputMgr.Instance.addInputActionListener(InputAction.RIGHT_MOUSE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, info.onCancel);
            InputMgr.Instance.addInputActionListener(InputAction.ESCAPE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, info.onCancel);

            // Sell sits at the bottom-left, inset BTN_SPACER + 1 from the left edge and BORDER + 1
            // from the bottom; bgTgtPos is reused as a scratch position.
            if (sellButton != null) {
                bgTgtPos.x = wndBounds.l_ + (sellButton.width_ / 2) + WindowUtil.BTN_SPACER + 1;
                bgTgtPos.y = wndBounds.b_ - (sellButton.height_ / 2) - WindowUtil.BORDER - 1;
                sellButton.moveTo(bgTgtPos);

                sellButton.setZGroup(ZGroup.OVERLAY);
                info.btns_.Add(sellButton);
            }

            // Upgrade mirrors sell at the bottom-right.
            if (upgradeButton != null) {
                bgTgtPos.x = wndBounds.r_ - (upgradeButton.width_ / 2) - WindowUtil.BTN_SPACER - 1;
                bgTgtPos.y = wndBounds.b_ - (upgradeButton.height_ / 2) - WindowUtil.BORDER - 1;
                upgradeButton.moveTo(bgTgtPos);

                upgradeButton.setZGroup(ZGroup.OVERLAY);
                info.btns_.Add(upgradeButton);
            }

            // The extra button takes the free slot: right when only sell exists, left when only
            // upgrade exists, and centre otherwise, including when it is alone.
            if (extraInfoWndBtn != null) {
                if (sellButton != null && upgradeButton == null) {
                    bgTgtPos.x = wndBounds.r_ - (sellButton.width_ / 2) - WindowUtil.BTN_SPACER - 1;
                } else if (sellButton == null && upgradeButton != null) {
                    bgTgtPos.x = wndBounds.l_ + (upgradeButton.width_ / 2) + WindowUtil.BTN_SPACER + 1;
                } else {
                    bgTgtPos.x = wndBounds.center_.x;
                }

                bgTgtPos.y = wndBounds.b_ - (extraInfoWndBtn.height_ / 2) - WindowUtil.BORDER - 1;
                extraInfoWndBtn.moveTo(bgTgtPos);

                extraInfoWndBtn.setZGroup(ZGroup.OVERLAY);
                info.btns_.Add(extraInfoWndBtn);
            }

            // Buttons and images start fully transparent so update can fade them in.
            int size = info.btns_.Count;
            for (int i = 0; i < size; ++i) {
                Button btn = info.btns_[i];
                btn.setAlpha(0f);
            }

            size = info.imgs_.Count;
            for (int i = 0; i < size; ++i) {
                GraphicSceneObject gfxSceneObj = info.imgs_[i];
                gfxSceneObj.setAlpha(0f);
            }

            descriptionGfx.free();
            bgGfx.free();
            gfx.free();

            return info;
        }

        /*
		Inputs for upgrade/sell tooltip
		*/
        private bool onSellShortcut(InputAction action, InputState state) {
            // Keyboard path to OnSell for this window's tower; it always returns true.
            OnSell(towerMgr_, tower_);

            return true;
        }

        private bool onUpgradeShortcut(InputAction action, InputState state) {
            // Keyboard path to OnUpgrade for this window's tower; it always returns true.
            OnUpgrade(towerMgr_, tower_);

            return true;
        }

        /// <summary>
        /// Asks the tower first. When refused, canSell fills sellCheck with the reason, which is
        /// shown as an error log message instead of selling.
        /// </summary>
        private static void OnSell(TowerMgr towerMgr, Tower tower) {
            string sellCheck = string.Empty;

            if (tower.canSell(ref sellCheck)) {
                towerMgr.sellTower(tower);
            } else {
                UiMgr uiMgr = GameMgr.Instance.getUiMgr();
                uiMgr.displayLogMsg(sellCheck, MsgType.ERROR);
            }
        }

        /// <summary>
        /// Delegates straight to the manager with no affordability check of its own; update
        /// separately disables the button while the next level cannot be paid.
        /// </summary>
        private static void OnUpgrade(TowerMgr towerMgr, Tower tower) {
            towerMgr.upgradeTower(tower);
        }

        /// <summary>
        /// Per-frame step while open: derives one alpha from the main image's current alpha,
        /// applies it to every button and image, then refreshes the tower buttons. fakeHovering_ is
        /// cleared on every call, open or not.
        /// </summary>
        public void update(float elapsedTime) {
            if (open_) {

                GraphicSceneObject main = imgs_[0];
                float currAlpha = main.getAlpha();

                float diffAlpha, newAlpha;
                // Hovered at or above hoverAlpha_, alpha falls at (maxAlpha_ - hoverAlpha_) per
                // HOVER_FADE_TIME and stops at hoverAlpha_. Below it, alpha rises at 1 per
                // FADE_IN_TIME. With hoverAlpha_ 0.5, maxAlpha_ 1 and a frame a quarter of
                // HOVER_FADE_TIME long, alpha 1 drops to 0.875.
                if (hovering_ || fakeHovering_) {
                    if (currAlpha >= hoverAlpha_) {
                        diffAlpha = (maxAlpha_ - hoverAlpha_) * elapsedTime / WindowUtil.HOVER_FADE_TIME;

                        newAlpha = currAlpha - diffAlpha;
                        if (newAlpha < hoverAlpha_) {
                            newAlpha = hoverAlpha_;
                        }
                    } else {
                        diffAlpha = elapsedTime / WindowUtil.FADE_IN_TIME;

                        newAlpha = currAlpha + diffAlpha;
                    }
                } else {
                    // Not hovered, alpha always rises, at the hover rate once past hoverAlpha_ and
                    // at the fade-in rate before that.
                    if (currAlpha >= hoverAlpha_) {
                        diffAlpha = (maxAlpha_ - hoverAlpha_) * elapsedTime / WindowUtil.HOVER_FADE_TIME;
                    } else {
                        diffAlpha = elapsedTime / WindowUtil.FADE_IN_TIME;
                    }

                    newAlpha = currAlpha + diffAlpha;
                }

                // This clamp bounds both rising branches; the hovered fade-in branch can pass
                // hoverAlpha_ and is stopped only here.
                if (newAlpha > maxAlpha_) {
                    newAlpha = maxAlpha_;
                }

                int size = btns_.Count;
                for (int i = 0; i < size; ++i) {
                    Button btn = btns_[i];
                    btn.setAlpha(newAlpha);
                }

                size = imgs_.Count;
                for (int i = 0; i < size; ++i) {
                    main = imgs_[i];
                    main.setAlpha(newAlpha);
                }

                if (tower_ != null) {
                    Game game = GameMgr.Instance.getGame();
                    // The upgrade button is enabled only while the next level's minerals can be
                    // paid, rechecked every frame.
                    if (upgradeBtnRef_ != null) {
                        bool canAffordUpgrade;
                        TowerCost nextLvlCost = type_.costs_[tower_.lvl_ + 1];
                        canAffordUpgrade = game.canPay(nextLvlCost.minerals_);

                        upgradeBtnRef_.setActive(canAffordUpgrade);
                    }

                    if (sellBtnRef_ != null) {
                        // When the refund changes, the sell button is rebuilt with the factory's
                        // layout and moved to the old button's position. It is then swapped into
                        // btns_ and sellBtnRef_ after the old one is freed, and takes its alpha on
                        // the next update.
                        uint refund = towerMgr_.getRefundValue(tower_);
                        if (refund != sellValue_) {
                            sellValue_ = refund;

                            Text sellText = new Text(SELL_BTN_TXT, FontMgr.RECKENER, Button.DEFAULT_TXT_FONT_SIZE - 2, Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
                            Text sellValueText = new Text(sellValue_.ToString(), FontMgr.RECKENER_BOLD, Button.DEFAULT_TXT_FONT_SIZE, Button.DEFAULT_TXT_COLOR,
                                                          TextAlignment.Center);

                            sellText.move(Vector2Util.UNIT_Y * (1.75f - sellValueText.height_ * 0.5f));
                            sellValueText.move(Vector2Util.UNIT_Y * (1.25f + sellText.height_ * 0.5f));

                            Graphic sellGfx;
                            if (Glitch.EngineConstants.Instance.TOUCH_INPUT) {
                                sellGfx = new Graphic(sellText, sellValueText);
                            } else {
                                Graphic sellUnderline = new TiledGraphic(SELL_BTN_UNDERLINE_POINT_LIST, TiledGraphic.FAKE_AA_MATERIAL, 1f, Button.DEFAULT_TXT_COLOR);
                                sellGfx = new Graphic(sellText, sellValueText, sellUnderline);

                                sellUnderline.free();
                            }

                            Button newSellButton = new Button(BUTTON_BOUNDS, sellGfx, SceneType.OVERLAY, ZGroup.OVERLAY, 0, InputGroup.GAMEPLAY.flag_,
                                FunctionUtil.Bind<TowerMgr, Tower>(OnSell, towerMgr_, tower_));
                            newSellButton.moveTo(sellBtnRef_.getPosition());

                            btns_.Remove(sellBtnRef_);
                            sellBtnRef_.free();
                            btns_.Add(newSellButton);
                            sellBtnRef_ = newSellButton;

                            sellText.free();
                            sellValueText.free();
                            sellGfx.free();
                        }
                    }
                }
            }

            fakeHovering_ = false;
        }

        /// <summary>
        /// True after close, false again after open.
        /// </summary>
        public bool doneUpdating() {
            return !open_;
        }

        private void onHover() {
            hovering_ = true;
        }

        private void onHoverOut() {
            hovering_ = false;
        }

        /// <summary>
        /// Tests a position against the hover area in each viewport of the OVERLAY scene and stops
        /// at the first hit. The flag lasts only until the next update, so it must be repeated
        /// every frame the window should stay at hover alpha.
        /// </summary>
        public void fakeHover(Vector2 pos) {
            List<ViewportType> viewportTypes = SceneType.OVERLAY.getViewportTypes();
            int size = viewportTypes.Count;
            for (int i = 0; i < size; ++i) {
                ViewportType vpType = viewportTypes[i];
                Vector2 vpPos = SceneMgr.Instance.toViewportSpace(pos, vpType);

                FakeHoverPoint.reset(vpPos);

                if (wndInterObj_.collidesWithPoint(FakeHoverPoint)) {
                    fakeHovering_ = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Right mouse or escape closes the window; it always returns true.
        /// </summary>
        private bool onCancel(InputAction action, InputState state) {
            close();

            return true;
        }

        /// <summary>
        /// Hides without releasing: buttons turn invisible, images leave the scene, interactive
        /// objects and shortcut listeners are unregistered, and the tower is unselected. Calls
        /// while already closed do nothing.
        /// </summary>
        public void close() {
            if (open_) {
                open_ = false;

                int size = btns_.Count;
                for (int i = 0; i < size; ++i) {
                    Button btn = btns_[i];
                    btn.setVisible(false);

                    btn.setAlpha(0f);
                }

                size = imgs_.Count;
                for (int i = 0; i < size; ++i) {
                    GraphicSceneObject gfxSceneObj = imgs_[i];
                    gfxSceneObj.removeFromScene();
                    gfxSceneObj.setVisible(false);

                    gfxSceneObj.setAlpha(0f);
                }

                if (screenInterObj_ != null) {
                    InputMgr.Instance.removeInteractiveObject(screenInterObj_);
                }

                InputMgr.Instance.removeInteractiveObject(wndInterObj_);

                if (canSell_) {
                    InputMgr.Instance.removeInputActionListener(InputAction.SELL_TOWER, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onSellShortcut);
                }

                if (canUpgrade_) {
                    InputMgr.Instance.removeInputActionListener(InputAction.UPGRADE_TOWER, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onUpgradeShortcut);
                }

                if (tower_ != null) {
                    tower_.unselect();
                }
            }
        }

        /// <summary>
        /// Reverses close on the same objects and clears hover state. The fade restarts from alpha
        /// 0, which close left on every button and image.
        /// </summary>
        public void open() {
            if (!open_) {
                open_ = true;
                hovering_ = false;
                fakeHovering_ = false;

                int size = btns_.Count;
                for (int i = 0; i < size; ++i) {
                    Button btn = btns_[i];

                    btn.setVisible(true);
                }

                size = imgs_.Count;
                for (int i = 0; i < size; ++i) {
                    GraphicSceneObject gfxSceneObj = imgs_[i];

                    SceneMgr.Instance.addSceneObject(gfxSceneObj);
                    gfxSceneObj.setVisible(true);
                }

                if (screenInterObj_ != null) {
                    InputMgr.Instance.addInteractiveObject(screenInterObj_);
                }

                InputMgr.Instance.addInteractiveObject(wndInterObj_);

                if (canSell_) {
                    InputMgr.Instance.addInputActionListener(InputAction.SELL_TOWER, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onSellShortcut);
                }

                if (canUpgrade_) {
                    InputMgr.Instance.addInputActionListener(InputAction.UPGRADE_TOWER, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onUpgradeShortcut);
                }

                if (tower_ != null) {
                    tower_.select();
                }
            }
        }

        /// <summary>
        /// Final release: unregisters the shortcut and cancel listeners, clears and frees the image
        /// and button lists, frees the interactive objects and unselects the tower if the window is
        /// still open. It then clears tower_ and upgradeBtnRef_ and sets open_ back to true.
        /// </summary>
        public void free() {
            if (canSell_) {
                InputMgr.Instance.removeInputActionListener(InputAction.SELL_TOWER, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onSellShortcut);
            }

            if (canUpgrade_) {
                InputMgr.Instance.removeInputActionListener(InputAction.UPGRADE_TOWER, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onUpgradeShortcut);
            }

            InputMgr.Instance.removeInputActionListener(InputAction.RIGHT_MOUSE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onCancel);
            InputMgr.Instance.removeInputActionListener(InputAction.ESCAPE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onCancel);

            hovering_ = false;
            fakeHovering_ = false;
            canSell_ = false;
            canUpgrade_ = false;

            ListUtil.ClearAndFree(imgs_);
            ListUtil.ClearAndFree(btns_);

            wndInterObj_.free();
            if (screenInterObj_ != null) {
                screenInterObj_.free();
                screenInterObj_ = null;
            }

            if (tower_ != null && open_) {
                tower_.unselect();
            }
            tower_ = null;

            upgradeBtnRef_ = null;
            open_ = true;
        }
    }
}
