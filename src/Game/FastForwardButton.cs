/*
 * Drives a diamond-shaped overlay button: the first press starts enemy spawning, and later presses
 * skip ahead to the next wave, with a cooldown between presses. A Button receives the actual
 * press, an InteractiveObject above it handles hover colours and the no-tower message, a
 * TimerShape shows cooldown progress, and the image switches from the play graphic to the
 * fast-forward graphic. update advances the cooldown and darkens or re-enables the button, while
 * onClick chooses between start, skip and the error sound. Green shields act as a hint before the
 * start and after the skip hint time, and any press removes them.
 */
using System.Collections.Generic;
using UnityEngine;
using GameUtil;
using Math;
using Gfx;
using Scene;
using Ragdoll;
using Collision;
using Input;
using Sound;
using Util;
using Limbo;

namespace Game {
    public class FastForwardButton : UiButton {
    public static readonly float FIRST_COOLDOWN_TIME = 0.5f;
    public static readonly float COOLDOWN_TIME = 10.0f;
    public static readonly float MIN_SKIP_HINT_TIME = 60.0f;
    public static readonly float MAX_SKIP_HINT_TIME = 90.0f;
    public static readonly float SKIP_HINT_RATIO = 0.5f;
    public static readonly int SHIELD_QTY = 10;
    /// <summary>
    /// Flooring before doubling keeps the width an even whole number, so HALF_WIDTH is whole and
    /// the diamond's center falls on an integer coordinate.
    /// </summary>
    public static readonly int BUTTON_WIDTH = Mathf.FloorToInt(30.0f*MathUtil.SQRT_2*0.5f)*2; // Rounding instances of infinitely repeating floats
    public static readonly int BUTTON_HEIGHT = Mathf.FloorToInt(30.0f*MathUtil.SQRT_2*0.5f)*2; // Rounding instances of infinitely repeating floats
    public static readonly float HALF_WIDTH = BUTTON_WIDTH*0.5f; 
    public static readonly float HALF_HEIGHT = BUTTON_HEIGHT*0.5f; 
    /// <summary>
    /// The inner and outer half-extents move the diamond's vertices in or out by SQRT_2*0.5;
    /// INNER_BTN_POINTS, built from the inner values, gives the smaller diamond used by the
    /// cooldown timer and the hint shields.
    /// </summary>
    public static readonly float INNER_HALF_HEIGHT = HALF_HEIGHT-MathUtil.SQRT_2*0.5f; 
    public static readonly float INNER_HALF_WIDTH = HALF_WIDTH-MathUtil.SQRT_2*0.5f; 
    public static readonly float OUTTER_HALF_HEIGHT = HALF_HEIGHT+MathUtil.SQRT_2*0.5f; 
    public static readonly float OUTTER_HALF_WIDTH = HALF_WIDTH+MathUtil.SQRT_2*0.5f; 
    public static readonly Graphic BG_GFX = new VectorArt(-HALF_WIDTH, HALF_WIDTH, -HALF_HEIGHT, HALF_HEIGHT, Button.BORDER_COLOR, 0, new Color(0, 0, 0, 0.01f)); // Need a little bit of alpha to make the shape render clickable
    public static readonly Graphic DARK_BG_GFX = new VectorArt(-HALF_WIDTH, HALF_WIDTH, -HALF_HEIGHT, HALF_HEIGHT, Button.BORDER_COLOR_DISABLED, 0, new Color(0, 0, 0, 0.01f)); // Need a little bit of alpha to make the shape render clickable
    public static readonly Graphic HOVER_GFX = new VectorArt(-HALF_WIDTH, HALF_WIDTH, -HALF_HEIGHT, HALF_HEIGHT, Button.HOVER_COLOR, 0, new Color(0, 0, 0, 0.01f)); // Need a little bit of alpha to make the shape render clickable
    /// <summary>
    /// The four vertices sit on the axes (bottom, right, top, left), which makes the button a
    /// diamond rather than an axis-aligned box.
    /// </summary>
    public static readonly List<Vector2> BUTTON_POINTS = ListUtil.Create(Vector2Util.NEG_UNIT_Y*HALF_HEIGHT, 
                                                                      Vector2Util.UNIT_X*HALF_WIDTH, 
                                                                      Vector2Util.UNIT_Y*HALF_HEIGHT, 
                                                                      Vector2Util.NEG_UNIT_X*HALF_WIDTH);
    /// <summary>
    /// This shape is static and shared by every instance; the constructor rescales it for a while,
    /// so anything that builds from it must see it at scale 1.0 outside that window.
    /// </summary>
    public static readonly CollisionShape BUTTON_SHAPE = new CollisionPoly(BUTTON_POINTS);
    public static readonly float PLAY_BTN_SIZE = 10-MathUtil.SQRT_2;
    public static readonly Vector2 PLAY_BTN_OFFSET = new Vector2(PLAY_BTN_SIZE/3.0f, 0.0f);

    public static readonly List<Vector2> INNER_BTN_POINTS = ListUtil.Create(Vector2Util.NEG_UNIT_Y*INNER_HALF_HEIGHT, 
                                                                          Vector2Util.UNIT_X*INNER_HALF_WIDTH, 
                                                                          Vector2Util.UNIT_Y*INNER_HALF_HEIGHT, 
                                                                          Vector2Util.NEG_UNIT_X*INNER_HALF_WIDTH); 
    public static readonly List<Vector2> OUTTER_BTN_POINTS = ListUtil.Create(Vector2Util.NEG_UNIT_Y*OUTTER_HALF_HEIGHT, 
                                                                          Vector2Util.UNIT_X*OUTTER_HALF_WIDTH, 
                                                                          Vector2Util.UNIT_Y*OUTTER_HALF_HEIGHT, 
                                                                          Vector2Util.NEG_UNIT_X*OUTTER_HALF_WIDTH); 
    public static readonly Color DEFAULT_COLOR = Base.SHIELD_GREEN;
    /// <summary>
    /// Larger darken amounts give darker shades: hover is a light darkening of the shield green,
    /// and DARK_COLOR marks the inactive button.
    /// </summary>
    public static readonly Color HOVER_COLOR = ColorUtil.DarkenedCopy(DEFAULT_COLOR, 0.25f);
    public static readonly Color DARK_COLOR = ColorUtil.DarkenedCopy(DEFAULT_COLOR, 0.4f);
    public static readonly Color DARK_HOVER_COLOR = ColorUtil.DarkenedCopy(DEFAULT_COLOR, 0.625f);
    /************************************************ INSTANCE DATA ***************************************************/
    private SpawningMgr spawningMgrRef_;
    /// <summary>
    /// Receives the real press through onClick and is switched active or inactive to match the
    /// cooldown and finished states.
    /// </summary>
    private Button btn_;
    private Graphic ffGfx_;
    private Graphic playGfx_;
    private GraphicSceneObject imgObj_;
    /// <summary>
    /// Visible only while a cooldown runs; its ratio is currTime_/cooldown_.
    /// </summary>
    private TimerShape recastTimer_;
    /// <summary>
    /// Registered at int.MaxValue priority; it drives the hover colours and the no-tower message.
    /// </summary>
    private InteractiveObject interObj_;
    /// <summary>
    /// Null while alpha is at or below 1e-06, because setAlpha frees the obstacle then and
    /// recreates it later.
    /// </summary>
    private RagdollObstacle ragdollObs_;
    private List<Shield> playShields_ = new List<Shield>();
    /// <summary>
    /// Seconds counted in update once started_ is set; it restarts at 0 whenever a cooldown ends or
    /// a skip happens.
    /// </summary>
    private float currTime_;
    private float cooldown_;
    private bool onCooldown_;
    private bool visible_;
    private float alpha_;
    /// <summary>
    /// Set once no further wave can be skipped; after that, update never re-enables the button.
    /// </summary>
    private bool finished_;
    private bool startSpawning_;
    /// <summary>
    /// True once any skip happens, or from the start when the hint time is too short; either way it
    /// suppresses the skip-hint shields.
    /// </summary>
    private bool skipped_;
    private float skipHintTime_;
    /// <summary>
    /// Keeps the hover handlers from replacing the dark colour while the button is inactive.
    /// </summary>
    private bool isDark_;
    /*********************************************** CONSTRUCTORS *****************************************************/
    public FastForwardButton(Vector2 pos, SpawningMgr spawningMgrRef) : base() {
        // Flooring the position keeps the even-sized diamond on whole coordinates.
        pos_.x = Mathf.Floor(pos.x); 
        pos_.y = Mathf.Floor(pos.y); 
        spawningMgrRef_ = spawningMgrRef;
        playGfx_ = GetPlayGfx();
        ffGfx_ = GetFastForwardGfx();
        imgObj_ = new GraphicSceneObject(playGfx_, SceneType.OVERLAY, pos_ + Vector2Util.UNIT_X*0.25f + Vector2Util.UNIT_Y*2.0f);
        SceneMgr.Instance.addSceneObject(imgObj_);
        recastTimer_ = new TimerShape(INNER_BTN_POINTS, Vector2Util.ZERO, TIMER_BG, SceneType.OVERLAY, ZGroup.OVERLAY, 0);
        recastTimer_.moveTo(pos_);
        recastTimer_.setVisible(false);
        // Need to round these down due to rounding the width/height of the button which will move the center
        // if we do not do this.
        // Round down instances of infinitely repeating floats
        float l = pos_.x-BUTTON_WIDTH*0.5f; 
        float b = pos_.y-BUTTON_HEIGHT*0.5f; 
        b = Mathf.Floor(b);
        // Round down instances of infinitely repeating floats
        l = Mathf.Floor(l);

        Graphic bg = DrawUtil.toGraphic(BUTTON_SHAPE, Button.BORDER_COLOR, Button.BORDER_LINE_WIDTH, Button.BG_COLOR);
        Graphic hoverGfx = DrawUtil.toGraphic(BUTTON_SHAPE, Button.BORDER_COLOR, Button.BORDER_LINE_WIDTH, Button.HOVER_COLOR);
        Graphic pressedGfx = DrawUtil.toGraphic(BUTTON_SHAPE, Button.BORDER_COLOR, Button.BORDER_LINE_WIDTH, Button.HOVER_COLOR);
        Graphic disabledGfx = DrawUtil.toGraphic(BUTTON_SHAPE, ColorUtil.CreateColor(Button.BORDER_COLOR, 0.5f), Button.BORDER_LINE_WIDTH, Button.BG_COLOR_DISABLED);
        // The Button, the ragdoll obstacle and the interactive object are built from the shared
        // shape while it is scaled by 1.3, unlike the four graphics made just above at scale 1.0.
        BUTTON_SHAPE.setScale(1.3f);
        btn_ = new Button(BUTTON_SHAPE, bg, hoverGfx, pressedGfx, disabledGfx, SceneType.OVERLAY, 
            ZGroup.DEFAULT, -1, InputGroup.GAMEPLAY.flag_, onClick);
        btn_.moveTo(pos_);
        // Stays inactive until update sees at least one tower built.
        btn_.setActive(false);
        ragdollObs_ = RagdollMgr.Instance.createRagdollObstacle(BUTTON_SHAPE);
        ragdollObs_.moveTo(pos_);
        bg.free();
        hoverGfx.free();
        pressedGfx.free();
        disabledGfx.free();
        // We need this to account for the ragdoll levitate button because it is always hovering
        interObj_ = new InteractiveObject(
            BUTTON_SHAPE, 
            SceneType.OVERLAY, 
            ZGroup.DEFAULT, 
            int.MaxValue, 
            InputGroup.GAMEPLAY.flag_, 
            true, 
            onInterObjClick, 
            onHover, 
            onHoverOut, 
            onHover, 
            onHoverOut, 
            onHover, 
            onHoverOut);
        InputMgr.Instance.addInteractiveObject(interObj_);
        interObj_.moveTo(pos_);
        // Restores the shared static shape; leaving it at 1.3 would affect every later instance
        // and the obstacle that setAlpha recreates.
        BUTTON_SHAPE.setScale(1.0f);
        currTime_ = 0;
        cooldown_ = 0.0f;
        onCooldown_ = false;
        visible_ = true;
        alpha_ = 1.0f;
        startSpawning_ = false;
        finished_ = false;
        // The hint time is half the final wave's start time, capped at 90 s, and a result under 60
        // s marks the hint as used. For example, a final wave at 100 s gives 50 and no hint, 150 s
        // gives 75, and 300 s gives 150, capped to 90.
        skipHintTime_ = Mathf.Min(MAX_SKIP_HINT_TIME, spawningMgrRef.getFinalWaveStartTime()*SKIP_HINT_RATIO);
        skipped_ = skipHintTime_ < MIN_SKIP_HINT_TIME;
        isDark_ = false;
    }
    /************************************************* OPERATIONS *****************************************************/
    public override void move(Vector2 dist) {
        // Every part moves by the same offset, including each hint shield and the ragdoll obstacle
        // when it exists, so all stay centered on pos_.
        imgObj_.move(dist);
        interObj_.move(dist);
        recastTimer_.move(dist);
        btn_.move(dist);
        foreach (Shield shield in playShields_) {
            shield.move(dist);
        }
        if (ragdollObs_ != null) {
            ragdollObs_.move(dist);
        }
        pos_ += dist;
    }

    public override void moveTo(Vector2 pos) {
        // Converts the target into a relative offset so that all parts go through move and stay
        // together.
        Vector2 dist = pos-pos_;
        move(dist);
    }
    
    public override void setZIndex(int zIndex) {
        imgObj_.setZIndex(zIndex);
        recastTimer_.setZIndex(zIndex);
        interObj_.setZIndex(zIndex);
    }

    /// <summary>
    /// Reports the image's z index, which setZIndex keeps in step with the timer and the
    /// interactive object.
    /// </summary>
    public override int getZIndex() { return imgObj_.getZIndex(); }

    public override void setAlpha(float alpha) { 
        alpha_ = alpha; 
        btn_.setAlpha(alpha);
        imgObj_.setAlpha(alpha);
        recastTimer_.setAlpha(alpha);
        foreach (Shield shield in playShields_) {
            shield.setAlpha(alpha);
        }
        // At zero alpha the ragdoll obstacle is freed and nulled; any higher alpha recreates a
        // missing one at pos_, using BUTTON_SHAPE at its normal scale of 1.0.
        if (alpha_ <= 1e-06f) {
            if (ragdollObs_ != null) {
                ragdollObs_.free();
                ragdollObs_ = null;
            }
        } else {
            if (ragdollObs_ == null) {
                ragdollObs_ = RagdollMgr.Instance.createRagdollObstacle(BUTTON_SHAPE);
                ragdollObs_.moveTo(pos_);
            }
        }
    }

    public override float getAlpha() { return alpha_; }
    public override void setVisible(bool visible) { 
        // Acts only on a change, so the interactive object is never added to or removed from the
        // input manager twice in a row.
        if (visible_ != visible) {
            visible_ = visible;
            if (visible) {
                imgObj_.setVisible(true);
                // The timer reappears only if a cooldown is still running.
                if (onCooldown_) {
                    recastTimer_.setVisible(true); 
                }
                InputMgr.Instance.addInteractiveObject(interObj_);
            } else {
                imgObj_.setVisible(false);
                recastTimer_.setVisible(false); 
                InputMgr.Instance.removeInteractiveObject(interObj_);
           }
        }
    }
    public override bool getVisible() { return visible_; }

    public override void update(float elapsedTime) {
        // Before started_, the button follows the tower count every frame: with towers it is
        // active and green and shows the hint shields; without towers it is dark, inactive and has
        // no shields.
        if (!started_) {
           TowerMgr towerMgr = GameMgr.Instance.getTowerMgr();
           if (towerMgr.getTowersBuilt() > 0) { addPlayShields(); btn_.setActive(true); isDark_ = false; imgObj_.setColor(DEFAULT_COLOR); }
           else { isDark_ = true; imgObj_.setColor(DARK_COLOR); removePlayShields(); btn_.setActive(false); }
        } else {
            currTime_ += elapsedTime;
            if (onCooldown_) {
                // When the cooldown runs out, currTime_ restarts at 0, so the skip hint below
                // counts from that moment. Otherwise the timer fills by currTime_/cooldown_; for
                // example, 4 s into a 10 s cooldown shows 0.4.
                if (currTime_ >= cooldown_) {
                    currTime_ = 0; onCooldown_ = false; isDark_ = false; recastTimer_.setVisible(false); 
                    recastTimer_.setTimerRatio(1.0f); imgObj_.setColor(DEFAULT_COLOR); btn_.setActive(true);
                } else { recastTimer_.setTimerRatio(currTime_/cooldown_); }
            } else if (!finished_ && !spawningMgrRef_.canSkipToNextWave()) { 
                finished_ = true; isDark_ = true; imgObj_.setColor(DARK_COLOR); btn_.setActive(false);
            } else if (!skipped_ && currTime_ > skipHintTime_) {  addPlayShields(); }
        }
        // Only update the shields if they are visible, this prevents unnecessary updates, specifically members 
        // having their remove methods called and cluttering up pending remove lists, members checking if they are 
        // close enough to remove, etc...
        foreach (Shield shield in playShields_) { shield.update(elapsedTime); }
    }

    private void addPlayShields() {
        // The empty check means that calling this every frame adds the four shields only once.
        if (playShields_.Count == 0) {
            playShields_.Add(new Shield(pos_, INNER_BTN_POINTS, 2.0f, SceneType.OVERLAY, GameMgr.Instance.getLimboMgr(), 
                        ZGroup.GRID, ZGroup.GRID, true, false, false, 1.25f, 2.0f, true, Base.SHIELD_GREEN));
            playShields_.Add(new Shield(pos_, INNER_BTN_POINTS, 2.5f, SceneType.OVERLAY, GameMgr.Instance.getLimboMgr(), 
                        ZGroup.GRID, ZGroup.GRID, true, false, false, 1.25f, 2.0f, true, Base.SHIELD_GREEN));
            playShields_.Add(new Shield(pos_, INNER_BTN_POINTS, 4.5f, SceneType.OVERLAY, GameMgr.Instance.getLimboMgr(), 
                        ZGroup.GRID, ZGroup.GRID, true, false, false, 1.25f, 2.0f, true, Base.SHIELD_GREEN));
            playShields_.Add(new Shield(pos_, INNER_BTN_POINTS, 5.0f, SceneType.OVERLAY, GameMgr.Instance.getLimboMgr(), 
                        ZGroup.GRID, ZGroup.GRID, true, false, false, 1.25f, 2.0f, true, Base.SHIELD_GREEN));
        }
    }

    private void removePlayShields() {
        // Empties the list, so the next addPlayShields call builds a fresh set.
        ListUtil.ClearAndFree(playShields_);
    }

    /// <summary>
    /// Before the start, this only explains why nothing happens when no tower is built; btn_
    /// handles the press itself through onClick.
    /// </summary>
    private void onInterObjClick() { 
        if (!started_) {
            TowerMgr towerMgr = GameMgr.Instance.getTowerMgr();
            if (towerMgr.getTowersBuilt() == 0) {
                UiMgr uiMgr = GameMgr.Instance.getUiMgr();
                uiMgr.displayLogMsg("Must install tower programs", MsgType.ERROR);
            }
        }
    }

    public override void onClick(bool playSnd) {
        Game game = GameMgr.Instance.getGame();
        // First press: starts spawning, swaps to the fast-forward image and holds a 0.5 s cooldown
        // before any skip is allowed.
        if (!startSpawning_) {
            startSpawning_ = true;
            onCooldown_ = true;
            cooldown_ = FIRST_COOLDOWN_TIME;
            btn_.setActive(false);
            EventStartSpawning esEvt = new EventStartSpawning();
            game.broadcastEvent(esEvt);
            imgObj_.setGraphic(ffGfx_);
            imgObj_.setColor(DARK_COLOR);
            isDark_ = true;
            recastTimer_.setVisible(true); 
            removePlayShields();
            if (playSnd) { 
                SoundObj clickSnd = GameMgr.GetButtonClickSnd();
                SoundMgr.Instance.playSound(clickSnd, 100);
            }
        } else if (!onCooldown_ && spawningMgrRef_.canSkipToNextWave()) {
            // skip is the number of seconds jumped ahead; it sets the cooldown, feeds the game
            // stats and goes out in the broadcast event.
            float skip = spawningMgrRef_.skipToNextWave();
            skipped_ = true;
            removePlayShields(); // remove shields here too, this way if we skip a wave before the skip hint begins, shields wont be displayed
            // If another skip will still be possible, the cooldown is the skipped time clamped to
            // 1e-06–10 s: 3.2 s gives 3.2, 25 s gives 10, and 0 gives 1e-06. The lower bound keeps
            // update's currTime_/cooldown_ from dividing by zero. Otherwise the button is marked
            // finished.
            if (spawningMgrRef_.canSkipToNextWave()) {
                currTime_ = 0;
                cooldown_ = Mathf.Clamp(skip, 1e-06f, COOLDOWN_TIME);
                onCooldown_ = true;
                recastTimer_.setVisible(true); 
            } else { finished_ = true; }
            isDark_ = true;
            imgObj_.setColor(DARK_COLOR);
            btn_.setActive(false);
            GameStats stats = GameMgr.Instance.getGameStats();
            stats.addTimeSkipped(skip);
            EventWaveSkip waveSkipEvt = new EventWaveSkip(skip);
            game.broadcastEvent(waveSkipEvt);
            // The multiplier is shown as a percent gain: 1.25 gives 125-100 = 25, displayed as
            // SCORE +25%. A multiplier of 1.0 or less shows nothing.
            int scoreMulti = Mathf.FloorToInt(stats.getTimeMultiplier()*100) - 100;
            if (scoreMulti > 0) {
                LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
                Text scoreText = new Text("SCORE +"+scoreMulti.ToString()+"%", FontMgr.RECKENER, 12, Base.SHIELD_GREEN, TextAlignment.Center);
                scoreText.moveTo(pos_);
                // The fader is sent to the limbo manager, and the local Text is freed once the
                // fader has been built from it.
                GraphicFader fader = new GraphicFader(scoreText, SceneType.OVERLAY, -20f);
                scoreText.free();
                limboMgr.sendUpdatedObj(fader);
            }
            if (playSnd) { 
                SoundObj clickSnd = GameMgr.GetButtonClickSnd();
                SoundMgr.Instance.playSound(clickSnd, 100);
            }
        } else { if (playSnd) { SoundObj errSnd = GameMgr.GetErrorSnd(); SoundMgr.Instance.playSound(errSnd, 100); } }
    }

    /// <summary>
    /// While the button is dark, hovering keeps the dark colour, so an inactive button gives no
    /// hover feedback.
    /// </summary>
    private void onHover() { imgObj_.setColor(isDark_ ? DARK_COLOR : HOVER_COLOR); }
    private void onHoverOut() { imgObj_.setColor(isDark_ ? DARK_COLOR : DEFAULT_COLOR); }

    /// <summary>
    /// Locking is not supported: setLocked ignores its argument and getLocked always returns false.
    /// </summary>
    public override void setLocked(bool locked) { /* NOT LOCKABLE */ }
    public override bool getLocked() { return false; /* NOT LOCKABLE */ }
    /************************************************* MEMORY *********************************************************/
    public override void free() {
        // ragdollObs_ may already be null if alpha was set to zero, which is why it is checked.
        base.free();
        btn_.free();
        removePlayShields();
        playGfx_.free();
        ffGfx_.free();
        imgObj_.free();
        recastTimer_.free();
        interObj_.free();
    	if (ragdollObs_ != null) {
            ragdollObs_.free();
        }
    }
    }
    
}
