/*
 * Reads stat values by StatType, optionally from a given base value, and takes snapshots.
 */
namespace Game {
  public interface IStat {
    float getValue(StatType type);
    float getValue(StatType type, float baseValue);
    StatSnapshot getSnapshot();
  }
}
