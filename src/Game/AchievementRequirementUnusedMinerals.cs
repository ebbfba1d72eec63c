/*
 * Completes when a game ends with at least Qty minerals left; Qty defaults to 1000. doOnGameStart
 * clears the flag and hooks onEnd to the game-end event.
 */
using Loading;
using UnityEngine;
using System.Collections.Generic;
using Game;
using Util;

namespace Game {
	public class AchievementRequirementUnusedMinerals : GameUtil.AchievementRequirement {
		public static List<Loadable> GetLoadableParams() {
			List<Loadable> p = GameUtil.AchievementRequirement.GetLoadableParams ();
			p.Add (LoadableUint.CreateInstance (
				"Qty", 1000, 
				SetQty
			));
			return p;
		}

		private static void SetQty(object target, uint qty) {
			var a = target as AchievementRequirementUnusedMinerals;
			a.qty_ = qty;
		}

		private uint qty_;
		private bool complete_;

		public AchievementRequirementUnusedMinerals() {
		}

		public override bool isComplete() {
			return complete_;
		}
		
		protected override void doInit() {
		}

		protected override void doOnGameStart() {
			complete_ = false;
			GameMgr.Instance.getGame().addEventListener(GameEventType.GAME_END.flag_,
			                                            onEnd);
		}

		private void onEnd(GameEvent evnt) {
			EventGameEnd endEvnt = evnt as EventGameEnd;
			if (!complete_) {
				// Example: with qty_ 1000, ending with 1000 completes it and 999 does not. The
				// flag is cleared at every game start, so only the latest game counts.
				complete_ = endEvnt.getMineralsLeft() >= qty_;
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
