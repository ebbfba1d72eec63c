/*
 * Creates and takes back instances of a freeable class type T.
 */
using Util;

namespace Util {
  public interface Pool<T> where T : class, IFreeable {
    T create();
    void free(T instance);
  }
}
