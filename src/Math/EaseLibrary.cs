// The named eases: each maps a ratio t (0 to 1) to a value, most from 0 to 1. SMOOTH_START_n is
// t^n, SMOOTH_STOP_n is 1 - (1 - t)^n, SMOOTH_START_STOP_n is the first then the second, halved.
using System;
using UnityEngine;

namespace Math
{
	public static class EaseLibrary
	{
		public static readonly IEase LINEAR = new Ease(t => t);
		// Linear backwards, from 1 to 0.
		public static readonly IEase NEGATIVE = new Ease(t => 1.0f - t);

		public static readonly IEase SMOOTH_START_2 = new Ease(t => SmoothStart(t, 2));
		public static readonly IEase SMOOTH_START_3 = new Ease(t => SmoothStart(t, 3));
		public static readonly IEase SMOOTH_START_4 = new Ease(t => SmoothStart(t, 4));
		public static readonly IEase SMOOTH_START_5 = new Ease(t => SmoothStart(t, 5));
		public static readonly IEase SMOOTH_STOP_2 = new Ease(t => SmoothStop(t, 2));
		public static readonly IEase SMOOTH_STOP_3 = new Ease(t => SmoothStop(t, 3));
		public static readonly IEase SMOOTH_STOP_4 = new Ease(t => SmoothStop(t, 4));
		public static readonly IEase SMOOTH_STOP_5 = new Ease(t => SmoothStop(t, 5));
		public static readonly IEase SMOOTH_START_STOP_2 = new Ease(t => SmoothStartStop(t, 2));
		public static readonly IEase SMOOTH_START_STOP_3 = new Ease(t => SmoothStartStop(t, 3));
		public static readonly IEase SMOOTH_START_STOP_4 = new Ease(t => SmoothStartStop(t, 4));
		public static readonly IEase SMOOTH_START_STOP_5 = new Ease(t => SmoothStartStop(t, 5));

		// The unit circle's quarter between the two angles (degrees, named in the order x grows),
		// moved into the unit square: 270_360 and 180_90 rise from 0 to 1, 180_270 and 90_0 fall.
		public static readonly IEase CIRCULAR_270_360 = new Ease(t => 1.0f - Mathf.Sqrt(1.0f - t * t));
		public static readonly IEase CIRCULAR_180_270 = new Ease(t => 1.0f - Mathf.Sqrt(1.0f - (1.0f - t) * (1.0f - t)));
		public static readonly IEase CIRCULAR_180_90 = new Ease(t => Mathf.Sqrt(1.0f - (1.0f - t) * (1.0f - t)));
		public static readonly IEase CIRCULAR_90_0 = new Ease(t => Mathf.Sqrt(1.0f - t * t));
		// Upper half circle stretched over the square: 0 at both ends, 1 at t = 0.5.
		public static readonly IEase CIRCULAR_HALF = new Ease(t => CircularHalf(t));
		// The half circle shifted by half its width: 1 at both ends, 0 at t = 0.5.
		public static readonly IEase CIRCULAR_HALF_SHIFTED = new Ease(t => CircularHalf(t < 0.5f ? t + 0.5f : t - 0.5f));

		// Swings around 0 with a growing amplitude before ending at 1; SMALL swings less.
		public static readonly IEase ELASTIC_START = new Ease(t => ElasticStart(t, 10.0f));
		public static readonly IEase ELASTIC_START_SMALL = new Ease(t => ElasticStart(t, 20.0f));

		private static float SmoothStart(float t, int power)
		{
			return (float)System.Math.Pow(t, power);
		}

		private static float SmoothStop(float t, int power)
		{
			return 1.0f - (float)System.Math.Pow(1.0f - t, power);
		}

		private static float SmoothStartStop(float t, int power)
		{
			if (t < 0.5f)
			{
				return 0.5f * SmoothStart(2.0f * t, power);
			}
			return 0.5f + 0.5f * SmoothStop(2.0f * t - 1.0f, power);
		}

		private static float CircularHalf(float t)
		{
			float x = 2.0f * t - 1.0f;
			return Mathf.Sqrt(1.0f - x * x);
		}

		// 3.25 turns of a sine whose amplitude grows as 2^(growth * (t - 1)), 1 at t = 1.
		private static float ElasticStart(float t, float growth)
		{
			return Mathf.Sin(6.5f * Mathf.PI * t) * (float)System.Math.Pow(2.0f, growth * (t - 1.0f));
		}

		private class Ease : IEase
		{
			private Func<float, float> func_;

			public Ease(Func<float, float> func)
			{
				func_ = func;
			}

			public float getValue(float ratio)
			{
				return func_(ratio);
			}
		}
	}
}
