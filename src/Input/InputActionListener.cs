/*
 * Holds listener records. A listener has a trigger state, a callback and a uint of input group
 * bits. The info variant also names the action and records whether the listener is being added or
 * removed.
 */
namespace Input
{
	public class InputActionListener<CallbackType>
	{
		internal InputState state_;
		internal CallbackType callback_;
		internal uint groups_;

		internal InputActionListener(InputState triggerState, CallbackType callback, uint inputGroups)
		{
			state_ = triggerState;
			callback_ = callback;
			groups_ = inputGroups;
		}

		/// <summary>
		/// Leaves every field at its default value.
		/// </summary>
		public InputActionListener()
		{
		}
	}

	public class InputActionListenerInfo<CallbackType>
	{
		internal InputAction action_;
		internal InputState triggerState_;
		internal CallbackType callback_;
		internal uint inputGroups_;
		internal bool adding_;

		internal InputActionListenerInfo(InputAction action, InputState triggerState, uint inputGroups, bool adding,
			CallbackType callback)
		{
			action_ = action;
			triggerState_ = triggerState;
			callback_ = callback;
			inputGroups_ = inputGroups;
			adding_ = adding;
		}
	}
}
