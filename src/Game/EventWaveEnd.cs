/*
 * Carries the index of a wave, which is set once when the event is created.
 */
namespace Game
{
  public class EventWaveEnd : GameEvent
  {

    private int waveIndex_;

    public EventWaveEnd(int waveIndex)
    {
      waveIndex_ = waveIndex;
    }

    public int getWaveIndex()
    {
      return waveIndex_;
    }
  }

}
