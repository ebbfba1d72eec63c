/*
 * Defines the fixed set of physical inputs that actions can be bound to, as enum-like static
 * instances of a CustomEnum subclass. Each instance carries a source type and an integer code.
 * InputMgr uses the type to pick the keyboard, mouse or controller source, then passes the code to
 * that source's getKeyState. Keyboard and mouse keys are listed as static fields. Controller
 * buttons for every configured controller are generated in a loop run by the last static field
 * initializer, so they exist once the class is initialized but have no field of their own.
 */
using UnityEngine;
using Util;

// A class for representing the user's current input in a cross-platform friendly way
// Each input that can be mapped to an action has to have a unique hashcode 
// in C# enums cannot have fields, I want an InputKey class that can contain information about the key
// that is corresponding to it, while still being usable as a regular enum
// as such CustomEnum has to be implemented
namespace Input
{
   public class InputKey : CustomEnum<InputKey>
   {
      /// <summary>
      /// Chooses which input source answers for this key; InputMgr.getActionState uses it as the
      /// index into its source list, so it must be one of the three InputSourceType values that
      /// init fills in.
      /// </summary>
      internal InputSourceType type_;
      /// <summary>
      /// Code looked up inside the chosen source. Keyboard codes must equal the integer KeyCode
      /// that InputListener.OnGUI forwards; pressing A arrives as (int)KeyCode.A, which is 97,
      /// matching the A field below. Controller codes are the block offsets computed in
      /// GenerateControllerInputKeys.
      /// </summary>
      internal int keyValue_;

      /// <summary>
      /// Private so the set of keys is closed: only the static fields and the controller generator
      /// below create instances, each passing its display name to the CustomEnum base.
      /// </summary>
      private InputKey(string name, InputSourceType type, int keyValue) : base(name)
      {
         if (name != null || name != string.Empty)
         {
            type_ = type;
            keyValue_ = keyValue;
         }
      }

      /// <summary>
      /// Creates one CONTROLLER key per button per controller, named "P&lt;n&gt; &lt;button
      /// name&gt;". Codes are laid out in contiguous blocks of ControllerButton.SIZE per
      /// controller, so they never overlap between controllers: with a SIZE of 16, P1 gets codes 0
      /// to 15 and P2 gets 16 to 31.
      /// </summary>
      static bool GenerateControllerInputKeys()
      {
         int numControllers = Glitch.EngineConstants.Instance.NUMBER_OF_CONTROLLERS;
         for (int i = 0; i < numControllers; i++)
         {
            // Controllers are numbered from 1 in the name while the loop index starts at 0, so i =
            // 0 gives "P1".
            string controllerName = "P" + (i + 1);
            int codeStart = i * (int)ControllerButton.SIZE;
            int size = ControllerButton.SIZE;
            for (int j = 0; j < size; j++)
            {
               // Typecast turns the loop index back into its ControllerButton so that button's
               // name_ can go into the key's name.
               ControllerButton controllerButton = ControllerButton.Typecast(j);
               // The new key is not kept in a field or list here; the constructor call is this
               // step's only effect within this class.
               InputKey controllerKey = new InputKey(controllerName + " " + controllerButton.name_,
                  InputSourceType.CONTROLLER, codeStart + j);
            }
         }
         // The result only gives the Initialized field a value; nothing in this class reads it.
         return true;
      }

      /// <summary>
      /// Letter codes run 97 to 122, the integer values Unity's KeyCode uses for A to Z. A new
      /// keyboard key must use its KeyCode integer so the keyboard source sees the codes OnGUI
      /// forwards.
      /// </summary>
      public static readonly InputKey A = new InputKey("A", InputSourceType.KEYBOARD, 97);
      public static readonly InputKey B = new InputKey("B", InputSourceType.KEYBOARD, 98);
      public static readonly InputKey C = new InputKey("C", InputSourceType.KEYBOARD, 99);
      public static readonly InputKey D = new InputKey("D", InputSourceType.KEYBOARD, 100);
      public static readonly InputKey E = new InputKey("E", InputSourceType.KEYBOARD, 101);
      public static readonly InputKey F = new InputKey("F", InputSourceType.KEYBOARD, 102);
      public static readonly InputKey G = new InputKey("G", InputSourceType.KEYBOARD, 103);
      public static readonly InputKey H = new InputKey("H", InputSourceType.KEYBOARD, 104);
      public static readonly InputKey I = new InputKey("I", InputSourceType.KEYBOARD, 105);
      public static readonly InputKey J = new InputKey("J", InputSourceType.KEYBOARD, 106);
      public static readonly InputKey K = new InputKey("K", InputSourceType.KEYBOARD, 107);
      public static readonly InputKey L = new InputKey("L", InputSourceType.KEYBOARD, 108);
      public static readonly InputKey M = new InputKey("M", InputSourceType.KEYBOARD, 109);
      public static readonly InputKey N = new InputKey("N", InputSourceType.KEYBOARD, 110);
      public static readonly InputKey O = new InputKey("O", InputSourceType.KEYBOARD, 111);
      public static readonly InputKey P = new InputKey("P", InputSourceType.KEYBOARD, 112);
      public static readonly InputKey Q = new InputKey("Q", InputSourceType.KEYBOARD, 113);
      public static readonly InputKey R = new InputKey("R", InputSourceType.KEYBOARD, 114);
      public static readonly InputKey S = new InputKey("S", InputSourceType.KEYBOARD, 115);
      public static readonly InputKey T = new InputKey("T", InputSourceType.KEYBOARD, 116);
      public static readonly InputKey U = new InputKey("U", InputSourceType.KEYBOARD, 117);
      public static readonly InputKey V = new InputKey("V", InputSourceType.KEYBOARD, 118);
      public static readonly InputKey W = new InputKey("W", InputSourceType.KEYBOARD, 119);
      public static readonly InputKey X = new InputKey("X", InputSourceType.KEYBOARD, 120);
      public static readonly InputKey Y = new InputKey("Y", InputSourceType.KEYBOARD, 121);
      public static readonly InputKey Z = new InputKey("Z", InputSourceType.KEYBOARD, 122);
      /// <summary>
      /// Arrow, keypad and modifier codes follow the same KeyCode numbering, which is not ordered
      /// left to right: ARROW_LEFT is 276 while ARROW_RIGHT is 275, and the left Ctrl and Shift
      /// keys have the higher codes.
      /// </summary>
      public static readonly InputKey ARROW_LEFT = new InputKey("Arrow Left", InputSourceType.KEYBOARD, 276);
      public static readonly InputKey ARROW_RIGHT = new InputKey("Arrow Right", InputSourceType.KEYBOARD, 275);
      public static readonly InputKey ARROW_UP = new InputKey("Arrow Up", InputSourceType.KEYBOARD, 273);
      public static readonly InputKey ARROW_DOWN = new InputKey("Arrow Down", InputSourceType.KEYBOARD, 274);
      public static readonly InputKey SPACEBAR = new InputKey("Spacebar", InputSourceType.KEYBOARD, 32);
      public static readonly InputKey ALPHA_1 = new InputKey("alpha_1", InputSourceType.KEYBOARD, 49);
      public static readonly InputKey ALPHA_2 = new InputKey("alpha_2", InputSourceType.KEYBOARD, 50);
      public static readonly InputKey ALPHA_3 = new InputKey("alpha_3", InputSourceType.KEYBOARD, 51);
      public static readonly InputKey ALPHA_4 = new InputKey("alpha_4", InputSourceType.KEYBOARD, 52);
      public static readonly InputKey ALPHA_5 = new InputKey("alpha_5", InputSourceType.KEYBOARD, 53);
      public static readonly InputKey ALPHA_6 = new InputKey("alpha_6", InputSourceType.KEYBOARD, 54);
      public static readonly InputKey ALPHA_7 = new InputKey("alpha_7", InputSourceType.KEYBOARD, 55);
      public static readonly InputKey ALPHA_8 = new InputKey("alpha_8", InputSourceType.KEYBOARD, 56);
      public static readonly InputKey ALPHA_9 = new InputKey("alpha_9", InputSourceType.KEYBOARD, 57);
      public static readonly InputKey ALPHA_0 = new InputKey("alpha_0", InputSourceType.KEYBOARD, 48);
      public static readonly InputKey KEYPAD_1 = new InputKey("keypad_1", InputSourceType.KEYBOARD, 257);
      public static readonly InputKey KEYPAD_2 = new InputKey("keypad_2", InputSourceType.KEYBOARD, 258);
      public static readonly InputKey KEYPAD_3 = new InputKey("keypad_3", InputSourceType.KEYBOARD, 259);
      public static readonly InputKey KEYPAD_4 = new InputKey("keypad_4", InputSourceType.KEYBOARD, 260);
      public static readonly InputKey KEYPAD_5 = new InputKey("keypad_5", InputSourceType.KEYBOARD, 261);
      public static readonly InputKey KEYPAD_6 = new InputKey("keypad_6", InputSourceType.KEYBOARD, 262);
      public static readonly InputKey KEYPAD_7 = new InputKey("keypad_7", InputSourceType.KEYBOARD, 263);
      public static readonly InputKey KEYPAD_8 = new InputKey("keypad_8", InputSourceType.KEYBOARD, 264);
      public static readonly InputKey KEYPAD_9 = new InputKey("keypad_9", InputSourceType.KEYBOARD, 265);
      public static readonly InputKey KEYPAD_0 = new InputKey("keypad_0", InputSourceType.KEYBOARD, 256);
      public static readonly InputKey ESCAPE = new InputKey("Escape", InputSourceType.KEYBOARD, 27);
      public static readonly InputKey RETURN = new InputKey("Return", InputSourceType.KEYBOARD, 13);
      public static readonly InputKey KEYPAD_ENTER = new InputKey("KeypadEnter", InputSourceType.KEYBOARD, 271);
      public static readonly InputKey BACKSPACE = new InputKey("Backspace", InputSourceType.KEYBOARD, 8);
      public static readonly InputKey DELETE = new InputKey("Delete", InputSourceType.KEYBOARD, 127);
      public static readonly InputKey CTRL_L = new InputKey("Ctrl L", InputSourceType.KEYBOARD, 306);
      public static readonly InputKey CTRL_R = new InputKey("Ctrl R", InputSourceType.KEYBOARD, 305);
      public static readonly InputKey SHIFT_L = new InputKey("Shift L", InputSourceType.KEYBOARD, 304);
      public static readonly InputKey SHIFT_R = new InputKey("Shift R", InputSourceType.KEYBOARD, 303);
      public static readonly InputKey TILDA = new InputKey("~", InputSourceType.KEYBOARD, 96);
      public static readonly InputKey TAB = new InputKey("Tab", InputSourceType.KEYBOARD, 9);
      /// <summary>
      /// Mouse keys take their codes from MouseInputSource constants instead of KeyCode values;
      /// InputListener.OnGUI hands the mouse source Event.button rather than a key code.
      /// </summary>
      public static readonly InputKey LEFT_CLICK = new InputKey("Left Click",
         InputSourceType.MOUSE, MouseInputSource.LEFT_CLICK_CODE);
      public static readonly InputKey RIGHT_CLICK = new InputKey("Right Click",
         InputSourceType.MOUSE, MouseInputSource.RIGHT_CLICK_CODE);

      /// <summary>
      /// Static field initializers run in textual order, so placing this last means every keyboard
      /// and mouse key above is created before the controller keys.
      /// </summary>
      private static readonly bool Initialized = GenerateControllerInputKeys();
   }


}
