/*
 * Builds the main menu scene on enter: a scaled background, the title, letter-shaped tracks each
 * with a shooter and targeter, credits, sound, music and optional wifi buttons, and a full-screen
 * input object for background clicks. Each update spawns creature waves at random intervals and
 * slides every shooter along its track while it fires. It also updates the limbo manager, which
 * owns creatures, projectiles and closed prompts, and pushes ragdolls where the background was
 * clicked or dragged. Leftover frame time loads game-mode resources, and GameModeState is pushed
 * once loading ends. shapes_, shooters_ and targeters_ are filled together and must stay
 * index-aligned.
 */
using System;
using System.Collections.Generic;

using Collision;
using Gfx;
using Glitch;
using GameUtil;
using Input;
using Limbo;
using Loading;
using Math;
using Ragdoll;
using Scene;
using Sound;
using Util;
using UnityEngine;
using Range = Math.Range;

namespace Game {

public class MenuState : EngineState {
  public static MenuState Instance = new MenuState();

  /// <summary>
  /// Anchor points for the title letter tracks, all on one y and differing only in x.
  /// </summary>
  private static readonly Vector2 FIRST_D = new Vector2(112.05f, 82.8f);
  private static readonly Vector2 FIRST_A = new Vector2(137.85f, 82.8f);
  private static readonly Vector2 FIRST_T = new Vector2(161.7f, 82.8f);
  private static readonly Vector2 SECOND_A = new Vector2(186.75f, 82.8f);
  private static readonly Vector2 SECOND_D = new Vector2(223.05f, 82.8f);
  private static readonly Vector2 FIRST_E = new Vector2(247.05f, 82.8f);
  private static readonly Vector2 FIRST_F = new Vector2(269.85f, 82.8f);
  private static readonly Vector2 SECOND_E = new Vector2(292.65f, 82.8f);
  private static readonly Vector2 FIRST_N = new Vector2(316.45f, 82.8f);
  private static readonly Vector2 FIRST_S = new Vector2(340.9f, 82.8f);
  private static readonly Vector2 THIRD_E = new Vector2(364.35f, 82.8f);

  /// <summary>
  /// Shooter i sits at currTime_ * SHOOTER_MOVE_SPD + SHOOTER_MOVE_OFFSET * i along its shape, so
  /// the shooters are spread out by index.
  /// </summary>
  private static readonly float SHOOTER_MOVE_SPD = 20.0f;
  private static readonly float SHOOTER_MOVE_OFFSET = 175.0f;

  /// <summary>
  /// A fresh cooldown in this range is drawn after each wave.
  /// </summary>
  private static readonly float SPAWN_COOLDOWN_MIN = 0.6f;
  private static readonly float SPAWN_COOLDOWN_MAX = 1.0f;
  /// <summary>
  /// Each wave takes one type, picked by a random index into this list.
  /// </summary>
  private static readonly List<CreatureType> CreatureTypes = ListUtil.Create(
    CreatureType.NORMAL, CreatureType.FAST, CreatureType.SLOW, CreatureType.JUMP,
    CreatureType.FLYING,
    CreatureType.SWARM, CreatureType.ZOMBIE,
    CreatureType.TANK, CreatureType.IMMUNE, CreatureType.SHIELD);

  private static readonly float FORCE_PUSH_RADIUS = 45.0f;
  /// <summary>
  /// Click push is 45 * 3 / 2 * 60 = 4050 and drag push is a fifth of that, 810; both are scaled by
  /// frame time when applied.
  /// </summary>
  private static readonly float FORCE_PUSH_FORCE = FORCE_PUSH_RADIUS * 3.0f/2.0f * 60.0f;
  private static readonly float DRAG_FORCE = FORCE_PUSH_FORCE * 0.2f;

  /// <summary>
  /// Background loading gets the frame time left after the update minus BG_LOAD_BUFFER, but never
  /// less than MINIMUM_BG_LOAD_TIME.
  /// </summary>
  private static readonly float MINIMUM_BG_LOAD_TIME = 0.0033333334f;
  private static readonly float BG_LOAD_BUFFER = 0.004f;

  public static readonly float BTN_FADE_IN_TIME = 0.75f;

  private static readonly Vector2 SOUND_BTN_OFFSET = new Vector2(-17.0f, 15.0f);

  private static readonly Vector2 MUSIC_BTN_OFFSET = new Vector2(-47.0f, 15.0f);

  private static readonly Vector2 WIFI_OFFSET = new Vector2(0.0f, 15.0f);

  /// <summary>
  /// Seeded from the clock's current millisecond, so wave size, type and paths differ between runs;
  /// spawn timing uses RandomMgr instead.
  /// </summary>
  private static readonly RandomGenerator Randomiser = new RandomGenerator(
    (uint)DateTime.Now.Millisecond);

  private AABBox viewportDims_;

  /// <summary>
  /// The menu viewport grown by 200 on every side; it is handed to each creature, since waves start
  /// just outside the viewport.
  /// </summary>
  private AABBox creatureBounds_;

  private List<TowerShape> shapes_ = new List<TowerShape>();
  private List<MenuShooter> shooters_ = new List<MenuShooter>();
  private List<MenuTargeter> targeters_ = new List<MenuTargeter>();
  private List<GraphicSceneObject> creditObjs_ = new List<GraphicSceneObject>();
  private float currTime_;

  private Vector2 shapePos_;

  private ParticleType particleType_;

  private Graphic shooterImg_;
  private Graphic projImg_;

  private SoundButton soundBtn_;
  private MusicButton musicBtn_;

  // graphics
  private GraphicSceneObject bgGfxObj_;
  private GraphicSceneObject titleObj_;
  private TextSceneObject wifiCountObj_;
  private GraphicSceneObject wifiIconObj_;
  private WifiCounter wifiCounter_;
  private List<Vector2> projPoints_ = ListUtil.Create(
    Vector2Util.Create(0.0f, 1.75f),
    Vector2Util.Create(120.0f, 1.75f),
    Vector2Util.Create(240.0f, 1.75f));

  // limbo
  private LimboMgr limboMgr_;
  /// <summary>
  /// An absolute time on currTime_. It is advanced by a cooldown rather than reset from currTime_,
  /// so the schedule does not drift with frame length.
  /// </summary>
  private float nextSpawnTime_;

  // input
  private InteractiveObject ragdollClick_;
  /// <summary>
  /// Set by the input callbacks, then used and cleared once by handleBgClick during the next
  /// update.
  /// </summary>
  private Vector2 clickedPos_;
  private bool clickedBg_;
  private bool draggedBg_;

  /// <summary>
  /// Non-null only while the exit prompt is open; onBack uses this to choose between opening the
  /// prompt and answering it.
  /// </summary>
  private PromptWindow promptWindow_;

  /// <summary>
  /// Times this update's own work so loadInBackground can size its slice of the frame.
  /// </summary>
  private TimeWatch updateWatch_ = new TimeWatch();

  private MenuState() {
  }
  protected override void enter() {
    Resources.UnloadUnusedAssets();

    // application settings
    Application.targetFrameRate = PlayerStats.Instance.getFramerateLevel().getFramerate();

    AdMgr.Instance.init(EngineConstants.Instance.AD_SUPPORTED, 0.0f, 0.0f);

    // viewports
    viewportDims_ = ViewportType.MENU.getDims();
    float extraBounds = 200.0f;
    creatureBounds_.reset(viewportDims_.l_ - extraBounds, viewportDims_.r_ + extraBounds,
                          viewportDims_.t_ - extraBounds, viewportDims_.b_ + extraBounds);
    // Exit removes this same delegate, so resizes after leaving do not touch freed objects.
    ViewportType.MENU.addResizeListener(onMenuResize);

    // fade in
    TransitionMgr.Instance.fadeIn(2.5f);

    // initialize variables
    createBackground();
    limboMgr_ = new LimboMgr();

    currTime_ = 0.0f;

    // Built once and kept on the singleton, because exit does not free it.
    if (particleType_ == null) {
      particleType_ = createParticleType();
    }

    shooterImg_ = new VectorArt(TowerConfiguration.SHOOTER_DIMS, ColorUtil.CLEAR, 0.0f,
                                Base.SHIELD_GREEN);
    projImg_ = new VectorArt(projPoints_, Base.SHIELD_GREEN, 1.0f, ColorUtil.CLEAR);

    // initialize input
    InputMgr.Instance.setInputActionListenerGroup(InputGroup.MAIN_MENU);
    InputMgr.Instance.addInputActionListener(InputAction.BACK, InputState.PRESSED,
                                             InputGroup.MAIN_MENU.flag_, onBack);

    // set graphic group
    GraphicMgr.Instance.setGraphicGroup(GraphicGroup.MAIN_MENU);

    // add to scene
    SceneMgr.Instance.showViewport(ViewportType.MENU);
    SceneMgr.Instance.showViewport(ViewportType.OVERLAY);
    AABBox menuDims = ViewportType.MENU.getDims();

    // set graphics and moveables bounds
    RagdollMgr.Instance.setBounds(menuDims, SceneType.MENU, null, true);
    ChipMgr.Instance.setBounds(menuDims, SceneType.MENU, null, true, 0.33f);

    // kind of laggy so we force it here
    ChipMgr.Instance.updateGraphics(10.0f);

    // play the music
    GameMusicPlayer.Instance.playMenuMusic();

    // Must come after shooterImg_, projImg_, particleType_ and limboMgr_ are set, because it
    // builds the shooters that take them.
    initTitle(menuDims);

    // settings buttons
    musicBtn_ = new MusicButton(menuDims.topRight_ + MUSIC_BTN_OFFSET, SceneType.MENU,
                                InputGroup.MAIN_MENU);
    soundBtn_ = new SoundButton(menuDims.topRight_ + SOUND_BTN_OFFSET, SceneType.MENU,
                                InputGroup.MAIN_MENU);
    // The wifi counter exists only where ads are supported, as on the world map.
    if (AdMgr.Instance.isAdSupported()) {
      wifiCounter_ = new WifiCounter(new Vector2(menuDims.center_.x, menuDims.t_) + WIFI_OFFSET,
                                     SceneType.MENU, InputGroup.MAIN_MENU.flag_, onAddWifi);
    }

    // set save settings
    SoundMgr.Instance.setMusicVolume(PlayerStats.Instance.getMusicLevel().getSoundMultiplier());
    SoundMgr.Instance.setSfxVolume(PlayerStats.Instance.getSoundLevel().getSoundMultiplier());

    // Each credit is centred at its pos and stored in creditObjs_, so exit can free it.
    addCredits("GAME + ART + CODE", "ALEX MORGAN"     , new Vector2( 240, 300));
    addCredits("MUSIC + ART"      , "SAM RIVERS"      , new Vector2( 360, 300));
    addCredits("SOUND FX"         , "PAT KELLER"      , new Vector2( 120, 300));

    // set save settings
    RagdollMgr.Instance.setGraphicLevel(PlayerStats.Instance.getFxLevel());

    // spawn some immediately
    spawnMenuCreature();
    spawnMenuCreature();
    spawnMenuCreature();
    // currTime_ starts at 0, so the first timed wave arrives 0.6 to 1.0 s after entering, after
    // the three immediate ones.
    nextSpawnTime_ = RandomMgr.Instance.randFloatBetween(SPAWN_COOLDOWN_MIN, SPAWN_COOLDOWN_MAX);

    // ragdoll interactions
    ragdollClick_ = new InteractiveObject(Collision.CollisionPoly.UNLIMITED,
                                          SceneType.MENU, ZGroup.OVERLAY, int.MaxValue,
                                          InputGroup.MAIN_MENU.flag_,
                                          true,
                                          onBackgroundClick, null, null, onBackgroundDrag);
    // Backed by an unlimited collision polygon, so clicks and drags anywhere on the menu reach
    // onBackgroundClick and onBackgroundDrag.
    InputMgr.Instance.addInteractiveObject(ragdollClick_);
  }

  private void onMenuResize(AABBox menuDims, bool triggered) {
    // update dims
    viewportDims_ = menuDims;
    float extraBounds = 200.0f;
    creatureBounds_.reset(viewportDims_.l_ - extraBounds, viewportDims_.r_ + extraBounds,
                          viewportDims_.t_ - extraBounds, viewportDims_.b_ + extraBounds);

    // scale the background again
    AABBox viewport = ViewportType.MENU.getDims();
    AABBox bounds = bgGfxObj_.getBounds();

    // The cover factor is multiplied onto the current scale; e.g. bounds of 400 by 300 in a 480 by
    // 300 viewport give max(1.2, 1.0) = 1.2.
    float newScale = Mathf.Max(viewport.width_/bounds.width_, viewport.height_/bounds.height_);
    bgGfxObj_.setScale(bgGfxObj_.getScale() * newScale);

    // set graphics and moveables bounds
    RagdollMgr.Instance.setBounds(menuDims, SceneType.MENU, null, true);
    ChipMgr.Instance.setBounds(menuDims, SceneType.MENU, null, true, 0.33f);

    // settings buttons
    musicBtn_.moveTo(menuDims.topRight_ + MUSIC_BTN_OFFSET);
    soundBtn_.moveTo(menuDims.topRight_ + SOUND_BTN_OFFSET);
  }

  private void initTitle(AABBox menuDims) {
    Vector2 titlePos = new Vector2(menuDims.center_.x, 90.0f);

    // title
    Text mainText = new Text("DATA DEFENSE", FontMgr.RECKENER, 60,
      ColorUtil.DarkenedCopy(Base.SHIELD_GREEN, 0.5f), TextAlignment.Center);
    titleObj_ = new GraphicSceneObject(mainText, SceneType.MENU, titlePos, ZGroup.TOWERS, 0);
    SceneMgr.Instance.addSceneObject(titleObj_);

    // initShooter moves the circle to each anchor before MenuTargeter clones it, so d (radius 45)
    // and t (radius 125) can each serve many shooters. The call order below fixes each shooter's
    // index and so its phase along its track.
    CollisionCircle d = new CollisionCircle(Vector2.zero, 45.0f);
    CollisionCircle t = new CollisionCircle(Vector2.zero, 125.0f);

    // initialize the shooters
    initShooter(FIRST_D, TowerShapeVectorType.D_SHAPE, t);

    initShooter(FIRST_D, TowerShapeVectorType.INNER_D_SHAPE, d);
    initShooter(FIRST_A, TowerShapeVectorType.A_SHAPE, d);
    initShooter(FIRST_A, TowerShapeVectorType.INNER_A_SHAPE, d);
    initShooter(FIRST_T, TowerShapeVectorType.T_SHAPE, t);
    initShooter(SECOND_A, TowerShapeVectorType.A_SHAPE, d);
    initShooter(SECOND_A, TowerShapeVectorType.INNER_A_SHAPE, d);
    initShooter(SECOND_D, TowerShapeVectorType.D_SHAPE, t);

    initShooter(SECOND_D, TowerShapeVectorType.INNER_D_SHAPE, d);
    initShooter(FIRST_E, TowerShapeVectorType.E_SHAPE, d);
    initShooter(FIRST_F, TowerShapeVectorType.F_SHAPE, t);
    initShooter(SECOND_E, TowerShapeVectorType.E_SHAPE, d);
    initShooter(FIRST_N, TowerShapeVectorType.N_SHAPE, t);
    initShooter(FIRST_S, TowerShapeVectorType.S_SHAPE, d);
    initShooter(THIRD_E, TowerShapeVectorType.E_SHAPE, t);
  }

  private void createBackground() {
    Graphic bgGfx = GameMap.GetBackgroundGfx();

    bgGfxObj_ = new GraphicSceneObject(bgGfx, SceneType.MENU, ViewportType.MENU.getDims().center_,
                                       ZGroup.BACKGROUND);
    SceneMgr.Instance.addSceneObject(bgGfxObj_);

    AABBox viewport = ViewportType.MENU.getDims();
    AABBox bounds = bgGfx.getBounds();

    // The larger ratio makes the background cover the whole viewport and crop the other axis; e.g.
    // a 480 by 320 viewport over a 240 by 240 image gives max(2, 1.33) = 2.
    float scale = Mathf.Max(viewport.width_/bounds.width_, viewport.height_/bounds.height_);
    bgGfxObj_.setScale(scale);

    bgGfx.free();
  }

  private ParticleType createParticleType() {
    VectorArt shapeArt = new VectorArt(new AABBox(-1.0f, 1.0f, 0.0f, 1.0f), ColorUtil.CLEAR, 0.0f,
                                       Base.SHIELD_GREEN);
    ParticleEmitterPoint emitter =
      new ParticleEmitterPoint(true, Vector2.zero, new Range(50.0f, 75.0f), Range.ZERO,
                               new Range(-50.0f, 50.0f));
    ParticleType partType = new ParticleType(emitter, Range.SHRINK, false, 0.05f, 240.0f,
                                             new Range(8.0f, 12.0f), new Range(0.4f, 0.6f),
                                             shapeArt);
    shapeArt.free();
    emitter.free();
    return partType;
  }

  private void addCredits(string title, string name, Vector2 pos) {
    Text titleText = new Text(title, FontMgr.RECKENER, 8, Base.SHIELD_GREEN,
                              TextAlignment.Center);
    Text nameText = new Text(name, FontMgr.RECKENER_BOLD, 11, Base.SHIELD_GREEN,
                             TextAlignment.Center);

    // Title and name move apart by a quarter of their combined height each; with heights 8 and 11
    // each moves 4.75, so their centres end 9.5 apart around pos.
    float totalHeight = titleText.height_ + nameText.height_;
    Vector2 offset = new Vector2(0.0f, totalHeight * 0.25f);
    titleText.move(-offset);
    nameText.move(offset);

    Graphic group = new Graphic(titleText, nameText);
    GraphicSceneObject obj = new GraphicSceneObject(group, SceneType.MENU, pos, ZGroup.OVERLAY);
    SceneMgr.Instance.addSceneObject(obj);

    titleText.free();
    nameText.free();
    group.free();

    creditObjs_.Add(obj);
  }

  private void initShooter(Vector2 pos, TowerShapeVectorType shapeType,
                           CollisionShape targetArea) {
    // The shape is drawn at pos minus SHAPE_OFFSET, while the shooter and the target area use pos
    // itself. Each shooter fires at most every 2 s.
    TowerShape shape = new TowerShapeVector(pos - TowerShape.SHAPE_OFFSET, shapeType, 1.0f, 2.0f,
                                            Base.SHIELD_GREEN, SceneType.MENU);
    shapes_.Add(shape);
    targetArea.moveTo(pos);
    MenuTargeter targeter = new MenuTargeter(targetArea);
    MenuShooter shooter =
      new MenuShooter(pos, shooterImg_, targeter, 2.0f, projImg_, particleType_, limboMgr_);

    // Both lists get their entry together with shapes_, so index i names the same track in update.
    targeters_.Add(targeter);
    shooters_.Add(shooter);
  }

  private void onBackgroundClick() {
    clickedPos_ = InputMgr.Instance.getMousePosition();
    // Turned into menu viewport space so the push in handleBgClick uses menu coordinates rather
    // than screen ones.
    clickedPos_ = SceneMgr.Instance.toViewportSpace(clickedPos_, ViewportType.MENU);
    clickedBg_ = true;
  }

  private void onBackgroundDrag() {
    clickedPos_ = InputMgr.Instance.getMousePosition();
    clickedPos_ = SceneMgr.Instance.toViewportSpace(clickedPos_, ViewportType.MENU);
    draggedBg_ = true;
  }

  private bool onBack(InputAction action, InputState state) {
    // exiting
    if (promptWindow_ == null) {
      // A first back press opens the prompt; a second press while it is open exits at once on
      // touch input and closes the prompt otherwise.
      promptWindow_ = new PromptWindow(viewportDims_.center_, "EXIT GAME?", SceneType.OVERLAY,
        ZGroup.OVERLAY, InputGroup.MAIN_MENU.flag_, closePromptWindow,
        new PromptOption("EXIT", onExitGame), new PromptOption("CANCEL", closePromptWindow));
    } else {
      // quit if on phone
      if (EngineConstants.Instance.TOUCH_INPUT) {
        onExitGame();
      } else {
        closePromptWindow();
      }
    }
    return false;
  }

  private void onExitGame() {
    closePromptWindow();
    Application.Quit();
  }

  private void closePromptWindow() {
    // The closed window goes to the limbo manager to finish updating; clearing the field lets the
    // next back press open a new prompt.
    promptWindow_.close();
    limboMgr_.sendUpdatedObj(promptWindow_);
    promptWindow_ = null;
  }

  private void spawnMenuCreature() {
    // A wave has randIntBetween(3, 6) creatures of one type. swapOrien picks travel between the
    // left and right edges rather than between top and bottom, and direction picks which edge is
    // the start.
    int numCreatures = Randomiser.randIntBetween(3, 6);
    CreatureType type = CreatureTypes[Randomiser.randIntUpto(CreatureTypes.Count)];
    bool swapOrien = Randomiser.randBoolean();
    bool direction = Randomiser.randBoolean();

    // The spacing always points away from the viewport, so later creatures queue further
    // off-screen; e.g. with both flags true, creature 2 starts at x = l_ - 10 - 20.
    float offsetX = 0.0f;
    float offsetY = 0.0f;
    if (direction) {
      if (swapOrien) {
        offsetX = -10.0f;
      } else {
        offsetY = -10.0f;
      }
    } else {
      if (swapOrien) {
        offsetX = 10.0f;
      } else {
        offsetY = 10.0f;
      }
    }

    Vector2 firstPos;
    Vector2 secondPos;
    // The start and end lie 10 beyond the edges on the travel axis and at least 40 in from the
    // edges on the cross axis.
    float extraBounds = 10.0f;
    float extraWidth = 40.0f;
    if (swapOrien) {
      if (direction) {
        firstPos = new Vector2(viewportDims_.l_ - extraBounds, Randomiser.randFloatBetween(
          viewportDims_.t_ + extraWidth, viewportDims_.b_ - extraWidth));
        secondPos = new Vector2(viewportDims_.r_ + extraBounds, Randomiser.randFloatBetween(
          viewportDims_.t_ + extraWidth, viewportDims_.b_ - extraWidth));
      } else {
        firstPos = new Vector2(viewportDims_.r_ + extraBounds, Randomiser.randFloatBetween(
          viewportDims_.t_ + extraWidth, viewportDims_.b_ - extraWidth));
        secondPos = new Vector2(viewportDims_.l_ - extraBounds, Randomiser.randFloatBetween(
          viewportDims_.t_ + extraWidth, viewportDims_.b_ - extraWidth));
      }
    } else {
      if (direction) {
        firstPos = new Vector2(Randomiser.randFloatBetween(viewportDims_.l_ + extraWidth,
          viewportDims_.r_ - extraWidth), viewportDims_.t_ - extraBounds);
        secondPos = new Vector2(Randomiser.randFloatBetween(viewportDims_.l_ + extraWidth,
          viewportDims_.r_ - extraWidth), viewportDims_.b_ + extraBounds);
      } else {
        firstPos = new Vector2(Randomiser.randFloatBetween(viewportDims_.l_ + extraWidth,
          viewportDims_.r_ - extraWidth), viewportDims_.b_ + extraBounds);
        secondPos = new Vector2(Randomiser.randFloatBetween(viewportDims_.l_ + extraWidth,
          viewportDims_.r_ - extraWidth), viewportDims_.t_ - extraBounds);
      }
    }

    for (int i = 0; i < numCreatures; ++i) {
      // One jitter is used for both start and destination on the cross axis, so each creature's
      // path runs parallel to the travel axis.
      float spreadOrien = Randomiser.randFloatBetween(-15.0f, 15.0f);
      Vector2 pos;
      if (swapOrien) {
        pos.x = firstPos.x + offsetX * i;
        pos.y = firstPos.y + spreadOrien;
      } else {
        pos.x = firstPos.x + spreadOrien;
        pos.y = firstPos.y + offsetY * i;
      }

      Vector2 dest;
      if (swapOrien) {
        dest.x = secondPos.x;
        dest.y = secondPos.y + spreadOrien;
      } else {
        dest.x = secondPos.x + spreadOrien;
        dest.y = secondPos.y;
      }
      MenuCreature creep = new MenuCreature(pos, dest, swapOrien, creatureBounds_, type, limboMgr_);
      limboMgr_.sendUpdatedObj(creep);
    }
  }

  private void onAddWifi() {
    Engine.Instance.pushState(AddWifiState.Instance);
  }

  protected override void exit() {
    soundBtn_.free();
    musicBtn_.free();

    InputMgr.Instance.setInputActionListenerGroup(null);
    SceneMgr.Instance.hideViewport(ViewportType.MENU);
    SceneMgr.Instance.hideViewport(ViewportType.OVERLAY);

    InputMgr.Instance.removeInputActionListener(InputAction.BACK, InputState.PRESSED,
                                                InputGroup.MAIN_MENU.flag_, onBack);

    ListUtil.ClearAndFree(shapes_);
    ListUtil.ClearAndFree(shooters_);
    ListUtil.ClearAndFree(targeters_);
    ListUtil.ClearAndFree(creditObjs_);

    ragdollClick_.free();

    bgGfxObj_.free();
    titleObj_.free();
    shooterImg_.free();
    projImg_.free();

    // The singleton keeps its fields between visits, so each one is freed only if set and then
    // nulled; a later enter without ad support then finds nothing stale to free.
    if (wifiCountObj_ != null) {
      wifiCountObj_.free();
      wifiCountObj_ = null;

      wifiIconObj_.free();
      wifiIconObj_ = null;
    }
    if (wifiCounter_ != null) {
      wifiCounter_.free();
      wifiCounter_ = null;
    }

    limboMgr_.free();

    // The limbo manager is freed above, which takes with it any remaining creatures, projectiles
    // and closed prompts it holds.
    ViewportType.MENU.removeResizeListener(onMenuResize);
  }

  public override void update(float elapsedTime) {
    if (promptWindow_ != null) {
      promptWindow_.update(elapsedTime);
    }

    // Restarted every update so loadInBackground measures only this frame's work.
    updateWatch_.reset();
    updateWatch_.start();

    currTime_ += elapsedTime;

    // should we spawn a new creature
    if (currTime_ > nextSpawnTime_) {
      // At most one wave spawns per update, even if a long frame passed several scheduled times.
      spawnMenuCreature();
      nextSpawnTime_ += RandomMgr.Instance.randFloatBetween(SPAWN_COOLDOWN_MIN, SPAWN_COOLDOWN_MAX);
    }

    // The count comes from shapes_ alone, which relies on the three lists having equal length.
    int shooterCount = shapes_.Count;
    for (int i = 0; i < shooterCount; ++i) {
      TowerShape shape = shapes_[i];
      MenuTargeter targeter = targeters_[i];
      // A new target is looked for only when the old one has died or left the area.
      if (!targeter.hasValidTarget()) {
        targeter.updateTarget();
      }
      MenuShooter shooter = shooters_[i];

      // E.g. at currTime_ = 2, shooter 3 sits at 2 * 20 + 175 * 3 = 565 along its shape.
      shapePos_ = shape.getPosOnShape(currTime_ * SHOOTER_MOVE_SPD + SHOOTER_MOVE_OFFSET * i);
      shooter.moveTo(shapePos_);
      shooter.update(elapsedTime);
    }

    limboMgr_.update(elapsedTime);
    if (wifiCounter_ != null) {
      wifiCounter_.update(elapsedTime);
    }

    SoundMgr.Instance.update(elapsedTime);
    InputMgr.Instance.update(elapsedTime);
    GraphicMgr.Instance.update(elapsedTime);
    AdMgr.Instance.update(elapsedTime);
    AchievementMgr.Instance.update(elapsedTime);
    SaveMgr.Instance.update(elapsedTime);
    SteamWrapper.Instance.update(elapsedTime);

    handleBgClick(elapsedTime);

    TransitionMgr.Instance.update(elapsedTime);

    // load the game mode resources while fading in
    if (LoadableMgr.Instance.isFinishedBackgroundLoad()) {
      // should we swap to the gamemode state
      if (Engine.Instance.getState() == this) {
        // Pushed only while this state is the engine's current one, so it is not pushed again once
        // another state is on top.
        Engine.Instance.pushState(GameModeState.Instance);
      }
    } else {
      loadInBackground();
    }
  }

  private void handleBgClick(float elapsedTime) {
    // A click takes precedence over a drag in the same frame. With elapsedTime 1/60, the click
    // force is 4050 / 60 = 67.5 and the drag force 13.5.
    if (clickedBg_) {
      RagdollMgr.Instance.applyForcePush(clickedPos_, FORCE_PUSH_RADIUS,
                                         FORCE_PUSH_FORCE * elapsedTime);
    } else if (draggedBg_) {
      RagdollMgr.Instance.applyForcePush(clickedPos_, FORCE_PUSH_RADIUS, DRAG_FORCE * elapsedTime);
    }

    clickedBg_ = false;
    draggedBg_ = false;
  }

  private void loadInBackground() {
    // give us time till the next frame, with a buffer so we can get back to it
    float timeElapsed = (float)updateWatch_.getTimeDelta();
    // E.g. with a 0.0167 s target frame and 0.005 s already used, 0.0167 - 0.005 - 0.004 = 0.0077
    // s go to loading. A result below 0.0033 is raised to that floor.
    float timeAvailable = EngineConstants.Instance.TARGET_FRAME_TIME - timeElapsed - BG_LOAD_BUFFER;

    // minimum load time
    timeAvailable = Mathf.Max(MINIMUM_BG_LOAD_TIME, timeAvailable);

    LoadableMgr.Instance.updateLoading(timeAvailable);
  }

  public override void updateGraphics(float elapsedTime) {
    ChipMgr.Instance.updateGraphics(elapsedTime);
    RagdollMgr.Instance.updateGraphics(elapsedTime);
    SceneMgr.Instance.updateGraphics(elapsedTime);
  }

  protected override void resume() {
    // basic setup
    InputMgr.Instance.setInputActionListenerGroup(InputGroup.MAIN_MENU);
    GraphicMgr.Instance.setGraphicGroup(GraphicGroup.MAIN_MENU);

    // fade in
    TransitionMgr.Instance.fadeIn();
  }

  protected override void pause() {
    // Clearing the listener group stops menu input from firing while another state runs on top.
    InputMgr.Instance.setInputActionListenerGroup(null);
    GraphicMgr.Instance.setGraphicGroup(null);
  }

}
}
