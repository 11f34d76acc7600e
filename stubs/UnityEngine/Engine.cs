// Engine stand-in: the host's side (not Unity API): scene registry, frame loop, coroutines, messages,
// Instantiate/Destroy. The player and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 30f;
		public static bool RealTime;
		public static bool Quit;
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static List<GameObject> objects = new List<GameObject>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static string pendingLevel;
		static readonly Dictionary<string, MethodInfo[]> methods = new Dictionary<string, MethodInfo[]>();
		static DateTime lastFrame = DateTime.UtcNow;

		public static void Reset()
		{
			foreach (GameObject g in objects.ToList()) DestroyNow(g);
			scenes.Clear(); objects = new List<GameObject>(); coroutines = new List<Coroutine>();
			pendingDestroy.Clear(); pendingLevel = null; Quit = false;
			Time.Reset(); Input.ResetState(); Application.ResetState(); AudioListener.pause = false; AudioListener.volume = 1;
			GUI.ResetState(); PlayerPrefs.ResetState(); WWW.ResetState();
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static void LoadNow(string name)
		{
			if (!scenes.ContainsKey(name)) throw new ArgumentException("Level '" + name + "' is not registered");
			foreach (GameObject g in objects.ToList()) DestroyNow(g);
			objects = new List<GameObject>(); coroutines = new List<Coroutine>(); pendingDestroy.Clear();
			Application.loadedLevelName = name;
			scenes[name]();
		}
		internal static void RequestLevel(string name) { pendingLevel = name; }

		public static IEnumerable<GameObject> SceneObjects { get { return objects.Where(g => !g.destroyed); } }
		internal static IEnumerable<GameObject> Live() { return objects.Where(g => !g.destroyed && g.activeInHierarchy); }
		internal static void Register(GameObject g) { g.inScene = true; objects.Add(g); }

		public static void MakePrefab(GameObject g)
		{
			g.inScene = false; objects.Remove(g);
			foreach (Transform c in g.transform) MakePrefab(c.gameObject);
		}

		public static void Run(float seconds)
		{
			int n = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
			for (int i = 0; i < n && !Quit; i++) Step();
		}

		/// <summary>
		/// Each frame here runs Start, Update, triggers, trails, coroutines and OnGUI, then pending
		/// destroys and level loads. Step itself never calls FixedUpdate or LateUpdate, which
		/// Unity's frame also runs.
		/// </summary>
		public static void Step()
		{
			if (RealTime)
			{
				double wait = FrameTime - (DateTime.UtcNow - lastFrame).TotalSeconds;
				if (wait > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(wait));
				lastFrame = DateTime.UtcNow;
			}
			Time.Advance();
			Input.BeginFrame();
			List<MonoBehaviour> behaviours = Behaviours();
			foreach (MonoBehaviour b in behaviours)
				if (!b.started && Runs(b)) { b.started = true; Call(b, "Start"); }
			foreach (MonoBehaviour b in behaviours)
				if (b.started && Runs(b)) Call(b, "Update");
			Physics.StepTriggers();
			TrailRenderer.StepAll();
			foreach (Coroutine c in coroutines.ToList()) if (!c.done) Resume(c, false);
			coroutines.RemoveAll(c => c.done);
			GUI.BeginFrame();
			// OnGUI gets one pass per frame here, whereas Unity calls it once per GUI event, so at
			// least a layout pass and a repaint pass each frame.
			foreach (MonoBehaviour b in Behaviours()) if (b.started && Runs(b) && Methods(b.GetType(), "OnGUI").Length > 0) { GUI.BeginCall(); Call(b, "OnGUI"); }
			GUI.EndFrame();
			foreach (Object d in pendingDestroy.ToList()) { pendingDestroy.Remove(d); DestroyNow(d); }
			if (pendingLevel != null) { string l = pendingLevel; pendingLevel = null; LoadNow(l); }
		}

		static bool Runs(MonoBehaviour b) { return !b.destroyed && b.enabled && b.go != null && !b.go.destroyed && b.go.inScene && b.go.activeInHierarchy; }
		static List<MonoBehaviour> Behaviours() { return objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList()).ToList(); }

		static void Call(MonoBehaviour b, string method)
		{
			MethodInfo m = Methods(b.GetType(), method).FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m == null) return;
			object r = Guard(() => m.Invoke(b, null));
			if (r is IEnumerator) StartCoroutine(b, (IEnumerator)r);
		}

		internal static void Awake(Component c)
		{
			if (c.awoken || !(c is MonoBehaviour)) return;
			c.awoken = true;
			Call((MonoBehaviour)c, "Awake");
		}

		static object Guard(Func<object> f)
		{
			try { return f(); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		internal static MethodInfo[] Methods(Type t, string name)
		{
			string key = t.FullName + "::" + name;
			MethodInfo[] r;
			if (methods.TryGetValue(key, out r)) return r;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type x = t; x != null && x != typeof(MonoBehaviour); x = x.BaseType)
				foreach (MethodInfo m in x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition() && o.GetParameters().Length == m.GetParameters().Length))
						list.Add(m);
			return methods[key] = list.ToArray();
		}

		// SendMessage and StartCoroutine by name: any visibility, the value passed when the method takes one,
		// an IEnumerator result run as a coroutine. Returns null when there is no such method.
		internal static object Invoke(MonoBehaviour b, string name, object value, bool message)
		{
			MethodInfo[] ms = Methods(b.GetType(), name);
			MethodInfo m = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && value != null && Fits(x.GetParameters()[0].ParameterType, value))
				?? ms.FirstOrDefault(x => x.GetParameters().Length == 0)
				?? ms.FirstOrDefault(x => x.GetParameters().Length == 1);
			if (m == null) return null;
			object[] args = null;
			if (m.GetParameters().Length == 1)
			{
				Type pt = m.GetParameters()[0].ParameterType;
				object v = value;
				if (v is string && pt != typeof(string)) v = Convert.ChangeType(v, pt, System.Globalization.CultureInfo.InvariantCulture);
				args = new object[] { v };
			}
			if (!message) { object r = m.Invoke(b, args); return r is IEnumerator ? StartCoroutine(b, (IEnumerator)r) : (object)true; }
			object res = Guard(() => m.Invoke(b, args));
			if (res is IEnumerator) StartCoroutine(b, (IEnumerator)res);
			return true;
		}
		static bool Fits(Type t, object v)
		{
			if (t.IsInstanceOfType(v)) return true;
			return v is string && (t.IsPrimitive || t == typeof(decimal));
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { routine = routine, owner = owner };
			coroutines.Add(c);
			Resume(c, true);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (Coroutine c in coroutines)
				if (c.owner == owner && c.routine.GetType().Name.Contains("<" + name + ">")) c.done = true;
		}

		static void Resume(Coroutine c, bool first)
		{
			// A coroutine ends here only once its owner's GameObject is destroyed. Unity also
			// stops it when the behaviour itself is destroyed or its GameObject is deactivated,
			// which this check does not catch.
			if (c.owner == null || c.owner.go == null || c.owner.go.destroyed) { c.done = true; return; }
			// A step waits at least until the next frame, as in the engine.
			if (!first && (c.frame == Time.frameCount || !Ready(c.waitingOn))) return;
			c.waitingOn = null;
			c.frame = Time.frameCount;
			bool more = false;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); }
			if (!more) { c.done = true; return; }
			c.waitingOn = c.routine.Current;
		}

		static bool Ready(object w)
		{
			if (w == null) return true;
			if (w is WaitForSeconds) return Time.time >= ((WaitForSeconds)w).until - 1e-4f;
			if (w is Coroutine) return ((Coroutine)w).done;
			PropertyInfo p = w.GetType().GetProperty("isDone");
			if (p != null && p.PropertyType == typeof(bool)) return (bool)p.GetValue(w, null);
			return true;
		}

		internal static void Destroy(Object o)
		{
			if (ReferenceEquals(o, null)) return;
			pendingDestroy.Add(o);
		}

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.destroyed) return;
			GameObject g = o as GameObject;
			if (g != null)
			{
				// Destroying here only marks objects and unlinks them from the scene. No OnDisable
				// or OnDestroy is called on the components, unlike Unity.
				foreach (Transform c in g.transform) DestroyNow(c.gameObject);
				foreach (Component c in g.components) c.destroyed = true;
				if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
				g.destroyed = true;
				objects.Remove(g);
				return;
			}
			Component comp = o as Component;
			if (comp != null && comp.go != null) comp.go.components.Remove(comp);
			o.destroyed = true;
		}

		internal static Object Clone(Object original, Vector3? pos, Quaternion? rot)
		{
			Component comp = original as Component;
			GameObject src = comp != null ? comp.go : original as GameObject;
			if (src == null) return original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CloneTree(src, null, map);
			copy.name = src.name + "(Clone)";
			foreach (Object o in map.Values.ToList())
			{
				if (!(o is Component) || o is Transform) continue;
				for (Type t = o.GetType(); t != null && t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						Object v = f.GetValue(o) as Object;
						Object n;
						if (!ReferenceEquals(v, null) && map.TryGetValue(v, out n)) f.SetValue(o, n);
					}
			}
			if (pos.HasValue) copy.transform.position = pos.Value;
			if (rot.HasValue) copy.transform.rotation = rot.Value;
			foreach (Object o in map.Values.ToList()) if (o is Component) Awake((Component)o);
			return comp != null ? map[comp] : copy;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(src.name);
			g.tag = src.tag; g.activeSelfFlag = src.activeSelfFlag;
			map[src] = g; map[src.transform] = g.transform;
			g.transform.SetParentRaw(parent);
			g.transform.localPosition = src.transform.localPosition;
			g.transform.localRotation = src.transform.localRotation;
			g.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = c.CloneFor(g);
				g.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in src.transform) CloneTree(child.gameObject, g.transform, map);
			return g;
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t;
				try { t = a.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x)); }
				catch (ReflectionTypeLoadException) { continue; }
				if (t != null) return t;
			}
			return null;
		}
	}
}
