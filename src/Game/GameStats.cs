/*
 * Collects one game's counters and turns the kill counts into a score. Each base score is scaled
 * by a multiplier for time skipped and then by another for shields lost. The adders are called
 * during play, and update adds up play time. The getters feed a results display. getDescriptions
 * gives labelled strings for each score part, the multipliers and the total. A snapshot of the
 * player's saved map stats and the trophies-unlocked count is taken at construction and shared by
 * clones. Clone copies every counter through the copy constructor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{

  public class GameStats : ICloneable
  {

    /// <summary>
    /// Base points per kill for each creature subtype. GetScore, the per-part getters and
    /// getDescriptions all use these values.
    /// </summary>
    public static readonly int MINION_SCORE = 50;
    public static readonly int LEADER_SCORE = 250;
    public static readonly int BOSS_SCORE = 1000;

    /// <summary>
    /// Shield multipliers: 0 shields lost gives x1.25, 1 gives x1.15, 2 to 4 give x1.05, and 5 or
    /// more give x1.0.
    /// </summary>
    private static readonly float NO_HIT_MULT = 1.25f;
    private static readonly float ONE_HIT_MULT = 1.15f;
    private static readonly float FEW_HITS_MULT = 1.05f;
    private static readonly float MANY_HITS_MULT = 1.0f;

    private uint towersBuilt_;
    private uint workersBuilt_;
    private uint energyMissed_;
    private uint mineralsMined_;
    private uint energyGathered_;
    private uint invadersDestroyed_;
    private float gameTime_;
    private uint shieldsLost_;
    private float timeSkipped_;

    private uint minionsKilled_;
    private uint leadersKilled_;
    private uint bossesKilled_;

    private MapData mapDataRef_;
    private PlayerMapStats mapStatsRef_;
    private int trophiesUnlocked_;
    
    public GameStats(PlayerMapStats mapStatsRef, MapData mapDataRef)
    {
      shieldsLost_ = 0;
      towersBuilt_ = 0;
      workersBuilt_ = 0;
      energyMissed_ = 0;
      mineralsMined_ = 0;
      energyGathered_ = 0;
      invadersDestroyed_ = 0;
      gameTime_ = 0;
      timeSkipped_ = 0;
      minionsKilled_ = 0;
      leadersKilled_ = 0;
      bossesKilled_ = 0;

      mapDataRef_ = mapDataRef;
      // What was held before this game is kept apart: gameOver raises the saved stats before a
      // stats window built after it reads them.
      mapStatsRef_ = new PlayerMapStats(mapStatsRef.mapId_, mapStatsRef.getScore(), mapStatsRef.getRegularTrophyCount(),
                                        mapStatsRef.hasShieldTrophy(), mapStatsRef.hasWon(), mapStatsRef.getLosses());
      trophiesUnlocked_ = PlayerStats.Instance.getTrophiesUnlocked();
    }
    
    /// <summary>
    /// Counters are copied by value, but the map data and map-stats snapshot are shared references
    /// with the source.
    /// </summary>
    public GameStats(GameStats o)
    {
      towersBuilt_ = o.towersBuilt_;
      workersBuilt_ = o.workersBuilt_;
      energyMissed_ = o.energyMissed_;
      mineralsMined_ = o.mineralsMined_;
      energyGathered_ = o.energyGathered_;
      invadersDestroyed_ = o.invadersDestroyed_;
      gameTime_ = o.gameTime_;
      shieldsLost_ = o.shieldsLost_;
      timeSkipped_ = o.timeSkipped_;
      minionsKilled_ = o.minionsKilled_;
      leadersKilled_ = o.leadersKilled_;
      bossesKilled_ = o.bossesKilled_;

      mapDataRef_ = o.mapDataRef_;
      mapStatsRef_ = o.mapStatsRef_;
      trophiesUnlocked_ = o.trophiesUnlocked_;
    }

    public static int GetScore(uint minions, uint leaders, uint bosses, uint shieldsLost, float timeSaved)
    {
      // Example: 10 minions, 2 leaders and 1 boss give 500 + 500 + 1000 = 2000.
      int unitScore = (int)( minions * MINION_SCORE + leaders * LEADER_SCORE + bosses * BOSS_SCORE);

      // Each unit of timeSaved adds one percent. The fraction is kept here, so 25.5 gives x1.255.
      float score = unitScore * (1.0f + timeSaved / 100.0f);
      // Continuing the example with timeSaved 25 gives 2500, and 0 shields lost then gives 2500 x
      // 1.25 = 3125.
      if(shieldsLost == 0){
        score *= NO_HIT_MULT;
      } else if (shieldsLost == 1) {
        score *= ONE_HIT_MULT;
      } else if (shieldsLost < 5) {
        score *= FEW_HITS_MULT;
      } else {
        score *= MANY_HITS_MULT;
      }

      // Rounds down, so fractional points from the multipliers are dropped.
      int rScore = Mathf.FloorToInt(score);
      return rScore;
    }

    public int getMapId()
    {
      return mapDataRef_.getMapIndex();
    }

    public MapType getMapType()
    {
      return mapDataRef_.getMapType();
    }

    public MapData getMapData()
    {
      return mapDataRef_;
    }
    
    public void update(float elapsedTime)
    {
      gameTime_ += elapsedTime;
    }
    
    public int getPlayTime()
    {
      // Whole seconds only, so 125.9 seconds of play gives 125.
      return Mathf.FloorToInt(gameTime_);
    }
    
    public string getPlayTimeString()
    {
      int minutes = Mathf.FloorToInt(gameTime_ / 60.0f);
      // For 125.9 seconds, minutes is 2 and seconds is 5, and the zero padding below makes "2:05".
      int seconds = Mathf.FloorToInt(gameTime_ - (minutes * 60));
      string timeStr = "" + minutes + ":";
      if(seconds < 10){
        timeStr += "0";
      }
      timeStr += seconds;
      return timeStr;
    }
    
    public void addShieldLossed(uint qty)
    {
      shieldsLost_ += qty;
    }

    public void addTowersBuilt(uint qty)
    {
      towersBuilt_ += qty;
    }

    public void addWorkersBuilt(uint qty)
    {
      workersBuilt_ += qty;
    }

    public void addEnergyMissed(uint qty)
    {
      energyMissed_ += qty;
    }

    public void addMineralsMined(uint qty)
    {
      mineralsMined_ += qty;
    }

    public void addEnergyGathered(uint qty)
    {
      energyGathered_ += qty;
    }

    public void addInvadersDestroyed(uint qty)
    {
      invadersDestroyed_ += qty;
    }

    /// <summary>
    /// Subtypes other than minion, leader and boss add nothing to any counter.
    /// </summary>
    public void addKill(CreatureType type)
    {
      CreatureSubType subType = type.getSubType();
      if(subType == CreatureSubType.MINION){
        minionsKilled_ ++;
      } else if (subType == CreatureSubType.LEADER){
        leadersKilled_ ++;
      } else if (subType == CreatureSubType.BOSS){
        bossesKilled_ ++;
      }
    }

    public void addTimeSkipped(float time)
    {
      timeSkipped_ += time;
    }

    public int getMinionScore()
    {
      // The integer product is already exact, so the floor does not change it.
      int mscore = Mathf.FloorToInt(minionsKilled_ * MINION_SCORE);
      return mscore;
    }
    public int getLeaderScore()
    {
      int mscore = Mathf.FloorToInt(leadersKilled_ * LEADER_SCORE);
      return mscore;
    }
    public int getBossScore()
    {
      int mscore = Mathf.FloorToInt(bossesKilled_ * BOSS_SCORE);
      return mscore;
    }
    /// <summary>
    /// Starts at the value for 5 or more losses and then applies the same thresholds as GetScore.
    /// </summary>
    public float getShieldMultiplier()
    {
      float mult = MANY_HITS_MULT;
      if(shieldsLost_ == 0){
        mult = NO_HIT_MULT;
      } else if(shieldsLost_ == 1){
        mult = ONE_HIT_MULT;
      } else if(shieldsLost_ < 5){
        mult = FEW_HITS_MULT;
      }
      return mult;
    }

    public float getTimeMultiplier()
    {
      // The skipped time is cut to whole units before dividing, so 12.7 shows as x1.12. GetScore
      // uses the full 12.7.
      float mult = 1.0f + ((int)timeSkipped_)/100.0f;
      return mult;
    }

    public float getTimeSkipped()
    {
      return timeSkipped_;
    }

    /// <summary>
    /// Passes the counters into the static formula, so this total matches what getDescriptions
    /// reports under SCORE.
    /// </summary>
    public int getScore()
    {
      return GetScore(minionsKilled_, leadersKilled_, bossesKilled_, shieldsLost_, timeSkipped_);
    }

    public uint getShieldsLost()
    {
      return shieldsLost_;
    }

    public int getFirstTrophyScore()
    {
      return mapDataRef_.getFirstTrophyScore();
    }

    public int getSecondTrophyScore()
    {
      return mapDataRef_.getSecondTrophyScore();
    }

    public int getThirdTrophyScore()
    {
      return mapDataRef_.getThirdTrophyScore();
    }

    public int getRegularTrophyCount()
    {
      return mapStatsRef_.getRegularTrophyCount();
    }

    public bool hasShieldTrophy()
    {
      return mapStatsRef_.hasShieldTrophy();
    }

    public int getTrophiesUnlocked()
    {
      return trophiesUnlocked_;
    }

    public List<Description> getDescriptions()
    {
      List<Description> des = new List<Description>();

      des.Add( new Description(DescriptionType.MINIONS_STOPPED, ((int)(minionsKilled_ * MINION_SCORE)).ToString()) );
      des.Add( new Description(DescriptionType.LEADERS_STOPPED, ((int)(leadersKilled_ * LEADER_SCORE)).ToString()) );
      des.Add( new Description(DescriptionType.BOSSES_STOPPED, ((int)(bossesKilled_ * BOSS_SCORE)).ToString()) );

      // Gives the same truncated value as getTimeMultiplier, because 100 + 12.7 becomes 112 and
      // then 1.12.
      des.Add( new Description(DescriptionType.TIME_MULTIPLIER, "x " + ((int)(100 + timeSkipped_) / 100.0f)) );

      // Starts at 1.0, which matches the multiplier for 5 or more losses, and then applies the
      // same thresholds.
      float shieldMult = 1.0f;
      if(shieldsLost_ == 0){
        shieldMult = NO_HIT_MULT;
      } else if(shieldsLost_ == 1){
        shieldMult = ONE_HIT_MULT;
      } else if(shieldsLost_ < 5){
        shieldMult = FEW_HITS_MULT;
      }
      des.Add( new Description(DescriptionType.SHIELD_MULTIPLIER, "x " + (shieldMult)) );

      int score = getScore();
      des.Add( new Description(DescriptionType.SCORE, score.ToString()) );

      return des;
    }

    /// <summary>
    /// Gives a copy with independent counters, but the map references are shared as in the copy
    /// constructor.
    /// </summary>
    public object Clone()
    {
      return new GameStats(this);
    }

  }

}
