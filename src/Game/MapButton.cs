/******************************************************************************
 * Filename: MapButton.cs
 *
 * Description: A class containing all of the data needed for a map button in
 *              level selection screen.
******************************************************************************/

using Gfx;
using Input;
using Math;
using Collision;
using System.Collections.Generic;
using Scene;
using Util;
using System;
using UnityEngine;
using Sound;

   
namespace Game
{

/// <summary>
/// Draws one level's button on the world map and handles its selection: diamond shield rings, grey,
/// base and glow sprites, a level label, up to four trophies, a chip outline and, while selected,
/// an info window. The constructor builds everything. enter() must run before update(), because
/// update uses chipObj_ without a check. free() releases all of it.
/// </summary>
public class MapButton : IFreeable
{
    /// <summary>
    /// Seconds for a full fade from 0 to 1. update adds elapsedTime / 1.5 each frame, so 0.5 s
    /// raises an alpha by about 0.33.
    /// </summary>
    private static readonly float FADE_IN_TIME = 1.5f;
    private static readonly float MAP_BUTTON_LIGHT_RADIUS = 100.0f;
    /// <summary>
    /// The four trophy offsets place a row 36 units above the button centre, at x = -26, -9, 9 and
    /// 27.
    /// </summary>
    public static readonly UnityEngine.Vector2 TROPHY_1_OFFSET = 
        new UnityEngine.Vector2(-26.0f, 36.0f);
    public static readonly UnityEngine.Vector2 TROPHY_2_OFFSET = 
        new UnityEngine.Vector2(-9.0f, 36.0f);
    public static readonly UnityEngine.Vector2 TROPHY_3_OFFSET = 
        new UnityEngine.Vector2(9.0f, 36.0f);
    public static readonly UnityEngine.Vector2 TROPHY_4_OFFSET = 
        new UnityEngine.Vector2(27.0f, 36.0f);
    /// <summary>
    /// The level label sits 35 units below the centre.
    /// </summary>
    private static readonly UnityEngine.Vector2 ID_OFFSET = 
        new UnityEngine.Vector2(0.0f, -35.0f);
    private static readonly int ID_FONT_SIZE = 9;

    public static readonly float BASE_SCALE_FACTOR = 0.85f;
    /// <summary>
    /// Ring geometry in world units: the innermost ring is 29 * 0.85 = 24.65 from the centre, each
    /// stroke is 1.7 wide and rings are 5.1 apart.
    /// </summary>
    public static readonly float SHIELD_SIZE = 29.0f * BASE_SCALE_FACTOR;
    public static readonly float SHIELD_WIDTH = 2.0f * BASE_SCALE_FACTOR;
    public static readonly float SHIELD_BUFFER = SHIELD_WIDTH * 3;
    public static readonly float SHIELD_HALO_SCALE_RATIO = 1.0f;

    public static readonly float BASE_ALPHA = 1.0f;

    /// <summary>
    /// The one button currently selected across all instances. click() unclicks the previous holder
    /// before taking its place, and unclick() clears it only when it still points at this button.
    /// </summary>
    private static MapButton CurrMapButton;
    
    /// <summary>
    /// Corners of the outermost shield ring in world coordinates, left by the constructor or moveTo
    /// for enter() to build the chip outline from.
    /// </summary>
    private List<Vector2> shieldPoints_;
    private CollisionShape shape_;
    private WorldMap worldMapRef_;
    private MapData mapDataRef_;
    private PlayerMapStats mapStatsRef_;
    private LightSource lightSrc_;
    private InteractiveObject interObj_;
    private GraphicSceneObject greyObj_;
    private GraphicSceneObject baseObj_;
    private GraphicSceneObject orbObj_;
    private GraphicSceneObject idObj_;
    private ChipObject chipObj_;
    /// <summary>
    /// True while this button is selected. A second click on a selected, playable button starts the
    /// level instead of toggling the selection.
    /// </summary>
    private bool clicked_;
    private Trophy trophy1_;
    private Trophy trophy2_;
    private Trophy trophy3_;
    private Trophy trophy4_;
    /// <summary>
    /// Whether the level can be started. The constructor and updateData create and free the light
    /// source together with this flag, so a light exists only while it is true.
    /// </summary>
    private bool playable_;
    /// <summary>
    /// Orb fade level from 0 to 1. It rises while the button is selected and falls otherwise, and
    /// update then scales it by a pulsing factor.
    /// </summary>
    private float alpha_;
    /// <summary>
    /// Clock for the orb pulse. It starts at a random value so buttons pulse out of step, and
    /// click() resets it to 0.
    /// </summary>
    private float currTime_;
    private MapInfoWindow mapInfoWnd_;
    private Vector2 pos_ = default(Vector2);
    private List<Shield> shields_ = new List<Shield>();
    
    public MapButton(Vector2 pos,
                     WorldMap worldMapRef,
                     MapData mapDataRef,
                     PlayerMapStats mapStatsRef,
                     bool playable)
    {
        // Make sure no fractional pixels
        pos_.x = Mathf.Floor(pos.x);
        // Floor rounds down, not toward zero: 10.7 becomes 10 and -3.2 becomes -4.
        pos_.y = Mathf.Floor(pos.y);

        worldMapRef_ = worldMapRef;
        mapDataRef_ = mapDataRef;
        mapStatsRef_ = mapStatsRef;
        playable_ = playable;

        // Map indices start at 0, so index 0 is shown as level 1.
        int level = mapDataRef.getMapIndex() + 1;
        MapType type = mapDataRef.getMapType();
        
        // Only playable levels light up the fog around them.
        if (playable_)
        {
            lightSrc_ =
                worldMapRef.fogMgr_.createLightSource(pos_, MAP_BUTTON_LIGHT_RADIUS);
        }

        bool beaten = mapStatsRef.hasWon();

        // Create objects
        Graphic greyGraphic = Base.GetGreyBaseGraphic();
        Color shieldColor = Base.SHIELD_GREEN;
        shieldPoints_ = Base.GetBaseShapePoints();
        // Each pass rewrites the same four corners as a diamond at distance 24.65 + 5.1 * i, so
        // ring 2 has corners 34.85 units from the centre. After the loop the list holds only the
        // outermost ring's corners.
        for (int i = 0; i < Base.NUMBER_OF_SHIELDS; i++)
        {
            float shieldDist = SHIELD_SIZE + SHIELD_BUFFER * i;
            shieldPoints_[0] = Vector2Util.UNIT_Y * shieldDist;
            shieldPoints_[1] = Vector2Util.UNIT_X * shieldDist;
            shieldPoints_[2] = Vector2Util.NEG_UNIT_Y * shieldDist;
            shieldPoints_[3] = Vector2Util.NEG_UNIT_X * shieldDist;

            // The third argument starts at -0.75 for ring 0 and rises by 0.25 for each ring.
            Shield shield = new Shield(pos_,
                                       shieldPoints_,
                                       0.25f * i - 0.75f,
                                       SceneType.WORLD_MAP,
                                       worldMapRef.limboMgr_,
                                       ZGroup.RANGE_OVERLAYS,
                                       ZGroup.RANGE_OVERLAYS,
                                       true,
                                       true,
                                       false,
                                       SHIELD_HALO_SCALE_RATIO,
                                       SHIELD_WIDTH, 
                                       false,
                                       shieldColor);
            shields_.Add(shield);
        }

        // Reset shield points to used later
        for (int i = 0, j = shieldPoints_.Count; i < j; i++)
        {
            // Turns the corner offsets into world positions: an offset (0, d) on a button at (100,
            // 200) becomes (100, 200 + d).
            shieldPoints_[i] += pos_;
        }

        Graphic baseGraphic = Base.GetBaseGraphic();
        Graphic glowGraphic = Base.GetGlowGraphic();

        // All three sprites share the button position and use pos_.y as their depth key, so depth
        // follows vertical position on the map.
        greyObj_ = new GraphicSceneObject(greyGraphic,
                                          SceneType.WORLD_MAP,
                                          pos_,
                                          ZGroup.BASE_BOTTOM,
                                          pos_.y);

        baseObj_ = new GraphicSceneObject(baseGraphic,
                                          SceneType.WORLD_MAP,
                                          pos_,
                                          ZGroup.BASE_BOTTOM,
                                          pos_.y);

        orbObj_ = new GraphicSceneObject(glowGraphic,
                                         SceneType.WORLD_MAP,
                                         pos_,
                                         ZGroup.BASE_BOTTOM,
                                         pos_.y);

        greyObj_.setScale(BASE_SCALE_FACTOR);
        baseObj_.setScale(BASE_SCALE_FACTOR);
        // The glow orb is drawn 1.5 times larger than the base sprites, which is 1.275 overall.
        orbObj_.setScale(BASE_SCALE_FACTOR * 1.5f);

        SceneMgr.Instance.addSceneObject(orbObj_);
        SceneMgr.Instance.addSceneObject(greyObj_);
        SceneMgr.Instance.addSceneObject(baseObj_);

        // The local Graphic handles are freed once the scene objects have been built from them.
        greyGraphic.free();
        baseGraphic.free();
        glowGraphic.free();
     
        // The orb starts invisible and fades in only after a click. The base sprite shows at full
        // alpha only for a beaten level; otherwise it starts hidden, and update fades it in once
        // the level is won.
        orbObj_.setAlpha(0.0f);
        alpha_ = 0.0f;

        if (!beaten)
        {
            baseObj_.setAlpha(0.0f);
        }
        else
        {
            baseObj_.setAlpha(BASE_ALPHA);
        }

        shape_ = Base.GetBaseShape();
        shape_.moveTo(pos_);
        // The hit shape is scaled by 1.5 before it becomes the interactive area, and its bounds
        // later size the info window.
        shape_.setScale(1.5f);
        // Input calls click(true), so clicks by the user play the button sound, while setAsClicked
        // does not.
        interObj_ =
            new InteractiveObject(shape_,
                                  SceneType.WORLD_MAP,
                                  ZGroup.OVERLAY,
                                  int.MaxValue,
                                  InputGroup.WORLD_MAP.flag_,
                                  true,
                                  FunctionUtil.Bind<bool>(click, true));

        // Normal maps read, for example, "SERVER 3", and any other type reads "CHALLENGE 3".
        string levelStr = type == MapType.NORMAL ? "SERVER " : "CHALLENGE ";
        levelStr = levelStr + level.ToString();
        Text levelText = new Text(levelStr,
                                  FontMgr.RECKENER,
                                  ID_FONT_SIZE,
                                  Base.SHIELD_GREEN,
                                  TextAlignment.Center);
        Vector2 IDPos = pos_ + ID_OFFSET;
        idObj_ = new GraphicSceneObject(levelText,
                                        SceneType.WORLD_MAP,
                                        IDPos,
                                        ZGroup.MAP_BTN_ID,
                                        pos_.y);
        levelText.free();

        SceneMgr.Instance.addSceneObject(idObj_);
        // The label stays invisible until update finds the button in the input broadphase and
        // fades it in.
        idObj_.setAlpha(0.0f);

        // Add to input manager
        bool lightExists = worldMapRef_.fogMgr_.hasLight(shape_);
        if (lightExists)
        {
            InputMgr.Instance.addInteractiveObject(interObj_);
            
            // The regular count fills the first three trophies in order: a count of 2 marks
            // trophies 1 and 2 acquired and leaves trophy 3 unacquired. The fourth depends only on
            // the shield trophy flag.
            float tophiesAcquired = mapStatsRef_.getRegularTrophyCount();

            Vector2 trophy1Pos = pos_ + TROPHY_1_OFFSET;
            bool acquired = tophiesAcquired > 0.0f;

            trophy1_ = Trophy.CreateTrophy1(trophy1Pos,
                                            acquired,
                                            worldMapRef_.limboMgr_,
                                            SceneType.WORLD_MAP,
                                            ZGroup.BASE_BOTTOM);

            Vector2 trophy2Pos = pos_ + TROPHY_2_OFFSET;
            acquired = tophiesAcquired > 1.0f;
            trophy2_ = Trophy.CreateTrophy2(trophy2Pos,
                                            acquired,
                                            worldMapRef_.limboMgr_,
                                            SceneType.WORLD_MAP,
                                            ZGroup.BASE_BOTTOM);

            Vector2 trophy3Pos = pos_ + TROPHY_3_OFFSET;
            acquired = tophiesAcquired > 2.0f;
            trophy3_ = Trophy.CreateTrophy3(trophy3Pos,
                                            acquired,
                                            worldMapRef_.limboMgr_,
                                            SceneType.WORLD_MAP,
                                            ZGroup.BASE_BOTTOM);

            Vector2 trophy4Pos = pos_ + TROPHY_4_OFFSET;
            acquired = mapStatsRef_.hasShieldTrophy();
            trophy4_ = Trophy.CreateShieldTrophy(trophy4Pos,
                                                 acquired,
                                                 worldMapRef_.limboMgr_,
                                                 SceneType.WORLD_MAP,
                                                 ZGroup.BASE_BOTTOM);
        }

        currTime_ = RandomMgr.Instance.randFloat();
        clicked_ = false;
    }

    /// <summary>
    /// Deselects whichever button is selected and does nothing when none is. unclick() also clears
    /// the static when it points at that button.
    /// </summary>
    public static void UnclickButton()
    {
        if (CurrMapButton != null)
        {
            CurrMapButton.unclick();
            CurrMapButton = null;
        }
    }

    /// <summary>
    /// Moves every part to the floored position and recomputes the outer ring corners the same way
    /// the constructor does.
    /// </summary>
    public void moveTo(Vector2 pos)
    {
        // Make sure no fractional pixels
        pos_.x = Mathf.Floor(pos.x);
        pos_.y = Mathf.Floor(pos.y);

        if (playable_)
        {
            // lightSrc_ exists only while playable_ is true.
            lightSrc_.moveTo(pos_);
        }

        shieldPoints_ = Base.GetBaseShapePoints();
        for (int i = 0; i < Base.NUMBER_OF_SHIELDS; i++)
        {
            // Each shield is moved as a whole; its point list is not passed again here.
            shields_[i].moveTo(pos_);

            float shieldDist = SHIELD_SIZE + SHIELD_BUFFER * i;
            shieldPoints_[0] = Vector2Util.UNIT_Y * shieldDist;
            shieldPoints_[1] = Vector2Util.UNIT_X * shieldDist;
            shieldPoints_[2] = Vector2Util.NEG_UNIT_Y * shieldDist;
            shieldPoints_[3] = Vector2Util.NEG_UNIT_X * shieldDist;
        }

        for (int i = 0, j = shieldPoints_.Count; i < j; i++)
        {
            shieldPoints_[i] += pos_;
        }

        greyObj_.moveTo(pos_);
        greyObj_.setZIndex(pos_.y);
        baseObj_.moveTo(pos_);
        baseObj_.setZIndex(pos_.y);

        orbObj_.moveTo(pos_);
        orbObj_.setZIndex(pos_.y);

        shape_.moveTo(pos_);
        interObj_.setShape(shape_);

        Vector2 IDPos = pos_ + ID_OFFSET;
        idObj_.moveTo(IDPos);
        idObj_.setZIndex(pos_.y);

        // The trophies are created as a group, so a non-null trophy1_ means all four exist.
        if (trophy1_ != null)
        {
            Vector2 trPos = pos_ + TROPHY_1_OFFSET;
            trophy1_.moveTo(trPos);
            trPos = pos_ + TROPHY_2_OFFSET;
            trophy2_.moveTo(trPos);
            trPos = pos_ + TROPHY_3_OFFSET;
            trophy3_.moveTo(trPos);
            trPos = pos_ + TROPHY_4_OFFSET;
            trophy4_.moveTo(trPos);
        }

        if (mapInfoWnd_ != null)
        {
            mapInfoWnd_.moveTo(pos_);
        }

        // A live chip outline is rebuilt around the new corners, and enter() pulses it again if
        // the button is selected.
        if (chipObj_ != null)
        {
            exit();
            enter();
        }
    }

    /// <summary>
    /// Builds the chip outline along the outermost ring's corners from shieldPoints_. Pair each
    /// call with exit(), which frees the outline.
    /// </summary>
    public void enter()
    {
        chipObj_ = ChipMgr.Instance.createChipObject(
            shieldPoints_, 8.0f,
            1.0f, Base.SHIELD_GREEN,
            2.5f, Base.CHIP_LINE_SEG_LENGTH,
            -1.0f, false);

        if (clicked_)
        {
            chipObj_.pulse();
        }
    }

    /// <summary>
    /// Frees the chip outline. chipObj_ must be non-null, so call this only after enter().
    /// </summary>
    public void exit()
    {
        chipObj_.free();
        chipObj_ = null;
    }

    public MapData getMapDataRef()
    {
        return mapDataRef_;
    }

    /// <summary>
    /// Advances the button's animation each frame: shields, chip, trophies, the base fade-in for
    /// won levels, the pulsing orb and, once the button is registered for input, the label fade-in.
    /// </summary>
    public void update(float elapsedTime)
    {
        currTime_ += elapsedTime;

        for (int i = 0, j = shields_.Count; i < j; i++)
        {
            Shield shield = shields_[i];
            shield.update(elapsedTime);
        }

        chipObj_.update(elapsedTime);

        if (trophy1_ != null)
        {
            trophy1_.update(elapsedTime);
            trophy2_.update(elapsedTime);
            trophy3_.update(elapsedTime);
            trophy4_.update(elapsedTime);
        }

        // Update alpha
        bool beaten = mapStatsRef_.hasWon();
        if (beaten)
        {
            // Rises toward 1.0 at 1 / 1.5 per second and stops there. It never fades out here;
            // only updateData sets it back to 0, for an unbeaten level.
            float newAlpha = Mathf.Clamp(baseObj_.getAlpha() +
                elapsedTime / FADE_IN_TIME, 0.0f, BASE_ALPHA);
            baseObj_.setAlpha(newAlpha);
        }

        if (clicked_)
        {
            alpha_ = Mathf.Clamp01(alpha_ + elapsedTime / FADE_IN_TIME);
            // The pulse factor 0.5 + 0.2 * cos(0.75 * t) swings between 0.3 and 0.7 with a period
            // of about 8.4 seconds. Right after a click, t = 0 gives the peak of 0.7.
            float addAlpha = alpha_ * (0.5f + Mathf.Cos(currTime_ * 0.75f) * 0.2f);
            orbObj_.setAlpha(addAlpha);
        }
        else
        {
            // When deselected, the same factor applies while alpha_ drops to 0 over 1.5 seconds.
            alpha_ = Mathf.Clamp01(alpha_ - elapsedTime / FADE_IN_TIME);
            float addAlpha = alpha_ * (0.5f + Mathf.Cos(currTime_ * 0.75f) * 0.2f);
            orbObj_.setAlpha(addAlpha);
        }

        // Not being in the broadphase is the same state the constructor leaves an unlit button in,
        // so it is treated as not yet registered for input.
        bool inBroad = interObj_.inBroadphase();

        if (!inBroad)
        {
            // Check if light exists
            bool lightExists = worldMapRef_.fogMgr_.hasLight(shape_);
            if (lightExists)
            {
                // Same input registration and trophy setup as in the constructor, done once the
                // fog lights the button.
                InputMgr.Instance.addInteractiveObject(interObj_);

                float tophiesAcquired = mapStatsRef_.getRegularTrophyCount();

                Vector2 trophy1Pos = pos_ + TROPHY_1_OFFSET;
                bool acquired = tophiesAcquired > 0.0f;

                trophy1_ = Trophy.CreateTrophy1(trophy1Pos,
                                                acquired,
                                                worldMapRef_.limboMgr_,
                                                SceneType.WORLD_MAP,
                                                ZGroup.BASE_BOTTOM);

                Vector2 trophy2Pos = pos_ + TROPHY_2_OFFSET;
                acquired = tophiesAcquired > 1.0f;
                trophy2_ = Trophy.CreateTrophy2(trophy2Pos,
                                                acquired,
                                                worldMapRef_.limboMgr_,
                                                SceneType.WORLD_MAP,
                                                ZGroup.BASE_BOTTOM);

                Vector2 trophy3Pos = pos_ + TROPHY_3_OFFSET;
                acquired = tophiesAcquired > 2.0f;
                trophy3_ = Trophy.CreateTrophy3(trophy3Pos,
                                                acquired,
                                                worldMapRef_.limboMgr_,
                                                SceneType.WORLD_MAP,
                                                ZGroup.BASE_BOTTOM);

                Vector2 trophy4Pos = pos_ + TROPHY_4_OFFSET;
                acquired = mapStatsRef_.hasShieldTrophy();
                trophy4_ = Trophy.CreateShieldTrophy(trophy4Pos,
                                                     acquired,
                                                     worldMapRef_.limboMgr_,
                                                     SceneType.WORLD_MAP,
                                                     ZGroup.BASE_BOTTOM);
            }
        }
        else
        {
            // The label fades in only while the button is registered for input.
            float idNewAlpha = Mathf.Clamp01(idObj_.getAlpha() +
                elapsedTime / FADE_IN_TIME);
            idObj_.setAlpha(idNewAlpha);
        }

        // Check if map info window exists
        if (mapInfoWnd_ != null)
        {
            mapInfoWnd_.update(elapsedTime);
        }
    }

    /// <summary>
    /// Refreshes the button after the player's stats or the level's availability change. It updates
    /// the trophy states, creates or frees the light when playability flips, resets the fades, and
    /// rebuilds or drops the info window and trophies.
    /// </summary>
    public void updateData(bool playable)
    {
        // Being in the broadphase means the four trophies exist, because they are created together
        // with input registration.
        if (interObj_.inBroadphase())
        {
            // Copy paste from function above since on close, map stats are changed
            // but nothing is updated BEFORE a new map button is created.
            float tophiesAcquired = mapStatsRef_.getRegularTrophyCount();

            bool acquired = tophiesAcquired > 0.0f;
            trophy1_.setAcquired(acquired, true);
            acquired = tophiesAcquired > 1.0f;
            trophy2_.setAcquired(acquired, true);
            acquired = tophiesAcquired > 2.0f;
            trophy3_.setAcquired(acquired, true);
            acquired = mapStatsRef_.hasShieldTrophy();
            trophy4_.setAcquired(acquired, true);
        }

        // The light is created or freed only when playability changes, which keeps one light per
        // playable button.
        if (playable_ && !playable)
        {
            // Free light
            lightSrc_.free();
            lightSrc_ = null;
        }
        else if (playable && !playable_)
        {
            // Create light
            lightSrc_ =
                worldMapRef_.fogMgr_.createLightSource(pos_, MAP_BUTTON_LIGHT_RADIUS);
        }

        playable_ = playable;

        bool beaten = mapStatsRef_.hasWon();
        // A beaten level keeps its current base alpha; an unbeaten one is hidden again.
        if (!beaten)
        {
            // Map time data
            baseObj_.setAlpha(0.0f);
        }

        // The orb and label restart from invisible, and update fades them back in.
        alpha_ = 0.0f;
        orbObj_.setAlpha(0.0f);
        idObj_.setAlpha(0.0f);

        // Update visibility of map info window
        if (playable_)
        {
            // A selected button gets a new window built with the level's wifi cost and onPlay as
            // its action.
            if (clicked_)
            {
                if (mapInfoWnd_ != null)
                {
                    mapInfoWnd_.free();
                }
                // The window is placed from the hit shape's bounds shrunk to 65 percent.
                AABBox pBox = shape_.getBounds();
                pBox.scale(0.65f);
                mapInfoWnd_ = new MapInfoWindow(pBox, worldMapRef_.displayDims_,
                                                mapDataRef_.getWifiCost(), onPlay);
            }
        }
        else
        {
            // For a level that is not playable, the button leaves input and drops its trophies,
            // but a selected button gets a new window without a play action.
            if (clicked_)
            {
                if (mapInfoWnd_ != null)
                {
                    mapInfoWnd_.free();
                }
                AABBox pBox = shape_.getBounds();
                pBox.scale(0.65f);
                // This window is built without a cost or a play callback.
                mapInfoWnd_ = new MapInfoWindow(pBox, worldMapRef_.displayDims_);
            }

            if (trophy1_ != null)
            {
                trophy1_.free();
                trophy1_ = null;
            }
            if (trophy2_ != null)
            {
                trophy2_.free();
                trophy2_ = null;
            }
            if (trophy3_ != null)
            {
                trophy3_.free();
                trophy3_ = null;
            }
            if (trophy4_ != null)
            {
                trophy4_.free();
                trophy4_ = null;
            }

            // An unplayable button stops receiving input.
            InputMgr.Instance.removeInteractiveObject(interObj_);
        }

        // Update map display
        if (CurrMapButton == this)
        {
            worldMapRef_.mapInfoBar_.displayMapInfo(mapDataRef_, mapStatsRef_, 
                playable_);
        }
    }

    public bool isPlayable()
    {
        return playable_;
    }

    public bool hasWon()
    {
        return mapStatsRef_.hasWon();
    }

    public Vector2 getPosition()
    {
        return pos_;
    }

    internal bool isClicked()
    {
        return clicked_;
    }

    /// <summary>
    /// Selects the button without sound. It does nothing on a button that is already selected, so
    /// unlike a second click it cannot start the level.
    /// </summary>
    internal void setAsClicked()
    {
        if (!clicked_)
            click(false);
    }

    /// <summary>
    /// A click on an unselected button selects it. A click on the selected button starts the level
    /// if it is playable; otherwise it only plays the sound.
    /// </summary>
    private void click(bool playSound)
    {
        if (!clicked_)
        {
            clicked_ = true;
            // Restarting the pulse clock makes the orb begin at the peak factor of 0.7 as it fades
            // in.
            currTime_ = 0.0f;
            foreach (Shield shield in shields_)
            {
                shield.activate();
                shield.resetHaloTime();
            }

            // Deselecting the previous holder deactivates its shields and closes its window, so
            // only one button is selected at a time.
            if (CurrMapButton != null)
            {
                CurrMapButton.unclick();
            }
            CurrMapButton = this;
            worldMapRef_.mapInfoBar_.displayMapInfo(mapDataRef_, mapStatsRef_, playable_);

            AABBox pBox = shape_.getBounds();
            pBox.scale(0.65f);
            if (playable_)
            {
                mapInfoWnd_ = new MapInfoWindow(pBox, worldMapRef_.displayDims_,
                                                mapDataRef_.getWifiCost(), onPlay);
            }
            else 
            {
                mapInfoWnd_ = new MapInfoWindow(pBox, worldMapRef_.displayDims_);
            }

            if (chipObj_ != null)
            {
                chipObj_.pulse();
            }
        }
        else if (playable_)
        {
            onPlay();
        }

        if (playSound)
        {
            SoundObj sndObj = GameMgr.GetButtonClickSnd();
            Sound.SoundMgr.Instance.playSound(sndObj, 100);
        }
    }

    /// <summary>
    /// Deselects the button: it turns the shields off, clears the static if it points here, and
    /// hands the window to the limbo manager and closes it. Nulling the field keeps free() from
    /// releasing the window a second time.
    /// </summary>
    private void unclick()
    {
        if (clicked_)
        {
            clicked_ = false;
            for (int count = shields_.Count, j = 0; j < count; j++)
            {
                Shield shield = shields_[j];
                shield.deactivate();
            }

            if (CurrMapButton == this)
            {
                CurrMapButton = null;
            }

            if (mapInfoWnd_ != null)
            {
                worldMapRef_.limboMgr_.sendUpdatedObj(mapInfoWnd_);
                mapInfoWnd_.close();
                mapInfoWnd_ = null;
            }
        }
    }

    /// <summary>
    /// Starts the level through the world map state. Nothing happens unless the button is selected,
    /// so a play callback that arrives after deselection has no effect.
    /// </summary>
    private void onPlay()
    {
        if (clicked_)
        {
            WorldMapState.Instance.startMap(mapDataRef_);

            SoundObj sndObj = GameMgr.GetButtonClickSnd();
            Sound.SoundMgr.Instance.playSound(sndObj, 100);

            // chipObj_ is used without a check, so this relies on enter() having run.
            chipObj_.pulse();
        }
    }

    /// <summary>
    /// Releases everything the button owns. unclick runs first, so an open window is closed and the
    /// static selection is cleared before the sprites are freed.
    /// </summary>
    public void free()
    {
        unclick();
        ListUtil.ClearAndFree<Shield>(shields_);

        // Unplayable buttons hold no light.
        if (lightSrc_ != null)
        {
            lightSrc_.free();
        }
        interObj_.free();

        greyObj_.free();
        baseObj_.free();
        orbObj_.free();
        idObj_.free();

        if (mapInfoWnd_ != null)
        {
            mapInfoWnd_.free();
        }

        if (chipObj_ != null)
        {
            chipObj_.free();
        }

        // The trophies exist as a set, so one check covers all four.
        if (trophy1_ != null)
        {
            trophy1_.free();
            trophy2_.free();
            trophy3_.free();
            trophy4_.free();
            trophy1_ = null;
            trophy2_ = null;
            trophy3_ = null;
            trophy4_ = null;
        }
    }
}

}
