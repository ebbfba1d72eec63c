/*
 * Tracks one of four star-based score achievements, chosen by the loaded Type parameter. At game
 * start, doOnGameStart first refreshes completed_ from player stats. It then subscribes onGameEnd
 * to the game-end event only if the achievement is still open and canComplete allows it on the
 * current map. onGameEnd sets completed_ from the stars in the end event, or, for FOUR_STAR_ALL,
 * from the player's overall star unlocks. isComplete reports completed_, which the empty serialize
 * hooks never store.
 */
using Loading;
using UnityEngine;
using System;
using System.Collections.Generic;
using Game;
using Util;

namespace Game {
	public class AchievementRequirementScore : GameUtil.AchievementRequirement {
		private enum AchievementType {
			FOUR_STAR_BOSS = 0,
			SHIELD_STAR_ONLY = 1,
			BEAT_FOUR_STAR_RECORD = 2,
			FOUR_STAR_ALL = 3
		}

		/// <summary>
		/// Extends the base parameter list with a Type enum that defaults to FOUR_STAR_BOSS; the
		/// loader writes it into type_ through SetAchievementType.
		/// </summary>
		public static List<Loadable> GetLoadableParams() {
			List<Loadable> p = GameUtil.AchievementRequirement.GetLoadableParams ();
			p.Add (LoadableEnum.CreateInstance<AchievementType> (
				"Type", AchievementType.FOUR_STAR_BOSS, 
				SetAchievementType
			));
			return p;
		}

		private static void SetAchievementType(object target, AchievementType type) {
			var a = target as AchievementRequirementScore;
			a.type_ = type;
		}

		private AchievementType type_;
		private bool completed_;
		
		public AchievementRequirementScore() {
		}
		
		public override bool isComplete() {
			return completed_;
		}
		
		protected override void doInit() {
		}

		protected override void doOnGameStart() {
			updateCompletedStatus ();
			
			// The end listener is attached only when something can still be earned on this map, so
			// finished or impossible cases never react to the game end.
			if (!completed_ && canComplete ()) {
				GameMgr.Instance.getGame ().addEventListener (
					GameEventType.GAME_END.flag_, onGameEnd
				);
			}
		}

		/// <summary>
		/// Only FOUR_STAR_ALL can already be done before play, from saved player stats; the other
		/// types start every game incomplete and depend on onGameEnd.
		/// </summary>
		private void updateCompletedStatus() {
			switch (type_) {
			case AchievementType.FOUR_STAR_BOSS:
				completed_ = false;
				break;
			case AchievementType.SHIELD_STAR_ONLY:
				completed_ = false;
				break;
			case AchievementType.BEAT_FOUR_STAR_RECORD:
				completed_ = false;
				break;
			case AchievementType.FOUR_STAR_ALL:
				completed_ = PlayerStats.Instance.hasUnlockedAllStars();
				break;
			}
		}

		/**
		 * How to complete the achievement (_ % star on _ map)
		 * 4 Star: can_complete = map has boss && complete = 4 star
		 * Shield: can_complete = map? && complete = only shield star
		 * 4 Star Record: can_complete = maybe <-- last highscore >= 3x3 && complete = 4 star && ^
		 */
		private bool canComplete() {
			bool canComplete = false;
			// Tutorial maps leave canComplete false for every type.
			if (!GameMgr.Instance.getGameMap().getMapId().isTutorial()) {
				switch (type_) {
				case AchievementType.FOUR_STAR_BOSS:
					canComplete = GameMgr.Instance.getCurrentMapData().hasBoss();
					break;
				case AchievementType.SHIELD_STAR_ONLY:
					canComplete = true;
					break;
				case AchievementType.BEAT_FOUR_STAR_RECORD:
					GameStats gs = GameMgr.Instance.getGameStats();
					// The record type needs the current stats to show the shield trophy and
					// exactly three regular trophies.
					canComplete = gs.hasShieldTrophy () && gs.getRegularTrophyCount() == 3;
					break;
				case AchievementType.FOUR_STAR_ALL:
					canComplete = true; // always try when the game starts...
					break;
				}
			}
			return canComplete;
		}

		private void onGameEnd(GameEvent evnt) {
			EventGameEnd endEvnt = evnt as EventGameEnd;
			switch (type_) {
			case AchievementType.FOUR_STAR_BOSS:
				// Four stars here means star three plus the shield star. SHIELD_STAR_ONLY needs
				// the shield star without star three, and the record type also needs a new high
				// score. Each case assigns, so a later game can set completed_ back to false.
				completed_ = endEvnt.hasStar3 () && endEvnt.hasShieldStar ();
				break;
			case AchievementType.SHIELD_STAR_ONLY:
				completed_ = !endEvnt.hasStar3 () && endEvnt.hasShieldStar ();
				break;
			case AchievementType.BEAT_FOUR_STAR_RECORD:
				completed_ = endEvnt.hasStar3() && endEvnt.hasShieldStar() && endEvnt.isHighscore();
				break;
			case AchievementType.FOUR_STAR_ALL:
				completed_ = PlayerStats.Instance.hasUnlockedAllStars();
				break;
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
