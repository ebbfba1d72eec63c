/*
 * A 2D curve sampled by parameter, with its approximate length at default or given precision.
 */
using System;

using UnityEngine;

namespace Math {
  public interface ICurve2D {
    Vector2 getValue(float t); // t in range [0.0, 1.0]

    float getApproxLength();
    float getApproxLength(uint precision);
  }
}
