/*
 * Reports shield damage and carries a shields-left count that is fixed when the event is built.
 */
namespace Game
{
  public class EventShieldDamage : GameEvent
  {
    private int shieldsLeft_;

    public EventShieldDamage(int shieldsLeft)
    {
      shieldsLeft_ = shieldsLeft;
    }

    public int getShieldsLeft()
    {
      return shieldsLeft_;
    }

  }

}
