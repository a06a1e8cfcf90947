// Plain stand-in for Unity's engine (UnityEngine), written for this game's scripts; it is not Unity's code.
// Core objects: Object, GameObject, Component, Behaviour, Transform, and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	[AttributeUsage(AttributeTargets.All)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	/// <summary>
	/// The menu name passed here is ignored in this stub, unlike Unity, which keeps it as the path
	/// under which the editor's Add Component menu lists the script.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
	}

	public class Object
	{
		static int lastId;
		[NonSerialized] internal int id;
		[NonSerialized] internal bool dead, dying, destroyQueued;
		[NonSerialized] string objectName = "";

		public Object()
		{
			id = ++lastId;
			Engine.objects.Add(this);
		}

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public int GetInstanceID() { return id; }

		static bool Missing(Object o) { return ReferenceEquals(o, null) || o.dead; }

		// A destroyed object equals null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, null)) return Missing(b);
			if (ReferenceEquals(b, null)) return a.dead;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Missing(o); }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}

		public override int GetHashCode() { return id; }
		public override string ToString() { return dead ? "null" : name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Engine.QueueDestroy(obj); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject;
			if (ReferenceEquals(g, null) && target is Component) g = ((Component)target).go;
			if (!Missing(g)) g.Root().keepOnLoad = true;
		}

		public static Object Instantiate(Object original) { return Engine.Clone(original, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, true, position, rotation); }

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.SceneObjects(type)) return o;
			return null;
		}

		public static Object[] FindObjectsOfType(Type type) { return (Object[])Engine.TypedArray(type, Engine.SceneObjects(type)); }

		internal Object CloneAsset()
		{
			Object c = (Object)MemberwiseClone();
			c.id = ++lastId;
			c.destroyQueued = c.dying = false;
			Engine.objects.Add(c);
			c.name = name + "(Clone)";
			return c;
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> comps = new List<Component>();
		[NonSerialized] internal bool activeField = true, isPrefab, keepOnLoad;
		string tagName = "Untagged";
		/// <summary>
		/// Any int can be stored in this plain field in this stub, unlike Unity, whose layer setter
		/// rejects values outside 0 to 31 with an error.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			Transform t = new Transform();
			t.go = this;
			comps.Add(t);
			Engine.gameObjects.Add(this);
		}

		public Transform transform { get { return (Transform)comps[0]; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
		/// not defined in the project's tag list.
		/// </summary>
		public string tag { get { return tagName; } set { tagName = value; } }

		internal GameObject Root()
		{
			Transform t = transform;
			while (t.parentT != null) t = t.parentT;
			return t.go;
		}

		public bool activeSelf { get { return activeField; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parentT)
					if (!t.go.activeField) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (activeField == value) return;
			bool was = Engine.LiveActive(this);
			activeField = value;
			Engine.ActiveChanged(this, was, Engine.LiveActive(this));
		}

		public void SetActiveRecursively(bool state)
		{
			SetActive(state);
			foreach (Transform child in transform.children.ToArray())
				child.go.SetActiveRecursively(state);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in comps)
				if (!c.dead && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public T[] GetComponents<T>() { return (T[])(object)Engine.TypedArray(typeof(T), Collect(typeof(T), false, false)); }

		// Only active objects are searched, self first, then the children depth first.
		public Component GetComponentInChildren(Type type)
		{
			foreach (Component c in Collect(type, true, false)) return c;
			return null;
		}

		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return (T[])(object)Engine.TypedArray(typeof(T), Collect(typeof(T), true, includeInactive));
		}

		List<Object> Collect(Type type, bool children, bool includeInactive)
		{
			List<Object> found = new List<Object>();
			if (children && !includeInactive && !activeInHierarchy) return found;
			CollectInto(type, children, includeInactive, found);
			return found;
		}

		void CollectInto(Type type, bool children, bool includeInactive, List<Object> found)
		{
			foreach (Component c in comps)
				if (!c.dead && type.IsInstanceOfType(c)) found.Add(c);
			if (!children) return;
			foreach (Transform child in transform.children)
				if (!child.dead && (includeInactive || child.go.activeField))
					child.go.CollectInto(type, true, includeInactive, found);
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public void SendMessage(string methodName) { Engine.Message(this, methodName, null, false, SendMessageOptions.RequireReceiver, false); }
		public void SendMessage(string methodName, object value) { Engine.Message(this, methodName, value, true, SendMessageOptions.RequireReceiver, false); }
		public void SendMessage(string methodName, SendMessageOptions options) { Engine.Message(this, methodName, null, false, options, false); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.Message(this, methodName, value, true, options, false); }
		public void BroadcastMessage(string methodName) { Engine.Message(this, methodName, null, false, SendMessageOptions.RequireReceiver, true); }
		public void BroadcastMessage(string methodName, object parameter) { Engine.Message(this, methodName, parameter, true, SendMessageOptions.RequireReceiver, true); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { Engine.Message(this, methodName, null, false, options, true); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { Engine.Message(this, methodName, parameter, true, options, true); }

		// Active scene objects only; "/A/B/C" is a path from a root object, "A/B" a path anywhere.
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject g in Engine.gameObjects)
			{
				if (g.dead || g.name != parts[parts.Length - 1] || !Engine.LiveActive(g)) continue;
				Transform t = g.transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0 && match; i--)
				{
					t = t.parentT;
					match = t != null && t.go.name == parts[i];
				}
				if (match && (!name.StartsWith("/") || t.parentT == null)) return g;
			}
			return null;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public Renderer renderer { get { return go.renderer; } }
		public AudioSource audio { get { return go.audio; } }
		public ParticleSystem particleSystem { get { return go.particleSystem; } }
		public Collider collider { get { return go.collider; } }

		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { go.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { go.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { go.BroadcastMessage(methodName, parameter, options); }
	}

	public class Behaviour : Component
	{
		bool enabledField = true;

		// Switching a script calls its OnEnable/OnDisable (when its object is live and active).
		public bool enabled
		{
			get { return enabledField; }
			set
			{
				if (enabledField == value) return;
				enabledField = value;
				MonoBehaviour b = this as MonoBehaviour;
				if (ReferenceEquals(b, null) || dead) return;
				if (value) Engine.WakeOrDefer(b);
				else Engine.Disable(b);
			}
		}
	}

	public sealed class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Vector3 lp, ls = Vector3.one;
		[NonSerialized] internal Quaternion lr = Quaternion.identity;
		[NonSerialized] internal Transform parentT;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value.Normalized(); } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }

		public Vector3 position
		{
			get { return parentT == null ? lp : parentT.TransformPoint(lp); }
			set { lp = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentT == null ? lr : parentT.rotation * lr; }
			set { lr = parentT == null ? value.Normalized() : Quaternion.Inverse(parentT.rotation) * value.Normalized(); }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		// Setting the parent keeps the world position, rotation and (as far as it can) scale.
		public Transform parent
		{
			get { return parentT; }
			set
			{
				Transform p = ReferenceEquals(value, null) || value.dead ? null : value;
				if (ReferenceEquals(p, parentT)) return;
				for (Transform t = p; t != null; t = t.parentT)
					if (ReferenceEquals(t, this)) { Debug.LogError("Can't make " + name + " a child of its own child."); return; }
				bool was = Engine.LiveActive(go);
				Vector3 wp = position, ws = lossyScale;
				Quaternion wr = rotation;
				if (parentT != null) parentT.children.Remove(this);
				parentT = p;
				if (p != null) p.children.Add(this);
				position = wp;
				rotation = wr;
				ls = p == null ? ws : Divide(ws, p.lossyScale);
				Engine.ActiveChanged(go, was, Engine.LiveActive(go));
			}
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		// Direct child by name (inactive ones too); "a/b" walks down.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children)
					if (!c.dead && c.go.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = lp + lr * Vector3.Scale(ls, p);
			return parentT == null ? v : parentT.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = parentT == null ? p : parentT.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(lr) * (v - lp), ls);
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, Vector3.up);
		}

		public void Rotate(Vector3 eulerAngles) { localRotation = lr * Quaternion.Euler(eulerAngles); }
		public void Rotate(Vector3 axis, float angle) { localRotation = lr * Quaternion.AngleAxis(angle, axis); }

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}
	}
}
