/*
 * Pairs a 2D offset with a wasWeird flag, both set once at construction.
 */
using UnityEngine;

namespace GameUtil
{
  internal class BorderOffsetInfo
  {
    internal Vector2 offset_;
    internal bool wasWeird_;

    public BorderOffsetInfo( Vector2 offset, bool wasWeird )
    {
      offset_ = offset;
      wasWeird_ = wasWeird;
    }
  }
}
