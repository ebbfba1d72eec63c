// Small general helpers.
namespace Util {
  public static class UtilFunctions {
    /// <summary>
    /// Exchanges the two variables' values through a temporary copy.
    /// </summary>
    public static void Swap<T>(ref T lhs, ref T rhs) {
      T tmp = lhs;
      lhs = rhs;
      rhs = tmp;
    }
  }
}
