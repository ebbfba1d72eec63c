/*
 * Caches one template range overlay for each integer radius, plus one overlay covering the whole
 * combat area, all built from VectorArt that is freed once the scene object exists. Callers
 * receive clones; circle clones are moved to the requested position. The templates stay intact
 * until ResetCache frees them and empties the cache, so the next request rebuilds them.
 */
using Collision;
using Gfx;
using Glitch;
using Input;
using Math;
using Scene;
using Sound;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Game {
  public class OverlayCache {
    private static GraphicSceneObject MapWideOverlay = null;
    private static Dictionary<int, GraphicSceneObject> CircleOverlays = new Dictionary<int, GraphicSceneObject>();

    /// <summary>
    /// The cast truncates toward zero, so a radius of 99.9 shares the template for 99.
    /// </summary>
    public static GraphicSceneObject GetCircleOverlay(Vector2 pos, float radius) {
      return GetCircleOverlay(pos, (int)radius);
    }

    public static GraphicSceneObject GetCircleOverlay(Vector2 pos, int radius) {
      GraphicSceneObject rangeOverlay = null;

      if (CircleOverlays.ContainsKey(radius)) {
        rangeOverlay = CircleOverlays[radius];
      } else {
        // The first request for a radius builds a circle centred at the origin and stores it under
        // that radius.
        VectorArt rangeVectorGfx = new VectorArt(Vector2Util.ZERO, (float)radius,
                                                  Constants.TOWER_RIM_COLOR, (float)Constants.RANGE_RIM_WIDTH,
                                                  Constants.TOWER_INNER_COLOR);
        rangeOverlay = new GraphicSceneObject(rangeVectorGfx, SceneType.COMBAT, Vector2Util.ZERO, ZGroup.RANGE_OVERLAYS, 0);

        CircleOverlays.Add(radius, rangeOverlay);
        rangeVectorGfx.free();
      }

      // Entity holding intact instance
      rangeOverlay = rangeOverlay.Clone() as GraphicSceneObject;
      rangeOverlay.moveTo(pos);
      return rangeOverlay;
    }

    public static GraphicSceneObject GetMapWideOverlay() {
      if (MapWideOverlay == null) {
        AABBox combatDims = ViewportType.COMBAT_AREA.getDims();
        VectorArt vectorGfx = new VectorArt(combatDims, Constants.TOWER_RIM_COLOR, (float)Constants.RANGE_RIM_WIDTH,
                                                Constants.TOWER_INNER_COLOR);
        MapWideOverlay = new GraphicSceneObject(vectorGfx, SceneType.COMBAT, Vector2Util.ZERO, ZGroup.RANGE_OVERLAYS, 0);
        vectorGfx.free();
      }

      // This clone is not moved and stays at the origin.
      return MapWideOverlay.Clone() as GraphicSceneObject;
    }

    public static void ResetCache() {
      // Free em all
      foreach (KeyValuePair<int, GraphicSceneObject> entry in CircleOverlays) {
        // Only the cached templates are freed. Clones already handed out are left alone.
        entry.Value.free();
      }

      CircleOverlays.Clear();

      if (MapWideOverlay != null) {
        MapWideOverlay.free();
        MapWideOverlay = null;
      }
    }
  }
}
