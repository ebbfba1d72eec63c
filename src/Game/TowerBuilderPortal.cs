/*
 * Runs a two-step placement mode for a pair of portal towers: the first accepted release fixes the
 * "IN" portal and the second fixes the "OUT" portal, after which onBuild_ gets both positions and
 * the cost. Every pointer event turns the mouse position into combat-viewport space plus
 * buildOffset_, then calls updateOverlays. updateOverlays re-checks the placement, moves the
 * preview shape and label, and, once the first portal exists, adds a temporary teleport link to
 * the preview grid to test whether paths stay open. Cancelling or finishing goes through closeUi,
 * and closed_ limits that to one run. The touch subclass drives the same flow from update() while
 * dragging, and adds a distance or time threshold before it accepts a release.
 */
using UnityEngine;
using Collision;
using Gfx;
using Input;
using Math;
using Nav;
using Scene;
using Util;

using System;
using System.Collections.Generic;

namespace Game {
  public class TowerBuilderPortal : ISelector, IFreeable {
    protected static readonly List<NavGridCell> Cells = new List<NavGridCell>();
    protected static readonly List<CollisionShape> Shapes = new List<CollisionShape>();

    /// <summary>
    /// Shared green and red graphics, made once for the type; each builder wraps them in its own
    /// GraphicSceneObject in the constructor.
    /// </summary>
    protected static Graphic CAN_OVERLAY = CreateOverlay(ColorUtil.LIGHT_GREEN);
    protected static Graphic CANNOT_OVERLAY = CreateOverlay(ColorUtil.RED);
    /// <summary>
    /// Added to the footprint center to place the IN/OUT label, 0.5 across and -18 vertically from
    /// that center.
    /// </summary>
    protected static Vector2 IN_OUT_INDICATOR_OFFSET = new Vector2(0.5f, -18.0f);

    /// <summary>
    /// Position of the placed IN portal. It is set on the first accepted release, and after that
    /// updateOverlays uses it for the distinct-cell check and as one end of the teleport link.
    /// </summary>
    protected Vector2 firstPos_;
    protected Vector2 mousePos_;
    /// <summary>
    /// Added to every converted pointer position; it stays zero here, while the touch subclass adds
    /// a drag offset on top.
    /// </summary>
    protected Vector2 buildOffset_;
    protected UiId uiId_;
    protected TowerShapePortal towerShape_;
    /// <summary>
    /// Non-null means the first portal is placed; this is the phase flag that decides between
    /// storing the IN position and calling onBuild_.
    /// </summary>
    protected TowerShapePortal firstOverlay_;
    protected TextSceneObject inOutIndicator_;
    protected Vector2 inOutOffset_;

    protected TowerMgr towerMgrRef_;
    protected GameMap gameMapRef_;
    protected Game gameRef_;

    /// <summary>
    /// Guards onCancelled and onClosed so closeUi and the callbacks run at most once per builder.
    /// </summary>
    protected bool closed_;

    protected TowerType type_;
    protected uint cost_;

    protected Action onClose_;
    protected Action onCancel_;
    protected Action<Vector2, Vector2, uint> onBuild_;

    protected CollisionShape area_;

    protected InteractiveObject interObj_;
    protected GraphicSceneObject canOverlay_;
    protected GraphicSceneObject cannotOverlay_;
    /// <summary>
    /// Preview-grid teleport link for the current OUT candidate; it is freed whenever the candidate
    /// stops being valid, on completion and on close.
    /// </summary>
    protected NavGridTeleportLink tempLink_;

    /// <summary>
    /// Cell under the press. A release builds only while this is still set, so press and release
    /// must fall in the same valid cell.
    /// </summary>
    protected NavGridCell currCell_;
    /// <summary>
    /// Preview-grid cell from the previous updateOverlays call, used to skip rebuilding the link
    /// while the pointer stays in one cell.
    /// </summary>
    protected NavGridCell lastCell_;
    protected List<NavGridCell> currCells_ = new List<NavGridCell>();
    protected List<NavGridCell> baseCells_ = new List<NavGridCell>();
    protected List<GraphicSceneObject> cellOverlays_ = new List<GraphicSceneObject>();
    protected bool canBuild_;
    protected string cantBuildMsg_;
    protected bool hasMoney_;

    /// <summary>
    /// Until a press, out or release event arrives, update() calls onMouseUp every frame so the
    /// preview follows the pointer from the moment the builder opens.
    /// </summary>
    protected bool hasReleasedMouse_;

    /// <summary>
    /// Registers one interactive object covering the combat viewport with every mouse handler, plus
    /// ESC and right-click cancel listeners. The overlays and label are created hidden. The given
    /// canBuild value becomes previousCanBuild in the first updateOverlays call, which decides
    /// whether that call refreshes paths.
    /// </summary>
    internal TowerBuilderPortal(uint cost, bool displayInfo, bool canBuild, TowerMgr towerMgrRef, Game gameRef, Action<Vector2, Vector2, uint> onBuild, System.Action onClose, System.Action onCancel) {
      towerMgrRef_ = towerMgrRef;
      gameMapRef_ = GameMgr.Instance.getGameMap();

      onBuild_ = onBuild;
      onClose_ = onClose;
      onCancel_ = onCancel;

      gameRef_ = gameRef;

      closed_ = false;
      type_ = TowerType.PORTAL_TOWER;
      cost_ = cost;

      buildOffset_ = Vector2Util.ZERO;

      hasMoney_ = gameRef_.canPay(cost_);
      canBuild_ = canBuild;

      AABBox enabledArea = ViewportType.COMBAT_AREA.getDims();
      // One polygon serves both as the input hit area and as the bound that every footprint cell
      // must lie inside in updateOverlays.
      area_ = new CollisionPoly(enabledArea);
      interObj_ = new InteractiveObject(area_, SceneType.COMBAT, ZGroup.CELL_SELECTION, 0, InputGroup.GAMEPLAY.flag_, false, onMousePressed, onMouseUp, onMouseOut, onMouseDown, onMouseDownOut, onMouseReleased, onMouseReleasedOut);
      InputMgr.Instance.addInteractiveObject(interObj_);

      InputMgr.Instance.addInputActionListener(InputAction.ESCAPE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onCancelled);
      InputMgr.Instance.addInputActionListener(InputAction.RIGHT_MOUSE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onCancelled);

      canOverlay_ = new GraphicSceneObject(CAN_OVERLAY, SceneType.COMBAT, ZGroup.TOWER_OVERLAYS);
      cannotOverlay_ = new GraphicSceneObject(CANNOT_OVERLAY, SceneType.COMBAT, ZGroup.TOWER_OVERLAYS);

      Text inOutIndicatorText = new Text(string.Empty, FontMgr.RECKENER_BOLD, 10, ColorUtil.WHITE, TextAlignment.Center);
      int inOutLayer = 1;
      inOutIndicator_ = new TextSceneObject(inOutIndicatorText, SceneType.OVERLAY, ZGroup.TOWER_OVERLAYS, inOutLayer);

      SceneMgr.Instance.addSceneObject(canOverlay_);
      SceneMgr.Instance.addSceneObject(cannotOverlay_);
      SceneMgr.Instance.addSceneObject(inOutIndicator_);

      // Kept hidden until updateOverlays first positions them.
      canOverlay_.setVisible(false);
      cannotOverlay_.setVisible(false);
      inOutIndicator_.setVisible(false);

      // uiId_ stays null without displayInfo, which closeUi checks before clearing the info panel.
      if (displayInfo) {
        UiMgr uiMgr = GameMgr.Instance.getUiMgr();
        uiId_ = uiMgr.displayTowerBuildInfo(TowerType.PORTAL_TOWER);
      }

      inOutOffset_ = IN_OUT_INDICATOR_OFFSET;
      currCell_ = null;
    }

    /// <summary>
    /// Half-size is ceil(GRID_CELL_SIZE * 0.5) + 2; for a cell size of 32 that gives 18, so the
    /// square spans -18..18, a little wider than one cell. The fill is the same color at 0.25
    /// alpha.
    /// </summary>
    private static Graphic CreateOverlay(Color color) {
      float dimensions = Mathf.Ceil(Game.GRID_CELL_SIZE * 0.5f) + 2;
      Graphic graphic = new VectorArt(-dimensions, dimensions, -dimensions, dimensions, color, 1.0f, ColorUtil.CreateColor(color, 0.25f));
      return graphic;
    }

    public virtual void update(float elapsedTime) {

      if (!hasReleasedMouse_) {
        onMouseUp();
      }

      if (towerShape_ != null) {
        towerShape_.update(elapsedTime);
      }


      if (firstOverlay_ != null) {
        firstOverlay_.update(elapsedTime);
      }
    }

    public bool onCancelled() {
      return onCancelled(null,null);
    }
    /// <summary>
    /// Returns true whether or not anything was closed. closeUi frees the temp link before
    /// onCancel_ and updatePaths, so the path refresh no longer sees the preview link.
    /// </summary>
    public bool onCancelled(InputAction action, InputState state) {
      if (!closed_) {
        closeUi();
        onCancel_();
        gameMapRef_.updatePaths();
      }
      return true;
    }

    public void onClosed() {
      if (!closed_) {
        closeUi();
        onClose_();
        gameMapRef_.updatePaths();
      }
    }

    /// <summary>
    /// Does not remove the key listeners; free() does that.
    /// </summary>
    private void closeUi() {
      closed_ = true;
      InputMgr.Instance.removeInteractiveObject(interObj_);
      cleanOverlays();

      if (uiId_ != null) {
        UiMgr uiMgr = GameMgr.Instance.getUiMgr();
        uiMgr.clearInfo(uiId_);
      }

      if (tempLink_ != null) {
        tempLink_.free();
        tempLink_ = null;
      }
    }

    /// <summary>
    /// Refreshes overlays first so canBuild_ matches the pressed position. Only then does it record
    /// currCell_ from the main grid; on an invalid spot it shows the last failure message and
    /// leaves currCell_ unset.
    /// </summary>
    protected virtual void onMousePressed() {

      hasReleasedMouse_ = true;
      mousePos_ = InputMgr.Instance.getMousePosition();
      mousePos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);
      mousePos_ += buildOffset_;

      updateOverlays(mousePos_);

      if (canBuild_) {
        currCell_ = towerMgrRef_.gridRef_.getCell(mousePos_);
      } else {
        UiMgr uiMgr = GameMgr.Instance.getUiMgr();
        uiMgr.displayLogMsg(cantBuildMsg_, MsgType.ERROR);
      }
    }

    protected virtual void onMouseUp() {
      mousePos_ = InputMgr.Instance.getMousePosition();
      mousePos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);
      mousePos_ += buildOffset_;
      updateOverlays(mousePos_);
    }

    /// <summary>
    /// Leaving the area drops currCell_, so a press that wanders out cannot complete on release.
    /// </summary>
    protected virtual void onMouseOut() {
      hasReleasedMouse_ = true;
      mousePos_ = InputMgr.Instance.getMousePosition();
      mousePos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);
      mousePos_ += buildOffset_;
      updateOverlays(mousePos_);

      currCell_ = null;
    }

    /// <summary>
    /// While the button is held, currCell_ is dropped as soon as the pointer reaches another
    /// main-grid cell or the spot becomes invalid.
    /// </summary>
    protected virtual void onMouseDown() {

      mousePos_ = InputMgr.Instance.getMousePosition();
      mousePos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);
      mousePos_ += buildOffset_;

      updateOverlays(mousePos_);

      if (currCell_!=null) {
        if (canBuild_) {
          NavGridCell cellFromPos = towerMgrRef_.gridRef_.getCell(mousePos_);
          if (cellFromPos != currCell_) {
            currCell_ = null;
          }
        } else {
          currCell_ = null;
        }
      }

    }

    protected virtual void onMouseDownOut() {
      onMouseOut();
    }

    /// <summary>
    /// On the first valid release, the live preview shape becomes firstOverlay_ and its position is
    /// stored. currCell_ is cleared so a fresh press is needed, and the next updateOverlays creates
    /// the OUT shape. On the second valid release, both shapes and the link are freed, onBuild_
    /// gets (IN position, OUT position, cost), and the builder closes.
    /// </summary>
    protected virtual void onMouseReleased() {
      hasReleasedMouse_ = true;
      mousePos_ = InputMgr.Instance.getMousePosition();
      mousePos_ = SceneMgr.Instance.toViewportSpace(mousePos_, ViewportType.COMBAT_AREA);
      mousePos_ += buildOffset_;

      updateOverlays(mousePos_);

      if (currCell_!=null) {
        if (canBuild_) {

          NavGridCell cellFromPos = towerMgrRef_.gridRef_.getCell(mousePos_);
          if (cellFromPos == currCell_ ) {

            if (firstOverlay_!=null) {
              if (tempLink_!=null) {
                tempLink_.free();
                tempLink_ = null;
              }

              firstOverlay_.free();
              firstOverlay_ = null;

              towerShape_.free();
              towerShape_ = null;

              inOutIndicator_.setVisible(false);

              onBuild_(firstPos_, mousePos_,cost_);
              onClosed();
            } else {
              firstOverlay_ = towerShape_;
              towerShape_ = null;
              firstPos_.x =  mousePos_.x;
              firstPos_.y =  mousePos_.y;
              currCell_ = null;
              inOutIndicator_.setVisible(false);
              Sound.SoundMgr.Instance.playSound(TowerMgr.GetTowerBuildSnd(),100);
            }

          } else {
            currCell_ = null;
          }
        } else {
          // cantBuildMsg_ here is the first failure found by the updateOverlays call just above.
          currCell_ = null;
          UiMgr uiMgr = GameMgr.Instance.getUiMgr();
          uiMgr.displayLogMsg(cantBuildMsg_, MsgType.ERROR);
          Sound.SoundMgr.Instance.playSound(GameMgr.GetErrorSnd(),1000);
        }
      }
    }

    protected virtual void onMouseReleasedOut() {
      onMouseOut();
    }

    /// <summary>
    /// Checks run in a fixed order, and each runs only while canBuild_ is still true, so
    /// cantBuildMsg_ names the first failure: money, distinct cell, footprint cells, base cells,
    /// spawn cells, viewport area, existing towers, then obstacles. The link test, shape placement
    /// and overlay choice follow.
    /// </summary>
    protected void updateOverlays(Vector2 buildPos) {
      cleanOverlays();

      // The previous results decide whether path state has to be refreshed when validity changes.
      bool previousCanBuild = canBuild_;
      bool previousHasMoney = hasMoney_;
      NavGridCell cell = towerMgrRef_.previewGridRef_.getCell(buildPos);

      canBuild_ = true;

      hasMoney_ = gameRef_.canPay(cost_);
      if (!hasMoney_) {
        canBuild_ = false;
        cantBuildMsg_ = "Not enough data credits";
      }


      // Only in the OUT phase: rejected while the pointer is still in the IN portal's main-grid
      // cell.
      if (canBuild_ && firstOverlay_!=null) {
        NavGridCell firstCell = towerMgrRef_.gridRef_.getCell(firstPos_);
        NavGridCell secondCell = towerMgrRef_.gridRef_.getCell(buildPos);

        if (firstCell == secondCell) {
          canBuild_ = false;
          cantBuildMsg_ = "Must choose different sector";
        }
      }

      if (canBuild_) {

        // A false return means no footprint could be gathered; if the last call was buildable, any
        // link is freed and paths are recomputed so the preview does not keep stale routes.
        if (towerMgrRef_.gridRef_.getCellsInArea(buildPos, type_.gridShape_,ref currCells_)) {
          int count = currCells_.Count;

          Base baseRef = gameMapRef_.getBaseRef();
          baseCells_ = baseRef.getCells();

          // An empty footprint counts as unbuildable.
          canBuild_ = count>0;

          for (int k=0; k<count; k++) {
            NavGridCell cell_ = currCells_[k];

            int cellInBase = baseCells_.IndexOf(cell_);
            if (cellInBase >= 0) {
              canBuild_ = false;
              cantBuildMsg_ = "Cannot install on data server";
              break;
            }
          }
          baseCells_.Clear();

          if (canBuild_) {
            List<NavGridCell> cellsToAvoid = GameMgr.Instance.getGameMap().getSpawnPointPreviewCells();

            for (int k=0; k<count; k++) {
              NavGridCell cell_ = currCells_[k];

              int cellInBase = cellsToAvoid.IndexOf(cell_);
              if (cellInBase >= 0) {
                canBuild_ = false;
                cantBuildMsg_ = "Cannot install on spawn locations";
                break;
              }
            }
          }

        } else {
          canBuild_ = false;
          cantBuildMsg_ = "Cannot install in that sector";

          if (previousCanBuild) {
            if (tempLink_!=null) {
              tempLink_.free();
              tempLink_ = null;
            }

            gameMapRef_.updatePaths();
          }
        }
      }

      // cellCount is zero when getCellsInArea was skipped, and the three loops below only run
      // while canBuild_ is still true.
      int cellCount = currCells_.Count;

      if (canBuild_) {
        for (int k=0; k<cellCount; k++) {
          NavGridCell cell_ = currCells_[k];
          Vector2 cellPos = cell_.getPosition();

          if (!area_.containsPos(cellPos)) {
            canBuild_ = false;
            cantBuildMsg_ = "Cannot install in that sector";
            break;
          }
        }
      }

      if (canBuild_) {
        for (int k=0; k<cellCount; k++) {
          NavGridCell cell_ = currCells_[k];
          if (!towerMgrRef_.canBuildOnCell(cell_)) {
            canBuild_ = false;
            cantBuildMsg_ = "Cannot install on tower programs";
            break;
          }
        }
      }


      if (canBuild_) {
        for (int k=0; k<cellCount; k++) {
          NavGridCell cell_ = currCells_[k];
          if (cell_.isObstacle()) {
            canBuild_ = false;
            cantBuildMsg_ = "Cannot install in that sector";
            break;
          }
        }
      }

      // In the OUT phase, if the pointer is still in the last preview cell, the result of the
      // previous call is reused, and the existing link is kept. The exception is when the previous
      // call lacked money: no link was made then, so one is built and tested now. Moving to a new
      // cell replaces the link and tests it again.
      if (canBuild_ && firstOverlay_!=null) {
        if (lastCell_ != null && cell == lastCell_) {
          if (!previousHasMoney) {
            tempLink_ = new NavGridTeleportLink(towerMgrRef_.previewGridRef_, firstPos_, buildPos);
            // isWalled is read after the link is added, so it judges the grid as it would be with
            // both portals.
            bool lastSpaceFullyWalled = towerMgrRef_.previewGridRef_.isWalled();
            if (lastSpaceFullyWalled) {
              canBuild_ = false;
              cantBuildMsg_ = "Cannot block path";
              tempLink_.free();
              tempLink_ = null;
            } else {
              gameMapRef_.updatePaths();
            }
          } else {
            canBuild_ = previousCanBuild;
          }
        } else {
          if (tempLink_!=null) {
            tempLink_.free();
          }
          tempLink_ = new NavGridTeleportLink(towerMgrRef_.previewGridRef_, firstPos_, buildPos);
          bool lastSpaceFullyWalled = towerMgrRef_.previewGridRef_.isWalled();
          if (lastSpaceFullyWalled) {
            canBuild_ = false;
            cantBuildMsg_ = "Cannot block path";
            tempLink_.free();
            tempLink_ = null;
          }
          gameMapRef_.updatePaths();
        }
      } else {
        if (previousCanBuild) {
          if (tempLink_!=null) {
            tempLink_.free();
            tempLink_ = null;
          }

          gameMapRef_.updatePaths();
        }
      }

      // The preview snaps to the footprint center rather than the raw pointer position.
      Vector2 pos = towerMgrRef_.gridRef_.getAreaCenter(buildPos, type_.gridShape_);

      // The shape is created once per phase. The IN label takes the shape's color, while the OUT
      // label keeps the color set in the IN phase.
      if (towerShape_ == null) {
        if (firstOverlay_ == null) {
          towerShape_ = TowerShapePortal.CreatePortalShape(pos, ZGroup.OVERLAY);
          inOutIndicator_.setText("IN");
          inOutIndicator_.setColor(towerShape_.getColor());
          inOutIndicator_.setVisible(true);
        } else {
          towerShape_ = TowerShapePortal.CreateSecondPortalShape(pos, ZGroup.OVERLAY);
          inOutIndicator_.setText("OUT");
          inOutIndicator_.setVisible(true);
        }

        towerShape_.moveTo(pos);
        inOutIndicator_.moveTo(pos + inOutOffset_);
      } else {
        towerShape_.moveTo(pos);
        inOutIndicator_.moveTo(pos + inOutOffset_);
      }

      int overlayCount = cellOverlays_.Count;
      for (int k=0; k<overlayCount; k++) {
        GraphicSceneObject cellOverlay = cellOverlays_[k];
        SceneMgr.Instance.addSceneObject(cellOverlay);
      }

      if (canBuild_) {
        canOverlay_.setVisible(true);
        canOverlay_.moveTo(pos);
        canOverlay_.setZGroup(ZGroup.OVERLAY);
      } else {
        cannotOverlay_.setVisible(true);
        cannotOverlay_.moveTo(pos);
        cannotOverlay_.setZGroup(ZGroup.OVERLAY);
      }


      // currCells_ is emptied for the next call, and lastCell_ is recorded for the same-cell
      // shortcut above.
      currCells_.Clear();

      lastCell_ = cell;

      gameMapRef_.showPaths();
    }

    protected void cleanOverlays() {
      ListUtil.ClearAndFree<GraphicSceneObject>(cellOverlays_);
      canOverlay_.setVisible(false);
      cannotOverlay_.setVisible(false);
    }

    /// <summary>
    /// onCancelled runs before the resources are released, so freeing a builder that is still open
    /// also fires onCancel_. After a normal close it does nothing.
    /// </summary>
    public virtual void free() {
      InputMgr.Instance.removeInputActionListener(InputAction.ESCAPE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_,onCancelled);
      InputMgr.Instance.removeInputActionListener(InputAction.RIGHT_MOUSE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_,onCancelled);

      onCancelled();
      cleanOverlays();

      interObj_.free();
      interObj_ = null;

      lastCell_ = null;

      currCells_.Clear();

      if (towerShape_!=null) {
        towerShape_.free();
        towerShape_ = null;
      }

      if (firstOverlay_!=null) {
        firstOverlay_.free();
        firstOverlay_ = null;
      }

      if (inOutIndicator_!=null) {
        inOutIndicator_.free();
        inOutIndicator_ = null;
      }

      if (tempLink_!=null) {
        tempLink_.free();
        tempLink_ = null;
      }

      canOverlay_.free();
      cannotOverlay_.free();
    }
  }

  /// <summary>
  /// Touch variant. Dragging is polled in update(); click mode shows arrows around a preview that
  /// starts at the center of the combat area.
  /// </summary>
  public class TowerBuilderPortalTouch : TowerBuilderPortal {
    /// <summary>
    /// Larger label offset used whenever arrows surround the preview.
    /// </summary>
    protected static Vector2 IN_OUT_INDICATOR_OFFSET_ARROWS = new Vector2(0.5f, -28.0f);

    /// <summary>
    /// Screen-space pointer at construction. maxDistMoved_ tracks the farthest screen distance from
    /// it while the button is held.
    /// </summary>
    private Vector2 initialMousePos_;
    private Vector2 pressedPos_;
    private float maxDistMoved_;


    private BuildMode buildMode_;
    private TouchBuildMode mode_;
    private AABBox areaDims_;

    private Arrow4Way arrows_;

    /// <summary>
    /// Reset on each press; a CLICK-mode release counts only after MISSCLICK_DELAY has passed.
    /// </summary>
    private float timeSinceClick_;

    /// <summary>
    /// The drag offset is added on top of the zero base offset. The mode comes from the player's
    /// build setting: DRAG starts in DRAGGING, CLICK starts in CLICKED.
    /// </summary>
    internal TowerBuilderPortalTouch(uint cost, bool displayInfo, bool canBuild, TowerMgr towerMgrRef, Game gameRef, Action<Vector2, Vector2, uint> onBuild, System.Action onClose, System.Action onCancel) : base(cost, displayInfo, canBuild, towerMgrRef, gameRef, onBuild, onClose, onCancel) {
      areaDims_ = gameMapRef_.getGridDims();

      buildOffset_ += TouchBuildConstants.TOUCH_DRAG_OFFSET;

      initialMousePos_ = InputMgr.Instance.getMousePosition();

      pressedPos_ = InputMgr.Instance.getMousePosition();
      pressedPos_ = SceneMgr.Instance.toViewportSpace(pressedPos_, ViewportType.COMBAT_AREA);
      pressedPos_ += buildOffset_;

      currCell_ = null;

      buildMode_ = PlayerStats.Instance.getBuildMode();
      mode_ = buildMode_ == BuildMode.DRAG ? TouchBuildMode.DRAGGING : TouchBuildMode.CLICKED;


      inOutOffset_ = buildMode_ == BuildMode.DRAG ? IN_OUT_INDICATOR_OFFSET : IN_OUT_INDICATOR_OFFSET_ARROWS;

      if (mode_ == TouchBuildMode.CLICKED) {
        currCell_ = null;
        mode_ = TouchBuildMode.CLICKED;

        // Overlays are positioned before the arrows are created, so getOverlayPosition reads a
        // placed overlay.
        updateOverlays(ViewportType.COMBAT_AREA.getDims().center_);

        AABBox bounds = TouchBuildConstants.OverlayBounds[type_.gridShape_];
        bounds.moveTo(getOverlayPosition());

        arrows_ = new Arrow4Way(bounds, SceneType.COMBAT);
      }
    }

    /// <summary>
    /// Returns whichever overlay the last updateOverlays call showed.
    /// </summary>
    private Vector2 getOverlayPosition() {
      if (canBuild_) {
        return canOverlay_.getPosition();
      }

      return cannotOverlay_.getPosition();
    }

    private void updateArrowOverlays() {
      if (arrows_!=null) {
        Vector2 pos = getOverlayPosition();

        arrows_.moveTo(pos);
      }
    }

    private void closeArrowOverlays() {
      if (arrows_!=null) {
        arrows_.close();
      }
    }

    /// <summary>
    /// While DRAGGING, the left button is polled every frame: held or pressed goes to onMouseDown,
    /// anything else to onMouseReleased.
    /// </summary>
    public override void update(float elapsedTime) {
      base.update(elapsedTime);

      timeSinceClick_ += elapsedTime;

      if (arrows_!=null) {
        arrows_.update(elapsedTime);
      }

      if (mode_ == TouchBuildMode.DRAGGING) {
        InputState leftMouseState = InputMgr.Instance.getLeftMouseState();
        if (leftMouseState == InputState.DOWN || leftMouseState == InputState.PRESSED) {
          onMouseDown();
        } else {
          onMouseReleased();
        }
      }
    }

    /// <summary>
    /// pressedPos_ is in viewport space plus the offset; mousePos_ is converted back to screen
    /// space for fakeHoverOnWindow. Switching to DRAGGING hands control to update().
    /// </summary>
    protected override void onMousePressed() {

      timeSinceClick_ = 0;

      pressedPos_ = InputMgr.Instance.getMousePosition();
      pressedPos_ = SceneMgr.Instance.toViewportSpace(pressedPos_, ViewportType.COMBAT_AREA);
      pressedPos_ += buildOffset_;

      mousePos_ = SceneMgr.Instance.fromViewportSpace(pressedPos_, ViewportType.COMBAT_AREA);
      UiMgr uiMgr = GameMgr.Instance.getUiMgr();
      uiMgr.fakeHoverOnWindow(mousePos_);

      mode_ = TouchBuildMode.DRAGGING;

      updateOverlays(pressedPos_);
      updateArrowOverlays();
    }

    /// <summary>
    /// Distance is measured in screen space, before conversion. The arrows close once the hold
    /// lasts longer than MISSCLICK_DELAY.
    /// </summary>
    protected override void onMouseDown() {
      pressedPos_ = InputMgr.Instance.getMousePosition();

      maxDistMoved_ = Mathf.Max(Vector2Util.Dist(pressedPos_, initialMousePos_), maxDistMoved_);

      pressedPos_ = SceneMgr.Instance.toViewportSpace(pressedPos_, ViewportType.COMBAT_AREA);
      pressedPos_ += buildOffset_;

      mousePos_ = SceneMgr.Instance.fromViewportSpace(pressedPos_, ViewportType.COMBAT_AREA);
      UiMgr uiMgr = GameMgr.Instance.getUiMgr();
      uiMgr.fakeHoverOnWindow(mousePos_);

      updateOverlays(pressedPos_);
      updateArrowOverlays();

      if (timeSinceClick_ > TouchBuildConstants.MISSCLICK_DELAY) {
        closeArrowOverlays();
      }
    }

    protected override void onMouseDownOut() {
      onMouseDown();
    }

    /// <summary>
    /// currCell_ comes from the preview grid, not the main grid the base uses. &amp;&amp; binds
    /// tighter than ||, so a release is accepted for DRAG when moved past the threshold, or for
    /// CLICK after the delay. The first accepted valid release stores the IN portal and recenters
    /// the preview with new arrows in CLICKED mode. The second calls onBuild_ and closes.
    /// </summary>
    protected override void onMouseReleased() {
      pressedPos_ = InputMgr.Instance.getMousePosition();
      pressedPos_ = SceneMgr.Instance.toViewportSpace(pressedPos_, ViewportType.COMBAT_AREA);
      pressedPos_ += buildOffset_;

      updateOverlays(pressedPos_);

      mousePos_ = SceneMgr.Instance.fromViewportSpace(pressedPos_, ViewportType.COMBAT_AREA);
      UiMgr uiMgr = GameMgr.Instance.getUiMgr();
      uiMgr.fakeHoverOnWindow(mousePos_);

      currCell_ = towerMgrRef_.previewGridRef_.getCell(pressedPos_);

      if (buildMode_ == BuildMode.DRAG && maxDistMoved_ > TouchBuildConstants.INITIAL_DIST_MOVED_THRESHOLD || buildMode_ == BuildMode.CLICK && timeSinceClick_ > TouchBuildConstants.MISSCLICK_DELAY) {
        if (currCell_ != null) {

          if (canBuild_) {

            if (firstOverlay_ != null) {
              if (tempLink_ != null) {
                tempLink_.free();
                tempLink_ = null;
              }

              onBuild_(firstPos_, pressedPos_, cost_);
              onClosed();
            } else {
              firstOverlay_ = towerShape_;
              towerShape_ = null;
              firstPos_ = pressedPos_;
              currCell_ = null;
              pressedPos_ = areaDims_.center_;

              mode_ = TouchBuildMode.CLICKED;
              inOutOffset_ = IN_OUT_INDICATOR_OFFSET_ARROWS;
              updateOverlays(pressedPos_);

              AABBox bounds = TouchBuildConstants.OverlayBounds[type_.gridShape_];
              bounds.moveTo(getOverlayPosition());

              if (arrows_ != null) {
                arrows_.free();
              }

              arrows_ = new Arrow4Way(bounds, SceneType.COMBAT);

              Sound.SoundMgr.Instance.playSound(TowerMgr.GetTowerBuildSnd(),100);
            }

          } else {
            handleBuildError(cantBuildMsg_);
          }
        } else if (mode_ == TouchBuildMode.DRAGGING && cantBuildMsg_ != null && cantBuildMsg_ != string.Empty) {
          handleBuildError(cantBuildMsg_);
        } else {
          handleBuildError("Drag onto sector to install");
        }

        currCell_ = null;

      } else if (buildMode_ == BuildMode.CLICK) {
        uiMgr.displayLogMsg("Drag onto sector to install", MsgType.ERROR);
        Sound.SoundMgr.Instance.playSound(GameMgr.GetErrorSnd(),1000);
        mode_ = TouchBuildMode.CLICKED;

        updateOverlays(pressedPos_);
        updateArrowOverlays();

      } else {
        handleBuildError("Drag onto sector to install");
      }
    }

    /// <summary>
    /// Calls onCancel_ directly, without closeUi, so closed_ and the input registration are left as
    /// they are.
    /// </summary>
    private void handleBuildError(string errorMsg) {
      UiMgr uiMgr = GameMgr.Instance.getUiMgr();
      uiMgr.displayLogMsg(errorMsg, MsgType.ERROR);
      Sound.SoundMgr.Instance.playSound(GameMgr.GetErrorSnd(),1000);

      onCancel_();
    }
    /// <summary>
    /// A release outside the area is handled like a normal release.
    /// </summary>
    protected override void onMouseReleasedOut() {
      onMouseReleased();
    }

    /// <summary>
    /// In DRAG mode, hover acts as a held drag; in CLICK mode it is ignored, so the preview keeps
    /// its position.
    /// </summary>
    protected override void onMouseUp() {
      if (buildMode_ == BuildMode.DRAG) {
        onMouseDown();
      }
    }

    protected override void onMouseOut() {
      if (buildMode_ == BuildMode.DRAG) {
        onMouseDown();
      }
    }

    /// <summary>
    /// Same teardown as the base free(), plus freeing the arrows.
    /// </summary>
    public override void free() {
      InputMgr.Instance.removeInputActionListener(InputAction.ESCAPE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_,onCancelled);
      InputMgr.Instance.removeInputActionListener(InputAction.RIGHT_MOUSE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_,onCancelled);

      onCancelled();
      cleanOverlays();

      interObj_.free();
      interObj_ = null;

      lastCell_ = null;

      currCells_.Clear();

      if (towerShape_!=null) {
        towerShape_.free();
        towerShape_ = null;
      }

      if (firstOverlay_!=null) {
        firstOverlay_.free();
        firstOverlay_ = null;
      }

      if (inOutIndicator_!=null) {
        inOutIndicator_.free();
        inOutIndicator_ = null;
      }

      if (tempLink_!=null) {
        tempLink_.free();
        tempLink_ = null;
      }

      if (arrows_!=null) {
        arrows_.free();
      }

      canOverlay_.free();
      cannotOverlay_.free();
    }
  }
}
