/*
 * Two-value enum saying whether an achievement's progress spans all games or is reset at each new
 * game.
 */
using Util;

namespace GameUtil {
  public class AchievementScope : CustomEnum<AchievementScope> {
    public static readonly AchievementScope GLOBAL =
        new AchievementScope("Global");

    public static readonly AchievementScope GAME =
        new AchievementScope("Game");

    private AchievementScope(string name) : base(name) {}
  }
}
