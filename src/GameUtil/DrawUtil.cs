/*
 * Turns collision shapes, collidable objects, bounding boxes, broadphase contents, nav-grid paths
 * and ease curves into graphics and scene objects for visual debugging. The shorter overloads only
 * fill in defaults (border width 1, ZGroup.DEFAULT, z 0, clear fill, single-frame duration) and
 * forward to one full version for each source type. Plain shapes become VectorArt outlines, while
 * assemblies become one composite Graphic built part by part. Each temporary Graphic is freed once
 * the scene object or composite that uses it has been built. The DebugDrawer overloads pass the
 * finished scene object by reference along with a display duration.
 */
using Collision;
using Gfx;
using Math;
using Nav;
using Scene;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace GameUtil
{
  public static class DrawUtil
  {
    /// <summary>
    /// Used by every overload that leaves out a border width.
    /// </summary>
    public static readonly float DEFAULT_BORDER_WIDTH = 1;

    public static Graphic toGraphic(this CollisionShape shape, Color borderColor)
    {
      return toGraphic(shape, borderColor, DEFAULT_BORDER_WIDTH, ColorUtil.CLEAR);
    }

    public static Graphic toGraphic(this CollisionShape shape, Color borderColor, float borderWidth)
    {
      return toGraphic(shape, borderColor, borderWidth, ColorUtil.CLEAR);
    }

    /// <summary>
    /// Picks a composite graphic for assemblies and a single outline for every other shape,
    /// including concave polygons.
    /// </summary>
    public static Graphic toGraphic(this CollisionShape shape, Color borderColor, float borderWidth, Color fillColor)
    {
      Graphic g;

      // A CollisionPolyConcave counts as an assembly by type, but it is drawn as one outline from
      // its own points rather than part by part.
      if (shape is CollisionShapeAssembly && !(shape is CollisionPolyConcave))
      {
        CollisionShapeAssembly assembly = shape as CollisionShapeAssembly;
        g = CreateAssemblyGraphic(assembly, borderColor, borderWidth, fillColor);
      }
      else
      {
        // Outline points are relative to the shape, so the art is then moved to the shape's
        // position.
        List<Vector2> points = shape.getRelativeOutlinePoints();
        g = new VectorArt(points, true, borderColor, borderWidth, fillColor);
        g.moveTo(shape.getPosition());
      }
      return g;
    }

    public static GraphicSceneObject toSceneObject(this CollisionShape shape, SceneType sceneType, Color borderColor)
    {
      return toSceneObject(shape, sceneType, borderColor, DEFAULT_BORDER_WIDTH, ZGroup.DEFAULT, 0, ColorUtil.CLEAR);
    }

    public static GraphicSceneObject toSceneObject(this CollisionShape shape, SceneType sceneType, Color borderColor, float borderWidth)
    {
      return toSceneObject(shape, sceneType, borderColor, borderWidth, ZGroup.DEFAULT, 0, ColorUtil.CLEAR);
    }

    public static GraphicSceneObject toSceneObject(this CollisionShape shape, SceneType sceneType, Color borderColor, float borderWidth, ZGroup zGroup)
    {
      return toSceneObject(shape, sceneType, borderColor, borderWidth, zGroup, 0, ColorUtil.CLEAR);
    }

    public static GraphicSceneObject toSceneObject(this CollisionShape shape, SceneType sceneType, Color borderColor, float borderWidth, ZGroup zGroup, int z)
    {
      return toSceneObject(shape, sceneType, borderColor, borderWidth, zGroup, z, ColorUtil.CLEAR);
    }

    public static GraphicSceneObject toSceneObject(this CollisionShape shape, SceneType sceneType, Color borderColor, float borderWidth, ZGroup zGroup, float z)
    {
      // The cast truncates the float z toward zero: 2.9 gives 2 and -1.5 gives -1.
      return toSceneObject(shape, sceneType, borderColor, borderWidth, zGroup, (int)z, ColorUtil.CLEAR);
    }

    public static GraphicSceneObject toSceneObject(this CollisionShape shape, SceneType sceneType, Color borderColor, float borderWidth, ZGroup zGroup, float z, Color fillColor)
    {
      return toSceneObject(shape, sceneType, borderColor, borderWidth, zGroup, (int)z, fillColor);
    }

    public static GraphicSceneObject toSceneObject(this CollisionShape shape, SceneType sceneType, Color borderColor, float borderWidth, ZGroup zGroup, int z, Color fillColor)
    {
      // The full shape overload: every shape and collidable-object overload ends here.
      Graphic g = toGraphic(shape, borderColor, borderWidth, fillColor);
      GraphicSceneObject sceneObject = new GraphicSceneObject(g, sceneType, zGroup, z);
      // g is freed as soon as the scene object has been built from it, so it must not be used
      // after this line.
      g.free();
      return sceneObject;
    }

    /// <summary>
    /// Builds one composite graphic from the parts of an assembly, calling itself again for parts
    /// that are assemblies too.
    /// </summary>
    private static Graphic CreateAssemblyGraphic(CollisionShapeAssembly assembly, Color borderColor, float borderWidth, Color fillColor)
    {
      Graphic g;
      List<CollisionShape> shapes = assembly.getShapes();
      int count = shapes.Count;

      // An assembly with no parts returns Graphic.DUMMY instead of an empty composite.
      if (count > 0)
      {
        Graphic baseG;
        CollisionShape shape = shapes[0];

        // Nested assemblies recurse, so a tree of assemblies becomes one composite graphic.
        if (shape is CollisionShapeAssembly && !(shape is CollisionPolyConcave))
        {
          baseG = CreateAssemblyGraphic(shape as CollisionShapeAssembly, borderColor, borderWidth, fillColor);
        }
        else
        {
          List<Vector2> points = shape.getRelativeOutlinePoints();
          baseG = new VectorArt(points, true, borderColor, borderWidth, fillColor);
        }
        baseG.moveTo(shape.getPosition());
        // The first part's graphic is the base of the composite, and later parts are added to it
        // with addGraphic.
        g = new Graphic(baseG);
        // Each part graphic is freed once it has been passed to the composite.
        baseG.free();

        // Parts are added in the order getShapes returns them, starting from the second one.
        for (int i = 1; i < count; i++)
        {
          shape = shapes[i];

          if (shape is CollisionShapeAssembly && !(shape is CollisionPolyConcave))
          {
            baseG = CreateAssemblyGraphic(shape as CollisionShapeAssembly, borderColor, borderWidth, fillColor);
          }
          else
          {
            List<Vector2> points = shape.getRelativeOutlinePoints();
            baseG = new VectorArt(points, true, borderColor, borderWidth, fillColor);
            baseG.moveTo(shape.getPosition());
          }
          g.addGraphic(baseG);
          baseG.free();
        }
        return g;
      }
      else
      {
        return Graphic.DUMMY;
      }
    }

    /// <summary>
    /// These generic overloads match the shape overloads and reach the shape version through the
    /// object's getShape.
    /// </summary>
    public static GraphicSceneObject toSceneObject<T>(this CollidableObject<T> obj, SceneType sceneType, Color borderColor) where T : CollidableObject<T>
    {
      return toSceneObject<T>(obj, sceneType, borderColor, DEFAULT_BORDER_WIDTH, ZGroup.DEFAULT, 0, ColorUtil.CLEAR);
    }

    public static GraphicSceneObject toSceneObject<T>(this CollidableObject<T> obj, SceneType sceneType, Color borderColor, float borderWidth) where T : CollidableObject<T>
    {
      return toSceneObject<T>(obj, sceneType, borderColor, borderWidth, ZGroup.DEFAULT, 0, ColorUtil.CLEAR);
    }

    public static GraphicSceneObject toSceneObject<T>(this CollidableObject<T> obj, SceneType sceneType, Color borderColor, float borderWidth, ZGroup zGroup) where T : CollidableObject<T>
    {
      return toSceneObject<T>(obj, sceneType, borderColor, borderWidth, zGroup, 0, ColorUtil.CLEAR);
    }

    public static GraphicSceneObject toSceneObject<T>(this CollidableObject<T> obj, SceneType sceneType, Color borderColor, float borderWidth, ZGroup zGroup, int z) where T : CollidableObject<T>
    {
      return toSceneObject<T>(obj, sceneType, borderColor, borderWidth, zGroup, z, ColorUtil.CLEAR);
    }

    public static GraphicSceneObject toSceneObject<T>(this CollidableObject<T> obj, SceneType sceneType, Color borderColor, float borderWidth, ZGroup zGroup, int z, Color fillColor) where T : CollidableObject<T>
    {
      // Draws the shape as it is at the moment of the call, so later movement of the object does
      // not show.
      return toSceneObject(obj.getShape(), sceneType, borderColor, borderWidth, zGroup, z, fillColor);
    }

    public static GraphicSceneObject toSceneObject(this AABBox dims, SceneType sceneType, Color borderColor)
    {
      return toSceneObject(dims, sceneType, borderColor, DEFAULT_BORDER_WIDTH, ZGroup.DEFAULT, 0, ColorUtil.CLEAR);
    }

    public static GraphicSceneObject toSceneObject(this AABBox dims, SceneType sceneType, Color borderColor, float borderWidth)
    {
      return toSceneObject(dims, sceneType, borderColor, borderWidth, ZGroup.DEFAULT, 0, ColorUtil.CLEAR);
    }

    public static GraphicSceneObject toSceneObject(this AABBox dims, SceneType sceneType, Color borderColor, float borderWidth, ZGroup zGroup)
    {
      return toSceneObject(dims, sceneType, borderColor, borderWidth, zGroup, 0, ColorUtil.CLEAR);
    }

    public static GraphicSceneObject toSceneObject(this AABBox dims, SceneType sceneType, Color borderColor, float borderWidth, ZGroup zGroup, int z)
    {
      return toSceneObject(dims, sceneType, borderColor, borderWidth, zGroup, z, ColorUtil.CLEAR);
    }

    /// <summary>
    /// The box becomes art straight from its dimensions, with no outline-point step and no move
    /// afterwards.
    /// </summary>
    public static GraphicSceneObject toSceneObject(this AABBox dims, SceneType sceneType, Color borderColor, float borderWidth, ZGroup zGroup, int z, Color fillColor)
    {
      VectorArt vectorArt = new VectorArt(dims, borderColor, borderWidth, fillColor);
      GraphicSceneObject sceneObject =  new GraphicSceneObject(vectorArt, sceneType, zGroup, z);

      // As with shapes, the art is freed once the scene object exists.
      vectorArt.free();

      return sceneObject;
    }

    public static List<GraphicSceneObject> toSceneObjects<T>(this Broadphase<T> broadphase, SceneType sceneType, Color borderColor) where T : CollidableObject<T>
    {
      return toSceneObjects<T>(broadphase, sceneType, borderColor, DEFAULT_BORDER_WIDTH, ZGroup.DEFAULT, 0, ColorUtil.CLEAR);
    }

    public static List<GraphicSceneObject> toSceneObjects<T>(this Broadphase<T> broadphase, SceneType sceneType, Color borderColor, float borderWidth) where T : CollidableObject<T>
    {
      return toSceneObjects<T>(broadphase, sceneType, borderColor, borderWidth, ZGroup.DEFAULT, 0, ColorUtil.CLEAR);
    }

    public static List<GraphicSceneObject> toSceneObjects<T>(this Broadphase<T> broadphase, SceneType sceneType, Color borderColor, float borderWidth, ZGroup zGroup) where T : CollidableObject<T>
    {
      return toSceneObjects<T>(broadphase, sceneType, borderColor, borderWidth, zGroup, 0, ColorUtil.CLEAR);
    }

    public static List<GraphicSceneObject> toSceneObjects<T>(this Broadphase<T> broadphase, SceneType sceneType, Color borderColor, float borderWidth, ZGroup zGroup, int z) where T : CollidableObject<T>
    {
      return toSceneObjects<T>(broadphase, sceneType, borderColor, borderWidth, zGroup, z, ColorUtil.CLEAR);
    }

    public static List<GraphicSceneObject> toSceneObjects<T>(this Broadphase<T> broadphase, SceneType sceneType, Color borderColor, float borderWidth, ZGroup zGroup, int z, Color fillColor) where T : CollidableObject<T>
    {
      List<GraphicSceneObject> sceneObjects = new List<GraphicSceneObject>();

      // Makes one scene object for each object getObjects returns, in that order; an empty
      // broadphase gives an empty list.
      foreach (T obj in broadphase.getObjects())
      {
        sceneObjects.Add(toSceneObject(obj, sceneType, borderColor, borderWidth, zGroup, z, fillColor));
      }
      return sceneObjects;
    }

    /// <summary>
    /// For every non-obstacle cell, draws a small triangle pointing toward the cell it leads to on
    /// the given layer's path, colored by the cost of its path.
    /// </summary>
    public static List<GraphicSceneObject> getPathDisplays(this NavGrid navGrid, int layer, SceneType sceneType)
    {
      List<NavGridCell> cells = navGrid.getCells();
      List<GraphicSceneObject> pathLines = new List<GraphicSceneObject>();
      Vector2 parent = Vector2Util.ZERO;
      Vector2 child = Vector2Util.ZERO;
      // One triangle is reused for every cell; this works because each toSceneObject call builds a
      // new graphic from the triangle's current points.
      CollisionTriangle line = new CollisionTriangle(Vector2Util.ZERO, Vector2Util.UNIT_X, Vector2Util.UNIT_Y);

      foreach (NavGridCell cell in cells)
      {
        if (!cell.isObstacle())
        {
          NavGridCellPathInfo currentPath = cell.getPathInfo(layer);
          NavGridCell goalCell = currentPath.getCellToGoal();
          float g = currentPath.getG();
          Vector2 cellPos = cell.getPosition();
          Vector2 goalCellPos = goalCell.getPosition();

          // The tip sits halfway to the goal cell, so a cell at (0,0) that leads to (4,0) gets its
          // tip at (2,0), and the base crosses the direction of travel at the cell itself. A cell
          // whose goal cell is itself gives a triangle of zero size.
          parent = (cellPos + goalCellPos) * 0.5f;
          child = cellPos;
          Vector2 perpMidPointLine = Vector2Util.PerpCopy(parent - child) * 0.25f;
          line.reset(child + perpMidPointLine, child - perpMidPointLine, parent);
          // Cost g is mapped onto 0 to 1 over the range 0 to 20: g = 5 gives 0.25, a quarter of
          // the way from green to red, and any g of 20 or more is pure red.
          float expense = Mathf.Clamp01(g / 20);
          // Only the fill shows, because the border is clear and has width 0.
          pathLines.Add(line.toSceneObject(sceneType, ColorUtil.CLEAR, 0, ZGroup.OVERLAY, int.MaxValue, ColorUtil.LerpColor(ColorUtil.GREEN, ColorUtil.RED, expense)));
        }
      }
      return pathLines;
    }

    /// <summary>
    /// Builds a scene object with the default border, z group and z, then hands it to the drawer
    /// for the given duration.
    /// </summary>
    public static void draw(this DebugDrawer debugDrawer, CollisionShape shape, SceneType sceneType, Color color, float duration)
    {
      SceneObject sceneObj = shape.toSceneObject(sceneType, color);

      debugDrawer.draw(ref sceneObj, duration);
    }

    public static void draw(this DebugDrawer debugDrawer, CollisionShape shape, SceneType sceneType, Color color)
    {
      debugDrawer.draw(shape, sceneType, color, DebugDrawer.SINGLE_FRAME_DURATION);
    }

    public static void draw(this DebugDrawer debugDrawer, CollisionShape shape, SceneType sceneType)
    {
      debugDrawer.draw(shape, sceneType, DebugDrawerUtil.DEFAULT_COLOR, DebugDrawer.SINGLE_FRAME_DURATION);
    }

    public static void draw<T>(this DebugDrawer debugDrawer, CollidableObject<T> obj , SceneType sceneType, Color color, float duration) where T : CollidableObject<T>
    {
      SceneObject sceneObj = obj.toSceneObject(sceneType, color);

      debugDrawer.draw(ref sceneObj, duration);
    }

    public static void draw<T>(this DebugDrawer debugDrawer, CollidableObject<T> obj, SceneType sceneType, Color color) where T : CollidableObject<T>
    {
      debugDrawer.draw(obj, sceneType, color, DebugDrawer.SINGLE_FRAME_DURATION);
    }

    public static void draw<T>(this DebugDrawer debugDrawer, CollidableObject<T> obj, SceneType sceneType) where T : CollidableObject<T>
    {
      debugDrawer.draw(obj, sceneType, DebugDrawerUtil.DEFAULT_COLOR, DebugDrawer.SINGLE_FRAME_DURATION);
    }

    public static void draw(this DebugDrawer debugDrawer, IEase easeFunc, Vector2 pos, float canvasSize, SceneType sceneType, Color color, float duration)
    {
      // The curve runs from pos to pos plus Vector2Util.XOR times canvasSize, and easeFunc shapes
      // the path between those two points.
      EaseCurve2D curve = new EaseCurve2D(pos, pos + Vector2Util.XOR * canvasSize, easeFunc);

      debugDrawer.draw(curve, sceneType, color, duration);
    }

    public static void draw(this DebugDrawer debugDrawer, IEase easeFunc, Vector2 pos, float canvasSize, SceneType sceneType, Color color)
    {
      debugDrawer.draw(easeFunc, pos, canvasSize, sceneType, color, DebugDrawer.SINGLE_FRAME_DURATION);
    }

    public static void draw(this DebugDrawer debugDrawer, IEase easeFunc, Vector2 pos, float canvasSize, SceneType sceneType)
    {
      debugDrawer.draw(easeFunc, pos, canvasSize, sceneType, ColorUtil.GREEN, DebugDrawer.SINGLE_FRAME_DURATION);
    }

    public static void draw(this DebugDrawer debugDrawer, ICurve2D curve, SceneType sceneType, Color color, float duration)
    {
      // Curves always get a fixed line width of 0.5, and none of these overloads can change it.
      VectorArt vectorArt = new VectorArt(curve, color, 0.5f);
      SceneObject sceneObject = new GraphicSceneObject(vectorArt, sceneType);

      // The art is freed before drawing, and only the scene object built from it goes to the
      // drawer.
      vectorArt.free();
      debugDrawer.draw(ref sceneObject, duration);
    }

    public static void draw(this DebugDrawer debugDrawer, ICurve2D curve, SceneType sceneType, Color color)
    {
      debugDrawer.draw(curve, sceneType, color, DebugDrawer.SINGLE_FRAME_DURATION);
    }

    public static void draw(this DebugDrawer debugDrawer, ICurve2D curve, SceneType sceneType)
    {
      debugDrawer.draw(curve, sceneType, ColorUtil.GREEN, DebugDrawer.SINGLE_FRAME_DURATION);
    }
  }
}
