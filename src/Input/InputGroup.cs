/*
 * Static fields initialise in textual order, so DEFAULT gets bit 0 and WIFI gets bit 8. ALL_GROUPS
 * is then 2^9 - 1 = 511, and NO_GROUP takes bit 9, outside that mask.
 */
namespace Input
{
	public class InputGroup
	{
		private static uint NextFlag = 0;

		public static readonly InputGroup DEFAULT		= new InputGroup();
		public static readonly InputGroup LOADING		= new InputGroup();
		public static readonly InputGroup MAIN_MENU		= new InputGroup();
		public static readonly InputGroup CONSOLE		= new InputGroup();
		public static readonly InputGroup GAMEPLAY		= new InputGroup();
		public static readonly InputGroup WORLD_MAP		= new InputGroup();
		public static readonly InputGroup PAUSE			= new InputGroup();
		public static readonly InputGroup RESEARCH		= new InputGroup();
		public static readonly InputGroup WIFI			= new InputGroup();

		public static readonly uint ALL_GROUPS			= (((uint)1) << (int)NextFlag) - 1;

		internal static readonly InputGroup NO_GROUP		= new InputGroup();

		/// <summary>
		/// Each new group claims the next bit, so a group declared after ALL_GROUPS is left out of
		/// that mask.
		/// </summary>
		public readonly uint flag_ = ((uint)1) << (int)NextFlag++;
	}
}
