using System;
using UnityEngine;
using Collision;
using Gfx;
using Glitch;
using Input;
using Math;
using Scene;
using Ragdoll;
using Sound;

namespace Game
{
  /// <summary>
  /// Touch variant of the tower builder. A placement is driven by the left button state while
  /// dragging, and the tower goes to the cell under pressedPos_, the offset viewport position,
  /// rather than the raw touch point.
  /// </summary>
  public class TowerBuilderTouch : TowerBuilder
  {
    /// <summary>
    /// Screen position where the builder was opened. maxDistMoved_ is measured from it to tell a
    /// real drag from a tap.
    /// </summary>
    Vector2 initialMousePos_;
    /// <summary>
    /// Largest screen distance reached from initialMousePos_ during the gesture. In drag mode a
    /// release only builds once this exceeds INITIAL_DIST_MOVED_THRESHOLD.
    /// </summary>
    float maxDistMoved_;
    Vector2 pressedPos_;
    //A tap on a button activates this mode. Any drag switches to "Drag" mode.
    TouchBuildMode mode_;
    BuildMode buildMode_;
    float timeSinceClick_;
    Arrow4Way arrows_;

    internal TowerBuilderTouch(TowerType type, uint cost, bool displayInfo, bool canBuild, TowerMgr towerMgrRef,
      Game gameRef, Action<Vector2, TowerType, uint> onBuild, Action onClose, Action onCancel) :
      base(type, cost, displayInfo, canBuild, towerMgrRef, gameRef, onBuild, onClose, onCancel, false)
    {
      //Required offset to be moved to the left when placing
      buildOffset_ += TouchBuildConstants.TOUCH_DRAG_OFFSET;

      //Due to early updating of the builder, this will have the
      //position of the mouse where the builder was activated.
      initialMousePos_ = InputMgr.Instance.getMousePosition();
      // The offset is added in combat viewport space, so the placement preview sits beside the
      // finger instead of under it.
      pressedPos_ = initialMousePos_;
      //Move to viewport and transform the mouse pos
      pressedPos_ = SceneMgr.Instance.toViewportSpace(pressedPos_, ViewportType.COMBAT_AREA);
      pressedPos_ += buildOffset_;
      //Init cell with a null value
      currCell_ = null;

      //Set the build mode through the player stats
      buildMode_ = PlayerStats.Instance.getBuildMode();
      // Drag mode starts dragging at once. Click mode waits for a second press on the battlefield
      // (onMousePressed).
      mode_ = buildMode_ == BuildMode.DRAG ? TouchBuildMode.DRAGGING : TouchBuildMode.CLICKED;

      //Setup the arrows & overlays if tap to build was activated
      if (mode_ == TouchBuildMode.CLICKED)
      {
        currCell_ = null;
        mode_ = TouchBuildMode.CLICKED;

        // With no touch yet, the overlays start at the center of the combat area so the arrows
        // have something to surround.
        updateOverlays(ViewportType.COMBAT_AREA.getDims().center_);

        // The arrow bounds depend on the tower's grid shape and must be positioned before the
        // Arrow4Way is built around them.
        AABBox bounds = TouchBuildConstants.OverlayBounds[type.gridShape_];
        bounds.moveTo(getOverlayPosition());
        arrows_ = new Arrow4Way(bounds, SceneType.COMBAT);
      }
    }

    #region updaters
    /// <summary>
    /// The arrows follow whichever placement overlay is active, since only one of the two matches
    /// canBuild_.
    /// </summary>
    Vector2 getOverlayPosition()
    { 
      if (canBuild_)
      {
        return canOverlay_.getPosition();
      }
      return cannotOverlay_.getPosition();
    }

    void updateArrowOverlays()
    {
      if (arrows_ != null)
      {
        Vector2 overlayPos = getOverlayPosition();
        arrows_.moveTo(overlayPos);
      }
    }

    void closeArrowOverlays()
    {
      if (arrows_ != null)
      {
          arrows_.close();
      }
    }
    #endregion

    public override void update(float elapsedTime)
    {
      //update common elements
      base.update(elapsedTime);
      // timeSinceClick_ keeps growing until the next press resets it. The release and close checks
      // below compare it with MISSCLICK_DELAY.
      timeSinceClick_ += elapsedTime;

      //For arrows and non-installable button error message
      if (arrows_ != null)
      {
        arrows_.update(elapsedTime);
      }

      //The release may happen out of the battlefield,
      //so we use the state of the button instead.
      if (mode_ == TouchBuildMode.DRAGGING)
      {
        // The button state is polled every frame while dragging because a release outside the
        // battlefield raises no area event. Any state other than DOWN or PRESSED counts as a
        // release.
        InputState inputState = InputMgr.Instance.getLeftMouseState();
        if (inputState == InputState.DOWN ||
          inputState == InputState.PRESSED)
        {
          onMouseDown();
        }
        else
        {
          onMouseReleased();
        }
      }
    }

    #region Event handlers
    protected override void onMousePressed()
    {
      //Update initial pressed pos, as the positions are different as the regular flow
      timeSinceClick_ = 0.0f;
      // A new press restarts the gesture from the touch point rather than the position recorded at
      // construction.
      pressedPos_ = InputMgr.Instance.getMousePosition();
      //Move to viewport and transform the mouse pos
      pressedPos_ = SceneMgr.Instance.toViewportSpace(pressedPos_, ViewportType.COMBAT_AREA);
      pressedPos_ += buildOffset_;
      mousePos_ = SceneMgr.Instance.fromViewportSpace(pressedPos_, ViewportType.COMBAT_AREA);
      //Fake a hover event on the window to avoid highlight bugs
      UiMgr uiMgr = GameMgr.Instance.getUiMgr();
      uiMgr.fakeHoverOnWindow(mousePos_);

      //Also, move to drag mode from now on
      mode_ = TouchBuildMode.DRAGGING;
      // Overlays take viewport space (pressedPos_), while mousePos_ is converted back for the
      // hover check.
      updateOverlays(pressedPos_);
      updateArrowOverlays();
    }

    protected override void onMouseDown()
    {
      //Update positions, but stay in the combat area
      pressedPos_ = InputMgr.Instance.getMousePosition();
      // The distance is measured in screen space before the viewport conversion, so the threshold
      // is in screen units.
      maxDistMoved_ = Mathf.Max(Vector2Util.Dist(pressedPos_, initialMousePos_), maxDistMoved_);
      //Move to viewport and transform the mouse pos
      pressedPos_ = SceneMgr.Instance.toViewportSpace(pressedPos_, ViewportType.COMBAT_AREA);
      pressedPos_ += buildOffset_;
      mousePos_ = SceneMgr.Instance.fromViewportSpace(pressedPos_, ViewportType.COMBAT_AREA);
      //Fake a hover event on the window to avoid highlight bugs
      UiMgr uiMgr = GameMgr.Instance.getUiMgr();
      uiMgr.fakeHoverOnWindow(mousePos_);

      updateOverlays(pressedPos_);
      updateArrowOverlays();

      // The helper arrows stay up for MISSCLICK_DELAY after a press, so a quick tap does not
      // remove them.
      if (timeSinceClick_ > TouchBuildConstants.MISSCLICK_DELAY)
      { 
        closeArrowOverlays();
      }
    }

    protected override void onMouseDownOut()
    {
      //Update positions, the movement out of the playable area is done smoothly
      onMouseDown();
    }

    protected override void onMouseReleased()
    {
      //Use the last valid cell position for obstacle placement
      //as when the mouse is released the position may have changed
      mousePos_ = SceneMgr.Instance.fromViewportSpace(pressedPos_, ViewportType.COMBAT_AREA);
      //Fake a hover event on the window to avoid highlight bugs
      UiMgr uiMgr = GameMgr.Instance.getUiMgr();
      uiMgr.fakeHoverOnWindow(mousePos_);

      // The cell comes from the offset position, matching the overlay the player saw, not the
      // release point.
      currCell_ = towerMgrRef_.previewGridRef_.getCell(pressedPos_);

      //If the tap was too fast, ignore the release
      if (((buildMode_ == BuildMode.DRAG) &&
            (maxDistMoved_ > TouchBuildConstants.INITIAL_DIST_MOVED_THRESHOLD)) ||
           ((buildMode_ == BuildMode.CLICK) &&
            (timeSinceClick_ > TouchBuildConstants.MISSCLICK_DELAY)))
      {
        // A null cell means the offset position is outside the preview grid.
        if (currCell_ != null)
        {
          //Ask the gameMgr if there's enough credits to build
          //If enough, create a new tower in the grid that will be pressed
          if (canBuild_)
          {
            //If the player builds on a spd down sector, give them a reminder
            if (atkSpdRatio_ < 0.999999f)
            {
              uiMgr.displayLogMsg("Tower programs decelerate in Spd Down sectors", MsgType.INFO);
            }
            onBuild_(pressedPos_, type_, cost_);
            // The builder closes only after onBuild_ has received the position, type and cost.
            onClosed();
          }
          else
          {
            handleBuildError(cantBuildMsg_);
          }
        }
        else if (mode_ == TouchBuildMode.DRAGGING && !string.IsNullOrEmpty(cantBuildMsg_))
        {
          handleBuildError(cantBuildMsg_);
        }
        else
        {
          handleBuildError("Drag onto sector to install");
        }
        // Cleared so a later update does not reuse the release cell.
        currCell_ = null;
      }
      else if (buildMode_ == BuildMode.CLICK)
      {
        // In click mode a short tap keeps the builder open and returns to waiting for a press,
        // instead of cancelling like handleBuildError.
        uiMgr.displayLogMsg("Drag onto sector to install", MsgType.ERROR);
        SoundMgr.Instance.playSound(GameMgr.GetErrorSnd(), 1000);

        //Back to click mode
        mode_ = TouchBuildMode.CLICKED;
        updateOverlays(pressedPos_);
        updateArrowOverlays();
      }
      else
      {
        handleBuildError("Drag onto sector to install");
      }
    }
    /// <summary>
    /// Shows the message, plays the error sound and cancels the build through onCancel_.
    /// </summary>
    private void handleBuildError(string errorMsg)
    {
      UiMgr uiMgr = GameMgr.Instance.getUiMgr();
      uiMgr.displayLogMsg(errorMsg, MsgType.ERROR);

      SoundMgr.Instance.playSound(GameMgr.GetErrorSnd(), 1000);
      onCancel_();
    }

    protected override void onMouseReleasedOut()
    {
      //Update positions, the movement out of the playable area is done smoothly
      onMouseReleased();
    }

    /// <summary>
    /// Only drag mode tracks hover movement with the button up. In click mode the overlay stays
    /// where it was last placed.
    /// </summary>
    protected override void onMouseUp()
    {
      if (buildMode_ == BuildMode.DRAG)
      {
        onMouseDown();
      }
    }

    protected override void onMouseOut()
    {
      //It only happens in drag mode, as in click mode the mouse
      //will never leave the battlefield (happens in full-screen mode)
      if (buildMode_ == BuildMode.DRAG)
      {
        onMouseDown();
      }
    }
    #endregion

    public override void free()
    {
      // The listeners are removed before onCancelled runs, so the cancel keys cannot fire again
      // during teardown.
      InputMgr.Instance.removeInputActionListener(InputAction.ESCAPE,
        InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onCancelled);
      InputMgr.Instance.removeInputActionListener(InputAction.RIGHT_MOUSE,
        InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onCancelled);

      //Fire cancel no matter what, the action gets queued onto strategy anyway
      onCancelled();
      cleanOverlays();
      if (tempObstacle_ != null)
      {
        tempObstacle_.free();
        tempObstacle_ = null;
      }
      if (tempGoal_ != null)
      {
        tempGoal_.free();
        tempGoal_ = null;
      }

      // interObj_ and both overlays are freed without null checks and must still exist here, so
      // free must run only once.
      interObj_.free();
      interObj_ = null;
      lastCell_ = null;
      currCells_.Clear();

      if (towerShape_ != null)
      {
        towerShape_.free();
        towerShape_ = null;
      }
      if (arrows_ != null)
      {
          // arrows_ is freed but not nulled, so the builder must not be used after free.
          arrows_.free();
      }
      canOverlay_.free();
      cannotOverlay_.free();
    }
  }
}
