/*
 * Builds and runs a full-screen tech screen in the WINDOWS scene. It shows a background, the
 * title, an animated energy counter, a trophy icon inside two star-shaped shields, six labelled
 * columns of tower buttons, an unlock hint and an OK button. The constructor creates every object
 * and decides which tower types are locked from PlayerStats. onResize moves the same objects,
 * reading imgs_, btns_ and towerMap_ by index or key, so it depends on the order the constructor
 * added them. update animates the energy counter and fades the equip message; selectTower is
 * called back by the buttons. free unregisters the listeners and releases everything.
 */
using System;
using System.Collections.Generic;
using Gfx;
using Input;
using Scene;
using Sound;
using Util;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Driven from outside: update is called each frame, close starts the buttons' closing, and
    /// free releases all scene objects and listeners.
    /// </summary>
    public class NewResearchWindow : IUpdated, IFreeable
    {
        /// <summary>
        /// Seconds the energy counter takes to move from its old displayed value to a new energy
        /// total.
        /// </summary>
        private static readonly float ENERGY_SPIN_TIME = 0.5f;
        private static readonly int LOCKED_FONT_SIZE = 18;
        /// <summary>
        /// Column labels, left to right; setTowerGroupNames places entry k over the k-th column
        /// built by createResearchButtons.
        /// </summary>
        private static readonly List<string> TOWER_GROUP_NAMES = new List<string>()
            {
                "UTILITY",
                "DELAY",
                "DEBUFF",
                "DAMAGE",
                "AREA",
                "TRAP"
            };
        /// <summary>
        /// Pulses of newly available buttons start at 0.35 s and each further one waits 0.25 s
        /// more, giving 0.35, 0.6, 0.85 and so on.
        /// </summary>
        private static readonly float PULSE_INITIAL_TIME = 0.35f;
        private static readonly float PULSE_TIME_INCREMENT = 0.25f;
        /// <summary>
        /// The equip message loses one unit of alpha per 1.5 s after the last selection.
        /// </summary>
        private static readonly float EQUIP_FADE_TIME = 1.5f;
        private static readonly int NAME_FONT_SIZE = 16;
        public static readonly Math.Range CHIP_LINE_SEG_LENGTH = new Math.Range(25f, 75f);
        /// <summary>
        /// Both offsets are taken from the window's top-right corner, so the two audio buttons stay
        /// pinned there on resize.
        /// </summary>
        private static readonly Vector2 SOUND_BTN_OFFSET = new Vector2(-17f, 15f);
        private static readonly Vector2 MUSIC_BTN_OFFSET = new Vector2(-47f, 15f);
        private static readonly float STAR_RATIO = 2f;
        private static readonly float STAR_SMALL = 14f;
        /// <summary>
        /// 14 * 2 = 28.
        /// </summary>
        private static readonly float STAR_LONG = STAR_SMALL * STAR_RATIO;
        /// <summary>
        /// Ten vertices whose second argument alternates between STAR_LONG (28) and STAR_SMALL
        /// (14); this is the inner shield drawn around the trophy icon.
        /// </summary>
        private static readonly List<Vector2> STAR_SHAPE = new List<Vector2>(
            new Vector2[]
            {
                Math.Vector2Util.Create(128f, STAR_LONG),
                Math.Vector2Util.Create(90f, STAR_SMALL),
                Math.Vector2Util.Create(52f, STAR_LONG),
                Math.Vector2Util.Create(18f, STAR_SMALL),
                Math.Vector2Util.Create(-18f, STAR_LONG),
                Math.Vector2Util.Create(-54f, STAR_SMALL),
                Math.Vector2Util.Create(-90f, STAR_LONG),
                Math.Vector2Util.Create(-126f, STAR_SMALL),
                Math.Vector2Util.Create(-162f, STAR_LONG),
                Math.Vector2Util.Create(-198f, STAR_SMALL)});
        /// <summary>
        /// The outer shield uses 17 and 34, so it sits outside the inner one with the same first
        /// arguments.
        /// </summary>
        private static readonly float OUTER_STAR_SMALL = 17f;
        private static readonly float OUTER_STAR_LONG = OUTER_STAR_SMALL * STAR_RATIO;
        private static readonly List<Vector2> OUTER_STAR_SHAPE = new List<Vector2>(
            new Vector2[]
            {
                Math.Vector2Util.Create(128f, OUTER_STAR_LONG),
                Math.Vector2Util.Create(90f, OUTER_STAR_SMALL),
                Math.Vector2Util.Create(52f, OUTER_STAR_LONG),
                Math.Vector2Util.Create(18f, OUTER_STAR_SMALL),
                Math.Vector2Util.Create(-18f, OUTER_STAR_LONG),
                Math.Vector2Util.Create(-54f, OUTER_STAR_SMALL),
                Math.Vector2Util.Create(-90f, OUTER_STAR_LONG),
                Math.Vector2Util.Create(-126f, OUTER_STAR_SMALL),
                Math.Vector2Util.Create(-162f, OUTER_STAR_LONG),
                Math.Vector2Util.Create(-198f, OUTER_STAR_SMALL)});
        /// <summary>
        /// Static, so it is computed once from the OVERLAY viewport when the class is first used
        /// and is not updated on resize: 5 to 350 units from the left edge, 32 to 110 below the
        /// top.
        /// </summary>
        private static readonly Math.AABBox MSG_LOG_DIMS = CreateMsgLogDims();

        private GraphicSceneObject title_;
        /// <summary>
        /// One entry per tower type across all six columns; onResize and selectTower find buttons
        /// through it.
        /// </summary>
        private Dictionary<TowerType, NewResearchTowerButton> towerMap_;
        /// <summary>
        /// Energy value currently shown, which lags behind PlayerStats during the spin animation.
        /// </summary>
        private uint currEnergy_;
        /// <summary>
        /// Most recent target read from PlayerStats; a change in it restarts the animation.
        /// </summary>
        private uint lastStableEnergy_;
        /// <summary>
        /// Displayed value at the moment the target last changed, used as the animation's start.
        /// </summary>
        private uint energyStartPoint_;
        /// <summary>
        /// currTime_ at which the target last changed.
        /// </summary>
        private float lastStableEnergyTime_;
        private TextSceneObject energyTxt_;
        private TextSceneObject trophyTxt_;
        private TextSceneObject equipMsg_;
        private TextSceneObject nextTrophyMsg_;
        private GraphicSceneObject bgImg_;
        private Shield shieldObj_;
        private Shield outerShieldObj_;
        /// <summary>
        /// Index 0 is the OK button, which onResize moves by index.
        /// </summary>
        private List<Button> btns_ = new List<Button>();
        private List<NewResearchTowerButton> towerBtns_ = new List<NewResearchTowerButton>();
        /// <summary>
        /// Index 0 is the energy icon, 1 the trophy icon and 2 to 7 the six column labels; onResize
        /// moves them by these indices.
        /// </summary>
        private List<GraphicSceneObject> imgs_ = new List<GraphicSceneObject>();
        private SoundButton soundBtn_;
        private MusicButton musicBtn_;
        internal Limbo.LimboMgr limboMgr_;
        internal MsgLog msgLog_;
        internal Action onBack_;

        private float currTime_;
        /// <summary>
        /// Reset by selectTower and grown by update; it drives the equip message fade.
        /// </summary>
        private float timeSinceLastClick_;
        private float alpha_;
        /// <summary>
        /// Guards close so the tower buttons are closed only once.
        /// </summary>
        private bool open_ = true;

        /// <summary>
        /// Back and OK then run the same action.
        /// </summary>
        public NewResearchWindow(Action onStart)
            : this(onStart, onStart)
        {
        }

        /// <summary>
        /// The steps build the screen top to bottom; the order of additions to imgs_ and btns_ must
        /// match the indices onResize uses.
        /// </summary>
        public NewResearchWindow(Action onBack, Action onStart)
        {
            onBack_ = onBack;
            towerMap_ = new Dictionary<TowerType, NewResearchTowerButton>();
            limboMgr_ = new Limbo.LimboMgr();

            msgLog_ = new MsgLog(MSG_LOG_DIMS, SceneType.WINDOWS);

            // Removed again in free, so a freed window gets no more resize calls.
            ViewportType.WINDOWS.addResizeListener(onResize);

            Math.AABBox hudDims = ViewportType.WINDOWS.getDims();

            initBgImg(hudDims);

            // Same arguments as in onResize, so the chips are bounded to the current window area.
            ChipMgr.Instance.setBounds(hudDims, SceneType.WINDOWS, null, true, 0.75f);
            ChipMgr.Instance.updateGraphics(10f);

            musicBtn_ = new MusicButton(hudDims.topRight_ + MUSIC_BTN_OFFSET, SceneType.WINDOWS, InputGroup.RESEARCH);
            soundBtn_ = new SoundButton(hudDims.topRight_ + SOUND_BTN_OFFSET, SceneType.WINDOWS, InputGroup.RESEARCH);
            // Applies the saved music and sound levels when the screen opens.
            SoundMgr.Instance.setMusicVolume(PlayerStats.Instance.getMusicLevel().getSoundMultiplier());
            SoundMgr.Instance.setSfxVolume(PlayerStats.Instance.getSoundLevel().getSoundMultiplier());

            Text text = new Text("TECH", FontMgr.RECKENER, WindowUtil.TITLE_FONT_SIZE, Base.SHIELD_GREEN);
            // Holds the title text's height despite its name; it also offsets the trophy icon's y
            // below.
            float width = text.height_;
            Vector2 pos = new Vector2(hudDims.center_.x, hudDims.t_ + WindowUtil.BORDER + width * 0.5f);
            title_ = new GraphicSceneObject(text, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(title_);
            // The Text is freed after the scene object is built from it, as with every Text and
            // Graphic built here.
            text.free();

            // First and only entry of btns_, which onResize reads as btns_[0].
            Button okBtn = UiButton.CreateOKBtn(SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.RESEARCH.flag_, onStart);
            btns_.Add(okBtn);

            InputMgr.Instance.addInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.RESEARCH.flag_, onBackPressed);

            // The placeholder is measured for height to place the message above the bottom edge,
            // then emptied until selectTower fills it.
            text = new Gfx.Text("TEST", FontMgr.RECKENER, LOCKED_FONT_SIZE, Base.SHIELD_GREEN);
            pos.x = hudDims.center_.x;
            pos.y = hudDims.b_ - WindowUtil.SPACER - (text.height_ * 0.5f);
            text.setText(string.Empty);
            equipMsg_ = new TextSceneObject(text, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(equipMsg_);
            text.free();

            // Area between the borders, below the title and above the nav-button strip; each tower
            // button gets it as displayDims.
            Math.AABBox buttonDims = new Math.AABBox(
                hudDims.l_ + WindowUtil.BORDER,
                hudDims.r_ - WindowUtil.BORDER,
                hudDims.t_ + WindowUtil.BORDER * 2f + 25f,
                hudDims.b_ - WindowUtil.BORDER - UiButton.NAV_BTN_BOUNDS.height_);

            Graphic gfx = Energy.GetEnergyGfx();
            // All three energy fields start equal, so update shows the current total without
            // animating on open.
            currEnergy_ = PlayerStats.Instance.getEnergy();
            lastStableEnergy_ = currEnergy_;
            energyStartPoint_ = currEnergy_;
            gfx.setScale(1.25f);
            pos.x = hudDims.l_ + WindowUtil.BORDER + 7f;
            pos.y = hudDims.t_ + WindowUtil.BORDER + 5f;
            GraphicSceneObject gso = new GraphicSceneObject(gfx, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(gso);
            imgs_.Add(gso);
            gfx.free();

            // The energy number sits 12 right of and 2 below the icon and is left-aligned so it
            // grows rightward.
            pos.x += 12;
            pos.y += 2;
            text = new Text(currEnergy_.ToString(), FontMgr.RECKENER, UiMgr.RESOURCE_FONT_SIZE,
                            Util.ColorUtil.TEAL, TextAlignment.Left);
            energyTxt_ = new TextSceneObject(text, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(energyTxt_);
            text.free();

            // Second entry of imgs_, centred under the title.
            Graphic trophy = Trophy.GetTrophyIcon();
            int trophiesUnlocked = PlayerStats.Instance.getTrophiesUnlocked();
            pos.x = hudDims.center_.x;
            pos.y = hudDims.t_ + width + WindowUtil.SPACER * 2f + trophy.height_ * 0.5f + 30.0f;
            gso = new GraphicSceneObject(trophy, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(gso);
            imgs_.Add(gso);

            // Both shields share this position, derived from the trophy icon position; onResize
            // recomputes it with the same expression.
            Vector2 shieldPos = pos - new Vector2(0f, -(1f - Mathf.Cos(144f)) * STAR_LONG);

            // Both shields are given limboMgr_, which update ticks after the shields themselves.
            shieldObj_ = new Shield(shieldPos, STAR_SHAPE, 2.5f,
                    SceneType.WINDOWS, limboMgr_,
                    ZGroup.BASE_BOTTOM, ZGroup.UNITS,
                    true, false, true, 1f, 2f, true, ColorUtil.YELLOW);
            outerShieldObj_ = new Shield(shieldPos, OUTER_STAR_SHAPE, 2.75f,
                    SceneType.WINDOWS, limboMgr_,
                    ZGroup.BASE_BOTTOM, ZGroup.UNITS,
                    true, false, true, 1f, 2f, true, ColorUtil.YELLOW);

            // Small nudge so the count is centred on the trophy icon.
            pos.x += 0.5f;
            pos.y += 6.5f;
            text = new Text(trophiesUnlocked.ToString(), FontMgr.RECKENER, 20, ColorUtil.DarkenedCopy(Base.SHIELD_YELLOW, 0.15f), TextAlignment.Center);
            trophyTxt_ = new TextSceneObject(text, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(trophyTxt_);
            text.free();

            //TowerGroup
            float firstY = hudDims.b_ - (NewResearchTowerButton.BTN_HEIGHT * 0.5f) - 50f;
            // firstY is the lowest row, 50 above the button half-height from the bottom. The
            // second value is negative and is the y step from row 0 to row 4, so rows climb upward
            // from firstY toward the title.
            float btnHorzSpace = -(hudDims.height_ - (title_.height_ + NewResearchTowerButton.BTN_HEIGHT) - 50f - WindowUtil.SPACER);

            // Labels must be added after the two icons so they land at imgs_ indices 2 to 7.
            setTowerGroupNames(hudDims, firstY);
            // Returns the first locked type in build order, or null when none is locked.
            TowerType nextTypeToUnlock = createResearchButtons(hudDims, buttonDims, firstY, btnHorzSpace);
            // Hint is placed 15 below the window centre.
            setNextTypeToUnlockMsg(hudDims.center_ + Math.Vector2Util.UNIT_Y * 15f, nextTypeToUnlock);
            // Must run after the buttons exist, since it walks towerBtns_.
            pulseNewlyAvailableTowerTypes();

            // Centred between the column bases, 10 above the lowest row.
            okBtn.moveTo(new Vector2(hudDims.center_.x, firstY - 10f));

            alpha_ = 1f;
            open_ = true;

            currTime_ = 0f;
            timeSinceLastClick_ = 0f;
            lastStableEnergyTime_ = 0f;
        }

        /// <summary>
        /// The box spans x from l+5 to l+350 and y from t+32 to t+110 of the OVERLAY viewport.
        /// </summary>
        private static Math.AABBox CreateMsgLogDims()
        {
            Math.AABBox overlayDims = ViewportType.OVERLAY.getDims();
            const float EDGE = 5f;
            Math.AABBox msgLogDims = new Math.AABBox(
                    overlayDims.l_ + EDGE,
                    overlayDims.l_ + 350f,
                    overlayDims.t_ + 32f,
                    overlayDims.t_ + 110f);
            return msgLogDims;
        }

        /// <summary>
        /// Repositions every element with the same formulas as the constructor; nothing happens
        /// when triggered is false.
        /// </summary>
        private void onResize(Math.AABBox newDims, bool triggered)
        {
            if (triggered)
            {
                //may have to resize background
                Graphic background = GameMap.GetBackgroundGfx();
                Math.AABBox backgroundDims = background.getBounds();
                // Picks the larger of the two ratios so the background covers both dimensions, as
                // initBgImg does.
                float newScale = Mathf.Max(newDims.width_ / backgroundDims.width_, newDims.height_ / backgroundDims.height_);
                bgImg_.setScale(newScale);
                background.free();

                ChipMgr.Instance.setBounds(newDims, SceneType.WINDOWS, null, true, 0.75f);

                musicBtn_.moveTo(newDims.topRight_ + MUSIC_BTN_OFFSET);
                soundBtn_.moveTo(newDims.topRight_ + SOUND_BTN_OFFSET);

                title_.moveTo(new Vector2(newDims.center_.x, newDims.t_ + WindowUtil.BORDER + title_.height_ * 0.5f));
                equipMsg_.moveTo(new Vector2(newDims.center_.x, newDims.b_ - WindowUtil.SPACER - equipMsg_.height_ * 0.5f));

                Vector2 pos = new Vector2(newDims.l_ + WindowUtil.BORDER + 7f, newDims.t_ + WindowUtil.BORDER + 5f);
                // Relies on the energy icon being imgs_[0] and the trophy icon imgs_[1].
                imgs_[0].moveTo(pos);
                pos.x += 12f;
                pos.y += 2f;
                energyTxt_.moveTo(pos);

                Graphic trophy = Trophy.GetTrophyIcon();
                pos.x = newDims.center_.x;
                // Uses title_.height_ where the constructor used the measured text height.
                pos.y = newDims.t_ + title_.height_ + (WindowUtil.SPACER * 2) + trophy.height_ * 0.5f + 30.0f;
                imgs_[1].moveTo(pos);

                Vector2 shieldPos = pos - new Vector2(0f, -(1f - Mathf.Cos(144f)) * STAR_LONG);

                // Shields are freed and rebuilt at the new position rather than moved; this is the
                // only place besides free that frees them.
                shieldObj_.free();
                outerShieldObj_.free();
                shieldObj_ = new Shield(shieldPos, STAR_SHAPE, 2.5f,
                        SceneType.WINDOWS, limboMgr_,
                        ZGroup.BASE_BOTTOM, ZGroup.UNITS,
                        true, false, true, 1f, 2f, true, ColorUtil.YELLOW); ;
                outerShieldObj_ = new Shield(shieldPos, OUTER_STAR_SHAPE, 2.75f,
                        SceneType.WINDOWS, limboMgr_,
                        ZGroup.BASE_BOTTOM, ZGroup.UNITS,
                        true, false, true, 1f, 2f, true, ColorUtil.YELLOW);

                pos.x += 0.5f;
                pos.y += 6.5f;
                trophyTxt_.moveTo(pos);

                //towerGroup
                float firstY = newDims.b_ - (NewResearchTowerButton.BTN_HEIGHT * 0.5f) - 50f;
                float btnHorzSpace = -(newDims.height_ - (title_.height_ + NewResearchTowerButton.BTN_HEIGHT) - 50f - WindowUtil.SPACER);

                // Labels 2 to 7 sit at 1.75, 3, 4.25, 7.75, 9 and 10.25 twelfths of the width;
                // these pair around the centre (1.75 + 10.25 = 12), so the layout is mirrored.
                imgs_[2].moveTo(new Vector2(newDims.l_ + (newDims.width_ * 1.75f / 12f), firstY + 35f));
                imgs_[3].moveTo(new Vector2(newDims.l_ + (newDims.width_ * 3f / 12f), firstY + 30f));
                imgs_[4].moveTo(new Vector2(newDims.l_ + (newDims.width_ * 4.25f / 12f), firstY + 25f));
                imgs_[5].moveTo(new Vector2(newDims.l_ + (newDims.width_ * 7.75f / 12f), firstY + 25f));
                imgs_[6].moveTo(new Vector2(newDims.l_ + (newDims.width_ * 9f / 12f), firstY + 30f));
                imgs_[7].moveTo(new Vector2(newDims.l_ + (newDims.width_ * 10.25f / 12f), firstY + 35f));

                List<TowerType> utilityTypes = TowerTypeGroup.UTILITY.getTypes();
                List<TowerType> slowingTypes = TowerTypeGroup.SLOWING.getTypes();
                List<TowerType> rapidTypes = TowerTypeGroup.RAPID.getTypes();
                List<TowerType> statusTypes = TowerTypeGroup.STATUS.getTypes();
                List<TowerType> heavyTypes = TowerTypeGroup.HEAVY.getTypes();
                List<TowerType> spellTypes = TowerTypeGroup.SPELL.getTypes();
                // Same positions as createResearchButtons; each group must still hold at least
                // five types.
                for (int i = 0; i < 5; i++)
                {
                    TowerType key = utilityTypes[i];
                    NewResearchTowerButton val = towerMap_[key];
                    val.moveTo(new Vector2(newDims.l_ + (newDims.width_ * 1.75f / 12f), firstY) + new Vector2(-newDims.width_ * .75f / 12f, btnHorzSpace * .9f) * i / 4f);
                    key = slowingTypes[i];
                    val = towerMap_[key];
                    val.moveTo(new Vector2(newDims.l_ + (newDims.width_ * 3f / 12f), firstY - 5f) + new Vector2(-newDims.width_ * .5f / 12f, btnHorzSpace * .95f + 5.0f) * i / 4f);
                    // The third column is STATUS (statusTypes) and the fourth is RAPID (rapidTypes). This
                    // follows the DEBUFF and DAMAGE label order rather than the list numbering.
                    key = statusTypes[i];
                    val = towerMap_[key];
                    val.moveTo(new Vector2(newDims.l_ + (newDims.width_ * 4.25f / 12f), firstY - 10f) + new Vector2(-newDims.width_ * .25f / 12f, btnHorzSpace + 10f) * i / 4f);
                    key = rapidTypes[i];
                    val = towerMap_[key];
                    val.moveTo(new Vector2(newDims.l_ + (newDims.width_ * 7.75f / 12f), firstY - 10f) + new Vector2(newDims.width_ * .25f / 12f, btnHorzSpace + 10f) * i / 4f);
                    key = heavyTypes[i];
                    val = towerMap_[key];
                    val.moveTo(new Vector2(newDims.l_ + (newDims.width_ * 9f / 12f), firstY - 5f) + new Vector2(newDims.width_ * .5f / 12f, btnHorzSpace * .95f + 5.0f) * i / 4f);
                    key = spellTypes[i];
                    val = towerMap_[key];
                    val.moveTo(new Vector2(newDims.l_ + (newDims.width_ * 10.25f / 12f), firstY) + new Vector2(newDims.width_ * .75f / 12f, btnHorzSpace * .9f) * i / 4f);
                }

                // The hint exists only when some type was locked at construction.
                if (nextTrophyMsg_ != null)
                {
                    nextTrophyMsg_.moveTo(newDims.center_ + Math.Vector2Util.UNIT_Y * 15f);
                }

                // btns_[0] is the OK button added in the constructor.
                btns_[0].moveTo(new Vector2(newDims.center_.x, firstY - 10f));
            }
        }

        /// <summary>
        /// Creates one Text, changes its string for each of the six labels in turn, and frees it
        /// once at the end; each label goes above its column, 35, 30 or 25 above firstY.
        /// </summary>
        private void setTowerGroupNames(Math.AABBox hudDims, float firstY)
        {
            Text text = new Text(TOWER_GROUP_NAMES[0], FontMgr.RECKENER, NAME_FONT_SIZE, Base.SHIELD_GREEN);
            GraphicSceneObject gso = new GraphicSceneObject(text, SceneType.WINDOWS, new Vector2(hudDims.l_ + (hudDims.width_ * 1.75f / 12f), firstY + 35f), ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(gso);
            imgs_.Add(gso);

            text.setText(TOWER_GROUP_NAMES[1]);
            gso = new GraphicSceneObject(text, SceneType.WINDOWS, new Vector2(hudDims.l_ + (hudDims.width_ * 3f / 12f), firstY + 30f), ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(gso);
            imgs_.Add(gso);

            text.setText(TOWER_GROUP_NAMES[2]);
            gso = new GraphicSceneObject(text, SceneType.WINDOWS, new Vector2(hudDims.l_ + (hudDims.width_ * 4.25f / 12f), firstY + 25f), ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(gso);
            imgs_.Add(gso);

            text.setText(TOWER_GROUP_NAMES[3]);
            gso = new GraphicSceneObject(text, SceneType.WINDOWS, new Vector2(hudDims.l_ + (hudDims.width_ * 7.75f / 12f), firstY + 25f), ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(gso);
            imgs_.Add(gso);

            text.setText(TOWER_GROUP_NAMES[4]);
            gso = new GraphicSceneObject(text, SceneType.WINDOWS, new Vector2(hudDims.l_ + (hudDims.width_ * 9f / 12f), firstY + 30f), ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(gso);
            imgs_.Add(gso);

            text.setText(TOWER_GROUP_NAMES[5]);
            gso = new GraphicSceneObject(text, SceneType.WINDOWS, new Vector2(hudDims.l_ + (hudDims.width_ * 10.25f / 12f), firstY + 35f), ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(gso);
            imgs_.Add(gso);
            text.free();
        }

        /// <summary>
        /// Builds five rows of six buttons, row by row; within a row the columns go UTILITY,
        /// SLOWING, STATUS, RAPID, HEAVY, SPELL. Row i is offset by i/4 of each column's step. For
        /// a 1200-wide window, column one starts at x = l + 175 and steps by -75, reaching l + 100
        /// at row 4. The outer columns lean outward as they rise. Each type may appear only once,
        /// since Dictionary.Add throws on a repeated key.
        /// </summary>
        private TowerType createResearchButtons(Math.AABBox hudDims, Math.AABBox displayDims, float firstY, float btnHorzSpace)
        {
            int trophiesUnlocked = PlayerStats.Instance.getTrophiesUnlocked();
            List<TowerType> utilityTypes = TowerTypeGroup.UTILITY.getTypes();
            List<TowerType> slowingTypes = TowerTypeGroup.SLOWING.getTypes();
            List<TowerType> rapidTypes = TowerTypeGroup.RAPID.getTypes();
            List<TowerType> statusTypes = TowerTypeGroup.STATUS.getTypes();
            List<TowerType> heavyTypes = TowerTypeGroup.HEAVY.getTypes();
            List<TowerType> spellTypes = TowerTypeGroup.SPELL.getTypes();

            bool finishedTutorial = PlayerStats.Instance.hasFinishedTutorial();
            TowerType nextTypeToUnlock = null;
            for (int i = 0; i < 5; ++i)
            {
                // Before the tutorial is finished only row 0 can be unlocked; rows 1 to 4 are
                // locked regardless of trophies.
                bool notFinished = !finishedTutorial && i > 0;
                TowerType type = utilityTypes[i];
                // UTILITY depends only on tutorial state and trophies; the later columns also
                // require their map (NORMAL_MAP_1 to 5) to be finished.
                bool forceLocked = notFinished ||
                                   (int)type.getUnlockRequirement() > trophiesUnlocked;
                Vector2 pos = new Vector2(hudDims.l_ + (hudDims.width_ * 1.75f / 12f), firstY) +
                                 new Vector2(-hudDims.width_ * .75f / 12f, btnHorzSpace * .9f) * i / 4f;
                bool isSelected = PlayerStats.Instance.isSelected(type);
                var button = new NewResearchTowerButton(pos, type, isSelected, displayDims,
                                                        this, type.getUnlockCost(), forceLocked);
                towerBtns_.Add(button);
                towerMap_.Add(type, button);
                // Keeps only the first locked type in build order, so row 0 of every column is
                // checked before any row 1 button.
                if (forceLocked && nextTypeToUnlock == null)
                {
                    nextTypeToUnlock = type;
                }

                pos = new Vector2(hudDims.l_ + (hudDims.width_ * 3f / 12f), firstY - 5f) +
                                 new Vector2(-hudDims.width_ * .5f / 12f, btnHorzSpace * .95f + 5.0f) * i / 4f;
                type = slowingTypes[i];
                // Example: with the tutorial finished and enough trophies but NORMAL_MAP_1
                // unfinished, every SLOWING button is locked.
                forceLocked = notFinished ||
                                   (int)type.getUnlockRequirement() > trophiesUnlocked ||
                                   !PlayerStats.Instance.hasFinishedMap(MapId.NORMAL_MAP_1);
                isSelected = PlayerStats.Instance.isSelected(type);
                button = new NewResearchTowerButton(pos, type, isSelected, displayDims, this,
                                                    type.getUnlockCost(), forceLocked);
                towerBtns_.Add(button);
                towerMap_.Add(type, button);
                if (forceLocked  && nextTypeToUnlock == null)
                {
                    nextTypeToUnlock = type;
                }

                pos = new Vector2(hudDims.l_ + (hudDims.width_ * 4.25f / 12f), firstY - 10f) +
                                 new Vector2(-hudDims.width_ * .25f / 12f, btnHorzSpace + 10f) * i / 4f;
                type = statusTypes[i];
                forceLocked = notFinished ||
                                   (int)type.getUnlockRequirement() > trophiesUnlocked ||
                                   !PlayerStats.Instance.hasFinishedMap(MapId.NORMAL_MAP_2);
                isSelected = PlayerStats.Instance.isSelected(type);
                button = new NewResearchTowerButton(pos, type, isSelected, displayDims, this,
                                                    type.getUnlockCost(), forceLocked);
                towerBtns_.Add(button);
                towerMap_.Add(type, button);
                if (forceLocked && nextTypeToUnlock == null)
                {
                    nextTypeToUnlock = type;
                }

                pos = new Vector2(hudDims.l_ + (hudDims.width_ * 7.75f / 12f), firstY - 10f) +
                                 new Vector2(hudDims.width_ * .25f / 12f, btnHorzSpace + 10f) * i / 4f;
                type = rapidTypes[i];
                forceLocked = notFinished ||
                                   (int)type.getUnlockRequirement() > trophiesUnlocked ||
                                   !PlayerStats.Instance.hasFinishedMap(MapId.NORMAL_MAP_3);
                isSelected = PlayerStats.Instance.isSelected(type);
                button = new NewResearchTowerButton(pos, type, isSelected, displayDims, this,
                                                    type.getUnlockCost(), forceLocked);
                towerBtns_.Add(button);
                towerMap_.Add(type, button);
                if (forceLocked && nextTypeToUnlock == null)
                {
                    nextTypeToUnlock = type;
                }

                pos = new Vector2(hudDims.l_ + (hudDims.width_ * 9f / 12f), firstY - 5f) +
                                 new Vector2(hudDims.width_ * .5f / 12f, btnHorzSpace * .95f + 5.0f) * i / 4f;
                type = heavyTypes[i];
                forceLocked = notFinished ||
                                   (int)type.getUnlockRequirement() > trophiesUnlocked ||
                                   !PlayerStats.Instance.hasFinishedMap(MapId.NORMAL_MAP_4);
                isSelected = PlayerStats.Instance.isSelected(type);
                button = new NewResearchTowerButton(pos, type, isSelected, displayDims, this,
                                                    type.getUnlockCost(), forceLocked);
                towerBtns_.Add(button);
                towerMap_.Add(type, button);
                if (forceLocked && nextTypeToUnlock == null)
                {
                    nextTypeToUnlock = type;
                }

                pos = new Vector2(hudDims.l_ + (hudDims.width_ * 10.25f / 12f), firstY) +
                                 new Vector2(hudDims.width_ * .75f / 12f, btnHorzSpace * .9f) * i / 4f;
                type = spellTypes[i];
                forceLocked = notFinished ||
                              (int)type.getUnlockRequirement() > trophiesUnlocked ||
                              !PlayerStats.Instance.hasFinishedMap(MapId.NORMAL_MAP_5);
                isSelected = PlayerStats.Instance.isSelected(type);
                button = new NewResearchTowerButton(pos, type, isSelected, displayDims, this,
                                                    type.getUnlockCost(), forceLocked);
                towerBtns_.Add(button);
                towerMap_.Add(type, button);
                if (forceLocked && nextTypeToUnlock == null)
                {
                    nextTypeToUnlock = type;
                }
            }

            // Null means every button is unlocked, and setNextTypeToUnlockMsg then shows no hint.
            return nextTypeToUnlock;
        }

        /// <summary>
        /// Creates the hint text only for a non-null type; otherwise nextTrophyMsg_ stays null,
        /// which onResize and free check.
        /// </summary>
        private void setNextTypeToUnlockMsg(Vector2 position, TowerType nextTypeToUnlock)
        {
            if (nextTypeToUnlock != null)
            {
                // preview is false here, so a type whose trophy requirement is already met but is
                // locked by map or tutorial gets the server or generic wording.
                string msg = getUnlockMsgForType(nextTypeToUnlock, false).ToUpper();
                // Centred text, with 85 passed as the last Text argument.
                Text text = new Text(msg, FontMgr.RECKENER, 10, Base.SHIELD_GREEN, TextAlignment.Center, 85f);
                nextTrophyMsg_ = new TextSceneObject(text, SceneType.WINDOWS, position);
                text.free();
                SceneMgr.Instance.addSceneObject(nextTrophyMsg_);
            }
            else
            {
                nextTrophyMsg_ = null;
            }
        }

        /// <summary>
        /// Builds the lock message for a type. A zero trophy requirement means it is gated by a
        /// server; otherwise the message depends on the remaining trophy count, preview and
        /// tutorial state.
        /// </summary>
        internal string getUnlockMsgForType(TowerType type, bool preview)
        {
            string msg;
            // Zero requirement: the message names the type's group and server number.
            if (type.getUnlockRequirement() == 0u)
            {
                // Defaults apply to any type outside the first five groups, such as the SPELL
                // column, labelled TRAP.
                int serverNum = 5;
                string name = "Trap";
                if (TowerTypeGroup.UTILITY.getTypes().Contains(type))
                {
                    serverNum = 0;
                    name = "Utility";
                }
                else if (TowerTypeGroup.SLOWING.getTypes().Contains(type))
                {
                    serverNum = 1;
                    name = "Delay";
                }
                else if (TowerTypeGroup.STATUS.getTypes().Contains(type))
                {
                    serverNum = 2;
                    name = "Debuff";
                }
                else if (TowerTypeGroup.RAPID.getTypes().Contains(type))
                {
                    serverNum = 3;
                    name = "Damage";
                }
                else if (TowerTypeGroup.HEAVY.getTypes().Contains(type))
                {
                    serverNum = 4;
                    name = "Area";
                }
                // Example: a STATUS type gives "Secure server 2 to unlock Debuff programs".
                msg = "Secure server " + serverNum + " to unlock " + name + " programs";
            }
            else
            {
                int numTrophies = PlayerStats.Instance.getTrophiesUnlocked();
                // Cast to int so a requirement already met gives zero or a negative difference
                // instead of wrapping.
                int diff = (int)type.getUnlockRequirement() - numTrophies;
                // In preview, a met trophy requirement points to server 6 instead.
                if (preview && diff <= 0)
                {
                    msg = type.getDisplayName() + " program available when server 6 secured";
                }
                else if (PlayerStats.Instance.hasFinishedTutorial() || preview)
                {
                    // Example: requirement 5 with 3 trophies gives diff 2 and "... available in 2
                    // trophies"; diff 1 gives "trophy".
                    msg = type.getDisplayName() + " program available in " + diff + " troph" + (diff == 1 ? "y" : "ies");
                }
                else
                {
                    // Reached only when not previewing and the tutorial is unfinished.
                    msg = "Secure server 6 to unlock new tech";
                }
            }
            return msg;
        }

        /// <summary>
        /// Makes newly reachable buttons pulse one after another, only once the tutorial is
        /// finished.
        /// </summary>
        private void pulseNewlyAvailableTowerTypes()
        {
            int currTrophies = PlayerStats.Instance.getTrophiesUnlocked();
            int lastSeenTrophies = PlayerStats.Instance.getLastSeenResearchTrophies();
            bool seenTutorial = PlayerStats.Instance.seenResearchTutorial();
            bool finishedTutorial = PlayerStats.Instance.hasFinishedTutorial();
            // The first visit after finishing the tutorial pulses every reachable type, not just
            // those newer than the last seen trophy count.
            bool tutorialDelay = !seenTutorial && finishedTutorial;
            if (finishedTutorial)
            {

                float delay = PULSE_INITIAL_TIME;

                foreach (NewResearchTowerButton button in towerBtns_)
                {
                    TowerType towerType = button.getTowerType();
                    uint researchThreshold = towerType.getUnlockRequirement();

                    // A type pulses when it needs trophies, the player has enough, and it is new
                    // since the last visit or this is that first visit. Example: last seen 3, now
                    // 5, a requirement-4 type pulses, a requirement-2 type does not.
                    if ((tutorialDelay || researchThreshold > lastSeenTrophies) &&
                        researchThreshold > 0u && researchThreshold <= currTrophies)
                    {
                        button.setPulseDelay(delay);
                        delay += PULSE_TIME_INCREMENT;
                    }
                }
                // Set after the loop, so only this first visit uses the tutorial rule.
                PlayerStats.Instance.setSeenResearchTutorial(true);
            }
        }

        /// <summary>
        /// Applies one alpha to the background, buttons, images, tower buttons and texts.
        /// </summary>
        private void setAlpha(float alpha)
        {
            alpha_ = alpha;

            bgImg_.setAlpha(alpha_);

            int count = btns_.Count;
            for (int i = 0; i < count; ++i)
            {
                Button button = btns_[i];
                button.setAlpha(alpha_);
            }

            count = imgs_.Count;
            for (int i = 0; i < count; ++i)
            {
                GraphicSceneObject img = imgs_[i];
                img.setAlpha(alpha_);
            }

            count = towerBtns_.Count;
            for (int i = 0; i < count; ++i)
            {
                NewResearchTowerButton btn = towerBtns_[i];
                btn.setAlpha(alpha_);
            }

            title_.setAlpha(alpha_);
            energyTxt_.setAlpha(alpha_);
            trophyTxt_.setAlpha(alpha_);
            // The equip message keeps its own fade relative to the shared alpha.
            equipMsg_.setAlpha(alpha_ - timeSinceLastClick_ / EQUIP_FADE_TIME);
        }

        /// <summary>
        /// Centres the background on the MENU viewport and scales it to cover dims. Example:
        /// 800x600 over a 400x400 graphic gives max(2, 1.5) = 2.
        /// </summary>
        private void initBgImg(Math.AABBox dims)
        {
            Graphic gfx = GameMap.GetBackgroundGfx();
            bgImg_ = new GraphicSceneObject(gfx, SceneType.WINDOWS, ViewportType.MENU.getDims().center_, ZGroup.BACKGROUND);
            SceneMgr.Instance.addSceneObject(bgImg_);
            Math.AABBox graphicDims = gfx.getBounds();
            float scale = Mathf.Max(dims.width_ / graphicDims.width_, dims.height_ / graphicDims.height_);
            bgImg_.setScale(scale);
            gfx.free();
        }

        #region IUpdated implementation

        /// <summary>
        /// Advances timers, shields and buttons, then the energy animation, the equip fade,
        /// limboMgr_ and msgLog_.
        /// </summary>
        public void update(float elapsedTime)
        {
            currTime_ += elapsedTime;
            timeSinceLastClick_ += elapsedTime;
            shieldObj_.update(elapsedTime);
            outerShieldObj_.update(elapsedTime);

            foreach (NewResearchTowerButton btn in towerBtns_)
            {
                btn.update(elapsedTime);
            }

            uint currEnergy = PlayerStats.Instance.getEnergy();
            // A new target restarts the animation from the value shown now, so a change mid-spin
            // continues smoothly.
            if (lastStableEnergy_ != currEnergy)
            {
                lastStableEnergyTime_ = currTime_;
                energyStartPoint_ = currEnergy_;
                lastStableEnergy_ = currEnergy;
            }

            if (currEnergy_ != currEnergy)
            {
                float diff = currTime_ - lastStableEnergyTime_;
                if (diff < ENERGY_SPIN_TIME)
                {
                    // Counts down from 1 to 0 over the spin. Example: start 100, target 200, 0.25
                    // s in gives 0.5 and shows floor(200 - 100 * 0.5) = 150.
                    float currEnergyPercent = (ENERGY_SPIN_TIME - diff) / ENERGY_SPIN_TIME;
                    currEnergy_ = (uint)Mathf.FloorToInt(currEnergy + (((float)energyStartPoint_ - currEnergy) * currEnergyPercent));
                }
                else
                {
                    currEnergy_ = currEnergy;
                }
            }

            energyTxt_.setText(currEnergy_.ToString());

            // Example: 0.75 s after a click with alpha_ 1 gives 0.5; after 1.5 s it reaches 0.
            equipMsg_.setAlpha(alpha_ - timeSinceLastClick_ / EQUIP_FADE_TIME);

            limboMgr_.update(elapsedTime);
            msgLog_.update(elapsedTime);
        }

        #endregion

        /// <summary>
        /// Only one type per group can be selected: the chosen button is selected and the others in
        /// its group unselected. Types without a button in towerMap_ are skipped.
        /// </summary>
        internal void selectTower(TowerType type)
        {
            TowerTypeGroup towerGroup = type.getGroup();
            List<TowerType> towers = towerGroup.getTypes();
            int count = towers.Count;
            for (int i = 0; i < count; ++i)
            {
                TowerType key = towers[i];
                if (towerMap_.ContainsKey(key))
                {
                    NewResearchTowerButton btn = towerMap_[key];
                    if (key == type)
                    {
                        btn.select();
                    }
                    else
                    {
                        btn.unselect();
                    }
                }
            }

            // The choice is saved to PlayerStats before the confirmation message is shown at full
            // alpha.
            PlayerStats.Instance.selectTower(type);
            timeSinceLastClick_ = 0f;
            equipMsg_.setText((type.getDisplayName() + " equipped").ToUpper());
        }

        /// <summary>
        /// Only tells the tower buttons to close; nothing is freed until free.
        /// </summary>
        public void close()
        {
            if (open_)
            {
                open_ = false;
                int count = towerBtns_.Count;
                for (int i = 0; i < count; i++)
                {
                    var tower = towerBtns_[i];
                    tower.close();
                }
            }
        }

        public void fakeHover(Vector2 pos)
        {
        }

        /// <summary>
        /// Runs the back action given to the constructor.
        /// </summary>
        public bool onBackPressed(InputAction action, InputState state)
        {
            onBack_();
            return true;
        }

        #region IFreeable implementation

        /// <summary>
        /// Listeners are removed first so no resize or back callback reaches objects freed below.
        /// </summary>
        public void free()
        {
            ViewportType.WINDOWS.removeResizeListener(onResize);
            InputMgr.Instance.removeInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.RESEARCH.flag_, onBackPressed);

            // Buttons and images are freed through their lists; towerMap_ held the same tower
            // buttons, so it is only cleared.
            ListUtil.ClearAndFree(btns_);
            ListUtil.ClearAndFree(towerBtns_);
            ListUtil.ClearAndFree(imgs_);
            towerMap_.Clear();

            title_.free();
            energyTxt_.free();
            trophyTxt_.free();
            equipMsg_.free();
            bgImg_.free();

            shieldObj_.free();
            outerShieldObj_.free();

            // nextTrophyMsg_ may be null when every type was unlocked.
            if (nextTrophyMsg_ != null)
            {
                nextTrophyMsg_.free();
                nextTrophyMsg_ = null;
            }
            soundBtn_.free();
            musicBtn_.free();

            msgLog_.free();
            limboMgr_.free();
        }

        #endregion
    }
}
