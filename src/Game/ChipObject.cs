/*
 * Lays out ChipLine walks along either an axis-aligned box or a closed polygon and decides when
 * each one starts a drawer in ChipMgr. Both construction paths space lines evenly along each side,
 * build them immediately (so the manager's bounds_ must already be set) and wrap them in a Deck
 * for timed pulsing. update fires one line per elapsed pulse period, while pulse, pulse(lineQty)
 * and partialPulse start drawers on demand. free unregisters the object from the manager and
 * releases the lines.
 */
using System.Collections.Generic;
using UnityEngine;
using Math;
using Util;

namespace Game {
	public class ChipObject : Util.IFreeable {
		private List<ChipLine> lines_ = new List<ChipLine>();

		private ChipMgr chipMgrRef_;
		private float currTime_;
		private float pulseTime_;
		/// <summary>
		/// Source of the next line for timed pulses; it is built over lines_ after all lines exist.
		/// </summary>
		private Deck<ChipLine> lineDeck_;

		public ChipObject(Math.AABBox bounds, float lineSpacing, float width, UnityEngine.Color color, float fadeOutTime, Math.Range segmentLength, ChipMgr chipMgrRef)
			: this(bounds, lineSpacing, width, color, fadeOutTime, segmentLength, chipMgrRef, -1, false, true, false) {
		}
		public ChipObject(Math.AABBox bounds, float lineSpacing, float width, UnityEngine.Color color, float fadeOutTime, Math.Range segmentLength, ChipMgr chipMgrRef, float pulseTime)
			: this(bounds, lineSpacing, width, color, fadeOutTime, segmentLength, chipMgrRef, pulseTime, false, true, false) {
		}
		public ChipObject(Math.AABBox bounds, float lineSpacing, float width, UnityEngine.Color color, float fadeOutTime, Math.Range segmentLength, ChipMgr chipMgrRef, float pulseTime, bool inverted)
			: this(bounds, lineSpacing, width, color, fadeOutTime, segmentLength, chipMgrRef, pulseTime, inverted, true, false) {
		}
		public ChipObject(Math.AABBox bounds, float lineSpacing, float width, UnityEngine.Color color, float fadeOutTime, Math.Range segmentLength, ChipMgr chipMgrRef, float pulseTime, bool inverted, bool staticSeed)
			: this(bounds, lineSpacing, width, color, fadeOutTime, segmentLength, chipMgrRef, pulseTime, inverted, staticSeed, false) {
		}

		public ChipObject(Math.AABBox bounds, float lineSpacing, float width, UnityEngine.Color color, float fadeOutTime, Math.Range segmentLength, ChipMgr chipMgrRef, float pulseTime, bool inverted, bool staticSeed, bool initialDrawers) {
			chipMgrRef_ = chipMgrRef;

			// create line objects
			float flLineSpace;
			Vector2 pos;

			//vertical lines
			int numV = (int)Mathf.Max(1, bounds.height_ / lineSpacing);
			// Places numV lines at equal gaps, leaving a gap at each end: a height of 100 and
			// spacing of 30 give numV 3 (truncated from 3.33) and offsets 25, 50 and 75 from t_.
			// Each offset gets one line on the l_ edge and one on the r_ edge.
			flLineSpace = bounds.height_ / (numV + 1);
			for (int i = 0; i < numV; ++i) {
				float cpos = (i + 1) * flLineSpace;
				pos.x = bounds.l_;
				pos.y = bounds.t_ + cpos;
				// Without inverted, the line on l_ heads along -x and the one on r_ along +x;
				// inverted flips both.
				lines_.Add(new ChipLine(pos, inverted ? Math.Vector2Util.UNIT_X : Math.Vector2Util.NEG_UNIT_X, width, color, fadeOutTime, chipMgrRef, segmentLength, staticSeed));
				pos.x = bounds.r_;
				pos.y = bounds.t_ + cpos;
				lines_.Add(new ChipLine(pos, inverted ? Math.Vector2Util.NEG_UNIT_X : Math.Vector2Util.UNIT_X, width, color, fadeOutTime, chipMgrRef, segmentLength, staticSeed));
			}

			//horizontal lines
			int numH = (int)Mathf.Max(1, bounds.width_ / lineSpacing);
			// Uses the same spacing along the width, with a pair of lines on the t_ and b_ edges,
			// so the box yields 2 * (numV + numH) lines.
			flLineSpace = bounds.width_ / (numH + 1);
			for (int i = 0; i < numH; ++i) {
				float cpos = (i + 1f) * flLineSpace;
				pos.x = bounds.l_ + cpos;
				pos.y = bounds.t_;
				lines_.Add(new ChipLine(pos, inverted ? Math.Vector2Util.UNIT_Y : Math.Vector2Util.NEG_UNIT_Y, width, color, fadeOutTime, chipMgrRef, segmentLength, staticSeed));
				pos.x = bounds.l_ + cpos;
				pos.y = bounds.b_;
				lines_.Add(new ChipLine(pos, inverted ? Math.Vector2Util.NEG_UNIT_Y : Math.Vector2Util.UNIT_Y, width, color, fadeOutTime, chipMgrRef, segmentLength,staticSeed));
			}

			// Starts every line at once, with no time offset.
			if (initialDrawers) {
				foreach (ChipLine cl in lines_) {
					chipMgrRef_.startChipLineDrawer(cl, 0);
				}
			}

			currTime_ = 0f;
			pulseTime_ = pulseTime;
			lineDeck_ = new Deck<ChipLine>(lines_);
		}

		public ChipObject(System.Collections.Generic.List<UnityEngine.Vector2> boundPoints, float lineSpace, float width, UnityEngine.Color color, float fadeOutTime, Math.Range segmentLength, ChipMgr chipMgrRef)
			: this(boundPoints, lineSpace, width, color, fadeOutTime, segmentLength, chipMgrRef, -1f, true, true) {
		}
		public ChipObject(System.Collections.Generic.List<UnityEngine.Vector2> boundPoints, float lineSpace, float width, UnityEngine.Color color, float fadeOutTime, Math.Range segmentLength, ChipMgr chipMgrRef, float pulseTime)
			: this(boundPoints, lineSpace, width, color, fadeOutTime, segmentLength, chipMgrRef, pulseTime, true, true) {
		}
		public ChipObject(System.Collections.Generic.List<UnityEngine.Vector2> boundPoints, float lineSpace, float width, UnityEngine.Color color, float fadeOutTime, Math.Range segmentLength, ChipMgr chipMgrRef, float pulseTime, bool staticSeed, bool initialDrawers) {
			chipMgrRef_ = chipMgrRef;

			// create line objects
			float fLineSpace;
			
			// Treats boundPoints as a closed loop: starting from the last point makes the first
			// side run from the last point back to the first.
			Vector2 lastPos = ListUtil.Last(boundPoints);
			foreach (Vector2 currPoint in boundPoints) {
				Vector2 diff = currPoint - lastPos;
				float length = diff.magnitude;
				// Repeated points are skipped without producing lines.
				if (length <= 0) {
					lastPos = currPoint;
					continue;
				}
				// Uses the same even spacing as the box case: a side of 100 with spacing 30 gets 3
				// lines, at 25, 50 and 75 along it.
				int num = (int)Mathf.Max(1, length / lineSpace);
				fLineSpace = length / (num + 1);
				diff /= length; // scale down to unit vector
				// Each line starts perpendicular to its side; which way it faces follows from the
				// winding of boundPoints and from PerpCopy.
				Vector2 line = Math.Vector2Util.PerpCopy(diff);

				for (int i = 0; i < num; ++i) {
					Vector2 currPos = lastPos + diff * fLineSpace * (i + 1);
					lines_.Add(new ChipLine(currPos, line, width, color, fadeOutTime, chipMgrRef, segmentLength, staticSeed));
				}

				lastPos = currPoint;
			}

			if (initialDrawers) {
				foreach (ChipLine cl in lines_) {
					chipMgrRef_.startChipLineDrawer(cl, 0);
				}
			}

			currTime_ = 0f;
			pulseTime_ = pulseTime;
			lineDeck_ = new Deck<ChipLine>(lines_);
		}

		internal void update(float elapsedTime) {
			// A pulseTime of zero or less disables timed pulsing, as the -1 default in the create
			// overloads does.
			if (pulseTime_ > 0.0f) {
				currTime_ += elapsedTime;
				// Catches up on long frames: with pulseTime 1 and currTime_ 2.5, two lines start,
				// given 1.5 and 0.5 seconds of head start, which is the time since each pulse
				// boundary.
				while (currTime_ >= pulseTime_) {
					currTime_ -= pulseTime_;
					ChipLine cl = lineDeck_.drawNext();
					chipMgrRef_.startChipLineDrawer(cl, currTime_);
				}
			}
		}

		public void setPulseTime(float pulseTime) {
			pulseTime_ = pulseTime;
		}

		public float getPulseTime() {
			return pulseTime_;
		}

		public void setColor(Color color) {
			// Lines are shared with their running drawers, which read color_ every frame, so
			// active trails change colour too.
			foreach (ChipLine cl in lines_) {
				cl.color_ = color;
			}
		}

		public void pulse() {
			foreach (ChipLine cl in lines_) {
				chipMgrRef_.startChipLineDrawer(cl, 0);;
			}
		}

		public void pulse(uint lineQty) {
			float lineRatio = (float)lineQty / lines_.Count;
			float d = RandomMgr.Instance.randFloat();
			foreach (ChipLine cl in lines_) {
				d += lineRatio;
				if (d > 1) {
					--d;
					chipMgrRef_.startChipLineDrawer(cl, 0);
				}
			}
		}

		public void partialPulse(Math.Range pulseRatioRange) {
			float d = RandomMgr.Instance.randFloat();
			float lower = pulseRatioRange.start_;
			float higher = pulseRatioRange.end_;
			foreach (ChipLine cl in lines_) {
				// Uses the same accumulation, but each line adds a random ratio drawn between
				// lower and higher, so over a long list the fraction of lines started stays
				// roughly within those bounds.
				d += RandomMgr.Instance.randFloatBetween(lower, higher);
				if (d > 1) {
					--d;
					chipMgrRef_.startChipLineDrawer(cl, 0);
				}
			}
		}

		public void free() {
			// Clearing chipMgrRef_ makes a second free skip the manager removal.
			if (chipMgrRef_ != null) {
				chipMgrRef_.removeChipObject(this);
				chipMgrRef_ = null;
			}
			// Running drawers took their own references through Clone and release them separately
			// in their own free.
			ListUtil.ClearAndFree(lines_);
		}
	}
}
