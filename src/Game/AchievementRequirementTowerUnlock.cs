/*
 * Tracks tower-unlock milestones chosen by the Type parameter: any tower, one of each, or all
 * towers. It does its work at init rather than per game, reading PlayerStats directly. It
 * subscribes to unlock notifications only while the milestone is still incomplete. Each triggered
 * unlock recomputes completed_ from PlayerStats, so this class keeps no state of its own to save
 * and its serialize hooks are empty.
 */
using Loading;
using UnityEngine;
using System;
using System.Collections.Generic;
using Game;
using Util;

namespace Game {
	public class AchievementRequirementTowerUnlock : GameUtil.AchievementRequirement {
		private const string COUNT_KEY = "COUNT";

		private enum AchievementType {
			FIRST_TOWER = 0,
			ONE_OF_EACH = 1,
			ALL_UNLOCKED = 2
		}

		public static List<Loadable> GetLoadableParams() {
			List<Loadable> p = GameUtil.AchievementRequirement.GetLoadableParams ();
			p.Add (LoadableEnum.CreateInstance<AchievementType> (
				"Type", AchievementType.FIRST_TOWER, 
				SetAchievementType
			));
			return p;																																																
		}

		private static void SetAchievementType(object target, AchievementType type) {
			var a = target as AchievementRequirementTowerUnlock;
			a.type_ = type;
		}

		private AchievementType type_;
		
		private bool completed_;
		
		public AchievementRequirementTowerUnlock() {
		}
		
		public override bool isComplete() {
			return completed_;
		}
		
		protected override void doInit() {
			updateCompletedStatus ();
			// No listener is added once the milestone is already earned, so it gets no further
			// unlock callbacks.
			if (!completed_) {
				PlayerStats.Instance.addTowerUnlockListener (onTowerUnlocked);
			}
		}

		private void updateCompletedStatus() {
			switch (type_) {
			case AchievementType.FIRST_TOWER:
				completed_ = PlayerStats.Instance.hasUnlockedATower ();
				break;
			case AchievementType.ONE_OF_EACH:
				completed_ = PlayerStats.Instance.hasUnlockedOneOfEachTower ();
				break;
			case AchievementType.ALL_UNLOCKED:
				completed_ = PlayerStats.Instance.hasUnlockedAllTowers ();
				break;
			}
		}

		/// <summary>
		/// Unlocks reported with triggered false are ignored; only triggered ones cause a recheck.
		/// </summary>
		private void onTowerUnlocked(TowerType type, bool triggered) {
			if (triggered) {
				updateCompletedStatus();
			}
		}

		protected override void doOnGameStart() {
		}
		
		protected override void doReset() {
		}
		
		protected override void doSerialize(JsonNode data) {
		}

		protected override void doDeserialize(JsonNode data) {
		}
	}
}
