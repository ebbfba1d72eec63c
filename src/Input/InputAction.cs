/*
 * Named actions the input system can bind and listen for; each value's name matches its field
 * name.
 */
using Util;

namespace Input
{
	public class InputAction : CustomEnum<InputAction>
	{
		/// <summary>
		/// The constructor is public, unlike ControllerButton's, so other code can create actions
		/// beyond those listed here.
		/// </summary>
		public InputAction(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Game actions: movement, start, the six tower slots, and selling or upgrading a tower.
		/// </summary>
		public static readonly InputAction MOVE_LEFT		= new InputAction("MOVE_LEFT");
		public static readonly InputAction MOVE_RIGHT		= new InputAction("MOVE_RIGHT");
		public static readonly InputAction MOVE_UP			= new InputAction("MOVE_UP");
		public static readonly InputAction MOVE_DOWN		= new InputAction("MOVE_DOWN");
		public static readonly InputAction START			= new InputAction("START");
		public static readonly InputAction TOWER_1			= new InputAction("TOWER_1");
		public static readonly InputAction TOWER_2			= new InputAction("TOWER_2");
		public static readonly InputAction TOWER_3			= new InputAction("TOWER_3");
		public static readonly InputAction TOWER_4			= new InputAction("TOWER_4");
		public static readonly InputAction TOWER_5			= new InputAction("TOWER_5");
		public static readonly InputAction TOWER_6			= new InputAction("TOWER_6");
		public static readonly InputAction SELL_TOWER		= new InputAction("SELL_TOWER");
		public static readonly InputAction UPGRADE_TOWER	= new InputAction("UPGRADE_TOWER");

		/// <summary>
		/// Mouse buttons and keyboard keys, each exposed as an action of its own.
		/// </summary>
		public static readonly InputAction LEFT_MOUSE		= new InputAction("LEFT_MOUSE");
		public static readonly InputAction RIGHT_MOUSE		= new InputAction("RIGHT_MOUSE");
		public static readonly InputAction TILDE			= new InputAction("TILDE");
		public static readonly InputAction TAB				= new InputAction("TAB");
		public static readonly InputAction CTRL				= new InputAction("CTRL");
		public static readonly InputAction SHIFT			= new InputAction("SHIFT");
		public static readonly InputAction SPACE			= new InputAction("SPACE");
		public static readonly InputAction BACK				= new InputAction("BACK");
		public static readonly InputAction BACKSPACE		= new InputAction("BACKSPACE");
		public static readonly InputAction DELETE			= new InputAction("DELETE");
		public static readonly InputAction ENTER			= new InputAction("ENTER");
		public static readonly InputAction ESCAPE			= new InputAction("ESCAPE");
	}
}
