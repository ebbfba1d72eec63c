/*
 * Shows a modal prompt: a darkened backdrop, a bordered panel with a title (and optionally a
 * description stacked under it), and either an accept/reject pair with an optional wide extra
 * button, or a vertical column of option buttons. Every constructor ends in one of the two
 * construct overloads. Each one registers a BACK listener, builds the scene objects and buttons,
 * sizes the panel from their measured dimensions, and adds two click areas, one over the whole
 * viewport and one over the panel. A button click, a back press with a cancel callback, or a
 * touch-input background tap calls close() before running its callback. After that, update fades
 * alpha_ from 1 toward 0 instead of from 0 toward 1, and doneUpdating turns true once the fade-out
 * ends so the owner can call free.
 */
using System;
using System.Collections.Generic;
using Collision;
using Math;
using Gfx;
using Glitch;
using Input;
using Scene;
using UnityEngine;
using Util;

namespace Game {
  public class PromptWindow : IUIUpdatedConditional, IUIHoverListener {
    public static readonly int TITLE_FONT_SIZE    = 16;
    public static readonly int TEXT_FONT_SIZE     = 10;
    public static readonly float TEXT_MAX_WIDTH   = 150f;

    private static readonly Graphic ACCEPT_GFX    = UiButton.CreateAcceptGraphic(8f);
    private static readonly Graphic REJECT_GFX    = UiButton.CreateRejectGraphic(8f);
    /// <summary>
    /// Half button width is the accept graphic's half width plus 13, floored. For a graphic 16 wide
    /// this gives floor(8 + 13) = 21, so each button is 42 wide.
    /// </summary>
    private static readonly int BUTTON_HALF_W     = Mathf.FloorToInt(ACCEPT_GFX.width_ *
                                                                     0.5f + 13f);
    private static readonly int BUTTON_HALF_H     = 12;
    private static readonly int BUTTON_WIDTH      = 2 * BUTTON_HALF_W;
    private static readonly AABBox BUTTON_BOUNDS  = new AABBox(-BUTTON_HALF_W, BUTTON_HALF_W,
                                                               -BUTTON_HALF_H, BUTTON_HALF_H);
    /// <summary>
    /// The extra and option buttons span two button widths plus one SPACER, centred on the origin,
    /// so they reach roughly across the accept/reject row.
    /// </summary>
    private static readonly AABBox EXTRA_BTN_BOUNDS =
        new AABBox(-BUTTON_WIDTH - WindowUtil.SPACER * 0.5f,
                    BUTTON_WIDTH + WindowUtil.SPACER * 0.5f,
                   -BUTTON_HALF_H, BUTTON_HALF_H);

    /// <summary>
    /// True until close() runs; update fades in while it is set and fades out after it is cleared.
    /// </summary>
    private bool open_;
    /// <summary>
    /// Current fade level, clamped to [0, 1] by setAlpha and pushed to every scene object and
    /// button.
    /// </summary>
    private float alpha_;
    /// <summary>
    /// Kept so free can unregister the BACK listener with the same groups it was added with.
    /// </summary>
    private uint inputGroups_;
    /// <summary>
    /// Run by a back press or a touch background tap; when null, both of those leave the window
    /// open.
    /// </summary>
    private Action onCancel_;

    /// <summary>
    /// Every button built by construct, faded by setAlpha and freed by free.
    /// </summary>
    private List<Button> btns_ = new List<Button>();
    /// <summary>
    /// Backdrop, panel and title scene objects; they are added to SceneMgr in construct and freed
    /// in free.
    /// </summary>
    private List<GraphicSceneObject> gfxObjs_ = new List<GraphicSceneObject>();

    /// <summary>
    /// Click area covering the viewport grown by 10 on each side, routed to onBackgroundClick.
    /// </summary>
    private InteractiveObject bgClick_;
    /// <summary>
    /// Click area covering the panel grown by 1, with a handler that does nothing.
    /// </summary>
    private InteractiveObject bgClickInterceptor_;

    /// <summary>
    /// The shorter overloads fill in string.Empty for a missing description or extra-button text
    /// and null for a missing onBack. An empty string means that element is left out, and a null
    /// onBack means back and background taps never close the window.
    /// </summary>
    public PromptWindow(Vector2 centerPos, string titleTxt, SceneType sceneType,
                        ZGroup zGroup, uint inputGroups, Action onAccept,
                        Action onReject) : this(centerPos, titleTxt, string.Empty,
                                                sceneType, zGroup, inputGroups,
                                                onAccept, onReject, null) {
    }

    public PromptWindow(Vector2 centerPos, string titleTxt, SceneType sceneType,
                        ZGroup zGroup, uint inputGroups, Action onAccept,
                        Action onReject, Action onBack) : this(centerPos, titleTxt, string.Empty,
                                                               sceneType, zGroup, inputGroups,
                                                               onAccept, onReject, onBack) {
    }

    public PromptWindow(Vector2 centerPos, string titleTxt, SceneType sceneType,
                        ZGroup zGroup, uint inputGroups, Action onAccept,
                        Action onReject, Action onBack, string extraBtnTxt,
                        Action onExtraBtnClick) : this(centerPos, titleTxt, string.Empty,
                                                       sceneType, zGroup, inputGroups,
                                                       onAccept, onReject, onBack,
                                                       extraBtnTxt, onExtraBtnClick) {
    }

    public PromptWindow(Vector2 centerPos, string titleTxt, string descriptionTxt,
                        SceneType sceneType, ZGroup zGroup, uint inputGroups,
                        Action onAccept, Action onReject) : this(centerPos, titleTxt, descriptionTxt,
                                                                 sceneType, zGroup, inputGroups,
                                                                 onAccept, onReject, null) {
    }

    public PromptWindow(Vector2 centerPos, string titleTxt, string descriptionTxt,
                        SceneType sceneType, ZGroup zGroup, uint inputGroups,
                        Action onAccept, Action onReject, Action onBack) : this(centerPos,
                                                                                titleTxt,
                                                                                descriptionTxt,
                                                                                sceneType, zGroup,
                                                                                inputGroups,
                                                                                onAccept, onReject,
                                                                                onBack,
                                                                                string.Empty,
                                                                                null) {
    }

    public PromptWindow(Vector2 centerPos, string titleTxt, string descriptionTxt,
                        SceneType sceneType, ZGroup zGroup, uint inputGroups,
                        Action onAccept, Action onReject, Action onBack, string extraBtnTxt,
                        Action onExtraBtn) {
      // An empty description is passed to construct as a null graphic, so only the title is drawn.
      if (descriptionTxt == string.Empty) {
        construct(centerPos, titleTxt, null, sceneType, zGroup, inputGroups, onAccept,
                  onReject, onBack, extraBtnTxt, onExtraBtn);
      } else {
        // Description text wraps at TEXT_MAX_WIDTH in the smaller font, centred like the title.
        Text disptxt_ = new Text(descriptionTxt, FontMgr.DROID, TEXT_FONT_SIZE, Base.SHIELD_GREEN,
                                 TextAlignment.Center, TEXT_MAX_WIDTH);
        construct(centerPos, titleTxt, disptxt_, sceneType, zGroup, inputGroups, onAccept,
                  onReject, onBack, extraBtnTxt, onExtraBtn);
        // The locally built description is freed once construct returns. A caller-supplied
        // Graphic, by contrast, is not freed here, but construct does move it in place.
        disptxt_.free();
      }
    }

    public PromptWindow(Vector2 centerPos, string titleTxt, Graphic descriptionGfx,
                        SceneType sceneType, ZGroup zGroup, uint inputGroups,
                        Action onAccept, Action onReject) : this(centerPos, titleTxt, descriptionGfx, sceneType,
                                                                 zGroup, inputGroups, onAccept, onReject,
                                                                 null) {
    }

    public PromptWindow(Vector2 centerPos, string titleTxt, Graphic descriptionGfx,
                        SceneType sceneType, ZGroup zGroup, uint inputGroups,
                        Action onAccept, Action onReject, Action onBack) : this(centerPos,
                                                                                titleTxt,
                                                                                descriptionGfx,
                                                                                sceneType, zGroup,
                                                                                inputGroups,
                                                                                onAccept, onReject,
                                                                                onBack,
                                                                                string.Empty,
                                                                                null) {
    }

    public PromptWindow(Vector2 centerPos, string titleTxt, Graphic descriptionGfx,
                        SceneType sceneType, ZGroup zGroup, uint inputGroups,
                        Action onAccept, Action onReject, Action onBack, string extraBtnTxt,
                        Action onExtraBtn) {
      construct(centerPos, titleTxt, descriptionGfx, sceneType, zGroup, inputGroups, onAccept,
                onReject, onBack, extraBtnTxt, onExtraBtn);
    }

    /// <summary>
    /// Option-list overloads: each PromptOption becomes one full-width button, and there is no
    /// accept/reject pair.
    /// </summary>
    public PromptWindow(Vector2 centerPos, string titleTxt, SceneType sceneType,
                        ZGroup zGroup, uint inputGroups,
                        params PromptOption[] options) : this(centerPos, titleTxt, string.Empty,
                                                              sceneType, zGroup, inputGroups,
                                                              null, options) {
    }

    public PromptWindow(Vector2 centerPos, string titleTxt, SceneType sceneType,
                        ZGroup zGroup, uint inputGroups, Action onBack,
                        params PromptOption[] options) : this(centerPos, titleTxt, string.Empty,
                                                              sceneType, zGroup, inputGroups,
                                                              onBack, options) {
    }

    public PromptWindow(Vector2 centerPos, string titleTxt, string descriptionTxt,
                        SceneType sceneType, ZGroup zGroup, uint inputGroups,
                        params PromptOption[] options) : this(centerPos, titleTxt, descriptionTxt,
                                                              sceneType, zGroup, inputGroups,
                                                              null, options) {
    }

    public PromptWindow(Vector2 centerPos, string titleTxt, string descriptionTxt,
                        SceneType sceneType, ZGroup zGroup, uint inputGroups,
                        Action onBack, params PromptOption[] options) {
      if (descriptionTxt == string.Empty) {
        construct(centerPos, titleTxt, null, sceneType, zGroup, inputGroups, onBack, options);
      } else {
        Text disptxt_ = new Text(descriptionTxt, FontMgr.DROID, TEXT_FONT_SIZE, Base.SHIELD_GREEN,
                                 TextAlignment.Center, TEXT_MAX_WIDTH);
        construct(centerPos, titleTxt, disptxt_, sceneType, zGroup, inputGroups, onBack, options);
        disptxt_.free();
      }
    }

    public PromptWindow(Vector2 centerPos, string titleTxt, Graphic descriptionGfx,
                        SceneType sceneType, ZGroup zGroup, uint inputGroups,
                        params PromptOption[] options) : this(centerPos, titleTxt, descriptionGfx,
                                                              sceneType, zGroup, inputGroups,
                                                              null, options) {
    }

    public PromptWindow(Vector2 centerPos, string titleTxt, Graphic descriptionGfx,
                        SceneType sceneType, ZGroup zGroup, uint inputGroups,
                        Action onBack, params PromptOption[] options) {
      construct(centerPos, titleTxt, descriptionGfx, sceneType, zGroup, inputGroups, onBack,
                options);
    }

    /// <summary>
    /// Builds the accept/reject layout: a title block on the -y side, the two buttons side by side
    /// under it, and an optional extra button against the +y border.
    /// </summary>
    private void construct(Vector2 centerPos, string titleTxt, Graphic descriptionGfx,
                           SceneType sceneType, ZGroup zGroup, uint inputGroups,
                           Action onAccept, Action onReject, Action onBack, string extraBtnTxt,
                           Action onExtraBtn) {
      open_ = true;
      inputGroups_ = inputGroups;
      onCancel_ = onBack;
      // The listener is added whether or not onBack is null; onBackPressed itself checks
      // onCancel_.
      InputMgr.Instance.addInputActionListener(InputAction.BACK, InputState.PRESSED, inputGroups_,
                                               onBackPressed);

      // Populate window.
      GraphicSceneObject bgGfx = new GraphicSceneObject(WindowUtil.DARKENED_BG_ART, sceneType,
                                                        zGroup);

      Graphic title = new Text(titleTxt, FontMgr.RECKENER, TITLE_FONT_SIZE, Base.SHIELD_GREEN,
                               TextAlignment.Center, TEXT_MAX_WIDTH);

      if (descriptionGfx != null) {
        // Stacks the title and description: the description shifts by half the title height and
        // the title shifts the other way by half the description height. With a title 20 tall and
        // a description 40 tall, the title spans -30..-10 and the description -10..30, so the pair
        // stays centred and the title sits on the -y side.
        descriptionGfx.move(new Vector2(0f, title.height_ * 0.5f));
        title.move(new Vector2(0f, -descriptionGfx.height_ * 0.5f));

        Graphic combo = new Graphic(title, descriptionGfx);
        // The separate title is freed once combined, and the combined graphic is freed at 205
        // after its scene object is created.
        title.free();
        title = combo;
      }

      GraphicSceneObject titleGfx = new GraphicSceneObject(title, sceneType, zGroup, 0);
      title.free();

      // Load buttons.
      Button accept = new Button(BUTTON_BOUNDS,
                                 ACCEPT_GFX,
                                 sceneType, zGroup, 0, inputGroups,
                                 FunctionUtil.Bind<Action>(onBtnClick, onAccept));
      Button reject = new Button(BUTTON_BOUNDS,
                                 REJECT_GFX,
                                 sceneType, zGroup, 0, inputGroups,
                                 FunctionUtil.Bind<Action>(onBtnClick, onReject));
      // Stays null unless extraBtnTxt is non-empty.
      Button extra = null;
      btns_.Add(accept);
      btns_.Add(reject);

      // Compute geometry.
      float windowWidth = WindowUtil.BORDER +
                          Mathf.Max(titleGfx.width_,
                                    accept.width_ + WindowUtil.SPACER + reject.width_) +
                          WindowUtil.BORDER;
      // Width is twice BORDER plus the wider of the title and the button row; height is twice
      // BORDER plus the title, one SPACER and one button. With BORDER 10, SPACER 8, a 120x30 title
      // and 42x24 buttons, that gives 10+max(120, 92)+10 = 140 by 10+30+8+24+10 = 82.
      float windowHeight = WindowUtil.BORDER + titleGfx.height_ + WindowUtil.SPACER +
                           accept.height_ + WindowUtil.BORDER;

      // The extra button adds one SPACER plus its own height below the pair. With the numbers
      // above, the height grows from 82 to 82+8+24 = 114.
      if (extraBtnTxt != string.Empty) {
        extra = new Button(EXTRA_BTN_BOUNDS,
                           extraBtnTxt,
                           sceneType, zGroup, 0, inputGroups,
                           FunctionUtil.Bind<Action>(onBtnClick, onExtraBtn));
        windowHeight += WindowUtil.SPACER + extra.height_;
        btns_.Add(extra);
      }

      AABBox background = new AABBox(windowWidth, windowHeight, true);
      VectorArt singlePolyBG = new VectorArt(background,
                                             WindowUtil.BORDER_COLOR,
                                             WindowUtil.BORDER_LINE_WIDTH,
                                             WindowUtil.BG_COLOR);
      // The panel art is placed directly at centerPos; the art is freed at 245 once its scene
      // object exists.
      GraphicSceneObject bgPoly = new GraphicSceneObject(singlePolyBG, sceneType, centerPos,
                                                         zGroup, 0);

      singlePolyBG.free();

      // Initially move gfx.
      titleGfx.moveTo(centerPos + new Vector2(0f,
                                              -windowHeight * 0.5f + WindowUtil.BORDER +
                                              titleGfx.height_ * 0.5f + 2f));
      // Accept goes on the +x side and reject on the -x side, each centred half of (button width +
      // BTN_SPACER) from the centre, leaving a BTN_SPACER gap between them. Their y is just past
      // the title row: with height 114, it is -57+30+10+8+12 = 3.
      accept.moveTo(centerPos + new Vector2((accept.width_ + WindowUtil.BTN_SPACER) * 0.5f,
                                              -windowHeight * 0.5f +
                                              titleGfx.height_ + WindowUtil.BORDER +
                                              WindowUtil.SPACER + accept.height_ * 0.5f));
      reject.moveTo(centerPos + new Vector2(-(accept.width_ + WindowUtil.BTN_SPACER) * 0.5f,
                                              -windowHeight * 0.5f +
                                              titleGfx.height_ + WindowUtil.BORDER +
                                              WindowUtil.SPACER + reject.height_ * 0.5f));

      if (extra != null) {
        // The extra button sits against the +y border. With height 114 it is at 57-10-12 = 35, so
        // its top edge (23) lies one SPACER below the pair's bottom edge (15).
        extra.moveTo(centerPos + new Vector2(0f,
                                             windowHeight * 0.5f - WindowUtil.BORDER -
                                             extra.height_ * 0.5f));
      }

      // Add scene objects.
      gfxObjs_.Add(bgGfx);
      gfxObjs_.Add(bgPoly);
      gfxObjs_.Add(titleGfx);

      SceneMgr.Instance.addSceneObject(bgGfx);
      SceneMgr.Instance.addSceneObject(bgPoly);
      SceneMgr.Instance.addSceneObject(titleGfx);

      // Set initial alpha.
      alpha_ = -1;
      // alpha_ was set to -1 so that this call sees a change and pushes 0 to every object and
      // button. The window starts invisible and fades in through update.
      setAlpha(0f);

      // Moves the box to centerPos so the interceptor polygon built from it below lines up with
      // the panel on screen.
      background.moveTo(centerPos);

      // Add a click test for the background.
      AABBox viewport = ViewportType.WINDOWS.getDims();
      // Grows the viewport so the background catch area also covers the screen edges.
      viewport.dialate(10f);
      background.dialate(1f);
      bgClick_ = new InteractiveObject(new CollisionPoly(viewport), sceneType, zGroup, 0,
                                       inputGroups_, false, onBackgroundClick);
      bgClickInterceptor_ = new InteractiveObject(new CollisionPoly(background), sceneType,
                                                  zGroup, 0, inputGroups_, false,
                                                  doNothing);
      InputMgr.Instance.addInteractiveObject(bgClick_);
      InputMgr.Instance.addInteractiveObject(bgClickInterceptor_);

      foreach (Button btn in btns_) {
        btn.setZIndex(0);
      }
    }

    /// <summary>
    /// Builds the option-list layout: a title block followed by one full-width button per option,
    /// stacked along +y.
    /// </summary>
    private void construct(Vector2 centerPos, string titleTxt, Graphic descriptionGfx,
                           SceneType sceneType, ZGroup zGroup, uint inputGroups,
                           Action onBack, PromptOption[] options) {
      open_ = true;
      inputGroups_ = inputGroups;
      onCancel_ = onBack;
      InputMgr.Instance.addInputActionListener(InputAction.BACK, InputState.PRESSED, inputGroups_,
                                               onBackPressed);

      // Populate window.
      GraphicSceneObject bgGfx = new GraphicSceneObject(WindowUtil.DARKENED_BG_ART, sceneType,
                                                        zGroup);

      Graphic title = new Text(titleTxt, FontMgr.RECKENER, TITLE_FONT_SIZE, Base.SHIELD_GREEN,
                               TextAlignment.Center, TEXT_MAX_WIDTH);

      if (descriptionGfx != null) {
        descriptionGfx.move(new Vector2(0f, title.height_ * 0.5f));
        title.move(new Vector2(0f, -descriptionGfx.height_ * 0.5f));

        Graphic combo = new Graphic(title, descriptionGfx);
        title.free();
        title = combo;
      }

      GraphicSceneObject titleGfx = new GraphicSceneObject(title, sceneType, zGroup, 0);
      title.free();

      // Load buttons.
      float windowWidth = titleGfx.width_;
      float windowHeight = titleGfx.height_;
      // Each option adds one button. Width becomes the widest of the title and the buttons, and
      // height grows by SPACER plus button height per option. With no options the panel is just
      // the title plus borders.
      foreach (PromptOption option in options) {
        Button btn = new Button(EXTRA_BTN_BOUNDS,
                                option.name_,
                                sceneType, zGroup, 0, inputGroups,
                                FunctionUtil.Bind<Action>(onBtnClick, option.callback_));
        btns_.Add(btn);

        windowWidth = Mathf.Max(windowWidth, btn.width_);
        windowHeight += WindowUtil.SPACER + btn.height_;
      }

      // The border is added to both sides in each direction, once the content size is known.
      windowWidth += WindowUtil.BORDER * 2f;
      windowHeight += WindowUtil.BORDER * 2f;

      AABBox background = new AABBox(windowWidth, windowHeight, true);
      VectorArt singlePolyBG = new VectorArt(background,
                                             WindowUtil.BORDER_COLOR,
                                             WindowUtil.BORDER_LINE_WIDTH,
                                             WindowUtil.BG_COLOR);
      GraphicSceneObject bgPoly = new GraphicSceneObject(singlePolyBG, sceneType, centerPos,
                                                         zGroup, 0);

      singlePolyBG.free();

      // Initially move gfx.
      titleGfx.moveTo(centerPos + new Vector2(0f,
                                              -windowHeight * 0.5f + WindowUtil.BORDER +
                                              titleGfx.height_ * 0.5f + 2f));

      // Add scene objects.
      gfxObjs_.Add(bgGfx);
      gfxObjs_.Add(bgPoly);
      gfxObjs_.Add(titleGfx);

      SceneMgr.Instance.addSceneObject(bgGfx);
      SceneMgr.Instance.addSceneObject(bgPoly);
      SceneMgr.Instance.addSceneObject(titleGfx);

      // Set initial alpha.
      alpha_ = -1;
      setAlpha(0f);

      background.moveTo(centerPos);

      // Add a click test for the background.
      AABBox viewport = ViewportType.WINDOWS.getDims();
      viewport.dialate(10f);
      background.dialate(1f);
      bgClick_ = new InteractiveObject(new CollisionPoly(viewport), sceneType, zGroup, 0,
                                       inputGroups_, false, onBackgroundClick);
      bgClickInterceptor_ = new InteractiveObject(new CollisionPoly(background), sceneType,
                                                  zGroup, 0, inputGroups_, false,
                                                  doNothing);
      InputMgr.Instance.addInteractiveObject(bgClick_);
      InputMgr.Instance.addInteractiveObject(bgClickInterceptor_);

      // startY begins at the bottom of the title row, and each button advances it by SPACER plus
      // its full height, placed at its centre. With height 114, BORDER 10, SPACER 8, a title 30
      // tall and two 24-tall buttons, startY starts at -17, the buttons land at 3 and 35, and
      // startY ends at 47, exactly one BORDER inside the +y edge.
      float startY = -windowHeight * 0.5f + WindowUtil.BORDER + titleGfx.height_;
      foreach (Button btn in btns_) {
        startY += btn.height_ * 0.5f + WindowUtil.SPACER;
        btn.moveTo(centerPos + new Vector2(0f, startY));
        startY += btn.height_ * 0.5f;

        btn.setZIndex(0);
      }
    }

    /// <summary>
    /// Each button's callback is bound to this handler. It closes first so the window is already
    /// fading out when the callback runs; it does not call onCancel_.
    /// </summary>
    private void onBtnClick(Action onClick) {
      close();
      onClick();
    }

    /// <summary>
    /// Adapter matching the input listener signature; it forwards to the parameterless version.
    /// </summary>
    private bool onBackPressed(InputAction action, InputState state) {
      return onBackPressed();
    }

    /// <summary>
    /// Returns false whether or not it cancelled. With no onCancel_ the back press leaves the
    /// window open.
    /// </summary>
    private bool onBackPressed() {
      if (onCancel_ != null) {
        close();
        onCancel_();
      }

      return false;
    }

    /// <summary>
    /// A background tap cancels only on touch input, and like the back button it closes the window
    /// before calling onCancel_.
    /// </summary>
    private void onBackgroundClick() {
      if (EngineConstants.Instance.TOUCH_INPUT) {
        // The open_ check stops a second tap during the fade-out from running onCancel_ again.
        if (open_ && onCancel_ != null) {
          close();
          onCancel_();
        }
      } else {
        doNothing();
      }
    }

    /// <summary>
    /// Only clears the flag; scene objects and buttons stay alive until free is called.
    /// </summary>
    public void close() {
      open_ = false;
    }

    public void fakeHover(Vector2 pos) {}

    /// <summary>
    /// Alpha changes by elapsed time over the fade duration. With FADE_IN_TIME 0.25 and 0.05 s
    /// frames, alpha rises by 0.2 per frame and reaches 1 after five frames.
    /// </summary>
    public void update(float elapsedTime) {
      if (open_) {
        setAlpha(alpha_ + elapsedTime / WindowUtil.FADE_IN_TIME);
      } else {
        setAlpha(alpha_ - elapsedTime / WindowUtil.FADE_OUT_TIME);
      }
    }

    /// <summary>
    /// False for as long as the window is open; afterwards true once alpha is within 1e-6 of zero.
    /// </summary>
    public bool doneUpdating() {
      return !open_ && alpha_ <= 1e-6f;
    }

    /// <summary>
    /// Clamps to [0, 1] and only pushes a value that differs from alpha_, so a fully faded-in or
    /// faded-out window does no per-frame work.
    /// </summary>
    private void setAlpha(float alpha) {
      alpha = Mathf.Clamp01(alpha);

      if (alpha_ != alpha) {
        alpha_ = alpha;

        foreach (GraphicSceneObject gfx in gfxObjs_) {
          gfx.setAlpha(alpha_);
        }

        foreach (Button btn in btns_) {
          btn.setAlpha(alpha_);
        }
      }
    }

    private void doNothing() {}

    /// <summary>
    /// The BACK listener is removed only when onCancel_ is set; after that, all scene objects,
    /// buttons and both click areas are freed.
    /// </summary>
    public void free() {
      if (onCancel_ != null) {
        InputMgr.Instance.removeInputActionListener(InputAction.BACK, InputState.PRESSED,
                                                    inputGroups_, onBackPressed);
      }

      ListUtil.ClearAndFree(gfxObjs_);
      ListUtil.ClearAndFree(btns_);
      bgClick_.free();
      bgClickInterceptor_.free();
    }
  }
}
