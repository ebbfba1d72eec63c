// Stand-in for the Unity engine: renderers, meshes, materials, textures, text meshes, fonts,
// cameras, sprites and audio. They keep their data and compute bounds; nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
	public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
	public enum TextAnchor { UpperLeft = 0, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureFormat { ARGB32 = 5 }
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

	public class Renderer : Component
	{
		private bool enabled_ = true;
		private Material material_;
		private bool ownsMaterial_;

		public bool enabled { get { return enabled_; } set { enabled_ = value; } }
		public bool receiveShadows { get; set; } = true;
		public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
		public int sortingOrder { get; set; }

		public Material sharedMaterial
		{
			get { return material_; }
			set { material_ = value; ownsMaterial_ = false; }
		}

		/// <summary>Like Unity, the first read copies a shared material for this renderer alone.</summary>
		public Material material
		{
			get
			{
				if (material_ != null && !ownsMaterial_)
				{
					Material inst = new Material(material_);
					inst.name = material_.name + " (Instance)";
					material_ = inst;
					ownsMaterial_ = true;
				}
				return material_;
			}
			set { material_ = value; ownsMaterial_ = true; }
		}

		/// <summary>World-space box of what the renderer shows; empty while its object is inactive.</summary>
		public Bounds bounds
		{
			get
			{
				Bounds local;
				if (gameObject_ == null || !gameObject_.activeInHierarchy || !localBounds(out local))
				{
					return new Bounds(Vector3.zero, Vector3.zero);
				}
				Vector3 lo = local.min, hi = local.max;
				Bounds world = new Bounds(transform.TransformPoint(lo), Vector3.zero);
				for (int i = 1; i < 8; ++i)
				{
					world.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
				}
				return world;
			}
		}

		internal virtual bool localBounds(out Bounds b)
		{
			TextMesh tm = GetComponent<TextMesh>();
			if (tm != null)
			{
				b = tm.localBounds();
				return true;
			}
			b = new Bounds();
			return false;
		}

		internal override Component cloneComponent()
		{
			Renderer r = (Renderer)base.cloneComponent();
			r.ownsMaterial_ = false;
			return r;
		}
	}

	public class MeshRenderer : Renderer
	{
		internal override bool localBounds(out Bounds b)
		{
			MeshFilter mf = GetComponent<MeshFilter>();
			if (mf != null && mf.sharedMesh != null)
			{
				b = mf.sharedMesh.bounds;
				return true;
			}
			return base.localBounds(out b);
		}
	}

	public sealed class SpriteRenderer : Renderer { }

	public sealed class MeshFilter : Component
	{
		private Mesh mesh_;
		private bool ownsMesh_;

		public Mesh sharedMesh
		{
			get { return mesh_; }
			set { mesh_ = value; ownsMesh_ = false; }
		}

		/// <summary>Like Unity, the first read copies a shared mesh (or makes one) for this filter alone.</summary>
		public Mesh mesh
		{
			get
			{
				if (mesh_ == null || !ownsMesh_)
				{
					Mesh inst = mesh_ == null ? new Mesh() : (Mesh)mesh_.cloneObject();
					if (mesh_ != null) inst.name = mesh_.name + " Instance";
					mesh_ = inst;
					ownsMesh_ = true;
				}
				return mesh_;
			}
			set { mesh_ = value; ownsMesh_ = true; }
		}

		internal override Component cloneComponent()
		{
			MeshFilter f = (MeshFilter)base.cloneComponent();
			f.ownsMesh_ = false;
			return f;
		}
	}

	public sealed class Mesh : Object
	{
		private Vector3[] vertices_ = new Vector3[0];
		private int[] triangles_ = new int[0];
		private Vector2[] uv_ = new Vector2[0];
		private Color32[] colors32_ = new Color32[0];
		private Bounds bounds_;

		public Vector3[] vertices { get { return (Vector3[])vertices_.Clone(); } set { vertices_ = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])uv_.Clone(); } set { uv_ = (Vector2[])value.Clone(); } }
		public Color32[] colors32 { get { return (Color32[])colors32_.Clone(); } set { colors32_ = (Color32[])value.Clone(); } }
		public Bounds bounds { get { return bounds_; } set { bounds_ = value; } }

		/// <summary>Setting the triangles recalculates the bounds, as in Unity.</summary>
		public int[] triangles
		{
			get { return (int[])triangles_.Clone(); }
			set
			{
				foreach (int i in value)
				{
					if (i < 0 || i >= vertices_.Length)
					{
						Debug.logHandler_("Failed setting triangles. Some indices are referencing out of bounds vertices.");
						return;
					}
				}
				triangles_ = (int[])value.Clone();
				RecalculateBounds();
			}
		}

		public void Clear()
		{
			vertices_ = new Vector3[0];
			triangles_ = new int[0];
			uv_ = new Vector2[0];
			colors32_ = new Color32[0];
			bounds_ = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (vertices_.Length == 0)
			{
				bounds_ = new Bounds();
				return;
			}
			Bounds b = new Bounds(vertices_[0], Vector3.zero);
			foreach (Vector3 v in vertices_) b.Encapsulate(v);
			bounds_ = b;
		}

		/// <summary>
		/// Does nothing, as this mesh keeps no normals, whereas Unity computes them from the
		/// triangles.
		/// </summary>
		public void RecalculateNormals() { }

		internal override Object cloneObject()
		{
			Mesh m = (Mesh)base.cloneObject();
			m.vertices_ = (Vector3[])vertices_.Clone();
			m.triangles_ = (int[])triangles_.Clone();
			m.uv_ = (Vector2[])uv_.Clone();
			m.colors32_ = (Color32[])colors32_.Clone();
			return m;
		}
	}

	public sealed class Shader : Object
	{
		private Shader(string name) { this.name = name; }

		/// <summary>
		/// Any name gives a new Shader here, unlike Unity, which returns null for a shader it can't
		/// find.
		/// </summary>
		public static Shader Find(string name)
		{
			return new Shader(name);
		}
	}

	public class Material : Object
	{
		public Material(Shader shader)
		{
			this.shader = shader;
			color = Color.white;
			name = string.Empty;
		}

		public Material(Material source)
		{
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
			name = source.name;
		}

		internal Shader shader { get; set; }
		public Color color { get; set; }
		public Texture mainTexture { get; set; }
	}

	public class Texture : Object
	{
		internal int width_;
		internal int height_;

		public int width { get { return width_; } }
		public int height { get { return height_; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public sealed class Texture2D : Texture
	{
		private Color32[] pixels_;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			width_ = width;
			height_ = height;
			pixels_ = new Color32[width * height];
		}

		public void SetPixels32(Color32[] colors)
		{
			if (colors.Length != pixels_.Length)
			{
				Debug.logHandler_("Texture2D.SetPixels32: size of data to be filled was larger than the size of data");
				return;
			}
			pixels_ = (Color32[])colors.Clone();
		}

		public Color32[] GetPixels32()
		{
			return (Color32[])pixels_.Clone();
		}

		public void Apply() { }
	}

	public sealed class Sprite : Object { }

	public sealed class Font : Object
	{
		public Font() { material = new Material(Shader.Find("GUI/Text Shader")); }

		public Material material { get; set; }
	}

	/// <summary>
	/// Text drawn in the world. The stand-in measures it as monospace: a line is
	/// characterSize * fontSize * 0.1 local units high and each glyph 0.6 of that wide.
	/// </summary>
	public sealed class TextMesh : Component
	{
		public string text { get; set; } = string.Empty;
		public Font font { get; set; }
		public int fontSize { get; set; }
		internal float characterSize { get; set; } = 1f;
		public Color color { get; set; } = Color.white;
		public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
		public TextAlignment alignment { get; set; } = TextAlignment.Left;

		internal Bounds localBounds()
		{
			string[] lines = (text ?? string.Empty).Split('\n');
			float lineHeight = characterSize * fontSize * 0.1f;
			int longest = 0;
			foreach (string l in lines) longest = System.Math.Max(longest, l.Length);
			float w = longest * lineHeight * 0.6f, h = lines.Length * lineHeight;
			int a = (int)anchor;
			float left = (a % 3) == 0 ? 0f : (a % 3) == 1 ? -w * 0.5f : -w;
			float top = (a / 3) == 0 ? 0f : (a / 3) == 1 ? h * 0.5f : h;
			return new Bounds(new Vector3(left + w * 0.5f, top - h * 0.5f, 0f), new Vector3(w, h, 0f));
		}
	}

	public sealed class Camera : Behaviour
	{
		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public int cullingMask { get; set; } = -1;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public bool useOcclusionCulling { get; set; } = true;
		private Rect pixelRect_ = new Rect(0f, 0f, Screen.width, Screen.height);
		public Rect pixelRect { get { return pixelRect_; } set { pixelRect_ = value; } }

		/// <summary>Screen pixel (origin bottom-left) where an orthographic camera shows a world point.</summary>
		internal Vector2 WorldToScreenPoint(Vector3 p)
		{
			// The same orthographic mapping is used when orthographic is false, and no depth is
			// returned, unlike Unity, which projects a perspective camera by its field of view and
			// returns a Vector3 whose z is the distance from the camera in world units.
			Vector3 d = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float pixelsPerUnit = pixelRect_.height / (2f * orthographicSize);
			return new Vector2(pixelRect_.x + pixelRect_.width * 0.5f + d.x * pixelsPerUnit,
			                   pixelRect_.y + pixelRect_.height * 0.5f + d.y * pixelsPerUnit);
		}
	}

	public sealed class GUILayer : Behaviour { }

	public sealed class TextAsset : Object
	{
		private string text_ = string.Empty;

		public TextAsset() { }

		public string text { get { return text_; } }

		internal void setText(string text) { text_ = text; }
	}

	public sealed class AnimationCurve { }

	public sealed class AudioClip : Object
	{
		internal int frequency_ = 44100;
		internal int samples_;

		public int frequency { get { return frequency_; } }
		public int samples { get { return samples_; } }
		public float length { get { return frequency_ == 0 ? 0f : (float)samples_ / frequency_; } }
	}

	/// <summary>Keeps its clip and play position; the position advances with the host's time.</summary>
	public sealed class AudioSource : Behaviour
	{
		private double scheduledAt_ = -1;
		private float time_;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
		public bool loop { get; set; }
		public int priority { get; set; } = 128;
		public bool ignoreListenerPause { get; set; }

		public float time
		{
			get { sync(); return time_; }
			set { sync(); time_ = value; }
		}

		public bool isPlaying { get { sync(); return scheduledAt_ >= 0; } }

		public void PlayScheduled(double dspTime)
		{
			sync();
			scheduledAt_ = dspTime;
			lastSync_ = System.Math.Max(dspTime, AudioSettings.dspTime);
		}

		public void Stop()
		{
			scheduledAt_ = -1;
			time_ = 0f;
		}

		private double lastSync_;

		private void sync()
		{
			double now = AudioSettings.dspTime;
			if (scheduledAt_ < 0 || now <= lastSync_) return;
			time_ += (float)(now - lastSync_);
			lastSync_ = now;
			float len = clip == null ? 0f : clip.length;
			if (time_ >= len)
			{
				if (loop && len > 0f) time_ %= len;
				else Stop();
			}
		}
	}

	public static class AudioSettings
	{
		public static double dspTime { get { return Host.time_; } }
	}
}
