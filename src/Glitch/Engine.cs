/*
 * Singleton engine that owns the active EngineState and drives it each frame. Call init with
 * constants first: it applies screen and framerate settings and runs the init callbacks registered
 * before it. Then call start with the first state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Util;

namespace Glitch
{
	public class Engine : StateMachine<EngineState>
	{
		public static readonly Engine Instance = new Engine();
		private bool changedState_ = false;
		private bool initialized_ = false;
		private EngineState firstState_;
		private List<Action> initCallbacks_ = new List<Action>();
		internal bool hasApplicationFocus_;
		private GameObject applicationListener_;

		private Engine()
		{
			if(EditorUtilWrapper.IN_GAME_MODE)
			{
				// Created only in game mode; its ApplicationHelperBehavior writes focus changes
				// into hasApplicationFocus_.
				applicationListener_ = new GameObject("EngineApplicationListener", 
				                                              new Type[] { typeof(ApplicationHelperBehavior) });
			}
		}

		public bool hasFocus_
		{
			get
			{
				return hasApplicationFocus_;
			}
		}

		protected override void onChange()
		{
			changedState_ = true;
		}

		public void registerInitCallback(Action callback)
		{
			initCallbacks_.Add(callback);
		}

		public void init(EngineConstants constants)
		{
			initialized_ = true;
			EngineConstants.SetEngineConstants(constants);

			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			Application.targetFrameRate = EngineConstants.Instance.TARGET_FRAMERATE;

			// Callbacks run once, in registration order; callbacks registered after init are not
			// run here.
			foreach(var callback in initCallbacks_)
			{
				callback();
			}
		}

		public void start(EngineState firstState)
		{
			firstState_ = firstState;
			setState(firstState);
			update(0);
		}

		public void update(float elapsedTime)
		{
			var state = getState();
			state.update(elapsedTime);
			// A state change during update is flagged by onChange, and the new state then gets an
			// update(0) at once. This repeats through chained changes, and only the final state
			// draws.
			while(changedState_)
			{
				changedState_ = false;
				state = getState();
				state.update(0);
			}
			state = getState();
			state.updateGraphics(elapsedTime);
		}
	}
}
