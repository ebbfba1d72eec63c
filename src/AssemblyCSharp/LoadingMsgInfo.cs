/*
 * Bundles a message's text and MsgType with a Range of delays; the two-argument constructor uses
 * DEFAULT_DELAY, one of four preset ranges that grow from TINY to LARGE.
 */
using UnityEngine;
using System;

using Game;
using Math;
using Range = Math.Range;

namespace AssemblyCSharp {
  public class LoadingMsgInfo {

    public static readonly Range TINY_DELAY  = new Range(0.3f,  0.45f);
    public static readonly Range SMALL_DELAY = new Range(0.65f, 0.9f);
    public static readonly Range DEFAULT_DELAY    = new Range(0.9f,  1.25f);
    public static readonly Range LARGE_DELAY    = new Range(1.25f, 1.75f);

    internal string text_;
    internal MsgType type_;
    internal Range delay_;

    public LoadingMsgInfo(MsgType type, string text)
    	: this(type, text, DEFAULT_DELAY) {}

    public LoadingMsgInfo(MsgType type, string text, Range delay) {
      text_ = text;
      type_ = type;
      delay_ = delay;
    }
  }

}
