/*
 * Tracks a Unity key name as a button. State moves from PRESSED to DOWN, or from RELEASED to UP,
 * one update after each edge.
 */
using UnityEngine;

namespace Input
{
	public class ControllerInputButton : ControllerInput
	{
		public ControllerInputButton(string inputIdentifier)
			: base(inputIdentifier) { }

		public override void update()
		{
			if(UnityEngine.Input.GetKeyDown(identifier_))
			{
				state_ = InputState.PRESSED;
			}
			else if(UnityEngine.Input.GetKeyUp(identifier_))
			{
				state_ = InputState.RELEASED;
			}
			else if(state_ == InputState.PRESSED)
			{
				state_ = InputState.DOWN;
			}
			else if(state_ == InputState.RELEASED)
			{
				state_ = InputState.UP;
			}
		}

		public override float getAxis()
		{
			// Reads as 1 while held and 0 otherwise.
			if(state_ == InputState.PRESSED || state_ == InputState.DOWN)
			{
				return 1f;
			}

			return 0f;
		}

		private float timeRemaining_;
	}
}
