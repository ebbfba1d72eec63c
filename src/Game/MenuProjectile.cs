/*
 * Homes a projectile on the position its tracker reports, which comes from the targeter's creature
 * when the projectile is fired. Each update it moves a fixed distance per second toward that
 * position and turns its graphic to face it. When this frame's step would reach or pass the
 * target, it stops exactly on it and hits the tracked creature if one is still found. It also
 * spawns a hit particle burst, which the limbo manager finishes, and reports itself done so its
 * owner stops updating it.
 */
using System;

using Gfx;
using Limbo;
using Math;
using Scene;
using Util;
using UnityEngine;

namespace Game {
public class MenuProjectile : IUpdatedConditional, IFreeable {

  /// <summary>
  /// Distance per second; with a frame of 1/60 s the step is 150 / 60 = 2.5 units.
  /// </summary>
  private static readonly float MOVE_SPEED = 150.0f;

  private Vector2 pos_;
  private Vector2 dir_;
  private Vector2 targetPos_;

  private GraphicSceneObject gfxObj_;

  private LimboMgr limboMgrRef_;

  private ParticleType partType_;

  private ITracker target_;

  private bool alive_;

  public MenuProjectile(Vector2 pos, Graphic gfx, MenuTargeter targeter, ParticleType partType,
                        LimboMgr limboMgrRef) {
    pos_ = pos;
    alive_ = true;
    target_ = targeter.getTracker();

    partType_ = partType;
    limboMgrRef_ = limboMgrRef;

    gfxObj_ = new GraphicSceneObject(gfx, SceneType.MENU, pos_, ZGroup.PARTICLES);
    SceneMgr.Instance.addSceneObject(gfxObj_);
  }

  public void update(float elapsedTime) {
    targetPos_ = target_.getTargetPos();

    // The distance is read before Normalize, which turns dir_ into a unit vector used to scale the
    // step.
    dir_ = targetPos_ - pos_;
    float dist = dir_.magnitude;
    dir_.Normalize();

    float orien = Vector2Util.GetOrientation(dir_);

    float move = MOVE_SPEED * elapsedTime;
    // reaches the target this frame
    if (move >= dist) {
      // move only as much as needed
      move = dist;

      // The creature is looked up again at impact, so a creature that is gone by then takes no
      // hit, but the projectile still ends.
      MenuCreature creature = MenuCreature.GetTrackedCreature(target_);
      if (creature != null) {
        creature.hit();
      }

      alive_ = false;

      // hit particles
      Graphic part = new Gfx.ParticleSystem(partType_);
      part.setOrientation(orien);
      GraphicSceneObject partObj =
        new GraphicSceneObject(part, SceneType.MENU, targetPos_, ZGroup.PARTICLES);
      SceneMgr.Instance.addSceneObject(partObj);
      limboMgrRef_.sendFinishableObj(partObj);
      part.free();
    }

    pos_ += (dir_ * move);
    gfxObj_.moveTo(pos_);
    gfxObj_.setOrientation(orien);
  }

  public bool doneUpdating() {
    return !alive_;
  }

  public void free() {
    gfxObj_.free();
    target_.free();
  }

}
}
