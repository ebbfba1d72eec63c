/*
 * Loads a map's text resource and unpacks it into per-type lists of decals, doodads and map object
 * strings, plus wave entries, triggers and numeric settings. It then answers questions about the
 * map, such as its cost, its creature mix, preview stats and an approximate top score. The
 * constructor does all the parsing: it splits the text into six newline-separated sections and
 * decodes each one with its own single-character markers. For a preview it skips waves, triggers
 * and settings. The query methods only read the parsed fields, except randomizeTypes, which
 * rewrites wave creature types in place; Clone reloads the resource and then copies fields over.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Game
{
  public class MapData : System.ICloneable
  {
    /// <summary>
    /// Fallback settings the constructor uses when the settings section is empty or the map is
    /// loaded for preview; the trophy scores then become 0 and the grid size comes from the Game
    /// defaults.
    /// </summary>
    public static readonly uint   DEFAULT_START_MINERALS   = 15;
    public static readonly bool   DEFAULT_CAN_BUILD_WORKERS = true;
    public static readonly bool   DEFAULT_CAN_SPAWN_ENERGY = true;
    public static readonly bool   DEFAULT_CAN_UPGRADE      = true;
    public static readonly int    DEFAULT_NUMBER_TOWERS    = 6;
    public static readonly int    DEFAULT_START_WORKERS    = 3;
    public static readonly string MAP_TYPE                 = "Map";
    public static readonly string MAP_FILE_EXTENSION       = "tdm";
    /// <summary>
    /// Single-character markers of the map text format. The parser cuts off the type name with
    /// Substring(typeEndPos + 1), so a type-end marker must stay exactly one character long.
    /// </summary>
    public static readonly string ENV_TYPE_END             = "α";
    public static readonly string[] TILE_TYPE_END          = { "ß" };
    public static readonly string[] IMG_ID_END             = { "π" };
    public static readonly string[] INFO_SEPERATOR         = { "," };
    public static readonly string[] CELL_INFO_SEPERATOR    = { ";" };
    public static readonly string[] ENV_TYPE_SEPERATOR     = { "Ω" };
    public static readonly string[] TILE_TYPE_SEPERATOR    = { "Φ" };
    public static readonly string[] IMG_ID_SEPERATOR       = { "∞" };

    /// <summary>
    /// Top-level split. The text must hold at least six newline-separated sections in the order
    /// decals, doodads, map objects, waves, triggers, settings, or the constructor throws on the
    /// missing index.
    /// </summary>
    public static readonly string[] SECTION_SEPERATOR = { "\n" };

    /// <summary>
    /// Decals, map objects and doodads reuse the same three markers at the same nesting levels.
    /// This sharing works because each section is split on its own after the newline split.
    /// </summary>
    public static readonly string DECAL_TYPE_END        = ENV_TYPE_END;
    public static readonly string[] DECAL_TYPE_SEPERATOR  = ENV_TYPE_SEPERATOR;
    public static readonly string[] DECAL_PARAM_SEPERATOR = TILE_TYPE_END;
    public static readonly string[] DECAL_SEPERATOR     = TILE_TYPE_SEPERATOR;

    public static readonly string MAP_OBJECT_TYPE_END          = ENV_TYPE_END;
    public static readonly string[] MAP_OBJECT_TYPE_SEPERATOR    = ENV_TYPE_SEPERATOR;
    public static readonly string[] MAP_OBJECT_PARAM_SEPERATOR = TILE_TYPE_END;
    public static readonly string[] MAP_OBJECT_SEPERATOR       = TILE_TYPE_SEPERATOR;

    public static readonly string DOODAD_TYPE_END        = ENV_TYPE_END;
    public static readonly string[] DOODAD_TYPE_SEPERATOR  = ENV_TYPE_SEPERATOR;
    public static readonly string[] DOODAD_PARAM_SEPERATOR = TILE_TYPE_END;
    public static readonly string[] DOODAD_SEPERATOR     = TILE_TYPE_SEPERATOR;

    /// <summary>
    /// Wave entries, triggers and setting values are each flat lists, separated by the same marker
    /// that separates entries within a decal type.
    /// </summary>
    public static readonly string[] WAVE_INFO_SEPERATOR   = TILE_TYPE_SEPERATOR;
    public static readonly string[] TRIGGER_SEPERATOR = TILE_TYPE_SEPERATOR;
    public static readonly string[] SETTINGS_SEPERATOR = TILE_TYPE_SEPERATOR;
    /// <summary>
    /// Scratch lists shared by every instance and used only by getCreatureTypes, which empties them
    /// before returning.
    /// </summary>
    private static readonly List<CreatureType> MinionTypes = new List<CreatureType>();
    private static readonly List<CreatureType> LeaderTypes = new List<CreatureType>();
    private static readonly List<CreatureType> BossTypes = new List<CreatureType>();
    /// <summary>
    /// Raw text of the resource as loaded, carried over by Clone.
    /// </summary>
    internal string data_;

    private MapId mapId_ = new MapId();
    private string name_;
    /// <summary>
    /// The outer lists are indexed by the val_ of the matching enum value, as the parser does with
    /// decalType.val_ and the like, so each needs one inner list per value. For a decal type the
    /// three inner lists run in parallel: entry k has its position, angle and index at position k
    /// in each.
    /// </summary>
    internal List<List<Vector2>> decalPositions_ = ListUtil.Create<List<Vector2>>(CustomEnum<DecalType>.SIZE.val_);
    internal List<List<float>> decalAngles_ = ListUtil.Create<List<float>>(CustomEnum<DecalType>.SIZE.val_);
    internal List<List<int>> decalIndices_ = ListUtil.Create<List<int>>(CustomEnum<DecalType>.SIZE.val_);
    internal List<List<Vector2>> doodadPositions_ = ListUtil.Create<List<Vector2>>(CustomEnum<DoodadType>.SIZE.val_);
    internal List<List<int>> doodadIndices_ = ListUtil.Create<List<int>>(CustomEnum<DoodadType>.SIZE.val_);
    /// <summary>
    /// Map object entries are kept as the raw strings found between separators, one per entry, in
    /// file order.
    /// </summary>
    internal List<List<string>> mapObjDatas_ = ListUtil.Create<List<string>>(CustomEnum<MapObjectType>.SIZE.val_);
    internal List<List<int>> mapObjIndices_ = ListUtil.Create<List<int>>(CustomEnum<MapObjectType>.SIZE.val_);
    internal List<WaveInfo> waveInfos_ = new List<WaveInfo>();
    internal List<Trigger> triggers_ = new List<Trigger>();
    /// <summary>
    /// Values from the settings section; when that section is absent, or the map is loaded for
    /// preview, these hold the defaults above.
    /// </summary>
    internal uint startMinerals_;
    internal int startWorkers_;
    internal bool canBuildWorkers_;
    internal bool canSpawnsEnergy_;
    internal bool canUpgrade_;
    internal int numbTowers_;
    internal int firstTrophy_;
    internal int secondTrophy_;
    internal int thirdTrophy_;
    internal int columns_;
    internal int rows_;

    public MapData(string mapName) : this(mapName, false) { }
    /// <summary>
    /// With forPreview true, only decals, doodads and map objects are read. Waves and triggers stay
    /// empty and settings take their defaults, so hasBoss then reports false and getApproxMaxScore
    /// throws on the empty list.
    /// </summary>
    public MapData(string mapName, bool forPreview)
    {
      name_ = mapName;
      // The map name doubles as the resource path under Maps. Resources.Load returns null for an
      // unknown name, which makes reading .text throw.
      data_ = Resources.Load<TextAsset>("Maps/" + mapName).text;
      string[] segments = data_.Split(SECTION_SEPERATOR, StringSplitOptions.None);
      string decalString = segments[0];
      string doodadString = segments[1];
      string mapObjString = segments[2];
      string waveString = segments[3];
      string triggersString = segments[4];
      string settingsString = segments[5];

      // decals
      if (decalString != string.Empty)
      {
        // Layout: type chunks split by the type separator. In a chunk the type name runs up to the
        // type-end marker, followed by entries split by DECAL_SEPERATOR; each entry holds
        // position, angle and index split by DECAL_PARAM_SEPERATOR. A chunk without the type-end
        // marker gives IndexOf -1, which makes Substring throw.
        string[] decalTypesStrings = decalString.Split(DECAL_TYPE_SEPERATOR, StringSplitOptions.None);
        for (int i=0, iend = decalTypesStrings.Length; i<iend; i++)
        {
          string decalTypeString = decalTypesStrings[i];
          int typeEndPos = decalTypeString.IndexOf(DECAL_TYPE_END);
          string decalTypeValue = decalTypeString.Substring(0, typeEndPos);
          string positionsStrings = decalTypeString.Substring(typeEndPos + 1);
          DecalType decalType = DecalType.Parse(decalTypeValue);
          // Entries are appended to the lists of their type, so a type name that appears in two
          // chunks has its entries merged in file order.
          List<float> angles = decalAngles_[decalType.val_];
          List<Vector2> positions = decalPositions_[decalType.val_];
          List<int> indices = decalIndices_[decalType.val_];

          string[] positionStrings = positionsStrings.Split(DECAL_SEPERATOR, StringSplitOptions.None);
          for (int j = 0, jend = positionStrings.Length; j < jend; j++)
          {
            string positionString = positionStrings[j];
            // Each entry needs all three parts: fewer makes the index read throw, and extra parts
            // are ignored.
            string[] positionSegs = positionString.Split(DECAL_PARAM_SEPERATOR, StringSplitOptions.None);
            string position = positionSegs[0];
            string angle = positionSegs[1];
            string idStr = positionSegs[2];
            Vector2 unpackedPosition = Math.Vector2Util.FromString(position);
            float radAngle = float.Parse(angle);
            int index = int.Parse(idStr);
            positions.Add(unpackedPosition);
            angles.Add(radAngle);
            indices.Add(index);
          }
        }
      }

      // doodads
      if (doodadString != string.Empty)
      {
        // Same layout as decals, except that each entry holds only a position and an index.
        string[] doodadTypesStrings = doodadString.Split(DOODAD_TYPE_SEPERATOR, StringSplitOptions.None);
        for (int i = 0, iend = doodadTypesStrings.Length; i < iend; i++)
        {
          string doodadTypeString = doodadTypesStrings[i];
          int typeEndPos = doodadTypeString.IndexOf(DOODAD_TYPE_END);
          string doodadTypeValue = doodadTypeString.Substring(0, typeEndPos);
          string positionsStrings = doodadTypeString.Substring(typeEndPos + 1);
          DoodadType doodadType = DoodadType.Parse(doodadTypeValue);
          List<Vector2> positions = doodadPositions_[doodadType.val_];
          List<int> indices = doodadIndices_[doodadType.val_];

          string[] positionStrings = positionsStrings.Split(DOODAD_SEPERATOR, StringSplitOptions.None);
          for (int j = 0, jend = positionStrings.Length; j < jend; j++)
          {
            string positionString = positionStrings[j];
            string[] positionSegs = positionString.Split(DOODAD_PARAM_SEPERATOR, StringSplitOptions.None);
            string position = positionSegs[0];
            string idStr = positionSegs[1];
            Vector2 unpackedPosition = Math.Vector2Util.FromString(position);
            int index = int.Parse(idStr);
            positions.Add(unpackedPosition);
            indices.Add(index);
          }
        }
      }

      // mapobjects
      if (mapObjString != string.Empty)
      {
        // Same chunk layout again, but each entry is stored as its raw text with no further
        // splitting.
        string[] mapObjsTypesStrings = mapObjString.Split(MAP_OBJECT_TYPE_SEPERATOR, StringSplitOptions.None);
        for (int i = 0, iend = mapObjsTypesStrings.Length; i < iend; i++)
        {
          string mapObjTypeString = mapObjsTypesStrings[i];
          int typeEndPos = mapObjTypeString.IndexOf(MAP_OBJECT_TYPE_END);
          string mapObjTypeValue = mapObjTypeString.Substring(0, typeEndPos);
          string dataStrings = mapObjTypeString.Substring(typeEndPos + 1);
          MapObjectType mapObjType = MapObjectType.Parse(mapObjTypeValue);
          List<string> datas = mapObjDatas_[mapObjType.val_];
          List<int> indices = mapObjIndices_[mapObjType.val_];

          string[] dataStringArr = dataStrings.Split(MAP_OBJECT_SEPERATOR, StringSplitOptions.None);
          for (int j = 0, jend = dataStringArr.Length; j < jend; j++)
          {
            string dataString = dataStringArr[j];
            datas.Add(dataString);
          }
        }
      }

      // wave
      if (!forPreview && waveString != string.Empty && waveString != null)
      {
        string[] waveInfoDataStrs = waveString.Split(WAVE_INFO_SEPERATOR, StringSplitOptions.None);
        for (int i = 0, iend = waveInfoDataStrs.Length; i < iend; i++)
        {
          // Entries are stored in an XML-embeddable escaped form. Each is unescaped and wrapped in
          // angle brackets so WaveInfo.Parse receives a single element.
          string waveInfoStr = "<" + StringUtil.FromXmlEmbeddable(waveInfoDataStrs[i]) + ">";
          WaveInfo waveInfo = WaveInfo.Parse(waveInfoStr);
          waveInfos_.Add(waveInfo);
        }
      }
      // Runs for previews too, on an empty list. getApproxMaxScore takes the last entry as the
      // latest wave and counts changes in start time between neighbours, so it relies on the order
      // this sort produces.
      waveInfos_.Sort(WaveInfo.CompareWaveInfo);

      // triggers
      if (!forPreview && triggersString != string.Empty && triggersString != null)
      {
        string[] triggerStrs = triggersString.Split(TRIGGER_SEPERATOR, StringSplitOptions.None);
        for (int i=0, iend = triggerStrs.Length; i<iend; i++)
        {
          string triggerStr = triggerStrs[i];
          // Each trigger string names its own subclass; Trigger.Parse picks that subclass and
          // throws if none matches.
          Trigger trigger = Trigger.Parse(triggerStr);
          triggers_.Add(trigger);
        }
      }

      // settings
      if (!forPreview && settingsString != string.Empty && settingsString != null)
      {
        // Strictly positional: minerals, can build workers, can spawn energy, start workers, tower
        // count, can upgrade, three trophy scores, columns, rows. Fewer than eleven values throws,
        // and bool.Parse accepts only true or false, in any letter case.
        string[] vals = settingsString.Split(SETTINGS_SEPERATOR, StringSplitOptions.None);
        startMinerals_ = uint.Parse(vals[0]);
        canBuildWorkers_ = bool.Parse(vals[1]);
        canSpawnsEnergy_ = bool.Parse(vals[2]);
        startWorkers_ = int.Parse(vals[3]);
        numbTowers_ = int.Parse(vals[4]);
        canUpgrade_ = bool.Parse(vals[5]);
        firstTrophy_ = int.Parse(vals[6]);
        secondTrophy_ = int.Parse(vals[7]);
        thirdTrophy_ = int.Parse(vals[8]);
        columns_ = int.Parse(vals[9]);
        rows_ = int.Parse(vals[10]);
      }
      else
      {
        startMinerals_ = DEFAULT_START_MINERALS;
        canBuildWorkers_ = DEFAULT_CAN_BUILD_WORKERS;
        canSpawnsEnergy_ = DEFAULT_CAN_SPAWN_ENERGY;
        startWorkers_ = DEFAULT_START_WORKERS;
        numbTowers_ = DEFAULT_NUMBER_TOWERS;
        canUpgrade_ = DEFAULT_CAN_UPGRADE;
        firstTrophy_ = 0;
        secondTrophy_ = 0;
        thirdTrophy_ = 0;
        columns_ = Game.GRID_DEFAULT_COLS;
        rows_ = Game.GRID_DEFAULT_ROWS;
      }
    }

    public MapId getMapId()
    {
      // Returns a copy so callers cannot change this map's id; only the internal setters below
      // modify it.
      return mapId_.Clone() as MapId;
    }

    internal void setMapIndex(int index)
    {
      mapId_.setIndex(index);
    }

    public int getMapIndex()
    {
      return mapId_.getIndex();
    }

    internal void setMapType(MapType type)
    {
      mapId_.setMapType(type);
    }

    public MapType getMapType()
    {
      return mapId_.getMapType();
    }

    public bool canChooseTowers()
    {
      // Both conditions must hold, so a map with 5 towers returns false whatever the id allows.
      return (numbTowers_ >= 6 && mapId_.canChooseTowers());
    }

    public int getColumns()
    {
      return columns_;
    }

    public int getRows()
    {
      return rows_;
    }

    public uint getWifiCost()
    {
      // Checked first, so a finished map costs the retry price even if it is a tutorial or a
      // challenge. Any id that is not tutorial, normal or challenge falls through to the survival
      // cost.
      if (PlayerStats.Instance.hasFinishedMap(mapId_))
      {
        return GameMgr.GetRetryWifiCost();
      }
      else if (mapId_.isTutorial())
      {
        return GameMgr.GetTutorialWifiCost();
      }
      else if (mapId_.isNormal())
      {
        return GameMgr.GetDefaultWifiCost();
      }
      else if (mapId_.isChallenge())
      {
        return GameMgr.GetChallengeWifiCost();
      }
      else
      {
        return GameMgr.GetSurvivalWifiCost();
      }
    }

    public bool hasBoss()
    {
      // False for an empty wave list, which is always the case for previews.
      foreach (WaveInfo info in waveInfos_)
      {
        if (info.getCreatureType().getSubType() == CreatureSubType.BOSS)
        {
          return true;
        }
      }
      return false;
    }

    public List<CreatureType> getCreatureTypes()
    {
      // Builds a list without duplicates, grouped as minions, then leaders, then bosses. Each
      // group keeps the order in which its types first appear in the sorted waves; unlike the
      // getters below, it does not sort by val_. Types of any other sub type are left out.
      List<CreatureType> creatureTypes = new List<CreatureType>();

      for (int i = 0, iend = waveInfos_.Count; i < iend; i++)
      {
        WaveInfo waveInfo = waveInfos_[i];
        CreatureType type = waveInfo.getCreatureType();
        CreatureSubType subType = type.getSubType();

        if (subType == CreatureSubType.MINION)
        {
          int index = MinionTypes.IndexOf(type);
          if (index < 0)
          {
            MinionTypes.Add(type);
          }
        }
        else if (subType == CreatureSubType.LEADER)
        {
          int index = LeaderTypes.IndexOf(type);
          if (index < 0)
          {
            LeaderTypes.Add(type);
          }
        }
        else if (subType == CreatureSubType.BOSS)
        {
          int index = BossTypes.IndexOf(type);
          if (index < 0)
          {
            BossTypes.Add(type);
          }
        }
      }

      creatureTypes.AddRange(MinionTypes);
      creatureTypes.AddRange(LeaderTypes);
      creatureTypes.AddRange(BossTypes);

      // Emptied so the next call, on any instance, starts from nothing.
      MinionTypes.Clear();
      LeaderTypes.Clear();
      BossTypes.Clear();

      return creatureTypes;
    }

    public List<CreatureType> getMinionTypes()
    {
      // IndexOf keeps a type repeated across waves to one entry; the result is then ordered by
      // val_ ascending.
      List<CreatureType> types = new List<CreatureType>();

      for (int i = 0, iend = waveInfos_.Count; i < iend; i++)
      {
        WaveInfo waveInfo = waveInfos_[i];
        CreatureType type = waveInfo.getCreatureType();
        CreatureSubType subType = type.getSubType();

        if (subType == CreatureSubType.MINION)
        {
          int index = types.IndexOf(type);
          if (index < 0)
          {
            types.Add(type);
          }
        }
      }

      types.Sort(CompareCreatureTypes);
      return types;
    }

    public List<CreatureType> getLeaderTypes()
    {
      // Same as getMinionTypes, for leaders.
      List<CreatureType> types = new List<CreatureType>();

      for (int i = 0, iend = waveInfos_.Count; i < iend; i++)
      {
        WaveInfo waveInfo = waveInfos_[i];
        CreatureType type = waveInfo.getCreatureType();
        CreatureSubType subType = type.getSubType();

        if (subType == CreatureSubType.LEADER)
        {
          int index = types.IndexOf(type);
          if (index < 0)
          {
            types.Add(type);
          }
        }
      }

      types.Sort(CompareCreatureTypes);
      return types;
    }

    public List<CreatureType> getBossTypes()
    {
      // Same as getMinionTypes, for bosses.
      List<CreatureType> types = new List<CreatureType>();

      for (int i = 0, iend = waveInfos_.Count; i < iend; i++)
      {
        WaveInfo waveInfo = waveInfos_[i];
        CreatureType type = waveInfo.getCreatureType();
        CreatureSubType subType = type.getSubType();

        if (subType == CreatureSubType.BOSS)
        {
          int index = types.IndexOf(type);
          if (index < 0)
          {
            types.Add(type);
          }
        }
      }

      types.Sort(CompareCreatureTypes);
      return types;
    }

    private static int CompareCreatureTypes(CreatureType lhs, CreatureType rhs)
    {
      // Ascending by val_: val_ 3 against 7 gives -4, so the first one sorts earlier.
      return lhs.val_ - rhs.val_;
    }

    public string getName()
    {
      return name_;
    }

    public int getFirstTrophyScore()
    {
      return firstTrophy_;
    }

    public int getSecondTrophyScore()
    {
      return secondTrophy_;
    }

    public int getThirdTrophyScore()
    {
      return thirdTrophy_;
    }

    public int getApproxMaxScore()
    {

      // Throws on an empty wave list, as in preview mode. The last entry's start time is taken as
      // the end of the waves, which relies on the sort done at load.
      WaveInfo lastWaveInfo = waveInfos_[waveInfos_.Count - 1];
      float lastWaveTime = lastWaveInfo.getStartTime();
      int numWaveVars = 0;
      // Starts at -1 so the first entry always counts as a new wave, as long as no start time is
      // -1.
      float currStartTime = -1;

      int numInfos = waveInfos_.Count;
      uint numMinions = 0;
      uint numLeaders = 0;
      uint numBosses = 0;

      for (int i = 0; i < numInfos; i++)
      {
        WaveInfo waveInfo = waveInfos_[i];
        CreatureType type = waveInfo.getCreatureType();
        uint qty = waveInfo.getQty();
        float startTime = waveInfo.getStartTime();
        CreatureSubType subType = type.getSubType();

        // Counts runs of equal start times: starts 0, 0, 30, 60 give three waves.
        if (startTime != currStartTime)
        {
          currStartTime = startTime;
          numWaveVars++;
        }

        if (subType == CreatureSubType.MINION)
        {
          numMinions += qty;
        }
        else if (subType == CreatureSubType.LEADER)
        {
          numLeaders += qty;
        }
        else if (subType == CreatureSubType.BOSS)
        {
          numBosses += qty;
        }
      }

      // One cooldown is subtracted per counted wave. With starts 0, 0, 30, 60 and a COOLDOWN_TIME
      // of 10, this gives 60 - 3 × 10 = 30.
      float totalElapsedTime = lastWaveTime - (FastForwardButton.COOLDOWN_TIME * numWaveVars);

      int score = GameStats.GetScore(numMinions, numLeaders, numBosses, 0, totalElapsedTime);
      return score;
    }

    public List<Description> getPreviewCreatureDescriptions(CreatureType type)
    {
      List<Description> results = new List<Description>();
      // Ranges of hp and def over every wave entry of exactly this type. The minimums start at the
      // largest possible value so the first match replaces them.
      float minHp = float.MaxValue;
      float maxHp = 0;
      float minDef = int.MaxValue;
      float maxDef = 0;

      for (int i = 0, iend = waveInfos_.Count; i < iend; i++)
      {
        WaveInfo waveInfo = waveInfos_[i];
        CreatureType waveInfoType = waveInfo.getCreatureType();

        if (waveInfoType == type)
        {
          float hp = waveInfo.getHp();
          float def = waveInfo.getDef();
          if (minHp > hp)
          {
            minHp = hp;
          }
          if (maxHp < hp)
          {
            maxHp = hp;
          }
          if (minDef > def)
          {
            minDef = def;
          }
          if (maxDef < def)
          {
            maxDef = def;
          }
        }
      }

      string name = type.getDescName();
      Color color = type.getDescColor();
      Description nameDescription = new Description(DescriptionType.NAME, name, color);
      results.Add(nameDescription);

      string hpStr = minHp.ToString();
      // A single value when every entry agrees, otherwise a range such as "10 - 20".
      if (minHp != maxHp)
      {
        hpStr += " - " + maxHp.ToString();
      }
      Description hpDescription = new Description(DescriptionType.HP, hpStr);
      results.Add(hpDescription);

      string defStr = minDef.ToString();
      if (minDef != maxDef)
      {
        defStr += " - " + maxDef.ToString();
      }
      // The def line is dropped only when every matching entry has def 0.
      if (minDef != maxDef || maxDef != 0)
      {
        Description defDescription = new Description(DescriptionType.DEF, defStr);
        results.Add(defDescription);
      }

      string text = type.getDescription();
      // Types with empty description text get no description line.
      if (text != string.Empty)
      {
        Description descriptionDescription = new Description(DescriptionType.DESCRIPTION, text);
        results.Add(descriptionDescription);
      }

      return results;
    }

    internal void randomizeTypes()
    {
      // One randomizer per sub type. The CHANGE types of each sub type keep both their type and
      // their def.
      CreatureTypeRandomizer minionRand = new CreatureTypeRandomizer(CreatureSubType.MINION, 5);
      CreatureTypeRandomizer leaderRand = new CreatureTypeRandomizer(CreatureSubType.LEADER, 5);
      CreatureTypeRandomizer bossRand   = new CreatureTypeRandomizer(CreatureSubType.BOSS, 10);
      foreach (WaveInfo waveInfo in waveInfos_)
      {
        CreatureType type = waveInfo.getCreatureType();
        if (type.subType_ == CreatureSubType.MINION)
        {
          if (type != CreatureType.CHANGE)
          {
            waveInfo.setCreatureType(minionRand.getNextType());
            // def_ follows the new type, read back through type_ after the set: 1 for the slow
            // variant, 0 for anything else, replacing the loaded value.
            waveInfo.def_ = (waveInfo.type_ == CreatureType.SLOW ? 1 : 0);
          }
        }
        else if (type.subType_ == CreatureSubType.LEADER)
        {
          if (type != CreatureType.CHANGE_LEADER)
          {
            waveInfo.setCreatureType(leaderRand.getNextType());
            waveInfo.def_ = (waveInfo.type_ == CreatureType.SLOW_LEADER ? 1 : 0);
          }
        }
        else if (type.subType_ == CreatureSubType.BOSS)
        {
          if (type != CreatureType.CHANGE_BOSS)
          {
            waveInfo.setCreatureType(bossRand.getNextType());
            waveInfo.def_ = (waveInfo.type_ == CreatureType.SLOW_BOSS ? 1 : 0);
          }
        }
      }
    }

    /// <summary>
    /// The argument is used as a map name and loaded from resources, not parsed as map text; Parse
    /// below does the same.
    /// </summary>
    public static MapData FromString(string data)
    {
      MapData md = new MapData(data);
      return md;
    }

    public override string ToString()
    {
      return name_;
    }

    public object Clone()
    {
      // The constructor reloads and reparses the named resource in full before the initializer
      // overwrites each field. The decal, doodad and map object copies are new outer lists that
      // hold the same inner lists, so adding an entry to an inner list of the clone also changes
      // the original.
      return new MapData(name_)
      {
        mapId_  = mapId_.Clone() as MapId,
        data_ = data_,
        name_ = name_,
        decalPositions_ = new List<List<Vector2>>(decalPositions_),
        decalAngles_ = new List<List<float>>(decalAngles_),
        decalIndices_ = new List<List<int>>(decalIndices_),
        doodadPositions_ = new List<List<Vector2>>(doodadPositions_),
        doodadIndices_ = new List<List<int>>(doodadIndices_),
        mapObjDatas_ = new List<List<string>>(mapObjDatas_),
        mapObjIndices_ = new List<List<int>>(mapObjIndices_),
        waveInfos_ = ListUtil.Clone<WaveInfo>(waveInfos_) as List<WaveInfo>,
        triggers_ = ListUtil.Clone<Trigger>(triggers_) as List<Trigger>,
        startMinerals_ = startMinerals_,
        startWorkers_ = startWorkers_,
        canBuildWorkers_ = canBuildWorkers_,
        canSpawnsEnergy_ = canSpawnsEnergy_,
        canUpgrade_ = canUpgrade_,
        numbTowers_ = numbTowers_,
        firstTrophy_ = firstTrophy_,
        secondTrophy_ = secondTrophy_,
        thirdTrophy_ = thirdTrophy_,
        columns_ = columns_,
        rows_ = rows_,
      };
    }

    public static MapData Parse(string data)
    {
      // Same as FromString: the string is a map name.
      MapData md = new MapData(data);
      return md;
    }
  } //end MapData
}
