/*
 * Enumerates the z groups that scene objects are sorted into. Several names are aliases that reuse
 * an existing instance rather than creating a new group: DECALS, TOWERS_SHADOW, TOWERS,
 * MAP_BTN_ID, MSG_LOG and FOG_OF_WAR. SceneObject.setZGroup treats a null group as DEFAULT.
 */
using Util;

namespace Scene
{
	public sealed class ZGroup : CustomEnum<ZGroup>
	{
		private ZGroup() : base(null) {}
		private ZGroup(string name) : base(name) {}
		
		public static readonly ZGroup BACKGROUND     = new ZGroup("Background");
		public static readonly ZGroup GRID           = new ZGroup("Grid");
		public static readonly ZGroup CHIPS          = new ZGroup("Chips");
		public static readonly ZGroup DEFAULT        = new ZGroup("Default");
		/// <summary>
		/// Same instance as DEFAULT, so decals and default objects are in one group and compare
		/// equal.
		/// </summary>
		public static readonly ZGroup DECALS         = DEFAULT;
		public static readonly ZGroup RANGE_OVERLAYS = new ZGroup("RangeOverlays");
		public static readonly ZGroup BASE_BOTTOM    = new ZGroup("BaseBottom");
		public static readonly ZGroup TOWERS_SHADOW  = BASE_BOTTOM;
		public static readonly ZGroup PARTICLES      = new ZGroup("Particles");
		public static readonly ZGroup BORDERS        = new ZGroup("Borders");
		public static readonly ZGroup UNITS          = new ZGroup("Units");
		public static readonly ZGroup SHIELDS        = new ZGroup("Shields");
		public static readonly ZGroup BASE_TOP       = new ZGroup("BaseTop");
		public static readonly ZGroup TOWERS         = BASE_TOP;
		public static readonly ZGroup FLYING_UNITS   = new ZGroup("FlyingUnits");
		public static readonly ZGroup TOWER_OVERLAYS = new ZGroup("TowerOverlays");
		public static readonly ZGroup MAP_BTN_ID     = TOWER_OVERLAYS;
		public static readonly ZGroup LIFEBARS       = new ZGroup("Lifebars");
		public static readonly ZGroup MSG_LOG        = LIFEBARS;
		public static readonly ZGroup ENERGY         = new ZGroup("Energy");
		public static readonly ZGroup FOG_OF_WAR     = ENERGY;
		public static readonly ZGroup CELL_SELECTION = new ZGroup("CellSelection");
		public static readonly ZGroup OVERLAY        = new ZGroup("Overlay");
		
		/// <summary>
		/// Internal, so only code in this assembly can place objects in it.
		/// </summary>
		internal static readonly ZGroup DEBUG        = new ZGroup("Debug");
	}
}
