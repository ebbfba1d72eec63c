/*
 * A conditionally updated, freeable UI object that accepts fake hovers and can be closed.
 */
using Util;

namespace Game {
  public interface IUIUpdatedConditional :
    IUpdatedConditional, IUpdated, IFreeable, IUIHoverListener {
    void close();
  }
}
