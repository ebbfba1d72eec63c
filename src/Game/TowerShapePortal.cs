/*
 * Draws portals that come in start/end pairs sharing one color from a fixed palette. When the
 * background graphics load, the loader callbacks scale them and build one start and one end
 * composite graphic per palette color. Static state (NextIndex, the ReleasedIndices stack and
 * IsReleasedIndex) decides which color the next pair gets. The factory methods read that state,
 * while IncPortalColor and free advance it or hand colors back. Each instance wraps one
 * GraphicSceneObject at pos_, with a z-index equal to its y.
 */
using Gfx;
using Loading;
using Math;
using Scene;
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;
using Range = Math.Range;

namespace Game {
    public class TowerShapePortal : TowerShape, LoadableDataObject {

        private static readonly int PORTAL_LINE_WIDTH = 1;

        private static readonly Color FIRST_PORTAL_COLOR = ColorUtil.WHITE;
        private static readonly Color SECOND_PORTAL_COLOR = ColorUtil.WHITE;

        /// <summary>
        /// Palette of seven colors; START_PORTAL_GFXS, END_PORTAL_GFXS and colorIndex_ all index
        /// into it in parallel.
        /// </summary>
        private static List<Color> PORTAL_COLORS = ListUtil.Create<Color>(
            ColorUtil.WHITE,
            ColorUtil.CYAN,
            ColorUtil.GREEN,
            ColorUtil.YELLOW,
            ColorUtil.MAGENTA,
            ColorUtil.ORANGE,
            ColorUtil.LIGHT_BLUE );

        /// <summary>
        /// Empty until SetPortalBgEndGfx runs, so ResetPortalColors and the factory methods need
        /// loading to have finished.
        /// </summary>
        private static List<Graphic> START_PORTAL_GFXS =
            new List<Graphic>();
        private static List<Graphic> END_PORTAL_GFXS =
            new List<Graphic>();

        private static Graphic PortalBgStartGfx;
        private static Graphic PortalBgEndGfx;

        /// <summary>
        /// The graphics handed to the next created pair; they are updated whenever the chosen color
        /// index changes.
        /// </summary>
        private static Graphic CurrStartPortalGfx;
        private static Graphic CurrEndPortalGfx;

        /// <summary>
        /// Advances modulo the palette size, so colors repeat after seven pairs.
        /// </summary>
        private static int NextIndex = 0;

        /// <summary>
        /// Stack of colors given back by freed end portals. While IsReleasedIndex is set, its top
        /// is used instead of NextIndex.
        /// </summary>
        private static bool IsReleasedIndex = false;
        private static List<int> ReleasedIndices = new List<int>();

        private static CustomEase START_PORTAL_ALPHA_PROGRESSION =
            new CustomEase( Vector2Util.ZERO, new Vector2( 0.33f, 1 ), new Vector2[] {
                new Vector2( 1, 0 ) } );
        private static CustomEase END_PORTAL_ALPHA_PROGRESSION =
            new CustomEase( Vector2Util.ZERO, new Vector2( 0.67f, 1 ), new Vector2[] {
                new Vector2( 1, 0 ) } );

        /// <summary>
        /// C# runs static initializers in textual order, so the portal colors declared above are
        /// set before these calls. The opposite gravity signs give the two portals opposite
        /// particle directions.
        /// </summary>
        private static readonly ParticleType FIRST_PORTAL_GFX_PARTICLE_TYPE =
            CreatePortalParticleType( GetShapeRadius(0), GetShapeRadius(0) * 0.25f, FIRST_PORTAL_COLOR,
                GetShapeRadius(0) * 2.0f );
        private static readonly ParticleType SECOND_PORTAL_GFX_PARTICLE_TYPE =
            CreatePortalParticleType( GetShapeRadius(0), GetShapeRadius(0) * 0.25f, SECOND_PORTAL_COLOR,
                -GetShapeRadius(0) * 2.0f );

        private Vector2 pos_;
        private float alpha_;
        /// <summary>
        /// True only for end portals created with incrementIndex set; it decides whether free
        /// returns the color.
        /// </summary>
        private bool releaseColor_;
        /// <summary>
        /// Palette index captured at creation; getColor and free rely on it.
        /// </summary>
        private int colorIndex_;

        private bool isStart_;

        private ZGroup zGroup_;

        private GraphicSceneObject shapeObj_;

        /// <summary>
        /// Clones and registers the scene object. releaseColor_ is copied too, so freeing the clone
        /// also pushes colorIndex_.
        /// </summary>
        private TowerShapePortal( TowerShapePortal o ) {
            pos_ = o.pos_;
            zGroup_ = o.zGroup_;
            alpha_ = o.alpha_;
            colorIndex_ = o.colorIndex_;
            releaseColor_ = o.releaseColor_;
            isStart_ = o.isStart_;

            shapeObj_ = o.shapeObj_.Clone() as GraphicSceneObject;
            SceneMgr.Instance.addSceneObject( shapeObj_ );
        }

        /// <summary>
        /// The z-index starts at pos_.y, and move keeps it equal to the y position.
        /// </summary>
        private TowerShapePortal( Vector2 pos, Graphic graphic, ZGroup zGroup,
            bool releaseColor, int colorIndex, bool isStart ) {
            pos_ = pos;
            zGroup_ = zGroup;
            releaseColor_ = releaseColor;
            colorIndex_ = colorIndex;
            alpha_ = 1.0f;
            isStart_ = isStart;

            shapeObj_ = new GraphicSceneObject( graphic,
                SceneType.COMBAT, pos_, zGroup_, pos_.y );
            SceneMgr.Instance.addSceneObject( shapeObj_ );
        }

        /// <summary>
        /// Requests the two named background graphics, loaded in the background, with static
        /// setters as callbacks.
        /// </summary>
        private static List<Loadable> GetLoadables() {
            List<Loadable> loadables = new List<Loadable>();

            loadables.Add( LoadableObject.CreateInstance<Graphic>( "PortalBgStartGfx",
                SetPortalBgStartGfx ) );
            loadables.Add( LoadableObject.CreateInstance<Graphic>( "PortalBgEndGfx",
                SetPortalBgEndGfx ) );

            return loadables;
        }

        private static LoadBehavior GetLoadBehavior() {
            return LoadBehavior.LOAD_IN_BACKGROUND;
        }

        private static void SetPortalBgStartGfx( object target,
            Graphic val ) {
            TowerShapePortal.PortalBgStartGfx = val;
        }

        /// <summary>
        /// Reads PortalBgStartGfx, so the start background must already be set. For example, a
        /// shape radius of 20 gives ceil(14) = 14 and maxBgRadius = 14 * 2 + 1 + 1 = 30; a
        /// background 60 wide then has its scale multiplied by 0.5.
        /// </summary>
        private static void SetPortalBgEndGfx( object target,
            Graphic val ) {
            TowerShapePortal.PortalBgEndGfx = val;

            int shapeRadius = Mathf.CeilToInt( GetShapeRadius( 0 ) * 0.7f );
            float maxBgRadius = shapeRadius * 2 + PORTAL_LINE_WIDTH + 1;

            float startBgWidth = PortalBgStartGfx.width_;
            float endBgWidth = PortalBgEndGfx.width_;

            PortalBgStartGfx.setScale( maxBgRadius / startBgWidth *
                PortalBgStartGfx.getScale() );
            PortalBgEndGfx.setScale( maxBgRadius / endBgWidth *
                PortalBgEndGfx.getScale() );

            // The shared background is recolored before each Graphic is built from it. The
            // particle systems are freed after construction, so each palette entry gets a start
            // and end graphic in its own color.
            int count = PORTAL_COLORS.Count;
            for ( int i = 0; i < count; i++ ) {
                Color color = PORTAL_COLORS[i];

                PortalBgStartGfx.setColor( color );
                PortalBgEndGfx.setColor( color );

                ParticleType partType = CreateStartParticleType( color );
                ParticleSystem startPartSys = new ParticleSystem( partType );
                START_PORTAL_GFXS.Add( new Graphic(
                    PortalBgStartGfx, startPartSys ) );

                partType = CreateEndParticleType( color );
                ParticleSystem endPartSys = new ParticleSystem( partType );
                END_PORTAL_GFXS.Add( new Graphic(
                    PortalBgEndGfx, endPartSys ) );

                startPartSys.free();
                endPartSys.free();
            }

            // Selects the initial pair using NextIndex.
            CurrStartPortalGfx = START_PORTAL_GFXS[NextIndex];
            CurrEndPortalGfx = END_PORTAL_GFXS[NextIndex];
        }

        /// <summary>
        /// Particles spawn on the outer edge of a 3r by 3r rectangle. Their spawn radius runs from
        /// -r to between -2r and -3r, and they live for 25 units at scale 0.6.
        /// </summary>
        private static ParticleType CreateStartParticleType( Color color ) {
            float shapeRadius = GetShapeRadius( 0 );
            Range initSpawnRadiusRange = new Range( -shapeRadius,
                -shapeRadius );
            Range endSpawnRadiusRange = new Range( shapeRadius * -2,
                shapeRadius * -3 );

            VectorArt art = new VectorArt(
                -3.0f, 0,
                -0.25f, 0.25f,
                ColorUtil.CLEAR, 0, color );
            ParticleEmitter emitter = new ParticleEmitterOuterRectangle(
                shapeRadius * 3.0f, shapeRadius * 3.0f,
                true, Vector2Util.ZERO,
                initSpawnRadiusRange, endSpawnRadiusRange );
            Range lifeRange = new Range(
                25.0f, 25.0f );
            Range scaleRange = new Range(
                0.6f, 0.6f );
            ParticleType partType = new ParticleType(
                emitter, START_PORTAL_ALPHA_PROGRESSION,
                true, 1.0f, 25.0f, lifeRange, scaleRange, art );

            art.free();
            emitter.free();

            return partType;
        }

        /// <summary>
        /// Uses a much smaller 0.35r rectangle with a positive radius, from r to between 2r and
        /// 2.5r, and a larger scale of 0.7.
        /// </summary>
        private static ParticleType CreateEndParticleType( Color color ) {
            float shapeRadius = GetShapeRadius( 0 );
            Range initSpawnRadiusRange = new Range( shapeRadius,
                shapeRadius );
            Range endSpawnRadiusRange = new Range( shapeRadius * 2,
                shapeRadius * 2.5f );

            VectorArt art = new VectorArt(
                0, 3.0f,
                -0.25f, 0.25f,
                ColorUtil.CLEAR, 0, color );

            ParticleEmitter emitter = new ParticleEmitterOuterRectangle(
                shapeRadius * 0.35f, shapeRadius * 0.35f,
                true, Vector2Util.ZERO,
                initSpawnRadiusRange, endSpawnRadiusRange );
            Range lifeRange = new Range(
                25.0f, 25.0f );
            Range scaleRange = new Range(
                0.7f, 0.7f );
            ParticleType partType = new ParticleType(
                emitter, END_PORTAL_ALPHA_PROGRESSION,
                true, 1.0f, 25.0f, lifeRange, scaleRange, art );

            art.free();
            emitter.free();

            return partType;
        }

        /// <summary>
        /// Returns to palette index 0 and forgets every released color.
        /// </summary>
        public static void ResetPortalColors() {
            NextIndex = 0;
            IsReleasedIndex = false;

            CurrStartPortalGfx = START_PORTAL_GFXS[NextIndex];
            CurrEndPortalGfx = END_PORTAL_GFXS[NextIndex];

            ReleasedIndices.Clear();
        }

        /// <summary>
        /// With released colors in use, the top (the color just used) is popped and the next top is
        /// chosen, falling back to NextIndex once the stack is empty. For example, with [2, 4] the
        /// first call picks 2, the next picks NextIndex and clears the flag. Otherwise NextIndex
        /// advances with wrap, so 6 becomes 7 % 7 = 0.
        /// </summary>
        private static void IncPortalColor() {
            int index;
            if ( IsReleasedIndex ) {
                ListUtil.Pop<int>( ReleasedIndices );

                if ( ReleasedIndices.Count > 0 ) {
                    index = ListUtil.Last<int>( ReleasedIndices );
                }
                else {
                    index = NextIndex;
                    IsReleasedIndex = false;
                }
            }
            else {
                ++NextIndex;
                NextIndex %= PORTAL_COLORS.Count;
                index = NextIndex;

                IsReleasedIndex = false;
            }

            CurrStartPortalGfx = START_PORTAL_GFXS[index];
            CurrEndPortalGfx = END_PORTAL_GFXS[index];
        }

        /// <summary>
        /// Positive gravity gives art spanning 0 to 3 vertically, negative gives -3 to 0. The
        /// emitter is a plane of the given width, and particle life equals the width.
        /// </summary>
        private static ParticleType CreatePortalParticleType( float width,
            float height, Color color, float gravity ) {
            VectorArt art = new VectorArt(
                -0.25f, 0.25f,
                gravity > 0 ? 0 : -3, gravity > 0 ? 3 : 0,
                ColorUtil.CLEAR, 0, color );
            ParticleEmitter emitter = new ParticleEmitterPlane(
                width, 0, false, Vector2Util.ZERO,
                new Range( gravity, gravity ), Range.ZERO );

            Range lifeRange = new Range(
                width, width );
            Range scaleRange = new Range(
                0.75f, 0.75f );
            ParticleType partType = new ParticleType(
                emitter, new Range( 0.9f, 0.9f ),
                true, 1.0f, width, lifeRange, scaleRange, art );

            art.free();
            emitter.free();

            return partType;
        }

        /// <summary>
        /// Builds two framed rectangles, 2 * radius wide and 2 * boxHeight tall, at y = -radius and
        /// y = +radius, each with its own particle system. Here radius is 0.8 times the shape
        /// radius and boxHeight is a quarter of that.
        /// </summary>
        public static Graphic CreatePortalGfx( Color color ) {
            float radius = GetShapeRadius( 0 ) * 0.8f;
            float boxHeight = radius * 0.25f;

            Vector2 offset = new Vector2( 0, -radius );

            //  first portal graphics
            VectorArt firstPortalArt = new VectorArt(
                -radius, radius,
                -boxHeight, boxHeight,
                FIRST_PORTAL_COLOR, PORTAL_LINE_WIDTH,
                ColorUtil.CreateColor( FIRST_PORTAL_COLOR, 0.35f ) );
            firstPortalArt.moveTo( offset );

            ParticleSystem firstParticleSys = new ParticleSystem(
                FIRST_PORTAL_GFX_PARTICLE_TYPE );
            // The first particle system sits one unit lower along y than its rectangle.
            firstParticleSys.moveTo( offset + Vector2Util.NEG_UNIT_Y );

            // Mirrors the offset to +radius for the second portal.
            offset.x = 0;
            offset.y = -offset.y;

            //  second portal graphics
            VectorArt secondPortalArt = new VectorArt(
                -radius, radius,
                -boxHeight, boxHeight,
                SECOND_PORTAL_COLOR, PORTAL_LINE_WIDTH,
                ColorUtil.CreateColor( SECOND_PORTAL_COLOR, 0.35f ) );
            secondPortalArt.moveTo( offset );

            ParticleSystem secondParticleSys = new ParticleSystem(
                SECOND_PORTAL_GFX_PARTICLE_TYPE );
            secondParticleSys.moveTo( offset );

            //  portals graphic
            Graphic graphic = new Graphic( firstPortalArt,
                firstParticleSys, secondPortalArt, secondParticleSys );

            // The parts are freed once the composite Graphic has been built from them.
            firstPortalArt.free();
            firstParticleSys.free();
            secondPortalArt.free();
            secondParticleSys.free();

            return graphic;
        }

        /// <summary>
        /// Every first-portal overload ends in the three-argument form, which ignores
        /// incrementIndex and always passes releaseColor false. The color index is the top released
        /// color, or NextIndex.
        /// </summary>
        public static TowerShapePortal CreatePortalShape( Vector2 pos,
            ZGroup zOffset ) {
            TowerShapePortal shape = CreatePortalShape( pos, zOffset, false );
            return shape;
        }

        public static TowerShapePortal CreatePortalShape( Vector2 pos,
            ZGroup zGroup, bool incrementIndex ) {
            TowerShapePortal shape = new TowerShapePortal( pos,
                CurrStartPortalGfx, zGroup, false,
                IsReleasedIndex ? ListUtil.Last<int>(
                ReleasedIndices ) : NextIndex, true );

            return shape;
        }

        public static TowerShapePortal CreatePortalShape( Vector2 pos,
            int lvl, Color color,
            ZGroup zGroup ) {
            TowerShapePortal shape = CreatePortalShape( pos, zGroup, false );

            return shape;
        }

        /// <summary>
        /// Passes through the four-argument overload, which calls the three-argument form with
        /// incrementIndex false, so the shared color is not advanced.
        /// </summary>
        public static TowerShapePortal CreateSecondPortalShape( Vector2 pos,
            ZGroup zGroup ) {
            TowerShapePortal shape = CreateSecondPortalShape( pos, 0, ColorUtil.CLEAR,
                zGroup );
            return shape;
        }

        /// <summary>
        /// The index is read before IncPortalColor runs, so this end portal records the same color
        /// as the start portal created before it. Only this path can set releaseColor_.
        /// </summary>
        public static TowerShapePortal CreateSecondPortalShape( Vector2 pos,
            ZGroup zGroup, bool incrementIndex ) {
            TowerShapePortal shape = new TowerShapePortal( pos,
                CurrEndPortalGfx, zGroup, incrementIndex,
                IsReleasedIndex ? ListUtil.Last<int>(
                ReleasedIndices ) : NextIndex, false );

            if ( incrementIndex ) {
                IncPortalColor();
            }

            return shape;
        }

        public static TowerShapePortal CreateSecondPortalShape( Vector2 pos,
            int lvl, Color color,
            ZGroup zGroup ) {
            TowerShapePortal shape = CreateSecondPortalShape( pos, zGroup, false );

            return shape;
        }

        /// <summary>
        /// Clones without advancing; call this before GetSecondPortalGfx, which advances, to get a
        /// matching pair.
        /// </summary>
        public static Graphic GetFirstPortalGfx() {
            Graphic gfx = CurrStartPortalGfx.Clone() as Graphic;

            return gfx;
        }

        public static Graphic GetSecondPortalGfx() {
            Graphic gfx = CurrEndPortalGfx.Clone() as Graphic;

            IncPortalColor();

            return gfx;
        }

        /// <summary>
        /// Looks up the palette color recorded when this portal was created.
        /// </summary>
        public Color getColor() {
            return PORTAL_COLORS[colorIndex_];
        }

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
        /// <summary>
        /// No per-frame work; the portal's state changes only through move, setAlpha and free.
        /// </summary>
        public override void update( float elapsedTime ) {
        }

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
        /// Keeps the z-index equal to the new y so depth sorting follows the position.
        /// </summary>
        public override void move( Vector2 dist ) {
            pos_ += dist;

            shapeObj_.move( dist );
            shapeObj_.setZIndex( pos_.y );
        }
        public override void moveTo( Vector2 pos ) {
            Vector2 delta = pos - pos_;
            move( delta );
        }
        public override Vector2 getPosition() {
            return pos_;
        }

        public override float getAlpha() {
            return alpha_;
        }
        /// <summary>
        /// Passed straight to the scene object without clamping.
        /// </summary>
        public override void setAlpha( float alpha ) {
            alpha_ = alpha;

            shapeObj_.setAlpha( alpha_ );
        }

        public override object Clone() {
            TowerShapePortal copy = new TowerShapePortal( this );
            return copy;
        }

        /// <summary>
        /// Pushes this color onto the released stack and makes it current, so the next pair created
        /// reuses it. For example, freeing an end portal of color 3 makes the next pair color 3.
        /// </summary>
        public override void free() {
            //  release the portal color for reuse
            if ( releaseColor_ ) {
                ReleasedIndices.Add( colorIndex_ );
                CurrStartPortalGfx = START_PORTAL_GFXS[colorIndex_];
                CurrEndPortalGfx = END_PORTAL_GFXS[colorIndex_];

                IsReleasedIndex = true;
            }

            shapeObj_.free();
        }
    }
}
