using System;
using UnityEngine;

namespace Math {
  /* Represents a bounded object in the 2D space.
   * Boundaries can either be hard ala walls or soft ala a field.
   */
  public interface IArea : ICloneable {
    /// <summary>
    /// Called often, so implementations should not recompute the radius each time.
    /// </summary>
    float getRadius(); // Preferably cache getter return value

    bool containsPos(Vector2 pos);

    Vector2 getPosition();
    void move(Vector2 dist);
    void moveTo(Vector2 pos);
  }
}
