/*
 * Describes one stat change for display: a StatType paired with a StatModifier. The modifier's
 * mod_ and mul_ are compared with StatModifier.DEFAULT_MOD and DEFAULT_MUL to build buff, debuff
 * or damage-over-time Description entries. The constructor and Clone each keep their own copy of
 * the modifier. The fields can also be filled by the loader through GetLoadableParams.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Loading;

namespace Game
{

public class StatAlteration : ICloneable
{
  internal StatModifier mod_;
  internal StatType type_;

  private StatAlteration() {}
  public StatAlteration(StatType type, StatModifier mod)
  {
    type_ = type;
    // Cloned so that later changes to the caller's modifier don't reach this alteration.
    mod_ = mod.Clone() as StatModifier;
  }

  private static List<Loadable> GetLoadableParams()
  {
    List<Loadable> param = new List<Loadable>();
    // The loader sets type_ and mod_ by field name, from "StatType" and "AlterationInfo".
    param.Add(LoadableCustomEnum.CreateInstance<StatType>("StatType", null, LoadableUtil.SetVarByNameCallback<StatAlteration, StatType>("type_"), true));
    param.Add(LoadableObject.CreateInstance<StatModifier>("AlterationInfo", LoadableUtil.SetVarByNameCallback<StatAlteration, StatModifier>("mod_")));
    return param;
  }

  public List<Description> getDescriptions()
  {
    List<Description> descs = new List<Description>();

    // Offsets from the defaults are rounded toward zero: floor with +1e-6 for rises and ceil with
    // -1e-6 for falls, so float error doesn't drop a digit. For example, a mul_ offset of 0.25
    // stored as 0.2499999 gives floor(25.0000) = 25 rather than 24, and a mod_ offset of -3.27
    // gives ceil(-32.70001)/10 = -3.2.
    int mulInt = Mathf.FloorToInt((mod_.mul_ - StatModifier.DEFAULT_MUL + 1.0E-6f) * 100);
    int mulIntC = Mathf.CeilToInt((mod_.mul_ - StatModifier.DEFAULT_MUL - 1.0E-6f) * 100);
    float modFl = Mathf.Floor((mod_.mod_ - StatModifier.DEFAULT_MOD + 1.0E-6f) * 10) / 10;
    float modFlC = Mathf.Ceil((mod_.mod_ - StatModifier.DEFAULT_MOD - 1.0E-6f) * 10) / 10;
    // Lowered regeneration is shown as damage per second with the sign flipped, so a -3.2 offset
    // becomes "3.2 / sec", and nothing else is listed.
    if(type_ == StatType.HP_REGEN && mod_.mod_ < StatModifier.DEFAULT_MOD)
    {
      descs.Add(new Description(DescriptionType.DMG_OVER_TIME, (-modFlC).ToString() + " / sec"));
      return descs;
    }
    else if(mod_.mod_ != StatModifier.DEFAULT_MOD && mod_.mul_ != StatModifier.DEFAULT_MUL)
    {
      if(mod_.mod_ > StatModifier.DEFAULT_MOD && mod_.mul_ > StatModifier.DEFAULT_MUL)
      {
        descs.Add(new Description(
            DescriptionType.BUFF, modFl.ToString() + " and " +
                                  mulInt.ToString() + "%"));
        return descs;
      }
      else if(mod_.mod_ < StatModifier.DEFAULT_MOD && mod_.mul_ < StatModifier.DEFAULT_MUL)
      {
        descs.Add(new Description(
            DescriptionType.DEBUFF, modFlC.ToString() + " and " +
                                    mulIntC.ToString() + "%"));
        return descs;
      }
    }

    // Each part that differs from its default adds its own entry, so an alteration can yield zero,
    // one or two entries here.
    if(mod_.mod_ != StatModifier.DEFAULT_MOD)
    {
      if(mod_.mod_ > 0)
      {
        descs.Add(new Description(DescriptionType.BUFF,
                                  modFl.ToString()));
      }
      else
      {
        descs.Add(new Description(
            DescriptionType.DEBUFF, modFlC.ToString()));
      }
    }

    if(mod_.mul_ != StatModifier.DEFAULT_MUL)
    {
      if(mod_.mul_ > StatModifier.DEFAULT_MUL)
      {
        descs.Add(new Description(DescriptionType.BUFF,
                                  mulInt.ToString() + "%"));
      }
      else
      {
        descs.Add(new Description(
            DescriptionType.DEBUFF, mulIntC.ToString() + "%"));
      }
    }
    return descs;
  }

  public object Clone()
  {
    // Goes through the public constructor, so the copy gets its own modifier clone.
    StatAlteration o = new StatAlteration(type_, mod_);
    return o;
  }

}

}
