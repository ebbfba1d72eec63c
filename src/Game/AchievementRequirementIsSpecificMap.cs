/*
 * Completes when the game starts on the map whose index and map type both match the configured
 * values, which default to index 0 of NORMAL. The result is decided once at game start and kept
 * until doReset; nothing is serialized.
 */
using System.Collections.Generic;
using GameUtil;
using Util;
using UnityEngine;
using Loading;

namespace Game
{
	public class AchievementRequirementIsSpecificMap : AchievementRequirement
	{
		private int index_;
		private MapType type_;
		private bool complete_;

		public AchievementRequirementIsSpecificMap() {}
	
		public new static List<Loadable> GetLoadableParams()
		{
			var loadables = AchievementRequirement.GetLoadableParams();
			loadables.Add(LoadableInt.CreateInstance("Map Index", 0, SetMapIndex));
			loadables.Add(LoadableCustomEnum.CreateInstance<MapType>("Map Type", MapType.NORMAL, SetMapType));
			return loadables;
		}
		
		private static void SetMapIndex(object target, int index)
		{
			var req = target as AchievementRequirementIsSpecificMap;
			req.index_ = index;
		}

		private static void SetMapType(object target, MapType type)
		{
			var req = target as AchievementRequirementIsSpecificMap;
			req.type_ = type;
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
			var map = GameMgr.Instance.getGameMap().getMapId();
			// Both must match: index 0 on a map type other than the configured one leaves the
			// requirement incomplete.
			complete_ = map.getIndex() == index_ && map.getMapType() == type_;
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
