/*
 * Contract for a fadable, freeable button: active and visible state, a click callback, positioning
 * and bounds, and draw-order and input-group settings.
 */
using System;

using Math;
using Gfx;
using Input;
using Limbo;
using Scene;
using Util;

namespace Game {
  public interface IButton : IFadableObject {

    void setActive(bool active);

    void setVisible(bool visible);
    bool isVisible();

    void setOnClick(Action onClick);

    void move(UnityEngine.Vector2 dist);

    void moveTo(UnityEngine.Vector2 pos);
    UnityEngine.Vector2 getPosition();
    AABBox getBounds();

    void setZGroup(ZGroup zGroup);
    void setZIndex(int z);
    void setInputGroups(uint inputGroups);

  }
}
