// Prints the debug messages of the run to the log.
using UnityEngine;

namespace Util {
  public class DebugConsole {
    public static readonly DebugConsole Instance = new DebugConsole();

    private DebugConsole() { }

    public void AddMessage(string message) {
      Debug.Log(message);
    }
  }
}
