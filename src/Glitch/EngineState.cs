/*
 * Base engine state whose per-frame logic and graphics hooks do nothing until overridden.
 */
using UnityEngine;
using Util;

namespace Glitch
{
	public class EngineState : State
	{
		public EngineState() {}
		
		public virtual void update(float elapsedTime) {}
		public virtual void updateGraphics(float elapsedTime) {}
	}
}
