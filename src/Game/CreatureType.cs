/*
 * Defines a fixed set of creature kinds as static CreatureType instances. Each one fixes movement
 * speed, drop rate, a resistance value, six ability flags, a tier (MINION, LEADER, BOSS or
 * SUB_MINION), a lifebar size and two display texts. Graphic, ragdoll type and size are not set by
 * the constructor. GetLoadables builds one group of editable entries per type, and their callbacks
 * write those three fields into the matching instance, so they stay null or zero until loading has
 * run. Other code reads the values through the getters or the internal fields, and the static list
 * builders return the ten standard kinds of one tier.
 */
namespace Game {
    using System;
    using System.Collections.Generic;
    using Gfx;
    using Math;
    using Loading;
    using UnityEngine;
    using Util;

    /// <summary>
    ///Define the special behaviors of creature types and scale modifiers in respective areas
    public class CreatureType : CustomEnum<CreatureType>, LoadableDataObject {
        /// <summary>
        /// Parameters run in the order name, speed, drop rate, resistance, then six flags (fly,
        /// teleport, shield, zombify, change, immune), tier, lifebar, and finally description
        /// before descName. Every static definition below passes them by position only, so swapping
        /// two arguments of the same type silently swaps their values with no compile error.
        /// </summary>
        public CreatureType(string name, float moveSpd, float dropRate, float res, bool canFly, bool canTeleport,
                            bool canShield, bool canZombify, bool canChange, bool isImmune, CreatureSubType subType,
                            LifebarType lifebarType, string description, string descName) : base(name) {
            // A null name stops right after the base constructor, leaving every field set here at
            // its default: zero floats, false flags, and default tier, lifebar and texts.
            if (name == null) {
                return;
            }

            // Only the values known at definition time are stored here; gfx_, ragdollType_ and
            // size_ are filled later by the loading callbacks.
            this.moveSpd_ = moveSpd;
            this.dropRate_ = dropRate;
            this.res_ = res;
            this.subType_ = subType;
            this.lifebarType_ = lifebarType;
            this.canFly_ = canFly;
            this.canTeleport_ = canTeleport;
            this.canShield_ = canShield;
            this.canZombify_ = canZombify;
            this.canChange_ = canChange;
            this.isImmune_ = isImmune;
            this.descName_ = descName;
            this.description_ = description;
        }

        /// <summary>
        /// Produces five loadable entries per type in index order: a foldout opener named after the
        /// type, a Graphic entry, a ragdoll particle type entry, a float size entry defaulting to
        /// 5.5, and a foldout closer. This groups each type's three settings under its own name.
        /// </summary>
        public static List<Loadable> GetLoadables() {
            List<Loadable> loadables = new List<Loadable>();
            for (int i = 0; i < CreatureType.SIZE.val_; ++i) {
                // Each index is turned back into its instance with Typecast and named with
                // GetName. That name prefixes every entry key, so a type named N gets the keys N +
                // "Graphic", N + "DeathRagdollType" and N + "Size".
                CreatureType type = CreatureType.Typecast(i);
                string name = CreatureType.GetName(type);
                loadables.Add(LoadableFoldoutBegin.CreateInstance(name, false));
                // BindLast fixes the type as the final argument of the setter. The loader's
                // callback then only supplies a target and a value, and the write lands in this
                // particular instance.
                loadables.Add(LoadableObject.CreateInstance<Graphic>(name + "Graphic",
                        FunctionUtil.BindLast<object, Graphic, CreatureType>(SetGfx, type)));
                loadables.Add(LoadableObject.CreateInstance<Ragdoll.RagdollParticleType>(
                                              name + "DeathRagdollType",
                                              FunctionUtil.BindLast<object, Ragdoll.RagdollParticleType, CreatureType>(
                                                      SetRagdollType, type)));
                // The 5.5 default goes through SetSize like any loaded value, so the stored size
                // becomes 6.
                loadables.Add(LoadableFloat.CreateInstance(name + "Size", 5.5f,
                                                           FunctionUtil.BindLast<object, float, CreatureType>(
                                                                   SetSize, type)));
                loadables.Add(LoadableFoldoutEnd.CreateInstance());
            }
            return loadables;
        }

        /// <summary>
        /// None of the three setters uses the target object argument; only the bound type decides
        /// which instance receives the value.
        /// </summary>
        private static void SetGfx(object target, Graphic val, CreatureType type) {
            type.gfx_ = val;
        }

        private static void SetRagdollType(object target, Ragdoll.RagdollParticleType val, CreatureType type) {
            type.ragdollType_ = val;
        }

        private static void SetSize(object target, float val, CreatureType type) {
            // Mathf.Ceil rounds the loaded size up to a whole number, so 5.5 becomes 6 and 7.01
            // becomes 8. getBodySize later subtracts 3 from this rounded value, not from the raw
            // one.
            type.size_ = Mathf.Ceil(val);
        }

        /// <summary>
        ///Compare function for use in sorting in creature list widget
        public static int CompareCreatureTypes(CreatureType lhs, CreatureType rhs) {
            // Orders first by tier value and, within the same tier, by the type's own val_. For
            // example, two types of equal tier with val_ 3 and 7 give 3 - 7 = -4, which puts the
            // first one ahead. The difference is returned directly, so only its sign matters to
            // the sort.
            if (lhs.subType_.val_ == rhs.subType_.val_) {
                return lhs.val_ - rhs.val_;
            }
            return lhs.subType_.val_ - rhs.subType_.val_;
        }

        public static float GetLargestBodySizeOfSubtype(CreatureSubType subType) {
            // Starts at 0 and keeps the largest body size seen. A tier with no list, such as
            // SUB_MINION, gets an empty list and returns 0. A tier with a list returns at least
            // 3.01, because getBodySize never goes below MIN_BODY_SIZE.
            float ret = 0;
            // The shuffled order of this list has no effect on a maximum; only its contents matter
            // here.
            List<CreatureType> types = CreateRandomCreatureTypeList(subType);
            foreach (CreatureType type in types) {
                ret = Mathf.Max(ret, type.getBodySize());
            }
            return ret;
        }

        /// <summary>
        ///Create a list of creatures of type from basic type to all variations of that type, so that each type will have an entry in the lists
        public static List<CreatureType> CreateCreatureTypeList(CreatureSubType subType) {
            // Only MINION, LEADER and BOSS fill the list, each with the same ten kinds in matching
            // order. Any other tier gives an empty list.
            List<CreatureType> types = new List<CreatureType>();
            // The CHANGE kinds, SWARMLING and the three ZOMBIEFIED kinds appear in none of these
            // branches, so these builders never return them.
            if (subType == CreatureSubType.MINION) {
                types.Add(CreatureType.NORMAL);
                types.Add(CreatureType.FAST);
                types.Add(CreatureType.SLOW);
                types.Add(CreatureType.JUMP);
                types.Add(CreatureType.FLYING);
                types.Add(CreatureType.SWARM);
                types.Add(CreatureType.ZOMBIE);
                types.Add(CreatureType.SHIELD);
                types.Add(CreatureType.TANK);
                types.Add(CreatureType.IMMUNE);
            } else if (subType == CreatureSubType.LEADER) {
                types.Add(CreatureType.NORMAL_LEADER);
                types.Add(CreatureType.FAST_LEADER);
                types.Add(CreatureType.SLOW_LEADER);
                types.Add(CreatureType.JUMP_LEADER);
                types.Add(CreatureType.FLYING_LEADER);
                types.Add(CreatureType.SWARM_LEADER);
                types.Add(CreatureType.ZOMBIE_LEADER);
                types.Add(CreatureType.SHIELD_LEADER);
                types.Add(CreatureType.TANK_LEADER);
                types.Add(CreatureType.IMMUNE_LEADER);
            } else if (subType == CreatureSubType.BOSS) {
                types.Add(CreatureType.NORMAL_BOSS);
                types.Add(CreatureType.FAST_BOSS);
                types.Add(CreatureType.SLOW_BOSS);
                types.Add(CreatureType.JUMP_BOSS);
                types.Add(CreatureType.FLYING_BOSS);
                types.Add(CreatureType.SWARM_BOSS);
                types.Add(CreatureType.ZOMBIE_BOSS);
                types.Add(CreatureType.SHIELD_BOSS);
                types.Add(CreatureType.TANK_BOSS);
                types.Add(CreatureType.IMMUNE_BOSS);
            }
            // The filled list is sorted with CompareFunctions.Randomize before it is returned, so
            // callers should not rely on the listed order above.
            types.Sort(CompareFunctions.Randomize<CreatureType>);

            return types;
        }

        public static List<CreatureType> CreateRandomCreatureTypeList(CreatureSubType subType) {
            List<CreatureType> types = CreateCreatureTypeList(subType);
            // Runs the Randomize comparison a second time on a list that CreateCreatureTypeList
            // has already passed through it.
            types.Sort(CompareFunctions.Randomize<CreatureType>);

            return types;
        }

        public float getSize() {
            // Returns the rounded size stored by SetSize, or 0 if loading has not set it yet.
            return size_;
        }

        /// <summary>
        /// Lower bound for getBodySize. With the default loaded size of 6, the result 6 - 3 = 3
        /// falls below it, so 3.01 is returned instead.
        /// </summary>
        private static readonly float MIN_BODY_SIZE = 3.01f;

        /// <summary>
        ///Size of body for hitbox calc. The graphic doesn't have to match the body exactly as it happens
        public float getBodySize() {
            // The body is the visual size less 3, clamped to at least MIN_BODY_SIZE. Size 10 gives
            // 7, size 6 gives 3.01, and an unloaded size of 0 also gives 3.01.
            return Mathf.Max(MIN_BODY_SIZE, size_ - 3f);
        }

        public float getMoveSpd() {
            return moveSpd_;
        }

        public bool getCanFly() {
            // The flag getters return values fixed at construction; nothing in this class changes
            // them afterwards.
            return canFly_;
        }

        public bool getCanTeleport() {
            return canTeleport_;
        }

        public bool getCanShield() {
            return canShield_;
        }

        public bool getCanZombify() {
            return canZombify_;
        }

        public bool getIsImmune() {
            return isImmune_;
        }

        public Graphic getGraphic() {
            // gfx_ is set only by the SetGfx loading callback, so calling this before loading
            // dereferences null and throws. The as cast turns a clone that is not a Graphic into a
            // null result rather than an exception.
            Graphic ret = gfx_.Clone() as Graphic;
            return ret;
        }

        public Ragdoll.RagdollParticleType getRagdollType() {
            return ragdollType_;
        }

        public CreatureSubType getSubType() {
            // The tier is what CompareCreatureTypes sorts on first and what SpawningInfo uses to
            // pick a marker size.
            return subType_;
        }

        public string getDescName() {
            return descName_;
        }

        public Color getDescColor() {
            // The description color comes from the ragdoll particle type, so it depends on
            // SetRagdollType having run during loading.
            Color ret = ragdollType_.getColor();
            return ret;
        }

        public string getDescription() {
            return description_;
        }

        #region creature type defs

        /// <summary>
        ///CreatureType list used for spawner
        ///Creature type is: {TYPE};{VARIANT}{SUBTYPE}
        public static readonly CreatureType SWARMLING = new CreatureType("Swarmling", 30f, 0.025f, 0f, false, false,
                                                                         false, false, false, false,
                                                                         CreatureSubType.SUB_MINION,
                                                                         LifebarType.TINY, string.Empty, "Swarmling");

        /// <summary>
        /// The sub-minion kinds have tier SUB_MINION and empty descriptions, and all of them except
        /// SWARMLING have a zero drop rate (SWARMLING has 0.025). Their tier alone does not
        /// separate the zombiefied leader and boss from the rest, so code that needs that
        /// difference, such as SpawningInfo, compares against these instances directly.
        /// </summary>
        public static readonly CreatureType ZOMBIEFIED = new CreatureType("Zombiefied", 20f, 0f, 0f, false, false, false,
                                                                          false, false, false,
                                                                          CreatureSubType.SUB_MINION,
                                                                          LifebarType.SMALL, string.Empty, "Zomblings"  );

        public static readonly CreatureType ZOMBIEFIED_LEADER = new CreatureType(
            	"ZombiefiedLeader", 20f, 0f, 0f, false, false, false, false, false, false, CreatureSubType.SUB_MINION,
        		LifebarType.MEDIUM, string.Empty, "Zombullies"	    );

        /// <summary>
        /// ZOMBIEFIED_BOSS moves at 5, a quarter of the 20 used by the other two zombiefied kinds,
        /// while its lifebar steps up to LARGE.
        /// </summary>
        public static readonly CreatureType ZOMBIEFIED_BOSS = new CreatureType("ZombiefiedBoss", 5f, 0f, 0f, false, false,
                                                                               false, false, false, false,
                                                                               CreatureSubType.SUB_MINION,
                                                                               LifebarType.LARGE, string.Empty, "Zombosses"  );

        /// <summary>
        /// The standard kinds follow one pattern per tier: minions drop at 0.1 with SMALL lifebars,
        /// leaders at 1 with MEDIUM, and bosses at 5 with LARGE.
        /// </summary>
        public static readonly CreatureType NORMAL = new CreatureType("Normal", 40f, 0.1f, 0f, false, false, false, false,
                                                                      false, false, CreatureSubType.MINION,
                                                                      LifebarType.SMALL, "Basic glitch",
                                                                      "Glitches");

        public static readonly CreatureType NORMAL_LEADER = new CreatureType("NormalLeader", 40f, 1f, 0f, false, false,
                                                                             false, false, false, false,
                                                                             CreatureSubType.LEADER, LifebarType.MEDIUM,
                                                                             "Nearby glitches are repaired",
                                                                             "Mutating Bug");

        /// <summary>
        /// Boss speeds sit close to a quarter of the minion speed of the same kind: 40 against 10,
        /// 60 against 15, 26.7 against 6.7, 28 against 7, 20 against 5, and 35 against 8.8.
        /// </summary>
        public static readonly CreatureType NORMAL_BOSS = new CreatureType("NormalBoss", 10f, 5f, 0f, false, false,
                                                                           false, false, false, false,
                                                                           CreatureSubType.BOSS, LifebarType.LARGE,
                                                                           "All glitches are repaired",
                                                                           "Mutating Virus");

        public static readonly CreatureType FAST = new CreatureType("Fast", 60f, 0.1f, 0f, false, false, false, false,
                                                                    false, false, CreatureSubType.MINION,
                                                                    LifebarType.SMALL, "Accelerated glitch",
                                                                    "Slippery Glitches");

        /// <summary>
        /// FAST_LEADER is the only leader whose speed differs from its minion: 48 against 60, which
        /// is 0.8 times.
        /// </summary>
        public static readonly CreatureType FAST_LEADER = new CreatureType("FastLeader", 48f, 1f, 0f, false, false,
                                                                           false, false, false, false,
                                                                           CreatureSubType.LEADER, LifebarType.MEDIUM,
                                                                           "Nearby glitches accelerate",
                                                                           "Slippery Bug");

        public static readonly CreatureType FAST_BOSS = new CreatureType("FastBoss", 15f, 5f, 0f, false, false, false,
                                                                         false, false, false, CreatureSubType.BOSS,
                                                                         LifebarType.LARGE, "All glitches accelerate",
                                                                         "Slippery Virus");

        /// <summary>
        /// SLOW's 26.7 is about two thirds of NORMAL's 40. The TANK kinds use the same speeds as
        /// the SLOW kinds.
        /// </summary>
        public static readonly CreatureType SLOW = new CreatureType("Slow", 26.7f, 0.1f, 0f, false, false, false, false,
                                                                    false, false, CreatureSubType.MINION,
                                                                    LifebarType.SMALL, "Augmented defense",
                                                                    "Resilient Glitches"  );

        public static readonly CreatureType SLOW_LEADER = new CreatureType("SlowLeader", 26.7f, 1f, 0f, false, false,
                                                                           false, false, false, false,
                                                                           CreatureSubType.LEADER, LifebarType.MEDIUM,
                                                                           "Augment nearby glitches' defenses",
                                                                           "Resilient Bug");

        public static readonly CreatureType SLOW_BOSS = new CreatureType("SlowBoss", 6.7f, 5f, 0f, false, false, false,
                                                                         false, false, false, CreatureSubType.BOSS,
                                                                         LifebarType.LARGE,
                                                                         "Augment all glitches' defense", "Resilient Virus");

        /// <summary>
        /// The JUMP kinds set only canTeleport, the second of the six flags.
        /// </summary>
        public static readonly CreatureType JUMP = new CreatureType("Jump", 28f, 0.1f, 0f, false, true, false, false,
                                                                    false, false, CreatureSubType.MINION,
                                                                    LifebarType.SMALL,
                                                                    "Relocate over towers", "Routing Glitches");

        public static readonly CreatureType JUMP_LEADER = new CreatureType("JumpLeader", 28f, 1f, 0f, false, true, false,
                                                                           false, false, false, CreatureSubType.LEADER,
                                                                           LifebarType.MEDIUM,
                                                                           "Nearby glitches relocate", "Routing Bug");

        public static readonly CreatureType JUMP_BOSS = new CreatureType("JumpBoss", 7f, 5f, 0f, false, true, false,
                                                                         false, false, false, CreatureSubType.BOSS,
                                                                         LifebarType.LARGE,
                                                                         "All glitches relocate", "Routing Virus");

        /// <summary>
        /// The FLYING kinds set canFly, the first flag, and at 20 they are the slowest of the
        /// standard minions.
        /// </summary>
        public static readonly CreatureType FLYING = new CreatureType("Flying", 20f, 0.1f, 0f, true, false, false, false,
                                                                      false, false, CreatureSubType.MINION,
                                                                      LifebarType.SMALL, "Ignore obstacles",
                                                                      "Bypassing Glitches");

        public static readonly CreatureType FLYING_LEADER = new CreatureType("FlyingLeader", 20f, 1f, 0f, true, false,
                                                                             false, false, false, false,
                                                                             CreatureSubType.LEADER, LifebarType.MEDIUM,
                                                                             "Nearby glitches ignore obstacles",
                                                                             "Bypassing Bug");

        public static readonly CreatureType FLYING_BOSS = new CreatureType("FlyingBoss", 5f, 5f, 0f, true, false, false,
                                                                           false, false, false, CreatureSubType.BOSS,
                                                                           LifebarType.LARGE,
                                                                           "All glitches ignore obstacles",
                                                                           "Bypassing Virus");

        /// <summary>
        /// The SWARM kinds set none of the six flags, so within these fields only their speed and
        /// texts set them apart from NORMAL.
        /// </summary>
        public static readonly CreatureType SWARM = new CreatureType("Swarm", 35f, 0.1f, 0f, false, false, false, false,
                                                                     false, false,  CreatureSubType.MINION,
                                                                     LifebarType.SMALL,
                                                                     "Fragments when destroyed", "Replicating Glitches");

        public static readonly CreatureType SWARM_LEADER = new CreatureType("SwarmLeader", 35f, 1f, 0f, false, false,
                                                                            false, false, false, false,
                                                                            CreatureSubType.LEADER, LifebarType.MEDIUM,
                                                                            "Nearby glitches fragment",
                                                                            "Replicating Bug");

        public static readonly CreatureType SWARM_BOSS = new CreatureType("SwarmBoss", 8.8f, 5f, 0f, false, false, false,
                                                                          false, false, false, CreatureSubType.BOSS,
                                                                          LifebarType.LARGE,
                                                                          "All glitches fragment",
                                                                          "Replicating Virus");

        /// <summary>
        /// The ZOMBIE kinds set canZombify, the fourth flag.
        /// </summary>
        public static readonly CreatureType ZOMBIE = new CreatureType("Zombie", 35f, 0.1f, 0f, false, false, false, true,
                                                                      false, false, CreatureSubType.MINION,
                                                                      LifebarType.SMALL, "Return as zombie glitch",
                                                                      "Recurring Glitches");

        public static readonly CreatureType ZOMBIE_LEADER = new CreatureType("ZombieLeader", 35f, 1f, 0f, false, false,
                                                                             false, true, false, false,
                                                                             CreatureSubType.LEADER, LifebarType.MEDIUM,
                                                                             "Nearby glitches return to life",
                                                                             "Recurring Bug");

        public static readonly CreatureType ZOMBIE_BOSS = new CreatureType("ZombieBoss", 8.8f, 5f, 0f, false, false,
                                                                           false, true, false, false,
                                                                           CreatureSubType.BOSS, LifebarType.LARGE,
                                                                           "All glitches return to life",
                                                                           "Recurring Virus");

        /// <summary>
        /// The SHIELD kinds set canShield, the third flag.
        /// </summary>
        public static readonly CreatureType SHIELD = new CreatureType("Shield", 35f, 0.1f, 0f, false, false, true, false,
                                                                      false, false, CreatureSubType.MINION,
                                                                      LifebarType.SMALL, "Shielded with encryption",
                                                                      "Encrypted Glitches");

        public static readonly CreatureType SHIELD_LEADER = new CreatureType("ShieldLeader", 35f, 1f, 0f, false, false,
                                                                             true, false, false, false,
                                                                             CreatureSubType.LEADER, LifebarType.MEDIUM,
                                                                             "Shield nearby glitches with encryption",
                                                                             "Encrypted Bug");

        public static readonly CreatureType SHIELD_BOSS = new CreatureType("ShieldBoss", 8.8f, 5f, 0f, false, false, true,
                                                                           false, false, false, CreatureSubType.BOSS,
                                                                           LifebarType.LARGE,
                                                                           "Shield other glitches with encryption",
                                                                           "Encrypted Virus");

        /// <summary>
        /// Only the TANK kinds have a nonzero res_: 0.35 for the minion and 0.2 for the leader and
        /// boss. Every other kind passes 0.
        /// </summary>
        public static readonly CreatureType TANK = new CreatureType("Tank", 26.7f, 0.1f, .35f, false, false, false, false,
                                                                    false, false, CreatureSubType.MINION,
                                                                    LifebarType.SMALL, "Reduce all damage",
                                                                    "Compressed Glitches");

        public static readonly CreatureType TANK_LEADER = new CreatureType("TankLeader", 26.7f, 1f, .2f, false, false,
                                                                           false, false, false, false,
                                                                           CreatureSubType.LEADER, LifebarType.MEDIUM,
                                                                           "Reduce damage to nearby glitches",
                                                                           "Compressed Bug");

        public static readonly CreatureType TANK_BOSS = new CreatureType("TankBoss", 6.7f, 5f, .2f, false, false, false,
                                                                         false, false, false, CreatureSubType.BOSS,
                                                                         LifebarType.LARGE,
                                                                         "Reduce damage to all glitches",
                                                                         "Compressed Virus");

        /// <summary>
        /// The IMMUNE kinds set isImmune, the last flag.
        /// </summary>
        public static readonly CreatureType IMMUNE = new CreatureType("Immune", 35f, 0.1f, 0f, false, false, false, false,
                                                                      false, true, CreatureSubType.MINION, LifebarType.SMALL,
                                                                      "Ignores slow and stun effects",
                                                                      "Persistant Glitches");

        public static readonly CreatureType IMMUNE_LEADER = new CreatureType(
                "ImmuneLeader", 35f, 1f, 0f, false, false, false, false, false, true, CreatureSubType.LEADER,
                LifebarType.MEDIUM, "Nearby threats ignore slow and stun effects", "Persistant Bug");

        public static readonly CreatureType IMMUNE_BOSS = new CreatureType(
                "ImmuneBoss", 8.8f, 5f, 0f, false, false, false, false, false, true, CreatureSubType.BOSS, LifebarType.LARGE,
                "All threats ignore slow and stun effects", "Persistant Virus");

        /// <summary>
        /// The CHANGE kinds set canChange, the fifth flag. They appear in none of the tier lists,
        /// and canChange_ has no getter here.
        /// </summary>
        public static readonly CreatureType CHANGE = new CreatureType("Change", 40f, 0.1f, 0f, false, false, false,
                                                                      false, true, false, CreatureSubType.MINION,
                                                                      LifebarType.SMALL, "Change form to other glitches",
                                                                      "Polymorphic Glitch" );

        public static readonly CreatureType CHANGE_LEADER = new CreatureType("ChangeLeader", 40f, 1f, 0f, false, false,
                                                                             false, false, true, false,
                                                                             CreatureSubType.LEADER, 
                                                                             LifebarType.MEDIUM,
                                                                             "Change form of other bugs",
                                                                             "Polymorphic Bug");

        public static readonly CreatureType CHANGE_BOSS = new CreatureType("ChangeBoss", 10f, 5f, 0f, false, false, false,
                                                                           false, true, false, CreatureSubType.BOSS,
                                                                           LifebarType.LARGE,
                                                                           "Change form of other viruses", "Polymorphic Virus");
        #endregion

        #region Variables

        /// <summary>
        /// Filled only by the loading callbacks from GetLoadables, and null until then, which
        /// getGraphic depends on.
        /// </summary>
        internal Graphic gfx_;
        /// <summary>
        /// Holds the ceiling of the loaded size, and 0 before loading.
        /// </summary>
        internal float size_;
        /// <summary>
        /// Besides naming the death ragdoll entry, this value supplies the color returned by
        /// getDescColor.
        /// </summary>
        internal Ragdoll.RagdollParticleType ragdollType_;

        /// <summary>
        /// lifebarType_, dropRate_ and res_ have no getters here and are reached through internal
        /// access.
        /// </summary>
        internal LifebarType lifebarType_;
        internal CreatureSubType subType_;
        internal float moveSpd_;
        internal float dropRate_;
        internal float res_;
        /// <summary>
        /// Instance field initializers run before the base constructor call, so these false values
        /// are in place even when the constructor returns early on a null name.
        /// </summary>
        internal bool canFly_ = false;
        internal bool canTeleport_ = false;
        internal bool canShield_ = false;
        internal bool canZombify_ = false;
        internal bool canChange_ = false;
        internal bool isImmune_ = false;
        /// <summary>
        /// descName_ is the title and description_ the effect text. They arrive as the last and
        /// second-to-last constructor arguments, in reverse of this field order.
        /// </summary>
        internal string descName_;
        internal string description_;

        #endregion
    }
}
