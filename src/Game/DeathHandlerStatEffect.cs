/*
 * Gives a projectile a death handler that applies a stat effect to hittable objects where the
 * projectile dies. The area is a circle of radius_ times the current scale, centred on the
 * projectile's position. If that scaled radius is effectively zero, only an object the projectile
 * is tracking gets the effect. The handler owns a cloned effect and frees it in free().
 */
using UnityEngine;
using Collision;
using Gfx;
using Math;
using System.Collections.Generic;
using Loading;

namespace Game {
  public class DeathHandlerStatEffect : DeathHandler {
    private float radius_;
    private StatEffect effect_;
    private float scale_ = 1.0f;
    /// <summary>
    /// Shared by every instance and reset at the start of each onDeath, so its contents only matter
    /// during one collision pass.
    /// </summary>
    private static readonly CollisionCircle Area = new CollisionCircle(
        Vector2Util.ZERO, 0);

    private DeathHandlerStatEffect() {}

    public DeathHandlerStatEffect(StatEffect effect)
        : this(effect, 0) {}

    public DeathHandlerStatEffect(StatEffect effect, float radius) {
      effect_ = effect.Clone() as StatEffect;
      radius_ = radius;
    }

    protected DeathHandlerStatEffect(DeathHandlerStatEffect o) : base(o) {
      effect_ = o.effect_.Clone() as StatEffect;
      radius_ = o.radius_;
      scale_ = o.scale_;
    }

    /// <summary>
    /// The strings "effect_" and "radius_" must match the field names that the callbacks set.
    /// </summary>
    static List<Loadable> GetLoadableParams() {
      List<Loadable> list = new List<Loadable>();
      list.Add(LoadableObject.CreateInstance<StatEffect>(
          "Effect", LoadableUtil.SetVarByNameCallback<DeathHandlerStatEffect, StatEffect>(
            "effect_")));
      list.Add(LoadableFloat.CreateInstance(
          "Radius", 0,
          LoadableUtil.SetVarByNameCallback<DeathHandlerStatEffect, float>(
            "radius_")));
      return list;
    }

    public override void setScale(float scale) {
      scale_ = scale;
    }

    /// <summary>
    /// Scaled radius example: radius_ 2 at scale 1.5 gives a 3-unit circle.
    /// </summary>
    public override void onDeath() {
      Vector2 pos = proj_.getPosition();
      Area.reset(pos, radius_ * scale_);

      // The effect takes its stats from the projectile before it is handed to any target.
      effect_.setStats(proj_);
      CombatEngine ce = GameMgr.Instance.getCombatEngine();
      ce.collideWithHittableObjects(Area, infect);
    }

    /// <summary>
    /// Called once per object the combat engine finds in Area. A scaled radius at or below 1e-06
    /// means single-target, so the tracked object is the only one affected.
    /// </summary>
    void infect(HittableObject hitObj) {
      if (radius_ * scale_ > 1e-06f || proj_.isTracking(hitObj)) {
        hitObj.addStatEffect(effect_);
      }
    }

    public StatEffectType getStatEffectType() {
      return effect_.getType();
    }

    public override List<Description> getDescriptions(IStat stats) {
      return effect_.getDescriptions(stats);
    }

    public override List<GraphicSceneObject> getOverlays(
        Vector2 pos, IStat stats) {
      List<GraphicSceneObject> list = new List<GraphicSceneObject>();
      // Tests the unscaled radius; the drawn radius is then floored, so 2.6 at scale 1.5 gives
      // 3.9, drawn as 3.
      if (radius_ > 0.0f) {
        int radius = Mathf.FloorToInt(radius_ * scale_);
        GraphicSceneObject go = OverlayCache.GetCircleOverlay(pos, radius);
        list.Add(go);
      }
      return list;
    }

    public override object Clone() {
      DeathHandlerStatEffect clone = new DeathHandlerStatEffect(this);
      return clone;
    }

    public override void free() {
      effect_.free();
    }
  }
}
