/*
 * Gives each ease function in EaseLibrary a named, listable value, and lets a float be eased with
 * t.ease(type). An EaseType only holds the IEase it was built with, and ease passes its input
 * straight to that function's getValue, without clamping or changing t.
 */
using Math;
using UnityEngine;
using Util;

namespace GameUtil
{
  /// <summary>
  /// Each value pairs a display name with the EaseLibrary function of the same kind, so a new ease
  /// needs a new field here.
  /// </summary>
  public class EaseType : CustomEnum<EaseType>
  {
    public static readonly EaseType LINEAR = new EaseType("Linear", EaseLibrary.LINEAR);
    public static readonly EaseType NEGATIVE = new EaseType("Negative", EaseLibrary.NEGATIVE);
    public static readonly EaseType SMOOTH_START_2 = new EaseType("SmoothStart2", EaseLibrary.SMOOTH_START_2);
    public static readonly EaseType SMOOTH_START_3 = new EaseType("SmoothStart3", EaseLibrary.SMOOTH_START_3);
    public static readonly EaseType SMOOTH_START_4 = new EaseType("SmoothStart4", EaseLibrary.SMOOTH_START_4);
    public static readonly EaseType SMOOTH_START_5 = new EaseType("SmoothStart5", EaseLibrary.SMOOTH_START_5);
    public static readonly EaseType SMOOTH_STOP_2 = new EaseType("SmoothStop2", EaseLibrary.SMOOTH_STOP_2);
    public static readonly EaseType SMOOTH_STOP_3 = new EaseType("SmoothStop3", EaseLibrary.SMOOTH_STOP_3);
    public static readonly EaseType SMOOTH_STOP_4 = new EaseType("SmoothStop4", EaseLibrary.SMOOTH_STOP_4);
    public static readonly EaseType SMOOTH_STOP_5 = new EaseType("SmoothStop5", EaseLibrary.SMOOTH_STOP_5);
    public static readonly EaseType SMOOTH_START_STOP_2 = new EaseType("SmoothStartStop2", EaseLibrary.SMOOTH_START_STOP_2);
    public static readonly EaseType SMOOTH_START_STOP_3 = new EaseType("SmoothStartStop3", EaseLibrary.SMOOTH_START_STOP_3);
    public static readonly EaseType SMOOTH_START_STOP_4 = new EaseType("SmoothStartStop4", EaseLibrary.SMOOTH_START_STOP_4);
    public static readonly EaseType SMOOTH_START_STOP_5 = new EaseType("SmoothStartStop5", EaseLibrary.SMOOTH_START_STOP_5);
    public static readonly EaseType CIRCULAR_270_360 = new EaseType("Circular_270_360", EaseLibrary.CIRCULAR_270_360);
    public static readonly EaseType CIRCULAR_180_270 = new EaseType("Circular_180_270", EaseLibrary.CIRCULAR_180_270);
    public static readonly EaseType CIRCULAR_180_90 = new EaseType("Circular_180_90", EaseLibrary.CIRCULAR_180_90);
    public static readonly EaseType CIRCULAR_90_0 = new EaseType("Circular_90_0", EaseLibrary.CIRCULAR_90_0);
    public static readonly EaseType CIRCULAR_HALF = new EaseType("CircularHalf", EaseLibrary.CIRCULAR_HALF);
    public static readonly EaseType CIRCULAR_HALF_SHIFTED = new EaseType("CircularHalfShifted", EaseLibrary.CIRCULAR_HALF_SHIFTED);
    public static readonly EaseType ELASTIC_START = new EaseType("ElasticStart", EaseLibrary.ELASTIC_START);
    public static readonly EaseType ELASTIC_START_SMALL = new EaseType("ElasticStartSmall", EaseLibrary.ELASTIC_START_SMALL);

    /// <summary>
    /// Internal, so code outside this assembly can choose an ease by name but cannot call the
    /// function directly.
    /// </summary>
    internal readonly IEase easeFunc_;

    private EaseType(string name, IEase easeFunc) : base(name)
    {
      if (name != null)
      {
        easeFunc_ = easeFunc;
      }
    }
  }

  public static class EaseUtil
  {
    /// <summary>
    /// getValue receives t unchanged, so whatever range it accepts applies here too; a null type
    /// throws NullReferenceException.
    /// </summary>
    public static float ease(this float t, EaseType type)
    {
      return type.easeFunc_.getValue(t);
    }
  }
}
