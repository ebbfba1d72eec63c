/*
 * Generates a random-walk path of alternating straight and turned segments and animates a fading
 * trail along it. ChipLine computes the whole path once in its constructor, stopping when the walk
 * leaves the manager's bounds_, and records the direction, length, end pivot and turn flag of each
 * segment. ChipLineDrawer shares that line through reference counting (Clone adds a reference,
 * free drops it), moves a head along the pivots at the line's speed each update, rebuilds a
 * tapered strip behind the head and uploads it to a Unity mesh. All ChipLines draw from one static
 * generator, so the order in which lines are built decides their random values unless staticSeed
 * reseeds it.
 */
using System.Collections.Generic;
using UnityEngine;
using Math;

namespace Game {
	public class ChipLine : System.ICloneable, Util.IFreeable {
		/// <summary>
		/// Without staticSeed, each new line continues this generator's sequence from wherever the
		/// previous line left it.
		/// </summary>
		private static readonly Math.RandomGenerator RAND_GENERATOR = new Math.RandomGenerator(1337);
		private static readonly uint RAND_MASK = 63;
		internal static readonly float TURN_ODD_GROWTH = 2.0f;
		internal static readonly float SAME_TURN_CHANCE = 0.25f;
		public static readonly float SEGMENT_CLAMP = 2.5f;
		private static readonly Math.Range SPEED_RNG = new Math.Range(200, 250); //pixels/sec

		internal Color color_;
		internal int width_;
		internal Vector2 startPos_ = new Vector2();
		internal float spd_;
		internal Vector2 startDir_;
		internal List<bool> ccwStatus_ = new List<bool>();
		internal List<Vector2> dirs_ = new List<Vector2>();
		internal List<Vector2> pivots_ = new List<Vector2>();
		internal List<int> dists_ = new List<int>();
		internal float fadeOutTime_;
		
		internal ChipLine(Vector2 pos, Vector2 dir, float width, Color color, float fadeOutTime, ChipMgr chipMgrRef, Math.Range segmentLength)
			: this(pos, dir, width, color, fadeOutTime, chipMgrRef, segmentLength, false) {
		}

		internal ChipLine(Vector2 pos, Vector2 dir, float width, Color color, float fadeOutTime, ChipMgr chipMgrRef, Math.Range segmentLength, bool staticSeed) {
			//procedural line generation using random walk
			if (staticSeed) {
				// Packs the low six bits of the floored position and direction into bits 8-13,
				// 14-19, 20-25 and 26-31. The manager seed is at most 255 and fills bits 0-7, so
				// the fields never overlap, and the same start, direction and manager seed rebuild
				// the same path. Negative coordinates keep their two's-complement low bits, so -1
				// becomes 63.
				uint xMask = ((uint)Mathf.FloorToInt(pos.x) & RAND_MASK) << 8;
				uint yMask = ((uint)Mathf.FloorToInt(pos.y) & RAND_MASK) << 14;
				uint xDirMask = ((uint)Mathf.FloorToInt(dir.x) & RAND_MASK) << 20;
				uint yDirMask = ((uint)Mathf.FloorToInt(dir.y) & RAND_MASK) << 26;

				uint subSeed = chipMgrRef.seed_ + xMask + yMask + xDirMask + yDirMask;
				RAND_GENERATOR.setSeed(subSeed);
				RAND_GENERATOR.randFloat(); // discard the first few values after reseeding
				RAND_GENERATOR.randFloat();
				RAND_GENERATOR.randFloat();
			}

			// This speed draw comes before all path draws, and changing the order of draws here or
			// below changes every seeded path.
			float speedRngVal = RAND_GENERATOR.randFloat();
			this.spd_ = SPEED_RNG.getValue(speedRngVal);

			width_ = Mathf.FloorToInt(width);
			color_ = color;
			fadeOutTime_ = fadeOutTime;

			startPos_ = pos;
			startDir_ = dir;
			Vector2 prevPoint = startPos_;
			Vector2 prevDir = dir;
			bool prevTurnCcw = RAND_GENERATOR.randBoolean();

			// The do-while records at least one segment even when pos starts outside bounds_, so
			// the drawer can rely on index 0 existing.
			do {
				// get distance
				float segmentLengthRngVal = RAND_GENERATOR.randFloat();
				// Snaps the sampled length down to a multiple of SEGMENT_CLAMP before truncating:
				// 88.9 / 2.5 = 35.56, floored to 35, times 2.5 = 87.5, truncated to 87.
				int distance = Mathf.FloorToInt(Mathf.Floor(segmentLength.getValue(segmentLengthRngVal) / SEGMENT_CLAMP) * SEGMENT_CLAMP);
				
				// prevPoint and pos advance in step; pivots_ gets the segment's end point, while
				// the bounds test below uses pos.
				prevPoint += prevDir * distance;
				dists_.Add(distance);
				dirs_.Add(prevDir);
				pivots_.Add(prevPoint);
				ccwStatus_.Add(prevTurnCcw);

				//update position and pick new random line direct
				pos += prevDir * distance;
				// dir is never reassigned, so segments alternate between the starting direction
				// and a perpendicular turn. A straight segment is followed by a turn, and a turn
				// is followed by a return to dir, which gives a staircase path.
				if (dir != prevDir) {
					prevDir = dir;
				}
				else {
					// add bias toward turning in opposite direction
					prevTurnCcw = RAND_GENERATOR.randFloat() < SAME_TURN_CHANCE ? prevTurnCcw : !prevTurnCcw;
					prevDir = prevTurnCcw ? Math.Vector2Util.PerpCopy(prevDir) : -Math.Vector2Util.PerpCopy(prevDir);
				}
			}
			while (chipMgrRef.bounds_.containsPosWithEdge(pos));

			// This reference belongs to the creator and is released by free.
			Util.RefCountMgr.Instance.incRef(this);
		}

		/// <summary>
		/// Returns the same instance rather than a copy, so every drawer reads this line's fields,
		/// including later color_ changes, and each holder must call free once.
		/// </summary>
		public object Clone() {
			Util.RefCountMgr.Instance.incRef(this);
			return this;
		}

		public void free() {
			Util.RefCountMgr.Instance.decRef(this);
		}
	}

	public class ChipLineDrawer : Util.IUpdatedConditional, Util.IUpdated, Util.IFreeable {
		internal ChipLine line_;
		internal float leftOver_;
		/// <summary>
		/// Remaining length of the current segment. It becomes float.MaxValue once the path is
		/// exhausted, so the head keeps moving along the last direction.
		/// </summary>
		internal float distLeft_;
		internal bool ccw_;
		/// <summary>
		/// Position in the segment lists of the segment the head is on; it equals dirs_.Count once
		/// the head passes the last pivot.
		/// </summary>
		internal int index_;
		internal Vector2 dir_;
		internal Vector2 pos_;
		private float totalTime_ = 0; //seconds

		private List<Vector2> vertPositions_ = new List<Vector2>();
		private List<float> vertAlphas_ = new List<float>();

		internal GameObject gameObj_;
		private Mesh mesh_;

		internal ChipLineDrawer(ChipLine line) {
			// Takes this drawer's own reference on the line, released in free.
			line_ = line.Clone() as ChipLine;
			index_ = 0;
			leftOver_ = 0;
			pos_ = line_.startPos_;
			dir_ = line_.dirs_[index_];
			distLeft_ = line_.dists_[index_];
			ccw_ = line_.ccwStatus_[index_];
			totalTime_ = 0;

			// Outside game mode, no mesh or GameObject is created.
			if (Util.EditorUtilWrapper.IN_GAME_MODE) {
				gameObj_ = new GameObject("ChipLineDrawer", new System.Type[]{
					typeof(MeshRenderer),
					typeof(MeshFilter)
				});
				Renderer renderer = gameObj_.GetComponent<Renderer>();
				MeshFilter meshFilter = gameObj_.GetComponent<MeshFilter>();
				mesh_ = meshFilter.mesh;
				renderer.sharedMaterial = Gfx.VectorArt.WHITE_MATERIAL;
				renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
				renderer.receiveShadows = false;
			}
		}

		public void update(float elapsedTime) {
			totalTime_ += elapsedTime;

			updatePosition(elapsedTime);

			vertPositions_.Clear();
			vertAlphas_.Clear();

			float alpha = 1.0f;
			Vector2 lastPos = pos_;
			// The visible trail is half a second of travel. At spd_ 200 it is 100 pixels long, and
			// alpha falls linearly from 1 at the head to 0 at its tail.
			float lenCountdown = line_.spd_ * 0.5f;
			float lineTrail = lenCountdown;
			vertPositions_.Add(lastPos);
			vertAlphas_.Add(alpha);
			// Walks back from the head through passed pivots. With a 100 pixel trail and the head
			// 30 past pivot i, that pivot gets alpha 0.7 and 70 remain; if the next pivot is 85
			// away, the strip ends 70 along that segment at alpha 0.
			for (int i = index_ - 1; i >= 0; --i) { //iterate back through the history
				Vector2 pivot = line_.pivots_[i];
				float dist = Math.Vector2Util.Dist(pivot, lastPos);
				if (lineTrail < dist) {
					Vector2 dir = pivot - lastPos;
					dir.Normalize();
					Vector2 trailJustDep = lastPos + dir * lineTrail;
					vertPositions_.Add(trailJustDep);
					vertAlphas_.Add(0);
					lineTrail = 0;
					break;
				}
				else {
					lineTrail -= dist;
					alpha -= dist / lenCountdown;
					lastPos = pivot;
					vertPositions_.Add(lastPos);
					vertAlphas_.Add(alpha);
				}
			}
			//if trail is left, continue it back to the start position
			if (lineTrail > 0) {
				Vector2 pivot = line_.startPos_;
				float dist = Math.Vector2Util.Dist(pivot, lastPos);
				if (lineTrail < dist) {
					Vector2 dir = pivot - lastPos;
					dir.Normalize();
					Vector2 trailJustDep = lastPos + dir * lineTrail;
					vertPositions_.Add(trailJustDep);
					vertAlphas_.Add(0);
				}
				else {
					alpha -= dist / lenCountdown;
					vertPositions_.Add(pivot);
					vertAlphas_.Add(alpha);
				}
			}

			updateMesh();
		}

		public bool doneUpdating() {
			return isFinished();
		}

		private void updatePosition(float elapsedTime) {
			float d = line_.spd_ * elapsedTime;
			// A long frame may cross several pivots; each crossing snaps to the pivot and carries
			// the leftover distance into the next segment.
			while (d > distLeft_) {
				pos_ = line_.pivots_[index_];
				d -= distLeft_;
				++index_;
				if (index_ < line_.dirs_.Count) {
					dir_ = line_.dirs_[index_];
					distLeft_ = line_.dists_[index_];
				}
				else {
					distLeft_ = float.MaxValue;
				}
			}
			pos_ += dir_ * d;
			distLeft_ -= d;
		}

		private void updateMesh() {
			// Fades the whole strip over fadeOutTime_ seconds from the drawer's start: with 0.5 s,
			// after 0.25 s every vertex alpha is halved.
			float fadeOutFactor = 1.0f - Mathf.Clamp01(totalTime_ / line_.fadeOutTime_);
			// The colour and index layout below assume two border vertices per trail point, stored
			// as pairs 2i and 2i+1; the 2D positions double as UVs.
			Vector2[] uvs = PolygonUtil.GetBorderVertices(vertPositions_, line_.width_, false);
			Vector3[] vertices = PolygonUtil.To3D(uvs);
			int numVerts = vertices.Length;
			Color32[] colors = new Color32[numVerts];
			// Each gap between consecutive trail points becomes one quad of two triangles, which
			// takes six indices.
			int[] index = new int[(vertPositions_.Count - 1) * 2 * 3];

			Color32 color = line_.color_;

			int len = vertAlphas_.Count;
			for (int i = 0; i < len; ++i) {
				int index2 = i << 1;
				float alpha = vertAlphas_[i] * fadeOutFactor;
				color.a = (byte)(0xFF * alpha);
				colors[index2] = color;
				colors[index2 + 1] = color;
			}

			len = vertPositions_.Count;
			int lastIndex = -1;
			// For point i, the quad uses vertices 2i-2, 2i-1, 2i and 2i+1, split into the
			// triangles (2i, 2i-1, 2i+1) and (2i, 2i-2, 2i-1).
			for (int i = 1; i < len; ++i) {
				int j = i << 1;
				index[++lastIndex] = j;
				index[++lastIndex] = j - 1;
				index[++lastIndex] = j + 1;
				index[++lastIndex] = j;
				index[++lastIndex] = j - 2;
				index[++lastIndex] = j - 1;
			}

			mesh_.Clear();
			mesh_.vertices = vertices;
			mesh_.triangles = index;
			mesh_.uv = uvs;
			mesh_.colors32 = colors;
		}

		public bool isFinished() {
			//if out last index is last index... check disappeared
			if (index_ == line_.dirs_.Count) {
				// Finished only once the head is more than one trail length (0.5 * spd_) past the
				// last pivot, so the whole fading tail has left the path.
				bool disappear = (pos_ - line_.pivots_[index_ - 1]).magnitude > 0.5f * line_.spd_;
				return disappear;
			}
			return false;
		}

		public void finish() {
		}

		/// <summary>
		/// Releases the line reference this drawer took in its constructor.
		/// </summary>
		public void free() {
			if (Util.EditorUtilWrapper.IN_GAME_MODE) {
				Object.Destroy(mesh_);
				Object.Destroy(gameObj_);
			}

			line_.free();
		}
	}
}
