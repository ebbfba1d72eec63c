/*
 * Carries a wave index, which is set once when the event is created.
 */
namespace Game
{
  public class EventWaveStart : GameEvent
  {

    private int waveIndex_;

    public EventWaveStart(int waveIndex)
    {
      waveIndex_ = waveIndex;
    }

    public int getWaveIndex()
    {
      return waveIndex_;
    }
  }

}
