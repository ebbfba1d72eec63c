/*
 * Maps one physical joystick onto the fixed set of ControllerButton entries, keeping one
 * ControllerInput per entry in btns_, indexed by button. setType picks a layout from the
 * controller type (and, for Xbox, the runtime platform) and rebuilds the entries. update then
 * polls each entry once per call, and getState and getAxis read the stored results. Plain buttons
 * read Unity key names built from the joystick number, half-axes read named Unity axes, and the
 * four combined entries merge a d-pad entry with the matching left-stick half. Call update before
 * reading, because states advance only there.
 */
using System.Collections.Generic;

using Util;

namespace Input
{
	public class Controller
	{
		/// <summary>
		/// joystick is the Unity joystick number that goes into every input name, so joystick 2
		/// gives names such as "joystick 2 button 0" and "AX2".
		/// </summary>
		public Controller(int joystick, ControllerType type)
		{
			joystick_ = joystick;
			// btns_ starts as a list of nulls, so the constructor depends on this call to fill it
			// before update or the getters run.
			setType(type);
		}

		internal void update()
		{
			// Entries update in index order. A combined entry reads its members' states when it
			// updates, so it sees this frame's states only if its members come earlier in that
			// order.
			for(int i = 0; i < ControllerButton.SIZE.val_; ++i)
			{
				btns_[i].update();
			}
		}

		public InputState getState(ControllerButton btn)
		{
			// Indexes btns_ by the button's value and returns the state that entry reached in the
			// last update call.
			return btns_[btn].getState();
		}

		public float getAxis(ControllerButton btn)
		{
			// Buttons report 1 or 0, half-axes report the raw axis value from the last update, and
			// combined entries report 0.
			return btns_[btn].getAxis();
		}

		internal void setType(ControllerType type)
		{
			// Rebuilds only when the type changes, so repeated calls with the same type keep every
			// entry and its state. A change replaces every entry, so all states restart at UP.
			if(type_ != type)
			{
				type_ = type;
				
				if(type_ == ControllerType.XBOX)
				{
					setupAsXbox();
				}
				else if(type_ == ControllerType.PS3)
				{
					setupAsPS3();
				}
				else
				{
					// Any other type, NONE included, gets the Xbox layout.
					setupAsXbox();
				}
			}
		}

		private void setupAsXbox()
		{
			// Standalone players on macOS and Windows use buttons 0 to 7 and read the d-pad from
			// axes A6 and A7. Every other platform reads the face buttons and the d-pad as
			// higher-numbered buttons.
			if(UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXPlayer
				|| UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer)
			{
				btns_[ControllerButton.A]			= new ControllerInputButton("joystick " + joystick_ + " button 0");
				btns_[ControllerButton.B]			= new ControllerInputButton("joystick " + joystick_ + " button 1");
				btns_[ControllerButton.X]			= new ControllerInputButton("joystick " + joystick_ + " button 2");
				btns_[ControllerButton.Y]			= new ControllerInputButton("joystick " + joystick_ + " button 3");
				btns_[ControllerButton.START]		= new ControllerInputButton("joystick " + joystick_ + " button 7");
				btns_[ControllerButton.SELECT]		= new ControllerInputButton("joystick " + joystick_ + " button 6");
				// Each axis feeds two entries, one per direction. positive true fires when the
				// value rises past the pressed threshold, and false fires when it falls past the
				// negative threshold.
				btns_[ControllerButton.UP]			= new ControllerInputAxis("A7" + joystick_, true);
				btns_[ControllerButton.DOWN]		= new ControllerInputAxis("A7" + joystick_, false);
				btns_[ControllerButton.LEFT]		= new ControllerInputAxis("A6" + joystick_, false);
				btns_[ControllerButton.RIGHT]		= new ControllerInputAxis("A6" + joystick_, true);
				// Horizontal axis #1 - the primary stick on the left
				btns_[ControllerButton.H_AXIS_1_L]	= new ControllerInputAxis("AX" + joystick_, false);
				btns_[ControllerButton.H_AXIS_1_R]	= new ControllerInputAxis("AX" + joystick_, true);
				// Vertical axis #1 - the primary stick on the left
				btns_[ControllerButton.V_AXIS_1_U]	= new ControllerInputAxis("AY" + joystick_, false);
				btns_[ControllerButton.V_AXIS_1_D]	= new ControllerInputAxis("AY" + joystick_, true);
				// Horizontal axis #2 - the secondary stick on the right
				btns_[ControllerButton.H_AXIS_2_L]	= new ControllerInputAxis("A4" + joystick_, false);
				btns_[ControllerButton.H_AXIS_2_R]	= new ControllerInputAxis("A4" + joystick_, true);
				// Vertical axis #2 - the secondary stick on the right
				btns_[ControllerButton.V_AXIS_2_U]	= new ControllerInputAxis("A5" + joystick_, false);
				btns_[ControllerButton.V_AXIS_2_D]	= new ControllerInputAxis("A5" + joystick_, true);
			}
			else
			{
				// Here the d-pad entries are plain buttons, so their getAxis returns 1 or 0 rather
				// than a signed value.
				btns_[ControllerButton.A]			= new ControllerInputButton("joystick " + joystick_ + " button 16");
				btns_[ControllerButton.B]			= new ControllerInputButton("joystick " + joystick_ + " button 17");
				btns_[ControllerButton.X]			= new ControllerInputButton("joystick " + joystick_ + " button 18");
				btns_[ControllerButton.Y]			= new ControllerInputButton("joystick " + joystick_ + " button 19");
				btns_[ControllerButton.START]		= new ControllerInputButton("joystick " + joystick_ + " button 9");
				btns_[ControllerButton.SELECT]		= new ControllerInputButton("joystick " + joystick_ + " button 10");
				btns_[ControllerButton.UP]			= new ControllerInputButton("joystick " + joystick_ + " button 5");
				btns_[ControllerButton.DOWN]		= new ControllerInputButton("joystick " + joystick_ + " button 6");
				btns_[ControllerButton.LEFT]		= new ControllerInputButton("joystick " + joystick_ + " button 7");
				btns_[ControllerButton.RIGHT]		= new ControllerInputButton("joystick " + joystick_ + " button 8");
				// Horizontal axis #1 - the primary stick on the left
				btns_[ControllerButton.H_AXIS_1_L]	= new ControllerInputAxis("AX" + joystick_, false);
				btns_[ControllerButton.H_AXIS_1_R]	= new ControllerInputAxis("AX" + joystick_, true);
				// Vertical axis #1 - the primary stick on the left
				btns_[ControllerButton.V_AXIS_1_U]	= new ControllerInputAxis("AY" + joystick_, false);
				btns_[ControllerButton.V_AXIS_1_D]	= new ControllerInputAxis("AY" + joystick_, true);
				// Horizontal axis #2 - the secondary stick on the right
				btns_[ControllerButton.H_AXIS_2_L]	= new ControllerInputAxis("A3" + joystick_, false);
				btns_[ControllerButton.H_AXIS_2_R]	= new ControllerInputAxis("A3" + joystick_, true);
				// Vertical axis #2 - the secondary stick on the right
				btns_[ControllerButton.V_AXIS_2_U]	= new ControllerInputAxis("A4" + joystick_, false);
				btns_[ControllerButton.V_AXIS_2_D]	= new ControllerInputAxis("A4" + joystick_, true);
			}

			// Combined entries hold references to the entries just created, so they must be built
			// after them. LEFT with H_AXIS_1_L, for example, reports a press from either the d-pad
			// or the left stick.
			btns_[ControllerButton.COMBINED_UP]		= new ControllerInputCombined(
				btns_[ControllerButton.UP], btns_[ControllerButton.V_AXIS_1_U]);
			btns_[ControllerButton.COMBINED_DOWN]	= new ControllerInputCombined(
				btns_[ControllerButton.DOWN], btns_[ControllerButton.V_AXIS_1_D]);
			btns_[ControllerButton.COMBINED_LEFT]	= new ControllerInputCombined(
				btns_[ControllerButton.LEFT], btns_[ControllerButton.H_AXIS_1_L]);
			btns_[ControllerButton.COMBINED_RIGHT]	= new ControllerInputCombined(
				btns_[ControllerButton.RIGHT], btns_[ControllerButton.H_AXIS_1_R]);
		}

		private void setupAsPS3()
		{
			// The PS3 layout uses one button numbering on every platform and reads the d-pad as
			// buttons 4 to 7.
			btns_[ControllerButton.A]			= new ControllerInputButton("joystick " + joystick_ + " button 14");
			btns_[ControllerButton.B]			= new ControllerInputButton("joystick " + joystick_ + " button 13");
			btns_[ControllerButton.X]			= new ControllerInputButton("joystick " + joystick_ + " button 15");
			btns_[ControllerButton.Y]			= new ControllerInputButton("joystick " + joystick_ + " button 12");
			btns_[ControllerButton.START]		= new ControllerInputButton("joystick " + joystick_ + " button 3");
			btns_[ControllerButton.SELECT]		= new ControllerInputButton("joystick " + joystick_ + " button 0");
			btns_[ControllerButton.UP]			= new ControllerInputButton("joystick " + joystick_ + " button 4");
			btns_[ControllerButton.DOWN]		= new ControllerInputButton("joystick " + joystick_ + " button 6");
			btns_[ControllerButton.LEFT]		= new ControllerInputButton("joystick " + joystick_ + " button 7");
			btns_[ControllerButton.RIGHT]		= new ControllerInputButton("joystick " + joystick_ + " button 5");
			// Horizontal axis #1 - the primary stick on the left
			btns_[ControllerButton.H_AXIS_1_L]	= new ControllerInputAxis("AX" + joystick_, false);
			btns_[ControllerButton.H_AXIS_1_R]	= new ControllerInputAxis("AX" + joystick_, true);
			// Vertical axis #1 - the primary stick on the left
			btns_[ControllerButton.V_AXIS_1_U]	= new ControllerInputAxis("AY" + joystick_, false);
			btns_[ControllerButton.V_AXIS_1_D]	= new ControllerInputAxis("AY" + joystick_, true);
			// Horizontal axis #2 - the secondary stick on the right
			btns_[ControllerButton.H_AXIS_2_L]	= new ControllerInputAxis("A3" + joystick_, false);
			btns_[ControllerButton.H_AXIS_2_R]	= new ControllerInputAxis("A3" + joystick_, true);
			// Vertical axis #2 - the secondary stick on the right
			btns_[ControllerButton.V_AXIS_2_U]	= new ControllerInputAxis("A4" + joystick_, false);
			btns_[ControllerButton.V_AXIS_2_D]	= new ControllerInputAxis("A4" + joystick_, true);

			// Same merge as in setupAsXbox, and it must follow the entries above for the same
			// reason.
			btns_[ControllerButton.COMBINED_UP]		= new ControllerInputCombined(
				btns_[ControllerButton.UP], btns_[ControllerButton.V_AXIS_1_U]);
			btns_[ControllerButton.COMBINED_DOWN]	= new ControllerInputCombined(
				btns_[ControllerButton.DOWN], btns_[ControllerButton.V_AXIS_1_D]);
			btns_[ControllerButton.COMBINED_LEFT]	= new ControllerInputCombined(
				btns_[ControllerButton.LEFT], btns_[ControllerButton.H_AXIS_1_L]);
			btns_[ControllerButton.COMBINED_RIGHT]	= new ControllerInputCombined(
				btns_[ControllerButton.RIGHT], btns_[ControllerButton.H_AXIS_1_R]);
		}

		/// <summary>
		/// Unity joystick number; ControllerInputSource starts these at 1.
		/// </summary>
		private int joystick_;

		/// <summary>
		/// One slot per ControllerButton value, indexed by button; every slot is null until setType
		/// applies a layout.
		/// </summary>
		private List<ControllerInput> btns_ = ListUtil.CreateNulled<ControllerInput>(ControllerButton.SIZE.val_);

		/// <summary>
		/// The last type applied; setType compares against it to skip an unneeded rebuild.
		/// </summary>
		private ControllerType type_;
	}
}
