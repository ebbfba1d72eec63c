/*
 * Repeatedly spawns a projectile at the position of the object carrying a stat effect. trigger
 * accumulates elapsed time. For each full delay_, it builds a StaticTarget at the host's position,
 * passes it to the factory as both source and target along with the effect, then frees it. Each
 * handler owns its own factory clone, and the copy constructor also keeps the accumulated time.
 */
using System.Collections.Generic;
using Loading;

namespace Game
{
public class StatEffectHandlerExplosion : StatEffectHandler
{
  private float delay_;
  private float elapsedTime_;
  private CombatProjectileFactory projFactory_;


  private StatEffectHandlerExplosion() {}
  public StatEffectHandlerExplosion(CombatProjectileFactory projFactory, float delay)
  {
    projFactory_ = projFactory.Clone() as CombatProjectileFactory;
    delay_ = delay;
  }
  private StatEffectHandlerExplosion(StatEffectHandlerExplosion o) : this(o.projFactory_, o.delay_)
  {
    elapsedTime_ = o.elapsedTime_;
  }

  private static List<Loadable> GetLoadableParams()
  {
    List<Loadable> param = new List<Loadable>();
    param.Add(LoadableFloat.CreateInstance("Delay", 0f, LoadableUtil.SetVarByNameCallback<StatEffectHandlerExplosion, float>("delay_")));
    param.Add(LoadableObject.CreateInstance<CombatProjectileFactory>("Projectile", LoadableUtil.SetVarByNameCallback<StatEffectHandlerExplosion, CombatProjectileFactory>("projFactory_")));
    return param;
  }

  public override void trigger(StatEffect statEffect, HittableObject statObj, float elapsedTime)
  {
    elapsedTime_ += elapsedTime;
    while(elapsedTime_ >= delay_)
    {
      UnityEngine.Vector2 pos = statObj.getPosition();
      StaticTarget target = new StaticTarget(pos);
      projFactory_.createProjectile(target, statEffect, target);
      target.free();
      elapsedTime_ -= delay_;
      // With delay_ zero or less, this caps the loop at one projectile per call.
      if(delay_ <= 0) break;
    }
  }

  public override object Clone()
  {
    StatEffectHandlerExplosion o = new StatEffectHandlerExplosion(this);
    return o;
  }

  public override void free()
  {

  }

}

}
