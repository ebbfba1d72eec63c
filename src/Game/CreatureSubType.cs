using Util;

namespace Game
{
    /// <summary>
    /// Rank of a creature type, lowest first. endurance_ is the share by which knockbacks, status
    /// effects and destroy hits are reduced on creatures of that rank (0: no reduction).
    /// </summary>
    public class CreatureSubType : CustomEnum<CreatureSubType>
    {
        public static readonly CreatureSubType SUB_MINION = new CreatureSubType("SubMinion", 0.0f);
        public static readonly CreatureSubType MINION = new CreatureSubType("Minion", 0.0f);
        public static readonly CreatureSubType LEADER = new CreatureSubType("Leader", 0.25f);
        public static readonly CreatureSubType BOSS = new CreatureSubType("Boss", 0.5f);

        public readonly float endurance_;

        private CreatureSubType(string name, float endurance) : base(name)
        {
            endurance_ = endurance;
        }
    }
}
