// Life cycle of an ActionDrivenObject.
namespace Util {
  public enum ActionState {
    NOT_STARTED,
    STARTED,
    FINISHED,
  }
}
