using Collision;

namespace Game {
	/// <summary>
	/// Spell that every delay repairs the other creatures around its owner (all of them when no area
	/// is given) by a share of their max HP.
	/// </summary>
	public class CreaturePowerHeal : CreaturePowerApplyEffect {
		public CreaturePowerHeal(Creature owner, float percentage, float delay)
				: this(owner, percentage, delay, null) {
		}
		
		public CreaturePowerHeal(Creature owner, float percentage, float delay, CollisionShape area)
				: base(owner, delay, creature => creature.hitObj_.heal(percentage), area) {
		}
	}
}
