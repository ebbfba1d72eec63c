/*
 * Extension helpers that wrap a grid path in a drawable scene object and remove list elements
 * without shifting the rest.
 */
using Nav;
using GameUtil;
using System.Collections.Generic;
using UnityEngine;
using Scene;

namespace Game {
  public static class NavPathUtil {
    public static NavPathSceneObject toSceneObject(this NavGridPath navPath,
        SceneType sceneType, float offsetRatio, Color pathColor) {
      NavPathSceneObject obj = new NavPathSceneObject(navPath, sceneType,
          offsetRatio, pathColor);

      return obj;
    }

    /// <summary>
    /// Order is not kept: removing index 1 from [a,b,c,d] gives [a,d,c].
    /// </summary>
    public static void RemoveAtWithLastSwap<T>(this IList<T> container,
        int index) {
      int lastIndex = container.Count - 1;
      T lastVal = container[lastIndex];
      container[index] = lastVal;
      container.RemoveAt(lastIndex);
    }
  }
}
