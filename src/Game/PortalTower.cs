/*
 * Builds and runs a tower made of two linked cells. The constructor snaps both requested positions
 * to grid cells and joins them with a teleport link in both the live and the preview nav grids. It
 * then creates, for each portal, one clickable object, one shape and one chip outline, plus one
 * overlay that covers both portals. A click on either portal goes through select or select2. These
 * share the selected_ flag, so only the first click while unselected opens the tower info, with
 * pos_ moved to the clicked portal. update drives both shapes and fades the overlay, canSell tests
 * the preview grid with the link removed, and free releases what the constructor made.
 */
using System.Collections.Generic;

using Gfx;
using Collision;
using Scene;
using Input;
using Sound;
using Math;
using Util;
using Limbo;
using Loading;
using Nav;

using UnityEngine;


namespace Game
{
    // A tower made of two linked portals placed on the battleground
    public class PortalTower : Tower
    {
        #region properties
        /// <summary>
        /// Half-width of the square anchor area around pos_. For example, a cell size of 32 gives
        /// ceil(12) = 12, so the square is 24 units wide and centred on whichever portal pos_ last
        /// pointed to.
        /// </summary>
        private static float ANCHOR_BOUNDS = Mathf.Ceil(Game.GRID_CELL_SIZE * .375f); // this shape is bigger than the others

        /// <summary>
        /// Centre of the grid cell holding the first portal, snapped from the constructor argument;
        /// buildPos_ keeps the unsnapped value.
        /// </summary>
        internal Vector2 firstPortal_;
        internal Vector2 secondPortal_;
        private Vector2 buildPos2_;
        /// <summary>
        /// Teleport link joining the two cells in the live grid; it is held until free.
        /// </summary>
        private NavGridTeleportLink navGridLink_; // how the tower oocupies space in the navGrid
        /// <summary>
        /// The same link in the preview grid; canSell frees and rebuilds it to test a sale.
        /// </summary>
        private NavGridTeleportLink previewLink_;
        private InteractiveObject interObj2_;
        private TowerShape shape2_;
        private ChipObject chipObj2_;
        #endregion properties

        #region init
        // Constructor
        // @brief : build a portal tower linking two cells
        // @param1 : placement of the first portal
        // @param2 : placement of the second portal
        // @param3 : reference to the tower manager
        public PortalTower(Vector2 firstPortal, Vector2 secondPortal, TowerMgr towerMgrRef)
        {
            towerMgrRef_ = towerMgrRef;
            buildPos_ = firstPortal;
            buildPos2_ = secondPortal;
            // Both links are built from the raw build positions, before those positions are
            // snapped to cell centres below.
            navGridLink_ = new NavGridTeleportLink(towerMgrRef.gridRef_, buildPos_, buildPos2_);
            previewLink_ = new NavGridTeleportLink(towerMgrRef.previewGridRef_, buildPos_, buildPos2_);

            NavGridCell firstCell = towerMgrRef.gridRef_.getCell(buildPos_);
            NavGridCell secondCell = towerMgrRef.gridRef_.getCell(buildPos2_);

            firstPortal_ = firstCell.getPosition();
            secondPortal_ = secondCell.getPosition();

            CollisionShape shape1 = firstCell.getCollisionShape();
            CollisionShape shape2 = secondCell.getCollisionShape();

            // Each portal gets its own clickable object over its cell's collision shape. The first
            // calls select and the second calls select2, so the callback knows which portal was
            // picked.
            interObj_ = new InteractiveObject(shape1, SceneType.COMBAT, ZGroup.DEFAULT, 0, InputGroup.GAMEPLAY.flag_, false, select);
            interObj2_ = new InteractiveObject(shape2, SceneType.COMBAT, ZGroup.DEFAULT, 0, InputGroup.GAMEPLAY.flag_, false, select2);

            InputMgr.Instance.addInteractiveObject(interObj_);
            InputMgr.Instance.addInteractiveObject(interObj2_);

            shape_ = TowerShapePortal.CreatePortalShape(firstPortal_, ZGroup.BASE_BOTTOM, true);
            shape2_ = TowerShapePortal.CreateSecondPortalShape(secondPortal_, ZGroup.BASE_BOTTOM, true);

            // display overlays
            Color towerColor = (shape_ as TowerShapePortal).getColor();

            // Half a cell, rounded up. With a 30-unit cell this gives 15, so each overlay square
            // and chip box is 30 units wide.
            float lineWidth = towerMgrRef_.gridRef_.getCellSize();
            lineWidth = Mathf.Ceil(lineWidth * 0.5f);

            Graphic gfx = new VectorArt(-lineWidth, lineWidth, -lineWidth, lineWidth, towerColor, 1f);
            Graphic gfx1 = gfx.Clone() as Graphic;

            gfx.moveTo(firstPortal_);
            gfx1.moveTo(secondPortal_);

            // One graphic holds both squares, so a single overlay object fades both portals
            // together.
            Graphic pairGfx = new Graphic(gfx, gfx1);

            overlay_ = new GraphicSceneObject(pairGfx, SceneType.COMBAT, ZGroup.TOWER_OVERLAYS);

            // The source graphics are freed only after overlay_ has been built from them.
            pairGfx.free();
            gfx.free();
            gfx1.free();

            SceneMgr.Instance.addSceneObject(overlay_);

            AABBox aabox = new AABBox(firstPortal_.x - lineWidth, firstPortal_.x + lineWidth, firstPortal_.y - lineWidth, firstPortal_.y + lineWidth);

            chipObj_ = ChipMgr.Instance.createChipObject(aabox, 7f, 1, towerColor, 1.67f, CHIP_LINE_SEG_LENGTH);

            // The same box is moved onto the second portal and reused for the second chip outline.
            aabox.moveTo(secondPortal_);

            chipObj2_ = ChipMgr.Instance.createChipObject(aabox, 7f, 1, towerColor, 1.67f, CHIP_LINE_SEG_LENGTH);

            if (sellable_)
            {
                chipObj_.pulse();
                chipObj2_.pulse();
            }

            // pos_ starts at the unsnapped first position; select and select2 later replace it
            // with a snapped portal centre.
            pos_ = firstPortal;
            lvl_ = 0;

            type_ = TowerType.PORTAL_TOWER;
            selected_ = false;
            currTime_ = 0f;
            lifeTime_ = 0f;
            buildTime_ = towerMgrRef.currTime_;
            wndPositions_ = WindowPositions.ANY_POSITION;

            // Registration comes last, once every field is set.
            towerMgrRef_.registerTower(this);
        }

        #endregion init

        #region updateAndDisplay
        // updates both portal shapes and fades the overlay in or out
        public override void update(float elapsedTime)
        {
            lifeTime_ += elapsedTime;
            currTime_ += elapsedTime;

            shape_.update(elapsedTime);
            shape2_.update(elapsedTime);

            // Each frame the overlay alpha rises by elapsed time over a fade constant while
            // selected, and falls otherwise. At 0 the overlay leaves the scene until select or
            // select2 adds it back.
            float alpha;
            if (selected_)
            {
                alpha = overlay_.getAlpha() + elapsedTime / FADE_OUT_TIME;
            }
            else
            {
                alpha = overlay_.getAlpha() - elapsedTime / FADE_IN_TIME;
                if (alpha <= 0f)
                {
                    alpha = 0f;
                    overlay_.removeFromScene();
                }
            }

            overlay_.setAlpha(alpha);
        }

        // check if the level upgrade conditions are met
        internal override void updateUpgradeStatus(Game gameRef, float elapsedTime)
        {
            // no upgrades for this tower
        }

        #endregion updateAndDisplay

        #region stuff
        /// <summary>
        /// Returns the two cells holding the portals, first then second, looked up from the snapped
        /// centres.
        /// </summary>
        internal override List<NavGridCell> getCells()
        {
            List<NavGridCell> result = new List<NavGridCell>();
            NavGridCell portal = towerMgrRef_.gridRef_.getCell(firstPortal_);
            result.Add(portal);

            portal = towerMgrRef_.gridRef_.getCell(secondPortal_);
            result.Add(portal);

            return result;
        }

        /// <summary>
        /// The box follows pos_, so it surrounds the portal clicked last, or the unsnapped first
        /// position before any click.
        /// </summary>
        public override AABBox getAnchorBounds()
        {
            return new AABBox(pos_.x - ANCHOR_BOUNDS, pos_.x + ANCHOR_BOUNDS, pos_.y - ANCHOR_BOUNDS, pos_.y + ANCHOR_BOUNDS);
        }
        #endregion stuff

        #region toolTip
        // shows the overlaps + options
        public override void select(bool playSound)
        {
            // Because the selected_ flag is shared, a click on either portal is ignored while the
            // tower is already selected.
            if (!selected_)
            {
                selected_ = true;

                UiMgr uiMgr = GameMgr.Instance.getUiMgr();

                if (uiId_ != null)
                {
                    uiMgr.clearInfo(uiId_);
                }

                if (!overlay_.inScene())
                {
                    SceneMgr.Instance.addSceneObject(overlay_);
                }
                
                // Anchors the tower info at the first portal.
                pos_ = firstPortal_;
                uiId_ = uiMgr.displayTowerInfo(this, wndPositions_);

                if (playSound)
                {
                    SoundObj buttonClick = GameMgr.GetButtonClickSnd();
                    SoundMgr.Instance.playSound(buttonClick, 100);
                }

                // Both outlines pulse, whichever portal was clicked.
                chipObj_.pulse();
                chipObj2_.pulse();
            }
        }

        /// <summary>
        /// Callback of the second portal's clickable object. It does the same steps as select but
        /// anchors the info at the second portal and always plays the click sound.
        /// </summary>
        public void select2()
        {
            if (!selected_)
            {
                selected_ = true;

                UiMgr uiMgr = GameMgr.Instance.getUiMgr();

                if (uiId_ != null)
                {
                    uiMgr.clearInfo(uiId_);
                }

                if (!overlay_.inScene())
                {
                    SceneMgr.Instance.addSceneObject(overlay_);
                }

                pos_ = secondPortal_;
                uiId_ = uiMgr.displayTowerInfo(this, wndPositions_);

                SoundObj buttonClick = GameMgr.GetButtonClickSnd();
                SoundMgr.Instance.playSound(buttonClick, 100);

                chipObj_.pulse();
                chipObj2_.pulse();
            }
        }

        // hides the options
        public override void unselect()
        {
            if (selected_)
            {
                selected_ = false;

                if (uiId_ != null)
                {
                    UiMgr uiMgr = GameMgr.Instance.getUiMgr();

                    uiMgr.clearInfo(uiId_);
                    uiId_ = null;
                }
            }
        }

        /// <summary>
        /// Removes the link from the preview grid and asks whether the grid is then walled. It
        /// rebuilds the link before returning, so the preview grid ends up linked again. outMsg is
        /// written only when the sale is refused.
        /// </summary>
        public override bool canSell(ref string outMsg)
        {
            previewLink_.free();

            bool walled = towerMgrRef_.previewGridRef_.isWalled();

            if (walled)
            {
                outMsg = "Can't sell tower, it would block the path!";
            }

            previewLink_ = new NavGridTeleportLink(towerMgrRef_.previewGridRef_, buildPos_, buildPos2_);

            return !walled;
        }
        #endregion toolTip

        public override bool collidesWithShape(CollisionShape shape)
        {
            bool result = statObj_.collidesWithShape(shape);
            return result;
        }

        #region destructor
        // free (remove from the scene, and destroy any non native object)
        public override void free()
        {
            // Unselects first, so any open tower info is cleared before the tower is unregistered.
            unselect();
            towerMgrRef_.unregisterTower(this);

            LimboMgr limbo = GameMgr.Instance.getLimboMgr();
            // When a limbo manager exists, both portal shapes are handed to it to fade over
            // FADE_OUT_TIME; otherwise they are freed at once.
            if (limbo != null)
            {
                limbo.sendFadableObj(shape_, FADE_OUT_TIME);
                limbo.sendFadableObj(shape2_, FADE_OUT_TIME);
            }
            else
            {
                shape_.free();
                shape2_.free();
            }

            overlay_.free();
            chipObj_.free();
            chipObj2_.free();
            interObj_.free();
            interObj2_.free();
            
            // Releases the teleport link from each grid.
            navGridLink_.free();
            previewLink_.free();
        }
        #endregion destructor
    }
}
