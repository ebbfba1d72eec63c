/*
 * A freeable object that is advanced by update with elapsed time.
 */
using Util;

namespace Game {
  public interface ISelector : IFreeable {
    void update(float elapsedTime);
  }
}
