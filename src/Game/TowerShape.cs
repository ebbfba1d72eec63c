/*
 * Base for a tower's animated shape. It exposes placement, alpha fading and length-based sampling
 * through getPosOnShape, with subclasses supplying the behaviour.
 */
using UnityEngine;

using Collision;
using Gfx;
using Ragdoll;
using Limbo;
using Util;

namespace Game
{
  public abstract class TowerShape : IUpdatedFadableObject
  {
    /// <summary>
    /// Radius grows by 3 per level from 9: level 0 gives 9, level 2 gives 15.
    /// </summary>
    public static float GetShapeRadius(int lvl)
    {
      float radius = 9.0f + ((float)lvl * 3.0f);
      return radius;
    }

    protected static readonly float LINE_WIDTH = 1.5f;
    protected static readonly float SWAY_RANGE = 4.0f;
    /// <summary>
    /// Places the shape above the tower by the sway range plus 2, so (0, -6).
    /// </summary>
    public static readonly Vector2 SHAPE_OFFSET = new Vector2(0f, -SWAY_RANGE - 2);
    protected static readonly float PUSH_THRESHOLD = 2.5f;

    public static readonly float SHAPE_SPEED = 2.5f;

    public TowerShape()
    {
    }

    public abstract void setRotate(bool rotate);
    public abstract bool getRotate();

    public abstract bool getFollowShape();
    public abstract void setFollowShape(bool follow);

    public abstract void update(float elapsedTime);

    public abstract Vector2 getPosOnShape(float dist);

    public abstract float getShapeLength();
    public abstract bool isAtLowPoint();
    public abstract void move(Vector2 dist);
    public abstract void moveTo(Vector2 pos);
    public abstract Vector2 getPosition();

    public abstract float getAlpha();
    public abstract void setAlpha(float alpha);

    public abstract object Clone();

    public abstract void free();
  }
}
