/*
 * Signals that spawning starts, and it holds no data beyond its type.
 */
namespace Game
{
  public class EventStartSpawning : GameEvent
  {
    public EventStartSpawning()
    {
    }
  }

}
