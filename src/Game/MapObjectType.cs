/*
 * Declares the catalogue of placeable map object kinds as CustomEnum values, each pairing three
 * flags (unique, tangeable, load on start) with a MapObjectConfiguration that carries its
 * behavior. The instance methods forward shape, cursor, overlay and icon requests to that
 * configuration. The static graphic fields are set by initializers, which C# runs in textual order
 * before the static constructor body, so the constructor can use them to build every value. Towers
 * use MapObjectConfigurationTower, and the sector types, OBSTACLE, OBSTACLE_NO_NAME and
 * BORDER_OBSTACLE_AREA use MapObjectConfigurationArea.
 */
using Collision;
using Gfx;
using Math;
using Nav;
using UnityEngine;
using Util;

namespace Game
{
  public class MapObjectType : CustomEnum<MapObjectType>
  {
    internal bool unique_;
    internal bool tangeable_;
    internal bool loadOnStart_;
    /// <summary>
    /// Must be non-null before any forwarding method below is called, since none of them checks it.
    /// </summary>
    internal MapObjectConfiguration configuration_;

    /// <summary>
    /// With a null name nothing is assigned, which leaves false flags and a null configuration.
    /// </summary>
    public MapObjectType(string name, bool unique, bool tangeable, bool loadOnStart, MapObjectConfiguration configuration)
      : base(name)
    {
      if (null != name)
      {
        unique_ = unique;
        tangeable_ = tangeable;
        configuration_ = configuration;
        loadOnStart_ = loadOnStart;
      }
    }

    public MapObjectConfiguration getConfiguration()
    {
      return configuration_;
    }

    /// <summary>
    /// Shorthand for the configuration's own type; this is SINGLE for towers and spawn points.
    /// </summary>
    public MapObjectConfigurationType getConfigurationType()
    {
      return configuration_.getType();
    }

    /// <summary>
    /// Pure forwarding: the shape depends only on the configuration, buildData and the grid given.
    /// </summary>
    public CollisionShape getShape(string buildData, NavGrid gridRef)
    {
      CollisionShape shape = configuration_.getShape(buildData, gridRef);
      return shape;
    }

    public Graphic getCursorGfx(Vector2 pos)
    {
      Graphic gfx = configuration_.getCursorGraphic(pos);
      return gfx;
    }

    public Graphic getOverlayGfx(string buildData)
    {
      Graphic gfx = configuration_.getOverlayGraphic(buildData);
      return gfx;
    }

    public Graphic getIconGraphic()
    {
      Graphic gfx = configuration_.getIconGraphic();
      return gfx;
    }

    /// <summary>
    /// BASE is the only value built with unique set.
    /// </summary>
    public bool isUnique()
    {
      return unique_;
    }

    /// <summary>
    /// Read by MapObjectConfigurationSpawnPoint.configure to choose its graphic's last argument.
    /// </summary>
    public bool isTangeable()
    {
      return tangeable_;
    }

    /// <summary>
    /// All values stay null until the static constructor below assigns them.
    /// </summary>
    public static readonly MapObjectType BORDER_OBSTACLE;
    public static readonly MapObjectType BORDER_OBSTACLE_AREA;
    public static readonly MapObjectType BASE;
    public static readonly MapObjectType SPAWNING_POSITION;
    public static readonly MapObjectType POINT_OF_INTEREST;
    public static readonly MapObjectType PORTAL;
    public static readonly MapObjectType DECOY;
    public static readonly MapObjectType OBSTACLE;
    public static readonly MapObjectType OBSTACLE_NO_NAME;
    public static readonly MapObjectType FAST_AREA;
    public static readonly MapObjectType SLOW_AREA;
    public static readonly MapObjectType DEF_AREA;
    public static readonly MapObjectType WEAK_AREA;
    public static readonly MapObjectType DMG_AREA;
    public static readonly MapObjectType NULL_AREA;
    public static readonly MapObjectType RNG_AREA;
    public static readonly MapObjectType BLINK_TOWER;
    public static readonly MapObjectType BOOST_TOWER;
    public static readonly MapObjectType STORM_TOWER;
    public static readonly MapObjectType STUN_TOWER;
    public static readonly MapObjectType KNOCKBACK_TOWER;
    public static readonly MapObjectType TELEPORT_TOWER;
    public static readonly MapObjectType POISON_TOWER;
    public static readonly MapObjectType DRAIN_TOWER;
    public static readonly MapObjectType PLAGUE_TOWER;
    public static readonly MapObjectType ERADIATE_TOWER;
    public static readonly MapObjectType CHAIN_TOWER;
    public static readonly MapObjectType BEAM_TOWER;
    public static readonly MapObjectType MULTI_TOWER;
    public static readonly MapObjectType PULSE_TOWER;
    public static readonly MapObjectType MOLTEN_TOWER;
    public static readonly MapObjectType CLUSTER_TOWER;
    public static readonly MapObjectType EXPLOSIVE_TOWER;
    public static readonly MapObjectType SNIPE_TOWER;
    public static readonly MapObjectType TRAP_TOWER;
    public static readonly MapObjectType SHOCK_TOWER;
    public static readonly MapObjectType CALTROP_TOWER;
    public static readonly MapObjectType BERSERKER_TOWER;
    public static readonly MapObjectType MINE_TOWER;

    /// <summary>
    /// Rounded up to a whole number, so 12.5 becomes 13. It is declared before BORDER_OBSTACLE_GFX
    /// because initializers run top to bottom; if it were placed after, it would still read 0
    /// there.
    /// </summary>
    private static readonly int HALF_GRID_CELL_SIZE = Mathf.CeilToInt(Game.HALF_GRID_CELL_SIZE);
    /// <summary>
    /// Only BORDER_OBSTACLE uses this graphic.
    /// </summary>
    private static readonly Graphic BORDER_OBSTACLE_GFX = new VectorArt(
      -HALF_GRID_CELL_SIZE, HALF_GRID_CELL_SIZE, -HALF_GRID_CELL_SIZE, Game.HALF_GRID_CELL_SIZE,
      ColorUtil.CLEAR,
      0f,
      ColorUtil.VERY_DARK_GREY);

    /// <summary>
    /// Only POINT_OF_INTEREST uses this graphic.
    /// </summary>
    private static readonly Graphic POINT_GFX = new VectorArt(
     Vector2Util.ZERO,
     7f,
     ColorUtil.RED,
     1f,
     ColorUtil.CreateColor(ColorUtil.RED, 0.65f));

    /// <summary>
    /// Runs once, before the first access to any static member, and creates every value.
    /// </summary>
    static MapObjectType()
    {
      // Single-cell, tangeable and not unique; the 1000f pair matches the one used by the obstacle
      // areas.
      BORDER_OBSTACLE = new MapObjectType("BorderObstacle", false, true, false, new MapObjectConfigurationSingle(BORDER_OBSTACLE_GFX,
       NavGridCellObjectAreaType.ONE_BY_ONE, 1000f, 1000f, true));
      BORDER_OBSTACLE_AREA = new MapObjectType("BorderObstacleArea", false, true, false, new MapObjectConfigurationArea(
        ColorUtil.VERY_DARK_GREY, string.Empty, 1000f, 1000f));
      // The only unique type; its footprint comes from Base.BASE_GRID_OBJECT_AREA rather than a
      // fixed cell count.
      BASE = new MapObjectType("Base", true, true, false, new MapObjectConfigurationSingle(Graphic.DEFAULT_GFX,
        Base.BASE_GRID_OBJECT_AREA, 100f, 100f));
      // Tangeable, so its spawn point configuration passes 0 as the graphic's last argument.
      SPAWNING_POSITION = new MapObjectType("SpawningPosition", false, true, false, new MapObjectConfigurationSpawnPoint());
      // Not tangeable, and uses the ZERO area type instead of a cell count.
      POINT_OF_INTEREST = new MapObjectType("PointOfInterest", false, false, false, new MapObjectConfigurationSingle(POINT_GFX,
        NavGridCellObjectAreaType.ZERO, 0f, 1f));
      PORTAL = new MapObjectType("Portal", false, true, false, new MapObjectConfigurationPortal());
      DECOY = new MapObjectType("Decoy", false, true, false, new MapObjectConfigurationDecoy());
      // OBSTACLE and OBSTACLE_NO_NAME differ only in their label ("Dead" or empty) and in the
      // boolean before the null alterer.
      OBSTACLE = new MapObjectType("Obstacle", false, false, false, new MapObjectConfigurationArea(ColorUtil.VERY_DARK_GREY,
        "Dead", 1000f, 1000f, 1f, 1f, true, null));
      OBSTACLE_NO_NAME = new MapObjectType("ObstacleNoName", false, false, false, new MapObjectConfigurationArea(ColorUtil.VERY_DARK_GREY,
        string.Empty, 1000f, 1000f, 1f, 1f, false, null));
      // FAST_AREA and SLOW_AREA mirror each other: FAST passes 1/1.5 (about 0.667) to the area and
      // 1.5 to the ATK_SPD modifier, and SLOW swaps the two. Both, like DMG_AREA and RNG_AREA,
      // alter Team.ALLY.
      FAST_AREA = new MapObjectType("FastArea", false, false, false, new MapObjectConfigurationArea(ColorUtil.RED,
        "Spd Up", 0f, 1f / 1.5f, 1f, 0.05f, false,
        new StatAlterer(CollisionPoint.ZERO, Team.ALLY.flag_, false, new StatAlteration[]{
        new StatAlteration(StatType.ATK_SPD, new StatModifier(StatModifier.DEFAULT_MOD, 1.5f))
      }), "Accelerates glitches and tower programs in sector"));
      SLOW_AREA = new MapObjectType("SlowArea", false, false, false, new MapObjectConfigurationArea(ColorUtil.CYAN,
        "Spd Down", 0f, 1.5f, 1f, 0.05f, false,
        new StatAlterer(CollisionPoint.ZERO, Team.ALLY.flag_, false, new StatAlteration[]{
        new StatAlteration(StatType.ATK_SPD, new StatModifier(StatModifier.DEFAULT_MOD, 1f / 1.5f))
      }), "Decelerates glitches and tower programs in sector"));
      // DEF_AREA and WEAK_AREA mirror each other: DEF pairs modifier 1 with area factor 0.8, and
      // WEAK pairs modifier -1 with 1.25, the reciprocal of 0.8. These two and NULL_AREA alter
      // Team.ENEMY.
      DEF_AREA = new MapObjectType("DefArea", false, false, false, new MapObjectConfigurationArea(ColorUtil.YELLOW,
        "Def Up", 0f, 1f, 0.8f, 0.05f, false,
        new StatAlterer(CollisionPoint.ZERO, Team.ENEMY.flag_, false, new StatAlteration[]{
        new StatAlteration(StatType.DEF, new StatModifier(1f, StatModifier.DEFAULT_MUL))
      }), "Augments glitches' defenses in sector"));
      WEAK_AREA = new MapObjectType("WeakArea", false, false, false, new MapObjectConfigurationArea(ColorUtil.GREEN,
        "Def Down", 0f, 1f, 1.25f, 0.05f, false,
        new StatAlterer(CollisionPoint.ZERO, Team.ENEMY.flag_, false, new StatAlteration[]{
        new StatAlteration(StatType.DEF, new StatModifier(-1f, StatModifier.DEFAULT_MUL))
      }), "Reduces glitches' defenses in sector"));
      DMG_AREA = new MapObjectType("DmgArea", false, false, false, new MapObjectConfigurationArea(ColorUtil.WHITE,
        "Dmg Up", 0f, 1f, 1f, 0.05f, false,
        new StatAlterer(CollisionPoint.ZERO, Team.ALLY.flag_, false, new StatAlteration[]{
        new StatAlteration(StatType.DMG, new StatModifier(0f, 1.5f))
      }), "Augments tower programs' damage in sector"));
      // The only sector with two alterations, and the only one passing 0.5 rather than 0.05 in
      // that position.
      NULL_AREA = new MapObjectType("NullArea", false, false, false, new MapObjectConfigurationArea(ColorUtil.BLACK,
        "Null", 0f, 1f, 0.8f, 0.5f, false,
        new StatAlterer(CollisionPoint.ZERO, Team.ENEMY.flag_, false, new StatAlteration[]{
        new StatAlteration(StatType.RES, new StatModifier(1f, StatModifier.DEFAULT_MUL)),
        new StatAlteration(StatType.HP_REGEN, new StatModifier(0f, 0f))
      }), "Glitches receive no damage while in sector"));
      RNG_AREA = new MapObjectType("RngArea", false, false, false, new MapObjectConfigurationArea(ColorUtil.MAGENTA,
        "Rng Up", 0f, 1f, 1f, 0.05f, false,
        new StatAlterer(CollisionPoint.ZERO, Team.ALLY.flag_, false, new StatAlteration[]{
        new StatAlteration(StatType.RNG, new StatModifier(0f, 1.67f))
      }), "Increase tower programs' range in sector"));
      // Tower types are the only ones with loadOnStart set; all of them are tangeable and not
      // unique.
      BLINK_TOWER = new MapObjectType("BlinkTower", false, true, true, new MapObjectConfigurationTower(TowerType.BLINK_TOWER));
      BOOST_TOWER = new MapObjectType("BoostTower", false, true, true, new MapObjectConfigurationTower(TowerType.BOOST_TOWER));
      STORM_TOWER = new MapObjectType("StormTower", false, true, true, new MapObjectConfigurationTower(TowerType.STORM_TOWER));
      STUN_TOWER = new MapObjectType("StunTower", false, true, true, new MapObjectConfigurationTower(TowerType.STUN_TOWER));
      KNOCKBACK_TOWER = new MapObjectType("KnockbackTower", false, true, true, new MapObjectConfigurationTower(TowerType.KNOCKBACK_TOWER));
      TELEPORT_TOWER = new MapObjectType("TeleportTower", false, true, true, new MapObjectConfigurationTower(TowerType.TELEPORT_TOWER));
      POISON_TOWER = new MapObjectType("PoisonTower", false, true, true, new MapObjectConfigurationTower(TowerType.POISON_TOWER));
      DRAIN_TOWER = new MapObjectType("DrainTower", false, true, true, new MapObjectConfigurationTower(TowerType.DRAIN_TOWER));
      PLAGUE_TOWER = new MapObjectType("PlagueTower", false, true, true, new MapObjectConfigurationTower(TowerType.PLAGUE_TOWER));
      ERADIATE_TOWER = new MapObjectType("RadiateTower", false, true, true, new MapObjectConfigurationTower(TowerType.ERADIATE_TOWER));
      CHAIN_TOWER = new MapObjectType("ChainTower", false, true, true, new MapObjectConfigurationTower(TowerType.CHAIN_TOWER));
      BEAM_TOWER = new MapObjectType("BeamTower", false, true, true, new MapObjectConfigurationTower(TowerType.BEAM_TOWER));
      MULTI_TOWER = new MapObjectType("MultiTower", false, true, true, new MapObjectConfigurationTower(TowerType.MULTI_TOWER));
      PULSE_TOWER = new MapObjectType("PulseTower", false, true, true, new MapObjectConfigurationTower(TowerType.PULSE_TOWER));
      MOLTEN_TOWER = new MapObjectType("MoltenTower", false, true, true, new MapObjectConfigurationTower(TowerType.MOLTEN_TOWER));
      CLUSTER_TOWER = new MapObjectType("ClusterTower", false, true, true, new MapObjectConfigurationTower(TowerType.CLUSTER_TOWER));
      EXPLOSIVE_TOWER = new MapObjectType("ExplosiveTower", false, true, true, new MapObjectConfigurationTower(TowerType.EXPLOSIVE_TOWER));
      SNIPE_TOWER = new MapObjectType("SnipeTower", false, true, true, new MapObjectConfigurationTower(TowerType.SNIPE_TOWER));
      // The last five towers use a one-by-one footprint instead of the two-by-two default.
      TRAP_TOWER = new MapObjectType("TrapTower", false, true, true, new MapObjectConfigurationTower(TowerType.TRAP_TOWER,
        NavGridCellObjectAreaType.ONE_BY_ONE));
      SHOCK_TOWER = new MapObjectType("ShockTower", false, true, true, new MapObjectConfigurationTower(TowerType.SHOCK_TOWER,
        NavGridCellObjectAreaType.ONE_BY_ONE));
      CALTROP_TOWER = new MapObjectType("CaltropTower", false, true, true, new MapObjectConfigurationTower(TowerType.CALTROP_TOWER,
        NavGridCellObjectAreaType.ONE_BY_ONE));
      BERSERKER_TOWER = new MapObjectType("BerserkerTower", false, true, true, new MapObjectConfigurationTower(TowerType.BERSERKER_TOWER,
        NavGridCellObjectAreaType.ONE_BY_ONE));
      MINE_TOWER = new MapObjectType("MineTower", false, true, true, new MapObjectConfigurationTower(TowerType.MINE_TOWER,
       NavGridCellObjectAreaType.ONE_BY_ONE));
    }
  }
}
