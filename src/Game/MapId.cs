/*
 * Identifies a map by an index and a MapType, and packs both into one integer, index times 100
 * plus the type value. That integer serves as the hash code, the string form and the input to
 * FromString. Equality compares index and type, so two separately built instances with the same
 * pair are equal and hash alike. Tutorial status and tower choice follow from fixed per-type index
 * thresholds.
 */
using System;

namespace Game {

public class MapId : ICloneable {
  /// <summary>
  /// Multiplier that separates the index from the type value in the packed integer; a round trip
  /// through ToString and FromString holds only while every type value stays below 100.
  /// </summary>
  static readonly int INDEX_SHIFT = 100;
  static readonly int LAST_NORMAL_MAP_TUTORIAL_INDEX = 5;
  static readonly int LAST_CHALLENGE_MAP_TUTORIAL_INDEX = 0;
  public static readonly MapId NORMAL_MAP_1 = new MapId(0, MapType.NORMAL);
  public static readonly MapId NORMAL_MAP_2 = new MapId(1, MapType.NORMAL);
  public static readonly MapId NORMAL_MAP_3 = new MapId(2, MapType.NORMAL);
  public static readonly MapId NORMAL_MAP_4 = new MapId(3, MapType.NORMAL);
  public static readonly MapId NORMAL_MAP_5 = new MapId(4, MapType.NORMAL);
  /// <summary>
  /// Normal index 5 is still a tutorial, so NORMAL_MAP_1 to NORMAL_MAP_5 (indices 0 to 4) are
  /// tutorials too.
  /// </summary>
  public static readonly MapId LAST_TUTORIAL_MAP = new MapId(LAST_NORMAL_MAP_TUTORIAL_INDEX, MapType.NORMAL);
  public static readonly MapId LAST_CHALLENGE_TUTORIAL_MAP = new MapId(LAST_CHALLENGE_MAP_TUTORIAL_INDEX, MapType.CHALLENGE);
  public static readonly MapId SURVIVAL_MAP = new MapId(0, MapType.SURVIVAL);

  private int index_;
  private MapType type_;

  internal MapId() { }
  public MapId(int index, MapType type) {
    index_ = index;
    type_ = type;
  }
  /// <summary>
  /// Changing the index or type changes the hash, so an instance must not be changed while it is a
  /// key in a hashed collection.
  /// </summary>
  internal void setIndex(int index) {
    index_ = index;
  }
  public int getIndex() {
    return index_;
  }
  internal void setMapType(MapType type) {
    type_ = type;
  }
  public MapType getMapType() {
    return type_;
  }

  public override int GetHashCode() {
    return (index_ * INDEX_SHIFT + type_.val_).GetHashCode();
  }
  public override bool Equals(Object obj) {
    MapId oMapId = obj as MapId;
    return oMapId != null && oMapId.index_ == index_ && oMapId.type_ == type_;
  }
  public bool isNormal() {
    return type_ == MapType.NORMAL;
  }
  public bool isChallenge() {
    return type_ == MapType.CHALLENGE;
  }
  public bool isSurvival() {
    return type_ == MapType.SURVIVAL;
  }
  /// <summary>
  /// The exact negation of isTutorial: normal maps above index 5, challenge maps above index 0, and
  /// every other type allow it.
  /// </summary>
  public bool canChooseTowers() {
    return (type_ == MapType.NORMAL && index_ > LAST_NORMAL_MAP_TUTORIAL_INDEX) ||
           (type_ == MapType.CHALLENGE && index_ > LAST_CHALLENGE_MAP_TUTORIAL_INDEX) ||
           (type_ != MapType.CHALLENGE && type_ != MapType.NORMAL);
  }
  public bool isTutorial() {
    return (type_ == MapType.NORMAL && index_ <= LAST_NORMAL_MAP_TUTORIAL_INDEX) ||
           (type_ == MapType.CHALLENGE && index_ <= LAST_CHALLENGE_MAP_TUTORIAL_INDEX);
  }
  public Object Clone() {
    return new MapId(index_, type_);
  }
  public override string ToString() {
    return (index_ * INDEX_SHIFT + type_.val_).ToString();
  }

  /// <summary>
  /// Inverts ToString by integer division, e.g. "301" gives index 3 and type value 1; int.Parse
  /// throws on text that is not an integer.
  /// </summary>
  public static MapId FromString(string data) {
    int encodedData = int.Parse(data);
    int index = encodedData / INDEX_SHIFT;
    MapType type = MapType.Typecast(encodedData - index * INDEX_SHIFT);
    return new MapId(index, type);
  }
}

} // end namespace Game
