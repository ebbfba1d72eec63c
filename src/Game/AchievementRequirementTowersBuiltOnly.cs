/*
 * Completes when a game has started and no tower outside the AcceptableTypes list has been built.
 * onBuild counts every unacceptable build, while onSell subtracts only before the game-start
 * event. Setup placements can therefore be undone, but an unacceptable tower built after the start
 * keeps the count above zero. doReset clears the count and the started flag, and nothing is
 * serialized.
 */
using Loading;
using UnityEngine;
using System;
using System.Collections.Generic;
using Game;
using Util;

namespace Game {
	public class AchievementRequirementTowersBuiltOnly : GameUtil.AchievementRequirement {
		public static List<Loadable> GetLoadableParams() {
			List<Loadable> p = GameUtil.AchievementRequirement.GetLoadableParams ();
			TowerType foo = TowerType.BASIC_TOWER; // required for generic function GetType()
			// The list defaults to empty, in which case every build counts as unacceptable.
			p.Add (LoadableList.CreateInstance<TowerType>("AcceptableTypes",
														new List<TowerType>(), 
														SetAcceptableTypes));
			return p;																																																
		}

		public static void SetAcceptableTypes(object target, List<TowerType> acceptableTypes) {
			var a = target as AchievementRequirementTowersBuiltOnly;
			a.acceptableTypes_ = acceptableTypes;
		}

		private List<TowerType> acceptableTypes_;
		private uint unacceptableCount_;
		private bool gameStarted_;
		
		public AchievementRequirementTowersBuiltOnly() {
		}
		
		public override bool isComplete() {
			// Before the game-start event this is false whatever the count is.
			return gameStarted_ && unacceptableCount_ == 0;
		}
		
		protected override void doInit() {
		}

		protected override void doOnGameStart() {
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
			if (!acceptableTypes_.Contains (towerEvnt.getType ())) {
				unacceptableCount_++;
			}
		}

		private void onSell(GameEvent evnt) {
			EventTowerSell towerEvent = evnt as EventTowerSell;
			// Example: building a disallowed tower during setup gives count 1, and selling it
			// returns to 0. The same build and sell after the start leaves the count at 1.
			if (!acceptableTypes_.Contains (towerEvent.getType ()) && !gameStarted_) {
				unacceptableCount_--;
			}
		}

		private void onEventGameStart(GameEvent evnt) {
			gameStarted_ = true;
		}
		
		protected override void doReset() {
			unacceptableCount_ = 0;
			gameStarted_ = false;
		}
		
		protected override void doSerialize(JsonNode data) {
		}

		protected override void doDeserialize(JsonNode data) {
		}
	}
}
