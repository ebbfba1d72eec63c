/*
 * Declares hooks for work before serialization and after deserialization.
 */
namespace Util.Serialization {
  public interface IAssistedSerializable {
    void preSerialize();
    void postDeserialize();
  }
}
