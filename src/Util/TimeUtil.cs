// Wall-clock time helpers, in seconds.
using System;

namespace Util {
  public static class TimeUtil {
    public const double DAY = 24 * 60 * 60;

    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Seconds since 1970-01-01 UTC, with the fraction.
    /// </summary>
    public static double GetTimestamp() {
      return (DateTime.UtcNow - Epoch).TotalSeconds;
    }

    /// <summary>
    /// Whole hours from a local time until now.
    /// </summary>
    public static long GetHoursSince(DateTime time) {
      return (long)(DateTime.Now - time).TotalHours;
    }

    /// <summary>
    /// Whole seconds from a local time until now.
    /// </summary>
    public static long GetSecondsSince(DateTime time) {
      return (long)(DateTime.Now - time).TotalSeconds;
    }

    /// <summary>
    /// "HH:MM:SS", e.g. 3725 gives "01:02:05".
    /// </summary>
    public static string toHHMMSS(long seconds) {
      return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }
  }
}
