/*
 * Defines the fixed catalogue of tower kinds and the groups they belong to, both as CustomEnum
 * subclasses. TowerType's private constructor is called only by its own static fields. Each call
 * checks the level count, stores the unlock values, shape, grid footprint and text, and registers
 * the type with its group. Static initializers run in textual order, so each group's list follows
 * declaration order and its first entry becomes the group default. Callers read per-level costs
 * and configurations by index, get drawings from the shape blueprint, and build tooltip lines with
 * getDescriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Glitch;
using Nav;
using Gfx;
using Scene;
using Util;

namespace Game
{
	// don't change these indices. this order is the order they appear in-game
    public class TowerType : CustomEnum<TowerType>
    {
        ////////////// UTILITY GROUP
        
        public static readonly TowerType BASIC_TOWER =	    //0
            new TowerType("BasicTower", 1, 0, 0, 0,
                          new BlueprintVectorShape(TowerShapeVectorType.TRIANGLE, ColorUtil.VERY_LIGHT_GREY),
                          TowerTypeGroup.UTILITY,
                          NavGridCellObjectAreaType.TWO_BY_TWO,
                          true,
						  true,
                          "Ping", "Cheap but cannot be upgraded");

		/// <summary>
		/// Arguments in order: internal name, level count, unlock requirement, unlock cost, ad
		/// unlock cost, shape blueprint, group, grid footprint, obstacle flag,
		/// reset-cooldown-on-refund flag, display name, description.
		/// </summary>
		public static readonly TowerType BOOST_TOWER =		//1
            new TowerType("BoostTower", 3, 15, 50, 50,
                          new BlueprintVectorShape(TowerShapeVectorType.BOOST, ColorUtil.VERY_LIGHT_GREY),
                          TowerTypeGroup.UTILITY,
                          NavGridCellObjectAreaType.TWO_BY_TWO,
                          true,
						  true,
                          "Optimize", "Augments nearby tower programs");

		/// <summary>
		/// In every entry the ad unlock cost is at least the plain unlock cost; getUnlockCost
		/// chooses between the two.
		/// </summary>
		public static readonly TowerType BLINK_TOWER =		//2
            new TowerType("BlinkTower", 3, 45, 100, 125,
                          new BlueprintVectorShape(TowerShapeVectorType.BLINK, ColorUtil.VERY_LIGHT_GREY),
                          TowerTypeGroup.UTILITY,
                          NavGridCellObjectAreaType.TWO_BY_TWO,
                          true,
						  true,
                          "Relocate", "Can relocate to new sector");

        /// <summary>
        /// Built from a custom blueprint made of two factory methods instead of a vector shape. It
        /// takes one grid cell and has one level, so a built one is named with the plain " v1"
        /// suffix.
        /// </summary>
        public static readonly TowerType PORTAL_TOWER =	    //3
            new TowerType("PortalTower", 1, 75, 175, 300,
                          new BlueprintCustomShape(TowerShapePortal.CreatePortalShape, TowerShapePortal.CreatePortalGfx, ColorUtil.VERY_LIGHT_GREY),
                          TowerTypeGroup.UTILITY,
                          NavGridCellObjectAreaType.ONE_BY_ONE,
                          true,
						  true,
                          "Web Portal", "Links 2 sectors");

        /// <summary>
        /// The only entry with both the obstacle flag and the cooldown-reset flag false; the spell
        /// entries below are not obstacles but still reset.
        /// </summary>
        public static readonly TowerType DECOY_TOWER =	    //4
            new TowerType("DecoyTower", 1, 105, 350, 750,
                          new BlueprintCustomShape(TowerShapeDecoy.CreateDecoyShape, TowerShapeDecoy.CreateDecoyGfx, ColorUtil.VERY_LIGHT_GREY),
                          TowerTypeGroup.UTILITY,
                          NavGridCellObjectAreaType.ONE_BY_ONE,
                          false,
						  false,
                          "Proxy", "Glitches visit all proxies before the server");
		
		
		////////////// SLOWING GROUP
		
		public static readonly TowerType FROST_TOWER =		//5
            new TowerType("FrostTower", 3, 0, 0, 0,
                          new BlueprintVectorShape(TowerShapeVectorType.HEXAGONE, ColorUtil.CYAN),
                          TowerTypeGroup.SLOWING,
                          NavGridCellObjectAreaType.TWO_BY_TWO,
                          true,
						  true,
                          "Lag", "Decelerates affected glitches");

		/// <summary>
		/// In every group, the entry listed first (here FROST_TOWER) has all three unlock values at
		/// zero and becomes the group default because it registers first. Later entries such as
		/// this one rise in requirement and in both costs.
		/// </summary>
		public static readonly TowerType STORM_TOWER =		//6
            new TowerType("StormTower", 3, 20, 55, 60,
                          new BlueprintVectorShape(TowerShapeVectorType.HEXAGONE_FLAKE, ColorUtil.CYAN),
                          TowerTypeGroup.SLOWING,
                          NavGridCellObjectAreaType.TWO_BY_TWO,
                          true,
						  true,
                          "Buffer", "Decelerates glitches in small area");

		public static readonly TowerType STUN_TOWER =		//7
            new TowerType("StunTower", 3, 50, 110, 150,
                          new BlueprintVectorShape(TowerShapeVectorType.HEXAGONE_CROSS, ColorUtil.CYAN),
                          TowerTypeGroup.SLOWING,
                          NavGridCellObjectAreaType.TWO_BY_TWO,
                          true,
						  true,
                          "Lock", "Stuns nearby glitches for short time");

		public static readonly TowerType KNOCKBACK_TOWER =	//8
            new TowerType("KnockbackTower", 3, 80, 200, 350,
                          new BlueprintVectorShape(TowerShapeVectorType.HEXAGONE_CUBE, ColorUtil.CYAN),
                          TowerTypeGroup.SLOWING,
                          NavGridCellObjectAreaType.TWO_BY_TWO,
                          true,
						  true,
                          "Rollback", "Knocks glitches back small distance");

		/// <summary>
		/// Last in the slowing group, with the group's highest requirement and costs.
		/// </summary>
		public static readonly TowerType TELEPORT_TOWER =	//9
            new TowerType("TeleportTower", 3, 110, 400, 850,
                          new BlueprintVectorShape(TowerShapeVectorType.HEXAGONE_STAR, ColorUtil.CYAN),
                          TowerTypeGroup.SLOWING,
                          NavGridCellObjectAreaType.TWO_BY_TWO,
                          true,
						  true,
                          "Revert", "Relocates glitches");
		
		
		////////////// STATUS GROUP
        
        public static readonly TowerType WEAKEN_TOWER =	    //10
            new TowerType("WeakenTower", 3, 0, 0, 0,
                          new BlueprintVectorShape(TowerShapeVectorType.XDROP, ColorUtil.GREEN),
                          TowerTypeGroup.STATUS,
                          NavGridCellObjectAreaType.TWO_BY_TWO,
                          true,
						  true,
                          "Decompile", "Permanently reduces defenses\n(max 3 times)");

        public static readonly TowerType POISON_TOWER =	    //11
            new TowerType("PoisonTower", 3, 25, 60, 70,
                          new BlueprintVectorShape(TowerShapeVectorType.XDOUBLE_DROP, ColorUtil.GREEN),
                          TowerTypeGroup.STATUS,
                          NavGridCellObjectAreaType.TWO_BY_TWO,
                          true,
						  true,
                          "Contaminate", "Damages over time. Ignores defenses");

        public static readonly TowerType DRAIN_TOWER =	    //12
            new TowerType("DrainTower", 3, 55, 120, 175,
                          new BlueprintVectorShape(TowerShapeVectorType.XSHAPE, ColorUtil.GREEN),
                          TowerTypeGroup.STATUS,
                          NavGridCellObjectAreaType.TWO_BY_TWO,
                          true,
						  true,
                          "Cypher", "Deals increased damage over time");
        
        public static readonly TowerType PLAGUE_TOWER =	    //13
            new TowerType("PlagueTower", 3, 85, 225, 400,
                          new BlueprintVectorShape(TowerShapeVectorType.XLOOP, ColorUtil.GREEN),
                          TowerTypeGroup.STATUS,
                          NavGridCellObjectAreaType.TWO_BY_TWO,
                          true,
						  true,
                          "Infect", "Affected glitches explode upon death");
        
        public static readonly TowerType ERADIATE_TOWER =	//14
            new TowerType("RadiateTower", 3, 110, 450, 950,
                          new BlueprintVectorShape(TowerShapeVectorType.XRADIO_ACTIVE, ColorUtil.GREEN),
                          TowerTypeGroup.STATUS,
                          NavGridCellObjectAreaType.TWO_BY_TWO,
                          true,
						  true,
                          "Corrupt", "Affected glitches damage other nearby glitches");
        
        
        ////////////// RAPID GROUP
        
		public static readonly TowerType RAPID_TOWER =		//15
            new TowerType("RapidTower", 3, 0, 0, 0,
                          new BlueprintVectorShape(TowerShapeVectorType.LOSANGE, ColorUtil.RED),
                          TowerTypeGroup.RAPID,
                          NavGridCellObjectAreaType.TWO_BY_TWO,
                          true,
						  true,
                          "Loop", "High attack speed");

		/// <summary>
		/// Has three levels like the rest of its group, so a built one is named by level as v1.0 to
		/// v1.2.
		/// </summary>
		public static readonly TowerType CHAIN_TOWER =		//16
            new TowerType("ChainTower", 3, 30, 65, 80,
                          new BlueprintVectorShape(TowerShapeVectorType.LOSANGE_CHAIN, ColorUtil.RED),
                          TowerTypeGroup.RAPID,
                          NavGridCellObjectAreaType.TWO_BY_TWO,
                          true,
						  true,
                          "Recur", "Attacks bounce");

		public static readonly TowerType BEAM_TOWER =		//17
            new TowerType("BeamTower", 3, 60, 130, 200,
                          new BlueprintVectorShape(TowerShapeVectorType.LOSANGE_BEAM, ColorUtil.RED),
                          TowerTypeGroup.RAPID,
                          NavGridCellObjectAreaType.TWO_BY_TWO,
                          true,
						  true,
                          "Stream", "Linear attack");

		public static readonly TowerType MULTI_TOWER =		//18
            new TowerType("MultiTower", 3, 90, 250, 450,
                          new BlueprintVectorShape(TowerShapeVectorType.LOSANGE_QUAD, ColorUtil.RED),
                          TowerTypeGroup.RAPID,
                          NavGridCellObjectAreaType.TWO_BY_TWO,
                          true,
						  true,
                          "Concurrent", "Attacks multiple glitches");

		public static readonly TowerType PULSE_TOWER =		//19
            new TowerType("PulseTower", 3, 120, 500, 1050,
                          new BlueprintVectorShape(TowerShapeVectorType.LOSANGE_OUT, ColorUtil.RED),
                          TowerTypeGroup.RAPID,
                          NavGridCellObjectAreaType.TWO_BY_TWO,
                          true,
						  true,
                          "Scan", "Attacks all nearby threats");
		
		
		////////////// HEAVY GROUP
        
        public static readonly TowerType HEAVY_TOWER =	    //20
            new TowerType("HeavyTower", 3, 0, 0, 0,
                          new BlueprintVectorShape(TowerShapeVectorType.RECTANGLE, ColorUtil.YELLOW),
                          TowerTypeGroup.HEAVY,
                          NavGridCellObjectAreaType.TWO_BY_TWO,
                          true,
						  true,
                          "Fragment", "Area damage");

        public static readonly TowerType MOLTEN_TOWER =	    //21
            new TowerType("MoltenTower", 3, 35, 70, 90,
                          new BlueprintVectorShape(TowerShapeVectorType.RECTANGLE_INVERSION, ColorUtil.YELLOW),
                          TowerTypeGroup.HEAVY,
                          NavGridCellObjectAreaType.TWO_BY_TWO,
                          true,
						  true,
                          "Overheat", "Lingering area damage");

        public static readonly TowerType CLUSTER_TOWER =	//22
            new TowerType("ClusterTower", 3, 65, 140, 225,
                          new BlueprintVectorShape(TowerShapeVectorType.RECTANGLE_CLUSTER, ColorUtil.YELLOW),
                          TowerTypeGroup.HEAVY,
                          NavGridCellObjectAreaType.TWO_BY_TWO,
                          true,
						  true,
                          "Cluster", "Secondary attacks near point of impact");

        public static readonly TowerType EXPLOSIVE_TOWER =	//23
            new TowerType("ExplosiveTower", 3, 95, 275, 500,
                          new BlueprintVectorShape(TowerShapeVectorType.RECTANGLE_EXPLOSION, ColorUtil.YELLOW),
                          TowerTypeGroup.HEAVY,
                          NavGridCellObjectAreaType.TWO_BY_TWO,
                          true,
						  true,
                          "Crash", "Large area damage. Knocks glitches back");

        public static readonly TowerType SNIPE_TOWER =	    //24
            new TowerType("SnipeTower", 3, 125, 550, 1150,
                          new BlueprintVectorShape(TowerShapeVectorType.RECTANGLE_SNIPE, ColorUtil.YELLOW),
                          TowerTypeGroup.HEAVY,
                          NavGridCellObjectAreaType.TWO_BY_TWO,
                          true,
						  true,
                          "Hack", "Massive damage to single glitch from anywhere");
        
        
        ////////////// SPELL GROUP

        public static readonly TowerType TRAP_TOWER =		//25
            new TowerType("TrapTower", 1, 0, 0, 0,
                          new BlueprintMineShape(TowerShapeVectorType.TRIANGLE, ColorUtil.VERY_LIGHT_GREY),
                          TowerTypeGroup.SPELL,
                          NavGridCellObjectAreaType.ONE_BY_ONE,
                          false,
						  true,
                          "Delete", "Free. Explodes to destroy a single glitch");

        /// <summary>
        /// Spell entries use BlueprintMineShape, take one cell, have one level and are not
        /// obstacles.
        /// </summary>
        public static readonly TowerType SHOCK_TOWER =		//26
            new TowerType("ShockTower", 1, 40, 75, 100,
                          new BlueprintMineShape(TowerShapeVectorType.HEXAGONE, ColorUtil.CYAN),
                          TowerTypeGroup.SPELL,
                          NavGridCellObjectAreaType.ONE_BY_ONE,
                          false,
						  true,
                          "Freeze", "Free. Explodes to stun nearby glitches");

        /// <summary>
        /// Passes two extra blueprint arguments that the other mine shapes do not pass.
        /// </summary>
        public static readonly TowerType CALTROP_TOWER =	//27
            new TowerType("CaltropTower", 1, 70, 150, 250,
                          new BlueprintMineShape(TowerShapeVectorType.XDROP, ColorUtil.GREEN, 0.5f, false),
                          TowerTypeGroup.SPELL,
                          NavGridCellObjectAreaType.ONE_BY_ONE,
                          false,
						  true,
                          "Spike", "Free. Damages glitches in sector");

        public static readonly TowerType BERSERKER_TOWER =	//28
            new TowerType("BerserkerTower", 1, 100, 300, 550,
                          new BlueprintMineShape(TowerShapeVectorType.LOSANGE, ColorUtil.RED),
                          TowerTypeGroup.SPELL,
                          NavGridCellObjectAreaType.ONE_BY_ONE,
                          false,
						  true,
                          "Overclock", "Free. Explodes to accelerate nearby tower programs");

        public static readonly TowerType MINE_TOWER =		//29
            new TowerType("MineTower", 1, 130, 600, 1250,
                          new BlueprintMineShape(TowerShapeVectorType.RECTANGLE, ColorUtil.YELLOW),
                          TowerTypeGroup.SPELL,
                          NavGridCellObjectAreaType.ONE_BY_ONE,
                          false,
						  true,
                          "Reformat", "Free. Explodes to destroy all nearby threats");






        /// <summary>
        /// Checked to be positive in the constructor; getDescriptions uses it to choose the version
        /// suffix.
        /// </summary>
        internal int levelCount_;
	    /// <summary>
	    /// Indexed directly by level in getCost, getConfig and getDescriptions, so an out-of-range
	    /// level throws from the list indexer.
	    /// </summary>
	    internal List<TowerCost> costs_ = new List<TowerCost>();
	    internal List<TowerConfiguration> configs_ = new List<TowerConfiguration>();
	    /// <summary>
	    /// Copied from the blueprint at construction and used to colour the tooltip's name line.
	    /// </summary>
	    internal Color color_;
	    internal ITowerShapeBlueprint shapeBlueprint_;
	    internal TowerTypeGroup group_;

        internal NavGridCellObjectAreaType gridShape_;
        internal bool obstacle_;
        internal string description_;
        internal string displayName_;
        internal uint unlockReq_;
        /// <summary>
        /// getUnlockCost chooses between unlockCost_ and adUnlockCost_ using EngineConstants.
        /// </summary>
        internal uint unlockCost_;
        internal uint adUnlockCost_;
        /// <summary>
        /// Read through mustResetCooldownOnRefund.
        /// </summary>
        internal bool resetCooldownOnRefund_;


        /// <summary>
        /// A null name skips all setup, which leaves every field at its default and registers the
        /// type with no group. Otherwise a level count below 1 throws before anything is stored.
        /// </summary>
        private TowerType(string name, int levelCount, uint unlockRequirement, uint unlockCost, uint adUnlockCost, ITowerShapeBlueprint shapeBlueprint, TowerTypeGroup typeGroup,
                          NavGridCellObjectAreaType gridShape, bool obstacle, bool resetCooldownOnRefund, string displayName, string description)
            : base(name)
        {
            if (name == null)
            {
                return;
            }
            else
            {
                if (levelCount <= 0)
                {
                    throw new System.Exception("TowerType must have at least 1 lvl");
                }

                this.shapeBlueprint_ = shapeBlueprint;
                this.group_ = typeGroup;
                // This call is what fills the group lists; the declaration order of the static
                // fields sets each group's order and default.
                this.group_.addTypeToGroup(this);

                // Setting Capacity only reserves room and adds no entries, so this constructor
                // does not set the counts of costs_ and configs_.
                this.costs_.Capacity = levelCount;
                this.configs_.Capacity = levelCount;
                this.levelCount_ = levelCount;

                // The colour comes from the blueprint rather than from a separate argument, so the
                // shape and the tooltip name share it.
                this.color_ = shapeBlueprint_.getColor();
                this.gridShape_ = gridShape;
                this.obstacle_ = obstacle;
                this.description_ = description;
                this.displayName_ = displayName;
                this.unlockReq_ = unlockRequirement;
                this.unlockCost_ = unlockCost;
                this.adUnlockCost_ = adUnlockCost;
                this.resetCooldownOnRefund_ = resetCooldownOnRefund;
            }
        }

        public string getDisplayName()
        {
            return displayName_;
        }

        /// <summary>
        /// Raw requirement value; unlike getUnlockCost, it does not depend on ad support.
        /// </summary>
        public uint getUnlockRequirement()
        {
            return unlockReq_;
        }

        /// <summary>
        /// Returns the ad cost when EngineConstants reports ads as supported, and the plain cost
        /// otherwise.
        /// </summary>
        public uint getUnlockCost()
        {
            if (EngineConstants.Instance.AD_SUPPORTED)
            {
                return adUnlockCost_;
            }
            else
            {
                return unlockCost_;
            }
        }

        /// <summary>
        /// Builds tooltip lines: a coloured name line, the description line, then any lines from
        /// the level's configuration. A built Lag at lvl 2 is named "Lag v1.2", a built Ping is
        /// "Ping v1", and an unbuilt type keeps its plain name.
        /// </summary>
        public List<Description> getDescriptions(int lvl, bool built, IStat stats)
        {
            string typeName = displayName_;
            if (built)
            {
                // add level version number if it is multi-leveled
                if (this.levelCount_ > 1)
                {
                    // Only lvl 0 to 4 get a suffix; any other level leaves the name bare.
                    switch (lvl)
                    {
                        case 0:
                            typeName = typeName + " v1.0";
                            break;
                        case 1:
                            typeName = typeName + " v1.1";
                            break;
                        case 2:
                            typeName = typeName + " v1.2";
                            break;
                        case 3:
                            typeName = typeName + " v1.3";
                            break;
                        case 4:
                            typeName = typeName + " v1.4";
                            break;
                    }
                }
                else
                {
                    typeName = typeName + " v1";
                }
            }

            List<Description> descriptions = new List<Description>();
            descriptions.Add(new Description(DescriptionType.NAME, typeName, color_));
            descriptions.Add(new Description(DescriptionType.DESCRIPTION, description_));
            
            // lvl must be a valid index into configs_; a null entry simply adds no configuration
            // lines.
            TowerConfiguration conf = configs_[lvl];
            if (conf != null)
            {
                descriptions.AddRange(conf.getDescriptions(stats));
            }
            
            return descriptions;
        }

        public string getDescriptionText()
        {
            return description_;
        }

        public Graphic getGraphic()
        {
            // Asks the blueprint for a new graphic on each call.
            Graphic gfx = shapeBlueprint_.createTowerShapeGfx();
            return gfx;
        }

        public NavGridCellObjectAreaType getGridShape()
        {
            return gridShape_;
        }

        /// <summary>
        /// At least 1 for any type constructed with a name, since the constructor rejects lower
        /// counts.
        /// </summary>
        public int getLevelCount()
        {
            return levelCount_;
        }

        public TowerCost getCost(int lvl)
        {
            // Hands back costs_[lvl].Clone() rather than the stored entry.
            return costs_[lvl].Clone() as TowerCost;
        }

        public TowerTypeGroup getGroup()
        {
            return group_;
        }

        /// <summary>
        /// Reference comparison with the first type registered in this type's group.
        /// </summary>
        public bool isDefault()
        {
            return group_.getDefaultType() == this;
        }
        
        public TowerConfiguration getConfig(int lvl)
        {
            return configs_[lvl];
        }

        public Color getColor()
        {
            return color_;
        }

        public bool mustResetCooldownOnRefund()
        {
            return resetCooldownOnRefund_;
        }
    }

    /// <summary>
    /// Named tower category; TowerType constructors fill its member list through addTypeToGroup.
    /// </summary>
    public class TowerTypeGroup : CustomEnum<TowerTypeGroup>
    {
        public static readonly TowerTypeGroup UTILITY = new TowerTypeGroup("Utility");
        public static readonly TowerTypeGroup SLOWING = new TowerTypeGroup("Slowing");
        public static readonly TowerTypeGroup STATUS = new TowerTypeGroup("Status");
        public static readonly TowerTypeGroup RAPID = new TowerTypeGroup("Rapid");
        public static readonly TowerTypeGroup HEAVY = new TowerTypeGroup("Heavy");
        public static readonly TowerTypeGroup SPELL = new TowerTypeGroup("Spell");

        /// <summary>
        /// Members in registration order; index 0 is the default.
        /// </summary>
        private List<TowerType> types_ = new List<TowerType>();

        public TowerTypeGroup(string name)
            : base(name)
        {
        }

        public bool containsType(TowerType type)
        {
            return types_.Contains(type);
        }

        internal void addTypeToGroup(TowerType type)
        {
            types_.Add(type);
        }

        /// <summary>
        /// Returns a new list built from types_, so callers can edit it without changing the
        /// group's own list.
        /// </summary>
        public List<TowerType> getTypes()
        {
            return new List<TowerType>(types_);
        }

        /// <summary>
        /// Index 0 of the registration order, which is the first TowerType field declared with this
        /// group, such as BASIC_TOWER for UTILITY.
        /// </summary>
        public TowerType getDefaultType()
        {
            return types_[0];
        }
    }
}
