/*
 * Fires projectiles from the position of the object carrying a stat effect at a fixed interval.
 * trigger accumulates elapsed time and acts once for each full delay_. It either aims through a
 * TargeterExclude over enemy-team objects within range_, firing only when a valid target is found,
 * or aims at a random point within range_ of the host. Temporary targets are freed after each
 * shot, and the factory is owned and freed by this handler.
 */
using System.Collections.Generic;
using Loading;

namespace Game
{

public class StatEffectHandlerProjectile : StatEffectHandler
{
  private float range_;
  private float delay_;
  private bool tgtCreep_;
  private float elapsedTime_;
  private CombatProjectileFactory projFactory_;


  private StatEffectHandlerProjectile() {}
  public StatEffectHandlerProjectile(CombatProjectileFactory projFactory, float delay, float range, bool tgtCreep)
  {
    projFactory_ = projFactory.Clone() as CombatProjectileFactory;
    range_ = range;
    delay_ = delay;
    tgtCreep_ = tgtCreep;
  }

  private static List<Loadable> GetLoadableParams()
  {
    List<Loadable> param = new List<Loadable>();
    param.Add(LoadableFloat.CreateInstance("Delay", 0, LoadableUtil.SetVarByNameCallback<StatEffectHandlerProjectile, float>("delay_")));
    param.Add(LoadableFloat.CreateInstance("Range", 50, LoadableUtil.SetVarByNameCallback<StatEffectHandlerProjectile, float>("range_")));
    param.Add(LoadableBool.CreateInstance("TgtCreep", true, LoadableUtil.SetVarByNameCallback<StatEffectHandlerProjectile, bool>("tgtCreep_")));
    param.Add(LoadableObject.CreateInstance<CombatProjectileFactory>("Projectile", LoadableUtil.SetVarByNameCallback<StatEffectHandlerProjectile, CombatProjectileFactory>("projFactory_")));
    return param;
  }

  public override void trigger(StatEffect statEffect, HittableObject statObj, float elapsedTime)
  {
    elapsedTime_ += elapsedTime;
    while(elapsedTime_ >= delay_)
    {
      elapsedTime_ -= delay_;

      UnityEngine.Vector2 pos = statObj.getPosition();
      StaticTarget staticTgt = new StaticTarget(pos);
      // The targeter is built around the host wrapped as a HittableTarget, and nothing is fired
      // when it has no valid target.
      if(tgtCreep_)
      {
        HittableTarget target = new HittableTarget(statObj);
        TargeterExclude targeter = new TargeterExclude(pos, range_, Team.ENEMY.flag_, true, target);
        targeter.updateTarget(statObj);
        if(targeter.hasValidTarget())
        {
          projFactory_.createProjectile(staticTgt, statEffect, targeter);
        }
        targeter.free();
        target.free();
      }
      else
      {
        // Picks a random point in a disc using a uniform angle in [0, 2π) and a uniform radius up
        // to range_, which puts more points near the centre. For example, angle π/2 and radius 10
        // moves the point 10 units along y.
        float angle = Math.RandomMgr.Instance.randFloatUpto(2 * UnityEngine.Mathf.PI);
        float radius = Math.RandomMgr.Instance.randFloatUpto(range_);
        pos.x += radius * UnityEngine.Mathf.Cos(angle);
        pos.y += radius * UnityEngine.Mathf.Sin(angle);
        StaticTarget target = new StaticTarget(pos);
        projFactory_.createProjectile(staticTgt, statEffect, target);
        target.free();
      }
      staticTgt.free();
      // With delay_ zero or less, this allows one shot per call.
      if(delay_ <= 0) break;
    }
  }

  /// <summary>
  /// Reports the first DMG description from the projectile, relabelled as EXPLOSION_DMG and keeping
  /// its text and colour. Returns an empty list if there is none.
  /// </summary>
  public override List<Description> getOnDeathDescriptions(IStat stats)
  {
    List<Description> descs = new List<Description>();
    List<Description> projDescs = projFactory_.getDescriptions(stats);
    int descCount = projDescs.Count;
    for(int i = 0 ; i < descCount ; ++i)
    {
      Description desc = projDescs[i];
      DescriptionType descType = desc.getType();
      if(descType == DescriptionType.DMG)
      {
        string descStr = desc.getDescription();
        UnityEngine.Color col = desc.getColor();
        descs.Add(new Description(DescriptionType.EXPLOSION_DMG,
                                  descStr, col));
        break;
      }
    }
    return descs;
  }

  public override object Clone()
  {
    StatEffectHandlerProjectile o = new StatEffectHandlerProjectile(
        projFactory_, delay_, range_, tgtCreep_);
    // Carries over the accumulated time so the clone fires on the same schedule.
    o.elapsedTime_ = elapsedTime_;
    return o;
  }

  public override void free()
  {
    projFactory_.free();
  }

}

}
