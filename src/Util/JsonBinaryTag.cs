/*
 * Tags for binary JSON nodes: array, class, plain value and typed values, numbered from one.
 */
using System;

namespace Util {
  public enum JsonBinaryTag {
    Array       = 1,
    Class       = 2,
    Value       = 3,
    IntValue    = 4,
    DoubleValue = 5,
    BoolValue   = 6,
    FloatValue  = 7,
    UIntValue   = 8,
  }
}
