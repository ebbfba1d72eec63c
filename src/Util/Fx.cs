// A timed effect on a target of type T, kept in the target's FxList<T>, which sets target_,
// updates the effect until doneUpdating, then frees it.
using System;
using System.Collections.Generic;

namespace Util {
  public abstract class Fx<T> : ICloneable, IFreeable where T : class {
    protected internal T target_;

    public abstract void update(float elapsedTime);

    public abstract bool doneUpdating();

    /// <summary>
    /// Combines this new effect with the effects already on the target and returns the list to
    /// keep.
    /// </summary>
    public abstract List<Fx<T>> merge(List<Fx<T>> effects);

    public abstract object Clone();

    public abstract void free();
  }
}
