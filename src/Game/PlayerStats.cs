/*
 * Holds the player's saved progress and settings behind a single lazily created instance, reading
 * and writing them through SaveMgr under fixed string keys. The constructor runs any pending
 * migration first. It then rebuilds the in-memory lists from separator-joined strings: unlocked
 * towers, seen creatures, map stats and selected towers. It then forces default towers and the
 * first creatures in. Those lists change in memory and reach storage only when save() writes them
 * back in the same joined format. Scalar values such as energy, wifi, tutorial flags and settings
 * skip the in-memory state and go straight to SaveMgr on every get and set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameUtil;
using Util;
using Ragdoll;

namespace Game {
	public class PlayerStats
	{
		// character for the list elements when saving lists
		private static readonly char STAT_LIST_ELEMENT_SEPERATOR = '│';

		/// <summary>
		/// Key strings under which each value lives in SaveMgr, and also in the older
		/// PersistenceMgr that migrateSave copies from; changing one orphans any data already
		/// stored under the old key.
		/// </summary>
		private static readonly string ENERGY_KEY = "Energy";
		private static readonly string AWARDED_ENERGY_KEY = "AwardedEnergy";
		private static readonly string GATHERED_ENERGY_KEY = "GatheredEnergy";

		private static readonly string RESEARCH_LAST_SEEN_KEY = "ResearchLastSeen";
		private static readonly string RESEARCH_TUTORIAL_KEY = "ResearchTutorial";
		private static readonly string SNIPE_TUTORIAL_KEY = "SpineTutorial";
		private static readonly string BEAM_TUTORIAL_KEY = "BeamTutorial";
		private static readonly string END_GAME_WINDOW_KEY = "EndGameSeen";
		
		private static readonly string MUSIC_LEVEL_KEY = "MusicLevel";
		private static readonly string SOUND_LEVEL_KEY = "SoundLevel";
		private static readonly string FX_LEVEL_KEY = "FxLevel";
		private static readonly string FRAMERATE_LEVEL_KEY = "FramerateLevel";
		private static readonly string BUILD_MODE_KEY = "BuildMode";

		private static readonly string TOWERS_UNLOCKED_KEY = "TowersUnlocked";
		private static readonly string SEEN_CREATURES_KEY = "SeenCreatures";
		private static readonly string TOWER_TYPES_KEY = "TowerTypes";

		private static readonly string MAP_STATS_KEY = "MapStats";
		private static readonly string CHALLENGE_MAP_STATS_KEY = "ChallengeMapStats";
		private static readonly string SURVIVAL_MAP_STATS_KEY = "SurvivalMapStats";

		private static readonly string WIFI_KEY = "Wifi";
		private static readonly string LAST_DAILY_WIFI_KEY = "LastDailyWifi";

		// bool indexed by TowerType.val_
		private readonly List<bool> towersUnlocked_ = ListUtil.Create<bool>((int) TowerType.SIZE, false);

		// List<CreatureType>
		private readonly List<CreatureType> seenCreatures_ = new List<CreatureType>();
		/// <summary>
		/// Creatures seen only in the current session; save() never writes this list, so it starts
		/// empty for every new instance, while hasSeenCreature still counts it.
		/// </summary>
		private readonly List<CreatureType> tempSeenCreatures_ = new List<CreatureType>();

		// list<TowerType> selected towers, indexed by TowerTpye.Group.val_
		private List<TowerType> towerTypes_ = CreateDefaultTowerTypes( );

		/// <summary>
		/// One entry per map that has been asked for or loaded, matched by mapId_ rather than by
		/// list position, so the order follows first access.
		/// </summary>
		private List<PlayerMapStats> mapStats_ = new List<PlayerMapStats>();
		private List<PlayerMapStats> challengeMapStats_ = new List<PlayerMapStats>();
		/// <summary>
		/// Stays null until loaded or first requested through getMapStats with a survival MapId;
		/// save() skips it while null.
		/// </summary>
		private PlayerMapStats survivalMapStat_;

		/// <summary>
		/// Built by the static initializer, so the constructor's load and migration run on first
		/// use of the class; clearAndSave replaces it.
		/// </summary>
		private static PlayerStats Instance_ = new PlayerStats();
		/// <summary>
		/// Receives each TowerType passed to unlockTower, after the new state has already been
		/// saved.
		/// </summary>
		private EventDispatcher<TowerType> unlockListeners_ = new EventDispatcher<TowerType>( );


		/// <summary>
		/// Private so that only Instance_ and clearAndSave create instances. The field initializers
		/// have already run, so towerTypes_ holds each group's default before saved names overwrite
		/// them.
		/// </summary>
		private PlayerStats( )
		{
			// Migration comes first so that the reads below see values copied from the older
			// store.
			if( MigrationUtils.ShouldMigrate() ) {
				migrateSave( );
			}

			if( SaveMgr.Instance.hasValue( TOWERS_UNLOCKED_KEY) )
			{
				// Element i is the text of a bool for the TowerType whose val_ is i, e.g.
				// "True│False│True" unlocks types 0 and 2. Empty elements are skipped and leave
				// the initial false.
				string[] towerIdxsUnlocked = SaveMgr.Instance.getEncryptedString( TOWERS_UNLOCKED_KEY, string.Empty ).Split( STAT_LIST_ELEMENT_SEPERATOR );
				for (int i = 0; i < towerIdxsUnlocked.Length; ++i ) {
					if( towerIdxsUnlocked[i] != string.Empty ) {
						bool unlocked = bool.Parse( towerIdxsUnlocked[i] );
						towersUnlocked_[i] = unlocked;
					}
				}
			}
			if( SaveMgr.Instance.hasValue( SEEN_CREATURES_KEY) )
			{
				string[] seenCreatureNames = SaveMgr.Instance.getEncryptedString( SEEN_CREATURES_KEY, string.Empty ).Split( STAT_LIST_ELEMENT_SEPERATOR );
				foreach(string name in seenCreatureNames) {
					if( name != string.Empty ) {
						// Creatures are stored by name, not index, so the list keeps the order in
						// which they were first seen.
						CreatureType type = CustomEnum<CreatureType>.Parse( name );
						seenCreatures_.Add( type );
					}
				}
			}
			if( SaveMgr.Instance.hasValue( MAP_STATS_KEY ) )
			{
				string[] mapStats = SaveMgr.Instance.getEncryptedString( MAP_STATS_KEY, string.Empty ).Split( STAT_LIST_ELEMENT_SEPERATOR );
				foreach(string mapStatStr in mapStats ) {
					if( mapStatStr != string.Empty ) {
						// Each non-empty element holds one PlayerMapStats in its ToString form;
						// empty input, as written by save() for an empty list, adds nothing.
						PlayerMapStats mapStat = PlayerMapStats.FromString( mapStatStr );						
						mapStats_.Add( mapStat );
					}
				}
			}
			if( SaveMgr.Instance.hasValue( CHALLENGE_MAP_STATS_KEY ) )
			{
				string[] mapStats = SaveMgr.Instance.getEncryptedString( CHALLENGE_MAP_STATS_KEY, string.Empty ).Split( STAT_LIST_ELEMENT_SEPERATOR );
				foreach(string mapStatStr in mapStats ) {
					if( mapStatStr != string.Empty ) {
						PlayerMapStats mapStat = PlayerMapStats.FromString( mapStatStr );						
						challengeMapStats_.Add( mapStat );
					}
				}
			}
			if( SaveMgr.Instance.hasValue( SURVIVAL_MAP_STATS_KEY ) ) {
				string mapStat = SaveMgr.Instance.getEncryptedString( SURVIVAL_MAP_STATS_KEY, string.Empty );
				if( mapStat != string.Empty ) {
					survivalMapStat_ = PlayerMapStats.FromString( mapStat );
				}
			}

			if( SaveMgr.Instance.hasValue( TOWER_TYPES_KEY ) )
			{
				string[] towerNames = SaveMgr.Instance.getEncryptedString( TOWER_TYPES_KEY, string.Empty ).Split( STAT_LIST_ELEMENT_SEPERATOR );
				foreach(string name in towerNames) {
					if( name != string.Empty ) {
						// A name that parses to null is skipped, so that group keeps its default
						// tower; otherwise the tower lands in the slot of its own group, whatever
						// its position in the string.
						TowerType type = CustomEnum<TowerType>.Parse( name );
						if (type != null) {
							TowerTypeGroup group = type.getGroup( );
							towerTypes_[group.val_] = type;
						}
					}
				}
			}

			// make sure default towers are unlocked
			for( int i = 0; i < (int)TowerTypeGroup.SIZE; ++i ) {
				// Runs after loading, so a saved false can never lock a group's default tower.
				TowerTypeGroup group = CustomEnum<TowerTypeGroup>.Typecast( i );
				TowerType defaultType = group.getDefaultType( );
				towersUnlocked_[defaultType.val_] = true;
			}


			// make sure the first creature is always seen
			seenCreature( CreatureType.NORMAL );
			// These calls only touch the in-memory list; they reach storage with the next save().
			seenCreature( CreatureType.NORMAL_LEADER );
		}


		public static PlayerStats Instance {
			get { return Instance_; }
		}

		/// <summary>
		/// Builds a list with one slot per TowerTypeGroup, indexed by group val_, each holding that
		/// group's default type.
		/// </summary>
		private static List<TowerType> CreateDefaultTowerTypes()
		{
			// Slots start as null through the factory and are all overwritten by the loop below.
			List<TowerType> defaultTowers = ListUtil.Create<TowerType>( (int) TowerTypeGroup.SIZE, GetNullTowerType );
			for( int i = 0; i < (int) TowerTypeGroup.SIZE; ++i ) {
				TowerTypeGroup group = CustomEnum<TowerTypeGroup>.Typecast( i );
				TowerType type = group.getDefaultType( );
				defaultTowers[group.val_] = type;
			}
			return defaultTowers;
		}

		private static TowerType GetNullTowerType() {
			return null;
		}

		/// <summary>
		/// Copies each key present in PersistenceMgr into SaveMgr, keeping the same accessor pair
		/// (encrypted or plain, int, bool or string) so the stored form matches what the readers in
		/// this class expect. Keys absent from the old store are left untouched, and nothing is
		/// deleted from it.
		/// </summary>
		public void migrateSave()
		{
			if ( Util.PersistenceMgr.Instance.hasValue( ENERGY_KEY ) ) {
				SaveMgr.Instance.setEncryptedInt( ENERGY_KEY,
					Util.PersistenceMgr.Instance.getEncryptedInt( ENERGY_KEY, 0 ) );
			}
			if ( Util.PersistenceMgr.Instance.hasValue( AWARDED_ENERGY_KEY ) ) {
				SaveMgr.Instance.setBool( AWARDED_ENERGY_KEY,
					Util.PersistenceMgr.Instance.getBool( AWARDED_ENERGY_KEY, false ) );
			}
			if ( Util.PersistenceMgr.Instance.hasValue( GATHERED_ENERGY_KEY ) ) {
				SaveMgr.Instance.setEncryptedBool( GATHERED_ENERGY_KEY,
					Util.PersistenceMgr.Instance.getEncryptedBool( GATHERED_ENERGY_KEY, false ) );
			}
			if ( Util.PersistenceMgr.Instance.hasValue( RESEARCH_LAST_SEEN_KEY ) ) {
				SaveMgr.Instance.setInt( RESEARCH_LAST_SEEN_KEY,
					Util.PersistenceMgr.Instance.getInt( RESEARCH_LAST_SEEN_KEY, 0 ) );
			}
			if ( Util.PersistenceMgr.Instance.hasValue( RESEARCH_TUTORIAL_KEY ) ) {
				SaveMgr.Instance.setBool( RESEARCH_TUTORIAL_KEY,
					Util.PersistenceMgr.Instance.getBool( RESEARCH_TUTORIAL_KEY, false ) );
			}
			if ( Util.PersistenceMgr.Instance.hasValue( SNIPE_TUTORIAL_KEY ) ) {
				SaveMgr.Instance.setBool( SNIPE_TUTORIAL_KEY,
					Util.PersistenceMgr.Instance.getBool( SNIPE_TUTORIAL_KEY, false ) );
			}
			if ( Util.PersistenceMgr.Instance.hasValue( BEAM_TUTORIAL_KEY ) ) {
				SaveMgr.Instance.setBool( BEAM_TUTORIAL_KEY,
					Util.PersistenceMgr.Instance.getBool( BEAM_TUTORIAL_KEY, false ) );
			}
			if ( Util.PersistenceMgr.Instance.hasValue( END_GAME_WINDOW_KEY ) ) {
				SaveMgr.Instance.setBool( END_GAME_WINDOW_KEY,
					Util.PersistenceMgr.Instance.getBool( END_GAME_WINDOW_KEY, false ) );
			}
			if ( Util.PersistenceMgr.Instance.hasValue( TOWERS_UNLOCKED_KEY ) ) {
				SaveMgr.Instance.setEncryptedString( TOWERS_UNLOCKED_KEY,
					Util.PersistenceMgr.Instance.getEncryptedString( TOWERS_UNLOCKED_KEY, string.Empty ) );
			}
			if ( Util.PersistenceMgr.Instance.hasValue( SEEN_CREATURES_KEY ) ) {
				SaveMgr.Instance.setEncryptedString( SEEN_CREATURES_KEY,
					Util.PersistenceMgr.Instance.getEncryptedString( SEEN_CREATURES_KEY, string.Empty ) );
			}
			if ( Util.PersistenceMgr.Instance.hasValue( TOWER_TYPES_KEY ) ) {
				SaveMgr.Instance.setEncryptedString( TOWER_TYPES_KEY,
					Util.PersistenceMgr.Instance.getEncryptedString( TOWER_TYPES_KEY, string.Empty ) );
			}
			if ( Util.PersistenceMgr.Instance.hasValue( MAP_STATS_KEY ) ) {
				SaveMgr.Instance.setEncryptedString( MAP_STATS_KEY,
					Util.PersistenceMgr.Instance.getEncryptedString( MAP_STATS_KEY, string.Empty ) );
			}
			if ( Util.PersistenceMgr.Instance.hasValue( CHALLENGE_MAP_STATS_KEY ) ) {
				SaveMgr.Instance.setEncryptedString( CHALLENGE_MAP_STATS_KEY,
					Util.PersistenceMgr.Instance.getEncryptedString( CHALLENGE_MAP_STATS_KEY, string.Empty ) );
			}
			if ( Util.PersistenceMgr.Instance.hasValue( SURVIVAL_MAP_STATS_KEY ) ) {
				SaveMgr.Instance.setEncryptedString( SURVIVAL_MAP_STATS_KEY,
					Util.PersistenceMgr.Instance.getEncryptedString( SURVIVAL_MAP_STATS_KEY, string.Empty ) );
			}

			if ( Util.PersistenceMgr.Instance.hasValue( MUSIC_LEVEL_KEY ) ) {
				SaveMgr.Instance.setString( MUSIC_LEVEL_KEY,
					Util.PersistenceMgr.Instance.getString( MUSIC_LEVEL_KEY, string.Empty ) );
			}
			if ( Util.PersistenceMgr.Instance.hasValue( SOUND_LEVEL_KEY ) ) {
				SaveMgr.Instance.setString( SOUND_LEVEL_KEY,
					Util.PersistenceMgr.Instance.getString( SOUND_LEVEL_KEY, string.Empty ) );
			}
			if ( Util.PersistenceMgr.Instance.hasValue( FX_LEVEL_KEY ) ) {
				SaveMgr.Instance.setString( FX_LEVEL_KEY,
					Util.PersistenceMgr.Instance.getString( FX_LEVEL_KEY, string.Empty ) );
			}
			if ( Util.PersistenceMgr.Instance.hasValue( FRAMERATE_LEVEL_KEY ) ) {
				SaveMgr.Instance.setString( FRAMERATE_LEVEL_KEY,
					Util.PersistenceMgr.Instance.getString( FRAMERATE_LEVEL_KEY, string.Empty ) );
			}
			if ( Util.PersistenceMgr.Instance.hasValue( BUILD_MODE_KEY ) ) {
				SaveMgr.Instance.setString( BUILD_MODE_KEY,
					Util.PersistenceMgr.Instance.getString( BUILD_MODE_KEY, string.Empty ) );
			}
		}

		/// <summary>
		/// Gives full win and trophy state to maps that already have a stats entry; maps never
		/// requested have no entry and stay unchanged. Nothing is saved here.
		/// </summary>
		public void unlockAllMaps()
		{
			int count = mapStats_.Count;
			for(int i = 0; i < count; ++i ) {
				PlayerMapStats mapStat = mapStats_[i];
				mapStat.setHasWon( true );
				mapStat.setShieldTrophy( true );
				mapStat.setRegularTrophyCount( 3 );
			}
			count = challengeMapStats_.Count;
			for(int i = 0; i < count; ++i ) {
				PlayerMapStats mapStat = challengeMapStats_[i];
				mapStat.setHasWon( true );
				mapStat.setShieldTrophy( true );
				mapStat.setRegularTrophyCount( 3 );
			}
		}

		/// <summary>
		/// Only normal maps are affected, and the bound is inclusive: mapId 4 covers entries whose
		/// mapId_ is 0 to 4 that already exist.
		/// </summary>
		public void unlockMapsUpto( int mapId )
		{
			int count = mapStats_.Count;
			for(int i = 0; i < count; ++i ) {
				PlayerMapStats mapStat = mapStats_[i];
				if ( mapStat.mapId_ <= mapId ) {
					mapStat.setHasWon( true );
					mapStat.setShieldTrophy( true );
					mapStat.setRegularTrophyCount( 3 );
				}
			}
		}
		
		/// <summary>
		/// Checks only entries that exist, so with both lists empty it returns true. A map fails if
		/// it has fewer than 3 regular trophies or lacks the shield trophy.
		/// </summary>
		public bool hasUnlockedAllStars()
		{
			int count = mapStats_.Count;
			for(int i = 0; i < count; ++i ) {
				PlayerMapStats mapStat = mapStats_[i];
				if ( mapStat.getRegularTrophyCount( ) < 3 ||
				     mapStat.hasShieldTrophy( ) == false ) {
					return false;
				}
			}
			count = challengeMapStats_.Count;
			for(int i = 0; i < count; ++i ) {
				PlayerMapStats mapStat = challengeMapStats_[i];
				if ( mapStat.getRegularTrophyCount( ) < 3 ||
				     mapStat.hasShieldTrophy( ) == false ) {
					return false;
				}
			}
			return true;
		}
		
		public uint getEnergy() 
		{
			// Stored as an encrypted int and cast to uint, with 0 when no value exists.
			return (uint) SaveMgr.Instance.getEncryptedInt( ENERGY_KEY, 0 );
		}
		
		/// <summary>
		/// Read-modify-write: with 5 stored, addEnergy(3) writes 8. It also marks that energy has
		/// been gathered at least once.
		/// </summary>
		public void addEnergy( uint qty )
		{
			SaveMgr.Instance.setEncryptedInt( ENERGY_KEY, (int)(getEnergy() + qty ) );
			SaveMgr.Instance.setEncryptedBool( GATHERED_ENERGY_KEY, true );
		}
		
		/// <summary>
		/// Throws instead of clamping at zero, so callers compare with getEnergy() first; with 5
		/// stored, removeEnergy(6) throws and 5 stays.
		/// </summary>
		public void removeEnergy( uint qty )
		{
			if(this.getEnergy() < qty) 
			{
				throw new System.Exception("Can't remove more than we have.  Check current Energy before removing it");
			}
			SaveMgr.Instance.setEncryptedInt( ENERGY_KEY, (int)(getEnergy() - qty ) );
		}

		public uint getWifi()
		{
			// When no wifi value is stored, the read returns 12.
			return (uint) SaveMgr.Instance.getEncryptedInt( WIFI_KEY, 12 );
		}

		public void addWifi( uint qty )
		{
			SaveMgr.Instance.setEncryptedInt( WIFI_KEY, (int) (getWifi() + qty) );
		}

		public void removeWifi( uint qty )
		{
			if (this.getWifi() < qty)
			{
				throw new System.Exception("Can't remove more than we have.  Check current Wifi before removing it");
			}
			SaveMgr.Instance.setEncryptedInt( WIFI_KEY, (int) (this.getWifi() - qty) );
		}
		
		/// <summary>
		/// Returns the stored timestamp itself, not an elapsed span. On first call it stores the
		/// current time, so the result is close to now.
		/// </summary>
		public DateTime getTimeSinceLastWifi()
		{
			if ( SaveMgr.Instance.hasValue( LAST_DAILY_WIFI_KEY ) == false ) {
				this.resetTimeSinceLastWifi( );			
			}
			// DateTime.Now.ToString() and DateTime.Parse both use the current culture, so the
			// stored text round-trips only under the same culture settings.
			return System.DateTime.Parse( SaveMgr.Instance.getEncryptedString( LAST_DAILY_WIFI_KEY, System.DateTime.Now.ToString() ) );
		}

		public void resetTimeSinceLastWifi()
		{
			SaveMgr.Instance.setEncryptedString( LAST_DAILY_WIFI_KEY, DateTime.Now.ToString() );
		}
		
		#region Tower Types

		/// <summary>
		/// Marks the tower, saves all list state, then notifies listeners, so a listener that reads
		/// the saved data sees the unlock.
		/// </summary>
		public void unlockTower(TowerType type)
		{
			this.towersUnlocked_[ type.val_ ] = true;		
			this.save();
			this.unlockListeners_.dispatch( type );
		}
		
		public bool isTowerUnlocked(TowerType type) 
		{
			bool towerUnlocked = towersUnlocked_[ type.val_ ];
			return towerUnlocked;
		}
		
		/// <summary>
		/// Default towers are always unlocked by the constructor, so only a non-default unlock
		/// makes this true.
		/// </summary>
		public bool hasUnlockedATower()
		{
			for ( int i = 0; i < (int) TowerType.SIZE; ++i ) {
				TowerType type = CustomEnum<TowerType>.Typecast( i );
				if ( type.isDefault( ) == false && isTowerUnlocked( type ) ) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Each group needs at least one unlocked non-default tower; a single group with only its
		/// default unlocked makes the whole result false.
		/// </summary>
		public bool hasUnlockedOneOfEachTower()
		{
			for( int i = 0; i < (int) TowerTypeGroup.SIZE; ++i ) {
				TowerTypeGroup group = CustomEnum<TowerTypeGroup>.Typecast( i );
				List<TowerType> groupTypes = group.getTypes( );
				bool groupUnlocked = false;
				foreach( TowerType type in groupTypes ) {
					if( type.isDefault() == false && isTowerUnlocked( type ) ){
						groupUnlocked = true;
						break;
					}
				}
				if ( groupUnlocked == false ) {
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Unlike the two checks above, defaults count here, and every TowerType index must be
		/// true.
		/// </summary>
		public bool hasUnlockedAllTowers()
		{
			for( int i = 0; i < (int)TowerType.SIZE; ++i ){
				if ( towersUnlocked_[i] == false ) {
					return false;
				}
			}
			return true;
		}

		public void addTowerUnlockListener( Action<TowerType, bool> listener )
		{
			unlockListeners_.addEventListener( listener );
		}
		
		public void removeTowerUnlockListener( Action<TowerType, bool> listener )
		{
			unlockListeners_.removeEventListener( listener );
		}
		#endregion
		
		#region end game message
		/// <summary>
		/// getMapStats creates an empty entry when none exists, so this query can add a record for
		/// the last tutorial map and then returns false.
		/// </summary>
		public bool hasFinishedTutorial()
		{
			PlayerMapStats tutorialMapStats = getMapStats( MapId.LAST_TUTORIAL_MAP );
			return tutorialMapStats.hasWon();
		}
		
		public bool hasFinishedMap( MapId mapId )
		{
			PlayerMapStats mapStats = getMapStats( mapId );
			return mapStats.hasWon();
		}
		
		public bool shouldShowEndWindow()
		{
			// The last normal map has index count - 1; with 20 normal maps that is index 19.
			bool hasWonLastMap 	= hasFinishedMap( new MapId( WorldMap.GetMapCount(MapType.NORMAL) - 1, MapType.NORMAL ) );
			bool hasSeenEndWindow = SaveMgr.Instance.getBool( END_GAME_WINDOW_KEY, false );
			return hasWonLastMap && (hasSeenEndWindow == false );
		}
		
		public void seenEndWindow()
		{
			SaveMgr.Instance.setBool( END_GAME_WINDOW_KEY, true );
		}
		#endregion
	
		#region TowerTypes
		// important that this list is indexed by proper TowerTypeGroup.val_
		public List<TowerType> getTowerTypes() 
		{
			// Returns a copy, so changes by the caller do not alter the selection; use selectTower
			// for that.
			return new List<TowerType>( towerTypes_ );
		}
		
		/// <summary>
		/// Scans every group slot with ==, so a type counts as selected if it occupies any slot.
		/// </summary>
		public bool isSelected(TowerType type) 
		{
			int count = this.towerTypes_.Count;
			for(int i = 0; i < count; ++i ) {
				TowerType selectedType = this.towerTypes_[i];
				if ( selectedType == type ) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// A tower can only replace the selection in its own group, since the slot comes from its
		/// group val_; the new selection is saved at once.
		/// </summary>
		public void selectTower(TowerType type)
		{			
			TowerTypeGroup group = type.getGroup();
			this.towerTypes_[ group.val_ ] = type;
						
			this.save();
		}
		#endregion
		
		#region Stats
		/// <summary>
		/// Normal and challenge stats are found by scanning for mapId_ equal to the MapId index.
		/// Survival has one shared entry whatever the index.
		/// </summary>
		public PlayerMapStats getMapStats( MapId mapId )
		{
			MapType mapType = mapId.getMapType( );
			int mapIdx = mapId.getIndex( );
			if ( mapType == MapType.NORMAL ) {
				int count = this.mapStats_.Count;
				for(int i = 0; i < count; ++i ) {
					PlayerMapStats stat = this.mapStats_[i];
					if ( stat.mapId_ == mapIdx ) {
						return stat;
					}
				}
			} else if ( mapType == MapType.CHALLENGE )  {
				int count = this.challengeMapStats_.Count;
				for(int i = 0; i < count; ++i ) {
					PlayerMapStats stat = this.challengeMapStats_[i];
					if ( stat.mapId_ == mapIdx ) {
						return stat;
					}
				}
			} else if( mapType == MapType.SURVIVAL ) {
				if ( this.survivalMapStat_ != null ) {
					return this.survivalMapStat_;
				}
			}
			
			// create it and return it
			PlayerMapStats newStat = new PlayerMapStats( mapIdx, 0, 0, false, false, 0 );
			// A new entry joins the in-memory list right away, so repeated calls return the same
			// object; it is written to storage only by save(). Any map type other than normal or
			// challenge goes to the survival slot.
			if ( mapType == MapType.NORMAL ) {
				mapStats_.Add( newStat );
			} else if ( mapType == MapType.CHALLENGE ) {
				challengeMapStats_.Add( newStat );
			} else {
				this.survivalMapStat_ = newStat;
			}
			return newStat;
		}

		/// <summary>
		/// Each map adds its regular trophy count plus one for a shield trophy; a map with 3
		/// regular trophies and a shield adds 4.
		/// </summary>
		public int getTrophiesUnlocked()
		{
			int total = 0;
			int count = mapStats_.Count;
			for(int i = 0; i < count; ++i ) {
				PlayerMapStats stat = mapStats_[i];
				total += stat.getRegularTrophyCount();
				if ( stat.hasShieldTrophy() ) {
					total++;
				}
			}
			count = challengeMapStats_.Count;
			for(int i = 0; i < count; ++i ) {
				PlayerMapStats stat = challengeMapStats_[i];
				total += stat.getRegularTrophyCount();
				if ( stat.hasShieldTrophy() ) {
					total++;
				}
			}
			return total;
		}
		#endregion

		#region Creatures
		/// <summary>
		/// Looks in the persisted list first, then in the session-only list.
		/// </summary>
		public bool hasSeenCreature( CreatureType type )
		{
			int idx = seenCreatures_.IndexOf( type );
			if( idx < 0 ) {
				idx = tempSeenCreatures_.IndexOf( type );
			}
			return idx >= 0;
		}
		
		/// <summary>
		/// Adds the type once; a duplicate call leaves the list unchanged, and nothing is saved
		/// here.
		/// </summary>
		public void seenCreature( CreatureType type )
		{
			int idx = seenCreatures_.IndexOf( type );
			if ( idx < 0 ) {
				seenCreatures_.Add( type );
			}
		}

		/// <summary>
		/// Records the type only for this instance's lifetime; it is never written by save().
		/// </summary>
		public void seenCreatureThisSession( CreatureType type )
		{
			int idx = tempSeenCreatures_.IndexOf( type );
			if ( idx < 0 ) {
				tempSeenCreatures_.Add( type );
			}
		}
		#endregion
		#region Research
		public bool seenResearchTutorial()
		{
			return SaveMgr.Instance.getBool( RESEARCH_TUTORIAL_KEY, false );
		}

		public void setSeenResearchTutorial( bool seen )
		{
			SaveMgr.Instance.setBool( RESEARCH_TUTORIAL_KEY, seen );
		}

		public int getLastSeenResearchTrophies()
		{
			return SaveMgr.Instance.getInt( RESEARCH_LAST_SEEN_KEY, 0 );
		}
		
		/// <summary>
		/// Stores the current trophy total so that a later getTrophiesUnlocked() minus this value
		/// gives the trophies gained since.
		/// </summary>
		public void updateLastSeenResearchTrophies()
		{
			SaveMgr.Instance.setInt( RESEARCH_LAST_SEEN_KEY, getTrophiesUnlocked() );		
		}

		public bool seenSnipeTutorial()
		{
			return SaveMgr.Instance.getBool( SNIPE_TUTORIAL_KEY, false );
		}

		public void setSeenSnipeTutorial( bool seen )
		{
			SaveMgr.Instance.setBool( SNIPE_TUTORIAL_KEY, seen );
		}

		public bool seenBeamTutorial()
		{
			return SaveMgr.Instance.getBool( BEAM_TUTORIAL_KEY, false );
		}
		
		public void setSeenBeamTutorial( bool seen )
		{
			SaveMgr.Instance.setBool( BEAM_TUTORIAL_KEY, seen );
		}
		#endregion
		#region Daily
		public bool awardedEnergy()
		{
			return SaveMgr.Instance.getBool( AWARDED_ENERGY_KEY, false );
		}
		
		public void setAwardedEnergy( bool awarded )
		{
			SaveMgr.Instance.setBool( AWARDED_ENERGY_KEY, awarded );
		}

		#endregion
		#region Settings
		public SoundLevel getMusicLevel()
		{
			// Stored by enum name as plain text; with no stored value, music defaults to HIGH.
			return CustomEnum<SoundLevel>.Parse( SaveMgr.Instance.getString( MUSIC_LEVEL_KEY, SoundLevel.HIGH.ToString() ) );
		}
		
		public void setMusicLevel( SoundLevel musicLevel )
		{
			SaveMgr.Instance.setString( MUSIC_LEVEL_KEY, musicLevel.ToString() );
		}
			
		public SoundLevel getSoundLevel()
		{
			return CustomEnum<SoundLevel>.Parse( SaveMgr.Instance.getString( SOUND_LEVEL_KEY, SoundLevel.HIGH.ToString() ) );
		}
		
		public void setSoundLevel( SoundLevel soundLevel )
		{
			SaveMgr.Instance.setString( SOUND_LEVEL_KEY, soundLevel.ToString() );
		}

		public RagdollGraphicLevel getFxLevel()
		{
			return CustomEnum<RagdollGraphicLevel>.Parse( SaveMgr.Instance.getString( FX_LEVEL_KEY, RagdollGraphicLevel.MID.ToString() ) );
		}
		
		public void setFxLevel( RagdollGraphicLevel fxLevel )
		{
			SaveMgr.Instance.setString( FX_LEVEL_KEY, fxLevel.ToString() );
		}

		public FramerateLevel getFramerateLevel()
		{
			return CustomEnum<FramerateLevel>.Parse( SaveMgr.Instance.getString( FRAMERATE_LEVEL_KEY, FramerateLevel.MID_45.ToString() ) );
		}

		public void setFramerate( FramerateLevel framerate )
		{
			SaveMgr.Instance.setString( FRAMERATE_LEVEL_KEY, framerate.ToString() );
		}
		
		public BuildMode getBuildMode()
		{
			// With no stored value, the default depends on the running platform: CLICK on iPhone
			// players, DRAG everywhere else.
			return CustomEnum<BuildMode>.Parse( 
				SaveMgr.Instance.getString( BUILD_MODE_KEY, ( Application.platform == RuntimePlatform.IPhonePlayer ? BuildMode.CLICK.ToString() : BuildMode.DRAG.ToString() ) ) );
		}
	
		public void setBuildMode( BuildMode buildMode )
		{
			SaveMgr.Instance.setString( BUILD_MODE_KEY, buildMode.ToString() );
		}
		#endregion
				
		/// <summary>
		/// Rewrites every list-backed key from memory, joining elements with the separator and no
		/// trailing separator. Scalar values are not touched, since they are already written by
		/// their setters.
		/// </summary>
		public void save()
		{
			// Tower Unlocks ///////////////////////////////////////////////////
			string towersUnlockedValue = string.Empty;			
			bool towerUnlocked;
			// The unlock list always has TowerType.SIZE entries, so the last one is appended
			// outside the loop to avoid a trailing separator; with three towers the result looks
			// like "True│False│True".
			int finalIdx = this.towersUnlocked_.Count - 1;
			for( int i = 0; i < finalIdx; ++i ) {
				towerUnlocked = this.towersUnlocked_[i];
				towersUnlockedValue = towersUnlockedValue + towerUnlocked + STAT_LIST_ELEMENT_SEPERATOR;
			}
			towerUnlocked = this.towersUnlocked_[finalIdx];
			towersUnlockedValue += towerUnlocked;
			
			SaveMgr.Instance.setEncryptedString( TOWERS_UNLOCKED_KEY, towersUnlockedValue );
			
			// Map Trophy Stats ////////////////////////////////////////////////
			string mapStatValue = string.Empty;
			finalIdx = this.mapStats_.Count - 1;
			// Empty lists store an empty string, which the constructor's loader reads back as no
			// entries.
			if( finalIdx >= 0 ) {
				PlayerMapStats curStat;
				for( int i = 0; i < finalIdx; ++i )
				{
					curStat = this.mapStats_[i];
					mapStatValue = mapStatValue + curStat + STAT_LIST_ELEMENT_SEPERATOR;
				}
				curStat = this.mapStats_[finalIdx];
				mapStatValue += curStat;
			}
			SaveMgr.Instance.setEncryptedString( MAP_STATS_KEY, mapStatValue );

			
			// Challenge Map Trophy Stats ////////////////////////////////////////////////
			string challengeMapStatValue = string.Empty;
			finalIdx = this.challengeMapStats_.Count - 1;
			if( finalIdx >= 0 ) {
				PlayerMapStats curStat;
				for( int i = 0; i < finalIdx; ++i )
				{
					curStat = this.challengeMapStats_[i];
					challengeMapStatValue = challengeMapStatValue + curStat + STAT_LIST_ELEMENT_SEPERATOR;
				}
				curStat = this.challengeMapStats_[finalIdx];
				challengeMapStatValue += curStat;
			}
			SaveMgr.Instance.setEncryptedString( CHALLENGE_MAP_STATS_KEY, challengeMapStatValue );

			// Nothing is written while the survival stat is null, so a previously stored value
			// remains.
			if( survivalMapStat_ != null ) {
				SaveMgr.Instance.setEncryptedString( SURVIVAL_MAP_STATS_KEY, this.survivalMapStat_.ToString() ); 
			}

			// Seen Creatures ////////////////////////////////////////////////////
			string seenCreatureValue = string.Empty;
			// Creatures are joined by name, in the order they were first seen.
			finalIdx = this.seenCreatures_.Count - 1;
			if ( finalIdx >= 0 ) {
				CreatureType curType;
				for( int i = 0; i < finalIdx; ++i ) {
					curType = this.seenCreatures_[i];
					seenCreatureValue = seenCreatureValue + CustomEnum<CreatureType>.GetName( curType ) + STAT_LIST_ELEMENT_SEPERATOR;
				}
				curType = this.seenCreatures_[finalIdx];
				seenCreatureValue += CustomEnum<CreatureType>.GetName( curType );
			}
			SaveMgr.Instance.setEncryptedString( SEEN_CREATURES_KEY, seenCreatureValue );
			// Selected Towers //////////////////////////////////////////////////
			string towerName = string.Empty;
			// Written in group order, but the loader places each name by its own group, so the
			// order read back does not matter.
			finalIdx = this.towerTypes_.Count - 1;
			if( finalIdx >= 0 ) {
				TowerType curType;
				for( int i = 0; i < finalIdx; ++i )
				{
					curType = this.towerTypes_[i];
					towerName = towerName + CustomEnum<TowerType>.GetName(curType) + STAT_LIST_ELEMENT_SEPERATOR;
				}
				curType = this.towerTypes_[finalIdx];
				towerName += CustomEnum<TowerType>.GetName( curType );
			}		
			
			SaveMgr.Instance.setEncryptedString( TOWER_TYPES_KEY, towerName );
		}

		/// <summary>
		/// Deletes every key in the list above, then replaces the singleton. The wifi and last
		/// daily wifi keys are not in the list, so they stay stored.
		/// </summary>
		public void clearAndSave()
		{
			SaveMgr.Instance.deleteValue( ENERGY_KEY );
			SaveMgr.Instance.deleteValue( AWARDED_ENERGY_KEY );
			SaveMgr.Instance.deleteValue( GATHERED_ENERGY_KEY );
			SaveMgr.Instance.deleteValue( RESEARCH_LAST_SEEN_KEY );
			SaveMgr.Instance.deleteValue( RESEARCH_TUTORIAL_KEY );
			SaveMgr.Instance.deleteValue( SNIPE_TUTORIAL_KEY );
			SaveMgr.Instance.deleteValue( BEAM_TUTORIAL_KEY );
			SaveMgr.Instance.deleteValue( END_GAME_WINDOW_KEY );
			SaveMgr.Instance.deleteValue( MUSIC_LEVEL_KEY );
			SaveMgr.Instance.deleteValue( SOUND_LEVEL_KEY );
			SaveMgr.Instance.deleteValue( FX_LEVEL_KEY );
			SaveMgr.Instance.deleteValue( FRAMERATE_LEVEL_KEY );
			SaveMgr.Instance.deleteValue( BUILD_MODE_KEY );
			SaveMgr.Instance.deleteValue( TOWERS_UNLOCKED_KEY );
			SaveMgr.Instance.deleteValue( SEEN_CREATURES_KEY );
			SaveMgr.Instance.deleteValue( TOWER_TYPES_KEY );
			SaveMgr.Instance.deleteValue( MAP_STATS_KEY );
			SaveMgr.Instance.deleteValue( CHALLENGE_MAP_STATS_KEY );
			SaveMgr.Instance.deleteValue( SURVIVAL_MAP_STATS_KEY );

			// The new instance rebuilds defaults in memory, with default towers unlocked and the
			// first creatures seen. These reach storage only on the next save(). Callers that kept
			// a reference to the old instance still hold the old state.
			PlayerStats.Instance_ = new PlayerStats();
		}
	}
}
