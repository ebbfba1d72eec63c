/*
 * Defines a fixed set of named ArrowTargetType values. Each value is built once as a static
 * readonly instance that carries its string, such as BASE with "Base", or the six numbered tower
 * buttons TOWER_BTN_1 to TOWER_BTN_6. The constructor is private, so these fields are the only
 * instances that can exist and values can be compared by reference.
 */
using UnityEngine;
using Util;

namespace Game
{
  public class ArrowTargetType : CustomEnum<ArrowTargetType>
  {
    /// <summary>
    /// Private so no code outside this class can create values; any new one must be declared as a
    /// field below.
    /// </summary>
    private ArrowTargetType(string name) : base(name) { }

    public static readonly ArrowTargetType BASE =           new ArrowTargetType("Base");
    public static readonly ArrowTargetType SHIELD =         new ArrowTargetType("Shield");
    public static readonly ArrowTargetType TOWER_BTN_1 =    new ArrowTargetType("TowerBtn1");
    public static readonly ArrowTargetType TOWER_BTN_2 =    new ArrowTargetType("TowerBtn2");
    public static readonly ArrowTargetType TOWER_BTN_3 =    new ArrowTargetType("TowerBtn3");
    public static readonly ArrowTargetType TOWER_BTN_4 =    new ArrowTargetType("TowerBtn4");
    public static readonly ArrowTargetType TOWER_BTN_5 =    new ArrowTargetType("TowerBtn5");
    public static readonly ArrowTargetType TOWER_BTN_6 =    new ArrowTargetType("TowerBtn6");
    public static readonly ArrowTargetType WORKER_BTN = new ArrowTargetType("WorkerBtn");
    public static readonly ArrowTargetType ENERGY =         new ArrowTargetType("Energy");
    public static readonly ArrowTargetType MINERAL_ICON =    new ArrowTargetType("MineralIcon");
    public static readonly ArrowTargetType MINERAL_TEXT =    new ArrowTargetType("MineralText");
    public static readonly ArrowTargetType ENERGY_ICON =    new ArrowTargetType("EnergyIcon");
    public static readonly ArrowTargetType ENERGY_TEXT =    new ArrowTargetType("EnergyText");
    public static readonly ArrowTargetType POINT_OF_INTEREST = new ArrowTargetType("PointOfInterest");
    public static readonly ArrowTargetType WAVE_BTN          = new ArrowTargetType("WaveBtn");
  }

}
