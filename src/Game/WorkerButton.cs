/*
 * Provides an overlay button that spends minerals to have its base create a worker, then refuses
 * further clicks until the base's worker cooldown has passed. The constructor builds the
 * background, worker icon, cost label, shortcut label and a timer shape in the overlay scene, and
 * registers an interactive object whose click and hover callbacks drive the button. Each update
 * plays an idle animation on the icon, advances the cooldown into the timer shape's ratio, and
 * dims the button whenever the game cannot pay the current cost. The visibility, lock, alpha, move
 * and z-index setters pass their change on to the child objects, and free releases them.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using Scene;
using Math;
using Input;
using Collision;
using Gfx;
using Glitch;
using Util;
using Sound;

namespace Game
{
    public class WorkerButton : UiButton
    {
        /// <summary>
        /// Corners of a rectangle centred on the origin, used as the outline of the recast timer
        /// shape.
        /// </summary>
        private static readonly List<Vector2> BUTTON_POINTS = ListUtil.Create<Vector2>(new Vector2(-HALF_WIDTH, -HALF_HEIGHT)
                                ,new Vector2(HALF_WIDTH, -HALF_HEIGHT)
                                ,new Vector2(HALF_WIDTH, HALF_HEIGHT)
                                ,new Vector2(-HALF_WIDTH, HALF_HEIGHT));

        private Base baseRef_;
        private Graphic lockedGfx_;
        private Graphic miningGfx_;
        private Graphic cwGfx_;
        private Graphic ccwGfx_;


        private GraphicSceneObject typeObj_;
        private GraphicSceneObject bgObj_;
        private GraphicSceneObject shortcutObj_;
        private TextSceneObject mineralCostObj_;
        private TimerShape recastTimer_;
        private InteractiveObject interObj_;

        /// <summary>
        /// Seconds spent so far in the current cooldown; reset to 0 when the cooldown ends.
        /// </summary>
        private float currTime_;
        private bool onCooldown_;
        /// <summary>
        /// Cooldown length from the base; when it is not positive, a click never starts a cooldown.
        /// </summary>
        private float cooldown_;
        private UInt32 cost_;
        private bool visible_;
        private bool canBuild_;
        /// <summary>
        /// The alpha last requested through setAlpha, kept so the button can be redrawn when
        /// affordability changes.
        /// </summary>
        private float alpha_;
        private bool locked_;
        /// <summary>
        /// Idle animation clock: while positive it counts down to showing the mining graphic, then
        /// it keeps falling until it drops below -5. For example, starting at 4.0, the mining
        /// graphic appears after 4 s and a new rotation is picked about 5 s later.
        /// </summary>
        private float nextRotate_;

        private bool hover_;

        public WorkerButton(Vector2 pos, Base baseRef, string shortcut)
        {
            // The position is truncated to whole numbers before any child object is placed.
            pos_.x = (int)pos.x;
            pos_.y = (int)pos.y;

            baseRef_ = baseRef;

            // The cost is read once here and read again after each successful purchase.
            cost_ = baseRef.getWorkerCost();
            miningGfx_ = Worker.GetWorkerIdleGraphic();
            ccwGfx_ = Worker.GetWorkerCCWGraphic();
            cwGfx_ = Worker.GetWorkerCWGraphic();
            Text mineralCostGfx = new Text(cost_.ToString(), FontMgr.RECKENER, MINERAL_FONT_SIZE, UiMgr.RESOURCE_FONT_COLOR, UnityEngine.TextAlignment.Center);
            lockedGfx_ = new Graphic(new Graphic[] {LOCK_BG_GFX, LOCK_GRAPHIC});

            bgObj_ = new GraphicSceneObject(BG_GFX, SceneType.OVERLAY, pos_);
            // The icon starts on the counter-clockwise graphic, turned 90 degrees, until the idle
            // timer first runs out.
            typeObj_ = new GraphicSceneObject(ccwGfx_, SceneType.OVERLAY, pos_);
            mineralCostObj_ = new TextSceneObject(mineralCostGfx, SceneType.OVERLAY, pos_);

            typeObj_.move(IMG_OFFSET);
            typeObj_.setOrientation(90);
            mineralCostObj_.move(MINERAL_TXT_OFFSET);

            Vector2 shortcutTextPos = new Vector2(pos_.x + SHORTCUT_OFFSET.x, pos_.y + SHORTCUT_OFFSET.y);
            Text scText = new Text(shortcut, FontMgr.DROID_MONO, SHORTCUT_FONT_SIZE, ColorUtil.WHITE, UnityEngine.TextAlignment.Center);
            shortcutObj_ = new GraphicSceneObject(scText, SceneType.OVERLAY, shortcutTextPos);
            scText.free();

            mineralCostGfx.free();

            SceneMgr.Instance.addSceneObject(bgObj_);
            SceneMgr.Instance.addSceneObject(typeObj_);
            SceneMgr.Instance.addSceneObject(mineralCostObj_);
            SceneMgr.Instance.addSceneObject(shortcutObj_);

            // The timer is built at the origin, moved onto the button and kept hidden until a
            // cooldown starts.
            recastTimer_ = new TimerShape(BUTTON_POINTS, Math.Vector2Util.ZERO, TIMER_BG, SceneType.OVERLAY);

            recastTimer_.moveTo(pos_);
            recastTimer_.setVisible(false);

            // Left and top edges of the hit rectangle, rounded down: with pos_.x = 100 and a width
            // of 41, the edge is 79.5, floored to 79, so the rectangle spans 79 to 120.
            float buttonX = pos_.x - BUTTON_WIDTH * 0.5f;
            float buttonY = pos_.y - BUTTON_HEIGHT * 0.5f;

            // The button works best if the points are whole numbers.
            buttonY = Mathf.Floor(buttonY);
            buttonX = Mathf.Floor(buttonX);

            // In the constructor the vertical range is also shifted up by one pixel.
            BUTTON_SHAPE.reset(buttonX, buttonX + BUTTON_WIDTH, buttonY - 1.0f, buttonY + BUTTON_HEIGHT - 1.0f);
            // Registering here matches visible_ starting as true; setVisible later removes and
            // re-adds this object.
            interObj_ = new InteractiveObject(BUTTON_SHAPE, SceneType.OVERLAY, ZGroup.DEFAULT, 0, InputGroup.GAMEPLAY.flag_, false, onClick, onHover, onHoverOut);
            InputMgr.Instance.addInteractiveObject(interObj_);

            currTime_ = 0.0f;
            cooldown_ = baseRef.getWorkerCooldown();
            onCooldown_ = false;
            visible_ = true;
            canBuild_ = true;
            alpha_ = 1.0f;
            locked_ = false;
            nextRotate_ = RandomMgr.Instance.randFloatBetween(3.0f, 5.0f);

            hover_ = false;
        }

        /// <summary>
        /// Moves every child by the same delta, then rebuilds the hit rectangle from the new
        /// position, rounding up instead of down and without the one-pixel vertical shift.
        /// </summary>
        public override void move(Vector2 dist)
        {
            bgObj_.move(dist);
            typeObj_.move(dist);
            mineralCostObj_.move(dist);
            recastTimer_.move(dist);
            interObj_.move(dist);
            shortcutObj_.move(dist);

            pos_.x += dist.x;
            pos_.y += dist.y;

            float buttonX = pos_.x - BUTTON_WIDTH * 0.5f;
            float buttonY = pos_.y - BUTTON_HEIGHT * 0.5f;

            // The button works best if the points are whole numbers.
            buttonY = Mathf.Ceil(buttonY);
            buttonX = Mathf.Ceil(buttonX);

            BUTTON_SHAPE.reset(buttonX, buttonX + BUTTON_WIDTH, buttonY, buttonY + BUTTON_HEIGHT);
            interObj_.setShape(BUTTON_SHAPE);
        }

        public override void moveTo(Vector2 pos)
        {
            // Converts the absolute target into a delta so that all the bookkeeping in move is
            // reused.
            Vector2 dist = pos - pos_;
            move(dist);
        }

        public override void setZIndex(int zIndex)
        {
            bgObj_.setZIndex(zIndex);
            typeObj_.setZIndex(zIndex);
            mineralCostObj_.setZIndex(zIndex);
            recastTimer_.setZIndex(zIndex);
            shortcutObj_.setZIndex(zIndex);
        }

        public override int getZIndex()
        {
            // The background's z-index stands for the whole button.
            return bgObj_.getZIndex();
        }

        /// <summary>
        /// The timer always gets the full alpha, while the other parts are halved when the cost
        /// can't be paid: a request of 0.8 shows them at 0.4.
        /// </summary>
        public override void setAlpha(float alpha)
        {
            alpha_ = alpha;

            recastTimer_.setAlpha(alpha);

            if (!canBuild_)
            {
                alpha *= 0.5f;
            }
            bgObj_.setAlpha(alpha);
            typeObj_.setAlpha(alpha);
            shortcutObj_.setAlpha(alpha);

            mineralCostObj_.setAlpha(alpha);
        }

        public override float getAlpha()
        {
            // Returns the background's alpha, which can be half of the value passed to setAlpha.
            return bgObj_.getAlpha();
        }

        public override void setVisible(bool visible)
        {
            // Only a real change does anything, so the interactive object is never added or
            // removed twice in a row.
            if (visible_ != visible)
            {
                visible_ = visible;
                if(visible)
                {
                    bgObj_.setVisible(true);
                    // A locked button shows only its background (the lock graphic), and the timer
                    // comes back only if a cooldown is still running.
                    typeObj_.setVisible(!locked_);
                    mineralCostObj_.setVisible(!locked_);
                    shortcutObj_.setVisible(!locked_);
                    if (onCooldown_)
                    {
                        recastTimer_.setVisible(true);
                    }
                    InputMgr.Instance.addInteractiveObject(interObj_);
                }
                else
                {
                    bgObj_.setVisible(false);
                    typeObj_.setVisible(false);
                    mineralCostObj_.setVisible(false);
                    recastTimer_.setVisible(false);
                    shortcutObj_.setVisible(false);
                    InputMgr.Instance.removeInteractiveObject(interObj_);
                }
            }
        }

        public override bool getVisible()
        {
            return visible_;
        }

        /// <summary>
        /// The lock swaps the background graphic instead of hiding it; unlocking restores the
        /// content only if the button is currently visible.
        /// </summary>
        public override void setLocked(bool locked)
        {
            locked_ = locked;
            if (locked_)
            {
                bgObj_.setGraphic(lockedGfx_);
                typeObj_.setVisible(false);
                mineralCostObj_.setVisible(false);
                shortcutObj_.setVisible(false);
            }
            else
            {
                bgObj_.setGraphic(BG_GFX);
                typeObj_.setVisible(visible_);
                mineralCostObj_.setVisible(visible_);
                shortcutObj_.setVisible(visible_);
            }
        }

        public override bool getLocked()
        {
            return locked_;
        }

        public bool isOnCooldown()
        {
            return onCooldown_;
        }

        /// <summary>
        /// Fraction of the cooldown that has passed: 2.5 s into a 10 s cooldown gives 0.25; it
        /// reads 0 when no cooldown is running.
        /// </summary>
        public float getCooldownRatio()
        {
            return currTime_ / cooldown_;
        }

        public float getCooldownTime()
        {
            return cooldown_;
        }

        public override void update(float elapsedTime)
        {
            // While locked, nothing advances: the animation and the cooldown pause, and
            // affordability is not checked again.
            if (!locked_)
            {
                // Three phases of the idle animation: count down to the mining graphic, hold it
                // until -5, then pick a new 3–5 s delay and a random rotation direction.
                if (nextRotate_ > 0.0f)
                {
                    nextRotate_ -= elapsedTime;
                    if (nextRotate_ < 0.0f)
                    {
                        typeObj_.setGraphic(miningGfx_);
                    }
                }
                else if (nextRotate_ < -5.0f)
                {
                    nextRotate_ = RandomMgr.Instance.randFloatBetween(3.0f, 5.0f);
                    typeObj_.setGraphic(RandomMgr.Instance.randBoolean() ? ccwGfx_ : cwGfx_);
                }
                else
                {
                    nextRotate_ -= elapsedTime;
                }

                // The cooldown advances only after started_ is set.
                if (started_ && onCooldown_)
                {
                    currTime_ += elapsedTime;
                    if (currTime_ >= cooldown_)
                    {
                        currTime_ = 0.0f;
                        onCooldown_ = false;
                        recastTimer_.setVisible(false);

                        // The ratio is set back to full so the timer is ready for the next
                        // cooldown.
                        recastTimer_.setTimerRatio(1.0f);
                    }
                    else
                    {
                        recastTimer_.setTimerRatio(currTime_ / cooldown_);
                    }
                }

                Game game = GameMgr.Instance.getGame();
                bool canPay = game.canPay(cost_);
                // setAlpha is called again only when affordability actually changes, and the
                // stored alpha is reapplied with or without halving.
                if (canBuild_ != canPay)
                {
                    canBuild_ = canPay;
                    setAlpha(alpha_);
                }
            }
        }

        public override void onClick(bool playSnd)
        {
            // Clicks are checked in this order: locked (silently ignored), on cooldown, then cost;
            // each refusal logs a message and may play the error sound.
            if (!locked_)
            {
                if (!onCooldown_)
                {
                    Game game = GameMgr.Instance.getGame();
                    if (game.canPay(cost_))
                    {
                        // Minerals are taken before the base creates the worker.
                        game.removeMinerals(cost_);

                        baseRef_.createWorker();

                        // Reading the cost again after the worker is created makes the label show
                        // the price of the next worker.
                        cost_ = baseRef_.getWorkerCost();

                        string costString = cost_.ToString();
                        mineralCostObj_.setText(costString);

                        Text mineralCostGfx = new Text(costString, FontMgr.RECKENER, MINERAL_FONT_SIZE, Base.SHIELD_GREEN, UnityEngine.TextAlignment.Center);
                        // The label is placed again from the button position plus its fixed
                        // offset.
                        mineralCostObj_.moveTo(pos_);
                        mineralCostObj_.move(MINERAL_TXT_OFFSET);

                        if (cooldown_ > 0.0f)
                        {
                            onCooldown_ = true;
                            // The cooldown starts even while the button is hidden, but the timer
                            // is shown only if the button is visible.
                            recastTimer_.setVisible(visible_);
                        }

                        if (playSnd)
                        {
                            SoundObj buttonClickSnd = GameMgr.GetButtonClickSnd();
                            SoundMgr.Instance.playSound(buttonClickSnd, 100);
                        }

                        mineralCostGfx.free();
                    }
                    else
                    {
                        UiMgr uiMgr = GameMgr.Instance.getUiMgr();
                        uiMgr.displayLogMsg("Not enough data credits", MsgType.ERROR);

                        if (playSnd)
                        {
                            SoundObj errorSnd = GameMgr.GetErrorSnd();
                            SoundMgr.Instance.playSound(errorSnd, 1000);
                        }
                    }
                }
                else
                {
                    UiMgr uiMgr = GameMgr.Instance.getUiMgr();
                    uiMgr.displayLogMsg("Cannot allocate yet.", MsgType.ERROR);

                    if (playSnd)
                    {
                        SoundObj errorSnd = GameMgr.GetErrorSnd();
                        SoundMgr.Instance.playSound(errorSnd, 1000);
                    }
                }
            }
        }

        private void onHover()
        {
            // The hover background is used only when clicking could work; hover_ is still recorded
            // so that onHoverOut can restore the background later.
            if (!onCooldown_ && !hover_ && !locked_)
            {
                bgObj_.setGraphic(HOVER_BG_GFX);
            }

            hover_ = true;
        }

        private void onHoverOut()
        {
            // Restores the normal background after a hover, unless the lock graphic is showing.
            if (hover_ && !locked_)
            {
                bgObj_.setGraphic(BG_GFX);
            }

            hover_ = false;
        }

        /// <summary>
        /// The base reference is dropped so the button no longer keeps the base alive.
        /// </summary>
        public override void free()
        {
            // The base class is freed first, then the graphics this button created or fetched,
            // then its scene, timer and input objects.
            base.free();

            lockedGfx_.free();
            miningGfx_.free();
            ccwGfx_.free();
            cwGfx_.free();

            bgObj_.free();
            typeObj_.free();
            mineralCostObj_.free();
            shortcutObj_.free();
            recastTimer_.free();
            interObj_.free();

            baseRef_ = null;
        }
    }
}
