/*
 * Enumerates the kinds of game event as static instances, pairing each one with an event class and
 * a one-bit flag. Each constructor registers its class in a shared map, so GetType can turn any
 * event object back into its kind by exact runtime type. Fifteen kinds are bound to classes, and
 * NONE has no class.
 */
using System;
using System.Collections.Generic;
using Util;

namespace Game
{

  public class GameEventType : CustomEnum<GameEventType>
  {

    /// <summary>
    /// Declared before the instances on purpose: C# runs static initializers in textual order, so
    /// moving this below them would leave it null when their constructors call Add.
    /// </summary>
    private static readonly Dictionary<Type, GameEventType> TypeMap = new Dictionary<Type, GameEventType>();

    public static readonly GameEventType TOWER = new GameEventType("Tower", typeof(EventTower));
    public static readonly GameEventType TOWER_SELL = new GameEventType("TowerSell", typeof(EventTowerSell));
    public static readonly GameEventType TOWER_SELECT = new GameEventType("TowerSelect", typeof(EventTowerSelect));
    public static readonly GameEventType CREATURE_DEATH = new GameEventType("CreatureDeath", typeof(EventCreatureDeath));
    public static readonly GameEventType ENERGY_GATHER = new GameEventType("EnergyGather", typeof(EventEnergyGather));
    public static readonly GameEventType ENERGY_SPAWN = new GameEventType("EnergySpawn", typeof(EventEnergySpawn));
    public static readonly GameEventType GAME_START = new GameEventType("GameStart", typeof(EventGameStart));
    public static readonly GameEventType GAME_END = new GameEventType("GameEnd", typeof(EventGameEnd));
    public static readonly GameEventType SHIELD_DAMAGE = new GameEventType("ShieldDamage", typeof(EventShieldDamage));
    public static readonly GameEventType START_SPAWNING = new GameEventType("StartSpawning", typeof(EventStartSpawning));
    public static readonly GameEventType TIME = new GameEventType("Time", typeof(EventTime));
    public static readonly GameEventType WORKER_BUILD = new GameEventType("WorkerBuild", typeof(EventWorkerBuilt));
    public static readonly GameEventType WAVE_END = new GameEventType("WaveEnd", typeof(EventWaveEnd));
    public static readonly GameEventType WAVE_START = new GameEventType("WaveStart", typeof(EventWaveStart));
    public static readonly GameEventType WAVE_SKIP = new GameEventType("WaveSkip", typeof(EventWaveSkip));

    /// <summary>
    /// It has a null class, so it gets a flag but is never put in TypeMap and can't be returned by
    /// GetType.
    /// </summary>
    public static readonly GameEventType NONE = new GameEventType("None", null);

    public readonly uint flag_;
    private Type eventClass_;

    public GameEventType(string name, Type eventClass) : base(name){
      if(name != null){
        // This is a single bit at position val_. C# masks a uint shift count to its low five bits,
        // so flags stay distinct only while val_ is below 32.
        flag_ = 1u << val_;
        eventClass_ = eventClass;
        if(eventClass_ != null){
          // Dictionary.Add throws if two kinds name the same event class, so each class may be
          // bound to only one kind.
          TypeMap.Add(eventClass, this);
        }
      }
    }

    public Type getEventClass()
    {
      return eventClass_;
    }

    public static GameEventType GetType(GameEvent evnt)
    {
      // The lookup uses the exact runtime type, so an event of an unregistered class, including a
      // plain GameEvent or a further subclass, throws KeyNotFoundException. A null event throws
      // before the lookup.
      GameEventType type = TypeMap[evnt.GetType()];
      return type;
    }

  }

}
