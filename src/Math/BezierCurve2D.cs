/*
 * Quadratic Bezier curve through one control point, whose constructor precomputes the two edge
 * vectors that getValue uses; Clone rebuilds it from the stored points.
 */
using System;
using UnityEngine;

using Math;

namespace Math
{
	// 2次元座標系のベジェ曲線を表すクラス。
	// 始点と終点と制御点1つからなる 2次曲線です。
	// 3次にするには3次用クラスを用意して下さい。
	public class BezierCurve2D : Curve2D, ICloneable
	{
		private Vector2 ctrl_;
		private Vector2 startToCtrl1_;
		private Vector2 ctrl1ToEnd_;
		
		public BezierCurve2D(
			Vector2 start,
			Vector2 ctrl,
			Vector2 end) :
		
		base (start, end)
		{
			ctrl_ = ctrl;

			// 前計算されると便利なので計算しとく。
			startToCtrl1_ = ctrl - start;
			ctrl1ToEnd_ = end - ctrl;
		}

		public override Vector2 getValue(float t)
		{
			t = Mathf.Clamp(t, 0.0f, 1.0f);
			
			float tt = MathUtil.Square(t);

						
			// This regroups (1-t)²·start + 2t(1-t)·ctrl + t²·end onto the edge vectors; t 1 gives
			// start_ + (ctrl - start) + (end - ctrl) = end_.
			Vector2 ret = start_ + startToCtrl1_ * (t + t - tt) + ctrl1ToEnd_ * tt;
			
			return ret;
		}
		
		public object Clone()
		{
			return new BezierCurve2D(start_, ctrl_, end_);
		}
	}
}
