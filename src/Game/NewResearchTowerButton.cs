using System;
using System.Collections.Generic;
using Collision;
using Glitch;
using Input;
using Gfx;
using Math;
using Scene;
using Sound;
using Util;
using UnityEngine;
using Range = Math.Range;

namespace Game
{
    /// <summary>
    /// Button which represents a single tower type within the NewResearchWindow
    /// </summary>
    public class NewResearchTowerButton : IFreeable
    {
        public static readonly int BTN_WIDTH = 42;
        public static readonly int BTN_HEIGHT = 42;
        public static readonly int BTN_HALF_WIDTH = BTN_WIDTH / 2;
        public static readonly int BTN_HALF_HEIGHT = BTN_HEIGHT / 2;
        /// <summary>
        /// Inner diamond half-size: 21 - 1.414 ≈ 19.59, which keeps the dark lock fill inside the
        /// 42-wide outline.
        /// </summary>
        public static readonly float INNER_SIZE = BTN_HALF_HEIGHT - MathUtil.SQRT_2;
        private static readonly AABBox BTN_DIMS = new AABBox(-BTN_HALF_WIDTH, BTN_HALF_WIDTH, -BTN_HALF_HEIGHT, BTN_HALF_HEIGHT);
        /// <summary>
        /// Slightly inset from the button box (one extra pixel on the right) so tooltips anchor
        /// just inside the outline.
        /// </summary>
        private static AABBox ANCHOR_DIMS = new AABBox(-BTN_HALF_WIDTH + 3, BTN_HALF_WIDTH - 4, -BTN_HALF_HEIGHT + 3, BTN_HALF_HEIGHT - 3);
        private static readonly Vector2 LOCK_OFFSET = new Vector2(0f, 0f);
        /// <summary>
        /// Diamond outline (left, top, right, bottom vertices) centred on the origin; every shape,
        /// chip line and graphic here is built from these points and offset by pos_.
        /// </summary>
        private static readonly List<Vector2> BUTTON_POINTS = ListUtil.Create(-Vector2Util.UNIT_X * BTN_HALF_WIDTH,
            Vector2Util.UNIT_Y * BTN_HALF_HEIGHT, Vector2Util.UNIT_X * BTN_HALF_WIDTH, -Vector2Util.UNIT_Y * BTN_HALF_HEIGHT);
        private static readonly List<Vector2> INNER_POINTS = ListUtil.Create(-Vector2Util.UNIT_X * INNER_SIZE,
            Vector2Util.UNIT_Y * INNER_SIZE, Vector2Util.UNIT_X * INNER_SIZE, -Vector2Util.UNIT_Y * INNER_SIZE);
        /// <summary>
        /// One collision shape is shared by every button, so it is moved to this button's position
        /// just before the Button is built from it.
        /// </summary>
        private static readonly CollisionShape BUTTON_SHAPE = new CollisionPoly(BUTTON_POINTS);
        private static readonly Graphic LOCK_GRAPHIC = CreateLockGfx();
        private static readonly Graphic DARK_GRAPHIC = CreateDarkGfx();
        private static readonly Range CHIP_LINE_SEG_LENGTH = new Range(25f, 60f);

        private static NewResearchTowerButton CurrClickedBtn;
        private uint price_;
        private Button btn_;
        private GraphicSceneObject darkenObj_, lockedObj_,
            blurObj_, typeObj_;
        private Shield shieldObj_;
        private InteractiveObject interObj_;
        private Vector2 pos_;
        private AABBox bounds_;
        private TowerType type_;
        private TowerInfoWindow window_;
        private PromptWindow promptWindow_;
        private bool unlocked_, selected_;
        private ChipLineAnimSceneObject selectObj_;
        private ChipObject chipObj_;
        private NewResearchWindow researchWndRef_;
        private bool open_;
        private float pulseDelay_;

        /// <summary>
        /// Creates new research tower button
        /// </summary>
        /// <param name="pos">Position where button is located</param>
        /// <param name="towerType">type of tower that this button represents</param>
        /// <param name="selected">true if this tower type is currently selected</param>
        /// <param name="displayBounds">Bounds in which this button should be
        /// displayed within</param>
        /// <param name="researchWindowRef">reference to the research window that
        /// is creating this button.</param>
        /// <param name="price">Price of this tower</param>
        /// <param name="locked">true if this tower should be locked</param>
        public NewResearchTowerButton(Vector2 pos, TowerType towerType, bool selected,
            AABBox displayBounds, NewResearchWindow researchWindowRef, uint price, bool locked)
        {
            // Rounded up so the vector outline and graphics land on whole pixels.
            pos_ = pos.CeilCopy();
            price_ = price;
            type_ = towerType;
            selected_ = selected;
            // Unlock state comes from saved player stats, separately from the locked flag, which
            // governs whether the button can be clicked at all.
            unlocked_ = PlayerStats.Instance.isTowerUnlocked(towerType);
            researchWndRef_ = researchWindowRef;
            bounds_ = displayBounds;
            pulseDelay_ = -1f;

            Graphic towerText = towerType.getGraphic();
            Graphic towerBlur = TowerMgr.GetTowerBlurGraphic();
            towerBlur.setColor(ColorUtil.CreateColor(type_.color_, 0.5f));
            // The shield is created for every button and deactivated below when not selected, so
            // select and unselect only need to toggle it.
            shieldObj_ = new Shield(pos_, BUTTON_POINTS, 2.625f, SceneType.WINDOWS,
                researchWndRef_.limboMgr_, ZGroup.DEFAULT, ZGroup.DEFAULT, true, false, false, 1f, 2f, true, type_.color_, false);

            BUTTON_SHAPE.moveTo(pos_);
            btn_ = new Button(BUTTON_SHAPE, Graphic.DEFAULT_GFX, SceneType.WINDOWS, ZGroup.DEFAULT, 1,
                InputGroup.RESEARCH.flag_, onClick, onHover, onOut);
            btn_.moveTo(pos_);
            // A locked button takes no clicks; the overlay object below catches them instead and
            // explains how to get the tower.
            btn_.setActive(!locked);

            if (locked)
            {
                interObj_ = new InteractiveObject(new CollisionPoly(BUTTON_POINTS), SceneType.WINDOWS,
                    ZGroup.OVERLAY, 0, InputGroup.RESEARCH.flag_, false, onLogClick);
                interObj_.moveTo(pos_);
                InputMgr.Instance.addInteractiveObject(interObj_);
            }

            blurObj_ = new GraphicSceneObject(towerBlur, SceneType.WINDOWS, pos_, ZGroup.DEFAULT, 1);
            typeObj_ = new GraphicSceneObject(towerText, SceneType.WINDOWS, pos_, ZGroup.DEFAULT, 1);

            if (!selected_)
            {
                shieldObj_.deactivate();
                blurObj_.setVisible(false);
                typeObj_.setColor(Base.SHIELD_GREEN);
            }

            SceneMgr.Instance.addSceneObject(typeObj_);
            SceneMgr.Instance.addSceneObject(blurObj_);

            if (type_ == TowerType.BASIC_TOWER)
            {
                // Lifts the basic tower's icon by two pixels.
                typeObj_.move(Vector2Util.UNIT_Y * 2);
            }

            darkenObj_ = new GraphicSceneObject(DARK_GRAPHIC, SceneType.WINDOWS, ZGroup.DEFAULT, 1);
            darkenObj_.move(pos_);
            SceneMgr.Instance.addSceneObject(darkenObj_);

            darkenObj_.setVisible(locked);

            lockedObj_ = new GraphicSceneObject(LOCK_GRAPHIC, SceneType.WINDOWS, ZGroup.DEFAULT, 1);
            lockedObj_.move(pos_);
            SceneMgr.Instance.addSceneObject(lockedObj_);

            // The padlock shows only for kinds that are clickable but not yet bought; locked kinds
            // show the darkening overlay instead.
            lockedObj_.setVisible(!locked && !unlocked_);

            //do chip object
            List<Vector2> chipList = new List<Vector2>();
            foreach (Vector2 pt in BUTTON_POINTS)
            {
                chipList.Add(pt + pos_);
            }

            // The chip outline is created in world space, so it cannot simply be moved; move()
            // frees and rebuilds it at the new position.
            chipObj_ = ChipMgr.Instance.createChipObject(chipList, 8f, 1f, towerType.color_, 2.5f, CHIP_LINE_SEG_LENGTH, -1f, false);

            selectObj_ = new ChipLineAnimSceneObject(chipList, 4, 0f, towerType.color_,
                SceneType.WINDOWS, ZGroup.DEFAULT, 1);
            SceneMgr.Instance.addSceneObject(selectObj_);

            selectObj_.setVisible(!locked && selected_);

            // The scene objects hold their own copies, so the source graphics can be released
            // here.
            towerBlur.free();
            towerText.free();

            // While open_ is false, clicks do nothing, although hovering still opens tooltips.
            open_ = true;
        }

        /// <summary>
        /// Create the graphic used when the button has been darkened
        /// </summary>
        /// <returns>gfx to use</returns>
        private static Graphic CreateDarkGfx()
        {
            Graphic gfx = new VectorArt(BUTTON_POINTS, ColorUtil.BLACK, 0f, ColorUtil.BLACK);
            gfx.setAlpha(0.5f);
            // The same darkened art is used as both of the compound graphic's parts; the temporary
            // copy is freed once combined.
            Graphic final = new Graphic(gfx, gfx);
            gfx.free();

            return final;
        }

        /// <summary>
        /// Create the graphic used when the button has been locked
        /// </summary>
        /// <returns>gfx to use</returns>
        private static Graphic CreateLockGfx()
        {
            Graphic lockObj = UiButton.GetLockGfx();
            lockObj.setScale(1);

            lockObj.moveTo(LOCK_OFFSET);

            Graphic iconBorder = new VectorArt(BUTTON_POINTS, ColorUtil.CreateColor(ColorUtil.BLACK, 0.5f), 1f, ColorUtil.CLEAR);
            Graphic iconLarge = new VectorArt(INNER_POINTS, ColorUtil.CLEAR, 0f, ColorUtil.CreateColor(ColorUtil.BLACK, 0.8f));

            Graphic lockCompound = new Graphic(iconBorder, iconLarge, lockObj);

            lockObj.free();
            iconBorder.free();
            iconLarge.free();

            return lockCompound;
        }

        /// <summary>
        /// Create selected graphic
        /// </summary>
        /// <returns>graphic to use</returns>
        private static Graphic CreateSelectGfx()
        {
            Graphic selectObj = new VectorArt(BTN_DIMS.l_, BTN_DIMS.r_, BTN_DIMS.t_, BTN_DIMS.b_, ColorUtil.LIGHT_GREEN, 2);
            return selectObj;
        }

        /// <summary>
        /// Move to the given position
        /// </summary>
        /// <param name="pos">position to move to</param>
        public void moveTo(Vector2 pos)
        {
            move(pos - pos_);
        }

        /// <summary>
        /// Move by the given amount. Will close the window so that it doesn't stick around
        /// and move it by the appropriate amount for the next time it is opened
        /// </summary>
        /// <param name="dist">Distance to move by</param>
        public void move(Vector2 dist)
        {
            // Any tooltip is anchored to the old position, so it is closed rather than left
            // floating in place.
            closeWindow();

            btn_.move(dist);
            darkenObj_.move(dist);
            lockedObj_.move(dist);
            blurObj_.move(dist);
            typeObj_.move(dist);
            shieldObj_.move(dist);
            selectObj_.move(dist);
            if (interObj_ != null)
            {
                interObj_.move(dist);
            }

            chipObj_.free();
            List<Vector2> chipList = new List<Vector2>();
            foreach (Vector2 pt in BUTTON_POINTS)
            {
                // pos_ has not been updated yet at this point, so the old position plus dist gives
                // the new outline points.
                chipList.Add(pt + pos_ + dist);
            }

            chipObj_ = ChipMgr.Instance.createChipObject(chipList, 8f, 1f, type_.color_, 2.5f, CHIP_LINE_SEG_LENGTH, -1f, false);

            // Must come last: the chip rebuild above relies on the old pos_.
            pos_ += dist;
        }

        /// <summary>
        /// Gets tower type.
        /// </summary>
        /// <returns>tower type for this btn</returns>
        internal TowerType getTowerType()
        {
            return type_;
        }

        /// <summary>
        /// Sets the pulse delay. If set, will cause a small pulse
        /// along the outline after the delay is done
        /// </summary>
        /// <param name="pulseDelay">time to float how long to wait</param>
        internal void setPulseDelay(float pulseDelay)
        {
            pulseDelay_ = pulseDelay;
        }

        /// <summary>
        /// Logs a message that explains how to get the current tower when it
        /// is clicked
        /// </summary>
        private void onLogClick()
        {
            researchWndRef_.msgLog_.displayMsg(researchWndRef_.getUnlockMsgForType(type_, true), MsgType.INFO);
        }

        /// <summary>
        /// Function that is called when tower button is clicked
        /// </summary>
        private void onClick()
        {
            onClick(true);
        }

        /// <summary>
        /// Do the on click operation
        /// </summary>
        /// <param name="playSnd">true if the click sound should be played</param>
        private void onClick(bool playSnd)
        {
            closeWindow();

            if (open_)
            {
                // ANCHOR_DIMS is one static box shared by all buttons, so it must be moved to this
                // button's position right before any tooltip is anchored to it.
                ANCHOR_DIMS.moveTo(pos_);
                if (unlocked_)
                {
                    researchWndRef_.selectTower(type_);
                    chipObj_.pulse();
                    typeObj_.setColor(type_.color_);
                    blurObj_.setVisible(true);
                    shieldObj_.activate();

                    // On touch devices there is no hover, so a click shows the tooltip that hover
                    // would otherwise open.
                    if (EngineConstants.Instance.TOUCH_INPUT)
                    {
                        window_ = TowerInfoWindow.CreateSelectInfoWindow(type_, ANCHOR_DIMS, bounds_);
                        CurrClickedBtn = this;
                    }

                    if (playSnd)
                    {
                        SoundObj equipSnd = TowerMgr.GetTowerEquippedSnd();
                        SoundMgr.Instance.playSound(equipSnd, 100);
                    }
                }
                else
                {
                    // Affordability is read at click time, so energy spent or gained elsewhere
                    // since construction is taken into account.
                    bool canUnlock = price_ <= PlayerStats.Instance.getEnergy();

                    if (EngineConstants.Instance.TOUCH_INPUT)
                    {
                        window_ = TowerInfoWindow.CreateUnlockInfoWindow(type_, ANCHOR_DIMS, bounds_,
                            canUnlock, onUnlock);
                        CurrClickedBtn = this;
                    }
                    else if (canUnlock)
                    {
                        AABBox bounds = ViewportType.OVERLAY.getDims();
                        Gfx.Graphic unlockDescGfx = this.getUnlockDescGfx();
                        promptWindow_ = new PromptWindow(bounds.center_, "UNLOCK", unlockDescGfx,
                            SceneType.WINDOWS, ZGroup.OVERLAY, InputGroup.RESEARCH.flag_,
                            closePromptWindow, new PromptOption[]{
                            new PromptOption("UNLOCK", onUnlock),
                            new PromptOption("CANCEL", closePromptWindow),
                        });

                        unlockDescGfx.free();
                    }
                    else
                    {
                        // Only reached when price_ exceeds the current energy, so this unsigned
                        // subtraction cannot wrap; e.g. price 30 with 12 energy gives 18.
                        uint diff = price_ - PlayerStats.Instance.getEnergy();
                        researchWndRef_.msgLog_.displayMsg(String.Concat(
                            "You require ", diff.ToString(), " more memory cores to unlock ", type_.getDisplayName()), MsgType.ERROR);
                    }

                    if (playSnd)
                    {
                        SoundObj buttonSnd = GameMgr.GetButtonClickSnd();
                        SoundMgr.Instance.playSound(buttonSnd, 100);
                    }
                }
            }
        }

        /// <summary>
        /// Gets unlock description graphic.
        /// </summary>
        /// <returns>unlock description graphic.</returns>
        private Graphic getUnlockDescGfx()
        {
            string unlockText = "Unlock \"" + type_.getDisplayName() + "\" for " + type_.getUnlockCost().ToString();

            Text tgt = new Text(unlockText, FontMgr.DROID_MONO, PromptWindow.TEXT_FONT_SIZE, Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
            Text qmark = new Text("?", FontMgr.DROID_MONO, PromptWindow.TEXT_FONT_SIZE, Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
            Graphic eng = Energy.GetEnergyGfx();

            float tgtWidth = tgt.width_, qmarkWidth = qmark.width_;

            float totWidth = tgtWidth + qmarkWidth + 15f;
            const float extraPad = 7.5f;

            tgt.move(new Vector2((-totWidth + tgtWidth) * 0.5f, 0f));
            eng.move(new Vector2(-totWidth * 0.5f + tgtWidth + extraPad, 0f));
            qmark.move(new Vector2((totWidth - qmarkWidth) * 0.5f, 0f));

            Graphic final = new Graphic(tgt, eng, qmark);

            tgt.free();
            eng.free();
            qmark.free();

            return final;
        }

        /// <summary>
        /// Function that is called when tower button is hovered over
        /// </summary>
        private void onHover()
        {
            // Hover tooltips apply only to non-touch input, and a button that already owns the
            // tooltip does not rebuild it.
            if (EngineConstants.Instance.INPUT_MODE == EngineInputMode.MOUSE && CurrClickedBtn != this)
            {
                closeWindow();

                ANCHOR_DIMS.moveTo(pos_);

                if (unlocked_)
                {
                    window_ = TowerInfoWindow.CreateSelectInfoWindow(type_, ANCHOR_DIMS, bounds_);
                }
                else
                {
                    bool canUnlock = price_ <= PlayerStats.Instance.getEnergy();
                    window_ = TowerInfoWindow.CreateUnlockInfoWindow(type_, ANCHOR_DIMS, bounds_,
                        canUnlock, onUnlock);
                }

                CurrClickedBtn = this;
            }
        }

        /// <summary>
        /// Function that is called when not hovering over tower button anymore
        /// </summary>
        private void onOut()
        {
            if (EngineConstants.Instance.INPUT_MODE == EngineInputMode.MOUSE)
            {
                closeWindow();
            }
        }

        /// <summary>
        /// Event that fires when the user selected the "unlock" for the tower
        /// </summary>
        private void onUnlock()
        {
            // prompt window maybe have been null at time of causing event so check for null
            if (promptWindow_ != null)
            {
                closePromptWindow();
            }

            // The tower is unlocked before the energy is removed, and there is no recheck that
            // energy still covers the price.
            PlayerStats.Instance.unlockTower(type_);

            PlayerStats.Instance.removeEnergy(price_);

            researchWndRef_.selectTower(type_);

            lockedObj_.setVisible(false);
            unlocked_ = true;

            SoundObj unlockSnd = TowerMgr.GetTowerUnlockedSnd();
            SoundMgr.Instance.playSound(unlockSnd, 100);

            // Re-runs the click path now that unlocked_ is true, so the new tower is equipped and
            // shown without a second click sound.
            onClick(false);
        }

        /// <summary>
        /// Gets called when the prompt window should close
        /// </summary>
        private void closePromptWindow()
        {
            promptWindow_.close();
            // Like tooltips, the prompt is passed to the limbo manager instead of being freed
            // straight away.
            researchWndRef_.limboMgr_.sendUpdatedObj(promptWindow_);
            promptWindow_ = null;
        }

        /// <summary>
        /// Selects button. Activates outline and widget
        /// </summary>
        internal void select()
        {
            if (!selected_)
            {
                selected_ = true;
                selectObj_.setVisible(true);
            }
        }

        /// <summary>
        /// Unselects button. Deactivates outline and widget
        /// </summary>
        internal void unselect()
        {
            // Only selection visuals are reset here; select() turns on the outline alone, and
            // onClick supplies the colour, blur and shield.
            if (selected_)
            {
                selected_ = false;
                selectObj_.setVisible(false);

                typeObj_.setColor(Base.SHIELD_GREEN);
                blurObj_.setVisible(false);
                shieldObj_.deactivate();
            }
        }

        /// <summary>
        /// Gets the selected state.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </returns>
        internal bool isSelected()
        {
            return selected_;
        }

        /// <summary>
        /// Closes this button. Button will be invisible and inactive
        /// </summary>
        internal void close()
        {
            if (open_)
            {
                closeWindow();
                open_ = false;
            }
        }

        /// <summary>
        /// Closes the tooltip window for this button if it is displaying
        /// </summary>
        private void closeWindow()
        {
            // CurrClickedBtn is shared by every button, so only the owner clears it; the second
            // check below still closes a window this button opened while it was not the current
            // one.
            if (CurrClickedBtn == this)
            {
                // Closed windows are handed to the limbo manager rather than freed here, letting
                // them finish leaving the scene before release.
                window_.close();
                researchWndRef_.limboMgr_.sendUpdatedObj(window_);
                window_ = null;
                CurrClickedBtn = null;
            }

            if (window_ != null)
            {
                window_.close();
                researchWndRef_.limboMgr_.sendUpdatedObj(window_);
                window_ = null;
            }
        }

        /// <summary>
        /// Sets the alpha for this button.
        /// </summary>
        /// <param name="alpha">alpha to set.</param>
        public void setAlpha(float alpha)
        {
            if (alpha != btn_.getAlpha())
            {
                btn_.setAlpha(alpha);
                selectObj_.setAlpha(alpha);
                // The square root fades the overlays more slowly than the button; e.g. an alpha of
                // 0.25 gives 0.5, so the lock stays readable during the fade.
                darkenObj_.setAlpha(Mathf.Sqrt(alpha));
                lockedObj_.setAlpha(Mathf.Sqrt(alpha));
            }
        }

        /// <summary>
        /// Update the objects associated with this button
        /// </summary>
        /// <param name="elapsedTime">elapsed time since last call</param>
        public void update(float elapsedTime)
        {
            if (promptWindow_ != null)
            {
                promptWindow_.update(elapsedTime);
            }

            if (window_ != null)
            {
                window_.update(elapsedTime);
            }

            selectObj_.update(elapsedTime);
            shieldObj_.update(elapsedTime);

            // A negative delay means no pulse is pending; the outline pulses once, on the frame
            // the countdown first drops below zero.
            if (pulseDelay_ >= 0)
            {
                pulseDelay_ -= elapsedTime;

                if (pulseDelay_ < 0)
                {
                    chipObj_.pulse();
                    SoundMgr.Instance.playSound(Energy.GetEnergySpawnSnd());
                }
            }
        }

        /// <summary>
        /// Frees data allocated for this button
        /// </summary>
        public void free()
        {
            btn_.free();

            if (window_ != null)
            {
                window_.free();
                window_ = null;
            }

            if (promptWindow_ != null)
            {
                promptWindow_.free();
                promptWindow_ = null;
            }
            darkenObj_.free();
            selectObj_.free();
            lockedObj_.free();
            chipObj_.free();
            typeObj_.free();
            blurObj_.free();
            shieldObj_.free();
            if (interObj_ != null)
            {
                interObj_.free();
            }

            // Clears the shared pointer so that no other button later tries to close this freed
            // button's window.
            if (CurrClickedBtn == this)
            {
                CurrClickedBtn = null;
            }
        }
    }
}
