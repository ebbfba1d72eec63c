/*
 * Touch variant of the aim selector. Instead of following a hovering pointer, it keeps a build
 * position clamped to the combat area, starting at its centre, and moves it only while a finger is
 * down. Each move redraws the overlay there and fakes a UI hover at the matching screen point. A
 * release aims at the clamped release point with no drag threshold, then hands the visuals to the
 * limbo manager and closes as the base class does.
 */
using System;
using UnityEngine;
using Gfx;
using Collision;
using Input;
using Math;
using Scene;
using Util;
using Sound;

namespace Game {
   public class AimSelectorTouch : AimSelector {
      private float currTime_;
      private Vector2 buildPos_;
      private AABBox areaDims_;
      
      internal AimSelectorTouch(Tower towerRef, Targeter targeterRef, bool showPrev, bool showArrow,
                                Action<Targeter, Vector2> onAim, Action onClose) :
         base(towerRef, targeterRef, showPrev, showArrow, onAim, onClose) {
         areaDims_ = ViewportType.COMBAT_AREA.getDims();
         currTime_ = 0;
         
         // Start the preview at the combat area's centre; the base constructor has already drawn
         // one at the raw mouse position.
         buildPos_ = areaDims_.center_;
         updateOverlays(buildPos_);
      }

      public override void update(float elapsedTime) {
         base.update(elapsedTime);
         currTime_ += elapsedTime;
      }
      
      /// <summary>
      /// With no finger down the preview stays at buildPos_, which is mapped back to screen space
      /// for the fake hover.
      /// </summary>
      protected override void onMouseUp() {
         updateOverlays(buildPos_);
         mousePos_ = SceneMgr.Instance.fromViewportSpace(buildPos_, ViewportType.COMBAT_AREA);
         UiMgr uiMgrRef = GameMgr.Instance.getUiMgr();
         uiMgrRef.fakeHoverOnWindow(mousePos_);
      }

      protected override void onMouseOut() {
         updateOverlays(buildPos_);
         mousePos_ = SceneMgr.Instance.fromViewportSpace(buildPos_, ViewportType.COMBAT_AREA);
         UiMgr uiMgrRef = GameMgr.Instance.getUiMgr();
         uiMgrRef.fakeHoverOnWindow(mousePos_);
      }

      protected override void onMousePressed() {
         mousePos_ = InputMgr.Instance.getMousePosition();
         // pressedPos_ holds the raw screen position here, while buildPos_ holds the
         // viewport-space point.
         pressedPos_ = mousePos_;
         buildPos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);
         // Clamping pins a touch that lands outside the area to the area's edge.
         areaDims_.clampPos(ref buildPos_);
         mousePos_ = SceneMgr.Instance.fromViewportSpace(buildPos_, ViewportType.COMBAT_AREA);
         updateOverlays(buildPos_);
         UiMgr uiMgrRef = GameMgr.Instance.getUiMgr();
         uiMgrRef.fakeHoverOnWindow(mousePos_);
         pressed_ = true;
      }

      protected override void onMouseDown() {
         mousePos_ = InputMgr.Instance.getMousePosition();
         buildPos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);
         areaDims_.clampPos(ref buildPos_);
         updateOverlays(buildPos_);
         mousePos_ = SceneMgr.Instance.fromViewportSpace(buildPos_, ViewportType.COMBAT_AREA);
         UiMgr uiMgrRef = GameMgr.Instance.getUiMgr();
         uiMgrRef.fakeHoverOnWindow(mousePos_);
      }

      /// <summary>
      /// Dragging outside the area keeps steering the clamped build position.
      /// </summary>
      protected override void onMouseDownOut() {
         onMouseDown();
      }

      /// <summary>
      /// Unlike the base class, this checks neither pressed_ nor drag distance. The aim goes to the
      /// clamped point under the finger at release, provided area_ contains pressedPos_.
      /// </summary>
      protected override void onMouseReleased() {
         if(area_.containsPos(pressedPos_)) {
            mousePos_ = InputMgr.Instance.getMousePosition();
            buildPos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);
            areaDims_.clampPos(ref buildPos_);
            updateOverlays(buildPos_);
            mousePos_ = SceneMgr.Instance.fromViewportSpace(buildPos_, ViewportType.COMBAT_AREA);
            UiMgr uiMgrRef = GameMgr.Instance.getUiMgr();
            uiMgrRef.fakeHoverOnWindow(mousePos_);
            onAim_(targeterRef_, buildPos_);
            SoundMgr.Instance.playSound(TowerMgr.GetTowerBuildSnd());
            var limboMgr = GameMgr.Instance.getLimboMgr();
            int count = gfxObjs_.Count;
            for(int ii = 0; ii < count; ++ii) {
               GraphicSceneObject go = gfxObjs_[ii];
               limboMgr.sendFadableObj(go);
            }
            gfxObjs_.Clear();
            ListUtil.ClearAndFree(prevObjs_);
            if(arrow_ != null) {
               limboMgr.sendFadableObj(arrow_);
               arrow_ = null;
            }
            onCancel();
         }
         pressed_ = false;
      }

      /// <summary>
      /// Lifting the finger outside the area still aims, at the clamped edge point.
      /// </summary>
      protected override void onMouseReleasedOut() {
         onMouseReleased();
      }
      
      /// <summary>
      /// Also removes the escape and right mouse listeners through the base free.
      /// </summary>
      public override void free() {
         // When base.free repeats these steps, onCancel returns early and the lists and arrow are
         // already empty.
         onCancel();
         interObj_.free();
         ListUtil.ClearAndFree(gfxObjs_);
         ListUtil.ClearAndFree(prevObjs_);
         if(arrow_ != null) {
            arrow_.free();
            arrow_ = null;
         }
         base.free();
      }
   }
}
