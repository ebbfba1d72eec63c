// Input: keys reach only the listeners of the active input group, key states age, controller
// axes press and release at the loaded thresholds, and a still mouse moves nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Input;
using Xunit;

public class InputTests
{
	[Fact]
	public void KeyReachesOnlyTheActiveGroup()
	{
		Isolated.Run(typeof(InputTests), nameof(ConsoleOverWorldMap));
	}

	/// <summary>
	/// BackQuote (TILDE) opens the console over the world map. While it is open the active group is
	/// CONSOLE: Escape (BACK) misses the world map's listener, BackQuote reaches the console's and
	/// closes it; then Escape leaves the map.
	/// </summary>
	private static void ConsoleOverWorldMap()
	{
		string script = "0 wait GameModeState\n1 click 240 176\n0 wait WorldMapState\n1 key BackQuote\n2 key Escape\n4 key BackQuote\n5 key Escape\n7 quit";
		string run = Isolated.Play(400, script, TargetPlatform.DESKTOP_NO_STEAM, 0.1f);
		List<string> states = new List<string>();
		foreach (Match m in Regex.Matches(run, @"\] state (.*)"))
		{
			states.Add(m.Groups[1].Value.Trim());
		}
		int map = states.IndexOf("WorldMapState");
		Assert.True(map >= 0, run);
		Assert.Equal(new[] { "WorldMapState", "WorldMapState > ConsoleState", "WorldMapState" }, states.GetRange(map, 3));
		Assert.StartsWith("MenuState", states[map + 3]);
	}

	[Fact]
	public void KeyMouseAndAxisStatesAge()
	{
		Isolated.Run(typeof(InputTests), nameof(StatesAge));
	}

	/// <summary>
	/// A held key, button or axis is PRESSED for one update, DOWN while held, RELEASED for one update.
	/// </summary>
	private static void StatesAge()
	{
		Isolated.Play(300, string.Empty, TargetPlatform.DESKTOP_NO_STEAM, 0.1f);
		List<string> seen = new List<string>();
		foreach (InputAction action in new[] { InputAction.TAB, InputAction.LEFT_MOUSE })
		{
			foreach (InputState state in new[] { InputState.PRESSED, InputState.DOWN, InputState.RELEASED })
			{
				InputMgr.Instance.addInputActionListener(action, state, InputGroup.ALL_GROUPS, (a, s) => { seen.Add(a.name_ + " " + s.name_); return true; });
			}
		}
		UnityEngine.EventType[] events = { UnityEngine.EventType.KeyDown, UnityEngine.EventType.KeyUp, UnityEngine.EventType.MouseDown, UnityEngine.EventType.MouseUp };
		foreach (UnityEngine.EventType type in events)
		{
			UnityEngine.Host.QueueEvent(new UnityEngine.Event { type = type, keyCode = UnityEngine.KeyCode.Tab, button = 0 });
			for (int frame = 0; frame < 4; ++frame) UnityEngine.Host.RunFrame(0.1f);
		}
		string order = string.Join(", ", seen);
		Assert.Equal("TAB PRESSED, TAB DOWN, TAB DOWN, TAB DOWN, TAB RELEASED, "
			+ "LEFT_MOUSE PRESSED, LEFT_MOUSE DOWN, LEFT_MOUSE DOWN, LEFT_MOUSE DOWN, LEFT_MOUSE RELEASED", order);

		// With the loaded thresholds (pressed 0.75, released 0.5) a half axis presses on crossing
		// 0.75, stays held down to 0.5 and releases below it; the other half mirrors it. Rising
		// again while held presses nothing, and falling from below 0.75 releases nothing.
		ControllerInputAxis right = new ControllerInputAxis("AX1", true);
		ControllerInputAxis left = new ControllerInputAxis("AX1", false);
		float[] values = { 0.7f, 0.4f, 0.8f, 0.9f, 0.6f, 0.8f, 0.4f, 0.4f, -0.8f, -0.6f, -0.4f };
		List<string> states = new List<string>();
		foreach (float v in values)
		{
			UnityEngine.Input.axes_["AX1"] = v;
			right.update();
			left.update();
			states.Add(right.getState().name_ + "/" + left.getState().name_);
		}
		Assert.Equal(new[] { "UP/UP", "UP/UP", "PRESSED/UP", "DOWN/UP", "DOWN/UP", "DOWN/UP", "RELEASED/UP", "UP/UP", "UP/PRESSED", "UP/DOWN", "UP/RELEASED" }, states);

		// A mouse held still at a position between pixels moves the listeners once, not each frame.
		int moves = 0;
		InputMgr.Instance.addMouseMoveListener(InputGroup.ALL_GROUPS, position => { ++moves; return true; });
		UnityEngine.Input.mousePosition_ = new UnityEngine.Vector3(100.5f, 100.5f, 0f);
		for (int frame = 0; frame < 5; ++frame) UnityEngine.Host.RunFrame(0.1f);
		Assert.Equal(1, moves);
	}
}
