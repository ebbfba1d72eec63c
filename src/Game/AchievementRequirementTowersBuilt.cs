/*
 * Counts towers of a configured group and completes when the best count exceeds Times. currCount_
 * is the number of group towers standing now, while count_ is the stored best, saved under
 * COUNT_KEY; on load, currCount_ is set equal to it. Before the game-start event, builds and sells
 * move count_ along with currCount_, so setup placements can be undone. After that event, count_
 * only rises to follow currCount_'s peak.
 */
using Loading;
using UnityEngine;
using System.Collections.Generic;
using Game;
using Util;

namespace Game {
	public class AchievementRequirementTowersBuilt : GameUtil.AchievementRequirement {
		private const string COUNT_KEY = "COUNT";

		public static List<Loadable> GetLoadableParams() {
			List<Loadable> p = GameUtil.AchievementRequirement.GetLoadableParams ();
			p.Add (LoadableCustomEnum.CreateInstance<TowerTypeGroup>("TowerTypeGroup", 
														TowerTypeGroup.RAPID,
														SetTowerTypeGroup,
														false));
			p.Add (LoadableUint.CreateInstance (
				"Times", (uint)0, 
				SetTimes
			));
			return p;																																																
		}

		public static void SetTowerTypeGroup(object target, TowerTypeGroup group) {
			var a = target as AchievementRequirementTowersBuilt;
			a.group_ = group;
		}

		public static void SetTimes(object target, uint times) {
			var a = target as AchievementRequirementTowersBuilt;
			a.times_ = times;
		}

		TowerTypeGroup group_;
		private uint count_;
		private uint times_;
		private uint currCount_;
		private bool gameStarted_;
		
		public AchievementRequirementTowersBuilt() {
		}
		
		public override bool isComplete() {
			// The comparison is strictly greater, so with Times 5 a sixth group tower is needed.
			// Nothing counts as complete until the game-start event has arrived.
			return gameStarted_ && count_ > times_;
		}
		
		protected override void doInit() {
		}

		protected override void doOnGameStart() {
			// Cleared here and set by onEventGameStart, so the setup phase between this call and
			// the start event is counted separately.
			gameStarted_ = false;
			GameMgr.Instance.getGame ().addEventListener (
				GameEventType.TOWER.flag_, 
				onBuild
			);
			GameMgr.Instance.getGame ().addEventListener (
				GameEventType.TOWER_SELL.flag_, 
				onSell
			);
			GameMgr.Instance.getGame().addEventListener(GameEventType.GAME_START.flag_, onEventGameStart);
		}

		private void onBuild(GameEvent evnt) {
			EventTower towerEvnt = evnt as EventTower;
			if (group_.containsType (towerEvnt.getType ())) {
				currCount_++;
				if (gameStarted_) {
					// Example: count_ 4, a sell drops currCount_ to 3, and a build brings it back
					// to 4, leaving count_ at 4; one more build raises count_ to 5.
					if (currCount_ > count_) {
						count_ = currCount_;
					}
				} else {
					count_++;
				}
			}
		}

		private void onSell(GameEvent evnt) {
			EventTowerSell towerEvent = evnt as EventTowerSell;
			if (group_.containsType (towerEvent.getType ())) {
				currCount_--;
				// After the start event, selling never lowers count_, which keeps the peak.
				if (!gameStarted_) {
					count_--;
				}
			}
		}

		private void onEventGameStart(GameEvent evnt) {
			gameStarted_ = true;
		}
		
		protected override void doReset() {
			count_ = 0;
			currCount_ = 0;
		}
		
		protected override void doSerialize(JsonNode data) {
			data [COUNT_KEY].AsUInt = count_;
		}

		protected override void doDeserialize(JsonNode data) {
			count_ = data [COUNT_KEY].AsUInt;
			currCount_ = count_;
		}
	}
}
