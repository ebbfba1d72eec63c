using System;

namespace Util {
  /// <summary>
  /// An updated, cloneable effect list that can be pointed at another target.
  /// </summary>
  internal interface FxList : IUpdated, ICloneable, IFreeable {
    void resetTarget(object target);
  }
}
