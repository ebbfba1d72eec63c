/*
 * Spreads a stat effect to nearby allies of the object carrying it. For each full delay_, trigger
 * resets a circle of radius_ at the host's position and stores the host and effect in currTgt_ and
 * currEffect_. It then asks the combat engine to call contaminate for each hittable object in the
 * circle. contaminate skips the host and objects on other teams, and adds the effect to the rest.
 */
using UnityEngine;
using System.Collections.Generic;
using Loading;
using Scene;
using Util;
using Collision;
using Math;

namespace Game
{
public class StatEffectHandlerContaminate : StatEffectHandler
{

  private float delay_;
  private float radius_;
  private float elapsedTime_;
  private CollisionCircle area_;
  private HittableObject currTgt_;
  private StatEffect currEffect_;


  private StatEffectHandlerContaminate() {}
  public StatEffectHandlerContaminate(float delay, float radius, float elapsedTime)
  {
    area_ = new CollisionCircle(Vector2Util.ZERO, 0);
    delay_ = delay;
    radius_ = radius;
    elapsedTime_ = elapsedTime;
  }

  private static List<Loadable> GetLoadableParams()
  {
    List<Loadable> param = new List<Loadable>();
    param.Add(LoadableFloat.CreateInstance("Delay", 2f, LoadableUtil.SetVarByNameCallback<StatEffectHandlerContaminate, float>("delay_")));
    param.Add(LoadableFloat.CreateInstance("Radius", 0f, LoadableUtil.SetVarByNameCallback<StatEffectHandlerContaminate, float>("radius_")));
    return param;
  }

  public override void trigger(StatEffect statEffect, HittableObject statObj, float elapsedTime)
  {
    elapsedTime_ += elapsedTime;
    // For example, with delay_ 2 and calls of 1.5 and 3.0, the first call fires nothing and the
    // second fires twice, keeping 0.5. A delay_ of zero or less fires once per call.
    while(elapsedTime_ >= delay_)
    {
      elapsedTime_ -= delay_;
      Vector2 pos = statObj.getPosition();
      area_.reset(pos, radius_);
      // Set before the query because contaminate reads them.
      currTgt_ = statObj;
      currEffect_ = statEffect;

      CombatEngine engine = GameMgr.Instance.getCombatEngine();
      engine.collideWithHittableObjects(area_, contaminate);
      if(delay_ <= 0) break;
    }
  }

  private void contaminate(HittableObject obj)
  {
    if(obj == currTgt_) return;
    if(obj.getTeam() != currTgt_.getTeam()) return;
    obj.addStatEffect(currEffect_);
  }

  public override object Clone()
  {
    // Keeps the accumulated time, so the copy pulses on the same schedule.
    StatEffectHandlerContaminate o = new StatEffectHandlerContaminate(
      delay_, radius_, elapsedTime_
    );
    return o;
  }

  public override void free()
  {
  }

}

}
