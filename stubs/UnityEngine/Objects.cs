// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour, ScriptableObject). It holds its data; the host (Host.cs) runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Player")]
[assembly: InternalsVisibleTo("Tests")]

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public class Object
	{
		private string name_ = string.Empty;
		internal bool destroyed_;
		internal bool destroyQueued_;

		public string name { get { return name_; } set { name_ = value; } }

		/// <summary>Like Unity, the object goes away at the end of the current frame.</summary>
		public static void Destroy(Object obj)
		{
			if (obj != null && !obj.destroyQueued_)
			{
				obj.destroyQueued_ = true;
				Host.QueueDestroy(obj);
			}
		}

		/// <summary>
		/// A null original fails here with a NullReferenceException from the cloneObject call,
		/// unlike Unity, which throws an ArgumentException.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)original.cloneObject();
		}

		internal virtual Object cloneObject()
		{
			Object copy = (Object)MemberwiseClone();
			copy.name_ = name_ + "(Clone)";
			copy.destroyed_ = false;
			copy.destroyQueued_ = false;
			return copy;
		}

		internal virtual void destroyNow()
		{
			destroyed_ = true;
		}

		private static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed_;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed_); }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name_ + " (" + GetType().FullName + ")"; }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)Activator.CreateInstance(typeof(T), true);
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components_ = new List<Component>();
		private bool activeSelf_ = true;
		private int layer_;
		private Transform transform_;
		/// <summary>Assets (prefabs from Resources, the boot scene's templates) are not in the scene.</summary>
		internal bool isAsset_;

		public GameObject(string name) : this(name, false) { }

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		internal GameObject(string name, bool isAsset)
		{
			this.name = name;
			isAsset_ = isAsset;
			transform_ = (Transform)AddComponent(typeof(Transform));
			if (!isAsset)
			{
				Host.RegisterGameObject(this);
			}
		}

		public Transform transform { get { return transform_; } }
		public bool activeSelf { get { return activeSelf_; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!activeSelf_ || isAsset_ || destroyed_) return false;
				Transform p = transform_.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		/// <summary>
		/// Any int is stored here, unlike Unity, which accepts only layers 0 to 31 and logs an
		/// error otherwise.
		/// </summary>
		public int layer { get { return layer_; } set { layer_ = value; } }

		/// <summary>
		/// Only the flag changes, and no OnEnable or OnDisable runs inside this call, unlike Unity,
		/// which sends them at once.
		/// </summary>
		public void SetActive(bool value)
		{
			activeSelf_ = value;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObject_ = this;
			// The component keeps its own copy of the name, so renaming the GameObject later
			// leaves it unchanged, unlike Unity, where a component's name is always its
			// GameObject's name.
			c.name = name;
			components_.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !isAsset_)
			{
				Host.RegisterBehaviour(mb);
			}
			return c;
		}

		public T GetComponent<T>() where T : class
		{
			return GetComponent(typeof(T)) as T;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components_)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed_) return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
		{
			List<T> found = new List<T>();
			collectInChildren(found, includeInactive);
			return found.ToArray();
		}

		private void collectInChildren<T>(List<T> found, bool includeInactive) where T : class
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in components_)
			{
				T t = c as T;
				if (t != null && !c.destroyed_) found.Add(t);
			}
			foreach (Transform child in transform_.children_)
			{
				child.gameObject.collectInChildren(found, includeInactive);
			}
		}

		/// <summary>Deep copy with components and children, like Unity's Instantiate.</summary>
		internal override Object cloneObject()
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = cloneHierarchy(map, null);
			copy.name = name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				Component c = pair.Value as Component;
				if (c != null) c.remapReferences(map);
			}
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				MonoBehaviour mb = pair.Value as MonoBehaviour;
				if (mb != null) Host.RegisterBehaviour(mb);
			}
			return copy;
		}

		private GameObject cloneHierarchy(Dictionary<Object, Object> map, Transform parent)
		{
			GameObject copy = new GameObject(name, false);
			map[this] = copy;
			copy.activeSelf_ = activeSelf_;
			copy.layer_ = layer_;
			Transform t = copy.transform_;
			t.localPosition = transform_.localPosition;
			t.localRotation = transform_.localRotation;
			t.localScale = transform_.localScale;
			t.setParentRaw(parent);
			map[transform_] = t;
			foreach (Component c in components_)
			{
				if (c is Transform || c.destroyed_) continue;
				Component cc = c.cloneComponent();
				cc.gameObject_ = copy;
				copy.components_.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in transform_.children_)
			{
				child.gameObject.cloneHierarchy(map, t);
			}
			return copy;
		}

		internal override void destroyNow()
		{
			foreach (Transform child in transform_.children_.ToArray())
			{
				child.gameObject.destroyNow();
			}
			foreach (Component c in components_)
			{
				c.destroyNow();
			}
			transform_.setParentRaw(null);
			base.destroyNow();
		}
	}

	public class Component : Object
	{
		internal GameObject gameObject_;

		public GameObject gameObject { get { return gameObject_; } }
		public Transform transform { get { return gameObject_.transform; } }

		public T GetComponent<T>() where T : class
		{
			return gameObject_.GetComponent<T>();
		}

		internal override Object cloneObject()
		{
			GameObject copy = (GameObject)gameObject_.cloneObject();
			return copy.components_[gameObject_.components_.IndexOf(this)];
		}

		/// <summary>The component's own copy when its GameObject is instantiated.</summary>
		internal virtual Component cloneComponent()
		{
			Component c = (Component)MemberwiseClone();
			c.destroyed_ = false;
			c.destroyQueued_ = false;
			return c;
		}

		internal virtual void remapReferences(Dictionary<Object, Object> map) { }
	}

	public class Behaviour : Component
	{
		private bool enabled_ = true;

		public bool enabled { get { return enabled_; } set { enabled_ = value; } }
	}

	public sealed class Transform : Component, IEnumerable
	{
		private Vector3 localPosition_ = Vector3.zero;
		private Quaternion localRotation_ = Quaternion.identity;
		private Vector3 localScale_ = Vector3.one;
		private Transform parent_;
		internal List<Transform> children_ = new List<Transform>();

		public Vector3 localPosition { get { return localPosition_; } set { localPosition_ = value; } }
		public Quaternion localRotation { get { return localRotation_; } set { localRotation_ = value; } }
		public Vector3 localScale { get { return localScale_; } set { localScale_ = value; } }
		public int childCount { get { return children_.Count; } }

		public Transform parent
		{
			get { return parent_; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			setParentRaw(p);
			if (worldPositionStays)
			{
				localRotation_ = p == null ? rot : Quaternion.Inverse(p.rotation) * rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale_ = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				position = pos;
			}
		}

		private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		internal void setParentRaw(Transform p)
		{
			if (parent_ != null) parent_.children_.Remove(this);
			parent_ = p;
			if (p != null) p.children_.Add(this);
		}

		public Vector3 position
		{
			get { return parent_ == null ? localPosition_ : parent_.TransformPoint(localPosition_); }
			set { localPosition_ = parent_ == null ? value : parent_.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parent_ == null ? localRotation_ : parent_.rotation * localRotation_; }
			set { localRotation_ = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		internal Vector3 lossyScale
		{
			get { return parent_ == null ? localScale_ : Vector3.Scale(parent_.lossyScale, localScale_); }
		}

		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPosition_ + localRotation_ * Vector3.Scale(localScale_, p);
			return parent_ == null ? local : parent_.TransformPoint(local);
		}

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = parent_ == null ? p : parent_.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRotation_) * (local - localPosition_);
			return new Vector3(Div(v.x, localScale_.x), Div(v.y, localScale_.y), Div(v.z, localScale_.z));
		}

		internal Vector3 TransformDirection(Vector3 d)
		{
			return rotation * d;
		}

		public void Rotate(Vector3 axis, float angle)
		{
			localRotation_ = localRotation_ * Quaternion.AngleAxis(angle, axis);
		}

		public void Translate(Vector3 translation)
		{
			position = position + TransformDirection(translation);
		}

		public IEnumerator GetEnumerator()
		{
			return children_.ToArray().GetEnumerator();
		}

		internal override Component cloneComponent()
		{
			throw new InvalidOperationException("Transforms are copied with their GameObject");
		}
	}

	/// <summary>What StartCoroutine returns; a coroutine may yield it to wait for that one.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> stack_ = new Stack<IEnumerator>();
		internal object waitFor_;
		internal bool finished_;
		internal int lastStep_ = -1;

		internal Coroutine(IEnumerator routine)
		{
			stack_.Push(routine);
		}
	}

	public class YieldInstruction { }

	public class MonoBehaviour : Behaviour
	{
		internal bool started_;
		internal readonly List<Coroutine> coroutines_ = new List<Coroutine>();

		/// <summary>
		/// There is no check for an inactive GameObject here, unlike Unity, which refuses to start
		/// a coroutine there, logs an error and returns null.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine(routine);
			coroutines_.Add(co);
			Host.StepCoroutine(co);
			return co;
		}

		/// <summary>
		/// Field values are copied as references, so an array or list is shared between original
		/// and copy, and a public field marked NonSerialized is copied too; Unity serializes the
		/// fields instead, giving the copy its own arrays and lists and skipping NonSerialized
		/// ones.
		/// </summary>
		internal override Component cloneComponent()
		{
			MonoBehaviour copy = (MonoBehaviour)Activator.CreateInstance(GetType(), true);
			for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
					{
						f.SetValue(copy, f.GetValue(this));
					}
				}
			}
			copy.name = name;
			copy.enabled = enabled;
			return copy;
		}

		internal override void remapReferences(Dictionary<Object, Object> map)
		{
			for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Object o = f.GetValue(this) as Object;
					Object mapped;
					if (!ReferenceEquals(o, null) && map.TryGetValue(o, out mapped))
					{
						f.SetValue(this, mapped);
					}
				}
			}
		}

		internal override void destroyNow()
		{
			coroutines_.Clear();
			base.destroyNow();
		}
	}
}
