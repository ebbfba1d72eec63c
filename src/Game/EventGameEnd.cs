/*
 * Immutable record of how a game ended: whether it was won, the second-star, third-star and
 * shield-star flags, whether the score is a highscore, the score itself and minerals left. The
 * constructor sets every value once, and getters only read them.
 */
namespace Game
{
  public class EventGameEnd : GameEvent
  {

    private bool won_;
    private bool star2_;
    private bool star3_;
    private bool shieldStar_;
    private bool isHighscore_;
    private int score_;
    /// <summary>
    /// Unsigned, so the minerals-left count can never be negative.
    /// </summary>
    private uint mineralsLeft_;

    public EventGameEnd(bool won, bool star2, bool star3, bool shieldStar, bool isHighscore, int score, uint mineralsLeft)
    {
      won_ = won;
      star2_ = star2;
      star3_ = star3;
      shieldStar_ = shieldStar;
      isHighscore_ = isHighscore;
      score_ = score;
      mineralsLeft_ = mineralsLeft;
    }

    public bool hasWon()
    {
      return won_;
    }

    public bool hasStar2()
    {
      return star2_;
    }

    public bool hasStar3()
    {
      return star3_;
    }

    public bool hasShieldStar()
    {
      return shieldStar_;
    }

    public bool isHighscore()
    {
      return isHighscore_;
    }

    public int getScore()
    {
      return score_;
    }

    public uint getMineralsLeft()
    {
      return mineralsLeft_;
    }

  }

}
