/*
 * Sets up a rectangular area object from a box string whose coordinates are relative to the nav
 * grid center. configure offsets the box, builds a slightly shrunken collision polygon, and
 * registers weighted cell objects and optional path adjustments on the main and preview grids. It
 * also creates the filled rectangle and an optional label, which MapObject then treats as its
 * hover graphic. The constructor settings decide the optional parts: a ragdoll obstacle, a cloned
 * stat alterer and a click message. getConfigData reverses the grid offset so the saved string can
 * be read by configure again.
 */
using Collision;
using Gfx;
using Math;
using Nav;
using Ragdoll;
using Scene;
using UnityEngine;
using Util;

namespace Game
{
    public class MapObjectConfigurationArea : MapObjectConfiguration
    {
        /// <summary>
        /// Inset applied to each side of the drawn rectangle; at 0 the rectangle matches the box.
        /// </summary>
        private static readonly float BUFFER = 0;
        private Color color_;
        private float fillAlpha_;
        private string txt_;
        private bool ragdoll_;
        private float weight_;
        private float weightMul_;
        private float pathAdjustmentMul_;
        private StatAlterer alterer_;
        private string clickMsg_;

        /// <summary>
        /// The shorter constructors fill in defaults: weight 0, weightMul 1, pathAdjustmentMul 1,
        /// fillAlpha 0.05, no ragdoll, no stat alterer and an empty click message.
        /// </summary>
        public MapObjectConfigurationArea(Color color, string txt) : this(color, txt, 0.0f, 1.0f, 1.0f, 0.05f, false, null, string.Empty)
        {
        }

        public MapObjectConfigurationArea(Color color, string txt, float weight) : this(color, txt, weight, 1.0f, 1.0f, 0.05f, false, null, string.Empty)
        {
        }

        public MapObjectConfigurationArea(Color color, string txt, float weight, float weightMul) : this(color, txt, weight, weightMul, 1.0f, 0.05f, false, null, string.Empty)
        {
        }

        public MapObjectConfigurationArea(Color color, string txt, float weight, float weightMul, float pathAdjustmentMul) : this(color, txt, weight, weightMul, pathAdjustmentMul, 0.05f, false, null, string.Empty)
        {
        }

        public MapObjectConfigurationArea(Color color, string txt, float weight, float weightMul, float pathAdjustmentMul, float fillAlpha) : this(color, txt, weight, weightMul, pathAdjustmentMul, fillAlpha, false, null, string.Empty)
        {
        }

        public MapObjectConfigurationArea(Color color, string txt, float weight, float weightMul, float pathAdjustmentMul, float fillAlpha, bool ragdoll) : this(color, txt, weight, weightMul, pathAdjustmentMul, fillAlpha, ragdoll, null, string.Empty)
        {
        }

        public MapObjectConfigurationArea(Color color, string txt, float weight, float weightMul, float pathAdjustmentMul, float fillAlpha, bool ragdoll, StatAlterer statAlterer) : this(color, txt, weight, weightMul, pathAdjustmentMul, fillAlpha, ragdoll, statAlterer, string.Empty)
        {
        }

        public MapObjectConfigurationArea(Color color, string txt, float weight, float weightMul, float pathAdjustmentMul, float fillAlpha, bool ragdoll, StatAlterer statAlterer, string clickMsg) : base(MapObjectConfigurationType.AREA)
        {
            this.color_ = color;
            this.weight_ = weight;
            this.txt_ = txt;
            this.ragdoll_ = ragdoll;
            this.weightMul_ = weightMul;
            this.pathAdjustmentMul_ = pathAdjustmentMul;
            this.alterer_ = statAlterer;
            this.fillAlpha_ = fillAlpha;
            this.clickMsg_ = clickMsg;
        }

        public override CollisionShape getShape(string buildData, NavGrid gridRef)
        {
            Vector2 gridCenter = gridRef.getCenter();
            AABBox box = AABBox.FromString(buildData);
            box.move(gridCenter);
            CollisionPoly shape = new CollisionPoly(box);
            // Applies the same slight shrink (scale 0.999999) that configure uses; every shape
            // built by these configurations gets it.
            shape.setScale(0.999999f);
            return shape;
        }

        public override void configure(MapObject mapObject, string buildData, StatMgr statMgrRef)
        {
            Vector2 gridCenter = mapObject.gridRef_.getCenter();
            AABBox box = AABBox.FromString(buildData);
            box.move(gridCenter);

            // For NULL_AREA the collision polygon is built from a box eroded by 1.5, and the box
            // is then dilated back. The graphics, the ragdoll check and the label therefore use
            // the loaded size, and getConfigData dilates the shape bounds again to recover the
            // saved box.
            if (mapObject.type_ == MapObjectType.NULL_AREA)
            {
                box.erode(1.5f);
            }
            CollisionPoly shape = new CollisionPoly(box);
            shape.setScale(0.999999f);
            mapObject.shape_ = shape;
            if (mapObject.type_ == MapObjectType.NULL_AREA)
            {
                box.dialate(1.5f);
            }

            // Both grid objects go into freeables_, so MapObject.free releases them.
            NavGridCellObjectShape objectShape = new NavGridCellObjectShape(mapObject.gridRef_, shape, this.weight_, this.weightMul_);
            mapObject.freeables_.Add(objectShape);

            // if there is a preview grid then configure it.
            if (mapObject.previewRef_ != null)
            {
                NavGridCellObjectShape previewObjectShape = new NavGridCellObjectShape(mapObject.previewRef_, shape, this.weight_, this.weightMul_);
                mapObject.freeables_.Add(previewObjectShape);
            }

            // if this object does path adjustments, calculate and add
            if (this.pathAdjustmentMul_ != 1.0f)
            {
                // A multiplier of exactly 1.0, the default, creates no path adjustment objects.
                NavGridCellPathAdjustment pathAdjustment = new NavGridCellPathAdjustmentShape(mapObject.gridRef_, shape, 0.0f, this.pathAdjustmentMul_, false);
                mapObject.freeables_.Add(pathAdjustment);
                if (mapObject.previewRef_ != null)
                {
                    NavGridCellPathAdjustment previewPathAdjustment = new NavGridCellPathAdjustmentShape(mapObject.previewRef_, shape, 0.0f, this.pathAdjustmentMul_, false);
                    mapObject.freeables_.Add(previewPathAdjustment);
                }
            }

            // Tangible types get 0 as the scene objects' final argument; all others get 100.
            bool isTangible = mapObject.type_.isTangeable();
            // The border is the colour darkened by 0.25, and the fill is the colour with
            // fillAlpha_ as its alpha (0.05 by default).
            Graphic gfx = new VectorArt(box.l_ + BUFFER, box.r_ - BUFFER, box.t_ + BUFFER, box.b_ - BUFFER, ColorUtil.DarkenedCopy(this.color_, 0.25f), 1.0f, ColorUtil.CreateColor(this.color_, this.fillAlpha_));
            mapObject.gfxObj_ = new GraphicSceneObject(gfx, SceneType.COMBAT, ZGroup.DEFAULT, isTangible ? 0 : 100);
            gfx.free();

            // A label is created only for non-empty text. It becomes hoverObj_, which makes
            // MapObject register hover input and fade the label in and out.
            if (this.txt_ != string.Empty)
            {
                Color txtColor = this.color_;
                // Black text is swapped for grey; the area's fill and border keep the original
                // colour.
                if (this.color_ == ColorUtil.BLACK)
                {
                    txtColor = ColorUtil.GREY;
                }
                Text txt = new Text(this.txt_.ToUpper(), FontMgr.RECKENER, 10, txtColor, TextAlignment.Center);
                txt.moveTo(box.center_ + Vector2Util.UNIT_Y);
                mapObject.hoverObj_ = new GraphicSceneObject(txt, SceneType.COMBAT, ZGroup.PARTICLES, isTangible ? 0 : 100);
                txt.free();
            }

            // Border obstacles are added to the scene only if their box collides with the ragdoll
            // bounds; all other types are always added.
            if (mapObject.type_ != MapObjectType.BORDER_OBSTACLE || RagdollMgr.Instance.collidesWithBounds(box))
            {
                SceneMgr.Instance.addSceneObject(mapObject.gfxObj_);
                if (mapObject.hoverObj_ != null)
                {
                    SceneMgr.Instance.addSceneObject(mapObject.hoverObj_);
                }
            }

            // A ragdoll obstacle needs both the ragdoll flag and a collision with the ragdoll
            // bounds.
            if (this.ragdoll_ && RagdollMgr.Instance.collidesWithBounds(box))
            {
                RagdollObstacle obs = RagdollMgr.Instance.createRagdollObstacle(box);
                mapObject.freeables_.Add(obs);
            }

            // Each map object gets its own clone of the template alterer, bound to its shape and
            // released with its freeables. This is skipped when no StatMgr was passed, as with
            // MapObject's two shorter constructors.
            if (this.alterer_ != null && statMgrRef != null)
            {
                StatAlterer cloneAlterer = this.alterer_.Clone() as StatAlterer;
                cloneAlterer.setShape(mapObject.shape_);
                mapObject.freeables_.Add(cloneAlterer);
                statMgrRef.addStatAlterer(cloneAlterer);
            }

            if (this.clickMsg_ != null && this.clickMsg_ != string.Empty)
            {
                // MapObject's constructor reads this after configure returns and creates the click
                // object from it.
                mapObject.clickMsg_ = this.clickMsg_;
            }
        }

        public override string getConfigData(MapObject mapObject)
        {
            // Saves the bounds of the shape, moved back relative to the grid center and, for a
            // NULL_AREA, dilated back to the size of the box that was loaded.
            AABBox box = mapObject.shape_.getBounds();
            if (mapObject.type_ == MapObjectType.NULL_AREA)
            {
                box.dialate(1.5f);
            }
            box.move(-mapObject.gridRef_.getCenter());
            string rtnVal = box.ToString();
            return rtnVal;
        }

        public override Graphic getCursorGraphic(Vector2 pos)
        {
            // Draws a 10 by 10 square around pos, with the label centered at pos when the text is
            // not null. For pos (20, 30) the box spans x 15 to 25 and y 25 to 35.
            float size = 5;
            Graphic rtnVal;
            Graphic vecArt = new VectorArt(pos.x - size, pos.x + size, pos.y - size, pos.y + size, this.color_, 1.0f, ColorUtil.CreateColor(this.color_, this.fillAlpha_));
            if (this.txt_ != null)
            {
                Text txt = new Text(this.txt_, FontMgr.DROID, 12, this.color_, TextAlignment.Center);
                txt.moveTo(pos);
                rtnVal = new Graphic(vecArt, txt);
                txt.free();
                vecArt.free();
            }
            else
            {
                rtnVal = vecArt;
            }
            return rtnVal;
        }

        public override Graphic getOverlayGraphic(string buildData)
        {
            Graphic rtnVal;
            // The box is used as given, without the grid-center offset, and the label is not
            // uppercased here.
            AABBox box = AABBox.FromString(buildData);
            if (this.txt_ != string.Empty)
            {
                Graphic vecArt = new VectorArt(box.l_, box.r_, box.t_, box.b_, this.color_, 1.0f, ColorUtil.CreateColor(this.color_, this.fillAlpha_));
                Text txt = new Text(this.txt_, FontMgr.DROID, 12, this.color_, TextAlignment.Center);
                txt.moveTo(box.center_);
                rtnVal = new Graphic(vecArt, txt);
                txt.free();
                vecArt.free();
            }
            else
            {
                rtnVal = new VectorArt(box.l_, box.r_, box.t_, box.b_, this.color_, 1.0f, ColorUtil.CreateColor(this.color_, this.fillAlpha_));
            }

            return rtnVal;
        }

        public override Graphic getIconGraphic()
        {
            Graphic rtnVal;
            // A fixed 50 by 50 box centered on the origin, independent of any build data.
            AABBox box = new AABBox(-25.0f, 25.0f, -25.0f, 25.0f);
            if (this.txt_ != string.Empty)
            {
                Graphic vecArt = new VectorArt(box.l_, box.r_, box.t_, box.b_, this.color_, 1.0f, ColorUtil.CreateColor(this.color_, this.fillAlpha_));
                Text txt = new Text(this.txt_, FontMgr.DROID, 12, this.color_, TextAlignment.Center);
                txt.moveTo(box.center_);
                rtnVal = new Graphic(vecArt, txt);
                txt.free();
                vecArt.free();
            }
            else
            {
                rtnVal = new VectorArt(box.l_, box.r_, box.t_, box.b_, this.color_, 1.0f, ColorUtil.CreateColor(this.color_, this.fillAlpha_));
            }

            return rtnVal;
        }
    }
}
