/*
 * Shows three small mine graphics circling a tower position, plus one shadow beneath them. The
 * constructor fetches or builds a mine graphic and a shadow graphic from static caches keyed by
 * shape type and color. It then places three scene objects 120 degrees apart, registers them with
 * SceneMgr at alpha 0, and calls setAlpha(1) to give each its real alpha. Each update turns the
 * triangle by currTime_ * 135 degrees, adds an optional sine sway, and sets every mine's position,
 * z-index and alpha; setAlpha applies the same alpha formula without moving anything.
 * CreateMineGfx uses the same caches to build a standalone composite graphic of three mines.
 */
using Gfx;
using Math;
using Scene;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Game {
    public class TowerShapeMine : TowerShape {

        /// <summary>
        /// Sway amplitude is two thirds of the base SWAY_RANGE; MINE_OFFSET's y is that amplitude
        /// plus 2, negated, and is added to both the mine positions and their z-indices.
        /// </summary>
        private static readonly float MINE_SWAY_RANGE = SWAY_RANGE * 0.67f;
        private static readonly Vector2 MINE_OFFSET = new Vector2( 0, -MINE_SWAY_RANGE - 2 );
        private static readonly float MINE_RADIUS_MUL = 0.3f;

        /// <summary>
        /// Multiplied by the shape type value to form the cache key: type * 2147483647 +
        /// ARGB(color), so for type 2 the key is 4294967294 + ARGB.
        /// </summary>
        private static readonly double TYPE_SHIFT = int.MaxValue;

        /// <summary>
        /// Shared by every instance and by CreateMineGfx. Entries are only ever added to
        /// ExistingMines and ExistingShadows together under one key, which is why the constructor
        /// can read the shadow after checking only ExistingMines.
        /// </summary>
        private static Dictionary<double, Graphic> ExistingMines =
            new Dictionary<double, Graphic>();

        private static Dictionary<double, Graphic> ExistingShadows =
            new Dictionary<double, Graphic>();

        /// <summary>
        /// Holds the three mine objects in triangle order; update and setAlpha index 0, 1 and 2
        /// directly.
        /// </summary>
        private List<GraphicSceneObject> mineObjs_ =
            new List<GraphicSceneObject>();

        /// <summary>
        /// Holds a single shadow object, created with the first mine.
        /// </summary>
        private List<GraphicSceneObject> shadowObjs_ =
            new List<GraphicSceneObject>();

        private Vector2 pos_;
        private Vector2 offset_;
        private Vector2 mineOffset_;

        private ZGroup zGroup_;

        private float currTime_;
        /// <summary>
        /// Orbit radius, ceil(shape radius * 0.3); it is also the divisor in the alpha formula, so
        /// it must not be zero.
        /// </summary>
        private float radius_;
        private float alpha_;
        /// <summary>
        /// Applied after the alpha is capped at 1, so it can scale the final value but is never
        /// clamped itself.
        /// </summary>
        private float alphaMult_;
        private bool sway_;

        public TowerShapeMine(
            Vector2 pos,
            int lvl, Color color,
            TowerShapeVectorType mineShapeType,
            ZGroup zOffset, float alphaMult,
            bool sway ) {
            pos_.x = pos.x;
            pos_.y = pos.y;

            zGroup_ = zOffset;

            // For example, a shape radius of 20 gives radius_ = ceil(6) = 6 and, below, a mine
            // graphic radius of ceil(9) = 9.
            float shapeRadius = GetShapeRadius( 0 );
            radius_ = Mathf.Ceil( shapeRadius *
                MINE_RADIUS_MUL );

            alphaMult_ = alphaMult;

            sway_ = sway;

            double mineKey = (long) mineShapeType.val_ *
                TYPE_SHIFT + ColorUtil.ToARGB( color );

            Graphic mineGraphic;
            Graphic shadowGraphic;
            // On a hit, the same Graphic instances are shared by every mine shape with this type
            // and color.
            if ( ExistingMines.ContainsKey( mineKey ) ) {
                mineGraphic = ExistingMines[mineKey];
                shadowGraphic = ExistingShadows[mineKey];
            }
            else {
                int mineRadius = Mathf.CeilToInt( radius_ * 1.5f );

                List<Vector2> minePoints =
                    mineShapeType.shapeConfig_.getPoints( mineRadius );
                mineGraphic = new TiledGraphic( minePoints,
                    TiledGraphic.FAKE_AA_MATERIAL,
                    LINE_WIDTH, color );
                ExistingMines.Add( mineKey, mineGraphic );

                // The shadow is built from TowerMgr.TowerBlur, the same way as in CreateMineGfx.
                shadowGraphic = TowerMgr.TowerBlur.Clone() as Graphic;
                shadowGraphic.setColor( color );
                shadowGraphic.setScale( 0.5f );
                ExistingShadows.Add( mineKey, shadowGraphic );
            }

            // Always zero in this constructor, so it adds nothing to z or offset.
            float extraZ = 0.0f;

            //  1st
            mineOffset_.x = radius_;
            mineOffset_.y = 0;
            // A rotation by 0 leaves (radius_, 0), so the first mine starts on the +x side.
            mineOffset_ = Vector2Util.RotateCopy( mineOffset_, 0 );


            offset_.x = mineOffset_.x;
            offset_.y = mineOffset_.y;

            // The z-index follows the mine's y plus the same MINE_OFFSET.y shift that is applied
            // to its position.
            float mineZ = pos_.y + offset_.y;
            mineZ += MINE_OFFSET.y + extraZ;

            GraphicSceneObject mineObj =
                new GraphicSceneObject( mineGraphic, SceneType.COMBAT, pos_,
                    zGroup_, mineZ );

            // The shadow uses pos_ unmoved and the first mine's z, in the TOWERS_SHADOW group.
            GraphicSceneObject shadowObj =
                new GraphicSceneObject( shadowGraphic,
                SceneType.COMBAT, pos_, ZGroup.TOWERS_SHADOW, mineZ );

            // offset_ is relative to pos_ here and is applied with move, unlike update, which uses
            // absolute moveTo.
            offset_.y += extraZ + MINE_OFFSET.y;
            mineObj.move( offset_ );
            mineObjs_.Add( mineObj );
            shadowObjs_.Add( shadowObj );

            //  2nd
            mineOffset_ = Vector2Util.RotateCopy( mineOffset_, 120 );

            offset_.x = mineOffset_.x;
            offset_.y = mineOffset_.y;
            mineZ = pos_.y + offset_.y;
            mineZ += MINE_OFFSET.y + extraZ;

            mineObj = new GraphicSceneObject( mineGraphic, SceneType.COMBAT, pos_,
                zGroup_, mineZ );

            offset_.y += extraZ + MINE_OFFSET.y;
            mineObj.move( offset_ );
            mineObjs_.Add( mineObj );

            //  3rd
            mineOffset_ = Vector2Util.RotateCopy( mineOffset_, 120 );

            offset_.x = mineOffset_.x;
            offset_.y = mineOffset_.y;
            mineZ = pos_.y + offset_.y;
            mineZ += MINE_OFFSET.y + extraZ;

            mineObj = new GraphicSceneObject( mineGraphic, SceneType.COMBAT, pos_,
                zGroup_, mineZ );

            offset_.y += extraZ + MINE_OFFSET.y;
            mineObj.move( offset_ );
            mineObjs_.Add( mineObj );

            // All objects enter the scene transparent; setAlpha(1) below then sets each mine's
            // angle-dependent alpha and the shadow's 0.65.
            int count = mineObjs_.Count;
            for ( int i = 0; i < count; i++ ) {
                GraphicSceneObject shapeObj = mineObjs_[i];
                shapeObj.setAlpha( 0 );
                SceneMgr.Instance.addSceneObject( shapeObj );
            }

            count = shadowObjs_.Count;
            for ( int i = 0; i < count; i++ ) {
                GraphicSceneObject shapeObj = shadowObjs_[i];
                shapeObj.setAlpha( 0 );
                SceneMgr.Instance.addSceneObject( shapeObj );
            }

            // Must be set before setAlpha, which derives the mine angles from currTime_.
            currTime_ = 0;
            setAlpha( 1 );
        }

        /// <summary>
        /// Clones every mine and shadow scene object, registers each clone with SceneMgr, and
        /// copies the scalar state, so the copy animates independently from the same point in time.
        /// </summary>
        public TowerShapeMine( TowerShapeMine o ) {
            int count = o.mineObjs_.Count;
            for ( int i = 0; i < count; i++ ) {
                GraphicSceneObject oldMineObj = o.mineObjs_[i];
                GraphicSceneObject mineObj =
                    oldMineObj.Clone() as GraphicSceneObject;
                SceneMgr.Instance.addSceneObject( mineObj );
                mineObjs_.Add( mineObj );
            }

            count = o.shadowObjs_.Count;
            for ( int i = 0; i < count; i++ ) {
                GraphicSceneObject oldShadowObj = o.shadowObjs_[i];
                GraphicSceneObject shadowObj =
                    oldShadowObj.Clone() as GraphicSceneObject;
                SceneMgr.Instance.addSceneObject( shadowObj );
                shadowObjs_.Add( shadowObj );
            }

            pos_ = o.pos_;
            offset_ = o.offset_;

            mineOffset_ = o.mineOffset_;

            zGroup_ = o.zGroup_;

            currTime_ = o.currTime_;
            radius_ = o.radius_;
            alpha_ = o.alpha_;
            alphaMult_ = o.alphaMult_;
            sway_ = o.sway_;
        }


        /// <summary>
        /// Builds a static preview at -15, 105 and 225 degrees. Alpha is 0.7 + 0.6 * y / radius,
        /// ranging from 0.1 at y = -radius to 1.3 at y = radius. The one cached mineGraphic is
        /// moved, faded and added three times, then left at alpha 1.
        /// </summary>
        public static Graphic CreateMineGfx(
            Color color,
            TowerShapeVectorType mineShapeType ) {

            float shapeRadius = GetShapeRadius( 0 );
            int radius = Mathf.CeilToInt( shapeRadius *
                MINE_RADIUS_MUL );

            double mineKey = (long) mineShapeType.val_ *
                TYPE_SHIFT + ColorUtil.ToARGB( color );

            Graphic mineGraphic;

            if ( ExistingMines.ContainsKey( mineKey ) ) {
                mineGraphic = ExistingMines[mineKey];
            }
            else {
                int mineRadius = Mathf.CeilToInt( radius * 1.5f );

                List<Vector2> minePoints =
                    mineShapeType.shapeConfig_.getPoints( mineRadius );
                mineGraphic = new TiledGraphic( minePoints,
                    TiledGraphic.FAKE_AA_MATERIAL,
                    LINE_WIDTH, color );
                ExistingMines.Add( mineKey, mineGraphic );

                Graphic shadowGraphic = TowerMgr.TowerBlur.Clone() as Graphic;
                shadowGraphic.setColor( color );
                shadowGraphic.setScale( 0.5f );
                ExistingShadows.Add( mineKey, shadowGraphic );
            }

            Vector2 offset = new Vector2( radius, 0 );
            Graphic graphic = new Graphic();

            //  1st
            offset = Vector2Util.RotateCopy( offset, -15 );
            mineGraphic.moveTo( offset );
            mineGraphic.setAlpha( 0.7f + offset.y / radius * 0.6f );
            graphic.addGraphic( mineGraphic );

            //  2nd
            offset = Vector2Util.RotateCopy( offset, 120 );
            mineGraphic.moveTo( offset );
            mineGraphic.setAlpha( 0.7f + offset.y / radius * 0.6f );
            graphic.addGraphic( mineGraphic );

            //  3rd
            offset = Vector2Util.RotateCopy( offset, 120 );
            mineGraphic.moveTo( offset );
            mineGraphic.setAlpha( 0.7f + offset.y / radius * 0.6f );
            graphic.addGraphic( mineGraphic );

            mineGraphic.setAlpha( 1 );

            return graphic;
        }

        /// <summary>
        /// Rotation and shape following are not supported: the setters do nothing and the getters
        /// report false.
        /// </summary>
        public override void setRotate( bool rotate ) {
        }
        public override bool getRotate() {
            return false;
        }
        public override void setFollowShape( bool follow ) {
        }
        public override bool getFollowShape() {
            return false;
        }
        public override void update( float elapsedTime ) {
            currTime_ += elapsedTime;

            // A sine oscillation of amplitude MINE_SWAY_RANGE, or a constant 0 when sway_ is off.
            float swayRange = sway_ ? Mathf.Sin( currTime_ * SHAPE_SPEED ) * MINE_SWAY_RANGE :
                0;

            //  1st
            mineOffset_.x = radius_;
            mineOffset_.y = 0;
            // Resetting to (radius_, 0) and rotating by the total angle each frame keeps repeated
            // small rotations from drifting.
            mineOffset_ = Vector2Util.RotateCopy( mineOffset_, currTime_ * 135 );

            // offset_ is an absolute position here, which is why moveTo is used below.
            offset_ = pos_ + mineOffset_;
            float mineZ = offset_.y;
            mineZ += MINE_OFFSET.y + swayRange;

            // Both the 0.7 base and the angle term are scaled by alpha_. The value is capped at 1
            // and then multiplied by alphaMult_.
            float alpha = 0.7f * alpha_ + mineOffset_.y / radius_ * 0.6f * alpha_;
            // With alpha_ = 1, a mine at y = radius_ gives 1.3, capped to 1, and a mine at y =
            // -radius_ gives 0.1; the result is then scaled by alphaMult_.
            if ( alpha > 1.0f ) {
                alpha = 1.0f;
            }

            alpha *= alphaMult_;

            offset_.y += swayRange + MINE_OFFSET.y;

            GraphicSceneObject mineObj = mineObjs_[0];
            mineObj.moveTo( offset_ );
            mineObj.setZIndex( mineZ );
            mineObj.setAlpha( alpha );

            //  2nd
            mineOffset_ = Vector2Util.RotateCopy( mineOffset_, 120 );

            offset_ = pos_ + mineOffset_;
            mineZ = offset_.y;
            mineZ += MINE_OFFSET.y + swayRange;

            alpha = 0.7f * alpha_ + mineOffset_.y / radius_ * 0.6f * alpha_;
            if ( alpha > 1.0f ) {
                alpha = 1.0f;
            }

            alpha *= alphaMult_;

            offset_.y += swayRange + MINE_OFFSET.y;

            mineObj = mineObjs_[1];
            mineObj.moveTo( offset_ );
            mineObj.setZIndex( mineZ );
            mineObj.setAlpha( alpha );

            //  3rd
            mineOffset_ = Vector2Util.RotateCopy( mineOffset_, 120 );

            offset_ = pos_ + mineOffset_;
            mineZ = offset_.y;
            mineZ += MINE_OFFSET.y + swayRange;

            alpha = 0.7f * alpha_ + mineOffset_.y / radius_ * 0.6f * alpha_;
            if ( alpha > 1.0f ) {
                alpha = 1.0f;
            }

            alpha *= alphaMult_;

            offset_.y += swayRange + MINE_OFFSET.y;

            mineObj = mineObjs_[2];
            mineObj.moveTo( offset_ );
            mineObj.setZIndex( mineZ );
            mineObj.setAlpha( alpha );
        }

        /// <summary>
        /// The shape is treated as a single point: any distance maps to the centre, and its length
        /// is 1.
        /// </summary>
        public override Vector2 getPosOnShape( float dist ) {
            return pos_;
        }
        public override float getShapeLength() {
            return 1;
        }
        public override bool isAtLowPoint() {
            return false;
        }
        /// <summary>
        /// Shifts pos_ and every object by dist. Each object's z is set to its y after the move,
        /// which drops the sway and MINE_OFFSET terms until the next update. offset_ is used only
        /// as scratch here.
        /// </summary>
        public override void move( Vector2 dist ) {
            pos_.x += dist.x;
            pos_.y += dist.y;

            float z;

            int count = mineObjs_.Count;
            for ( int i = 0; i < count; i++ ) {
                GraphicSceneObject obj = mineObjs_[i];

                offset_ = obj.getPosition();
                z = offset_.y + dist.y;
                obj.setZIndex( z );

                obj.move( dist );
            }

            count = shadowObjs_.Count;
            for ( int i = 0; i < count; i++ ) {
                GraphicSceneObject obj = shadowObjs_[i];

                offset_ = obj.getPosition();
                z = offset_.y + dist.y;
                obj.setZIndex( z );

                obj.move( dist );
            }
        }
        /// <summary>
        /// Converts the target into a delta so that move keeps pos_ and the objects in step.
        /// </summary>
        public override void moveTo( Vector2 pos ) {
            Vector2 delta = pos - pos_;
            move( delta );
        }
        public override Vector2 getPosition() {
            return pos_;
        }

        /// <summary>
        /// Clamps to [0,1]; the shadow follows at 65% of alpha_.
        /// </summary>
        public override void setAlpha( float alpha ) {
            alpha_ = Mathf.Clamp01( alpha );

            float shadowAlpha = alpha_ * 0.65f;
            int count = shadowObjs_.Count;
            for ( int i = 0; i < count; i++ ) {
                GraphicSceneObject shadow = shadowObjs_[i];
                shadow.setAlpha( shadowAlpha );
            }

            // Recomputes the angles from currTime_ so the alphas match the positions update last
            // gave; this overwrites mineOffset_.
            mineOffset_.x = radius_;
            mineOffset_.y = 0;
            mineOffset_ = Vector2Util.RotateCopy( mineOffset_, currTime_ * 135 );

            // As in update, the 0.7 base is scaled by alpha_ here, so setAlpha(0) makes every
            // mine fully transparent.
            float mineAlpha = 0.7f * alpha_ +
                mineOffset_.y / radius_ * 0.6f * alpha_;
            if ( mineAlpha > 1.0f ) {
                mineAlpha = 1.0f;
            }
            mineAlpha *= alphaMult_;

            GraphicSceneObject obj = mineObjs_[0];
            obj.setAlpha( mineAlpha );

            mineOffset_ = Vector2Util.RotateCopy( mineOffset_, 120 );
            mineAlpha = 0.7f * alpha_ +
                mineOffset_.y / radius_ * 0.6f * alpha_;
            if ( mineAlpha > 1.0f ) {
                mineAlpha = 1.0f;
            }
            mineAlpha *= alphaMult_;

            obj = mineObjs_[1];
            obj.setAlpha( mineAlpha );

            mineOffset_ = Vector2Util.RotateCopy( mineOffset_, 120 );
            mineAlpha = 0.7f * alpha_ +
                mineOffset_.y / radius_ * 0.6f * alpha_;
            if ( mineAlpha > 1.0f ) {
                mineAlpha = 1.0f;
            }
            mineAlpha *= alphaMult_;

            obj = mineObjs_[2];
            obj.setAlpha( mineAlpha );
        }
        public override float getAlpha() {
            return alpha_;
        }

        /// <summary>
        /// Goes through the copy constructor, so the clone owns its own registered scene objects.
        /// </summary>
        public override object Clone() {
            TowerShapeMine copy = new TowerShapeMine( this );
            return copy;
        }

        /// <summary>
        /// Frees only this instance's scene objects; the cached graphics stay in the static
        /// dictionaries.
        /// </summary>
        public override void free() {
            ListUtil.ClearAndFree<GraphicSceneObject>( mineObjs_ );
            ListUtil.ClearAndFree<GraphicSceneObject>( shadowObjs_ );
        }
    }
}
