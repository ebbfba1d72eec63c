/*
 * Base for achievement conditions: the non-virtual entry points delegate to protected do* hooks
 * that subclasses implement, which lets composite requirements forward lifecycle calls to their
 * children. The id is loaded through SetId and used by Achievement as the key for this
 * requirement's saved data.
 */
using System.Collections.Generic;
using Game;
using Loading;
using Util;

namespace GameUtil {
  public abstract class AchievementRequirement {
    private static readonly string ID_KEY = "ID";

    string id_;

    public AchievementRequirement() {}

    public static List<Loadable> GetLoadableParams() {
      List<Loadable> loadables = new List<Loadable>();

      loadables.Add(LoadableString.CreateInstance("Id", string.Empty, SetId));

      return loadables;
    }

    private static void SetId(object target, string id) {
      AchievementRequirement req = target as AchievementRequirement;
      req.id_ = id;
    }

    public string getId() {
      return id_;
    }

    internal void init() {
      doInit();
    }

    internal void onGameStart() {
      doOnGameStart();
    }

    internal void reset() {
      doReset();
    }

    /// <summary>
    /// The id is written under ID_KEY before subclass fields, and deserialize restores it from the
    /// same key before calling the subclass.
    /// </summary>
    internal JsonNode serialize() {
      JsonNode data = Json.Create();
      data[ID_KEY] = id_;

      doSerialize(data);

      return data;
    }

    internal void deserialize(JsonNode data) {
      id_ = data[ID_KEY];
      doDeserialize(data);
    }

    public abstract bool isComplete();

    protected abstract void doInit();

    protected abstract void doOnGameStart();

    protected abstract void doReset();

    protected abstract void doSerialize(JsonNode data);

    protected abstract void doDeserialize(JsonNode data);
  }
}
