// Stand-in for the Unity engine: the host's services (Time, Input, Screen, Application,
// PlayerPrefs, Resources, SceneManager, Debug, JsonUtility, LayerMask, UI.Text). The host
// (Host.cs, the Player, tests) sets their state through internal members.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	/// <summary>The key codes the game uses, with Unity's values; the last one is Unity's highest.</summary>
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		Joystick8Button19 = 509
	}

	public static class Time
	{
		internal static float deltaTime_;

		public static float deltaTime { get { return deltaTime_; } }
	}

	/// <summary>Answers from the state the host sets each frame; "down"/"up" last one frame.</summary>
	public static class Input
	{
		internal static Vector3 mousePosition_;
		internal static readonly HashSet<KeyCode> keysDown_ = new HashSet<KeyCode>();
		internal static readonly HashSet<string> namedDown_ = new HashSet<string>();
		internal static readonly HashSet<string> namedUp_ = new HashSet<string>();
		internal static readonly Dictionary<string, float> axes_ = new Dictionary<string, float>();
		internal static readonly List<string> joysticks_ = new List<string>();

		public static Vector3 mousePosition { get { return mousePosition_; } }
		public static bool GetKeyDown(KeyCode key) { return keysDown_.Contains(key); }
		/// <summary>
		/// An unknown name gives false here. Unity throws an ArgumentException for a button name
		/// that is not set up in its input settings, and the same holds for GetKeyUp below.
		/// </summary>
		public static bool GetKeyDown(string name) { return namedDown_.Contains(name); }
		public static bool GetKeyUp(string name) { return namedUp_.Contains(name); }

		/// <summary>
		/// An axis the host never set reads 0 here. Unity throws an ArgumentException for an axis
		/// name that is not set up in its input settings.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			float v;
			return axes_.TryGetValue(axisName, out v) ? v : 0f;
		}

		public static string[] GetJoystickNames() { return joysticks_.ToArray(); }

		internal static void ClearFrameEdges()
		{
			keysDown_.Clear();
			namedDown_.Clear();
			namedUp_.Clear();
		}
	}

	public static class Screen
	{
		internal static int width_ = 480;
		internal static int height_ = 320;

		public static int width { get { return width_; } }
		public static int height { get { return height_; } }
		/// <summary>
		/// Setting fullScreen, orientation or sleepTimeout only stores the value here. In Unity
		/// each of them changes the display or the device.
		/// </summary>
		public static bool fullScreen { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class Application
	{
		private static string projectDir_;
		private static string dataDir_;
		internal static bool quitRequested_;

		/// <summary>GAME_PROJECT_DIR, else the nearest folder upward holding Assets/Resources, else the current one.</summary>
		internal static string ProjectDir
		{
			get
			{
				if (projectDir_ == null)
				{
					projectDir_ = Environment.GetEnvironmentVariable("GAME_PROJECT_DIR");
					for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); projectDir_ == null && d != null; d = d.Parent)
					{
						if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources"))) projectDir_ = d.FullName;
					}
					if (projectDir_ == null) projectDir_ = Directory.GetCurrentDirectory();
				}
				return projectDir_;
			}
		}

		/// <summary>GAME_DATA_DIR, else &lt;project root&gt;/PlayerData.</summary>
		internal static string DataDir
		{
			get
			{
				if (dataDir_ == null)
				{
					dataDir_ = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(ProjectDir, "PlayerData");
				}
				return dataDir_;
			}
		}

		internal static RuntimePlatform platform_ = RuntimePlatform.LinuxPlayer;

		public static RuntimePlatform platform { get { return platform_; } }
		/// <summary>
		/// Always false here, whereas Unity gives true when the game runs inside the editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static int targetFrameRate { get; set; } = -1;
		public static string dataPath { get { return Path.Combine(ProjectDir, "Assets"); } }

		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(DataDir);
				return DataDir;
			}
		}

		/// <summary>
		/// Only raises a flag. Unity's Quit shuts the player down.
		/// </summary>
		public static void Quit() { quitRequested_ = true; }

		private static readonly byte[] BLANK_PNG = Convert.FromBase64String(
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

		/// <summary>Nothing is drawn, so the file is a blank placeholder PNG in the working folder.</summary>
		public static void CaptureScreenshot(string filename)
		{
			File.WriteAllBytes(filename, BLANK_PNG);
		}
	}

	/// <summary>Kept in PlayerPrefs.txt in the persistent data folder; read on first use, written by Save.</summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> prefs_;

		private static string FilePath { get { return Path.Combine(Application.DataDir, "PlayerPrefs.txt"); } }

		private static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs_ == null)
				{
					prefs_ = new Dictionary<string, object>();
					if (File.Exists(FilePath))
					{
						foreach (string line in File.ReadAllLines(FilePath))
						{
							string[] p = line.Split('\t');
							if (p.Length != 3) continue;
							string key = Unescape(p[1]), val = Unescape(p[2]);
							if (p[0] == "i") prefs_[key] = int.Parse(val, CultureInfo.InvariantCulture);
							else if (p[0] == "f") prefs_[key] = float.Parse(val, CultureInfo.InvariantCulture);
							else prefs_[key] = val;
						}
					}
				}
				return prefs_;
			}
		}

		private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		private static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; ++i)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else sb.Append(s[i]);
			}
			return sb.ToString();
		}

		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { Prefs.Remove(key); }
		public static void SetInt(string key, int value) { Prefs[key] = value; }
		public static void SetFloat(string key, float value) { Prefs[key] = value; }
		public static void SetString(string key, string value) { Prefs[key] = value; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static string GetString(string key) { return GetString(key, string.Empty); }

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Prefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Prefs.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Prefs.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Prefs)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string val = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(val)).Append('\n');
			}
			Directory.CreateDirectory(Application.DataDir);
			File.WriteAllText(FilePath, sb.ToString());
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		private int framesLeft_;
		private readonly int frames_;
		private float progress_;

		internal AsyncOperation(int frames)
		{
			framesLeft_ = frames_ = frames;
			Host.AddOperation(this);
		}

		public bool allowSceneActivation { get; set; } = true;
		public bool isDone { get { return progress_ >= 1f; } }
		public float progress { get { return progress_; } }

		/// <summary>One host frame; an operation held by allowSceneActivation stops at 0.9, as in Unity.</summary>
		internal bool step()
		{
			if (framesLeft_ > 1) --framesLeft_;
			else if (allowSceneActivation) framesLeft_ = 0;
			progress_ = framesLeft_ == 0 ? 1f : framesLeft_ == 1 && !allowSceneActivation ? 0.9f : 0.9f * (frames_ - framesLeft_) / frames_;
			return framesLeft_ == 0;
		}
	}

	public sealed class ResourceRequest : AsyncOperation
	{
		internal ResourceRequest() : base(1) { }
	}

	/// <summary>Loads files under &lt;project root&gt;/Assets/Resources by name without extension; the same file gives the same object.</summary>
	public static class Resources
	{
		private static readonly Dictionary<string, Object> cache_ = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		/// <summary>
		/// Loads at once and drops the result, so the asset has to be fetched again with Load. This
		/// ResourceRequest has none of Unity's asset property, and its one-frame progress has
		/// nothing to do with the load.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type) { Load(path, type); return new ResourceRequest(); }

		/// <summary>
		/// Unloads nothing, so every asset stays in cache_. Unity frees the assets that are no
		/// longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(1); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			string full = Path.Combine(Application.ProjectDir, "Assets", "Resources", path.Replace('\\', '/'));
			string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			List<string> files = new List<string>(Directory.GetFiles(dir, stem + ".*"));
			files.Sort(StringComparer.Ordinal);
			foreach (string file in files)
			{
				if (Path.GetFileNameWithoutExtension(file) != stem || file.EndsWith(".meta", StringComparison.Ordinal)) continue;
				Object asset = LoadFile(file, systemTypeInstance);
				if (asset != null) return asset;
			}
			return null;
		}

		private static Object LoadFile(string file, Type wanted)
		{
			string key = wanted == typeof(Sprite) ? file + "|Sprite" : file;
			Object cached;
			if (cache_.TryGetValue(key, out cached)) return wanted.IsInstanceOfType(cached) ? cached : null;
			string ext = Path.GetExtension(file).ToLowerInvariant(), name = Path.GetFileNameWithoutExtension(file);
			Object asset = null;
			switch (ext)
			{
				case ".txt": case ".json": case ".xml": case ".bytes": case ".csv":
					TextAsset ta = new TextAsset();
					ta.setText(File.ReadAllText(file));
					asset = ta;
					break;
				case ".prefab":
					asset = new GameObject(name, true);
					break;
				case ".mat":
					asset = LoadMaterial(file);
					break;
				case ".ttf": case ".otf": case ".fontsettings":
					asset = new Font();
					break;
				case ".png": case ".jpg":
					asset = wanted == typeof(Sprite) ? (Object)new Sprite() : LoadTexture(file);
					break;
				case ".wav": case ".ogg": case ".mp3":
					asset = LoadClip(file);
					break;
			}
			if (asset == null) return null;
			asset.name = name;
			cache_[key] = asset;
			return wanted.IsInstanceOfType(asset) ? asset : null;
		}

		/// <summary>A placeholder .mat may name its texture with a line "mainTexture: &lt;Resources path&gt;".</summary>
		private static Material LoadMaterial(string file)
		{
			Material m = new Material(Shader.Find("Sprites/Default"));
			foreach (string line in File.ReadAllLines(file))
			{
				string l = line.Trim();
				if (l.StartsWith("mainTexture:", StringComparison.Ordinal))
				{
					m.mainTexture = Load<Texture2D>(l.Substring("mainTexture:".Length).Trim());
				}
			}
			return m;
		}

		/// <summary>Pixels are not decoded; a PNG's size is read from its header.</summary>
		private static Texture2D LoadTexture(string file)
		{
			byte[] b = File.ReadAllBytes(file);
			int w = 1, h = 1;
			if (b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
			{
				w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
				h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
			}
			return new Texture2D(w, h, TextureFormat.ARGB32, false);
		}

		/// <summary>No sound is decoded; a PCM WAV's rate and length are read from its header.</summary>
		private static AudioClip LoadClip(string file)
		{
			AudioClip clip = new AudioClip();
			byte[] b = File.ReadAllBytes(file);
			if (b.Length >= 44 && Encoding.ASCII.GetString(b, 0, 4) == "RIFF")
			{
				int channels = BitConverter.ToInt16(b, 22), bits = BitConverter.ToInt16(b, 34);
				clip.frequency_ = BitConverter.ToInt32(b, 24);
				for (int i = 12; i + 8 <= b.Length; i += 8 + BitConverter.ToInt32(b, i + 4))
				{
					if (Encoding.ASCII.GetString(b, i, 4) == "data" && channels > 0 && bits > 0)
					{
						clip.samples_ = BitConverter.ToInt32(b, i + 4) / (channels * bits / 8);
						break;
					}
				}
			}
			return clip;
		}
	}

	public static class Debug
	{
		internal static Action<string> logHandler_ = Console.WriteLine;

		public static void Log(object message)
		{
			logHandler_(message == null ? "Null" : message.ToString());
		}
	}

	/// <summary>Layers of the project: Unity's built-in ones (3, 6 and 7 unnamed) and the game's.</summary>
	public static class LayerMask
	{
		private static readonly string[] LAYERS = {
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"MAIN", "MENU", "OVERLAY", "WINDOWS", "COMBAT", "WORLD_MAP", "WORLD_MAP_HUD", "COVER" };

		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(LAYERS, layerName ?? string.Empty);
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public virtual string text { get; set; } = string.Empty;
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	/// <summary>The scenes hold only art, so a load is an operation that finishes after two frames.</summary>
	public static class SceneManager
	{
		/// <summary>
		/// Both arguments are ignored and no scene is loaded or unloaded. In Unity the named scene
		/// loads, and Single mode unloads the scenes already open.
		/// </summary>
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			return new AsyncOperation(2);
		}
	}
}
