/*
 * Separating-axis collision tests between circles, convex polygons, rays, triangles and points,
 * where every span is a Vector2 holding the minimum in x and the maximum in y. The check methods
 * project both shapes onto each candidate axis and return false at the first axis where the spans
 * do not overlap, so the order of the axes changes speed but not the answer. The overlap methods
 * compute the overlap on every axis and keep the smallest, writing that axis into outAxis. They
 * never test for separation, so a negative result means the shapes are apart on that axis. Shape
 * classes such as CollisionCircle reach these through their collidesWithX and getOverlapWithX
 * overrides and pass themselves as lhs.
 */
using System;
using Math;
using UnityEngine;

namespace Collision{ 
	public static class CollisionAlgorithms{

        /// <summary>
        /// Equal endpoints count as overlapping, so shapes that only touch are reported as
        /// colliding. Example: (0,2) and (2,5) give neither 0 &gt; 5 nor 2 &gt; 2, so the result is
        /// false.
        /// </summary>
        public static bool seperated(Vector2 spanA, Vector2 spanB) {
            return spanA.x > spanB.y || spanB.x > spanA.y;
        }

        /// <summary>
        /// Returns the smaller of B.max − A.min and A.max − B.min, the shorter push that would part
        /// the spans. Example: A=(0,5) and B=(3,10) give d1=10 and d2=2, so 2. Separated spans give
        /// a negative value: A=(0,1) and B=(3,4) give d1=4 and d2=−2, so −2.
        /// </summary>
        public static float getOverlap(Vector2 spanA, Vector2 spanB) {
            float d1 = spanB.y - spanA.x;
            float d2 = spanA.y - spanB.x;
            if(d1 < d2){
                return d1;
            }
                return d2;
        }

        
		/// <summary>
		/// Compares the circle's span [c − r, c + r], with c being its center projected on the
		/// axis, against the poly's cached span on each poly axis. It then tests one more axis that
		/// getClosestVertexAxis returns for the circle center, because edge axes alone cannot
		/// separate a circle that lies just off a corner.
		/// </summary>
		public static bool checkCirclePoly (CollisionCircle lhs, CollisionPoly rhs){
			Vector2 axis;
			Vector2 range;

			// spans_[i] belongs to axes_[i] and is compared with the raw projection of pos_. Both
			// lists must therefore have the same count, and the spans must be in the same frame as
			// the circle's position.
			for(int i=0,linecount=rhs.axes_.Count;i<linecount;i++){
				axis = rhs.axes_[i];
				range = rhs.spans_[i];
				float dot = Vector2Util.Dot(lhs.pos_, axis);
				SPAN.x = dot - lhs.r_;
				SPAN.y = dot + lhs.r_;

                if (seperated(range, SPAN))
                {
                    return false;
                }	
			}

			//find closest axis
			axis = rhs.getClosestVertexAxis(lhs.pos_);
			//get poly radius in that axis
			Vector2 polyRadius = rhs.getSpan(axis);
			//get circle radius in that axis
			float circleDistance = Vector2Util.Dot(lhs.pos_, axis);
			SPAN.x = circleDistance - lhs.r_;
			SPAN.y = circleDistance + lhs.r_;
            return (!seperated(polyRadius, SPAN));
		}

		/// <summary>
		/// Finds the point of the segment nearest the circle center and compares its squared
		/// distance with r², so no square root is taken. The segment starts at pos_ + p1_ and runs
		/// along dir_. The clamp treats length_ as a distance only when dir_ has unit length.
		/// </summary>
		public static bool checkCircleRay (CollisionCircle lhs, CollisionRay rhs){
            DIST.x = (lhs.pos_.x - rhs.p1_.x - rhs.pos_.x);
            DIST.y = (lhs.pos_.y - rhs.p1_.y - rhs.pos_.y);
            float dot = Vector2Util.Dot(DIST, rhs.dir_);
            // Clamping to [0, length_] moves the nearest point to an endpoint when the center
            // projects past the segment. Example: start (0,0), dir (1,0), length 10, circle at
            // (12,1) with r 3. The dot of 12 clamps to 10, DIST becomes (2,1), and 5 < 9, so they
            // collide.
            if(dot < 0.0f) {
                dot = 0.0f;
            }else if(dot > rhs.length_){
                dot = rhs.length_;
            }
            DIST.x -= rhs.dir_.x * dot;
            DIST.y -= rhs.dir_.y * dot;
            // Strict <, so a circle that only touches the segment does not collide.
            return DIST.sqrMagnitude < lhs.r_ * lhs.r_;
		}

		/// <summary>
		/// Same steps as checkCirclePoly, using the triangle's three cached edge axes and spans and
		/// then the axis from getClosestVertexAxis.
		/// </summary>
		public static bool checkCircleTriangle (CollisionCircle lhs, CollisionTriangle rhs){
			float circleDistance = Vector2Util.Dot(lhs.pos_, rhs.axisAB_);
			SPAN.x = circleDistance - lhs.r_;
			SPAN.y = circleDistance + lhs.r_;
			
			if(seperated(rhs.spanAB_, SPAN)){
				return false;
			}

			circleDistance = Vector2Util.Dot(lhs.pos_, rhs.axisBC_);
			SPAN.x = circleDistance - lhs.r_;
			SPAN.y = circleDistance + lhs.r_;
			if(seperated(rhs.spanBC_, SPAN)){
				return false;
			}

			circleDistance = Vector2Util.Dot(lhs.pos_, rhs.axisCA_);
			SPAN.x = circleDistance - lhs.r_;
			SPAN.y = circleDistance + lhs.r_;
			if(seperated(rhs.spanCA_, SPAN)){
				return false;
			}

			//find closest axis
			Vector2 closestAxis = rhs.getClosestVertexAxis(lhs.pos_);
			//get poly radius in that axis
			Vector2 polyRadius = rhs.getSpan(closestAxis);
			//get circle radius in that axis
			circleDistance = Vector2Util.Dot(lhs.pos_, closestAxis);
			SPAN.x = circleDistance - lhs.r_;
			SPAN.y = circleDistance + lhs.r_;
            return (!seperated(polyRadius, SPAN));


		}

		/// <summary>
		/// Compares each poly's cached spans_ with the other poly's span from getSpan, first on
		/// lhs's axes and then on rhs's. A gap may show only on one poly's axes, so true needs
		/// every axis of both polys to overlap.
		/// </summary>
		public static bool checkPolyPoly (CollisionPoly lhs, CollisionPoly rhs){
			Vector2 axis;
			Vector2 range1;
			Vector2 range2;

			int linecount = lhs.axes_.Count;
			for(int i=0;i<linecount;i++){
				axis = lhs.axes_[i];
				range1 = lhs.spans_[i];
				range2 = rhs.getSpan(axis);

				if(seperated(range1, range2)){
					return false;
				}
			}

			linecount = rhs.axes_.Count;
			for(int i=0;i<linecount;i++){
				axis = rhs.axes_[i];
				range1 = rhs.spans_[i];
				range2 = lhs.getSpan(axis);
				
				if(seperated(range1, range2)){
					return false;
				}
			}
			
			return true;
		}

		/// <summary>
		/// Tests the ray's own axis_ against its cached span_ first, then every poly axis with the
		/// ray projected by its getSpan.
		/// </summary>
		public static bool checkPolyRay (CollisionPoly lhs, CollisionRay rhs){
			Vector2 span = lhs.getSpan(rhs.axis_);

			if(seperated(rhs.span_, span)){
				return false;
			}

			
			for(int i=0,linecount=lhs.axes_.Count;i<linecount;i++){
				Vector2 axis = lhs.axes_[i];
				Vector2 range1 = lhs.spans_[i];
				Vector2 range2 = rhs.getSpan(axis);
				
				if(seperated(range1, range2)){
					return false;
				}
			}
			

			return true;
		}

		/// <summary>
		/// The triangle's three edge axes use its cached spans, then the poly's axes use the
		/// triangle's getSpan.
		/// </summary>
		public static bool checkPolyTriangle (CollisionPoly lhs, CollisionTriangle rhs){
			Vector2 span;
			
			span = lhs.getSpan(rhs.axisAB_);
			if(seperated(rhs.spanAB_, span)){
				return false;
			}

			span = lhs.getSpan(rhs.axisBC_);
			if(seperated(rhs.spanBC_, span)){
				return false;
			}

			span = lhs.getSpan(rhs.axisCA_);
			if(seperated(rhs.spanCA_, span)){
				return false;
			}

			for(int i=0,linecount=lhs.axes_.Count;i<linecount;i++){
				Vector2 axis = lhs.axes_[i];
				Vector2 range1 = lhs.spans_[i];
				Vector2 range2 = rhs.getSpan(axis);
				
				if(seperated(range1, range2)){
					return false;
				}
			}
			
			
			return true;
		}

		/// <summary>
		/// A point projects to a zero-width span [d, d]. Because touching counts as overlap, a
		/// point on an edge is inside.
		/// </summary>
		public static bool checkPolyPoint (CollisionPoly lhs, CollisionPoint rhs){
			for(int i=0,linecount=lhs.axes_.Count;i<linecount;i++){
				Vector2 axis = lhs.axes_[i];
				Vector2 polyRadius = lhs.spans_[i];
                SPAN.x = Vector2Util.Dot(rhs.pos_, axis);
				SPAN.y = SPAN.x;

                if(seperated(polyRadius, SPAN)){
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Tests only the two rays' own axis_ values, each against that ray's cached span_.
		/// </summary>
		public static bool checkRayRay (CollisionRay lhs, CollisionRay rhs){
			Vector2 span;

			span = rhs.getSpan(lhs.axis_);
			if(seperated(lhs.span_, span)){
				return false;
			}

			span = lhs.getSpan(rhs.axis_);
			if(seperated(rhs.span_, span)){
				return false;
			}

			return true;

		}

		/// <summary>
		/// On each triangle axis, the ray's span is built from pos_, dir_ and r_ instead of
		/// getSpan. ruler is pos_ projected on the axis and verify is r_ times dir_ projected,
		/// giving [ruler − |verify|, ruler + |verify|], a segment reaching r_ along dir_ on both
		/// sides of pos_.
		/// </summary>
		public static bool checkRayTriangle ( CollisionRay lhs, CollisionTriangle rhs){
			float ruler = lhs.pos_.x * rhs.axisAB_.x + lhs.pos_.y * rhs.axisAB_.y;
			float verify = lhs.dir_.x * rhs.axisAB_.x + lhs.dir_.y * rhs.axisAB_.y;
			verify *= lhs.r_;
			
			// The sign of verify decides which of ruler ± verify is the lower bound. Example:
			// ruler 5 and verify −2 give the span [3, 7], so the test is triangle min > 7 or 3 >
			// triangle max.
			if(verify < 0){
				if(rhs.spanAB_.x > ruler - verify || ruler + verify > rhs.spanAB_.y){
					return false;
				}
			}else{
				if(rhs.spanAB_.x > ruler + verify || ruler - verify > rhs.spanAB_.y){
					return false;
				}
			}

			ruler = lhs.pos_.x * rhs.axisBC_.x + lhs.pos_.y * rhs.axisBC_.y;
			verify = lhs.dir_.x * rhs.axisBC_.x + lhs.dir_.y * rhs.axisBC_.y;
			verify *= lhs.r_;
			
			if(verify < 0){
				if(rhs.spanBC_.x > ruler - verify || ruler + verify > rhs.spanBC_.y){
					return false;
				}
			}else{
				if(rhs.spanBC_.x > ruler + verify || ruler - verify > rhs.spanBC_.y){
					return false;
				}
			}

			ruler = lhs.pos_.x * rhs.axisCA_.x + lhs.pos_.y * rhs.axisCA_.y;
			verify = lhs.dir_.x * rhs.axisCA_.x + lhs.dir_.y * rhs.axisCA_.y;
			verify *= lhs.r_;
			
			if(verify < 0){
				if(rhs.spanCA_.x > ruler - verify || ruler + verify > rhs.spanCA_.y){
					return false;
				}
			}else{
				if(rhs.spanCA_.x > ruler + verify || ruler - verify > rhs.spanCA_.y){
					return false;
				}
			}

			// On the ray's own axis the triangle is projected directly. Its three points give min
			// and max, and rhs.pos_ projected on the same axis is added afterwards, so the points
			// are offsets from pos_.
			float min = rhs.pointA_.x * lhs.axis_.x + rhs.pointA_.y * lhs.axis_.y;
			float max = min;
			
			float current_point = rhs.pointB_.x * lhs.axis_.x + rhs.pointB_.y * lhs.axis_.y;
			
			// min and max start equal, so one if/else-if per point is enough: a value cannot be
			// both below min and above max.
			if(current_point < min){
				min = current_point;
			}else if(current_point > max){
				max = current_point;
			}
			
			current_point = rhs.pointC_.x * lhs.axis_.x + rhs.pointC_.y * lhs.axis_.y;
			
			if(current_point < min){
				min = current_point;
			}else if(current_point > max){
				max = current_point;
			}		
			
			float pos = rhs.pos_.x * lhs.axis_.x + rhs.pos_.y * lhs.axis_.y;
			min += pos;
			max += pos;
			

			if(lhs.span_.x > max || min > lhs.span_.y){
				return false;
			}
			

			return true;
		}
		
		/// <summary>
		/// Same steps as checkRayTriangle, but a gap of −1e-9 or more counts as separation, so
		/// spans that only touch, or overlap by less than 1e-9, are not a collision. The
		/// comparisons run in double because the literal is a double.
		/// </summary>
		public static bool checkRayTriangleExclusive (CollisionRay lhs, CollisionTriangle rhs){
			float ruler = lhs.pos_.x * rhs.axisAB_.x + lhs.pos_.y * rhs.axisAB_.y;
			float verify = lhs.dir_.x * rhs.axisAB_.x + lhs.dir_.y * rhs.axisAB_.y;
			verify *= lhs.r_;
			
			if(verify < 0){
				// Rearranged test: spanAB_.x − (ruler − verify) is the triangle's min minus the
				// ray's max. Example: when these are equal the difference is 0 ≥ −1e-9, so the
				// result is false.
				if(rhs.spanAB_.x - ruler + verify >= -1e-9 || ruler + verify - rhs.spanAB_.y >= -1e-9){
					return false;
				}
			}else{
				if(rhs.spanAB_.x - ruler - verify >= -1e-9 || ruler - verify - rhs.spanAB_.y >= -1e-9){
					return false;
				}
			}
			
			ruler = lhs.pos_.x * rhs.axisBC_.x + lhs.pos_.y * rhs.axisBC_.y;
			verify = lhs.dir_.x * rhs.axisBC_.x + lhs.dir_.y * rhs.axisBC_.y;
			verify *= lhs.r_;
			
			if(verify < 0){
				if(rhs.spanBC_.x - ruler + verify >= -1e-9 || ruler + verify - rhs.spanBC_.y >= -1e-9){
					return false;
				}
			}else{
                if (rhs.spanBC_.x - ruler - verify >= -1e-9 || ruler - verify - rhs.spanBC_.y >= -1e-9)
                {
                    return false;
                }
			}
			
			ruler = lhs.pos_.x * rhs.axisCA_.x + lhs.pos_.y * rhs.axisCA_.y;
			verify = lhs.dir_.x * rhs.axisCA_.x + lhs.dir_.y * rhs.axisCA_.y;
			verify *= lhs.r_;
			
			if(verify < 0){
				if(rhs.spanCA_.x - ruler + verify >= -1e-9 || ruler + verify - rhs.spanCA_.y >= -1e-9){
					return false;
				}
			}else{
				if(rhs.spanCA_.x - ruler - verify >= -1e-9 || ruler - verify - rhs.spanCA_.y >= -1e-9){
					return false;
				}
			}
			
			float min = rhs.pointA_.x * lhs.axis_.x + rhs.pointA_.y * lhs.axis_.y;
			float max = min;
			
			float current_point = rhs.pointB_.x * lhs.axis_.x + rhs.pointB_.y * lhs.axis_.y;
			
			if(current_point < min){
				min = current_point;
			}else if(current_point > max){
				max = current_point;
			}
			
			current_point = rhs.pointC_.x * lhs.axis_.x + rhs.pointC_.y * lhs.axis_.y;
			
			if(current_point < min){
				min = current_point;
			}else if(current_point > max){
				max = current_point;
			}		
			
			float pos = rhs.pos_.x * lhs.axis_.x + rhs.pos_.y * lhs.axis_.y;
			
			min += pos;
			max += pos;

			// Same tolerance applied to the ray's own axis.
			if(lhs.span_.x - max >= -1e-9 || min - lhs.span_.y >= -1e-9){
				return false;
			}
		
			return true;
		}

		/// <summary>
		/// The point's projection on axis_ must equal span_.x exactly, so any rounding difference
		/// rejects it. Its distance along dir_ from the start pos_ + p1_ must then lie strictly
		/// between 0 and length_, which excludes both ends.
		/// </summary>
		public static bool checkRayPoint ( CollisionRay lhs, CollisionPoint rhs){
			float span = Vector2Util.Dot(rhs.pos_, lhs.axis_);
			if(span != lhs.span_.x) {
                return false;
            }
			DIST.x = rhs.pos_.x - lhs.p1_.x - lhs.pos_.x;
			DIST.y = rhs.pos_.y - lhs.p1_.y - lhs.pos_.y;
			float dot = Vector2Util.Dot(DIST, lhs.dir_);

            return dot > 0.0f && dot < lhs.length_;
		}

		/// <summary>
		/// Tests all six edge axes, rhs's first. Each triangle's cached spans are compared with the
		/// other triangle's getSpan.
		/// </summary>
		public static bool checkTriangleTriangle (CollisionTriangle lhs, CollisionTriangle rhs){
			Vector2 span;
			
			span = lhs.getSpan(rhs.axisAB_);
			if(seperated(rhs.spanAB_, span)){
				return false;
			}
			
			span = lhs.getSpan(rhs.axisBC_);
			if(seperated(rhs.spanBC_, span)){
				return false;
			}
			
			span = lhs.getSpan(rhs.axisCA_);
			if(seperated(rhs.spanCA_, span)){
				return false;
			}

			span = rhs.getSpan(lhs.axisAB_);
			if(seperated(lhs.spanAB_, span)){
				return false;
			}
			

			span = rhs.getSpan(lhs.axisBC_);
			if(seperated(lhs.spanBC_, span)){
				return false;
			}
			
			span = rhs.getSpan(lhs.axisCA_);
			if(seperated(lhs.spanCA_, span)){
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Both bounds are inclusive, so a point on an edge counts as inside. Only the triangle's
		/// cached spans are used.
		/// </summary>
		public static bool checkTrianglePoint (CollisionTriangle lhs, CollisionPoint rhs){
			float span = Vector2Util.Dot(rhs.pos_, lhs.axisAB_);
			if(lhs.spanAB_.x > span ||span > lhs.spanAB_.y){
				return false;
			}

			span = Vector2Util.Dot(rhs.pos_, lhs.axisBC_);
			if(lhs.spanBC_.x > span ||span > lhs.spanBC_.y){
				return false;
			}

			span = Vector2Util.Dot(rhs.pos_, lhs.axisCA_);
			if(lhs.spanCA_.x > span ||span > lhs.spanCA_.y){
				return false;
			}

			return true;
		}

		internal static CollisionPoint IAREA_POINT = new CollisionPoint(Vector2Util.ZERO);

		/// <summary>
		/// outAxis is the unit direction from rhs's center to lhs's center, and the result is the
		/// sum of the radii minus the distance, positive when they overlap. Example: centers (0,0)
		/// and (3,0) with radii 2 and 2 give outAxis (−1,0) and 4 − 3 = 1. With equal centers,
		/// Unity's Normalize sets outAxis to zero.
		/// </summary>
		public static float overlapCircleCircle (CollisionCircle lhs, CollisionCircle rhs, ref Vector2 outAxis){
			outAxis.x = lhs.pos_.x - rhs.pos_.x;
			outAxis.y = lhs.pos_.y - rhs.pos_.y;
			float result = outAxis.magnitude;
			outAxis.Normalize();
			float totalRadius = lhs.r_ + rhs.r_;
			result = totalRadius - result;
			return result;
		}

		/// <summary>
		/// The minimum is seeded from axes_[0], so the poly needs at least one axis. Later axes
		/// replace it only when strictly smaller, so ties keep the earlier axis. Only the poly's
		/// own axes are used here.
		/// </summary>
		public static float overlapCirclePoly (CollisionCircle lhs, CollisionPoly rhs, ref Vector2 outAxis){
			Vector2 axis = rhs.axes_[0];
			Vector2 range = rhs.spans_[0];

			float dot = Vector2Util.Dot(lhs.pos_, axis);
			SPAN.x = dot - lhs.r_;
			SPAN.y = dot + lhs.r_;
			
			float min = getOverlap (range, SPAN);
			outAxis.x = axis.x;
			outAxis.y = axis.y;
			
			for(int i=1,linecount=rhs.axes_.Count;i<linecount;i++){
				axis = rhs.axes_[i];
				range = rhs.spans_[i];
				dot = Vector2Util.Dot(lhs.pos_, axis);
				SPAN.x = dot - lhs.r_;
				SPAN.y = dot + lhs.r_;
				
				float temp = getOverlap (range, SPAN);
				if(temp < min){
					min = temp;
					outAxis.x = axis.x;
					outAxis.y = axis.y;
				}
			}
			return min;
		}

		/// <summary>
		/// The projection of center minus start on dir_ is not clamped, so the distance is to the
		/// infinite line through the ray. outAxis = dir_·dot − DIST points from the circle center
		/// to its foot on that line. Example: start (0,0), dir (1,0), center (4,1), r 3 give
		/// outAxis (0,−1) and 3 − 1 = 2.
		/// </summary>
		public static float overlapCircleRay (CollisionCircle lhs, CollisionRay rhs, ref Vector2 outAxis){
			DIST.x = lhs.pos_.x - rhs.pos_.x - rhs.p1_.x;
			DIST.y = lhs.pos_.y - rhs.pos_.y - rhs.p1_.y;
			float dot = Vector2Util.Dot(DIST, rhs.dir_);
			outAxis.x = rhs.dir_.x * dot - DIST.x;
			outAxis.y = rhs.dir_.y * dot - DIST.y;
			
			float result = outAxis.magnitude;
			outAxis.Normalize();
			
			return lhs.r_ - result;
		}

		/// <summary>
		/// Smallest overlap over the triangle's three edge axes, seeded with AB; ties keep the
		/// earlier axis.
		/// </summary>
		public static float overlapCircleTriangle (CollisionCircle lhs, CollisionTriangle rhs, ref Vector2 outAxis){
			float circleDistance = Vector2Util.Dot(lhs.pos_, rhs.axisAB_);
			SPAN.x = circleDistance - lhs.r_;
			SPAN.y = circleDistance + lhs.r_;
			
			float min = getOverlap(rhs.spanAB_, SPAN);
			outAxis.x = rhs.axisAB_.x;
			outAxis.y = rhs.axisAB_.y;
			
			circleDistance = Vector2Util.Dot(lhs.pos_, rhs.axisBC_);
			SPAN.x = circleDistance - lhs.r_;
			SPAN.y = circleDistance + lhs.r_;
			float temp = getOverlap(rhs.spanBC_, SPAN);
			if(temp < min){
				min = temp;
				outAxis.x = rhs.axisBC_.x;
				outAxis.y = rhs.axisBC_.y;
			}
			
			circleDistance = Vector2Util.Dot(lhs.pos_, rhs.axisCA_);
			SPAN.x = circleDistance - lhs.r_;
			SPAN.y = circleDistance + lhs.r_;
			temp = getOverlap (rhs.spanCA_, SPAN);
			if(temp < min){
				min = temp;
				outAxis.x = rhs.axisCA_.x;
				outAxis.y = rhs.axisCA_.y;
			}

			return min;
		}

		/// <summary>
		/// The circle-circle formula with the point as radius 0; outAxis points from the point
		/// toward the center.
		/// </summary>
		public static float overlapCirclePoint(CollisionCircle lhs, CollisionPoint rhs, ref Vector2 outAxis){
			outAxis.x = lhs.pos_.x - rhs.pos_.x;
			outAxis.y = lhs.pos_.y - rhs.pos_.y;
			float result = outAxis.magnitude;
			outAxis.Normalize();
			result = lhs.r_ - result;
			return result;
		}

		/// <summary>
		/// Seeded from lhs.axes_[0], which is why the first loop starts at 1 and the second at 0.
		/// </summary>
		public static float overlapPolyPoly (CollisionPoly lhs, CollisionPoly rhs, ref Vector2 outAxis){
			Vector2 axis = lhs.axes_[0];
			Vector2 range1 = lhs.spans_[0];
			Vector2 range2 = rhs.getSpan(axis);
			
			float min = getOverlap(range1, range2);
			outAxis.x = axis.x;
			outAxis.y = axis.y;
			
			int linecount = lhs.axes_.Count;
			for(int i=1;i<linecount;i++){
				axis = lhs.axes_[i];
				range1 = lhs.spans_[i];
				range2 = rhs.getSpan(axis);
				
				float temp = getOverlap(range1, range2);
				if(temp < min){
					min = temp;
					outAxis.x = axis.x;
					outAxis.y = axis.y;
				}
			}
			
			linecount = rhs.axes_.Count;
			for(int i=0;i<linecount;i++){
				axis = rhs.axes_[i];
				range1 = rhs.spans_[i];
				range2 = lhs.getSpan(axis);
				
				float temp = getOverlap(range1, range2);
				if(temp < min){
					min = temp;
					outAxis.x = axis.x;
					outAxis.y = axis.y;
				}
			}
			
			return min;
		}

		/// <summary>
		/// Seeded with the ray's axis_ and its cached span_, then every poly axis.
		/// </summary>
		public static float overlapPolyRay (CollisionPoly lhs, CollisionRay rhs, ref Vector2 outAxis){
			Vector2 span = lhs.getSpan(rhs.axis_);
			float min = getOverlap(rhs.span_, span);
			outAxis.x = rhs.axis_.x;
			outAxis.y = rhs.axis_.y;
			
			for(int i=0,linecount=lhs.axes_.Count;i<linecount;i++){
				Vector2 axis = lhs.axes_[i];
				Vector2 range1 = lhs.spans_[i];
				Vector2 range2 = rhs.getSpan(axis);
				
				float temp = getOverlap(range1, range2);
				if(temp < min){
					min = temp;
					outAxis.x = axis.x;
					outAxis.y = axis.y;
				}	
			}
			
			return min;
		}
		
		public static float overlapPolyTriangle (CollisionPoly lhs, CollisionTriangle rhs, ref Vector2 outAxis){
			Vector2 span;
			
			span = lhs.getSpan(rhs.axisAB_);
			float min = getOverlap (rhs.spanAB_, span);
			outAxis.x = rhs.axisAB_.x;
			outAxis.y = rhs.axisAB_.y;
			
			span = lhs.getSpan(rhs.axisBC_);
			float temp = getOverlap(rhs.spanBC_, span);
			if(temp < min){
				min = temp;
				outAxis.x = rhs.axisBC_.x;
				outAxis.y = rhs.axisBC_.y;
			}
			
			span = lhs.getSpan(rhs.axisCA_);
			temp = getOverlap (rhs.spanCA_, span);
			if(temp < min){
				min = temp;
				outAxis.x = rhs.axisCA_.x;
				outAxis.y = rhs.axisCA_.y;
			}
			
			for(int i=0,linecount=lhs.axes_.Count;i<linecount;i++){
				Vector2 axis = lhs.axes_[i];
				Vector2 range1 = lhs.spans_[i];
				Vector2 range2 = rhs.getSpan(axis);
				
				temp = getOverlap(range1, range2);
				if(temp < min){
					min = temp;
					outAxis.x = axis.x;
					outAxis.y = axis.y;
				}	
			}

			
			return min;
		}

		/// <summary>
		/// getOverlap against [d, d] gives the gap to the nearer end of each span. Example: span
		/// (0, 10) and d = 3 give d1 = 3 and d2 = 7, so 3.
		/// </summary>
		public static float overlapPolyPoint(CollisionPoly lhs, CollisionPoint rhs, ref Vector2 outAxis){
			Vector2 axis = lhs.axes_[0];
			Vector2 range1 = lhs.spans_[0];
            SPAN.x = Vector2Util.Dot(rhs.pos_, axis);
			SPAN.y = SPAN.x;
			
			
			float min = getOverlap(range1, SPAN);
			outAxis.x = axis.x;
			outAxis.y = axis.y;
			
			int linecount = lhs.axes_.Count;
			for(int i=1;i<linecount;i++){
				axis = lhs.axes_[i];
				range1 = lhs.spans_[i];
                SPAN.x = Vector2Util.Dot(rhs.pos_, axis);
				SPAN.y = SPAN.x;
				float temp = getOverlap(range1, SPAN);
				if(temp < min){
					min = temp;
					outAxis.x = axis.x;
					outAxis.y = axis.y;
				}
			}
			
			return min;
		}

		/// <summary>
		/// On a tie the else branch picks rhs's axis.
		/// </summary>
		public static float overlapRayRay (CollisionRay lhs, CollisionRay rhs, ref Vector2 outAxis){
			Vector2 span = rhs.getSpan(lhs.axis_);
			float min = getOverlap(lhs.span_, span);
			
			span = lhs.getSpan(rhs.axis_);
			float temp = getOverlap(rhs.span_, span);
			if(min < temp){
				outAxis.x = lhs.axis_.x;
				outAxis.y = lhs.axis_.y;
			}else{
				outAxis.x = rhs.axis_.x;
				outAxis.y = rhs.axis_.y;
				min = temp;
			}

			return min;
		}

		/// <summary>
		/// Seeded with the ray's axis_. The AB branch writes either AB or the ray's axis to outAxis
		/// before BC and CA are compared. When CA is smaller, its value is returned directly
		/// instead of being stored in min.
		/// </summary>
		public static float overlapRayTriangle (CollisionRay lhs, CollisionTriangle rhs, ref Vector2 outAxis){
			Vector2 span = rhs.getSpan(lhs.axis_);
			float min = getOverlap(lhs.span_, span);

			
			span = lhs.getSpan(rhs.axisAB_);
			float temp = getOverlap (rhs.spanAB_, span);
			
			if(temp < min){
				min = temp;
				outAxis.x = rhs.axisAB_.x;
				outAxis.y = rhs.axisAB_.y;
			}else{
				outAxis.x = lhs.axis_.x;
				outAxis.y = lhs.axis_.y;
			}
			
			span = lhs.getSpan(rhs.axisBC_);
			temp = getOverlap(rhs.spanBC_, span);
			if(temp < min){
				min = temp;
				outAxis.x = rhs.axisBC_.x;
				outAxis.y = rhs.axisBC_.y;
			}
			
			span = lhs.getSpan(rhs.axisCA_);
			temp = getOverlap (rhs.spanCA_, span);
			if(temp < min){
				outAxis.x = rhs.axisCA_.x;
				outAxis.y = rhs.axisCA_.y;
				
				return temp;
			}
			
			return min;
		}

		/// <summary>
		/// Returns 0 and the ray's axis_ without looking at the point.
		/// </summary>
		public static float overlapRayPoint(CollisionRay lhs, CollisionPoint rhs, ref Vector2 outAxis){
            outAxis.x = lhs.axis_.x;
            outAxis.y = lhs.axis_.y;
            return 0;
        }

        /// <summary>
        /// Uses the same seeding as overlapRayTriangle over six axes, lhs's first. Ties go to the
        /// earlier axis, and the last axis is returned directly when it is smaller.
        /// </summary>
        public static float overlapTriangleTriangle(CollisionTriangle lhs, CollisionTriangle rhs, ref Vector2 outAxis) {
            Vector2 span = rhs.getSpan(lhs.axisAB_);
            float min = getOverlap(lhs.spanAB_, span);
            
            span = rhs.getSpan(lhs.axisBC_);
            float temp = getOverlap (lhs.spanBC_, span);
            
            if(temp < min){
                min = temp;
                outAxis.x = lhs.axisBC_.x;
                outAxis.y = lhs.axisBC_.y;
            }else{
                outAxis.x = lhs.axisAB_.x;
                outAxis.y = lhs.axisAB_.y;
            }
            
            span = rhs.getSpan(lhs.axisCA_);
            temp = getOverlap(lhs.spanCA_, span);
            if(temp < min){
                min = temp;
                outAxis.x = lhs.axisCA_.x;
                outAxis.y = lhs.axisCA_.y;
            }
            
            
            span = lhs.getSpan(rhs.axisAB_);
            temp = getOverlap (rhs.spanAB_, span);
            if(temp < min){
                min = temp;
                outAxis.x = rhs.axisAB_.x;
                outAxis.y = rhs.axisAB_.y;
            }
            
            span = lhs.getSpan(rhs.axisBC_);
            temp = getOverlap (rhs.spanBC_, span);
            if(temp < min){
                min = temp;
                outAxis.x = rhs.axisBC_.x;
                outAxis.y = rhs.axisBC_.y;
            }
            
            span = lhs.getSpan(rhs.axisCA_);
            temp = getOverlap (rhs.spanCA_, span);
            if(temp < min){
                outAxis.x = rhs.axisCA_.x;
                outAxis.y = rhs.axisCA_.y;
                
                return temp;
            }
            return min;
		}

		/// <summary>
		/// Smallest gap between the point's projection [d, d] and the span ends over the three edge
		/// axes.
		/// </summary>
		public static float overlapTrianglePoint(CollisionTriangle lhs, CollisionPoint rhs, ref Vector2 outAxis){
            SPAN.x = Vector2Util.Dot(rhs.pos_, lhs.axisAB_);
			SPAN.y = SPAN.x;
			float min = getOverlap(lhs.spanAB_, SPAN);
			
			
            SPAN.x = Vector2Util.Dot(rhs.pos_, lhs.axisBC_);
			SPAN.y = SPAN.x;
			float temp = getOverlap(lhs.spanBC_, SPAN);
			
			
			if(temp < min){
				min = temp;
				outAxis.x = lhs.axisBC_.x;
				outAxis.y = lhs.axisBC_.y;
				
			}else{
				outAxis.x = lhs.axisAB_.x;
				outAxis.y = lhs.axisAB_.y;
			}
			
			
            SPAN.x = Vector2Util.Dot(rhs.pos_, lhs.axisCA_);
			SPAN.y = SPAN.x;
			temp = getOverlap(lhs.spanCA_, SPAN);
			
			if(temp < min){
				outAxis.x = lhs.axisCA_.x;
				outAxis.y = lhs.axisCA_.y;
				
				return temp;
			}
			return min;
		}

		/// <summary>
		/// Returns a fixed axis (1, 0) and zero overlap, whatever the positions.
		/// </summary>
		public static float overlapPointPoint(CollisionPoint lhs, CollisionPoint rhs, ref Vector2 outAxis){
			outAxis.x = 1;
			outAxis.y = 0;
			return 0;
		}

		/// <summary>
		/// Scratch vectors shared by every method and call. Each method writes both components
		/// before reading them, so no value carries over from one call to the next.
		/// </summary>
		private static Vector2 SPAN;
        private static Vector2 DIST;
	}

}
