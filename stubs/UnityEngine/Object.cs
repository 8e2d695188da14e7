// Stand-in for the Unity engine: objects, game objects, components, behaviours and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException(string message) : base(message) { }
	}

	/// <summary>
	/// Base of every engine object. A destroyed object compares equal to null and is false as a bool,
	/// while the C# reference itself stays alive.
	/// </summary>
	public class Object
	{
		internal string m_Name = "";
		internal bool destroyed;

		public string name
		{
			get { Check(); Component c = this as Component; return c is not null ? c.gameObject.m_Name : m_Name; }
			set { Check(); Component c = this as Component; if (c is not null) c.gameObject.m_Name = value; else m_Name = value; }
		}

		internal void Check()
		{
			if (destroyed)
				throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
		}

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a)) return IsNull(b);
			return !IsNull(b) && ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return destroyed ? "null" : m_Name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original) { return Engine.Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Engine.Instantiate(original, position, rotation);
		}
		public static void Destroy(Object obj) { Engine.Destroy(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			if (go) go.transform.root.gameObject.keepOnLoad = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform transform_;
		internal bool activeSelf_ = true;
		internal bool isAsset;
		internal bool keepOnLoad;
		string tag_ = "Untagged";
		int layer_;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { Engine.Register(this); }
		internal GameObject(string name, bool asset)
		{
			m_Name = name;
			isAsset = asset;
			transform_ = new Transform();
			transform_.go = this;
			components.Add(transform_);
		}

		public Transform transform { get { Check(); return transform_; } }
		public GameObject gameObject { get { Check(); return this; } }
		/// <summary>
		/// Any string is taken as a tag here, unlike Unity, which throws when the tag is not
		/// defined in the project.
		/// </summary>
		public string tag { get { Check(); return tag_; } set { Check(); tag_ = value; } }
		/// <summary>
		/// Any number is taken as a layer here, unlike Unity, which logs an error for a layer
		/// outside 0 to 31.
		/// </summary>
		public int layer { get { Check(); return layer_; } set { Check(); layer_ = value; } }
		public bool activeSelf { get { Check(); return activeSelf_; } }
		public bool activeInHierarchy { get { Check(); return ActiveInHierarchy; } }

		internal bool ActiveInHierarchy
		{
			get
			{
				if (isAsset || destroyed || !activeSelf_) return false;
				Transform p = transform_.parent_;
				return p is null || p.go.ActiveInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			Check();
			if (value == activeSelf_) return;
			List<GameObject> all = Engine.Hierarchy(this);
			List<bool> before = all.ConvertAll(g => g.ActiveInHierarchy);
			activeSelf_ = value;
			for (int i = 0; i < all.Count; i++)
			{
				if (before[i] != all[i].ActiveInHierarchy)
					Engine.ActivationChanged(all[i], !before[i]);
			}
		}

		// The Unity 4 shortcuts to this object's components.
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public Component AddComponent(Type type) { Check(); return Engine.AddComponent(this, type, true); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			Check();
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() where T : Component
		{
			Check();
			List<T> found = new List<T>();
			foreach (Component c in components)
			{
				if (!c.destroyed && c is T) found.Add((T)c);
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			Check();
			List<T> found = new List<T>();
			foreach (GameObject g in Engine.Hierarchy(this))
			{
				if (includeInactive || g.ActiveInHierarchy)
					found.AddRange(g.GetComponents<T>());
			}
			return found.ToArray();
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject g in Engine.AllObjects())
			{
				// A name holding '/' is compared whole here, unlike Unity, which reads it as a
				// path down the hierarchy.
				if (g.m_Name == name && g.ActiveInHierarchy) return g;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject g in Engine.AllObjects())
			{
				// A tag that is not defined only finds nothing here, unlike Unity, which throws.
				if (g.tag_ == tag && g.ActiveInHierarchy) found.Add(g);
			}
			return found.ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, started;

		public GameObject gameObject { get { Check(); return go; } }
		public Transform transform { get { Check(); return go.transform_; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return gameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			return gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		// The Unity 4 shortcuts to the components beside this one.
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		/// <summary>Engine parts start their own work here (a source that plays on awake, a particle timer).</summary>
		internal virtual void OnEngineAwake() { }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled
		{
			get { Check(); return m_Enabled; }
			set
			{
				Check();
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (awoken && this is MonoBehaviour && go.ActiveInHierarchy)
					Engine.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}
		internal bool Enabled { get { return m_Enabled; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { Check(); return Engine.StartCoroutine(this, routine); }
		/// <summary>Starts the routine method of that name with the value, if it takes one; StopCoroutine stops it by the name.</summary>
		public Coroutine StartCoroutine(string methodName, object value = null) { Check(); return Engine.StartCoroutine(this, methodName, value); }
		/// <summary>Stops only routines started by name: a routine started from an IEnumerator runs on.</summary>
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>A running routine: what it waits for, and who waits for it.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal object waitingFor;
		internal float resumeAt;
		internal int yieldedFrame;
	}

	public sealed class Transform : Component
	{
		internal Transform parent_;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPosition_;
		internal Quaternion localRotation_ = Quaternion.identity;
		internal Vector3 localScale_ = Vector3.one;

		public Vector3 localPosition { get { Check(); return localPosition_; } set { Check(); localPosition_ = value; } }
		public Quaternion localRotation { get { Check(); return localRotation_; } set { Check(); localRotation_ = value; } }
		public Vector3 localScale { get { Check(); return localScale_; } set { Check(); localScale_ = value; } }

		internal Vector3 LossyScale { get { return parent_ is null ? localScale_ : Vector3.Scale(parent_.LossyScale, localScale_); } }
		internal Quaternion WorldRotation { get { return parent_ is null ? localRotation_ : parent_.WorldRotation * localRotation_; } }
		internal Vector3 WorldPosition { get { return parent_ is null ? localPosition_ : parent_.TransformPointRaw(localPosition_); } }

		internal Vector3 TransformPointRaw(Vector3 local) { return WorldPosition + WorldRotation * Vector3.Scale(LossyScale, local); }
		internal Vector3 InverseTransformPointRaw(Vector3 world)
		{
			Vector3 v = Quaternion.Inverse(WorldRotation) * (world - WorldPosition);
			Vector3 s = LossyScale;
			return new Vector3(s.x != 0 ? v.x / s.x : 0, s.y != 0 ? v.y / s.y : 0, s.z != 0 ? v.z / s.z : 0);
		}

		public Vector3 position
		{
			get { Check(); return WorldPosition; }
			set { Check(); localPosition_ = parent_ is null ? value : parent_.InverseTransformPointRaw(value); }
		}

		public Quaternion rotation
		{
			get { Check(); return WorldRotation; }
			set { Check(); localRotation_ = parent_ is null ? value : Quaternion.Inverse(parent_.WorldRotation) * value; }
		}


		/// <summary>Setting the parent keeps the world position, rotation and scale.</summary>
		public Transform parent
		{
			get { Check(); return parent_; }
			set
			{
				Check();
				if (value == this) return;
				Vector3 pos = WorldPosition, scale = LossyScale;
				Quaternion rot = WorldRotation;
				SetParentRaw(value);
				position = pos;
				rotation = rot;
				Vector3 ps = parent_ is null ? Vector3.one : parent_.LossyScale;
				localScale_ = new Vector3(ps.x != 0 ? scale.x / ps.x : 0, ps.y != 0 ? scale.y / ps.y : 0, ps.z != 0 ? scale.z / ps.z : 0);
			}
		}

		internal void SetParentRaw(Transform value)
		{
			if (parent_ is not null) parent_.children.Remove(this);
			parent_ = IsNull(value) ? null : value;
			if (parent_ is not null) parent_.children.Add(this);
		}

		public Transform root { get { Check(); Transform t = this; while (t.parent_ is not null) t = t.parent_; return t; } }
		public int childCount { get { Check(); return children.Count; } }
		public Transform GetChild(int index) { Check(); return children[index]; }

		public bool IsChildOf(Transform parent)
		{
			Check();
			for (Transform t = this; t is not null; t = t.parent_)
			{
				if (ReferenceEquals(t, parent)) return true;
			}
			return false;
		}
	}
}
