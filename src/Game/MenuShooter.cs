/*
 * Fires a MenuProjectile from its current position whenever its delay has passed and the shared
 * targeter reports a valid target, then hands the projectile to the limbo manager, which updates
 * it from then on. The owner moves the shooter each frame through moveTo before calling update. It
 * keeps its own clone of the projectile graphic and frees it with its scene graphic.
 */
using Gfx;
using Limbo;
using Math;
using Scene;
using Util;
using UnityEngine;

namespace Game {
public class MenuShooter : IFreeable {

  private Vector2 pos_;

  private GraphicSceneObject gfxObj_;

  private Graphic projGfx_;

  private float shootDelay_;
  private float currTime_;

  private MenuTargeter targeterRef_;
  private LimboMgr limboMgrRef_;

  private ParticleType particleType_;

  public MenuShooter(Vector2 pos, Graphic shooterGfx, MenuTargeter targeterRef, float shootDelay,
                     Graphic projectileGfx, ParticleType particleType, LimboMgr limboMgrRef) {
    pos_ = pos;
    gfxObj_ = new GraphicSceneObject(shooterGfx, SceneType.MENU, pos, ZGroup.TOWERS, pos_.y + 1.0f);
    SceneMgr.Instance.addSceneObject(gfxObj_);

    shootDelay_ = shootDelay;
    currTime_ = 0.0f;

    projGfx_ = projectileGfx.Clone() as Graphic;
    targeterRef_ = targeterRef;

    particleType_ = particleType;
    limboMgrRef_ = limboMgrRef;
  }

  public void move(Vector2 dist) {
    pos_ += dist;
    gfxObj_.moveTo(pos_);
  }

  public void moveTo(Vector2 pos) {
    pos_ = pos;
    gfxObj_.moveTo(pos_);
  }

  public void update(float elapsedTime) {
    // Time keeps building while no target is valid, so a shot fires on the first frame a target
    // appears; the timer then restarts at zero and drops any surplus.
    currTime_ += elapsedTime;
    if (currTime_ >= shootDelay_ && targeterRef_.hasValidTarget()) {
      currTime_ = 0.0f;
      MenuProjectile proj =
        new MenuProjectile(pos_, projGfx_, targeterRef_, particleType_, limboMgrRef_);
      limboMgrRef_.sendUpdatedObj(proj);
    }
  }

  public void free() {
    gfxObj_.free();
    projGfx_.free();
  }

}
}
