/*
 * Single shared manager that owns the running Game and the static assets and numbers loaded for
 * it. GetLoadables lists the loadable entries, and the callback on each one fills one of the
 * private static fields. Those fields are then served by static getters. startNewGame frees any
 * old game, records the map and pause action, and builds, inits and starts a new Game. restartGame
 * rebuilds from those recorded values. Most instance accessors and both update methods dereference
 * game_, so they need a game that has started and not ended.
 */
using Gfx;
using Loading;
using Sound;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Util;

namespace Game
{

  public class GameMgr : LoadableDataObject
  {

    /// <summary>
    /// Created when the class is initialized, and the private constructor stops anything else from
    /// making another instance.
    /// </summary>
    public static readonly GameMgr Instance = new GameMgr();

    //Loadables
    private static Graphic MineralIcon;

    //Audio
    private static SoundObj ButtonClickSnd;
    private static SoundObj ErrorSnd;
    private static SoundObj SkipSnd;
    private static SoundObj NotificationSnd;
    private static SoundObj VictorySnd;
    private static SoundObj DefeatSnd;
    private static SoundObj Star1Snd;
    private static SoundObj Star2Snd;
    private static SoundObj Star3Snd;
    private static SoundObj Star4Snd;
    private static SoundObj ScoreSnd;

    //Wifi Costs
    private static uint TutorialWifiCost;
    private static uint RetryWifiCost;
    private static uint DefaultWifiCost;
    private static uint ChallengeWifiCost;
    private static uint SurvivalWifiCost;
    private static uint AdRewardWifiCount;
    private static uint DailyWifiCount;
    private static uint SmallWifiPackCount;

    private Game game_;
    private MapData currMap_;
    private Action currPause_;
    
    private GameMgr()
    {
    }
    
    /// <summary>
    /// Each entry's name string matches the static field that its callback sets. The one exception
    /// is the icon, which is loaded as "MoneyIcon" and stored in MineralIcon.
    /// </summary>
    private static List<Loadable> GetLoadables()
    {
      List<Loadable> loadables = new List<Loadable>();
      // Graphic entries go through LoadableObject, sounds through LoadableSoundObj and counts
      // through LoadableUint. Each sound entry passes null as its second argument.
      loadables.Add(LoadableObject.CreateInstance<Graphic>("MoneyIcon", LoadableUtil.SetVarByNameCallback<GameMgr, Graphic>("MineralIcon")));
      loadables.Add(LoadableSoundObj.CreateInstance("ButtonClickSnd", null, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("ButtonClickSnd")));
      loadables.Add(LoadableSoundObj.CreateInstance("ErrorSnd", null, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("ErrorSnd") ));
      loadables.Add(LoadableSoundObj.CreateInstance("SkipSnd", null, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("SkipSnd") ));
      loadables.Add(LoadableSoundObj.CreateInstance("NotificationSnd", null, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("NotificationSnd") ));
      loadables.Add(LoadableSoundObj.CreateInstance("VictorySnd", null, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("VictorySnd") ));
      loadables.Add(LoadableSoundObj.CreateInstance("DefeatSnd", null, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("DefeatSnd") ));
      loadables.Add(LoadableSoundObj.CreateInstance("Star1Snd", null, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("Star1Snd") ));
      loadables.Add(LoadableSoundObj.CreateInstance("Star2Snd", null, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("Star2Snd") ));
      loadables.Add(LoadableSoundObj.CreateInstance("Star3Snd", null, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("Star3Snd") ));
      loadables.Add(LoadableSoundObj.CreateInstance("Star4Snd", null, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("Star4Snd") ));
      loadables.Add(LoadableSoundObj.CreateInstance("ScoreSnd", null, LoadableUtil.SetVarByNameCallback<GameMgr, SoundObj>("ScoreSnd") ));
      // The uint entries hold the wifi costs and counts that are read back by the static getters
      // below.
      loadables.Add(LoadableUint.CreateInstance("TutorialWifiCost", 0u, LoadableUtil.SetVarByNameCallback<GameMgr, uint>("TutorialWifiCost")));
      loadables.Add(LoadableUint.CreateInstance("RetryWifiCost", 1u, LoadableUtil.SetVarByNameCallback<GameMgr, uint>("RetryWifiCost")));
      loadables.Add(LoadableUint.CreateInstance("DefaultWifiCost", 3u, LoadableUtil.SetVarByNameCallback<GameMgr, uint>("DefaultWifiCost")));
      loadables.Add(LoadableUint.CreateInstance("ChallengeWifiCost", 4u, LoadableUtil.SetVarByNameCallback<GameMgr, uint>("ChallengeWifiCost")));
      loadables.Add(LoadableUint.CreateInstance("SurvivalWifiCost", 6u, LoadableUtil.SetVarByNameCallback<GameMgr, uint>("SurvivalWifiCost")));
      loadables.Add(LoadableUint.CreateInstance("AdRewardWifiCount", 12u, LoadableUtil.SetVarByNameCallback<GameMgr, uint>("AdRewardWifiCount") ));
      loadables.Add(LoadableUint.CreateInstance("DailyWifiCount", 12u, LoadableUtil.SetVarByNameCallback<GameMgr, uint>("DailyWifiCount") ));
      loadables.Add(LoadableUint.CreateInstance("SmallWifiPackCount", 75u, LoadableUtil.SetVarByNameCallback<GameMgr, uint>("SmallWifiPackCount") ));
      return loadables;
    }

    public static Graphic GetMineralIcon()
    {
      // Returns a clone, so each caller can change its own icon without touching the loaded one.
      // The "as" cast yields null if Clone returns something that is not a Graphic.
      Graphic g = MineralIcon.Clone() as Graphic;
      return g;
    }
    
    public static SoundObj GetButtonClickSnd()
    {
      return ButtonClickSnd;
    }
    
    public static SoundObj GetErrorSnd()
    {
      return ErrorSnd;
    }
    
    public static SoundObj GetSkipSnd()
    {
      return SkipSnd;
    }
    
    public static SoundObj GetNotificationSnd()
    {
      return NotificationSnd;
    }
    
    public static SoundObj GetVictorySnd()
    {
      return VictorySnd;
    }
    
    public static SoundObj GetDefeatSnd()
    {
      return DefeatSnd;
    }
    
    public static SoundObj GetStar1Snd()
    {
      return Star1Snd;
    }
    
    public static SoundObj GetStar2Snd()
    {
      return Star2Snd;
    }
    
    public static SoundObj GetStar3Snd()
    {
      return Star3Snd;
    }
    
    public static SoundObj GetStar4Snd()
    {
      return Star4Snd;
    }
    
    public static SoundObj GetScoreSnd()
    {
      return ScoreSnd;
    }

    public static uint GetTutorialWifiCost()
    {
      return TutorialWifiCost;
    }

    public static uint GetRetryWifiCost()
    {
      return RetryWifiCost;
    }

    public static uint GetDefaultWifiCost()
    {
      return DefaultWifiCost;
    }

    public static uint GetChallengeWifiCost()
    {
      return ChallengeWifiCost;
    }

    public static uint GetSurvivalWifiCost()
    {
      return SurvivalWifiCost;
    }

    public static uint GetAdRewardWifiCount()
    {
      return AdRewardWifiCount;
    }

    public static uint GetDailyWifiCount()
    {
      return DailyWifiCount;
    }

    public static uint GetSmallWifiPackCount()
    {
      return SmallWifiPackCount;
    }

    public void startNewGame(MapData mapdata, Action signalPause)
    {
      // Frees the previous game first, so only one Game is alive at a time.
      if(game_ != null){
        game_.free();
      }

      // These background and cache steps run only here. restartGame skips both and keeps the state
      // left by the last start.
      GameStatsWindow.PreProcessBg();

      currMap_ = mapdata;
      // Kept so that restartGame can rebuild the same map with the same pause action.
      currPause_ = signalPause;
      
      OverlayCache.ResetCache();
      
      game_ = new Game(mapdata, currPause_);
      // init runs before start on every new Game, and restartGame keeps the same order.
      game_.init();
      game_.start();

    }
    
    /// <summary>
    /// Rebuilds from currMap_ and currPause_. If startNewGame never ran, both are null and are
    /// passed to Game as such.
    /// </summary>
    public void restartGame()
    {
      if(game_ != null){
        game_.free();
      }
      
      game_ = new Game(currMap_, currPause_);
      game_.init();
      game_.start();
    }

    public void endGame()
    {
      // A game must be running: a second call without a new start throws, because game_ is already
      // null.
      game_.free();
      game_ = null;
    }

    public bool isStarted()
    {
      // Checks for null first, so this is the one query here that is safe to call when no game
      // exists.
      return (game_ != null) && game_.getState() == ActionState.STARTED;
    }
    
    public Game getGame()
    {
      return game_;
    }

    /// <summary>
    /// This and the accessors below read fields straight off game_, so they throw when no game is
    /// running.
    /// </summary>
    public CombatEngine getCombatEngine()
    {
      return game_.combatEngine_;
    }

    public Limbo.LimboMgr getLimboMgr()
    {
      return game_.limboMgr_;
    }

    public TowerMgr getTowerMgr()
    {
      return game_.towerMgr_;
    }

    public StatMgr getStatMgr()
    {
      return game_.statMgr_;
    }
    
    public GameMap getGameMap()
    {
      return game_.map_;
    }
    
    public MapData getCurrentMapData()
    {
      // Unlike the other accessors, this keeps its value after endGame, because currMap_ is never
      // cleared.
      return currMap_;
    }
    
    public UiMgr getUiMgr()
    {
      return game_.uiMgr_;
    }

    public SpawningMgr getSpawningMgr()
    {
      return game_.spawningMgr_;
    }

    public GameStats getGameStats()
    {
      return game_.gameStats_;
    }
    
    /// <summary>
    /// Passes frame time to the game, which must exist.
    /// </summary>
    public void update(float elapsedTime)
    {
      game_.update(elapsedTime);
    }
    
    public void updateGraphics(float elapsedTime)
    {
      // Does the same for the graphics update.
      game_.updateGraphics(elapsedTime);
    }
    
  }
}
