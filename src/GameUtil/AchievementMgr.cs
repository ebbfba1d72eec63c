/*
 * Singleton that owns all achievements, loaded in the background as a data object whose
 * Achievements list is handed over in SetAchievements, which initialises each one. update forwards
 * frame time to every achievement. onNewGame saves current progress, resets requirement progress
 * of game-scoped achievements while keeping their unlocks, notifies each achievement of the start,
 * and subscribes a save to the game's end.
 */
using System.Collections.Generic;
using Loading;
using Game;
using Util;

namespace GameUtil {
  public class AchievementMgr : LoadableDataObject {
    public static readonly AchievementMgr Instance = new AchievementMgr();

    private List<Achievement> achievements_ = new List<Achievement>();

    private AchievementMgr() {
    }

    public static List<Loadable> GetLoadables() {
      List<Loadable> loadables = new List<Loadable>();

      loadables.Add(LoadableList.CreateInstance<Achievement>("Achievements",
          new List<Achievement>(), SetAchievements));

      return loadables;
    }

    private static LoadBehavior GetLoadBehavior() {
      return LoadBehavior.LOAD_IN_BACKGROUND;
    }

    public static int GetLoadPriority() {
      // Needs to load after WorldMap
      return LoadableUtil.GetLoadPriority(typeof(Game.WorldMap)) - 1;
    }

    private static void SetAchievements(object target,
        List<Achievement> achievements) {
      AchievementMgr.Instance.achievements_ = achievements;

      foreach(Achievement ach in achievements) {
        ach.init();
      }
    }

    public void update(float elapsedTime) {
      foreach (Achievement achievement in achievements_) {
        achievement.update(elapsedTime);
      }
    }

    public void onNewGame() {
      save();

      foreach (Achievement achievement in achievements_) {
        if (achievement.scope_ == AchievementScope.GAME) {
          achievement.reset(false);
        }

        achievement.onGameStart();
      }

      // The listener is added to the game returned at this point, once per onNewGame call.
      GameMgr.Instance.getGame().addEventListener(
          GameEventType.GAME_END.flag_, onGameEnd);
    }

    private void onGameEnd(GameEvent evnt) {
      save();
    }

    /// <summary>
    /// Clears requirement progress and completion for every achievement, saving each, then resets
    /// Steam stats.
    /// </summary>
    public void lockAllAchievements() {
      foreach (Achievement achievement in achievements_) {
        achievement.reset(true);
      }

      SteamWrapper.Instance.resetAllStats(true);
    }

    public void migrateSave() {
      foreach (Achievement achievement in achievements_) {
        achievement.migrateSave();
      }
    }

    public void save() {
      foreach (Achievement achievement in achievements_) {
        achievement.save();
      }
    }
  }
}
