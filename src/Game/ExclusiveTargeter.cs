/*
 * Builds a group of targeters around one position that never pick the same target. Each picks the
 * nearest living hittable object that belongs to a targeted team, lies inside its range and inside
 * the visible combat area, and is not already held by a sibling. A target is kept until it leaves
 * range or dies, and a death listener clears it when it dies. Which sibling gets a contested
 * object depends on which one runs updateTarget first, because siblings are checked as they stand
 * at that moment. Range overlays are cached in a static table keyed by whole-number radius and
 * shared by every instance.
 */
using Collision;
using Gfx;
using Math;
using UnityEngine;
using Scene;
using GameUtil;
using System.Collections.Generic;
using System;

namespace Game {
  public class ExclusiveTargeter : Targeter {
    /// <summary>
    /// Keyed by the floored range; the entry for a radius is drawn once and cloned on each request.
    /// </summary>
    private static readonly Dictionary<int, GraphicSceneObject>
      ExistingOverlays = new Dictionary<int, GraphicSceneObject>();

    /// <summary>
    /// The other targeters created in the same batch; checked in evalTarget to keep targets
    /// exclusive.
    /// </summary>
    private List<ExclusiveTargeter> oTargeters_ =
      new List<ExclusiveTargeter>();
    private CollisionCircle area_ = new CollisionCircle(Vector2Util.ZERO, 0);
    private HittableObject target_;
    private uint targetedTeams_;
    private AABBox visibleDims_ = new AABBox();
    private float range_;

    /// <summary>
    /// Squared distance from this targeter's position to target_, used to compare candidates during
    /// a scan.
    /// </summary>
    private float currTgtDist_;

    private ExclusiveTargeter() {}

    /// <summary>
    /// For qty 3, the second targeter is linked to the first, and the third to both, each link
    /// added both ways. Every member ends up listing the other two. If qty is 0 or less, the list
    /// is empty.
    /// </summary>
    public static List<ExclusiveTargeter> CreateExclusiveTargeters(
        Vector2 pos, float range, uint targetedTeams, int qty) {
      List<ExclusiveTargeter> list = new List<ExclusiveTargeter>();

      for (int i = 0; i < qty; i++) {
        ExclusiveTargeter target = new ExclusiveTargeter();
        target.area_.moveTo(pos);
        target.pos_.x = pos.x;
        target.pos_.y = pos.y;
        target.range_ = range;
        target.targetedTeams_ = targetedTeams;
        target.visibleDims_ = ViewportType.COMBAT_AREA.getDims();

        for (int j = 0; j < i; j++) {
          ExclusiveTargeter otherTgt = list[j];
          target.oTargeters_.Add(otherTgt);
          otherTgt.oTargeters_.Add(target);
        }

        list.Add(target);
      }
      return list;
    }

    /// <summary>
    /// Follows the current target when there is one; otherwise it aims at this targeter's own
    /// position.
    /// </summary>
    public override ITracker getTracker() {
      ITracker tracker;
      if (target_ != null) {
        tracker = new HittableTarget(target_);
      }
      else {
        tracker = new StaticTarget(pos_);
      }
      return tracker;
    }

    public override Vector2 getTargetPos() {
      if (target_ != null) {
        return target_.getPosition();
      }
      return pos_;
    }

    public override bool isTracking(ITrackable tgt) {
      return target_ != null && target_.equals(tgt);
    }

    public override bool isTrackingSame(ITracker o) {
      return target_ != null && o.isTracking(target_);
    }

    /// <summary>
    /// The radius is refreshed from the RNG stat before the validity check, so range buffs take
    /// effect at once.
    /// </summary>
    public override void updateTarget(IStat stats) {
      float rng = stats.getValue(StatType.RNG, range_);
      area_.setRadius(rng);

      if (!hasValidTarget()) {
        // The old target is unhooked and cleared before the scan, because evalTarget treats a null
        // target_ as "no candidate yet".
        if (target_ != null) {
          target_.removeDeathListener(onTargetDeath);
          target_ = null;
        }

        CombatEngine ce = GameMgr.Instance.getCombatEngine();
        ce.hittableObjs_.onCollisions(area_, evalTarget);

        // The death listener is added only for the target the scan settled on, not for every
        // candidate.
        if (target_ != null) {
          target_.addDeathListener(onTargetDeath);
        }
      }
    }

    private void evalTarget(HittableObject target) {
      if (target.isDead()) {
        return;
      }

      Team team = target.getTeam();
      // Team flags are a bitmask; any shared bit with targetedTeams_ qualifies.
      if ((team.flag_ & targetedTeams_) != 0) {
        Vector2 pos = target.getPosition();
        if (visibleDims_.containsPos(pos)) {
          int count = oTargeters_.Count;

          // An object already held by a sibling is skipped, even if it is closer.
          for (int i = 0; i < count; i++) {
            ExclusiveTargeter other = oTargeters_[i];
            if (other.target_ == target) {
              return;
            }
          }

          if (target_ == null) {
            target_ = target;
            currTgtDist_ = Vector2Util.DistSqrd(pos_, pos);
          }
          else {
            // Squared distances keep the same order as real distances, so the nearest candidate
            // wins without a square root.
            float dist = Vector2Util.DistSqrd(pos_, pos);
            if (dist < currTgtDist_) {
              target_ = target;
              currTgtDist_ = dist;
            }
          }
        }
      }
    }

    private void onTargetDeath(ITargetable hitObj, bool triggered) {
      target_ = null;
    }

    /// <summary>
    /// False when there is no target, when it no longer overlaps the range circle, or when it is
    /// dead.
    /// </summary>
    public override bool hasValidTarget() {
      return target_ != null &&
        target_.collidesWithShape(area_) &&
        !target_.isDead();
    }

    public override List<GraphicSceneObject> getRngOverlay(IStat stats) {
      List<GraphicSceneObject> list = new List<GraphicSceneObject>();
      // A range of 120.7 is floored to 120, so nearby ranges share one cached overlay.
      int radius = Mathf.FloorToInt(stats.getValue(StatType.RNG, range_));
      GraphicSceneObject go;
      if (ExistingOverlays.ContainsKey(radius)) {
        go = ExistingOverlays[radius];
        // A cached overlay is moved to this targeter's position before cloning, since the entry
        // may have been drawn for another targeter.
        go.moveTo(pos_);
      }
      else {
        // This changes area_'s radius; updateTarget sets it again from the RNG stat before its
        // next scan.
        area_.setRadius(radius);
        go = DrawUtil.toSceneObject(
            area_, SceneType.COMBAT, Constants.TOWER_RIM_COLOR,
            Constants.RANGE_RIM_WIDTH, ZGroup.RANGE_OVERLAYS, 0,
            Constants.TOWER_INNER_COLOR);
        ExistingOverlays.Add(radius, go);
      }
      go = go.Clone() as GraphicSceneObject;
      list.Add(go);
      return list;
    }

    public override object Clone() {
      // A clone would not appear in any sibling's oTargeters_ list, so exclusivity could not hold.
      throw new Exception(
          "Can't Clone ExclusiveTargeters as they won't be exclusive anymore");
    }

    public override void free() {
      if (target_ != null) {
        target_.removeDeathListener(onTargetDeath);
      }
    }
  }
}
