/*
 * Classifies a joystick by the name Unity reports for it.
 */
using Util;

namespace Input
{
	public class ControllerType : CustomEnum<ControllerType>
	{
		private ControllerType(string name)
			: base(name)
		{
		}

		public static ControllerType GetTypeFromJoystickName(string joystickName)
		{
			if(joystickName == string.Empty)
			{
				return NONE;
			}

			// The match ignores case. Any non-empty name without "xbox" is treated as PS3, and an
			// empty name is treated as no device.
			if(joystickName.ToLower().Contains("xbox"))
			{
				return XBOX;
			}
			else
			{
				return PS3;
			}
		}

		public static readonly ControllerType NONE = new ControllerType("none");
		public static readonly ControllerType XBOX = new ControllerType("xbox");
		public static readonly ControllerType PS3 = new ControllerType("ps3");
	}
}
