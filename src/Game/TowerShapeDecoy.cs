/*
 * Draws a decoy as a LOSANGE head followed by a tail of copies, swaying vertically on a sine wave
 * with each copy a fixed phase behind the one before, plus a shadow at the base position. The
 * three graphics are static, made once with the first caller's colour and shared by every decoy.
 * Each instance owns its own scene objects for head, tail and shadow. update advances time and
 * moves every copy along the wave, setAlpha grades alpha down the tail, and move and moveTo shift
 * everything together. Clone builds a new instance from clones of the source's scene objects.
 */
using System;
using System.Collections.Generic;

using Scene;
using Gfx;
using Math;
using Util;

using UnityEngine;

namespace Game
{
	/// The decoy shape, used with the decoy projectile
    public class TowerShapeDecoy : TowerShape
    {
        /// <summary>
        /// Sway amplitude R. Each copy's y stays between pos_.y - 2R and pos_.y.
        /// </summary>
        private static readonly float DECOY_SWAY_RANGE = SWAY_RANGE * 1.5f;

        private static readonly int SHAPE_COUNT = 5;
        /// <summary>
        /// Phase lag between successive copies: -2π/20 = -π/10, so the last of the five copies lags
        /// the head by 0.4π.
        /// </summary>
        private static readonly float SHAPE_DELAY = -2f * Mathf.PI / (4f * SHAPE_COUNT);
        private static readonly float GFX_MAX_ALPHA = 0.75f;

        private static Graphic DECOY_GFX;
        private static Graphic TAIL_GFX;

        private static Graphic SHADOW_GFX;       // Shadow for shape
        /// <summary>
        /// Static initialisers run in declaration order, so SHAPE_COUNT is already 5 when
        /// GetAlphaMult runs.
        /// </summary>
        private static readonly float SHADOW_ALPHA_MULT = GetAlphaMult();

        // properties
        private GraphicSceneObject shadowObj_;
        private List<GraphicSceneObject> shapeObjs_ = new List<GraphicSceneObject>();

        private Vector2 pos_;
        private Vector2 offset_;
        private ZGroup zGroup_;
        private ZGroup shadowZOffset_;

        private float currTime_;
        private float alpha_;


        // Constructor
        public TowerShapeDecoy(Vector2 pos, int lvl, Color color, ZGroup zGroup)
        {
            pos_ = pos;
            zGroup_ = zGroup;

            // The shared graphics are built only once, so a later decoy with a different colour
            // still uses the first colour.
            if (DECOY_GFX == null)
            {
                float radius = GetShapeRadius(0); // assume same radius as first level 
                List<Vector2> points = TowerShapeVectorType.LOSANGE.shapeConfig_.getPoints(radius * .9f);
                DECOY_GFX = new TiledGraphic(points, TiledGraphic.LOW_RES_FAKE_AA_MATERIAL, TowerShape.LINE_WIDTH, color);
                TAIL_GFX = DECOY_GFX.Clone() as Graphic;
                SHADOW_GFX = DECOY_GFX.Clone() as Graphic; // shadow object
            }

            offset_.x = pos_.x;
            for (int i = 0; i < SHAPE_COUNT; ++i)
            {
                float dt = i * SHAPE_DELAY;
                // Copy i sits at phase i·SHAPE_DELAY. For i = 0, sin is 0, so the relative y is -R
                // and zDepth is pos.y + R; the depth is taken before the base y is added back.
                offset_.y = -DECOY_SWAY_RANGE + Mathf.Sin(dt) * DECOY_SWAY_RANGE;
                float zDepth = pos_.y - offset_.y;

                offset_.y += pos_.y;

                // Only the head uses DECOY_GFX; the four tail copies all use TAIL_GFX.
                GraphicSceneObject gfxObj = new GraphicSceneObject((i == 0) ? DECOY_GFX : TAIL_GFX, SceneType.COMBAT, offset_, zGroup_, zDepth);
                SceneMgr.Instance.addSceneObject(gfxObj);

                shapeObjs_.Add(gfxObj);
            }

            shadowObj_ = new GraphicSceneObject(SHADOW_GFX, SceneType.COMBAT, pos_, ZGroup.TOWERS_SHADOW, pos.y);
            SceneMgr.Instance.addSceneObject(shadowObj_);

            currTime_ = 0f;
            // setAlpha indexes shadowObj_ and all SHAPE_COUNT copies, so it has to run after they
            // exist.
            setAlpha(1f);
        }

        // Private constructor, only used for clone
        private TowerShapeDecoy(TowerShapeDecoy o)
        {
            // Each cloned scene object is added to the scene and kept in this instance's own
            // fields.
            shadowObj_ = o.shadowObj_.Clone() as GraphicSceneObject;
            SceneMgr.Instance.addSceneObject(shadowObj_);

            int num = o.shapeObjs_.Count;
            for (int i = 0; i < num; ++i)
            {
                GraphicSceneObject obj = o.shapeObjs_[i];
                obj = obj.Clone() as GraphicSceneObject;
                SceneMgr.Instance.addSceneObject(obj);
                shapeObjs_.Add(obj);
            }

            pos_ = o.pos_;
            offset_ = o.offset_;
            zGroup_ = o.zGroup_;
            shadowZOffset_ = o.shadowZOffset_;
            currTime_ = o.currTime_;
            alpha_ = o.alpha_;
        }

        // Helper
        private static float GetAlphaMult() 
        {
            // Product over i = 1..5 of (1 - 0.04i): 0.96·0.92·0.88·0.84·0.80 ≈ 0.522. That gives a
            // multiplier of about 0.478 for the shadow's alpha.
            float alpha = 1f;

            for (int i = 1; i <= SHAPE_COUNT; ++i)
                alpha *= 1f - (i * .2f / SHAPE_COUNT); // we consider that the tail part has 20% alpha

            float mult = 1f - alpha; // mult values are usd to "reduce" alpha

            return mult;
        }

        // returns a graphic of the decoy
        public static Graphic CreateDecoyGfx(Color color)
        {
            if (DECOY_GFX == null)
            {
                float radius = GetShapeRadius(0); // assume same radius as first level 
                List<Vector2> points = TowerShapeVectorType.LOSANGE.shapeConfig_.getPoints(radius * 0.9f);
                DECOY_GFX = new TiledGraphic(points, TiledGraphic.LOW_RES_FAKE_AA_MATERIAL, TowerShape.LINE_WIDTH, color);
                TAIL_GFX = DECOY_GFX.Clone() as Graphic;
                SHADOW_GFX = DECOY_GFX.Clone() as Graphic; // shadow object
            }

            Vector2 offset = Vector2Util.ZERO;
            Graphic gfx = new GraphicAssembly();

            for (int i = 0; i < SHAPE_COUNT; ++i)
            {
                // The head gets 0.75 alpha, and each tail copy is 0.15 lower, down to 0.15 for the
                // last.
                float alpha = (1f - (float)i / SHAPE_COUNT) * GFX_MAX_ALPHA;

                // Starting at phase π/6 puts the head at sin = 0.5, i.e. 0.5R. Unlike the scene
                // copies, these offsets are centred on zero rather than shifted down by R.
                float dt = Mathf.PI / 6f + i * SHAPE_DELAY;
                offset.y = Mathf.Sin(dt) * DECOY_SWAY_RANGE;

                if (i == 0)
                {
                    DECOY_GFX.moveTo(offset);
                    DECOY_GFX.setAlpha(alpha);
                    gfx.addGraphic(DECOY_GFX);
                }
                else
                {
                    TAIL_GFX.moveTo(offset);
                    TAIL_GFX.setAlpha(alpha);
                    gfx.addGraphic(TAIL_GFX);
                }
            }

            // TAIL_GFX is reset to full alpha after the loop, while DECOY_GFX keeps the last
            // offset and alpha set here.
            TAIL_GFX.setAlpha(1f);

            return gfx;
        }

        public static TowerShapeDecoy CreateDecoyShape(Vector2 pos, int lvl, Color color, ZGroup zgroup)
        {
            TowerShapeDecoy shape = new TowerShapeDecoy(pos, lvl, color, zgroup);
            return shape;
        }

        public override void setRotate(bool rotate) { }
        public override bool getRotate() { return false; }
        public override void setFollowShape(bool follow) { }
        public override bool getFollowShape() { return false; }

        public override float getAlpha() { return alpha_; }
        public override void setAlpha(float alpha)
        {
            alpha_ = alpha;
            // Alpha is clamped only from above. Copies get alpha times 0.75, graded down the tail:
            // for alpha 1 that is 0.75, 0.6, 0.45, 0.3 and 0.15, and the shadow gets about 0.478.
            if (alpha_ > 1f) alpha_ = 1f;

            float shadowAlpha = alpha_ * SHADOW_ALPHA_MULT;
            float partAlpha = alpha_ * GFX_MAX_ALPHA;

            shadowObj_.setAlpha(shadowAlpha);

            for (int i = 0; i < SHAPE_COUNT; ++i)
            {
                alpha = (1f - (float)i / SHAPE_COUNT) * partAlpha;
                GraphicSceneObject gfx = shapeObjs_[i];
                gfx.setAlpha(alpha);
            }
        }

        public override void update(float elapsedTime)
        {
            currTime_ += elapsedTime;

            offset_.x = pos_.x;
            for (int i = 0; i < SHAPE_COUNT; ++i)
            {
                // Same layout as the constructor, but the phase advances with time at SHAPE_SPEED
                // and the z index is floored to an int.
                float dt = currTime_ * TowerShape.SHAPE_SPEED + i * SHAPE_DELAY;

                offset_.y = -DECOY_SWAY_RANGE + Mathf.Sin(dt) * DECOY_SWAY_RANGE;
                int zDepth = Mathf.FloorToInt(pos_.y - offset_.y);

                offset_.y += pos_.y;

                GraphicSceneObject gfxObj = shapeObjs_[i];
                gfxObj.moveTo(offset_);
                gfxObj.setZIndex(zDepth);
            }
        }

        /// <summary>
        /// Every distance maps to the base position, and getShapeLength reports 1.
        /// </summary>
        public override Vector2 getPosOnShape(float dist)
        {
            return pos_;
        }

        public override float getShapeLength()
        {
            return 1f;
        }

        public override bool isAtLowPoint()
        {
            return false;
        }

        public override void move(Vector2 dist)
        {
            // Shifts the base, then moves each copy by the same distance. Each copy's z index is
            // set from its current y plus dist.y before it moves, and the shadow's z follows the
            // new base y.
            pos_.x += dist.x;
            pos_.y += dist.y;

            int num = shapeObjs_.Count;

            for (int i = 0; i < num; ++i)
            {
                GraphicSceneObject gfxObj = shapeObjs_[i];
                offset_ = gfxObj.getPosition();

                int zDepth = Mathf.FloorToInt(offset_.y + dist.y);
                gfxObj.setZIndex(zDepth);
                gfxObj.move(dist);
            }

            shadowObj_.move(dist);
            shadowObj_.setZIndex(pos_.y);
        }

        public override void moveTo(Vector2 pos)
        {
            // Turns the target into a relative shift so every copy keeps its sway offset.
            Vector2 dist = pos - pos_;
            move(dist);
        }

        public override Vector2 getPosition()
        {
            return pos_;
        }

        // Destructor
        public override void free()
        {
            // Frees the shadow and every copy owned by this instance; the static shared graphics
            // are left as they are.
            shadowObj_.free();
            ListUtil.ClearAndFree(shapeObjs_);
        }

        /// Copy method, required by ICloneable interface
        /// @return : a physical clone of this object
        public override System.Object Clone()
        {
            TowerShapeDecoy clone = new TowerShapeDecoy(this);
            return clone;
        }
    }
}
