/*
 * Builds and runs the research screen where the player picks one tower program per group across
 * five tiers, shows the energy and trophy totals, and pays out a one-time energy reward per
 * unlocked trophy. The constructor lays out every element at alpha zero; update then fades them in
 * or out, counts the reward up step by step, refreshes the energy text and shows a timed tutorial.
 * PreProcessBg must run before any instance is built, because the constructor reads the static
 * Dims and adds the static BackgroundImg. close starts the fade-out, doneUpdating reports when it
 * has finished, and free releases everything and settles any reward still owed.
 */
using Collision;
using GameUtil;
using Gfx;
using Input;
using Math;
using Scene;
using Sound;
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Game
{
    /*
     * Wraps user engine ability to unlocking TPs
     */
    public class ResearchWindow : IUIUpdatedConditional, IUIHoverListener
    {
        /// <summary>
        /// Star counts needed per tier, indexed like TOWER_TIERS; a tier is locked when its value
        /// exceeds the unlocked trophy count.
        /// </summary>
        private static readonly List<uint> TOWER_REQ = new List<uint> { 0, 0, 40, 80, 120 };
        /// <summary>
        /// Energy price given to every tower button in the tier; a zero price shows an empty cost
        /// label and no energy icon.
        /// </summary>
        private static readonly List<uint> TOWER_PRICE = new List<uint> { 0, 50, 125, 250, 400 };
        private static readonly List<string> TOWER_TIERS = new List<string> { "CORE", "ADEPT", "EXPERT", "ELITE", "MASTER" };

        /// <summary>
        /// Seconds for a full fade between alpha 0 and 1.
        /// </summary>
        private static readonly float FADE_TIME = 0.15f;

        private static readonly Vector2 AWARD_OFFSET = new Vector2(0, 0);
        /// <summary>
        /// Seconds between reward steps, one trophy per step, in the count-up animation.
        /// </summary>
        private static readonly float AWARD_STEP_TIME = 0.33f;
        private static readonly float BTN_SPACER = WindowUtil.SPACER;
        private static readonly Color TIER_BG_COLOR = ColorUtil.VERY_DARK_GREY;

        /// <summary>
        /// Shared by all instances: built by PreProcessBg, added to the scene by each constructor,
        /// and only removed from the scene (not freed) by free, so the next instance can add it
        /// again.
        /// </summary>
        private static GraphicSceneObject BackgroundImg;
        /// <summary>
        /// Window rectangle inset by SPACER on each side, set by PreProcessBg and used for all
        /// layout.
        /// </summary>
        private static AABBox Dims;

        private static readonly int COST_FONT_SIZE = 14;
        private static readonly int LOCKED_FONT_SIZE = 18;

        /// <summary>
        /// Seconds over which the equip message fades out after a selection.
        /// </summary>
        private static readonly float EQUIP_FADE_TIME = 1.5f;

        /// <summary>
        /// The tutorial appears once currTime_ reaches TUTORIAL_SHOW_TIME and is closed once it
        /// reaches this value.
        /// </summary>
        private static readonly float TUTORIAL_HIDE_TIME = 15.0f;
        private static readonly float TUTORIAL_SHOW_TIME = 5.0f;

        /// <summary>
        /// Lets selectTower find the buttons of one group; only the types of unlocked tiers have
        /// entries.
        /// </summary>
        private Dictionary<TowerType, ResearchTowerButton> towerMap_ = new Dictionary<TowerType, ResearchTowerButton>();
        private List<Button> btns_ = new List<Button>();
        private List<ResearchTowerButton> towerBtns_ = new List<ResearchTowerButton>();
        private List<GraphicSceneObject> imgs_ = new List<GraphicSceneObject>();

        private GraphicSceneObject title_;
        private GraphicSceneObject subTitle_;
        private TextSceneObject energyTxt_;
        private TextSceneObject trophyTxt_;
        private TextSceneObject equipMsg_;

        /// <summary>
        /// True while trophy energy is still being paid out; lastAward_ is the time of the last
        /// paid step, a multiple of AWARD_STEP_TIME.
        /// </summary>
        private bool awardEnergy_;
        private float lastAward_;

        internal Limbo.LimboMgr limboMgr_;
        internal Action onBack_;

        /// <summary>
        /// Sets the fade direction; close sets it false.
        /// </summary>
        private bool open_ = true;
        private float currTime_;
        /// <summary>
        /// Reset by selectTower; drives the equip message fade.
        /// </summary>
        private float timeSinceLastClick_;
        /// <summary>
        /// Fade level shared by every element, kept between 0 and 1.
        /// </summary>
        private float alpha_;

        private InfoWindow infoWnd_;

        /// <summary>
        /// Builds the window without a start button.
        /// </summary>
        public ResearchWindow(Action onBack) : this(onBack, null)
        {
        }

        public ResearchWindow(Action onBack, Action onStart)
        {
            onBack_ = onBack;

            limboMgr_ = new Limbo.LimboMgr();
            SceneMgr.Instance.addSceneObject(BackgroundImg);

            Text titleTxt = new Text("RESEARCH", FontMgr.RECKENER, WindowUtil.TITLE_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Center);
            float titleHeight = titleTxt.height_;
            // Centers the title horizontally, with its top edge at the window border.
            Vector2 pos = new Vector2(Dims.center_.x, Dims.t_ + WindowUtil.BORDER + titleHeight * 0.5f);
            title_ = new GraphicSceneObject(titleTxt, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(title_);
            titleTxt.free();

            titleTxt = new Text("SELECT YOUR TOWER PROGRAM ARSENAL", FontMgr.RECKENER, WindowUtil.SUBTITLE_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Center);
            // Only half of the subtitle's text height counts in the layout, both for placing it
            // and for the row area below.
            float subtitleHeight = titleTxt.height_ * 0.5f;
            pos.y += titleHeight * 0.5f + subtitleHeight * 0.5f;
            subTitle_ = new GraphicSceneObject(titleTxt, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(subTitle_);
            titleTxt.free();

            // Used as the half-height of each tier strip: bounds spans the inner window width and
            // is 24 units tall, and the loop moves it to each row's center.
            float halfScreenWidth = 12;
            AABBox bounds = new AABBox(Dims.l_ + WindowUtil.BORDER, Dims.r_ - WindowUtil.BORDER, -halfScreenWidth, halfScreenWidth);
            Button backBtn = UiButton.CreateBackBtn(SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.RESEARCH.flag_, onBack);
            btns_.Add(backBtn);
            // The back input action calls the same onBack callback as the button; free removes
            // this listener.
            InputMgr.Instance.addInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.RESEARCH.flag_, onBackPressed);
            // The back button sits in the bottom-left corner inside the border; the start button
            // reuses this y at the bottom right.
            pos = new Vector2(bounds.l_ + backBtn.width_ * 0.5f, Dims.b_ - WindowUtil.BORDER - backBtn.height_ * 0.5f);
            backBtn.moveTo(pos);

            if (onStart != null)
            {
                Button startBtn = UiButton.CreateStartBtn(SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.RESEARCH.flag_, onStart);
                btns_.Add(startBtn);
                pos.x = bounds.r_ - startBtn.width_ * 0.5f;
                startBtn.moveTo(pos);
            }

            pos.x = bounds.center_.x;

            // Starts empty; selectTower fills it and update fades it.
            Text equipTxt = new Text(string.Empty, FontMgr.RECKENER, LOCKED_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Center);
            equipMsg_ = new TextSceneObject(equipTxt, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(equipMsg_);
            equipTxt.free();

            // Area given to every tower button: the window interior minus the bottom navigation
            // strip.
            AABBox btnBounds = new AABBox(Dims.l_ + WindowUtil.BORDER, Dims.r_ - WindowUtil.BORDER, Dims.t_ + WindowUtil.BORDER, Dims.b_ - WindowUtil.BORDER - UiButton.NAV_BTN_BOUNDS.height_);

            // energyGfx is reused for the top-right icon and for each priced tier's icon, then
            // freed at the end of the constructor.
            Graphic energyGfx = Energy.GetEnergyGfx();
            energyGfx.setScale(1.25f);
            float energy = (float)PlayerStats.Instance.getEnergy();
            pos.x = bounds.r_ - 12;
            pos.y = Dims.t_ + WindowUtil.BORDER + 12;
            GraphicSceneObject img = new GraphicSceneObject(energyGfx, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(img);
            imgs_.Add(img);
            // The energy amount is right-aligned 12 units left of its icon and 2 units lower; the
            // trophy count below mirrors this at the top left, left-aligned.
            pos.x -= 12;
            pos.y += 2;
            Text energyTxt = new Text(energy.ToString(), FontMgr.RECKENER, UiMgr.RESOURCE_FONT_SIZE, ColorUtil.TEAL, TextAlignment.Right);
            energyTxt_ = new TextSceneObject(energyTxt, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(energyTxt_);
            energyTxt.free();

            // A reward is owed only if PlayerStats has not recorded it yet; in that case the
            // trophy count starts at "0" so update can count it up.
            awardEnergy_ = !PlayerStats.Instance.awardedEnergy();
            lastAward_ = 0;

            Graphic trophyGfx = Trophy.GetTrophy3Graphic();
            int trophies = PlayerStats.Instance.getTrophiesUnlocked();
            pos.x = bounds.l_ + 12;
            pos.y = Dims.t_ + WindowUtil.BORDER + 12;
            img = new GraphicSceneObject(trophyGfx, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(img);
            imgs_.Add(img);
            pos.x += 12;
            pos.y += 2;
            Text trophyTxt = new Text(awardEnergy_ ? "0" : trophies.ToString(), FontMgr.RECKENER, UiMgr.RESOURCE_FONT_SIZE, ColorUtil.YELLOW, TextAlignment.Left);
            trophyTxt_ = new TextSceneObject(trophyTxt, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(trophyTxt_);
            trophyTxt.free();

            List<TowerType> utilityTypes = TowerTypeGroup.UTILITY.getTypes();
            List<TowerType> slowingTypes = TowerTypeGroup.SLOWING.getTypes();
            List<TowerType> rapidTypes = TowerTypeGroup.RAPID.getTypes();
            List<TowerType> statusTypes = TowerTypeGroup.STATUS.getTypes();
            List<TowerType> heavyTypes = TowerTypeGroup.HEAVY.getTypes();
            List<TowerType> spellTypes = TowerTypeGroup.SPELL.getTypes();

            // Height left for tier rows after the borders, both titles, two spacers and the back
            // button, split evenly over five tiers and floored. For example, 303 units left gives
            // rows of 60.
            float rowHeight = Dims.height_ - WindowUtil.BORDER - WindowUtil.BORDER - titleHeight - subtitleHeight - WindowUtil.SPACER - WindowUtil.SPACER - backBtn.height_;
            rowHeight /= 5;
            rowHeight = Mathf.Floor(rowHeight);

            // Center of the first row, one spacer below the subtitle.
            pos.y = Mathf.Floor(Dims.t_ + WindowUtil.BORDER + titleHeight + subtitleHeight + rowHeight * 0.5f) + WindowUtil.SPACER;

            // Each pass builds one tier strip: either a tier label, a price and six tower buttons,
            // or a locked notice.
            for (int i = 0; i < 5; i++)
            {
                string tier = TOWER_TIERS[i];
                uint req = TOWER_REQ[i];
                // For example, with 50 trophies CORE, ADEPT and EXPERT (0, 0, 40) are open, while
                // ELITE (80) and MASTER (120) are locked.
                bool locked = req > trophies;

                if (!locked)
                {
                    pos.x = bounds.center_.x;
                    bounds.moveTo(pos);

                    GraphicSceneObject rect = DrawUtil.toSceneObject(bounds, SceneType.WINDOWS, Button.BORDER_COLOR_DISABLED, 1, ZGroup.OVERLAY, 0, TIER_BG_COLOR);
                    SceneMgr.Instance.addSceneObject(rect);
                    imgs_.Add(rect);

                    Text infoTxt = new Text(tier, FontMgr.RECKENER, COST_FONT_SIZE, ColorUtil.LIGHT_GREY);
                    // The tier name is left-aligned 4 units inside the strip. Text is placed 1.5
                    // units lower and pos.y is then restored, so later items still use the row
                    // center.
                    pos.x = bounds.l_ + 4;
                    pos.y += 1.5f;
                    img = new GraphicSceneObject(infoTxt, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
                    pos.y -= 1.5f;
                    SceneMgr.Instance.addSceneObject(img);
                    imgs_.Add(img);

                    uint price = TOWER_PRICE[i];
                    Text priceTxt;
                    // A free tier gets an empty label at the right edge. A priced tier gets an
                    // energy icon 12 units in, with the amount right-aligned 9 units to the left
                    // of it.
                    if (price == 0)
                    {
                        pos.x = bounds.r_ - 4;
                        priceTxt = new Text(string.Empty, FontMgr.RECKENER, COST_FONT_SIZE, ColorUtil.TEAL, TextAlignment.Right);
                    }
                    else
                    {
                        pos.x = bounds.r_ - 12;

                        img = new GraphicSceneObject(energyGfx, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
                        SceneMgr.Instance.addSceneObject(img);
                        imgs_.Add(img);

                        pos.x -= 9;
                        priceTxt = new Text(price.ToString(), FontMgr.RECKENER, COST_FONT_SIZE, ColorUtil.TEAL, TextAlignment.Right);
                    }
                    pos.y += 1.5f;
                    img = new GraphicSceneObject(priceTxt, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
                    pos.y -= 1.5f;
                    priceTxt.free();
                    SceneMgr.Instance.addSceneObject(img);
                    imgs_.Add(img);

                    // First of six button centers, 2.5 pitches (width plus spacer) left of center.
                    // Stepping one pitch per button puts the sixth 2.5 pitches right, so the six
                    // are centered.
                    pos.x = bounds.center_.x - ResearchTowerButton.BTN_WIDTH * 2.5f - BTN_SPACER * 2.5f;

                    // Index i picks this tier's type from each group, so every group must list at
                    // least as many types as there are unlocked tiers. Columns run utility,
                    // slowing, status, rapid, heavy, spell. Dictionary.Add throws if a type
                    // repeats.
                    TowerType type = utilityTypes[i];
                    bool selected = PlayerStats.Instance.isSelected(type);

                    ResearchTowerButton btn = new ResearchTowerButton(pos, type, selected, btnBounds, this, price, locked);
                    towerBtns_.Add(btn);
                    towerMap_.Add(type, btn);

                    pos.x += ResearchTowerButton.BTN_WIDTH + BTN_SPACER;

                    type = slowingTypes[i];
                    selected = PlayerStats.Instance.isSelected(type);
                    btn = new ResearchTowerButton(pos, type, selected, btnBounds, this, price, locked);
                    towerBtns_.Add(btn);
                    towerMap_.Add(type, btn);

                    pos.x += ResearchTowerButton.BTN_WIDTH + BTN_SPACER; ;

                    type = statusTypes[i];
                    selected = PlayerStats.Instance.isSelected(type);
                    btn = new ResearchTowerButton(pos, type, selected, btnBounds, this, price, locked);
                    towerBtns_.Add(btn);
                    towerMap_.Add(type, btn);

                    pos.x += ResearchTowerButton.BTN_WIDTH + BTN_SPACER;

                    type = rapidTypes[i];
                    selected = PlayerStats.Instance.isSelected(type);
                    btn = new ResearchTowerButton(pos, type, selected, btnBounds, this, price, locked);
                    towerBtns_.Add(btn);
                    towerMap_.Add(type, btn);

                    pos.x += ResearchTowerButton.BTN_WIDTH + BTN_SPACER;

                    type = heavyTypes[i];
                    selected = PlayerStats.Instance.isSelected(type);
                    btn = new ResearchTowerButton(pos, type, selected, btnBounds, this, price, locked);
                    towerBtns_.Add(btn);
                    towerMap_.Add(type, btn);

                    pos.x += ResearchTowerButton.BTN_WIDTH + BTN_SPACER;

                    type = spellTypes[i];
                    selected = PlayerStats.Instance.isSelected(type);
                    btn = new ResearchTowerButton(pos, type, selected, btnBounds, this, price, locked);
                    towerBtns_.Add(btn);
                    towerMap_.Add(type, btn);
                }
                else
                {
                    pos.x = bounds.center_.x;
                    bounds.moveTo(pos);

                    // A locked tier keeps the same strip background but shows only a notice, with
                    // no buttons or price.
                    GraphicSceneObject rect = DrawUtil.toSceneObject(bounds, SceneType.WINDOWS, Button.BORDER_COLOR_DISABLED, 1, ZGroup.OVERLAY, 0, TIER_BG_COLOR);
                    SceneMgr.Instance.addSceneObject(rect);
                    imgs_.Add(rect);

                    pos.y += 1.5f;
                    // Gives a message such as "ELITE TOWER PROGRAMS REQUIRE 80 STARS", centered on
                    // the row.
                    Text infoTxt = new Text(tier +" TOWER PROGRAMS REQUIRE "+ req.ToString() + " STARS", FontMgr.RECKENER, COST_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Center);
                    img = new GraphicSceneObject(infoTxt, SceneType.WINDOWS, pos, ZGroup.OVERLAY);
                    pos.y -= 1.5f;
                    SceneMgr.Instance.addSceneObject(img);
                    imgs_.Add(img);

                    Graphic lockGfx = UiButton.GetLockGfx();
                    // Lock icons sit on both sides of the text. Each one is offset by half the
                    // text width, plus one spacer, plus half its own width.
                    Vector2 pos2 = new Vector2(infoTxt.width_ * 0.5f + WindowUtil.SPACER + lockGfx.width_ * 0.5f, 0);
                    img = new GraphicSceneObject(lockGfx, SceneType.WINDOWS, pos + pos2, ZGroup.OVERLAY);
                    SceneMgr.Instance.addSceneObject(img);
                    imgs_.Add(img);

                    img = new GraphicSceneObject(lockGfx, SceneType.WINDOWS, pos - pos2, ZGroup.OVERLAY);
                    SceneMgr.Instance.addSceneObject(img);
                    imgs_.Add(img);

                    infoTxt.free();
                    lockGfx.free();
                }

                // Advances to the next row, whether this tier was locked or not.
                pos.y += rowHeight;
            }



            // Everything starts invisible; update fades it in from alpha_ = 0.
            BackgroundImg.setAlpha(0);
            int count = imgs_.Count;
            for (int i = 0; i < count; i++)
            {
                GraphicSceneObject img2 = imgs_[i];
                img2.setAlpha(0);
            }

            count = btns_.Count;
            for (int i = 0; i < count; i++)
            {
                Button btn = btns_[i];
                btn.setAlpha(0);
            }

            count = towerBtns_.Count;
            for (int i = 0; i < count; i++)
            {
                ResearchTowerButton img2 = towerBtns_[i];
                img2.setAlpha(0);
            }

            title_.setAlpha(0);
            subTitle_.setAlpha(0);
            energyTxt_.setAlpha(0);
            trophyTxt_.setAlpha(0);

            energyGfx.free();

            alpha_ = 0;
            open_ = true;
            currTime_ = 0;
            timeSinceLastClick_ = 0;
        }

        public static void PreProcessBg()
        {
            // Must run before any constructor. It computes the inset window bounds and builds the
            // shared background drawn behind the window.
            Dims = ViewportType.WINDOWS.getDims();
            Dims.l_ += WindowUtil.SPACER;
            Dims.r_ -= WindowUtil.SPACER;
            Dims.t_ += WindowUtil.SPACER;
            Dims.b_ -= WindowUtil.SPACER;

            VectorArt bgArt = new VectorArt(Dims, WindowUtil.BORDER_COLOR, 1.0f, WindowUtil.BG_COLOR);
            BackgroundImg = new GraphicSceneObject(bgArt, SceneType.WINDOWS, ZGroup.OVERLAY, -1);
            bgArt.free();
        }

        public void update(float elapsedTime)
        {
            currTime_ += elapsedTime;
            timeSinceLastClick_ += elapsedTime;

            if (awardEnergy_)
            {
                // The while loop lets several steps pay out in one frame when elapsedTime is long.
                // Step n fires once currTime_ reaches n × 0.33 s, and its trophy number is n; for
                // example, by 1.0 s steps 1 to 3 have been paid.
                while (currTime_ >= lastAward_ + AWARD_STEP_TIME)
                {
                    lastAward_ += AWARD_STEP_TIME;
                    int trophy = Mathf.FloorToInt(lastAward_ / AWARD_STEP_TIME);
                    // Each step up to the unlocked count shows the new count, adds
                    // TROPHY_ENERGY_VALUE, floats "+1" and "+value" labels through limboMgr_ and
                    // plays a sound. The first step past the count ends the payout and records it,
                    // so with 0 trophies it ends at 0.33 s with nothing paid.
                    if (trophy <= PlayerStats.Instance.getTrophiesUnlocked())
                    {
                        trophyTxt_.setText(trophy.ToString());

                        PlayerStats.Instance.addEnergy(Trophy.TROPHY_ENERGY_VALUE);


                        Text plusTxt = new Text("+1", FontMgr.RECKENER, UiMgr.RESOURCE_FONT_SIZE, ColorUtil.YELLOW, TextAlignment.Left);
                        Vector2 plusPos = trophyTxt_.getPosition();
                        plusTxt.moveTo(plusPos);
                        plusTxt.move(AWARD_OFFSET);
                        GraphicFader fader = new GraphicFader(plusTxt, SceneType.WINDOWS);
                        limboMgr_.sendUpdatedObj(fader);
                        plusTxt.free();

                        plusTxt = new Text("+" + Trophy.TROPHY_ENERGY_VALUE, FontMgr.RECKENER, UiMgr.RESOURCE_FONT_SIZE, ColorUtil.TEAL, TextAlignment.Right);
                        plusPos = energyTxt_.getPosition();
                        plusTxt.moveTo(plusPos);
                        plusTxt.move(AWARD_OFFSET);
                        fader = new GraphicFader(plusTxt, SceneType.WINDOWS );
                        limboMgr_.sendUpdatedObj(fader);
                        plusTxt.free();

                        SoundMgr.Instance.playSound(Energy.GetEnergyCollectSnd(), 100);
                    }
                    else
                    {
                        awardEnergy_ = false;
                        PlayerStats.Instance.setAwardedEnergy(true);
                    }
                }
            }

            float newAlpha;
            if (open_)
            {
                // Alpha moves by elapsedTime/FADE_TIME and is clamped; for example, a 0.05 s frame
                // adds one third.
                newAlpha = alpha_ + elapsedTime / FADE_TIME;
                if (newAlpha > 1)
                {
                    newAlpha = 1;
                }
            }
            else
            {
                newAlpha = alpha_ - elapsedTime / FADE_TIME;
                if (newAlpha < 0)
                {
                    newAlpha = 0;
                }
            }
            alpha_ = newAlpha;

            int count = btns_.Count;
            for (int i = 0; i < count; i++)
            {
                Button btn = btns_[i];
                btn.setAlpha(newAlpha);
            }

            count = towerBtns_.Count;
            for (int i = 0; i < count; i++)
            {
                ResearchTowerButton btn = towerBtns_[i];
                btn.setAlpha(newAlpha);
                // Tower buttons are updated here, after their alpha is set.
                btn.update(elapsedTime);
            }

            title_.setAlpha(newAlpha);
            subTitle_.setAlpha(newAlpha);
            energyTxt_.setAlpha(newAlpha);
            trophyTxt_.setAlpha(newAlpha);
            // The equip message is at full window alpha right after a click and reaches zero 1.5 s
            // later; before any click its text is empty.
            equipMsg_.setAlpha(newAlpha - (timeSinceLastClick_ / EQUIP_FADE_TIME));

            uint energy = PlayerStats.Instance.getEnergy();
            // Re-read every frame, so reward payouts and any other change to stored energy show at
            // once.
            energyTxt_.setText(energy.ToString());

            BackgroundImg.setAlpha(newAlpha);
            count = imgs_.Count;
            for (int i = 0; i < count; i++)
            {
                GraphicSceneObject img = imgs_[i];
                img.setAlpha(newAlpha);
            }

            limboMgr_.update(elapsedTime);

            bool seenTutorial = PlayerStats.Instance.seenResearchTutorial();
            // The tutorial is built only once, only if it has not been seen yet, and only after
            // TUTORIAL_SHOW_TIME.
            if (!seenTutorial && infoWnd_ == null && currTime_ >= TUTORIAL_SHOW_TIME)
            {
                Vector2 infoPos = UiMgr.GetWindowMsgPos();
                Text tut = new Text("USE ENERGY TO UNLOCK DIFFERENT TOWER VARIATIONS!", FontMgr.RECKENER, UiMgr.MSG_FONT_SIZE, UiMgr.MSG_FONT_COLOR, TextAlignment.Center, UiMgr.MSG_MAX_WIDTH);
                infoWnd_ = new InfoWindow(infoPos, tut, SceneType.WINDOWS, null, ZGroup.DEFAULT, int.MaxValue);
                tut.free();
            }

            if (infoWnd_ != null)
            {
                infoWnd_.update(elapsedTime);
                // From TUTORIAL_HIDE_TIME on, the tutorial window is closed and marked seen, so
                // later visits skip it.
                if (currTime_ >= TUTORIAL_HIDE_TIME)
                {
                    infoWnd_.close();
                    PlayerStats.Instance.setSeenResearchTutorial(true);
                }
            }
        }

        public bool doneUpdating()
        {
            // True once closing has begun and the fade-out is complete. The title's alpha stands
            // for all elements, since they share alpha_.
            return !open_ && title_.getAlpha() <= 0;
        }

        internal void selectTower(TowerType type)
        {
            // Selects type within its group: its button is selected and the group's other mapped
            // buttons are unselected, while types of locked tiers are absent from towerMap_ and
            // skipped. It then stores the choice and restarts the equip message.
            TowerTypeGroup group = type.getGroup();
            List<TowerType> types = group.getTypes();
            int count = types.Count;
            for (int i = 0; i < count; i++)
            {
                TowerType tower = types[i];
                if (towerMap_.ContainsKey(tower))
                {
                    ResearchTowerButton btn = towerMap_[tower];
                    if (tower == type)
                    {
                        btn.select();
                    }
                    else
                    {
                        btn.unselect();
                    }
                }
            }
            PlayerStats.Instance.selectTower(type);
            timeSinceLastClick_ = 0;

            equipMsg_.setText((type.getDisplayName() + " equipped").ToUpper());
        }

        public void close()
        {
            // Only the first call acts: it starts the fade-out and closes the tower buttons and
            // the tutorial window.
            if (open_)
            {
                open_ = false;

                int count = towerBtns_.Count;
                for (int i = 0; i < count; i++)
                {
                    ResearchTowerButton btn = towerBtns_[i];
                    btn.close();
                }

                if (infoWnd_ != null)
                {
                    infoWnd_.close();
                }
            }
        }

        /*
         * Misc, not used functions
         */
        #region misc
        public void fakeHover(Vector2 pos) { }
        #endregion

        /*
         * Navigation is mapped to bottom left and right buttons
         */
        #region navigation
        public bool onBackPressed(InputAction action, InputState state)
        {
            onBack_();
            return false;
        }
        #endregion

        /*
         * For free 
         */
        #region free
        public void free()
        {
            InputMgr.Instance.removeInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.RESEARCH.flag_, onBackPressed);

            // If the window is freed mid-payout, the trophies still owed are paid at once, so the
            // total matches a full payout. For example, 10 trophies with 4 steps paid adds 6 ×
            // TROPHY_ENERGY_VALUE.
            if (awardEnergy_)
            {
                int trophyIndex = Mathf.FloorToInt(lastAward_ / AWARD_STEP_TIME);
                int numTrophies = PlayerStats.Instance.getTrophiesUnlocked();
                int remainingTrophies = numTrophies - trophyIndex;
                if (remainingTrophies > 0) {
                    PlayerStats.Instance.addEnergy((uint)(remainingTrophies * Trophy.TROPHY_ENERGY_VALUE));
                }

                PlayerStats.Instance.setAwardedEnergy(true);
            }

            ListUtil.ClearAndFree(btns_);
            ListUtil.ClearAndFree(towerBtns_);
            ListUtil.ClearAndFree(imgs_);

            // The background only leaves the scene, because it is static and reused by the next
            // instance.
            BackgroundImg.removeFromScene();

            towerMap_.Clear();

            title_.free();
            subTitle_.free();
            energyTxt_.free();
            trophyTxt_.free();
            equipMsg_.free();

            if (infoWnd_ != null)
            {
                infoWnd_.free();
                infoWnd_ = null;
            }

            // Releases any reward faders still showing.
            limboMgr_.free();
        }
        #endregion
    }
}
