/*
 * Represents a concave polygon as an assembly of triangles from PolygonUtil.Triangulate, each
 * stored in shapes_ for collision work. The outline is kept separately in points_ as offsets from
 * pos_. setScale and rotateRad apply the same transform to that outline after the base class
 * updates the triangles. This keeps getRelativeOutlinePoints in step with the collision geometry.
 */
using System.Collections.Generic;
using Loading;
using Math;
using Util;
using UnityEngine;
namespace Collision {
	public class CollisionPolyConcave : CollisionShapeAssembly {
		private List<Vector2> points_ = new List<Vector2>();
		public CollisionPolyConcave(List<Vector2> points) : base() {
			pos_ = PolygonUtil.ComputeCentroid(points);
			points_.Append(points);

			// Indices come in triples, one triple per triangle, into the input list.
			int[] indices = PolygonUtil.Triangulate(points);

			for (int ii = 0; ii < indices.Length; ii += 3) {
				CollisionTriangle tri = new CollisionTriangle(points[indices[ii]], points[indices[ii+1]], points[indices[ii+2]]);
				shapes_.Add(tri);
			}
			
			int jj = shapes_.Count;
			r_ = 0;
			// r_ is the largest triangle-centre distance plus triangle radius, so the bounding
			// circle covers every triangle's circle; a triangle 3 away with radius 1 gives 4.
			for (int ii = 0; ii < jj; ii++) {
				CollisionShape shape = shapes_[ii];
				float dist = Vector2Util.Dist(shape.pos_, pos_);
				dist += shape.r_;
				if (dist > r_) {
					r_ = dist;
				}
			}

			// Made into offsets only after the triangles have been built from the world-space
			// points.
			jj = points_.Count;
			for (int ii=0; ii<jj; ii++) {
				points_[ii] -= pos_;
			}
		}

		static List<Loadable> GetLoadableParams() {
			List<Loadable> arr = new List<Loadable>();
			arr.Add(LoadableList.CreateInstance<Vector2>("Points", null, SetPoints));
			return arr;
		}

		static void SetPoints(object target, List<Vector2> points) {
			CollisionPolyConcave polyConcave = target as CollisionPolyConcave;
			polyConcave.reset(points);
		}

		public void reset(List<Vector2> points) {
			points_.Clear();
			shapes_.Clear();
			scale_ = 1f;
			orientation_ = 0;
			// Unlike the constructor, the centre here is the average of the triangle centres, not
			// the area centroid. An empty triangulation
			// divides by zero.
			pos_ = Vector2Util.ZERO;
			r_ = 0;
			
			points_.Append(points);

			int[] indices = PolygonUtil.Triangulate(points);

			for (int ii = 0; ii < indices.Length; ii += 3) {
				CollisionTriangle tri = new CollisionTriangle(points[indices[ii]], points[indices[ii+1]], points[indices[ii+2]]);
				shapes_.Add(tri);
				pos_ += tri.pos_;
			}

			int jj = shapes_.Count;
			pos_ /= jj;

			r_ = 0;
			for (int ii = 0; ii < jj; ii++) {
				CollisionShape shape = shapes_[ii];
				float dist = Vector2Util.Dist(shape.pos_, pos_);
				dist += shape.r_;
				if (dist > r_) {
					r_ = dist;
				}
			}

			jj = points_.Count;
			for (int ii=0; ii<jj; ii++) {
				points_[ii] -= pos_;
			}
		}

		public override void setScale(float scale) {
			if (scale != scale_) {
				base.setScale(scale);
				float diff = scale / scale_;
				int jj = points_.Count;
				for (int ii=0; ii<jj; ii++) {
					Vector2 point = points_[ii];
					points_[ii] = point * diff;
				}
			}
		}

		/// <summary>
		/// The base turns the triangles, and the outline offsets are turned here about pos_ by the
		/// same angle.
		/// </summary>
		public override void rotateRad(float angle) {
			base.rotateRad(angle);

			float s = Mathf.Sin(angle);
			float c = Mathf.Cos(angle);
			
			Vector2 pt = new Vector2();
			Vector2 point;
			int sz = points_.Count;
			for (int ii = 0; ii < sz; ii++) {
				point = points_[ii];
				pt.x = point.x * c - point.y * s;
				pt.y = point.x * s + point.y * c;
				points_[ii] = pt;
			}
		}

		/// <summary>
		/// Returns a copy, so callers cannot change the stored outline.
		/// </summary>
		public override List<Vector2> getRelativeOutlinePoints() {
			return new List<Vector2>(points_);
		}
	}
}
