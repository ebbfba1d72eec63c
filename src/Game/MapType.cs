/*
 * Defines four MapType values as static instances; the private constructor stops others being
 * created outside this class.
 */
namespace Game {
  public class MapType : Util.CustomEnum<MapType> {
    private MapType(string name) : base(name) { }

    public static readonly MapType NORMAL = new MapType("Normal");
    public static readonly MapType CHALLENGE = new MapType("Challenge");
    public static readonly MapType SURVIVAL = new MapType("Survival");
    public static readonly MapType TEST = new MapType("Test");
  }
}
