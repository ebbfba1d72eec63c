/*
 * Shows the main-menu mode picker: campaign and survival buttons, plus editor-only unlock, reset
 * and optional Steam-reset buttons, each paired with a ragdoll obstacle over the same box. Button
 * callbacks only set flags or change player stats. Update then fades the screen out and, once it
 * is faded, switches to the world map or pushes the research state with the survival map. Beside
 * the survival button sits either a lock notice or, after the tutorial, a high-score window built
 * from a leaderboard rank callback. Every frame also drives MenuState's update and graphics.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Collision;
using Gfx;
using Glitch;
using Input;
using Math;
using Ragdoll;
using Scene;
using Sound;
using Util;

using Color = UnityEngine.Color;

namespace Game {
  public class GameModeState : EngineState {
    
    public static GameModeState Instance = new GameModeState();
    
    private bool startGame_;
    private bool survival_;
    private bool test_;

    /// <summary>
    /// Indexed by creation order: 0 campaign, 1 survival, 2 unlock, 3 reset, 4 Steam reset, where
    /// index 2 and up exist only in the editor. onResize and update rely on this order, and
    /// btnRagdollObjs_ holds the matching obstacle at the same index.
    /// </summary>
    private List<Button> btns_ = new List<Button>();
    private List<RagdollObstacle> btnRagdollObjs_ = new List<RagdollObstacle>();

    private GameModeState() {}

    /// <summary>
    /// Shifts the editor buttons anchored to the bottom corners by how far those corners moved.
    /// viewportDims_ must still hold the old dimensions while the deltas are taken, so it is only
    /// replaced at the end. For example, a bottom-left corner moving from (0, 0) to (10, -5) moves
    /// the unlock button and its obstacle by (10, -5).
    /// </summary>
    private void onResize(AABBox menuDims, bool triggered) {
      if (UnityEngine.Application.isEditor) {
        btns_[2].move(menuDims.bottomLeft_ - viewportDims_.bottomLeft_);
        btns_[3].move(menuDims.bottomRight_ - viewportDims_.bottomRight_);
        
        // The Steam-reset button exists only when Steam integration is on, so the count is checked
        // before index 4 is used.
        if (btns_.Count >= 5) {
          btns_[4].move(menuDims.bottomRight_ - viewportDims_.bottomRight_);
          btnRagdollObjs_[4].move(menuDims.bottomRight_ - viewportDims_.bottomRight_);  
        }

        btnRagdollObjs_[2].move(menuDims.bottomLeft_ - viewportDims_.bottomLeft_);
        btnRagdollObjs_[3].move(menuDims.bottomRight_ - viewportDims_.bottomRight_);
      }

      viewportDims_ = menuDims;
    }
    /// <summary>
    /// Last known menu viewport dimensions, used as the baseline for resize deltas.
    /// </summary>
    private AABBox viewportDims_;
    /// <summary>
    /// Seconds since enter, which drive the survival info window's fade in and out.
    /// </summary>
    private float timeElapsed_;

    /// <summary>
    /// Holds either the lock notice or the high-score window beside the survival button. It is null
    /// until one is built, and the high-score one appears only once the leaderboard callback runs.
    /// </summary>
    private GraphicSceneObject survivalInfo_;
    
    /// <summary>
    /// The flags and the fade clock are reset before the buttons are built. The resize listener
    /// added here is removed in exit.
    /// </summary>
    protected override void enter() {
      startGame_ = false;
      timeElapsed_ = 0f;
      viewportDims_ = ViewportType.MENU.getDims();
      ViewportType.MENU.addResizeListener(onResize);

      {
        if (MigrationUtils.ShouldMigrate()) {
          MigrationUtils.FinishedMigration();
        }
      }

      addMenuButtons(viewportDims_);

      {
        InputMgr.Instance.setInputActionListenerGroup(InputGroup.MAIN_MENU);
        GraphicMgr.Instance.setGraphicGroup(GraphicGroup.MAIN_MENU);

        SceneMgr.Instance.showViewport(ViewportType.MENU);
        SceneMgr.Instance.showViewport(ViewportType.OVERLAY);
      }
    }

    /// <summary>
    /// Campaign and survival use fixed boxes, while the editor buttons use boxes measured from the
    /// menuDims edges, so only the editor ones need moving in onResize. Each button gets a ragdoll
    /// obstacle over the same box. All buttons start fully transparent so that update can fade them
    /// in.
    /// </summary>
    private void addMenuButtons(AABBox menuDims) {
      AABBox box;

      // campaign button
      {
        Text btnText = new Text("CAMPAIGN",
                                    FontMgr.RECKENER, 18, 
                                    ColorUtil.LightenedCopy(Base.SHIELD_GREEN, 0.05f),
                                    TextAlignment.Center);
        btnText.move(Vector2Util.UNIT_Y * 2);

        Graphic gfx = new Graphic(btnText);


        // box is reset for each following button, after the previous Button and obstacle have been
        // created from it.
        box = new AABBox(170, 310, 160, 189);
        Button btn = new Button(box, gfx,
                                SceneType.MENU,
                                ZGroup.OVERLAY,
                                0, InputGroup.MAIN_MENU.flag_, onStart);
        btnText.free();
        gfx.free();
        btns_.Add(btn);
        
        RagdollObstacle robs = RagdollMgr.Instance.createRagdollObstacle(box);
        btnRagdollObjs_.Add(robs);
      }
      
      bool tutFinished = PlayerStats.Instance.hasFinishedTutorial();
      
      // survival button
      {
        Text btnText = new Text("SURVIVAL",
                                    FontMgr.RECKENER, 18, 
                                    Base.SHIELD_GREEN,
                                    TextAlignment.Center);
        btnText.move(Vector2Util.UNIT_Y * 2);

        Graphic gfx = new Graphic(btnText);
        box.reset(170, 310, 205, 234);

        Button btn = new Button(box, gfx,
                                SceneType.MENU,
                                ZGroup.OVERLAY,
                                0, InputGroup.MAIN_MENU.flag_, onSurvival);


        RagdollObstacle robs = RagdollMgr.Instance.createRagdollObstacle(box);
        
        // Survival stays inactive until the tutorial is finished. The window beside it shows
        // either the requirement or the player's high score.
        btn.setActive(tutFinished);

        if (!tutFinished) {
          createSurvivalInfoWnd(box);  
        }
        else {
          createSurvivalHighscoreInfoWnd(box);
        }
        
        btnText.free();
        btnRagdollObjs_.Add(robs);
        gfx.free();
        btns_.Add(btn);
      }

      if (UnityEngine.Application.isEditor) {
        {
          Text btnText = new Text("UNLOCK",
                                      FontMgr.RECKENER, 18, 
                                      Base.SHIELD_GREEN,
                                      TextAlignment.Center);
          btnText.move(Vector2Util.UNIT_Y * 2);

          Graphic gfx = new Graphic(btnText);
          // The box is 62.5 wide and 29 tall, offset 10 inward from the l_ and b_ edges of the
          // menu.
          box.reset(menuDims.l_ + 10, menuDims.l_ + 72.5f, menuDims.b_ - 39, menuDims.b_ - 10);

          Button btn = new Button(box, gfx,
                                  SceneType.MENU,
                                  ZGroup.OVERLAY,
                                  0, InputGroup.MAIN_MENU.flag_, onUnlock);
          btn.setActive(true);
          var robs = RagdollMgr.Instance.createRagdollObstacle(box);
          
          btnRagdollObjs_.Add(robs);
          gfx.free();
          btns_.Add(btn);
        }
        
        {
          Text btnText = new Text("RESET",
                                      FontMgr.RECKENER, 18, 
                                      Base.SHIELD_GREEN,
                                      TextAlignment.Center);
          btnText.move(Vector2Util.UNIT_Y * 2);

          Graphic gfx = new Graphic(btnText);
          box.reset(menuDims.r_ - 72.5f, menuDims.r_ - 10, menuDims.b_ - 39, menuDims.b_ - 10);

          Button btn = new Button(box, gfx,
                                  SceneType.MENU,
                                  ZGroup.OVERLAY,
                                  0, InputGroup.MAIN_MENU.flag_, onReset);
          btn.setActive(true);
          var robs = RagdollMgr.Instance.createRagdollObstacle(box);
          
          btnRagdollObjs_.Add(robs);
          gfx.free();
          btns_.Add(btn);
          
          if (EngineConstants.Instance.INTEGRATES_STEAM) {

            btnText = new Text("STEAM_RESET",
                                        FontMgr.RECKENER, 18, 
                                        Base.SHIELD_GREEN,
                                        TextAlignment.Center);
            btnText.move(Vector2Util.UNIT_Y * 2);

            gfx = new Graphic(btnText);
            // Same size as the reset button's box, but offset 40 further from b_.
            box.reset(menuDims.r_ - 72.5f, menuDims.r_ - 10, menuDims.b_ - 79, menuDims.b_ - 50);

            btn = new Button(box, gfx,
                                    SceneType.MENU,
                                    ZGroup.OVERLAY,
                                    0, InputGroup.MAIN_MENU.flag_, onSteamReset);
            btn.setActive(true);
            robs = RagdollMgr.Instance.createRagdollObstacle(box);


            btnRagdollObjs_.Add(robs);
            gfx.free();
            btns_.Add(btn);  
          }
        }
      }

      // Buttons start invisible, and update raises their alpha every frame.
      foreach (Button b in btns_) {
        b.setAlpha(0f);  
      }
    }

    /// <summary>
    /// Only flags the choice; update performs the fade and the state change.
    /// </summary>
    private void onStart() {
      startGame_ = true;

      SoundObj snd = GameMgr.GetButtonClickSnd();
      SoundMgr.Instance.playSound(snd, 100);
    }

    private void onSurvival() {
      survival_ = true;

      SoundObj snd = GameMgr.GetButtonClickSnd();
      SoundMgr.Instance.playSound(snd, 100);
    }

    /// <summary>
    /// Editor shortcut that unlocks every map, resets the world map and adds 1000 energy.
    /// </summary>
    private void onUnlock() {
      PlayerStats.Instance.unlockAllMaps();
      WorldMapState.Instance.resetWorldMap();
      PlayerStats.Instance.addEnergy(1000);

      SoundObj snd = GameMgr.GetButtonClickSnd();
      SoundMgr.Instance.playSound(snd, 100);
    }

    /// <summary>
    /// Clears and saves player stats, then resets the world map.
    /// </summary>
    private void onReset() {
      PlayerStats.Instance.clearAndSave();
      WorldMapState.Instance.resetWorldMap();

      SoundObj snd = GameMgr.GetButtonClickSnd();
      SoundMgr.Instance.playSound(snd, 100);
    }

    private void onSteamReset()
    {
      GameUtil.AchievementMgr.Instance.lockAllAchievements();
    }

    /// <summary>
    /// Builds a window to the right of the survival button. It reads MUST SECURE SERVER followed by
    /// the one-based number of the last tutorial map, with a lock icon at 1.5 scale after the text.
    /// </summary>
    private void createSurvivalInfoWnd(AABBox btnDims) {
      AABBox vpDims = ViewportType.MENU.getDims();
      Text btnText = new Text(
          "MUST SECURE SERVER " +(MapId.LAST_TUTORIAL_MAP.getIndex()+1), 
          FontMgr.RECKENER,
          12,
          Base.SHIELD_GREEN,
          TextAlignment.Center,
          80f);

      Vector2 textPos = new Vector2();
      AABBox windowBox = new AABBox();
      Graphic lockGfx = UiButton.GetLockGfx();
      lockGfx.setScale(1.5f);
      WindowUtil.GetWindowBounds(btnDims, 
          btnText.width_ + WindowUtil.SPACER + lockGfx.width_, 
          Mathf.Max(lockGfx.height_, btnText.height_), 
          vpDims, WindowPositions.RIGHT, ref textPos, ref windowBox);

      Graphic windowGfx = WindowUtil.CreateAnchoredWindowBgArt(textPos, windowBox);
      
      var textBB = btnText.getBounds();
      // The text is center-aligned, so placing its center half its width past the window's left
      // border puts its left edge on the border. It sits 2 units above the window's vertical
      // center.
      textPos.x = windowBox.l_ + WindowUtil.BORDER + (btnText.width_ * 0.5f);
      textPos.y = windowBox.center_.y + 2f;
      btnText.moveTo(textPos);
      
      textPos.y -= 2f;
      // The lock goes right of the text, separated by SPACER, with its center half its own width
      // further on and 2 units lower than the text.
      textPos.x += (btnText.width_ * 0.5f) + WindowUtil.SPACER + (lockGfx.width_ * 0.5f);
      lockGfx.moveTo(textPos);

      // Background, lock and text are combined into one graphic that starts transparent. The
      // separate parts are freed once combined.
      Graphic windowGraphic = new Graphic(windowGfx, lockGfx, btnText);
      
      this.survivalInfo_ = new GraphicSceneObject(windowGraphic,
            SceneType.MENU, ZGroup.OVERLAY);
      
      SceneMgr.Instance.addSceneObject(this.survivalInfo_);
      this.survivalInfo_.setAlpha(0f);
      
      windowGfx.free();
      btnText.free();
      lockGfx.free();
      windowGraphic.free();
    }
    
    /// <summary>
    /// Asks the leaderboard only when a survival score above zero exists. With no score, no window
    /// is built and survivalInfo_ stays null. The button box is bound as the callback's last
    /// argument.
    /// </summary>
    private void createSurvivalHighscoreInfoWnd(AABBox btnDims) {
      PlayerMapStats survivalStats = PlayerStats.Instance.getMapStats(MapId.SURVIVAL_MAP);

      if (survivalStats.getScore() > 0) {
        System.Action<float, AABBox> action = onRankPercentage;
        GameUtil.LeaderboardMgr.Instance_.getRankPercentage(
            GameUtil.LeaderboardType.SURVIVAL_01, 
            FunctionUtil.BindLast(action, btnDims));
      }
    }

    /// <summary>
    /// Builds the high-score text. The rank passes through getRelatableRankPercentage, and a result
    /// below 0.75 adds a TOP line; for example, 0.1 gives TOP 10%.
    /// </summary>
    private void onRankPercentage(float rank, AABBox btnDims) {
      PlayerMapStats survivalStats = PlayerStats.Instance.getMapStats(MapId.SURVIVAL_MAP);

      AABBox vpDims = ViewportType.MENU.getDims();

      string percentage = "HIGH SCORE\n" + survivalStats.getScore();
      Debug.Log("rank : " + rank);

      rank = GameUtil.LeaderboardMgr.Instance_.getRelatableRankPercentage(rank);

      if (rank < 0.75f) {
        percentage +=  "\nTOP " + (rank * 100).ToString() + "%";
      }

      Text btnText = new Text(
          percentage, 
          FontMgr.RECKENER,
          12,
          Base.SHIELD_GREEN,
          TextAlignment.Center);

      Vector2 textPos = new Vector2();
      AABBox windowBox = new AABBox();
      WindowUtil.GetWindowBounds(btnDims, 
          btnText.width_, 
          btnText.height_, 
          vpDims, WindowPositions.HORIZONTAL, ref textPos, ref windowBox);

      Graphic windowGfx = WindowUtil.CreateAnchoredWindowBgArt(textPos, windowBox);
      
      var textBB = btnText.getBounds();
      textPos = btnText.getTextCenterPos();
      // Places the text relative to the window center using the text's own center offset, raised
      // by 2 units.
      textPos.x = windowBox.center_.x - textPos.x;
      textPos.y = windowBox.center_.y - textPos.y * 0.5f + 2f;
      btnText.moveTo(textPos);

      Graphic windowGraphic = new Graphic(windowGfx, btnText);

      this.survivalInfo_ = new GraphicSceneObject(windowGraphic,
            SceneType.MENU, ZGroup.OVERLAY);
      
      SceneMgr.Instance.addSceneObject(this.survivalInfo_);
      this.survivalInfo_.setAlpha(0f);
      
      windowGfx.free();
      btnText.free();
      windowGraphic.free();
      
    }

    /// <summary>
    /// Reverses enter: clears the input group, hides both viewports, drops the resize listener, and
    /// frees the buttons, the obstacles and any info window.
    /// </summary>
    protected override void exit() {
      InputMgr.Instance.setInputActionListenerGroup(null);

      SceneMgr.Instance.hideViewport(ViewportType.MENU);
      SceneMgr.Instance.hideViewport(ViewportType.OVERLAY);

      ViewportType.MENU.removeResizeListener(onResize);
      ListUtil.ClearAndFree(btns_);
      ListUtil.ClearAndFree(btnRagdollObjs_);

      if (this.survivalInfo_ != null) {
        this.survivalInfo_.free();
        this.survivalInfo_ = null;
      }
    }

    protected override void pause() {}

    protected override void resume() {}

    /// <summary>
    /// One pending choice is handled per frame, checked in this order: Steam overlay, campaign,
    /// survival, test. Each flag stays set, with fadeOut called every frame, until the transition
    /// reports faded out. Only then is the flag cleared and the state changed, so the switch
    /// happens once.
    /// </summary>
    public override void update(float elapsedTime) {
      if (SteamWrapper.Instance.isOverlayActive()) {
        // While the Steam overlay is active, SteamOverlayState is pushed on top of this state.
        Engine.Instance.pushState(SteamOverlayState.Instance);  
      }
      else if (startGame_) {
        if (TransitionMgr.Instance.isFadedOut()) {
            startGame_ = false;
            // Campaign replaces this state, while survival and test push ResearchState on top of
            // it with their own target map.
            Engine.Instance.setState(WorldMapState.Instance);
        }
        else {
          TransitionMgr.Instance.fadeOut();
        }
      }
      else if (survival_) {
        if (TransitionMgr.Instance.isFadedOut()) {
          survival_ = false;
          ResearchState.Instance.setTargetMap(WorldMap.GetSurvivalMap());
          Engine.Instance.pushState(ResearchState.Instance);
        }
        else {
          TransitionMgr.Instance.fadeOut();
        }
      }
      else if (test_) {
        if (TransitionMgr.Instance.isFadedOut()) {
          test_ = false;
          ResearchState.Instance.setTargetMap(WorldMap.GetTestMapRef());
          Engine.Instance.pushState(ResearchState.Instance);
        }
        else {
          TransitionMgr.Instance.fadeOut();
        }
      }

      timeElapsed_ += elapsedTime;
      
      foreach (Button b in btns_) {
        b.setVisible(true);
        // Alpha grows by elapsedTime times BTN_FADE_IN_TIME each frame.
        b.setAlpha(b.getAlpha() + elapsedTime * MenuState.BTN_FADE_IN_TIME);  
      }

      // Once the editor buttons pass 0.125 alpha, they are held at 0.125.
      if (UnityEngine.Application.isEditor && btns_.Count >= 4 && btns_[2].getAlpha() > 0.125f) {
        for (int i = 2; i < btns_.Count; ++i) {
          btns_[i].setAlpha(0.125f);
        }
      }

      if (this.survivalInfo_ != null) {
        float delay = 0f;

        // With delay at zero, the window first fades in alongside the buttons. After
        // BTN_FADE_IN_TIME + 5 seconds its alpha falls linearly: at F + 5 it is 1 and at F + 6 it
        // is 0, so it fades out over one second.
        if (timeElapsed_ > (MenuState.BTN_FADE_IN_TIME+delay + 5f)) {
          this.survivalInfo_.setAlpha(
              6f +
              ((MenuState.BTN_FADE_IN_TIME+delay)-timeElapsed_));
        }
        else {
          this.survivalInfo_.setAlpha(this.survivalInfo_.getAlpha() 
              + elapsedTime * MenuState.BTN_FADE_IN_TIME);  
        }
        
      }
      
      {
        // MenuState's own update and graphics run inside this state every frame.
        MenuState.Instance.update(elapsedTime);  
      }
    }

    public override void updateGraphics(float elapsedTime) {
      {
        MenuState.Instance.updateGraphics(elapsedTime);  
      }
    }
  }
}
