/*
 * Counts deaths of the configured creature types during a game and completes only after the game
 * ends with more deaths than Times. The count is saved and reloaded under COUNT, and doReset
 * clears it. Each game start subscribes to death and game-end events; game end stops counting by
 * unsubscribing the death listener.
 */
using System.Collections.Generic;
using GameUtil;
using Util;
using UnityEngine;
using Loading;

namespace Game
{
	public class AchievementRequirementCreatureDeath : AchievementRequirement
	{
		private const string COUNT_KEY = "COUNT";

		private List<CreatureType> types_;
		private uint count_;
		private uint times_;
		private bool gameEnded_;

		public AchievementRequirementCreatureDeath() {}

		public new static List<Loadable> GetLoadableParams()
		{
			var loadables = AchievementRequirement.GetLoadableParams();
			// Defaults to a list holding only NORMAL creatures.
			loadables.Add(LoadableList.CreateInstance<CreatureType>(
				"CreatureTypes", ListUtil.Create<CreatureType>(CreatureType.NORMAL), SetCreatureTypes));
			loadables.Add(LoadableUint.CreateInstance("Times", 0, SetTimes));
			return loadables;
		}

		public static void SetCreatureTypes(object target, List<CreatureType> types)
		{
			var req = target as AchievementRequirementCreatureDeath;
			req.types_ = types;
		}
	
		public static void SetTimes(object target, uint times)
		{
			var req = target as AchievementRequirementCreatureDeath;
			req.times_ = times;
		}

		public override bool isComplete()
		{
			// Strictly greater: Times 3 needs at least 4 counted deaths, and Times 0 needs one.
			return gameEnded_ && count_ > times_;
		}

		protected override void doInit()
		{
		}

		protected override void doOnGameStart()
		{
			GameMgr.Instance.getGame().addEventListener(
				GameEventType.CREATURE_DEATH.flag_, onDeath);
			GameMgr.Instance.getGame().addEventListener(
				GameEventType.GAME_END.flag_, onEventGameEnd);
		}
	
		private void onDeath(GameEvent evnt)
		{
			var deathEvent = evnt as EventCreatureDeath;
			// A death counts once if its type is in the list; duplicate entries in the list do not
			// count it twice.
			if(types_.Contains(deathEvent.getType()))
			{
				count_++;
			}
		}

		private void onEventGameEnd(GameEvent evnt)
		{
			gameEnded_ = true;
			GameMgr.Instance.getGame().removeEventListener(
				GameEventType.CREATURE_DEATH.flag_, onDeath);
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
