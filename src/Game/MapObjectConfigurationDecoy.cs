/*
 * Sets up a decoy from a position string relative to the nav grid center. configure places a goal
 * object and a no-wall object at that position on the main grid, and on the preview grid if there
 * is one. It takes the collision shape from the single cell at the area center and adds a decoy
 * tower that MapObject updates each frame. getConfigData recovers the position from the first goal
 * object found, and the graphic getters hand out clones of one shared decoy graphic.
 */
using Collision;
using Gfx;
using Nav;
using Scene;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Game
{
    public class MapObjectConfigurationDecoy : MapObjectConfiguration
    {
        /// <summary>
        /// Scratch list shared by all getShape calls; each call fills it, passes it to the assembly
        /// and clears it before returning.
        /// </summary>
        private static readonly List<CollisionShape> Shapes = new List<CollisionShape>();

        /// <summary>
        /// Template built once in a very light grey; the getters return Clone() results and never
        /// hand out the template itself.
        /// </summary>
        private static readonly Graphic DecoyGfx = TowerShapeDecoy.CreateDecoyGfx(ColorUtil.VERY_LIGHT_GREY);

        public MapObjectConfigurationDecoy() : base(MapObjectConfigurationType.SINGLE)
        {
        }

        public override CollisionShape getShape(string buildData, NavGrid gridRef)
        {
            Vector2 gridCenter = gridRef.getCenter();
            Vector2 pos = Math.Vector2Util.FromString(buildData);
            // Build data is relative to the grid center; adding the center turns it into a grid
            // position.
            pos.x += gridCenter.x;
            pos.y += gridCenter.y;

            List<NavGridCell> cells = new List<NavGridCell>();
            gridRef.getCellsInArea(pos, NavGridCellObjectAreaType.ONE_BY_ONE, ref cells);
            for (int j = 0, count = cells.Count; j < count; ++j)
            {
                NavGridCell navGridCell = cells[j];
                CollisionShape shape = navGridCell.getCollisionShape();
                shape.setScale(0.999999f);
                MapObjectConfigurationDecoy.Shapes.Add(shape);
            }

            CollisionShape rtnVal = new CollisionShapeAssembly(MapObjectConfigurationDecoy.Shapes);
            MapObjectConfigurationDecoy.Shapes.Clear();
            return rtnVal;
        }

        public override void configure(MapObject mapObject, string buildData, StatMgr statMgrRef)
        {
            Vector2 gridCenter = mapObject.gridRef_.getCenter();
            Vector2 pos = Math.Vector2Util.FromString(buildData);
            pos.x += gridCenter.x;
            pos.y += gridCenter.y;

            // create goal object for gameplay
            NavGridGoalObject goalObj = mapObject.gridRef_.createGoalObject(pos, false);
            NavGridNoWallObject noWallObj = mapObject.gridRef_.createNoWallObject(pos);
            mapObject.freeables_.Add(goalObj);
            mapObject.freeables_.Add(noWallObj);

            // if there is a preview grid then configure it.
            if (mapObject.previewRef_ != null)
            {
                NavGridGoalObject previewGoalObj = mapObject.previewRef_.createGoalObject(pos, false);
                NavGridNoWallObject previewNoWallObj = mapObject.previewRef_.createNoWallObject(pos);
                mapObject.freeables_.Add(previewGoalObj);
                mapObject.freeables_.Add(previewNoWallObj);
            }

            // calculate shape and gfx for serialization
            pos = mapObject.gridRef_.getAreaCenter(pos, NavGridCellObjectAreaType.ONE_BY_ONE);
            // The shape comes from the cell at the ONE_BY_ONE area center rather than from the raw
            // parsed position.
            NavGridCell cell = mapObject.gridRef_.getCell(pos);
            mapObject.shape_ = cell.getCollisionShape();
            mapObject.shape_.setScale(0.999999f);

            // create tower in field
            TowerShape tower = new TowerShapeDecoy(pos, 0, Base.SHIELD_GREEN, ZGroup.TOWERS);
            // Added to updatables_, so MapObject.update drives it every frame and free releases
            // it.
            mapObject.updatables_.Add(tower);
        }

        public override string getConfigData(MapObject mapObject)
        {
            Vector2 pos = new Vector2();
            // The main grid's goal object is added before the preview one, so the first match is
            // the main grid's. If none is found, the zero vector is saved.
            for (int j = 0, count = mapObject.freeables_.Count; j < count; ++j)
            {
                IFreeable obj = mapObject.freeables_[j];
                if (obj is NavGridGoalObject)
                {
                    NavGridGoalObject rtnObj = obj as NavGridGoalObject;
                    pos = rtnObj.getPosition() - mapObject.gridRef_.getCenter();
                    break;
                }
            }

            string rtnVal = pos.ToString();
            return rtnVal;
        }

        public override Graphic getCursorGraphic(Vector2 pos)
        {
            Graphic rtnVal = MapObjectConfigurationDecoy.DecoyGfx.Clone() as Graphic;
            rtnVal.moveTo(pos);
            return rtnVal;
        }

        public override Graphic getOverlayGraphic(string buildData)
        {
            Vector2 pos = Math.Vector2Util.FromString(buildData);
            Graphic rtnVal = MapObjectConfigurationDecoy.DecoyGfx.Clone() as Graphic;
            rtnVal.moveTo(pos);
            return rtnVal;
        }

        public override Graphic getIconGraphic()
        {
            Graphic rtnVal = MapObjectConfigurationDecoy.DecoyGfx.Clone() as Graphic;
            return rtnVal;
        }
    }
}
