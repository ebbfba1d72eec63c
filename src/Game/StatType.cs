/*
 * Defines the stat kinds as enum-like instances, each with a bit flag of 1 << its value, and turns
 * a flag mask back into the list of types it names.
 */
using System;
using System.Collections.Generic;

using Util;

namespace Game
{
    public class StatType : CustomEnum<StatType>
    {
        public static readonly StatType DMG = new StatType("Dmg", "Damage");
        public static readonly StatType DEF = new StatType("Def", "Defense");
        public static readonly StatType RES = new StatType("Res", "Resistance");
        public static readonly StatType RNG = new StatType("Rng", "Range");
        public static readonly StatType SPD = new StatType("Spd", "Move Speed");
        public static readonly StatType HP_REGEN = new StatType("HpRegen", "Hp Regeneration");
        public static readonly StatType ATK_SPD = new StatType("AtkSpd", "Attack Speed");

        public readonly int flag_;
        private string descName_;
        private StatType(string name, string descName)
            : base(name)
        {
            descName_ = descName;
            // One bit per type lets several types be combined into one int mask.
            flag_ = 1 << val_;
        }

        public string getDescriptionName()
        {
            return descName_;
        }

        public static List<StatType> GetStatTypesFromFlags(int flags)
        {
            List<StatType> stats = new List<StatType>();
            // Checks each type by value in ascending order, so a mask of DMG.flag_ | RNG.flag_
            // yields both in value order, and a mask of 0 yields an empty list.
            for(int i = 0; i < StatType.SIZE.val_; ++i)
            {
                StatType stat = StatType.Typecast(i);
                if((flags & stat.flag_) != 0)
                {
                    stats.Add(stat);
                }
            }
            return stats;
        }
    }
}
