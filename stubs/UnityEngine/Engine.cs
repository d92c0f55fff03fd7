// Stand-in for the Unity engine (UnityEngine): the runtime core (object list, messages, Awake/Start, coroutines,
// Instantiate copying, deferred destroy, scene loads, the frame loop) and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	internal static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		internal static bool building, inFixed;
		internal static double time, fixedTime;
		internal static int frameCount;
		internal static string pendingLoad;
		internal static AsyncOperation pendingOp;
		internal static int loadedLevel;
		internal static string loadedLevelName = "";

		const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		// ---- messages ----
		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
		// The most derived method of that name (private ones too) taking argc arguments, or none.
		internal static MethodInfo FindMethod(Type type, string name, int argc) {
			var key = (type, name, argc);
			if (methodCache.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Declared))
					if (m.Name == name && !m.IsGenericMethodDefinition && (m.GetParameters().Length == argc || m.GetParameters().Length == 0)) {
						found = m;
						if (m.GetParameters().Length == argc) break;
					}
			methodCache[key] = found;
			return found;
		}

		internal static void Send(MonoBehaviour mb, string name, params object[] args) {
			MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
			if (m == null) return;
			try { m.Invoke(mb, args.Length == 0 || m.GetParameters().Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, mb); }
		}

		static void Dispatch(string name) {
			foreach (GameObject g in objects.ToArray()) {
				if (!g.live || !g.activeInHierarchy) continue;
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed && EnsureStarted(mb) && mb.enabled && g.activeInHierarchy)
						Send(mb, name);
			}
		}

		// To every script of an active live object, enabled or not (as Unity sends collision and application messages).
		internal static void SendAll(GameObject g, string name, params object[] args) {
			if (g.live && g.activeInHierarchy)
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Send(mb, name, args);
		}
		internal static void Broadcast(string name, params object[] args) {
			foreach (GameObject g in objects.ToArray()) SendAll(g, name, args);
		}

		internal static List<GameObject> Subtree(GameObject root, bool includeInactive) {
			var list = new List<GameObject>();
			AddSubtree(root.transform, includeInactive, list);
			return list;
		}
		static void AddSubtree(Transform t, bool includeInactive, List<GameObject> list) {
			list.Add(t.go);
			foreach (Transform c in t.children.ToArray())
				if (includeInactive || c.go.activeSelfValue) AddSubtree(c, includeInactive, list);
		}

		// ---- Awake / Start ----
		internal static void Wake(GameObject g) {
			if (building || !g.live || !g.activeInHierarchy) return;
			foreach (GameObject x in Subtree(g, false)) WakeOne(x);
		}
		static void WakeOne(GameObject g) {
			foreach (Component c in g.components.ToArray()) {
				if (!g.live || !g.activeInHierarchy) return;
				if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed) {
					mb.awoken = true;
					// Only Awake is sent here; Unity also calls OnEnable on an enabled script
					// right after its Awake.
					Send(mb, "Awake");
				}
			}
		}
		internal static bool EnsureStarted(MonoBehaviour mb) {
			if (mb.started) return true;
			if (!mb.awoken || !mb.enabled || mb.destroyed || !mb.go.live || !mb.go.activeInHierarchy) return false;
			mb.started = true;
			Send(mb, "Start");
			return true;
		}

		// ---- components and serialised fields ----
		internal static Component NewComponent(GameObject g, Type type) {
			if (type == typeof(Transform)) return g.transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = g;
			g.components.Add(c);
			return c;
		}

		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();
		// MonoBehaviours: public and [SerializeField] fields Unity would serialise; engine components: all their fields.
		static List<FieldInfo> CopiedFields(Type type) {
			if (fieldCache.TryGetValue(type, out var list)) return list;
			list = new List<FieldInfo>();
			bool script = typeof(MonoBehaviour).IsAssignableFrom(type);
			Type stop = script ? typeof(MonoBehaviour) : typeof(Component);
			for (Type t = type; t != null && t != stop; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Declared)) {
					if (f.IsLiteral || f.IsNotSerialized) continue;
					if (script && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serializable(f.FieldType))) continue;
					list.Add(f);
				}
			fieldCache[type] = list;
			return list;
		}
		static bool Serializable(Type t) {
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return SerializableClass(t);
		}
		static bool SerializableClass(Type t) {
			return t.IsClass && !t.IsAbstract && !t.IsArray && !t.IsGenericType && t != typeof(string)
				&& !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
		}
		static object NewInstance(Type t) {
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
		}

		// As Unity does on AddComponent: null strings, arrays, lists and serialisable class fields get empty values.
		internal static void InitSerialized(Component c) {
			foreach (FieldInfo f in CopiedFields(c.GetType())) {
				if (f.GetValue(c) != null) continue;
				Type t = f.FieldType;
				if (t == typeof(string)) f.SetValue(c, "");
				else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType || SerializableClass(t)) f.SetValue(c, NewInstance(t));
			}
		}

		// ---- Instantiate ----
		internal static Dictionary<Object, Object> Clone(GameObject original, Vector3? pos, Quaternion? rot) {
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneObject(original, null, map, pairs);
			root.name = original.name + "(Clone)";
			root.transform.lp = pos ?? original.transform.position;
			root.transform.lr = rot ?? original.transform.rotation;
			foreach (var p in pairs) {
				foreach (FieldInfo f in CopiedFields(p.Key.GetType())) f.SetValue(p.Value, CopyValue(f.GetValue(p.Key), map, 0));
				if (p.Key is MonoBehaviour src) ((Behaviour)p.Value).enabled = src.enabled;
			}
			Wake(root);
			return map;
		}
		static GameObject CloneObject(GameObject o, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs) {
			var g = new GameObject(o.name);
			g.tag = o.tag;
			g.layer = o.layer;
			g.activeSelfValue = o.activeSelfValue;
			Transform t = g.transform, ot = o.transform;
			t.lp = ot.lp; t.lr = ot.lr; t.ls = ot.ls;
			if (parent != null) { t.parentValue = parent; parent.children.Add(t); }
			map[o] = g;
			map[ot] = t;
			foreach (Component c in o.components) {
				if (c is Transform || c.destroyed) continue;
				Component n = NewComponent(g, c.GetType());
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in ot.children) CloneObject(child.go, t, map, pairs);
			return g;
		}
		static object CopyValue(object v, Dictionary<Object, Object> map, int depth) {
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			Type t = v.GetType();
			if (t.IsValueType || v is string || depth > 8) return v;
			if (v is Array a) {
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				var nl = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
				return nl;
			}
			if (!SerializableClass(t)) return v;
			object n = NewInstance(t);
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(Declared))
					if (!f.IsLiteral) f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
			return n;
		}

		// ---- Destroy ----
		static void DestroyNow(Object o) {
			if (o.destroyed) return;
			if (o is GameObject g) {
				List<GameObject> all = Subtree(g, true);
				foreach (GameObject x in all)
					foreach (Component c in x.components.ToArray())
						if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Send(mb, "OnDestroy");
				g.transform.parentValue?.children.Remove(g.transform);
				g.transform.parentValue = null;
				foreach (GameObject x in all) {
					x.destroyed = true;
					foreach (Component c in x.components) c.destroyed = true;
				}
			} else if (o is Component c) {
				if (c is Transform) return;
				if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
				c.destroyed = true;
				c.go.components.Remove(c);
			} else o.destroyed = true;
		}
		static void ProcessDestroys() {
			for (int pass = 0; pass < 10 && pendingDestroy.Count > 0; pass++) {
				List<Object> list = pendingDestroy;
				pendingDestroy = new List<Object>();
				foreach (Object o in list) DestroyNow(o);
			}
			objects.RemoveAll(g => g.destroyed);
		}

		// ---- scenes ----
		internal static void LoadScene(int index) {
			if (index < 0 || index >= scenes.Count) return;
			pendingLoad = null;
			for (int pass = 0; pass < 3; pass++) {
				List<GameObject> roots = objects.FindAll(g => g.live && g.transform.parentValue == null && !g.keep);
				if (roots.Count == 0) break;
				foreach (GameObject r in roots) DestroyNow(r);
				ProcessDestroys();
			}
			objects.RemoveAll(g => g.destroyed);
			coroutines.RemoveAll(c => c.owner.destroyed);
			loadedLevel = index;
			loadedLevelName = scenes[index].Key;
			building = true;
			try { scenes[index].Value(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { building = false; }
			foreach (GameObject g in objects.ToArray()) if (g.live && g.activeInHierarchy) WakeOne(g);
		}
		internal static int SceneIndex(string name) {
			int i = scenes.FindIndex(s => s.Key == name);
			if (i < 0) Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
			return i;
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name) {
			if (routine == null) return null;
			if (!mb.go.live || !mb.go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!", mb);
				return null;
			}
			var c = new Coroutine { owner = mb, methodName = name };
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}
		static void Step(Coroutine c) {
			c.steppedFrame = frameCount;
			while (!c.done) {
				if (c.stack.Count == 0) { c.done = true; return; }
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e, c.owner); c.done = true; return; }
				if (c.done) return;
				if (!more) { c.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator inner) { c.stack.Push(inner); continue; }
				c.wait = y;
				if (y is WaitForSeconds w) c.waitUntil = time + w.seconds;
				return;
			}
		}
		static bool Ready(Coroutine c) {
			switch (c.wait) {
				case WaitForSeconds _: return time + 1e-5 >= c.waitUntil;
				case AsyncOperation op: return op.isDone;
				case WWW www: return www.isDone;
				case Coroutine other: return other.done;
				default: return true;
			}
		}
		static void RunCoroutines() {
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.done) continue;
				MonoBehaviour mb = c.owner;
				if (mb.destroyed || !mb.go.live || !mb.go.activeInHierarchy) { c.done = true; continue; }
				if (c.steppedFrame != frameCount && Ready(c)) Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}
		internal static void StopCoroutines(GameObject g, MonoBehaviour mb, string name) {
			foreach (Coroutine c in coroutines)
				if (ReferenceEquals(c.owner.go, g) && (mb == null || ReferenceEquals(c.owner, mb)) && (name == null || c.methodName == name))
					c.done = true;
		}

		// ---- the frame ----
		internal static void Frame() {
			frameCount++;
			// Each frame advances game time by exactly 0.02 seconds times timeScale, whatever real
			// time passed, where Unity's frame time follows the real length of each frame.
			time += 0.02 * Time.timeScale;
			foreach (GameObject g in objects.ToArray())
				if (g.live && g.activeInHierarchy)
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour mb) EnsureStarted(mb);
			while (Time.timeScale > 0 && fixedTime + Time.fixedDeltaTime <= time + 1e-9) {
				fixedTime += Time.fixedDeltaTime;
				inFixed = true;
				try { Dispatch("FixedUpdate"); Physics.Step(Time.fixedDeltaTime); }
				finally { inFixed = false; }
			}
			Dispatch("Update");
			RunCoroutines();
			// After Update and coroutines the loop goes straight to OnGUI and sends no LateUpdate,
			// which Unity calls on every enabled script at this point.
			GUI.BeginFrame();
			// OnGUI is sent once per frame here, where Unity calls it once for each GUI event,
			// usually at least a layout and a repaint pass every frame.
			try { Dispatch("OnGUI"); }
			finally { GUI.EndFrame(); }
			ProcessDestroys();
			if (pendingLoad != null) {
				string level = pendingLoad;
				AsyncOperation op = pendingOp;
				pendingLoad = null;
				pendingOp = null;
				LoadScene(SceneIndex(level));
				if (op != null) op.isDone = true;
			}
		}
	}

	public static class Time {
		static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float deltaTime { get { return Engine.inFixed ? fixedDeltaTime : 0.02f * timeScale; } }
		public static float time { get { return (float)(Engine.inFixed ? Engine.fixedTime : Engine.time); } }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
	}
}
