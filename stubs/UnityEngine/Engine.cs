// Stand-in for the Unity engine's player loop: the life cycle messages, coroutines, Invoke,
// destruction and scene loading, advanced by a fixed time step. The host and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Simulates Unity's player loop on a fixed time step, with shared static lists of root
	/// objects, behaviours awaiting Start, running coroutines and Invoke timers, and delayed
	/// destroys, which Reset empties. Each Step advances time, loads any requested scene, starts
	/// new behaviours, then calls Update, coroutines, LateUpdate and end-of-frame coroutines, and
	/// finally performs due destroys. Life cycle messages are looked up by name through reflection
	/// and cached per type.
	/// </summary>
	public static class Engine
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly List<KeyValuePair<float, Object>> pendingDestroy = new List<KeyValuePair<float, Object>>();
		static string pendingScene;

		/// <summary>Seconds of game time a frame lasts.</summary>
		public static float FrameStep = 1f / 30f;
		/// <summary>Builds the objects of a scene by name; the host sets it.</summary>
		public static Action<string> SceneBuilder;
		/// <summary>Called with each line the game logs.</summary>
		public static Action<string> Log = s => Console.WriteLine(s);

		/// <summary>Forgets every object and timer: a fresh engine.</summary>
		public static void Reset()
		{
			foreach (var r in roots.ToList()) DestroyNow(r);
			roots.Clear(); pendingStart.Clear(); routines.Clear(); pendingDestroy.Clear();
			pendingScene = null;
			Time.Reset();
			Input.Reset();
			SceneManagement.SceneManager.Reset();
		}

		public static IEnumerable<GameObject> AllObjects()
		{
			return roots.ToList().SelectMany(r => r.transform.Walk(true)).Select(t => t.gameObject);
		}

		/// <summary>The objects active in the hierarchy, in the same order, without entering inactive subtrees.</summary>
		public static IEnumerable<GameObject> ActiveObjects()
		{
			return roots.ToList().SelectMany(r => r.transform.Walk(false)).Select(t => t.gameObject);
		}

		internal static Transform TransformOf(Object o)
		{
			var g = o as GameObject;
			if (g != null) return g.transform;
			var c = o as Component;
			return c != null ? c.transform : null;
		}

		// ---- messages ----
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static MethodInfo Method(Type type, string name)
		{
			var key = type.FullName + "." + name;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			return methods[key] = m;
		}

		internal static object Call(MonoBehaviour b, string name, object arg = null)
		{
			var m = Method(b.GetType(), name);
			if (m == null) return null;
			try
			{
				return m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static void Wake(Component c)
		{
			var b = c as MonoBehaviour;
			if (b == null || b.awoken) return;
			b.awoken = true;
			Call(b, "Awake");
			if (b.destroyed) return;
			if (b.enabled) Enable(b);
		}

		internal static void Enable(Behaviour c)
		{
			var b = c as MonoBehaviour;
			if (b == null || !b.awoken) return;
			if (!b.started && !pendingStart.Contains(b)) pendingStart.Add(b);
			Call(b, "OnEnable");
		}

		internal static void Disable(Behaviour c)
		{
			var b = c as MonoBehaviour;
			if (b == null || !b.awoken) return;
			Call(b, "OnDisable");
		}

		internal static void Activate(GameObject g)
		{
			foreach (var t in g.transform.Walk(false).ToList())
				foreach (var c in t.gameObject.components.ToList())
				{
					var b = c as MonoBehaviour;
					if (b == null || b.destroyed || !t.gameObject.activeInHierarchy) continue;
					if (!b.awoken) Wake(b); else if (b.enabled) Enable(b);
				}
		}

		internal static void Deactivate(GameObject g)
		{
			foreach (var t in WasActive(g.transform).ToList())
				foreach (var b in t.gameObject.components.OfType<MonoBehaviour>().ToList())
				{
					if (!b.awoken || b.destroyed) continue;
					StopAll(b);
					if (b.enabled) Call(b, "OnDisable");
				}
		}

		static IEnumerable<Transform> WasActive(Transform t)
		{
			yield return t;
			foreach (var c in t.children.Where(c => c.gameObject.activeSelf_ && !c.gameObject.destroyed).ToList())
				foreach (var d in WasActive(c)) yield return d;
		}

		// ---- destruction ----
		internal static void Destroy(Object o, float delay)
		{
			// Even a zero delay waits until the end of Step, after LateUpdate and end-of-frame
			// coroutines, whereas Unity destroys the object after the current Update loop and
			// before rendering, so before WaitForEndOfFrame resumes.
			pendingDestroy.Add(new KeyValuePair<float, Object>(Time.time + delay, o));
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			var g = o as GameObject;
			if (g != null)
			{
				var tree = g.transform.Walk(true).Reverse().ToList();
				foreach (var t in tree)
					foreach (var c in t.gameObject.components.ToList())
						Finish(c, t.gameObject.activeInHierarchy);
				foreach (var t in tree)
				{
					foreach (var c in t.gameObject.components) c.destroyed = true;
					t.gameObject.destroyed = true;
				}
				if (g.transform.parent_ != null) g.transform.parent_.children.Remove(g.transform); else roots.Remove(g);
				return;
			}
			var comp = o as Component;
			if (comp != null) { Finish(comp, comp.gameObject.activeInHierarchy); comp.destroyed = true; comp.gameObject.components.Remove(comp); return; }
			o.destroyed = true;
		}

		static void Finish(Component c, bool active)
		{
			var b = c as MonoBehaviour;
			if (b != null && b.awoken && !b.destroyed)
			{
				StopAll(b);
				if (active && b.enabled) Call(b, "OnDisable");
				Call(b, "OnDestroy");
			}
		}

		// ---- cloning ----
		internal static Object Clone(Object original, Transform parent)
		{
			var g = original as GameObject;
			var comp = original as Component;
			if (g == null && comp != null) g = comp.gameObject;
			if (g == null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType());
				foreach (var f in Fields(original.GetType())) f.SetValue(copy, f.GetValue(original));
				copy.destroyed = false;
				return copy;
			}
			GameObject clone;
			bool active = true;
			if (g.builder != null)
			{
				clone = g.builder();
				clone.builder = null;
			}
			else
			{
				active = g.activeSelf_;
				var map = new Dictionary<Object, Object>();
				clone = CopyTree(g, map);
				foreach (var pair in map.ToList())
				{
					var c = pair.Value as Component;
					if (c == null || c is Transform) continue;
					foreach (var f in Fields(c.GetType()))
					{
						var v = f.GetValue(pair.Key);
						Object target = v as Object;
						if (target != null && map.ContainsKey(target)) f.SetValue(c, map[target]);
						else f.SetValue(c, v);
					}
				}
			}
			clone.name = g.name + "(Clone)";
			clone.activeSelf_ = false;
			if (parent != null) clone.transform.SetParent(parent, false);
			clone.SetActive(active);
			if (comp != null) return clone.GetComponent(comp.GetType());
			return clone;
		}

		static GameObject CopyTree(GameObject g, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(g.name, g.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			copy.activeSelf_ = false;
			copy.tag = g.tag; copy.layer = g.layer;
			map[g] = copy; map[g.transform] = copy.transform;
			// Only local position, rotation, scale and RectTransform sizeDelta are copied, while
			// Unity's Instantiate also copies anchors, pivot and the other serialized transform
			// values.
			copy.transform.localPosition = g.transform.localPosition;
			copy.transform.localRotation = g.transform.localRotation;
			copy.transform.localScale = g.transform.localScale;
			var rt = g.transform as RectTransform;
			if (rt != null) ((RectTransform)copy.transform).sizeDelta = rt.sizeDelta;
			foreach (var c in g.components.Where(c => !(c is Transform) && !c.destroyed))
			{
				var cc = (Component)Activator.CreateInstance(c.GetType());
				cc.gameObject_ = copy;
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (var child in g.transform.children.Where(c => !c.destroyed))
			{
				var cg = CopyTree(child.gameObject, map);
				roots.Remove(cg);
				cg.transform.parent_ = copy.transform;
				copy.transform.children.Add(cg.transform);
			}
			copy.activeSelf_ = g.activeSelf_;
			return copy;
		}

		/// <summary>
		/// Every instance field is yielded, including private and unserialized ones, except those
		/// named awoken, started and mEnabled, while Unity's Instantiate copies only serialized
		/// fields.
		/// </summary>
		static IEnumerable<FieldInfo> Fields(Type t)
		{
			for (; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.Name != "awoken" && f.Name != "started" && f.Name != "mEnabled") yield return f;
		}

		// ---- coroutines and Invoke ----
		internal class Routine
		{
			public MonoBehaviour owner;
			public string name;
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public object wait;
			public float until;
			public bool done;
			public Coroutine handle;
			public Action invoke;
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator e, string name)
		{
			var r = new Routine { owner = owner, name = name, handle = new Coroutine() };
			r.handle.routine = r;
			r.stack.Push(e);
			routines.Add(r);
			Advance(r);
			return r.handle;
		}

		internal static void Schedule(MonoBehaviour owner, string name, Action a, float delay)
		{
			routines.Add(new Routine { owner = owner, name = name, invoke = a, until = Time.time + delay, wait = new WaitForSeconds(delay) });
		}

		internal static void Stop(MonoBehaviour owner, Func<Routine, bool> which)
		{
			foreach (var r in routines.Where(r => r.owner == owner && which(r))) r.done = true;
		}

		static void StopAll(MonoBehaviour b) { Stop(b, r => true); }

		static void Advance(Routine r)
		{
			while (!r.done && r.stack.Count > 0)
			{
				var top = r.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); r.done = true; return; }
				if (r.done) return;
				if (!more) { r.stack.Pop(); continue; }
				var y = top.Current;
				var ws = y as WaitForSeconds;
				if (ws != null) { r.wait = ws; r.until = Time.time + ws.seconds; return; }
				var co = y as Coroutine;
				if (co != null) { if (co.routine != null && !co.routine.done) { r.wait = co; return; } continue; }
				var nested = y as IEnumerator;
				if (nested != null) { r.stack.Push(nested); continue; }
				r.wait = y;
				return;
			}
			r.done = true;
		}

		static bool Ready(Routine r, bool endOfFrame)
		{
			if (r.done) return false;
			if (r.owner != null && (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy)) { if (r.invoke == null || r.owner.destroyed) r.done = true; return false; }
			var w = r.wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is WaitForSeconds) return Time.time >= r.until - 1e-5f;
			var co = w as Coroutine;
			if (co != null) return co.routine == null || co.routine.done;
			var custom = w as CustomYieldInstruction;
			if (custom != null) return !custom.keepWaiting;
			return true;
		}

		static void RunRoutines(bool endOfFrame)
		{
			foreach (var r in routines.ToList())
			{
				if (!Ready(r, endOfFrame)) continue;
				if (r.invoke != null)
				{
					r.done = true;
					r.invoke();
					continue;
				}
				r.wait = null;
				Advance(r);
			}
			routines.RemoveAll(r => r.done);
		}

		// ---- the frame ----
		/// <summary>Runs one frame: scene load, Start, Update, coroutines, LateUpdate, end of frame, destruction.</summary>
		public static void Step()
		{
			Time.Advance(FrameStep);
			if (pendingScene != null) { var s = pendingScene; pendingScene = null; LoadNow(s); }
			while (pendingStart.Count > 0)
			{
				var list = pendingStart.ToList();
				pendingStart.Clear();
				foreach (var b in list)
					if (!b.started && !b.destroyed && b.isActiveAndEnabled) { b.started = true; Call(b, "Start"); }
			}
			// FixedUpdate and OnGUI are never called in this loop, unlike Unity's.
			foreach (var b in Behaviours()) if (b.started) Call(b, "Update");
			RunRoutines(false);
			foreach (var b in Behaviours()) if (b.started) Call(b, "LateUpdate");
			RunRoutines(true);
			foreach (var d in pendingDestroy.ToList())
				if (d.Key <= Time.time + 1e-5f) { pendingDestroy.Remove(d); DestroyNow(d.Value); }
			Input.EndFrame();
		}

		/// <summary>Runs frames until that much game time has passed.</summary>
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameStep - 1e-4));
			for (int i = 0; i < frames; i++) Step();
		}

		/// <summary>Sends a message, such as OnApplicationFocus or OnApplicationQuit, to every active behaviour.</summary>
		public static void Broadcast(string message, object arg = null)
		{
			foreach (var b in Behaviours()) Call(b, message, arg);
		}

		static List<MonoBehaviour> Behaviours()
		{
			return ActiveObjects().SelectMany(g => g.components.OfType<MonoBehaviour>())
				.Where(b => b.enabled && !b.destroyed && b.awoken).ToList();
		}

		// ---- scenes ----
		internal static void RequestScene(string name) { pendingScene = name; }

		internal static void LoadNow(string name)
		{
			foreach (var r in roots.ToList()) if (!r.keepOnLoad) DestroyNow(r);
			SceneManagement.SceneManager.active = name;
			if (SceneBuilder != null) SceneBuilder(name);
			SceneManagement.SceneManager.RaiseLoaded(name);
		}
	}
}
