/*
 * Gives a projectile a death handler that pushes creatures caught in a circle around its death
 * point. The circle's radius is radius_ times the current scale. Each affected creature is
 * teleported by distance_ times one minus its endurance. If the scaled radius is effectively zero,
 * only the creature the projectile is tracking is moved.
 */
using UnityEngine;
using Collision;
using Gfx;
using Math;
using Scene;
using System.Collections.Generic;
using Loading;

namespace Game {
  public class DeathHandlerTeleport : DeathHandler {
    private float radius_;
    private float distance_;
    private float scale_ = 1.0f;
    /// <summary>
    /// Shared by every instance and reset at the start of each onDeath before the spawning manager
    /// queries it.
    /// </summary>
    private static readonly CollisionCircle Area = new CollisionCircle(
        Vector2Util.ZERO, 0);

    private DeathHandlerTeleport() {}

    public DeathHandlerTeleport(float radius, float distance) {
      radius_ = radius;
      distance_ = distance;
    }

    protected DeathHandlerTeleport(DeathHandlerTeleport o) : base(o) {
      scale_ = o.scale_;
      radius_ = o.radius_;
      distance_ = o.distance_;
    }

    /// <summary>
    /// The strings "radius_" and "distance_" must match the fields the callbacks set.
    /// </summary>
    static List<Loadable> GetLoadableParams() {
      List<Loadable> list = new List<Loadable>();
      list.Add(LoadableFloat.CreateInstance(
          "Radius", 10,
          LoadableUtil.SetVarByNameCallback<DeathHandlerTeleport, float>(
            "radius_")));
      list.Add(LoadableFloat.CreateInstance(
          "Distance", 10,
          LoadableUtil.SetVarByNameCallback<DeathHandlerTeleport, float>(
            "distance_")));
      return list;
    }

    public override void setScale(float scale) {
      scale_ = scale;
    }

    public override void onDeath() {
      Vector2 pos = proj_.getPosition();
      Area.reset(pos, radius_ * scale_);

      SpawningMgr sw = GameMgr.Instance.getSpawningMgr();
      List<Creature> creepList = sw.getCreaturesInArea(Area);

      int count = creepList.Count;
      for (int i = 0; i < count; i++) {
        Creature creep = creepList[i];

        // A scaled radius at or below 1e-06 makes this a single-target push of the tracked
        // creature.
        if (radius_ * scale_ > 1e-06f || proj_.isTracking(creep)) {
          // Higher endurance shortens the push. With endurance 0.25 and distance_ 10 the creature
          // moves 7.5; with endurance 1 it moves 0.
          float diff = 1.0f - creep.getEndurance();
          float dist = diff * distance_;
          creep.teleport(dist, false);
        }
      }
    }

    public override List<Description> getDescriptions(IStat stats) {
      List<Description> list = new List<Description>();
      // Reports the unscaled base distance only; the radius and each creature's endurance are not
      // part of the text.
      list.Add(new Description(DescriptionType.DISTANCE, distance_.ToString()));
      return list;
    }

    public override List<GraphicSceneObject> getOverlays(
        Vector2 pos, IStat stats) {
      List<GraphicSceneObject> list = new List<GraphicSceneObject>();
      // A scaled radius of 0.5 passes this test but floors to a drawn radius of 0.
      if (radius_ * scale_ > 1e-06f) {
        int radius = Mathf.FloorToInt(radius_ * scale_);
        GraphicSceneObject go = OverlayCache.GetCircleOverlay(pos, radius);
        list.Add(go);
      }
      return list;
    }

    public override object Clone() {
      DeathHandlerTeleport th = new DeathHandlerTeleport(this);
      return th;
    }

    public override void free() {}
  }
}
