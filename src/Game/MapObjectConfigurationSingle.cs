/*
 * Sets up an object that occupies a block of nav grid cells of a configured area type, read from a
 * position string relative to the grid center. configure registers a weighted cell-area object on
 * the main grid and, if present, the preview grid, and derives the collision shape from the area's
 * cell shapes. It then places the configured graphic at the area center and can add a ragdoll
 * obstacle. getConfigData recovers the position from the first area object, and the graphic
 * getters return clones of the configured graphic.
 */
using Collision;
using Gfx;
using Math;
using Nav;
using Ragdoll;
using Scene;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Game
{
    public class MapObjectConfigurationSingle : MapObjectConfiguration
    {
        /// <summary>
        /// Shared template. Each configured object's scene object is built from it directly, while
        /// the cursor, overlay and icon getters return clones.
        /// </summary>
        private Graphic gfx_;
        private bool ragdoll_;
        private float weight_;
        private float weightMul_;
        private NavGridCellObjectAreaType gridArea_;

        /// <summary>
        /// Shorter form with ragdoll turned off.
        /// </summary>
        public MapObjectConfigurationSingle(Graphic graphic, NavGridCellObjectAreaType gridArea, float weight, float weightMul) : this(graphic, gridArea, weight, weightMul, false)
        {
        }

        public MapObjectConfigurationSingle(Graphic graphic, NavGridCellObjectAreaType gridArea, float weight, float weightMul, bool ragdoll) : base(MapObjectConfigurationType.SINGLE)
        {
            this.gfx_ = graphic;
            this.gridArea_ = gridArea;
            this.ragdoll_ = ragdoll;
            this.weight_ = weight;
            this.weightMul_ = weightMul;
        }

        public override CollisionShape getShape(string buildData, NavGrid gridRef)
        {
            Vector2 gridCenter = gridRef.getCenter();
            Vector2 pos = Vector2Util.FromString(buildData);
            pos.x += gridCenter.x;
            pos.y += gridCenter.y;

            List<NavGridCell> cells = new List<NavGridCell>();
            // Collects the cells covered by gridArea_ at pos; the assembly combines all their
            // shapes, each shrunk by 0.999999.
            gridRef.getCellsInArea(pos, this.gridArea_, ref cells);
            List<CollisionShape> shapes = new List<CollisionShape>();
            for (int j = 0, count = cells.Count; j < count; ++j)
            {
                NavGridCell navGridCell = cells[j];
                CollisionShape shape = navGridCell.getCollisionShape();
                shape.setScale(0.999999f);
                shapes.Add(shape);
            }

            CollisionShape rtnVal = new CollisionShapeAssembly(shapes);
            return rtnVal;
        }

        public override void configure(MapObject mapObject, string buildData, StatMgr statMgrRef)
        {
            Vector2 gridCenter = mapObject.gridRef_.getCenter();
            Vector2 pos = Vector2Util.FromString(buildData);
            pos.x += gridCenter.x;
            pos.y += gridCenter.y;

            // Tangible types get 0 as the scene object's final argument; all others get 100.
            bool isTangible = mapObject.type_.isTangeable();
            // create object for gameplay
            NavGridCellObjectArea areaObj = new NavGridCellObjectArea(mapObject.gridRef_, pos, this.gridArea_, this.weight_, this.weightMul_);
            mapObject.freeables_.Add(areaObj);

            // calculate shape and gfx for serialization
            pos = mapObject.gridRef_.getAreaCenter(pos, this.gridArea_);
            // From here pos is the area center, used for the fallback circle, the preview area
            // object and the graphic. The main area object was built with the unadjusted position.
            List<CollisionShape> shapes = areaObj.getCollisionShapes();
            // Zero cells give a circle of radius 7 at the area center, one cell uses its shape
            // directly, and several cells are combined into an assembly.
            if (shapes.Count == 0)
            {
                mapObject.shape_ = new CollisionCircle(pos, 7.0f);
                mapObject.shape_.setScale(0.999999f);
            }
            else if (shapes.Count == 1)
            {
                mapObject.shape_ = shapes[0];
                mapObject.shape_.setScale(0.999999f);
            }
            else
            {
                for (int j = 0, count = shapes.Count; j < count; ++j)
                {
                    CollisionShape shape = shapes[j];
                    shape.setScale(0.999999f);
                }
                mapObject.shape_ = new CollisionShapeAssembly(shapes);
            }

            // if there is a preview grid then configure it.
            if (mapObject.previewRef_ != null)
            {
                NavGridCellObjectArea previewAreaObj = new NavGridCellObjectArea(mapObject.previewRef_, pos, this.gridArea_, this.weight_, this.weightMul_);
                mapObject.freeables_.Add(previewAreaObj);
            }

            mapObject.gfxObj_ = new GraphicSceneObject(gfx_, SceneType.COMBAT, pos, ZGroup.TOWERS_SHADOW, isTangible ? 0 : 100);
            // Border obstacles are added to the scene only when the area center is inside the
            // ragdoll bounds; all other types are always added.
            if (mapObject.type_ != MapObjectType.BORDER_OBSTACLE || RagdollMgr.Instance.insideBounds(pos))
            {
                SceneMgr.Instance.addSceneObject(mapObject.gfxObj_);
            }

            // The obstacle uses the bounding box of shape_, so for the fallback circle it is the
            // circle's bounds.
            if (this.ragdoll_)
            {
                AABBox box = mapObject.shape_.getBounds();
                if (RagdollMgr.Instance.collidesWithBounds(box))
                {
                    RagdollObstacle obs = RagdollMgr.Instance.createRagdollObstacle(box);
                    mapObject.freeables_.Add(obs);
                }
            }
        }

        /// <summary>
        /// Saves the position of the first area object found, relative to the grid center, or the
        /// zero vector when there is none.
        /// </summary>
        public override string getConfigData(MapObject mapObject)
        {
            Vector2 pos = new Vector2();
            for (int j = 0, count = mapObject.freeables_.Count; j < count; ++j)
            {
                IFreeable obj = mapObject.freeables_[j];
                if (obj is NavGridCellObjectArea)
                {
                    NavGridCellObjectArea rtnObj = obj as NavGridCellObjectArea;
                    pos = rtnObj.getPosition() - mapObject.gridRef_.getCenter();
                    break;
                }
            }

            string rtnVal = pos.ToString();
            return rtnVal;
        }

        public override Graphic getCursorGraphic(Vector2 pos)
        {
            Graphic rtnVal = this.gfx_.Clone() as Graphic;
            rtnVal.moveTo(pos);
            return rtnVal;
        }

        public override Graphic getOverlayGraphic(string buildData)
        {
            Vector2 pos = Vector2Util.FromString(buildData);
            Graphic rtnVal = this.gfx_.Clone() as Graphic;
            rtnVal.moveTo(pos);
            return rtnVal;
        }

        public override Graphic getIconGraphic()
        {
            Graphic rtnVal = this.gfx_.Clone() as Graphic;
            return rtnVal;
        }
    }
}
