using System;
using System.Collections.Generic;

namespace Util {
  /// <summary>
  /// An updated, cloneable effect list that can be pointed at another target.
  /// </summary>
  internal interface FxList : IUpdated, ICloneable, IFreeable {
    void resetTarget(object target);
  }
}

namespace Util {
  /// <summary>
  /// The effects on one target of type T. An applied effect merges itself into the list; an
  /// effect is freed and dropped after the update in which it is done.
  /// </summary>
  internal class FxList<T> : FxList where T : class {
    private T target_;
    private List<Fx<T>> fxs_ = new List<Fx<T>>();

    public FxList(T target) {
      target_ = target;
    }

    public void applyFx(Fx<T> fx) {
      fxs_ = fx.merge(fxs_);
      resetTarget(target_);
    }

    public void update(float elapsedTime) {
      for (int i = 0; i < fxs_.Count;) {
        Fx<T> fx = fxs_[i];
        fx.update(elapsedTime);
        if (fx.doneUpdating()) {
          fx.free();
          fxs_.RemoveAt(i);
        } else {
          ++i;
        }
      }
    }

    public void resetTarget(object target) {
      target_ = target as T;
      foreach (Fx<T> fx in fxs_) {
        fx.target_ = target_;
      }
    }

    /// <summary>
    /// The copy holds clones of the effects, on the same target.
    /// </summary>
    public object Clone() {
      FxList<T> copy = new FxList<T>(target_);
      foreach (Fx<T> fx in fxs_) {
        copy.fxs_.Add(fx.Clone() as Fx<T>);
      }
      copy.resetTarget(target_);
      return copy;
    }

    public void free() {
      fxs_.ClearAndFree();
    }
  }
}
