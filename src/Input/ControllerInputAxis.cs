/*
 * Turns one direction of a Unity axis into button-like states. It uses a higher threshold to press
 * and a lower one to release, so small wobble near the edge does not toggle the state.
 */
using UnityEngine;

namespace Input
{
	public class ControllerInputAxis : ControllerInput
	{
		public ControllerInputAxis(string inputIdentifier, bool positive)
			: base(inputIdentifier)
		{
			positive_ = positive;
		}

		public override void update()
		{
			float value = UnityEngine.Input.GetAxis(identifier_);

			// A press needs the value to cross the pressed threshold since the last update. With
			// thresholds of 0.75 and 0.5, a positive axis going from 0.6 to 0.8 presses, then 0.6
			// stays DOWN, and 0.4 releases.
			if(state_ != InputState.PRESSED && state_ != InputState.DOWN && wasPressed(value))
			{
				state_ = InputState.PRESSED;
			}
			else if((state_ == InputState.PRESSED || state_ == InputState.DOWN) && wasReleased(value))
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

			lastAxisVal_ = value;
		}

		private bool wasPressed(float newAxisVal)
		{
			if(positive_)
			{
				return lastAxisVal_ < AXIS_PRESSED_THRESHOLD && newAxisVal >= AXIS_PRESSED_THRESHOLD;
			}

			return lastAxisVal_ > -AXIS_PRESSED_THRESHOLD && newAxisVal <= -AXIS_PRESSED_THRESHOLD;
		}

		private bool wasReleased(float newAxisVal)
		{
			if(positive_)
			{
				return lastAxisVal_ >= AXIS_RELEASED_THRESHOLD && newAxisVal < AXIS_RELEASED_THRESHOLD;
			}

			return lastAxisVal_ <= -AXIS_RELEASED_THRESHOLD && newAxisVal > -AXIS_RELEASED_THRESHOLD;
		}

		public override float getAxis()
		{
			return lastAxisVal_;
		}

		private bool positive_;
		private float lastAxisVal_;
	}
}
