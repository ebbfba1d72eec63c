/*
 * Vertex generators for vector tower shapes, each turning a radius into a list of points.
 * ShapeConfigCircle puts twice the radius in points around a circle, ShapeConfigSimple makes a
 * fixed number of points from a start angle, and ShapeConfigComplex scales a stored list of unit
 * points by the radius. Each class passes its own pair of flags to the base constructor.
 */
using System.Collections.Generic;
using UnityEngine;
using Loading;
using Scene;
using Math;
using Gfx;
using Util;

namespace Game
{
    public class ShapeConfigCircle : TowerShapeVectorConfig
    {
        // Constructor
        public ShapeConfigCircle() : base(false, true)
        { }

        // return the points for this shape
        // @return : vertices for the shape
        public override List<Vector2> getPoints(float radius)
        {
            List<Vector2> points = new List<Vector2>();

            // The point count grows with size. Radius 10 gives 20 points 18 apart, and radius 0
            // gives an empty list because the loop never runs. A fractional count such as 14.6
            // still yields 15 points.
            float precision = 2f * radius;

            float incr = 360f / precision;

            for (int i = 0; i < precision; ++i)
            {
                Vector2 pos = Vector2Util.Create(i * incr, radius);
                points.Add(pos);
            }

            return points;
        }
    }

    public class ShapeConfigComplex : TowerShapeVectorConfig
    {
        private List<Vector2> points_ = new List<Vector2>();

        // Constructor
        public ShapeConfigComplex(bool miter, bool caps, params Vector2[] points) : base(miter, caps)
        {
            int n = points.Length;
            for (int i = 0; i < n; ++i)
            {
                Vector2 point = points[i];
                points_.Add(point);
            }
        }

        // return the points for this shape
        // @return : vertices for the shape
        public override List<Vector2> getPoints(float radius)
        {
            List<Vector2> points = new List<Vector2>();

            int num = points_.Count;
            for (int i = 0; i < num; ++i)
            {
                // Vector2 is a struct, so scaling this copy leaves the stored unit points
                // untouched.
                Vector2 point = points_[i];
                point.x *= radius;
                point.y *= radius;
                points.Add(point);
            }

            return points;
        }
    }

    public class ShapeConfigSimple : TowerShapeVectorConfig
    {
        private float startAngle_;
        private float precision_;

        // Constructor
        public ShapeConfigSimple(float startAngle, float precision) : base(true, false)
        {
            startAngle_ = startAngle;
            precision_ = precision;
        }

        // return the points for this shape
        // @return : vertices for the shape
        public override List<Vector2> getPoints(float radius)
        {
            List<Vector2> points = new List<Vector2>();

            // For example, precision 4 with start angle 45 gives points at 45, 135, 225 and 315.
            float incr = 360f / precision_;

            for (int i = 0; i < precision_; ++i)
            {
                Vector2 point = Vector2Util.Create(startAngle_ + i * incr, radius);
                points.Add(point);
            }

            return points;
        }
    }
}
