/*
 * Declares the named map sound values; BEEP is the only one.
 */
using UnityEngine;
using Util;

namespace Game
{
  public class MapSoundType : CustomEnum<MapSoundType>
  {
    private MapSoundType(string name) : base(name) { }

    public static readonly MapSoundType BEEP = new MapSoundType("Beep");
  }

}
