/*
 * Completes when a game ends in a win, excluding tutorial maps unless Can Be Tutorial is set. The
 * flag is cleared at every game start, so it reflects only the latest game.
 */
using Loading;
using UnityEngine;
using System.Collections.Generic;
using Game;
using Util;

namespace Game {
	public class AchievementRequirementWin : GameUtil.AchievementRequirement {
		public static List<Loadable> GetLoadableParams() {
			List<Loadable> p = GameUtil.AchievementRequirement.GetLoadableParams ();
			p.Add (LoadableBool.CreateInstance (
				"Can Be Tutorial", false, 
				SetCanBeTutorial
			));
			return p;
		}

		private static void SetCanBeTutorial(object target, bool canBeTutorial) {
			var a = target as AchievementRequirementWin;
			a.canBeTutorial_ = canBeTutorial;
		}

		private bool canBeTutorial_;

		private bool won_;

		public AchievementRequirementWin() {
		}

		public override bool isComplete() {
			return won_;
		}
		
		protected override void doInit() {
		}

		protected override void doOnGameStart() {
			won_ = false;
			// On a tutorial map without the option, no listener is attached and won_ stays false
			// for that game.
			if (canBeTutorial_ || !GameMgr.Instance.getGameMap().getMapId().isTutorial()) {
				GameMgr.Instance.getGame().addEventListener(GameEventType.GAME_END.flag_,
				                                            onEnd);
			}
		}

		private void onEnd(GameEvent evnt) {
			EventGameEnd endEvnt = evnt as EventGameEnd;
			// Assigned rather than latched, so a loss sets it back to false.
			won_ = endEvnt.hasWon();
		}
		
		protected override void doReset() {
			won_ = false;
		}
		
		protected override void doSerialize(JsonNode data) {
		}

		protected override void doDeserialize(JsonNode data) {
		}
	}
}
