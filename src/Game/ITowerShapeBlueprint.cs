/*
 * Creates tower shapes and their graphics, and reports a color.
 */
using UnityEngine;

using Scene;
using Gfx;

namespace Game {
  public interface ITowerShapeBlueprint {
    TowerShape createTowerShape(Vector2 pos, int lvl, ZGroup zOffset);
    Graphic createTowerShapeGfx();

    Color getColor();
  }
}
