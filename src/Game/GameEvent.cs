/*
 * Stateless base class, where each event's meaning comes only from its concrete subclass.
 */
namespace Game
{
  public class GameEvent
  {

    public GameEvent()
    {
    }

  }

}
