using Collision;

namespace Game {
	/// <summary>
	/// Aura that alters one stat of the enemy creatures around its owner, or of all of them when no
	/// area is given, for as long as the owner has the power.
	/// </summary>
	public class CreaturePowerStatModifier : CreaturePower {
		private StatAlterer alterer_;
		
		public CreaturePowerStatModifier(Creature owner, StatType type, StatModifier mod)
				: this(owner, type, mod, null) {
		}
		
		public CreaturePowerStatModifier(Creature owner, StatType type, StatModifier mod, CollisionShape area)
				: base(owner) {
			alterer_ = new StatAlterer(area != null ? area : CollisionPoint.ZERO, Team.ENEMY.flag_,
				area == null, new StatAlteration(type, mod));
			alterer_.moveTo(owner.pos_);
			GameMgr.Instance.getStatMgr().addStatAlterer(alterer_);
		}
		
		public override void update(float elapsedTime) {
			alterer_.moveTo(owner_.pos_);
		}
		
		public override void free() {
			// StatAlterer.free leaves the stat manager too.
			alterer_.free();
		}
	}
}
