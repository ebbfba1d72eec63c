// Keeps the debug messages of the run and prints each one to the log.
using System.Collections.Generic;
using UnityEngine;

namespace Util {
  public class DebugConsole {
    public static readonly DebugConsole Instance = new DebugConsole();

    private readonly List<string> messages_ = new List<string>();

    private DebugConsole() { }

    public void AddMessage(string message) {
      messages_.Add(message);
      Debug.Log(message);
    }
  }
}
