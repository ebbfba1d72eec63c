/*
 * Draws a translucent filled region of a polygon whose extent follows a ratio, in the way a clock
 * hand sweeps. The constructor stores the polygon's corners and edges, rotates them so the corner
 * at the start angle comes first, and finds where a start ray from the center meets the outline.
 * setTimerRatio casts a second ray from the center at an angle set by the ratio. It then builds a
 * closed path from the start point, through the center, to the edge that ray hits, and onward
 * through the following corners. The other methods pass straight through to one scene object,
 * which the constructor registers with SceneMgr.
 */
using UnityEngine;
using System.Collections.Generic;

using Scene;
using Math;
using Collision;
using Gfx;
using Util;

namespace Game {

public class TimerShape : IFreeable {

    public TimerShape(
            List<Vector2> shapePoints, Vector2 center, Color shapeColor,
            SceneType sceneType) :
            this(shapePoints, center, shapeColor, sceneType, ZGroup.DEFAULT, 0) {}

    public TimerShape(
            List<Vector2> shapePoints, Vector2 center, Color shapeColor,
            SceneType sceneType, ZGroup zGroup) :
            this(shapePoints, center, shapeColor, sceneType, zGroup, 0) {}

    public TimerShape(
            List<Vector2> shapePoints, Vector2 center, Color shapeColor,
            SceneType sceneType, ZGroup zGroup, int zIndex) {
        color_ = shapeColor;

        center_ = center;
        poly_ = new CollisionPoly(shapePoints);

        // The start ray runs from the center along NEG_UNIT_Y for the polygon's radius, so it
        // reaches the outline; topPoint_ is where the ray crosses it.
        Vector2 rayEnd = center + (poly_.getRadius() * Vector2Util.NEG_UNIT_Y);
        ray_ = new CollisionRay(center, rayEnd);

        float minDir = float.MaxValue;
        int topPointInd = 0;
        Vector2 lastPoint = shapePoints.Last();

        int size = shapePoints.Count;
        for (int i = 0;
                i < size;
                ++i) {
            Vector2 point = shapePoints[i];
            // Edge i runs from the previous corner to corner i, and the first edge wraps from the
            // last corner, so side i always ends at corner i.
            CollisionRay edge = new CollisionRay(lastPoint, point);

            shapePoints_.Add(point);
            shapeSides_.Add(edge);
            lastPoint = point;

            // Each corner's angle about the center is offset by 90 degrees plus a tiny epsilon and
            // made positive; the corner with the smallest result becomes the first.
            float pointDir =
                    Vector2Util.GetOrientation(point - center) + 90.0f + 0.0001f;
            pointDir = MathUtil.PositiveAngle(pointDir);
            if (pointDir < minDir) {
                minDir = pointDir;
                topPointInd = i;
            }

            // If several edges cross the ray, the last one in order sets topPoint_.
            if (edge.collidesWith(ray_)) {
                topPoint_ = edge.getIntersectionOfCollidingRays(ray_);
            }
        }

        // Both lists rotate together, so the chosen corner and the side ending at it sit at index
        // 0 and sides stay aligned with corners.
        while (topPointInd > 0) {
            shapePoints_.Add(shapePoints_.Shift());
            shapeSides_.Add(shapeSides_.Shift());

            --topPointInd;
        }

        shapeObj_ = new GraphicSceneObject(
                Graphic.DEFAULT_GFX, sceneType, zGroup, zIndex);
        SceneMgr.Instance.addSceneObject(shapeObj_);

        // ratio_ starts at 0, so the call with 1 differs from it and the first path gets built.
        ratio_ = 0.0f;
        setTimerRatio(1.0f);
    }

    public void setAlpha(float alpha) {
        shapeObj_.setAlpha(alpha);
    }

    public void setTimerRatio(float ratio) {
        if (ratio_ != ratio) {
            List<Vector2> shapePath = new List<Vector2>();

            shapePath.Add(topPoint_);
            shapePath.Add(center_);

            // The angle is ratio*360-90 degrees: ratio 0.25 gives 0, 0.5 gives 90, and 1 gives
            // 270.
            Vector2 dir = Vector2Util.Create(ratio * 360.0f - 90, 1.0f);
            ray_.resetRay(center_, center_ + (dir * poly_.getRadius()));

            int index = 0;
            int numSides = shapeSides_.Count;
            Vector2 intersect = topPoint_;
            for (;
                    index < numSides;
                    ++index) {
                CollisionRay edge = shapeSides_[index];
                if (edge.collidesWith(ray_)) {
                    intersect = edge.getIntersectionOfCollidingRays(ray_);
                    break;
                }
            }
            shapePath.Add(intersect);

            // The corners from the hit side's end through the last corner are appended. If the hit
            // is on side 0 and the previously applied ratio was at least 0.5, none are added,
            // which leaves only start, center and hit point.
            if (index != 0 || ratio_ < 0.5f) {
                for (;
                        index < numSides;
                        ++index) {
                    shapePath.Add(shapePoints_[index]);
                }
            }

            VectorArt shape = new VectorArt(
                    shapePath, true, ColorUtil.CLEAR, 0.0f, color_);
            shape.setAlpha(0.35f);

            Graphic newGraphic = new Graphic(new Graphic[] {shape});
            shapeObj_.setGraphic(newGraphic);

            newGraphic.free();
            shape.free();

            ratio_ = ratio;
        }
    }

    public void move(Vector2 dist) {
        shapeObj_.move(dist);
    }

    public void moveTo(Vector2 pos) {
        shapeObj_.moveTo(pos);
    }

    public Vector2 getPosition() {
        return shapeObj_.getPosition();
    }

    public void setVisible(bool visible) {
        shapeObj_.setVisible(visible);
    }

    public bool getVisible() {
        return shapeObj_.getVisible();
    }

    public void setZGroup(ZGroup zGroup) {
        shapeObj_.setZGroup(zGroup);
    }

    public ZGroup getZGroup() {
        return shapeObj_.getZGroup();
    }

    public void setZIndex(int z) {
        shapeObj_.setZIndex(z);
    }

    public int getZIndex() {
        return shapeObj_.getZIndex();
    }

    /// <summary>
    /// Only the scene object is freed; the lists and collision objects are left as they are.
    /// </summary>
    public void free() {
        shapeObj_.free();
    }

    private Vector2 center_;
    private Vector2 topPoint_;

    private GraphicSceneObject shapeObj_;
    private Color color_;

    private CollisionRay ray_;
    private CollisionPoly poly_;

    private List<Vector2> shapePoints_ = new List<Vector2>();
    private List<CollisionRay> shapeSides_ = new List<CollisionRay>();

    /// <summary>
    /// The last ratio applied; calls with the same value return without rebuilding the graphic.
    /// </summary>
    private float ratio_;
}

}
