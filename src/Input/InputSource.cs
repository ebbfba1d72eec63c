/*
 * Supplies per-key states, decays and updates them, and exports or imports a log string.
 */
namespace Input {
  internal interface InputSource {
    InputState getKeyState(int keyCode);
    void decayKeyStates();
    void update();

    string exportLog();
    void importLog(string log);
  }
}
