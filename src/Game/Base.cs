/*
 * Models the player's base as a diamond body with two shield rings around it, a chip outline that
 * pulses when minerals are mined, a click area and navigation goal objects. The static graphics,
 * sounds and angle ranges are filled by the loader through GetLoadables, and the constructor reads
 * them. Once the game exists, init must run so that START_SPAWNING starts the worker spawn clock.
 * From then on, update releases the start workers, recharges shields and fades the base graphics
 * in. hit removes rings from the outside in and ends the game when none remain, and
 * updateShieldColor keeps the four tinted graphics, the chip and the rings in step.
 */
using System.Collections.Generic;
using Collision;
using Gfx;
using Input;
using Loading;
using Math;
using Nav;
using Ragdoll;
using Sound;
using UnityEngine;
using Util;

using AngleRange = Math.Range;
using Color = UnityEngine.Color;

namespace Game
{
public class Base : ICollidable, LoadableDataObject
  {
    /// <summary>
    /// After a minor hit breaks a ring, any further minor hits are ignored for this many seconds.
    /// </summary>
    private static readonly float MINOR_HIT_COURTESY_TIME = 4.0f;
    private static readonly float WORKER_COOLDOWN_TIME = 15.0f;
    /// <summary>
    /// Seconds the outer ring must stay down before each ring is restored; see updateShields.
    /// </summary>
    private static readonly float SHIELD_RECHARGE_TIME = 20.0f;
    /// <summary>
    /// Start workers appear one per this many seconds after START_SPAWNING, so worker k is due at k
    /// times this value.
    /// </summary>
    private static readonly float WORKER_SPAWN_DELAY = 2.0f;

    public static readonly Range CHIP_LINE_SEG_LENGTH = new Range(25.0f, 75.0f);

    public static readonly float BASE_FADE_IN_TIME = 0.5f;
  
    public static readonly float SHIELD_DARKEN_FACTOR = 0.2f;
    public static readonly int NUMBER_OF_SHIELDS = 2;
    public static readonly Color SHIELD_GREEN = ColorUtil.CreateColor(4282706349);
    public static readonly Color SHIELD_YELLOW = ColorUtil.CreateColor(4294957870);
    public static readonly Color SHIELD_RED = ColorUtil.CreateColor(4294913582);
    public static readonly Nav.NavGridCellObjectAreaType BASE_GRID_OBJECT_AREA = NavGridCellObjectAreaType.RANGE_TWO;

    /// <summary>
    /// A diamond of radius 25 around the origin. It is the body's collision shape and the template
    /// the constructor scales outward for the shield rings.
    /// </summary>
    private static readonly List<Vector2> BaseShapePoints = ListUtil.Create<Vector2>(Vector2Util.UNIT_Y * 25.0f,
      Vector2Util.UNIT_X * 25.0f,
      Vector2Util.NEG_UNIT_Y * 25.0f,
      Vector2Util.NEG_UNIT_X * 25.0f);
    private static readonly CollisionShape BaseShape = new CollisionPoly(BaseShapePoints);

    // Graphics
    private static Graphic BaseGfx;
    private static Graphic BaseGlow;
    private static Graphic BaseGrey;
    private static Graphic BaseGlowGrey;
    private static Graphic BaseYellow;
    private static Graphic BaseGlowYellow;
    private static Graphic BaseRed;
    private static Graphic BaseGlowRed;

    // Sounds
    private static SoundObj ShieldBreakSnd;
    private static SoundObj ShieldDownSnd;
    private static SoundObj BaseDestroyedSnd;

    // Data
    private static AngleRange BaseMiningAngle;
    private static AngleRange MiningAngleDiffRange;

    internal Vector2 pos_;
    internal CollisionShape shape_;
    /// <summary>
    /// Index 0 is the inner ring and the last index is the outer ring. hit removes rings from the
    /// end of the list, and updateShields restores them from index 0.
    /// </summary>
    private List<Shield> shields_ = new List<Shield>();
    private Ragdoll.RagdollObstacle ragdollObs_;

    // Goal objects that allow the units to target the base for attack
    private NavGridGoalObject goalObj_;
    private NavGridGoalObject previewGoalObj_;

    private NavGridCellPathAdjustment pathAdjustmentObj_;
    private NavGridCellPathAdjustment previewPathAdjustmentObj_;

    // Cell collection
    private List<NavGridCell> cells_ = new List<NavGridCell>();
    private List<NavGridCell> previewCells_ = new List<NavGridCell>();

    // Chip that represents the outer shield of the base
    private ChipObject chipObj_;

    // Interactive object used solely for clicking/selecting the base
    private InteractiveObject interObj_;

    // Graphics
    private BaseGraphic baseGfx_;
    private BaseGraphic baseGfxGrey_;
    private BaseGraphic baseGfxYellow_;
    private BaseGraphic baseGfxRed_;
    /// <summary>
    /// Tracks which of the four tinted graphics is showing; getShieldColor and updateBaseGraphics
    /// both read it.
    /// </summary>
    private BaseGraphic currBaseGfx_;

    // Time trackers for timing based on events
    private float currTime_;
    /// <summary>
    /// Seconds gathered while the outer ring is down; it goes back to 0 whenever that ring is up.
    /// </summary>
    private float chargeTime_;
    private bool gameEnded_;
    /// <summary>
    /// Counts down in every update; a minor hit only lands once this is at or below zero.
    /// </summary>
    private float timeSinceMinorHit_;

    // Map reference
    private IMap mapRef_;

    // Related objects
    private Limbo.LimboMgr limboMgr_;

    // Visual display
    private Gfx.Graphic mineralGfx_;

    // Worker building
    private uint workerCost_;
    private float workerCooldown_;
    /// <summary>
    /// spawnedWorkers_ climbs toward workersToSpawn_, the map's start worker count, each time the
    /// spawn clock passes a multiple of WORKER_SPAWN_DELAY.
    /// </summary>
    private int spawnedWorkers_;
    private int workersToSpawn_;

    /// <summary>
    /// Set by a hit that arrives when no ring is active. After that, hit does nothing and shields
    /// stop recharging.
    /// </summary>
    private bool died_;

    public Base(Vector2 pos, IMap mapRef, Limbo.LimboMgr limboMgr)
    {
      // The position is floored to whole units, and every later object is placed from pos_.
      pos_.x = Mathf.Floor(pos.x);
      pos_.y = Mathf.Floor(pos.y);

      mapRef_ = mapRef;
      limboMgr_ = limboMgr;

      // Each base moves its own clone of the shape. The ragdoll obstacle is given the shared
      // template and then moved to pos_.
      shape_ = BaseShape.Clone() as CollisionShape;
      shape_.moveTo(pos_);

      ragdollObs_ = RagdollMgr.Instance.createRagdollObstacle(BaseShape);
      ragdollObs_.moveTo(pos_);

      workersToSpawn_ = mapRef.getStartWorkerCount();

      // Setup the base graphics
      baseGfxGrey_ = new BaseGraphic(BaseGrey, BaseGlowGrey, pos_);
      baseGfxYellow_ = new BaseGraphic(BaseYellow, BaseGlowYellow, pos_);
      baseGfxRed_ = new BaseGraphic(BaseRed, BaseGlowRed, pos_);

      baseGfx_ = new BaseGraphic(BaseGfx, BaseGlow, pos_);

      // Set initial display to green
      currBaseGfx_ = baseGfx_;

      // Green and grey start fully visible while yellow and red start hidden. updateShieldColor
      // never sets the grey alpha.
      baseGfxGrey_.setAlpha(1.0f);
      baseGfxYellow_.setAlpha(0.0f);
      baseGfxRed_.setAlpha(0.0f);
      baseGfx_.setAlpha(1.0f);

      // Get the shield points of the interactive object and surrounding ring chip
      List<Vector2> pts = new List<Vector2>(BaseShapePoints);

      Color darkenedShieldColor = ColorUtil.DarkenedCopy(SHIELD_GREEN, SHIELD_DARKEN_FACTOR);

      // Rings are 2 thick and 6 apart, starting at 29. With two shields this gives diamonds of
      // radius 29 and 35, just outside the 25-radius body.
      int ringThickness = 2;
      int ringSpacing = ringThickness * 3;
      int ringOffset = 29;

      for (int i = 0; i < NUMBER_OF_SHIELDS; ++i)
      {
        float dis = ringOffset + ringSpacing * i;

        pts[0] = Vector2Util.UNIT_Y * dis;
        pts[1] = Vector2Util.UNIT_X * dis;
        pts[2] = Vector2Util.NEG_UNIT_Y * dis;
        pts[3] = Vector2Util.NEG_UNIT_X * dis;

        Shield shd = new Shield(pos_, pts, 0.25f * i, Scene.SceneType.COMBAT, limboMgr_,
                                Scene.ZGroup.BASE_BOTTOM, Scene.ZGroup.UNITS,
                                true, true, true, 1.0f, ringThickness, true, darkenedShieldColor);

        shields_.Add(shd);
      }

      // After the loop, pts holds the outer ring, and adding pos_ moves it into world space. For
      // example, a base at (100, 50) gets a top point of (100, 85), and both the chip outline and
      // the click area use these points.
      for (int i = 0; i < 4; ++i)
      {
        pts[i] += pos_;
      }
      
      chipObj_ = ChipMgr.Instance.createChipObject(pts, 8.0f, 
                                                   1.0f, SHIELD_GREEN,
                                                   2.5f, CHIP_LINE_SEG_LENGTH, 2.5f);

      interObj_ = new InteractiveObject(new CollisionPoly(pts), Scene.SceneType.COMBAT, Scene.ZGroup.DEFAULT, 
                                        1, InputGroup.GAMEPLAY.flag_, false, onClick);
      InputMgr.Instance.addInteractiveObject(interObj_);
      
      // Goal and path adjustment objects
      NavGrid grid = mapRef.getGridRef();
      
      // Units target the base through this goal. The main and preview path adjustment areas differ
      // only in their fourth argument: 100 here and 1 on the preview grid.
      goalObj_ = grid.createGoalObject(pos_, true);
      pathAdjustmentObj_ = new NavGridCellPathAdjustmentArea(grid, pos_, 
                                                             Base.BASE_GRID_OBJECT_AREA, 
                                                             100.0f, 
                                                             100.0f,
                                                             false,
                                                             goalObj_);
      
      NavGrid prGrid = mapRef.getPreviewGridRef();
      
      // The preview grid is optional. Without it the preview goal and adjustment stay null and
      // previewCells_ stays empty, which free allows for.
      if (prGrid != null)
      {
        previewGoalObj_ = prGrid.createGoalObject(pos_, true);
        
        previewPathAdjustmentObj_ = new NavGridCellPathAdjustmentArea(prGrid, pos_,
                                                                      Base.BASE_GRID_OBJECT_AREA,
                                                                      100.0f,
                                                                      1.0f, false,
                                                                      previewGoalObj_);
      
        prGrid.getCellsInArea(pos_, BASE_GRID_OBJECT_AREA, ref previewCells_);
      }
      
      // The cells covered by the base's area type are cached; getCells returns copies of them.
      grid.getCellsInArea(pos_, Base.BASE_GRID_OBJECT_AREA, ref cells_);
      
      mineralGfx_ = GameMgr.GetMineralIcon();
      mineralGfx_.setScale(0.25f);
      
      // A value of -1 marks the spawn clock as stopped. onStartSpawning sets it to 0, and update
      // only advances it from there.
      currTime_ = -1.0f;
      timeSinceMinorHit_ = 0.0f;
      chargeTime_ = 0.0f;
      // The worker cost starts at 5 and rises by 5 with each build in createWorker.
      workerCost_ = 5;
      workerCooldown_ = WORKER_COOLDOWN_TIME;
      spawnedWorkers_ = 0;

      died_ = false;
      gameEnded_ = false;
    }

    public static Graphic GetGraphic()
    {
      Graphic gfx = new Graphic(BaseGfx, BaseGlow);
      return gfx;
    }

    public static Graphic GetBaseGraphic()
    {
      // These helpers return clones of the shared loaded graphics rather than the shared instances
      // themselves.
      Graphic gfx = BaseGfx.Clone() as Graphic;
      return gfx;
    }

    public static Graphic GetGlowGraphic()
    {
      Graphic gfx = BaseGlow.Clone() as Graphic;
      return gfx;
    }

    public static Graphic GetGreyBaseGraphic()
    {
      Graphic gfx = BaseGrey.Clone() as Graphic;
      return gfx;
    }
    
    public static Graphic GetGreyGlowGraphic()
    {
      Graphic gfx = BaseGlowGrey.Clone() as Graphic;
      return gfx;
    }

    public static CollisionShape GetBaseShape()
    {
      CollisionShape shp = BaseShape.Clone() as CollisionShape;
      return shp;
    }
    
    public static List<Vector2> GetBaseShapePoints()
    {
      // Returns a copy so that callers never hold the shared template list.
      return new List<Vector2>(BaseShapePoints);
    }
    
    // Data load and save
    //------------------------------------------------------
    private static List<Loading.Loadable> GetLoadables()
    {
      // Each entry pairs a data key with a callback that stores the loaded value in a static
      // field. The range and sound entries also carry defaults; the mining angle defaults to
      // -25..205 and the diff range to 100..180.
      List<Loading.Loadable> list = new List<Loading.Loadable>();

      // Graphics
      list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("BaseGraphic", SetBaseGfx));
      list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("BaseGraphicGlow", SetBaseGlow));

      list.Add(LoadableObject.CreateInstance<Gfx.Graphic>
               ("BaseGraphicGrey", LoadableUtil.SetVarByNameCallback<Base, Gfx.Graphic>("BaseGrey")));
      list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("BaseGraphicGlowGrey", SetBaseGlowGrey));
      
      list.Add(LoadableObject.CreateInstance<Gfx.Graphic>
               ("BaseGraphicYellow", LoadableUtil.SetVarByNameCallback<Base, Gfx.Graphic>("BaseYellow")));
      list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("BaseGraphicGlowYellow", SetBaseGlowYellow));
      
      list.Add(LoadableObject.CreateInstance<Gfx.Graphic>
               ("BaseGraphicRed", LoadableUtil.SetVarByNameCallback<Base, Gfx.Graphic>("BaseRed")));
      list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("BaseGraphicGlowRed", SetBaseGlowRed));

      // Range
      list.Add(LoadableRange.CreateInstance("BaseMiningAngle", new AngleRange(-25.0f,205.0f),
                                            LoadableUtil.SetVarByNameCallback<Base, AngleRange>("BaseMiningAngle")));
      list.Add(LoadableRange.CreateInstance("MiningAngleDiffRange", new AngleRange(100.0f,180.0f),
                                            LoadableUtil.SetVarByNameCallback<Base, AngleRange>("MiningAngleDiffRange")));
      
      // Sounds
      list.Add(LoadableSoundObj.CreateInstance("ShieldBreakSnd", SoundObj.DEFAULT_SOUND,
                                               LoadableUtil.SetVarByNameCallback<Base, SoundObj>("ShieldBreakSnd")));
      list.Add(LoadableSoundObj.CreateInstance("ShieldDownSnd", SoundObj.DEFAULT_SOUND,
                                               LoadableUtil.SetVarByNameCallback<Base, SoundObj>("ShieldDownSnd")));
      list.Add(LoadableSoundObj.CreateInstance("BaseDestroyedSnd", SoundObj.DEFAULT_SOUND,
                                               LoadableUtil.SetVarByNameCallback<Base, SoundObj>("BaseDestroyedSnd")));

      return list;
    }

    private static LoadBehavior GetLoadBehavior()
    {
      return LoadBehavior.LOAD_IN_BACKGROUND;
    }

    private static void SetBaseGfx(object target, Graphic val)
    {
      BaseGfx = val;
    }

    private static void SetBaseGlow(object target, Graphic val)
    {
      // Glow graphics are stored as new Graphic instances built from the loaded value, not as the
      // value itself.
      BaseGlow = new Graphic(val);
    }
    
    private static void SetBaseGlowGrey(object target, Graphic val)
    {
      BaseGlowGrey = new Graphic(val);
    }

    private static void SetBaseGlowYellow(object target, Graphic val)
    {
      // Yellow and red glows get half alpha on the loaded value before it is wrapped.
      val.setAlpha(0.5f);
      BaseGlowYellow = new Graphic(val);
    }
    
    private static void SetBaseGlowRed(object target, Graphic val)
    {
      val.setAlpha(0.5f);
      BaseGlowRed = new Graphic(val);
    }
    //------------------------------------------------------
    
    // Function for the Game class to initialize things after all game objects are created
    internal void init()
    {
      // Must run after the Game exists. It subscribes so that START_SPAWNING starts the worker
      // spawn clock.
      Game gm = GameMgr.Instance.getGame();
      gm.addEventListener(GameEventType.START_SPAWNING.flag_, onStartSpawning);
    }

    private void onStartSpawning(GameEvent e)
    {
      // Starts the spawn clock that update uses to release start workers.
      currTime_ = 0.0f;
      
      Game gm = GameMgr.Instance.getGame();

      if (mapRef_.getStartWorkerCount() > 0)
      {
        chipObj_.setPulseTime(-1.0f);
      }

      // Removes itself so it fires only once. free also removes it, which covers a game where the
      // event never fired.
      gm.removeEventListener(GameEventType.START_SPAWNING.flag_, onStartSpawning);
    }

    internal void gameEndCleanUp()
    {
      // Once this is set, update stops spawning, recharging and fading, but the shields keep
      // updating.
      gameEnded_ = true;
    }

    public uint getWorkerCost()
    {
      return workerCost_;
    }

    public float getWorkerCooldown()
    {
      return workerCooldown_;
    }

    public Color getShieldColor()
    {
      // The state is read from whichever graphic is current. Grey, which a fatal hit selects, maps
      // to the dead shield colour.
      if (currBaseGfx_ == baseGfx_)
        {
        return SHIELD_GREEN;
        }
      else if (currBaseGfx_ == baseGfxYellow_)
        {
        return SHIELD_YELLOW;
        }
      else if (currBaseGfx_ == baseGfxRed_)
        {
        return SHIELD_RED;
        }
      else
        {
        return Shield.DEAD_SHIELD_COLOR;
        }
    }

    private static readonly uint MAX_WORKER_COST = 75;

    public void createWorker()
    {
      // Does nothing unless the map allows a build. Each build raises the cost by 5 up to 75, so
      // from 5 the cost hits the cap after 14 builds.
      if (mapRef_.canBuildWorkers())
      {
        mapRef_.buildWorker();
        workerCost_ += 5;
        
        if (workerCost_ > MAX_WORKER_COST)
        {
          workerCost_ = MAX_WORKER_COST;
        }
        
        GameMgr.Instance.getGameStats().addWorkersBuilt(1);
      }
    }

    public void partialPulse(Range pulseRatioRange)
    {
      chipObj_.partialPulse(pulseRatioRange);
    }

    public void pulse(uint qty)
    {
      chipObj_.pulse(qty);
    }

    void onClick()
    {
      UiMgr uiMgr = GameMgr.Instance.getUiMgr();
      Game gm = GameMgr.Instance.getGame();

      // Before any start worker has spawned, the message leaves out the worker count.
      if (spawnedWorkers_ == 0)
      {
        uiMgr.displayLogMsg("Server contains " + gm.getMinerals() + " data credits", MsgType.INFO);
      }
      else
      {
        uiMgr.displayLogMsg("Server contains " + spawnedWorkers_ + " worker threads and " +
                            gm.getMinerals() + " data credits", MsgType.INFO);
      }
      uiMgr.displayBaseInfo(this);
    }
    
    public void update(float elapsedTime)
    {
      // Decremented without a floor; hit only compares it against zero.
      timeSinceMinorHit_ -= elapsedTime;

      for (int i = 0, count = shields_.Count; i < count; ++i)
      {
        Shield s = shields_[i];
        s.update(elapsedTime);
      }

      if (!gameEnded_)
        {
        if (currTime_ >= 0.0f)
          {
          currTime_ += elapsedTime;
          // A while loop lets one long frame release several workers. With 3 to spawn and one
          // already out, a frame moving currTime_ from 3.9 to 6.5 spawns the second and third,
          // which are due at 4 and 6.
          while ((spawnedWorkers_ < workersToSpawn_) && 
                 (currTime_ >= ((spawnedWorkers_ + 1) * WORKER_SPAWN_DELAY)))
            {
            spawnedWorkers_++;
            mapRef_.buildWorker();
            }
          }
        
        // After death the shields no longer recharge, but the base graphics keep fading.
        if (!died_)
          {
          updateShields(elapsedTime);
          }
        updateBaseGraphics(elapsedTime);
        }
    }

    private void updateShields(float elapsedTime)
    {
      // Recharge only runs while the outer ring is down. Hits during a recharge do not reset
      // chargeTime_.
      Shield back = ListUtil.Last(shields_);

      if (!back.isActive())
      {
        chargeTime_ += elapsedTime;
        // Each full 20 seconds restores the innermost inactive ring and shows the new count at
        // alpha 0 so it fades in. With both rings down, ring 0 returns at 20 s (yellow, one left)
        // and ring 1 at 40 s (green).
        while (chargeTime_ > SHIELD_RECHARGE_TIME)
        {
          chargeTime_ -= SHIELD_RECHARGE_TIME;

          for (int i = 0, count = shields_.Count; i < count; ++i)
          {
            back = shields_[i];
            if (!back.isActive())
            {
              back.activate();
              updateShieldColor(i + 1, 0.0f);
              break;
            }
          }
        }
      }
      else
      {
        chargeTime_ = 0.0f;
      }
      
    }

    private void updateBaseGraphics(float elapsedTime)
    {
      // All four graphics update so their glows keep pulsing, but only the current one fades in.
      baseGfx_.update(elapsedTime);
      baseGfxGrey_.update(elapsedTime);
      baseGfxYellow_.update(elapsedTime);
      baseGfxRed_.update(elapsedTime);
      // Alpha rises by half the elapsed seconds each frame, so a fade from 0 reaches 1 after 2
      // seconds.
      currBaseGfx_.setAlpha(currBaseGfx_.getAlpha() + elapsedTime * BASE_FADE_IN_TIME);
    }

    public Math.AABBox getBounds()
    {
      return shape_.getBounds();
    }

    internal float getMiningAngle(float startAngle)
    {
      // Picks a random angle in BaseMiningAngle outside a 100-degree window centred on startAngle.
      // The window is clipped to the range, and the pick is spread across the widths left on
      // either side of it.
      float startRem = startAngle - 50.0f;
      float endRem = startAngle + 50.0f;

      if (startRem < BaseMiningAngle.start_) { startRem = BaseMiningAngle.start_;                 }
      if (endRem > BaseMiningAngle.end_)     { endRem = BaseMiningAngle.end_;                     }

      float widthStart = startRem - BaseMiningAngle.start_;
      float widthEnd = BaseMiningAngle.end_ - endRem;
      float widthTotal = widthStart + widthEnd;

      float randPick = RandomMgr.Instance.randFloatUpto(widthTotal);

      float angle;
      
      // For example, take the default range -25..205 and a startAngle of 90. The window is 40..140
      // and each side is 65 wide, so a pick of 70 lands at 140 + 70 - 65 = 145.
      if (randPick < widthStart)
      {
        angle = BaseMiningAngle.start_ + randPick;
      }
      else
      {
        angle = endRem + randPick - widthStart;
      }

      // An angle inside 25..70 or 115..160 moves to a band edge chosen by startAngle. The 145
      // above becomes 160, because 90 is below 115.
      if (angle > 25.0f && angle < 70.0f)
      {
        if (startAngle < 25.0f)
        {
          angle = 70.0f;
        }
        else
        {
          angle = 25.0f;
        }
      }
      else if (angle > 115.0f &&
               angle < 160.0f)
      {
        if (startAngle < 115.0f)
        {
          angle = 160.0f;
        }
        else
        {
          angle = 115.0f;
        }
      }
      
      return angle;
    }

    internal float getMiningAngleDiff(float currAngle)
    {
      // The magnitude comes from MiningAngleDiffRange and the sign is random.
      bool signFlip = RandomMgr.Instance.randBoolean();
      float angleDiff = MiningAngleDiffRange.getValue(RandomMgr.Instance.randFloat()) * (signFlip ? 1 : -1);

      float desiredAngle = currAngle + angleDiff;
      // A heading within 10 degrees of a multiple of 90 is pushed to 10 degrees inside the
      // quadrant. For example, a current angle of 20 with a diff of 165 gives 185, which is 5 mod
      // 90, so the diff becomes 170 and the heading 190. A heading of 175 (85 mod 90) becomes 170.
      float mod = MathUtil.PositiveAngle(desiredAngle) % 90.0f;

      if (mod < 10.0f)
      {
        angleDiff += 10.0f - mod;
      }
      else if (mod > 80.0f)
      {
        angleDiff -= (mod) - 80.0f;
      }

      return angleDiff;
    }

    public void mine()
    {
      mine(1);
    }

    public void mine(uint qty)
    {
      Game gm = GameMgr.Instance.getGame();
      // Credits the minerals to the game and the stats, then pulses the chip with the same qty.
      gm.addMinerals(qty);
      GameMgr.Instance.getGameStats().addMineralsMined(qty);

      chipObj_.pulse(qty);
    }

    public void hit(bool isMinorHit)
    {
      if (!died_)
        {
        int activeShields = 0;

        // Scans from the outer ring inward. activeShields is the 1-based index of the outermost
        // active ring, or 0 when no ring is active.
        Shield backShield = shields_[0];

        for (int i = shields_.Count - 1; i >= 0; --i)
          {
          backShield = shields_[i];
          
          if (backShield.isActive())
            {
            activeShields = i + 1;
            break;
            }
          }

        Scene.Camera cam = Scene.SceneMgr.Instance.getCamera(Scene.ViewportType.COMBAT_AREA);

        // With no ring left, the hit destroys the base. Passing -1 makes updateShieldColor select
        // the grey graphic.
        if (activeShields == 0)
          {
          updateShieldColor(activeShields - 1, 1.0f);
          died_ = true;
          GameMgr.Instance.getGame().gameOver(false);
          SoundMgr.Instance.playSound(BaseDestroyedSnd, int.MaxValue);
          RagdollMgr.Instance.applyForcePush(pos_, 100.0f, 150.0f);
          cam.shake(15.0f);
          chipObj_.setPulseTime(-1.0f);
          }
        else
          {
          // Minor hits are rate limited: one that lands opens a 4-second window, and any other
          // minor hit before it closes returns with no effect. Major hits always break a ring and
          // leave the window alone.
          if (isMinorHit)
            {
            if (timeSinceMinorHit_ <= 0.0f)
              {
              timeSinceMinorHit_ = MINOR_HIT_COURTESY_TIME;
              }
            else
              {
              return;
              }
            }
          
          // Shows the count left after this hit at full alpha instead of fading it in.
          updateShieldColor(activeShields - 1, 1.0f);
          
          GameMgr.Instance.getGameStats().addShieldLossed(1);
          
          // Removes the outermost active ring, so rings fall from the outside in.
          backShield.deactivate();

          // The message, shake strength and sound depend on how many rings were up before the hit.
          if (activeShields == 1)
            {
            UiMgr uiMgr = GameMgr.Instance.getUiMgr();
             uiMgr.displayLogMsg("Encryption broken", MsgType.WARNING);
              
            cam.shake(12.5f);
            
            SoundMgr.Instance.playSound(ShieldDownSnd, int.MaxValue);
            }
          else if (activeShields == 2)
            {
            UiMgr uiMgr = GameMgr.Instance.getUiMgr();
            uiMgr.displayLogMsg("Only 1 encryption layer remaining", MsgType.WARNING);
              
            cam.shake(7.5f);
            
            SoundMgr.Instance.playSound(ShieldBreakSnd, int.MaxValue);
            }
          else if (activeShields == 3)
            {
            UiMgr uiMgr = GameMgr.Instance.getUiMgr();
            uiMgr.displayLogMsg("Only 2 encryption layers remaining", MsgType.WARNING);
              
            cam.shake(5.0f);
            
            SoundMgr.Instance.playSound(ShieldBreakSnd, int.MaxValue);
            }
          chipObj_.pulse();

          // Listeners receive the number of rings left.
          EventShieldDamage evShield = new EventShieldDamage(activeShields - 1);
          Game gm = GameMgr.Instance.getGame();
          gm.broadcastEvent(evShield);
          }
        }
    }

    public void updateShieldColor(int shieldsLeft, float startingAlpha)
    {
      Color col;

      // Counts of 2, 1 and 0 select the green, yellow and red graphics. Any other value, such as
      // the -1 from a fatal hit, selects grey, hides all three tinted graphics and uses red for
      // the chip and rings.
      switch (shieldsLeft)
        {
        case 2:
          currBaseGfx_ = baseGfx_;
          baseGfx_.setAlpha(startingAlpha);
          baseGfxYellow_.setAlpha(0.0f);
          baseGfxRed_.setAlpha(0.0f);

          col = SHIELD_GREEN;
          break;
        case 1:
          currBaseGfx_ = baseGfxYellow_;
          baseGfx_.setAlpha(0.0f);
          baseGfxYellow_.setAlpha(startingAlpha);
          baseGfxRed_.setAlpha(0.0f);

          col = SHIELD_YELLOW;
          break;
        case 0:
          currBaseGfx_ = baseGfxRed_;
          baseGfx_.setAlpha(0.0f);
          baseGfxYellow_.setAlpha(0.0f);
          baseGfxRed_.setAlpha(startingAlpha);

          col = SHIELD_RED;
          break;
        default:
          currBaseGfx_ = baseGfxGrey_;

          baseGfx_.setAlpha(0.0f);
          baseGfxYellow_.setAlpha(0.0f);
          baseGfxRed_.setAlpha(0.0f);

          col = SHIELD_RED;
          break;
        }

      chipObj_.setColor(col);

      ColorUtil.DarkenedCopy(col, SHIELD_DARKEN_FACTOR);
      foreach (Shield shd in shields_)
        {
        shd.setColor(col);
        }
    }

    public bool collidesWith<T>(T obj)
      where T : CollidableObject<T>
    {
      // Tests the body first, then each active ring in order, and stops at the first hit. Inactive
      // rings never count.
      bool coll = obj.collidesWithShape(shape_);

      if (!coll)
      {
        for (int i = 0, count = shields_.Count; i < count; ++i)
        {
          Shield s = shields_[i];
          bool active = s.isActive();

          if (active)
          {
            coll = s.collidesWith(obj);

            if (coll)
            {
              break;
            }
          }
        }
      }

      return coll;
    }

    public bool collidesWithShape(CollisionShape shape)
    {
      // Uses the same order as collidesWith, so an inactive ring never blocks.
      bool coll = shape.collidesWith(shape_);

      if (!coll)
      {
        for (int i = 0, count = shields_.Count; i < count; ++i)
        {
          Shield s = shields_[i];
          bool active = s.isActive();

          if (active)
          {
            coll = s.collidesWithShape(shape);

            if (coll)
            {
              break;
            }
          }
        }
      }

      return coll;
    }

    public AABBox getShieldBounds()
    {
      // Returns the outer ring's bounds whether or not that ring is active.
      Shield back = shields_[shields_.Count - 1];
      return back.getBounds();
    }

    public Vector2 getPosition()
    {
      return pos_;
    }

    public List<NavGridCell> getCells()
    {
      // Returns a copy so callers cannot change the cached cells.
      List<NavGridCell> list = new List<NavGridCell>(cells_);
      return list;
    }

    public List<NavGridCell> getPreviewCells()
    {
      List<NavGridCell> list = new List<NavGridCell>(previewCells_);
      return list;
    }

    public void free()
    {
      Game gm = GameMgr.Instance.getGame();

      // Listener removal is skipped when there is no game.
      if (gm != null)
      {
        gm.removeEventListener(GameEventType.START_SPAWNING.flag_, onStartSpawning);

      }

      baseGfx_.free();
      baseGfxGrey_.free();
      baseGfxYellow_.free();
      baseGfxRed_.free();
      interObj_.free();
      ListUtil.ClearAndFree(shields_);
      goalObj_.free();
      pathAdjustmentObj_.free();
      // The preview objects exist only if the preview grid existed at construction.
      if (previewGoalObj_ != null)
      {
        previewPathAdjustmentObj_.free();
        previewGoalObj_.free();
        previewGoalObj_ = null;
        previewPathAdjustmentObj_ = null;
      }

      ragdollObs_.free();
      mineralGfx_.free();

      chipObj_.free();
    }
  }
}
