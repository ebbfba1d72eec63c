/*
 * Counts occurrences of one configurable game event type and completes once the count reaches
 * Required Count. The count is serialized and restored under COUNT, and only doReset clears it, so
 * it can accumulate across games.
 */
using System;
using System.Collections.Generic;
using GameUtil;
using Util;
using UnityEngine;
using Loading;

namespace Game
{
	public class AchievementRequirementEvent : AchievementRequirement
	{
		private const string COUNT_KEY = "COUNT";

		private GameEventType type_;
		private uint count_;
		private uint reqCount_;

		public AchievementRequirementEvent()
		{
			count_ = 0;
			reqCount_ = 0;
		}

		public new static List<Loadable> GetLoadableParams()
		{
			var loadables = AchievementRequirement.GetLoadableParams();
			loadables.Add(LoadableCustomEnum.CreateInstance<GameEventType>("Type", GameEventType.NONE, SetEventType));
			loadables.Add(LoadableUint.CreateInstance("Required Count", 0, SetReqCount));
			return loadables;
		}

		private static void SetEventType(object target, GameEventType type)
		{
			var req = target as AchievementRequirementEvent;
			req.type_ = type;
		}

		private static void SetReqCount(object target, uint reqCount)
		{
			var req = target as AchievementRequirementEvent;
			req.reqCount_ = reqCount;
		}
	
		public override bool isComplete()
		{
			// A Required Count of 0, the default, is met immediately; a Required Count of 3 needs
			// three events.
			return count_ >= reqCount_;
		}

		protected override void doInit()
		{
		}

		protected override void doOnGameStart()
		{
			GameMgr.Instance.getGame().addEventListener(
				type_.flag_, onEvent);
		}
	
		private void onEvent(GameEvent evnt)
		{
			// Every event of the subscribed type counts; its contents are not inspected.
			count_++;
		}
	
		protected override void doReset()
		{
			count_ = 0;
		}

		protected override void doSerialize(JsonNode data)
		{
			data[COUNT_KEY].AsUInt = count_;
		}

		protected override void doDeserialize(JsonNode data)
		{
			count_ = data[COUNT_KEY].AsUInt;
		}
	}
}
