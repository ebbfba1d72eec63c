/*
 * Adds and removes death callbacks that take a T and a bool.
 */
using System;

namespace Util {
  public interface IKillable<T> where T : IKillable<T> {
    void addDeathListener(Action<T, bool> callback);
    void removeDeathListener(Action<T, bool> callback);
  }
}
