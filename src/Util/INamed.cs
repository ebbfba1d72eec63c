/*
 * Exposes a name string through getName.
 */
namespace Util {
  public interface INamed {
    string getName();
  }
}
