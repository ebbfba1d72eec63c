/*
 * Builds and runs the world map screen: a chain of normal map buttons unlocked in order, challenge
 * map buttons unlocked by trophies and attached to earlier normal buttons, a fog layer, an info
 * bar and a draggable camera. The loader fills the static map lists, music, material and special
 * maps through the callbacks that GetLoadables returns. The constructor reads that static data, so
 * loading must finish before a WorldMap is created. The constructor and onResize lay out buttons
 * with the same random placement rules, but onResize moves the existing buttons instead of
 * creating new ones. Each frame, update ticks every child object and moves the camera from the
 * drag, one-shot or glide state that the mouse handlers write. free releases the background,
 * buttons, paths, info bar, fog and limbo managers.
 */
using System;
using System.Collections.Generic;
using Collision;
using Game;
using Gfx;
using Input;
using Limbo;
using Loading;
using Math;
using Scene;
using Sound;
using UnityEngine;
using Util;
using Range = Math.Range;

namespace Game
{
    /*!
    \brief Class for the 'World/Map Screen'.
    */
    public class WorldMap : LoadableDataObject
    {
        /*! Constructor. */
        public WorldMap ()
        {
            // The fog covers only the map area, which setBounds below sets once the info bar strip
            // has been cut off.
            fogMgr_ = new FogMgr(
                SceneType.WORLD_MAP, ColorUtil.CreateColor(0xCF000000u));
            SceneMgr.Instance.addSceneObject(fogMgr_);
            limboMgr_ = new LimboMgr();

            worldMapDims_ = ViewportType.WORLD_MAP.getDims();
            InfoBarDims = ViewportType.WORLD_MAP_HUD.getDims();
            // The bar spans the map's full width over the last INFO_BAR_HEIGHT units before b_,
            // and the next reset ends the map area at the bar's t_, so the two do not overlap.
            InfoBarDims.reset(
                worldMapDims_.l_, worldMapDims_.r_, worldMapDims_.b_ - INFO_BAR_HEIGHT, worldMapDims_.b_);
            worldMapDims_.reset(
                worldMapDims_.l_, worldMapDims_.r_, worldMapDims_.t_, InfoBarDims.t_);

            mapInfoBar_ = new MapInfoBar(InfoBarDims, limboMgr_);

            fogMgr_.setBounds(worldMapDims_);

            // startBtn ends up as the button of the last enabled normal map; the camera starts on
            // it and it is selected at the end of the constructor.
            MapButton startBtn = null;
            bool nextIsEnabled = true;
            // The first button sits half a spacing in from the left edge and a third of the height
            // from b_.
            Vector2 nextBtnPos = new Vector2(
                worldMapDims_.l_ + (MAP_SPACE_BUFFER * 0.5f), worldMapDims_.b_ - (worldMapDims_.height_ / 3.0f));

            MapButton lastButton = null;
            Vector2 lastCentralPosition = new Vector2();
            int numMaps = Maps.Count;
            for (int i = 0; i < numMaps; ++i)
            {
                MapData currMapData = Maps[i];
                PlayerMapStats currStats = PlayerStats.Instance.getMapStats(currMapData.getMapId());
                // A map is enabled only if the map before it was won, and the first map is always
                // enabled, so each win unlocks one more map; with wins on maps 0 and 1 only, maps
                // 0 to 2 are enabled.
                bool isEnabled = nextIsEnabled;
                nextIsEnabled = currStats.hasWon();
                MapButton currBtn = new MapButton(nextBtnPos, this, currMapData, currStats, isEnabled);
                mapBtns_.Add(currBtn);

                if (isEnabled)
                {
                    startBtn = currBtn;
                }

                // Each path links a button to the one before it, so n maps give n - 1 paths.
                if (i > 0)
                {
                    MapPathSceneObject mapPath = new MapPathSceneObject(lastButton, currBtn);
                    SceneMgr.Instance.addSceneObject(mapPath);
                    mapPaths_.Add(mapPath);
                }

                lastButton = currBtn;
                // Each step moves right by MAP_SPACE_BUFFER plus up to MAP_SPACE_VARIATION, so
                // neighbouring buttons are about 125 to 150 units apart on x.
                nextBtnPos.x += MAP_SPACE_BUFFER + RandGenerator.randFloatUpto(MAP_SPACE_VARIATION);

                // y shifts up or down at random by a VERTICAL_VAR value picked with a random
                // fraction.
                if (RandGenerator.randBoolean())
                {
                    nextBtnPos.y += VERTICAL_VAR.getValue(RandGenerator.randFloat());
                }
                else
                {
                    nextBtnPos.y -= VERTICAL_VAR.getValue(RandGenerator.randFloat());
                }

                // Keeps buttons in a band from t_ + height/1.75 to b_ - height/4 by jumping to the
                // opposite limit and carrying the overshoot; with t_ 0 and height 700 the band is
                // 400 to 525, and a y of 540 becomes 400 + 15 = 415.
                if (nextBtnPos.y < worldMapDims_.t_ + (worldMapDims_.height_ / 1.75f))
                {
                    nextBtnPos.y = worldMapDims_.b_ - (worldMapDims_.height_ / 4.0f) -
                        ((nextBtnPos.y - (worldMapDims_.t_ + (worldMapDims_.height_ / 1.75f))));
                }
                else if (nextBtnPos.y > worldMapDims_.b_ - (worldMapDims_.height_ / 4.0f))
                {
                    nextBtnPos.y = worldMapDims_.t_ + (worldMapDims_.height_ / 1.75f) +
                        ((nextBtnPos.y - (worldMapDims_.b_ - (worldMapDims_.height_ / 4.0f))));
                }
            }

            // Create trophy bound maps
            int availableTrophies = PlayerStats.Instance.getTrophiesUnlocked();
            // parentIndex grows with each challenge map, so once it passes the last normal map
            // every later challenge map is skipped too. challengeBtns_ therefore holds a prefix of
            // ChallengeMaps whose positions match their list indexes.
            for(int mapIndex = 0, mapEnd = ChallengeMaps.Count; mapIndex < mapEnd; ++mapIndex )
            {
                MapData currMapData = ChallengeMaps[mapIndex];
                PlayerMapStats currStats = PlayerStats.Instance.getMapStats(currMapData.getMapId());
                // Each challenge map costs CHALLENGE_MAP_STAR_REQ more trophies than the one
                // before: with 40 trophies, map 0 (needs 15) and map 1 (needs 30) are enabled and
                // map 2 (needs 45) is not.
                bool isEnabled =  availableTrophies >= CHALLENGE_MAP_STAR_REQ;
                availableTrophies -= CHALLENGE_MAP_STAR_REQ;
                // With a requirement of 15 the parent is ceil(3.75 + 2.75 * mapIndex) - 1, so
                // challenge maps 0, 1, 2 and 3 attach to normal buttons 3, 6, 9 and 11.
                int parentIndex = Mathf.CeilToInt((((mapIndex + 1) * (CHALLENGE_MAP_STAR_REQ / 4f)) - (mapIndex)) - 1); 
                if(parentIndex < numMaps)
                {
                    MapButton parentBtn = mapBtns_[parentIndex];
                    nextBtnPos = parentBtn.getPosition();
                    // The challenge button goes left or right of its parent by 0.4 of the spacing
                    // plus a CHALLENGE_HORZ_VAR value, and a quarter of the height from t_
                    // whatever the parent's y.
                    if(RandGenerator.randBoolean())
                    {
                        nextBtnPos.x += MAP_SPACE_BUFFER * 0.4f + CHALLENGE_HORZ_VAR.getValue(RandGenerator.randFloat());
                    }
                    else
                    {
                        nextBtnPos.x -= MAP_SPACE_BUFFER * 0.4f + CHALLENGE_HORZ_VAR.getValue(RandGenerator.randFloat());
                    }

                    nextBtnPos.y = worldMapDims_.t_ + (worldMapDims_.height_ / 4f) + CHALLENGE_VERT_VAR.getValue(RandGenerator.randFloat());

                    MapButton currBtn = new MapButton(nextBtnPos, this, currMapData, currStats, isEnabled);
                    challengeBtns_.Add(currBtn);

                    MapPathSceneObject mapPath = new MapPathSceneObject(parentBtn, currBtn);
                    SceneMgr.Instance.addSceneObject(mapPath);
                    challengePaths_.Add(mapPath);
                }
            }

            // The map's right edge must reach past the furthest button on x, normal or challenge;
            // an empty list counts as x 0.
            if (mapBtns_.Count > 0)
            {
                MapButton lastWorldBtn = mapBtns_[mapBtns_.Count - 1];
                nextBtnPos = lastWorldBtn.getPosition();
            }
            else
            {
                nextBtnPos.x = 0;
            }


            if (challengeBtns_.Count > 0)
            {
                MapButton lastChallengeBtn = challengeBtns_[challengeBtns_.Count - 1];
                lastCentralPosition = lastChallengeBtn.getPosition();
            }
            else
            {
                lastCentralPosition.x = 0;
            }

            if (lastCentralPosition.x < nextBtnPos.x)
            {
                lastCentralPosition.x = nextBtnPos.x;
            }

            // Refetching the viewport dims drops the info bar cut, so camera bounds, background
            // and collision shape cover the full viewport height. r_ only grows: a furthest button
            // at x 1500 makes r_ at least 1562.5.
            worldMapDims_ = ViewportType.WORLD_MAP.getDims();
            if (worldMapDims_.r_ < lastCentralPosition.x + (MAP_SPACE_BUFFER * 0.5f))
            {
                worldMapDims_.r_ = lastCentralPosition.x + (MAP_SPACE_BUFFER * 0.5f);
            }

            SceneMgr.Instance.setCameraBounds(ViewportType.WORLD_MAP, worldMapDims_);

            // displayDims_ is the map area less a spacer at the top and less the info bar plus a
            // spacer at the bottom.
            displayDims_ = worldMapDims_;
            displayDims_.t_ += WindowUtil.SPACER;
            displayDims_.b_ -= INFO_BAR_HEIGHT + WindowUtil.SPACER;

            // Shifts the texture by half the height difference between texture and map; a
            // 1024-high texture on a 700-high map gives an offset of 162.
            Vector2 bgOffset = new Vector2(0.0f, (BackgroundMaterial.mainTexture.height - worldMapDims_.height_) * 0.5f);
            TiledGraphic mapGraphic = new TiledGraphic(worldMapDims_, BackgroundMaterial, bgOffset);
            bgObj_ = new GraphicSceneObject((Graphic)mapGraphic, SceneType.WORLD_MAP, ZGroup.BACKGROUND);
            SceneMgr.Instance.addSceneObject(bgObj_);
            mapGraphic.free();

            CollisionShape wMapShape = new CollisionPoly(worldMapDims_);

            // One input object over the whole map drives camera dragging; the drag and release
            // handlers are each registered in two callback slots.
            camInterObj_ = new InteractiveObject(
                wMapShape, SceneType.WORLD_MAP, ZGroup.DEFAULT, 0,
                InputGroup.WORLD_MAP.flag_, false,
                onMousePressed, null, null, onMouseDown, onMouseDown, onMouseReleased, onMouseReleased);
            InputMgr.Instance.addInteractiveObject(camInterObj_);

            // Maps must hold at least one entry, because startBtn is null here otherwise; the
            // camera starts at that button's x and the map's vertical centre.
            CamStartPos.x = startBtn.getPosition().x;
            CamStartPos.y = worldMapDims_.center_.y;
            cam_ = SceneMgr.Instance.getCamera(ViewportType.WORLD_MAP);
            cam_.moveTo(CamStartPos);

            startBtn.setAsClicked();

            // Clears the drag and glide state that update reads, so the camera starts still.
            moveDir_.x = 0.0f;
            moveDir_.y = 0.0f;
            moveCam_ = false;
            updatePos_ = false;

            mousePos_.x = 0.0f;
            mousePos_.y = 0.0f;
            mouseDif_.x = 0.0f;
            mouseDif_.y = 0.0f;

            // Wheel input is turned into horizontal camera motion by onMouseWheel.
            InputMgr.Instance.addMouseWheelListener(InputGroup.WORLD_MAP.flag_, onMouseWheel);
        }

        /*!
        \brief Returns a reference to the world map music.
        */
        public static SoundObj GetWorldMapMusic()
        {
            return WorldMapMusic;
        }

        /*!
        \brief Gets a new copy to the survival map reference.
        */
        public static MapData GetSurvivalMap()
        {
            // randomizeTypes is called on the object returned by Clone, not on SurvivalMap itself.
            MapData newMap = SurvivalMap.Clone() as MapData;
            newMap.randomizeTypes();
            return newMap;
        }

        /*!
        \brief Returns a list of map ids.
        */
        public static List<MapId> GetAllMapIds()
        {
            // Ids come in this order: normal maps, challenge maps, then the survival map. TestMap
            // is not included.
            List<MapId> ret = new List<MapId>();
            foreach (MapData data in Maps)
            {
                ret.Add(data.getMapId());
            }

            foreach (MapData data in ChallengeMaps)
            {
                ret.Add(data.getMapId());
            }

            ret.Add(SurvivalMap.getMapId());
            return ret;
        }

        /*!
        \brief Returns the count of maps of a certain type.
        */
        public static int GetMapCount(MapType type)
        {
            // Survival counts as one map; any other type, such as TEST, gives 0.
            if (type == MapType.NORMAL)
            {
                return Maps.Count;
            }
            else if (type == MapType.CHALLENGE)
            {
                return ChallengeMaps.Count;
            }
            else if (type == MapType.SURVIVAL)
            {
                return 1;
            }
            return 0;
        }

        /*!
        \brief Returns a reference to the test map reference data.
        */
        public static MapData GetTestMapRef()
        {
            return TestMap;
        }

        /*! Returns the loadables for this object. (Called via reflection). */
        private static List<Loadable> GetLoadables()
        {
            // Called via reflection. Maps, ChallengeMaps and WorldMapMusic are set by name into
            // the static fields; the other three entries go through callbacks that also tag index
            // and type.
            List<Loadable> loadables = new List<Loadable>();

            loadables.Add(
                LoadableList.CreateInstance<MapData, LoadableMapData>(
                    "Maps", null,
                    LoadableUtil.SetVarByNameCallback<WorldMap, List<MapData>>("Maps")
                    )
                );

            loadables.Add(
                LoadableList.CreateInstance<MapData, LoadableMapData>(
                    "ChallengeMaps", null,
                    LoadableUtil.SetVarByNameCallback<WorldMap, List<MapData>>("ChallengeMaps")
                    )
                );

            // Only the music entry has a non-null default, SoundObj.DEFAULT_SOUND.
            loadables.Add(
                LoadableSoundObj.CreateInstance(
                    "WorldMapMusic", SoundObj.DEFAULT_SOUND,
                    LoadableUtil.SetVarByNameCallback<WorldMap, SoundObj>("WorldMapMusic")
                    )
                );

            loadables.Add(
                LoadableMapData.CreateInstance("SurvivalMap", null, SetSurvivalMap)
                );

            loadables.Add(
                LoadableMapData.CreateInstance("TestMap", null, SetTestMap)
                );            

            // SetBgMaterial indexes Maps and ChallengeMaps, so both lists must already be set when
            // this callback runs.
            loadables.Add(
                LoadableMaterial.CreateInstance(
                    "BackgroundMaterial", null, 
                    SetBgMaterial)
                );

            return loadables;
        }

        /*! Returns how this object should be behaved when loading in background. */
        private static LoadBehavior GetLoadBehavior()
        {
            return LoadBehavior.LOAD_IN_BACKGROUND;
        }

        /*! Used by Loadable to set the Test Map. */
        private static void SetTestMap(object target, MapData val)
        {
            // Index 0 and type TEST keep it out of the normal chain, so GetNextMapRef returns null
            // for it and HasNextMap returns false.
            TestMap = val;
            TestMap.setMapIndex(0);
            TestMap.setMapType(MapType.TEST);
        }

        /*!
        \brief Used by Loadable to set the survival map.
        */
        public static void SetSurvivalMap(object target, MapData val)
        {
            // Index 0 and type SURVIVAL keep it out of the normal chain; GetSurvivalMap clones
            // this tagged map.
            SurvivalMap = val;
            SurvivalMap.setMapIndex(0);
            SurvivalMap.setMapType(MapType.SURVIVAL);
        }

        /*! 
        \brief Used by Loadable to set the background material.
        \param Targeter The object that wants the background material. (Unused).
        \param val The value to be the background material.
        */
        public static void SetBgMaterial(object Targeter, Material val)
        {
            // Each map's index is set to its list position. setSelection and centerCamOnMap rely
            // on this to pick mapBtns_[i] or challengeBtns_[i], and GetNextMapRef relies on it to
            // find Maps[i + 1].
            BackgroundMaterial = val;

            int count = Maps.Count;
            for(int i = 0; i < count; ++i)
            {
                MapData map = Maps[i];
                map.setMapIndex(i);
                map.setMapType(MapType.NORMAL);
            }

            count = ChallengeMaps.Count;

            for (int i = 0; i < count; ++i)
            {
                MapData map = ChallengeMaps[i];
                map.setMapIndex(i);
                map.setMapType(MapType.CHALLENGE);
            }        
        }

        /*! Called by SceneMgr when things resize. */
        internal void onResize()
        {
            //Setup World Map
            worldMapDims_ = ViewportType.WORLD_MAP.getDims();
            // Recomputes the info bar strip and the map area the same way the constructor does.
            InfoBarDims = ViewportType.WORLD_MAP_HUD.getDims();
            InfoBarDims.reset(
                worldMapDims_.l_, worldMapDims_.r_, worldMapDims_.b_ - INFO_BAR_HEIGHT, worldMapDims_.b_);
            worldMapDims_.reset(
                worldMapDims_.l_, worldMapDims_.r_, worldMapDims_.t_, InfoBarDims.t_);

            mapInfoBar_.free();
            mapInfoBar_ = new MapInfoBar(InfoBarDims, limboMgr_);

            fogMgr_.setBounds(worldMapDims_);

            // Old paths are freed and rebuilt because they link buttons that are about to move.
            ListUtil.ClearAndFree(mapPaths_);

            Vector2 nextBtnPos = new Vector2(
                worldMapDims_.l_ + (MAP_SPACE_BUFFER * 0.5f), worldMapDims_.b_ - (worldMapDims_.height_ / 3.0f));

            MapButton lastButton = null;
            Vector2 lastCentralPosition = new Vector2();
            int numMaps = Maps.Count;
            for (int i = 0; i < numMaps; ++i)
            {
                // mapBtns_ must hold one button per entry of Maps, as the constructor built it;
                // unlock state is not re-evaluated here.
                MapButton currBtn = mapBtns_[i];
                currBtn.moveTo(nextBtnPos);

                if (i > 0)
                {
                    MapPathSceneObject mapPath = new MapPathSceneObject(lastButton, currBtn);
                    SceneMgr.Instance.addSceneObject(mapPath);
                    mapPaths_.Add(mapPath);
                }

                lastButton = currBtn;
                // Placement draws continue from the shared RandGenerator, so after a resize the
                // buttons can land at different offsets than before.
                nextBtnPos.x += MAP_SPACE_BUFFER + RandGenerator.randFloatUpto(MAP_SPACE_VARIATION);

                if (RandGenerator.randBoolean())
                {
                    nextBtnPos.y += VERTICAL_VAR.getValue(RandGenerator.randFloat());
                }
                else
                {
                    nextBtnPos.y -= VERTICAL_VAR.getValue(RandGenerator.randFloat());
                }

                if (nextBtnPos.y < worldMapDims_.t_ + (worldMapDims_.height_ / 1.75f))
                {
                    nextBtnPos.y = worldMapDims_.b_ - (worldMapDims_.height_ / 4.0f) -
                        ((nextBtnPos.y - (worldMapDims_.t_ + (worldMapDims_.height_ / 1.75f))));
                }
                else if (nextBtnPos.y > worldMapDims_.b_ - (worldMapDims_.height_ / 4.0f))
                {
                    nextBtnPos.y = worldMapDims_.t_ + (worldMapDims_.height_ / 1.75f) +
                        ((nextBtnPos.y - (worldMapDims_.b_ - (worldMapDims_.height_ / 4.0f))));
                }
            }

            //Destroy old and setup new maps sections
            ListUtil.ClearAndFree(challengePaths_);
          
            // Create trophy bound maps
            for (int mapIndex = 0, mapEnd = ChallengeMaps.Count; mapIndex < mapEnd; ++mapIndex)
            {
                int parentIndex = Mathf.CeilToInt((((mapIndex + 1) * (CHALLENGE_MAP_STAR_REQ / 4f)) - (mapIndex)) - 1);

                // This is the same parent test the constructor used, so challengeBtns_[mapIndex]
                // exists whenever this branch runs.
                if (parentIndex < numMaps)
                {
                    MapButton parentBtn = mapBtns_[parentIndex];
                    nextBtnPos = parentBtn.getPosition();
                    if (RandGenerator.randBoolean())
                    {
                        nextBtnPos.x += MAP_SPACE_BUFFER * 0.4f + CHALLENGE_HORZ_VAR.getValue(RandGenerator.randFloat());
                    }
                    else
                    {
                        nextBtnPos.x -= MAP_SPACE_BUFFER * 0.4f + CHALLENGE_HORZ_VAR.getValue(RandGenerator.randFloat());
                    }

                    nextBtnPos.y = worldMapDims_.t_ + (worldMapDims_.height_ / 4f) + CHALLENGE_VERT_VAR.getValue(RandGenerator.randFloat());
                    MapButton currBtn = challengeBtns_[mapIndex];
                    currBtn.moveTo(nextBtnPos);

                    MapPathSceneObject mapPath = new MapPathSceneObject(parentBtn, currBtn);
                    SceneMgr.Instance.addSceneObject(mapPath);
                    challengePaths_.Add(mapPath);
                }
            }

            if (mapBtns_.Count > 0)
            {
                MapButton lastWorldBtn = mapBtns_[mapBtns_.Count - 1];
                nextBtnPos = lastWorldBtn.getPosition();
            }
            else
            {
                nextBtnPos.x = 0;
            }


            if (challengeBtns_.Count > 0)
            {
                MapButton lastChallengeBtn = challengeBtns_[challengeBtns_.Count - 1];
                lastCentralPosition = lastChallengeBtn.getPosition();
            }
            else
            {
                lastCentralPosition.x = 0;
            }

            if (lastCentralPosition.x < nextBtnPos.x)
            {
                lastCentralPosition.x = nextBtnPos.x;
            }

            // As in the constructor, r_ is widened to clear the furthest button, and the info bar
            // cut is dropped.
            worldMapDims_ = ViewportType.WORLD_MAP.getDims();
            if (worldMapDims_.r_ < lastCentralPosition.x + (MAP_SPACE_BUFFER * 0.5f))
            {
                worldMapDims_.r_ = lastCentralPosition.x + (MAP_SPACE_BUFFER * 0.5f);
            }

            SceneMgr.Instance.setCameraBounds(ViewportType.WORLD_MAP, worldMapDims_);

            displayDims_ = worldMapDims_;
            displayDims_.t_ += WindowUtil.SPACER;
            displayDims_.b_ -= INFO_BAR_HEIGHT + WindowUtil.SPACER;

            Vector2 bgOffset = new Vector2(0.0f, (BackgroundMaterial.mainTexture.height - worldMapDims_.height_) * 0.5f);
            TiledGraphic mapGraphic = new TiledGraphic(worldMapDims_, BackgroundMaterial, bgOffset);
            // bgObj_ and camInterObj_ are kept; only their graphic and collision shape are
            // replaced to match the new bounds.
            bgObj_.setGraphic(mapGraphic);
            mapGraphic.free();

            CollisionShape wMapShape = new CollisionPoly(worldMapDims_);
            camInterObj_.setShape(wMapShape);
        }

        /*! Called when transitioning to the WorldMap. */
        public void enter()
        {
            // Forwards the transition to every normal and challenge button.
            foreach (MapButton mapBtn in mapBtns_)
            {
                mapBtn.enter();
            }

            foreach (MapButton mapBtn in challengeBtns_)
            {
                mapBtn.enter();
            }
        }

        /*! Called when transitioning from the WorldMap. */
        public void exit()
        {
            foreach (MapButton mapBtn in mapBtns_)
            {
                mapBtn.exit();
            }

            foreach (MapButton mapBtn in challengeBtns_)
            {
                mapBtn.exit();
            }
        }

        public AABBox getDims()
        {
            // After the constructor or onResize this holds the full viewport height, widened to
            // the furthest button, not only the area above the info bar.
            return worldMapDims_;
        }

        public AABBox getMapInfoBarDims()
        {
            return mapInfoBar_.getDims();
        }

        public AABBox getWorldMapDims()
        {
            // Builds the region from the map's top edge down to the info bar's top, across the
            // map's width. b_ must be copied from the bar's t_ before t_ is overwritten.
            AABBox combinedTopDims = mapInfoBar_.getDims();
            combinedTopDims.l_ = worldMapDims_.l_;
            combinedTopDims.r_ = worldMapDims_.r_;
            combinedTopDims.b_ = combinedTopDims.t_;
            combinedTopDims.t_ = worldMapDims_.t_;
            return combinedTopDims;
        }

        /*! Clears the current selection on the World Map. */
        public void clearSelection()
        {
            MapButton.UnclickButton();
            mapInfoBar_.clearInfoBar();
        }

        /*!
        \brief Sets a selection on the world map.
        \parm tgtMap The map that should be selected.
        */
        public void setSelection(MapData tgtMap)
        {
            int mapIndex = tgtMap.getMapIndex();
            MapType mapType = tgtMap.getMapType();

            MapButton btn;
            // Any type other than NORMAL indexes challengeBtns_, using the index that
            // SetBgMaterial or the special-map setters assigned.
            if (mapType == MapType.NORMAL)
            {
                btn = mapBtns_[mapIndex];
            }
            else
            {
                btn = challengeBtns_[mapIndex];
            }

            btn.setAsClicked();
            centerCamOnMap(tgtMap);
        }

        /*! Resets the player's stats. */
        void resetPlayerStats()
        {
            // updateData then recomputes every button's unlock state from the cleared stats.
            PlayerStats.Instance.clearAndSave();
            updateData();
        }

        /*!
        \brief Returns a reference to the next map in the world map order. (Can be null).
        \param currMap The map to find the "Next" one from.
        \return Returns a reference to the next map in order. (Can be null).
        */
        public static MapData GetNextMapRef(MapData currMap)
        {
            // Only normal maps have a next map: with 10 maps, index 3 gives Maps[4], index 9 gives
            // null, and challenge, survival and test maps always give null.
            MapType currType = currMap.getMapType();

            if (currType == MapType.NORMAL)
            {
                int index = currMap.getMapIndex();
                if (index < Maps.Count - 1)
                {
                    MapData nextMap = Maps[index + 1];
                    return nextMap;
                }
            }
            return null;
        }

        public static bool HasNextMap(MapData currMap)
        {
            // Matches GetNextMapRef: returns true exactly when that method would return a map.
            MapType currType = currMap.getMapType();

            if (currType == MapType.NORMAL)
            {
                int index = currMap.getMapIndex();
                return index < Maps.Count - 1;
            }

            return false;
        }

        /*!
        \brief Centers the camera on a passed map section.
        */
        public void centerCamOnMap(MapData mapData)
        {
            int mapIndex = mapData.getMapIndex();
            MapType mapType = mapData.getMapType();

            MapButton btn;
            if (mapType == MapType.NORMAL)
            {
                btn = mapBtns_[mapIndex];
            }
            else
            {
                btn = challengeBtns_[mapIndex];
            }

            // Unlike the constructor, the camera centres on both coordinates of the button, and
            // CamStartPos stores that position.
            CamStartPos = btn.getPosition();
            cam_.moveTo(CamStartPos);
        }

        /*! Updates this object with new information. */
        public void updateData()
        {
            // Reapplies the constructor's unlock rule to the existing buttons: each normal map is
            // enabled when the one before it was won.
            bool prevWon = true;

            int numMaps = mapBtns_.Count;
            for (int i = 0; i < numMaps; ++i)
            {
                MapData currMapData = Maps[i];
                PlayerMapStats currStats = PlayerStats.Instance.getMapStats(currMapData.getMapId());
                bool isEnabled = prevWon;
                MapButton currBtn = mapBtns_[i];
                currBtn.updateData(isEnabled);
                prevWon = currStats.hasWon();
            }

            // Handle challenge points
            int availableTrophies = PlayerStats.Instance.getTrophiesUnlocked();
            // Loops only over challenge maps that got a button and spends CHALLENGE_MAP_STAR_REQ
            // trophies per map, as the constructor does.
            numMaps = challengeBtns_.Count;
            for (int mapIndex = 0; mapIndex < numMaps; ++mapIndex)
            {
                int parentIndex = Mathf.CeilToInt(((mapIndex + 1) * CHALLENGE_MAP_STAR_REQ / 4) - mapIndex) - 1; 
                MapButton btn = mapBtns_[parentIndex];

                bool isEnabled = availableTrophies >= CHALLENGE_MAP_STAR_REQ;
                availableTrophies -= CHALLENGE_MAP_STAR_REQ;      

                btn = challengeBtns_[mapIndex];
                btn.updateData(isEnabled);
            }

            numMaps = mapPaths_.Count;
            for (int i = 0; i < numMaps; ++i)
            {
                MapPathSceneObject currMapPath = mapPaths_[i];
                currMapPath.updateData();
            }
          
            numMaps = challengePaths_.Count;
            for(int i  = 0; i  < numMaps; i++)
            {
                MapPathSceneObject currMapPath = challengePaths_[i];
                currMapPath.updateData();
            }
        }

        /*! Updates the WorldMap over time. */
        public void update(float elapsedTime)
        {
            fogMgr_.update(elapsedTime);
            mapInfoBar_.update(elapsedTime);

            int numMaps = mapBtns_.Count;
            for (int i = 0; i < numMaps; ++i)
            {
                MapButton btn = mapBtns_[i];
                btn.update(elapsedTime);
            }

            numMaps = challengeBtns_.Count;
            for (int i = 0; i < numMaps; ++i)
            {
                MapButton btn = challengeBtns_[i];
                btn.update(elapsedTime);
            }

            numMaps = mapPaths_.Count;
            for (int i = 0; i < numMaps; ++i)
            {
                MapPathSceneObject currMapPath = mapPaths_[i];
                currMapPath.update(elapsedTime);
            }
          
            numMaps = challengePaths_.Count;
            for(int i  = 0; i  < numMaps; i++)
            {
                MapPathSceneObject currMapPath = challengePaths_[i];
                currMapPath.update(elapsedTime);
            }

            // Camera motion has three exclusive modes in priority order: an active drag, a
            // one-shot moveDir_ step, then a glide on whatever is left in mouseDif_ after a
            // release or wheel scroll.
            if(updatePos_)
            {
                // mouseDif_ is mousePos_ minus the mouse position seen by onMouseDown, so this
                // sets mousePos_ to that position and the next drag step covers only new movement.
                mousePos_ -= mouseDif_;
                cam_.move(mouseDif_);
            }
            else if(moveDir_.x != 0.0f || moveDir_.y != 0.0f)
            {
                // A one-shot move cancels any glide and is used up in this frame.
                mouseDif_.x = 0.0f;
                mouseDif_.y = 0.0f;
                cam_.move(moveDir_);
                moveDir_.x = 0.0f;
                moveDir_.y = 0.0f;
            }
            else if(mouseDif_.x != 0.0f || mouseDif_.y != 0.0f)
            {
                // The glide vector is rebuilt from its unit direction and a decayed magnitude.
                float currMag = mouseDif_.magnitude;
                mouseDif_.Normalize();

                // Decay multiplies the speed by 1 - 6 * elapsedTime until the speed is small, then
                // subtracts 12.5 per frame down to 0. At elapsedTime 0.016 the factor is 0.904, so
                // 50 becomes 45.2, while 2 is below 2 / 0.904 = 2.21 and drops straight to 0.
                float camMoveMod = 1.0f - (CAM_MOVE_SLOW_FACTOR * elapsedTime);
                if (camMoveMod < 1e-06f)
                {
                    // The floor keeps the factor positive for long frames. From elapsedTime 1/6
                    // upward the threshold becomes 2e6, so nearly every glide takes the subtract
                    // branch.
                    camMoveMod = 1e-06f;
                }

                if (currMag > CAM_MOVE_MIN_SLOW / camMoveMod)
                {
                    currMag *= camMoveMod;
                }
                else
                {
                    currMag -= 12.5f;
                    if(currMag < 0)
                    {
                        currMag = 0.0f;
                    }
                }

                mouseDif_ *= currMag;
                cam_.move(mouseDif_);
            }

            limboMgr_.update(elapsedTime);
        }

        /*! Called when the mouse wheel is scrolled. */
        private bool onMouseWheel(Vector2 wheelDelta) 
        {
            // Change Y coordinate to X so that we can use wheel
            // scroll to move the camera.
            wheelDelta.x += wheelDelta.y;
            wheelDelta.y = 0.0f;
            wheelDelta *= WHEEL_MOVEMENT_MULTIPLYER;

            // Wheel input is ignored during a drag. Otherwise it replaces any glide, so a wheel
            // delta of (0, 1) becomes a glide of (10, 0) that update then decays.
            if(!updatePos_)
            {
               mouseDif_ = wheelDelta;
            }

            return true; 
        }

        /*! Called when the mouse is pressed in the WorldMap. */
        private void onMousePressed()
        {
            // Any press closes the info bar's window, and dragging is armed only when the press
            // lands inside the world map viewport.
            mapInfoBar_.closeWnd();
            mousePos_ = InputMgr.Instance.getMousePosition(); 

            if (SceneMgr.Instance.isInsideViewport(mousePos_, ViewportType.WORLD_MAP))
            {
                moveCam_ = true;
            }
            else
            {
                moveCam_ = false;
            }
        }

        /*! Called when the mouse is dragged in the WorldMap. */
        private void onMouseDown()
        {
            // mouseDif_ holds the negated drag since mousePos_, so dragging right by 10 moves the
            // camera by -10 on x when update applies it.
            if (moveCam_)
            {
                updatePos_ = true;
                mouseDif_ = InputMgr.Instance.getMousePosition();
                mouseDif_ -= mousePos_;
                mouseDif_.x = -mouseDif_.x;
                mouseDif_.y = -mouseDif_.y;
            }
        }

        /*! Called when the mouse is release in the WorldMap. */
        private void onMouseReleased()
        {
            // mouseDif_ is kept, so the last drag step carries on as a glide in update.
            moveCam_ = false;
            updatePos_ = false;
        }

        /*! Frees the WorldMap. */
        public void free()
        {
            // Releases the background, every button and path, the info bar, and the fog and limbo
            // managers.
            bgObj_.free();
            ListUtil.ClearAndFree(mapBtns_);
            ListUtil.ClearAndFree(challengeBtns_);
            ListUtil.ClearAndFree(mapPaths_);
            ListUtil.ClearAndFree(challengePaths_);
            mapInfoBar_.free();
            fogMgr_.free();
            limboMgr_.free();
        }

        /// <summary>
        /// The seed is fixed, so the draw sequence repeats from each program start; the constructor
        /// and onResize both draw from this generator.
        /// </summary>
        internal static RandomGenerator RandGenerator = new RandomGenerator(1337);

        /* Static Members. */
        public static readonly float WHEEL_MOVEMENT_MULTIPLYER = 10.0f;
        /// <summary>
        /// Trophies are cumulative: challenge map k needs 15 * (k + 1). The same value also sets
        /// how far apart challenge parents are.
        /// </summary>
        public static readonly int CHALLENGE_MAP_STAR_REQ = 15;
        private static readonly float CAM_MOVE_SLOW_FACTOR = 6.0f;
        private static readonly float CAM_MOVE_MIN_SLOW = 2.0f;
        private static readonly float MAP_SPACE_BUFFER = 125.0f;
        /// <summary>
        /// Height of the strip cut from the bottom of the map viewport for the info bar.
        /// </summary>
        private static readonly float INFO_BAR_HEIGHT = UiButton.NAV_BTN_HEIGHT + (MapInfoBar.SPACER * 2.0f);
        private static readonly float MAP_SPACE_VARIATION = 25.0f;
        private static readonly Range VERTICAL_VAR = new Range(10.0f, 25.0f);

        private static readonly Range CHALLENGE_HORZ_VAR = new Range(7, 18);
        private static readonly Range CHALLENGE_VERT_VAR = new Range(-2.5f, 12.5f);

        /// <summary>
        /// Static data filled by the loader callbacks and shared by every WorldMap instance and by
        /// the static accessors.
        /// </summary>
        private static List<MapData> Maps;
        private static List<MapData> ChallengeMaps;
        private static MapData SurvivalMap;
        private static MapData TestMap;
        private static SoundObj WorldMapMusic;
        /// <summary>
        /// InfoBarDims is rewritten by the constructor and onResize; CamStartPos is rewritten by
        /// the constructor and centerCamOnMap.
        /// </summary>
        private static AABBox InfoBarDims;
        private static Vector2 CamStartPos;
        private static Material BackgroundMaterial;

        /* Class members. */
        internal AABBox displayDims_;
        /// <summary>
        /// mapBtns_ parallels Maps by index, and challengeBtns_ parallels a prefix of
        /// ChallengeMaps.
        /// </summary>
        private List<MapButton> mapBtns_ = new List<MapButton>();
        private List<MapButton> challengeBtns_ = new List<MapButton>();
        private List<MapPathSceneObject> mapPaths_ = new List<MapPathSceneObject>();
        private List<MapPathSceneObject> challengePaths_ = new List<MapPathSceneObject>();
        private AABBox worldMapDims_;
        /// <summary>
        /// mousePos_ is the drag anchor, mouseDif_ is the pending camera step for a drag or glide,
        /// and moveDir_ is a one-shot step cleared after use.
        /// </summary>
        private Vector2 mousePos_;
        private Vector2 mouseDif_;
        private Vector2 moveDir_;
        /// <summary>
        /// updatePos_ is true while a drag is in progress; moveCam_ records whether the press began
        /// inside the viewport.
        /// </summary>
        private bool updatePos_;
        private bool moveCam_;
        private Scene.Camera cam_;
        private InteractiveObject camInterObj_;

        private GraphicSceneObject bgObj_;
        internal FogMgr fogMgr_;
        internal LimboMgr limboMgr_;
        internal MapInfoBar mapInfoBar_;
    }
}
