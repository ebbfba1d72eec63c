/*
 * Merges several inputs into one state: DOWN if any member is DOWN, otherwise PRESSED if any
 * member is, otherwise RELEASED if any is, otherwise UP. It keeps no history of its own, so one
 * held member masks press and release edges on the others. getAxis always reports 0.
 */
using System.Collections.Generic;

namespace Input
{
	public class ControllerInputCombined : ControllerInput
	{
		public ControllerInputCombined(params ControllerInput[] inputs)
			: base("CombinedInput")
		{
			inputs_ = new List<ControllerInput>(inputs);

			// Sets an initial state from the members as they currently stand.
			updateState();
		}

		private void updateState()
		{
			int downCount = 0;
			int pressedCount = 0;
			int releasedCount = 0;

			foreach(ControllerInput input in inputs_)
			{
				if(input.getState() == InputState.DOWN)
				{
					downCount++;
				}
				else if(input.getState() == InputState.PRESSED)
				{
					pressedCount++;
				}
				else if(input.getState() == InputState.RELEASED)
				{
					releasedCount++;
				}
			}

			if(downCount > 0)
			{
				state_ = InputState.DOWN;
			}
			else if(pressedCount > 0)
			{
				state_ = InputState.PRESSED;
			}
			else if(releasedCount > 0)
			{
				state_ = InputState.RELEASED;
			}
			else
			{
				state_ = InputState.UP;
			}
		}

		public override void update()
		{
			updateState();
		}

		public override float getAxis()
		{
			return 0f;
		}

		private List<ControllerInput> inputs_;
	}
}
