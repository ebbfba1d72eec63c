/*
 * Draws an animated closed outline as a strip of quads. The constructor measures the loop's
 * perimeter, appends the midpoint of the closing edge, and splits the perimeter into pulseCount
 * equal pulse lengths. update only accumulates time. Each render call runs updateVerts, which
 * walks from that midpoint around the loop and back, emitting left/right vertex pairs with mitred
 * corners and a hard color step at every pulse boundary, then rebuilds the mesh from those pairs.
 * The boundaries slide forward along the path as time grows, repeating every PULSE_DURATION.
 */
using UnityEngine;
using UnityEngine.Rendering;

using Gfx;
using GameUtil;
using Loading;
using Math;
using Scene;
using Util;

using System;
using System.Collections.Generic;

namespace Game
{
	/**
	 * A scene object which renders a colored moving line along a
	 * path from point to point. For use in chip overlay effects
	 * where the size and resolution of the filled in path are either
	 * very small or in motion.
	 */
	public class ChipLineAnimSceneObject : SceneObject
	{
		/// <summary>
		/// The points are treated as a closed loop, with an implied edge from the last point back
		/// to the first. For example, a 10x10 square with pulseCount 4 gives a perimeter of 40 and
		/// a pulse length of 10.
		/// </summary>
		public ChipLineAnimSceneObject(List<Vector2> points, int pulseCount,
		                                float offsetRatio, Color color,
		                                SceneType sceneType, ZGroup zgroup,
		                                int zIndex)
		: base(sceneType, zgroup, zIndex)
		{
			// gameObj_ and mesh_ are only created here in game mode; outside it they stay unset.
			if (EditorUtilWrapper.IN_GAME_MODE)
			{
				gameObj_ = new GameObject("ChipLineAnimSceneObject",
				                              typeof(MeshRenderer),
				                              typeof(MeshFilter));
				
				Renderer renderer = gameObj_.GetComponent<Renderer>();
				MeshFilter meshFilter = gameObj_.GetComponent<MeshFilter>();
				// Reading MeshFilter.mesh gives this object its own mesh instance, which render
				// clears and refills on every call.
				mesh_ = meshFilter.mesh;
				renderer.sharedMaterial = VectorArt.WHITE_MATERIAL;
				
				renderer.shadowCastingMode = ShadowCastingMode.Off;
				renderer.receiveShadows = false;
				
				setGameObjRef(gameObj_);
			}
			
			this.alpha_ = 1.0f;
			this.offsetRatio_ = offsetRatio;
			points_ = new List<Vector2>(points);
			
			totalLength_ = 0;
			// lastPoint starts at the final point, so the first iteration adds the closing edge
			// back to points_[0]. For the square, the sum is 10+10+10+10 = 40.
			Vector2 lastPoint = ListUtil.Last(points_);
			foreach (Vector2 v in points_)
			{
				totalLength_ += Vector2Util.Dist(lastPoint, v);
				lastPoint = v;
			}
			// The appended midpoint is where updateVerts starts and ends the walk. Because the
			// seam lies on a straight stretch, both ends use plain perpendicular offsets and line
			// up, instead of needing a mitre.
			points_.Add((lastPoint + points_[0]) * 0.5f);
			
			pulseCount_ = pulseCount;
			// With pulseCount 4 and a perimeter of 40, each pulse is 10 units long.
			pulseLength_ = totalLength_ / pulseCount_;
			setColor(color);
		}
		
		private ChipLineAnimSceneObject(ChipLineAnimSceneObject o)
		: base(o)
		{
			currTime_ = o.currTime_;
			
			alpha_ = o.alpha_;
			offsetRatio_ = o.offsetRatio_;
			points_ = new List<Vector2>(o.points_);
			
			totalLength_ = o.totalLength_;
			pulseCount_ = o.pulseCount_;
			pulseLength_ = o.pulseLength_;
			startColor_ = o.startColor_;
			endColor_ = o.endColor_;
			
			if (EditorUtilWrapper.IN_GAME_MODE)
			{
				// Instantiate duplicates the source GameObject, and reading .mesh afterwards gives
				// the clone a mesh separate from the source's.
				gameObj_ = UnityEngine.Object.Instantiate(o.gameObj_) as GameObject;
				
				MeshFilter meshFilter = gameObj_.GetComponent<MeshFilter>();
				mesh_ = meshFilter.mesh;
				
				setGameObjRef(gameObj_);
			}
		}
		
		private ChipLineAnimSceneObject() {}
		
		
		public void move(Vector2 dist)
		{
			// This keeps the current z, while moveTo converts the Vector2 and so sets z to 0.
			gameObj_.transform.position += new Vector3(dist.x, dist.y);
		}
		
		public void moveTo(Vector2 pos)
		{
			gameObj_.transform.position = pos;
		}
		
		public void setColor(Color color)
		{
			startColor_ = color;
			// Pulses shade between the given color and this darker copy.
			endColor_ = ColorUtil.DarkenedCopy(startColor_, 0.67f);
		}
		
		public void setAlpha(float alpha)
		{
			// The new alpha reaches the mesh only on the next render, when updateVerts writes it
			// into both colors.
			alpha_ = alpha;
		}
		
		public float getAlpha() { return alpha_; }
		
		
		public override void update(float elapsedTime)
		{
			base.update(elapsedTime);
			// currTime_ only grows; updateVerts reads it modulo PULSE_DURATION.
			currTime_ += elapsedTime;
		}
		
		public override void render(int offsetX, int offsetY)
		{
				// The vertex lists are rebuilt from the current time on every render call, not
				// only when something changes.
				updateVerts();
				int count = vertPositions_.Count;
				// The UVs reuse the 2D vertex positions.
				Vector2[] uv = vertPositions_.ToArray();
				Vector3[] vertices = PolygonUtil.To3D(uv);
				Color32[] vertColors = vertColors_.ToArray();
				
				// Vertices come in left/right pairs, and each run of four (two consecutive pairs)
				// forms one independent quad split into two triangles. updateVerts always emits a
				// multiple of four vertices.
				int[] triangles = new int[(count / 4) * 6];
				int triIndex = -1;
				for (int i = 0; i < count; i += 4)
				{
					triangles[++triIndex] = i + 2;
					triangles[++triIndex] = i + 3;
					triangles[++triIndex] = i + 1;
					triangles[++triIndex] = i + 2;
					triangles[++triIndex] = i;
					triangles[++triIndex] = i + 1;
				}
				// Clearing first ensures the old triangle list never indexes past a shorter new
				// vertex array.
				mesh_.Clear();
				mesh_.vertices = vertices;
				mesh_.triangles = triangles;
				mesh_.uv = uv;
				mesh_.colors32 = vertColors;
		}
		
		private float currTime_;
		
		private float offsetRatio_;
		private float alpha_;
		private List<Vector2> points_;
		private float totalLength_;
		private int pulseCount_;
		private float pulseLength_;
		
		private GameObject gameObj_;
		private Mesh mesh_;
		private Color startColor_;
		private Color endColor_;
		
		/// <summary>
		/// These are reusable buffers, filled by updateVerts and read by render.
		/// </summary>
		private List<Vector2> vertPositions_ = new List<Vector2>();
		private List<Color32> vertColors_ = new List<Color32>();
		
		private void updateVerts()
		{
			vertPositions_.Clear();
			vertColors_.Clear();
			
			// This gives the fraction of the current pulse cycle, in [0, 1).
			float currTime = (currTime_)%NavPathSceneObject.PULSE_DURATION/NavPathSceneObject.PULSE_DURATION;
			
			// currPos is the distance from the walk's start to the first pulse boundary. For
			// example, with a pulse length of 10 and a fraction of 0.3, the first boundary lies 3
			// units along the path.
			float currPos = pulseLength_ * currTime % pulseLength_;
			float halfWidth = NavPathSceneObject.LINE_WIDTH * 0.5f;
			
			// The walk begins at the appended midpoint, and the first segment runs to points_[0].
			Vector2 originPoint = ListUtil.Last(points_), tail = points_[0];
			
			Vector2 tmp = tail - originPoint;
			float tailSegmentLength = tmp.magnitude;
			tmp.Normalize();
			
			Vector2 prevPerpOffsets;
			
			float segmentLength = tailSegmentLength;
			float totalSegmentLength;
			
			Color c0 = startColor_, c1 = endColor_;
			c0.a = alpha_;
			c1.a = alpha_;
			
			// The starting pair uses a plain perpendicular offset, which the closing remainder
			// segment matches.
			prevPerpOffsets = Vector2Util.PerpCopy(tmp);
			prevPerpOffsets *= halfWidth;
			
			vertPositions_.Add(originPoint - prevPerpOffsets);
			vertPositions_.Add(originPoint + prevPerpOffsets);
			// The color weight depends on how far the next boundary is, so the color changes
			// steadily along a pulse.
			Color v = ColorUtil.LerpColor(c1, c0, 1.0f - currPos / pulseLength_);
			vertColors_.Add(v);
			vertColors_.Add(v);
			
			Vector2 prevDir = tmp;
			
			int count = points_.Count;
			// Each iteration finishes the segment from originPoint to tail, using corner only to
			// compute the mitre at tail.
			for (int i = 1; i < count; i++)
			{
				Vector2 corner = points_[i];
				
				tmp = corner - tail;
				float headSegmentLength = tmp.magnitude;
				tmp.Normalize();
				
				// This is the mitred offset at the tail, so neighbouring segments meet without
				// gaps.
				Vector2 headPerpOffsets = GetBorderOffset(prevDir, tmp, halfWidth);
				
				Vector2 currPos2d = originPoint;
				
				Vector2 currPerpOffset;
				
				totalSegmentLength = segmentLength;
				
				// This emits a boundary at every whole pulse that falls inside the remaining
				// segment. In the square example with currPos 3, the first 5-unit segment gets a
				// boundary after 3 units, leaving 2.
				while (segmentLength > currPos)
				{
					segmentLength -= currPos;
					currPos2d += prevDir * currPos;
					
					// The half-width offset is interpolated between the start-corner and
					// end-corner offsets by the fraction of the segment still remaining.
					currPerpOffset = Vector2Util.Lerp(headPerpOffsets, prevPerpOffsets,
						segmentLength / totalSegmentLength);
					
					vertPositions_.Add(currPos2d - currPerpOffset);
					vertPositions_.Add(currPos2d + currPerpOffset);
					// Two pairs at the same spot, colored c0 then c1, close one quad and open the
					// next, so the color steps sharply instead of blending across the boundary.
					vertColors_.Add(c0);
					vertColors_.Add(c0);
					vertPositions_.Add(currPos2d - currPerpOffset);
					vertPositions_.Add(currPos2d + currPerpOffset);
					vertColors_.Add(c1);
					vertColors_.Add(c1);
					
					// After the first boundary, the following boundaries are one full pulse apart.
					currPos = pulseLength_;
				}
				
				// The leftover distance to the next boundary carries into the next segment. In the
				// example, 10 - 2 leaves 8.
				currPos -= segmentLength;
				
				v = ColorUtil.LerpColor(c1, c0, 1.0f - currPos / pulseLength_);
				
				// This brings currPos2d to the tail. The pair closes the current quad, and the
				// identical pair below opens the next segment's first quad.
				currPos2d += prevDir * segmentLength;
				vertPositions_.Add(currPos2d - headPerpOffsets);
				vertPositions_.Add(currPos2d + headPerpOffsets);
				vertColors_.Add(v);
				vertColors_.Add(v);
				
				vertPositions_.Add(tail - headPerpOffsets);
				vertPositions_.Add(tail + headPerpOffsets);
				vertColors_.Add(v);
				vertColors_.Add(v);
				
				prevPerpOffsets = headPerpOffsets;
				
				originPoint = tail;
				tail = corner;
				
				segmentLength = headSegmentLength;
				
				prevDir = tmp;
			}
			
// remainder tail
			
			prevDir = tail - originPoint;
			
			// The final segment runs from the last original point to the appended midpoint,
			// closing the loop.
			segmentLength = prevDir.magnitude;
			prevDir.Normalize();
			
			// A plain perpendicular offset is used here so the end matches the starting pair at
			// the midpoint.
			Vector2 headPerpOffsets2 = Vector2Util.PerpCopy(prevDir);
			headPerpOffsets2 *= halfWidth;
			
			Vector2 currPos2d2 = originPoint;
			
			totalSegmentLength = segmentLength;
			
			Vector2 currPerpOffset2;
			while (segmentLength > currPos)
			{
				segmentLength -= currPos;
				currPos2d2 += prevDir * currPos;
				
				currPerpOffset2 = Vector2Util.Lerp(headPerpOffsets2,
					prevPerpOffsets, segmentLength / totalSegmentLength);
				
				vertPositions_.Add(currPos2d2 - currPerpOffset2);
				vertPositions_.Add(currPos2d2 + currPerpOffset2);
				vertColors_.Add(c0);
				vertColors_.Add(c0);
				vertPositions_.Add(currPos2d2 - currPerpOffset2);
				vertPositions_.Add(currPos2d2 + currPerpOffset2);
				vertColors_.Add(c1);
				vertColors_.Add(c1);
				
				currPos = pulseLength_;
			}
			vertPositions_.Add(tail - headPerpOffsets2);
			vertPositions_.Add(tail + headPerpOffsets2);
			// Since the perimeter is a whole number of pulses, the remaining distance here equals
			// the starting one, so the seam color matches the opening pair.
			vertColors_.Add(ColorUtil.LerpColor(c1, c0, 1.0f - (currPos - segmentLength) / pulseLength_));
			vertColors_.Add(ListUtil.Last(vertColors_));
		}
		
		/// <summary>
		/// This returns the mitre offset at a corner. It takes the perpendicular of the bisecting
		/// direction and divides halfWidth by the dot of nextDir with that bisector, keeping the
		/// strip's width constant. For example, a 90-degree turn gives a dot of about 0.707, so the
		/// offset is about 1.414 times halfWidth.
		/// </summary>
		private static Vector2 GetBorderOffset(Vector2 prevDir, Vector2 nextDir, float halfWidth)
		{
			Vector2 MFHDirection = nextDir+prevDir;
			MFHDirection.Normalize();
			Vector2 MHBX = Vector2Util.PerpCopy(MFHDirection);
			float TDOTB = Vector2Util.Dot(nextDir, MFHDirection);
			
			if (TDOTB > 0)
			{
				MHBX *= halfWidth / TDOTB;
			}
			else if (TDOTB < 0)
			{
				MHBX *= halfWidth / -TDOTB;
			}
			else if (MHBX == Vector2Util.ZERO)
			{
				// When the directions are exactly opposite, their sum is zero and Normalize leaves
				// it zero, so the perpendicular of nextDir is used instead.
				MHBX = Vector2Util.PerpCopy(nextDir);
				MHBX.Normalize();
				MHBX *= halfWidth; // theta = Mathf.PI / 2 so sin(theta) = 1
			}
			else // sin(theta) = 1
			{
				MHBX *= halfWidth;
			}
			
			return MHBX;
		}
		
		#region cloneable
		
		public override object Clone()
		{
			// The clone copies timing, geometry and colors and gets its own GameObject and mesh.
			ChipLineAnimSceneObject cloned_ = new ChipLineAnimSceneObject(this);
			return cloned_;
		}
		
		#endregion
		
		#region freeable
		
		public override void free()
		{
			if (EditorUtilWrapper.IN_GAME_MODE)
			{
				// getting recursive mesh creation hang-ups when the mesh shared
				// by the filter is perpetually overwritten and only destroyed
				// at the end of the cloning process, so instead destroy all
				// old meshes where we can before overwriting them
				MeshFilter[] toDestroy = gameObj_.GetComponentsInChildren<MeshFilter>(true);
				foreach (MeshFilter mf in toDestroy)
					if (mf != null && mf.sharedMesh != null)
						UnityEngine.Object.Destroy(mf.sharedMesh);
				
				// The meshes are destroyed above before the object itself, and base.free runs
				// last.
				UnityEngine.Object.Destroy(gameObj_);
			}
			
			base.free();
		}
		
		#endregion
	}
}
