// GameObject helpers.
using UnityEngine;

namespace Util {
  public static class GameObjectUtil {
    /// <summary>
    /// A copy of the object whose renderers use the original's materials rather than copies.
    /// </summary>
    public static GameObject CloneGameObjWithSharedMaterials(GameObject original) {
      GameObject clone = Object.Instantiate(original);
      Renderer[] originalRenderers = original.GetComponentsInChildren<Renderer>(true);
      Renderer[] cloneRenderers = clone.GetComponentsInChildren<Renderer>(true);
      for (int i = 0; i < cloneRenderers.Length; ++i) {
        cloneRenderers[i].sharedMaterial = originalRenderers[i].sharedMaterial;
      }
      return clone;
    }
  }
}
