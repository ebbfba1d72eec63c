/*
 * A freeable obstacle that can be moved, placed, scaled and asked for its position.
 */
using Util;

using UnityEngine;

namespace Ragdoll {
  public interface RagdollObstacle : IFreeable {
    void move(Vector2 dist);
    void moveTo(Vector2 pos);
    Vector2 getPosition();
    void setScale(float scale);
  }
}
