/*
 * Wraps one float time value, which is fixed when the event is created.
 */
namespace Game
{
  public class EventTime : GameEvent
  {
    private float time_;

    public EventTime(float time)
    {
      time_ = time;
    }

    public float getTime()
    {
      return time_;
    }
  }

}
