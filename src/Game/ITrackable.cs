/*
 * Something with a position that can be compared with another trackable.
 */
using UnityEngine;

namespace Game {
  public interface ITrackable {
    Vector2 getPosition();
    bool equals(ITrackable o);
  }
}
