/*
 * Pairs a tower type with a 2D position. The constructor sets both once, and getters expose them
 * read-only.
 */
using UnityEngine;

namespace Game
{
  public class EventTower : GameEvent
  {
    private TowerType type_;
    private Vector2 pos_;

    public EventTower(TowerType type, Vector2 pos)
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
