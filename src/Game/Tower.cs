/*
 * Places a tower on the navigation grid and owns everything attached to it. The full constructor
 * occupies cells on both the live and preview grids. It derives the tower's centre and collision
 * shape from those cells, creates the input, stat, chip, overlay and shape objects, registers with
 * TowerMgr, and finally hands the tower to the config for its level. update runs each frame to
 * fade the overlay and shape, refresh targets and drive shooters along the shape. select and
 * unselect toggle the overlays and info window, moveTo relocates every part in place, and free
 * releases them all after unselecting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Gfx;
using Limbo;
using Collision;
using Math;
using Nav;
using Util;
using Scene;
using Input;
using Sound;
using Range = Math.Range;

namespace Game {
    public class Tower : Collision.ICollidable, Util.IFreeable {
        /// <summary>
        /// Half-widths used by getAnchorBounds, growing by 0.375 cells per step of area size and
        /// rounded up. For a cell size of 32 they are 12, 24 and 36.
        /// </summary>
        private static Dictionary<NavGridCellObjectAreaType, float> AnchorBorders = CreateAnchorBorders();
        private static Dictionary<NavGridCellObjectAreaType, float> CreateAnchorBorders()
        {
            Dictionary<NavGridCellObjectAreaType, float> newList = new Dictionary<NavGridCellObjectAreaType, float>();
            float leTempStorage = Mathf.Ceil(Game.GRID_CELL_SIZE * 0.375f);
            newList.Add(NavGridCellObjectAreaType.ONE_BY_ONE, leTempStorage );
            leTempStorage = Mathf.Ceil(Game.GRID_CELL_SIZE * 0.75f);
            newList.Add(NavGridCellObjectAreaType.TWO_BY_TWO, leTempStorage);
            leTempStorage = Mathf.Ceil(Game.GRID_CELL_SIZE * 1.125f);
            newList.Add(NavGridCellObjectAreaType.THREE_BY_THREE, leTempStorage);
            return newList;
        }

        public static readonly float FADE_IN_TIME = .75f;
        public static readonly float FADE_OUT_TIME = .25f;
        
        /// <summary>
        /// Range handed to each chip object created for the tower, both at construction and when
        /// moveTo rebuilds the chip.
        /// </summary>
        protected static readonly Range CHIP_LINE_SEG_LENGTH = new Range(25.0f, 75.0f);

        protected TowerMgr towerMgrRef_;
        protected List<Gfx.GraphicSceneObject> overlayObjs_ = new List<Gfx.GraphicSceneObject>();

        internal Vector2 pos_;
        internal Nav.NavGridCellObject navGridObj_;
        internal Nav.NavGridCellObject previewObj_;
        protected Input.InteractiveObject interObj_;
        protected ArrowUpgrade upgradeArrow_;
        protected Gfx.GraphicSceneObject overlay_;
        protected Gfx.GraphicSceneObject towerBase_;
        protected UiId uiId_;

        internal int lvl_;
        internal TowerType type_;
        internal WindowPositions wndPositions_;
        internal StatObject statObj_;
        internal Vector2 buildPos_;
        
        internal float currTime_;
        internal List<Shooter> shooters_ = new List<Shooter>();
        internal List<Targeter> targeters_ = new List<Targeter>();
        protected List<Shield> shields_ = new List<Shield>();
        internal TowerShape shape_;
        internal float lifeTime_;
        internal float buildTime_;

        protected bool selected_;

        protected ChipObject chipObj_;
        protected bool sellable_;

        /// <summary>
        /// Shared scratch lists: Shapes gathers the cells' collision shapes while an assembly is
        /// built and is cleared right after, and Cells holds the moved cell list inside moveTo.
        /// </summary>
        private static List<NavGridCell> Cells = new List<NavGridCell>();
        private static List<Collision.CollisionShape> Shapes = new List<Collision.CollisionShape>();
        /// <summary>
        /// Cache of template graphics, keyed by area type and colour for select overlays or by area
        /// type alone for tower bases. Entries are cloned before use and are never removed.
        /// </summary>
        private static Dictionary<double, Gfx.Graphic> SelectGfxs = new Dictionary<double, Gfx.Graphic>(); 

        /// <summary>
        /// Parameterless constructor for subclasses. It only marks the tower sellable and leaves
        /// all other setup to the subclass.
        /// </summary>
        protected Tower() {
            sellable_ = true;
        }

        /// <summary>
        /// Builds a level 0 tower with no window preference and no previous tower.
        /// </summary>
        public Tower(
            Vector2 pos,
            TowerMgr towerMgrRef,
            TowerType type,
            bool sellable) : this(pos, towerMgrRef, type, 0, null, null, sellable) {}

        public Tower(Vector2 pos, 
                     TowerMgr towerMgrRef, 
                     TowerType type, 
                     int lvl)
            : this(pos, towerMgrRef, type, lvl, null, null, true) { }

        public Tower(Vector2 pos, 
                     TowerMgr towerMgrRef, 
                     TowerType type, 
                     int lvl,
                     WindowPositions wndPositions) 
            : this(pos, towerMgrRef, type, lvl, wndPositions, null, true) { }

        /// <summary>
        /// Takes the sellability from prevTower, so prevTower must not be null for this overload.
        /// </summary>
        public Tower(Vector2 pos, 
                     TowerMgr towerMgrRef, 
                     TowerType type, 
                     int lvl,
                     WindowPositions wndPositions, 
                     Tower prevTower)
            : this (pos, towerMgrRef, type, lvl, wndPositions, prevTower, prevTower.isSellable()) {}
            
        
        /// <summary>
        /// Full constructor that the others chain into. Order matters: grid objects come first
        /// because the centre position and collision shape come from their cells, and the level
        /// config runs last so it sees a fully built, registered tower.
        /// </summary>
        public Tower(Vector2 pos, 
                     TowerMgr towerMgrRef, 
                     TowerType type, 
                     int lvl,
                     WindowPositions wndPositions, 
                     Tower prevTower,
                     bool sellable) {
            lvl_ = lvl;
            type_ = type;
            towerMgrRef_ = towerMgrRef;
            sellable_ = sellable;
            // A null window preference means the info window may be placed anywhere.
            if (wndPositions == null ) {
                wndPositions = WindowPositions.ANY_POSITION;
            }
            wndPositions_ = wndPositions;

            // get build position
            buildPos_.x = pos.x;
            buildPos_.y = pos.y;
            // Obstacle towers pass two extra 1000f arguments to their grid areas, while
            // non-obstacle towers use the defaults. Every tower occupies both the live grid and
            // the preview grid.
            if (type.obstacle_) {
                // Create Nav Grid and format it
                navGridObj_ = new NavGridCellObjectArea(towerMgrRef_.gridRef_, buildPos_, type.gridShape_, 1000f, 1000f);
                previewObj_ = new NavGridCellObjectArea(towerMgrRef_.previewGridRef_, buildPos_, type.gridShape_, 1000f, 1000f);
            }
            else {
                navGridObj_ = new NavGridCellObjectArea(towerMgrRef_.gridRef_, buildPos_, type.gridShape_);               
                previewObj_ = new NavGridCellObjectArea(towerMgrRef_.previewGridRef_, buildPos_, type.gridShape_);
            }

            List<NavGridCell> cells = navGridObj_.getCells();

            // pos_ is the centre of the occupied area, while buildPos_ keeps the position passed
            // in.
            pos_ = towerMgrRef_.gridRef_.getAreaCenter(buildPos_, type.gridShape_);

            int listSize = cells.Count;
            for (int i = 0; i < listSize; i++) {
                NavGridCell cell = cells[i];
                Shapes.Add(cell.getCollisionShape());
            }

            float cellSize = towerMgrRef_.gridRef_.getCellSize();

            // One assembled shape is shared by the input object and the stat object, so clicks and
            // stat queries use the same footprint.
            Collision.CollisionShape shape = new Collision.CollisionShapeAssembly(Shapes);
            // Clicking the tower calls the parameterless select, which plays the click sound.
            interObj_ = new InteractiveObject(
                    shape,
                    SceneType.COMBAT,
                    ZGroup.DEFAULT,
                    0,
                    InputGroup.GAMEPLAY.flag_,
                    false,
                    (System.Action)this.select);
            InputMgr.Instance.addInteractiveObject(interObj_);
            // Create Stat Obj
            statObj_ = new StatObject(Team.ALLY, shape);
            StatMgr statMgr = GameMgr.Instance.getStatMgr();
            statMgr.addStatObject(statObj_);
            Shapes.Clear(); // gotta clear or else it will take up precious memory
            // The upgrade arrow sits at pos_ plus Vector2Util.ONE scaled by half a cell.
            Vector2 upgradeArrowPos = pos_ + (Vector2Util.ONE * (cellSize * 0.5f));
            upgradeArrow_ = new ArrowUpgrade(upgradeArrowPos, SceneType.COMBAT);

            selected_ = false;
            lifeTime_ = 0.0f;
            currTime_ = 0.0f;
            // buildTime_ records the manager's clock at construction.
            buildTime_ = towerMgrRef.currTime_;

            // Only obstacle towers get a base graphic, drawn on the shadow layer.
            if (type.obstacle_) {
                Gfx.Graphic towerBaseGfx = GetTowerBase(type.gridShape_);
                towerBase_ = new GraphicSceneObject(towerBaseGfx, SceneType.COMBAT, pos_, ZGroup.TOWERS_SHADOW);
                SceneMgr.Instance.addSceneObject(towerBase_);
            }
            

            // The chip box extends the base half-size on each side of pos_. For a 2x2 tower with a
            // cell size of 32 the half-size is 26, giving a 52 by 52 box.
            float towerChipSize = GetTowerBaseSize(type.gridShape_);
            
            AABBox chipBounds = new AABBox(
                pos_.x - towerChipSize,
                pos_.x + towerChipSize,
                pos_.y - towerChipSize,
                pos_.y + towerChipSize);

            chipObj_ = ChipMgr.Instance.createChipObject(
                chipBounds,
                7.0f,
                1,
                type.color_,
                1.67f,
                CHIP_LINE_SEG_LENGTH);
            // A sellable tower's chip pulses when it appears.
            if (sellable) {
                chipObj_.pulse();
            }

            Gfx.Graphic selectedArt = GetSelectOverlay(type.gridShape_, type.color_);
            overlay_ = new GraphicSceneObject(selectedArt, SceneType.COMBAT, pos_, ZGroup.TOWERS_SHADOW);
            SceneMgr.Instance.addSceneObject(overlay_);
            selectedArt.free(); 

            // Caltrop towers draw their shape on the particle layer rather than the tower layer.
            if (type == TowerType.CALTROP_TOWER) {
                shape_ = type.shapeBlueprint_.createTowerShape(pos_, lvl, ZGroup.PARTICLES);
            }
            else {
                shape_ = type.shapeBlueprint_.createTowerShape(pos_, lvl, ZGroup.TOWERS);
            }
           

            // invisible at start
            shape_.setAlpha(0.0f);

            towerMgrRef_.registerTower(this);

            // The config for the current level finishes setup and receives the previous tower,
            // which is null unless this tower replaces one.
            type.configs_[lvl].configure(this, prevTower);
        }

        /// <summary>
        /// Returns a clone of a cached square overlay in the tower colour at 0.85 alpha, so the
        /// caller owns its copy. The key multiplies the area type value by uint.MaxValue and adds
        /// the colour's ARGB, so each type and colour pair has its own template.
        /// </summary>
        private static Gfx.Graphic GetSelectOverlay(NavGridCellObjectAreaType gridAreaType, Color color)
        {
            // encode the hash to double, since the max bit require for the key is well over 64 bits
            Gfx.Graphic selectedGfx;
            double key = gridAreaType.val_ * ((long)uint.MaxValue) + ((long)ColorUtil.ToARGB(color));
            if (SelectGfxs.ContainsKey(key))
            {
                selectedGfx = SelectGfxs[key];
            }
            else
            {
                // Half-sizes match GetTowerBaseSize. For a cell size of 32 they are 16 for 1x1, 26
                // for 2x2 (25.6 rounded up) and 38 for 3x3 ((48 - 1) * 0.8 = 37.6 rounded up).
                int graphicSize;
                if (gridAreaType == NavGridCellObjectAreaType.ONE_BY_ONE)
                {
                    graphicSize = Mathf.CeilToInt(Game.GRID_CELL_SIZE * 0.5f);
                }
                else if (gridAreaType == NavGridCellObjectAreaType.TWO_BY_TWO)
                {
                    graphicSize = Mathf.CeilToInt(Game.GRID_CELL_SIZE * 0.8f);
                }
                else {
                    graphicSize = Mathf.CeilToInt(((Game.GRID_CELL_SIZE * 1.5f) - 1) * 0.8f);
                }
                selectedGfx = new VectorArt(-graphicSize, graphicSize, -graphicSize, graphicSize, ColorUtil.CreateColor(color, 0.85f), 1f);
                SelectGfxs.Add(key, selectedGfx);
            }
            selectedGfx = selectedGfx.Clone() as Gfx.Graphic;
            return selectedGfx;
        }

        /// <summary>
        /// Returns a clone of a cached base square in Shield.DEAD_SHIELD_COLOR. Its key depends
        /// only on the area type.
        /// </summary>
        private static Gfx.Graphic GetTowerBase(NavGridCellObjectAreaType gridAreaType)
        {
            // encode the hash to double, since the max bit require for the key is well over 64 bits
            Gfx.Graphic baseGfx;
            
            double key = gridAreaType.val_ * ((long)uint.MaxValue) * Util.CustomEnum<NavGridCellObjectAreaType>.SIZE.val_;
            if (SelectGfxs.ContainsKey(key))
            {
                baseGfx = SelectGfxs[key];
            }
            else
            {
                int graphicSize = GetTowerBaseSize(gridAreaType);
                baseGfx = new VectorArt(-graphicSize, graphicSize, -graphicSize, graphicSize, Shield.DEAD_SHIELD_COLOR, 1f);
                SelectGfxs.Add(key, baseGfx);
            }
            baseGfx = baseGfx.Clone() as Gfx.Graphic;
            return baseGfx;
        }

        /// <summary>
        /// Half-size of the base square, also used as the half-size of the chip bounds in the
        /// constructor and in moveTo.
        /// </summary>
        private static int GetTowerBaseSize(NavGridCellObjectAreaType gridAreaType)
        {
            int graphicSize;
            if (gridAreaType == NavGridCellObjectAreaType.ONE_BY_ONE)
            {
                graphicSize = Mathf.CeilToInt(Game.GRID_CELL_SIZE * 0.5f);
            } else if (gridAreaType == NavGridCellObjectAreaType.TWO_BY_TWO)
            {
                graphicSize = Mathf.CeilToInt(Game.GRID_CELL_SIZE * .8f);
            }
            else {
                graphicSize = Mathf.CeilToInt(((Game.GRID_CELL_SIZE * 1.5f) - 1) * 0.8f);
            }
            return graphicSize;
        }

        public int getLvl() {
            return lvl_;
        }

        public bool isSellable() {
            return sellable_;
        }

        internal virtual List<NavGridCell> getCells() {
            return navGridObj_.getCells();
        }

        /// <summary>
        /// Advances the tower's clocks, fades the selection overlay, refreshes targets, runs the
        /// shape at a speed scaled by attack speed, then moves each shooter along the shape before
        /// updating it.
        /// </summary>
        public virtual void update(float elapsedTime) {
            lifeTime_ += elapsedTime;

            currTime_ += elapsedTime;

            float overlayAlpha;
            // While selected, the overlay gains elapsedTime / FADE_OUT_TIME alpha per frame.
            // Otherwise it loses elapsedTime / FADE_IN_TIME, and once it reaches zero it leaves
            // the scene until select adds it back.
            if (selected_) {
                overlayAlpha = overlay_.getAlpha() + (elapsedTime / FADE_OUT_TIME);
                overlay_.setAlpha(overlayAlpha);
            }
            else { 
                overlayAlpha = overlay_.getAlpha() - (elapsedTime / FADE_IN_TIME);
                if (overlayAlpha <= 0.0f) {
                    overlayAlpha = 0.0f;
                    overlay_.removeFromScene();
                }
                overlay_.setAlpha(overlayAlpha);
            }

            // The tower shape fades in from construction: lifeTime_ / 0.75 reaches 1 after 0.75
            // seconds.
            float towerAlpha = lifeTime_ / FADE_IN_TIME;

            int listSize = targeters_.Count;
            for (int i = 0; i < listSize; i++) {
                Targeter targeter = targeters_[i];
                targeter.updateTarget(statObj_);
            }

            // Apply attack speed to the shape
            float attackSpeedMod = statObj_.getValue(StatType.ATK_SPD);
            // Make the speed increases hit harder and the slows not hit as hard
            attackSpeedMod = attackSpeedMod - 1.0f;
            // The stat's distance from 1 is scaled by 1.5. An ATK_SPD of 1.2 becomes 1.3, and a
            // value of exactly 1 is left unchanged.
            attackSpeedMod = attackSpeedMod * 1.5f;
            attackSpeedMod += 1.0f;
            attackSpeedMod = attackSpeedMod * elapsedTime; // With taking into account the elapsedTime
            shape_.update(attackSpeedMod);

            shape_.setAlpha(towerAlpha);

            // update the fire points
            listSize = shooters_.Count;
            for (int i = 0; i < listSize; i++) {
                Shooter shooter = shooters_[i];
                // Each fire point travels 20 along the shape per second of currTime_, and shooters
                // are spaced evenly along it. With three shooters they sit a third of the shape
                // length apart.
                Vector2 firePoint = shape_.getPosOnShape((currTime_ * 20.0f) + (shape_.getShapeLength() * i / listSize));
                shooter.moveTo(firePoint);
                shooter.update(elapsedTime, statObj_);
            }
        }

        public Collision.CollisionShape getCollisionShape() {
            Collision.CollisionShape shape = statObj_.getShape();
            return shape;
        }

        /// <summary>
        /// Levels are zero-based, so an upgrade exists only below levelCount_ - 1. The arrow is
        /// shown when the game can pay the minerals of the next level's cost.
        /// </summary>
        internal virtual void updateUpgradeStatus(Game gameRef, float elapsedTime) {
            bool canUpgrade = false;
            if(lvl_ < type_.levelCount_ - 1) {
                TowerCost cost = type_.costs_[lvl_ + 1];
                canUpgrade = gameRef.canPay(cost.minerals_);
            }

            if (canUpgrade) {
                upgradeArrow_.activate();
            }
            else {
                upgradeArrow_.deactivate();
            }
            upgradeArrow_.update(elapsedTime);
        }

        public void select() {
            select(true);
        }

        /// <summary>
        /// Does nothing if the tower is already selected. Otherwise it clears any leftover info
        /// panel, fetches the overlays of the current level's config, brings the fading overlay
        /// back into the scene and opens the info window.
        /// </summary>
        public virtual void select(bool playSnd) {
            if (!selected_) {
                selected_ = true;
                UiMgr uiMgr = GameMgr.Instance.getUiMgr();
                if (uiId_ != null) {
                    uiMgr.clearInfo(uiId_);
                }
                overlayObjs_ = type_.configs_[lvl_].getTowerOverlays(this, statObj_);
                if (!overlay_.inScene()) {
                    SceneMgr.Instance.addSceneObject(overlay_);
                }

                int listSize = overlayObjs_.Count;
                for (int i = 0; i < listSize; i++) {
                    GraphicSceneObject overlayObj = overlayObjs_[i];
                    SceneMgr.Instance.addSceneObject(overlayObj);
                }
                // With no fixed preference the window position is passed by ref, so
                // displayTowerInfo can write a position back into wndPositions_ for later
                // selections to reuse.
                if (wndPositions_ == WindowPositions.ANY_POSITION) {
                    uiId_ = uiMgr.displayTowerInfo(this, wndPositions_, ref wndPositions_);
                } 
                else {
                    uiId_ = uiMgr.displayTowerInfo(this, wndPositions_);
                }
                
                if (playSnd) {
                    SoundObj buttonSnd = GameMgr.GetButtonClickSnd();
                    SoundMgr.Instance.playSound(buttonSnd, 100);
                }
                if (chipObj_ != null) {
                    chipObj_.pulse();
                }
            }
        }

        /// <summary>
        /// Frees the per-selection overlays and closes the info window. The main overlay_ is kept
        /// and faded out by update.
        /// </summary>
        public virtual void unselect() {
            if (selected_) {
                selected_ = false;

                ListUtil.ClearAndFree<GraphicSceneObject>(overlayObjs_);

                if (uiId_ != null) {
                    UiMgr uiMgr = GameMgr.Instance.getUiMgr();
                    uiMgr.clearInfo(uiId_);
                    uiId_ = null;
                }
            }
        }

        public Vector2 getPosition() {
            return pos_;
        }

        /// <summary>
        /// Relocates the tower in place. It unregisters from the manager, moves both grid areas,
        /// shifts every attached object by the change in centre, rebuilds the chip and collision
        /// shape, then registers again.
        /// </summary>
        public void moveTo(Vector2 pos) {
            // Unregister from towerMgr
            towerMgrRef_.unregisterTower(this);

            // Resetting the preference lets the next selection choose a new window position for
            // the new location.
            wndPositions_ = WindowPositions.ANY_POSITION;

            // Set the new position
            buildPos_ = pos;

            // Move logical positions immediately
            navGridObj_.moveTo(pos);
            previewObj_.moveTo(pos);
            Cells = navGridObj_.getCells();

            Vector2 oldPos = pos_;
            pos_ = towerMgrRef_.gridRef_.getAreaCenter(buildPos_, type_.gridShape_);
            // oldPos now holds the displacement: moving the centre from (100, 100) to (132, 100)
            // gives (32, 0). That displacement is applied to targeters, shooters, shields and the
            // base.
            oldPos = pos_ - oldPos;

            int listSize = targeters_.Count;
            // Move targeter and shooters
            for (int i = 0; i < listSize; i++) {
                Targeter targeter = targeters_[i];
                targeter.move(oldPos);
            }
            listSize = shooters_.Count;
            for (int i = 0; i < listSize; i++) {
                Shooter shooter = shooters_[i];
                shooter.move(oldPos);
            }

            listSize = shields_.Count;
            for (int i = 0; i < listSize; i++) {
                Shield shield = shields_[i];
                shield.move(oldPos);
            }

            if (towerBase_ != null) {
                towerBase_.move(oldPos);
            }

            // The chip is rebuilt around the new centre rather than moved, and it pulses whether
            // or not the tower is sellable.
            if (chipObj_ != null) {
                // Release the chipobj
                chipObj_.free();

                // Create a new chipObj
                float towerChipSize = GetTowerBaseSize(type_.gridShape_);

                AABBox chipBounds = new AABBox(
                    pos_.x - towerChipSize,
                    pos_.x + towerChipSize,
                    pos_.y - towerChipSize,
                    pos_.y + towerChipSize);

                chipObj_ = ChipMgr.Instance.createChipObject(
                    chipBounds,
                    7.0f,
                    1,
                    type_.color_,
                    1.67f,
                    CHIP_LINE_SEG_LENGTH);
                chipObj_.pulse();
            }

            listSize = Cells.Count;
            for (int i = 0; i < listSize; i++) {
                NavGridCell cell = Cells[i];
                Shapes.Add(cell.getCollisionShape());
            }
            Cells.Clear();

            float cellSize = towerMgrRef_.gridRef_.getCellSize();

            // The new assembly replaces the shape in both the input and stat objects, so they keep
            // sharing one footprint.
            Collision.CollisionShape shape = new Collision.CollisionShapeAssembly(Shapes);
            interObj_.setShape(shape);
            statObj_.setShape(shape);
            Shapes.Clear(); // gotta clear or else it will take up precious memory

            overlay_.moveTo(pos_);
            Vector2 upgradeArrowPos = pos_ + (Vector2Util.ONE * (cellSize * 0.5f));
            upgradeArrow_.moveTo(upgradeArrowPos);
            shape_.moveTo(pos_);

            towerMgrRef_.registerTower(this);
        }

        /// <summary>
        /// Returns a clone, so callers can change the copy without affecting the tower's own shape.
        /// </summary>
        public TowerShape getTowerShape() {
            TowerShape towerShape = shape_.Clone() as TowerShape;
            return towerShape;
        }

        public void setTowerShapeSettings(bool rotate, bool followShape) {
            shape_.setRotate(rotate);
            shape_.setFollowShape(followShape);
            // Resetting currTime_ restarts the fire points from the start of the shape.
            currTime_ = 0.0f;
        }

        /// <summary>
        /// Bounds shrink inward to whole values. A 1x1 tower at (100.5, 50) with a border of 12
        /// spans x from 89 (ceil 88.5) to 112 (floor 112.5) and y from 38 to 62.
        /// </summary>
        public virtual AABBox getAnchorBounds() {
            float anchorBorder = AnchorBorders[type_.gridShape_];
            return new AABBox(
                Mathf.Ceil(pos_.x - anchorBorder),
                Mathf.Floor(pos_.x + anchorBorder),
                Mathf.Ceil(pos_.y - anchorBorder),
                Mathf.Floor(pos_.y + anchorBorder));
        }

        public TowerType getTowerType() {
            return type_;
        }

        /// <summary>
        /// Removing the tower from the preview grid also unregisters it from the manager, and
        /// enablePreviewObstacle reverses both.
        /// </summary>
        public void disablePreviewObstacle() {
            previewObj_.disable();
            towerMgrRef_.unregisterTower(this);
        }

        public void enablePreviewObstacle() {
            previewObj_.enable();
            towerMgrRef_.registerTower(this);
        }

        public virtual bool collidesWithShape(Collision.CollisionShape shape) {
            bool collides = statObj_.collidesWithShape(shape);
            return collides;
        }

        /// <summary>
        /// Checks whether selling would block the path by briefly removing the tower from the
        /// preview grid and asking whether the grid is then walled. The obstacle is restored before
        /// returning. outMsg is written only when the path would be blocked, and unsellable towers
        /// return false without a message.
        /// </summary>
        public virtual bool canSell(ref string outMsg) {
            if (sellable_) {
                previewObj_.disable();
                bool pathBlocks = towerMgrRef_.previewGridRef_.isWalled();
                if (pathBlocks) {
                    outMsg = "Can't sell tower as it would block the path!";
                }
                previewObj_.enable();
                return (!pathBlocks);
            }
            return false;
        }

        public void selfDestruct() {
            towerMgrRef_.destroyTower(this);
        }

        /// <summary>
        /// Unselecting comes first so the selection overlays and info window are released before
        /// the objects they use are freed.
        /// </summary>
        public virtual void free() {
            unselect();

            towerMgrRef_.unregisterTower(this);

            Limbo.LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
            // When a limbo manager exists, the shape is handed over to fade out over
            // FADE_OUT_TIME; otherwise it is freed immediately.
            if (limboMgr != null) {
                limboMgr.sendFadableObj(shape_, Tower.FADE_OUT_TIME);
            }
            else {
                shape_.free();
            }
            
            if (chipObj_ != null) {
                chipObj_.free();
                chipObj_ = null;
            }
            statObj_.free();
            overlay_.free();
            interObj_.free();
            upgradeArrow_.free();
            navGridObj_.free();
            previewObj_.free();
            if (towerBase_ != null) {
                towerBase_.free();
                towerBase_ = null;
            }
        

            ListUtil.ClearAndFree<Shield>(shields_);
            ListUtil.ClearAndFree<Shooter>(shooters_);
            ListUtil.ClearAndFree<Targeter>(targeters_);
        }
    }
}
