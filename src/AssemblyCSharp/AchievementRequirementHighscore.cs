/*
 * Marks an achievement requirement as met when a game ends with a score at or above the configured
 * Highscore, which defaults to 1000. Each game start clears the flag and subscribes to the
 * game-end event. doSerialize writes nothing, so progress lives only in memory.
 */
using System.Collections.Generic;
using GameUtil;
using Util;
using UnityEngine;
using Loading;
using Game;

namespace AssemblyCSharp
{
	public class AchievementRequirementHighscore : AchievementRequirement
	{
		private int highscore_;
		private bool complete_;

		public AchievementRequirementHighscore() {}
	
		public new static List<Loadable> GetLoadableParams()
		{
			var loadables = AchievementRequirement.GetLoadableParams();
			loadables.Add(LoadableInt.CreateInstance("Highscore", 1000, SetHighscore));
			return loadables;
		}

		private static void SetHighscore(object target, int highscore)
		{
			var highscoreReq = target as AchievementRequirementHighscore;
			highscoreReq.highscore_ = highscore;
		}
	
		public override bool isComplete()
		{
			return complete_;
		}
	
		protected override void doInit()
		{
		}

		protected override void doOnGameStart()
		{
			complete_ = false;
			GameMgr.Instance.getGame().addEventListener(GameEventType.GAME_END.flag_, onEnd);
		}

		private void onEnd(GameEvent evnt)
		{
			var endEvent = evnt as EventGameEnd;
			// Once met, a later lower score in the same session cannot clear the flag; only
			// doOnGameStart or doReset do. Example: highscore 1000 and a final score of exactly
			// 1000 completes it.
			if(!complete_)
			{
				complete_ = endEvent.getScore() >= highscore_;
			}
		}

		protected override void doReset()
		{
			complete_ = false;
		}
		
		protected override void doSerialize(JsonNode data)
		{
		}

		protected override void doDeserialize(JsonNode data)
		{
		}
	}
}
