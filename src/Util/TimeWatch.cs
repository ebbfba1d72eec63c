// A stopwatch on real (wall-clock) time, in seconds.
using System.Diagnostics;

namespace Util {
  public class TimeWatch {
    private readonly Stopwatch watch_ = new Stopwatch();

    public void start() {
      watch_.Start();
    }

    /// <summary>
    /// Stops the watch and sets it back to zero.
    /// </summary>
    public void reset() {
      watch_.Reset();
    }

    /// <summary>
    /// Seconds counted since start, summed over every start since the last reset.
    /// </summary>
    public double getTimeDelta() {
      return watch_.Elapsed.TotalSeconds;
    }
  }
}
