/*
 * An updated object that reports when it is done; FxList frees and drops effects once doneUpdating
 * is true.
 */
namespace Util {
  public interface IUpdatedConditional : IUpdated {
    bool doneUpdating();
  }
}
