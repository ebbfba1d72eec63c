/*
 * Carries how much time was skipped, as a float that is fixed at construction.
 */
namespace Game
{
  public class EventWaveSkip : GameEvent
  {

    private float timeSkipped_;

    public EventWaveSkip(float timeSkipped)
    {
      timeSkipped_ = timeSkipped;
    }

    public float getTimeSkipped()
    {
      return timeSkipped_;
    }
  }

}
