/*
 * Custom enum of stat effect kinds, each tied to the stat its modifier changes and to a combine
 * rule. The seven values fall into speed, HP regeneration and defence groups, and each gets a bit
 * flag from its enum index.
 */
using UnityEngine;
using Loading;
using Util;

namespace Game
{
public class StatEffectType : CustomEnum<StatEffectType>
{

  public readonly uint flag_;
  internal StatType statType_;
  internal StatEffectCombineRule combineRule_;


  public StatEffectType(string name, StatType statType,
                        StatEffectCombineRule combineRule) : base(name)
  {
    // One bit per value, so index 3 gives 8. C# masks the shift count to five bits, so indexes
    // past 31 would reuse flags.
    flag_ = 1u << val_;
    statType_ = statType;
    combineRule_ = combineRule;
  }

  public static readonly StatEffectType SLOW = new StatEffectType("Slow", StatType.SPD, StatEffectCombineRule.MAX);
  public static readonly StatEffectType KNOCKBACK = new StatEffectType("Knockback", StatType.SPD, StatEffectCombineRule.MAX);
  public static readonly StatEffectType STUN = new StatEffectType("Stun", StatType.SPD, StatEffectCombineRule.MAX);
  public static readonly StatEffectType POISON = new StatEffectType("Poison", StatType.HP_REGEN, StatEffectCombineRule.STACK);
  public static readonly StatEffectType PLAGUE = new StatEffectType("Plague", StatType.HP_REGEN, StatEffectCombineRule.MAX);
  public static readonly StatEffectType ERADIATE = new StatEffectType("Eradiate", StatType.HP_REGEN, StatEffectCombineRule.MAX);
  public static readonly StatEffectType ARMOR_BREAK = new StatEffectType("ArmorBreak", StatType.DEF, StatEffectCombineRule.STACK_3);
}

}
