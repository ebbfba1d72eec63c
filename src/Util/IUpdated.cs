using Util;

namespace Util {
  // Must implement Free() by itself
  public interface IUpdated : IFreeable {
    /// <summary>
    /// Elapsed time is passed in by the caller on each update.
    /// </summary>
    void update(float elapsedTime);
  }
}
