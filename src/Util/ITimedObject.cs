/*
 * A conditionally updated object that reports its remaining time.
 */
namespace Util {
  public interface ITimedObject : IUpdatedConditional {
    float getTimeLeft();
  }
}
