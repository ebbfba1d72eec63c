/*
 * Draws a TECH navigation button that is highlighted whenever the player's trophy count unlocks a
 * newer tower than the count last seen for research. The constructor builds the button and a
 * chip-line outline, then runs the status check; update repeats the check every frame and ticks
 * the outline, arrow and shields. While highlighted, the outline is shown and an arrow and two
 * shields are created once. Otherwise the outline is hidden, the shields are freed, and the arrow
 * is closed and handed to limboMgrRef_.
 */
using Gfx;
using Collision;
using Game;
using Input;
using Math;
using Scene;
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;
using Limbo;

namespace Game {
	public class ResearchButton : IFreeable {
		private Vector2 pos_;
		private SceneType sceneType_;
		private LimboMgr limboMgrRef_;

		public static readonly float BTN_WIDTH       = UiButton.NAV_BTN_WIDTH;
		public static readonly float BTN_HEIGHT      = UiButton.NAV_BTN_HEIGHT;
		public static readonly float BTN_HALF_WIDTH  = BTN_WIDTH * 0.5f;
		public static readonly float BTN_HALF_HEIGHT = BTN_HEIGHT * 0.5f;
		/// <summary>
		/// Rectangle corners around the origin, shared by the chip outline and both shields.
		/// </summary>
		private static readonly List<Vector2> BTN_POINTS = ListUtil.Create(
			new Vector2(-BTN_HALF_WIDTH, -BTN_HALF_HEIGHT),
			new Vector2( BTN_HALF_WIDTH, -BTN_HALF_HEIGHT),
			new Vector2( BTN_HALF_WIDTH,  BTN_HALF_HEIGHT),
			new Vector2(-BTN_HALF_WIDTH,  BTN_HALF_HEIGHT)
		);

		private Arrow arrow_;
		private Button btn_;
		private ChipLineAnimSceneObject chipObj_;
		private List<Shield> shields_ = new List<Shield>();
		
		public ResearchButton(Vector2 pos, LimboMgr limboMgrRef, SceneType sceneType, Input.InputGroup inputGroup, Action onClick) {
			pos_ = pos;
			sceneType_ = sceneType;
			limboMgrRef_ = limboMgrRef;

			// Create button.
			AABBox btnBox = new AABBox(-BTN_HALF_WIDTH, BTN_HALF_WIDTH, -BTN_HALF_HEIGHT, BTN_HALF_HEIGHT);
			Text btnTxt = new Text("TECH", FontMgr.RECKENER, UiButton.BTN_FONT_SIZE, Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
			btnBox.moveTo(pos);
			btnTxt.move(Vector2Util.UNIT_Y * 2f);
			// The button is drawn in the overlay group at z-index 1, alongside the outline.
			btn_ = new Button(btnBox, btnTxt, sceneType, ZGroup.OVERLAY, 1, inputGroup.flag_, onClick);
			chipObj_ = new ChipLineAnimSceneObject(BTN_POINTS, 4, 0f, Base.SHIELD_GREEN, sceneType, ZGroup.OVERLAY, 1);
			SceneMgr.Instance.addSceneObject(chipObj_);
			chipObj_.moveTo(pos);

			// Runs once here so the highlight is already correct before the first update.
			updateNewAvailableStatus();

			btnTxt.free();
		}

		/// <summary>
		/// Scans tower types from index 1 and returns the one with the highest unlock requirement
		/// that does not exceed trophyCount. The &gt;= makes ties go to the later index, and the
		/// result is null when no requirement qualifies. With requirements 0, 5 and 10 and 7
		/// trophies, it returns the type requiring 5.
		/// </summary>
		private static TowerType GetLatestUnlockForTrophies(int trophyCount) {
			TowerType latest = null;
			uint latestTrophyRequired = 0;

			for (int i = 1; i < CustomEnum<TowerType>.SIZE.val_; i++) {
				TowerType type = CustomEnum<TowerType>.Typecast(i);
				uint unlockReq = type.getUnlockRequirement();

				if (unlockReq <= trophyCount) {
					if (unlockReq >= latestTrophyRequired) {
						latest = type;
						latestTrophyRequired = unlockReq;
					}
				}
			}

			return latest;
		}

		public void update(float elapsedTime) {
			updateNewAvailableStatus();
			chipObj_.update(elapsedTime);

			if (arrow_ != null) {
				arrow_.update(elapsedTime);
			}

			foreach (Shield shield in shields_) {
				shield.update(elapsedTime);
			}
		}

		private void updateNewAvailableStatus() {
			int tutorialTowerTrophCount = PlayerStats.Instance.getLastSeenResearchTrophies();
			int currTrophyCount = PlayerStats.Instance.getTrophiesUnlocked();

			TowerType tutorialTower = GetLatestUnlockForTrophies(tutorialTowerTrophCount);
			TowerType currMaxTower = GetLatestUnlockForTrophies(currTrophyCount);

			// The same result for both counts means nothing new has unlocked since research was
			// last seen; two nulls also count as the same. Before the tutorial is finished, the
			// highlight is always off.
			if (tutorialTower == currMaxTower || !PlayerStats.Instance.hasFinishedTutorial()) {
				chipObj_.setVisible(false);
				ListUtil.ClearAndFree(shields_);

				if (arrow_ != null) {
					arrow_.close();
					// The arrow is handed to the limbo manager after close rather than freed here.
					// Clearing the reference means the next highlight builds a fresh arrow.
					limboMgrRef_.sendUpdatedObj(arrow_);
					arrow_ = null;
				}
			} else {
				chipObj_.setVisible(true);

				if (arrow_ == null) {
					arrow_ = new Arrow(btn_.getBounds(), sceneType_,
						WindowPositions.TOP, float.MaxValue, limboMgrRef_);
				}

				// Shields are added only when the list is empty, so repeated frames in the
				// highlighted state do not pile up more.
				if (shields_.Count == 0) {
					shields_.Add(new Shield(pos_, BTN_POINTS, 2f, sceneType_, limboMgrRef_, ZGroup.OVERLAY, ZGroup.OVERLAY, true, false, false, 0.75f, 3f, true, Base.SHIELD_GREEN));
					shields_.Add(new Shield(pos_, BTN_POINTS, 2.5f, sceneType_, limboMgrRef_, ZGroup.OVERLAY, ZGroup.OVERLAY, true, false, false, 0.75f, 3f, true, Base.SHIELD_GREEN));
				}
			}
		}

		/// <summary>
		/// Unlike the status check, this frees a live arrow directly instead of passing it to the
		/// limbo manager.
		/// </summary>
		public void free() {
			if (arrow_ != null) {
				arrow_.free();
			}

			btn_.free();
			ListUtil.ClearAndFree(shields_);
			chipObj_.free();
		}
	}
}
