/*
 * Records for each map whether it was won in a game that used base towers, and completes once
 * every NORMAL-type map has such a win. doInit seeds every known map id as false without
 * overwriting existing entries. doSerialize writes only the won maps, and doDeserialize marks them
 * true again by id.
 */
using Loading;
using UnityEngine;
using System.Collections.Generic;
using Game;
using Util;

namespace Game {
	public class AchievementRequirementWinWithBaseTowers : GameUtil.AchievementRequirement {
		private static readonly string DICT_KEY = "dict";

		public static List<Loadable> GetLoadableParams() {
			List<Loadable> p = GameUtil.AchievementRequirement.GetLoadableParams ();
			return p;
		}

		private Dictionary<MapId, bool> wonMap_ = new Dictionary<MapId, bool>();
		
		public AchievementRequirementWinWithBaseTowers() {
		}
		
		public override bool isComplete() {
			foreach (var pair in wonMap_) {
				// Maps of other types are ignored, so an empty dictionary counts as complete.
				if (pair.Key.getMapType() == MapType.NORMAL && !pair.Value) {
					return false;
				}
			}
			return true;
		}
		
		protected override void doInit() {
			List<MapId> ids = WorldMap.GetAllMapIds();
			foreach (var id in ids) {
				// The ContainsKey check keeps wins restored by doDeserialize from being
				// overwritten with false.
				if (!wonMap_.ContainsKey(id)) {
					wonMap_[id] = false;
				}
			}
		}


		protected override void doOnGameStart() {
			// Games that do not use base towers attach no end listener, so they cannot mark a map.
			if (GameMgr.Instance.getGame().isUsingBaseTowers()) {
				GameMgr.Instance.getGame().addEventListener(GameEventType.GAME_END.flag_,
				                                            onEnd);
			}
		}

		private void onEnd(GameEvent evnt) {
			EventGameEnd endEvnt = evnt as EventGameEnd;
			if (endEvnt.hasWon()) {
				wonMap_[GameMgr.Instance.getGameMap().getMapId()] = true;
			}
		}
		
		protected override void doReset() {
		}
		
		protected override void doSerialize(JsonNode data) {
			JsonNode dict = Json.Create();
			foreach (var pair in wonMap_) {
				if (pair.Value) {
					dict[pair.Key.ToString()].AsBool = pair.Value;
				}
			}
			data [DICT_KEY] = dict;
		}

		protected override void doDeserialize(JsonNode data) {
			JsonNode dict = data[DICT_KEY];
			
			foreach (var key in dict.Keys) {
				bool val = dict[key].AsBool;
				// False entries are skipped, so loading never resets a map to false.
				if (!val) {
					continue;
				}
				MapId mapId = MapId.FromString(key);
				if (wonMap_.ContainsKey(mapId)) {
					wonMap_[mapId] = true;
				} else {
					wonMap_.Add(mapId, true);
				}
			}
		}
	}
}
