/*
 * Four button states: UP and DOWN are steady, while PRESSED and RELEASED mark a change and are
 * turned into DOWN and UP by InputSourceUtil.DecayKeyStates.
 */
using Util;

//Generic states for typical keyboard/controller buttons
namespace Input
{
   public class InputState : CustomEnum<InputState>
   {
      public InputState(string name) : base(name)
      {

      }

      public static readonly InputState UP = new InputState("UP");
      public static readonly InputState RELEASED = new InputState("RELEASED");
      public static readonly InputState PRESSED = new InputState("PRESSED");
      public static readonly InputState DOWN = new InputState("DOWN");
   } 
}
