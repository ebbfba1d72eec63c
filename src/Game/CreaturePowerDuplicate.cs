using Collision;

namespace Game {
	/// <summary>
	/// Spell that every delay splits the minions around its owner (all of them when no area is
	/// given): each spawns a copy of itself, see Creature.duplicate.
	/// </summary>
	public class CreaturePowerDuplicate : CreaturePowerApplyEffect {
		public CreaturePowerDuplicate(Creature owner, float delay)
				: this(owner, delay, null) {
		}
		
		public CreaturePowerDuplicate(Creature owner, float delay, CollisionShape area)
				: base(owner, delay, Creature.ApplyDuplicate, area) {
		}
	}
}
