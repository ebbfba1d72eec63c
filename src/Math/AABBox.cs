/*
 * Axis-aligned rectangle kept as four edge coordinates in a y-down frame, where top is the smaller
 * y. Nothing enforces l_ <= r_ or t_ <= b_, and UNCOLLIDABLE is inverted on both axes.
 * Constructors and static creators fill the edges from sizes, center and extents, a Rect, a Bounds
 * or two corners. Properties derive the center, corners and size; the center setter keeps the
 * size, and the width and height setters keep the center. The IArea queries differ only in whether
 * edges count as inside, the mutators edit the edges in place, and ToString writes "[(l, t) - (r,
 * b)]" text that FromString splits on " - ".
 */
using System;
using System.Text.RegularExpressions;		// for string split
using UnityEngine;

namespace Math
{

	/// <summary>
	/// AABB(軸並行境界ボックス)を扱う構造体です。
	/// 左右上下の座標を保有します( x軸は右向き正、y軸は下向き正 )。
	/// </summary>
	public struct AABBox : IArea, ICloneable
	{
		public float	l_;		// 左。
		public float	r_;		// 右。
		public float	t_;		// 上。
		public float	b_;		// 下。
		
		
		//====================
		// コンストラクタ
		//====================
		
		public AABBox(float left, float right, float top, float bottom) 
		{ 
			l_ = left; 
			r_ = right;
			t_ = top;
			b_ = bottom;
		}
		
		// 指定の幅と高さからAABBを作成します。
		// 原点中心trueなら中心が(0, 0)となり、falseなら左上が(0, 0)となります。
		// コンストラクタ
		// param  width  横幅。
		// param  height 縦幅。
		public AABBox(float width, float height, bool centeredOnZero)
		{
			// The centered case halves the sizes first: width 4 and height 2 give l_ -2, r_ 2, t_
			// -1, b_ 1; otherwise the box spans (0, 0) to (4, 2).
			if (centeredOnZero)
			{
				width  *= 0.5f;
				height *= 0.5f;
				l_ = -width;
				r_ = width;
				t_ = -height;
				b_ = height;
			}
			else
			{
				l_ = 0;
				r_ = width;
				t_ = 0;
				b_ = height;
			}
		}
		// デフォルト原点中心falseコンストラクタ
		// param  width  横幅。
		// param  height 縦幅。
		public AABBox(float width, float height)
			: this(width, height, false)
		{
		}
		
		// コンストラクタ
		public AABBox(Vector2 center, Vector2 extents)
		{
			// Extents are half sizes: center (5, 5) with extents (1, 2) gives l_ 4, r_ 6, t_ 3, b_
			// 7.
			l_ = center.x - extents.x;
			r_ = center.x + extents.x;
			t_ = center.y - extents.y;
			b_ = center.y + extents.y;
		}
		
		// コンストラクタ
		public AABBox(Rect rect)
			: this(rect.x, rect.x + rect.width, rect.y, rect.y + rect.height)
		{
		}

		// コンストラクタ
		public AABBox(Bounds bounds)
			: this(bounds.center, bounds.extents)
		{
		}

		
		//====================
		// プロパティ
		//====================

		public static AABBox ZERO
		{
			get { return new AABBox(0, 0, 0, 0); }
		}

		// 衝突しないAABB。
		public static AABBox UNCOLLIDABLE
		{
			// The edges are inverted, so collidesWith fails for any box with finite edges, because
			// l_ < o.r_ would need o.r_ above float.MaxValue.
			get	{ return new AABBox(float.MaxValue, float.MinValue, float.MaxValue, float.MinValue); }
		}
		
		// あらゆるものと衝突するAABB。
		public static AABBox UNLIMITED
		{
			// Spans the whole float range, so collidesWith succeeds against any box whose edges
			// lie strictly inside that range.
			get	{ return new AABBox(float.MinValue, float.MaxValue, float.MinValue, float.MaxValue); }
		}
		

		// 中心座標。
		public Vector2 center_
		{
			get
			{
				return new Vector2(
					(l_ + r_) * 0.5f,
					(t_ + b_) * 0.5f);
			}
			set
			{
				// Shifts every edge by the gap between the old and new center and keeps width and
				// height: l_ 0 and r_ 4 moved to center x 5 give diffX -3, so l_ becomes 3 and r_
				// becomes 7.
				float diffX = ((l_ + r_) * 0.5f) - value.x;
				float diffY = ((t_ + b_) * 0.5f) - value.y;
				l_ -= diffX;
				r_ -= diffX;
				t_ -= diffY;
				b_ -= diffY;
			}
		}

		// 左上頂点座標。
		public Vector2 topLeft_
		{
			get { return new Vector2(l_, t_); }
		}

		// 右上頂点座標。
		public Vector2 topRight_
		{
			get { return new Vector2(r_, t_); }
		}

		// 左下頂点座標。
		public Vector2 bottomLeft_
		{
			get { return new Vector2(l_, b_); }
		}

		// 右下頂点座標。
		public Vector2 bottomRight_
		{
			get { return new Vector2(r_, b_); }
		}

		// 横の長さ。
		public float width_
		{
			get { return r_ - l_; }
			set
			{
				// Resizes symmetrically about the current horizontal center: width 6 on l_ 0 and
				// r_ 4 gives l_ -1 and r_ 5.
				float halfWidth = value * 0.5f;
				float center = (l_ + r_) * 0.5f;
				l_ = center - halfWidth;
				r_ = center + halfWidth;
			}
		}

		// 縦の長さ。
		public float height_
		{
			get { return b_ - t_; }
			set
			{
				float halfHeight = value * 0.5f;
				float center = (t_ + b_) * 0.5f;
				t_ = center - halfHeight;
				b_ = center + halfHeight;
			}
		}
		
		//====================
		// static initializer
		//====================

		// constructor wrapper
		public static AABBox CreateIntAABBox(float left, float right, float top, float bottom)
		{
			// Each edge goes through Mathf.Round, which sends exact halves to the even integer, so
			// 2.5 becomes 2 and 3.5 becomes 4.
			return new AABBox(Mathf.Round(left), Mathf.Round(right), Mathf.Round(top), Mathf.Round(bottom));
		}
		
		// 2つの頂点からAABBを作成します。
		// 引数には左右上下どの位置の頂点をどの順番で入れても大丈夫です。
		public static AABBox CreateAABBox(Vector2 vert1, Vector2 vert2)
		{
			AABBox createData;
			
			// Each axis is sorted separately, so any two opposite corners passed in any order give
			// l_ <= r_ and t_ <= b_.
			if (vert1.x < vert2.x)
			{
				createData.l_ = vert1.x;
				createData.r_ = vert2.x;
			}
			else
			{
				createData.l_ = vert2.x;
				createData.r_ = vert1.x;
			}


			if (vert1.y < vert2.y)
			{
				createData.t_ = vert1.y;
				createData.b_ = vert2.y;
			}
			else
			{
				createData.t_ = vert2.y;
				createData.b_ = vert1.y;
			}

			return createData;
		}
		
		public static implicit operator Rect(AABBox aabb)
		{
			// Rect takes the top-left corner and the size, which matches the y-down convention; an
			// inverted box yields a negative width or height.
			return new Rect(aabb.l_, aabb.t_, aabb.width_, aabb.height_);
		}

		//====================
		// inline operator
		//====================

		public static bool operator == (AABBox left, AABBox right)
		{
			return 
				(left.l_ == right.l_) &&
				(left.r_ == right.r_) &&
				(left.t_ == right.t_) &&
				(left.b_ == right.b_);
		}
		
		public static bool operator != (AABBox left, AABBox right)
		{
			return
				(left.l_ != right.l_) ||
				(left.r_ != right.r_) ||
				(left.t_ != right.t_) ||
				(left.b_ != right.b_);
		}
		
		public override bool Equals(object obj)
		{
				// If parameter null, return false.
				if (obj == null || GetType() != obj.GetType())
				{
						return false;
				}
				
				AABBox other = (AABBox)obj;
				return
						(other.l_ == l_) &&
						(other.r_ == r_) &&
						(other.t_ == t_) &&
						(other.b_ == b_);
		}
		
		public override int GetHashCode()
		{
				// Overflow is fine, just wrap
				unchecked
				{
						int hash = 17;
						hash = hash * 29 + l_.GetHashCode();
						hash = hash * 29 + r_.GetHashCode();
						hash = hash * 29 + t_.GetHashCode();
						hash = hash * 29 + b_.GetHashCode();
						return hash;
				}
		}
		
		public void reset(float left, float right, float top, float bottom)
		{
			l_ = left;
			r_ = right;
			t_ = top;
			b_ = bottom;
		}
		
		public void reset(Vector2 center, Vector2 extents)
		{
			l_ = center.x - extents.x;
			r_ = center.x + extents.x;
			t_ = center.y - extents.y;
			b_ = center.y + extents.y;
		}

		//====================
		// as IArea
		//====================
		
		public bool collidesWith(AABBox o)
		{
			// The comparisons are strict, so boxes that only touch along an edge, such as r_ 2
			// against o.l_ 2, do not collide.
			return (l_ < o.r_ && r_ > o.l_ && t_ < o.b_ && b_ > o.t_);
		}
		
		// 自AABB が引数 o を内包しているかどうかを調べます。
		public bool contains(AABBox o)
		{
			// Strict on every side, so a box does not contain itself or any box that shares an
			// edge with it.
			return (l_ < o.l_ && r_ > o.r_ && t_ < o.t_ && b_ > o.b_);
		}
		
		// 自AABB の内部に引数の座標が入っているかどうかを調べます。
		public bool containsPos(Vector2 pos)
		{
			return
				pos.x >  l_ &&
				pos.x <  r_ &&
				pos.y >  t_ &&
				pos.y <  b_;
		}
		
		// 自AABB の内部に引数の座標が入っているかどうかを調べます。
		// 境界上の座標も内部として扱います。
		public bool containsPosWithEdge(Vector2 pos)
		{
			return
				pos.x >= l_ &&
				pos.x <= r_ &&
				pos.y >= t_ &&
				pos.y <= b_;
		}

		// 左端と上端が含まれるが、右端と下端が含まれない AABB 
		// における内包チェックです。
		// 右端や下端上は今の AABB の範囲外、左端や上端上だとギリギリ内包判定扱いにします。
		public bool containsPosPartialEdges(Vector2 pos)
		{
			return
				pos.x >= l_ &&
				pos.x <  r_ &&
				pos.y >= t_ &&
				pos.y <  b_;
		}
		

		//====================
		// その他
		//====================
		
		public float getRadius() {
			// Returns half the diagonal, the radius of the circle through the corners: a 6 by 8
			// box gives sqrt(9 + 16) = 5.
			float halfWidth = (r_ - l_) * 0.5f;
			float halfHeight = (b_ - t_) * 0.5f;
			float distSq = halfWidth * halfWidth + halfHeight * halfHeight;
			float dist = Mathf.Sqrt(distSq);
			return dist;
		}

		// 引数の座標を自AABB 内にクランプします。
		public void clampPos(ref Vector2 pos)
		{
			// Each axis is clamped independently, so a point beyond a corner lands on that corner;
			// points already on an edge stay where they are.
			if (pos.x < l_)
			{
				pos.x = l_;
			}
			else if(pos.x > r_)
			{
				pos.x = r_;
			}
			
			if (pos.y < t_)
			{
				pos.y = t_;
			}
			else if(pos.y > b_)
			{
				pos.y = b_;
			}
		}
		/// <summary>
		/// Applies the same clamping as clampPos to the by-value copy in pos and returns it,
		/// leaving the caller's vector untouched.
		/// </summary>
		public Vector2 clampPosCopy(Vector2 pos)
		{
			if (pos.x < l_)
			{
				pos.x = l_;
			}
			else if(pos.x > r_)
			{
				pos.x = r_;
			}
			
			if (pos.y < t_)
			{
				pos.y = t_;
			}
			else if(pos.y > b_)
			{
				pos.y = b_;
			}
			return pos;
		}
		// 引数の座標を自AABB 内にクランプします。
		// AABB の境界を考慮し、座標は厳密に範囲内に収まるようにクランプされます。
		public void clampPosInside(ref Vector2 pos)
		{
			// Shrinks the box about its center by CLAMP_FACTOR so the result lands just inside the
			// edges: width 10 centered at 0 gives a half width of 4.999995, so x 7 becomes
			// 4.999995.
			Vector2 center = center_;
			const float CLAMP_FACTOR = 0.999999f;
			
			float halfWidth = (width_ * CLAMP_FACTOR) * 0.5f;
			float left = center_.x - halfWidth;
			if (pos.x < left)
			{
				pos.x = left;
			}
			else
			{
				float right = center_.x + halfWidth;
				if (pos.x > right)
				{
					pos.x = right;
				}
			}
			
			float halfHeight = (height_ * CLAMP_FACTOR) * 0.5f;
			float top = center_.y - halfHeight;
			if (pos.y < top)
			{
				pos.y = top;
			}
			else
			{
				float bottom = center_.y + halfHeight;
				if (pos.y > bottom)
				{
					pos.y = bottom;
				}
			}
		}
		public Vector2 clampPosInsideCopy(Vector2 pos)
		{
			Vector2 center = center_;
			const float CLAMP_FACTOR = 0.999999f;
			
			float halfWidth = (width_ * CLAMP_FACTOR) * 0.5f;
			float left = center_.x - halfWidth;
			if (pos.x < left)
			{
				pos.x = left;
			}
			else
			{
				float right = center_.x + halfWidth;
				if (pos.x > right)
				{
					pos.x = right;
				}
			}
			
			float halfHeight = (height_ * CLAMP_FACTOR) * 0.5f;
			float top = center_.y - halfHeight;
			if (pos.y < top)
			{
				pos.y = top;
			}
			else
			{
				float bottom = center_.y + halfHeight;
				if (pos.y > bottom)
				{
					pos.y = bottom;
				}
			}
			return pos;
		}

		// 引数のAABBを含むように、自AABB拡張します。
		public void merge(AABBox o)
		{
			// Only ever moves edges outward, so merging a box already inside leaves this one
			// unchanged. UNCOLLIDABLE works as an empty start, because merging o into it yields o.
			if (l_ > o.l_)
			{
				l_ = o.l_;
			}
			if (r_ < o.r_)
			{
				r_ = o.r_;
			}
			if (t_ > o.t_)
			{
				t_ = o.t_;
			}
			if (b_ < o.b_)
			{
				b_ = o.b_;
			}
		}
		
		public void move(Vector2 dist)
		{
			l_ += dist.x;
			r_ += dist.x;
			t_ += dist.y;
			b_ += dist.y;
		}
		
		public void moveTo(Vector2 pos)
		{
			// Same arithmetic as the center_ setter: keeps the size and places the center on pos.
			float diffX = ((l_ + r_) * 0.5f) - pos.x;
			float diffY = ((t_ + b_) * 0.5f) - pos.y;
			l_ -= diffX;
			r_ -= diffX;
			t_ -= diffY;
			b_ -= diffY;
		}
		
		public Vector2 getPosition()
		{
			return center_;
		}
		
		// 各辺を値分、矩形の内側方向に縮めます。
		// dialate() に負の値を渡す代わりに、このメソッドを使って下さい。
		public void erode(float val)
		{
			// With val above half the width or height the edges cross, leaving l_ > r_ or t_ > b_;
			// nothing here checks for that.
			l_ += val;
			r_ -= val;
			t_ += val;
			b_ -= val;
		}
		
		// 各辺を値分、矩形の外側方向に広げます。
		// これに負の値を渡す用途は、erode() を使って下さい。
		public void dialate(float val)
		{
			l_ -= val;
			r_ += val;
			t_ -= val;
			b_ += val;
		}
		
		// 中心相対で幅と高さを縮小拡大します。
		public void scale(float ratio)
		{
			// Moves the center to the origin, scales, then moves back, so the center stays put: l_
			// 2 and r_ 6 with ratio 2 give l_ 0 and r_ 8.
			Vector2 center = center_;
			l_ -= center.x;
			r_ -= center.x;
			t_ -= center.y;
			b_ -= center.y;
			l_ *= ratio;
			r_ *= ratio;
			t_ *= ratio;
			b_ *= ratio;
			l_ += center.x;
			r_ += center.x;
			t_ += center.y;
			b_ += center.y;
		}

		public void scale(float ratio, bool centered)
		{
			if (centered)
			{
				Vector2 center = center_;
				l_ -= center.x;
				r_ -= center.x;
				t_ -= center.y;
				b_ -= center.y;
				l_ *= ratio;
				r_ *= ratio;
				t_ *= ratio;
				b_ *= ratio;
				l_ += center.x;
				r_ += center.x;
				t_ += center.y;
				b_ += center.y;
			}
			else
			{
				// Without centering this scales about the origin, the same as scaleFromOrigin, so
				// the center moves as well.
				l_ *= ratio;
				r_ *= ratio;
				t_ *= ratio;
				b_ *= ratio;
			}
		}
		
		// 原点(0, 0) 相対で幅と高さを縮小拡大します。
		public void scaleFromOrigin(float ratio)
		{
			l_ *= ratio;
			r_ *= ratio;
			t_ *= ratio;
			b_ *= ratio;
		}
		
		// 頂点座標を切り捨てで整数にします。
		public void floor()
		{
			// Flooring can grow the box on the left and top and shrink it on the right and bottom;
			// ceil does the opposite.
			l_ = Mathf.Floor(l_);
			r_ = Mathf.Floor(r_);
			b_ = Mathf.Floor(b_);
			t_ = Mathf.Floor(t_);
		}
		
		// 頂点座標を切り上げで整数にします。
		public void ceil()
		{
			l_ = Mathf.Ceil(l_);
			r_ = Mathf.Ceil(r_);
			b_ = Mathf.Ceil(b_);
			t_ = Mathf.Ceil(t_);
		}

		//====================
		// Clonable
		//====================
		
		public object Clone()
		{
			// Returning the struct as object boxes a copy, so the clone is independent of this
			// value.
			return this;
		}
		
		//====================
		// Object
		//====================
		public override string ToString()
		{
			// A negative precision uses default float formatting; otherwise an "F" format fixes
			// the decimals, so precision 2 writes 1.5 as 1.50.
			return ToString(-1);
		}
		public string ToString(int precision)
		{
			if (precision < 0)
			{
				return
					"[" + "(" + l_.ToString() + ", " + t_.ToString() + ")" + " - " + "(" + r_.ToString() + ", " + b_.ToString() + ")" + "]";

			}
			else
			{
				string format = "F" + precision.ToString();
				return
					"[" + "(" + l_.ToString(format) + ", " + t_.ToString(format) + ")" + " - " + "(" + r_.ToString(format) + ", " + b_.ToString(format) + ")" + "]";	
			}
		}
		
		public static AABBox FromString(string data)
		{
			// Expects exactly one " - " separator, a leading "[" and a trailing "]"; the two
			// Substring calls strip the brackets before Vector2Util.FromString parses each corner.
			string[] parts = Regex.Split(data, " - ");	// 2つのVector2に分割。
			string tl = parts[0];		// 左上。
			string br = parts[1];		// 右下。
			// いらないデータを除去。[ と ]。
			tl = tl.Substring(1);
			br = br.Substring(0, br.Length - 1);
			
			Vector2 topLeft = Vector2Util.FromString(tl);
			Vector2 bottomRight = Vector2Util.FromString(br);
			
			// The first corner supplies left and top and the second supplies right and bottom, in
			// the order ToString writes them.
			return new AABBox(topLeft.x, bottomRight.x, topLeft.y, bottomRight.y);
		}
		
		//====================
		// パース
		//====================
		public static AABBox Parse(string data)
		{
			return FromString(data);
		}
	}
}
