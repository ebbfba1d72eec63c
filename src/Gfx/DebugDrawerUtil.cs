/*
 * Adds DebugDrawer shortcuts that draw a line segment, a circle outline or a text label for a set
 * duration. Each full overload builds a temporary graphic, wraps it in a scene object, passes that
 * to the drawer by reference and then frees the graphic. The shorter overloads default to red and
 * a single frame. Lines and circles use a border width of 1 with a clear fill.
 */
using System.Collections.Generic;
using Scene;
using UnityEngine;
using Util;

namespace Gfx
{
  public static class DebugDrawerUtil
  {
    public static readonly float BORDER_WIDTH = 1;
    public static readonly Color DEFAULT_COLOR = ColorUtil.RED;

    public static void draw(this DebugDrawer debugDrawer, Vector2 start, Vector2 end, SceneType sceneType, Color color, float duration)
    {
      // The two points make a single segment from start to end.
      List<Vector2> points = ListUtil.Create(start, end);
      VectorArt help = new VectorArt(points, false, color, BORDER_WIDTH, ColorUtil.CLEAR);
      SceneObject sceneObject = new GraphicSceneObject(help, sceneType);

      // The graphic is freed only after the drawer has received the scene object.
      debugDrawer.draw(ref sceneObject, duration);
      help.free();
    }

    public static void draw(this DebugDrawer debugDrawer, Vector2 start, Vector2 end, SceneType sceneType, Color color)
    {
      debugDrawer.draw(start, end, sceneType, color, DebugDrawer.SINGLE_FRAME_DURATION);
    }

    public static void draw(this DebugDrawer debugDrawer, Vector2 start, Vector2 end, SceneType sceneType)
    {
      debugDrawer.draw(start, end, sceneType, DEFAULT_COLOR, DebugDrawer.SINGLE_FRAME_DURATION);
    }

    public static void draw(this DebugDrawer debugDrawer, Vector2 pos, float radius, SceneType sceneType, Color color, float duration)
    {
      // Only the outline is drawn, because the fill is clear.
      VectorArt help = new VectorArt(pos, radius, color, BORDER_WIDTH, ColorUtil.CLEAR);
      SceneObject sceneObject = new GraphicSceneObject(help, sceneType);

      debugDrawer.draw(ref sceneObject, duration);
      help.free();
    }

    public static void draw(this DebugDrawer debugDrawer, Vector2 pos, float radius, SceneType sceneType, Color color)
    {
      debugDrawer.draw(pos, radius, sceneType, color, DebugDrawer.SINGLE_FRAME_DURATION);
    }

    public static void draw(this DebugDrawer debugDrawer, Vector2 pos, float radius, SceneType sceneType)
    {
      debugDrawer.draw(pos, radius, sceneType, DEFAULT_COLOR, DebugDrawer.SINGLE_FRAME_DURATION);
    }

    public static void draw(this DebugDrawer debugDrawer, string text, Vector2 pos, int fontSize, SceneType sceneType, Color color, float duration)
    {
      // The text is centered at pos, using the DROID font at the given size.
      Text help = new Text(text, FontMgr.DROID, fontSize, color, TextAlignment.Center);
      SceneObject sceneObject = new TextSceneObject(help, sceneType, pos);

      debugDrawer.draw(ref sceneObject, duration);
      help.free();
    }

    public static void draw(this DebugDrawer debugDrawer, string text, Vector2 pos, int fontSize, SceneType sceneType, Color color)
    {
      debugDrawer.draw(text, pos, fontSize, sceneType, color, DebugDrawer.SINGLE_FRAME_DURATION);
    }

    public static void draw(this DebugDrawer debugDrawer, string text, Vector2 pos, int fontSize, SceneType sceneType)
    {
      debugDrawer.draw(text, pos, fontSize, sceneType, DEFAULT_COLOR, DebugDrawer.SINGLE_FRAME_DURATION);
    }
  }
}
