/*
 * Manages every tower on one map: it places, upgrades, sells and destroys towers, and it tracks
 * which grid cells are blocked. Builds go through a single open selector, such as a builder or an
 * aim selector. That selector calls back into buildTower or buildPortal, and closing or cancelling
 * it runs the caller's callbacks. Tower costs and configurations arrive per level through the
 * loader callbacks, and the refund math depends on them. update advances towers while the action
 * is started, and it removes destroyed towers afterwards so that towers_ does not change while it
 * is being iterated. towerGrid_ is a flat occupancy array indexed as row times buffered columns
 * plus column.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Nav;
using Collision;
using Gfx;
using Util;
using Loading;
using Sound;
using Ragdoll;
using Scene;
using Limbo;
using Glitch;

namespace Game
{
  public class TowerMgr: ActionDrivenObject, LoadableDataObject
  {
    /// <summary>
    /// Goal and link cells are marked occupied up front, so canBuildOnCell and collidesWithTower
    /// treat them like towers and nothing can be placed on them.
    /// </summary>
    public TowerMgr(Game gameRef, GameMap mapRef)
    {
      gameRef_ = gameRef;
      mapRef_ = mapRef;

      gridRef_ = mapRef.getGridRef();
      previewGridRef_ = mapRef.getPreviewGridRef();

      int cellCount = mapRef.getBufferedColumns() * mapRef.getBufferedRows();
      // One entry per buffered cell. For example, with 40 buffered columns, the cell at row 3,
      // column 5 maps to index 125.
      towerGrid_ = ListUtil.Create<bool>(cellCount, false);

      List<NavGridCell> cells = gridRef_.getGoalCells();
      cells.AddRange(gridRef_.getLinkCells());
      int size = cells.Count;
      for (int i = 0; i < size; i++)
      {
        NavGridCell cell = cells[i];
        int row = cell.getRow();
        int col = cell.getColumn();
        int index = (row * mapRef.getBufferedColumns()) + col;
        towerGrid_[index] = true;
      }

      currTime_ = 0.0f;
      towersBuilt_ = 0;
    }

    /// <summary>
    /// Seconds of grace, counted after spawning starts or after a tower is built, during which
    /// selling returns more than the stored refund.
    /// </summary>
    private static readonly float FULL_REFUND_TIME = 10.0f;

    internal static Graphic TowerBlur;
    internal static Graphic UpgradeIcon;
    internal static Graphic UpgradeNoBlur;
    internal static SoundObj TowerEquipped;
    internal static SoundObj TowerUnlocked;
    internal static SoundObj TowerBuild;
    internal static SoundObj TowerUpgrade;
    internal static SoundObj TowerSell;
    internal static SoundObj TowerExplosion;
    internal static SoundObj TowerShoot;
    internal static SoundObj TowerShootBeam;
    internal static SoundObj TowerShootDrain;
    internal static SoundObj TowerShootSnipe;
    internal static SoundObj TowerShootAoe;

    /// <summary>
    /// Each call returns a separate clone, so callers can move or free their copy without touching
    /// the shared graphic.
    /// </summary>
    public static Graphic GetTowerBlurGraphic()
    {
      return TowerBlur.Clone() as Graphic;
    }

    public static SoundObj GetTowerEquippedSnd()
    {
      return TowerEquipped;
    }

    public static SoundObj GetTowerUnlockedSnd()
    {
      return TowerUnlocked;
    }

    public static SoundObj GetTowerBuildSnd()
    {
      return TowerBuild;
    }

    public static SoundObj GetTowerUpgradeSnd()
    {
      return TowerUpgrade;
    }

    public static SoundObj GetTowerSellSnd()
    {
      return TowerSell;
    }

    public static SoundObj GetTowerExplosionSnd()
    {
      return TowerExplosion;
    }

    public static SoundObj GetTowerShootSnd()
    {
      return TowerShoot;
    }

    public static SoundObj GetTowerShootBeamSnd()
    {
      return TowerShootBeam;
    }

    public static SoundObj GetTowerShootDrainSnd()
    {
      return TowerShootDrain;
    }

    public static SoundObj GetTowerShootSnipeSnd()
    {
      return TowerShootSnipe;
    }

    public static SoundObj GetTowerShootAoeSnd()
    {
      return TowerShootAoe;
    }

    /// <summary>
    /// Builds the loader list. Every name string passed to SetVarByNameCallback here is also the
    /// name of one of this class's static fields. Per-tower-type entries are wrapped in a foldout
    /// begin/end pair.
    /// </summary>
    private static List<Loadable> GetLoadables()
    {
      List<Loadable> loadables = new List<Loadable>();

      loadables.Add(LoadableObject.CreateInstance<Graphic>("TowerBlur",      LoadableUtil.SetVarByNameCallback<TowerMgr, Graphic>("TowerBlur")));
      loadables.Add(LoadableObject.CreateInstance<Graphic>("UpgradeNoBlur",  LoadableUtil.SetVarByNameCallback<TowerMgr, Graphic>("UpgradeNoBlur")));
      loadables.Add(LoadableObject.CreateInstance<Graphic>("UpgradeIcon",           new Action<object, Graphic>(TowerMgr.SetUpgradeIcon)));

      loadables.Add(LoadableSoundObj.CreateInstance("TowerEquipped",           null, LoadableUtil.SetVarByNameCallback<TowerMgr, SoundObj>("TowerEquipped")));
      loadables.Add(LoadableSoundObj.CreateInstance("TowerUnlocked",           null, LoadableUtil.SetVarByNameCallback<TowerMgr, SoundObj>("TowerUnlocked")));
      loadables.Add(LoadableSoundObj.CreateInstance("TowerBuild",              null, LoadableUtil.SetVarByNameCallback<TowerMgr, SoundObj>("TowerBuild")));
      loadables.Add(LoadableSoundObj.CreateInstance("TowerUpgrade",            null, LoadableUtil.SetVarByNameCallback<TowerMgr, SoundObj>("TowerUpgrade")));
      loadables.Add(LoadableSoundObj.CreateInstance("TowerSell",               null, LoadableUtil.SetVarByNameCallback<TowerMgr, SoundObj>("TowerSell")));
      loadables.Add(LoadableSoundObj.CreateInstance("TowerExplosion",          null, LoadableUtil.SetVarByNameCallback<TowerMgr, SoundObj>("TowerExplosion")));
      loadables.Add(LoadableSoundObj.CreateInstance("TowerShoot",              null, LoadableUtil.SetVarByNameCallback<TowerMgr, SoundObj>("TowerShoot")));
      loadables.Add(LoadableSoundObj.CreateInstance("TowerShootBeam",          null, LoadableUtil.SetVarByNameCallback<TowerMgr, SoundObj>("TowerShootBeam")));
      loadables.Add(LoadableSoundObj.CreateInstance("TowerShootDrain",         null, LoadableUtil.SetVarByNameCallback<TowerMgr, SoundObj>("TowerShootDrain")));
      loadables.Add(LoadableSoundObj.CreateInstance("TowerShootSnipe",         null, LoadableUtil.SetVarByNameCallback<TowerMgr, SoundObj>("TowerShootSnipe")));
      loadables.Add(LoadableSoundObj.CreateInstance("TowerShootAoe",           null, LoadableUtil.SetVarByNameCallback<TowerMgr, SoundObj>("TowerShootAoe")));

      // Each tower type gets a cost and a config entry per level. File names use one-based levels,
      // so the level index 0 loads "<type>_level_1_cost" and "<type>_level_1_config".
      int csTypesSize = (int)TowerType.SIZE;
      for (int i = 0; i < csTypesSize; ++i)
      {
        TowerType towerType = TowerType.Typecast(i);
        string typeName = TowerType.GetName(towerType);

        loadables.Add(LoadableFoldoutBegin.CreateInstance(typeName, false));

        for (int j = 0; j < towerType.levelCount_; ++j)
        {
          string fileName = typeName + "_level_" + (j + 1);
        
          // Bind the level first, then the tower type, so the setters
          // receive both when the loaded object is handed over.
          Action<object, TowerCost, TowerType> lambdaSetTypeCost = FunctionUtil.BindLast<object, TowerCost, TowerType, int>(SetTypeCost, j);
          Action<object, TowerCost> lambdaSetCost = FunctionUtil.BindLast<object, TowerCost, TowerType>(lambdaSetTypeCost, towerType);
          
          Action<object, TowerConfiguration, TowerType> lambdaSetTypeConfig = FunctionUtil.BindLast<object, TowerConfiguration, TowerType, int>(SetTypeConfig, j);
          Action<object, TowerConfiguration> lambdaSetConfig = FunctionUtil.BindLast<object, TowerConfiguration, TowerType>(lambdaSetTypeConfig, towerType);
          
          loadables.Add(LoadableObject.CreateInstance<TowerCost>(fileName + "_cost", lambdaSetCost));
          loadables.Add(LoadableObject.CreateInstance<TowerConfiguration>(fileName + "_config", lambdaSetConfig));
        }

        loadables.Add(LoadableFoldoutEnd.CreateInstance());
      }

      return loadables;
    }

    /// <summary>
    /// Both icons are built from the same three-point vector shape, and the loaded graphic passed
    /// in is not used.
    /// </summary>
    private static void SetUpgradeIcon(object target, Graphic UpgradeIcon) {
      TowerMgr.UpgradeIcon = new VectorArt(ListUtil.Create<Vector2>(new Vector2(0, -3),
                                                  new Vector2(5, 2),
                                                  new Vector2(-5, 2)), ColorUtil.CLEAR, 0, Base.SHIELD_GREEN);

      TowerMgr.UpgradeNoBlur = new VectorArt(ListUtil.Create<Vector2>(new Vector2(0, -3),
                                                  new Vector2(5, 2),
                                                  new Vector2(-5, 2)), ColorUtil.CLEAR, 0, Base.SHIELD_GREEN);
    }

    /// <summary>
    /// Appends the cost and derives a cumulative refund of half the minerals of every level so far.
    /// For example, costs 100 and 60 give refunds 50 and 30 + 50 = 80. This requires the levels to
    /// arrive in order, so that costs_[lvl - 1] is the previous level.
    /// </summary>
    public static void SetTypeCost(object target, TowerCost val, TowerType type, int lvl)
    {
      type.costs_.Add(val);
      val.mineralRefund_ = val.minerals_ / 2;
      if (lvl > 0)
      {
        TowerCost prevCost = type.costs_[lvl - 1];
        val.mineralRefund_ += prevCost.mineralRefund_;
      }
    }
    public static void SetTypeConfig(object target, TowerConfiguration val, TowerType type, int lvl)   { type.configs_.Add(val); }

    /// <summary>
    /// Replaces any open selector with a new builder and returns a copy of its id. Touch input
    /// picks the touch variants. Portals get a two-position builder wired to buildPortal.
    /// </summary>
    public TowerBuilderId createTowerBuilder(TowerType type, uint cost, Action onClose, Action onCancel)
    {
      if (towerBuilder_ != null)
      {
        onTowerBuilderClose(); //close rather than cancel so a selector left open does not run the cancel callback
      }

      towerBuilderId_ = new TowerBuilderId();
      towerBuilderCloseCB_ = onClose;
      towerBuilderCancelCB_ = onCancel;

      if (type == TowerType.PORTAL_TOWER)
      {
        if (EngineConstants.Instance.TOUCH_INPUT)
        {
          towerBuilder_ = new TowerBuilderPortalTouch(cost, true, true, this, gameRef_, buildPortal, onTowerBuilderClose, onTowerBuilderCancel);
        }
        else
        {
          towerBuilder_ = new TowerBuilderPortal(cost, false, true, this, gameRef_, buildPortal, onTowerBuilderClose, onTowerBuilderCancel);
        }
      }
      else
      {
        if (EngineConstants.Instance.TOUCH_INPUT)
        {
          towerBuilder_ = new TowerBuilderTouch(type, cost, true, true, this, gameRef_, buildTower, onTowerBuilderClose, onTowerBuilderCancel);
        }
        else
        {
          towerBuilder_ = new TowerBuilder(type, cost, false, true, this, gameRef_, buildTower, onTowerBuilderClose, onTowerBuilderCancel);
        }
      }

      EventTowerSelect towerSelectEvent = new EventTowerSelect(type);
      Game game = GameMgr.Instance.getGame();
      game.broadcastEvent(towerSelectEvent);  
		
      // The caller holds a clone. clearTowerBuilder compares id_ values, so a stale id cannot
      // cancel a newer builder.
      TowerBuilderId builderId = towerBuilderId_.Clone() as TowerBuilderId;
				
			mapRef_.updatePaths ();

      return builderId;
    }

    /// <summary>
    /// Unlike createTowerBuilder, any open selector is cancelled here, and the build is routed to
    /// the caller's onBuild instead of buildTower. No minerals or events are handled by this class.
    /// </summary>
    public TowerBuilderId createCustomTowerBuilder(TowerType type, uint cost, Action<Vector2, TowerType, uint> onBuild, Action onClose, Action onCancel)
    {
      if (towerBuilder_ != null)
      {
        onTowerBuilderCancel();
      }

      towerBuilderId_ = new TowerBuilderId();
      towerBuilderCloseCB_ = onClose;
      towerBuilderCancelCB_ = onCancel;
      towerBuilderBuildCB_ = onBuild;

      if (type == TowerType.PORTAL_TOWER)
      {
        throw new Exception("Can't create custom tower builder for portal");
      }
      else
      {
        if (EngineConstants.Instance.TOUCH_INPUT)
        {
          towerBuilder_ = new TowerBuilderTouch(type, cost, false, false, this, gameRef_, onTowerBuilderBuild, onTowerBuilderClose, onTowerBuilderCancel);
        }
        else
        {
          towerBuilder_ = new TowerBuilder(type, cost, false, false, this, gameRef_, onTowerBuilderBuild, onTowerBuilderClose, onTowerBuilderCancel);
        }
      }

      TowerBuilderId builderId = towerBuilderId_.Clone() as TowerBuilderId;
      return builderId;
    }

    /// <summary>
    /// Cancels only when the given id matches the currently open builder; a null id on either side
    /// does nothing.
    /// </summary>
    public void clearTowerBuilder(TowerBuilderId builderId)
    {
      if (towerBuilderId_ != null && builderId != null && towerBuilderId_.id_ == builderId.id_)
      {
        onTowerBuilderCancel();
      }
    }

    private void onTowerBuilderBuild(Vector2 pos, TowerType type, uint cost)
    {
      towerBuilderBuildCB_(pos, type, cost);
    }

    /// <summary>
    /// Always cancels the current selector first. No close or cancel callbacks are stored, so
    /// onClose reaches the selector directly.
    /// </summary>
    public void createAimSelector(Tower tower, Targeter targeterRef, bool showPrev, bool showArrow, Action<Targeter, Vector2> onAim, Action onClose)
    {
      onTowerBuilderCancel();

      if (EngineConstants.Instance.TOUCH_INPUT)
      {
        towerBuilder_ = new AimSelectorTouch(tower, targeterRef, showPrev, showArrow, onAim, onClose);
      }
      else
      {
        towerBuilder_ = new AimSelector(tower, targeterRef, showPrev, showArrow, onAim, onClose);
      }
      // A fresh id is stored without being returned, so no caller holds an id that could clear
      // this selector through clearTowerBuilder.
      towerBuilderId_ = new TowerBuilderId();
    }

    /// <summary>
    /// Clears towerBuilder_ before running the callback, so the callback sees no open selector. The
    /// old selector is freed only after the callback has finished.
    /// </summary>
    private void onTowerBuilderClose()
    {
      if (towerBuilder_ != null)
      {
        ISelector lastSelector = towerBuilder_; //keep last reference
        towerBuilder_ = null;

        if (towerBuilderCloseCB_ != null)
        {
          towerBuilderCloseCB_();
          towerBuilderCloseCB_ = null;
          towerBuilderCancelCB_ = null;
        }
        towerBuilderId_ = null;

        lastSelector.free();
      }
    }

    /// <summary>
    /// Mirrors onTowerBuilderClose but runs the cancel callback. Both stored callbacks are dropped
    /// only when a cancel callback was set.
    /// </summary>
    private void onTowerBuilderCancel()
    {
      if (towerBuilder_ != null)
      {
        ISelector lastSelector = towerBuilder_; //keep last reference
        towerBuilder_ = null;

        if (towerBuilderCancelCB_ != null)
        {
          towerBuilderCancelCB_();
          towerBuilderCloseCB_ = null;
          towerBuilderCancelCB_ = null;
        }
        towerBuilderId_ = null;

        lastSelector.free();
      }
    }

    /// <summary>
    /// Returns the stored cumulative refund unless the global grace window (start + 10s) or the
    /// tower's own first 10 seconds still applies.
    /// </summary>
    internal uint getRefundValue(Tower tower)
    {
      // Mineral refund given for towers sold:
      TowerCost cost = tower.type_.costs_[tower.lvl_];
      uint minerals = cost.mineralRefund_;

      // If the current time is within the already scheduled
      // game start time (so the player hasn't really "started" yet)
      // then "full" refund should be given, but each level should
      // still be calculated independently.
      float startTime = gameRef_.getStartSpawningTime();
      // Example with level costs 100 and 60 on a level-1 tower. Outside the window the refund is
      // 80. Before spawning starts it is 60 + 100 = 160. Inside the window after the start it is
      // 60 + 50 = 110. A level-0 tower inside the window gets back its full cost.
      if (currTime_ < (startTime + FULL_REFUND_TIME) || tower.lifeTime_ < FULL_REFUND_TIME)
      {
        if (tower.lvl_ == 0)
        {
          minerals = cost.minerals_;
        }
        else
        {
          minerals = cost.minerals_;
          if (currTime_ < startTime) //sold before start, give full refund (each by level)
          {
            for (int i = 0; i < tower.lvl_; i++)
            {
              cost = tower.type_.costs_[i];
              minerals += cost.minerals_;
            }
          }
          else //atmost 10 seconds after started
          {
            // The current level's full cost plus the stored refund of the levels below it.
            cost = tower.type_.costs_[tower.lvl_ - 1]; //we subtract one because the tower is already upgraded
            minerals += cost.mineralRefund_;
          }
        }
      }
      return minerals;
    }

    /// <summary>
    /// Credits the refund and restores cooldowns inside the grace window. It then shows a fading
    /// "+N" text, broadcasts the sale, removes and frees the tower, and recomputes paths because
    /// the tower's cells may have opened up.
    /// </summary>
    internal void sellTower(Tower tower)
    {
      TowerCost cost = tower.type_.costs_[tower.lvl_];
      uint minerals = getRefundValue(tower);

      // Decoy towers also lower their UI cost counter when sold.
      if (tower.type_ == TowerType.DECOY_TOWER)
      {
        UiMgr ui = GameMgr.Instance.getUiMgr();
        ui.decrementCost(tower.type_);
      }

      // Cooldown should be refunded if sold within the first 10 seconds
      float startTime = gameRef_.getStartSpawningTime();
      if (currTime_ < (startTime + FULL_REFUND_TIME) || tower.lifeTime_ < FULL_REFUND_TIME)
      {
        UiMgr ui = GameMgr.Instance.getUiMgr();
        // A full cooldown reset applies inside the global window or for types that demand it.
        // Otherwise, reaching here means only the tower's own lifetime is under 10 seconds, which
        // gets a partial reset.
        if (currTime_ < (startTime + FULL_REFUND_TIME) || tower.type_.mustResetCooldownOnRefund())
        {
          ui.resetCooldown(tower.type_);
        }
        else if (tower.lifeTime_ < FULL_REFUND_TIME)
        {
          ui.resetCooldownPartially(tower.type_);
        }
      }

      gameRef_.getMapRef().getBaseRef().mine(minerals);

      Text mineralsGained = new Text("+" + minerals.ToString(), FontMgr.RECKENER, 12, UiMgr.RESOURCE_FONT_COLOR, TextAlignment.Center);
      mineralsGained.moveTo(tower.pos_);
      // The fader is handed to the limbo manager, so the local text reference is freed once it has
      // been wrapped.
      GraphicFader fadingMinerals = new GraphicFader(mineralsGained, SceneType.COMBAT);
      mineralsGained.free(); //finished with this reference


      LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
      limboMgr.sendUpdatedObj(fadingMinerals);

      Game game = GameMgr.Instance.getGame();
      EventTowerSell towerSellEvent = new EventTowerSell(tower.getTowerType(), tower.getPosition());
      game.broadcastEvent(towerSellEvent);

      int index = towers_.IndexOf(tower);
      // The list order is not kept, so code must not rely on tower indices staying stable.
      towers_.RemoveAtWithLastSwap(index);
      tower.free();

      towersBuilt_--;

			mapRef_.updatePaths();

      SoundMgr.Instance.playSound(TowerSell, 100);
    }

    /// <summary>
    /// Only queues the tower. update does the removal after the tower loop, so towers_ is not
    /// changed while update iterates it.
    /// </summary>
    internal void destroyTower(Tower tower)
    {
      towerDeathRow_.Add(tower);
      SoundMgr.Instance.playSound(TowerExplosion, 100);
    }

    /// <summary>
    /// Builder callback for non-portal towers: adds a level-0 tower, charges the cost, counts it in
    /// towersBuilt_ and the game stats, and broadcasts the build. On touch input it pushes nearby
    /// ragdolls away from the new tower.
    /// </summary>
    private void buildTower(Vector2 pos, TowerType type, uint cost) {
      Tower tower = new Tower(pos, this, type, 0);
      towers_.Add(tower);

      towersBuilt_++;

      gameRef_.removeMinerals(cost);

      mapRef_.showPaths();
      mapRef_.getBaseRef().pulse(cost);

      GameMgr.Instance.getGameStats().addTowersBuilt(1);

      Game game = GameMgr.Instance.getGame();
      EventTower towerEvent = new EventTower(type, pos);
      game.broadcastEvent(towerEvent);

      SoundMgr.Instance.playSound(TowerBuild, 100);
      if(EngineConstants.Instance.TOUCH_INPUT)
      {
        RagdollMgr.Instance.applyForcePush(tower.pos_, GameMap.FORCE_PUSH_RADIUS, GameMap.FORCE_PUSH_FORCE);
      }
    }

    /// <summary>
    /// Adds the tower without charging, counting, events or sound, so towersBuilt_ does not include
    /// it.
    /// </summary>
    internal void buildUnsellableTower(Vector2 pos, TowerType type)
    {
      Tower tower = new Tower(pos, this, type, false);
      towers_.Add(tower);
    }

    /// <summary>
    /// Same flow as buildTower, but both portal ends push ragdolls on touch input, and the event
    /// uses the first position.
    /// </summary>
    private void buildPortal(Vector2 pos1, Vector2 pos2, uint cost)
    {
      PortalTower tower = new PortalTower(pos1, pos2, this);
      towers_.Add(tower);
      towersBuilt_++;

      gameRef_.removeMinerals(cost);

      mapRef_.showPaths();
      mapRef_.getBaseRef().pulse(cost);

      GameMgr.Instance.getGameStats().addTowersBuilt(1);

      Game game = GameMgr.Instance.getGame();
      EventTower towerEvent = new EventTower(TowerType.PORTAL_TOWER, pos1);
      game.broadcastEvent(towerEvent);

      SoundMgr.Instance.playSound(TowerBuild, 100);

      if(EngineConstants.Instance.TOUCH_INPUT)
      {
        RagdollMgr.Instance.applyForcePush(tower.firstPortal_, GameMap.FORCE_PUSH_RADIUS, GameMap.FORCE_PUSH_FORCE);
        RagdollMgr.Instance.applyForcePush(tower.secondPortal_, GameMap.FORCE_PUSH_RADIUS, GameMap.FORCE_PUSH_FORCE);
      }
    }

    /// <summary>
    /// Shared scratch vector holding the upgraded tower's build position.
    /// </summary>
    static private Vector2 Pos = new Vector2();
    /// <summary>
    /// Replaces the tower with a new one at the next level, built at the same build position and
    /// given the old tower and its window positions before the old one is freed. Indexing
    /// costs_[lvl_ + 1] requires the tower to have a next level.
    /// </summary>
    internal void upgradeTower(Tower tower)
    {
      Pos.x = tower.buildPos_.x;
      Pos.y = tower.buildPos_.y;
      int nextLvl = tower.lvl_ + 1;
      TowerType type = tower.type_;
      WindowPositions wndPositions = tower.wndPositions_;

      // Make sure the player can pay to upgrade
      TowerCost cost = type.costs_[nextLvl];
      // If the player cannot pay, the tower stays untouched and only an error sound plays.
      if (gameRef_.canPay(cost.minerals_))
      {
        // Remove the old tower from the tower mgr
        int index = towers_.IndexOf(tower);
        towers_.RemoveAtWithLastSwap(index);

        // Add a better tower of the same type to the tower mgr
        Tower other = new Tower(Pos, this, type, nextLvl, wndPositions, tower);
        towers_.Add(other);
        tower.free();

        other.select(false);

        // Remove the minerals spent for the upgrade
        gameRef_.removeMinerals(cost.minerals_);
        mapRef_.getBaseRef().pulse(cost.minerals_);
        SoundMgr.Instance.playSound(TowerUpgrade, 100);
      }
      else
      {
        SoundMgr.Instance.playSound(GameMgr.GetErrorSnd(), 1000);
      }
    }

    /// <summary>
    /// Marks the tower's cells occupied. unregisterTower sets the same cells back to free.
    /// </summary>
    internal void registerTower(Tower tower)
    {
      List<NavGridCell> cells = tower.getCells();
      int size = cells.Count;
      for (int i = 0; i < size; i++)
      {
        NavGridCell cell = cells[i];
        int row = cell.getRow();
        int col = cell.getColumn();
        int index = (row * mapRef_.getBufferedColumns()) + col;
        towerGrid_[index] = true;
      }
    }

    internal void unregisterTower(Tower tower)
    {
      List<NavGridCell> cells = tower.getCells();
      int size = cells.Count;
      for (int i = 0; i < size; i++)
      {
        NavGridCell cell = cells[i];
        int row = cell.getRow();
        int col = cell.getColumn();
        int index = (row * mapRef_.getBufferedColumns()) + col;
        towerGrid_[index] = false;
      }
    }

    internal bool canBuildOnCell(NavGridCell cell)
    {
      int row = cell.getRow();
      int col = cell.getColumn();
      int index = (row * mapRef_.getBufferedColumns()) + col;
      bool occupied = towerGrid_[index];
      return !occupied;
    }

    /// <summary>
    /// Returns true at the first occupied cell the shape covers, and false when it covers no cells.
    /// </summary>
    public bool collidesWithTower(CollisionShape shape)
    {
      bool occupied = false;
      List<NavGridCell> cells = gridRef_.getCellsInShape(shape);
      int size = cells.Count;
      for (int i = 0; i < size; i++)
      {
        NavGridCell cell = cells[i];
        int row = cell.getRow();
        int col = cell.getColumn();
        int index = (row * mapRef_.getBufferedColumns()) + col;
        occupied = towerGrid_[index];
        if (occupied)
        {
          break;
        }
      }
      return occupied;
    }

    public int getTowersBuilt()
    {
      return towersBuilt_;
    }

    /// <summary>
    /// Highest attack-speed multiplier among towers with stats, never below 1.0. With no towers it
    /// returns 1.0.
    /// </summary>
    public float getMaxTowerSpeedBonus()
    {
      float bonus = 1.0f;
      foreach (Tower tower in towers_)
      {
        if (tower.statObj_ != null)
        {
          float atkSpdMult = tower.statObj_.getValue(StatType.ATK_SPD, 1.0f);
          bonus = Mathf.Max(bonus, atkSpdMult);
        }
      }
      return bonus;
    }

    /// <summary>
    /// currTime_ advances even while paused, so the refund windows keep counting down. size is read
    /// before any removal, and the loops over towers_ rely on it.
    /// </summary>
    public void update(float elapsedTime)
    {
      currTime_ += elapsedTime;

      int size = towers_.Count;
      if (getState() == ActionState.STARTED)
      {
        for (int i = 0; i < size; ++i)
        {
          Tower tower = towers_[i];
          tower.update(elapsedTime);
        }
        if (towerBuilder_ != null)
        {
          towerBuilder_.update(elapsedTime);
        }
      }

      // Update in pause as long as map allows upgrades
      if (mapRef_.canUpgrade())
      {
        for (int i = 0; i < size; ++i)
        {
          Tower tower = towers_[i];
          tower.updateUpgradeStatus(gameRef_, elapsedTime);
        }
      }

      // Destroyed spell-group towers are counted separately. Paths are recomputed only if at least
      // one destroyed tower is not a spell.
      int sizeRemoved = 0;
      size = towerDeathRow_.Count;
      for (int i = 0; i < size; i++)
      {
        Tower tower = towerDeathRow_[i];
        TowerType type = tower.getTowerType();
        TowerTypeGroup group = type.getGroup();
        if (group == TowerTypeGroup.SPELL)
        {
          sizeRemoved++;
        }
        int index = towers_.IndexOf(tower);
        towers_.RemoveAtWithLastSwap(index);
        tower.free();
      }
      towerDeathRow_.Clear();

      if (size > sizeRemoved)
      {
        mapRef_.updatePaths();
      }
    }

    /// <summary>
    /// Passing the current id to clearTowerBuilder always matches, so any open selector is
    /// cancelled and its cancel callback runs before the towers are freed.
    /// </summary>
    public override void free()
    {
      base.free();

      clearTowerBuilder(towerBuilderId_);

      ListUtil.ClearAndFree(towers_);
      ListUtil.ClearAndFree(towerDeathRow_);

      gridRef_ = null;
      mapRef_ = null;
      gameRef_ = null;
    }

    private Game gameRef_;
    private GameMap mapRef_;
    internal NavGrid gridRef_;
    internal NavGrid previewGridRef_;
    /// <summary>
    /// True means a tower, goal or link cell occupies that cell.
    /// </summary>
    private List<bool> towerGrid_;

    private List<Tower> towers_ = new List<Tower>();
    /// <summary>
    /// Towers queued by destroyTower and removed at the end of the next update.
    /// </summary>
    private List<Tower> towerDeathRow_ = new List<Tower>();
    /// <summary>
    /// Counts built and sold towers through the builder paths. Destroyed and unsellable towers do
    /// not change it.
    /// </summary>
    private int towersBuilt_;

    /// <summary>
    /// Identifies the open selector. It is null when none is open.
    /// </summary>
    private TowerBuilderId towerBuilderId_;
    private ISelector towerBuilder_;
    private Action towerBuilderCloseCB_;
    private Action towerBuilderCancelCB_;
    private Action<Vector2, TowerType, uint> towerBuilderBuildCB_;

    /// <summary>
    /// Seconds of update time summed since construction, compared against the spawn start time for
    /// refunds.
    /// </summary>
    internal float currTime_;
  }
}
