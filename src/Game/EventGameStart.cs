/*
 * Signals a game start, and it carries no data, so its type alone is the message.
 */
namespace Game
{
  public class EventGameStart : GameEvent
  {

    public EventGameStart()
    {
    }

  }

}
