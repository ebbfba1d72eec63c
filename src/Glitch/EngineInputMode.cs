/*
 * Names the two input modes: mouse and touch.
 */
namespace Glitch {
  public enum EngineInputMode {
    MOUSE, TOUCH
  }
}
