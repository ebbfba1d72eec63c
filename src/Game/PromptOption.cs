/*
 * Pairs a prompt option's label with the action that runs when that option is chosen.
 */
using Collision;
using Gfx;
using Input;
using Math;
using Scene;
using Sound;
using Util;
using System;
using UnityEngine;

namespace Game {
  public class PromptOption {
    internal string name_;
    internal Action callback_;

    public PromptOption(string name, Action callback) {
      name_ = name;
      callback_ = callback;
    }
  }
}
