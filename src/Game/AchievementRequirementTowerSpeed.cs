/*
 * Completes when, after any tower build, the tower manager's highest tower speed bonus reaches the
 * configured Speed Bonus. minBonus_ starts at 1 until SetMinBonus overwrites it with the loaded
 * value, whose default is 3. The flag latches, and only doReset clears it.
 */
using Loading;
using UnityEngine;
using System.Collections.Generic;
using Game;
using Util;

namespace Game {
	public class AchievementRequirementTowerSpeed : GameUtil.AchievementRequirement {
		public static List<Loadable> GetLoadableParams() {
			List<Loadable> p = GameUtil.AchievementRequirement.GetLoadableParams ();
			p.Add (LoadableFloat.CreateInstance (
				"Speed Bonus", 3f, 
				SetMinBonus
			));
			return p;
		}

		public static void SetMinBonus(object target, float bonus) {
			var a = target as AchievementRequirementTowerSpeed;
			a.minBonus_ = bonus;
		}

		private bool complete_;
		private float minBonus_ = 1f;

		public AchievementRequirementTowerSpeed() {
		}

		public override bool isComplete() {
			return complete_;
		}
		
		protected override void doInit() {
		}

		protected override void doOnGameStart() {
			GameMgr.Instance.getGame ().addEventListener (
				GameEventType.TOWER.flag_, onBuild
			);
		}

		private void onBuild(GameEvent evnt) {
			if (!complete_) {
				// Example: with minBonus_ at 3, a max bonus of 2.5 leaves it open, and a later
				// build reaching 3.0 completes it.
				complete_ = minBonus_ <= GameMgr.Instance.getTowerMgr().getMaxTowerSpeedBonus();
			}
		}
		
		protected override void doReset() {
			complete_ = false;
		}
		
		protected override void doSerialize(JsonNode data) {
		}

		protected override void doDeserialize(JsonNode data) {
		}
	}
}
