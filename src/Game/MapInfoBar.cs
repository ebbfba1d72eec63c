/*
 * Maintains the world-map HUD strip for the selected map. The constructor builds the parts that
 * stay for the bar's lifetime: the background, the back and research buttons, the lock icons, the
 * click blocker and the "SELECT A SERVER" prompt. Each displayMapInfo call first runs clearInfoBar
 * to free everything tied to the previous map, then rebuilds it: score and next-trophy goal, or
 * the reason the map is locked, plus a row of creature buttons. Hovering or clicking a creature
 * button opens a CreatureInfoWindow tooltip. creatureTypes_ and creatureBtns_ share index order,
 * and the tooltip lookup relies on that. update must run every frame, and free undoes the
 * constructor, including the BACK listener.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game
{
    public class MapInfoBar : Util.IFreeable
    {
        /// <summary>
        /// Twice the window spacer; used as the margin between the bar's bottom corners and the
        /// back and research buttons.
        /// </summary>
        public static readonly float SPACER = WindowUtil.SPACER * 2f;

        /// <summary>
        /// Horizontal gap added after every creature button: a 3-unit gap plus one border line
        /// width.
        /// </summary>
        private static readonly float CREATURE_BUFFER = 3 + Button.BORDER_LINE_WIDTH;

        /// <summary>
        /// Mutable statics shared by every instance, with widths 30, 44 and 58. displayMapInfo and
        /// showCreatureInfoWnd move them around as scratch boxes, so only their sizes are
        /// meaningful between calls.
        /// </summary>
        private static Math.AABBox MINION_BUTTON_DIMS = new Math.AABBox(-15f, 15f, -CreatureButton.HALF_HEIGHT, CreatureButton.HALF_HEIGHT);
        private static Math.AABBox LEADER_BUTTON_DIMS = new Math.AABBox(-22f, 22f, -CreatureButton.HALF_HEIGHT, CreatureButton.HALF_HEIGHT);
        private static Math.AABBox BOSS_BUTTON_DIMS = new Math.AABBox(-29f, 29f, -CreatureButton.HALF_HEIGHT, CreatureButton.HALF_HEIGHT);

        /// <summary>
        /// Each offset equals half of the matching button width. displayMapInfo adds it after
        /// moveTo(gfxPos_), so gfxPos_ works as the running left edge of the next button.
        /// </summary>
        private static readonly Vector2 MINION_OFFSET = new Vector2(15, 0);
        private static readonly Vector2 LEADER_OFFSET = new Vector2(22, 0);
        private static readonly Vector2 BOSS_OFFSET = new Vector2(29, 0);

        /// <summary>
        /// Font sizes. The next-trophy line is the smallest, the lock message is mid-size, and the
        /// score and select prompt are the largest.
        /// </summary>
        private static readonly int NEXT_TROPHY_SIZE = 12;
        private static readonly int LOCKED_SIZE = 18;
        private static readonly int HIGHSCORE_SIZE = 24;

        private static readonly Color TEXT_COLOR = Base.SHIELD_GREEN;

        /// <summary>
        /// Passed to trophies and the research button, and it takes over each tooltip window after
        /// closeWnd or free closes it.
        /// </summary>
        private Limbo.LimboMgr limboMgrRef_ = null;

        /// <summary>
        /// dims_ is the bar's own area. infoBounds_ is the whole HUD viewport; it sets the
        /// background's width and bounds each tooltip.
        /// </summary>
        private Math.AABBox dims_;
        private Math.AABBox infoBounds_;

        /// <summary>
        /// Fixed layout anchors computed once in the constructor. nextTrophyPos_ is the exception:
        /// displayMapInfo overwrites its x twice per call.
        /// </summary>
        private Vector2 creaturePos_;
        private Vector2 highScorePos_;
        private Vector2 highScorePosWhenAllStarsUnlocked;
        private Vector2 nextTrophyPos_;
        private Vector2 gfxPos_;

        /// <summary>
        /// Trophy icon for the next goal. It is null when no map is shown or every goal is met, and
        /// is freed by clearInfoBar and free.
        /// </summary>
        private Trophy displayTrophy_;

        /// <summary>
        /// Parallel to creatureTypes_: button i belongs to creatureTypes_[i].
        /// </summary>
        private List<Button> creatureBtns_ = new List<Button>();

        /// <summary>
        /// Two copies of the lock icon that flank the locked-map message. They are hidden until a
        /// locked map is displayed.
        /// </summary>
        private Gfx.GraphicSceneObject leftLockedObj_;
        private Gfx.GraphicSceneObject rightLockedObj_;
        private Gfx.GraphicSceneObject bgBorder_;
        private Gfx.GraphicSceneObject selectTxt_;

        private Button backBtn_;
        private ResearchButton researchBtn_;

        /// <summary>
        /// The map shown right now. It is null before the first displayMapInfo call and after
        /// clearInfoBar.
        /// </summary>
        private MapData currMapDataRef_ = null;

        /// <summary>
        /// Holds minions, leaders and bosses merged and then sorted by val_. The three per-subtype
        /// lists are only used for counts during layout.
        /// </summary>
        private List<CreatureType> creatureTypes_ = new List<CreatureType>();
        private List<CreatureType> minionTypes_ = new List<CreatureType>();
        private List<CreatureType> leaderTypes_ = new List<CreatureType>();
        private List<CreatureType> bossTypes_ = new List<CreatureType>();

        /// <summary>
        /// Text objects created for one map; clearInfoBar frees and empties the list.
        /// </summary>
        private List<Gfx.GraphicSceneObject> displayObjs_ = new List<Gfx.GraphicSceneObject>();

        /// <summary>
        /// The open tooltip, or null when none is open.
        /// </summary>
        private CreatureInfoWindow creatureInfoWnd_ = null;
        /// <summary>
        /// Covers dims_ with an order value of -1000, against 100 for creature buttons. A click on
        /// the bar's empty area reaches closeWnd.
        /// </summary>
        private Input.InteractiveObject clickBlocker_;
        /// <summary>
        /// The type the open tooltip describes, so that hovering the same button again does not
        /// rebuild the tooltip.
        /// </summary>
        private CreatureType currCreatureType_ = null;
        /// <summary>
        /// True when the tooltip was opened by a click, which stops onCreatureBtnOut from closing
        /// it. closeWnd resets it.
        /// </summary>
        private bool creatureBtnClicked_ = false;

        /// <summary>
        /// Requires the WORLD_MAP_HUD viewport to exist. The per-map content stays empty until
        /// displayMapInfo is called.
        /// </summary>
        public MapInfoBar(Math.AABBox dims, Limbo.LimboMgr limboMgrRef)
        {
            infoBounds_ = Scene.ViewportType.WORLD_MAP_HUD.getDims();
            limboMgrRef_ = limboMgrRef;

            dims_ = dims;

            // set up the background
            List<Vector2> points = Util.ListUtil.Create(new Vector2(infoBounds_.l_, dims_.t_),
                                                        new Vector2(infoBounds_.r_, dims_.t_));
            // A single line across the full viewport width, drawn at the bar's top edge.
            Gfx.VectorArt topEdge = new Gfx.VectorArt(points, Button.BORDER_COLOR_DISABLED, Button.BORDER_LINE_WIDTH, WindowUtil.BG_COLOR);

            // A black fill between the bar's top and bottom that also spans the full viewport
            // width, not just dims_.
            Gfx.VectorArt backField = new Gfx.VectorArt(new Math.AABBox(infoBounds_.l_,
                                                                        infoBounds_.r_,
                                                                        dims_.t_,
                                                                        dims_.b_),
                                                        Util.ColorUtil.CLEAR,
                                                        0,
                                                        Util.ColorUtil.BLACK);
            // Edge and fill are combined into one graphic and added at order 0 behind the rest of
            // the bar.
            Gfx.Graphic bg = new Gfx.Graphic(new Gfx.Graphic[] { backField, topEdge });

            bgBorder_ = new Gfx.GraphicSceneObject(bg, Scene.SceneType.WORLD_MAP_HUD, Scene.ZGroup.DEFAULT, 0);
            Scene.SceneMgr.Instance.addSceneObject(bgBorder_);

            // The component graphics are freed once the scene object is built, which is the
            // pattern used for every temporary graphic in this file.
            topEdge.free();
            backField.free();
            bg.free();

            backBtn_ = UiButton.CreateBackBtn(Scene.SceneType.WORLD_MAP_HUD,
                                              Scene.ZGroup.DEFAULT,
                                              0,
                                              Input.InputGroup.WORLD_MAP.flag_,
                                              onBack);

            // The BACK action reaches the same handler as the on-screen button. free must remove
            // it with identical arguments.
            Input.InputMgr.Instance.addInputActionListener(Input.InputAction.BACK,
                                                           Input.InputState.PRESSED,
                                                           Input.InputGroup.WORLD_MAP.flag_,
                                                           onBack);

            // One vector is reused: first it places the back button at the bottom-left corner,
            // then it holds the research button's bottom-right position.
            Vector2 researchPos;
            researchPos = new Vector2();
            researchPos.x = dims_.l_ + SPACER + backBtn_.width_ * 0.5f;
            researchPos.y = dims_.b_ - SPACER - backBtn_.height_ * 0.5f;
            backBtn_.moveTo(researchPos);

            researchPos.x = dims_.r_ - SPACER - UiButton.NAV_BTN_WIDTH / 2;
            researchPos.y = dims_.b_ - SPACER - UiButton.NAV_BTN_HEIGHT / 2;

            researchBtn_ = new ResearchButton(researchPos,
                                              limboMgrRef_,
                                              Scene.SceneType.WORLD_MAP_HUD,
                                              Input.InputGroup.WORLD_MAP,
                                              onResearch);

            // The creature row is centred horizontally on the bar's top edge.
            creaturePos_.x = dims_.center_.x;
            creaturePos_.y = dims_.t_;

            // Bar height minus half a creature button. The three text rows are spread over this
            // span. For example, with a height of 90 and a button height of 40, fakeHeight is 70:
            // the score sits at b_-44.67, the next-trophy line at b_-21.33 and a lone line at
            // b_-35.
            float fakeHeight = dims_.height_ - CreatureButton.BUTTON_HEIGHT * 0.5f;
            highScorePos_.x = dims_.center_.x;
            highScorePos_.y = dims_.b_ - 2f * fakeHeight/3f + 2f;

            highScorePosWhenAllStarsUnlocked.x = dims_.center_.x;
            highScorePosWhenAllStarsUnlocked.y = dims_.b_ - fakeHeight/2f;

            nextTrophyPos_.x = dims_.center_.x;
            nextTrophyPos_.y = dims_.b_ - fakeHeight/3f + 2f;

            // The click blocker's polygon is the bar's own bounds.
            Collision.CollisionPoly poly = new Collision.CollisionPoly(this.dims_);
            clickBlocker_ = new Input.InteractiveObject(poly,
                                                             Scene.SceneType.WORLD_MAP_HUD,
                                                             Scene.ZGroup.DEFAULT,
                                                             -1000,
                                                             Input.InputGroup.WORLD_MAP.flag_,
                                                             false,
                                                             closeWnd);
            Input.InputMgr.Instance.addInteractiveObject(clickBlocker_);

            // set up lock images
            Gfx.Graphic lockGfx = UiButton.GetLockGfx();
            // Both icons are built from one lock graphic and start centred and hidden.
            // displayMapInfo positions them for locked maps.
            leftLockedObj_ = new Gfx.GraphicSceneObject(lockGfx, Scene.SceneType.WORLD_MAP_HUD, dims_.center_, Scene.ZGroup.DEFAULT);
            Scene.SceneMgr.Instance.addSceneObject(leftLockedObj_);
            leftLockedObj_.setVisible(false);

            rightLockedObj_ = new Gfx.GraphicSceneObject(lockGfx, Scene.SceneType.WORLD_MAP_HUD, dims_.center_, Scene.ZGroup.DEFAULT);
            Scene.SceneMgr.Instance.addSceneObject(rightLockedObj_);
            rightLockedObj_.setVisible(false);
            lockGfx.free();

            // Nothing here makes the prompt visible again after clearInfoBar hides it on the first
            // map display.
            Gfx.Text selectText = new Gfx.Text("SELECT A SERVER", Gfx.FontMgr.RECKENER, HIGHSCORE_SIZE, TEXT_COLOR, TextAlignment.Center);
            selectTxt_ = new Gfx.GraphicSceneObject(selectText, Scene.SceneType.WORLD_MAP_HUD, dims.center_, Scene.ZGroup.DEFAULT);
            selectTxt_.move(Math.Vector2Util.UNIT_Y * 2);
            Scene.SceneMgr.Instance.addSceneObject(selectTxt_);
            selectText.free();
        }

        public Math.AABBox getDims()
        {
            return dims_;
        }

        /// <summary>
        /// Does nothing without an open tooltip. Otherwise it resets the click state so hover can
        /// reopen any type, closes the window, and hands it to the limbo manager before dropping
        /// the reference.
        /// </summary>
        public void closeWnd()
        {
            if (creatureInfoWnd_ != null)
            {
                currCreatureType_ = null;
                creatureBtnClicked_ = false;
                creatureInfoWnd_.close();
                limboMgrRef_.sendUpdatedObj(creatureInfoWnd_);
                creatureInfoWnd_ = null;
            }
        }

        /// <summary>
        /// Must run every frame to animate the tooltip, the trophy and the research button.
        /// </summary>
        public void update(float elapsedTime)
        {
            if (creatureInfoWnd_ != null)
            {
                creatureInfoWnd_.update(elapsedTime);
            }
            if (displayTrophy_ != null)
            {
                displayTrophy_.update(elapsedTime);
            }
            researchBtn_.update(elapsedTime);
        }

        /// <summary>
        /// All three overloads end in the three-argument version, so the button and the BACK action
        /// behave the same way.
        /// </summary>
        private void onBack()
        {
            onBack(null, null);
        }

        private bool onBack(Input.InputAction inputAction)
        {
            return onBack(inputAction, null);
        }

        private bool onBack(Input.InputAction inputAction, Input.InputState inputState)
        {
            WorldMapState.Instance.signalMainMenu();
            Sound.SoundObj snd = GameMgr.GetButtonClickSnd();
            Sound.SoundMgr.Instance.playSound(snd, 100);
            return false;
        }

        private void onResearch()
        {
            WorldMapState.Instance.signalResearch();
            Sound.SoundObj snd = GameMgr.GetButtonClickSnd();
            Sound.SoundMgr.Instance.playSound(snd, 100);
        }

        private void onPlay()
        {
            if (currMapDataRef_ != null)
            {
                WorldMapState.Instance.startMap(currMapDataRef_);
                Sound.SoundObj snd = GameMgr.GetButtonClickSnd();
                Sound.SoundMgr.Instance.playSound(snd, 100);
            }
        }

        /// <summary>
        /// Frees only the per-map content. The background, buttons, blocker and lock icons survive
        /// and are just hidden. It also closes any tooltip.
        /// </summary>
        internal void clearInfoBar()
        {
            selectTxt_.setVisible(false);

            Util.ListUtil.ClearAndFree(creatureBtns_);
            Util.ListUtil.ClearAndFree(displayObjs_);
            leftLockedObj_.setVisible(false);
            rightLockedObj_.setVisible(false);

            currMapDataRef_ = null;

            if (displayTrophy_ != null)
            {
                displayTrophy_.free();
                displayTrophy_ = null;
            }

            closeWnd();
        }

        /// <summary>
        /// canPlay picks between showing the score and goals or showing the lock reason. The
        /// creature row is rebuilt in both cases.
        /// </summary>
        public void displayMapInfo(MapData mapData, PlayerMapStats mapStats, bool canPlay)
        {
            clearInfoBar();

            currMapDataRef_ = mapData;
            
            if (canPlay)
            {
                int score = mapStats.getScore();
                int numTrophies = mapStats.getRegularTrophyCount();
                bool haveShield = mapStats.hasShieldTrophy();

                // Counts from 0 to 2 show the next regular trophy and its score. A count of 3 or
                // more without the shield shows the shield trophy. With 3 and the shield, only the
                // score is shown.
                if (numTrophies < 3 || !haveShield)
                {
                    int nextTrophyScore = 0;
                    if (numTrophies == 0)
                    {
                        nextTrophyScore = mapData.getFirstTrophyScore();
                        displayTrophy_ = Trophy.CreateTrophy1(Vector2.zero, true, limboMgrRef_, Scene.SceneType.WORLD_MAP_HUD, Scene.ZGroup.DEFAULT, false);
                    }
                    else if (numTrophies == 1)
                    {
                        nextTrophyScore = mapData.getSecondTrophyScore();
                        displayTrophy_ = Trophy.CreateTrophy2(Vector2.zero, true, limboMgrRef_, Scene.SceneType.WORLD_MAP_HUD, Scene.ZGroup.DEFAULT, false);
                    }
                    else if (numTrophies == 2)
                    {
                        nextTrophyScore = mapData.getThirdTrophyScore();
                        displayTrophy_ = Trophy.CreateTrophy3(Vector2.zero, true, limboMgrRef_, Scene.SceneType.WORLD_MAP_HUD, Scene.ZGroup.DEFAULT, false);
                    }
                    else if (!haveShield)
                    {
                        displayTrophy_ = Trophy.CreateShieldTrophy(Vector2.zero, true, limboMgrRef_, Scene.SceneType.WORLD_MAP_HUD, Scene.ZGroup.DEFAULT, false);
                    }
                    // Every path into this block assigns displayTrophy_, because counts of 3 or
                    // more only reach it without the shield.
                    float width1 = displayTrophy_.width_;

                    Gfx.Text scoreText = new Gfx.Text("SCORE : " + score.ToString(), Gfx.FontMgr.RECKENER, HIGHSCORE_SIZE, TEXT_COLOR, TextAlignment.Center);
                    Gfx.Text nextTrophyText;
                    // Inside this block, haveShield is true only when numTrophies is below 3, so
                    // this test amounts to numTrophies < 3. For example, with one trophy it prints
                    // "AT" followed by getSecondTrophyScore.
                    if (numTrophies < 3 || haveShield)
                    {
                        nextTrophyText = new Gfx.Text("AT " + nextTrophyScore.ToString(), Gfx.FontMgr.RECKENER, NEXT_TROPHY_SIZE, TEXT_COLOR, TextAlignment.Center);
                    }
                    else
                    {
                        nextTrophyText = new Gfx.Text("WHEN NO ENCRYPTION LAYERS ARE LOST", Gfx.FontMgr.RECKENER, NEXT_TROPHY_SIZE, TEXT_COLOR, TextAlignment.Center);
                    }
                    float width2 = nextTrophyText.width_;

                    Gfx.GraphicSceneObject displayObj = new Gfx.GraphicSceneObject(scoreText, Scene.SceneType.WORLD_MAP_HUD, highScorePos_, Scene.ZGroup.DEFAULT);
                    Scene.SceneMgr.Instance.addSceneObject(displayObj);
                    displayObjs_.Add(displayObj);

                    // The text and the trophy are set side by side around the centre. With a
                    // trophy 20 wide and text 60 wide, the text is centred at cx+10 (spanning
                    // cx-20 to cx+40) and the trophy at cx-32 (spanning cx-42 to cx-22), leaving a
                    // 2-unit gap.
                    nextTrophyPos_.x = dims_.center_.x + width1 * 0.5f;
                    displayObj = new Gfx.GraphicSceneObject(nextTrophyText, Scene.SceneType.WORLD_MAP_HUD, nextTrophyPos_, Scene.ZGroup.DEFAULT);
                    displayObj.move(Math.Vector2Util.UNIT_Y * 2);
                    Scene.SceneMgr.Instance.addSceneObject(displayObj);
                    displayObjs_.Add(displayObj);


                    nextTrophyPos_.x = dims_.center_.x - width2 / 2f - 2f;
                    displayTrophy_.moveTo(nextTrophyPos_);

                    scoreText.free();
                    nextTrophyText.free();
                }
                else
                {
                    // All goals are met, so the score alone sits at the single-line position.
                    Gfx.Text scoreText = new Gfx.Text("SCORE : " + score.ToString(), Gfx.FontMgr.RECKENER, HIGHSCORE_SIZE, TEXT_COLOR, TextAlignment.Center);

                    Gfx.GraphicSceneObject displayObj = new Gfx.GraphicSceneObject(scoreText, Scene.SceneType.WORLD_MAP_HUD, highScorePosWhenAllStarsUnlocked, Scene.ZGroup.DEFAULT);
                    Scene.SceneMgr.Instance.addSceneObject(displayObj);
                    displayObjs_.Add(displayObj);

                    scoreText.free();
                }
            }
            else
            {
                Gfx.Text lockedText = null;
                MapType mapType = mapData.getMapType();
                if (mapType == MapType.CHALLENGE)
                {
                    // The star requirement grows with the challenge index: index 0 needs one
                    // CHALLENGE_MAP_STAR_REQ, and index 2 needs three.
                    int stars = (mapData.getMapIndex() + 1) * WorldMap.CHALLENGE_MAP_STAR_REQ;
                    lockedText = new Gfx.Text("REQUIRES " + stars.ToString() + " STARS", Gfx.FontMgr.RECKENER, LOCKED_SIZE, TEXT_COLOR, TextAlignment.Center);
                }
                else if (mapType == MapType.NORMAL)
                {
                    int normalMapNum = mapData.getMapIndex();
                    lockedText = new Gfx.Text("MUST SECURE SERVER " + normalMapNum.ToString(), Gfx.FontMgr.RECKENER, LOCKED_SIZE, TEXT_COLOR, TextAlignment.Center);
                }

                Gfx.GraphicSceneObject displayObj = new Gfx.GraphicSceneObject(lockedText, Scene.SceneType.WORLD_MAP_HUD, highScorePosWhenAllStarsUnlocked, Scene.ZGroup.DEFAULT);
                Scene.SceneMgr.Instance.addSceneObject(displayObj);
                displayObjs_.Add(displayObj);
                lockedText.free();

                // Each lock icon's centre is half the text width plus half the icon width plus a
                // spacer from the text centre, 2.5 lower. Negating x mirrors the offset onto the
                // right side.
                Vector2 moveDist = new Vector2(-0.5f * (displayObj.width_ + leftLockedObj_.width_) - WindowUtil.SPACER, -2.5f);
                leftLockedObj_.moveTo(highScorePosWhenAllStarsUnlocked + moveDist);
                moveDist.x = -moveDist.x;
                rightLockedObj_.moveTo(highScorePosWhenAllStarsUnlocked + moveDist);

                leftLockedObj_.setVisible(true);
                rightLockedObj_.setVisible(true);
            }

            // now set up creature images
            creatureTypes_.Clear();
            minionTypes_.Clear();
            leaderTypes_.Clear();
            bossTypes_.Clear();
            minionTypes_ = mapData.getMinionTypes();
            leaderTypes_ = mapData.getLeaderTypes();
            bossTypes_ = mapData.getBossTypes();
            creatureTypes_.AddRange(minionTypes_);
            creatureTypes_.AddRange(leaderTypes_);
            creatureTypes_.AddRange(bossTypes_);

            // Buttons are laid out in ascending val_ order, so subtypes can interleave in the row.
            creatureTypes_.Sort(CompareCreatureTypes);

            int numMinions = minionTypes_.Count;
            int numLeaders = leaderTypes_.Count;
            int numBosses = bossTypes_.Count;

            int numCreatures = numMinions + numLeaders + numBosses;
            // The starting x is the row centre minus half the total width of all buttons and
            // buffers. For example, two minions and one leader give cx - (60+44)/2 -
            // 1.5*CREATURE_BUFFER.
            gfxPos_.x = creaturePos_.x - (numMinions * MINION_BUTTON_DIMS.width_) * 0.5f - (numLeaders * LEADER_BUTTON_DIMS.width_) * 0.5f - (numBosses * BOSS_BUTTON_DIMS.width_)*0.5f - (numCreatures * CREATURE_BUFFER)*0.5f;
            gfxPos_.y = creaturePos_.y;

            for (int i = 0; i < numCreatures; ++i)
            {
                // Floored on every step, so each button starts on whole-unit coordinates.
                gfxPos_.x = Mathf.Floor(gfxPos_.x);
                gfxPos_.y = Mathf.Floor(gfxPos_.y);

                Button btn;

                CreatureType cType = creatureTypes_[i];
                CreatureSubType subType = cType.getSubType();
                Gfx.Graphic gfx = cType.getGraphic();

                // Each delegate captures the variable from its own loop iteration, so each button
                // reports its own type.
                CreatureType cTypeCopy = cType;
                // Any subtype other than MINION or LEADER gets a boss-sized button.
                if (subType == CreatureSubType.MINION)
                {
                    MINION_BUTTON_DIMS.moveTo(gfxPos_);
                    MINION_BUTTON_DIMS.move(MINION_OFFSET);
                    btn = new Button(MINION_BUTTON_DIMS, gfx, Scene.SceneType.WORLD_MAP_HUD, Scene.ZGroup.DEFAULT, 100,
                                     Input.InputGroup.WORLD_MAP.flag_, delegate() { this.onCreatureBtnClick(cTypeCopy); }, 
                                     delegate() { this.onCreatureBtnHover(cTypeCopy); }, delegate() { this.onCreatureBtnOut(cTypeCopy); });

                    gfxPos_.x += MINION_BUTTON_DIMS.width_ + CREATURE_BUFFER;
                }
                else if (subType == CreatureSubType.LEADER)
                {
                    LEADER_BUTTON_DIMS.moveTo(gfxPos_);
                    LEADER_BUTTON_DIMS.move(LEADER_OFFSET);
                    btn = new Button(LEADER_BUTTON_DIMS, gfx, Scene.SceneType.WORLD_MAP_HUD, Scene.ZGroup.DEFAULT, 100,
                                     Input.InputGroup.WORLD_MAP.flag_, delegate() { this.onCreatureBtnClick(cTypeCopy); }, 
                                     delegate() { this.onCreatureBtnHover(cTypeCopy); }, delegate() { this.onCreatureBtnOut(cTypeCopy); });

                    gfxPos_.x += LEADER_BUTTON_DIMS.width_ + CREATURE_BUFFER;
                }
                else
                {
                    BOSS_BUTTON_DIMS.moveTo(gfxPos_);
                    BOSS_BUTTON_DIMS.move(BOSS_OFFSET);
                    btn = new Button(BOSS_BUTTON_DIMS, gfx, Scene.SceneType.WORLD_MAP_HUD, Scene.ZGroup.DEFAULT, 100,
                                     Input.InputGroup.WORLD_MAP.flag_, delegate() { this.onCreatureBtnClick(cTypeCopy); }, 
                                     delegate() { this.onCreatureBtnHover(cTypeCopy); }, delegate() { this.onCreatureBtnOut(cTypeCopy); });

                    gfxPos_.x += BOSS_BUTTON_DIMS.width_ + CREATURE_BUFFER;
                }
                gfx.free();
                creatureBtns_.Add(btn);
            }
        }

        /// <summary>
        /// Sorts ascending by val_. A negative result places lhs first.
        /// </summary>
        static int CompareCreatureTypes(CreatureType lhs, CreatureType rhs)
        {
            return lhs.val_ - rhs.val_;
        }

        private void onCreatureBtnClick(CreatureType type)
        {
            // The flag is set before the tooltip opens, so the mouse-out that follows does not
            // close a clicked tooltip.
            creatureBtnClicked_ = true;
            showCreatureInfoWnd(type);
            
            Sound.SoundObj snd = GameMgr.GetButtonClickSnd();
            Sound.SoundMgr.Instance.playSound(snd, 100);
        }

        private void onCreatureBtnHover(CreatureType type)
        {
            // On touch input only clicks open tooltips, because hover has no equivalent there.
            if (!Glitch.EngineConstants.Instance.TOUCH_INPUT)
            {
                showCreatureInfoWnd(type);
            }
        }

        private void onCreatureBtnOut(CreatureType type)
        {
            if (!creatureBtnClicked_ && !Glitch.EngineConstants.Instance.TOUCH_INPUT)
            {
                closeWnd();
            }
        }

        /// <summary>
        /// If type is already shown, nothing happens. Otherwise the old tooltip is closed and a new
        /// one is anchored on the button's box. The button is found through IndexOf, so a type
        /// listed twice resolves to its first button. A subtype outside the three sets
        /// currCreatureType_ but creates no window.
        /// </summary>
        private void showCreatureInfoWnd(CreatureType type)
        {
            if (currCreatureType_ != type)
            {
                closeWnd();
                currCreatureType_ = type;

                int index = creatureTypes_.IndexOf(type);
                Button btn = creatureBtns_[index];
                Vector2 btnPos = btn.getPosition();
                List<Description> previewDescs = currMapDataRef_.getPreviewCreatureDescriptions(type);

                // display tooltip over it
                CreatureSubType subType = type.getSubType();
                if (subType == CreatureSubType.MINION)
                {
                    MINION_BUTTON_DIMS.moveTo(btnPos);
                    creatureInfoWnd_ = new CreatureInfoWindow(previewDescs, Scene.SceneType.WORLD_MAP_HUD, MINION_BUTTON_DIMS, infoBounds_);
                }
                else if (subType == CreatureSubType.LEADER)
                {
                    LEADER_BUTTON_DIMS.moveTo(btnPos);
                    creatureInfoWnd_ = new CreatureInfoWindow(previewDescs, Scene.SceneType.WORLD_MAP_HUD, LEADER_BUTTON_DIMS, infoBounds_);
                }
                else if (subType == CreatureSubType.BOSS)
                {
                    BOSS_BUTTON_DIMS.moveTo(btnPos);
                    creatureInfoWnd_ = new CreatureInfoWindow(previewDescs, Scene.SceneType.WORLD_MAP_HUD, BOSS_BUTTON_DIMS, infoBounds_);
                }
            }
        }

        /// <summary>
        /// Releases everything the constructor created plus the per-map content. The tooltip is
        /// handed to the limbo manager like in closeWnd, and the BACK listener is removed with the
        /// same arguments used to add it.
        /// </summary>
        public void free()
        {
            if (displayTrophy_ != null)
            {
                displayTrophy_.free();
            }
            leftLockedObj_.free();
            rightLockedObj_.free();
            bgBorder_.free();
            selectTxt_.free();
            backBtn_.free();
            researchBtn_.free();
            if (creatureInfoWnd_ != null)
            {
                creatureInfoWnd_.close();
                limboMgrRef_.sendUpdatedObj(creatureInfoWnd_);
                creatureInfoWnd_ = null;
            }
            clickBlocker_.free();
            Util.ListUtil.ClearAndFree(creatureBtns_);
            Util.ListUtil.ClearAndFree(displayObjs_);

            Input.InputMgr.Instance.removeInputActionListener(Input.InputAction.BACK,
                                                              Input.InputState.PRESSED,
                                                              Input.InputGroup.WORLD_MAP.flag_,
                                                              onBack);
        }
    }
}
