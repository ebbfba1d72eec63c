/*
 * A requirement that is complete when any of its children is; lifecycle calls go to every child in
 * list order, and the children's saved data is stored as an array in that same order.
 */
using System.Collections.Generic;
using Loading;
using Util;

namespace GameUtil {
  public class AchievementRequirementOR : AchievementRequirement {
    private const string CHILDREN_KEY = "CHILDREN";

    List<AchievementRequirement> reqs_;

    public AchievementRequirementOR() {}

    public static new List<Loadable> GetLoadableParams() {
      List<Loadable> loadables =
          AchievementRequirement.GetLoadableParams();

      loadables.Add(LoadableList.CreateInstance<AchievementRequirement>(
          "Requirements", new List<AchievementRequirement>(),
          SetRequirements));

      return loadables;
    }

    private static void SetRequirements(object target,
        List<AchievementRequirement> requirements) {
      AchievementRequirementOR orReq =
          target as AchievementRequirementOR;
      orReq.reqs_ = requirements;
    }

    /// <summary>
    /// An empty child list is never complete, unlike an Achievement with no requirements.
    /// </summary>
    public override bool isComplete() {
      foreach (AchievementRequirement req in reqs_) {
        if (req.isComplete()) {
          return true;
        }
      }

      return false;
    }

    protected override void doInit() {
      foreach (AchievementRequirement req in reqs_) {
        req.init();
      }
    }

    protected override void doOnGameStart() {
      foreach (AchievementRequirement req in reqs_) {
        req.onGameStart();
      }
    }

    protected override void doReset() {
      foreach (AchievementRequirement req in reqs_) {
        req.reset();
      }
    }

    protected override void doSerialize(JsonNode data) {
      JsonArray reqData = new JsonArray();

      foreach (AchievementRequirement req in reqs_) {
        reqData.Add(req.serialize());
      }

      data[CHILDREN_KEY] = reqData;
    }

    /// <summary>
    /// Saved entries are matched to children by position, not id: entry i goes to child i, so the
    /// configured child order decides which progress each child receives.
    /// </summary>
    protected override void doDeserialize(JsonNode data) {
      JsonArray reqData = data[CHILDREN_KEY].AsArray;

      for (int i = 0, len = reqs_.Count; i < len; ++i) {
        reqs_[i].deserialize(reqData[i]);
      }
    }
  }
}
