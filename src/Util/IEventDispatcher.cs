/*
 * A freeable source that adds and removes listeners taking a T and a bool.
 */
using System;

using Game;

namespace Util {
  public interface IEventDispatcher<T> : IFreeable {

    void addEventListener(System.Action<T, bool> listener);
    void removeEventListener(System.Action<T, bool> listener);

  }
}
