/*
 * Builds and runs one combat map from its map data. The constructor creates two nav grids of the
 * same size (a live one and a preview one), the background, decals, doodads, the base, a
 * full-screen click catcher that pushes ragdolls, and the map objects whose type is not loaded on
 * start. onStart then builds the remaining map objects, activates triggers, initialises the base
 * and creates the path visuals. update ticks energies, the base, workers, the grid and path fades,
 * triggers and map objects, but only while the object is in the STARTED state. free unregisters
 * every listener added here and releases all owned objects.
 */
using Collision;
using GameUtil;
using Gfx;
using Input;
using UnityEngine;
using Loading;
using Math;
using Nav;
using Ragdoll;
using Scene;
using System;
using System.Collections.Generic;
using Util;

namespace Game
{
    /// <summary>
    /// This class sits at the top of the Map tree and basically *is* the map.
    /// This class holds NavGrids for use by objects on the map, and it creates
    /// the MapObjects seen on the field of play, including spawning locations.
    /// </summary>
    public class GameMap : ActionDrivenObject, IMap, LoadableDataObject, IUIHoverListener
    {
        #region Private instance fields
        /// <summary>
        /// Live navigation grid, passed to map objects, energies and distance queries.
        /// </summary>
        private Nav.NavGrid grid_;
        /// <summary>
        /// Second grid with the same size as grid_; the spawn preview paths and spawn cells are
        /// taken from this grid rather than the live one.
        /// </summary>
        private Nav.NavGrid previewGrid_;
        /// <summary>
        /// One preview path per spawning position, in the same order as spawnPoints_ and
        /// spawnCells_.
        /// </summary>
        private List<NavGridPath> navPaths_ = new List<NavGridPath>();
        /// <summary>
        /// Scene objects that draw navPaths_; updatePaths keeps them index-aligned with navPaths_.
        /// </summary>
        private List<NavPathSceneObject> navSceneObjs_ = new List<NavPathSceneObject>();
        private List<NavGridCell> spawnCells_= new List<NavGridCell>();
        /// <summary>
        /// Input object behind the map whose click and drag callbacks push ragdolls away from the
        /// cursor.
        /// </summary>
        private Input.InteractiveObject ragdollClick_;
        /// <summary>
        /// Last cursor position in combat-viewport space, overwritten on each click or drag.
        /// </summary>
        private Vector2 clickedPos_ = new Vector2();
        private GraphicSceneObject bgSceneObj_;
        private NavGridSceneObject gridSceneObj_;
        #endregion

        #region Private instance references
        private Game gameRef_;
        private Base base_;
        private MapData mapDataRef_;
        private StatMgr statMgrRef_;
        /// <summary>
        /// Average positions of spawning-position map objects, in creation order (constructor ones
        /// first, then those made in onStart).
        /// </summary>
        private List<Vector2> spawnPoints_ = new List<Vector2>();
        private List<NavGridNoWallObject> noWallObjs_ = new List<NavGridNoWallObject>();
        private List<Worker> workers_ = new List<Worker>();
        private List<Doodad> doodads_ = new List<Doodad>();
        private List<Decal> decals_ = new List<Decal>();
        private List<MapObject> mapObjs_ = new List<MapObject>();
        private List<Trigger> triggers_ = new List<Trigger>();
        private List<Energy> energies_ = new List<Energy>();
        #endregion

        #region Static fields
        /// <summary>
        /// Shared background graphic, assigned by the loader through the "Background" name in
        /// GetLoadables; it must be set before a GameMap is constructed, because createBackground
        /// reads it.
        /// </summary>
        private static Graphic Background;
        /// <summary>
        /// PATH_ALPHA runs between 1.5 and 0 over PATH_FADE_OUT_TIME seconds after the paths were
        /// last shown.
        /// </summary>
        private static readonly float MAX_PATH_ALPHA = 1.5f;
        private static readonly float MIN_PATH_ALPHA = 0f;
        /// <summary>
        /// Grid opacity is clamped to [0.5, 1]; it rises across that span in 0.5 s and falls across
        /// it in 1.5 s.
        /// </summary>
        private static readonly float MAX_GRID_ALPHA = 1f;
        private static readonly float MIN_GRID_ALPHA = 0.5f;
        private static readonly float GRID_FADE_IN_TIME = 0.5f;
        private static readonly float GRID_FADE_OUT_TIME = 1.5f;
        private static readonly Math.Range PATH_ALPHA = new Math.Range(MAX_PATH_ALPHA, MIN_PATH_ALPHA);
        private static readonly float PATH_FADE_OUT_TIME = 3.0f;
        /// <summary>
        /// Click push uses radius 45 and force 67.5 (45 * 1.5); a drag uses the same radius with
        /// force 13.5 (67.5 * 0.2).
        /// </summary>
        public static readonly float FORCE_PUSH_RADIUS = 45f;
        public static readonly float FORCE_PUSH_FORCE = FORCE_PUSH_RADIUS * 1.5f;
        private static readonly float DRAG_FORCE = FORCE_PUSH_FORCE * 0.2f;
        #endregion

        #region Private instance fields
        /// <summary>
        /// The amount of time since the paths were last shown.
        /// </summary>
        private float lastUpdate_;
        /// <summary>
        /// Set once by onStartSpawning; while false, workers are not updated and the paths are
        /// re-shown every frame.
        /// </summary>
        private bool startedSpawning_ = false;
        #endregion

        #region Constructor
        public GameMap(Game gameRef,
                       MapData mapDataRef,
                       Limbo.LimboMgr limboMgr,
                       StatMgr statMgrRef)
        {
            // Portal colors are static, so they are reset before this map's objects are created.
            TowerShapePortal.ResetPortalColors();
            
            if(gameRef!=null)
            {
                gameRef_ = gameRef;
                // GAME_END is only listened for when a game reference is given, and free removes
                // the listener under the same condition.
                gameRef.addEventListener(GameEventType.GAME_END.flag_,
                                         onGameEnd);
            }
            
            mapDataRef_ = mapDataRef;
            statMgrRef_ = statMgrRef;

            // onResize is registered before createBackground, and onResize uses bgSceneObj_, so no
            // resize must fire in between.
            ViewportType.COMBAT_AREA.addResizeListener(onResize);
            AABBox viewportDims = ViewportType.COMBAT_AREA.getDims();

            // The nav grids add GRID_BORDER cells on every side, so a border of b cells adds 2b
            // rows and 2b columns to the map data's size.
            int rows = mapDataRef_.getRows() + 2 * Game.GRID_BORDER;
            int cols = mapDataRef_.getColumns() + 2 * Game.GRID_BORDER;

            // Only the first BASE entry is used; it is parsed as a vector offset from the grid
            // centre.
            string baseData = mapDataRef.mapObjDatas_[MapObjectType.BASE.val_][0];
            Vector2 basePos = Math.Vector2Util.FromString(baseData);
            Vector2 basePosTransform = new Vector2(basePos.x + Game.GRID_CENTER.x,
                                                   basePos.y + Game.GRID_CENTER.y);
            // Both grids get the same cell size, size and centre, so a position maps to the same
            // cell in each.
            this.grid_ = new Nav.NavGrid(Game.GRID_CELL_SIZE, rows, cols, Game.GRID_CENTER);
            this.previewGrid_ = new Nav.NavGrid(Game.GRID_CELL_SIZE, rows, cols, Game.GRID_CENTER);
            
            createBackground();
            
            // Unlike the nav grids, this box covers only the unbuffered map; its half-width is
            // columns / 2 * cell size around GRID_CENTER, e.g. 20 columns of 32 units give 320
            // units each side.
            AABBox gridAABB = new AABBox(Game.GRID_CENTER.x - mapDataRef.columns_ / 2.0f * Game.GRID_CELL_SIZE,
                                         Game.GRID_CENTER.x + mapDataRef.columns_ / 2.0f * Game.GRID_CELL_SIZE,
                                         Game.GRID_CENTER.y - mapDataRef.rows_ / 2.0f   * Game.GRID_CELL_SIZE,
                                         Game.GRID_CENTER.y + mapDataRef.rows_ / 2.0f   * Game.GRID_CELL_SIZE);
            
            // Setup Ragdoll Mgr
            RagdollMgr.Instance.setBounds(viewportDims, SceneType.COMBAT);

            // Setup Chip Mgr
            ChipMgr.Instance.setBounds(viewportDims, SceneType.COMBAT, null);

            // The base is built here, before onStart, which is why both map-object loops skip the
            // BASE type.
            base_ = new Base(basePosTransform, this, limboMgr);

            // This object uses the UNLIMITED collision shape, the OVERLAY z-group and
            // int.MaxValue, and routes clicks to onBackgroundClick and drags to onBackgroundDrag.
            ragdollClick_ = new InteractiveObject(CollisionPoly.UNLIMITED,
                                                  SceneType.COMBAT,
                                                  ZGroup.OVERLAY,
                                                  int.MaxValue,
                                                  InputGroup.GAMEPLAY.flag_,
                                                  true,
                                                  onBackgroundClick,
                                                  null,
                                                  null,
                                                  onBackgroundDrag);
            InputMgr.Instance.addInteractiveObject(ragdollClick_);

            // Setup Decals
            for (int i = 0; i < DecalType.SIZE.val_; ++i)
            {
                var decalType = DecalType.Typecast(i);
                // Angles, positions and indices are parallel lists; the loop count comes from the
                // angles list, so the other two must be at least as long.
                var angles = mapDataRef.decalAngles_[i];
                var positions = mapDataRef.decalPositions_[i];
                var indices = mapDataRef.decalIndices_[i];
                for (int j = 0, size = angles.Count; j < size; ++j)
                {
                    float angle = angles[j];
                    Vector2 offset = positions[j];
                    int index = indices[j];
                    // Stored decal positions are offsets from the grid centre.
                    Vector2 decalPos = Game.GRID_CENTER + offset;
                    var decal = new Decal(decalPos, decalType, angle, index);
                    decals_.Add(decal);
                }
            }

            // Setup Doodads
            for (int i = 0; i < DoodadType.SIZE.val_; ++i)
            {
                var doodadType = DoodadType.Typecast(i);
                var positions = mapDataRef.doodadPositions_[i];
                var indices = mapDataRef.doodadIndices_[i];
                // The doodad count comes from the positions list; the indices list is read at the
                // same index.
                for (int j = 0, size = positions.Count; j < size; ++j)
                {
                    Vector2 offset = positions[j];
                    int index = indices[j];
                    Vector2 doodadPos = Game.GRID_CENTER + offset;
                    var doodad = new Doodad(doodadPos, doodadType, index);
                    doodads_.Add(doodad);
                }
            }

            // Setup map objects that are not loaded on start
            for (int i = 0; i < MapObjectType.SIZE.val_; ++i)
            {
                var mapObjType = MapObjectType.Typecast(i);
                // Types with loadOnStart_ set are built in onStart instead, so across both passes
                // each non-BASE type is built exactly once.
                if (!mapObjType.loadOnStart_)
                {
                    var infos = mapDataRef.mapObjDatas_[i];
                    if (mapObjType == MapObjectType.BASE)
                    {
                        continue;
                    }
                    for (int j = 0, size = infos.Count; j < size; j++)
                    {
                        var dat = infos[j];
                        var newObj = new MapObject(dat, mapObjType, grid_, previewGrid_, statMgrRef);
                        mapObjs_.Add(newObj);
                        if (mapObjType == MapObjectType.SPAWNING_POSITION)
                        {
                            var spawnPoint = newObj.getAvgPos();
                            spawnPoints_.Add(spawnPoint);

                            // Each spawn point gets a no-wall object on both grids, which keeps
                            // the live and preview grids alike at that point.
                            var noWallObj = grid_.createNoWallObject(spawnPoint);
                            noWallObjs_.Add(noWallObj);
                            noWallObj = previewGrid_.createNoWallObject(spawnPoint);
                            noWallObjs_.Add(noWallObj);

                            // The preview path from the spawn point is built on previewGrid_; its
                            // travel distance feeds getShortestSpawnPointPreviewDistance.
                            var path = previewGrid_.createPath(spawnPoint, 0, true, 0.0f);
                            navPaths_.Add(path);
                            var cell = previewGrid_.getCell(spawnPoint);
                            spawnCells_.Add(cell);
                        }
                        else if (mapObjType == MapObjectType.POINT_OF_INTEREST ||
                                 mapObjType == MapObjectType.OBSTACLE_NO_NAME ||
                                 mapObjType == MapObjectType.OBSTACLE ||
                                 mapObjType == MapObjectType.BORDER_OBSTACLE ||
                                 mapObjType == MapObjectType.BORDER_OBSTACLE_AREA)
                        {
                            // Points of interest and every obstacle type start hidden.
                            newObj.hide();
                        }
                    }
                }
            }

            // The trigger list comes from the map data through ListUtil.Clone; these triggers only
            // start listening in onStart.
            triggers_ = Util.ListUtil.Clone(mapDataRef.triggers_) as List<Trigger>;
            startedSpawning_ = false;

            gridSceneObj_ = new NavGridSceneObject(grid_, SceneType.COMBAT, gridAABB, mapDataRef.columns_, mapDataRef_.rows_, 0.75f);
            SceneMgr.Instance.addSceneObject(gridSceneObj_);
        }

        /// <summary>
        /// Returns a clone of the shared background, so the caller's copy is separate from the one
        /// this map shows.
        /// </summary>
        public static Graphic GetBackgroundGfx()
        {
            return Background.Clone() as Graphic;
        }

        private static List<Loadable> GetLoadables()
        {
            List<Loadable> retval = new List<Loadable>();
            
            // The loader calls the callback with the loaded "BackgroundImg" graphic, and the
            // callback stores it in the static field named "Background".
            retval.Add(LoadableObject.CreateInstance<Graphic>("BackgroundImg", LoadableUtil.SetVarByNameCallback<GameMap, Graphic>("Background")));

            return retval;
        }
        #endregion Constructor
        #region Methods

        #region Public interface
        /// <summary>
        /// Updates the ragdoll and chip bounds and rescales the background
        /// when the combat area is resized.
        /// </summary>
        private void onResize(AABBox newDims, bool triggered)
        {
            // Nothing is done unless the resize was actually triggered.
            if(triggered)
            {
                // Setup Ragdoll Mgr
                RagdollMgr.Instance.setBounds(newDims, SceneType.COMBAT);

                // Setup Chip Mgr
                ChipMgr.Instance.setBounds(newDims, SceneType.COMBAT, null);

                AABBox bg_dims = Background.getBounds();
                float scaleX = newDims.width_ / bg_dims.width_;
                float scaleY = newDims.height_ / bg_dims.height_;
                // Max of the two ratios makes the background cover the whole area, cropping the
                // longer side; e.g. a 1600x900 area and an 800x600 image give 2 and 1.5, so the
                // scale is 2 (1600x1200).
                float bgScale = Mathf.Max(scaleX, scaleY);
                bgSceneObj_.setScale(bgScale);
            }
        }

        public int getColumns()
        {
            return mapDataRef_.getColumns();
        }

        public int getRows()
        {
            return mapDataRef_.getRows();
        }

        /// <summary>
        /// Matches the nav grid column count built in the constructor, i.e. the map columns plus a
        /// border on both sides.
        /// </summary>
        public int getBufferedColumns()
        {
            return mapDataRef_.getColumns() + 2 * Game.GRID_BORDER;
        }

        public int getBufferedRows()
        {
            return mapDataRef_.getRows() + 2 * Game.GRID_BORDER;
        }

        public AABBox getGridDims()
        {
            // The box is built from the centre and half extents; e.g. 20 columns with a half cell
            // of 16 give a half-width of 320.
            return new AABBox(Game.GRID_CENTER, new Vector2(getColumns() * Game.HALF_GRID_CELL_SIZE, getRows() * Game.HALF_GRID_CELL_SIZE));
        }

        public AABBox getBufferedGridDims()
        {
            return new AABBox(Game.GRID_CENTER, new Vector2(getBufferedColumns() * Game.HALF_GRID_CELL_SIZE, getBufferedRows() * Game.HALF_GRID_CELL_SIZE));
        }

        private void createBackground()
        {
            // Setup Background
            AABBox viewportDims = ViewportType.COMBAT_AREA.getDims();
            AABBox bgDims = Background.getBounds();
            

            // The background is centred on the combat viewport and drawn in the BACKGROUND
            // z-group.
            bgSceneObj_ = new GraphicSceneObject(Background,
                                                 SceneType.COMBAT,
                                                 viewportDims.center_,
                                                 ZGroup.BACKGROUND);
            SceneMgr.Instance.addSceneObject(bgSceneObj_);
            
            float scaleX = viewportDims.width_ / bgDims.width_;
            float scaleY = viewportDims.height_ / bgDims.height_;
            
            float bgScale = Mathf.Max(scaleX, scaleY);
            bgSceneObj_.setScale(bgScale);
        }

        /// <summary>
        /// Finds the spawn point with the shortest preview distance (not actual distance).
        /// </summary>
        /// <returns>The shortest spawn point preview distance.</returns>
        public float getShortestSpawnPointPreviewDistance()
        {
            // If there are no spawn paths, float.MaxValue is returned.
            float shortestPreviewDist = float.MaxValue;
            foreach (NavGridPath path in navPaths_)
            {
                float travelDist = path.getTravelDistance();
                shortestPreviewDist = Mathf.Min(travelDist, shortestPreviewDist);
            }
                
            return shortestPreviewDist;
        }

        protected override void onStart()
        {
            // Mirror of the constructor's map-object loop, but for the types with loadOnStart_
            // set; spawning positions found here are added after the constructor's ones.
            for (int i = 0; i < MapObjectType.SIZE.val_; ++i)
            {
                var mapObjType = MapObjectType.Typecast(i);
                if (mapObjType.loadOnStart_)
                {
                    var infos = mapDataRef_.mapObjDatas_[i];
                    //we've already made the base in ctor
                    if (mapObjType == MapObjectType.BASE)
                    {
                        continue;
                    }
                    for (int j = 0, size = infos.Count; j < size; j++)
                    {
                        var dat = infos[j];
                        var newObj = new MapObject(dat, mapObjType, grid_, previewGrid_, statMgrRef_);
                        mapObjs_.Add(newObj);
                        if (mapObjType == MapObjectType.SPAWNING_POSITION)
                        {
                            var spawnPoint = newObj.getAvgPos();
                            spawnPoints_.Add(spawnPoint);

                            var noWallObj = grid_.createNoWallObject(spawnPoint);
                            noWallObjs_.Add(noWallObj);
                            noWallObj = previewGrid_.createNoWallObject(spawnPoint);
                            noWallObjs_.Add(noWallObj);

                            var path = previewGrid_.createPath(spawnPoint, 0, true, 0.0f);
                            navPaths_.Add(path);
                            var cell = previewGrid_.getCell(spawnPoint);
                            spawnCells_.Add(cell);
                        }
                        else if (mapObjType == MapObjectType.POINT_OF_INTEREST ||
                                 mapObjType == MapObjectType.OBSTACLE_NO_NAME ||
                                 mapObjType == MapObjectType.OBSTACLE ||
                                 mapObjType == MapObjectType.BORDER_OBSTACLE ||
                                 mapObjType == MapObjectType.BORDER_OBSTACLE_AREA)
                        {
                            newObj.hide();
                        }
                    }
                }

            }

            // Triggers only start listening once the map has started.
            for (int i = 0, size = triggers_.Count; i < size; ++i)
            {
                var trigger = triggers_[i];
                trigger.listen(); //Activate the trigger
            }

            // The base is initialised before updatePaths, which reads the base's shield color;
            // updatePaths also needs every spawn path from both loops to exist, since it makes one
            // scene object per path.
            this.base_.init();
            updatePaths();
            Game game = GameMgr.Instance.getGame();
            // Listens through GameMgr's game rather than gameRef_; onStartSpawning removes this
            // listener itself.
            game.addEventListener(GameEventType.START_SPAWNING.flag_, onStartSpawning);

            UiMgr uiMgr = GameMgr.Instance.getUiMgr();
            uiMgr.addHoverListener(this);
        }

        private void onBackgroundClick()
        {
            // The screen mouse position is converted into combat-viewport space, the space in
            // which the ragdoll push is applied.
            clickedPos_ = InputMgr.Instance.getMousePosition();
            clickedPos_ = SceneMgr.Instance.toViewportSpace(clickedPos_, ViewportType.COMBAT_AREA);
            RagdollMgr.Instance.applyForcePush(clickedPos_, FORCE_PUSH_RADIUS, FORCE_PUSH_FORCE);
        }

        private void onBackgroundDrag()
        {
            clickedPos_ = InputMgr.Instance.getMousePosition();
            clickedPos_ = SceneMgr.Instance.toViewportSpace(clickedPos_, ViewportType.COMBAT_AREA);
            // Same as a click, but with the weaker DRAG_FORCE, since a drag calls this repeatedly.
            RagdollMgr.Instance.applyForcePush(clickedPos_, FORCE_PUSH_RADIUS, DRAG_FORCE);
        }

        private void onStartSpawning(GameEvent e)
        {
            Game game = GameMgr.Instance.getGame();
            // Removing the listener makes this run once; startedSpawning_ is never reset
            // afterwards.
            game.removeEventListener(GameEventType.START_SPAWNING.flag_,
                                    onStartSpawning);
            startedSpawning_ = true;
        }

        public void fakeHover(Vector2 pos)
        {
            // Passes the position to every map object, so each one can react as though the cursor
            // were there.
            for (int i = 0, size = mapObjs_.Count; i < size; ++i)
            {
                var mapObj = mapObjs_[i];
                mapObj.fakeHover(pos);
            }
        }

        public void update(float elapsedTime)
        {
            if (getState() == ActionState.STARTED)
            {
                ArrowUpgrade.UpdateArrowTime(elapsedTime);

                // Removal swaps the last energy into slot i, so i is not advanced after a removal;
                // e.g. with [A, B, C] and A consumed, the list becomes [C, B] and C is updated
                // next at index 0.
                int numEnergies = energies_.Count;
                for (int i = 0; i < numEnergies;)
                {
                    var energy = energies_[i];
                    energy.update(elapsedTime);
                    if (energy.consumed_)
                    {
                        // The energy is taken out of the list before it is freed.
                        NavPathUtil.RemoveAtWithLastSwap(energies_, i);
                        energy.free();
                        numEnergies--;
                    }
                    else
                    {
                        ++i;
                    }
                }

                base_.update(elapsedTime);
                if (startedSpawning_)
                {
                    // Workers are ticked only after spawning has started; before that the paths
                    // are reset to fully visible on every frame.
                    numEnergies = workers_.Count;
                    for (int i = 0; i < numEnergies; ++i)
                    {
                        var worker = workers_[i];
                        worker.update(elapsedTime);
                    }
                }
                else
                {
                    // NOTE: dirty hack :(
                    showPaths();
                }

                // Update grid color.
                updateGridAlpha(elapsedTime);

                lastUpdate_ += elapsedTime;
                // The ratio is 0 right after the paths are shown and reaches 1 after
                // PATH_FADE_OUT_TIME (3 s); every path uses the base's current shield color with
                // this alpha.
                float alpha = PATH_ALPHA.getValue(lastUpdate_ / PATH_FADE_OUT_TIME);
                Color shieldColor = base_.getShieldColor();
                numEnergies = navSceneObjs_.Count; // reusing int just for convenience
                for(int i = 0; i < numEnergies; ++i)
                {
                    var navObj = navSceneObjs_[i];
                    navObj.update(elapsedTime);

                    navObj.setColor(shieldColor);
                    navObj.setAlpha(alpha);
                }

                numEnergies = triggers_.Count; // reusing int just for convenience
                for (int i = 0; i < numEnergies; ++i)
                {
                    var trigger = triggers_[i];
                    trigger.update(elapsedTime);
                }

                numEnergies = mapObjs_.Count; // reusing int just for convenience
                for (int i = 0; i < numEnergies; ++i)
                {
                    var mapObj = mapObjs_[i];
                    mapObj.update(elapsedTime);
                }

            }
        }

        /// <summary>
        /// Updates the grid opacity so it fades in while the paths
        /// are being shown and fades out afterwards.
        /// </summary>
        private void updateGridAlpha(float elapsedTime)
        {
            float alpha = gridSceneObj_.getAlpha();

            // lastUpdate_ is near zero only when the paths were just shown, so the grid fades in
            // then and fades out at all other times.
            if (lastUpdate_ <= 1e-06f)
            {
                // At 60 fps each frame adds about 0.033, so going from 0.5 to 1 takes 0.25 s;
                // fading out at 1/1.5 per second takes 0.75 s over the same span.
                alpha += elapsedTime / GRID_FADE_IN_TIME;
            }
            else
            {
                alpha -= elapsedTime / GRID_FADE_OUT_TIME;
            }
            gridSceneObj_.setAlpha(Mathf.Clamp(alpha, MIN_GRID_ALPHA, MAX_GRID_ALPHA));
        }

        public void updatePaths()
        {
            Color color = base_.getShieldColor();
            // The first call creates one scene object per path; later calls reuse them by index,
            // which relies on the path count not changing after that first call.
            if (navSceneObjs_.Count == 0)
            {
                for (int i = 0, size = navPaths_.Count; i < size; ++i)
                {
                    var navPath = navPaths_[i];
                    // Each path gets i / size as its third argument; e.g. four paths get 0, 0.25,
                    // 0.5 and 0.75.
                    var navSceneObj = NavPathUtil.toSceneObject(navPath,
                                                                SceneType.COMBAT,
                                                                (float) i / (float) size,
                                                                color);
                    SceneMgr.Instance.addSceneObject(navSceneObj);
                    navSceneObjs_.Add(navSceneObj);
                }
            }
            else
            {
                for (int i = 0, size = navPaths_.Count; i < size; ++i)
                {
                    var navPath = navPaths_[i];
                    var navSceneObj = navSceneObjs_[i];
                    navSceneObj.setColor(color);
                    // The existing scene object is re-pointed at the path and recolored rather
                    // than rebuilt.
                    navSceneObj.applyNavPath(navPath);
                }
            }
            // Resetting the timer shows the paths at full alpha again and makes the grid fade back
            // in.
            lastUpdate_ = 0.0f;
        }

        public void showPaths()
        {
            lastUpdate_ = 0f;
        }

        public NavGrid getGridRef()
        {
            return grid_;
        }

        public NavGrid getPreviewGridRef()
        {
            return previewGrid_;
        }

        public Base getBaseRef()
        {
            return base_;
        }

        public List<Vector2> getSpawnPoints()
        {
            // Returns a new list, so callers can change it without touching the map's spawn
            // points.
            List<Vector2> retPoints = new List<Vector2>(spawnPoints_);
            return retPoints;
        }

        /// <summary>
        /// Returns a clone of all the of the spawn point preview cells
        /// </summary>
        /// <returns>The spawn point preview cells.</returns>
        public List<NavGridCell> getSpawnPointPreviewCells()
        {
            List<NavGridCell> retCells = new List<NavGridCell>(spawnCells_);
            return retCells;
        }

        /// <summary>
        /// Gets a clone of the wave info saved off in the map data
        /// </summary>
        /// <returns>The wave infos.</returns>
        public List<WaveInfo> getWaveInfos()
        {
            // The copy comes from the map data's wave infos through ListUtil.Clone.
            return Util.ListUtil.Clone(mapDataRef_.waveInfos_) as List<WaveInfo>;
        }

        public List<Vector2> getMapObjectPositions(MapObjectType type)
        {
            var retval = new List<Vector2>();

            for (int i = 0, size = mapObjs_.Count; i < size; ++i)
            {
                var mapObj = mapObjs_[i];
                MapObjectType objType = mapObj.getType();
                // Results keep the order of mapObjs_; each entry is the object's average position.
                if (objType == type)
                {
                    Vector2 avgPos = mapObj.getAvgPos();
                    retval.Add(avgPos);
                }
            }
            return retval;
        }

        public int getNumberOfTowers()
        {
            return mapDataRef_.numbTowers_;
        }

        /// <summary>
        /// Gets the tower types from the PlayerStats if the map lets the player choose towers. 
        /// Otherwise, we will use a default set of towers.
        /// </summary>
        /// <returns>The tower types.</returns>
        public List<TowerType> getTowerTypes()
        {
            List<TowerType> towerTypes;
            if(mapDataRef_.canChooseTowers())
            {
                // When the player may not choose, the list holds six towers, the default of each
                // group in the fixed order shown.
                towerTypes = PlayerStats.Instance.getTowerTypes();
            }
            else
            {
                towerTypes = new List<TowerType>();
                
                towerTypes.Add(TowerTypeGroup.UTILITY.getDefaultType());
                towerTypes.Add(TowerTypeGroup.SLOWING.getDefaultType());
                towerTypes.Add(TowerTypeGroup.STATUS.getDefaultType());
                towerTypes.Add(TowerTypeGroup.RAPID.getDefaultType());
                towerTypes.Add(TowerTypeGroup.HEAVY.getDefaultType());
                towerTypes.Add(TowerTypeGroup.SPELL.getDefaultType());
            }

            return towerTypes;
        }

        public bool canBuildWorkers()
        {
            return mapDataRef_.canBuildWorkers_;
        }

        public int getStartWorkerCount()
        {
            return mapDataRef_.startWorkers_;
        }

        public bool canSpawnEnergy()
        {
            return mapDataRef_.canSpawnsEnergy_;
        }

        public bool canUpgrade()
        {
            return mapDataRef_.canUpgrade_;
        }

        public uint getStartingMinerals()
        {
            return mapDataRef_.startMinerals_;
        }

        public void buildWorker()
        {
            // With building disallowed, workers can only be added while fewer than startWorkers_ +
            // 1 exist; e.g. startWorkers_ 2 allows a third worker but not a fourth. When building
            // is allowed, there is no limit.
            if (workers_.Count < (mapDataRef_.startWorkers_ + 1) || mapDataRef_.canBuildWorkers_)
            {
                var newWorker = new Worker(base_);
                workers_.Add(newWorker);
                var ev = new EventWorkerBuilt();
                Game game = GameMgr.Instance.getGame();
                // EventWorkerBuilt is broadcast through GameMgr's game after the worker has been
                // added.
                game.broadcastEvent(ev);
            }

        }

        public void removeWorker(Worker worker)
        {
            int numWorker = workers_.IndexOf(worker);
            // Swap-removal moves the last worker into the removed slot, so worker order is not
            // kept.
            NavPathUtil.RemoveAtWithLastSwap(workers_, numWorker);
        }

        public MapType getMapType()
        {
            return mapDataRef_.getMapType();
        }

        public int getMapIndex()
        {
            return mapDataRef_.getMapIndex();
        }

        public MapId getMapId()
        {
            return mapDataRef_.getMapId();
        }

        /// <summary>
        /// Handles ending the game early (GIVE_UP or ESC).
        /// </summary>
        /// <param name="evnt">The game event.</param>
        private void onGameEnd(GameEvent evnt)
        {
            // Energy is collected first, then every worker dies, then the base runs its
            // end-of-game cleanup.
            collectEnergy();

            int size = workers_.Count;
            for (int i = 0; i < size; ++i)
            {
                var worker = workers_[i];
                worker.die();
            }

            base_.gameEndCleanUp();
        }

        /// <summary>
        /// Force-clicks all the energies, this will cause all 
        /// their charge to collect.
        /// </summary>
        public void collectEnergy()
        {
            int numEnergies = energies_.Count;
            for(int i = 0; i < numEnergies; ++i)
            {
                var energy = energies_[i];
                // Force-clicked energies stay in the list; update removes and frees them once they
                // report consumed_.
                energy.forceClick();
            }
        }

        public float getDistanceFromGoal(Vector2 pos)
        {
            // Points outside grid_ give -1 instead of a grid distance.
            if (grid_.isInBounds(pos))
            {
                return grid_.getDistanceFromGoal(pos);
            }

            return -1;
        }
        
        /// <summary>
        /// Creates energy of the given quantity at the spawn position,
        /// if the map allows spawning energy.
        /// </summary>
        public void createEnergy(Vector2 spawnPos, float qty)
        {
            if (mapDataRef_.canSpawnsEnergy_)
            {
                // New energy uses the live grid and the unbuffered grid box, and is added after
                // the existing energies.
                var newEnergies = Energy.CreateEnergy(spawnPos, qty, grid_, getGridDims());
                Util.ListUtil.Append(energies_, newEnergies);
            }
        }

        public override void free()
        {
            base.free();
            // Removes the resize listener first, so onResize cannot reach bgSceneObj_ after it is
            // freed below.
            ViewportType.COMBAT_AREA.removeResizeListener(onResize);
            
            if(gameRef_!=null)
            {
                // START_SPAWNING is removed here too, in case spawning never started and
                // onStartSpawning never removed itself.
                gameRef_.removeEventListener(GameEventType.START_SPAWNING.flag_,
                                             onStartSpawning);
                
                gameRef_.removeEventListener(GameEventType.GAME_END.flag_,
                                             onGameEnd);
            }

            ListUtil.ClearAndFree(navPaths_);
            // The spawn cells are only cleared, not freed.
            spawnCells_.Clear();
            ListUtil.ClearAndFree(decals_);
            ListUtil.ClearAndFree(doodads_);
            ListUtil.ClearAndFree(mapObjs_);
            ListUtil.ClearAndFree(navSceneObjs_);
            ListUtil.ClearAndFree(noWallObjs_);
            ListUtil.ClearAndFree(energies_);
            ListUtil.ClearAndFree(workers_);
            ListUtil.ClearAndFree(triggers_);
            base_.free();
            gridSceneObj_.free();
            bgSceneObj_.free();
            ragdollClick_.free();

            UiMgr uiMgr = GameMgr.Instance.getUiMgr();
            uiMgr.removeHoverListener(this);
        }

        #endregion Public interface
        #endregion Methods
    }
}
