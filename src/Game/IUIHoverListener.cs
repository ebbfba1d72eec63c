/*
 * Receives a simulated hover at a 2D position through fakeHover.
 */
using UnityEngine;

namespace Game {
  public interface IUIHoverListener {
    void fakeHover(Vector2 pos);
  }
}
