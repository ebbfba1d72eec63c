using Util;
using UnityEngine;

namespace Game {
  /// <summary>
  /// Follows a trackable target and must be freed when no longer needed.
  /// </summary>
  public interface ITracker : IFreeable {
    /* Returns the next ITracker that can be used to find the
     * currently tracked ITrackable object.
     */
    ITracker getTracker();
    Vector2 getTargetPos();
    bool isTracking(ITrackable tgt);
    bool isTrackingSame(ITracker o);
  }
}
