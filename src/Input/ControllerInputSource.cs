/*
 * Owns one Controller per slot, up to NUMBER_OF_CONTROLLERS, and answers key queries by decoding a
 * key code into a controller and a button. Each update first checks Unity's joystick names for
 * changes and retypes any slot whose name changed, then updates every controller.
 */
using System.Collections.Generic;

using UnityEngine;

using Glitch;
using Util;

namespace Input
{
	public class ControllerInputSource : InputSource
	{
		public ControllerInputSource(ConstReference<int> timeStamp, ConstReference<InputGroup> activeGroup, bool keepRecords)
		{
			timeStamp_ = timeStamp;
			activeGroup_ = activeGroup;
			// Unity numbers joysticks from 1; a slot stays NONE until a device shows up in it.
			for(int ndx = 0; ndx < controllers_.Count; ++ndx)
			{
				controllers_[ndx] = new Controller(ndx + 1, ControllerType.NONE);
			}
		}

		public InputState getKeyState(int keyCode)
		{
			// Key codes pack controller * SIZE + button. With a SIZE of 22, code 47 gives
			// controller 2 and button 3.
			int controllerNdx = keyCode / ControllerButton.SIZE;
			int buttonNdx = keyCode - controllerNdx * ControllerButton.SIZE;

			ControllerButton btn = ControllerButton.Typecast(buttonNdx);

			return controllers_[controllerNdx].getState(btn);
		}

		public float getKeyAxis(int keyCode)
		{
			int controllerNdx = keyCode / ControllerButton.SIZE;
			int buttonNdx = keyCode - controllerNdx * ControllerButton.SIZE;

			ControllerButton btn = ControllerButton.Typecast(buttonNdx);

			return controllers_[controllerNdx].getAxis(btn);
		}

		public void decayKeyStates()
		{
			//Do nothing
		}

		public void update()
		{
			updateControllers();

			foreach(Controller controller in controllers_)
			{
				controller.update();
			}
		}

		private void updateControllers()
		{
			string[] joystickNames = UnityEngine.Input.GetJoystickNames();

			if(names_.Count == 0)
			{
				names_.InsertRange(0, joystickNames);
			}

			// Only slots within both the configured count and Unity's name list are checked, so
			// extra joysticks are ignored.
			for(int ndx = 0; ndx < EngineConstants.Instance.NUMBER_OF_CONTROLLERS && ndx < joystickNames.Length; ++ndx)
			{
				// A slot is retyped only when its reported name differs from the name seen last
				// time. An empty name maps to NONE, which gets the Xbox layout.
				if(names_[ndx] != joystickNames[ndx])
				{
					names_[ndx] = joystickNames[ndx];

					ControllerType cType = ControllerType.GetTypeFromJoystickName(joystickNames[ndx]);
					controllers_[ndx].setType(cType);
				}
			}
		}

		public string exportLog()
		{
			// There's nothing to export
			return string.Empty;
		}

		public void importLog(string log)
		{
			// There's nothing to import
		}

		private ConstReference<int> timeStamp_;
		private ConstReference<InputGroup> activeGroup_;
		
		private List<string> names_ = ListUtil.Create(EngineConstants.Instance.NUMBER_OF_CONTROLLERS, string.Empty);
		private List<Controller> controllers_ = ListUtil.CreateNulled<Controller>(EngineConstants.Instance.NUMBER_OF_CONTROLLERS);
	}
}
