/*
 * Lets an object test itself against a CollisionShape and report its position.
 */
using UnityEngine;

namespace Collision {
  public interface ICollidable {
    bool collidesWithShape(CollisionShape shape);

    Vector2 getPosition();
  }
}
