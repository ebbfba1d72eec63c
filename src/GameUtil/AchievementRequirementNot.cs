/*
 * A requirement that is complete exactly when its single child is not; every lifecycle call is
 * forwarded to that child, and the child's saved data is nested under CHILD_KEY.
 */
using System.Collections.Generic;
using Loading;
using Util;

namespace GameUtil {
  public class AchievementRequirementNot : AchievementRequirement {
    private const string CHILD_KEY = "CHILD";

    AchievementRequirement req_;

    public AchievementRequirementNot() {}

    /// <summary>
    /// Starts from the base list so the Id field is still loaded, then adds the child requirement.
    /// </summary>
    public static new List<Loadable> GetLoadableParams() {
      List<Loadable> loadables =
          AchievementRequirement.GetLoadableParams();

      loadables.Add(LoadableObject.CreateInstance<AchievementRequirement>(
          "Requirement", SetRequirement));

      return loadables;
    }

    private static void SetRequirement(object target,
        AchievementRequirement requirement) {
      AchievementRequirementNot notReq =
          target as AchievementRequirementNot;
      notReq.req_ = requirement;
    }

    public override bool isComplete() {
      return !req_.isComplete();
    }

    protected override void doInit() {
      req_.init();
    }

    protected override void doOnGameStart() {
      req_.onGameStart();
    }

    protected override void doReset() {
      req_.reset();
    }

    protected override void doSerialize(JsonNode data) {
      data[CHILD_KEY] = req_.serialize();
    }

    /// <summary>
    /// The child's deserialize overwrites its id with the saved one before restoring its own
    /// fields.
    /// </summary>
    protected override void doDeserialize(JsonNode data) {
      JsonNode child = data[CHILD_KEY];
      req_.deserialize(child);
    }
  }
}
