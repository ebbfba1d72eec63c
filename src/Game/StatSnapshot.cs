/*
 * Stores one StatModifier per stat type, indexed by the type's value, and evaluates stats as (base
 * + mod) * mul. StatMgr builds area snapshots in it, and each StatObject keeps one as its current
 * stats.
 */
using System;
using System.Collections.Generic;

using Util;

namespace Game
{
    public class StatSnapshot : IStat, ICloneable
    {
        public static readonly StatSnapshot DEFAULT_SNAPSHOT = new StatSnapshot();

        /// <summary>
        /// Sized to the number of stat types; the constructor fills every slot.
        /// </summary>
        internal List<StatModifier> statMods_ = ListUtil.Create<StatModifier>(CustomEnum<StatType>.SIZE.val_);

        public StatSnapshot()
        {
            for(int i = 0; i < CustomEnum<StatType>.SIZE.val_; ++i)
            {
                statMods_[i] = new StatModifier();
            }
        }

        public float getValue(StatType type)
        {
            return getValue(type, 1.0f);
        }

        public float getValue(StatType type, float baseValue)
        {
            StatModifier mod = statMods_[type.val_];
            float value = (baseValue + mod.mod_) * mod.mul_;

            return value;
        }

        public StatSnapshot getSnapshot()
        {
            StatSnapshot snapshot = Clone() as StatSnapshot;
            return snapshot;
        }

        /// <summary>
        /// Restores identity values in place, keeping the same modifier objects in the list.
        /// </summary>
        internal void reset()
        {
            for(int i = 0; i < CustomEnum<StatType>.SIZE.val_; ++i)
            {
                StatModifier mod = statMods_[i];
                mod.mod_ = StatModifier.DEFAULT_MOD;
                mod.mul_ = StatModifier.DEFAULT_MUL;
            }
        }

        public object Clone()
        {
            // Values are copied into the clone's own modifiers, so changing one snapshot leaves
            // the other untouched.
            StatSnapshot clone = new StatSnapshot();
            for(int i = 0; i < CustomEnum<StatType>.SIZE.val_; ++i)
            {
                StatModifier baseMod = statMods_[i];
                StatModifier cloneMod = clone.statMods_[i];
                cloneMod.mod_ = baseMod.mod_;
                cloneMod.mul_ = baseMod.mul_;
            }

            return clone;
        }
    }
}
