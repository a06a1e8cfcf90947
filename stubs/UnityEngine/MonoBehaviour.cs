// Plain stand-in for Unity's engine (UnityEngine), written for this game's scripts; it is not Unity's code.
// MonoBehaviour, coroutines and yield instructions, the frame loop and scene loading, and the host API (EngineHost).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, onEnabled, started;
		[NonSerialized] internal Engine.Messages msgs;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			Engine.Handler h = Engine.FindMethod(GetType(), methodName, value == null ? null : value.GetType(), value != null);
			if (h == null || !typeof(IEnumerator).IsAssignableFrom(h.method.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Engine.StartRoutine(this, (IEnumerator)h.Invoke(this, value), methodName);
		}

		public void StopCoroutine(string methodName) { Engine.StopRoutines(this, methodName); }
		/// <summary>
		/// This also cancels the behaviour's pending Invoke calls, because StopRoutines with a null
		/// name marks them done; in Unity, StopAllCoroutines leaves them pending and only
		/// CancelInvoke removes them.
		/// </summary>
		public void StopAllCoroutines() { Engine.StopRoutines(this, null); }
		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal int kind, yieldFrame, serial;
		internal double until;
		internal WWW www;
		internal Coroutine other;

		internal Coroutine() { }
	}

	/// <summary>The host's handle on the stand-in engine (not part of Unity's API).</summary>
	public static class EngineHost
	{
		public sealed class JavaCall
		{
			public string ClassName, Method;
			public object[] Args;
			public override string ToString() { return ClassName + "." + Method + "(" + string.Join(", ", Args) + ")"; }
		}

		/// <summary>Real seconds per frame (default 0.02); game time advances by this times Time.timeScale.</summary>
		public static float FrameStep { get { return Engine.frameStep; } set { Engine.frameStep = Math.Max(1e-4f, value); } }

		public static void RegisterScene(string name, Action build)
		{
			int i = Engine.sceneNames.IndexOf(name);
			if (i >= 0) Engine.sceneBuilders[i] = build;
			else { Engine.sceneNames.Add(name); Engine.sceneBuilders.Add(build); }
		}

		/// <summary>Loads a scene at once (the boot scene): builder, then Awake/OnEnable, then OnLevelWasLoaded.</summary>
		public static void LoadScene(string name) { Engine.HostCall(() => Engine.LoadNow(name)); }

		/// <summary>A root kept out of the scene: it and everything parented under it never get lifecycle
		/// and are not found by Find/FindObjectsOfType, but can be Instantiated.</summary>
		public static GameObject CreatePrefab(string name)
		{
			GameObject g = new GameObject(name);
			g.isPrefab = true;
			return g;
		}

		public static void Step() { Engine.Step(); }

		/// <summary>Runs frames until game time advanced by gameSeconds, or max(gameSeconds, 1) * 60 real seconds passed.</summary>
		public static int Run(float gameSeconds)
		{
			double end = Engine.time + gameSeconds, realEnd = Engine.realTime + Math.Max(gameSeconds, 1f) * 60.0;
			int frames = 0;
			while (Engine.time < end - 1e-9 && Engine.realTime < realEnd) { Engine.Step(); frames++; }
			return frames;
		}

		public static void SetScreen(int width, int height) { Engine.screenWidth = width; Engine.screenHeight = height; }
		public static RuntimePlatform Platform { get { return Engine.platform; } set { Engine.platform = value; } }
		public static string PersistentDataPath { get { return Application.persistentDataPath; } set { Engine.dataPath = value; } }
		public static iPhoneNetworkReachability Reachability { get { return Engine.reachability; } set { Engine.reachability = value; } }

		/// <summary>Touches of the next frame (gone after it unless set again).</summary>
		public static void SetTouches(params Touch[] touches) { Engine.pendingTouches = touches ?? new Touch[0]; }
		public static void KeyDown(KeyCode key) { if (Engine.keysHeld.Add(key)) Engine.pendingDown.Add(key); }
		public static void KeyUp(KeyCode key) { if (Engine.keysHeld.Remove(key)) Engine.pendingUp.Add(key); }
		/// <summary>The next GUI.Button call with this text returns true.</summary>
		public static void ClickGuiButton(string text) { Engine.guiClicks.Add(text); }

		/// <summary>Sends OnApplicationPause(paused) to the scripts of active objects.</summary>
		public static void ApplicationPause(bool paused) { Engine.HostCall(() => Engine.SendAll(m => m.Pause, paused)); }
		/// <summary>Sends OnApplicationQuit to the scripts of active objects (nothing is destroyed), then writes the PlayerPrefs.</summary>
		public static void ApplicationQuit() { Engine.HostCall(() => Engine.SendAll(m => m.Quit, null)); PlayerPrefs.Save(); }

		public static bool QuitRequested { get { return Engine.quitRequested; } }
		public static IList<string> OpenedUrls { get { return Engine.urls; } }
		/// <summary>Texts of GUI.Box / GUI.Button calls of the last OnGUI pass.</summary>
		public static IList<string> GuiBoxTexts { get { return Engine.guiBoxes; } }
		public static IList<string> GuiButtonTexts { get { return Engine.guiButtons; } }
		/// <summary>Every message logged as an error (Debug.LogError, exceptions in callbacks, missing receivers).</summary>
		public static IList<string> Errors { get { return Engine.errors; } }
		public static IList<JavaCall> JavaCalls { get { return Engine.javaCalls; } }
		/// <summary>AndroidJavaObject.Call&lt;T&gt;(method) answers from here (by method name), default(T) otherwise.</summary>
		public static IDictionary<string, object> JavaAnswers { get { return Engine.javaAnswers; } }

		/// <summary>Back to a fresh process: all objects dropped without callbacks, all state cleared.</summary>
		public static void Reset() { Engine.Reset(); }
	}

	internal static class Engine
	{
		// ---- state ----
		internal static readonly List<Object> objects = new List<Object>();
		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
		static readonly List<Object> destroyQueue = new List<Object>();

		internal static double time, fixedTime, realTime, levelTime, fixedAccum;
		internal static float deltaTime, fixedDeltaTime = 0.02f, timeScale = 1f, maximumDeltaTime = 1f / 3f, frameStep = 0.02f;
		internal static int frame;
		internal static bool inFixed, running, needCatchUp;
		static int deferDepth, fixedSerial, endSerial;
		const int MaxFixedSteps = 100;

		internal static readonly List<string> sceneNames = new List<string>();
		internal static readonly List<Action> sceneBuilders = new List<Action>();
		internal static string pendingLevel, loadedLevelName = "";

		internal static bool quitRequested;
		internal static readonly List<string> urls = new List<string>(), errors = new List<string>();
		internal static readonly List<string> guiBoxes = new List<string>(), guiButtons = new List<string>(), guiClicks = new List<string>();
		internal static RuntimePlatform platform = RuntimePlatform.Android;
		internal static string dataPath;
		internal static iPhoneNetworkReachability reachability = iPhoneNetworkReachability.ReachableViaWiFiNetwork;
		internal static int screenWidth = 800, screenHeight = 480, sleepTimeout = -2;
		internal static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
		internal static bool prefsLoaded;
		internal static Touch[] touches = new Touch[0], pendingTouches;
		internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> pendingDown = new HashSet<KeyCode>(), pendingUp = new HashSet<KeyCode>();
		internal static readonly List<EngineHost.JavaCall> javaCalls = new List<EngineHost.JavaCall>();
		internal static readonly Dictionary<string, object> javaAnswers = new Dictionary<string, object>();
		static bool anyDead;

		// Lifecycle runs at once only inside the engine's own work and outside scene builders;
		// otherwise it is caught up later (after the builder, or at the start of the next frame).
		static bool Live { get { return running && deferDepth == 0; } }

		internal static void HostCall(Action action)
		{
			if (running) { action(); return; }
			running = true;
			try
			{
				if (needCatchUp) CatchUpAll();
				action();
			}
			finally { running = false; }
		}

		// ---- logging ----
		internal static void Log(string level, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(level + text);
			if (level == "[Error] ") errors.Add(text);
		}

		internal static void LogException(Exception e) { Log("[Error] ", e.ToString()); }

		// ---- reflection: messages found on the most derived type first, any visibility ----
		internal sealed class Handler
		{
			internal readonly MethodInfo method;
			readonly bool withArg;

			internal Handler(MethodInfo m) { method = m; withArg = m.GetParameters().Length == 1; }

			internal object Invoke(object target, object arg)
			{
				try { return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, withArg ? new object[] { arg } : null, null); }
				catch (Exception e) { LogException(e); return null; }
			}
		}

		internal sealed class Messages
		{
			internal Handler Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy,
				Pause, Quit, Level, TriggerEnter, TriggerStay, CollisionEnter, CollisionStay;
		}

		static readonly Dictionary<(Type, string, Type, bool), Handler> methods = new Dictionary<(Type, string, Type, bool), Handler>();
		static readonly Dictionary<Type, Messages> messages = new Dictionary<Type, Messages>();

		internal static Handler FindMethod(Type type, string name, Type argType, bool hasArg)
		{
			var key = (type, name, argType, hasArg);
			Handler h;
			if (methods.TryGetValue(key, out h)) return h;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				MethodInfo none = null, one = null;
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					ParameterInfo[] p = m.GetParameters();
					if (p.Length == 0) none = m;
					else if (p.Length == 1 && hasArg && (argType == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsAssignableFrom(argType))) one = m;
				}
				if (one != null || none != null) { h = new Handler(one ?? none); break; }
			}
			methods[key] = h;
			return h;
		}

		internal static Messages Msgs(MonoBehaviour b)
		{
			if (b.msgs != null) return b.msgs;
			Type t = b.GetType();
			Messages m;
			if (!messages.TryGetValue(t, out m))
			{
				m = new Messages();
				m.Awake = FindMethod(t, "Awake", null, false);
				m.OnEnable = FindMethod(t, "OnEnable", null, false);
				m.Start = FindMethod(t, "Start", null, false);
				m.FixedUpdate = FindMethod(t, "FixedUpdate", null, false);
				m.Update = FindMethod(t, "Update", null, false);
				m.LateUpdate = FindMethod(t, "LateUpdate", null, false);
				m.OnGUI = FindMethod(t, "OnGUI", null, false);
				m.OnDisable = FindMethod(t, "OnDisable", null, false);
				m.OnDestroy = FindMethod(t, "OnDestroy", null, false);
				m.Pause = FindMethod(t, "OnApplicationPause", typeof(bool), true);
				m.Quit = FindMethod(t, "OnApplicationQuit", null, false);
				m.Level = FindMethod(t, "OnLevelWasLoaded", typeof(int), true);
				m.TriggerEnter = FindMethod(t, "OnTriggerEnter", typeof(Collider), true);
				m.TriggerStay = FindMethod(t, "OnTriggerStay", typeof(Collider), true);
				m.CollisionEnter = FindMethod(t, "OnCollisionEnter", typeof(Collision), true);
				m.CollisionStay = FindMethod(t, "OnCollisionStay", typeof(Collision), true);
				messages[t] = m;
			}
			return b.msgs = m;
		}

		static void Call(MonoBehaviour b, Handler h, object arg) { if (h != null) h.Invoke(b, arg); }

		// ---- scene membership and lifecycle ----
		internal static bool LiveActive(GameObject g) { return !g.dead && !g.Root().isPrefab && g.activeInHierarchy; }

		internal static Component AddComponent(GameObject g, Type type)
		{
			if (g.dead) return null;
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
			{
				Debug.LogError("AddComponent asking for invalid type " + type);
				return null;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && g.GetComponent(req) == null) AddComponent(g, req);
			Component c = CreateComponent(g, type);
			MonoBehaviour b = c as MonoBehaviour;
			if (!ReferenceEquals(b, null)) WakeOrDefer(b);
			return c;
		}

		static Component CreateComponent(GameObject g, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = g;
			g.comps.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (!ReferenceEquals(b, null)) behaviours.Add(b);
			return c;
		}

		internal static void WakeOrDefer(MonoBehaviour b)
		{
			if (Live) Wake(b);
			else needCatchUp = true;
		}

		// Awake once when live and active, then OnEnable when enabled; Start is queued for the next update.
		internal static void Wake(MonoBehaviour b)
		{
			if (b.dead || !LiveActive(b.go)) return;
			Messages m = Msgs(b);
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, m.Awake, null);
				if (b.dead || !LiveActive(b.go)) return;
			}
			if (b.enabled && !b.onEnabled)
			{
				b.onEnabled = true;
				if (!b.started) startQueue.Add(b);
				Call(b, m.OnEnable, null);
			}
		}

		internal static void Disable(MonoBehaviour b)
		{
			if (!b.onEnabled) return;
			b.onEnabled = false;
			Call(b, Msgs(b).OnDisable, null);
		}

		static void WakeObject(GameObject g)
		{
			foreach (Component c in g.comps.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (!ReferenceEquals(b, null)) Wake(b);
			}
		}

		static void CatchUpTree(GameObject g)
		{
			if (!LiveActive(g)) return;
			WakeObject(g);
			foreach (Transform t in g.transform.children.ToArray()) CatchUpTree(t.go);
		}

		internal static void CatchUpAll()
		{
			needCatchUp = false;
			foreach (GameObject g in gameObjects.ToArray())
				if (LiveActive(g)) WakeObject(g);
		}

		// Objects that stopped being active: OnDisable, and their coroutines and invokes end.
		static void Sleep(GameObject g)
		{
			foreach (Component c in g.comps.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (ReferenceEquals(b, null) || b.dead) continue;
				StopRoutines(b, null);
				Disable(b);
			}
			foreach (Transform t in g.transform.children.ToArray())
				if (t.go.activeField && !t.dead) Sleep(t.go);
		}

		internal static void ActiveChanged(GameObject g, bool was, bool now)
		{
			if (was && !now) Sleep(g);
			else if (!was && now)
			{
				if (Live) CatchUpTree(g);
				else needCatchUp = true;
			}
		}

		// ---- destruction ----
		internal static void QueueDestroy(Object o)
		{
			if (ReferenceEquals(o, null) || o.dead || o.destroyQueued) return;
			o.destroyQueued = true;
			destroyQueue.Add(o);
		}

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.dead || o.dying) return;
			GameObject g = o as GameObject;
			Component c = o as Component;
			if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
			o.dying = true;
			if (!ReferenceEquals(g, null))
			{
				List<GameObject> all = new List<GameObject>();
				Gather(g, all);
				foreach (GameObject x in all) foreach (Component k in x.comps.ToArray()) Retire(k, true);
				foreach (GameObject x in all) foreach (Component k in x.comps.ToArray()) Retire(k, false);
				Transform p = g.transform.parentT;
				if (p != null) p.children.Remove(g.transform);
				foreach (GameObject x in all)
				{
					foreach (Component k in x.comps) Kill(k);
					Kill(x);
				}
			}
			else if (!ReferenceEquals(c, null))
			{
				Retire(c, true);
				Retire(c, false);
				c.go.comps.Remove(c);
				Kill(c);
			}
			else Kill(o);
		}

		static void Gather(GameObject g, List<GameObject> all)
		{
			all.Add(g);
			foreach (Transform t in g.transform.children.ToArray()) Gather(t.go, all);
		}

		static void Retire(Component c, bool disable)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (ReferenceEquals(b, null) || b.dead) return;
			if (disable)
			{
				StopRoutines(b, null);
				Disable(b);
			}
			else if (b.awoken)
			{
				b.awoken = false;
				Call(b, Msgs(b).OnDestroy, null);
			}
		}

		static void Kill(Object o)
		{
			o.dead = true;
			anyDead = true;
		}

		static void FlushDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] queue = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in queue) DestroyNow(o);
			}
		}

		// ---- finding ----
		internal static IEnumerable<Object> SceneObjects(Type type)
		{
			foreach (GameObject g in gameObjects.ToArray())
			{
				if (!LiveActive(g)) continue;
				if (type.IsInstanceOfType(g)) yield return g;
				foreach (Component c in g.comps.ToArray())
					if (!c.dead && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static IEnumerable<Object> AllObjects(Type type)
		{
			foreach (Object o in objects.ToArray())
				if (!o.dead && type.IsInstanceOfType(o)) yield return o;
		}

		// An array made with the requested element type, so callers can cast it (SfVirtualGood[], GameObject[]...).
		internal static Array TypedArray(Type type, IEnumerable<Object> items)
		{
			List<Object> list = new List<Object>(items);
			Array a = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) || type.IsInterface ? type : typeof(Object), list.Count);
			for (int i = 0; i < list.Count; i++) a.SetValue(list[i], i);
			return a;
		}

		// ---- messages ----
		internal static void Message(GameObject g, string name, object arg, bool hasArg, SendMessageOptions options, bool broadcast)
		{
			bool received = !g.dead && g.activeInHierarchy && Deliver(g, name, arg, hasArg, broadcast);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError((broadcast ? "BroadcastMessage " : "SendMessage ") + name + " has no receiver!");
		}

		static bool Deliver(GameObject g, string name, object arg, bool hasArg, bool broadcast)
		{
			bool any = false;
			Type argType = arg == null ? null : arg.GetType();
			foreach (Component c in g.comps.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (ReferenceEquals(b, null) || b.dead) continue;
				Handler h = FindMethod(b.GetType(), name, argType, hasArg);
				if (h == null) continue;
				any = true;
				h.Invoke(b, arg);
			}
			if (broadcast)
				foreach (Transform t in g.transform.children.ToArray())
					if (!t.dead && t.go.activeField) any |= Deliver(t.go, name, arg, hasArg, true);
			return any;
		}

		internal static void SendAll(Func<Messages, Handler> pick, object arg)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.dead && b.awoken && LiveActive(b.go)) Call(b, pick(Msgs(b)), arg);
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (ReferenceEquals(original, null) || original.dead) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject;
			if (ReferenceEquals(src, null) && original is Component) src = ((Component)original).go;
			if (ReferenceEquals(src, null)) return original.CloneAsset();
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> from = new List<Component>(), to = new List<Component>();
			GameObject copy;
			deferDepth++;
			try
			{
				copy = CopyTree(src, null, map, from, to);
				for (int i = 0; i < from.Count; i++)
					foreach (FieldInfo f in Fields(from[i].GetType(), typeof(Object)))
					{
						object v;
						if (CopyValue(f.GetValue(from[i]), map, out v)) f.SetValue(to[i], v);
					}
			}
			finally { deferDepth--; }
			copy.name = src.name + "(Clone)";
			Transform t = copy.transform;
			t.lp = place ? position : src.transform.position;
			t.lr = place ? rotation.Normalized() : src.transform.rotation;
			if (Live) CatchUpTree(copy);
			else needCatchUp = true;
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> from, List<Component> to)
		{
			GameObject g = new GameObject(src.name);
			g.tag = src.tag;
			g.layer = src.layer;
			g.activeField = src.activeField;
			Transform t = g.transform, st = src.transform;
			t.lp = st.lp;
			t.lr = st.lr;
			t.ls = st.ls;
			map[src] = g;
			map[st] = t;
			if (parent != null) { t.parentT = parent; parent.children.Add(t); }
			foreach (Component c in src.comps)
			{
				if (c is Transform || c.dead) continue;
				Component d = CreateComponent(g, c.GetType());
				map[c] = d;
				from.Add(c);
				to.Add(d);
			}
			foreach (Transform child in st.children)
				if (!child.dead) CopyTree(child.go, t, map, from, to);
			return g;
		}

		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		// Instance fields up to (not including) stop, without [NonSerialized] ones (the engine's own bookkeeping).
		static List<FieldInfo> Fields(Type type, Type stop)
		{
			List<FieldInfo> list;
			if (fieldCache.TryGetValue(type, out list)) return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != null && t != stop; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)) list.Add(f);
			fieldCache[type] = list;
			return list;
		}

		// false: leave the copy's own (constructor) value, as for types Unity does not serialize.
		static bool CopyValue(object v, Dictionary<object, object> map, out object result)
		{
			result = v;
			if (v == null) return true;
			if (v is Delegate) { result = null; return true; }
			object mapped;
			if (v is Object) { if (map.TryGetValue(v, out mapped)) result = mapped; return true; }
			Type t = v.GetType();
			if (t.IsValueType || v is string) return true;
			if (map.TryGetValue(v, out mapped)) { result = mapped; return true; }
			Array a = v as Array;
			if (a != null)
			{
				if (a.Rank != 1) { result = a.Clone(); return true; }
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = na;
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyItem(a.GetValue(i), map), i);
				result = na;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList nl = (IList)Activator.CreateInstance(t);
				map[v] = nl;
				foreach (object item in (IList)v) nl.Add(CopyItem(item, map));
				result = nl;
				return true;
			}
			if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
			{
				object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
				map[v] = n;
				foreach (FieldInfo f in Fields(t, typeof(object)))
				{
					object fv;
					if (CopyValue(f.GetValue(v), map, out fv)) f.SetValue(n, fv);
				}
				result = n;
				return true;
			}
			return false;
		}

		static object CopyItem(object v, Dictionary<object, object> map)
		{
			object r;
			return CopyValue(v, map, out r) ? r : v;
		}

		// ---- coroutines and invokes ----
		const int Frame = 0, Seconds = 1, Fixed = 2, EndOfFrame = 3, Web = 4, Other = 5;

		sealed class Invocation
		{
			internal MonoBehaviour owner;
			internal Handler handler;
			internal double at;
			internal bool done;
		}

		internal static Coroutine StartRoutine(MonoBehaviour b, IEnumerator routine, string name)
		{
			if (routine == null || b.dead) return null;
			if (!b.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + b.go.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.owner = b;
			co.methodName = name;
			co.stack.Push(routine);
			routines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				if (co.stack.Count == 0) { co.done = true; return; }
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { LogException(e); co.done = true; return; }
				if (co.done) return;
				if (!more) { co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				co.yieldFrame = frame;
				co.kind = Frame;
				if (y is WaitForSeconds) { co.kind = Seconds; co.until = time + ((WaitForSeconds)y).seconds; }
				else if (y is WaitForFixedUpdate) { co.kind = Fixed; co.serial = fixedSerial; }
				else if (y is WaitForEndOfFrame) { co.kind = EndOfFrame; co.serial = endSerial; }
				else if (y is WWW) { co.kind = Web; co.www = (WWW)y; }
				else if (y is Coroutine) { co.kind = Other; co.other = (Coroutine)y; }
				return;
			}
		}

		static void Resume(int stage)
		{
			if (stage == Fixed) fixedSerial++;
			if (stage == EndOfFrame) endSerial++;
			foreach (Coroutine co in routines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.dead) { co.done = true; continue; }
				bool go;
				switch (co.kind)
				{
					case Fixed: go = stage == Fixed && co.serial < fixedSerial; break;
					case EndOfFrame: go = stage == EndOfFrame && co.serial < endSerial; break;
					case Seconds: go = stage == Frame && frame > co.yieldFrame && time >= co.until; break;
					case Web: go = stage == Frame && frame > co.yieldFrame; if (go) co.www.WaitDone(); break;
					case Other: go = stage == Frame && co.other.done; break;
					default: go = stage == Frame && frame > co.yieldFrame; break;
				}
				if (go) Advance(co);
			}
		}

		internal static void StopRoutines(MonoBehaviour b, string name)
		{
			foreach (Coroutine co in routines)
				if (ReferenceEquals(co.owner, b) && (name == null || co.methodName == name)) co.done = true;
			if (name == null)
				foreach (Invocation inv in invokes)
					if (ReferenceEquals(inv.owner, b)) inv.done = true;
		}

		internal static void AddInvoke(MonoBehaviour b, string name, float delay)
		{
			Handler h = FindMethod(b.GetType(), name, null, false);
			if (h == null) { Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + name + " couldn't be called."); return; }
			Invocation inv = new Invocation();
			inv.owner = b;
			inv.handler = h;
			inv.at = time + delay;
			invokes.Add(inv);
		}

		static void RunInvokes()
		{
			foreach (Invocation inv in invokes.ToArray())
			{
				if (inv.done) continue;
				if (inv.owner.dead) { inv.done = true; continue; }
				if (time < inv.at) continue;
				inv.done = true;
				inv.handler.Invoke(inv.owner, null);
			}
			invokes.RemoveAll(i => i.done);
		}

		// ---- the frame ----
		static void RunStarts()
		{
			while (startQueue.Count > 0)
			{
				MonoBehaviour[] queue = startQueue.ToArray();
				startQueue.Clear();
				foreach (MonoBehaviour b in queue)
				{
					if (b.dead || b.started || !b.onEnabled) continue;
					b.started = true;
					Handler h = Msgs(b).Start;
					if (h == null) continue;
					IEnumerator e = h.Invoke(b, null) as IEnumerator;
					if (e != null) StartRoutine(b, e, null);
				}
			}
		}

		static void Update(Func<Messages, Handler> pick)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.dead && b.started && b.onEnabled && b.enabled) Call(b, pick(Msgs(b)), null);
		}

		internal static void Step()
		{
			if (running) throw new InvalidOperationException("EngineHost.Step called inside a frame");
			running = true;
			try
			{
				frame++;
				realTime += frameStep;
				deltaTime = Math.Min(frameStep * timeScale, maximumDeltaTime);
				time += deltaTime;
				touches = pendingTouches ?? new Touch[0];
				pendingTouches = null;
				keysDown.Clear(); keysDown.UnionWith(pendingDown); pendingDown.Clear();
				keysUp.Clear(); keysUp.UnionWith(pendingUp); pendingUp.Clear();
				if (needCatchUp) CatchUpAll();
				RunStarts();
				fixedAccum += deltaTime;
				for (int n = 0; fixedAccum + 1e-7 >= fixedDeltaTime; n++)
				{
					if (n == MaxFixedSteps) { fixedAccum = 0; break; }
					fixedAccum -= fixedDeltaTime;
					fixedTime += fixedDeltaTime;
					RunStarts();
					inFixed = true;
					try
					{
						Update(m => m.FixedUpdate);
						Physics.Simulate(fixedDeltaTime);
						Resume(Fixed);
					}
					finally { inFixed = false; }
				}
				RunStarts();
				Update(m => m.Update);
				Resume(Frame);
				RunInvokes();
				Update(m => m.LateUpdate);
				guiBoxes.Clear();
				guiButtons.Clear();
				// OnGUI runs once per frame here, so each GUI.Button is asked once; Unity calls
				// OnGUI several times a frame, once per GUI event such as layout and repaint.
				Update(m => m.OnGUI);
				Resume(EndOfFrame);
				FlushDestroys();
				if (pendingLevel != null)
				{
					string level = pendingLevel;
					pendingLevel = null;
					LoadNow(level);
					FlushDestroys();
				}
				routines.RemoveAll(c => c.done);
				if (anyDead)
				{
					anyDead = false;
					objects.RemoveAll(o => o.dead);
					gameObjects.RemoveAll(o => o.dead);
					behaviours.RemoveAll(o => o.dead);
				}
			}
			finally { running = false; }
		}

		// ---- scenes ----
		internal static void LoadNow(string name)
		{
			int index = sceneNames.IndexOf(name);
			if (index < 0)
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject g in gameObjects.ToArray())
				if (!g.dead && g.transform.parentT == null && !g.isPrefab && !g.keepOnLoad) DestroyNow(g);
			deferDepth++;
			try { sceneBuilders[index](); }
			catch (Exception e) { LogException(e); }
			finally { deferDepth--; }
			loadedLevelName = name;
			levelTime = time;
			CatchUpAll();
			SendAll(m => m.Level, index);
		}

		// ---- reset ----
		internal static void Reset()
		{
			foreach (Object o in objects) o.dead = true;
			objects.Clear(); gameObjects.Clear(); behaviours.Clear();
			routines.Clear(); invokes.Clear(); startQueue.Clear(); destroyQueue.Clear();
			time = fixedTime = realTime = levelTime = fixedAccum = 0;
			deltaTime = 0; fixedDeltaTime = 0.02f; timeScale = 1f; maximumDeltaTime = 1f / 3f; frameStep = 0.02f;
			frame = 0; inFixed = running = needCatchUp = anyDead = false; deferDepth = 0;
			sceneNames.Clear(); sceneBuilders.Clear(); pendingLevel = null; loadedLevelName = "";
			quitRequested = false; urls.Clear(); errors.Clear(); guiBoxes.Clear(); guiButtons.Clear(); guiClicks.Clear();
			platform = RuntimePlatform.Android; reachability = iPhoneNetworkReachability.ReachableViaWiFiNetwork;
			screenWidth = 800; screenHeight = 480; sleepTimeout = -2;
			prefs.Clear(); prefsLoaded = false; dataPath = null; touches = new Touch[0]; pendingTouches = null;
			keysHeld.Clear(); keysDown.Clear(); keysUp.Clear(); pendingDown.Clear(); pendingUp.Clear();
			javaCalls.Clear(); javaAnswers.Clear();
			Physics.ResetState();
			Random.Reset();
		}
	}
}
