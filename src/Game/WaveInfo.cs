/*
 * Holds one wave's schedule and spawns its creatures through SpawningMgr. Each update advances the
 * wave's own clock and creates every creature whose slot time has passed, until the quantity is
 * reached. It tracks the creatures it spawned or adopted and keeps a type list for waves whose
 * creatures can change type. A wave can be parsed from an XML element, or cloned with a shuffled
 * type list and no creatures.
 */
using System;
using System.Collections.Generic;
using Util;

namespace Game {

    public class WaveInfo : ICloneable {

        internal static readonly float PREVIEW_TIME = 20f;

        internal uint qty_;
        internal CreatureType type_;
        internal float hp_;
        internal float def_;
        internal float startTime_;
        internal float spawnTime_;         // time allotted to spawn qty_ of creatures
        /// <summary>
        /// The wave's own clock, advanced in update alongside SpawningMgr's clock.
        /// </summary>
        internal float currTime_;

        /// <summary>
        /// Number of creatures spawned so far; finishedSpawning compares it against qty_.
        /// </summary>
        private uint next_;
        private float nextSpawnTime_;
        List<Creature> creatures_ = new List<Creature>();
        List<CreatureType> creatureTypes_ = new List<CreatureType>();

        public WaveInfo(uint qty, CreatureType type, float hp, float def, float spawnTime, float startTime) {
            qty_ = qty;
            type_ = type;
            hp_ = hp;
            def_ = def;
            startTime_ = startTime;
            spawnTime_ = spawnTime;
            // Spawn slots are spread over spawnTime: the first at startTime + spawnTime/(qty+1),
            // and each next one spawnTime/qty later. For example, 4 creatures over 10 seconds
            // starting at 30 spawn at 32, 34.5, 37 and 39.5.
            nextSpawnTime_ = startTime + (spawnTime / (qty + 1));
            if (type_.canChange_) {
                creatureTypes_ = CreatureType.CreateRandomCreatureTypeList(type_.subType_);
            } else {
                creatureTypes_.Add(type_);
            }
        }

        /// <summary>
        /// Copies the schedule and progress but starts with no creatures, and reorders the type
        /// list with CompareFunctions.Randomize.
        /// </summary>
        private WaveInfo(WaveInfo o) {
            creatures_ = new List<Creature>();
            creatureTypes_ = new List<CreatureType>();
            qty_ = o.qty_;
            type_ = o.type_;
            hp_ = o.hp_;
            def_ = o.def_;
            startTime_ = o.startTime_;
            spawnTime_ = o.spawnTime_;
            currTime_ = o.currTime_;
            next_ = o.next_;
            nextSpawnTime_ = o.nextSpawnTime_;
            creatureTypes_.AddRange(o.creatureTypes_);
            creatureTypes_.Sort(CompareFunctions.Randomize);
        }

        /// <summary>
        /// Orders by start time, then by subtype value for waves that start together.
        /// </summary>
        public static int CompareWaveInfo(WaveInfo lhs, WaveInfo rhs) {
            int compare = CompareFunctions.CompareNumbers(lhs.startTime_, rhs.startTime_);
            if (compare == 0) {
                return lhs.type_.subType_.val_ - rhs.type_.subType_.val_;
            } else {
                return compare;
            }
        }

        /// <summary>
        /// in case it swaps type during the game
        /// </summary>
        public CreatureType getCreatureType() {
            return type_;
        }

        /// <summary>
        /// in case it swaps type during the game
        /// </summary>
        internal void setCreatureType(CreatureType type) {
            type_ = type;
            if (type_.canChange_) {
                creatureTypes_ = CreatureType.CreateRandomCreatureTypeList(type_.subType_);
            } else {
                creatureTypes_.Clear();
                creatureTypes_.Add(type_);
            }
        }

        /// <summary>
        /// in case it swaps type during the game
        /// </summary>
        public CreatureType getNextType(CreatureType currType) {
            // Cycles through the type list; with A, B, C the type after C is A, and a type not in
            // the list gives the first entry.
            int next = (creatureTypes_.IndexOf(currType) + 1) % creatureTypes_.Count;
            CreatureType nextType = creatureTypes_[next];
            return nextType;
        }

        public float getStartTime() {
            return startTime_;
        }

        public float getHp() {
            return hp_;
        }

        public float getDef() {
            return def_;
        }

        public void update(float elapsedTime, SpawningMgr spawnMgr) {
            currTime_ += elapsedTime;


            CreatureType typeToSpawn = creatureTypes_[0];
            // Loops rather than checking once, so a long elapsed time spawns every overdue
            // creature; the spawn type is always the list's first entry.
            while (currTime_ > nextSpawnTime_ && next_ < qty_) {
                Creature creature = spawnMgr.createCreature(this, typeToSpawn, hp_, def_, type_.canChange_);
                creatures_.Add(creature);
                ++next_;
                nextSpawnTime_ += spawnTime_ / qty_;
            }
        }

        internal void addChildCreature(Creature creature) {
            creatures_.Add(creature);
        }

        /// <summary>
        /// Uses swap removal, so list order is not kept, and a creature not in the list is ignored.
        /// </summary>
        internal void removeChildCreature(Creature creature) {
            int index = creatures_.IndexOf(creature);
            if (index >= 0) {
                NavPathUtil.RemoveAtWithLastSwap(creatures_, index);
            }
        }

        // can't use starting spawn because it will be wrong for the initial wave (i.e. before start, it'll think it's finished)
        public bool hasLiveCreatures() {
            return creatures_.Count > 0;
        }

        public float getTimeLeft() {
            // Turns negative once the wave's start has passed.
            return startTime_ - currTime_;
        }

        public uint getQty() {
            return qty_;
        }

        public uint getSpawnsLeft() {
            return qty_ - next_;
        }

        public bool startedSpawning() {
            return currTime_ > startTime_;
        }

        public bool isSpawning() {
            // False before the first spawn and after the last.
            return (next_ != 0 && next_ < qty_);
        }

        public bool finishedSpawning() {
            // With qty 0 this is true from the start, since update never spawns.
            return (next_ >= qty_);
        }

        public Object Clone() {
          WaveInfo o = new WaveInfo(this);
          return o;
        }

        /// <summary>
        /// Reads attributes from the document's first child node, and each missing attribute falls
        /// back to a default. For example, giving only Quantity 4 and StartTime 30 yields type
        /// NORMAL, HP 10, defense 0 and a 7 second spawn time.
        /// </summary>
        public static WaveInfo Parse(String value) {
            System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
            xmlDocument.LoadXml(value);
            System.Xml.XmlNode node = xmlDocument.FirstChild;
            System.Xml.XmlAttribute qty = node.Attributes["Quantity"];
            System.Xml.XmlAttribute type = node.Attributes["CreatureType"];
            System.Xml.XmlAttribute hp = node.Attributes["Health"];
            System.Xml.XmlAttribute def = node.Attributes["Defense"];
            System.Xml.XmlAttribute spawnTime = node.Attributes["SpawnTime"];
            System.Xml.XmlAttribute startTime = node.Attributes["StartTime"];

            uint qtyVal = qty != null ? uint.Parse(qty.Value) : 10u;
            CreatureType typeVal = type != null ? CustomEnum<CreatureType>.Parse(type.Value) : CreatureType.NORMAL;
            float hpVal = hp != null ? float.Parse(hp.Value) : 10f;
            float defVal = def != null ? float.Parse(def.Value) : 0f;
            float spawnTimeVal = spawnTime != null ? float.Parse(spawnTime.Value) : 7f;
            float startTimeVal = startTime != null ? float.Parse(startTime.Value) : 0f;

            return new WaveInfo(qtyVal, typeVal, hpVal, defVal,
                spawnTimeVal, startTimeVal);
        }
    }
}
