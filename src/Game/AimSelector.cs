/*
 * Lets the player pick an aim point for a tower's targeter inside the combat area. The constructor
 * registers an interactive object covering that area, plus Escape and right-mouse listeners that
 * route to onCancel. It then draws range overlays and an optional arrow from the tower. Mouse
 * callbacks redraw the overlay at the pointer through updateOverlays. A press and release within a
 * two-unit drift calls onAim_ with the pressed point, hands the visuals to the limbo manager to
 * fade, and closes through onCancel, which calls onClose_. free must still be called afterwards,
 * since only free removes the cancel listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Gfx;
using Math;
using Util;
using Input;
using Collision;
using Scene;
using Sound;

namespace Game {
   public class AimSelector : ISelector, IFreeable {
      protected Tower towerRef_;
      protected Targeter targeterRef_;
      protected GameMap gameMapRef_;
      protected CollisionShape area_;
      protected InteractiveObject interObj_;
      protected List<Vector2> linePoints_ = new List<Vector2>();
      protected List<GraphicSceneObject> gfxObjs_ = new List<GraphicSceneObject>();
      /// <summary>
      /// Overlay of the targeter's current range, shown at half alpha when showPrev is set.
      /// Otherwise it stays the empty initializer list, so the loops over it do nothing.
      /// </summary>
      protected List<GraphicSceneObject> prevObjs_ = new List<GraphicSceneObject>();
      protected GraphicSceneObject arrow_;
      /// <summary>
      /// Viewport-space point where an in-area press began; the aim is taken from here, not from
      /// the release point.
      /// </summary>
      protected Vector2 pressedPos_;
      protected Vector2 mousePos_;
      protected Vector2 towerPos_;
      protected Vector2 targeterPos_;
      /// <summary>
      /// Vector from the tower to the previewed aim point, used to orient the arrow.
      /// </summary>
      protected Vector2 dir_;
      protected bool cancelled_;
      /// <summary>
      /// True between an in-area press and its release, and cleared once the pointer drifts more
      /// than two units, so a drag never counts as a click.
      /// </summary>
      protected bool pressed_;
      protected Action<Targeter, Vector2> onAim_;
      protected Action onClose_;
      /// <summary>
      /// Shared scratch list for building arrow vertices; it is cleared after each use.
      /// </summary>
      private static List<Vector2> Points = new List<Vector2>();
      /// <summary>
      /// Cache of one arrow graphic per tower color; callers only get clones of these.
      /// </summary>
      private static readonly Dictionary<Color, Graphic> Arrows = new Dictionary<Color, Graphic>();

      internal AimSelector(Tower towerRef, Targeter targeterRef, bool showPrev, bool showArrow,
                           Action<Targeter, Vector2> onAim, Action onClose) {
         towerRef_ = towerRef;
         towerPos_ = towerRef_.getPosition();
         gameMapRef_ = GameMgr.Instance.getGameMap();
         targeterRef_ = targeterRef;
         onAim_ = onAim;
         onClose_ = onClose;
         
         AABBox bounds = ViewportType.COMBAT_AREA.getDims();
         area_ = new CollisionPoly(bounds);
         interObj_ = new InteractiveObject(area_, SceneType.COMBAT, ZGroup.CELL_SELECTION,
                                 0, InputGroup.GAMEPLAY.flag_, false,
                                 onMousePressed, onMouseUp, onMouseOut,
                                 onMouseDown, onMouseDownOut,
                                 onMouseReleased, onMouseReleasedOut);
         InputMgr.Instance.addInteractiveObject(interObj_);
         InputMgr.Instance.addInputActionListener(InputAction.ESCAPE, InputState.PRESSED,
                                                  InputGroup.GAMEPLAY.flag_, onCancel);
         InputMgr.Instance.addInputActionListener(InputAction.RIGHT_MOUSE, InputState.PRESSED,
                                                  InputGroup.GAMEPLAY.flag_, onCancel);

         
         // Initial overlay at the targeter's real position; the updateOverlays call at the end of
         // the constructor replaces it if the mouse is already in the combat area.
         gfxObjs_ = targeterRef_.getRngOverlay(towerRef_.statObj_);
         dir_ = targeterRef_.getPosition();
         // Kept so updateOverlays can move the targeter back after previewing another spot.
         targeterPos_ = targeterRef_.getPosition();
         if(showPrev) {
            prevObjs_ = targeterRef_.getRngOverlay(towerRef_.statObj_);            
         }
         
         int count = gfxObjs_.Count;
         for(int ii = 0; ii < count; ++ii) {
             GraphicSceneObject go = gfxObjs_[ii];
             SceneMgr.Instance.addSceneObject(go);
         }

         count = prevObjs_.Count;
         for(int ii = 0; ii < count; ++ii) {
            GraphicSceneObject go = prevObjs_[ii];
            go.setAlpha(0.5f);
            SceneMgr.Instance.addSceneObject(go);
         }
         
         if(showArrow) {
            Graphic arrowGfx = CreateArrowGfx(towerRef.type_.color_);
            arrow_ = new GraphicSceneObject(arrowGfx, SceneType.COMBAT, 
                                            towerPos_, ZGroup.CELL_SELECTION);
            arrowGfx.free();
            SceneMgr.Instance.addSceneObject(arrow_);

            // Turns dir_ from the targeter's position into the vector from the tower to it, so the
            // arrow first points at the current aim.
            dir_ -= towerPos_;
            float ori = Vector2Util.GetOrientation(dir_);
            arrow_.setOrientation(ori);
         }
         
         cancelled_ = false;

         // Sync the preview with wherever the pointer already is, before any mouse event arrives.
         mousePos_ = InputMgr.Instance.getMousePosition();
         mousePos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);
         updateOverlays(mousePos_);
      }

      /// <summary>
      /// Returns a new clone of the per-color arrow, building and caching it on first use. The
      /// three points form a small triangle pointing along +x, from 16 to 23 units from the origin.
      /// With the scene object placed at the tower, the tip therefore sits 23 units out along the
      /// set orientation.
      /// </summary>
      protected static Graphic CreateArrowGfx(Color color) {
         Graphic arrowGfx;
         if(Arrows.ContainsKey(color)) {
            arrowGfx = Arrows[color];
         } else {
            Points.Add(new Vector2(16, -3));
            Points.Add(new Vector2(16, 3));
            Points.Add(new Vector2(23, 0));
            arrowGfx = new VectorArt(Points, color, 1f, ColorUtil.CreateColor(color, 0.65f));
            Points.Clear();
            Arrows.Add(color, arrowGfx);
         }
         // The caller owns this clone, while the cached original stays in Arrows for later calls.
         arrowGfx = arrowGfx.Clone() as Graphic;
         return arrowGfx;
      }

      /// <summary>
      /// Keeps the map paths drawn each frame while the selector is open.
      /// </summary>
      public virtual void update(float elapsedTime) {
         if(!cancelled_) {
            gameMapRef_.showPaths();
         }
      }

      /// <summary>
      /// Previews range at buildPos by moving the targeter there, reading its overlay, then moving
      /// it back to targeterPos_, so the targeter never stays moved. A point outside area_ leaves
      /// the old overlay and arrow as they are, but paths are redrawn in either case.
      /// </summary>
      protected void updateOverlays(Vector2 buildPos) {
         if(area_.containsPos(buildPos)) {
            // Free the previous overlay before replacing it, or its objects would remain in the
            // scene.
            ListUtil.ClearAndFree(gfxObjs_);
            targeterRef_.moveTo(buildPos);
            gfxObjs_ = targeterRef_.getRngOverlay(towerRef_.statObj_);
            targeterRef_.moveTo(targeterPos_);
            int count = gfxObjs_.Count;
            for(int ii = 0; ii < count; ++ii) {
                GraphicSceneObject go = gfxObjs_[ii];
                SceneMgr.Instance.addSceneObject(go);
            }
            
            dir_ = buildPos - towerPos_;
            float ori = Vector2Util.GetOrientation(dir_);
            if(arrow_ != null) {
               arrow_.setOrientation(ori);
            }
         }
         gameMapRef_.showPaths();
      }

      /// <summary>
      /// Parameterless form for internal callers; the listener overload ignores its arguments.
      /// </summary>
      public void onCancel() {
         onCancel(null, null);
      }

      /// <summary>
      /// Runs its body once, because cancelled_ makes repeat calls return true straight away. It
      /// drops the interactive object, frees the live overlay, removes the arrow and calls
      /// onClose_. The key listeners stay registered until free.
      /// </summary>
      public bool onCancel(InputAction action, InputState state) {
         if(!cancelled_) {
            cancelled_ = true;
            InputMgr.Instance.removeInteractiveObject(interObj_);
            ListUtil.ClearAndFree(gfxObjs_);
            if(arrow_ != null) {
               arrow_.removeFromScene();
               arrow_ = null;
            }
            if(onClose_ != null) {
               onClose_();
            }
         }
         return true;
      }

      protected virtual void onMouseUp() {
         mousePos_ = InputMgr.Instance.getMousePosition();
         mousePos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);
         updateOverlays(mousePos_);
      }

      protected virtual void onMouseOut() {
         mousePos_ = InputMgr.Instance.getMousePosition();
         mousePos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);
         updateOverlays(mousePos_);
      }

      /// <summary>
      /// The pointer is converted to combat-viewport space before the containment test, so area_
      /// and pressedPos_ share that space.
      /// </summary>
      protected virtual void onMousePressed() {
         mousePos_ = InputMgr.Instance.getMousePosition();
         mousePos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);
         updateOverlays(mousePos_);
         
         if(area_.containsPos(mousePos_)) {
            pressedPos_ = mousePos_;
            pressed_ = true;
         }
      }

      /// <summary>
      /// While the button is held, a Manhattan drift over two units from pressedPos_ ends the
      /// click. Example: a press at (100,100) that moves to (102,101) gives 2 + 1 = 3, so pressed_
      /// is cleared and the release will not aim.
      /// </summary>
      protected virtual void onMouseDown() {
         if(pressed_) {
            if(area_.containsPos(pressedPos_)) {
               mousePos_ = InputMgr.Instance.getMousePosition();
               mousePos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);
               float dx = Mathf.Abs(mousePos_.x - pressedPos_.x);
               float dy = Mathf.Abs(mousePos_.y - pressedPos_.y);
               if(dx + dy > 2) {
                  pressed_ = false;
               }
            } else {
               pressed_ = false;
            }
         }
      }

      protected virtual void onMouseDownOut() {
         onMouseOut();
      }

      protected virtual void onMouseReleased() {
         if(pressed_) {
            if(area_.containsPos(pressedPos_)) {
               mousePos_ = InputMgr.Instance.getMousePosition();
               mousePos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);
               float dx = Mathf.Abs(mousePos_.x - pressedPos_.x);
               float dy = Mathf.Abs(mousePos_.y - pressedPos_.y);
               // Same two-unit bound as onMouseDown, inclusive: (101,101) released after a press
               // at (100,100) gives 2 and still aims.
               if(dx + dy <= 2) {
                  onAim_(targeterRef_, pressedPos_);
                  SoundMgr.Instance.playSound(TowerMgr.GetTowerBuildSnd());
                  // The overlay and arrow go to the limbo manager to fade out, so this selector
                  // drops its references instead of freeing them.
                  var limboMgr = GameMgr.Instance.getLimboMgr();
                  int count = gfxObjs_.Count;
                  for(int ii = 0; ii < count; ++ii) {
                     GraphicSceneObject go = gfxObjs_[ii];
                     limboMgr.sendFadableObj(go);
                  }
                  // Clear without freeing, so the ClearAndFree in onCancel finds nothing and the
                  // fading objects are left alone.
                  gfxObjs_.Clear();
                  ListUtil.ClearAndFree(prevObjs_);
                  if(arrow_ != null) {
                     limboMgr.sendFadableObj(arrow_);
                     // Nulling the arrow keeps onCancel from removing it from the scene during its
                     // fade.
                     arrow_ = null;
                  }
                  onCancel();
               }
            }
            pressed_ = false;
         }
      }

      protected virtual void onMouseReleasedOut() {
         onMouseOut();
      }

      /// <summary>
      /// Full teardown: removes both cancel listeners and runs onCancel, which does nothing if it
      /// already ran. It then frees the interactive object, both overlays and any remaining arrow.
      /// </summary>
      public virtual void free() {
         InputMgr.Instance.removeInputActionListener(InputAction.ESCAPE, InputState.PRESSED,
                                                     InputGroup.GAMEPLAY.flag_, onCancel);
         InputMgr.Instance.removeInputActionListener(InputAction.RIGHT_MOUSE, InputState.PRESSED,
                                                     InputGroup.GAMEPLAY.flag_, onCancel);
         onCancel();
         interObj_.free();
         ListUtil.ClearAndFree(gfxObjs_);
         ListUtil.ClearAndFree(prevObjs_);
         if(arrow_ != null) {
            arrow_.free();
            arrow_ = null;
         }
      }
   }
}
