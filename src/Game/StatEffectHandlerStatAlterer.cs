/*
 * Attaches a StatAlterer area to the object carrying a stat effect. Each trigger moves the owned
 * alterer clone to the host's position. It registers the alterer with the StatMgr only when it is
 * not yet in the broadphase, so later triggers just move it. All three description hooks report
 * the alterer's own descriptions. free frees the alterer, which unregisters itself from mgr_ when
 * that is set.
 */
using UnityEngine;
using System.Collections.Generic;
using Loading;

namespace Game
{

public class StatEffectHandlerStatAlterer : StatEffectHandler
{
  private StatAlterer statAlterer_;


  private StatEffectHandlerStatAlterer() {}
  public StatEffectHandlerStatAlterer(StatAlterer statAlterer)
  {
    // Cloned so the handler owns the alterer it registers and later frees.
    statAlterer_ = statAlterer.Clone() as StatAlterer;
  }

  private static List<Loadable> GetLoadableParams()
  {
    List<Loadable> param = new List<Loadable>();
    param.Add(LoadableObject.CreateInstance<StatAlterer>("StatAlteration", LoadableUtil.SetVarByNameCallback<StatEffectHandlerStatAlterer, StatAlterer>("statAlterer_")));
    return param;
  }

  public override void trigger(StatEffect statEffect, HittableObject statObj, float elapsedTime)
  {
    Vector2 pos = statObj.getPosition();
    statAlterer_.moveTo(pos);
    if(!statAlterer_.inBroadphase())
    {
      StatMgr mgr = GameMgr.Instance.getStatMgr();
      mgr.addStatAlterer(statAlterer_);
    }
  }

  public override List<Description> getOnUpdateDescriptions(IStat stats)
  {
    return statAlterer_.getDescriptions();
  }

  public override List<Description> getOnExpireDescriptions(IStat stats)
  {
    return statAlterer_.getDescriptions();
  }

  public override List<Description> getOnDeathDescriptions(IStat stats)
  {
    return statAlterer_.getDescriptions();
  }

  public override object Clone()
  {
    StatEffectHandlerStatAlterer o = new StatEffectHandlerStatAlterer(statAlterer_);
    return o;
  }

  public override void free()
  {
    statAlterer_.free();
  }

}

}
