/*
 * Defines three configuration kinds, Single, Area and Link, as named CustomEnum values; the tower
 * and spawn point configurations pass SINGLE to their base.
 */
using Util;

namespace Game
{
  public class MapObjectConfigurationType : CustomEnum<MapObjectConfigurationType>
  {
    public static readonly MapObjectConfigurationType SINGLE = new MapObjectConfigurationType("Single");
    public static readonly MapObjectConfigurationType AREA = new MapObjectConfigurationType("Area");
    public static readonly MapObjectConfigurationType LINK = new MapObjectConfigurationType("Link");

    public MapObjectConfigurationType(string name)
      : base(name)
    {
    }
  }
}
