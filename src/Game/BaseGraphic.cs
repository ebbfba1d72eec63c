/*
 * Pairs a body graphic and a glow graphic at one position in the combat scene. It moves them
 * together and keeps the glow pulsing relative to the body's alpha.
 */
using Gfx;
using Limbo;
using UnityEngine;
using Util;

namespace Game
{
public class BaseGraphic : IFadableObject, IFreeable
  {
    private float timeElapsed_;

    private Vector2 pos_;

    private GraphicSceneObject base_;
    private GraphicSceneObject glow_;

    public BaseGraphic(Graphic baseGfx, Graphic glowGfx, Vector2 pos)
    {
      pos_ = pos;

      base_ = new GraphicSceneObject(baseGfx, Scene.SceneType.COMBAT, pos, Scene.ZGroup.BASE_BOTTOM);
      glow_ = new GraphicSceneObject(glowGfx, Scene.SceneType.COMBAT, pos, Scene.ZGroup.BASE_TOP);

      Scene.SceneMgr scene = Scene.SceneMgr.Instance;

      scene.addSceneObject(base_);
      scene.addSceneObject(glow_);
    }

    public void move(Vector2 dist)
    {
      base_.move(dist);
      glow_.move(dist);
      pos_ += dist;
    }

    public void moveTo(Vector2 pos)
    {
      move(pos - pos_);
    }

    public Vector2 getPosition()
    {
      return pos_;
    }

    public float getAlpha()
    {
      // The body's alpha stands for the whole pair. setAlpha sets both graphics, but the next
      // update overrides the glow.
      return base_.getAlpha();
    }

    public void setAlpha(float alpha)
    {
      base_.setAlpha(alpha);
      glow_.setAlpha(alpha);
    }

    public void update(float elapsedTime)
    {
      timeElapsed_ += elapsedTime;
      // Keeps the glow between 50% and 100% of the body alpha, cycling every 2π/0.75 seconds,
      // about 8.4.
      float alpha = base_.getAlpha() * (0.75f + Mathf.Cos(timeElapsed_ * 0.75f) * 0.25f);
      glow_.setAlpha(alpha);
    }

    public void free()
    {
      base_.free();
      glow_.free();
    }
  }
}
