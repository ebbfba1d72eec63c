/*
 * Holds one stat adjustment as an additive term and a multiplier, applied by readers as (base +
 * mod) * mul; the defaults of 0 and 1 leave a base value unchanged.
 */
using System;
using System.Collections.Generic;

using Loading;

namespace Game
{
    public class StatModifier : ICloneable
    {
        public static readonly StatModifier NULL_MODIFIER = new StatModifier();

        public static readonly float DEFAULT_MOD = 0f;
        public static readonly float DEFAULT_MUL = 1f;

        public float mod_;
        public float mul_;

        public StatModifier()
            : this(DEFAULT_MOD, DEFAULT_MUL)
        {
        }

        public StatModifier(float mod)
            : this(mod, DEFAULT_MUL)
        {
        }

        public StatModifier(float mod, float mul)
        {
            mod_ = mod;
            mul_ = mul;
        }

        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> loadableParams = new List<Loadable>();
            // Loaded values are written into the fields named in these strings, with defaults
            // matching DEFAULT_MOD and DEFAULT_MUL.
            loadableParams.Add(LoadableFloat.CreateInstance("Modifier", 0f, LoadableUtil.SetVarByNameCallback<StatModifier, float>("mod_")));
            loadableParams.Add(LoadableFloat.CreateInstance("Multiplyer", 1f, LoadableUtil.SetVarByNameCallback<StatModifier, float>("mul_")));
            return loadableParams;
        }

        public object Clone()
        {
            // Copies both values into a new, separate modifier.
            StatModifier clone = new StatModifier(mod_, mul_);
            return clone;
        }
    }
}
