/*
 * Builds and runs a pause-time options dialog. It has a darkened backdrop, window art and a title,
 * cycle buttons for music, sound, effects and frame rate, a build-mode cycle on touch input only,
 * and restart, quit and close buttons. The constructor measures the graphics, sizes and centres
 * the window, lays the rows out top to bottom, starts everything fully transparent, registers its
 * input objects and frees its temporary graphics. Each update call moves one shared alpha toward
 * full on open or toward zero after close, and doneUpdating reports when the fade-out has finished
 * so that free can release everything. Restart and quit open a PromptWindow whose options run the
 * actions passed to the constructor.
 */
using Collision;
using Gfx;
using Glitch;
using Input;
using Math;
using Scene;
using Sound;
using Util;
using System;
using System.Collections.Generic;
using UnityEngine;
using Ragdoll;

namespace Game {
	public class OptionsWindow : IUIUpdatedConditional, IUIHoverListener {
    private ButtonCycle soundBtn_;
    private ButtonCycle musicBtn_;
    private ButtonCycle fxBtn_;
    private ButtonCycle frameRateBtn_;
    private ButtonCycle buildModeBtn_;
    private Button pauseBtn_;
    /// <summary>
    /// Starts true and is cleared only by close. Every handler checks it, so no click or key acts
    /// while the window fades out.
    /// </summary>
    private bool open_ = true;

    /// <summary>
    /// Every button that fades in and out together and is freed together in free. pauseBtn_ is
    /// deliberately not in this list.
    /// </summary>
    private List<IButton> btns_ = new List<IButton>();
    /// <summary>
    /// The first entry is the darkened backdrop, and its alpha is the single fade value that update
    /// and doneUpdating read.
    /// </summary>
    private List<GraphicSceneObject> imgs_ = new List<GraphicSceneObject>();

    private Action onResume_;
    private Action onRestart_;
    private Action onWorldMap_;
    /// <summary>
    /// onChangeTech_ and onMainMenu_ may be null. A null value selects the prompt that has one
    /// option fewer.
    /// </summary>
    private Action onChangeTech_;
    private Action onMainMenu_;

    private PromptWindow promptWindow_;
    /// <summary>
    /// Holds the viewport bounds grown by 10 on every side. It gives the full-screen click area and
    /// the centre of any prompt.
    /// </summary>
    private AABBox displayDims_;

    /// <summary>
    /// bgClick_ covers the whole grown viewport and can resume. bgClickInterceptor_ covers only the
    /// window and does nothing when clicked.
    /// </summary>
    private InteractiveObject bgClick_;
    private InteractiveObject bgClickInterceptor_;

    public OptionsWindow(Action onResume, Action onRestart, Action onChangeTech, Action onWorldMap, Action onMainMenu) {
      Graphic restartGfx = UiButton.GetRestartGfx();
      Graphic mainMenuGfx = UiButton.GetMenuGfx();
      List<Graphic> musicGfxList = UiButton.GetMusicGfxList();
      List<Graphic> soundGfxList = UiButton.GetSoundGfxList();
      List<Graphic> fxGfxList = UiButton.GetFxGfxList();
      List<Graphic> frameRateGfxList = UiButton.GetFrameRateGfxList();

      // Opening the window stops every interruptable sound that is currently playing.
      SoundMgr.Instance.stopAllInterruptableSounds();

      onResume_ = onResume;
      onRestart_ = onRestart;
      onChangeTech_ = onChangeTech;
      onWorldMap_ = onWorldMap;
      onMainMenu_ = onMainMenu;

      // Istantiate nullable objects
      Text title = new Text("OPTIONS", FontMgr.RECKENER, WindowUtil.TITLE_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Center);
      // The title's size sets the top row's height and the window's minimum width.
      float textWidth = title.width_;
      float textHeight = title.height_;

      // Widest of the last music graphic, the last sound graphic, and the restart and main-menu
      // graphics. Music, sound, restart and main menu all share one box derived from it, so those
      // four buttons are the same width.
      float maxCycleWidth = Mathf.Max(Mathf.Max(ListUtil.Last(musicGfxList).width_, ListUtil.Last(soundGfxList).width_), Mathf.Max(restartGfx.width_, mainMenuGfx.width_));

      AABBox btnDims = UiButton.RESUME_BTN_BOUNDS;
      // The effects and frame-rate buttons keep the resume button's horizontal extent with a
      // 26-unit height. A smaller y is nearer the top here.
      btnDims.t_ = -13f;
      btnDims.b_ = 13f;

      fxBtn_ = new ButtonCycle(btnDims, fxGfxList, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.PAUSE.flag_, onFx);
      frameRateBtn_ = new ButtonCycle(btnDims, frameRateGfxList, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.PAUSE.flag_, onFramerate);
      btns_.Add(fxBtn_);
      btns_.Add(frameRateBtn_);

      // The build-mode cycle exists only on touch input. Its graphics list is freed right away,
      // while the other lists are freed at the end.
      if (EngineConstants.Instance.TOUCH_INPUT) {
        List<Graphic> buildModeGfxList = UiButton.GetBuildModeGfxList();
        buildModeBtn_ = new ButtonCycle(btnDims, buildModeGfxList, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.PAUSE.flag_, onBuildMode);
        btns_.Add(buildModeBtn_);
        ListUtil.ClearAndFree(buildModeGfxList);
      }

      // Set dims now since we have maxCycleWidth - tiny round to bypass pixel clipping on iOS
      btnDims.reset(Mathf.Ceil(-maxCycleWidth * 0.5f - 15f),
                          Mathf.Ceil(maxCycleWidth * 0.5f + 15f),
                          -13f,
                          12f);

      // btnDims is now maxCycleWidth plus 15 on each side, rounded up. For example, a width of 100
      // gives -65 to 65, so the box is 130 wide and spans -13 to 12 vertically.
      musicBtn_ = new ButtonCycle(btnDims, musicGfxList, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.PAUSE.flag_, onMusic);
      soundBtn_ = new ButtonCycle(btnDims, soundGfxList, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.PAUSE.flag_, onSound);
      btns_.Add(musicBtn_);
      btns_.Add(soundBtn_);

      Button closeBtn = UiButton.CreateCloseBtn(SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.PAUSE.flag_, onResume);
      Button restartBtn = new Button(btnDims, restartGfx, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.PAUSE.flag_, onRestartClick);
      Button mainMenuBtn = new Button(btnDims, mainMenuGfx, SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.PAUSE.flag_, onWorldMapClick);
      btns_.Add(closeBtn);
      btns_.Add(restartBtn);
      btns_.Add(mainMenuBtn);

      // Compute BG size
      float height = textHeight + fxBtn_.height_ + frameRateBtn_.height_ + musicBtn_.height_ + restartBtn.height_ + WindowUtil.BTN_SPACER * 5 + WindowUtil.BORDER * 2;
      // The height sums the title, the effects row, the frame-rate row, one row shared by music
      // and sound, the restart row, five spacers and two borders. The width is the larger of the
      // title and the music-plus-sound row, plus two borders.
      float width = textWidth;

      if (EngineConstants.Instance.TOUCH_INPUT) {
        height += buildModeBtn_.height_ + WindowUtil.BTN_SPACER;
      }

      float cycleWidth = musicBtn_.width_ + soundBtn_.width_ + WindowUtil.BTN_SPACER;
      if (width < cycleWidth) {
        width = cycleWidth;
      }

      width += WindowUtil.BORDER * 2;

      // Display Dims
      displayDims_ = ViewportType.WINDOWS.getDims();

      // The window is centred on the viewport before the bounds are grown below, so growing them
      // does not shift the window.
      AABBox dims = new AABBox(displayDims_.center_.x - width * 0.5f, displayDims_.center_.x + width * 0.5f,
                               displayDims_.center_.y - height * 0.5f, displayDims_.center_.y + height * 0.5f);
      displayDims_.dialate(10.0f);

      // BG art
      Graphic opacGfx = WindowUtil.CreateWindowBgArt(dims);

      // Go with positioning!
      Vector2 btnPos = new Vector2(dims.center_.x, dims.t_ + WindowUtil.BORDER + textHeight * 0.5f + 4.0f);
      // The title is centred horizontally, with its centre a border, half its height and 4 units
      // below the window top.
      title.moveTo(btnPos);

      imgs_.Add(new GraphicSceneObject(WindowUtil.DARKENED_BG_ART, SceneType.WINDOWS, ZGroup.OVERLAY));
      imgs_.Add(new GraphicSceneObject(opacGfx, SceneType.WINDOWS, ZGroup.OVERLAY));
      imgs_.Add(new GraphicSceneObject(title, SceneType.WINDOWS, ZGroup.OVERLAY));

      // Images start transparent and fade in through update.
      int numImgs = imgs_.Count;
      for (int j = 0; j < numImgs; j++) {
        GraphicSceneObject img = imgs_[j];
        img.setAlpha(0.0f);
        SceneMgr.Instance.addSceneObject(img);
      }

      // Sounds should be on same level
      btnPos.x = Mathf.Ceil(dims.center_.x - WindowUtil.BTN_SPACER * 0.5f - musicBtn_.width_ * 0.5f) + 1;
      // Removes the title's 4-unit offset and half its height to reach the title's bottom edge,
      // then adds a spacer and half the music height.
      btnPos.y = btnPos.y + textHeight * 0.5f - 4.0f + WindowUtil.BTN_SPACER + musicBtn_.height_ * 0.5f;
      musicBtn_.moveTo(btnPos);

      btnPos.x = Mathf.Ceil(dims.center_.x + WindowUtil.BTN_SPACER * 0.5f + soundBtn_.width_ * 0.5f) + 1;
      soundBtn_.moveTo(btnPos);

      btnPos.x = Mathf.Floor(dims.center_.x);
      // Other lines!
      btnPos.y = btnPos.y + WindowUtil.BTN_SPACER + fxBtn_.height_ * 0.5f + musicBtn_.height_ * 0.5f;
      // Each later row moves down by a spacer plus half the previous row's height and half its
      // own, so the gap between edges equals one spacer.
      fxBtn_.moveTo(btnPos);

      btnPos.y = btnPos.y + WindowUtil.BTN_SPACER + fxBtn_.height_ * 0.5f + frameRateBtn_.height_ * 0.5f;
      frameRateBtn_.moveTo(btnPos);

      if (EngineConstants.Instance.TOUCH_INPUT) {
        btnPos.y = btnPos.y + WindowUtil.BTN_SPACER + frameRateBtn_.height_ * 0.5f + buildModeBtn_.height_ * 0.5f;
        buildModeBtn_.moveTo(btnPos);
      }

      // Restart/MainMenu
      btnPos.x = Mathf.Ceil(dims.center_.x - WindowUtil.BTN_SPACER * 0.5f - mainMenuBtn.width_ * 0.5f) + 1;
      // The restart row leaves two spacers above it, which matches the five spacers counted in the
      // height. Main menu goes on the left and restart on the right.
      btnPos.y = btnPos.y + WindowUtil.BTN_SPACER * 2 + restartBtn.height_ * 0.5f + musicBtn_.height_ * 0.5f;
      mainMenuBtn.moveTo(btnPos);

      btnPos.x = Mathf.Ceil(dims.center_.x + WindowUtil.BTN_SPACER * 0.5f + restartBtn.width_ * 0.5f) + 1;
      restartBtn.moveTo(btnPos);

      // Close btn goes towards top-right
      btnPos = dims.topRight_ - Vector2Util.XOR * 10;

      // The close button is placed 10 times Vector2Util.XOR away from the window's top-right
      // corner.
      closeBtn.moveTo(btnPos);

      // Initialize state for transition
      int numBtns = btns_.Count;
      // Buttons begin transparent at z index 0 so that they fade in together with the images.
      for (int j = 0; j < numBtns; j++) {
        IButton btn = btns_[j];
        btn.setAlpha(0.0f);
        btn.setZIndex(0);
      }

      // Init cycle vals
      SoundLevel soundLevel = SoundLevel.GetClosestLevel(SoundMgr.Instance.getMusicVolume());
      // Each cycle starts on the graphic whose index is the current setting's val_. Volumes are
      // snapped to the nearest SoundLevel first.
      musicBtn_.setBtnIndex(soundLevel.val_);
      soundLevel = SoundLevel.GetClosestLevel(SoundMgr.Instance.getSfxVolume());
      soundBtn_.setBtnIndex(soundLevel.val_);
      RagdollGraphicLevel ragdollLevel = RagdollMgr.Instance.getGraphicLevel();
      fxBtn_.setBtnIndex(ragdollLevel.val_);
      FramerateLevel framerateLevel = PlayerStats.Instance.getFramerateLevel();
      frameRateBtn_.setBtnIndex(framerateLevel.val_);

      if (EngineConstants.Instance.TOUCH_INPUT) {
        BuildMode buildMode = PlayerStats.Instance.getBuildMode();
        buildModeBtn_.setBtnIndex(buildMode.val_);
      }

      // Mobile we need a separate pause button that's visible during the prompts
      if (EngineConstants.Instance.TOUCH_INPUT) {
        // On touch input a separate pause button also resumes. It sits at the UI manager's pause
        // position and, being outside btns_, does not fade.
        pauseBtn_ = UiButton.CreatePauseBtn(SceneType.WINDOWS, ZGroup.OVERLAY, 0, InputGroup.PAUSE.flag_, onResume);
        pauseBtn_.moveTo(GameMgr.Instance.getUiMgr().getPauseBtnPos());
      }

      // The window rectangle is grown by 1 before it becomes the interceptor's area.
      dims.dialate(1f);

      // Click bg to close - display dims since bg covers whole window!
      bgClick_ = new InteractiveObject(new CollisionPoly(displayDims_), SceneType.WINDOWS, ZGroup.OVERLAY, -1, InputGroup.PAUSE.flag_, false, onBgClick);
      // The grown viewport area calls onBgClick, and the window area calls doNothing.
      bgClickInterceptor_ = new InteractiveObject(new CollisionPoly(dims), SceneType.WINDOWS, ZGroup.OVERLAY, -1, InputGroup.PAUSE.flag_, false, doNothing);

      InputMgr.Instance.addInteractiveObject(bgClick_);
      InputMgr.Instance.addInteractiveObject(bgClickInterceptor_);

      // The back action is registered here and removed in free with the same arguments.
      InputMgr.Instance.addInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.PAUSE.flag_, onBack);

      // These temporary graphics and lists are freed only after every button and scene object has
      // been built from them.
      opacGfx.free();
      title.free();
      restartGfx.free();
      mainMenuGfx.free();
      ListUtil.ClearAndFree(musicGfxList);
      ListUtil.ClearAndFree(soundGfxList);
      ListUtil.ClearAndFree(fxGfxList);
      ListUtil.ClearAndFree(frameRateGfxList);
    }

    public void update(float elapsedTime) {
      // The backdrop's alpha is the fade value. Each call adds elapsed time divided by the fade-in
      // time, or subtracts elapsed time divided by the fade-out time, and the result is capped at
      // WINDOW_ALPHA. Half the fade-in time adds 0.5.
      GraphicSceneObject img = imgs_[0];

      float startAlpha = img.getAlpha();
      float delta = open_ ? elapsedTime / WindowUtil.FADE_IN_TIME : -elapsedTime / WindowUtil.FADE_OUT_TIME;
      float alpha = startAlpha + delta;
      // Only the top is capped. A negative result on fade-out is what lets doneUpdating detect the
      // end.
      if (alpha > WindowUtil.WINDOW_ALPHA) {
        alpha = WindowUtil.WINDOW_ALPHA;
      }

      int numBtns = btns_.Count;
      for (int j = 0; j < numBtns; j++) {
        IButton btn = btns_[j];
        btn.setAlpha(alpha);
      }

      numBtns = imgs_.Count;
      for (int j = 0; j < numBtns; j++) {
        img = imgs_[j];
        img.setAlpha(alpha);
      }

      // An open prompt is updated along with the window and is freed here once it reports done.
      if (promptWindow_ != null) {
        promptWindow_.update(elapsedTime);
        if (promptWindow_.doneUpdating()) {
          promptWindow_.free();
          promptWindow_ = null;
        }
      }
    }

    public bool doneUpdating() {
      // Returns true only after close has been called and the backdrop alpha has reached zero or
      // below.
      return !open_ && imgs_[0].getAlpha() <= 0.0f;
    }

    public void close() {
      open_ = false;
    }

    // IInputActionListener
    private bool onBack(InputAction action, InputState state) {
      // On touch input, back opens the quit prompt, or exits straight to the world map if a prompt
      // is already up. Otherwise back resumes, or closes the open prompt. The method always
      // returns false.
      if (open_) {
        if (EngineConstants.Instance.TOUCH_INPUT) {
          if (promptWindow_ == null) {
            onWorldMapClick();
          } else {
            onWorldMap_();
          }
        } else {
          if (promptWindow_ == null) {
            onResume_();
          }
          else {
            closePromptWindow();
          }
        }
      }

      return false;
    }
    // End IInputActionListener

    private void onFx() {
      // Steps the effects level up by one and wraps from HIGH back to NONE. The new level is
      // applied to RagdollMgr and saved to PlayerStats.
      if (open_) {
        RagdollGraphicLevel ragdollLevel = RagdollMgr.Instance.getGraphicLevel();
        RagdollGraphicLevel newLevel = RagdollGraphicLevel.NONE;
        if (ragdollLevel != RagdollGraphicLevel.HIGH) {
          newLevel = CustomEnum<RagdollGraphicLevel>.Typecast(ragdollLevel.val_ + 1);
        }

        RagdollMgr.Instance.setGraphicLevel(newLevel);
        PlayerStats.Instance.setFxLevel(newLevel);

        SoundObj tickSnd = GameMgr.GetButtonClickSnd();
        SoundMgr.Instance.playSound(tickSnd, 100);
      }
    }

    /// <summary>
    /// Snaps the current effects volume to the nearest level, advances to the next level, applies
    /// that level's multiplier and saves it.
    /// </summary>
    private void onSound() {
      if (open_) {
        SoundLevel curLevel = SoundLevel.GetClosestLevel(SoundMgr.Instance.getSfxVolume());
        SoundLevel nextLevel = curLevel.getNextLevel();

        SoundMgr.Instance.setSfxVolume(nextLevel.getSoundMultiplier());
        PlayerStats.Instance.setSoundLevel(nextLevel);

        SoundObj tickSnd = GameMgr.GetButtonClickSnd();
        SoundMgr.Instance.playSound(tickSnd, 100);
      }
    }

    /// <summary>
    /// Follows the same steps as onSound, applied to the music volume.
    /// </summary>
    private void onMusic() {
      if (open_) {
        SoundLevel curLevel = SoundLevel.GetClosestLevel(SoundMgr.Instance.getMusicVolume());
        SoundLevel nextLevel = curLevel.getNextLevel();

        SoundMgr.Instance.setMusicVolume(nextLevel.getSoundMultiplier());
        PlayerStats.Instance.setMusicLevel(nextLevel);

        SoundObj tickSnd = GameMgr.GetButtonClickSnd();
        SoundMgr.Instance.playSound(tickSnd, 100);
      }
    }

    /// <summary>
    /// Snaps Unity's Application.targetFrameRate to the nearest level, advances it, applies the new
    /// rate and saves it.
    /// </summary>
    private void onFramerate() {
      if (open_) {
        FramerateLevel curLevel = FramerateLevel.GetClosestLevel(Application.targetFrameRate);
        FramerateLevel nextLevel = curLevel.getNextLevel();

        Application.targetFrameRate = nextLevel.getFramerate();
        PlayerStats.Instance.setFramerate(nextLevel);

        SoundObj tickSnd = GameMgr.GetButtonClickSnd();
        SoundMgr.Instance.playSound(tickSnd, 100);
      }
    }

    /// <summary>
    /// Advances the saved build mode and plays the click sound.
    /// </summary>
    private void onBuildMode() {
      if (open_) {
        BuildMode curMode = PlayerStats.Instance.getBuildMode();
        BuildMode newMode = curMode.getNextMode();

        PlayerStats.Instance.setBuildMode(newMode);

        SoundObj tickSnd = GameMgr.GetButtonClickSnd();
        SoundMgr.Instance.playSound(tickSnd, 100);
      }
    }

    private void onBgClick() {
      // Cover-click resumes in mobile only as it has most GUI visible
      if (EngineConstants.Instance.TOUCH_INPUT && open_) {
        onResume_();
      }
    }

    /// <summary>
    /// Used only by bgClickInterceptor_, the click area over the window itself.
    /// </summary>
    private void doNothing() {
      // Mobile needs a covering intercept click layer
    }

    /// <summary>
    /// Any open prompt is freed before it is replaced. The change-tech option appears only when an
    /// onChangeTech action was supplied.
    /// </summary>
    private void onRestartClick() {
      if (open_) {
        if (promptWindow_ != null) {
          promptWindow_.free();
        }

        if (onChangeTech_ == null) {
          promptWindow_ = new PromptWindow(displayDims_.center_, "RESTART?", SceneType.WINDOWS, ZGroup.OVERLAY,
            InputGroup.PAUSE.flag_, closePromptWindow, new PromptOption[] { new PromptOption("RESTART", onRestart_),
            new PromptOption("CANCEL", closePromptWindow) });
        } else {
          promptWindow_ = new PromptWindow(displayDims_.center_, "RESTART?", SceneType.WINDOWS, ZGroup.OVERLAY,
            InputGroup.PAUSE.flag_, closePromptWindow, new PromptOption[] { new PromptOption("RESTART", onRestart_),
            new PromptOption("CHANGE TECH", onChangeTech_), new PromptOption("CANCEL", closePromptWindow) });
        }
      }
    }

    /// <summary>
    /// Offers the server map, plus the main menu when onMainMenu was supplied. Cancel and dismissal
    /// go to closePromptWindow.
    /// </summary>
    private void onWorldMapClick() {
      if (open_) {
        if (promptWindow_ != null) {
          promptWindow_.free();
        }

        if (onMainMenu_ == null) {
          promptWindow_ = new PromptWindow(displayDims_.center_, "QUIT?", SceneType.WINDOWS, ZGroup.OVERLAY,
            InputGroup.PAUSE.flag_, closePromptWindow, new PromptOption[] { new PromptOption("EXIT TO SERVER MAP", onWorldMap_),
                                                             new PromptOption("CANCEL", closePromptWindow) });
        } else {
          promptWindow_ = new PromptWindow(displayDims_.center_, "QUIT?", SceneType.WINDOWS, ZGroup.OVERLAY,
            InputGroup.PAUSE.flag_, closePromptWindow, new PromptOption[] { new PromptOption("EXIT TO SERVER MAP", onWorldMap_),
            new PromptOption("EXIT TO MAIN MENU", onMainMenu_), new PromptOption("CANCEL", closePromptWindow) });
        }
      }
    }

    /// <summary>
    /// Only starts the prompt's close. update frees the prompt once it is done, so promptWindow_
    /// must not be null when this runs.
    /// </summary>
    private void closePromptWindow() {
      promptWindow_.close();
    }

    #region IUIHoverListener
    /// <summary>
    /// Required by IUIHoverListener; the window does nothing when this is called.
    /// </summary>
    public void fakeHover(Vector2 pos) {
        // Satisfy interface
    }
    #endregion

    /// <summary>
    /// Removes the back listener with the arguments it was added with, and frees the pause button
    /// only under the same touch-input condition that created it.
    /// </summary>
    public void free() {
      InputMgr.Instance.removeInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.PAUSE.flag_, onBack);

      ListUtil.ClearAndFree(btns_);
      ListUtil.ClearAndFree(imgs_);

      if (EngineConstants.Instance.TOUCH_INPUT) {
        pauseBtn_.free();
      }
      bgClick_.free();
      bgClickInterceptor_.free();

      if (promptWindow_ != null) {
        promptWindow_.free();
      }
    }
	}
}
