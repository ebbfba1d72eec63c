/*
 * Immutable engine settings, with a few flags derived from the inputs. In game mode Instance
 * returns the constants stored through SetEngineConstants, which stay null until Engine.init
 * stores them. Otherwise it returns a fixed editor set: 480 by 320, mouse input, four controllers,
 * 60 fps, no ads and no Steam.
 */
using UnityEngine;
using Math;

namespace Glitch
{
	public class EngineConstants
	{
		public readonly int TARGET_FRAMERATE;
		public readonly float TARGET_FRAME_TIME;
		public readonly EngineInputMode INPUT_MODE;
		public readonly bool TOUCH_INPUT;
		public readonly bool INTEGRATES_STEAM;
		public readonly bool SUPPORTS_CONTROLLERS;
		public readonly int NUMBER_OF_CONTROLLERS;
		public readonly AABBox DEFAULT_SCREEN_DIMS;
		public readonly bool AD_SUPPORTED;
	
		public EngineConstants(
			AABBox defaultDims,
		    EngineInputMode inputMode,
			int numberOfControllers,
			int targetFps,
			bool adSupported,
			bool integratesSteam)
		{
			TARGET_FRAMERATE = targetFps;
			// Seconds per frame: 60 fps gives about 0.0167.
			TARGET_FRAME_TIME = 1.0f / targetFps;
			INPUT_MODE = inputMode;
			TOUCH_INPUT = inputMode == EngineInputMode.TOUCH;
			SUPPORTS_CONTROLLERS = numberOfControllers > 0;
			NUMBER_OF_CONTROLLERS = numberOfControllers;
			DEFAULT_SCREEN_DIMS = defaultDims;
			AD_SUPPORTED = adSupported;
			INTEGRATES_STEAM = integratesSteam;
		}

		/// <summary>
		/// Must stay declared above EditorInstanceRef, since static initializers run in text order
		/// and that constructor would otherwise read 0.
		/// </summary>
		private static int EDITOR_NUMBER_OF_CONTROLLERS = 4;
		private static EngineConstants EditorInstanceRef = new EngineConstants(
			new AABBox(480, 320),
			EngineInputMode.MOUSE,
			EDITOR_NUMBER_OF_CONTROLLERS,
		    60,
			false,
			false
		);
		private static EngineConstants InstanceRef;
		public static EngineConstants Instance
		{
			get
			{
				if(Util.EditorUtilWrapper.IN_GAME_MODE)
				{
					return InstanceRef;
				}
				else
				{
					return EditorInstanceRef;
				}
			}
		}

		internal static void SetEngineConstants(EngineConstants constants)
		{
			InstanceRef = constants;
		}
	}
}
