/*
 * Cubic Bezier curve with precomputed difference vectors, plus a nearest-point search on it. Both
 * getClosestPoint overloads sample t coarsely, narrow the t range around the best samples over
 * several rounds, and finish with getClosestPointInRange, a bisection on the slope of the squared
 * distance. The second overload tracks several candidates at once through CurveTimeInfo samples
 * and CurveRange windows. getValue clamps t, while getTangent does not.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Math;

namespace Math
{
	// 曲線上の t 値と、その点までの距離の二乗、分割幅を保持する構造体。
	public struct CurveTimeInfo
	{
		public float t_;
		public float sqrDist_;
		public float divisionSize_;
		
		public CurveTimeInfo(float t, float sqrDist, float divisionSize)
		{
			t_ = t;
			sqrDist_ = sqrDist;
			divisionSize_ = divisionSize;
		}
		
		
		
		/// <summary>
		/// Fills unused candidate slots: any real sample beats float.MaxValue, and a division size
		/// of 1 around t 0 becomes the whole range [0, 1].
		/// </summary>
		public static readonly CurveTimeInfo DEFAULT = new CurveTimeInfo(0.0f, float.MaxValue, 1.0f);
		
	}
	
	// 曲線の範囲及びその細分化の大きさを表す構造体。
	public struct CurveRange
	{
		// これはベジェ曲線のt値です。
		public float start_;
		

		public float subdivisionSize_;
		
		public CurveRange(float startTime, float endTime, int subdivisions)
		{
			this.start_ = startTime;
			// Only the start and the step are kept; samples at start_ + j·subdivisionSize_ for j
			// from 0 to subdivisions reach endTime, so (0, 1, 10) gives steps of 0.1.
			subdivisionSize_ = (endTime - startTime) / subdivisions;
		}
		
	}
	
	// 2次元座標系のベジェ曲線を表すクラス。
	// 始点と終点と制御点2つからなる 3次曲線です。
	public class BezierCurve2DCubic : Curve2D, ICloneable
	{
		private Vector2 ctrl1_;
		private Vector2 ctrl2_;
		
		private Vector2 startToCtrl1_;
		private Vector2 ctrl1ToCtrl2_;
		private Vector2 ctrl2ToEnd_;
	
		// 定数計算の計算量削減。
		private Vector2 startToEnd_;

		public BezierCurve2DCubic(
			Vector2 start,
			Vector2 ctrl1,
			Vector2 ctrl2,
			Vector2 end) :
		
		base (start, end)
		{
			this.ctrl1_ = ctrl1;
			this.ctrl2_ = ctrl2;

			// 前計算されると便利なので計算しとく。
			this.startToCtrl1_ = ctrl1 - start;
			this.ctrl1ToCtrl2_ = ctrl2 - ctrl1;
			this.ctrl2ToEnd_ = end - ctrl2;
			
			this.startToEnd_ = end - start;
		}

		public override Vector2 getValue(float t)
		{
			t = Mathf.Clamp(t, 0.0f, 1.0f);

			float invT = 1 - t;
			float tt = MathUtil.Square(t);
			float ttt = t * tt;


			// Bernstein form regrouped as start + t³(end - start) + 3t(1-t)(ctrl1 - start) +
			// 3t²(1-t)(ctrl2 - ctrl1).
			Vector2 ret =
				start_
				+	(ttt) * startToEnd_
				+ 	(3 * t * invT)* startToCtrl1_
				+	(3 * tt * invT)* ctrl1ToCtrl2_
				;
						
			return ret;
		}

		// 点とベジェ曲線の最短距離を求めます。
		// 
		// ------------------------------------------------
		// subdivisions, recursions, subdivisionDivider は
		// 推定分割数と再帰回数、それと分割数を次の段階でどれくらい減らすかを表します。
		
		// recursions とは現存の subdivisions から何階層下まで分割するかを表し、
		// subdivisionDivider とは現存の subdivisions の何分の1ぐらいの量になるかという
		// 直接の係わり合いは無い階層ごとの分割数低減率です。
		// いちいち計算すると重い場合は subdivisionDivider 階層ごとの分割数低減率は 1 推奨です。
		public Vector2 getClosestPoint(Vector2 point, int subdivisions = 10, int recursions = 10, int subdivisionDivider = 1)
		{
			float tVal = 0;
			// The search starts from t 0, so the start point wins if no later sample is nearer;
			// later rounds sample j from 1 to subdivisions only, so the window start is never
			// resampled.
			float dist = Vector2Util.DistSqrd(start_, point);
			
			float startVal = 0;
			float endVal = 0;
			float division = 1.0f /subdivisions;
			for (int i = 0; i < recursions; i++)
			{
				for (int j = 1; j <= subdivisions; j++)
				{
					float k = startVal + j * division;
					Vector2 pv = getValue(k);
					float d = Vector2Util.DistSqrd(point, pv);
					if (d < dist)
					{
						dist = d;
						tVal = k;
					}
				}
				
				// Integer division with a floor of 4 samples; a subdivisionDivider of 0 throws
				// DivideByZeroException.
				subdivisions = Mathf.Max(4, subdivisions / subdivisionDivider);
				
				// 開始地点と終端は tVal周りの 値 division の差だけに切り詰める
				startVal = Mathf.Max(0, tVal - division);
				endVal = Mathf.Min(1, tVal + division);
				// The new step spans the narrowed window: with 10 samples and a best t of 0.3, the
				// window is [0.2, 0.4] and the step is 0.02.
				division = (endVal - startVal) / subdivisions;
			}
		
			return getClosestPointInRange(point, startVal, endVal);
		}


		// 
		// 点とベジェ曲線の最短距離を求めます。
		// 
		// ------------------------------------------------
		// subdivisions, recursions, subdivisionDivider は
		//
		// 推定分割数と再帰回数、それと分割数を次の段階でどれくらい減らすかを表します。
		//
		// recursions とは現存の subdivisions から何階層下まで分割するかを表し、
		// 
		// subdivisionDivider とは現存の subdivisions の何分の1ぐらいの量になるかという
		//
		// 直接の係わり合いは無い階層ごとの分割数低減係数です。
		// いちいち計算すると重い場合は subdivisionDivider は 1 推奨です。
		//
		// ------------------------------------------------
		//
		// bestOfToKeep は，各段階で保持する最近傍候補の数です。
		// あまり大きいと time的に重くなり，小さいと大局探索しなくなります．
		public Vector2 getClosestPoint(Vector2 point, int subdivisions = 10, int recursions = 10, int subdivisionDivider = 1, int bestOfToKeep = 5)
		{
			// t == 0 で最近傍でも良いようにデフォ構成しておく。
			var bestTimeList = new List<CurveTimeInfo>();
			for (int i = 0; i < bestOfToKeep; ++i)
			{
				bestTimeList.Add(CurveTimeInfo.DEFAULT);
			}

			var subdivisionRangeList = new List<CurveRange>();
			
			var nextSubdivisionRangeList = new List<CurveRange>();

			// 初っ端は全範囲を等分割する。
			nextSubdivisionRangeList.Add(new CurveRange(0.0f, 1.0f, subdivisions));

			for (int i = 0; i < recursions; i++)
			{
				
				foreach (var subdivisionRange in nextSubdivisionRangeList)
				{
					// 1つ前の段階で最近傍と推定したt値の左右で余分に比較するため、subdivisions +1 とする。
				
					for (int j = 0; j <= subdivisions; j++)
					{
						float t = subdivisionRange.start_ + j * subdivisionRange.subdivisionSize_;
						Vector2 pv = getValue(t);
						CurveTimeInfo timeInfo = new CurveTimeInfo(t, Vector2Util.DistSqrd(point, pv), subdivisionRange.subdivisionSize_);

						// 最も近い時点を現在の近似状態で予測。
						for (int k = 0; k < bestOfToKeep; ++k)
						{
							// Sorted insertion keeps the list nearest first, and a displaced entry
							// carries on down the list: inserting 3 into [1, 4, 9] swaps at 4 and
							// then at 9, giving [1, 3, 4] and dropping 9.
							if (timeInfo.sqrDist_ <= bestTimeList[k].sqrDist_)
							{
								var tmp = bestTimeList[k];
								bestTimeList[k] = timeInfo;
								timeInfo = tmp;
							}
						}
						
					}
				}

				// 細分化数を次の段階で減らしてみる。
				subdivisions = Mathf.Max(4, subdivisions / subdivisionDivider);

				// 次の段階で調べる範囲を再計算する。
				subdivisionRangeList.Clear();
				foreach (var timeInfo in bestTimeList)
				{
	             	subdivisionRangeList.Add(
						new CurveRange(
							Mathf.Max(0, timeInfo.t_ - timeInfo.divisionSize_),		// 1つ前段階で最近傍と推定したtの前後で使った「分割時間」だけ、次の段階のt範囲は前後左右に広げる。
							Mathf.Min(1, timeInfo.t_ + timeInfo.divisionSize_),
							subdivisions));
				}
				
				// The list is reset in every round except the last, so the final round's
				// candidates survive for the finishing step below.
				if (i < recursions - 1)
				{
					for(int j = 0; j < bestOfToKeep; ++j)
					{
            	        bestTimeList[j] = CurveTimeInfo.DEFAULT;
					}
				}
				
				// 必要最小限だけの細分化した距離範囲を残り繰り返すようにする。
				var tmpList = nextSubdivisionRangeList;
				nextSubdivisionRangeList = subdivisionRangeList;
				subdivisionRangeList = tmpList;
			}

			// ちゃんとした最短距離を求める。
			Vector2 retMinPt = new Vector2();
			float retMinSqrd = float.MaxValue;
			foreach (var bestTime in bestTimeList)
			{
				// Each candidate gets its own bisection within one step of its t, and the nearest
				// of those results is returned.
				Vector2 pv = getClosestPointInRange(point, Mathf.Max(0, bestTime.t_ - bestTime.divisionSize_), Mathf.Min(1, bestTime.t_ + bestTime.divisionSize_));
				
				var dist = Vector2Util.DistSqrd(pv, point);
				if (dist < retMinSqrd)
				{
					retMinSqrd = dist;
					retMinPt = pv;
				}
			}
			

			return retMinPt;
		}
		
		private Vector2 getClosestPointInRange(Vector2 point, float start, float end)
		{
			// A width of 1 falls below 1e-8 after 27 halvings; LOOP_LIMIT caps the count at 50 in
			// case float rounding stops the width from shrinking.
			const int LOOP_LIMIT = 50;

			int loopCount = 0;
			float evalPt = (start + end) * 0.5f;	// 二分探索の初期値。
			// Bisects on the sign of the distance slope, comparing squared distances just left and
			// right of the midpoint; this assumes a single minimum in [start, end].
			while (end - start > 0.00000001f/* 1e-08f */ && loopCount < LOOP_LIMIT)
			{
				++loopCount;
				evalPt = (end + start) * 0.5f;
				const float d = 0.00000001f/* 1e-08f */;
				float dif = Vector2Util.DistSqrd(getValue(evalPt - d), point) - Vector2Util.DistSqrd(getValue(evalPt + d), point);
				// If the left side is nearer, the minimum lies left of evalPt; a difference of
				// exactly zero moves start up.
				if (dif < 0)
				{
					end = evalPt;
				}
				else
				{
					start = evalPt;
				}
            }
			
			return getValue(evalPt);
		}

		public Vector2 getTangent(float t)
		{
			// Derivative of the curve; it is not normalized, and t is not clamped, so values
			// outside [0, 1] extrapolate the polynomial.
			float invT = 1 - t;
			
			Vector2 vec =
				(3 * MathUtil.Square(invT)) * startToCtrl1_			// start * 3
			+	(6 * invT * t) * ctrl1ToCtrl2_						// ctrl1 * 6
			+	(3 * MathUtil.Square(t)) * ctrl2ToEnd_				// ctrl2 * 3
			;
			return vec;
		}
		
		public object Clone()
		{
			return new BezierCurve2DCubic(start_, ctrl1_, ctrl2_, end_);
		}
	}
}
