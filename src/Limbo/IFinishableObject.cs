/*
 * A freeable object that can be finished and asked whether it is.
 */
using Util;

namespace Limbo {
  public interface IFinishableObject : IFreeable {
    bool isFinished();

    void finish();
  }
}
