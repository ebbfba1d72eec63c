/*
 * Defines the hit handlers a projectile runs when it touches hittable objects. onHit is called on
 * contact and update is called each frame, with proj_ giving access to the projectile's stats and
 * tracking. One-shot damage hits each target once, and damage over time hurts every object hit
 * since the last update. Drain and frost ramp up while the projectile keeps touching the target it
 * tracks. The graphic handler keeps one graphic per touched target, and the stat-effect handler
 * applies a copy-held effect on each hit.
 */
using UnityEngine;
using Gfx;
using Limbo;
using Loading;
using System;
using System.Collections.Generic;
using Scene;
using Math;

namespace Game {
  public abstract class HitHandler : CombatHandler, ICloneable, Util.IFreeable {
    public HitHandler() {}

    protected HitHandler(HitHandler o) : base(o) {}

    /// <summary>
    /// No-op by default; handlers that do not scale ignore it.
    /// </summary>
    public virtual void setScale(float scale) {}
    public virtual void update(float elapsedTime) {}

    public abstract void onHit(HittableObject target);

    public virtual List<GraphicSceneObject> getOverlays(
        Vector2 pos, IStat stats) {
      return new List<GraphicSceneObject>();
    }

    public abstract object Clone();

    public abstract void free();
  }

  public class HitHandlerDmg : HitHandler {
    private float dmg_;
    /// <summary>
    /// Targets already damaged; each target listed here is damaged only once and carries a death
    /// listener from this handler.
    /// </summary>
    private List<HittableObject> hitTgts_ = new List<HittableObject>();

    private HitHandlerDmg() {}

    public HitHandlerDmg(float dmg) {
      dmg_ = dmg;
    }

    /// <summary>
    /// hitTgts_ is not copied, so a clone can damage targets this handler already hit.
    /// </summary>
    protected HitHandlerDmg(HitHandlerDmg o) : base(o) {
      dmg_ = o.dmg_;
    }

    static List<Loadable> GetLoadableParams() {
      List<Loadable> list = new List<Loadable>();
      list.Add(LoadableFloat.CreateInstance(
          "Damage", 5,
          LoadableUtil.SetVarByNameCallback<HitHandlerDmg, float>("dmg_")));
      return list;
    }

    public override void onHit(HittableObject target) {
      // Repeated contact with the same living target does nothing.
      if (hitTgts_.IndexOf(target) < 0) {
        hitTgts_.Add(target);
        target.addDeathListener(onTargetDeath);
        // The DMG stat is read at impact with dmg_ as the base value.
        float dmg = proj_.getValue(StatType.DMG, dmg_);
        target.applyDmg(dmg);
      }
    }

    /// <summary>
    /// Takes the dead target out of hitTgts_ through RemoveAtWithLastSwap; list order does not
    /// matter here.
    /// </summary>
    private void onTargetDeath(ITargetable tgt, bool triggered) {
      int index = hitTgts_.IndexOf(tgt as HittableObject);
      NavPathUtil.RemoveAtWithLastSwap(hitTgts_, index);
    }

    public override List<Description> getDescriptions(IStat stats) {
      List<Description> list = new List<Description>();
      // Rounds down to one decimal; 12.37 shows as 12.3.
      float dmg = Mathf.Floor(stats.getValue(StatType.DMG, dmg_) * 10) / 10;
      Description dmgDsc = new Description(
          DescriptionType.DMG, dmg.ToString());
      list.Add(dmgDsc);
      return list;
    }

    public override object Clone() {
      HitHandlerDmg hh = new HitHandlerDmg(this);
      return hh;
    }

    /// <summary>
    /// Unhooks every remaining listener so dead targets no longer call back into a freed handler.
    /// </summary>
    public override void free() {
      int count = hitTgts_.Count;
      for (int i = 0; i < count; i++) {
        HittableObject tgt = hitTgts_[i];
        tgt.removeDeathListener(onTargetDeath);
      }
      hitTgts_.Clear();
    }
  }

  public class HitHandlerDoT : HitHandler {
    private float dmg_;

    /// <summary>
    /// Objects touched since the last update; an object touched twice in that span is listed twice.
    /// </summary>
    private List<HittableObject> hitTargets_ = new List<HittableObject>();

    private HitHandlerDoT() {}

    public HitHandlerDoT(float dmgPerSec) {
      dmg_ = dmgPerSec;
    }

    protected HitHandlerDoT(HitHandlerDoT o) : base(o) {
      dmg_ = o.dmg_;
    }

    static List<Loadable> GetLoadableParams() {
      List<Loadable> list = new List<Loadable>();
      list.Add(LoadableFloat.CreateInstance(
          "DamagePerSec", 5,
          LoadableUtil.SetVarByNameCallback<HitHandlerDoT, float>("dmg_")));
      return list;
    }

    /// <summary>
    /// Damage per second is cut by defense, floored at 0, then scaled by one minus resistance, also
    /// floored at 0, and finally multiplied by frame time. For a base of 10, defense 2, resistance
    /// 0.25 and elapsedTime 0.5: (10 - 2) * 0.75 * 0.5 = 3 true damage.
    /// </summary>
    public override void update(float elapsedTime) {
      int targetCount = hitTargets_.Count;
      if (targetCount > 0) {
        float baseDmg = proj_.getValue(StatType.DMG, dmg_);
        for (int i = 0; i < targetCount; i++) {
          HittableObject target = hitTargets_[i];
          float def = target.getCurrDef();
          float res = target.getCurrRes();
          float dmg = Mathf.Max(0, baseDmg - def) * Mathf.Max(0, 1 - res);
          dmg *= elapsedTime;
          target.applyTrueDmg(dmg);
        }
        // Cleared so that damage lasts only while contact is reported again before each update.
        hitTargets_.Clear();
      }
    }

    public override void onHit(HittableObject target) {
      hitTargets_.Add(target);
    }

    public override List<Description> getDescriptions(IStat stats) {
      List<Description> list = new List<Description>();
      float dmg = Mathf.Floor(stats.getValue(StatType.DMG, dmg_) * 10) / 10;
      Description dmgDsc;
      // Zero or negative damage is shown as "None".
      if (dmg > 0) {
        dmgDsc = new Description(
            DescriptionType.DMG_OVER_TIME, dmg.ToString() + " / sec");
      }
      else {
        dmgDsc = new Description(DescriptionType.DMG_OVER_TIME, "None");
      }
      list.Add(dmgDsc);
      return list;
    }

    public override object Clone() {
      HitHandlerDoT hh = new HitHandlerDoT(this);
      return hh;
    }

    public override void free() {}
  }

  public class HitHandlerDrain : HitHandler {
    private float minDmg_;
    private float maxDmg_;

    private float scaleTime_;
    /// <summary>
    /// Ramp time scaled by attack speed; it accumulates over every update that had a target.
    /// </summary>
    private float currTime_;
    private HittableObject target_;

    private HitHandlerDrain() {}

    public HitHandlerDrain(float minDmg, float maxDmg, float scaleTime) {
      minDmg_ = minDmg;
      maxDmg_ = maxDmg;
      scaleTime_ = scaleTime;
    }

    protected HitHandlerDrain(HitHandlerDrain o) : base(o) {
      minDmg_ = o.minDmg_;
      maxDmg_ = o.maxDmg_;

      currTime_ = o.currTime_;
      scaleTime_ = o.scaleTime_;
    }

    static List<Loadable> GetLoadableParams() {
      List<Loadable> list = new List<Loadable>();
      list.Add(LoadableFloat.CreateInstance(
          "MinDamagePerSec", 5,
          LoadableUtil.SetVarByNameCallback<HitHandlerDrain, float>("minDmg_")));
      list.Add(LoadableFloat.CreateInstance(
          "MaxDamagePerSec", 5,
          LoadableUtil.SetVarByNameCallback<HitHandlerDrain, float>("maxDmg_")));
      list.Add(LoadableFloat.CreateInstance(
          "DmgScaleTime", 3,
          LoadableUtil.SetVarByNameCallback<HitHandlerDrain, float>(
            "scaleTime_")));
      return list;
    }

    /// <summary>
    /// The projectile must call onHit before each update to keep draining, since target_ is cleared
    /// at the end.
    /// </summary>
    public override void update(float elapsedTime) {
      if (target_ != null) {
        currTime_ += proj_.getValue(StatType.ATK_SPD, elapsedTime);
        // pct is capped at 1, so damage stops rising after scaleTime_ worth of scaled contact.
        float pct = currTime_ / scaleTime_;
        if (pct > 1) pct = 1;
        // Example: min 5, max 15, scaleTime 3 and currTime 1.5 give pct 0.5 and 10 damage per
        // second before stats.
        float dmg = minDmg_ + (maxDmg_ - minDmg_) * pct;

        dmg = proj_.getValue(StatType.DMG, dmg);
        float def = target_.getCurrDef();
        float res = target_.getCurrRes();
        // Defense and resistance are applied after the DMG stat, as in HitHandlerDoT.
        dmg = Mathf.Max(0, dmg - def) * Mathf.Max(0, 1 - res);

        dmg *= elapsedTime;
        target_.applyTrueDmg(dmg);
      }
      target_ = null;
    }

    /// <summary>
    /// Only the tracked target counts; other objects the projectile touches are ignored.
    /// </summary>
    public override void onHit(HittableObject target) {
      if (proj_.isTracking(target)) {
        target_ = target;
      }
    }

    public override object Clone() {
      HitHandlerDrain hh = new HitHandlerDrain(this);
      return hh;
    }

    public override List<Description> getDescriptions(IStat stats) {
      List<Description> list = new List<Description>();
      float minDmg = Mathf.Floor(stats.getValue(StatType.DMG, minDmg_) * 10) / 10;
      float maxDmg = Mathf.Floor(stats.getValue(StatType.DMG, maxDmg_) * 10) / 10;
      // A range is shown only when the two floored values differ.
      if (minDmg == maxDmg) {
        list.Add(new Description(
              DescriptionType.DMG_OVER_TIME,
              minDmg.ToString() + " / sec"));
      }
      else {
        list.Add(new Description(
              DescriptionType.DMG_OVER_TIME,
              minDmg.ToString() + " - " + maxDmg.ToString() + " / sec"));
      }
      return list;
    }

    public override void free() {}
  }

  public class HitHandlerFrost : HitHandler {
    private float minSlow_;
    private float maxSlow_;

    private float scaleTime_;
    private float currTime_;
    private HittableObject target_;

    private HitHandlerFrost() {}

    public HitHandlerFrost(float minSlow, float maxSlow, float scaleTime) {
      minSlow_ = minSlow;
      maxSlow_ = maxSlow;
      scaleTime_ = scaleTime;
    }

    protected HitHandlerFrost(HitHandlerFrost o) : base(o) {
      minSlow_ = o.minSlow_;
      maxSlow_ = o.maxSlow_;

      currTime_ = o.currTime_;
      scaleTime_ = o.scaleTime_;
    }

    static List<Loadable> GetLoadableParams() {
      List<Loadable> list = new List<Loadable>();
      list.Add(LoadableFloat.CreateInstance(
          "MinSlow", 0.15f,
          LoadableUtil.SetVarByNameCallback<HitHandlerFrost, float>("minSlow_")));
      list.Add(LoadableFloat.CreateInstance(
          "MaxSlow", 0.45f,
          LoadableUtil.SetVarByNameCallback<HitHandlerFrost, float>("maxSlow_")));
      list.Add(LoadableFloat.CreateInstance(
          "ScaleTime", 3,
          LoadableUtil.SetVarByNameCallback<HitHandlerFrost, float>(
            "scaleTime_")));
      return list;
    }

    /// <summary>
    /// Uses the same ramp as HitHandlerDrain. Example: min 0.15, max 0.45 and pct 0.5 give a slow
    /// of 0.30, passed as the factor 0.7.
    /// </summary>
    public override void update(float elapsedTime) {
      if (target_ != null) {
        currTime_ += proj_.getValue(StatType.ATK_SPD, elapsedTime);
        float pct = currTime_ / scaleTime_;
        if (pct > 1) pct = 1;
        float slow = minSlow_ + (maxSlow_ - minSlow_) * pct;

        // A new effect is built each update, so the slow follows the current ramp value.
        StatEffect effect = new StatEffect(
            StatEffectType.SLOW, 0.1f, 0, 1-slow, proj_);
        target_.addStatEffect(effect);
        // Freed right after being handed to the target.
        effect.free();
      }
      target_ = null;
    }

    public override void onHit(HittableObject target) {
      if (proj_.isTracking(target)) {
        target_ = target;
      }
    }

    public override object Clone() {
      HitHandlerFrost hh = new HitHandlerFrost(this);
      return hh;
    }

    public override List<Description> getDescriptions(IStat stats) {
      List<Description> list = new List<Description>();
      // Shows the base slows as floored percentages, ignoring stats; 0.25 and 0.5 read "25 - 50%".
      Description desc = new Description(
          DescriptionType.SLOW, Mathf.Floor(minSlow_ * 100).ToString() + " - " +
        Mathf.Floor(maxSlow_ * 100).ToString() + "%");
      list.Add(desc);
      return list;
    }

    public override void free() {}
  }

  public class HitHandlerGfx : HitHandler {
    private Graphic gfx_;
    private List<HittableObject> hitTgts_ = new List<HittableObject>();
    /// <summary>
    /// Targets from the previous update, index-aligned with gfxObjs_; both lists drop an entry with
    /// the same swap call, so they stay aligned.
    /// </summary>
    private List<HittableObject> lastTgts_ = new List<HittableObject>();
    private List<GraphicSceneObject> gfxObjs_ = new List<GraphicSceneObject>();
    /// <summary>
    /// Graphics kept for the next update, filled while walking hitTgts_.
    /// </summary>
    private List<GraphicSceneObject> nextObjs_ = new List<GraphicSceneObject>();

    private HitHandlerGfx() {}

    public HitHandlerGfx(Graphic graphic) {
      gfx_ = graphic.Clone() as Graphic;
    }

    protected HitHandlerGfx(HitHandlerGfx o) : base(o) {
      gfx_ = o.gfx_.Clone() as Graphic;
    }

    static List<Loadable> GetLoadableParams() {
      List<Loadable> list = new List<Loadable>();
      list.Add(LoadableObject.CreateInstance<Graphic>(
          "Graphic",
          LoadableUtil.SetVarByNameCallback<HitHandlerGfx, Graphic>("gfx_")));
      return list;
    }

    /// <summary>
    /// Each target touched since the last update gets a graphic at its position, turned to face
    /// away from the shooter. A target also touched last time reuses its graphic; any other target
    /// gets a new one.
    /// </summary>
    public override void update(float elapsedTime) {
      Vector2 pos = proj_.getShooterPos();
      int count = hitTgts_.Count;
      for (int i = 0; i < count; i++) {
        HittableObject target = hitTgts_[i];
        Vector2 p = target.getPosition();
        GraphicSceneObject go;
        // Found entries are removed, so what is left in lastTgts_ and gfxObjs_ after the loop
        // belongs to targets no longer touched.
        int index = lastTgts_.IndexOf(target);
        if (index < 0) {
          go = new GraphicSceneObject(
              gfx_, SceneType.COMBAT, p, ZGroup.PARTICLES, p.y);
          SceneMgr.Instance.addSceneObject(go);
        }
        else {
          NavPathUtil.RemoveAtWithLastSwap(lastTgts_, index);
          go = gfxObjs_[index];
          NavPathUtil.RemoveAtWithLastSwap(gfxObjs_, index);
          go.moveTo(p);
        }

        Vector2 diff = p - pos;
        float rot = Vector2Util.GetOrientationRad(diff);
        go.setOrientation(rot);

        nextObjs_.Add(go);
      }

      lastTgts_.Clear();

      // Graphics left over belong to targets that lost contact and are handed to the limbo manager
      // to finish.
      count = gfxObjs_.Count;
      if (count > 0) {
        LimboMgr lm = GameMgr.Instance.getLimboMgr();
        for (int i = 0; i < count; i++) {
          GraphicSceneObject go = gfxObjs_[i];
          lm.sendFinishableObj(go);
        }
      }
      gfxObjs_.Clear();

      // This update's graphics and targets become the "last" lists for the next update.
      gfxObjs_.AddRange(nextObjs_);
      nextObjs_.Clear();

      lastTgts_.AddRange(hitTgts_);
      hitTgts_.Clear();
    }

    public override void onHit(HittableObject target) {
      hitTgts_.Add(target);
    }

    public override List<Description> getDescriptions(IStat stats) {
      return new List<Description>();
    }

    public override object Clone() {
      HitHandlerGfx hh = new HitHandlerGfx(this);
      return hh;
    }

    /// <summary>
    /// Sends out both the live graphics and any pending ones before freeing the handler's own
    /// graphic.
    /// </summary>
    public override void free() {
      LimboMgr lm = GameMgr.Instance.getLimboMgr();

      int count = gfxObjs_.Count;
      for (int i = 0; i < count; i++) {
        GraphicSceneObject go = gfxObjs_[i];
        lm.sendFinishableObj(go);
      }

      count = nextObjs_.Count;
      for (int i = 0; i < count; i++) {
        GraphicSceneObject go = nextObjs_[i];
        lm.sendFinishableObj(go);
      }

      gfx_.free();
    }
  }

  public class HitHandlerStatEffect : HitHandler {
    /// <summary>
    /// A clone owned by this handler; every hit passes this same instance to addStatEffect, and
    /// free() releases it.
    /// </summary>
    private StatEffect effect_;

    private HitHandlerStatEffect() {}

    public HitHandlerStatEffect(StatEffect effect) {
      effect_ = effect.Clone() as StatEffect;
    }

    public HitHandlerStatEffect(HitHandlerStatEffect o) : base(o) {
      effect_ = o.effect_.Clone() as StatEffect;
    }

    static List<Loadable> GetLoadableParams() {
      List<Loadable> list = new List<Loadable>();
      list.Add(LoadableObject.CreateInstance<StatEffect>(
          "Effect",
          LoadableUtil.SetVarByNameCallback<HitHandlerStatEffect, StatEffect>(
            "effect_")));
      return list;
    }

    public StatEffectType getStatEffectType() {
      return effect_.getType();
    }

    public override void onHit(HittableObject target) {
      target.addStatEffect(effect_);
    }

    public override List<Description> getDescriptions(IStat stats) {
      return effect_.getDescriptions(stats);
    }

    public override object Clone() {
      HitHandlerStatEffect hh = new HitHandlerStatEffect(this);
      return hh;
    }

    public override void free() {
      effect_.free();
    }
  }
}
