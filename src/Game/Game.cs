using UnityEngine;
using System.Collections.Generic;
using Math;
using GameUtil;

namespace Game
{
	/// <summary>
	/// Runs a single level; state and subsystems are built once in the constructor, and init() must
	/// be called before the first update().
	/// </summary>
	public class Game : Util.ActionDrivenObject
	{
		public static readonly float GRID_CELL_SIZE = 19f;
		public static readonly float HALF_GRID_CELL_SIZE = 0.5f * GRID_CELL_SIZE;
		public static readonly int GRID_BORDER = 1;
		public static readonly Vector2 GRID_CENTER = Scene.ViewportType.COMBAT_AREA.getDims().center_;
		public static readonly int GRID_DEFAULT_COLS = 23;
		public static readonly int GRID_DEFAULT_ROWS = 15;
		
		//GameStats object to track the hidden stats behind our game
		internal GameStats gameStats_;
		
		//MapData object exposed because we only determine minerals (our cash) upon UI Presentation
		//thus it needs to know starting minerals
		private MapData mapDataRef_;
		
		//GameMap object to deal with drawing tiles, patches, etc.
		internal GameMap map_;
		
		//UiMgr to mediate between interface elements and execution
		internal UiMgr uiMgr_;
		
		//Dock to handle where Creatures go when they are destroyed or at the end of their movePath
		internal Limbo.LimboMgr limboMgr_;
		
		//CombatEngine object to handle collisions between creatures, towers, and players
		internal CombatEngine combatEngine_;
		
		//TowerMgr to mediate between, UI, cost, and Towers
		internal TowerMgr towerMgr_;
		
		//StatMgr to track player performance over a single game
		internal StatMgr statMgr_;
		
		//SpawningMgr object to begin and setup the spawning of creatures from Nests
		internal SpawningMgr spawningMgr_;
		
		//Cash, fantasy - the currency by which the game is played
		private uint minerals_;
		
		//For when the player fails, ask them if they want to try it again
		private UiId gameoverId_;
		
		//When the game is over, we add a quick delay in between each kill
		private float lastKill_;
		private float timeSinceOver_;
		
		//A simple timer mechanism for the Game
		private float currTime_;
		
		//A timer for when the player skips a wave and the game jumps forward in time
		private float skippedTime_;
		
		//A timer for when the player starts spawning creatures
		private float startSpawnTime_;
		
		//Whether or not the player has won the maps he is playing
		private bool won_;
		private bool isHighscore_;
		
		/// <summary>
		/// One listener list per GameEventType, indexed by the type's val_, so SIZE lists are
		/// pre-created and never replaced.
		/// </summary>
		private List<List<System.Action<GameEvent>>> eventListeners_ = Util.ListUtil.Create<List<System.Action<GameEvent>>>(Util.CustomEnum<GameEventType>.SIZE.val_);
		
		//For Delay between gameover and when energy is collected
		private static readonly float TIME_BETWEEN_KILLS = 0.05f;
		private static readonly float GAME_OVER_DELAY = 2.0f;
		private static readonly float ENERGY_COLLECTION_DELAY = 1.0f;
		
		public Game(MapData mapData, System.Action signalPause)
		{
			// Player stats for this map are read before anything else so GameStats can compare
			// against previous results.
			PlayerMapStats mapStats = PlayerStats.Instance.getMapStats(mapData.getMapId());
			mapDataRef_ = mapData;
			
			limboMgr_ = new Limbo.LimboMgr();
			statMgr_ = new StatMgr();
			gameStats_ = new GameStats(mapStats, mapData);
			map_ = new GameMap(this, mapData, limboMgr_, statMgr_);
			// Starting minerals come from the map after it is built, so GameMap must be
			// constructed before this line.
			minerals_ = map_.getStartingMinerals();
			towerMgr_ = new TowerMgr(this, map_);
			combatEngine_ = new CombatEngine(this);
			// SpawningMgr reports skipped wave time back through onSkippedTime so the broadcast
			// clock can jump forward.
			spawningMgr_ = new SpawningMgr(map_, combatEngine_, onSkippedTime);
			uiMgr_ = new UiMgr(this, map_, towerMgr_, spawningMgr_, limboMgr_, signalPause);
		}
		
		public static AABBox GetInfoDisplayBounds()
		{
			return Scene.ViewportType.OVERLAY.getDims();
		}
		
		/// <summary>
		/// Accumulates; several skips in one game add up and are never reset except in init().
		/// </summary>
		private void onSkippedTime(float skippedTime)
		{
			skippedTime_ += skippedTime;
		}
		
		//Kind of an extension of the constructor, but initializes everything to get things started with a new Game
		internal void init()
		{
			//Setup our SpawningMgr's EventListener so that when the wave countdown reads 0, we start spawning Creatures
			addEventListener(GameEventType.START_SPAWNING.flag_, startSpawning);
			
			currTime_ = 0.0f;
			skippedTime_ = 0.0f;
			// MaxValue marks "spawning not started yet" until the START_SPAWNING listener fires.
			startSpawnTime_ = float.MaxValue;
			//Signal to our AchievementsManager that a new game has begun
			AchievementMgr.Instance.onNewGame();
			
			//Initialize our game object listeners (map, tower manager, cash, energy)
			map_.start();
			towerMgr_.start();
			combatEngine_.start();
			
			//Send out a notification that a game has started
			EventGameStart e = new EventGameStart();
			// Broadcast last so every listener registered by the start() calls above receives the
			// game start event.
			broadcastEvent(e);
		}
		
		//Explicitly called during SpawningMgr.update
		private void startSpawning(GameEvent e)
		{
			spawningMgr_.start();
			// Removing itself makes spawning start only once even if START_SPAWNING is broadcast
			// again.
			removeEventListener(GameEventType.START_SPAWNING.flag_, startSpawning);
			startSpawnTime_ = currTime_;
		}
		
		public float getStartSpawningTime()
		{
			return startSpawnTime_;
		}
		
		//Our main Game Object driver
		internal void update(float elapsedTime)
		{
			Util.ActionState state = getState();
			if (state == Util.ActionState.STARTED)//not finished and not before countdown
			{
				//Keep track of cumulative time (this can go higher than a game's maximum playTime_ if a player skips a wave (skippedTime_)
				currTime_ += elapsedTime;
				
				//Create an event object and signal it to the map, monster creator (nest), and game overall
				EventTime evt = new EventTime(currTime_ + skippedTime_);
				// Listeners see game time plus skipped time; for example 30s played with a 20s
				// skip broadcasts 50.
				broadcastEvent(evt);
				
				gameStats_.update(elapsedTime);
				statMgr_.update(elapsedTime);
				towerMgr_.update(elapsedTime);
				spawningMgr_.update(elapsedTime);
				combatEngine_.update(elapsedTime);
				map_.update(elapsedTime);
				limboMgr_.update(elapsedTime);
				
				//Catch the cases where a player has beaten our map
				if(spawningMgr_.isFinished()) gameOver(true);
				
				// UI is updated after gameOver may have run, so it reflects the finished state on
				// the same frame.
				uiMgr_.update(elapsedTime);
			}
			//After we determine that we won or lost
			else if (state == Util.ActionState.FINISHED)
			{
				float prevTimeSinceOver = timeSinceOver_;
				timeSinceOver_ += elapsedTime;
				// Fires on the single frame that crosses the 1s mark, because the previous value
				// is compared as well as the new one.
				if(prevTimeSinceOver < ENERGY_COLLECTION_DELAY && timeSinceOver_ >= ENERGY_COLLECTION_DELAY)
				{
					map_.collectEnergy();
				}
				// Same crossing test at 2s, so the end event is broadcast exactly once.
				if(prevTimeSinceOver < GAME_OVER_DELAY && timeSinceOver_ >= GAME_OVER_DELAY)
				{
					int score = gameStats_.getScore();
					// Trophy and shield flags are only true on a win; a loss always reports false
					// for them.
					EventGameEnd evt = new EventGameEnd(won_, won_ && score > gameStats_.getSecondTrophyScore(),
					                                    won_ && score > gameStats_.getThirdTrophyScore(),
					                                    won_ && gameStats_.getShieldsLost() == 0,
					                                    isHighscore_, score, minerals_);
					broadcastEvent(evt);
				}
				// Kills one creature per 0.05s elapsed; a 0.12s frame after a stall kills two and
				// carries the remainder forward.
				while(timeSinceOver_ - lastKill_ > TIME_BETWEEN_KILLS)
				{
					lastKill_ += TIME_BETWEEN_KILLS;
					spawningMgr_.killACreature();
				}
				
				// Zero elapsed time keeps the other subsystems frozen after the game ends.
				gameStats_.update(0.0f);
				statMgr_.update(0.0f);
				towerMgr_.update(0.0f);
				combatEngine_.update(0.0f);
				map_.update(elapsedTime);//do update the map so we get the fadeout
				// Spawned creatures keep animating only until the game over delay has passed.
				if(timeSinceOver_ < GAME_OVER_DELAY)
				{
					spawningMgr_.update(elapsedTime);
				}
				else
				{
					spawningMgr_.update(0.0f);
				}
				map_.update(0.0f);//don't update it after the fade out is done so it looks like creatures disappear instantly
				limboMgr_.update(elapsedTime);
				uiMgr_.update(elapsedTime);
			}
		}
		
		//Calling this separately ensures we don't get stats damage for having the Fps lag
		//Testing: We actually need to give the 3D objects that work with OGL some time to be updated independently
		//		   because the Ogl manager executes its onUpdate independently, giving it a proper elapsedTime
		//		   but we aren't updating our 3d objects at the proper graphics' frame rate
		public void updateGraphics(float elapsedTime)
		{
			uiMgr_.updateGraphics(elapsedTime);
		}
		
		/// <summary>
		/// eventTypes is a bit mask; the callback is added to every type whose flag bit is set, and
		/// adding it twice registers it twice.
		/// </summary>
		public void addEventListener(uint eventTypes, System.Action<GameEvent> callback)
		{
			for(int i = 0; i < Util.CustomEnum<GameEventType>.SIZE.val_; ++i)
			{
				GameEventType type = Util.CustomEnum<GameEventType>.Typecast(i);
				if((type.flag_ & eventTypes) > 0)
				{
					List<System.Action<GameEvent>> listeners = eventListeners_[type.val_];
					listeners.Add(callback);
				}
			}
		}
		
		/// <summary>
		/// Removes only the first matching entry per type, so a callback added twice needs two
		/// removals.
		/// </summary>
		public void removeEventListener(uint eventTypes, System.Action<GameEvent> callback)
		{
			for(int i = 0; i < Util.CustomEnum<GameEventType>.SIZE.val_; ++i)
			{
				GameEventType type = Util.CustomEnum<GameEventType>.Typecast(i);
				if((type.flag_ & eventTypes) > 0)
				{
					List<System.Action<GameEvent>> listeners = eventListeners_[type.val_];
					int index = listeners.IndexOf(callback);
					if(index >= 0)
					{
						listeners.RemoveAt(index);
					}
				}
			}
		}
		
		public void broadcastEvent(GameEvent evt)
		{
			GameEventType type = GameEventType.GetType(evt);
			List<System.Action<GameEvent>> listeners = eventListeners_[type.val_];
			// A listener that adds or removes listeners while the event is delivered changes only
			// later broadcasts.
			List<System.Action<GameEvent>> clone = new List<System.Action<GameEvent>>(listeners); //Iterate over a clone since the callback may add more listeners
			for(int i = 0, size = clone.Count; i < size; ++i)
			{
				System.Action<GameEvent> callback = clone[i];
				callback(evt);
			}
		}
		
		public bool hasWon()
		{
			return won_;
		}

		/// <summary>
		/// True only when every tower type on the map is its group's default; a map with no tower
		/// types also returns true.
		/// </summary>
		public bool isUsingBaseTowers()
		{
			List<TowerType> types = map_.getTowerTypes();
			foreach(TowerType type in types)
			{
				if(type != type.group_.getDefaultType())
				{
					return false;
				}
			}
			return true;
		}

		public bool isUsingTower(TowerType type)
		{
			List<TowerType> types = map_.getTowerTypes();
			return types.IndexOf(type) >= 0;
		}
		
		public bool canPay(uint minerals)
		{
			return minerals <= minerals_;
		}
		
		public void addMinerals(uint qty)
		{
			minerals_ += qty;
		}
		
		/// <summary>
		/// Minerals are unsigned, so this throws rather than let the value wrap below zero; call
		/// canPay first.
		/// </summary>
		public void removeMinerals(uint qty)
		{
			if(minerals_ < qty)
			{
				throw new System.Exception("Can't remove more than we have.  Check current Money before removing it");
			}
			minerals_ -= qty;
		}

		public uint getMinerals()
		{
			return minerals_;
		}
		
		public void addEnergy(uint qty)
		{
			PlayerStats.Instance.addEnergy(qty);
		}
		
		public void removeEnergy(uint qty)
		{
			PlayerStats.Instance.removeEnergy(qty);
		}
		
		public uint getEnergy()
		{
			return PlayerStats.Instance.getEnergy();
		}
		
		//These are provided for User Interface needs
		public GameMap getMapRef()
		{
			return map_;
		}
		
		/// <summary>
		/// Sets the end state and records results; update() then runs the FINISHED branch using
		/// timeSinceOver_ and lastKill_ reset here.
		/// </summary>
		public void gameOver(bool won)
		{
			won_ = won;
			isHighscore_ = false;
			lastKill_ = 0.0f;
			timeSinceOver_ = 0.0f;
			
			int mapId = mapDataRef_.getMapIndex();
			MapType mapType = mapDataRef_.getMapType();
			PlayerMapStats mapStats = PlayerStats.Instance.getMapStats(mapDataRef_.getMapId());
			
			// Survival and test maps only record a score; they give no trophies, unlocks or loss
			// count.
			if(mapType == MapType.SURVIVAL || mapType == MapType.TEST)
			{
				uiMgr_.displayUniqueMapStats(gameStats_, mapType, mapStats.getScore());
				finish();//NOTE: This gets called after displaying our UI because it will wipe up our UIMgr object otherwise.
				
				int score = gameStats_.getScore();
				isHighscore_ = mapStats.submitScore(score);
				if(mapType == MapType.SURVIVAL)
				{
					LeaderboardMgr.Instance_.setScore(LeaderboardType.SURVIVAL_01, score, onSetScore);
				}
				spawningMgr_.updateSeenCreatures();
				PlayerStats.Instance.save();
			}
			else
			{
				// Winning one of the first five normal maps for the first time shows the next
				// tower group's default tower instead of the stats screen.
				if(won && mapId < 5 && mapType == MapType.NORMAL && !mapStats.hasWon())
				{
					uiMgr_.displayUnlockedTowerInfo(Util.CustomEnum<TowerTypeGroup>.Typecast(mapDataRef_.getMapIndex()+1).getDefaultType(),
					                                  onUnlockedClick);
				}
				else
				{
					uiMgr_.displayGameStats(gameStats_, won, mapStats.getScore(), 
					                        mapDataRef_.getMapType() == MapType.NORMAL && WorldMapState.Instance.hasNextMap(mapDataRef_));
				}
				finish();//NOTE: This gets called after displaying our UI because it will wipe up our UIMgr object otherwise.
				
				if(won)
				{
					int score = gameStats_.getScore();
					int trophyCount = 0;
					// Highest threshold is checked first so a score that passes several trophy
					// levels gets the highest count.
					if(score >= mapDataRef_.getThirdTrophyScore())
					{
						trophyCount = 3;
					}
					else if(score >= mapDataRef_.getSecondTrophyScore())
					{
						trophyCount = 2;
					}
					else if(score >= mapDataRef_.getFirstTrophyScore())
					{
						trophyCount = 1;
					}
					isHighscore_ = mapStats.submitScore(score);
					mapStats.setRegularTrophyCount(trophyCount);
					mapStats.setShieldTrophy(gameStats_.getShieldsLost() == 0);
					mapStats.setHasWon(won);
					spawningMgr_.updateSeenCreatures();
				}
				else
				{
					mapStats.addLoss();
				}
				
				PlayerStats.Instance.save();
			}
			
			// Analytics are sent for every map type, after the player stats have been saved.
			sendDataToAnalytics(won, mapId, mapType);
		}
		
		private void onSetScore(bool wasSet)
		{
			Debug.Log(wasSet ? "survival score submitted" : "survival score ignored");
		}
		
		private void sendDataToAnalytics(bool won, int mapId, MapType mapType)
		{
			List<TowerType> towerTypes = map_.getTowerTypes();
			// Assumes the map's tower type list is ordered by TowerTypeGroup, one entry per group.
			string utility = towerTypes[TowerTypeGroup.UTILITY.val_].displayName_;
			string slowing = towerTypes[TowerTypeGroup.SLOWING.val_].displayName_;
			string status = towerTypes[TowerTypeGroup.STATUS.val_].displayName_;
			string rapid = towerTypes[TowerTypeGroup.RAPID.val_].displayName_;
			string heavy = towerTypes[TowerTypeGroup.HEAVY.val_].displayName_;
			string spell = towerTypes[TowerTypeGroup.SPELL.val_].displayName_;
			
			Dictionary<string, object> scoreParams = new Dictionary<string, object> {
				{ "Map", mapType.name_ + "_" + (mapId+1) },
				{ "Won", won },
				{ "TimePlayed", Mathf.FloorToInt((float)gameStats_.getPlayTime()) },
				{ "TimeSkipped", Mathf.FloorToInt(gameStats_.getTimeSkipped()) },
				{ "Utility", utility },
				{ "Slowing", slowing },
				{ "Status", status },
				{ "Rapid", rapid },
				{ "Heavy", heavy },
				{ "Spell", spell },
			};
			Util.AnalyticMgr.Instance.sendCustomEvent("level_completed", scoreParams);
			
			Dictionary<string, object> mapParams = new Dictionary<string, object> {
				{ "Won", won },
				{ "TimePlayed", Mathf.FloorToInt((float)gameStats_.getPlayTime()) },
				{ "TimeSkipped", Mathf.FloorToInt(gameStats_.getTimeSkipped()) },
				{ "Utility", utility },
				{ "Slowing", slowing },
				{ "Status", status },
				{ "Rapid", rapid },
				{ "Heavy", heavy },
				{ "Spell", spell },
			};
			// Event name is built from the lowercased map type name and the one-based map number.
			Util.AnalyticMgr.Instance.sendCustomEvent(mapType.name_.ToLower() + "_" + (mapId+1) + "_completed", mapParams);
		}
		
		private void onUnlockedClick()
		{
			PlayerMapStats mapStats = PlayerStats.Instance.getMapStats(mapDataRef_.getMapId());
			uiMgr_.displayGameStats(gameStats_, true, mapStats.getScore(),
			                        WorldMapState.Instance.hasNextMap(mapDataRef_), false);
		}
		
		/// <summary>
		/// The base class is freed first; the limbo manager reference is cleared after being freed.
		/// </summary>
		public override void free ()
		{
			base.free ();
			
			if(gameoverId_ != null)
			{
				uiMgr_.clearInfo(gameoverId_);
				gameoverId_ = null;
			}
			
			spawningMgr_.free();
			map_.free();
			uiMgr_.free();
			combatEngine_.free();
			towerMgr_.free();
			limboMgr_.free();
			limboMgr_ = null;
		}
	}
}
