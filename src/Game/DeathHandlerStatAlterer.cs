/*
 * Gives a projectile a death handler that leaves a stat alterer in play at the shooter's position
 * for a set time. The alterer is cloned on construction, so every handler owns its own copy. A
 * range overlay built from it is created on first request, rebuilt when the scale changes, and
 * handed out as clones. onDeath passes ownership of the alterer to the stat manager and the limbo
 * manager. After that, free() only releases the overlay.
 */
using UnityEngine;
using Collision;
using GameUtil;
using Gfx;
using Math;
using Scene;
using System.Collections.Generic;
using Limbo;
using Loading;

namespace Game {
  public class DeathHandlerStatAlterer : DeathHandler {
    private float duration_;
    private StatAlterer statAlterer_;
    /// <summary>
    /// Built lazily by getOverlays; the copy constructor does not copy it, so a clone builds its
    /// own.
    /// </summary>
    private GraphicSceneObject overlay_;
    private float scale_ = 1.0f;

    private DeathHandlerStatAlterer() { }

    public DeathHandlerStatAlterer(StatAlterer statAlterer, float duration) {
      statAlterer_ = statAlterer.Clone() as StatAlterer;
      duration_ = duration;
    }

    protected DeathHandlerStatAlterer(DeathHandlerStatAlterer o) : base(o) {
      statAlterer_ = o.statAlterer_.Clone() as StatAlterer;
      duration_ = o.duration_;
      scale_ = o.scale_;
    }

    /// <summary>
    /// Each entry pairs a parameter name with the string name of the field it sets, so renaming
    /// duration_ or statAlterer_ means updating these strings too.
    /// </summary>
    static List<Loadable> GetLoadableParams() {
      List<Loadable> list = new List<Loadable>();
      list.Add(LoadableFloat.CreateInstance(
          "Duration", 0,
          LoadableUtil.SetVarByNameCallback<DeathHandlerStatAlterer, float>(
            "duration_")));
      list.Add(LoadableObject.CreateInstance<StatAlterer>(
          "StatAlterer",
          LoadableUtil.SetVarByNameCallback<DeathHandlerStatAlterer, StatAlterer>(
            "statAlterer_")));
      return list;
    }

    public override void setScale(float scale) {
      // Skipping an unchanged scale avoids freeing and redrawing the overlay for nothing.
      if (scale != scale_) {
        scale_ = scale;
        statAlterer_.setScale(scale);
        // The overlay is rebuilt only if one was already drawn, because its shape comes from the
        // alterer's now-rescaled area; otherwise getOverlays builds it later at the new scale.
        if (overlay_ != null) {
          overlay_.free();
          overlay_ = DrawUtil.toSceneObject<StatAlterer>(
              statAlterer_,
              SceneType.COMBAT, Constants.TOWER_RIM_COLOR,
              Constants.RANGE_RIM_WIDTH, ZGroup.RANGE_OVERLAYS, 0,
              Constants.TOWER_INNER_COLOR);
        }
      }
    }

    /// <summary>
    /// The alterer is placed at the shooter's position, not where the projectile died.
    /// </summary>
    public override void onDeath() {
      Vector2 pos = proj_.getShooterPos();
      statAlterer_.moveTo(pos);

      StatMgr statMgr = GameMgr.Instance.getStatMgr();
      statMgr.addStatAlterer(statAlterer_);

      LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
      // The limbo manager frees the alterer after duration_; the field is nulled so this handler's
      // free() does not release an object it no longer owns.
      limboMgr.delayFree(statAlterer_, duration_);
      statAlterer_ = null;
    }

    public override List<Description> getDescriptions(IStat stats) {
      return statAlterer_.getDescriptions();
    }

    /// <summary>
    /// Returns a clone of the cached overlay, moved to pos first, so callers can place or free
    /// their copy without touching the cached one.
    /// </summary>
    public override List<GraphicSceneObject> getOverlays(
        Vector2 pos, IStat stats) {
      if (overlay_ == null) {
        overlay_ = DrawUtil.toSceneObject<StatAlterer>(
            statAlterer_,
            SceneType.COMBAT, Constants.TOWER_RIM_COLOR,
            Constants.RANGE_RIM_WIDTH, ZGroup.RANGE_OVERLAYS, 0,
            Constants.TOWER_INNER_COLOR);
      }
      overlay_.moveTo(pos);
      List<GraphicSceneObject> list = new List<GraphicSceneObject>();
      list.Add(overlay_.Clone() as GraphicSceneObject);
      return list;
    }

    public override object Clone() {
      DeathHandlerStatAlterer clone = new DeathHandlerStatAlterer(this);
      return clone;
    }

    public override void free() {
      if (statAlterer_ != null) {
        statAlterer_.free();
      }
      if (overlay_ != null) {
        overlay_.free();
        overlay_ = null;
      }
    }
  }
}
