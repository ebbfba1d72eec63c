// Stand-in for the Unity engine: the immediate-mode GUI (editor panels draw nothing, buttons are
// never pressed) and Event, which the host sets while it sends input events to OnGUI.
namespace UnityEngine
{
	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8 }

	public sealed class Event
	{
		internal static Event current_;

		public static Event current { get { return current_; } }

		public EventType type { get; set; }
		public KeyCode keyCode { get; set; }
		public int button { get; set; }
		public Vector2 delta { get; set; }
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; } }
	}

	public sealed class GUIContent
	{
		public GUIContent(string text) : this(text, string.Empty) { }

		public GUIContent(string text, string tooltip)
		{
			this.text = text;
			this.tooltip = tooltip;
		}

		internal string text { get; set; }
		internal string tooltip { get; set; }
	}

	public sealed class GUIStyle
	{
		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			alignment = other.alignment;
			contentOffset = other.contentOffset;
			fixedWidth = other.fixedWidth;
			fontSize = other.fontSize;
			fontStyle = other.fontStyle;
		}

		public TextAnchor alignment { get; set; }
		public Vector2 contentOffset { get; set; }
		public float fixedWidth { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }

		/// <summary>
		/// The stub always measures content as zero size, whatever its text or style. Unity
		/// measures the content with the style's font.
		/// </summary>
		public Vector2 CalcSize(GUIContent content) { return Vector2.zero; }
	}

	public sealed class GUISkin
	{
		public GUIStyle label { get; } = new GUIStyle();
	}

	public static class GUI
	{
		public static GUISkin skin { get; } = new GUISkin();
		public static bool changed { get; set; }
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public static class GUILayout
	{
		/// <summary>
		/// The width is ignored and the option carries nothing, as with the other layout options
		/// here. In Unity these options size the layout.
		/// </summary>
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(); }
		public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
		public static void Space(float pixels) { }
		public static bool Button(GUIContent content, params GUILayoutOption[] options) { return false; }
		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return false; }
	}
}
