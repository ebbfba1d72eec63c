/*
 * A timed object that can take further timed objects through add.
 */
namespace Util {
  public interface ITimelineObject : ITimedObject {
    void add(ITimedObject obj);
  }
}
