/*
 * Holds categorized text lines. Each Description pairs a DescriptionType with text and a color,
 * can be filled from data through its loadable parameter list, and sorts by category and then by
 * text. DescriptionType is a fixed set of named categories that carries a label color and measures
 * its label width once, in game mode. DescriptionUtil converts an attack speed into an ATK_SPD
 * entry with a coarse speed word.
 */
using System;
using System.Collections.Generic;

using Gfx;
using Input;
using Loading;
using Scene;
using Math;
using Util;

using UnityEngine;

namespace Game
{
	/**
	 * A human-readable description containing the catagory of
	 * the description and the content of the description.
	 */
	public class Description : ICloneable
	{
		private Description() {}
		
		/// <summary>
		/// Without an explicit color, the text color defaults to ColorUtil.WHITE.
		/// </summary>
		public Description(DescriptionType type, string desc)
			: this(type, desc, ColorUtil.WHITE)
		{
		}
		
		public Description(DescriptionType type, string desc, Color color)
		{
			type_ = type;
			desc_ = desc;
			color_ = color;
		}
		
		/// <summary>
		/// This orders by category value first and breaks ties by text, giving a negative, zero or
		/// positive result. Entries of the same category therefore sort alphabetically within it.
		/// </summary>
		public static int DescriptionCompare(Description lhs, Description rhs)
		{
			int diff = lhs.type_.val_ - rhs.type_.val_;
			if (diff == 0)
			{
				return CompareFunctions.CompareString(lhs.desc_, rhs.desc_);
			}
			return diff;
		}
		
		/// <summary>
		/// Each loadable sets a private field by name, so renaming type_, desc_ or color_ breaks
		/// loading. The defaults are DMG, an empty string and white.
		/// </summary>
		private static List<Loadable> GetLoadableParams()
		{
			List<Loadable> loadables = new List<Loadable>();
			loadables.Add(LoadableCustomEnum.CreateInstance<DescriptionType>("Type", DescriptionType.DMG, LoadableUtil.SetVarByNameCallback<Description,DescriptionType>("type_"), true));
			loadables.Add(LoadableString.CreateInstance("Description", string.Empty, LoadableUtil.SetVarByNameCallback<Description,string>("desc_")));
			loadables.Add(LoadableColor.CreateInstance("Color", Color.white, LoadableUtil.SetVarByNameCallback<Description,Color>("color_")));
			return loadables;
		}
		
		public DescriptionType getType()
		{
			return type_;
		}
		
		public string getDescription()
		{
			return desc_;
		}
		
		public Color getColor()
		{
			return color_;
		}
		
// ICloneable:

		public object Clone()
		{
			// The clone is a new object with the same category, text and color.
			return new Description(type_, desc_, color_);
		}
		
		private DescriptionType type_;
		private string desc_;
		private Color color_;
	}
	
	/**
	 * This is a fixed enumeration of description categories.
	 */
	public class DescriptionType : CustomEnum<DescriptionType>
	{
		/// <summary>
		/// This must be declared above the instances below. C# runs static initializers in textual
		/// order, and each instance reads this color in its constructor. Reassigning it later does
		/// not change colors already stored in existing instances.
		/// </summary>
		public static Color DEFAULT_LABEL_COLOR = ColorUtil.LightenedCopy(ColorUtil.GREEN,
			2.0f/3.0f);
		
		/// <summary>
		/// Each string is the display name measured by getLabelWidth.
		/// </summary>
		public static readonly DescriptionType NAME = new DescriptionType("Name");
		public static readonly DescriptionType SHORTCUT = new DescriptionType("Shortcut Key");
		public static readonly DescriptionType COST = new DescriptionType("Cost");
		public static readonly DescriptionType UPGRADE_COST = new DescriptionType("Upgrade");
		public static readonly DescriptionType HP = new DescriptionType("Health");
		public static readonly DescriptionType DMG = new DescriptionType("Damage");
		public static readonly DescriptionType DMG_OVER_TIME = new DescriptionType("Damage ");
		public static readonly DescriptionType EXPLOSION_DMG = new DescriptionType("Explosion");
		public static readonly DescriptionType MOLTEN_DMG = new DescriptionType("Heat");
		public static readonly DescriptionType CLUSTER_DMG = new DescriptionType("Clusters");
		public static readonly DescriptionType DEF = new DescriptionType("Defense");
		public static readonly DescriptionType ATK_SPD = new DescriptionType("Atk Speed");
		public static readonly DescriptionType DELAY = new DescriptionType("Atk Delay");
		public static readonly DescriptionType AREA = new DescriptionType("Area");
		public static readonly DescriptionType EFFECT = new DescriptionType("Effect");
		public static readonly DescriptionType TARGETS = new DescriptionType("Targets");
		public static readonly DescriptionType BOUNCES = new DescriptionType("Bounces");
		public static readonly DescriptionType SLOW = new DescriptionType("Slow");
		public static readonly DescriptionType STUN = new DescriptionType("Stun");
		public static readonly DescriptionType ARMOR_BREAK = new DescriptionType("Defense Loss");
		public static readonly DescriptionType BUFF = new DescriptionType("Boost");
		public static readonly DescriptionType DEBUFF = new DescriptionType("Loss");
		public static readonly DescriptionType DISTANCE = new DescriptionType("Distance");
		public static readonly DescriptionType DURATION = new DescriptionType("Duration");
		public static readonly DescriptionType COOLDOWN = new DescriptionType("Cooldown");
		public static readonly DescriptionType DESCRIPTION = new DescriptionType("Description");
		public static readonly DescriptionType GAME_TIME = new DescriptionType("Game Time");
		public static readonly DescriptionType TOWERS_BUILT = new DescriptionType("Towers Built");
		public static readonly DescriptionType WORKERS_BUILT = new DescriptionType("Workers Built");
		public static readonly DescriptionType MINERALS_MINED = new DescriptionType("Minerals Mined");
		public static readonly DescriptionType ENERGY_GATHERED = new DescriptionType("Energy Acquired");
		public static readonly DescriptionType ENERGY_MISSED = new DescriptionType("Energy Missed");
		public static readonly DescriptionType SHIELDS_LOST = new DescriptionType("Shields Lost");
		public static readonly DescriptionType INVADERS_DESTROYED = new DescriptionType("Invaders Destroyed");
		public static readonly DescriptionType MINIONS_STOPPED = new DescriptionType("Minions");
		public static readonly DescriptionType LEADERS_STOPPED = new DescriptionType("Leaders");
		public static readonly DescriptionType BOSSES_STOPPED = new DescriptionType("Bosses");
		public static readonly DescriptionType TIME_MULTIPLIER = new DescriptionType("Time Multiplier");
		public static readonly DescriptionType SHIELD_MULTIPLIER = new DescriptionType("Server Encryption Bonus");
		public static readonly DescriptionType SCORE = new DescriptionType("Score");
		
		public float getLabelWidth()
		{
			// A width of zero means the label has not been measured yet. If measuring yields zero,
			// or the call happens outside game mode or with no name, the next call tries again.
			if (width_ <= 1e-06f && name_ != null && EditorUtilWrapper.IN_GAME_MODE)
			{
				AABBox dims = new AABBox();
				// A temporary label is created only to read its bounds, then freed right away.
				Text label = UiMgr.CreateLabelText(name_, -1, ref dims);
				label.free();
				width_ = dims.width_;
			}
			
			return width_;
		}
		
		public Color getLabelColor()
		{
			return labelColor_;
		}
		
		private DescriptionType(string name) : this(name, DEFAULT_LABEL_COLOR)
		{
		}
		
		private DescriptionType(string name, Color labelColor)
		: base(name)
		{
			// With a null name, labelColor_ stays at default(Color) instead of the label color.
			if (name != null)
				this.labelColor_ = labelColor;
		}
		
// data
		
		private float width_;
		private Color labelColor_;
	}
	
	public static class DescriptionUtil
	{
		/// <summary>
		/// These thresholds are delays in seconds between attacks.
		/// </summary>
		private static readonly float SUPER_SLOW_DELAY = 3.5f;
		private static readonly float VERY_SLOW_DELAY = 2.5f;
		private static readonly float VERY_FAST_DELAY = 0.5f;
		private static readonly float SUPER_FAST_DELAY = 0.285f;
		
		/// <summary>
		/// The speed is converted to a delay of 1/speed and compared with the thresholds. For
		/// example, speed 0.25 gives 4 s (Slowest), 2 gives exactly 0.5 s (Fast, since it is not
		/// below 0.5), and 4 gives 0.25 s (Fastest).
		/// </summary>
		public static void AddSpeedDescriptionIfNeeded(List<Description> descriptions, float speed)
		{
			// A speed of zero gives an infinite delay, which is reported as Slowest.
			float ad_in_seconds = 1.0f / speed;
			// Delays within about a millionth of one second count as normal speed and add no
			// entry.
			if (ad_in_seconds > 1.000001f)
			{
				if (ad_in_seconds > SUPER_SLOW_DELAY)
				{
					descriptions.Add(new Description(DescriptionType.ATK_SPD, "Slowest"));
				}
				else if (ad_in_seconds > VERY_SLOW_DELAY)
				{
					descriptions.Add(new Description(DescriptionType.ATK_SPD, "Very Slow"));
				}
				else
				{
					descriptions.Add(new Description(DescriptionType.ATK_SPD, "Slow"));
				}
			}
			else if (ad_in_seconds < 0.999999f)
			{
				if (ad_in_seconds < SUPER_FAST_DELAY)
				{
					descriptions.Add(new Description(DescriptionType.ATK_SPD, "Fastest"));
				}
				else if (ad_in_seconds < VERY_FAST_DELAY)
				{
					descriptions.Add(new Description(DescriptionType.ATK_SPD, "Very Fast"));
				}
				else
				{
					descriptions.Add(new Description(DescriptionType.ATK_SPD, "Fast"));
				}
			}
		}
	}
}
