/*
 * The base for every controller input. Subclasses advance state_ in update and report a value
 * through getAxis, and getState returns the stored state. The axis thresholds are static and
 * shared by all inputs. They stay 0 until the loadable callbacks set them.
 */
using System.Collections.Generic;

using Loading;

namespace Input
{
	public abstract class ControllerInput : LoadableDataObject
	{
		private static float PressedThreshold;
		private static float ReleasedThreshold;
		private static float RepeatTime;
		
		public static float AXIS_PRESSED_THRESHOLD { get { return PressedThreshold; } }
		public static float AXIS_RELEASED_THRESHOLD { get { return ReleasedThreshold; } }

		/// <summary>
		/// The Unity input name that subclasses pass to the key and axis queries.
		/// </summary>
		protected string identifier_;

		public abstract void update();

		public abstract float getAxis();

		public static List<Loadable> GetLoadables()
		{
			List<Loadable> loadables = new List<Loadable>();

			loadables.Add(LoadableFloat.CreateInstance("AxisPressedThreshold", 0.75f, SetAxisPressedThreshold));
			loadables.Add(LoadableFloat.CreateInstance("AxisReleasedThreshold", 0.5f, SetAxisReleasedThreshold));

			return loadables;
		}

		private static void SetAxisPressedThreshold(object target, float threshold)
		{
			PressedThreshold = threshold;
		}

		private static void SetAxisReleasedThreshold(object target, float threshold)
		{
			ReleasedThreshold = threshold;
		}

		public ControllerInput(string inputIdentifier)
		{
			identifier_ = inputIdentifier;
		}

		public InputState getState()
		{
			return state_;
		}

		/// <summary>
		/// Every input starts UP.
		/// </summary>
		protected InputState state_ = InputState.UP;
	}
}
