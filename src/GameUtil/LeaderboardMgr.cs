/*
 * A single shared leaderboard manager that rounds a rank fraction up to a coarse bucket for
 * display, along with the set of leaderboard names.
 */
using Util;

namespace GameUtil
{
  public class LeaderboardMgr : BaseLeaderboardMgr<LeaderboardType>
  {
    public static readonly LeaderboardMgr Instance_ = new LeaderboardMgr();

    private LeaderboardMgr() { }

    /// <summary>
    /// Returns the smallest bucket strictly above rank: 0.03 gives 0.05, exactly 0.01 gives 0.025,
    /// and any negative rank or rank of 0.5 or more gives 1.
    /// </summary>
    public float getRelatableRankPercentage(float rank)
    {
      if (rank < 0)
      {
        return 1f;
      }
      else if (rank < 0.01f)
      {
        return 0.01f;
      }
      else if (rank < 0.025f)
      {
        return 0.025f;
      }
      else if (rank < 0.05f)
      {
        return 0.05f;
      }
      else if (rank < 0.1f)
      {
        return 0.1f;
      }
      else if (rank < 0.25f)
      {
        return 0.25f;
      }
      else if (rank < 0.5f)
      {
        return 0.5f;
      }
      else
      {
        return 1f;
      }
    }
  }

  public class LeaderboardType : BaseLeaderboardType<LeaderboardType>
  {
    public static LeaderboardType SURVIVAL_01 = new LeaderboardType("Survival_01");
    
    private LeaderboardType(string name) : base(name)
    {
    }
  }
}
