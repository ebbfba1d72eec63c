/*
 * Builds and runs the in-game heads-up layer. It shows six tower buttons with build-info windows
 * and number-key shortcuts, a shaking mineral counter beside the base, an energy counter that
 * fades in and out, a next-wave strip of creature icons with a countdown and fast-forward button,
 * a message log, and one slot for the current info window. The constructor lays all of this out
 * from the overlay and combat viewport sizes and hooks the overlay-resize and START_SPAWNING
 * events; the START_SPAWNING handler then switches to WAVE_START, which refreshes the next-wave
 * strip. Each frame, update ticks buttons, resource texts, the log, the current window and the
 * transient messages, graphics and arrows, and moves closed ones into a limbo list until they
 * finish. free unhooks the listeners and releases the scene objects the manager created.
 */
namespace Game {
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Gfx = global::Gfx;
    using Input = global::Input;
    using Math = global::Math;
    using Ragdoll = global::Ragdoll;
    using Scene = global::Scene;
    using Sound = global::Sound;
    using Util = global::Util;

    using Color = UnityEngine.Color;
    using Font = UnityEngine.Font;
    using TextAlignment = UnityEngine.TextAlignment;

    using Description_iList = System.Collections.Generic.IList<Description>;
    using Description_List = System.Collections.Generic.List<Description>;
    using Graphic_List = System.Collections.Generic.List<global::Gfx.Graphic>;

    using UI_List = System.Collections.Generic.List<UiButton>;
    using UpdatedId_List = System.Collections.Generic.List<int>;
    using UpdatedObj_List = System.Collections.Generic.List<IUIUpdatedConditional>;
    using UpdatedObjLimbo_LnkList = System.Collections.Generic.LinkedList<IUIUpdatedConditional>;

    using TowerBtn_Map = System.Collections.Generic.Dictionary<TowerType, TowerButton>;
    using TowerWnd_Map = System.Collections.Generic.Dictionary<TowerType, IUIUpdatedConditional>;
    using UiButton_List = System.Collections.Generic.List<UiButton>;

    using TowerType_List = System.Collections.Generic.List<TowerType>;

    public class UiMgr {
        //  Static
        private static readonly float BORDER_SPACER = WindowUtil.SPACER;
        /// <summary>
        /// Horizontal gap between tower-button slots: the fixed 5 units plus the button border
        /// width. It is also subtracted twice from the next-wave strip width in initNextWaveBg.
        /// </summary>
        private static readonly float BUTTON_SPACER = 5.0f + Button.BORDER_LINE_WIDTH;
        /// <summary>
        /// Seconds for the countdown and creature icons to fade from 0 to 1 once spawning has
        /// started; update adds elapsed/1.5 to their alpha each frame.
        /// </summary>
        private static readonly float FADE_IN_TIME = 1.5f;
        /// <summary>
        /// Seconds for the countdown, icons, strip background and fast-forward button to fade out
        /// once no further wave is left to display.
        /// </summary>
        private static readonly float FADE_OUT_TIME = 2.5f;
        /// <summary>
        /// Energy counter timing: it fades in over 0.25 s after a change, holds for 1 s, then fades
        /// out over 2 s. A change is therefore fully hidden again about 3.25 s later.
        /// </summary>
        private static readonly float ENERGY_FADE_OUT_TIME = 2.0f;
        private static readonly float ENERGY_FADE_IN_TIME = 0.25f;
        private static readonly float ENERGY_LINGER_TIME = 1.0f;

        /// <summary>
        /// Size and wrap width of the uppercase text that showMsg puts in its InfoWindow.
        /// </summary>
        public static readonly int MSG_FONT_SIZE = 16;
        public static readonly int MSG_MAX_WIDTH = 260;
        public static readonly Color MSG_FONT_COLOR = Base.SHIELD_GREEN;
        /// <summary>
        /// getMineralFontSize picks one of these three sizes so that larger mineral counts use
        /// smaller text.
        /// </summary>
        public static readonly int RESOURCE_LARGE_FONT_SIZE = 20;
        public static readonly int RESOURCE_FONT_SIZE = 16;
        public static readonly int RESOURCE_SMALL_FONT_SIZE = 12;
        public static readonly Color RESOURCE_FONT_COLOR = Base.SHIELD_GREEN;
        public static readonly Font DESCRIPTION_FONT = Gfx.FontMgr.DROID_BOLD;
        /// <summary>
        /// Shared by the Create*Text helpers and CreateDescriptionGfx for description rows and
        /// labels.
        /// </summary>
        public static readonly int DESCRIPTION_FONT_SIZE = 10;
        public static readonly int SCORE_FONT_SIZE = 20;
        public static readonly int NAME_FONT_SIZE = 14;
        /// <summary>
        /// Label colour for CreateLabelText: the utility green lightened by two thirds.
        /// </summary>
        public static readonly Color LABEL_COLOR = Util.ColorUtil.LightenedCopy(Util.ColorUtil.GREEN, 2.0f / 3.0f);

        /// <summary>
        /// Static scratch lists shared by every CreateDescriptionGfx call. Each call fills them and
        /// empties them before it returns, so calls must not overlap.
        /// </summary>
        private static readonly Graphic_List Graphics = new Graphic_List();
        private static readonly Description_List Descriptions = new Description_List();

        //  Member
        private Game gameRef_;
        private TowerMgr towerMgrRef_;
        private SpawningMgr spawningMgrRef_;
        private Limbo.LimboMgr limboMgrRef_;

        private GameMap mapRef_;

        /// <summary>
        /// Replaced wholesale in onOverlayResize. Tower windows and the next-wave strip are rebuilt
        /// against the new value.
        /// </summary>
        private Math.AABBox overlayDims_ = new Math.AABBox();
        /// <summary>
        /// The combat viewport narrowed by WindowUtil.BORDER on each side, with a fixed vertical
        /// span of 30 to 290. Tower info windows are placed inside it.
        /// </summary>
        private Math.AABBox combatDims_ = new Math.AABBox();

        /// <summary>
        /// Transient UI objects (messages, graphics, arrows), index-aligned with updatedIds_. Entry
        /// i of each list always describes the same object, so removals must hit both lists at the
        /// same index.
        /// </summary>
        private UpdatedObj_List updatedObjs_ = new UpdatedObj_List();
        private List<IUIHoverListener> hoverListeners_ = new List<IUIHoverListener>();
        /// <summary>
        /// Integer ids parallel to updatedObjs_. clearInfo finds an object by looking up its id
        /// here.
        /// </summary>
        private UpdatedId_List updatedIds_ = new UpdatedId_List();
        /// <summary>
        /// Objects that are already closed but still animating out. update frees each one once
        /// doneUpdating reports true.
        /// </summary>
        private UpdatedObjLimbo_LnkList updatedObjsLimbo_ = new UpdatedObjLimbo_LnkList();

        /// <summary>
        /// Keyed by tower type. Dictionary.Add throws if the map lists the same tower type twice.
        /// </summary>
        private TowerBtn_Map towerBtnMap_ = new TowerBtn_Map();
        /// <summary>
        /// Prebuilt, closed build-info windows per tower type. displayTowerBuildInfo reopens them
        /// instead of creating new ones, and clearInfo never sends them to limbo.
        /// </summary>
        private TowerWnd_Map towerWndMap_ = new TowerWnd_Map();
        /// <summary>
        /// Holds the six tower buttons in slot order, followed by the fast-forward button added
        /// last. getTowerBtnPos, getTowerBtnBounds and getStartBtnBounds index into this order.
        /// </summary>
        private UI_List uiBtns_ = new UI_List();
        /// <summary>
        /// Created only when TOUCH_INPUT is set. Every code path that moves or frees it checks the
        /// same flag.
        /// </summary>
        private Button pauseBtn_;
        private Action signalPause_;

        /// <summary>
        /// The single exclusive info window. Every display* method first clears the previous one
        /// through clearInfo before replacing it.
        /// </summary>
        private IUIUpdatedConditional window_;
        /// <summary>
        /// Set and cleared together with window_. Its id_ is what clearInfo matches against.
        /// </summary>
        private UiId windowId_;
        private MsgLog msgLog_;
        private FastForwardButton fforwardBtn_;

        private TowerType_List towerTypes_ = new TowerType_List();

        /// <summary>
        /// Last WaveInfo of the batch currently shown in the strip. It becomes null once the
        /// spawning manager returns no further waves, which switches update to the fade-out branch.
        /// </summary>
        private WaveInfo lastDisplayedWave_;
        private List<WaveInfo> nextWaveInfos_;
        private Gfx.TextSceneObject countdownTxt_;
        private bool spawningStarted_;
        private List<Ragdoll.RagdollObstacle> ragdollObstacles_ = new List<Ragdoll.RagdollObstacle>();
        private List<Gfx.GraphicSceneObject> creatureObjs_ = new List<Gfx.GraphicSceneObject>();
        /// <summary>
        /// Horizontal span the creature icons are spread across, centred on creatureObjPos_. Both
        /// are recomputed by initNextWaveBg.
        /// </summary>
        private float creatureObjWidth_;
        private Vector2 creatureObjPos_ = new Vector2();
        private Gfx.GraphicSceneObject nextWaveBg_;
        private Ragdoll.RagdollObstacle nextWaveBgRagdollObs_;

        /// <summary>
        /// Mineral count currently displayed, capped at 9999. It is compared each frame with the
        /// game value to detect changes.
        /// </summary>
        private uint minerals_;
        private Vector2 mineralIconPos_ = new Vector2();
        private uint energy_;
        private Vector2 energyIconPos_ = new Vector2();
        /// <summary>
        /// Seconds since the energy value last changed. updateEnergyText picks the fade-in, hold or
        /// fade-out phase from it.
        /// </summary>
        private float timeSinceEnergyChange_;
        private Gfx.TextSceneObject mineralsTxt_;
        private Gfx.GraphicSceneObject energyIcon_;
        private Gfx.TextSceneObject energyTxt_;
        /// <summary>
        /// Holds the resting position of the mineral text. updateMineralText moves the text to the
        /// shaker's current position every frame.
        /// </summary>
        private Util.PositionShaker mineralsShaker_;

        /// <summary>
        /// Order matters here. The overlay dimensions are read before the buttons are laid out. The
        /// tower buttons go into uiBtns_ before the fast-forward button, so that button ends up
        /// last. initNextWaveBg runs before displayNextCreatureWaves, which needs creatureObjWidth_
        /// and creatureObjPos_.
        /// </summary>
        public UiMgr(Game gameRef, GameMap mapRef, TowerMgr towerMgrRef, SpawningMgr spawningMgrRef,
                     Limbo.LimboMgr limboMgrRef, Action signalPause) {
            this.gameRef_ = gameRef;
            this.towerMgrRef_ = towerMgrRef;
            this.spawningMgrRef_ = spawningMgrRef;
            this.limboMgrRef_ = limboMgrRef;

            this.mapRef_ = mapRef;
            Math.AABBox overlayDims = Scene.ViewportType.OVERLAY.getDims();
            // Message log box starts 5 units in from the overlay's left edge and is 345 wide,
            // spanning 32 to 110 units below the top.
            Math.AABBox msgLogDims = new Math.AABBox(overlayDims.l_ + 5.0f, overlayDims.l_ + 350.0f,
                                                  overlayDims.t_ + 32.0f, overlayDims.t_ + 110.0f);
            msgLog_ = new MsgLog(msgLogDims, Scene.SceneType.OVERLAY);
            // Resizes are handled in onOverlayResize, which repositions everything laid out below.
            // free removes this listener again.
            Scene.ViewportType.OVERLAY.addResizeListener(onOverlayResize);
            this.signalPause_ = signalPause;

            this.overlayDims_ = Scene.ViewportType.OVERLAY.getDims();
            this.combatDims_ = Scene.ViewportType.COMBAT_AREA.getDims();
            // reset takes left, right, top and bottom. Only the horizontal extent keeps the
            // viewport's values, each side inset by the border.
            combatDims_.reset(combatDims_.l_ + WindowUtil.BORDER, combatDims_.r_ - WindowUtil.BORDER, 30.0f, 290.0f);
            // createTowerBtnsAndWindows and the shortcut handlers index entries 0 to 5 of this
            // list directly.
            this.towerTypes_ = mapRef.getTowerTypes();

            createTowerBtnsAndWindows();

            minerals_ = gameRef.getMinerals();
            // Mineral text sits half a unit right of the base with y raised by 2, in combat-scene
            // coordinates, so it tracks the map rather than the screen.
            Vector2 tempPos = mapRef.getBaseRef().getPosition() + Math.Vector2Util.UNIT_X * 0.5f;
            tempPos.y += 2.0f;
            mineralIconPos_ = tempPos;

            // The font size follows the digit count, e.g. 7 minerals gives size 20 and 350 gives
            // size 12.
            int resourceFontSize = getMineralFontSize(minerals_);
            Gfx.Text mineralsText = new Gfx.Text(minerals_.ToString(), Gfx.FontMgr.RECKENER, resourceFontSize, UiMgr.RESOURCE_FONT_COLOR,
                                                  TextAlignment.Center);
            this.mineralsTxt_ = new Gfx.TextSceneObject(mineralsText, Scene.SceneType.COMBAT, tempPos, Scene.ZGroup.OVERLAY, int.MaxValue);
            Scene.SceneMgr.Instance.addSceneObject(mineralsTxt_);
            mineralsText.free();

            // The shaker is seeded with the text's resting spot; each frame updateMineralText
            // moves the text to its position.
            mineralsShaker_ = new Util.PositionShaker(tempPos, 0.0625f);

            // Starting past 0.25 + 1 + 2 + 1 = 4.25 s puts the counter straight into the fade-out
            // phase, so it stays invisible until the energy value first changes.
            timeSinceEnergyChange_ = ENERGY_FADE_IN_TIME + ENERGY_LINGER_TIME + ENERGY_FADE_OUT_TIME + 1.0f;
            // Energy icon goes near the overlay's top-left corner, inset by half the border spacer
            // plus fixed offsets, floored to whole units.
            tempPos.x = Mathf.Floor(overlayDims_.l_ + BORDER_SPACER * 0.5f + 12.0f);
            tempPos.y = Mathf.Floor(overlayDims_.t_ + BORDER_SPACER * 0.5f + 10.0f);
            energy_ = gameRef.getEnergy();
            Gfx.Graphic energyGfx = Energy.GetEnergyGfx();
            energyGfx.setScale(1.15f);
            this.energyIcon_ = new Gfx.GraphicSceneObject(energyGfx, Scene.SceneType.OVERLAY, tempPos, Scene.ZGroup.OVERLAY, int.MaxValue);
            energyIconPos_ = tempPos;
            // Starts invisible; updateEnergyText raises the alpha when energy changes.
            energyIcon_.setAlpha(0.0f);
            energyGfx.free();

            // Text sits 12 right and 2 below the icon and is left-aligned, so longer numbers grow
            // away from the icon.
            tempPos.x += 12.0f;
            tempPos.y += 2.0f;
            Gfx.Text energyText = new Gfx.Text(energy_.ToString(), Gfx.FontMgr.RECKENER, RESOURCE_FONT_SIZE, Util.ColorUtil.TEAL,
                                               TextAlignment.Left);
            this.energyTxt_ = new Gfx.TextSceneObject(energyText, Scene.SceneType.OVERLAY, tempPos, Scene.ZGroup.OVERLAY, int.MaxValue);
            energyTxt_.setAlpha(0.0f);
            energyText.free();

            // On maps without energy the icon and text are built and updated but never added to
            // the scene.
            if(mapRef.canSpawnEnergy()) {
                Scene.SceneMgr.Instance.addSceneObject(energyTxt_);
                Scene.SceneMgr.Instance.addSceneObject(energyIcon_);
            }

            if(Glitch.EngineConstants.Instance.TOUCH_INPUT) {
                // Pause button sits in the top-right corner, mirroring the energy icon's inset
                // from the left.
                this.pauseBtn_ = UiButton.CreatePauseBtn(Scene.SceneType.OVERLAY, Scene.ZGroup.DEFAULT, 
                                                     0, Input.InputGroup.GAMEPLAY.flag_, onPause);
                tempPos.x = Mathf.Floor(overlayDims_.r_ - BORDER_SPACER * 0.5f - 12.0f);
                tempPos.y = Mathf.Floor(overlayDims_.t_ + BORDER_SPACER * 0.5f + 10.0f);
                this.pauseBtn_.move(tempPos);
            }

            // true creates the ragdoll obstacle matching the strip background, so ragdolls collide
            // with the strip.
            initNextWaveBg(true);

            // Centred horizontally. The y comes from tempPos, which at this point holds either the
            // energy text's y or, with touch input, the pause button's y.
            Vector2 nextWaveBtnPos = new Vector2(overlayDims_.center_.x, tempPos.y - 2.5f);
            fforwardBtn_ = new FastForwardButton(nextWaveBtnPos, spawningMgrRef_);
            // Appended after the six tower buttons, which makes it the last entry of uiBtns_.
            this.uiBtns_.Add(fforwardBtn_);

            Gfx.Text countdownText = new Gfx.Text(string.Empty, Gfx.FontMgr.RECKENER, 12, RESOURCE_FONT_COLOR, TextAlignment.Center);
            // Countdown text is offset 61 right and 1 up from the fast-forward button. It starts
            // empty and is filled in by update once spawning starts.
            this.countdownTxt_ = new Gfx.TextSceneObject(countdownText, Scene.SceneType.OVERLAY, nextWaveBtnPos + new Vector2(61, -1));
            Scene.SceneMgr.Instance.addSceneObject(countdownTxt_);
            countdownText.free();

            // With spawningStarted_ false, displayNextCreatureWaves creates the first icons fully
            // opaque, and update leaves the countdown alone until START_SPAWNING arrives.
            this.spawningStarted_ = false;
            this.lastDisplayedWave_ = null;
            displayNextCreatureWaves();

            // One-shot: onStartSpawning unregisters itself and switches to WAVE_START.
            gameRef.addEventListener(GameEventType.START_SPAWNING.flag_, onStartSpawning);
        }

        private static Vector2 CreateMsgPos() {
            Math.AABBox overlayDims = Scene.ViewportType.OVERLAY.getDims();
            return new Vector2(overlayDims.center_.x, overlayDims.t_ + 70.0f);
        }

        /// <summary>
        /// Anchor for messages and info windows: horizontally centred, 70 units below the overlay
        /// top. It is recomputed on each call, so it follows resizes.
        /// </summary>
        public static Vector2 GetWindowMsgPos() {
            Math.AABBox overlayDims = Scene.ViewportType.OVERLAY.getDims();
            return new Vector2(overlayDims.center_.x, overlayDims.t_ + 70.0f);
        }

        /// <summary>
        /// Lays out six equal slots centred on the overlay's bottom edge. Each slot gets a button,
        /// a closed build-info window and a number-key shortcut. The unlocked count is clamped to 1
        /// to 6 and button k (0-based) is locked when the count is at most k. For example, 3 towers
        /// leave slots 0 to 2 usable and lock slots 3 to 5; the first button can never be locked.
        /// </summary>
        private void createTowerBtnsAndWindows() {
            int unlockedTowers = Mathf.Clamp(mapRef_.getNumberOfTowers(), 1, 6);
            // Starting 2.5 slot widths left of centre puts the six slot centres at -2.5, -1.5,
            // -0.5, 0.5, 1.5 and 2.5 slots, which is symmetric about the centre.
            Vector2 pos = overlayDims_.center_ - Math.Vector2Util.UNIT_X * 2.5f *
                             (UiButton.BUTTON_WIDTH + BUTTON_SPACER);
            // Button centre is half a button height above the overlay bottom, then lowered by two
            // border widths.
            pos.y = overlayDims_.b_ - UiButton.HALF_HEIGHT + Button.BORDER_LINE_WIDTH * 2.0f;
            Math.AABBox btnBounds = new Math.AABBox();

            pos = Math.Vector2Util.FloorCopy(pos);

            TowerType towerType = towerTypes_[0];
            TowerButton towerBtn = new TowerButton(pos, towerType, towerMgrRef_, "1");
            btnBounds = towerBtn.getBounds();
            TowerInfoWindow towerInfoWnd;
            // Build window is anchored to the button bounds and labelled with the same shortcut
            // digit as the button. It is closed immediately so it waits for displayTowerBuildInfo.
            towerInfoWnd = TowerInfoWindow.CreateBuildInfoWindow(towerType, btnBounds, overlayDims_, "1");
            towerInfoWnd.close();

            uiBtns_.Add(towerBtn);
            towerWndMap_.Add(towerType, towerInfoWnd);
            towerBtnMap_.Add(towerType, towerBtn);
            // Number key 1 opens the first tower's builder while the gameplay input group is
            // active. removeTowerShortcutListeners must pass the same arguments to unhook it.
            Input.InputMgr.Instance.addInputActionListener(Input.InputAction.TOWER_1,
                                                           Input.InputState.PRESSED,
                                                           Input.InputGroup.GAMEPLAY.flag_,
                                                           towerShortcut1);
            towerBtn.setLocked(unlockedTowers <= 0);

            // Each following button moves one slot width plus spacer to the right.
            pos.x += UiButton.BUTTON_WIDTH + BUTTON_SPACER;

            towerType = towerTypes_[1];
            towerBtn = new TowerButton(pos, towerType, towerMgrRef_, "2");
            btnBounds = towerBtn.getBounds();
            towerInfoWnd = TowerInfoWindow.CreateBuildInfoWindow(towerType, btnBounds, overlayDims_, "2");
            towerInfoWnd.close();

            uiBtns_.Add(towerBtn);
            towerWndMap_.Add(towerType, towerInfoWnd);
            towerBtnMap_.Add(towerType, towerBtn);
            Input.InputMgr.Instance.addInputActionListener(Input.InputAction.TOWER_2,
                                                           Input.InputState.PRESSED,
                                                           Input.InputGroup.GAMEPLAY.flag_,
                                                           towerShortcut2);
            towerBtn.setLocked(unlockedTowers <= 1);

            pos.x += UiButton.BUTTON_WIDTH + BUTTON_SPACER;

            towerType = towerTypes_[2];
            towerBtn = new TowerButton(pos, towerType, towerMgrRef_, "3");
            btnBounds = towerBtn.getBounds();
            towerInfoWnd = TowerInfoWindow.CreateBuildInfoWindow(towerType, btnBounds, overlayDims_, "3");
            towerInfoWnd.close();

            uiBtns_.Add(towerBtn);
            towerWndMap_.Add(towerType, towerInfoWnd);
            towerBtnMap_.Add(towerType, towerBtn);
            Input.InputMgr.Instance.addInputActionListener(Input.InputAction.TOWER_3,
                                                           Input.InputState.PRESSED,
                                                           Input.InputGroup.GAMEPLAY.flag_,
                                                           towerShortcut3);
            towerBtn.setLocked(unlockedTowers <= 2);

            pos.x += UiButton.BUTTON_WIDTH + BUTTON_SPACER;

            towerType = towerTypes_[3];
            towerBtn = new TowerButton(pos, towerType, towerMgrRef_, "4");
            btnBounds = towerBtn.getBounds();
            towerInfoWnd = TowerInfoWindow.CreateBuildInfoWindow(towerType, btnBounds, overlayDims_, "4");
            towerInfoWnd.close();

            uiBtns_.Add(towerBtn);
            towerWndMap_.Add(towerType, towerInfoWnd);
            towerBtnMap_.Add(towerType, towerBtn);
            Input.InputMgr.Instance.addInputActionListener(Input.InputAction.TOWER_4,
                                                           Input.InputState.PRESSED,
                                                           Input.InputGroup.GAMEPLAY.flag_,
                                                           towerShortcut4);
            towerBtn.setLocked(unlockedTowers <= 3);

            pos.x += UiButton.BUTTON_WIDTH + BUTTON_SPACER;

            towerType = towerTypes_[4];
            towerBtn = new TowerButton(pos, towerType, towerMgrRef_, "5");
            btnBounds = towerBtn.getBounds();
            towerInfoWnd = TowerInfoWindow.CreateBuildInfoWindow(towerType, btnBounds, overlayDims_, "5");
            towerInfoWnd.close();

            uiBtns_.Add(towerBtn);
            towerWndMap_.Add(towerType, towerInfoWnd);
            towerBtnMap_.Add(towerType, towerBtn);
            Input.InputMgr.Instance.addInputActionListener(Input.InputAction.TOWER_5,
                                                           Input.InputState.PRESSED,
                                                           Input.InputGroup.GAMEPLAY.flag_,
                                                           towerShortcut5);
            towerBtn.setLocked(unlockedTowers <= 4);

            pos.x += UiButton.BUTTON_WIDTH + BUTTON_SPACER;

            towerType = towerTypes_[5];
            towerBtn = new TowerButton(pos, towerType, towerMgrRef_, "6");
            btnBounds = towerBtn.getBounds();
            towerInfoWnd = TowerInfoWindow.CreateBuildInfoWindow(towerType, btnBounds, overlayDims_, "6");
            towerInfoWnd.close();

            uiBtns_.Add(towerBtn);
            towerWndMap_.Add(towerType, towerInfoWnd);
            towerBtnMap_.Add(towerType, towerBtn);
            Input.InputMgr.Instance.addInputActionListener(Input.InputAction.TOWER_6,
                                                           Input.InputState.PRESSED,
                                                           Input.InputGroup.GAMEPLAY.flag_,
                                                           towerShortcut6);
            towerBtn.setLocked(unlockedTowers <= 5);
        }

        /// <summary>
        /// Ignores notifications with triggered false. Repositions the HUD after an overlay resize.
        /// The message log shifts by the change of the top-left corner, and the tower buttons by
        /// the change of the bottom edge. The corner items, strip background, fast-forward button,
        /// countdown and creature icons are recomputed from the new dimensions.
        /// </summary>
        private void onOverlayResize(Math.AABBox newDims, bool triggered) {
            if(triggered) {
                float yOffset = newDims.b_ - overlayDims_.b_;
                Vector2 xOffset = newDims.topLeft_ - overlayDims_.topLeft_;
                msgLog_.move(xOffset);
                // overlayDims_ must hold the new size before adjustTowerButtons, because the
                // rebuilt build windows are laid out against it.
                overlayDims_ = newDims;
                adjustTowerButtons(yOffset);
                // A zero-time update lets each button refresh after being moved, without advancing
                // any animation.
                foreach(UiButton btn in uiBtns_) {
                    btn.update(0.0f);
                }

                Vector2 tempPos = new Vector2(Mathf.Floor(overlayDims_.l_ + BORDER_SPACER * 0.5f + 12.0f),
                                              Mathf.Floor(overlayDims_.t_ + BORDER_SPACER * 0.5f + 10.0f));
                energyIcon_.moveTo(tempPos);
                energyIconPos_ = tempPos;

                tempPos.x += 12.0f;
                tempPos.y += 2.0f;
                energyTxt_.moveTo(tempPos);

                if(Glitch.EngineConstants.Instance.TOUCH_INPUT) {
                    tempPos.x = Mathf.Floor(overlayDims_.r_ - BORDER_SPACER * 0.5f - 12.0f);
                    tempPos.y = Mathf.Floor(overlayDims_.t_ + BORDER_SPACER * 0.5f + 10.0f);
                    pauseBtn_.moveTo(tempPos);
                }

                // The strip background is rebuilt rather than moved, keeping its current alpha so
                // a fade in progress continues.
                float tempAlpha = nextWaveBg_.getAlpha();
                nextWaveBg_.free();
                if(nextWaveBgRagdollObs_ != null) {
                    nextWaveBgRagdollObs_.free();
                }
                // The reference still holds the freed obstacle here, so the obstacle is recreated
                // exactly when one existed before; once update has nulled it after the fade-out,
                // none is recreated.
                initNextWaveBg(nextWaveBgRagdollObs_ != null, tempAlpha);

                Vector2 nextWaveBtnPos = new Vector2(overlayDims_.center_.x, energyIconPos_.y - 2.5f);
                fforwardBtn_.moveTo(nextWaveBtnPos);
                tempPos.y = Mathf.Floor(overlayDims_.t_ + BORDER_SPACER * 0.5f + 7.5f);
                countdownTxt_.moveTo(nextWaveBtnPos + new Vector2(61, -1));

                List<CreatureType> tempCreatureTypes = new List<CreatureType>();

                foreach(WaveInfo waveInfo in nextWaveInfos_) {
                    tempCreatureTypes.Add(waveInfo.getCreatureType());
                }
                tempCreatureTypes.Sort((Comparison<CreatureType>)CreatureType.CompareCreatureTypes);
                float totalCreatureWidth = 0;
                foreach(Gfx.GraphicSceneObject so in creatureObjs_) {
                    totalCreatureWidth += so.width_;
                }
                // Re-spreads the existing icons with the same proportional spacing as
                // displayNextCreatureWaves; see the worked example there.
                float widthScale = creatureObjWidth_ / totalCreatureWidth;
                Vector2 nextPos = creatureObjPos_ - creatureObjWidth_ * Math.Vector2Util.UNIT_X * 0.5f;
                int creatureObjsCount = nextWaveInfos_.Count;
                for(int i = 0; i < creatureObjsCount; ++i) {
                    WaveInfo waveInfo = nextWaveInfos_[i];
                    Gfx.GraphicSceneObject so = creatureObjs_[i];
                    nextPos += so.width_ * widthScale * Math.Vector2Util.UNIT_X * 0.5f;
                    so.moveTo(nextPos);
                    nextPos += so.width_ * widthScale * Math.Vector2Util.UNIT_X * 0.5f;
                }

                // Iterates over copies because clearInfo swap-removes from the live lists. The
                // copies keep index i pointing at the same object and id throughout the loop.
                UpdatedId_List updatedIds = new UpdatedId_List(updatedIds_);
                UpdatedObj_List updatedObjs = new UpdatedObj_List(updatedObjs_);
                creatureObjsCount = updatedObjs_.Count;
                for(int i = 0; i < creatureObjsCount; ++i) {
                    IUIUpdatedConditional obj = updatedObjs[i];

                    // Messages and graphics are InfoWindows and are moved to the new message
                    // anchor; other transient objects, such as arrows, are cleared.
                    if(obj is InfoWindow) {
                        InfoWindow infoWindow = obj as InfoWindow;
                        infoWindow.moveTo(GetWindowMsgPos());
                    } else {
                        clearInfo(updatedIds[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Closes the current window if it is one of the tower build windows and frees all of them.
        /// It then shifts the tower buttons and the ragdoll obstacles vertically by yOffset, and
        /// rebuilds each build window against the moved button bounds and the current overlayDims_.
        /// </summary>
        private void adjustTowerButtons(float yOffset) {
            foreach(TowerInfoWindow towerWnd in towerWndMap_.Values) {
                if(window_ == towerWnd) {
                    windowId_ = null;
                    window_.close();
                    window_ = null;
                }
            }
            // Frees the windows through a copy of the map values, then empties the map so the Add
            // calls below cannot collide with old keys.
            Util.ListUtil.ClearAndFree(new UpdatedObj_List(towerWndMap_.Values));
            towerWndMap_.Clear();

            Vector2 offset = Math.Vector2Util.UNIT_Y * yOffset;
            foreach(TowerButton towerBtn in towerBtnMap_.Values) {
                towerBtn.move(offset);
            }
            foreach(Ragdoll.RagdollObstacle obs in ragdollObstacles_) {
                obs.move(offset);
            }

            TowerType towerType = towerTypes_[0];
            Math.AABBox btnBounds = towerBtnMap_[towerType].getBounds();
            TowerInfoWindow towerInfoWnd = TowerInfoWindow.CreateBuildInfoWindow(towerType, btnBounds, overlayDims_, "1");
            towerInfoWnd.close();
            towerWndMap_.Add(towerType, towerInfoWnd);

            towerType = towerTypes_[1];
            btnBounds = towerBtnMap_[towerType].getBounds();
            towerInfoWnd = TowerInfoWindow.CreateBuildInfoWindow(towerType, btnBounds, overlayDims_, "2");
            towerInfoWnd.close();
            towerWndMap_.Add(towerType, towerInfoWnd);

            towerType = towerTypes_[2];
            btnBounds = towerBtnMap_[towerType].getBounds();
            towerInfoWnd = TowerInfoWindow.CreateBuildInfoWindow(towerType, btnBounds, overlayDims_, "3");
            towerInfoWnd.close();
            towerWndMap_.Add(towerType, towerInfoWnd);

            towerType = towerTypes_[3];
            btnBounds = towerBtnMap_[towerType].getBounds();
            towerInfoWnd = TowerInfoWindow.CreateBuildInfoWindow(towerType, btnBounds, overlayDims_, "4");
            towerInfoWnd.close();
            towerWndMap_.Add(towerType, towerInfoWnd);

            towerType = towerTypes_[4];
            btnBounds = towerBtnMap_[towerType].getBounds();
            towerInfoWnd = TowerInfoWindow.CreateBuildInfoWindow(towerType, btnBounds, overlayDims_, "5");
            towerInfoWnd.close();
            towerWndMap_.Add(towerType, towerInfoWnd);

            towerType = towerTypes_[5];
            btnBounds = towerBtnMap_[towerType].getBounds();
            towerInfoWnd = TowerInfoWindow.CreateBuildInfoWindow(towerType, btnBounds, overlayDims_, "6");
            towerInfoWnd.close();
            towerWndMap_.Add(towerType, towerInfoWnd);
        }

        //  Description Creation
        public static Gfx.Text CreateNameText(string text, Color nameColor, ref Math.AABBox outBounds) {
            // Left-aligned shorthand for the overload below.
            return CreateNameText(text, nameColor, TextAlignment.Left, ref outBounds);
        }

        /// <summary>
        /// Bold name-size text in the given colour. outBounds receives the text's own bounds so
        /// callers can lay out around it.
        /// </summary>
        public static Gfx.Text CreateNameText(string text, Color nameColor, TextAlignment alignment, ref Math.AABBox outBounds) {
            Gfx.Text textGfx = new Gfx.Text(text, Gfx.FontMgr.DROID_BOLD, NAME_FONT_SIZE, nameColor, alignment);
            Math.AABBox textBounds = textGfx.getBounds();
            outBounds.reset(textBounds.l_, textBounds.r_, textBounds.t_, textBounds.b_);

            return textGfx;
        }

        /// <summary>
        /// Label-coloured description-size bold text, wrapped at width; its bounds go to outBounds.
        /// </summary>
        public static Gfx.Text CreateLabelText(string text, float width, ref Math.AABBox outBounds) {
            Gfx.Text textGfx = new Gfx.Text(text, Gfx.FontMgr.DROID_BOLD, DESCRIPTION_FONT_SIZE, LABEL_COLOR, TextAlignment.Left, width);
            Math.AABBox textBounds = textGfx.getBounds();
            outBounds.reset(textBounds.l_, textBounds.r_, textBounds.t_, textBounds.b_);

            return textGfx;
        }

        /// <summary>
        /// Regular-weight description text wrapped at width, in the caller's colour and alignment.
        /// </summary>
        public static Gfx.Text CreateDescriptionText(string text, float width, Color color, TextAlignment alignment,
                                                     ref Math.AABBox outBounds) {
            Gfx.Text textGfx = new Gfx.Text(text, Gfx.FontMgr.DROID, DESCRIPTION_FONT_SIZE, color, alignment, width);
            Math.AABBox textBounds = textGfx.getBounds();
            outBounds.reset(textBounds.l_, textBounds.r_, textBounds.t_, textBounds.b_);

            return textGfx;
        }

        public static Gfx.Graphic CreateDescriptionGfx(Description_List descriptions, float labelWidth, float descWidth,
                                                       ref Math.AABBox outBounds) {
            // Defaults: values right-aligned, DESCRIPTION rows centred.
            return CreateDescriptionGfx(descriptions, labelWidth, descWidth, ref outBounds, TextAlignment.Right, TextAlignment.Center);
        }

        public static Gfx.Graphic CreateDescriptionGfx(Description_List descriptions, float labelWidth, float descWidth,
                                                       ref Math.AABBox outBounds, TextAlignment valueAlign) {
            return CreateDescriptionGfx(descriptions, labelWidth, descWidth, ref outBounds, valueAlign, TextAlignment.Center);
        }

        /// <summary>
        /// Lays descriptions out as rows of one combined graphic, starting at the origin with y
        /// growing per row. Entries are sorted by Description.DescriptionCompare so that same-type
        /// entries are adjacent and share one label. The row width is ceil(labelWidth + descWidth)
        /// + 1; for example, 60 and 80.5 give 142. outBounds starts as UNCOLLIDABLE and grows by
        /// merging each placed text's bounds.
        /// </summary>
        public static Gfx.Graphic CreateDescriptionGfx(Description_List descriptions, float labelWidth, float descWidth, ref Math.AABBox outBounds,
                                                       TextAlignment valueAlign, TextAlignment descriptionAlign) {
            Util.ListUtil.Append(Descriptions, descriptions);
            Descriptions.Sort((Comparison<Description>)Description.DescriptionCompare);
            float entryWidth = Mathf.Ceil(labelWidth + descWidth) + 1.0f;
            outBounds = Math.AABBox.UNCOLLIDABLE;
            Vector2 nextPos = new Vector2(0, 0);
            DescriptionType currType = null;
            for(int descCount = Descriptions.Count, i = 0; i < descCount; i++) {
                Description desc = Descriptions[i];
                DescriptionType descType = desc.getType();
                Color descColor = desc.getColor();

                // First entry of a new type: DESCRIPTION and SCORE get a 2-unit gap and no label.
                // NAME becomes one full-width bold line and skips the value step. Any other type
                // draws its enum name as a label at x 0 and puts the value column at labelWidth.
                if(descType != currType) {
                    nextPos.x = 0.0f;
                    currType = descType;
                    if((descType == DescriptionType.DESCRIPTION) || (descType == DescriptionType.SCORE)) {
                        nextPos.y += 2.0f;
                    } else {
                        if(descType == DescriptionType.NAME) {
                            // nextPos.x was just reset to 0, so the name gets the whole row width.
                            float nameWidth = entryWidth - nextPos.x;
                            Gfx.Text nameText = new Gfx.Text(desc.getDescription(), Gfx.FontMgr.DROID_BOLD,
                                                       NAME_FONT_SIZE, descColor, TextAlignment.Left, nameWidth);
                            nameText.moveTo(nextPos);
                            Math.AABBox nameBounds = nameText.getBounds();
                            outBounds.merge(nameBounds);
                            nextPos.y += nameText.height_;
                            Graphics.Add(nameText);
                            continue;
                        }

                        string label = Util.CustomEnum<DescriptionType>.GetName(descType);
                        Color labelColor = descType.getLabelColor();
                        Gfx.Text labelPreText = new Gfx.Text(label, Gfx.FontMgr.DROID_BOLD, DESCRIPTION_FONT_SIZE,
                                                       labelColor, TextAlignment.Left, labelWidth);
                        labelPreText.moveTo(nextPos);
                        Math.AABBox labelBounds = labelPreText.getBounds();
                        outBounds.merge(labelBounds);
                        Graphics.Add(labelPreText);

                        nextPos.x = labelWidth;
                    }
                } else {
                    nextPos.x = labelWidth;
                }

                // Width left from the current x. For a repeated DESCRIPTION or SCORE entry x is
                // labelWidth here, so the narrower width is kept even though x is reset to 0 just
                // below.
                float valueWidth = entryWidth - nextPos.x;
                Font descFont = Gfx.FontMgr.DROID_BOLD;
                TextAlignment alignment;
                int fontSize;
				if(descType == DescriptionType.DESCRIPTION) {
                    nextPos.x = 0.0f;
                    alignment = descriptionAlign;
                    fontSize = DESCRIPTION_FONT_SIZE;
                    descFont = Gfx.FontMgr.DROID_BOLD;
                } else if(descType == DescriptionType.SCORE) {
                    nextPos.x = 0.0f;
                    // Scores get an extra 5-unit gap above and use the larger score font, centred.
                    nextPos.y += 5.0f;
                    alignment = TextAlignment.Center;
                    fontSize = SCORE_FONT_SIZE;
                } else {
                    alignment = valueAlign;
                    fontSize = DESCRIPTION_FONT_SIZE;
                }

                Gfx.Text descText;
                // Centred text is placed at the middle of its column, right-aligned text at
                // descWidth past the column start, and left-aligned text at the column start.
                if(alignment == TextAlignment.Center) {
                    nextPos.x += valueWidth * 0.5f;
                    descText = new Gfx.Text(desc.getDescription(), descFont, fontSize, descColor, alignment, valueWidth);
                } else if(alignment == TextAlignment.Right) {
                    nextPos.x += descWidth;
                    descText = new Gfx.Text(desc.getDescription(), descFont, fontSize, descColor, alignment, valueWidth);
                } else {
                    descText = new Gfx.Text(desc.getDescription(), descFont, fontSize, descColor, alignment, valueWidth);
                }
                int lineCount = descText.getLineCount();
                // Multi-line text is pushed down by (n - 1) * height / (2n). For example, 3 lines
                // of total height 36 move down 2 * 36 / 6 = 12 before placement.
                nextPos.y += (lineCount - 1) * descText.height_ / (2 * lineCount);
                descText.moveTo(nextPos);
                Math.AABBox descTextBounds = descText.getBounds();
                outBounds.merge(descTextBounds);
                // The next row starts after the full height of this text.
                nextPos.y += descText.height_;

                if(descType == DescriptionType.DESCRIPTION) {
                    descText.setColor(Util.ColorUtil.LightenedCopy(Util.ColorUtil.LIGHT_BLUE, 2.0f / 3.0f));
                    // Centred descriptions extend outBounds to the right edge of their column,
                    // even when the text itself is narrower.
                    if((alignment == TextAlignment.Center) && (outBounds.r_ < nextPos.x + valueWidth * 0.5f)) {
                        outBounds.r_ = nextPos.x + valueWidth * 0.5f;
                    }
                } else if(descType == DescriptionType.SCORE) {
                    descText.setColor(Util.ColorUtil.LightenedCopy(Util.ColorUtil.LIGHT_BLUE, 10.0f / 17.0f));
                }

                Graphics.Add(descText);
            }

            // Merges all row texts into one graphic. The scratch lists are then freed and cleared
            // so the next call starts empty.
            Gfx.Graphic retGfx = new Gfx.Graphic(Graphics);
            Util.ListUtil.ClearAndFree(Graphics);

            Descriptions.Clear();
            return retGfx;
        }

        /// <summary>
        /// Asks the owner to pause, then plays the shared button-click sound at level 100.
        /// </summary>
        private void onPause() {
            signalPause_();
            Sound.SoundObj sndObj = GameMgr.GetButtonClickSnd();
            Sound.SoundMgr.Instance.playSound(sndObj, 100);
        }

        /// <summary>
        /// Runs once, when spawning begins: switches from START_SPAWNING to WAVE_START, enables the
        /// countdown and icon fade-in in update, and calls start on every button, including
        /// fast-forward.
        /// </summary>
        private void onStartSpawning(GameEvent e) {
            gameRef_.removeEventListener(GameEventType.START_SPAWNING.flag_, onStartSpawning);
            gameRef_.addEventListener(GameEventType.WAVE_START.flag_, onWaveStart);
            spawningStarted_ = true;

            int creatureObjsCount = uiBtns_.Count;
            for(int i = 0; i < creatureObjsCount; ++i) {
                UiButton nextWaveBtn = uiBtns_[i];
                nextWaveBtn.start();
            }
        }

        /// <summary>
        /// Advances the strip only after the last wave it showed has begun spawning. If another
        /// batch follows, the old countdown is handed to limbo to fade out over 0.5 s. A new
        /// countdown is made at the same spot with alpha 0 so update fades it in.
        /// </summary>
        private void onWaveStart(GameEvent e) {
            if(lastDisplayedWave_.startedSpawning()) {
                displayNextCreatureWaves();
                if(lastDisplayedWave_ != null) {
                    Vector2 newPos = countdownTxt_.getPosition();
                    limboMgrRef_.sendFadableObj(countdownTxt_, 0.5f);
                    Gfx.Text nextText;
                    nextText = new Gfx.Text("IN " + getTimeLeftAsString(), Gfx.FontMgr.RECKENER, 12, RESOURCE_FONT_COLOR,
                                            TextAlignment.Center);
                    Gfx.TextSceneObject nextCountdownTxt = new Gfx.TextSceneObject(nextText, Scene.SceneType.OVERLAY, newPos);
                    nextText.free();
                    countdownTxt_ = nextCountdownTxt;
                    countdownTxt_.setAlpha(0.0f);
                    Scene.SceneMgr.Instance.addSceneObject(countdownTxt_);
                }
            }
        }

        public Vector2 getPauseBtnPos() {
            return pauseBtn_.getPosition();
        }

        /// <summary>
        /// Per-frame order: buttons, energy and mineral texts, log, current window, then the
        /// transient list and the limbo list, and finally the next-wave strip fades.
        /// </summary>
        public void update(float elapsedTime) {
            int uiBtnsCount = uiBtns_.Count;
            for(int i = 0; i < uiBtnsCount; ++i) {
                UiButton btn = uiBtns_[i];
                btn.update(elapsedTime);
            }

            updateEnergyText(elapsedTime);
            updateMineralText(elapsedTime);

            msgLog_.update(elapsedTime);

            if(window_ != null) {
                window_.update(elapsedTime);
            }

            uiBtnsCount = updatedObjs_.Count;
            // Swap-removal moves the last entry into slot i, so i is not advanced after a removal,
            // and the count shrinks instead. Both parallel lists are removed at the same index to
            // stay aligned.
            for(int i = 0; i < uiBtnsCount;) {
                IUIUpdatedConditional updatedObj = updatedObjs_[i];
                updatedObj.update(elapsedTime);
                if(updatedObj.doneUpdating()) {
                    NavPathUtil.RemoveAtWithLastSwap(updatedObjs_, i);
                    NavPathUtil.RemoveAtWithLastSwap(updatedIds_, i);
                    updatedObj.free();
                    --uiBtnsCount;
                } else {
                    ++i;
                }
            }

            // The next node is taken before the finished one is unlinked, so removal does not
            // break the walk.
            LinkedListNode<IUIUpdatedConditional> node = updatedObjsLimbo_.First;
            while(node != null) {
                IUIUpdatedConditional updatedObj = node.Value;
                updatedObj.update(elapsedTime);
                if(updatedObj.doneUpdating()) {
                    LinkedListNode<IUIUpdatedConditional> deadNode = node;
                    node = node.Next;
                    updatedObjsLimbo_.Remove(deadNode);
                    updatedObj.free();
                } else {
                    node = node.Next;
                }
            }

            // Before START_SPAWNING nothing here changes; the initial icons keep the alpha they
            // were created with.
            if(spawningStarted_) {
                if(lastDisplayedWave_ != null) {
                    // Fade-in step, e.g. 0.5 s elapsed adds 0.5 / 1.5 = 0.33 to the alpha. The
                    // countdown text is rewritten every frame from the last displayed wave's
                    // remaining time.
                    float speedScaleOverTime = elapsedTime / FADE_IN_TIME;
                    countdownTxt_.setAlpha(countdownTxt_.getAlpha() + speedScaleOverTime);
                    countdownTxt_.setText("IN " + getTimeLeftAsString());

                    foreach(Gfx.GraphicSceneObject so in creatureObjs_) {
                        so.setAlpha(so.getAlpha() + speedScaleOverTime);
                    }
                } else {
                    // No further waves remain: the countdown shows 0:00 and fades with the icons
                    // and strip background over 2.5 s.
                    float alphaDelta = elapsedTime / FADE_OUT_TIME;
                    countdownTxt_.setAlpha(countdownTxt_.getAlpha() - alphaDelta);
                    countdownTxt_.setText("IN 0:00");

                    foreach(Gfx.GraphicSceneObject so in creatureObjs_) {
                        so.setAlpha(so.getAlpha() - alphaDelta);
                    }

                    nextWaveBg_.setAlpha(nextWaveBg_.getAlpha() - alphaDelta);
                    // Once the background is practically invisible, its ragdoll obstacle is freed
                    // once and nulled, and the fast-forward button starts fading too.
                    if(nextWaveBg_.getAlpha() < 0.000001f) {
                        if(nextWaveBgRagdollObs_ != null) {
                            nextWaveBgRagdollObs_.free();
                            nextWaveBgRagdollObs_ = null;
                        }
                        fforwardBtn_.setAlpha(fforwardBtn_.getAlpha() - alphaDelta);
                    }
                }
            }
        }

        /// <summary>
        /// Separate render-side pass over the same buttons that update ticks.
        /// </summary>
        public void updateGraphics(float elapsedTime) {
            int uiBtnsCount = uiBtns_.Count;
            for(int i = 0; i < uiBtnsCount; ++i) {
                UiButton btn = uiBtns_[i];
                btn.updateGraphics(elapsedTime);
            }
        }

        public void addHoverListener(IUIHoverListener listener) {
            hoverListeners_.Add(listener);
        }

        public void removeHoverListener(IUIHoverListener listener) {
            hoverListeners_.Remove(listener);
        }

        /// <summary>
        /// Must mirror the registrations in createTowerBtnsAndWindows argument for argument. It
        /// runs when an end or unlock window opens and again in free.
        /// </summary>
        private void removeTowerShortcutListeners() {
            Input.InputMgr.Instance.removeInputActionListener(Input.InputAction.TOWER_1,
                                                              Input.InputState.PRESSED,
                                                              Input.InputGroup.GAMEPLAY.flag_,
                                                              towerShortcut1);
            Input.InputMgr.Instance.removeInputActionListener(Input.InputAction.TOWER_2,
                                                              Input.InputState.PRESSED,
                                                              Input.InputGroup.GAMEPLAY.flag_,
                                                              towerShortcut2);
            Input.InputMgr.Instance.removeInputActionListener(Input.InputAction.TOWER_3,
                                                              Input.InputState.PRESSED,
                                                              Input.InputGroup.GAMEPLAY.flag_,
                                                              towerShortcut3);
            Input.InputMgr.Instance.removeInputActionListener(Input.InputAction.TOWER_4,
                                                              Input.InputState.PRESSED,
                                                              Input.InputGroup.GAMEPLAY.flag_,
                                                              towerShortcut4);
            Input.InputMgr.Instance.removeInputActionListener(Input.InputAction.TOWER_5,
                                                              Input.InputState.PRESSED,
                                                              Input.InputGroup.GAMEPLAY.flag_,
                                                              towerShortcut5);
            Input.InputMgr.Instance.removeInputActionListener(Input.InputAction.TOWER_6,
                                                              Input.InputState.PRESSED,
                                                              Input.InputGroup.GAMEPLAY.flag_,
                                                              towerShortcut6);
        }

        public Vector2 getEnergyIconPos() {
            return energyIconPos_;
        }

        /// <summary>
        /// Runs a zero-time update first, so the returned centre matches the current energy text
        /// even if the value changed since the last frame.
        /// </summary>
        public Vector2 getEnergyTextPos() {
            updateEnergyText(0.0f);
            return energyTxt_.getTextCenterPos();
        }

        /// <summary>
        /// Icon and text share one alpha, read from the text. For example, after a change the alpha
        /// rises by elapsed/0.25 until 0.25 s, stays between 0.25 s and 1.25 s, then drops by
        /// elapsed/2.0.
        /// </summary>
        private void updateEnergyText(float elapsedTime) {
            timeSinceEnergyChange_ += elapsedTime;

            uint newEnergy = gameRef_.getEnergy();
            if(energy_ != newEnergy) {
                energyTxt_.setText(newEnergy.ToString());
                energy_ = newEnergy;
                timeSinceEnergyChange_ = 0.0f;
            }

            float energyAlpha = energyTxt_.getAlpha();
            if(timeSinceEnergyChange_ < ENERGY_FADE_IN_TIME) {
                energyAlpha += elapsedTime / ENERGY_FADE_IN_TIME;
            } else if(timeSinceEnergyChange_ > ENERGY_FADE_IN_TIME + ENERGY_LINGER_TIME) {
                energyAlpha -= elapsedTime / ENERGY_FADE_OUT_TIME;
            }
            energyTxt_.setAlpha(energyAlpha);
            energyIcon_.setAlpha(energyAlpha);
        }

        public Vector2 getMineralIconPos() {
            return mineralIconPos_;
        }

        /// <summary>
        /// Same zero-time refresh as getEnergyTextPos, so the centre reflects the current mineral
        /// count and font size.
        /// </summary>
        public Vector2 getMineralTextPos() {
            updateMineralText(0.0f);
            return mineralsTxt_.getTextCenterPos();
        }

        /// <summary>
        /// Caps the displayed count at 9999, shakes the text in proportion to the change, rebuilds
        /// the text when the digit band changes its font size, and tints it with the base's shield
        /// colour darkened by 0.15.
        /// </summary>
        private void updateMineralText(float elapsedTime) {
            uint newMinerals = gameRef_.getMinerals();
            if(newMinerals > 9999) {
                newMinerals = 9999;
            }

            if(newMinerals != minerals_) {
                // The uint difference wraps on a decrease, and the int cast turns it back into a
                // small negative number. Shake strength is min(|change|, 10) / 1.5, e.g. +3 gives
                // 2 and -50 gives 6.67.
                mineralsShaker_.shake(Mathf.Min(Mathf.Abs((int)(newMinerals - minerals_)), 10) / 1.5f);

                int origFontSize = getMineralFontSize(minerals_);
                int newFontSize = getMineralFontSize(newMinerals);
                // A different font size needs a new text object, created at the old position;
                // otherwise only the string is replaced.
                if(origFontSize != newFontSize) {
                    Vector2 textPos = mineralsTxt_.getPosition();
                    mineralsTxt_.free();

                    Gfx.Text mineralsText = new Gfx.Text(newMinerals.ToString(), Gfx.FontMgr.RECKENER, newFontSize,
                                                   RESOURCE_FONT_COLOR, TextAlignment.Center);
                    mineralsTxt_ = new Gfx.TextSceneObject(mineralsText, Scene.SceneType.COMBAT, textPos, Scene.ZGroup.OVERLAY, int.MaxValue);

                    mineralsText.free();
                    Scene.SceneMgr.Instance.addSceneObject(mineralsTxt_);
                } else {
                    mineralsTxt_.setText(newMinerals.ToString());
                }

                minerals_ = newMinerals;
            }

            Color mineralTextColor = mapRef_.getBaseRef().getShieldColor();
            // Fade the minerals out once the base is dead
            if(mineralTextColor == Shield.DEAD_SHIELD_COLOR) {
                // With the base's shield at the dead colour, alpha drops by elapsed seconds from
                // the text's current alpha, so the counter vanishes within about one second.
                mineralTextColor.a = mineralsTxt_.getAlpha() - elapsedTime;
            }
            mineralsShaker_.update(elapsedTime);
            mineralsTxt_.setColor(Util.ColorUtil.DarkenedCopy(mineralTextColor, 0.15f));
            mineralsTxt_.moveTo(mineralsShaker_.getPosition());
        }

        /// <summary>
        /// Digit bands: below 10 is large (20), below 100 is normal (16), and anything else is
        /// small (12).
        /// </summary>
        private int getMineralFontSize(uint minerals) {
            if(minerals < 10) {
                return RESOURCE_LARGE_FONT_SIZE;
            }
            if(minerals < 100) {
                return RESOURCE_FONT_SIZE;
            }
            return RESOURCE_SMALL_FONT_SIZE;
        }

        /// <summary>
        /// Number-key handlers all follow the same pattern: each maps its key to a fixed index in
        /// towerTypes_, acts as if that button were clicked, and returns true every time.
        /// </summary>
        private bool towerShortcut1(Input.InputAction action, Input.InputState state) {
            TowerType towerType = towerTypes_[0];
            createTowerBuilder(towerType);
            return true;
        }

        private bool towerShortcut2(Input.InputAction action, Input.InputState state) {
            TowerType towerType = towerTypes_[1];
            createTowerBuilder(towerType);
            return true;
        }

        private bool towerShortcut3(Input.InputAction action, Input.InputState state) {
            TowerType towerType = towerTypes_[2];
            createTowerBuilder(towerType);
            return true;
        }

        private bool towerShortcut4(Input.InputAction action, Input.InputState state) {
            TowerType towerType = towerTypes_[3];
            createTowerBuilder(towerType);
            return true;
        }

        private bool towerShortcut5(Input.InputAction action, Input.InputState state) {
            TowerType towerType = towerTypes_[4];
            createTowerBuilder(towerType);
            return true;
        }

        private bool towerShortcut6(Input.InputAction action, Input.InputState state) {
            TowerType towerType = towerTypes_[5];
            createTowerBuilder(towerType);
            return true;
        }

        /// <summary>
        /// Closes any open window first, then calls the button's own click handler, so a key press
        /// behaves like clicking the button.
        /// </summary>
        private void createTowerBuilder(TowerType type) {
            if(windowId_ != null) {
                clearInfo(windowId_);
            }
            TowerButton towerBtn = towerBtnMap_[type];
            towerBtn.onClick();
        }

        /// <summary>
        /// btnIndex indexes uiBtns_: 0 to 5 are the tower buttons in slot order and 6 is the
        /// fast-forward button.
        /// </summary>
        public Vector2 getTowerBtnPos(int btnIndex) {
            UiButton btn = uiBtns_[btnIndex];
            return btn.getPosition();
        }

        public Math.AABBox getTowerBtnBounds(int btnIndex) {
            UiButton btn = uiBtns_[btnIndex];
            return btn.getBounds();
        }

        public void decrementCost(TowerType type) {
            TowerButton towerBtn = towerBtnMap_[type];
            towerBtn.decrementCost();
        }

        public void resetCooldown(TowerType type) {
            TowerButton towerBtn = towerBtnMap_[type];
            towerBtn.resetCooldown();
        }

        public void resetCooldownPartially(TowerType type) {
            TowerButton towerBtn = towerBtnMap_[type];
            towerBtn.resetCooldownPartially();
        }

        public Math.AABBox getWorkerBtnBounds() {
            // Returns the AABBox.ZERO constant regardless of state.
            return Math.AABBox.ZERO;
        }

        public Math.AABBox getStartBtnBounds() {
            // The last entry of uiBtns_ is the fast-forward button appended in the constructor.
            UiButton btn = uiBtns_[uiBtns_.Count - 1];
            return btn.getBounds();
        }

        private void workerShortcut(Input.InputAction action, Input.InputState state) {
        }

        public void clearInfo(UiId uiId) {
            clearInfo(uiId.id_);
        }

        /// <summary>
        /// If id matches the current window, the window is closed and the slot emptied; it goes to
        /// limbo to finish and be freed unless it is a reusable tower build window from
        /// towerWndMap_. Otherwise the id is looked up among the transient objects, swap-removed
        /// from both lists, closed and sent to limbo. An id matching neither is ignored.
        /// </summary>
        private void clearInfo(int id) {
            if((windowId_ != null) && (windowId_.id_ == id)) {
                windowId_ = null;
                window_.close();
                if(!towerWndMap_.ContainsValue(window_)) {
                    updatedObjsLimbo_.AddLast(window_);
                }
                window_ = null;
            } else {
                int idIndex = updatedIds_.IndexOf(id);
                if(idIndex >= 0) {
                    IUIUpdatedConditional updatedObj = updatedObjs_[idIndex];

                    NavPathUtil.RemoveAtWithLastSwap(updatedIds_, idIndex);
                    NavPathUtil.RemoveAtWithLastSwap(updatedObjs_, idIndex);
                    updatedObj.close();
                    updatedObjsLimbo_.AddLast(updatedObj);
                }
            }
        }

        /// <summary>
        /// Same pattern as the other display methods: clear the current window, install the new one
        /// under a fresh UiId, and return a clone whose id_ the caller can later pass to clearInfo.
        /// </summary>
        public UiId displayBaseInfo(Base baseObj) {
            if(windowId_ != null) {
                clearInfo(windowId_);
            }

            window_ = new BaseInfoWindow(baseObj);
            windowId_ = new UiId();
            UiId tempId = (UiId)windowId_.Clone();
            return tempId;
        }

        /// <summary>
        /// Forwards a synthetic hover to the current window, every transient object and every
        /// registered hover listener.
        /// </summary>
        public void fakeHoverOnWindow(Vector2 pos) {
            if(window_ != null) {
                window_.fakeHover(pos);
            }

            foreach(IUIUpdatedConditional updateObj in updatedObjs_) {
                updateObj.fakeHover(pos);
            }

            foreach(IUIHoverListener hoverListener in hoverListeners_) {
                hoverListener.fakeHover(pos);
            }
        }

        /// <summary>
        /// Reuses the prebuilt window for this type, reopening it if it is a TowerInfoWindow,
        /// rather than building a new one.
        /// </summary>
        public UiId displayTowerBuildInfo(TowerType type) {
            if(windowId_ != null) {
                clearInfo(windowId_);
            }

            IUIUpdatedConditional towerWnd = towerWndMap_[type];
            if(towerWnd is TowerInfoWindow) {
                ((TowerInfoWindow)towerWnd).open();
            }

            window_ = towerWnd;
            windowId_ = new UiId();
            UiId tempId = (UiId)windowId_.Clone();
            return tempId;
        }

        public UiId displayTowerInfo(Tower tower, WindowPositions wndPositions) {
            // BOTTOM only initialises the out value, which is discarded.
            WindowPositions position = WindowPositions.BOTTOM;
            return displayTowerInfo(tower, wndPositions, ref position);
        }

        /// <summary>
        /// outPosition receives the side on which CreateTowerInfoWindow actually placed the window,
        /// chosen from wndPositions within combatDims_.
        /// </summary>
        public UiId displayTowerInfo(Tower tower, WindowPositions wndPositions, ref WindowPositions outPosition) {
            if(windowId_ != null) {
                clearInfo(windowId_);
            }

            window_ = TowerInfoWindow.CreateTowerInfoWindow(tower, towerMgrRef_, this, combatDims_, wndPositions, ref outPosition);
            windowId_ = new UiId();
            UiId tempId = (UiId)windowId_.Clone();
            return tempId;
        }

        public UiId displayCreatureInfo(CreatureButton creatureBtn) {
            if(windowId_ != null) {
                clearInfo(windowId_);
            }

            window_ = new CreatureInfoWindow(creatureBtn, overlayDims_);
            windowId_ = new UiId();
            UiId tempId = (UiId)windowId_.Clone();
            return tempId;
        }

        public void displayGameStats(GameStats gameStats, bool won, int prevScore, bool canNext) {
            displayGameStats(gameStats, won, prevScore, canNext, true);
        }

        /// <summary>
        /// Returns no id, so only another display method, a resize or free closes this window. The
        /// tower shortcuts are unhooked so number keys no longer open builders.
        /// </summary>
        public void displayGameStats(GameStats gameStats, bool won, int prevScore, bool canNext, bool fadeIn) {
            if(windowId_ != null) {
                clearInfo(windowId_);
            }

            window_ = new GameStatsWindow(gameStats, won, prevScore, canNext, fadeIn);
            windowId_ = new UiId();
            removeTowerShortcutListeners();
        }

        public void displayUniqueMapStats(GameStats gameStats, MapType mapType, int prevScore) {
            displayUniqueMapStats(gameStats, mapType, prevScore, true);
        }

        /// <summary>
        /// Same flow as displayGameStats, using the stats-window constructor that takes no win flag
        /// or next option.
        /// </summary>
        public void displayUniqueMapStats(GameStats gameStats, MapType mapType, int prevScore, bool fadeIn) {
            if(windowId_ != null) {
                clearInfo(windowId_);
            }

            window_ = new GameStatsWindow(gameStats, prevScore, fadeIn);
            windowId_ = new UiId();
            removeTowerShortcutListeners();
        }

        /// <summary>
        /// Also unhooks the tower shortcuts. onClick goes to the window, which decides when to call
        /// it.
        /// </summary>
        public UiId displayUnlockedTowerInfo(TowerType towerType, Action onClick) {
            if(windowId_ != null) {
                clearInfo(windowId_);
            }

            window_ = new UnlockedWindow(towerType, onClick);
            windowId_ = new UiId();
            removeTowerShortcutListeners();
            UiId tempId = (UiId)windowId_.Clone();
            return tempId;
        }

        public UiId showMsg(string msg) {
            return showMsg(msg, null);
        }

        /// <summary>
        /// A null scene type falls back to COMBAT. Every InfoWindow already in the transient list
        /// is told to speed up its close and is closed; each stays listed until update sees it
        /// done. The new message is uppercased, wrapped at 260 units and placed at the message
        /// anchor.
        /// </summary>
        public UiId showMsg(string msg, Scene.SceneType sceneType) {
            if(sceneType == null) {
                sceneType = Scene.SceneType.COMBAT;
            }

            Gfx.Text msgText = new Gfx.Text(msg.ToUpper(), Gfx.FontMgr.RECKENER, MSG_FONT_SIZE, MSG_FONT_COLOR,
                                      UnityEngine.TextAlignment.Center, MSG_MAX_WIDTH);
            InfoWindow msgWindow = new InfoWindow(GetWindowMsgPos(), msgText, sceneType, null, Scene.ZGroup.OVERLAY, int.MaxValue);
            UiId id = new UiId();
            msgText.free();

            int updatedObjsCount = updatedObjs_.Count;
            for(int i = 0; i < updatedObjsCount; ++i) {
                IUIUpdatedConditional updatedObj = updatedObjs_[i];
                if(updatedObj is InfoWindow) {
                    InfoWindow infoWindow = updatedObj as InfoWindow;
                    infoWindow.speedUpClose();
                    infoWindow.close();
                }
            }
            updatedObjs_.Add(msgWindow);
            updatedIds_.Add(id.id_);

            return id;
        }

        /// <summary>
        /// The graphic is shown in the combat scene at pos, tracked as a transient object until it
        /// reports done or clearInfo receives its id.
        /// </summary>
        public UiId showGfx(Gfx.Graphic graphic, Vector2 pos) {
            InfoWindow gfxWindow = new InfoWindow(pos, graphic, Scene.SceneType.COMBAT, null, Scene.ZGroup.OVERLAY, int.MaxValue);
            UiId id = new UiId();
            updatedObjs_.Add(gfxWindow);
            updatedIds_.Add(id.id_);

            return id;
        }

        public UiId showArrow(Math.AABBox anchorBounds, Scene.SceneType sceneType, WindowPositions positions) {
            // int.MaxValue as duration keeps the arrow up until clearInfo is called with its id.
            return showArrow(anchorBounds, sceneType, positions, int.MaxValue);
        }

        public UiId showArrow(Math.AABBox anchorBounds, Scene.SceneType sceneType, WindowPositions positions, float duration) {
            // The arrow receives the limbo manager so it can hand off faded pieces itself.
            Arrow arrow = new Arrow(anchorBounds, sceneType, positions, duration, limboMgrRef_);
            UiId arrowUiId = new UiId();
            updatedObjs_.Add(arrow);
            updatedIds_.Add(arrowUiId.id_);
            return arrowUiId;
        }

        /// <summary>
        /// The strip background is a trapezoid centred 12 units below the overlay top: 250 wide at
        /// y -12.5 and 200 wide at y +12.5. The same vertices become the collision polygon for the
        /// optional ragdoll obstacle. bgAlpha lets a rebuild keep the current fade.
        /// </summary>
        private void initNextWaveBg(bool createWaveBgRagdollObs, float bgAlpha = 1) {
            Vector2 nextWaveBgPos = new Vector2(overlayDims_.center_.x, overlayDims_.t_ + 12.0f);
            List<Vector2> bgPos = Util.ListUtil.Create(new Vector2(-125.0f, -12.5f),
                                                       new Vector2(-100.0f, 12.5f),
                                                       new Vector2(100.0f, 12.5f),
                                                       new Vector2(125.0f, -12.5f));
            Gfx.VectorArt differencePoly = new Gfx.VectorArt(bgPos, Util.ColorUtil.CreateColor(Base.SHIELD_GREEN, 0.5f),
                                                             1.0f, Util.ColorUtil.CreateColor(Util.ColorUtil.BLACK, 0.5f));
            nextWaveBg_ = new Gfx.GraphicSceneObject(differencePoly, Scene.SceneType.OVERLAY, nextWaveBgPos, Scene.ZGroup.BACKGROUND, 0);
            nextWaveBg_.setAlpha(bgAlpha);
            Scene.SceneMgr.Instance.addSceneObject(nextWaveBg_);
            differencePoly.free();

            // Icon span is 100 units minus the fast-forward half-width and two spacers. It is
            // centred 61 units left of the overlay centre, mirroring the countdown's 61-unit
            // offset to the right.
            creatureObjWidth_ = 100.0f - FastForwardButton.HALF_WIDTH - BUTTON_SPACER * 2.0f;
            creatureObjPos_ = new Vector2(overlayDims_.center_.x - 61.0f, overlayDims_.t_ + 12.0f);
            Collision.CollisionShape nextWaveCol = new Collision.CollisionPoly(bgPos);
            nextWaveCol.moveTo(nextWaveBgPos);
            if(createWaveBgRagdollObs) {
                nextWaveBgRagdollObs_ = Ragdoll.RagdollMgr.Instance.createRagdollObstacle(nextWaveCol);
            }
        }

        /// <summary>
        /// Asks the spawning manager for the waves after lastDisplayedWave_, starting from the
        /// beginning when that is null. Old icons go to limbo: a quick 0.5 s fade if new waves
        /// follow, or the full fade-out time if none remain. New icons are built from the creature
        /// types sorted by CreatureType.CompareCreatureTypes.
        /// </summary>
        private void displayNextCreatureWaves() {
            nextWaveInfos_ = spawningMgrRef_.getNextWaveInfoRefs(lastDisplayedWave_);

            if(nextWaveInfos_.Count > 0) {
                foreach(Gfx.GraphicSceneObject so in creatureObjs_) {
                    limboMgrRef_.sendFadableObj(so, 0.5f);
                }
            } else {
                foreach(Gfx.GraphicSceneObject so in creatureObjs_) {
                    limboMgrRef_.sendFadableObj(so, FADE_OUT_TIME);
                }
            }
            creatureObjs_.Clear();

            List<CreatureType> tempCreatureTypes = new List<CreatureType>();
            foreach(WaveInfo waveInfo in nextWaveInfos_) {
                tempCreatureTypes.Add(waveInfo.getCreatureType());
            }
            tempCreatureTypes.Sort((Comparison<CreatureType>)CreatureType.CompareCreatureTypes);

            // Collect objects
            float alpha = spawningStarted_ ? 0.0f : 1f;
            float totalCreatureWidth = 0.0f;
            foreach(CreatureType creatureType in tempCreatureTypes) {
                Gfx.Graphic creatureGfx = creatureType.getGraphic();
                Gfx.GraphicSceneObject so = new Gfx.GraphicSceneObject(creatureGfx, Scene.SceneType.OVERLAY, Math.Vector2Util.ZERO);
                so.setAlpha(alpha);
                Scene.SceneMgr.Instance.addSceneObject(so);
                creatureObjs_.Add(so);
                totalCreatureWidth += creatureGfx.width_;
                creatureGfx.free();
            }

            // Distribute monsters between allowed area (creatureObjWidth) equally
            WaveInfo lastDisplayedWave = null;
            // Spacing scales each icon's width so that the scaled widths fill creatureObjWidth_
            // exactly. For example, span 60 with icons 10 and 20 wide gives scale 2: the first
            // icon is centred at -20, the second at +10, and the last edge reaches +30 from the
            // strip centre. The icons themselves are not resized.
            float widthScale = creatureObjWidth_ / totalCreatureWidth;
            Vector2 nextPos = creatureObjPos_ - creatureObjWidth_ * Math.Vector2Util.UNIT_X * 0.5f;
            int creatureObjsCount = nextWaveInfos_.Count;
            for(int i = 0; i < creatureObjsCount; ++i) {
                lastDisplayedWave = nextWaveInfos_[i];
                Gfx.GraphicSceneObject so = creatureObjs_[i];
                nextPos += so.width_ * widthScale * Math.Vector2Util.UNIT_X * 0.5f;
                so.moveTo(nextPos);
                nextPos += so.width_ * widthScale * Math.Vector2Util.UNIT_X * 0.5f;
            }
            // Holds the last entry of the batch, or null when the batch is empty, which starts the
            // fade-out branch in update.
            lastDisplayedWave_ = lastDisplayedWave;
        }

        /// <summary>
        /// Formats the remaining time as minutes:seconds with seconds zero-padded and truncated,
        /// e.g. 125.7 s gives "2:05".
        /// </summary>
        private string getTimeLeftAsString() {
            string displayText = string.Empty;
            float timeLeft = lastDisplayedWave_.getTimeLeft();
            int timeMin = Mathf.FloorToInt(timeLeft / 60);
            int timeSecs = Mathf.FloorToInt(timeLeft - timeMin * 60);
            displayText = timeMin + ":";
            if(timeSecs < 10) { displayText += "0"; }
            displayText += timeSecs;
            return displayText;
        }

        public void displayLogMsg(string text, MsgType type) {
            msgLog_.displayMsg(text, type);
        }

        /// <summary>
        /// Releases everything the manager created: the pause button, the current window, the
        /// listeners, tower windows, transient objects, buttons (including fast-forward),
        /// obstacles, icons, the fixed texts, the strip background and its obstacle, and the
        /// objects still in limbo. The resize listener is removed last.
        /// </summary>
        public void free() {
            if(Glitch.EngineConstants.Instance.TOUCH_INPUT) {
                pauseBtn_.free();
            }
            if(windowId_ != null) {
                clearInfo(windowId_);
            }
            gameRef_.removeEventListener(GameEventType.START_SPAWNING.flag_, onStartSpawning);
            removeTowerShortcutListeners();

            towerBtnMap_.Clear();
            // Tower windows are freed here rather than through clearInfo, which only closes them.
            Util.ListUtil.ClearAndFree(new UpdatedObj_List(towerWndMap_.Values));
            towerTypes_.Clear();

            updatedIds_.Clear();
            Util.ListUtil.ClearAndFree(updatedObjs_);
            Util.ListUtil.ClearAndFree(uiBtns_);
            Util.ListUtil.ClearAndFree(ragdollObstacles_);
            Util.ListUtil.ClearAndFree(creatureObjs_);

            countdownTxt_.free();
            mineralsTxt_.free();
            energyTxt_.free();
            energyIcon_.free();
            nextWaveBg_.free();
            if(nextWaveBgRagdollObs_ != null) {
                nextWaveBgRagdollObs_.free();
            }

            // Limbo objects are freed even if they have not finished animating.
            UpdatedObjLimbo_LnkList.Enumerator it = updatedObjsLimbo_.GetEnumerator();
            while(it.MoveNext()) {
                IUIUpdatedConditional updatedObj = it.Current;
                updatedObj.free();
            }

            msgLog_.free();
            Scene.ViewportType.OVERLAY.removeResizeListener(onOverlayResize);
        }
    } // class UiMgr
} // namespace Game
