/*
 * A single achievement that unlocks once every one of its requirements is complete. The loading
 * system fills it through the Set* callbacks; setting requirements triggers load, which reads
 * saved progress under the prefix plus name_, so it relies on SetName having run first. init then
 * initialises the requirements and reconciles the local completed flag with Steam, waiting on a
 * stats listener if stats have not arrived. update, called each frame, marks completion once and
 * pushes it to Steam, and save writes the name, completion flag and each requirement's data to
 * encrypted storage.
 */
using System.Collections.Generic;
using Loading;
using Util;
using Game;

namespace GameUtil {
  public class Achievement {
    private const string SAVE_PREFIX = "ACHIEVEMENT_";

    private const string NAME_KEY = "N";
    private const string REQUIREMENTS_KEY = "R";
    private const string COMPLETED_KEY = "C";

    private bool completed_;
    private string name_;
    /// <summary>
    /// Read by AchievementMgr.onNewGame to decide which achievements have their progress reset.
    /// </summary>
    internal AchievementScope scope_;
    private List<AchievementRequirement> requirements_;

    private Achievement() {
      completed_ = false;
    }

    public static List<Loadable> GetLoadableParams() {
      List<Loadable> loadables = new List<Loadable>();

      loadables.Add(LoadableString.CreateInstance("Name", string.Empty,
          SetName));
      loadables.Add(LoadableCustomEnum.CreateInstance<AchievementScope>(
          "Scope", AchievementScope.GLOBAL, SetScope, false));
      loadables.Add(LoadableList.CreateInstance<AchievementRequirement>(
          "Requirements", new List<AchievementRequirement>(), SetRequirements));

      return loadables;
    }

    private static void SetName(object target, string name) {
      Achievement achievement = target as Achievement;
      achievement.name_ = name;
    }

    private static void SetScope(object target, AchievementScope scope) {
      Achievement achievement = target as Achievement;
      achievement.scope_ = scope;
    }

    private static void SetRequirements(object target,
        List<AchievementRequirement> requirements) {
      Achievement achievement = target as Achievement;
      achievement.requirements_ = requirements;
      achievement.load();
    }

    public void update(float elapsedTime) {
      // completed_ guards this so the Steam unlock and the save happen once per completion rather
      // than every frame.
      if (!completed_ && isComplete()) {
        if (SteamWrapper.Instance.hasAchievementStats() &&
            !SteamWrapper.Instance.isAchievementUnlocked(name_)) {
          SteamWrapper.Instance.setAchievementUnlocked(name_);
        }
        setCompleted();
      }
    }

    /// <summary>
    /// An empty requirement list counts as complete.
    /// </summary>
    public bool isComplete() {
      foreach (AchievementRequirement req in requirements_) {
        if (!req.isComplete()) {
          return false;
        }
      }

      return true;
    }

    private void setCompleted() {
      completed_ = true;
      save();
    }

    internal void init() {
      foreach (AchievementRequirement req in requirements_) {
        req.init();
      }

      if (SteamWrapper.Instance.hasAchievementStats()) {
        updateSteamAchievement();
      } else {
        SteamWrapper.Instance.addAchievementStatsListener(
            onAchievementStats);
      }
    }

    private void onAchievementStats(bool received, bool triggered) {
      if (triggered && received) {
        updateSteamAchievement();
      }
    }

    /// <summary>
    /// Sync is two-way: a local completion missing on Steam is pushed up, and one unlocked on Steam
    /// but not locally is adopted and saved.
    /// </summary>
    private void updateSteamAchievement() {
      bool completedOnSteam =
          SteamWrapper.Instance.isAchievementUnlocked(name_);

      if (completed_ && !completedOnSteam) {
        SteamWrapper.Instance.setAchievementUnlocked(name_);
      }

      if (completedOnSteam && !completed_) {
        setCompleted();
      }
    }

    internal void onGameStart() {
      if (!completed_) {
        foreach (AchievementRequirement req in requirements_) {
          req.onGameStart();
        }
      }
    }

    /// <summary>
    /// Passing false clears requirement progress but keeps the unlocked state, as done for
    /// game-scoped achievements at a new game.
    /// </summary>
    internal void reset(bool resetCompletion) {
      foreach (AchievementRequirement req in requirements_) {
        req.reset();
      }

      if (resetCompletion) {
        completed_ = false;
      }

      save();
    }

    /// <summary>
    /// Copies this achievement's record from PersistenceMgr storage into SaveMgr under the same
    /// key.
    /// </summary>
    internal void migrateSave() {
      JsonNode data =
          PersistenceMgr.Instance.getEncryptedJson(SAVE_PREFIX + name_);
      SaveMgr.Instance.setEncryptedJson(SAVE_PREFIX + name_,
                                        data, false);
    }

    internal void save() {
      JsonNode data = Json.Create();
      JsonNode reqData = Json.Create();

      foreach (AchievementRequirement req in requirements_) {
        reqData[req.getId()] = req.serialize();
      }

      data[NAME_KEY] = name_;
      data[COMPLETED_KEY].AsBool = completed_;
      data[REQUIREMENTS_KEY] = reqData;

      SaveMgr.Instance.setEncryptedJson(SAVE_PREFIX + name_,
                                        data, false);
    }

    private void load() {
      if (Game.MigrationUtils.ShouldMigrate()) {
        migrateSave();
      }

      // Requirements whose id has no entry in the saved data keep their loaded state.
      JsonNode data =
          SaveMgr.Instance.getEncryptedJson(SAVE_PREFIX + name_, false);
      JsonNode reqData = data[REQUIREMENTS_KEY];

      foreach (AchievementRequirement req in requirements_) {
        string id = req.getId();

        if (reqData.ContainsKey(id)) {
          JsonNode reqDatum = reqData[id];
          req.deserialize(reqDatum);
        }
      }

      completed_ = data[COMPLETED_KEY].AsBool;
    }
  }
}
