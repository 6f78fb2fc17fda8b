// Part of the Unity engine stand-in: the player loop (messages by reflection, coroutines, destroys, scene loads).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float until;
		internal int frame;
		internal bool done;

		/// <summary>
		/// Any yielded value other than null, WaitForSeconds, WWW or Coroutine counts as ready
		/// here, so it only delays the coroutine to the next frame's pass. Unity instead waits on
		/// types such as AsyncOperation until they finish and resumes WaitForEndOfFrame late in the
		/// same frame.
		/// </summary>
		internal bool ready => wait switch
		{
			null => true,
			WaitForSeconds _ => Time.realtimeSinceStartup >= until,
			WWW w => w.isDone,
			Coroutine c => c.done,
			_ => true
		};

		/// <summary>Runs up to the next yield; a yielded IEnumerator runs nested, other values are waited on.</summary>
		internal void step()
		{
			wait = null;
			frame = Time.frameCount;
			while (stack.Count > 0)
			{
				IEnumerator e = stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); stack.Clear(); break; }
				if (!more) { stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				wait = y;
				// The deadline is set in realtimeSinceStartup, so the wait ignores Time.timeScale,
				// unlike Unity, where WaitForSeconds counts scaled game time.
				if (y is WaitForSeconds s) until = Time.realtimeSinceStartup + s.seconds;
				return;
			}
			done = true;
		}
	}

	/// <summary>Waits the given seconds of wall-clock time.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	internal static class Engine
	{
		internal static List<GameObject> roots = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<(Object obj, float at)> pending_destroy = new List<(Object, float)>();
		internal static string pending_scene;
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Objects of the scene in hierarchy order (only active ones unless inactive is set).</summary>
		internal static List<GameObject> scene_objects(bool inactive)
		{
			var l = new List<GameObject>();
			void walk(GameObject g) { if (!Object.alive(g) || !(inactive || g.active_self)) return; l.Add(g); foreach (var c in g.transform.children) walk(c.gameObject); }
			foreach (var r in roots.ToArray()) walk(r);
			return l;
		}

		internal static List<T> find_all<T>(bool all)
		{
			var l = new List<T>();
			var objs = scene_objects(all);
			if (all) foreach (var a in Resources.cache.Values) if (a is GameObject g) objs.AddRange(g.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject));
			foreach (var g in objs)
			{
				if (g is T t) l.Add(t);
				foreach (var c in g.components) if (c is T ct) l.Add(ct);
			}
			if (all) foreach (var a in Resources.cache.Values) if (a is T t && !(a is GameObject)) l.Add(t);
			return l;
		}

		static MethodInfo find(Type type, string name)
		{
			lock (methods)
			{
				if (methods.TryGetValue((type, name), out var m)) return m;
				for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == name && mi.GetParameters().Length <= 1 && (m == null || mi.GetParameters().Length == 0)) m = mi;
				return methods[(type, name)] = m;
			}
		}

		internal static object invoke(MonoBehaviour b, string name, object arg)
		{
			MethodInfo m = find(b.GetType(), name);
			if (m == null) return null;
			try
			{
				var ps = m.GetParameters();
				object r = m.Invoke(b, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
				if (r is IEnumerator e && name != "GetEnumerator") return b.StartCoroutine(e);
				return r;
			}
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
			catch (ArgumentException ex) { Debug.LogException(ex); }
			return null;
		}

		internal static void message(MonoBehaviour b, string name) { if (Object.alive(b)) invoke(b, name, null); }
		internal static bool send(MonoBehaviour b, string name, object arg)
		{
			if (find(b.GetType(), name) == null) return false;
			invoke(b, name, arg);
			return true;
		}

		internal static Coroutine start_coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner, root = routine };
			if (!owner.go.activeInHierarchy) Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
			if (routine == null || !owner.go.activeInHierarchy) { c.done = true; return c; }
			c.stack.Push(routine);
			c.step();
			if (!c.done) coroutines.Add(c);
			return c;
		}

		/// <summary>Awake (and OnEnable) when a component first belongs to an active object.</summary>
		internal static void wake(Component c)
		{
			if (c.awoken) return;
			c.awoken = true;
			if (c is MonoBehaviour mb)
			{
				behaviours.Add(mb);
				message(mb, "Awake");
				if (mb.enabled && mb.go.activeInHierarchy) message(mb, "OnEnable");
			}
			else c.on_awake();
		}

		internal static void activation(GameObject go, bool on)
		{
			foreach (var c in go.components.ToArray())
			{
				if (!Object.alive(c)) continue;
				if (on)
				{
					if (!go.activeInHierarchy) return;
					if (!c.awoken) wake(c);
					else if (c is MonoBehaviour mb && mb.enabled) message(mb, "OnEnable");
				}
				else if (c.awoken && c is MonoBehaviour mb)
				{
					if (mb.enabled) message(mb, "OnDisable");
					coroutines.RemoveAll(k => k.owner == mb);
				}
			}
			foreach (var ch in go.transform.children.ToArray()) if (ch.gameObject.active_self) activation(ch.gameObject, on);
		}

		/// <summary>A tree built outside the scene (clone or view) joins it: a root, or already parented.</summary>
		internal static void enter_scene(GameObject go)
		{
			go.asset = false;
			if (go.transform.parent == null && !roots.Contains(go)) roots.Add(go);
			if (go.activeInHierarchy) activation(go, true);
		}

		internal static void destroy_later(Object obj, float t)
		{
			pending_destroy.Add((obj, t > 0 ? Time.realtimeSinceStartup + t : 0));
		}

		internal static void destroy_now(Object obj, bool callbacks)
		{
			if (!Object.alive(obj)) return;
			if (obj is GameObject go)
			{
				bool was = go.activeInHierarchy;
				foreach (var c in go.components.ToArray()) if (!(c is Transform)) destroy_component(c, callbacks, was);
				foreach (var ch in go.transform.children.ToArray()) destroy_now(ch.gameObject, callbacks);
				go.transform.set_parent_raw(null);
				roots.Remove(go);
				go.transform.destroyed = true;
				go.destroyed = true;
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
			else if (obj is Component c) { destroy_component(c, callbacks, c.go.activeInHierarchy); c.go.components.Remove(c); }
			else obj.destroyed = true;
		}

		static void destroy_component(Component c, bool callbacks, bool was_active)
		{
			if (c is MonoBehaviour mb)
			{
				if (callbacks && mb.awoken && was_active && mb.enabled) message(mb, "OnDisable");
				if (callbacks && mb.awoken) message(mb, "OnDestroy");
				behaviours.Remove(mb);
				coroutines.RemoveAll(k => k.owner == mb);
			}
			c.destroyed = true;
		}

		static void each(string name, Func<MonoBehaviour, bool> pick)
		{
			foreach (var b in behaviours.ToArray())
				if (Object.alive(b) && b.enabled && b.go.activeInHierarchy && pick(b)) message(b, name);
		}

		/// <summary>One frame of Unity's player loop.</summary>
		internal static void frame(Action posted)
		{
			// No FixedUpdate or physics step runs in this loop, while Unity's player loop calls
			// FixedUpdate zero or more times before Update.
			Time.begin_frame();
			each("Start", b => { if (b.started) return false; b.started = true; return true; });
			each("Update", b => b.started);
			foreach (var c in coroutines.ToArray())
			{
				if (!coroutines.Contains(c)) continue;
				if (!Object.alive(c.owner) || !c.owner.go.activeInHierarchy) { coroutines.Remove(c); continue; }
				if (!c.ready || c.frame == Time.frameCount) continue;
				c.step();
				if (c.done) coroutines.Remove(c);
			}
			posted();
			each("LateUpdate", b => b.started);
			GUI.begin_pass();
			// OnGUI runs once per frame here, while Unity calls it at least twice per frame, for
			// the layout and repaint events, and again for input events.
			each("OnGUI", b => b.started);
			GUI.end_pass();
			// Objects queued by Destroy are still alive for LateUpdate and OnGUI, because they go
			// only here. Unity destroys them after the current Update loop but before rendering.
			end_of_frame();
			Input.end_frame();
		}

		internal static void end_of_frame()
		{
			float now = Time.realtimeSinceStartup;
			foreach (var d in pending_destroy.ToArray())
				if (d.at <= now) { pending_destroy.Remove(d); destroy_now(d.obj, true); }
			if (pending_scene == null) return;
			string name = pending_scene;
			pending_scene = null;
			foreach (var r in roots.ToArray()) if (!r.keep) destroy_now(r, true);
			pending_destroy.RemoveAll(d => !Object.alive(d.obj));
			SceneManagement.SceneManager.active = name;
			try { EngineHost.scene_builder?.Invoke(name); }
			catch (Exception ex) { Debug.LogException(ex); }
		}

		internal static void quit()
		{
			foreach (var b in behaviours.ToArray()) message(b, "OnApplicationQuit");
		}
	}
}
