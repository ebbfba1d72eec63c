/*
 * Sets up a linked pair of portals from a string of two positions joined by SEPERATOR, both
 * relative to the nav grid center. configure creates a teleport link between the two grid
 * positions on the main grid and, if present, the preview grid. It combines the two cells'
 * collision shapes into one and places a scene graphic at each end. getConfigData rebuilds the
 * same two-position string from the first teleport link it finds, and the graphic getters clone
 * one shared portal icon.
 */
using Collision;
using Gfx;
using Math;
using Nav;
using Ragdoll;
using Scene;
using System;
using UnityEngine;
using Util;

namespace Game
{
    public class MapObjectConfigurationPortal : MapObjectConfiguration
    {
        /// <summary>
        /// Built once with a clear colour and shared; every getter returns a clone of it.
        /// </summary>
        private static readonly Graphic PortalIcon = GetPortalIcon();

        /// <summary>
        /// Text placed between the two positions in build data; parsing uses only the first two
        /// pieces of the split.
        /// </summary>
        public static readonly string[] SEPERATOR = new string[] { " - " };

        public MapObjectConfigurationPortal() : base(MapObjectConfigurationType.LINK)
        {
        }

        private static Graphic GetPortalIcon()
        {
            Graphic rtnVal = TowerShapePortal.CreatePortalGfx(ColorUtil.CLEAR);
            return rtnVal;
        }

        public override CollisionShape getShape(string buildData, NavGrid gridRef)
        {
            // Expects at least two pieces after the split; both positions are then moved from
            // grid-relative to grid coordinates.
            string[] strPosArr = buildData.Split(SEPERATOR, StringSplitOptions.None);
            Vector2 firstPos = Vector2Util.FromString(strPosArr[0]);
            Vector2 secondPos = Vector2Util.FromString(strPosArr[1]);
            Vector2 gridCenter = gridRef.getCenter();
            firstPos.x += gridCenter.x;
            firstPos.y += gridCenter.y;
            secondPos.x += gridCenter.x;
            secondPos.y += gridCenter.y;

            // Each end uses a single getCell lookup, so each contributes exactly one cell shape to
            // the assembly.
            NavGridCell firstCell = gridRef.getCell(firstPos);
            NavGridCell secondCell = gridRef.getCell(secondPos);
            CollisionShape firstShape = firstCell.getCollisionShape();
            CollisionShape secondShape = secondCell.getCollisionShape();
            firstShape.setScale(0.999999f);
            secondShape.setScale(0.999999f);

            CollisionShape rtnVal = new CollisionShapeAssembly(firstShape, secondShape);
            return rtnVal;
        }

        public override void configure(MapObject mapObject, string buildData, StatMgr statMgrRef)
        {
            string[] strPosArr = buildData.Split(SEPERATOR, StringSplitOptions.None);
            Vector2 firstPos = Vector2Util.FromString(strPosArr[0]);
            Vector2 secondPos = Vector2Util.FromString(strPosArr[1]);
            Vector2 gridCenter = mapObject.gridRef_.getCenter();
            firstPos.x += gridCenter.x;
            firstPos.y += gridCenter.y;
            secondPos.x += gridCenter.x;
            secondPos.y += gridCenter.y;

            // create teleport link for gameplay
            NavGridTeleportLink teleLink = new NavGridTeleportLink(mapObject.gridRef_, firstPos, secondPos);
            // The main link is added to freeables_ before the preview link, and getConfigData
            // relies on this because it takes the first link it finds.
            mapObject.freeables_.Add(teleLink);

            // calculate shape and g for serialization
            NavGridCell firstCell = mapObject.gridRef_.getCell(firstPos);
            NavGridCell secondCell = mapObject.gridRef_.getCell(secondPos);
            CollisionShape firstShape = firstCell.getCollisionShape();
            CollisionShape secondShape = secondCell.getCollisionShape();
            firstShape.setScale(0.999999f);
            secondShape.setScale(0.999999f);
            // shape_ spans both ends. No hover graphic or click message is set, so MapObject
            // creates no input objects for portals.
            mapObject.shape_ = new CollisionShapeAssembly(firstShape, secondShape);

            // if there is a preview grid then configure it.
            if (mapObject.previewRef_ != null)
            {
                NavGridTeleportLink previewTeleLink = new NavGridTeleportLink(mapObject.previewRef_, firstPos, secondPos);
                mapObject.freeables_.Add(previewTeleLink);
            }

            Graphic firstPortalGfx = TowerShapePortal.GetFirstPortalGfx();
            Graphic secondPortalGfx = TowerShapePortal.GetSecondPortalGfx();
            firstPortalGfx.moveTo(firstPos);
            secondPortalGfx.moveTo(secondPos);
            // Only the first end becomes gfxObj_, which MapObject.show and hide toggle; the second
            // scene object is kept in freeables_ and released with them. Each uses its own y
            // position as the final scene argument.
            mapObject.gfxObj_ = new GraphicSceneObject(firstPortalGfx, SceneType.COMBAT, ZGroup.TOWERS_SHADOW, firstPos.y);
            GraphicSceneObject secondSceneGfx = new GraphicSceneObject(secondPortalGfx, SceneType.COMBAT, ZGroup.TOWERS_SHADOW, secondPos.y);
            SceneMgr.Instance.addSceneObject(mapObject.gfxObj_);
            SceneMgr.Instance.addSceneObject(secondSceneGfx);
            mapObject.freeables_.Add(secondSceneGfx);
            firstPortalGfx.free();
            secondPortalGfx.free();
        }

        public override string getConfigData(MapObject mapObject)
        {
            // Both stay zero vectors if no teleport link is found.
            Vector2 firstPos = new Vector2();
            Vector2 secondPos = new Vector2();
            for (int j = 0, count = mapObject.freeables_.Count; j < count; ++j)
            {
                IFreeable obj = mapObject.freeables_[j];
                if (obj is NavGridTeleportLink)
                {
                    NavGridTeleportLink rtnObj = obj as NavGridTeleportLink;
                    firstPos = rtnObj.getFirstPos();
                    secondPos = rtnObj.getSecondPos();
                    Vector2 gridCenter = mapObject.gridRef_.getCenter();
                    firstPos.x -= gridCenter.x;
                    firstPos.y -= gridCenter.y;
                    secondPos.x -= gridCenter.x;
                    secondPos.y -= gridCenter.y;
                    break;
                }
            }

            // Saves the link positions relative to the grid center, which configure adds again on
            // load.
            string rtnVal = firstPos + SEPERATOR[0] + secondPos;
            return rtnVal;
        }

        public override Graphic getCursorGraphic(Vector2 pos)
        {
            Graphic rtnVal = MapObjectConfigurationPortal.PortalIcon.Clone() as Graphic;
            rtnVal.moveTo(pos);
            return rtnVal;
        }

        public override Graphic getOverlayGraphic(string buildData)
        {
            // Positions are used as given here, without the grid-center offset; the two icon
            // clones are combined and then freed.
            string[] strPosArr = buildData.Split(SEPERATOR, StringSplitOptions.None);
            Vector2 pos1 = Vector2Util.FromString(strPosArr[0]);
            Vector2 pos2 = Vector2Util.FromString(strPosArr[1]);
            Graphic graphic1 = MapObjectConfigurationPortal.PortalIcon.Clone() as Graphic;
            Graphic graphic2 = MapObjectConfigurationPortal.PortalIcon.Clone() as Graphic;
            graphic1.moveTo(pos1);
            graphic2.moveTo(pos2);
            Graphic rtnVal = new Graphic(graphic1, graphic2);
            graphic1.free();
            graphic2.free();
            return rtnVal;
        }

        public override Graphic getIconGraphic()
        {
            Graphic rtnVal = MapObjectConfigurationPortal.PortalIcon.Clone() as Graphic;
            return rtnVal;
        }
    }
}
