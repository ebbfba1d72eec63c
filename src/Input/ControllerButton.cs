/*
 * A closed set of logical controller inputs that Controller uses as indices into its per-joystick
 * list. The private constructor means no values exist beyond the 22 declared here.
 */
using Util;

namespace Input
{
	public class ControllerButton : CustomEnum<ControllerButton>
	{
		private ControllerButton(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Face buttons, then start and select.
		/// </summary>
		public static readonly ControllerButton A				= new ControllerButton("a");
		public static readonly ControllerButton B				= new ControllerButton("b");
		public static readonly ControllerButton X				= new ControllerButton("x");
		public static readonly ControllerButton Y				= new ControllerButton("y");
		public static readonly ControllerButton START			= new ControllerButton("start");
		public static readonly ControllerButton SELECT			= new ControllerButton("select");
		/// <summary>
		/// D-pad directions, read as buttons or as half-axes depending on the layout.
		/// </summary>
		public static readonly ControllerButton UP				= new ControllerButton("up");
		public static readonly ControllerButton DOWN			= new ControllerButton("down");
		public static readonly ControllerButton LEFT			= new ControllerButton("left");
		public static readonly ControllerButton RIGHT			= new ControllerButton("right");
		/// <summary>
		/// Each stick axis is split into two one-directional entries, so a direction can be pressed
		/// or released like a button.
		/// </summary>
		public static readonly ControllerButton H_AXIS_1_L		= new ControllerButton("hAxis1Left");
		public static readonly ControllerButton H_AXIS_1_R		= new ControllerButton("hAxis1Right");
		public static readonly ControllerButton H_AXIS_2_L		= new ControllerButton("hAxis2Left");
		public static readonly ControllerButton H_AXIS_2_R		= new ControllerButton("hAxis2Right");
		public static readonly ControllerButton V_AXIS_1_U		= new ControllerButton("vAxis1Up");
		public static readonly ControllerButton V_AXIS_1_D		= new ControllerButton("vAxis1Down");
		public static readonly ControllerButton V_AXIS_2_U		= new ControllerButton("vAxis2Up");
		public static readonly ControllerButton V_AXIS_2_D		= new ControllerButton("vAxis2Down");
		/// <summary>
		/// Each combined entry reports the strongest state among a d-pad direction and the matching
		/// left-stick half.
		/// </summary>
		public static readonly ControllerButton COMBINED_UP		= new ControllerButton("combinedUp");
		public static readonly ControllerButton COMBINED_DOWN	= new ControllerButton("combinedDown");
		public static readonly ControllerButton COMBINED_LEFT	= new ControllerButton("combinedLeft");
		public static readonly ControllerButton COMBINED_RIGHT	= new ControllerButton("combinedRight");
	}
}
