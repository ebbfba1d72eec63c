/*
 * Interpolates from start to end with separate easing on each axis; the shorter constructor uses
 * EaseLibrary.LINEAR for X.
 */
using System;
using UnityEngine;

using Math;

namespace Math
{
	// イージングによる値の補間を行う線を定義するクラス。
	public class EaseCurve2D : Curve2D
	{
		private IEase easeFuncX_;
		private IEase easeFuncY_;
		
		private Vector2 diff_;
		
		public EaseCurve2D(
			Vector2 startPos,
			Vector2 endPos,

			IEase easeFuncY)
					
			: this(startPos, endPos, EaseLibrary.LINEAR, easeFuncY)
		{
		}
		
		
		// 各パラメータを代入するだけ。
		// @param easeFuncY イージングなどの曲線生成オブジェクト
		public EaseCurve2D(
			Vector2 start,
			Vector2 end,

			IEase easeFuncX,
			IEase easeFuncY) 
					
		: base(start, end)
		{
		
			this.diff_ = end - start;

			this.easeFuncX_ = easeFuncX;
			this.easeFuncY_ = easeFuncY;
		}

		public override Vector2 getValue(float t)
		{
			// Each component of end - start is scaled by its own ease value at t; t is not clamped
			// here, and ease values of 0 and 1 give start_ and end_.
			Vector2 val = start_ + new Vector2(diff_.x * easeFuncX_.getValue(t), diff_.y * easeFuncY_.getValue(t));
			return val;
		}
	}
}
