/*
 * Carries a single tower type, which is set once when the event is built.
 */
using UnityEngine;

namespace Game
{
  public class EventTowerSelect : GameEvent
  {
    private TowerType type_;

    public EventTowerSelect(TowerType type)
    {
      type_ = type;
    }

    public TowerType getType()
    {
      return type_;
    }
  }

}
