/*
 * Holds a cloned area and remembers one creature found in it, clearing that creature through a
 * death listener when it dies. A target counts as valid only while its current position lies
 * inside the area. Trackers handed out wrap that creature for projectiles.
 */
using Math;
using Scene;
using Util;
using UnityEngine;

namespace Game {
public class MenuTargeter : IFreeable {

  private IArea area_;

  private MenuCreature target_;

  private Vector2 targetPos_;

  public MenuTargeter(IArea area) {
    area_ = area.Clone() as IArea;
  }

  private void onDeath(ITargetable tgtObj, bool triggered) {
    target_ = null;
  }

  public void updateTarget() {
    // The listener leaves the old creature first, so its later death cannot clear the new target.
    if (target_ != null) {
      target_.removeDeathListener(onDeath);
      target_ = null;
    }

    target_ = MenuCreature.GetCreatureInArea(area_);

    if (target_ != null) {
      target_.addDeathListener(onDeath);
    }
  }

  public bool hasValidTarget() {
    if (target_ != null) {
      targetPos_ = target_.getPosition();
      return area_.containsPos(targetPos_);
    }
    return false;
  }

  /// <summary>
  /// Returns null when there is no target; otherwise it returns a new tracker on each call, which
  /// the projectile frees.
  /// </summary>
  public ITracker getTracker() {
    if (target_ != null) {
      ITracker tracker = new HittableTarget(target_ as ITargetable);
      return tracker;
    }
    return null;
  }

  public void free() {
    if (target_ != null) {
      target_.removeDeathListener(onDeath);
      target_ = null;
    }
  }

}
}
