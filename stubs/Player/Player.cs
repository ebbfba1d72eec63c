// Stand-in for the Unity player: builds the boot scene (a LoadingLoop with the fields the scene
// sets, blank placeholders for its art) and runs Unity's player loop at a fixed frame time,
// playing input from a script and printing states, Debug.Log lines and the screen's texts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Player
{
	private const float DEFAULT_WIDTH = 480f, DEFAULT_HEIGHT = 320f;

	/// <summary>Usage: Player [--platform P] [--time SECONDS] [--dt SECONDS] [--script FILE]</summary>
	public static int Main(string[] args)
	{
		TargetPlatform platform = TargetPlatform.DESKTOP_NO_STEAM;
		float seconds = 10f, dt = 1f / 60f;
		string script = string.Empty;
		try
		{
			for (int i = 0; i < args.Length; ++i)
			{
				string value = i + 1 < args.Length ? args[i + 1] : string.Empty;
				switch (args[i])
				{
					case "--platform": platform = (TargetPlatform)Enum.Parse(typeof(TargetPlatform), value, true); ++i; break;
					case "--time": seconds = ParseFloat(value); ++i; break;
					case "--dt": dt = ParseFloat(value); ++i; break;
					case "--script": script = File.ReadAllText(value); ++i; break;
					default: throw new ArgumentException("unknown argument " + args[i]);
				}
			}
		}
		catch (Exception e)
		{
			Console.Error.WriteLine(e.Message);
			Console.Error.WriteLine("usage: Player [--platform MOBILE|MOBILE_WITH_ADS|DESKTOP|DESKTOP_NO_STEAM] [--time SECONDS] [--dt SECONDS] [--script FILE]");
			return 2;
		}
		return Run((int)System.Math.Ceiling(seconds / dt - 1e-4), script, platform, dt, Console.Out).Count == 0 ? 0 : 1;
	}

	/// <summary>
	/// Starts the game as Unity would and runs it for at most <paramref name="frames"/> frames, or
	/// until it calls Application.Quit or the script says quit. Returns the exceptions the scripts threw.
	/// </summary>
	public static List<Exception> Run(int frames, string script, TargetPlatform platform, float dt, TextWriter output)
	{
		List<Exception> errors = new List<Exception>();
		List<Command> commands = ParseScript(script);
		Debug.logHandler_ = msg => output.WriteLine(Stamp() + "log: " + msg);
		Host.exceptionHandler_ = e => { errors.Add(e); output.WriteLine(Stamp() + "exception: " + e); };

		GameObject boot = new GameObject("LoadingLoop");
		LoadingLoop loop = boot.AddComponent<LoadingLoop>();
		GameObject splash = new GameObject("SplashScreen", true);
		splash.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Sprites/Default"));
		GameObject camera = new GameObject("Main Camera", typeof(Camera));
		SetField(loop, "lowResScene_", "LowRes");
		SetField(loop, "highResScene_", "HighRes");
		SetField(loop, "targetPlatform_", platform);
		SetField(loop, "splashScreenPrefab_", splash);
		SetField(loop, "msgLogFont_", new Font());
		SetField(loop, "text_", new GameObject("Text", typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>());
		loop.camera_ = camera;

		List<Action> nextFrame = new List<Action>();
		string lastState = null;
		int next = 0;
		// Script times count from the start, or from the frame that ended the last "wait".
		double start = 0;
		string waitFor = null;
		for (int frame = 1; frame <= frames && !Application.quitRequested_; ++frame)
		{
			double now = frame * (double)dt;
			List<Action> actions = nextFrame;
			nextFrame = new List<Action>();
			foreach (Action a in actions) a();
			bool screen = false, quit = false;
			for (; next < commands.Count && waitFor == null && start + commands[next].time_ <= now + 1e-6; ++next)
			{
				Command c = commands[next];
				if (c.name_ == "wait") waitFor = string.Join(" ", c.args_);
				else if (c.name_ == "screen") screen = true;
				else if (c.name_ == "quit") quit = true;
				else Apply(c, nextFrame);
			}
			// Each frame advances the game's time by exactly dt and runs at once, with no wait on
			// the real clock, unlike the Unity player, whose frame time follows the clock.
			Host.RunFrame(dt);
			// Focus is reported once, as gained, after the first frame. This loop never reports
			// focus as lost, which the Unity player does when its window loses focus.
			if (frame == 1) Host.SendToAll("OnApplicationFocus", true);
			string state = StateStack();
			if (state != lastState)
			{
				lastState = state;
				output.WriteLine(Stamp() + "state " + state);
			}
			if (waitFor != null && state.EndsWith(waitFor))
			{
				waitFor = null;
				start = now;
			}
			if (screen) PrintScreen(output);
			if (quit) break;
		}
		output.WriteLine(Stamp() + (Application.quitRequested_ ? "quit" : "end"));
		PlayerPrefs.Save();
		output.Flush();
		return errors;
	}

	private sealed class Command
	{
		internal double time_;
		internal string name_;
		internal string[] args_;
	}

	/// <summary>One command a line: "TIME NAME ARGS...", times in seconds; '#' starts a comment.</summary>
	private static List<Command> ParseScript(string script)
	{
		List<Command> commands = new List<Command>();
		foreach (string raw in script.Split('\n'))
		{
			string line = raw.Split('#')[0].Trim();
			if (line.Length == 0) continue;
			string[] parts = line.Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length < 2) throw new FormatException("script line needs a time and a command: " + raw);
			Command c = new Command();
			c.time_ = ParseFloat(parts[0]);
			c.name_ = parts[1].ToLowerInvariant();
			string rest = parts.Length > 2 ? parts[2].Trim() : string.Empty;
			// joystick and button names contain spaces; axis takes a name and a value.
			if (c.name_ == "joystick" || c.name_ == "button") c.args_ = new[] { rest };
			else c.args_ = rest.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			commands.Add(c);
		}
		// Sorted by time between the waits, which keep their place.
		List<Command> sorted = new List<Command>();
		int segment = 0;
		foreach (Command c in commands)
		{
			if (c.name_ == "wait")
			{
				sorted.AddRange(commands.GetRange(segment, commands.IndexOf(c) - segment).OrderBy(x => x.time_));
				sorted.Add(c);
				segment = sorted.Count;
			}
		}
		sorted.AddRange(commands.GetRange(segment, commands.Count - segment).OrderBy(x => x.time_));
		return sorted;
	}

	private static void Apply(Command c, List<Action> nextFrame)
	{
		switch (c.name_)
		{
			case "move": MoveMouse(c); break;
			case "down": MoveMouse(c); MouseEvent(EventType.MouseDown, 0); break;
			case "up": MoveMouse(c); MouseEvent(EventType.MouseUp, 0); break;
			case "rdown": MoveMouse(c); MouseEvent(EventType.MouseDown, 1); break;
			case "rup": MoveMouse(c); MouseEvent(EventType.MouseUp, 1); break;
			case "click":
				MoveMouse(c);
				MouseEvent(EventType.MouseDown, 0);
				nextFrame.Add(() => MouseEvent(EventType.MouseUp, 0));
				break;
			case "wheel":
				Host.QueueEvent(new Event { type = EventType.ScrollWheel, delta = new Vector2(ParseFloat(c.args_[0]), ParseFloat(c.args_[1])) });
				break;
			case "key":
				KeyCode k = ParseKey(c);
				KeyEvent(EventType.KeyDown, k);
				nextFrame.Add(() => KeyEvent(EventType.KeyUp, k));
				break;
			case "keydown": KeyEvent(EventType.KeyDown, ParseKey(c)); break;
			case "keyup": KeyEvent(EventType.KeyUp, ParseKey(c)); break;
			case "joystick": UnityEngine.Input.joysticks_.Add(c.args_[0]); break;
			case "axis": UnityEngine.Input.axes_[c.args_[0]] = ParseFloat(c.args_[1]); break;
			case "button":
				string name = c.args_[0];
				UnityEngine.Input.namedDown_.Add(name);
				nextFrame.Add(() => UnityEngine.Input.namedUp_.Add(name));
				break;
			case "overlay": SteamStandIn.SteamClientHost.SetOverlayOpen(c.args_[0] == "on"); break;
			default: throw new FormatException("unknown script command " + c.name_);
		}
	}

	private static KeyCode ParseKey(Command c)
	{
		return (KeyCode)Enum.Parse(typeof(KeyCode), c.args_[0], true);
	}

	private static void KeyEvent(EventType type, KeyCode key)
	{
		if (type == EventType.KeyDown) UnityEngine.Input.keysDown_.Add(key);
		Host.QueueEvent(new Event { type = type, keyCode = key });
	}

	private static void MouseEvent(EventType type, int button)
	{
		Host.QueueEvent(new Event { type = type, button = button });
	}

	/// <summary>Script positions are the game's 480x320 space (y down), as printed by "screen".</summary>
	private static void MoveMouse(Command c)
	{
		float scale = System.Math.Min(Screen.width / DEFAULT_WIDTH, Screen.height / DEFAULT_HEIGHT);
		float x = ParseFloat(c.args_[0]) * scale + (Screen.width - DEFAULT_WIDTH * scale) * 0.5f;
		float y = ParseFloat(c.args_[1]) * scale + (Screen.height - DEFAULT_HEIGHT * scale) * 0.5f;
		UnityEngine.Input.mousePosition_ = new Vector3(x, Screen.height - y, 0f);
	}

	/// <summary>Each visible text with the centre of its box, where an orthographic camera shows it, in the game's 480x320 space.</summary>
	private static void PrintScreen(TextWriter output)
	{
		List<Camera> cameras = new List<Camera>();
		List<KeyValuePair<Vector2, string>> texts = new List<KeyValuePair<Vector2, string>>();
		List<GameObject> objects = Host.SceneObjects();
		foreach (GameObject go in objects)
		{
			Camera cam = go.GetComponent<Camera>();
			if (cam != null && cam.enabled && cam.orthographic && go.activeInHierarchy) cameras.Add(cam);
		}
		float scale = System.Math.Min(Screen.width / DEFAULT_WIDTH, Screen.height / DEFAULT_HEIGHT);
		foreach (GameObject go in objects)
		{
			TextMesh tm = go.GetComponent<TextMesh>();
			Renderer r = go.GetComponent<Renderer>();
			if (tm == null || string.IsNullOrEmpty(tm.text) || !go.activeInHierarchy || (r != null && !r.enabled)) continue;
			Vector3 centre = r != null ? r.bounds.center : go.transform.position;
			foreach (Camera cam in cameras)
			{
				Vector2 px = cam.WorldToScreenPoint(centre);
				Rect view = cam.pixelRect;
				if ((cam.cullingMask & (1 << go.layer)) == 0 || px.x < view.xMin || px.x > view.xMax || px.y < view.yMin || px.y > view.yMax) continue;
				Vector2 pos = new Vector2((px.x - (Screen.width - DEFAULT_WIDTH * scale) * 0.5f) / scale,
				                          (Screen.height - px.y - (Screen.height - DEFAULT_HEIGHT * scale) * 0.5f) / scale);
				texts.Add(new KeyValuePair<Vector2, string>(pos, tm.text));
				break;
			}
		}
		texts.Sort((a, b) => a.Key.y != b.Key.y ? a.Key.y.CompareTo(b.Key.y) : a.Key.x.CompareTo(b.Key.x));
		output.WriteLine(Stamp() + "screen: " + texts.Count + " texts");
		foreach (KeyValuePair<Vector2, string> t in texts)
		{
			output.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0,6:F1} {1,6:F1}  \"{2}\"", t.Key.x, t.Key.y, t.Value.Replace("\n", "\\n")));
		}
	}

	/// <summary>The engine's state stack, bottom first, e.g. "MenuState > GameModeState".</summary>
	private static string StateStack()
	{
		FieldInfo f = typeof(Util.StateMachine<Glitch.EngineState>).GetField("states_", BindingFlags.Instance | BindingFlags.NonPublic);
		List<string> names = new List<string>();
		foreach (object s in (System.Collections.IEnumerable)f.GetValue(Glitch.Engine.Instance)) names.Add(s.GetType().Name);
		return names.Count == 0 ? "none" : string.Join(" > ", names);
	}

	private static void SetField(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	private static float ParseFloat(string s)
	{
		return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	private static string Stamp()
	{
		return string.Format(CultureInfo.InvariantCulture, "[{0,8:F3}] ", Host.time_);
	}
}
