// Polygon helpers for the vector art and collision shapes: 3D conversion, ear-clipping
// triangulation, area centroid and the vertex pairs of a border drawn along an outline.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Math
{
	public static class PolygonUtil
	{
		// The points with z = 0.
		public static Vector3[] To3D(IList<Vector2> points)
		{
			Vector3[] ret = new Vector3[points.Count];
			for (int i = 0; i < ret.Length; i++)
			{
				ret[i] = new Vector3(points[i].x, points[i].y, 0.0f);
			}
			return ret;
		}

		// Twice the signed area: positive when the outline turns from +x toward +y.
		private static float SignedArea2(IList<Vector2> points)
		{
			float area2 = 0.0f;
			Vector2 prev = points[points.Count - 1];
			for (int i = 0; i < points.Count; i++)
			{
				area2 += Vector2Util.Cross(prev, points[i]);
				prev = points[i];
			}
			return area2;
		}

		// Splits a simple polygon (concave or convex, either winding) into triangles by ear clipping.
		// Returns three indices into points per triangle, n - 2 triangles, in the outline's winding.
		public static int[] Triangulate(IList<Vector2> points)
		{
			int n = points.Count;
			if (n < 3)
			{
				return new int[0];
			}
			float sign = SignedArea2(points) < 0.0f ? -1.0f : 1.0f;
			List<int> remaining = new List<int>(n);
			for (int i = 0; i < n; i++)
			{
				remaining.Add(i);
			}
			int[] indices = new int[(n - 2) * 3];
			int pos = -1;
			int curr = 0;
			// Steps since the last clip; a full round without an ear (degenerate outline) clips anyway.
			int tries = 0;
			while (remaining.Count > 3)
			{
				int count = remaining.Count;
				int prevIndex = remaining[(curr + count - 1) % count];
				int currIndex = remaining[curr];
				int nextIndex = remaining[(curr + 1) % count];
				if (tries >= count || IsEar(points, remaining, prevIndex, currIndex, nextIndex, sign))
				{
					indices[++pos] = prevIndex;
					indices[++pos] = currIndex;
					indices[++pos] = nextIndex;
					remaining.RemoveAt(curr);
					curr %= remaining.Count;
					tries = 0;
				}
				else
				{
					curr = (curr + 1) % count;
					++tries;
				}
			}
			indices[++pos] = remaining[0];
			indices[++pos] = remaining[1];
			indices[++pos] = remaining[2];
			return indices;
		}

		// Convex corner with no other outline point inside or on the triangle.
		private static bool IsEar(IList<Vector2> points, List<int> remaining, int prevIndex, int currIndex, int nextIndex, float sign)
		{
			Vector2 a = points[prevIndex];
			Vector2 b = points[currIndex];
			Vector2 c = points[nextIndex];
			if (Vector2Util.Cross(b - a, c - b) * sign <= 0.0f)
			{
				return false;
			}
			for (int i = 0; i < remaining.Count; i++)
			{
				Vector2 p = points[remaining[i]];
				if (p == a || p == b || p == c)
				{
					continue;
				}
				if (Vector2Util.Cross(b - a, p - a) * sign >= 0.0f &&
					Vector2Util.Cross(c - b, p - b) * sign >= 0.0f &&
					Vector2Util.Cross(a - c, p - c) * sign >= 0.0f)
				{
					return false;
				}
			}
			return true;
		}

		// Area centroid; the mean of the points when the outline has no area (a point or a line).
		public static Vector2 ComputeCentroid(IList<Vector2> points)
		{
			float area2 = SignedArea2(points);
			Vector2 sum = Vector2Util.ZERO;
			if (area2 == 0.0f)
			{
				for (int i = 0; i < points.Count; i++)
				{
					sum += points[i];
				}
				return sum / points.Count;
			}
			Vector2 prev = points[points.Count - 1];
			for (int i = 0; i < points.Count; i++)
			{
				Vector2 curr = points[i];
				sum += (prev + curr) * Vector2Util.Cross(prev, curr);
				prev = curr;
			}
			return sum / (3.0f * area2);
		}

		// Two vertices per outline point i: 2i and 2i + 1 lie width / 2 to either side of it, offset
		// along the corner's bisector so the border keeps its width (mitred). On a closed outline the
		// corners wrap round and 2i is on the inner side; an open line's ends are cut square.
		public static Vector2[] GetBorderVertices(IList<Vector2> points, float width, bool closed)
		{
			int n = points.Count;
			float halfWidth = 0.5f * width;
			if (closed && SignedArea2(points) < 0.0f)
			{
				halfWidth = -halfWidth;
			}
			Vector2[] ret = new Vector2[2 * n];
			for (int i = 0; i < n; i++)
			{
				Vector2 point = points[i];
				Vector2 inDir = Vector2Util.ZERO;
				Vector2 outDir = Vector2Util.ZERO;
				if (i > 0 || closed)
				{
					inDir = point - points[(i + n - 1) % n];
					inDir.Normalize();
				}
				if (i < n - 1 || closed)
				{
					outDir = points[(i + 1) % n] - point;
					outDir.Normalize();
				}
				Vector2 bisector = inDir + outDir;
				bisector.Normalize();
				// Dividing by the cosine between a side and the bisector keeps the width at corners.
				float cos = Vector2Util.Dot(i < n - 1 || closed ? outDir : inDir, bisector);
				Vector2 offset = bisector.PerpCopy() * (cos > 0.0f ? halfWidth / cos : halfWidth);
				ret[2 * i] = point + offset;
				ret[2 * i + 1] = point - offset;
			}
			return ret;
		}
	}
}
