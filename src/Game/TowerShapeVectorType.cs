/*
 * Defines a closed set of named tower shapes. Each value pairs a name, passed to the CustomEnum
 * base, with a TowerShapeVectorConfig that produces the shape's points. Callers pick one of the
 * static instances and call getPoints with a scale, which goes straight to the stored config, so
 * all geometry work happens in ShapeConfigCircle, ShapeConfigSimple or ShapeConfigComplex. The
 * instances are built by static field initializers, which C# runs in declaration order, so each
 * helper constant is declared above the shapes that read it. Most shapes are ShapeConfigComplex
 * point lists; the letter shapes use literal coordinates tens of units wide, far larger than the
 * others.
 */
using Math;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Game
{
    /// <summary>
    /// The constructor is private, so the only values are the static readonly fields below; adding
    /// a shape means declaring another field here, below any constants it reads.
    /// </summary>
    public class TowerShapeVectorType : CustomEnum<TowerShapeVectorType>
    {
        /// <summary>
        /// Set once by the constructor but not readonly. Each shape is a single shared static
        /// instance, so reassigning this field changes the points every caller gets for that shape.
        /// </summary>
        internal TowerShapeVectorConfig shapeConfig_;

        /// <summary>
        /// Every call in this class passes a freshly constructed config, so no two shapes share a
        /// config object, even when their arguments match.
        /// </summary>
        private TowerShapeVectorType(string name, TowerShapeVectorConfig shapeConfig) : base(name)
        {
            shapeConfig_ = shapeConfig;
        }

        /// <summary>
        /// Hands scale unchanged to the stored config and returns its list. How scale is applied,
        /// and what comes back for zero or negative scale, is up to that config. For example,
        /// BOOST.getPoints(2f) is exactly its ShapeConfigComplex's getPoints(2f).
        /// </summary>
        public List<Vector2> getPoints(float scale)
        {
            return shapeConfig_.getPoints(scale);
        }

        /// <summary>
        /// ShapeConfigCircle takes no arguments, so this shape's points depend only on the scale
        /// given to getPoints.
        /// </summary>
        public static readonly TowerShapeVectorType CIRCLE = new TowerShapeVectorType("Circle", new ShapeConfigCircle());
        /// <summary>
        /// Mathf.Cos takes radians, and cos(0.5235988) is about 0.866. The three points are
        /// therefore (0, 0.75), (-0.866, -0.75) and (0.866, -0.75), mirror images about the y axis.
        /// </summary>
        public static readonly TowerShapeVectorType TRIANGLE = new TowerShapeVectorType("Triangle", new ShapeConfigComplex(true, false,
            new Vector2(0, 0.75f), new Vector2(-Mathf.Cos(0.5235988f), -0.75f), new Vector2(Mathf.Cos(0.5235988f), -0.75f)));
        /// <summary>
        /// The four ShapeConfigSimple shapes differ only in a float and an int. SQUARE and LOSANGE
        /// both pass 4 and differ only in 45 versus 0, while PENTAGONE and HEXAGONE both pass -90,
        /// with 5 and 6.
        /// </summary>
        public static readonly TowerShapeVectorType PENTAGONE = new TowerShapeVectorType("Pentagone", new ShapeConfigSimple(-90f, 5));
        public static readonly TowerShapeVectorType SQUARE = new TowerShapeVectorType("Square", new ShapeConfigSimple(45f, 4));
        public static readonly TowerShapeVectorType LOSANGE = new TowerShapeVectorType("Losange", new ShapeConfigSimple(0f, 4));
        /// <summary>
        /// This is the only entry passing true for both ShapeConfigComplex flags. Its 20 points
        /// form four groups of five, and each group is the previous one with (x, y) mapped to (y,
        /// -x). For example, (0, 1) becomes (1, 0), and (0.4, 0.6) becomes (0.6, -0.4).
        /// </summary>
        public static readonly TowerShapeVectorType LOSANGE_QUAD = new TowerShapeVectorType("LosangeQuad", new ShapeConfigComplex(true, true,
            new Vector2(0, 1), new Vector2(0.4f, 0.6f), new Vector2(0.2f, 0.4f), new Vector2(0.4f, 0.2f), new Vector2(0.6f, 0.4f),
            new Vector2(1, 0), new Vector2(0.6f, -0.4f), new Vector2(0.4f, -0.2f), new Vector2(0.2f, -0.4f), new Vector2(0.4f, -0.6f),
            new Vector2(0, -1), new Vector2(-0.4f, -0.6f), new Vector2(-0.2f, -0.4f), new Vector2(-0.4f, -0.2f), new Vector2(-0.6f, -0.4f),
            new Vector2(-1, 0), new Vector2(-0.6f, 0.4f), new Vector2(-0.4f, 0.2f), new Vector2(-0.2f, 0.4f), new Vector2(-0.4f, 0.6f)));
        /// <summary>
        /// The last six points are the first six negated, for example (0.7, 0.3) becomes (-0.7,
        /// -0.3), so the shape is symmetric through the origin.
        /// </summary>
        public static readonly TowerShapeVectorType LOSANGE_CHAIN = new TowerShapeVectorType("LosangeChain", new ShapeConfigComplex(true, false,
            new Vector2(0, 1), new Vector2(0.7f, 0.3f), new Vector2(0, -0.4f), new Vector2(-0.4f, 0), new Vector2(0, 0.4f), new Vector2(0.7f, -0.3f),
            new Vector2(0, -1), new Vector2(-0.7f, -0.3f), new Vector2(0, 0.4f), new Vector2(0.4f, 0), new Vector2(0, -0.4f), new Vector2(-0.7f, 0.3f)));
        /// <summary>
        /// There are 16 points in four groups of four, starting at (0, 1), (1, 0), (0, -1) and (-1,
        /// 0). The 0.25/0.75 points satisfy |x| + |y| = 1, so they lie on the straight lines
        /// between those axis points.
        /// </summary>
        public static readonly TowerShapeVectorType LOSANGE_OUT = new TowerShapeVectorType("LosangeOut", new ShapeConfigComplex(true, false,
            new Vector2(0, 1), new Vector2(0.25f, 0.75f), new Vector2(MathUtil.SQRT1_2, MathUtil.SQRT1_2), new Vector2(0.75f, 0.25f),
            new Vector2(1, 0), new Vector2(0.75f, -0.25f), new Vector2(MathUtil.SQRT1_2, -MathUtil.SQRT1_2), new Vector2(0.25f, -0.75f),
            new Vector2(0, -1), new Vector2(-0.25f, -0.75f), new Vector2(-MathUtil.SQRT1_2, -MathUtil.SQRT1_2), new Vector2(-0.75f, -0.25f),
            new Vector2(-1, 0), new Vector2(-0.75f, 0.25f), new Vector2(-MathUtil.SQRT1_2, MathUtil.SQRT1_2), new Vector2(-0.25f, 0.75f)));
        /// <summary>
        /// As in LOSANGE_CHAIN, the second six points negate the first six. (1, 0) and (-1, 0) each
        /// appear twice, once after the axis point and once closing the inner loop.
        /// </summary>
        public static readonly TowerShapeVectorType LOSANGE_ROLL = new TowerShapeVectorType("LosangeRoll", new ShapeConfigComplex(true, false,
            new Vector2(0, 1), new Vector2(1, 0), new Vector2(0.6f, -0.4f), new Vector2(0.2f, 0), new Vector2(0.6f, 0.4f), new Vector2(1, 0),
            new Vector2(0, -1), new Vector2(-1, 0), new Vector2(-0.6f, 0.4f), new Vector2(-0.2f, 0), new Vector2(-0.6f, -0.4f), new Vector2(-1, 0)));
        /// <summary>
        /// Must stay above LOSANGE_BEAM. Static initializers run in textual order, and a constant
        /// declared after the shape would still read as 0 when the shape is built.
        /// </summary>
        private static readonly float LONG_DIST = 0.85f;
        /// <summary>
        /// Derived from LONG_DIST, so it is about 0.15 and the two always sum to 1; changing
        /// LONG_DIST alone keeps that pairing.
        /// </summary>
        private static readonly float SHORT_DIST = 1f - LONG_DIST;
        /// <summary>
        /// Each of the nine coordinates is ±LONG_DIST or ±SHORT_DIST. For example, the first point
        /// is (-0.15, -0.15) and the second is (-0.15, -0.85).
        /// </summary>
        public static readonly TowerShapeVectorType LOSANGE_BEAM = new TowerShapeVectorType("LosangeBeam", new ShapeConfigComplex(true, false,
            new Vector2(-SHORT_DIST, -SHORT_DIST), new Vector2(-SHORT_DIST, -LONG_DIST), new Vector2(-LONG_DIST, -SHORT_DIST),
            new Vector2(LONG_DIST, -SHORT_DIST), new Vector2(SHORT_DIST, -LONG_DIST), new Vector2(SHORT_DIST, LONG_DIST),
            new Vector2(LONG_DIST, SHORT_DIST), new Vector2(-LONG_DIST, SHORT_DIST), new Vector2(-SHORT_DIST, LONG_DIST)));
        /// <summary>
        /// There are six Vector2Util.Create calls, all with second argument 1. The last three use
        /// the first three's first arguments negated: 45, 90, 135 then -45, -90, -135.
        /// </summary>
        public static readonly TowerShapeVectorType XSHAPE = new TowerShapeVectorType("XShape", new ShapeConfigComplex(true, false,
            Vector2Util.Create(45, 1), Vector2Util.Create(90, 1), Vector2Util.Create(135, 1), Vector2Util.Create(-45, 1), Vector2Util.Create(-90, 1), Vector2Util.Create(-135, 1)));
        /// <summary>
        /// The eight calls use only four first arguments, 45, 225, 135 and -45, and each one
        /// appears twice in a different order.
        /// </summary>
        public static readonly TowerShapeVectorType XSQUARE = new TowerShapeVectorType("XSquare", new ShapeConfigComplex(true, false,
            Vector2Util.Create(45, 1), Vector2Util.Create(225, 1), Vector2Util.Create(135, 1), Vector2Util.Create(-45, 1),
            Vector2Util.Create(225, 1), Vector2Util.Create(45, 1), Vector2Util.Create(-45, 1), Vector2Util.Create(135, 1)));
        /// <summary>
        /// The nine calls fall into three runs of three whose first arguments step by 30: 60 to
        /// 120, -60 to 0, and 180 to 240.
        /// </summary>
        public static readonly TowerShapeVectorType XRADIO_ACTIVE = new TowerShapeVectorType("XRadioActive", new ShapeConfigComplex(true, false,
            Vector2Util.Create(60, 1), Vector2Util.Create(90, 1), Vector2Util.Create(120, 1), Vector2Util.Create(-60, 1), Vector2Util.Create(-30, 1), Vector2Util.Create(0, 1), Vector2Util.Create(180, 1), Vector2Util.Create(210, 1), Vector2Util.Create(240, 1)));
        /// <summary>
        /// The first arguments run -45, 0, 45 and then -135, 180, 135.
        /// </summary>
        public static readonly TowerShapeVectorType XLOOP = new TowerShapeVectorType("XLoop", new ShapeConfigComplex(true, false,
            Vector2Util.Create(-45, 1), Vector2Util.Create(0, 1), Vector2Util.Create(45, 1), Vector2Util.Create(-135, 1), Vector2Util.Create(180, 1), Vector2Util.Create(135, 1)));
        /// <summary>
        /// This uses the same four outer points as XDROP, taken in the opposite direction. (0, -1)
        /// appears twice, and (0.87, 0.5), (0, 1) and (-0.87, 0.5) are each visited twice, the
        /// second time after a detour to (±0.87, -0.75).
        /// </summary>
        public static readonly TowerShapeVectorType XARMOR = new TowerShapeVectorType("XArmor", new ShapeConfigComplex(true, false,
            new Vector2(0, -1), new Vector2(0.87f, 0.5f), new Vector2(0, 1), new Vector2(-0.87f, 0.5f), new Vector2(0, -1),
            new Vector2(0.87f, -0.75f), new Vector2(0.87f, 0.5f), new Vector2(0, 1), new Vector2(-0.87f, 0.5f), new Vector2(-0.87f, -0.75f)));
        /// <summary>
        /// The first five points are XDROP's four plus a return to (0, -1). They are followed by
        /// three inner points that mirror each other about the y axis: (-0.5742, -0.01), (0, 0.32)
        /// and (0.5742, -0.01).
        /// </summary>
        public static readonly TowerShapeVectorType XDOUBLE_DROP = new TowerShapeVectorType("XDoubleDrop", new ShapeConfigComplex(true, false,
            new Vector2(0, -1), new Vector2(-0.87f, 0.5f), new Vector2(0, 1), new Vector2(0.87f, 0.5f), new Vector2(0, -1),
            new Vector2(-0.5742f, -0.01f), new Vector2(0, 0.32f), new Vector2(0.5742f, -0.01f)));
        /// <summary>
        /// Four points, mirrored about the y axis, with x at ±0.87.
        /// </summary>
        public static readonly TowerShapeVectorType XDROP = new TowerShapeVectorType("XDrop", new ShapeConfigComplex(true, false,
            new Vector2(0, -1), new Vector2(-0.87f, 0.5f), new Vector2(0, 1), new Vector2(0.87f, 0.5f)));
        public static readonly TowerShapeVectorType HEXAGONE = new TowerShapeVectorType("Hexagone", new ShapeConfigSimple(-90f, 6));
        /// <summary>
        /// The Create calls at -90 and 90 sit at positions 1 and 6. Each is followed by four ±0.433
        /// points, and the second run is the first run negated in the same order.
        /// </summary>
        public static readonly TowerShapeVectorType HEXAGONE_WEIRD = new TowerShapeVectorType("HexagoneWeird", new ShapeConfigComplex(true, false,
            Vector2Util.Create(-90, 1), new Vector2(-0.433f, -0.75f), new Vector2(0.433f, -0.25f), new Vector2(0.433f, 0.25f), new Vector2(-0.433f, 0.75f),
            Vector2Util.Create(90, 1), new Vector2(0.433f, 0.75f), new Vector2(-0.433f, 0.25f), new Vector2(-0.433f, -0.25f), new Vector2(0.433f, -0.75f)));
        /// <summary>
        /// The first arguments -90 and 90 each appear twice, alternating with -150, -30, 150 and
        /// 30.
        /// </summary>
        public static readonly TowerShapeVectorType HEXAGONE_CROSS = new TowerShapeVectorType("HexagoneCross", new ShapeConfigComplex(true, false,
            Vector2Util.Create(-90, 1), Vector2Util.Create(-150, 1), Vector2Util.Create(90, 1), Vector2Util.Create(-30, 1), Vector2Util.Create(-90, 1), Vector2Util.Create(150, 1), Vector2Util.Create(90, 1), Vector2Util.Create(30, 1)));
        /// <summary>
        /// (-0.29, -0.5) appears twice, closing each of two runs of three Create calls, -90, 30,
        /// 150 and -30, 90, -150.
        /// </summary>
        public static readonly TowerShapeVectorType HEXAGONE_STAR = new TowerShapeVectorType("HexagoneStar", new ShapeConfigComplex(true, false,
            Vector2Util.Create(-90, 1), Vector2Util.Create(30, 1), Vector2Util.Create(150, 1), new Vector2(-0.29f, -0.5f), Vector2Util.Create(-30, 1), Vector2Util.Create(90, 1), Vector2Util.Create(-150, 1), new Vector2(-0.29f, -0.5f)));
        /// <summary>
        /// There are 30 points in six groups of five. Each group starts with a Create call at -90,
        /// -30, 30, 90, 150 or -150 and then has four literal points. Each group's literals negate
        /// those three groups earlier, for example (0.29, -0.833) and (-0.29, 0.833).
        /// </summary>
        public static readonly TowerShapeVectorType HEXAGONE_FLAKE = new TowerShapeVectorType("HexagoneFlake", new ShapeConfigComplex(true, false,
            Vector2Util.Create(-90, 1), new Vector2(0.29f, -0.833f), new Vector2(0.19f, -0.67f), new Vector2(0.48f, -0.5f), new Vector2(0.58f, -0.67f),
            Vector2Util.Create(-30, 1), new Vector2(0.87f, -0.167f), new Vector2(0.67f, -0.167f), new Vector2(0.67f, 0.167f), new Vector2(0.87f, 0.167f),
            Vector2Util.Create(30, 1), new Vector2(0.58f, 0.67f), new Vector2(0.48f, 0.5f), new Vector2(0.19f, 0.67f), new Vector2(0.29f, 0.833f),
            Vector2Util.Create(90, 1), new Vector2(-0.29f, 0.833f), new Vector2(-0.19f, 0.67f), new Vector2(-0.48f, 0.5f), new Vector2(-0.58f, 0.67f),
            Vector2Util.Create(150, 1), new Vector2(-0.87f, 0.167f), new Vector2(-0.67f, 0.167f), new Vector2(-0.67f, -0.167f), new Vector2(-0.87f, -0.167f),
            Vector2Util.Create(-150, 1), new Vector2(-0.58f, -0.67f), new Vector2(-0.48f, -0.5f), new Vector2(-0.19f, -0.67f), new Vector2(-0.29f, -0.833f)));
        /// <summary>
        /// This is the only entry passing false as the first flag. Vector2Util.ZERO at positions 1,
        /// 7 and 13 splits the 18 points into three runs for first arguments -90, 30 and 150. In
        /// each run the two summed points add Create(a, 0.6) to Create offsets at a−90 and a+90;
        /// for a = 30 these are -60 and 120. The list ends at Create(150, 0.2) without returning to
        /// ZERO.
        /// </summary>
        public static readonly TowerShapeVectorType HEXAGONE_CUBE = new TowerShapeVectorType("HexagoneCube", new ShapeConfigComplex(false, false,
            Vector2Util.ZERO, Vector2Util.Create(-90, 0.2f),
            Vector2Util.Create(-90, 0.6f) + Vector2Util.Create(180, 0.6928f), Vector2Util.Create(-90, 1),
            Vector2Util.Create(-90, 0.6f) + Vector2Util.Create(0, 0.6928f), Vector2Util.Create(-90, 0.2f), Vector2Util.ZERO, Vector2Util.Create(30, 0.2f),
            Vector2Util.Create(30, 0.6f) + Vector2Util.Create(-60, 0.6928f), Vector2Util.Create(30, 1),
            Vector2Util.Create(30, 0.6f) + Vector2Util.Create(120, 0.6928f), Vector2Util.Create(30, 0.2f), Vector2Util.ZERO, Vector2Util.Create(150, 0.2f),
            Vector2Util.Create(150, 0.6f) + Vector2Util.Create(60, 0.6928f), Vector2Util.Create(150, 1),
            Vector2Util.Create(150, 0.6f) + Vector2Util.Create(240, 0.6928f), Vector2Util.Create(150, 0.2f)));
        /// <summary>
        /// Four Create calls with second argument 1, at ±35 and ±145.
        /// </summary>
        public static readonly TowerShapeVectorType RECTANGLE = new TowerShapeVectorType("Rectangle", new ShapeConfigComplex(true, false,
            Vector2Util.Create(35, 1), Vector2Util.Create(145, 1), Vector2Util.Create(-145, 1), Vector2Util.Create(-35, 1)));
        /// <summary>
        /// (-0.25, -0.5736) is both the first and the sixth point, and the ±0.25, ±0.5736 points
        /// mirror each other through the origin.
        /// </summary>
        public static readonly TowerShapeVectorType RECTANGLE_CLUSTER = new TowerShapeVectorType("RectangleCluster", new ShapeConfigComplex(true, false,
            new Vector2(-0.25f, -0.5736f), Vector2Util.Create(-145, 1), Vector2Util.Create(145, 1), new Vector2(0.25f, 0.5736f), new Vector2(0.25f, -0.5736f),
            new Vector2(-0.25f, -0.5736f), new Vector2(-0.25f, 0.5736f), Vector2Util.Create(35, 1), Vector2Util.Create(-35, 1)));
        /// <summary>
        /// Many neighbouring points differ by only 0.001, so consecutive segments nearly overlap.
        /// (0, 0) appears four times, once in each of four groups built around the Create calls at
        /// -145, 145, 35 and -35.
        /// </summary>
        public static readonly TowerShapeVectorType RECTANGLE_SNIPE = new TowerShapeVectorType("RectangleSnipe", new ShapeConfigComplex(true, false,
            new Vector2(0.001f, 0), new Vector2(0, 0), new Vector2(0, -0.8536f), new Vector2(-0.001f, -0.8536f), new Vector2(-0.001f, -0.5736f), Vector2Util.Create(-145, 1),
            new Vector2(-0.82f, -0.001f), new Vector2(0, -0.001f), new Vector2(0, 0), new Vector2(-1.1f, 0), new Vector2(-1.1f, 0.001f), new Vector2(-0.82f, 0.001f), Vector2Util.Create(145, 1),
            new Vector2(-0.001f, 0.5736f), new Vector2(-0.001f, 0), new Vector2(0, 0), new Vector2(0, 0.8536f), new Vector2(0.001f, 0.8536f), new Vector2(0.001f, 0.5736f), Vector2Util.Create(35, 1),
            new Vector2(0.82f, 0.001f), new Vector2(0, 0.001f), new Vector2(0, 0), new Vector2(1.1f, 0), new Vector2(1.1f, -0.001f), new Vector2(0.82f, -0.001f), Vector2Util.Create(-35, 1),
            new Vector2(0.001f, -0.5736f)));
        /// <summary>
        /// There are two halves, one built on -145 and 145 at x -0.25 and 0, the other on -35 and
        /// 35 at x 0.25 and 0. In each half, 0.2868 is half of 0.5736 and the 0.5 Create calls
        /// halve the length-1 calls at the same first arguments.
        /// </summary>
        public static readonly TowerShapeVectorType RECTANGLE_LINGER = new TowerShapeVectorType("RectangleLinger", new ShapeConfigComplex(true, false,
            new Vector2(-0.25f, -0.2868f), new Vector2(-0.25f, -0.5736f), Vector2Util.Create(-145, 1), Vector2Util.Create(145, 1), new Vector2(0, 0.5736f),
            new Vector2(0, 0.2868f), Vector2Util.Create(145, 0.5f), Vector2Util.Create(-145, 0.5f), new Vector2(0.25f, -0.2868f), new Vector2(0.25f, -0.5736f),
            Vector2Util.Create(-35, 1), Vector2Util.Create(35, 1), new Vector2(0, 0.5736f), new Vector2(0, 0.2868f), Vector2Util.Create(35, 0.5f),
            Vector2Util.Create(-35, 0.5f)));
        /// <summary>
        /// Four groups of five, each starting at a length-1 Create call at -145, -35, 35 or 145.
        /// The inner values 0.2868, 0.0868, 0.41 and 0.1 are halves of 0.5736, 0.1736, 0.82 and
        /// 0.2.
        /// </summary>
        public static readonly TowerShapeVectorType RECTANGLE_KNOCKBACK = new TowerShapeVectorType("RectangleKnockback", new ShapeConfigComplex(true, false,
            Vector2Util.Create(-145, 1), new Vector2(-0.2f, -0.5736f), new Vector2(-0.1f, -0.2868f), new Vector2(0.1f, -0.2868f),
            new Vector2(0.2f, -0.5736f), Vector2Util.Create(-35, 1), new Vector2(0.82f, -0.1736f), new Vector2(0.41f, -0.0868f), new Vector2(0.41f, 0.0868f),
            new Vector2(0.82f, 0.1736f), Vector2Util.Create(35, 1), new Vector2(0.2f, 0.5736f), new Vector2(0.1f, 0.2868f), new Vector2(-0.1f, 0.2868f),
            new Vector2(-0.2f, 0.5736f), Vector2Util.Create(145, 1), new Vector2(-0.82f, 0.1736f), new Vector2(-0.41f, 0.0868f), new Vector2(-0.41f, -0.0868f),
            new Vector2(-0.82f, -0.1736f)));
        /// <summary>
        /// The left half visits (-0.819, 0) and (-SQRT1_2 * 0.5, 0) twice each, once going out and
        /// once coming back. The right half repeats this with positive x.
        /// </summary>
        public static readonly TowerShapeVectorType RECTANGLE_TIE_FIGHTER = new TowerShapeVectorType("RectangleTieFighter", new ShapeConfigComplex(true, false,
            Vector2Util.Create(-135, 0.5f), new Vector2(-MathUtil.SQRT1_2 * 0.5f, 0), new Vector2(-0.819f, 0), Vector2Util.Create(-145, 1), Vector2Util.Create(145, 1),
            new Vector2(-0.819f, 0), new Vector2(-MathUtil.SQRT1_2 * 0.5f, 0), Vector2Util.Create(135, 0.5f), Vector2Util.Create(45, 0.5f),
            new Vector2(MathUtil.SQRT1_2 * 0.5f, 0), new Vector2(0.819f, 0), Vector2Util.Create(35, 1), Vector2Util.Create(-35, 1), new Vector2(0.819f, 0),
            new Vector2(MathUtil.SQRT1_2 * 0.5f, 0), Vector2Util.Create(-45, 0.5f)));
        /// <summary>
        /// Eight points, in which each ±0.35, ±0.574 point is paired with its negation.
        /// </summary>
        public static readonly TowerShapeVectorType RECTANGLE_INVERSION = new TowerShapeVectorType("RectangleInversion", new ShapeConfigComplex(true, false,
            Vector2Util.Create(-145, 1), new Vector2(-0.35f, -0.574f), new Vector2(0.35f, 0.574f), Vector2Util.Create(35, 1), Vector2Util.Create(-35, 1),
            new Vector2(0.35f, -0.574f), new Vector2(-0.35f, 0.574f), Vector2Util.Create(145, 1)));
        /// <summary>
        /// Length-1 Create calls at -145, 145, 35 and -35 alternate with shorter ones at -180, 90,
        /// 0 and -90. The lengths are 0.61425 for -180 and 0, and 0.42225003 for 90 and -90.
        /// </summary>
        public static readonly TowerShapeVectorType RECTANGLE_EXPLOSION = new TowerShapeVectorType("RectangleExplosion", new ShapeConfigComplex(true, false,
            Vector2Util.Create(-145, 1), Vector2Util.Create(-180, 0.61425f), Vector2Util.Create(145, 1), Vector2Util.Create(90, 0.42225003f), Vector2Util.Create(35, 1),
            Vector2Util.Create(0, 0.61425f), Vector2Util.Create(-35, 1), Vector2Util.Create(-90, 0.42225003f)));
        /// <summary>
        /// BLINK_WIDTH and INNER_WIDTH must stay declared before BLINK, because static initializers
        /// run in textual order.
        /// </summary>
        private static readonly float BLINK_WIDTH = 0.8f;
        private static readonly float INNER_WIDTH = 0.15f;
        /// <summary>
        /// All 12 coordinates are ±0.8 or ±0.15. For example, the first two points are (-0.8, -0.8)
        /// and (-0.8, -0.15).
        /// </summary>
        public static readonly TowerShapeVectorType BLINK = new TowerShapeVectorType("Blink", new ShapeConfigComplex(true, false,
            new Vector2(-BLINK_WIDTH, -BLINK_WIDTH), new Vector2(-BLINK_WIDTH, -INNER_WIDTH),
            new Vector2(BLINK_WIDTH, -INNER_WIDTH), new Vector2(BLINK_WIDTH, -BLINK_WIDTH),
            new Vector2(INNER_WIDTH, -BLINK_WIDTH), new Vector2(INNER_WIDTH, BLINK_WIDTH),
            new Vector2(BLINK_WIDTH, BLINK_WIDTH), new Vector2(BLINK_WIDTH, INNER_WIDTH),
            new Vector2(-BLINK_WIDTH, INNER_WIDTH), new Vector2(-BLINK_WIDTH, BLINK_WIDTH),
            new Vector2(-INNER_WIDTH, BLINK_WIDTH), new Vector2(-INNER_WIDTH, -BLINK_WIDTH)));
        /// <summary>
        /// PORTAL and DECOY pass identical arguments, but each builds its own ShapeConfigComplex
        /// and CustomEnum instance.
        /// </summary>
        public static readonly TowerShapeVectorType PORTAL = new TowerShapeVectorType("Portal", new ShapeConfigComplex(true, false,
            Vector2Util.Create(45, 1), Vector2Util.Create(135, 1), Vector2Util.Create(225, 1), Vector2Util.Create(315, 1)));
        public static readonly TowerShapeVectorType DECOY = new TowerShapeVectorType("Decoy", new ShapeConfigComplex(true, false,
            Vector2Util.Create(45, 1), Vector2Util.Create(135, 1), Vector2Util.Create(225, 1), Vector2Util.Create(315, 1)));
        /// <summary>
        /// BOOST_LENGTH must precede THIRD_BOOST_LENGTH, and both must precede BOOST. Reordering
        /// them would leave a 0 in the points, since static initializers run top to bottom.
        /// </summary>
        private static readonly float BOOST_LENGTH = 0.9f;
        /// <summary>
        /// This is 0.9 / 3, about 0.3.
        /// </summary>
        private static readonly float THIRD_BOOST_LENGTH = BOOST_LENGTH / 3;
        /// <summary>
        /// Every coordinate is ±0.9 or ±0.3. Taken in order, the 12 points step around a plus
        /// outline whose arms are 0.6 wide and reach ±0.9.
        /// </summary>
        public static readonly TowerShapeVectorType BOOST = new TowerShapeVectorType("Boost", new ShapeConfigComplex(true, false,
                new Vector2(-BOOST_LENGTH, -THIRD_BOOST_LENGTH), new Vector2(-THIRD_BOOST_LENGTH, -THIRD_BOOST_LENGTH),
                new Vector2(-THIRD_BOOST_LENGTH, -BOOST_LENGTH), new Vector2(THIRD_BOOST_LENGTH, -BOOST_LENGTH),
                new Vector2(THIRD_BOOST_LENGTH, -THIRD_BOOST_LENGTH), new Vector2(BOOST_LENGTH, -THIRD_BOOST_LENGTH),
                new Vector2(BOOST_LENGTH, THIRD_BOOST_LENGTH), new Vector2(THIRD_BOOST_LENGTH, THIRD_BOOST_LENGTH),
                new Vector2(THIRD_BOOST_LENGTH, BOOST_LENGTH), new Vector2(-THIRD_BOOST_LENGTH, BOOST_LENGTH),
                new Vector2(-THIRD_BOOST_LENGTH, THIRD_BOOST_LENGTH), new Vector2(-BOOST_LENGTH, THIRD_BOOST_LENGTH)));
        /// <summary>
        /// This is 22 points spanning x -10.05 to 10.05 and y -25.2 to 25.2. Two runs of eight
        /// points offset from (4.95, ±20.1) use first arguments stepping by 10 and a fixed 5.1.
        /// That 5.1 is the gap from 4.95 to 10.05 and from 20.1 to 25.2, so the runs meet the
        /// neighbouring straight points.
        /// </summary>
        public static readonly TowerShapeVectorType D_SHAPE = new TowerShapeVectorType("DShape", new ShapeConfigComplex(true, false,
            new Vector2(-10.05f, -25.2f), new Vector2(4.95f, -25.2f), new Vector2(4.95f, -20.1f) + Vector2Util.Create(-80, 5.1f),
            new Vector2(4.95f, -20.1f) + Vector2Util.Create(-70, 5.1f), new Vector2(4.95f, -20.1f) + Vector2Util.Create(-60, 5.1f),
            new Vector2(4.95f, -20.1f) + Vector2Util.Create(-50, 5.1f), new Vector2(4.95f, -20.1f) + Vector2Util.Create(-40, 5.1f),
            new Vector2(4.95f, -20.1f) + Vector2Util.Create(-30, 5.1f), new Vector2(4.95f, -20.1f) + Vector2Util.Create(-20, 5.1f),
            new Vector2(4.95f, -20.1f) + Vector2Util.Create(-10, 5.1f), new Vector2(10.05f, -20.1f), new Vector2(10.05f, 20.1f),
            new Vector2(4.95f, 20.1f) + Vector2Util.Create(10, 5.1f), new Vector2(4.95f, 20.1f) + Vector2Util.Create(20, 5.1f),
            new Vector2(4.95f, 20.1f) + Vector2Util.Create(30, 5.1f), new Vector2(4.95f, 20.1f) + Vector2Util.Create(40, 5.1f),
            new Vector2(4.95f, 20.1f) + Vector2Util.Create(50, 5.1f), new Vector2(4.95f, 20.1f) + Vector2Util.Create(60, 5.1f),
            new Vector2(4.95f, 20.1f) + Vector2Util.Create(70, 5.1f), new Vector2(4.95f, 20.1f) + Vector2Util.Create(80, 5.1f),
            new Vector2(4.95f, 25.2f), new Vector2(-10.05f, 25.2f)));
        /// <summary>
        /// This is a rectangle at x ±5.03 and y ±19.91, lying inside D_SHAPE's x range of ±10.05
        /// and y range of ±25.2.
        /// </summary>
        public static readonly TowerShapeVectorType INNER_D_SHAPE = new TowerShapeVectorType("InnerDShape", new ShapeConfigComplex(true, false,
            new Vector2(-5.03f, -19.91f), new Vector2(-5.03f, 19.91f), new Vector2(5.03f, 19.91f), new Vector2(5.03f, -19.91f)));
        /// <summary>
        /// This triangle's top edge is at y 8.06 with x ±3.72, and its third point is at (0,
        /// -14.87).
        /// </summary>
        public static readonly TowerShapeVectorType INNER_A_SHAPE = new TowerShapeVectorType("InnerAShape", new ShapeConfigComplex(true, false,
            new Vector2(-3.72f, 8.06f), new Vector2(3.72f, 8.06f), new Vector2(0, -14.87f)));
        /// <summary>
        /// Eight points, mirrored in x. The pair at y -25.2 is 7.34 apart and the outer pair at y
        /// 25.2 is 23.12 apart, while the inner notch points sit at (±4.52, 13.36).
        /// </summary>
        public static readonly TowerShapeVectorType A_SHAPE = new TowerShapeVectorType("AShape", new ShapeConfigComplex(true, false,
            new Vector2(3.67f, -25.2f), new Vector2(11.56f, 25.2f), new Vector2(6.33f, 25.2f), new Vector2(4.52f, 13.36f),
            new Vector2(-4.52f, 13.36f), new Vector2(-6.33f, 25.2f), new Vector2(-11.56f, 25.2f), new Vector2(-3.67f, -25.2f)));
        /// <summary>
        /// Eight points, mirrored in x. The bar lies between y -25.2 and -20.1 with x ±9.6, and the
        /// stem runs to y 25.2 with x ±2.76.
        /// </summary>
        public static readonly TowerShapeVectorType T_SHAPE = new TowerShapeVectorType("TShape", new ShapeConfigComplex(true, false,
            new Vector2(9.6f, -25.2f), new Vector2(9.6f, -20.1f), new Vector2(2.76f, -20.1f), new Vector2(2.76f, 25.2f),
            new Vector2(-2.76f, 25.2f), new Vector2(-2.76f, -20.1f), new Vector2(-9.6f, -20.1f), new Vector2(-9.6f, -25.2f)));
        /// <summary>
        /// The first eight points match F_SHAPE. E then adds the bottom bar at y 20.1 to 25.2,
        /// while F ends at (-4.02, 25.2) and (-9.15, 25.2).
        /// </summary>
        public static readonly TowerShapeVectorType E_SHAPE = new TowerShapeVectorType("EShape", new ShapeConfigComplex(true, false,
            new Vector2(-9.15f, -25.2f), new Vector2(9.15f, -25.2f), new Vector2(9.15f, -20.1f), new Vector2(-4.02f, -20.1f),
            new Vector2(-4.02f, -5.17f), new Vector2(6.53f, -5.17f), new Vector2(6.53f, 0), new Vector2(-4.02f, 0),
            new Vector2(-4.02f, 20.1f), new Vector2(9.15f, 20.1f), new Vector2(9.15f, 25.2f), new Vector2(-9.15f, 25.2f)));
        public static readonly TowerShapeVectorType F_SHAPE = new TowerShapeVectorType("FShape", new ShapeConfigComplex(true, false,
            new Vector2(-9.15f, -25.2f), new Vector2(9.15f, -25.2f), new Vector2(9.15f, -20.1f), new Vector2(-4.02f, -20.1f),
            new Vector2(-4.02f, -5.17f), new Vector2(6.53f, -5.17f), new Vector2(6.53f, 0), new Vector2(-4.02f, 0),
            new Vector2(-4.02f, 25.2f), new Vector2(-9.15f, 25.2f)));
        /// <summary>
        /// Ten points. The diagonal runs from (-5.03, -25.2) up to (5.03, 7.81), and from (4.85,
        /// 25.2) down to (-5.03, -7.81).
        /// </summary>
        public static readonly TowerShapeVectorType N_SHAPE = new TowerShapeVectorType("NShape", new ShapeConfigComplex(true, false,
            new Vector2(-10.15f, -25.2f), new Vector2(-5.03f, -25.2f), new Vector2(5.03f, 7.81f), new Vector2(5.03f, -25.2f),
            new Vector2(10.15f, -25.2f), new Vector2(10.15f, 25.2f), new Vector2(4.85f, 25.2f), new Vector2(-5.03f, -7.81f),
            new Vector2(-5.03f, 25.2f), new Vector2(-10.15f, 25.2f)));
        /// <summary>
        /// This has six runs of eight offset points, using a fixed 5.13 and first arguments
        /// stepping by 10, around (4.62, -20.1), (4.62, 0), (4.62, 20.1), (-4.62, 20.1), (-4.62,
        /// -5.16) and (-4.62, -20.1). For example, 4.62 + 5.13 = 9.75 is the x of the straight
        /// point after the first run.
        /// </summary>
        public static readonly TowerShapeVectorType S_SHAPE = new TowerShapeVectorType("SShape", new ShapeConfigComplex(true, false,
            new Vector2(4.62f, -25.2f), new Vector2(4.62f, -20.1f) + Vector2Util.Create(-80, 5.13f), new Vector2(4.62f, -20.1f) + Vector2Util.Create(-70, 5.13f),
            new Vector2(4.62f, -20.1f) + Vector2Util.Create(-60, 5.13f), new Vector2(4.62f, -20.1f) + Vector2Util.Create(-50, 5.13f), new Vector2(4.62f, -20.1f) + Vector2Util.Create(-40, 5.13f),
            new Vector2(4.62f, -20.1f) + Vector2Util.Create(-30, 5.13f), new Vector2(4.62f, -20.1f) + Vector2Util.Create(-20, 5.13f), new Vector2(4.62f, -20.1f) + Vector2Util.Create(-10, 5.13f),
            new Vector2(9.75f, -20.1f), new Vector2(9.75f, -14.11f), new Vector2(4.62f, -14.11f), new Vector2(4.62f, -20.1f),
            new Vector2(-4.62f, -20.1f), new Vector2(-4.62f, -5.16f), new Vector2(4.62f, -5.16f), new Vector2(4.62f, 0) + Vector2Util.Create(-80, 5.13f),
            new Vector2(4.62f, 0) + Vector2Util.Create(-70, 5.13f), new Vector2(4.62f, 0) + Vector2Util.Create(-60, 5.13f), new Vector2(4.62f, 0) + Vector2Util.Create(-50, 5.13f),
            new Vector2(4.62f, 0) + Vector2Util.Create(-40, 5.13f), new Vector2(4.62f, 0) + Vector2Util.Create(-30, 5.13f), new Vector2(4.62f, 0) + Vector2Util.Create(-20, 5.13f),
            new Vector2(4.62f, 0) + Vector2Util.Create(-10, 5.13f), new Vector2(9.75f, 0), new Vector2(9.75f, 20.1f),
            new Vector2(4.62f, 20.1f) + Vector2Util.Create(10, 5.13f), new Vector2(4.62f, 20.1f) + Vector2Util.Create(20, 5.13f), new Vector2(4.62f, 20.1f) + Vector2Util.Create(30, 5.13f),
            new Vector2(4.62f, 20.1f) + Vector2Util.Create(40, 5.13f), new Vector2(4.62f, 20.1f) + Vector2Util.Create(50, 5.13f), new Vector2(4.62f, 20.1f) + Vector2Util.Create(60, 5.13f),
            new Vector2(4.62f, 20.1f) + Vector2Util.Create(70, 5.13f), new Vector2(4.62f, 20.1f) + Vector2Util.Create(80, 5.13f), new Vector2(4.62f, 25.2f),
            new Vector2(-4.62f, 25.2f), new Vector2(-4.62f, 20.1f) + Vector2Util.Create(100, 5.13f), new Vector2(-4.62f, 20.1f) + Vector2Util.Create(110, 5.13f),
            new Vector2(-4.62f, 20.1f) + Vector2Util.Create(120, 5.13f), new Vector2(-4.62f, 20.1f) + Vector2Util.Create(130, 5.13f), new Vector2(-4.62f, 20.1f) + Vector2Util.Create(140, 5.13f),
            new Vector2(-4.62f, 20.1f) + Vector2Util.Create(150, 5.13f), new Vector2(-4.62f, 20.1f) + Vector2Util.Create(160, 5.13f), new Vector2(-4.62f, 20.1f) + Vector2Util.Create(170, 5.13f),
            new Vector2(-9.75f, 20.1f), new Vector2(-9.75f, 14.11f), new Vector2(-4.62f, 14.11f), new Vector2(-4.62f, 20.1f),
            new Vector2(4.62f, 20.1f), new Vector2(4.62f, 0), new Vector2(-4.62f, 0), new Vector2(-4.62f, -5.16f) + Vector2Util.Create(100, 5.13f),
            new Vector2(-4.62f, -5.16f) + Vector2Util.Create(110, 5.13f), new Vector2(-4.62f, -5.16f) + Vector2Util.Create(120, 5.13f), new Vector2(-4.62f, -5.16f) + Vector2Util.Create(130, 5.13f),
            new Vector2(-4.62f, -5.16f) + Vector2Util.Create(140, 5.13f), new Vector2(-4.62f, -5.16f) + Vector2Util.Create(150, 5.13f), new Vector2(-4.62f, -5.16f) + Vector2Util.Create(160, 5.13f),
            new Vector2(-4.62f, -5.16f) + Vector2Util.Create(170, 5.13f), new Vector2(-9.75f, -5.16f), new Vector2(-9.75f, -20.1f),
            new Vector2(-4.62f, -20.1f) + Vector2Util.Create(-170, 5.13f), new Vector2(-4.62f, -20.1f) + Vector2Util.Create(-160, 5.13f), new Vector2(-4.62f, -20.1f) + Vector2Util.Create(-150, 5.13f),
            new Vector2(-4.62f, -20.1f) + Vector2Util.Create(-140, 5.13f), new Vector2(-4.62f, -20.1f) + Vector2Util.Create(-130, 5.13f), new Vector2(-4.62f, -20.1f) + Vector2Util.Create(-120, 5.13f),
            new Vector2(-4.62f, -20.1f) + Vector2Util.Create(-110, 5.13f), new Vector2(-4.62f, -20.1f) + Vector2Util.Create(-100, 5.13f), new Vector2(-4.62f, -25.2f)));
        /// <summary>
        /// The vertical (0, -3)–(0, 3) segment is visited twice, once after each end bar at x -2.5
        /// and 2.5.
        /// </summary>
        public static readonly TowerShapeVectorType I_SHAPE = new TowerShapeVectorType("IShape", new ShapeConfigComplex(true, false,
            new Vector2(-2.5f, -3f), new Vector2(0f, -3f), new Vector2(0, 3f), new Vector2(-2.5f, 3f), new Vector2(2.5f, 3f), new Vector2(0, 3f), new Vector2(0, -3f), new Vector2(2.5f, -3f)));
        /// <summary>
        /// After reaching (1.5, 3), the list retraces (1.5, 0), (-0.5, 0) and (-1.5, 1), so it ends
        /// inside the shape rather than at its first point.
        /// </summary>
        public static readonly TowerShapeVectorType n_SHAPE = new TowerShapeVectorType("nShape", new ShapeConfigComplex(true, false,
            new Vector2(-1.5f, 3f), new Vector2(-1.5f, 0), new Vector2(-1.5f, 1f), new Vector2(-0.5f, 0), new Vector2(1.5f, 0), new Vector2(1.5f, 3f), new Vector2(1.5f, 0), new Vector2(-0.5f, 0), new Vector2(-1.5f, 1f)));
        /// <summary>
        /// Of the 18 points, positions 11 to 18 are positions 9 back to 2 in reverse after the turn
        /// at (-1.5, 2.5). The list therefore ends at (-1, 0), not at the first point (1.5, 0).
        /// </summary>
        public static readonly TowerShapeVectorType s_SHAPE = new TowerShapeVectorType("sShape", new ShapeConfigComplex(true, false,
            new Vector2(1.5f, 0f), new Vector2(-1f, 0f), new Vector2(-1.5f, 0.5f), new Vector2(-1.5f, 1f), new Vector2(-1f, 1.5f), new Vector2(1f, 1.5f), new Vector2(1.5f, 2f), new Vector2(1.5f, 3f), new Vector2(-1f, 3f), new Vector2(-1.5f, 2.5f), new Vector2(-1f, 3f), new Vector2(1.5f, 3f), new Vector2(1.5f, 2f), new Vector2(1f, 1.5f), new Vector2(-1f, 1.5f), new Vector2(-1.5f, 1), new Vector2(-1.5f, 0.5f), new Vector2(-1f, 0f)));
        /// <summary>
        /// The list returns to (0, -1) after each of the three short strokes, to (-1, -1), (0, -2)
        /// and (1, -1).
        /// </summary>
        public static readonly TowerShapeVectorType t_SHAPE = new TowerShapeVectorType("tShape", new ShapeConfigComplex(true, false,
            new Vector2(0, 3f), new Vector2(0, -1f), new Vector2(-1, -1f), new Vector2(0, -1f), new Vector2(0, -2f), new Vector2(0, -1f), new Vector2(1, -1f), new Vector2(0, -1f)));
        /// <summary>
        /// Two points only; every lowercase shape keeps x within ±1.5 and y within -2 to 5.
        /// </summary>
        public static readonly TowerShapeVectorType l_SHAPE = new TowerShapeVectorType("lShape", new ShapeConfigComplex(true, false,
            new Vector2(0, 3f), new Vector2(0, -2f)));
        /// <summary>
        /// Two points at the same y, 3 units apart.
        /// </summary>
        public static readonly TowerShapeVectorType dash_SHAPE = new TowerShapeVectorType("dashShape", new ShapeConfigComplex(true, false,
            new Vector2(-1.5f, 3f), new Vector2(1.5f, 3f)));
        /// <summary>
        /// This is identical to n_SHAPE except that the second point is (-1.5, -2) instead of
        /// (-1.5, 0).
        /// </summary>
        public static readonly TowerShapeVectorType h_SHAPE = new TowerShapeVectorType("hShape", new ShapeConfigComplex(true, false,
            new Vector2(-1.5f, 3f), new Vector2(-1.5f, -2f), new Vector2(-1.5f, 1f), new Vector2(-0.5f, 0), new Vector2(1.5f, 0), new Vector2(1.5f, 3f), new Vector2(1.5f, 0), new Vector2(-0.5f, 0), new Vector2(-1.5f, 1f)));
        /// <summary>
        /// Six points; (1.5, 3) is revisited after the corner at (1.5, 2).
        /// </summary>
        public static readonly TowerShapeVectorType a_SHAPE = new TowerShapeVectorType("aShape", new ShapeConfigComplex(true, false,
            new Vector2(-1.5f, 0), new Vector2(-1.5f, 3f), new Vector2(0.5f, 3f), new Vector2(1.5f, 2f), new Vector2(1.5f, 3f), new Vector2(1.5f, 0)));
        /// <summary>
        /// This is the only lowercase shape reaching y 5, which is above the 3 the others stop at.
        /// </summary>
        public static readonly TowerShapeVectorType p_SHAPE = new TowerShapeVectorType("pShape", new ShapeConfigComplex(true, false,
            new Vector2(-1.5f, 5f), new Vector2(-1.5f, 0), new Vector2(1.5f, 0), new Vector2(1.5f, 3f), new Vector2(-0.5f, 3f), new Vector2(-1.5f, 2f)));
        /// <summary>
        /// Eight points, ending at (-1.5, 3), which is the second point, not the first.
        /// </summary>
        public static readonly TowerShapeVectorType e_SHAPE = new TowerShapeVectorType("eShape", new ShapeConfigComplex(true, false,
            new Vector2(1.5f, 3f), new Vector2(-1.5f, 3f), new Vector2(-1.5f, 0), new Vector2(1.5f, 0), new Vector2(1.5f, 2f), new Vector2(-0.5f, 2f), new Vector2(-1.5f, 1f), new Vector2(-1.5f, 3f)));
    }
}
