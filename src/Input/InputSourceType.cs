/*
 * Names the three kinds of input source, used by InputKey.type_ and as the index of InputMgr's
 * source list.
 */
using Util;

namespace Input
{
   public class InputSourceType : CustomEnum<InputSourceType>
   {
      private InputSourceType(string name) : base(name)
      {

      }

      public static readonly InputSourceType KEYBOARD = new InputSourceType("Keyboard");
      public static readonly InputSourceType MOUSE = new InputSourceType("Mouse");
      public static readonly InputSourceType CONTROLLER = new InputSourceType("Controller");
   }
}
