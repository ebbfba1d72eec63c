/*
 * Runs the in-game console as a singleton engine state that ticks sound and input each frame and
 * draws nothing of its own. Entering routes input to the CONSOLE group and registers a tilde-press
 * handler. That handler only raises a flag, and the next update pops this state off the engine
 * stack. Pausing and resuming clear and restore the input group, while exit also unregisters the
 * handler.
 */
using UnityEngine;

using Glitch;
using Gfx;
using Input;
using Math;
using Scene;
using Sound;
using Util;

namespace Game {
public class ConsoleState : EngineState {
  
  public static readonly ConsoleState Instance = new ConsoleState();

  private ConsoleState() {}

  #region State

  protected override void enter() {
    InputMgr.Instance.setInputActionListenerGroup(InputGroup.CONSOLE);
    InputMgr.Instance.addInputActionListener(
                                             InputAction.TILDE,
                                             InputState.PRESSED, 
                                             InputGroup.CONSOLE.flag_, 
                                             onToggleConsole);
  }

  private bool toggleConsole_;
  
  /// <summary>
  /// Only raises the flag and returns true. The actual pop waits for update, which runs after
  /// InputMgr.update has finished dispatching.
  /// </summary>
  private bool onToggleConsole(InputAction action, InputState state) {
    toggleConsole_ = true;
    return true;
  }

  protected override void exit() {
    InputMgr.Instance.setInputActionListenerGroup(null);
    InputMgr.Instance.removeInputActionListener(
                                                InputAction.TILDE,
                                                InputState.PRESSED, 
                                                InputGroup.CONSOLE.flag_, 
                                                onToggleConsole);
  }

  public override void update(float elapsedTime) {
    SoundMgr.Instance.update(elapsedTime);
    InputMgr.Instance.update(elapsedTime);
    if (toggleConsole_) {
      toggleConsole_ = false;
      Engine.Instance.popState();
    }
  }

  public override void updateGraphics(float elapsedTime) {}

  protected override void resume() {
    InputMgr.Instance.setInputActionListenerGroup(InputGroup.CONSOLE);
  }

  protected override void pause() {
    InputMgr.Instance.setInputActionListenerGroup(null);
  }
  #endregion
  
}
}
