/*
 * A tower type and a 2D position, both set in the constructor and read through getters.
 */
using UnityEngine;

namespace Game
{
  public class EventTowerSell : GameEvent
  {
    private TowerType type_;
    private Vector2 pos_;

    public EventTowerSell(TowerType type, Vector2 pos)
    {
      pos_ = pos;
      type_ = type;
    }

    public Vector2 getPosition()
    {
      return pos_;
    }

    public TowerType getType()
    {
      return type_;
    }
  }

}
