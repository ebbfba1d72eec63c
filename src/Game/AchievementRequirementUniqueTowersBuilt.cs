/*
 * Completes when a game ends having used towers from at most one tower-type group. groupCounts_
 * holds one counter per group, and isUnique counts how many of them are nonzero. Builds always add
 * to their group and can set failed_. Sells subtract only before the game-start event, where
 * failed_ is recomputed from the setup layout. After the start, a failure latches until doReset.
 */
using Loading;
using UnityEngine;
using System.Collections.Generic;
using Game;
using Util;

namespace Game {
	public class AchievementRequirementUniqueTowersBuilt : GameUtil.AchievementRequirement {
		public static List<Loadable> GetLoadableParams() {
			List<Loadable> p = GameUtil.AchievementRequirement.GetLoadableParams ();
			return p;																																																
		}

		bool failed_;
		bool ended_;
		bool started_;
		/// <summary>
		/// Sized to the group enum's count, with every entry zero.
		/// </summary>
		List<uint> groupCounts_ = Util.ListUtil.Create(Util.CustomEnum<TowerTypeGroup>.SIZE.val_, 0U); 

		public AchievementRequirementUniqueTowersBuilt() {
		}
		
		public override bool isComplete() {
			return ended_ && !failed_;
		}
		
		protected override void doInit() {
		}

		protected override void doOnGameStart() {
			GameMgr.Instance.getGame ().addEventListener (
				GameEventType.TOWER.flag_, 
				onBuild
			);
			GameMgr.Instance.getGame ().addEventListener (
				GameEventType.TOWER_SELL.flag_, 
				onSell
			);
			GameMgr.Instance.getGame().addEventListener(GameEventType.GAME_START.flag_, onStart);
			GameMgr.Instance.getGame().addEventListener(GameEventType.GAME_END.flag_, onEnd);
		}

		private void onBuild(GameEvent evnt) {
			EventTower towerEvnt = evnt as EventTower;
			groupCounts_[(int)towerEvnt.getType().getGroup()]++;
			// Once failed_ is true, a later build cannot clear it.
			failed_ = failed_ || !isUnique();
		}

		private void onSell(GameEvent evnt) {
			if (!started_) {
				EventTower towerEvnt = evnt as EventTower;
				groupCounts_[(int)towerEvnt.getType().getGroup()]--;
			}
		}

		private void onStart(GameEvent evnt) {
			started_ = true;
			// Replaces any failure recorded during setup, because setup sells may have brought the
			// layout back to a single group.
			failed_ = !isUnique();
		}

		private void onEnd(GameEvent evnt) {
			ended_ = true;
		}
		
		protected override void doReset() {
			ended_ = false;
			failed_ = false;
			started_ = false;
			for (int i = 0; i < Util.CustomEnum<TowerTypeGroup>.SIZE; ++i) {
				groupCounts_[i] = 0;
			}
		}

		private bool isUnique() {
			int groupsUsed = 0;
			for (int i = 0; i < Util.CustomEnum<TowerTypeGroup>.SIZE; ++i) {
				if (groupCounts_[i] > 0) {
					groupsUsed++;
				}
			}
			// Zero groups used also counts as unique, so a game with no towers still completes.
			return groupsUsed <= 1;
		}
		
		protected override void doSerialize(JsonNode data) {
		}

		protected override void doDeserialize(JsonNode data) {
		}
	}
}
