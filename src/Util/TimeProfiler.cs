// Named times, in seconds, reported as text lines.
using System.Collections.Generic;

namespace Util {
  public class TimeProfiler {
    public static readonly TimeProfiler Instance = new TimeProfiler();

    private readonly Dictionary<string, float> times_ = new Dictionary<string, float>();

    private TimeProfiler() { }

    /// <summary>
    /// 0 for a name that has no time.
    /// </summary>
    public float getTime(string name) {
      float time;
      times_.TryGetValue(name, out time);
      return time;
    }

    /// <summary>
    /// One "name: seconds" line per time.
    /// </summary>
    public List<string> ToStrings() {
      List<string> lines = new List<string>();
      foreach (KeyValuePair<string, float> pair in times_) {
        lines.Add(pair.Key + ": " + pair.Value + "s");
      }
      return lines;
    }
  }
}
