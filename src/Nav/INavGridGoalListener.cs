/*
 * Gets told when a goal on a given layer is added or removed.
 */
namespace Nav {
  public interface INavGridGoalListener {
    void onGoalRemoved(int goalLayer);
    void onGoalAdded(int goalLayer);
  }
}
