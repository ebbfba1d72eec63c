// Comparison functions for List.Sort.
using System.Collections.Generic;
using Math;

namespace Util {
  public static class CompareFunctions {
    /// <summary>
    /// A coin flip, so sorting with it shuffles; an item compared with itself is equal.
    /// </summary>
    public static int Randomize<T>(T lhs, T rhs) {
      if (EqualityComparer<T>.Default.Equals(lhs, rhs)) {
        return 0;
      }
      return RandomMgr.Instance.randBoolean() ? -1 : 1;
    }

    public static int CompareNumbers(float lhs, float rhs) {
      return lhs.CompareTo(rhs);
    }

    public static int CompareString(string lhs, string rhs) {
      return string.Compare(lhs, rhs);
    }
  }
}
