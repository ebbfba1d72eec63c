/*
 * Maps a ratio to an eased float value.
 */
using System;

namespace Math {
  public interface IEase {
    float getValue(float ratio);
  }
}
