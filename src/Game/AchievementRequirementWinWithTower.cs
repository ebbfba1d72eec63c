/*
 * Completes when a game that uses the configured tower type is won with at least the minimum
 * number of that tower standing. At game start, won_ and towerCount_ are cleared, and listeners
 * are attached only if the game uses that tower type. Builds and sells of exactly that type move
 * towerCount_, and the game-end event sets won_.
 */
using Loading;
using UnityEngine;
using System.Collections.Generic;
using Game;
using Util;

namespace Game {
	public class AchievementRequirementWinWithTower : GameUtil.AchievementRequirement {
		public static List<Loadable> GetLoadableParams() {
			List<Loadable> p = GameUtil.AchievementRequirement.GetLoadableParams ();
			p.Add (LoadableCustomEnum.CreateInstance<TowerType>("TowerType", 
														TowerType.BASIC_TOWER,
														SetTowerType,
														false));
			p.Add (LoadableInt.CreateInstance (
				"Minimum number of towers", 0, 
				SetMinimumCount
			));
			return p;																																																
		}

		private static void SetTowerType(object target, TowerType type) {
			var a = target as AchievementRequirementWinWithTower;
			a.type_ = type;
		}

		private static void SetMinimumCount(object target, int count) {
			var a = target as AchievementRequirementWinWithTower;
			a.minimumCount_ = count;
		}

		private TowerType type_;
		private bool won_;
		/// <summary>
		/// This count is cleared at game start, so it does not carry on across games within
		/// a session.
		/// </summary>
		private int towerCount_;
		private int minimumCount_;

		public AchievementRequirementWinWithTower() {
		}
		
		public override bool isComplete() {
			// Example: with minimumCount_ 3, building 4 and selling 1 leaves 3, so a win completes
			// it. With the default of 0, any win does.
			return won_ && towerCount_ >= minimumCount_;
		}
		
		protected override void doInit() {
		}

		protected override void doOnGameStart() {
			won_ = false;
			towerCount_ = 0;
			// If the game does not use the type, nothing is attached and won_ stays false.
			if (GameMgr.Instance.getGame().isUsingTower(type_)) {
				GameMgr.Instance.getGame().addEventListener(GameEventType.GAME_END.flag_,
				                                            onEnd);
				GameMgr.Instance.getGame().addEventListener(GameEventType.TOWER.flag_,
				                                            onTowerBuild);
				GameMgr.Instance.getGame().addEventListener(GameEventType.TOWER_SELL.flag_,
				                                            onTowerSell);
			}
		}

		private void onEnd(GameEvent evnt) {
			EventGameEnd endEvnt = evnt as EventGameEnd;
			// Assigned rather than latched; towerCount_ keeps its value from this game until the
			// next start.
			won_ = endEvnt.hasWon();
		}

		private void onTowerBuild(GameEvent evnt) {
			EventTower towerEvnt = evnt as EventTower;
			if (towerEvnt.getType() == type_) {
				towerCount_++;
			}
		}

		private void onTowerSell(GameEvent evnt) {
			EventTowerSell towerEvnt = evnt as EventTowerSell;
			if (towerEvnt.getType() == type_) {
				towerCount_--;
			}
		}
		
		protected override void doReset() {
		}
		
		protected override void doSerialize(JsonNode data) {
		}

		protected override void doDeserialize(JsonNode data) {
		}
	}
}
