/*
 * Declares free, which many interfaces here extend to release objects.
 */
namespace Util {
  public interface IFreeable {
    void free();
  }
}
