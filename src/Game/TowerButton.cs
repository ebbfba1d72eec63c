using System;
using System.Collections.Generic;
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
  /**
   * Variant of Button that displays the tower info on hover.
   */
  public class TowerButton : UiButton
  {
    /// <summary>
    /// Seconds a zero-cost button waits, after starting and off cooldown, before it shows the
    /// reminder arrow. It shows once per count; timeSinceBuilt_ stops at this value.
    /// </summary>
    private static readonly float REMINDER_TIME = 20.0f;
    /** The decoy tower cost increment. */
    private static readonly uint DECOY_COST_INCREMENT = 15;
    /** The FADED_TYPE_ALPHA_RATIO alpha ratio constant. */
    private static readonly float FADED_TYPE_ALPHA_RATIO = 0.3f;
    /** The PARTIAL_RESET_RATIO reset ratio constant. */
    private static readonly float PARTIAL_RESET_RATIO = 0.5f;
    /** The INNER_HALF_WIDTH half width constant. */
    private static readonly float INNER_HALF_WIDTH = UiButton.HALF_WIDTH - Button.BORDER_LINE_WIDTH * 0.5f;
    /** The INNER_HALF_HEIGHT half height constant. */
    private static readonly float INNER_HALF_HEIGHT = UiButton.HALF_HEIGHT - Button.BORDER_LINE_WIDTH * 0.5f;
    /** The BUTTON_POINTS button points constant. */
    private static readonly List<Vector2> BUTTON_POINTS =
        Util.ListUtil.Create<Vector2>(
          new Vector2(-UiButton.HALF_WIDTH, -UiButton.HALF_HEIGHT),
          new Vector2(UiButton.HALF_WIDTH, -UiButton.HALF_HEIGHT),
          new Vector2(UiButton.HALF_WIDTH, UiButton.HALF_HEIGHT),
          new Vector2(-UiButton.HALF_WIDTH, UiButton.HALF_HEIGHT));

    /** The INNER_BUTTON_POINTS inner button points constant. */
    private static readonly List<Vector2> INNER_BUTTON_POINTS =
       Util.ListUtil.Create<Vector2>(
       new Vector2(-INNER_HALF_WIDTH, -INNER_HALF_HEIGHT),
       new Vector2(INNER_HALF_WIDTH, -INNER_HALF_HEIGHT),
       new Vector2(INNER_HALF_WIDTH, INNER_HALF_HEIGHT),
       new Vector2(-INNER_HALF_WIDTH, INNER_HALF_HEIGHT));

    GraphicSceneObject btnObj_;
    GraphicSceneObject typeObj_;
    GraphicSceneObject cancelObj_;
    GraphicSceneObject shortcutObj_;

    RagdollObstacle ragdollObs_;
    ChipLineAnimSceneObject chipObj_;
    UiId arrowId_;
    UiId infoUiId_;
    TimerShape recastTimer_;
    InteractiveObject interObj_;

    bool clicked_;

    Graphic upGfx_;
    Graphic downGfx_;
    Graphic upHoverGfx_;
    Graphic downHoverGfx_;
    Graphic disabledGfx_;
    Graphic lockGfx_;

    TowerType type_;
    TowerMgr towerMgrRef_;
    TowerBuilderId towerBuilderId_;

    float currTime_;
    float timeSinceBuilt_;
    bool onCooldown_;
    float cooldown_;
    uint cost_;
    bool visible_;

    bool canBuild_;
    float alpha_;
    bool locked_;
    bool fadedType_;
    private bool hover_;

    /**
     * Creates a new Button. Please note that the shape
     * passed on constructing a new button is always a rectangle.
     *
     * @param pos The button position.
     * @param type The associated tower type.
     * @param towerMgrRef Reference to the tower mgr.
     * @param shortcut The target shortcut.
     */
    public TowerButton(Vector2 pos, TowerType type, TowerMgr towerMgrRef, string shortcut)
    {
      //Round the position
      pos_.x = Mathf.Floor(pos.x);
      pos_.y = Mathf.Floor(pos.y);

      type_ = type;
      towerMgrRef_ = towerMgrRef;

      //Tower cost will be 0 for PING TOWER, but this will be overriden
      //with the UNLOCK version if the tutorial if finished
      TowerCost c = type.costs_[0];
      cost_ = c.minerals_;

      Graphic g = type.getGraphic();
      // The type graphic is scaled to the button height assuming a 28-unit source image.
      g.setScale(UiButton.BUTTON_HEIGHT / 28.0f);

      //Only display costs for non-modded towers,
      //so they are not displayed in the
      //"Under Construction" state of the tower
      if (cost_ == 0)
      {
        upGfx_ = (Graphic)UiButton.BG_GFX.Clone();
        upHoverGfx_ = (Graphic)UiButton.HOVER_BG_GFX.Clone();
        downGfx_ = (Graphic)UiButton.BG_GFX.Clone();
        downHoverGfx_ = (Graphic)UiButton.HOVER_BG_GFX.Clone();
        disabledGfx_ = (Graphic)UiButton.DISABLED_BG_GFX.Clone();
      }
      else { 
        g.move(UiButton.IMG_OFFSET);
        Text mineralText = new Text(cost_.ToString(), FontMgr.RECKENER, UiButton.MINERAL_FONT_SIZE,
            UiMgr.RESOURCE_FONT_COLOR, TextAlignment.Center);
        mineralText.move(UiButton.MINERAL_TXT_OFFSET);
        upGfx_ = new Graphic(UiButton.BG_GFX, mineralText);
        upHoverGfx_ = new Graphic(UiButton.HOVER_BG_GFX, mineralText);
        // The same text object is reused. The alpha is changed after the up graphics are made, so
        // only the down and disabled states show dimmed cost. The text is then freed, so each
        // Graphic must hold its own copy.
        mineralText.setAlpha(0.3f);
        downGfx_ = new Graphic(UiButton.BG_GFX, mineralText);
        downHoverGfx_ = new Graphic(UiButton.HOVER_BG_GFX, mineralText);
        disabledGfx_ = new Graphic(UiButton.DISABLED_BG_GFX, mineralText);
        mineralText.free();
      }

      Graphic typeGfx = new Graphic(g);

      lockGfx_ = new Graphic(UiButton.LOCK_BG_GFX,UiButton.LOCK_GRAPHIC);

      btnObj_ = new GraphicSceneObject(upGfx_, SceneType.OVERLAY, pos_);
      typeObj_ = new GraphicSceneObject(typeGfx, SceneType.OVERLAY, pos_);
      cancelObj_ = new GraphicSceneObject(UiButton.CANCEL_GFX, SceneType.OVERLAY, pos_);

      //Create the shortcut
      Vector2 shortCutPos = new Vector2(pos_.x + UiButton.SHORTCUT_OFFSET.x, pos_.y + UiButton.SHORTCUT_OFFSET.y);
      Text shortcutTxt = new Text(shortcut, FontMgr.DROID_MONO, UiButton.SHORTCUT_FONT_SIZE,
      Util.ColorUtil.WHITE, TextAlignment.Center);

      shortcutObj_ = new GraphicSceneObject(shortcutTxt, SceneType.OVERLAY, shortCutPos);

      // Temporary graphics are freed here. The scene objects are expected to keep their own
      // copies.
      shortcutTxt.free();
      g.free();
      typeGfx.free();
      
      SceneMgr.Instance.addSceneObject(btnObj_);
      SceneMgr.Instance.addSceneObject(typeObj_);
      SceneMgr.Instance.addSceneObject(shortcutObj_);

      //Recast timer object. Initial state is not visible.
      recastTimer_ = new TimerShape(INNER_BUTTON_POINTS, Vector2.zero,
          UiButton.TIMER_BG, SceneType.OVERLAY, ZGroup.OVERLAY, 0);
      recastTimer_.moveTo(pos_);

      SceneMgr.Instance.addSceneObject(cancelObj_);

      // Hidden here after being added to the scene. The cancel mark only appears while the button
      // is clicked.
      recastTimer_.setVisible(false);
      cancelObj_.setVisible(false);

      //Create the interactive object
      float xP = pos_.x - UiButton.BUTTON_WIDTH * 0.5f;
      float yP = pos_.y - UiButton.BUTTON_HEIGHT * 0.5f;
      //Ensure nice rounding
      yP = Mathf.Floor(yP);
      xP = Mathf.Floor(xP);

      // BUTTON_SHAPE is a shared static that is reset for each button, so the interactive object
      // has to take its shape right after the reset.
      UiButton.BUTTON_SHAPE.reset(xP, xP + UiButton.BUTTON_WIDTH, yP, yP + UiButton.BUTTON_HEIGHT);
      interObj_ = new InteractiveObject(UiButton.BUTTON_SHAPE, SceneType.OVERLAY, ZGroup.DEFAULT,
        0, InputGroup.GAMEPLAY.flag_, false, onClick, onHover, onHoverOut,
        null, onHoverOut, null, onHoverOut);
      InputMgr.Instance.addInteractiveObject(interObj_);

      //Chip line
      chipObj_ = new ChipLineAnimSceneObject(BUTTON_POINTS, 4,
        0.0f, Base.SHIELD_GREEN, SceneType.OVERLAY, ZGroup.DEFAULT, 1);
      SceneMgr.Instance.addSceneObject(chipObj_);
      chipObj_.moveTo(pos);
      chipObj_.setVisible(false);

      // Blocks ragdolls at the button's bounds. move() shifts it along with the button.
      ragdollObs_ = RagdollMgr.Instance.createRagdollObstacle(getBounds());

      currTime_ = 0.0f;
      timeSinceBuilt_ = 0.0f;
      clicked_ = false;
      cooldown_ = c.cooldown_;
      onCooldown_ = false;
      visible_ = true;
      canBuild_ = true;
      alpha_ = 1.0f;
      locked_ = false;
      started_ = false;
      fadedType_ = false;
      hover_ = false;
    }

    #region setters
    /**
     * Move the object position to an specific delta.
     *
     * @param dist The delta to move the object.
     */
    public override void move(Vector2 dist)
    {
      btnObj_.move(dist);
      typeObj_.move(dist);
      recastTimer_.move(dist);
      cancelObj_.move(dist);
      shortcutObj_.move(dist);
      chipObj_.move(dist);
      ragdollObs_.move(dist);

      pos_.x += dist.x;
      pos_.y += dist.y;

      float xP = pos_.x - UiButton.BUTTON_WIDTH * 0.5f;
      float yP = pos_.y - UiButton.BUTTON_HEIGHT * 0.5f;
      // Ceil here but Floor in the constructor, so the hit area can shift by a pixel after a move.
      yP = Mathf.Ceil(yP);
      xP = Mathf.Ceil(xP);

      UiButton.BUTTON_SHAPE.reset(xP, xP + UiButton.BUTTON_WIDTH, yP, yP + UiButton.BUTTON_HEIGHT);
      interObj_.setShape(UiButton.BUTTON_SHAPE);
    }

    /**
     * Moves to the desired position.
     *
     * @param pos The target position.
     */
    public override void moveTo(Vector2 pos)
    {
      Vector2 dist = pos - pos_;
      move(dist);
    }

    /**
     * Sets the button z index.
     *
     * @param zIndex The z index.
     */
    public override void setZIndex(int zIndex)
    {
      btnObj_.setZIndex(zIndex);
      typeObj_.setZIndex(zIndex);
      recastTimer_.setZIndex(zIndex);
      cancelObj_.setZIndex(zIndex);
      interObj_.setZIndex(zIndex);
      shortcutObj_.setZIndex(zIndex);
    }

    //Another accessor with the slightly different
    //name so it can be used from the inspector
    /**
     * Gets the button z index.
     *
     * @return The z index.
     */
    public override int getZIndex()
    {
      return btnObj_.getZIndex();
    }

    //Set the alpha of all the buttons elements. Used for the
    //initial button that unlockes the build UI.
    /**
     * Sets the buttons alpha.
     *
     * @param alpha The button alpha.
     */
    public override void setAlpha(float alpha)
    {
      alpha_ = alpha;
      cancelObj_.setAlpha(alpha);
      recastTimer_.setAlpha(alpha);
      btnObj_.setAlpha(alpha);
      
      //Do not show the shortcut if it cannot be built
      if (!canBuild_)
      {
        alpha *= 0.5f;
      }
      shortcutObj_.setAlpha(alpha);

      // Darkening is 1 - alpha. At full alpha the type color stays unchanged; when faded it
      // becomes 1 - 0.3 = 0.7, which is much darker.
      if (fadedType_)
      {
        alpha *= FADED_TYPE_ALPHA_RATIO;
      }
      typeObj_.setColor(Util.ColorUtil.DarkenedCopy(type_.color_, 1.0f - alpha));
    }

    public override float getAlpha()
    {
      return alpha_;
    }

    public override void setVisible(bool visible)
    {
      // Skipping repeated calls keeps the interactive object from being added to or removed from
      // input twice.
      if (visible_ != visible)
      {
        visible_ = visible;

        if (visible)
        {
          btnObj_.setVisible(true);
          typeObj_.setVisible(!locked_);
          shortcutObj_.setVisible(!locked_);
          
          if (onCooldown_)
          {
            recastTimer_.setVisible(true);
          }
          InputMgr.Instance.addInteractiveObject(interObj_);

          // The graphic is chosen in priority order: lock, then cooldown, then affordability.
          if (locked_)
          {
            btnObj_.setGraphic(lockGfx_);
          }
          else if (onCooldown_)
          {
            btnObj_.setGraphic(disabledGfx_);
          }
          else
          {
            btnObj_.setGraphic(canBuild_ ? upGfx_ : disabledGfx_);
          }
        }
        else
        {
          btnObj_.setVisible(false);
          typeObj_.setVisible(false);
          recastTimer_.setVisible(false);
          cancelObj_.setVisible(false);
          shortcutObj_.setVisible(false);
          InputMgr.Instance.removeInteractiveObject(interObj_);
        }
      }
    }

    public override bool getVisible()
    {
      return visible_;
    }

    public override void setLocked(bool locked)
    {
      locked_ = locked;
      if (locked_)
      {
        btnObj_.setGraphic(lockGfx_);
        typeObj_.setVisible(false);
        shortcutObj_.setVisible(false);
      }
      else
      {
        btnObj_.setGraphic(canBuild_ ? upGfx_ : disabledGfx_);
        typeObj_.setVisible(visible_);
        shortcutObj_.setVisible(visible_);
      }
    }

    public override bool getLocked()
    {
      return locked_;
    }
    #endregion

    #region getters
    /**
     * Checks if it's on cooldown.
     *
     * @return True if on cooldown, false otherwise.
     */
    public bool isOnCooldown()
    {
      return onCooldown_;
    }

    /**
     * Gets the cooldown ratio.
     *
     * @return The cooldown ratio.
     */
    public float getCooldownRatio()
    {
      // The result is unbounded if cooldown_ is zero.
      return currTime_ / cooldown_;
    }

    public float getCooldownTime()
    {
      return cooldown_;
    }

    /**
     * Resets the cooldown to 0.
     */
    public void resetCooldown()
    {
      currTime_ = 0.0f;
      onCooldown_ = false;
      recastTimer_.setVisible(false);
      btnObj_.setGraphic(canBuild_ ? upGfx_ : disabledGfx_);
    }

    /**
     * Resets the cooldown by the amount defined by the
     * PARTIAL_RESET_RATIO constant.
     */
    public void resetCooldownPartially()
    {
      if (onCooldown_)
      {
        // getCooldownTime returns cooldown_. This only takes effect while on cooldown; update then
        // finishes the reset once the time reaches the cooldown.
        float remainingTime = getCooldownTime() - currTime_;
        currTime_ += remainingTime * PARTIAL_RESET_RATIO;
      }
    }
    #endregion

    #region trigger
    /**
     * Decrements the cost by DECOY_COST_INCREMENT.
     */
    public void decrementCost()
    {
      // Only the decoy tower's cost changes. Every other type ignores the call.
      if (type_ != null && type_.Equals(TowerType.DECOY_TOWER))
      {
        cost_ -= DECOY_COST_INCREMENT;
        updateMineralCost();
      }
    }

    /**
     * Updates the minerals cost and all the assets
     * that contain the cost.
     */
    private void updateMineralCost()
    {
      //Free the old graphic
      upGfx_.free();
      upHoverGfx_.free();
      downGfx_.free();
      downHoverGfx_.free();
      disabledGfx_.free();

      //Create the new graphics
      Text mineralText = new Text(cost_.ToString(), FontMgr.RECKENER, UiButton.MINERAL_FONT_SIZE,
          UiMgr.RESOURCE_FONT_COLOR, TextAlignment.Center);
      mineralText.move(UiButton.MINERAL_TXT_OFFSET);
      upGfx_ = new Graphic(UiButton.BG_GFX, mineralText);
      upHoverGfx_ = new Graphic(UiButton.HOVER_BG_GFX, mineralText);
      mineralText.setAlpha(0.3f);
      downGfx_ = new Graphic(UiButton.BG_GFX, mineralText);
      downHoverGfx_ = new Graphic(UiButton.HOVER_BG_GFX, mineralText);
      disabledGfx_ = new Graphic(UiButton.DISABLED_BG_GFX, mineralText);
      mineralText.free();

      //Assign the proper state graphic to the build button
      if (onCooldown_)
      {
        btnObj_.setGraphic(disabledGfx_);
      }
      else if (canBuild_)
      {
        if (clicked_)
        {
          btnObj_.setGraphic(hover_ ? downHoverGfx_ : downGfx_);
        }
        else
        {
          btnObj_.setGraphic(hover_ ? upHoverGfx_ : upGfx_);
        }
      }
      else
      {
        btnObj_.setGraphic(disabledGfx_);
      }
    }
    #endregion

    //---------------------------------------------------------------------
    // Updating
    //---------------------------------------------------------------------
    public override void update(float elapsedTime)
    {
      if (!locked_)
      {
        if (started_ && onCooldown_)
        {
          currTime_ += elapsedTime;
          if (currTime_ >= cooldown_)
          {
            currTime_ = 0.0f;
            onCooldown_ = false;
            recastTimer_.setVisible(false);
            recastTimer_.setTimerRatio(1.0f);
            btnObj_.setGraphic(canBuild_ ? upGfx_ : disabledGfx_);
          }
          else
          {
            recastTimer_.setTimerRatio(currTime_ / cooldown_);
          }
        }

        Game game = GameMgr.Instance.getGame();
        // A button on cooldown counts as unaffordable, so canBuild_ turns false for the whole
        // cooldown.
        bool canAfford = game.canPay(cost_) && !onCooldown_;

        if (canBuild_ != canAfford)
        {
          canBuild_ = canAfford;
          setAlpha(alpha_);
          if (canBuild_)
          {
            // The button rises 5 units when it becomes buildable and sinks 5 when not. The move
            // only happens when canBuild_ changes, so the two offsets always cancel out.
            moveTo(pos_ - Vector2Util.UNIT_Y * 5.0f);
            btnObj_.setGraphic(upGfx_);
          }
          else
          {
            moveTo(pos_ + Vector2Util.UNIT_Y * 5.0f);
            btnObj_.setGraphic(disabledGfx_);
          }
        }
        chipObj_.update(elapsedTime);

        //When the player gets the first build button, display a
        //couple of arrows pointing to it, so he's aware
        if (cost_ == 0 && started_ &&
          !onCooldown_ && timeSinceBuilt_ < REMINDER_TIME)
        {
          timeSinceBuilt_ += elapsedTime;
          if (timeSinceBuilt_ >= REMINDER_TIME)
          {
            showReminderArrow();
          }
        }
      }
    }

    private void showReminderArrow()
    {
      UiMgr uiMgr = GameMgr.Instance.getUiMgr();
      arrowId_ = uiMgr.showArrow(getBounds(),
        SceneType.OVERLAY, WindowPositions.TOP, 10.0f);
    }

    //---------------------------------------------------------------------
    // Events
    //---------------------------------------------------------------------
    /**
     * Clicks the button.
     * The method is defined publicly to enable toggling buttons
     * programmatically.
     *
     * @param playSound if the button is clicked with the mouse, a sound is
     * played, otherwise the sound is not played.
     */
    public override void onClick(bool playSound)
    {
      if (!locked_)
      {
        if (!onCooldown_)
        {
          //If the player builds his first tower, do not display
          //the first build reminder
          timeSinceBuilt_ = 0.0f;

          //If we toggled this button clear the arrow explicitly
          if (arrowId_ != null) {
            UiMgr uiMgr = GameMgr.Instance.getUiMgr();
            uiMgr.clearInfo(arrowId_);
            arrowId_ = null;
          }

          Game game = GameMgr.Instance.getGame();
          //Display error message if there's not enough credits
          //and the mode is touch
          if (EngineConstants.Instance.TOUCH_INPUT && !game.canPay(cost_))
          {
            UiMgr uiMgr = GameMgr.Instance.getUiMgr();
            uiMgr.displayLogMsg("Not enough data credits", MsgType.ERROR);

            if (playSound)
            {
              SoundObj errorSound = GameMgr.GetErrorSnd();
              SoundMgr.Instance.playSound(errorSound, 100);
            }
          }
          else
          {
            clicked_ = !clicked_;
            if (clicked_)
            {
              //Unclick any other button before changing the current
              if (CurrClickedBtn != null)
              {
                CurrClickedBtn.onClick(false);
              }
              CurrClickedBtn = this;
              btnObj_.setGraphic(canBuild_ ? downGfx_ : disabledGfx_);
              chipObj_.setVisible(true);
              cancelObj_.setVisible(true);
              // The builder calls onClose or onCancel when it finishes, which puts the button back
              // to unclicked.
              towerBuilderId_ = towerMgrRef_.createTowerBuilder(type_,
                cost_, onClose, onCancel);
              fadedType_ = true;
            }
            else
            {
              CurrClickedBtn = null;
              btnObj_.setGraphic(canBuild_ ? upGfx_ : disabledGfx_);
              chipObj_.setVisible(false);
              cancelObj_.setVisible(false);
              towerMgrRef_.clearTowerBuilder(towerBuilderId_);
              towerBuilderId_ = null;
              fadedType_ = false;
            }

            setAlpha(alpha_);
            if (playSound)
            {
              SoundObj sound = GameMgr.GetButtonClickSnd();
              SoundMgr.Instance.playSound(sound, 100);
            }
          }
        }
        else
        {
          UiMgr uiMgr = GameMgr.Instance.getUiMgr();
          uiMgr.displayLogMsg("Cannot install yet", MsgType.ERROR);
          if (playSound)
          {
            SoundObj errorSound = GameMgr.GetErrorSnd();
            SoundMgr.Instance.playSound(errorSound, 100);
          }
        }
      }
    }

    /**
     * Called from the tower builder when closed for any reason.
     */
    private void onClose()
    {
      // Builder callbacks only matter if this button is still the clicked one.
      if (clicked_)
      {
        //Restore the decoy cost after installing
        if (type_ != null && type_.Equals(TowerType.DECOY_TOWER))
        {
          cost_ += DECOY_COST_INCREMENT;
          updateMineralCost();
        }

        unclick();

        //If the tower has a cooldown, the button must
        //appear on cooldown once the tower is installed
        if (cooldown_ > 0.0f)
        {
          onCooldown_ = true;
          recastTimer_.setVisible(true);
          btnObj_.setGraphic(disabledGfx_);
        }
      }
    }

    private void onCancel()
    {
      if (clicked_)
      {
        unclick();
      }
    }

    //Silently unclick the button
    private void unclick()
    {
      clicked_ = false;
      if (CurrClickedBtn == this)
      {
        CurrClickedBtn = null;
      }
      btnObj_.setGraphic(canBuild_ ? upGfx_ : disabledGfx_);
      cancelObj_.setVisible(false);
      chipObj_.setVisible(false);
      fadedType_ = false;
      setAlpha(alpha_);

      // The builder id is checked so a builder that is already closing is not cleared twice.
      if (towerBuilderId_ != null)
      {
        towerMgrRef_.clearTowerBuilder(towerBuilderId_);
        towerBuilderId_ = null;
      }
    }

    /**
     * Activates the hover effect.
     */
    private void onHover()
    {
      // hover_ is set even when the effect is skipped, so the matching hover-out can still clear
      // it.
      if (!onCooldown_ && !locked_ && !hover_)
      {
        //For touch input, do not allow to goto the overlay if the player cannot afford the tower
        if (!EngineConstants.Instance.TOUCH_INPUT ||
            GameMgr.Instance.getGame().canPay(cost_))
        {
          if (clicked_)
          {
            btnObj_.setGraphic(downHoverGfx_);
            cancelObj_.setVisible(true);
            fadedType_ = true;
          }
          else
          {
            btnObj_.setGraphic(upHoverGfx_);
            cancelObj_.setVisible(false);
            fadedType_ = false;
          }
          setAlpha(alpha_);
          //If we fake an event out of window, do not display the info
          if (infoUiId_ == null && !EngineConstants.Instance.TOUCH_INPUT)
          {
            UiMgr uiMgr = GameMgr.Instance.getUiMgr();
            infoUiId_ = uiMgr.displayTowerBuildInfo(type_);
          }
        }
      }
      hover_ = true;
    }

    /**
     * Deactivates the hover effect.
     */
    private void onHoverOut()
    {
      if (!onCooldown_ && !locked_ && hover_)
      {
        //For touch input, the player cannot remove the overlay if it cannot afford the tower
        if (!EngineConstants.Instance.TOUCH_INPUT ||
            GameMgr.Instance.getGame().canPay(cost_))
        {
          if (clicked_)
          {
            btnObj_.setGraphic(canBuild_ ? downGfx_ : disabledGfx_);
            cancelObj_.setVisible(true);
            fadedType_ = true;
          }
          else
          {
            btnObj_.setGraphic(canBuild_ ? upGfx_ : disabledGfx_);
            cancelObj_.setVisible(false);
            fadedType_ = false;
          }
          setAlpha(alpha_);
        }
      }
      hover_ = false;
      // The info is cleared even on cooldown or when locked, so the panel never stays open.
      if (infoUiId_ != null && !EngineConstants.Instance.TOUCH_INPUT)
      {
        UiMgr uiMgr = GameMgr.Instance.getUiMgr();
        uiMgr.clearInfo(infoUiId_);
        infoUiId_ = null;
      }
    }

    //---------------------------------------------------------------------
    // Cleanup
    //---------------------------------------------------------------------
    public override void free()
    {
      base.free();
      clicked_ = false;

      interObj_.free();

      if (towerBuilderId_ != null)
      {
        // The id is cleared before clearTowerBuilder, since clearing may call onClose or onCancel,
        // and unclick would otherwise clear the same builder again.
        TowerBuilderId tempId = towerBuilderId_;
        towerBuilderId_ = null;
        towerMgrRef_.clearTowerBuilder(tempId);
        towerMgrRef_ = null;
      }

      if (infoUiId_ != null)
      {
        UiMgr uiMgr = GameMgr.Instance.getUiMgr();
        uiMgr.clearInfo(infoUiId_);
        infoUiId_ = null;
      }

      btnObj_.free();
      typeObj_.free();
      chipObj_.free();
      recastTimer_.free();
      cancelObj_.free();
      shortcutObj_.free();
      ragdollObs_.free();

      upGfx_.free();
      downGfx_.free();
      upHoverGfx_.free();
      downHoverGfx_.free();
      disabledGfx_.free();
      lockGfx_.free();

      type_ = null;
      // The static reference is released so a freed button is not toggled by the next click.
      if (CurrClickedBtn == this)
      {
        CurrClickedBtn = null;
      }
    }

  }
}
