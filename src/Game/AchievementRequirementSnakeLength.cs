/*
 * Completes once a tower build leaves the map's shortest spawn-point preview distance at least the
 * configured Min Length. doOnGameStart hooks onBuild to tower events, onBuild checks after each
 * build, and doReset clears the flag; nothing is serialized.
 */
using Loading;
using UnityEngine;
using System.Collections.Generic;
using Game;
using Util;

namespace Game {
	public class AchievementRequirementSnakeLength : GameUtil.AchievementRequirement {
		public static List<Loadable> GetLoadableParams() {
			List<Loadable> p = GameUtil.AchievementRequirement.GetLoadableParams ();
			p.Add (LoadableFloat.CreateInstance (
				"Min Length", 0f, 
				SetLength
			));
			return p;
		}

		public static void SetLength(object target, float length) {
			var a = target as AchievementRequirementSnakeLength;
			a.length_ = length;
		}

		private bool complete_;
		private float length_;

		public AchievementRequirementSnakeLength() {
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
				// Once set, complete_ stays true even if later builds change the distance. With
				// the default Min Length of 0, any build with a non-negative distance completes
				// it.
				complete_ = length_ <= GameMgr.Instance.getGame().getMapRef().getShortestSpawnPointPreviewDistance();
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
