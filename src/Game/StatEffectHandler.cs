/*
 * Base class for behaviour attached to a StatEffect. Subclasses act in trigger, which receives the
 * effect, the object carrying it and the elapsed time; the two-argument overload passes zero time.
 * The description hooks return empty lists unless overridden, and each subclass supplies Clone and
 * free.
 */
using System.Collections.Generic;
using Loading;
using Util;

namespace Game
{

public abstract class StatEffectHandler : System.ICloneable, IFreeable
{
  public StatEffectHandler() {}
  public abstract void trigger(StatEffect statEffect, HittableObject statObj,
                               float elapsedTime);
  public void trigger(StatEffect statEffect, HittableObject statObj)
  {
    trigger(statEffect, statObj, 0);
  }

  public virtual List<Description> getOnUpdateDescriptions(IStat stats)
  {
    return new List<Description>();
  }
  public virtual List<Description> getOnExpireDescriptions(IStat stats)
  {
    return new List<Description>();
  }
  public virtual List<Description> getOnDeathDescriptions(IStat stats)
  {
    return new List<Description>();
  }

  public abstract object Clone();
  public abstract void free();
}

}
