/*
 * Represents a timed effect on a hittable object: a StatModifier applied to the stat named by its
 * StatEffectType, plus a duration, a snapshot of the source's stats and optional handlers for
 * death, each update and expiry. Effects are nodes of an intrusive circular doubly linked list
 * through prev_ and next_, and a lone node points at itself. setTarget registers effect_ with the
 * target's stat object and keeps the handle that free later uses to remove it. baseFx_ keeps the
 * configured values so setStats can recompute effect_.
 */
using System.Collections.Generic;
using UnityEngine;
using Loading;
using Util;

namespace Game
{

public class StatEffect : IStat
{
  /// <summary>
  /// Both point to this node while it is in no list.
  /// </summary>
  internal StatEffect prev_, next_;

  private HittableObject target_;
  private int modHandle_;

  /// <summary>
  /// effect_ is the modifier handed to the target. baseFx_ keeps the values as given, so setStats
  /// can recompute effect_ without compounding.
  /// </summary>
  internal StatModifier effect_ = new StatModifier();
  internal float duration_;
  internal StatEffectType type_;
  internal StatSnapshot snapshot_;
  internal StatEffectHandler onDeath_;
  internal StatEffectHandler onExpire_;
  internal List<StatEffectHandler> onUpdate_;
  private StatModifier baseFx_ = new StatModifier();


  public StatEffect()
  {
    next_ = this;
    prev_ = this;
  }
  public StatEffect(StatEffectType type, float duration, float modifier, float multiplier, IStat stats) : this(type, duration, modifier, multiplier, stats, null, null, null) { }
  public StatEffect(StatEffectType type, float duration, float modifier, float multiplier, IStat stats, StatEffectHandler onDeath) : this(type, duration, modifier, multiplier, stats, onDeath, null, null) {}
  public StatEffect(StatEffectType type, float duration, float modifier, float multiplier, IStat stats, StatEffectHandler onDeath, List<StatEffectHandler> onUpdate) : this(type, duration, modifier, multiplier, stats, onDeath, onUpdate, null) {}
  public StatEffect(StatEffectType type, float duration, float modifier,
                    float multiplier, IStat stats, StatEffectHandler onDeath,
                    List<StatEffectHandler> onUpdate,
                    StatEffectHandler onExpire) : this()
  {
    effect_.mod_ = modifier;
    effect_.mul_ = multiplier;

    baseFx_.mod_ = modifier;
    baseFx_.mul_ = multiplier;

    duration_ = duration;
    type_ = type;
    snapshot_ = stats.getSnapshot();
    // Handlers are cloned so this effect owns them and can free them without touching the
    // caller's.
    onDeath_ = onDeath == null ? null : (onDeath.Clone() as StatEffectHandler);
    onExpire_ = onExpire == null ? null : (onExpire.Clone() as StatEffectHandler);
    onUpdate_ = onUpdate == null ? null
      : (onUpdate.Clone() as List<StatEffectHandler>);
  }

  internal void removeFromList()
  {
    // Unlinks the node and turns it back into a self-loop, so calling this again on a lone node
    // leaves it unchanged.
    prev_.next_ = next_;
    next_.prev_ = prev_;
    prev_ = this;
    next_ = this;
  }

  internal void addAfter(StatEffect o)
  {
    // Splices o in right after this node. o's old neighbours aren't updated, so o should be
    // detached first.
    o.next_ = next_;
    o.prev_ = this;
    next_.prev_ = o;
    next_ = o;
  }

  internal void addBefore(StatEffect o)
  {
    // Same splice as addAfter, but places o just before this node.
    o.next_ = this;
    o.prev_ = prev_;
    prev_.next_ = o;
    prev_ = o;
  }

  private static List<Loadable> GetLoadableParams()
  {
    List<Loadable> param = new List<Loadable>();
    param.Add(LoadableCustomEnum.CreateInstance<StatEffectType>("Type", StatEffectType.POISON, LoadableUtil.SetVarByNameCallback<StatEffect, StatEffectType>("type_"), true));
    // The modifier goes through SetEffect so that both effect_ and baseFx_ receive the values.
    param.Add(LoadableObject.CreateInstance<StatModifier>("Effect", SetEffect));
    param.Add(LoadableFloat.CreateInstance("Duration", 1f, LoadableUtil.SetVarByNameCallback<StatEffect, float>("duration_")));
    param.Add(LoadableObject.CreateInstance<StatEffectHandler>("OnDeathEffect", LoadableUtil.SetVarByNameCallback<StatEffect, StatEffectHandler>("onDeath_")));
    param.Add(LoadableList.CreateInstance<StatEffectHandler>("OnUpdateEffects", null, LoadableUtil.SetVarByNameCallback<StatEffect, List<StatEffectHandler>>("onUpdate_")));
    param.Add(LoadableObject.CreateInstance<StatEffectHandler>("OnExpireEffect", LoadableUtil.SetVarByNameCallback<StatEffect, StatEffectHandler>("onExpire_")));
    return param;
  }

  private static void SetEffect(object target, StatModifier val)
  {
    StatEffect o = target as StatEffect;
    if(val != null)
    {
      o.effect_.mod_ = val.mod_;
      o.effect_.mul_ = val.mul_;

      o.baseFx_.mod_ = val.mod_;
      o.baseFx_.mul_ = val.mul_;
    }
    else
    {
      // With no Effect given, the modifier is neutral.
      o.effect_.mod_ = StatModifier.DEFAULT_MOD;
      o.effect_.mul_ = StatModifier.DEFAULT_MUL;

      o.baseFx_.mod_ = StatModifier.DEFAULT_MOD;
      o.baseFx_.mul_ = StatModifier.DEFAULT_MUL;
    }
    // Loaded effects start with an empty snapshot; setStats later replaces it with the source's
    // stats.
    o.snapshot_ = new StatSnapshot();
  }

  public void setTarget(HittableObject target)
  {
    target_ = target;
    // Keeps the handle so that free can remove this modifier from the target.
    modHandle_ = target_.statObj_.addModifier(type_.statType_, effect_);
  }

  public void setStats(IStat stats)
  {
    snapshot_ = stats.getSnapshot();
    // Damage-over-time effects scale their per-second loss by the source's DMG stat. They start
    // from baseFx_ each time, so repeated calls don't compound.
    if(type_.statType_ == StatType.HP_REGEN && baseFx_.mod_ < StatModifier.DEFAULT_MOD)
    {
      effect_.mod_ = stats.getValue(StatType.DMG, baseFx_.mod_);
    }
  }

  public float getValue(StatType type)
  {
    return getValue(type, 1f);
  }

  public float getValue(StatType type, float baseValue)
  {
    return snapshot_.getValue(type, baseValue);
  }

  public StatEffectType getType()
  {
    return type_;
  }

  public StatSnapshot getSnapshot()
  {
    // Hands out a Clone of the snapshot rather than the stored object.
    return snapshot_.Clone() as StatSnapshot;
  }

  public List<Description> getDescriptions(IStat stats)
  {
    List<Description> descs = new List<Description>();
    if(type_ == StatEffectType.SLOW)
    {
      // The slow percentage is 100 × (1 - mul_), floored with a small epsilon, so mul_ 0.7 shows
      // "30%" even if float math gives 29.99999. A zero multiplier lists nothing.
      if(effect_.mul_ != 0)
      {
        descs.Add(new Description(DescriptionType.SLOW,
                                  Mathf.Floor(100 * (1 - effect_.mul_) + 1.0E-6f).ToString() + "%"));
      }
    }
    else if(type_ == StatEffectType.STUN)
    {
      descs.Add(new Description(DescriptionType.STUN, duration_.ToString() + " sec"));
    }
    else if(type_ == StatEffectType.PLAGUE ||
            type_ == StatEffectType.POISON)
    {
      // Per-second loss is the source's DMG scaling of the negative mod_, negated and floored. For
      // example, a scaled value of -12.4 shows "12 / sec".
      descs.Add(new Description(DescriptionType.DMG_OVER_TIME,
                                Mathf.Floor(
            -stats.getValue(StatType.DMG, effect_.mod_) + 1.0E-6f).ToString() + " / sec"));
    }
    else if(type_ == StatEffectType.ARMOR_BREAK)
    {
      // Armor reduction is shown as the floored negation of mod_.
      descs.Add(new Description(DescriptionType.ARMOR_BREAK,
                                Mathf.Floor(-effect_.mod_).ToString()));
    }
    else if(type_ == StatEffectType.ERADIATE)
    {
    }
    // Handler texts follow this effect's own text, in death, update, expire order.
    if(onDeath_ != null)
    {
      descs.AddRange(onDeath_.getOnDeathDescriptions(stats));
    }
    if(onUpdate_ != null)
    {
      int descCount = onUpdate_.Count;
      for(int i = 0 ; i < descCount ; ++i)
      {
        StatEffectHandler handler = onUpdate_[i];
        descs.AddRange(handler.getOnUpdateDescriptions(stats));
      }
    }
    if(onExpire_ != null)
    {
      descs.AddRange(onExpire_.getOnExpireDescriptions(stats));
    }
    return descs;
  }

  public object Clone()
  {
    // Built from effect_, so the copy's baseFx_ equals the current effect_ values rather than this
    // effect's baseFx_. snapshot_ serves as the stats source. The copy starts unlinked and has no
    // target.
    StatEffect o = new StatEffect(type_, duration_,
                                  effect_.mod_, effect_.mul_,
                                  snapshot_, onDeath_, onUpdate_, onExpire_);
    return o;
  }

  public void free()
  {
    // Removes the modifier only if setTarget ran. Handlers are then freed and the node is unlinked
    // from its list.
    if(target_ != null)
    {
      target_.statObj_.removeModifier(modHandle_);
    }
    if(onDeath_ != null)
    {
      onDeath_.free();
    }
    if(onUpdate_ != null)
    {
      Util.ListUtil.ClearAndFree(onUpdate_);
    }
    if(onExpire_ != null)
    {
      onExpire_.free();
    }
    removeFromList();
  }
}

}
