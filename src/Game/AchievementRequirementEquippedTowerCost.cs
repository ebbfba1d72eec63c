/*
 * Completes at game end only if, when the game started, every non-spell tower type on the map had
 * a getCost(0) mineral price within Minimum Cost to Max Cost inclusive. doReset arms the check by
 * setting canComplete_ true. Game start can only clear it, and the game-end event sets ended_.
 */
using System.Collections.Generic;
using GameUtil;
using Util;
using UnityEngine;
using Loading;

namespace Game
{
	public class AchievementRequirementEquippedTowerCost : AchievementRequirement
	{
		private int minCost_;
		private int maxCost_ = 500;
		private bool canComplete_;
		private bool ended_;
	
		public AchievementRequirementEquippedTowerCost() {}
	
		public new static List<Loadable> GetLoadableParams()
		{
			var loadables = AchievementRequirement.GetLoadableParams();
			loadables.Add(LoadableInt.CreateInstance("Minimum Cost", 0, SetMinCost));
			loadables.Add(LoadableInt.CreateInstance("Max Cost", 500, SetMaxCost));
			return loadables;
		}

		public static void SetMinCost(object target, int minCost)
		{
			var req = target as AchievementRequirementEquippedTowerCost;
			req.minCost_ = minCost;
		}

		public static void SetMaxCost(object target, int maxCost)
		{
			var req = target as AchievementRequirementEquippedTowerCost;
			req.maxCost_ = maxCost;
		}
	
		public override bool isComplete()
		{
			return ended_ && canComplete_;
		}

		protected override void doInit()
		{
		}

		protected override void doOnGameStart()
		{
			GameMgr.Instance.getGame().addEventListener(GameEventType.GAME_END.flag_, onEnd);
			var map = GameMgr.Instance.getGameMap();
			var types = map.getTowerTypes();
			// Spell towers are skipped, and the first out-of-range tower ends the loop. Example:
			// with range 0 to 500, a tower costing 600 fails the check and one costing exactly 500
			// passes.
			foreach(var type in types)
			{
				if(type.group_ == TowerTypeGroup.SPELL)
					{ continue; }
				var cost = type.getCost(0);
				if(cost.minerals_ < minCost_ || cost.minerals_ > maxCost_)
				{
					canComplete_ = false;
					break;
				}
			}
		}

		private void onEnd(GameEvent evnt)
		{
			ended_ = true;
		}
	
		protected override void doReset()
		{
			ended_ = false;
			canComplete_ = true;
		}

		protected override void doSerialize(JsonNode data)
		{
		
		}

		protected override void doDeserialize(JsonNode data)
		{
		}
	}
}
