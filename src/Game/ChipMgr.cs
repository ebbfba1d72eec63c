/*
 * Owns the chip objects and running line drawers behind one scene object registered with the scene
 * manager. setBounds defines the extended box at which ChipLine walks stop, rerolls the shared
 * seed and can add an inner grid of lines, while createChipObject adds box- or polygon-based chip
 * objects. Each frame, updateGraphics advances the drawers and frees those that finish, then lets
 * chip objects start new drawers through startChipLineDrawer, which parents each drawer under the
 * manager's GameObject. bounds_ must be set before chip objects are built, because each line's
 * walk tests it.
 */
using System.Collections.Generic;
using UnityEngine;
using Util;
using Math;
using Scene;

namespace Game {
	public class ChipMgr : SceneObject {
		private static readonly Range DEFAULT_SEGMENT_LENGTH = new Range(50, 125);
		internal const float CHIP_FADE_OUT_TIME = 0.5f;
		/// <summary>
		/// Built eagerly as a static singleton; in game mode its constructor already calls
		/// setBounds, which registers it with the scene manager.
		/// </summary>
		public static readonly ChipMgr Instance = new ChipMgr();

		private List<ChipObject> chipObjects_ = new List<ChipObject>();
		private List<ChipLineDrawer> chipDrawers_ = new List<ChipLineDrawer>();
		internal uint seed_;
		private ChipObject innerLines_;
		private GameObject gameObj_;
		/// <summary>
		/// Walk limit read by every ChipLine constructor; only setBounds changes it.
		/// </summary>
		internal Math.AABBox bounds_ = Math.AABBox.ZERO;
		
		private ChipMgr()
			: base(SceneType.COMBAT, ZGroup.CHIPS, 0) {
			if (Util.EditorUtilWrapper.IN_GAME_MODE) {
				gameObj_ = new GameObject("ChipMgrGameObj", new System.Type[]{
					typeof(SpriteRenderer)
				});
				setGameObjRef(gameObj_);
				//for sorting
				setBounds(Math.AABBox.ZERO, SceneType.COMBAT, ZGroup.BACKGROUND, false);
			}
		}

		public void setBounds(Math.AABBox bounds, SceneType sceneType) {
			setBounds(bounds, sceneType, null, true, 1f);
		}

		public void setBounds(Math.AABBox bounds, SceneType sceneType, ZGroup zGroup) {
			setBounds(bounds, sceneType, zGroup, true, 1f);
		}

		public void setBounds(Math.AABBox bounds, SceneType sceneType, ZGroup zGroup, bool innerChips) {
			setBounds(bounds, sceneType, zGroup, innerChips, 1f);
		}

		public void setBounds(Math.AABBox bounds, SceneType sceneType, ZGroup zGroup, bool innerChips, float pulseTime) {
			setBounds(bounds, sceneType, zGroup, innerChips, pulseTime, 30);
		}

		/// <summary>
		/// Drops all running drawers and the previous inner-line object. Chip objects made by
		/// createChipObject are kept, and their lines stay as they were walked against the old
		/// bounds_.
		/// </summary>
		public void setBounds(Math.AABBox bounds, SceneType sceneType, ZGroup zGroup, bool innerChips, float pulseTime, float lineSpacing) {
			Util.ListUtil.ClearAndFree(chipDrawers_);

			if (innerLines_ != null) {
				innerLines_.free();
			}

			// Each half extent is grown by 20 and truncated: a 300 by 200 box centred at (0, 0)
			// gives x from -170 to 170 and y from -120 to 120.
			float extension = 20f; //factor to push lines out so they spawn out of bounds (easier math)
			int l = Mathf.FloorToInt(bounds.width_ / 2f + extension);
			int h = Mathf.FloorToInt(bounds.height_ / 2f + extension);
			Vector2 center = bounds.center_;
			bounds_.reset(
				center.x - l, center.x + l,
				center.y - h, center.y + h
			);

			setSceneType(sceneType);

			// Keeps the manager from being added to the scene twice when setBounds is called
			// again.
			if (!inScene()) {
				SceneMgr.Instance.addSceneObject(this);
			}

			if (zGroup == null) {
				setZGroup(ZGroup.BACKGROUND);
			}
			else {
				setZGroup(zGroup);
			}

			//the seed which is used to inform every line's random seed
			seed_ = RandomMgr.Instance.randUintUpto(255);

			// The inner grid is built on the extended bounds_ with inverted directions, an
			// unseeded walk and no initial drawers, so it appears only through timed pulses when
			// pulseTime is positive.
			if (innerChips) {
				innerLines_ = new ChipObject(bounds_, lineSpacing, 1, Base.SHIELD_GREEN, 10f, DEFAULT_SEGMENT_LENGTH, this, pulseTime, true, false, false);
				chipObjects_.Add(innerLines_);
			}
		}

		public void updateGraphics(float elapsedTime) {
			//update and remove any finished line drawers
			int len = chipDrawers_.Count;
			int i = 0;
			// Swap-removal moves the last drawer into slot i, so i is not advanced after a removal
			// and len shrinks instead; drawer order is therefore not stable.
			while (i < len) {
				ChipLineDrawer line = chipDrawers_[i];
				line.update(elapsedTime);
				if (line.isFinished()) {
					NavPathUtil.RemoveAtWithLastSwap(chipDrawers_, i);
					--len;
					line.free();
				}
				else {
					++i;
				}
			}

			//try to pulse all chip objects
			len = chipObjects_.Count;
			// Runs after the drawer pass, so drawers started here get their first update inside
			// startChipLineDrawer and are not updated again this frame.
			for (int j = 0; j < len; ++j) {
				ChipObject cho = chipObjects_[j];
				cho.update(elapsedTime);
			}
		}

		public ChipObject createChipObject(Math.AABBox chipBounds, float lineSpace, int width, Color color, float fadeOutTime) {
			// The defaults are DEFAULT_SEGMENT_LENGTH and a pulseTime of -1, which leaves
			// automatic pulsing off because ChipObject.update needs a positive value.
			return createChipObject(chipBounds, lineSpace, width, color, fadeOutTime, DEFAULT_SEGMENT_LENGTH, -1);
		}
		public ChipObject createChipObject(Math.AABBox chipBounds, float lineSpace, int width, Color color, float fadeOutTime, Range segmentLength) {
			return createChipObject(chipBounds, lineSpace, width, color, fadeOutTime, segmentLength, -1);
		}
		public ChipObject createChipObject(Math.AABBox chipBounds, float lineSpace, float width, Color color, float fadeOutTime, Range segmentLength, float pulseTime) {
			return createChipObject(chipBounds, lineSpace, width, color, fadeOutTime, segmentLength, pulseTime, true);
		}
		public ChipObject createChipObject(Math.AABBox chipBounds, float lineSpace, float width, Color color, float fadeOutTime, Range segmentLength, float pulseTime, bool initialLines) {
			// In the ten-argument box constructor, the literal false becomes inverted and
			// initialLines becomes staticSeed. initialDrawers defaults to false, so no drawers
			// start here.
			ChipObject co = new ChipObject(chipBounds, lineSpace, width, color, fadeOutTime, segmentLength, this, pulseTime, false, initialLines);
			chipObjects_.Add(co);
			return co;
		}

		public ChipObject createChipObject(List<Vector2> chipPoints, float lineSpace, float width, Color color, float fadeOutTime) {
			return createChipObject(chipPoints, lineSpace, width, color, fadeOutTime, DEFAULT_SEGMENT_LENGTH, -1);
		}
		public ChipObject createChipObject(List<Vector2> chipPoints, float lineSpace, float width, Color color, float fadeOutTime, Range segmentLength) {
			return createChipObject(chipPoints, lineSpace, width, color, fadeOutTime, segmentLength, -1);
		}
		public ChipObject createChipObject(List<Vector2> chipPoints, float lineSpace, float width, Color color, float fadeOutTime, Range segmentLength, float pulseTime) {
			return createChipObject(chipPoints, lineSpace, width, color, fadeOutTime, segmentLength, pulseTime, true);
		}
		public ChipObject createChipObject(List<Vector2> chipPoints, float lineSpace, float width, Color color, float fadeOutTime, Range segmentLength, float pulseTime, bool initialLines) {
			// Here false becomes staticSeed, and initialLines decides whether every line starts a
			// drawer immediately.
			ChipObject co = new ChipObject(chipPoints, lineSpace, width, color, fadeOutTime, segmentLength, this, pulseTime, false, initialLines);
			chipObjects_.Add(co);
			return co;
		}

		internal void removeChipObject(ChipObject chipObj) {
			// Swap removal reorders the remaining chip objects.
			int index = chipObjects_.IndexOf(chipObj);
			NavPathUtil.RemoveAtWithLastSwap(chipObjects_, index);
		}

		internal void startChipLineDrawer(ChipLine chipLine, float elapsedTime) {
			// The drawer clones the line, so the line gains a reference for as long as the drawer
			// lives.
			ChipLineDrawer lineDrawer = new ChipLineDrawer(chipLine);
			chipDrawers_.Add(lineDrawer);
			lineDrawer.gameObj_.transform.parent = gameObj_.transform;
			lineDrawer.gameObj_.layer = gameObj_.layer;

			Vector3 localPosition = lineDrawer.gameObj_.transform.localPosition;
			// Offsets z by n/(n+1) * 0.001 for n children after parenting: 1 gives 0.0005 and 3
			// gives 0.00075, so newer drawers sit slightly further along z yet stay below 0.001.
			localPosition.z = (((float)gameObj_.transform.childCount) / (gameObj_.transform.childCount + 1)) * 0.001f;
			lineDrawer.gameObj_.transform.localPosition = localPosition;

			// Advances the new drawer by the time already elapsed since its nominal start, so
			// pulses that fell mid-frame stay evenly spaced.
			lineDrawer.update(elapsedTime);
		}

		public override void render(int offsetX, int offsetY) {
		}

		public override object Clone() {
			throw new System.Exception("Can't clone a singleton");
		}
	}
}
